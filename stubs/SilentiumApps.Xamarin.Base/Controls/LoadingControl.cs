// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): a busy indicator
// that spins while IsLoading, drawn in PointColor.
using Xamarin.Forms;

namespace SilentiumApps.Xamarin.Base.Controls
{
    public class LoadingControl : ContentView
    {
        public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(LoadingControl), false,
            propertyChanged: (b, o, n) => ((LoadingControl)b).indicator.IsRunning = (bool)n);

        public static readonly BindableProperty PointColorProperty = BindableProperty.Create(nameof(PointColor), typeof(Color), typeof(LoadingControl), Color.Default,
            propertyChanged: (b, o, n) => ((LoadingControl)b).indicator.Color = (Color)n);

        readonly ActivityIndicator indicator = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

        public LoadingControl()
        {
            Content = indicator;
        }

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }

        public Color PointColor
        {
            get => (Color)GetValue(PointColorProperty);
            set => SetValue(PointColorProperty, value);
        }
    }
}
