/*
 * Code-behind for a compiled XAML page that gives each new instance its own
 * LayoutPageMasterViewModel as binding context, then builds the layout.
 */
using RalsaTix.ViewModels;
using Xamarin.Forms.Xaml;

namespace RalsaTix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LayoutPageMaster : Xamarin.Forms.ContentPage
    {
        #region CONSTRUCTOR
        
        public LayoutPageMaster()
        {
            BindingContext = new LayoutPageMasterViewModel();
            InitializeComponent();
        }
        #endregion
    }
}
