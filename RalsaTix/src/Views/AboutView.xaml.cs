/*
 * Shows a compiled XAML content view whose bindings read from a new AboutViewModel.
 */
using RalsaTix.ViewModels.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutView : ContentView
    {
        public AboutView()
        {
            // Each view instance gets its own view model, assigned before the XAML is loaded.
            BindingContext = new AboutViewModel();
            InitializeComponent();
        }
    }
}
