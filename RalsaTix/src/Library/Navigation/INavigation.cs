using RalsaTix.Support;

namespace RalsaTix.Library.Navigation
{
    /// <summary>
    /// What a page asks of its navigator: show another page, or show its own current view.
    /// </summary>
    public interface INavigation
    {
        void ChangePage(BasePage newPage, PageArgs args = null, BasePage fromPage = null, bool fromBack = false);
        void ChangeView(BasePage newPage);
    }
}
