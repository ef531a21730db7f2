using System;
using RalsaTix.Library.Support;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalsaTix.Views.PopUpViews
{
    /// <summary>
    /// The web service's registration page; like LoginPopUp, the code of the redirect URI goes to
    /// OnClose as the sender, and the close button sends null.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPopUp : ContentView
    {
        public event EventHandler OnClose;

        public RegistrationPopUp()
        {
            InitializeComponent();
            webView.Source = ConfigValues.RegistrationUrl;
        }

        public void Show()
        {
            popup.Show(false);
        }

        void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url != null && e.Url.StartsWith(ConfigValues.RedirectUri, StringComparison.OrdinalIgnoreCase))
            {
                e.Cancel = true;
                OnClose?.Invoke(LoginPopUp.GetCode(e.Url), EventArgs.Empty);
                popup.Close();
            }
        }

        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            OnClose?.Invoke(null, EventArgs.Empty);
            popup.Close();
        }
    }
}
