/*
 * Hosts the bookmarks list, giving it a new BookmarksViewModel before the XAML's bindings are
 * built.
 */
using RalsaTix.ViewModels.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookmarksView : ContentView
    {
        public BookmarksView()
        {
            BindingContext = new BookmarksViewModel();
            InitializeComponent();
        }
    }
}
