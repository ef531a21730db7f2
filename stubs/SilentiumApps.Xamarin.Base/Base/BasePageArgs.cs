// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): base of the
// arguments handed to a view model's Load/Refresh.
namespace SilentiumApps.Xamarin.Base.Base
{
    public class BasePageArgs
    {
    }
}
