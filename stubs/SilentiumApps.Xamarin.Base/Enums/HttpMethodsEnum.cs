// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): the HTTP verbs
// Network.CallApi sends.
namespace SilentiumApps.Xamarin.Base.Enums
{
    public enum HttpMethodsEnum
    {
        Get,
        Post,
        Patch,
        Delete
    }
}
