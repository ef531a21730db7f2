/*
 * Backs an about page: Load sets the localized page title, the other IViewModel lifecycle members
 * do nothing, and OnReadMore opens the configured about address through Device.OpenUri.
 */
using System;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using RalsaTix.Library.Support;
using RalsaTix.Resources;

namespace RalsaTix.ViewModels.Views
{
    public class AboutViewModel : BaseViewModel, IViewModel
    {
        /// <summary>
        /// A plain auto-property, not stored through GetValue/SetValue, and set only in Load.
        /// </summary>
        public string TitlePage { get; set; }
        public LocalizedResources Resources { get; private set; }

        public AboutViewModel()
        {
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }

        public void Load(BasePageArgs args = null)
        {
            TitlePage = Resources["about_page_title"];
        }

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
        public void OnReadMore(object state)
        {
            // new Uri throws UriFormatException if ConfigValues.AboutUrl is not a valid absolute
            // URI.
            Xamarin.Forms.Device.OpenUri(new Uri(ConfigValues.AboutUrl));
        }
    }
}
