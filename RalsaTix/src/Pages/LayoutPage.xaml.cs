/*
 * Hosts a master/detail layout whose menu pane can be toggled, and sends the hardware back button
 * through the shared page manager whenever the detail view model shows its own back button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalsaTix.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LayoutPage : MasterDetailPage
	{
		//---------------------------------------------------

		public LayoutPageMaster LayoutPageMaster => MasterPage;
		public LayoutPageDetail LayoutPageDetail => DetailPage;

		/// <summary>
		/// These direct casts throw if a pane's BindingContext is not the expected view model type.
		/// </summary>
		public ViewModels.LayoutPageMasterViewModel LayoutPageMasterViewModel => (ViewModels.LayoutPageMasterViewModel)MasterPage.BindingContext;
		public ViewModels.LayoutPageDetailViewModel LayoutPageDetailViewModel => (ViewModels.LayoutPageDetailViewModel)DetailPage.BindingContext;

		//---------------------------------------------------

		public LayoutPage()
		{
			InitializeComponent();
		}

		//---------------------------------------------------

		public void ToggleMenu()
		{
			// Flipping IsPresented shows or hides the menu pane.
			IsPresented = !IsPresented;
		}

		protected override bool OnBackButtonPressed()
		{
			if (LayoutPageDetailViewModel.ShowButtonBack)
			{
				Managers.PageManager.Instance.GoBack(null);
				// Returning true marks the press as handled, so the platform does not also pop or
				// close the page.
				return true;
			}

			return base.OnBackButtonPressed();
		}

		//---------------------------------------------------
	}
}
