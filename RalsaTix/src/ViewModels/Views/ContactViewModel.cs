/*
 * Loads the contact page's title from the localized strings, and offers two commands that pass the
 * platform a help address or a mail link to open.
 */
using System;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using RalsaTix.Library.Support;
using RalsaTix.Resources;

namespace RalsaTix.ViewModels.Views
{
    /// <summary>
    /// Contact page view model: opens the help page or a mail to the support address.
    /// </summary>
    public class ContactViewModel : BaseViewModel, IViewModel
    {
        public string TitlePage { get; set; }
        public LocalizedResources Resources { get; private set; }

        public ContactViewModel()
        {
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }

        public void Load(BasePageArgs args = null)
        {
            // Load ignores its args, so the title comes only from the resources.
            TitlePage = Resources["contact_title_text"];
        }

        /// <summary>
        /// These IViewModel callbacks have nothing to do on this page.
        /// </summary>
        public void OnBackAction()
        {
        }

        public void OnNotificationReceived()
        {
        }

        public void OnResume()
        {
        }

        public void Refresh(BasePageArgs args = null)
        {
        }

        [CommandViewModel]
        public void OnSupportTapped(object state)
        {
            // new Uri throws if ConfigValues.HelpUrl is not an absolute address.
            Xamarin.Forms.Device.OpenUri(new Uri(ConfigValues.HelpUrl));
        }

        /// <summary>
        /// The address is the one the page shows.
        /// </summary>
        [CommandViewModel]
        public void OnSupportEmailTapped(object state)
        {
            // The mailto: prefix makes the platform open a mail app addressed to the support
            // address.
            Xamarin.Forms.Device.OpenUri(new Uri("mailto:" + Resources["contact_supportemail_text"]));
        }
    }
}
