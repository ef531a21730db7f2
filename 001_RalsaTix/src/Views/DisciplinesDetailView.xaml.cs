using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalsaTix.Models;
using RalsaTix.ViewModels;
using RalsaTix.ViewModels.Views;
using RalsaTix.Helpers;

namespace RalsaTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DisciplinesDetailView : ContentView
	{
        /// <summary>
        /// Discipline may be null; the view model receives it unchanged, so it must handle having
        /// no practice.
        /// </summary>
        public DisciplinesDetailView(DisciplineModel discipline = null)
        {
            // Binding context is set before InitializeComponent so XAML bindings resolve against
            // the view model when the layout is built.
            this.BindingContext = new DisciplinesDetailViewModel(discipline);
            InitializeComponent();
        }
    }
}
