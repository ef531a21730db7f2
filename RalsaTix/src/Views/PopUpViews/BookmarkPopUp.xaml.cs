/*
 * Shows a popup for editing a bookmark's note and moves its frame margins when the keyboard
 * service reports the keyboard opening or closing. Saving copies the editor text and current time
 * onto the bookmark, then raises OnClose. Both the save and close paths clear the keyboard toggle
 * actions before closing the popup.
 */
using System;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalsaTix.Models;
using Device = Xamarin.Forms.Device;

namespace RalsaTix.Views.PopUpViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookmarkPopUp : ContentView
    {
        BookmarkModel Model;
        string disciplineId;
        public event EventHandler OnClose;

        float margin;
        float marginBottom;

        public BookmarkPopUp(BookmarkModel bookmark)
        {
            Model = bookmark;
            InitializeComponent();
            popup.BindingContext = new BookmarkPopUpViewModel();
            margin = 50;
            // Example: on Android the bottom margin is 50 + 20 + 30 = 100; on other platforms it
            // is 80.
            marginBottom = (Device.RuntimePlatform == Device.Android) ? margin+20 : margin;
            marginBottom += 30;
            RootFrame.Margin = new Thickness(margin, margin+30, margin, marginBottom);
            BaseSingleton<KeyboardService>.Instance.SetEvent(KeyboardToggle);
            disciplineId = Model.DisciplineId;
            editor.Text = (!string.IsNullOrEmpty(Model.Note) ? Model.Note : "");
        }

        public void Show()
        {
            popup.Show(false);
        }

        void OnSaveTapped(object sender, System.EventArgs e)
        {
            Model.Note = editor.Text;
            Model.Date = DateTime.Now;
            // The edited bookmark is passed as the sender, so the subscriber receives the updated
            // model.
            OnClose.Invoke(Model, EventArgs.Empty);
            BaseSingleton<KeyboardService>.Instance.ClearKeyboardToggleActions();
            popup.Close();
        }

        async void OnClosePopUpTapped(object sender, System.EventArgs e)
        {
            // Two 50 ms fades give tap feedback before the popup closes.
            await closeButton.FadeTo(0.5, 50, Easing.Linear);
            await closeButton.FadeTo(1, 50, Easing.Linear);
            BaseSingleton<KeyboardService>.Instance.ClearKeyboardToggleActions();
            popup.Close();
        }

        void KeyboardToggle(object sender, EventArgs args)
        {
            // The keyboard service passes the open state as a boxed bool in sender. When the
            // keyboard is open, the top margin drops by 30 and the bottom margin grows by 130.
            if ((bool)sender)
                RootFrame.Margin = new Thickness(margin, margin, margin, marginBottom+130);
            else
                RootFrame.Margin = new Thickness(margin, margin + 30, margin, marginBottom);
        }
    }
}
