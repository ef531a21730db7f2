// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): the signed-in
// session, saved as JSON through PropertiesData.
namespace SilentiumApps.Xamarin.Base.Base
{
    public class Session
    {
        public string Token { get; set; }
        public int UserId { get; set; }
    }
}
