/*
 * Discipline detail page over the shared detail view; it keeps BasePage's navigation unchanged.
 */
using SilentiumApps.Xamarin.Base.Base;
using RalsaTix.Support;

namespace RalsaTix.Library.Navigation.Pages
{
    public class DisciplineDetailPage : BasePage
    {
        public DisciplineDetailPage()
        {
            CurrentView = BaseSingleton<ViewContainer>.Instance.DisciplineDetail;

        }
    }
}
