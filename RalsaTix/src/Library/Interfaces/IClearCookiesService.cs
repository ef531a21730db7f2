/*
 * Platform hook that clears stored cookies; PageManager calls it on logout.
 */
namespace RalsaTix.Library.Interfaces
{
    public interface IClearCookiesService
    {
        void Clear();
    }
}
