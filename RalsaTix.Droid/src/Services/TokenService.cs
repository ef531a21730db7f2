using System;
using RalsaTix.Library.Interfaces;
[assembly: Xamarin.Forms.Dependency(typeof(RalsaTix.Droid.Services.TokenService))]

namespace RalsaTix.Droid.Services
{
    public class TokenService : ITokenService
    {
        /// <summary>
        /// Calls back at once when a token exists; otherwise waits for FirebaseService to raise
        /// OnCreateToken.
        /// </summary>
        public void Token(EventHandler OnTokenRefresh)
        {
            if (string.IsNullOrEmpty(MainActivity.TOKEN))
            {
                // Removed first so a handler passed again is subscribed once; it stays for refreshes.
                FirebaseService.OnCreateToken -= OnTokenRefresh;
                FirebaseService.OnCreateToken += OnTokenRefresh;
            }
            else
            {
                OnTokenRefresh(MainActivity.TOKEN, EventArgs.Empty);
            }
        }
    }
}
