// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): the content of a
// pop-up; Show lays the view holding it over the current page, Close takes it away again.
using Xamarin.Forms;

namespace SilentiumApps.Xamarin.Base.Popup
{
    public class PopupView : ContentView
    {
        ContentPage page;
        PopupLayer layer;

        /// <summary>
        /// Shows the pop-up (the ContentView holding this view, else this view) on top of the
        /// current page's content; animated is not honoured.
        /// </summary>
        public void Show(bool animated)
        {
            var holder = Holder;
            page = CurrentPage() as ContentPage;
            if (page == null || holder.Parent == page.Content)
                return;
            layer = page.Content as PopupLayer;
            if (layer == null)
            {
                var original = page.Content;
                layer = new PopupLayer { Original = original };
                page.Content = layer;
                if (original != null)
                    layer.Children.Add(original);
            }
            layer.Children.Add(holder);
        }

        public void Close()
        {
            if (layer == null)
                return;
            layer.Children.Remove(Holder);
            // The last pop-up gone, the page gets its own content back.
            if (page.Content == layer && layer.Children.Count == (layer.Original == null ? 0 : 1))
            {
                layer.Children.Clear();
                page.Content = layer.Original;
            }
            layer = null;
            page = null;
        }

        View Holder => Parent as ContentView ?? (View)this;

        /// <summary>
        /// The main page, followed down through flyout (and master-detail) details and
        /// navigation/tab current pages.
        /// </summary>
        static Page CurrentPage()
        {
            var page = Application.Current?.MainPage;
            while (true)
            {
                if (page is FlyoutPage flyout)
                    page = flyout.Detail;
                else if (page is IPageContainer<Page> container)
                    page = container.CurrentPage;
                else
                    return page;
            }
        }

        class PopupLayer : Grid
        {
            public View Original;
        }
    }
}
