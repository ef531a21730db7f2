/*
 * Disciplines list page that opens the carousel or a discipline detail with itself as back target,
 * ignoring fromMenu.
 */
using SilentiumApps.Xamarin.Base.Base;
using System;
using RalsaTix.Support;

namespace RalsaTix.Library.Navigation.Pages
{
    public class DisciplinesPage : BasePage
    {
        public DisciplinesPage()
        {
            CurrentView = BaseSingleton<ViewContainer>.Instance.Disciplines;
        }

        /// <summary>
        /// Each call gets a new carousel instance from PageContainer.
        /// </summary>
        public override void GoCarouselPage(PageArgs args = null, bool fromMenu = false)
        {
            Delegate.ChangePage(BaseSingleton<PageContainer>.Instance.Carousel, args, this);
        }

        public override void GoDisciplineDetail(PageArgs args = null, bool fromMenu = false)
        {
            Delegate.ChangePage(BaseSingleton<PageContainer>.Instance.DisciplineDetail, args, this);
        }
    }
}
