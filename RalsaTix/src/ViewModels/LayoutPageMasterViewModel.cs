/*
 * Exposes the shared localized strings and a subscription flag to the side menu, and turns each
 * menu command into one call on the PageManager singleton, always with null page arguments and
 * true as the second argument. The commands keep no state of their own, so the order they run in
 * does not matter.
 */
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using RalsaTix.Managers;
using RalsaTix.Resources;

namespace RalsaTix.ViewModels
{
    /// <summary>
    /// Backs the side menu; each entry opens its page through PageManager as a menu choice.
    /// </summary>
    public class LayoutPageMasterViewModel : BaseViewModel
    {
        #region PROPERTIES

        public LocalizedResources Resources { get; private set; }

        /// <summary>
        /// Shows the disciplines and bookmarks entries; set by PageManager.ChangeSubscriptedMode.
        /// </summary>
        public bool IsUserSubscribed
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        #endregion

        #region CONSTRUCTOR

        public LayoutPageMasterViewModel()
        {
            // Taken from the shared singleton, so the menu reads the same strings as every other
            // view model.
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }

        #endregion

        #region METHODS

        /// <summary>
        /// The command's state argument is ignored by this and each following command.
        /// </summary>
        [CommandViewModel]
        void GoDisciplinesPage(object state)
        {
            BaseSingleton<PageManager>.Instance.GoDisciplinesPage(null, true);
        }

        [CommandViewModel]
        void GoBookmarksPage(object state)
        {
            BaseSingleton<PageManager>.Instance.GoBookmarksPage(null, true);
        }

        [CommandViewModel]
        void GoSubscriptionsPage(object state)
        {
            BaseSingleton<PageManager>.Instance.GoSubscriptionsPage(null, true);
        }

        [CommandViewModel]
        void GoProfilePage(object state)
        {
            BaseSingleton<PageManager>.Instance.GoProfilePage(null, true);
        }

        [CommandViewModel]
        void GoSettingsPage(object state)
        {
            BaseSingleton<PageManager>.Instance.GoSettingsPage(null, true);
        }

        #endregion
    }
}
