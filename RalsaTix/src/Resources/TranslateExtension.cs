/*
 * XAML markup extension that turns the resource key in Text into a localized string, using one
 * ResourceManager shared by all instances and created on first use; a key with no entry comes back
 * unchanged.
 */
namespace RalsaTix.Resources
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Resources;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    /// <summary>
    /// Naming Text as the content property lets the key be written positionally inside the markup
    /// braces.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        CultureInfo CultureInfo;
        const string ResourceId = "RalsaTix.Resources.Resource";
        public string Text { get; set; }
        public TranslateExtension()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo;
            Resource.Culture = CultureInfo;
        }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return "";
            }
            // GetString returns null for a key absent from the resources, which the next check
            // turns into the raw key.
            string ret = ResMgr.Value.GetString(Text, CultureInfo);
            if (ret == null)
            {
                ret = Text;
            }
            return ret;
        }
        /// <summary>
        /// Lazy delays building the manager until the first lookup, and ResourceId must match the
        /// base name of the embedded resource in this assembly.
        /// </summary>
        static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));
    }
}
