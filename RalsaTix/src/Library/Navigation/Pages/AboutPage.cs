/*
 * About page with a single view taken from the shared ViewContainer; navigation comes from
 * BasePage.
 */
using SilentiumApps.Xamarin.Base.Base;
using RalsaTix.Support;

namespace RalsaTix.Library.Navigation.Pages
{
    public class AboutPage : BasePage
    {
        public AboutPage()
        {
            CurrentView = BaseSingleton<ViewContainer>.Instance.About;
        }
    }
}
