using RalsaTix.Models;
using RalsaTix.ViewModels.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : ContentView
    {
		/// <summary>
		/// Each SettingsView gets its own new SettingsViewModel, so two instances of this view
		/// never share settings state.
		/// </summary>
		public SettingsView()
        {
            // set the view model for the settings view
            this.BindingContext = new SettingsViewModel();
            // BindingContext is assigned before InitializeComponent, so bindings in the layout
            // find the model when they are created.
            // Builds the markup layout; named elements stay null until this runs.
            InitializeComponent();
        }
	}
}
