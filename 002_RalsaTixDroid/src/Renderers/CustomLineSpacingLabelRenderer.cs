using Android.Content;
using RalsaTix.Library.Controls;
using Xamarin.Forms.Platform.Android;
[assembly: Xamarin.Forms.ExportRenderer(typeof(LineSpacingLabel), typeof(RalsaTix.Droid.Renderers.CustomLineSpacingLabelRenderer))]

namespace RalsaTix.Droid.Renderers
{
    public class CustomLineSpacingLabelRenderer : LabelRenderer
    {
        public CustomLineSpacingLabelRenderer(Context context) : base(context)
        {

        }

        /// <summary>
        /// Set only when there was no previous element, then reused on later element changes.
        /// </summary>
        protected LineSpacingLabel LineSpacingLabel { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement == null)
            {
                // Cast fails if this renderer is attached to a plain Label.
                LineSpacingLabel = (LineSpacingLabel)base.Element;
            }

            var lineSpacing = LineSpacingLabel.LineSpacing;
            // Adds no extra pixels and scales line height by the LineSpacing multiplier, e.g. 1.5
            // gives one and a half lines.
            Control.SetLineSpacing(1, (float)lineSpacing);
            UpdateLayout();
        }
    }
}
