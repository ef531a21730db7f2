/*
 * Base class for every navigable page. Each page holds a current ContentView, a list of alternate
 * views switched by index, a back link (From) and its last arguments. Pages reach the host only
 * through the INavigation delegate, so SetDelegate must run before any switch. Go* methods look up
 * their targets in the shared PageContainer. By default they navigate only on a menu call to a
 * page of another type; otherwise they switch this page's own view. Subclasses override them to
 * push a target with themselves as its back link.
 */
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Controls;
using System;
using System.Collections.Generic;
using RalsaTix.Support;
using Xamarin.Forms;

namespace RalsaTix.Library.Navigation
{
    public abstract class BasePage
    {
        /// <summary>
        /// Host told about view and page changes; null until SetDelegate runs.
        /// </summary>
        protected INavigation Delegate { get; set; }
        /// <summary>
        /// Index of the shown entry in Views; it starts at 0.
        /// </summary>
        protected int ViewId { get; set; }
        protected ContentView CurrentView { get; set; }
        protected List<ViewItem> Views { get; set; }

        public bool HasBack { get { return From != null; } }
        public BasePage From { get; set; }
        public PageArgs Args { get; set; }

        protected BasePage() {
            Views = new List<ViewItem>();
        }

        public void SetDelegate(INavigation _delegate)
        {
            Delegate = _delegate;
        }

        public ContentView GetView()
        {
            return CurrentView;
        }

        public int GetViewId()
        {
            return ViewId;
        }

        public List<ViewItem> GetViewList()
        {
            return Views;
        }

        public virtual void SetView(int index)
        {
            // Switches only for an in-range index that differs from the current one. With three
            // views and ViewId 0, SetView(2) switches, while SetView(0) or SetView(3) does
            // nothing; a negative index would fail in the list indexer.
            if (Views != null && Views.Count > 0 && index < Views.Count && ViewId != index)
            {
                CurrentView = Views[index].View;
                ViewId = index;
                Delegate.ChangeView(this);
            }
        }

        public virtual void GoBack(PageArgs args)
        {
            if (From != null)
            {
                // The previous page becomes current and keeps its own back link; fromBack makes
                // the host raise the back-specific page event instead of the normal one.
                Delegate.ChangePage(From, args, From.From, true);
            }
        }

        public virtual void GoDisciplines(PageArgs args = null, bool fromMenu = false)
        {
            Action(fromMenu, BaseSingleton<PageContainer>.Instance.Disciplines, args);
        }

        public virtual void GoDisciplineDetail(PageArgs args = null, bool fromMenu = false)
        {
            Action(fromMenu, BaseSingleton<PageContainer>.Instance.DisciplineDetail, args);
        }

        public virtual void GoBookmarks(PageArgs args = null, bool fromMenu = false)
        {
            Action(fromMenu, BaseSingleton<PageContainer>.Instance.Bookmarks, args);
        }

        public virtual void GoBookmarkDetail(PageArgs args = null, bool fromMenu = false)
        {
            Action(fromMenu, BaseSingleton<PageContainer>.Instance.BookmarkDetail, args);
        }

        public virtual void GoSubscriptions(PageArgs args = null, bool fromMenu = false)
        {
            Action(fromMenu, BaseSingleton<PageContainer>.Instance.Subscriptions, args);
        }

        public virtual void GoProfile(PageArgs args = null, bool fromMenu = false)
        {
            Action(fromMenu, BaseSingleton<PageContainer>.Instance.Profile, args);
        }

        public virtual void GoSettings(PageArgs args = null, bool fromMenu = false)
        {
            Action(fromMenu, BaseSingleton<PageContainer>.Instance.Settings, args);
        }

        public virtual void GoContact(PageArgs args = null, bool fromMenu = false)
        {
            Action(fromMenu, BaseSingleton<PageContainer>.Instance.Contact, args);
        }

        public virtual void GoAbout(PageArgs args = null, bool fromMenu = false)
        {
            Action(fromMenu, BaseSingleton<PageContainer>.Instance.About, args);
        }

        public virtual void GoCarouselPage(PageArgs args = null, bool fromMenu = false)
        {
            Action(fromMenu, BaseSingleton<PageContainer>.Instance.Carousel, args);

        }

        private void Action(bool fromMenu, BasePage page, PageArgs args = null)
        {
            // A menu jump to another page type replaces the page without naming a back target, so
            // the target keeps whatever From it already had. Any other call, including a menu tap
            // on the current page type, stays on this page and ignores the target.
            if (fromMenu && page.GetType() != this.GetType())
            {
                Delegate.ChangePage(page, args, null);
            }
            else
            {
                // Like SetView, the switch records the new id and tells the host about this page,
                // whose view changed.
                if (args != null && ViewId != args.InternalId && Views != null && Views.Count > 0)
                {
                    // InternalId is used unchecked as an index, so an out-of-range id fails here,
                    // is swallowed, and the page stays as it was.
                    try
                    {
                        CurrentView = Views[args.InternalId].View;
                        ViewId = args.InternalId;
                        Delegate.ChangeView(this);
                    }
                    catch { }
                }
            }
        }
    }
}
