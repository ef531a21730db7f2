/*
 * Bookmarks list page. Opening a bookmark detail always pushes that page with this list as its
 * back target, ignoring fromMenu.
 */
using SilentiumApps.Xamarin.Base.Base;
using System;
using RalsaTix.Support;

namespace RalsaTix.Library.Navigation.Pages
{
    public class BookmarksPage : BasePage
    {
        public BookmarksPage()
        {
            CurrentView = BaseSingleton<ViewContainer>.Instance.Bookmarks;

        }

        public override void GoBookmarkDetail(PageArgs args = null, bool fromMenu = false)
        {
            Delegate.ChangePage(BaseSingleton<PageContainer>.Instance.BookmarkDetail, args, this);
        }
    }
}
