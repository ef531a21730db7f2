using System;

namespace RalsaTix.Library.Interfaces
{
    /// <summary>
    /// Push notification token of the device, handed to the callback as its sender.
    /// </summary>
    public interface ITokenService
    {
        void Token(EventHandler OnTokenRefresh);
    }
}
