/*
 * A compiled XAML content view that binds to its own ProfileViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalsaTix.ViewModels.Views;

namespace RalsaTix.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileView : ContentView {
        public ProfileView() {
            // The context is set before the XAML loads, so bindings start with it present.
            BindingContext = new ProfileViewModel();
            InitializeComponent();
        }
    }
}
