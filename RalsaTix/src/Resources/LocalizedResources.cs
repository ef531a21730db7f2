/*
 * Serves localized strings from the embedded "RalsaTix.Resources.Resource" set through a string
 * indexer, in the culture held by CurrentCultureInfo. Init must run first: it builds the
 * ResourceManager, sets the default thread cultures and subscribes to "CultureChanged" messages.
 * Each message swaps the lookup culture and raises PropertyChanged for "Item", so bindings on the
 * indexer read their strings again.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using SilentiumApps.Xamarin.Base.Base;
using Xamarin.Essentials;

namespace RalsaTix.Resources
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class LocalizedResources : BaseSingleton<LocalizedResources>, INotifyPropertyChanged
    {
        const string DEFAULT_LANGUAGE = "en";
        ResourceManager ResourceManager;
        CultureInfo CurrentCultureInfo;

        LocalizedResources()
        {

        }

        /// <summary>
        /// The indexer is named "Item" so that the property name raised in OnCultureChanged matches
        /// it.
        /// </summary>
        [IndexerName("Item")]
        public string this[string key]
        {
            get { return ResourceManager.GetString(key, CurrentCultureInfo); }
        }

		/// <summary>
		/// This sets only the default cultures for threads; the indexer's lookup culture stays as
		/// it was and no PropertyChanged is raised.
		/// </summary>
		public void ChangeCulture(string culture)
		{
            // Load culture language
            var ci = new CultureInfo(culture);

            CultureInfo.DefaultThreadCurrentCulture = ci;
            CultureInfo.DefaultThreadCurrentUICulture = ci;
        }

		void OnCultureChanged(object sender, string cultureName)
        {
            CurrentCultureInfo = new CultureInfo(cultureName);

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item"));
        }

        public void Init(string culture)
        {
            CurrentCultureInfo = new CultureInfo(culture);
            ResourceManager = new ResourceManager("RalsaTix.Resources.Resource", typeof(LocalizedResources).GetTypeInfo().Assembly);

            MessagingCenter.Subscribe<object, string>(this, "CultureChanged", OnCultureChanged);

            CultureInfo.DefaultThreadCurrentCulture = CurrentCultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = CurrentCultureInfo;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
