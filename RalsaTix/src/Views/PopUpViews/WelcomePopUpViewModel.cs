/*
 * Exposes the shared LocalizedResources singleton as Resources for the welcome popup, with no
 * other state or behaviour.
 */
using SilentiumApps.Xamarin.Base.Base;
using RalsaTix.Resources;

namespace RalsaTix.Views.PopUpViews
{
    public class WelcomePopUpViewModel : BaseViewModel
    {
        public LocalizedResources Resources { get; private set; }

        public WelcomePopUpViewModel()
        {
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }
    }
}
