/*
 * Registers an AppCompat renderer for every Xamarin.Forms Picker on Android that removes the
 * native view's background and zeroes its top, right and bottom padding, keeping its left padding.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android.AppCompat;
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Picker), typeof(RalsaTix.Droid.Renderers.CustomPickerRenderer))]

namespace RalsaTix.Droid.Renderers
{
    public class CustomPickerRenderer : PickerRenderer
    {
        public CustomPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);

            // Control is null until the native view exists, so styling is skipped then.
            if (this.Control is not null)
            {
                this.Control.Background = null;
                this.Control.SetPadding(this.Control.PaddingLeft, 0, 0, 0);
            }
        }
    }
}
