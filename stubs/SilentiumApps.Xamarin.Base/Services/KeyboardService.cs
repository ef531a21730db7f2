// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): relays the
// platform's keyboard shown/hidden notices (sender: boxed bool, true when shown) to the views.
using System;
using SilentiumApps.Xamarin.Base.Base;

namespace SilentiumApps.Xamarin.Base.Services
{
    public class KeyboardService : BaseSingleton<KeyboardService>
    {
        event EventHandler KeyboardToggle;

        KeyboardService() { }

        public void SetEvent(EventHandler handler)
        {
            KeyboardToggle += handler;
        }

        public void ClearKeyboardToggleActions()
        {
            KeyboardToggle = null;
        }

        /// <summary>
        /// Called by the platform part when the keyboard appears or goes away.
        /// </summary>
        public void OnKeyboardToggle(bool isVisible)
        {
            KeyboardToggle?.Invoke(isVisible, EventArgs.Empty);
        }
    }
}
