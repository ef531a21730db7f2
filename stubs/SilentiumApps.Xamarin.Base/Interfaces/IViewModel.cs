// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): the life-cycle a
// page's view model offers to its host.
using SilentiumApps.Xamarin.Base.Base;

namespace SilentiumApps.Xamarin.Base.Interfaces
{
    public interface IViewModel
    {
        string TitlePage { get; set; }
        void Load(BasePageArgs args = null);
        void Refresh(BasePageArgs args = null);
        void OnBackAction();
        void OnNotificationReceived();
        void OnResume();
    }
}
