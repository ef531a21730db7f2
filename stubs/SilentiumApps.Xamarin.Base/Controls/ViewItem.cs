// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): one tab of a page,
// its view and the title the Tab shows.
using Xamarin.Forms;

namespace SilentiumApps.Xamarin.Base.Controls
{
    public class ViewItem
    {
        public ContentView View { get; set; }
        public string Title { get; set; }
    }
}
