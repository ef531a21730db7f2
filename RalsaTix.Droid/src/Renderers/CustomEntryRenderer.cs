/*
 * Registers an Android renderer for EntryControl that removes the native edit text's default
 * background, and with it the underline, and zeroes its top, right and bottom padding while
 * keeping its left padding.
 */
using Android.Content;
using RalsaTix.Library.Controls;
using Xamarin.Forms.Platform.Android;
[assembly: Xamarin.Forms.ExportRenderer(typeof(EntryControl), typeof(RalsaTix.Droid.Renderers.CustomEntryRenderer))]

namespace RalsaTix.Droid.Renderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            // Control or Element is null when the renderer is being detached, so there is nothing
            // to restyle.
            if (Control is null || Element is null)
            {
                return;
            }
            else
            {
                this.Control.Background = null;
                this.Control.SetPadding(this.Control.PaddingLeft, 0, 0, 0);
            }
        }
    }
}
