/*
 * Hosts a compiled XAML view that creates and binds its own view model.
 */
using RalsaTix.ViewModels.Views;
using Xamarin.Forms.Xaml;

namespace RalsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisciplinesCarouselView : Xamarin.Forms.ContentView
    {
        public DisciplinesCarouselView()
        {
            // Setting this context explicitly stops the view from inheriting its parent page's
            // binding context.
            BindingContext = new DisciplinesCarouselViewModel();
            InitializeComponent();
        }
    }
}
