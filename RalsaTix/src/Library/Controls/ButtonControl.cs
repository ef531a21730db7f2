using Xamarin.Forms;

namespace RalsaTix.Library.Controls
{
    /// <summary>
    /// A Button with the text size and attributes under the names the XAML uses.
    /// </summary>
    public class ButtonControl : Button
    {
        public double TextSize
        {
            get => FontSize;
            set => FontSize = value;
        }

        public FontAttributes TextAttribute
        {
            get => FontAttributes;
            set => FontAttributes = value;
        }

        /// <summary>
        /// Where the text should sit; Xamarin.Forms' Button has no text alignment, so it is only
        /// stored.
        /// </summary>
        public LayoutOptions ContentHorizontalOptions { get; set; }
    }
}
