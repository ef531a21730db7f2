// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): device facts the
// app asks for.
using System.Reflection;
using SilentiumApps.Xamarin.Base.Base;
using Xamarin.Forms;

namespace SilentiumApps.Xamarin.Base.Services
{
    public class DeviceService : BaseSingleton<DeviceService>
    {
        DeviceService() { }

        /// <summary>
        /// The version of the running app's assembly (the Application subclass, else the entry
        /// assembly).
        /// </summary>
        public string GetVersion()
        {
            var assembly = Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();
            return assembly?.GetName().Version?.ToString();
        }

        /// <summary>
        /// This repository has no iOS part, so there is never a notched iPhone to report.
        /// </summary>
        public bool IsIphoneX()
        {
            return false;
        }
    }
}
