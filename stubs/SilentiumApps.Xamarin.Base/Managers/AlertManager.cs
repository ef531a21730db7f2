// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): shows an alert on
// the current main page, on the main thread.
using SilentiumApps.Xamarin.Base.Base;
using Xamarin.Forms;

namespace SilentiumApps.Xamarin.Base.Managers
{
    public class AlertManager : BaseSingleton<AlertManager>
    {
        AlertManager() { }

        public void ShowAlert(string message, string title, string button)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var page = Application.Current?.MainPage;
                if (page != null)
                    await page.DisplayAlert(title, message, button);
            });
        }
    }
}
