using Xamarin.Forms;

namespace RalsaTix.Library.Controls
{
    /// <summary>
    /// A Label whose LineSpacing multiplies the line height; the Android renderer applies it.
    /// </summary>
    public class LineSpacingLabel : Label
    {
        public double LineSpacing { get; set; } = 1;
    }
}
