/*
 * Platform hook that switches the status bar between a black and a light style.
 */
namespace RalsaTix.Library.Interfaces
{
    public interface IPageService
    {
        void SetStatusBarStyleToBlack();
        void SetStatusBarStyleToLight();
    }
}
