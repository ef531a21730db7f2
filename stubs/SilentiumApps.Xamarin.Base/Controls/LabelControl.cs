// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): the library's text
// label, here a plain Label.
using Xamarin.Forms;

namespace SilentiumApps.Xamarin.Base.Controls
{
    public class LabelControl : Label
    {
    }
}
