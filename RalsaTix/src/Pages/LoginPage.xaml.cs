using RalsaTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalsaTix.Pages
{
    /// <summary>
    /// Sign-in page: e-mail sign-in and registration pop-ups, Facebook and Apple sign-in.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            // Set before InitializeComponent so each XAML binding resolves against this view model
            // as its element is created.
            BindingContext = new LoginPageViewModel();
            InitializeComponent();
        }
    }
}
