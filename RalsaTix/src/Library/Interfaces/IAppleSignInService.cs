using System.Threading.Tasks;
using RalsaTix.Library.Supports;

namespace RalsaTix.Library.Interfaces
{
    /// <summary>
    /// SignInAsync returns null when the sign-in did not complete.
    /// </summary>
    public interface IAppleSignInService
    {
        bool IsAvailable { get; }
        Task<AppleAccount> SignInAsync();
    }
}
