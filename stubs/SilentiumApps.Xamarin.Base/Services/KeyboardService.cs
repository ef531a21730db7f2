// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): keeps the views'
// keyboard shown/hidden handlers; the headless device shows no keyboard, so none is raised.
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
    }
}
