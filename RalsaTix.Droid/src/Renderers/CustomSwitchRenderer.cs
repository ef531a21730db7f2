/*
 * Registers a renderer for every Xamarin.Forms Switch on Android that tints the thumb with a white
 * multiply filter and colours the track with the switch's OnColor while checked. OnElementChanged
 * stores the element, the OnColor and the track's current color filter, styles the present state
 * and subscribes to the native checked-change event. OnCheckedChange restyles on each toggle,
 * restoring the saved track filter when unchecked, and copies the native state back to IsToggled.
 * Dispose removes the subscription.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Switch), typeof(RalsaTix.Droid.Renderers.CustomSwitchRenderer))]

namespace RalsaTix.Droid.Renderers
{
    public class CustomSwitchRenderer : SwitchRenderer
    {
        private Xamarin.Forms.Switch OriginElement;
        private Android.Graphics.Color trackColor;
        private ColorFilter trackDefaultColor;

        Android.Graphics.Color whiteColor = new Android.Graphics.Color(255, 255, 255);

        public CustomSwitchRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Switch> e)
        {
            base.OnElementChanged(e);

            if (this.Control is not null)
            {
                this.OriginElement = e.NewElement;
                this.trackColor = e.NewElement.OnColor.ToAndroid();
                // Read before this renderer sets any filter, so it holds the filter that
                // unchecking later puts back on the track.
                this.trackDefaultColor = this.Control.TrackDrawable.ColorFilter;

                if (this.Control.Checked)
                {
                    this.Control.ThumbDrawable.SetColorFilter(whiteColor, PorterDuff.Mode.Multiply);
                    this.Control.TrackDrawable.SetColorFilter(trackColor, PorterDuff.Mode.DstAtop);
                }
                else
                {
                    this.Control.ThumbDrawable.SetColorFilter(whiteColor, PorterDuff.Mode.Multiply);
                }

                // Unsubscribed first so a reused renderer keeps one subscription, which Dispose
                // removes.
                this.Control.CheckedChange -= this.OnCheckedChange;
                this.Control.CheckedChange += this.OnCheckedChange;
            }
        }

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (this.Control.Checked)
            {
                this.Control.ThumbDrawable.SetColorFilter(whiteColor, PorterDuff.Mode.Multiply);
                this.Control.TrackDrawable.SetColorFilter(trackColor, PorterDuff.Mode.DstAtop);
            }
            else
            {
                this.Control.ThumbDrawable.SetColorFilter(whiteColor, PorterDuff.Mode.Multiply);
                this.Control.TrackDrawable.SetColorFilter(trackDefaultColor);
            }

            // Pushes the native state back to the Forms element, so bindings on IsToggled see the
            // user's tap.
            this.OriginElement.IsToggled = this.Control.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            this.Control.CheckedChange -= OnCheckedChange;

            base.Dispose(disposing);
        }
    }
}
