using RalsaTix.Library.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalsaTix.Pages
{
    /// <summary>
    /// Page XAML.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstProfilePage : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FirstProfilePage"/> class.
        /// </summary>
        public FirstProfilePage()
        {
            // Set before InitializeComponent so each XAML binding resolves against this view model
            // as its element is created.
            BindingContext = new FirstProfilePageViewModel();
            InitializeComponent();
        }
    }
}
