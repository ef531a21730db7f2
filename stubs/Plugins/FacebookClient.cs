// Stand-in for the Plugin.FacebookClient plug-in (not served here): every sign-in answers
// Canceled with no token; only a test may set LoginStatus and ActiveToken.
using System.Threading.Tasks;

namespace Plugin.FacebookClient
{
    public enum FacebookActionStatus
    {
        Completed,
        Canceled,
        Unauthorized,
        Error
    }

    public class FacebookResponse
    {
        public FacebookActionStatus Status { get; set; }
    }

    public static class CrossFacebookClient
    {
        public static FacebookClientManager Current { get; } = new FacebookClientManager();
    }

    public class FacebookClientManager
    {
        /// <summary>Test hook: the status every LoginAsync answers.</summary>
        public FacebookActionStatus LoginStatus { get; set; } = FacebookActionStatus.Canceled;

        public string ActiveToken { get; set; }

        public Task<FacebookResponse> LoginAsync(string[] permissions)
        {
            return Task.FromResult(new FacebookResponse { Status = LoginStatus });
        }
    }
}
