/*
 * Decides which page is the application's main page and relays navigation into the layout page.
 * Init must run first: it creates the NavigationManager and wires its page, back, view,
 * back-button and multi-view events to handlers that write into LayoutPage's detail view model.
 * After that, InitWithoutSession, InitWithSession, DoLogin or OpenFromNotification pick the main
 * page. The paths that show the layout create a new LayoutPage before NavigationManager.Init,
 * because those handlers and ChangeSubscriptedMode read LayoutPage. The Go methods close the menu
 * when asked and pass on to NavigationManager, and each pop-up helper creates a pop-up, attaches
 * any close handler and shows it.
 */
using System;
using System.Threading.Tasks;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using RalsaTix.Library.Interfaces;
using RalsaTix.Library.Managers;
using RalsaTix.Library.Navigation;
using RalsaTix.Models;
using RalsaTix.Pages;
using RalsaTix.Support;
using RalsaTix.Views.PopUpViews;
using Xamarin.Forms;

namespace RalsaTix.Managers
{
    /// <summary>
    /// Owns the application's main page: the login page, the first profile page or the layout page,
    /// whose detail shows the views the NavigationManager switches to; also opens the pop-ups.
    /// </summary>
    public class PageManager : BaseSingleton<PageManager>
    {
        #region VARIABLES

        /// <summary>
        /// Created by Init; every navigation, tab and back call goes through it and would hit a
        /// null reference before Init.
        /// </summary>
        NavigationManager NavigationManager;
        /// <summary>
        /// Replaced by each ShowLayoutPage and null until the first one. Layout, title, menu and
        /// subscription calls need a layout path to have run.
        /// </summary>
        LayoutPage LayoutPage;

        #endregion

        #region EVENTS

        /// <summary>
        /// Raised by OpenSearchBox, with PageManager as the sender and empty arguments.
        /// </summary>
        public event EventHandler OnSearchIconTapped;

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// The constructor is private, so other code cannot create a PageManager with new.
        /// </summary>
        PageManager() { }

        #endregion

        #region INIT

        public void Init()
        {
            NavigationManager = new NavigationManager();
            // The sender is the page to show. A normal change loads its view model, while a change
            // from back refreshes it (see ShowPage).
            NavigationManager.OnPageChange += (s, e) => ShowPage((BasePage)s, false);
            NavigationManager.OnPageChangeFromBack += (s, e) => ShowPage((BasePage)s, true);
            // A view change only swaps the detail content; unlike ShowPage, it neither loads the
            // view model nor sets the title.
            NavigationManager.OnViewChange += (s, e) => LayoutPage.LayoutPageDetailViewModel.ContentView = ((BasePage)s).GetView();
            // The sender carries the back button's visibility as a boxed bool.
            NavigationManager.OnSetBackButtonVisibility += (s, e) => LayoutPage.LayoutPageDetailViewModel.ShowButtonBack = (bool)s;
            NavigationManager.OnMultiView += OnMultiView;
        }

        public void InitWithoutSession()
        {
            // This replaces the whole main page and drops any LayoutPage that was shown.
            Application.Current.MainPage = new LoginPage();
        }

        public void InitWithSession()
        {
            // The stored HasProfile flag decides between the first-profile page and the layout
            // page.
            DoLogin(BaseSingleton<DataManager>.Instance.HasProfile);
        }

        public void OpenFromNotification(PageArgs args)
        {
            // Uses the stored subscription flag without asking the server, and starts navigation
            // in notification mode with the tapped notification's args.
            ShowLayoutPage();
            StartNavigation(BaseSingleton<DataManager>.Instance.HasSubcriptions, true, args);
        }

        /// <summary>
        /// Without a profile the first profile page opens; otherwise, once the subscription is
        /// known, the layout page on the reading carousel for subscribers and on the subscriptions
        /// page for the others.
        /// </summary>
        public async void DoLogin(bool hasProfile)
        {
            if (!hasProfile)
            {
                // This page is not shown through ShowPage, so its view model is loaded here by
                // hand.
                var firstProfilePage = new FirstProfilePage();
                ((IViewModel)firstProfilePage.BindingContext).Load();
                Application.Current.MainPage = firstProfilePage;
                return;
            }

            bool hasSubscription;
            // When the subscription check throws, the last stored flag is used instead, so the
            // login still reaches the layout page.
            try
            {
                hasSubscription = await BaseSingleton<DataManager>.Instance.CheckUserSubscription();
            }
            catch
            {
                hasSubscription = BaseSingleton<DataManager>.Instance.HasSubcriptions;
            }

            // The layout page must exist before StartNavigation, because ChangeSubscriptedMode
            // writes to it.
            ShowLayoutPage();
            StartNavigation(hasSubscription, false, null);
        }

        public void DoLogout()
        {
            // Session and settings are cleared first. Cookies are cleared next, only when the
            // platform registered the service, since Get returns null otherwise. Then the login
            // page is shown.
            BaseSingleton<DataManager>.Instance.CleanSessionAndConfigurations();
            DependencyService.Get<IClearCookiesService>()?.Clear();
            InitWithoutSession();
        }

        void ShowLayoutPage()
        {
            // A new LayoutPage each time; the earlier one is dropped along with its detail state.
            LayoutPage = new LayoutPage();
            Application.Current.MainPage = LayoutPage;
        }

        void StartNavigation(bool hasSubscription, bool fromNotification, PageArgs args)
        {
            // Stores the flag and sets the menu without opening the carousel, before navigation
            // starts.
            ChangeSubscriptedMode(hasSubscription, false);
            NavigationManager.Init(hasSubscription, fromNotification, args);
        }

        #endregion

        #region NAVIGATION EVENTS

        /// <summary>
        /// Shows the page's view, loads its view model (or refreshes it when coming back) and takes
        /// its title.
        /// </summary>
        void ShowPage(BasePage page, bool fromBack)
        {
            var detail = LayoutPage.LayoutPageDetailViewModel;
            var view = page.GetView();

            detail.ContentView = view;
            // Reset before Load, so a view model that calls SetSearchButton(true) while loading
            // keeps the button visible.
            detail.HasSearchButton = false;

            // A null view, or one whose binding context is not an IViewModel, is shown as it is:
            // nothing is loaded and the previous title stays.
            if (view?.BindingContext is IViewModel viewModel)
            {
                if (fromBack)
                    viewModel.Refresh(page.Args);
                else
                    viewModel.Load(page.Args);

                // The title is read after Load or Refresh, so a title set during either is the one
                // shown.
                detail.Title = viewModel.TitlePage;
            }
        }

        void OnMultiView(object sender, EventArgs e)
        {
            var page = (BasePage)sender;
            var views = page.GetViewList();
            var detail = LayoutPage.LayoutPageDetailViewModel;

            // Tabs appear only with two or more views. For example, a single view gives no tabs,
            // though it still goes into ViewItems.
            detail.HasTabs = views != null && views.Count > 1;
            detail.ViewItems = views;
            // The page's current view id becomes the selected tab index.
            detail.SelectedIndex = page.GetViewId();
        }

        #endregion

        #region LAYOUT

        public void GoBack(PageArgs args = null)
        {
            NavigationManager.GoBack(args);
        }

        public void ToggleMenu()
        {
            LayoutPage.ToggleMenu();
        }

        public void OnChangeTab(int position)
        {
            // A tab tap selects the page's view by its position.
            NavigationManager.SetView(position);
        }

        public void OpenSearchBox()
        {
            OnSearchIconTapped?.Invoke(this, EventArgs.Empty);
        }

        public void SetSearchButton(bool visible)
        {
            LayoutPage.LayoutPageDetailViewModel.HasSearchButton = visible;
        }

        public void SetTitle(string text)
        {
            LayoutPage.LayoutPageDetailViewModel.Title = text;
        }

        /// <summary>
        /// Does the same as SetTitle.
        /// </summary>
        public void ChangeTitle(string text)
        {
            SetTitle(text);
        }

        /// <summary>
        /// Stores the subscription state and shows the subscribers' menu entries only to
        /// subscribers; openReading opens the reading carousel.
        /// </summary>
        public void ChangeSubscriptedMode(bool hasSubscription, bool openReading)
        {
            // DataManager's flag is what OpenFromNotification and the fallback path of DoLogin
            // read later.
            BaseSingleton<DataManager>.Instance.HasSubcriptions = hasSubscription;
            LayoutPage.LayoutPageMasterViewModel.IsUserSubscribed = hasSubscription;

            // The carousel opens with fromMenu set to true and no args.
            if (openReading)
                NavigationManager.GoCarousel(null, true);
        }

        #endregion

        #region PAGES

        public void GoDisciplinesPage(PageArgs args, bool fromMenu = false)
        {
            CloseMenu(fromMenu);
            NavigationManager.GoDisciplinesPage(args, fromMenu);
        }

        public void GoDisciplineDetailPage(PageArgs args, bool fromMenu = false)
        {
            CloseMenu(fromMenu);
            NavigationManager.GoDisciplineDetailPage(args, fromMenu);
        }

        public void GoBookmarksPage(PageArgs args, bool fromMenu = false)
        {
            CloseMenu(fromMenu);
            NavigationManager.GoBookmarksPage(args, fromMenu);
        }

        public void GoBookmarkDetailPage(PageArgs args, bool fromMenu = false)
        {
            CloseMenu(fromMenu);
            NavigationManager.GoBookmarkDetailPage(args, fromMenu);
        }

        public void GoSubscriptionsPage(PageArgs args, bool fromMenu = false)
        {
            CloseMenu(fromMenu);
            NavigationManager.GoSubscriptionsPage(args, fromMenu);
        }

        public void GoProfilePage(PageArgs args, bool fromMenu = false)
        {
            CloseMenu(fromMenu);
            NavigationManager.GoProfilePage(args, fromMenu);
        }

        public void GoSettingsPage(PageArgs args, bool fromMenu = false)
        {
            CloseMenu(fromMenu);
            NavigationManager.GoSettingsPage(args, fromMenu);
        }

        public void GoContactPage(PageArgs args, bool fromMenu = false)
        {
            CloseMenu(fromMenu);
            NavigationManager.GoContactPage(args, fromMenu);
        }

        public void GoAboutPage(PageArgs args, bool fromMenu = false)
        {
            CloseMenu(fromMenu);
            NavigationManager.GoAboutPage(args, fromMenu);
        }

        public void GoCarouselPage(PageArgs args, bool fromMenu = false)
        {
            CloseMenu(fromMenu);
            NavigationManager.GoCarousel(args, fromMenu);
        }

        /// <summary>
        /// Only calls made from the menu hide its flyout; calls made from inside a page leave
        /// IsPresented alone.
        /// </summary>
        void CloseMenu(bool fromMenu)
        {
            if (fromMenu)
                LayoutPage.IsPresented = false;
        }

        #endregion

        #region POPUPS

        public void OpenLoginPopUp(EventHandler onClose)
        {
            var popUp = new LoginPopUp();
            // The caller's handler is attached before Show, so it is in place when the pop-up
            // closes.
            popUp.OnClose += onClose;
            popUp.Show();
        }

        public void OpenRegistrationPopUp(EventHandler onClose)
        {
            var popUp = new RegistrationPopUp();
            popUp.OnClose += onClose;
            popUp.Show();
        }

        public void OpenWelcomePopUp(EventHandler onClose)
        {
            var popUp = new WelcomePopUp();
            popUp.OnClose += onClose;
            popUp.Show();
        }

        public void OpenBookmarkPopUp(BookmarkModel bookmark, EventHandler onClose)
        {
            var popUp = new BookmarkPopUp(bookmark);
            popUp.OnClose += onClose;
            popUp.Show();
        }

        public void OpenScripturePopUp(DisciplineModel discipline)
        {
            // No close handler is attached: the scripture and author pop-ups report nothing back
            // to the caller.
            new ScripturePopUp(discipline).Show();
        }

        public void OpenAuthorPopUp(AuthorModel author)
        {
            new AuthorPopUp(author).Show();
        }

        /// <summary>
        /// Returns the text of the button chosen on the main page's action sheet.
        /// </summary>
        public Task<string> DisplayAlertSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            // Uses whatever page is the main page at the time of the call, so it works whether or
            // not a layout page is shown.
            return Application.Current.MainPage.DisplayActionSheet(title, cancel, destruction, buttons);
        }

        #endregion
    }
}
