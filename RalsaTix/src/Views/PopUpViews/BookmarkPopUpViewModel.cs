using SilentiumApps.Xamarin.Base.Base;
using RalsaTix.Resources;

namespace RalsaTix.Views.PopUpViews
{
    /// <summary>
    /// View model for the bookmark, scripture and author pop-ups: the localized strings and the
    /// inherited IsLoading their loaders bind.
    /// </summary>
    public class BookmarkPopUpViewModel : BaseViewModel
    {
        public LocalizedResources Resources { get; private set; }

        public BookmarkPopUpViewModel()
        {
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }
    }
}
