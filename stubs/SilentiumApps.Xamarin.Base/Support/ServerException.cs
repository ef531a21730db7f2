// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): a web-service answer
// that is not a success; Message is the server's error text.
using System;

namespace SilentiumApps.Xamarin.Base.Support
{
    public class ServerException : Exception
    {
        public ServerException(string message) : base(message) { }
    }
}
