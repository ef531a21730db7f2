/*
 * Shows a popup that lists the text of a discipline's reading verses under its scripture reference
 * title. The constructor sets the title and the margins, and on iOS a light status bar. Show opens
 * the popup and then loads the verses one by one into the container while the loader is visible.
 * Closing restores the black status bar on iOS.
 */
using System;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Controls;
using SilentiumApps.Xamarin.Base.Popup;
using SilentiumApps.Xamarin.Base.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalsaTix.Library.Interfaces;
using RalsaTix.Library.Managers;
using RalsaTix.Models;

namespace RalsaTix.Views.PopUpViews {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ScripturePopUp : ContentView {
		DisciplineModel Model;
		public ScripturePopUp (DisciplineModel discipline) {
			if (Device.RuntimePlatform == Device.iOS) {
				DependencyService.Get<IPageService> ().SetStatusBarStyleToLight ();
			}
			Model = discipline;
			InitializeComponent ();

			popup.BindingContext = new BookmarkPopUpViewModel ();
			var margin = 0f;
			var isIphoneX = BaseSingleton<DeviceService>.Instance.IsIphoneX ();
			var bottomMargin = Device.RuntimePlatform == Device.Android ? margin + 20f : margin;
			// Because margin is zero, an iPhone X gets a top margin of 20 and Android gets a
			// bottom margin of 20.
			root.Margin = new Thickness (margin, margin + (isIphoneX ? 20 : 0), margin, bottomMargin);
			TitleLabel.Text = discipline.ScriptureReference;
		}

		public void Show () {
			popup.Show (false);
			// Init is async void, so Show returns before any verse is loaded.
			Init ();
		}

		async void Init () {
			loader.IsVisible = true;
			loader.IsLoading = true;
			if (Model != null && Model.ReadingVerseIds != null && Model.ReadingVerseIds.Count > 0) {
				foreach (var id in Model.ReadingVerseIds) {
					try {
						// Verses are fetched in order. An id whose fetch or format throws is
						// skipped, and the remaining ids still load.
						var model = await BaseSingleton<DataManager>.Instance.GetBibleVerse (id);
						var text = string.Format ("{0}:{1} {2}", model.Chapter, model.Verse, model.Text);
						scripturesContainer.Children.Add (new Label {
							TextColor = (Color) Application.Current.Resources ["ColorBlack"],
							FontSize = (double) Application.Current.Resources ["Medium"],
							Text = text
						});
					} catch {

					}
				}
			}
			// This is also reached when there are no verse ids, so the loader is always hidden
			// afterwards.
			loader.IsVisible = false;
			loader.IsLoading = false;
		}

		void OnCloseButtonTapped (object sender, EventArgs e) {
			if (Device.RuntimePlatform == Device.iOS) {
				DependencyService.Get<IPageService> ().SetStatusBarStyleToBlack ();
			}
			popup.Close ();
		}
	}
}
