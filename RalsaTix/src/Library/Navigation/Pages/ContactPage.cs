/*
 * Contact page showing the shared contact view, with navigation left to BasePage.
 */
using SilentiumApps.Xamarin.Base.Base;
using RalsaTix.Support;

namespace RalsaTix.Library.Navigation.Pages
{
    public class ContactPage : BasePage
    {
        public ContactPage()
        {
            CurrentView = BaseSingleton<ViewContainer>.Instance.Contact;
        }
    }
}
