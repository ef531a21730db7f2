/*
 * Shows an author's name and formatted bio in a popup. The constructor fills the labels and pads
 * the root, adding top space when IsIphoneX reports true and bottom space on Android. Show then
 * opens the popup, and the close button's tap handler closes it.
 */
using SilentiumApps.Xamarin.Base.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalsaTix.Models;
using System;
using SilentiumApps.Xamarin.Base.Base;

namespace RalsaTix.Views.PopUpViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthorPopUp : ContentView
    {
        #region Constructor
        public AuthorPopUp(AuthorModel author)
        {
            InitializeComponent();

            // The popup gets a fresh view model on each construction, so no state carries over
            // between authors.
            popup.BindingContext = new BookmarkPopUpViewModel();

            float margin = 0;
            var isIphoneX = BaseSingleton<DeviceService>.Instance.IsIphoneX();

            var bottomMargin = Device.RuntimePlatform == Device.Android ? margin + 20 : margin;
            // Thickness takes left, top, right, bottom, so bottomMargin lands at the bottom. With
            // margin 0, Android gets 0,0,0,20 and a notched iPhone gets 0,20,0,0.
            root.Margin = new Thickness(margin, margin + (isIphoneX ? 20 : 0), margin, bottomMargin);

            AuthorNameLabel.Text = author.Name;
            AuthorDescriptionLabel.Text = author.FormattedBioText;
        }

        public void Show()
        {
            // Opens at once with no animation.
            popup.Show(animated: false);
        }

        private void OnCloseButtonTapped(object sender, EventArgs e)
        {
            popup.Close();
        }

        #endregion
    }
}
