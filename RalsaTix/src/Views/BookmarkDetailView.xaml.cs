/*
 * Bookmark detail panel whose XAML is bound to a new view model created per instance.
 */
using RalsaTix.ViewModels;
using RalsaTix.ViewModels.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalsaTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BookmarkDetailView : ContentView
	{
		public BookmarkDetailView ()
		{
			// The binding context is set before InitializeComponent builds the XAML children.
			BindingContext = new BookmarkDetailViewModel();
			
			InitializeComponent ();
		}
	}
}
