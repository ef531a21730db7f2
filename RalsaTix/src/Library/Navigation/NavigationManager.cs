/*
 * Central INavigation host that keeps the current page, forwards every query and Go* request to
 * it, and turns page and view switches into events for the UI. Pages call back into ChangePage and
 * ChangeView through the delegate that Init hands them. Init must therefore run before any other
 * member, which would otherwise reach a null CurrentPage. Each Go*Page call lets the current
 * page's override decide where to go.
 */
using SilentiumApps.Xamarin.Base.Base;
using System;
using System.Collections.Generic;
using RalsaTix.Library.Navigation.Pages;
using RalsaTix.Support;

namespace RalsaTix.Library.Navigation
{
    public class NavigationManager : INavigation
	{
        public event EventHandler OnPageChange;
        public event EventHandler OnPageChangeFromBack;
        public event EventHandler OnViewChange;
        public event EventHandler OnSetBackButtonVisibility;
        public event EventHandler OnMultiView;

        /// <summary>
        /// The page whose view is shown; replaced only by ChangePage.
        /// </summary>
        BasePage CurrentPage;
        

        public NavigationManager() { }

        /// <summary>
        /// Order matters: the page constructors in PageContainer.Init read views from
        /// ViewContainer, and SetDelegate reaches into the pages that Init creates.
        /// </summary>
        public void Init(bool hasSuscription, bool fromNotification, PageArgs args)
        {
            BaseSingleton<ViewContainer>.Instance.Init();
            BaseSingleton<PageContainer>.Instance.Init();
            BaseSingleton<PageContainer>.Instance.SetDelegate(this);
            
            // A notification opens the discipline detail and a subscriber starts on the carousel,
            // both with Disciplines as back target; otherwise the subscriptions page opens with no
            // back target named.
            if (!fromNotification)
            {
                if (hasSuscription)
                {
                    CurrentPage = BaseSingleton<PageContainer>.Instance.Carousel;
                    ChangePage(CurrentPage, args, BaseSingleton<PageContainer>.Instance.Disciplines);
                }
                else
                {
                    CurrentPage = BaseSingleton<PageContainer>.Instance.Subscriptions;
                    ChangePage(CurrentPage, args);
                } 
            }
            else
            {
                CurrentPage = BaseSingleton<PageContainer>.Instance.DisciplineDetail;
                ChangePage(CurrentPage, args, BaseSingleton<PageContainer>.Instance.Disciplines);
            }
        }

        public void ChangePage(BasePage newPage, PageArgs args = null, BasePage fromPage = null, bool fromBack = false)
        {
            CurrentPage = newPage;
            // Without a fromPage the page keeps its previous back link, so a page reopened from
            // the menu still offers the back it had before.
            CurrentPage.From = fromPage == null? newPage.From : fromPage;

            // Args pick the inner view; SetView can raise OnViewChange before the page events
            // below, and it skips the switch when the id equals the current one.
            if (args != null)
            {
                CurrentPage.Args = args;
                CurrentPage.SetView(args.InternalId);
            }

            OnMultiView?.Invoke(CurrentPage, EventArgs.Empty);
            // The sender is a boxed bool, true only when this call named a back target, even if
            // the page kept an older From.
            OnSetBackButtonVisibility?.Invoke(fromPage != null, EventArgs.Empty);
            // Exactly one of the two page events fires, chosen by fromBack.
            if(!fromBack)
                OnPageChange?.Invoke(CurrentPage, EventArgs.Empty);
            else
                OnPageChangeFromBack?.Invoke(CurrentPage, EventArgs.Empty);
        }

        public void ChangeView(BasePage newPage)
        {
            OnViewChange?.Invoke(newPage, EventArgs.Empty);
        }

        /// <summary>
        /// These forwards assume Init has already set CurrentPage.
        /// </summary>
        public int GetViewId()
        {
            return CurrentPage.GetViewId();
        }

        public Xamarin.Forms.ContentView GetView()
        {
            return CurrentPage.GetView();
        }

        public List<SilentiumApps.Xamarin.Base.Controls.ViewItem> GetViewList()
        {
            return CurrentPage.GetViewList();
        }

        public void SetView(int index)
        {
            CurrentPage.SetView(index);
        }

        public void GoBack(PageArgs args)
        {
            CurrentPage.GoBack(args);
        }

        public void GoDisciplinesPage(PageArgs args, bool fromMenu = false)
        {
            CurrentPage.GoDisciplines(args, fromMenu);
        }

        /// <summary>
        /// The result depends on the current page's override. From DisciplinesPage or
        /// BookmarkDetailPage the detail opens with that page as back target; other pages use the
        /// base rule in BasePage.
        /// </summary>
        public void GoDisciplineDetailPage(PageArgs args, bool fromMenu = false)
        {
            CurrentPage.GoDisciplineDetail(args, fromMenu);
        }

        public void GoBookmarksPage(PageArgs args, bool fromMenu = false)
        {
            CurrentPage.GoBookmarks(args, fromMenu);
        }

        public void GoBookmarkDetailPage(PageArgs args, bool fromMenu = false)
        {
            CurrentPage.GoBookmarkDetail(args, fromMenu);
        }

        public void GoSubscriptionsPage(PageArgs args, bool fromMenu = false)
        {
            CurrentPage.GoSubscriptions(args, fromMenu);
        }

        public void GoProfilePage(PageArgs args, bool fromMenu = false)
        {
            CurrentPage.GoProfile(args, fromMenu);
        }

        public void GoSettingsPage(PageArgs args, bool fromMenu = false)
        {
            CurrentPage.GoSettings(args, fromMenu);
        }

        /// <summary>
        /// Unlike the calls above, these three have no default for fromMenu.
        /// </summary>
        public void GoContactPage(PageArgs args, bool fromMenu)
        {
            CurrentPage.GoContact(args, fromMenu);
        }

        public void GoAboutPage(PageArgs args, bool fromMenu)
        {
            CurrentPage.GoAbout(args, fromMenu);
        }

        public void GoCarousel(PageArgs args, bool fromMenu)
        {
            CurrentPage.GoCarouselPage(args, fromMenu);

        }
    }
}
