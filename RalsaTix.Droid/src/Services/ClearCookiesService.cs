/*
 * Implements the shared cookie-clearing service on Android by removing every cookie held by the
 * WebView cookie manager.
 */
using Android.Webkit;
using RalsaTix.Library.Interfaces;
[assembly: Xamarin.Forms.Dependency(typeof(RalsaTix.Droid.Services.ClearCookiesService))]

namespace RalsaTix.Droid.Services
{
    public class ClearCookiesService : IClearCookiesService
    {
        public void Clear()
        {
            var cookieManager = CookieManager.Instance;
            cookieManager.RemoveAllCookie();
        }
    }
}
