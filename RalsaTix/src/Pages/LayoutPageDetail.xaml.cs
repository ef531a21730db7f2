/*
 * Page whose compiled XAML binds to a fresh LayoutPageDetailViewModel.
 */
using RalsaTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalsaTix.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LayoutPageDetail : ContentPage
    {
		public LayoutPageDetail ()
		{
            // Set before InitializeComponent, so XAML bindings find the view model when created.
            BindingContext = new LayoutPageDetailViewModel();
            InitializeComponent ();
		}
	}
}
