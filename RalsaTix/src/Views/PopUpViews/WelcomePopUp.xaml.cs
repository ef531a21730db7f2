/*
 * Wraps the XAML-defined welcome popup: Show opens it, and a tap on its close element raises
 * OnClose, then closes it.
 */
using System;
using SilentiumApps.Xamarin.Base.Popup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalsaTix.Views.PopUpViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePopUp : ContentView
    {
        private float marginBottom;

        public event EventHandler OnClose;

        public WelcomePopUp()
        {
            InitializeComponent();

            popup.BindingContext = new WelcomePopUpViewModel();

            // Bottom margin is 40 on Android and 20 on every other platform.
            marginBottom = Device.RuntimePlatform == Device.Android ? 40f : 20f;
            RootFrame.Margin = new Thickness(0, 0, 0, marginBottom);
            
        }

        public void Show()
        {
            popup.Show(false);
        }

        private void OnClosePopUpTapped(object sender, EventArgs e)
        {
            // Subscribers receive the boxed value true as sender, not this view.
            OnClose?.Invoke(true, EventArgs.Empty);

            popup.Close();
        }
    }
}
