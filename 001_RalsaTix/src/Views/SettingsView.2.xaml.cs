using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalsaTix.Helpers;
using RalsaTix.Models;

namespace RalsaTix.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : ContentView {
        public SettingsView() {
            // Builds the markup layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
