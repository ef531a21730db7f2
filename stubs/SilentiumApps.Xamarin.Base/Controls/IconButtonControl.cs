// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): an icon that runs
// Command when tapped.
using System.Windows.Input;
using Xamarin.Forms;

namespace SilentiumApps.Xamarin.Base.Controls
{
    public class IconButtonControl : ContentView
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(IconButtonControl), null,
            propertyChanged: (b, o, n) => ((IconButtonControl)b).tap.Command = (ICommand)n);

        readonly Image image = new Image { Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        readonly TapGestureRecognizer tap = new TapGestureRecognizer();
        string icon;

        public IconButtonControl()
        {
            Content = image;
            GestureRecognizers.Add(tap);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public string Icon
        {
            get => icon;
            set { icon = value; image.Source = value; }
        }

        public double IconWidth
        {
            get => image.WidthRequest;
            set => image.WidthRequest = value;
        }

        public double IconHeight
        {
            get => image.HeightRequest;
            set => image.HeightRequest = value;
        }
    }
}
