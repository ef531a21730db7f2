/*
 * Bookmark detail page showing the shared view. Going to a discipline detail always opens that
 * page with this one as back target, whatever fromMenu says.
 */
using SilentiumApps.Xamarin.Base.Base;
using System;
using RalsaTix.Support;

namespace RalsaTix.Library.Navigation.Pages
{
    public class BookmarkDetailPage : BasePage
    {
        public BookmarkDetailPage()
        {
            CurrentView = BaseSingleton<ViewContainer>.Instance.BookmarkDetail;
        }
        public override void GoDisciplineDetail(PageArgs args = null, bool fromMenu = false)
        {
            Delegate.ChangePage(BaseSingleton<PageContainer>.Instance.DisciplineDetail, args, this);
        }
    }
}
