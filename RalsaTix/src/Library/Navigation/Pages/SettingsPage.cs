/*
 * Settings page that opens Contact and About with itself as back target, ignoring fromMenu, so
 * going back returns here. Other requests follow BasePage.
 */
using SilentiumApps.Xamarin.Base.Base;
using System;
using RalsaTix.Support;

namespace RalsaTix.Library.Navigation.Pages
{
    public class SettingsPage : BasePage
    {
        public SettingsPage()
        {
            CurrentView = BaseSingleton<ViewContainer>.Instance.Settings;
        }

        public override void GoContact(PageArgs args = null, bool fromMenu = false)
        {
            Delegate.ChangePage(BaseSingleton<PageContainer>.Instance.Contact, args, this);
        }

        public override void GoAbout(PageArgs args = null, bool fromMenu = false)
        {
            Delegate.ChangePage(BaseSingleton<PageContainer>.Instance.About, args, this);
        }
    }
}
