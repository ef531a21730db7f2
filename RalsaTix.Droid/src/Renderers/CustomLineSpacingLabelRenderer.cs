/*
 * Registers an Android renderer for LineSpacingLabel that applies the label's LineSpacing as a
 * multiplier on the native text view's line height, then requests a new layout so the changed
 * height takes effect.
 */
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
        /// Set on each new element, so a reused renderer reads the label it now shows.
        /// </summary>
        protected LineSpacingLabel LineSpacingLabel { get; private set; }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                LineSpacingLabel = (LineSpacingLabel)base.Element;
            }

            var lineSpacing = LineSpacingLabel.LineSpacing;
            Control.SetLineSpacing(1, (float)lineSpacing);
            UpdateLayout();
        }
    }
}
