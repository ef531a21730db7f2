/*
 * Subscriptions page. Contact opens with this page as back target, while the carousel opens with
 * Disciplines as its back target, so going back from the carousel skips this page.
 */
using SilentiumApps.Xamarin.Base.Base;
using System;
using RalsaTix.Support;

namespace RalsaTix.Library.Navigation.Pages
{
    public class SubscriptionsPage : BasePage
    {

        public SubscriptionsPage()
        {
            CurrentView = BaseSingleton<ViewContainer>.Instance.Subscriptions;
        }

        public override void GoCarouselPage(PageArgs args = null, bool fromMenu = false)
        {
            Delegate.ChangePage(BaseSingleton<PageContainer>.Instance.Carousel, args, BaseSingleton<PageContainer>.Instance.Disciplines);
        }

        public override void GoContact(PageArgs args = null, bool fromMenu = false)
        {
            Delegate.ChangePage(BaseSingleton<PageContainer>.Instance.Contact, args, this);
        }
    }
}
