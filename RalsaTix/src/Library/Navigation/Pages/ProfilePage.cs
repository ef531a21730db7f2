/*
 * Profile page showing the shared profile view, relying on BasePage for all navigation.
 */
using SilentiumApps.Xamarin.Base.Base;
using RalsaTix.Support;

namespace RalsaTix.Library.Navigation.Pages
{
    public class ProfilePage : BasePage
    {
        public ProfilePage()
        {
            CurrentView = BaseSingleton<ViewContainer>.Instance.Profile;
        }
    }
}
