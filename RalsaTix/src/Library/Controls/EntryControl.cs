/*
 * Maps the XAML's custom placeholder, text size, placeholder colour and alignment names onto the
 * Entry's own properties, and exposes focusing as SetFocus.
 */
using Xamarin.Forms;

namespace RalsaTix.Library.Controls
{
    /// <summary>
    /// An Entry whose custom properties set the Entry's own; the Android renderer drops the native
    /// underline.
    /// </summary>
    public class EntryControl : Entry
    {
        /// <summary>
        /// Setting CustomPlaceholder copies the new value into Placeholder. Setting Placeholder
        /// directly does not change CustomPlaceholder, so the two can differ.
        /// </summary>
        public static readonly BindableProperty CustomPlaceholderProperty = BindableProperty.Create(nameof(CustomPlaceholder), typeof(string), typeof(EntryControl), null,
            propertyChanged: (bindable, oldValue, newValue) => ((EntryControl)bindable).Placeholder = (string)newValue);

        public string CustomPlaceholder
        {
            get => (string)GetValue(CustomPlaceholderProperty);
            set => SetValue(CustomPlaceholderProperty, value);
        }

        public double CustomTextSize
        {
            get => FontSize;
            set => FontSize = value;
        }

        public Color CustomPlaceholderTextColor
        {
            get => PlaceholderColor;
            set => PlaceholderColor = value;
        }

        public TextAlignment CustomTextAlignment
        {
            get => HorizontalTextAlignment;
            set => HorizontalTextAlignment = value;
        }

        /// <summary>
        /// This class only stores LineColor; it sets no Entry property from it.
        /// </summary>
        public Color LineColor { get; set; }

        public void SetFocus()
        {
            Focus();
        }
    }
}
