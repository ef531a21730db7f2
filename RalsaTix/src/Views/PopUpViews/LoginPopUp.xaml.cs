using System;
using System.Net;
using RalsaTix.Library.Support;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalsaTix.Views.PopUpViews
{
    /// <summary>
    /// The web service's sign-in (or registration) page. When it sends the web view to the redirect URI, the
    /// address's code goes to OnClose as the sender; the close button sends null.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPopUp : ContentView
    {
        public event EventHandler OnClose;

        public LoginPopUp() : this(ConfigValues.LoginUrl)
        {
        }

        protected LoginPopUp(string url)
        {
            InitializeComponent();
            webView.Source = url;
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
                OnClose?.Invoke(GetCode(e.Url), EventArgs.Empty);
                popup.Close();
            }
        }

        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            OnClose?.Invoke(null, EventArgs.Empty);
            popup.Close();
        }

        /// <summary>
        /// The decoded value of the address's code query parameter, or null when it has none.
        /// </summary>
        static string GetCode(string url)
        {
            var query = url.IndexOf('?') < 0 ? "" : url.Substring(url.IndexOf('?') + 1);
            foreach (var pair in query.Split('&'))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                if (parts.Length == 2 && parts[0] == "code")
                    return WebUtility.UrlDecode(parts[1]);
            }
            return null;
        }
    }
}
