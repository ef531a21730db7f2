/*
 * Holds the header and content state for a detail area, and turns its commands into calls on the
 * shared PageManager singleton. That state covers the title, back button, tabs with a selected
 * index, search button, menu shadow, sync and order-loading flags, and the hosted Xamarin.Forms
 * view. The properties carry no logic of their own. Each command forwards straight to PageManager,
 * and only the menu command keeps local state, which it uses to ignore repeated taps.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Controls;
using RalsaTix.Managers;

namespace RalsaTix.ViewModels
{
    public class LayoutPageDetailViewModel : BaseViewModel
    {
        #region VARIABLES

        /// <summary>
        /// Set while a menu toggle is in progress, so ExecuteMenu ignores any tap that arrives
        /// within the following 100 ms.
        /// </summary>
        bool MenuFlag;

        #endregion

        #region PROPERTIES

        public bool HasTabs
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        public bool HasMenuShadow
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        public bool HasSearchButton
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        public List<ViewItem> ViewItems
        {
            get => GetValue<List<ViewItem>>();
            set => SetValue(value);
        }

        public int SelectedIndex
        {
            get => GetValue<int>();
            set => SetValue(value);
        }

        public string Title
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public bool ShowButtonBack
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        public bool IsSynchronized
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        public bool IsLoadingOrder
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        public Xamarin.Forms.View ContentView
        {
            get => GetValue<Xamarin.Forms.View>();
            set => SetValue(value);
        }

        #endregion

        #region CONSTRUCTOR

        public LayoutPageDetailViewModel()
        {
            HasMenuShadow = false;
            ShowButtonBack = false;
            IsLoadingOrder = false;
        }

        #endregion

        #region METHODS

        [CommandViewModel]
        void ExecuteBack(object state)
        {
            BaseSingleton<PageManager>.Instance.GoBack();
        }

        [CommandViewModel]
        async void ExecuteMenu(object state)
        {
            // Debounce example: a tap at 0 ms toggles the menu and sets the flag, a second tap at
            // 40 ms finds the flag set and does nothing, and a tap at 150 ms, after the flag has
            // cleared, toggles again.
            if (!MenuFlag)
            {
                MenuFlag = true;

                BaseSingleton<PageManager>.Instance.ToggleMenu();

                await Task.Delay(100);

                MenuFlag = false;
            }
        }

        [CommandViewModel]
        void OnTabTapped(object state)
        {
            // state must be a boxed int holding the tab position; any other type throws
            // InvalidCastException.
            int position = (int)state;

            BaseSingleton<PageManager>.Instance.OnChangeTab(position);
        }

        [CommandViewModel]
        void ExecuteSearch(object state)
        {
            BaseSingleton<PageManager>.Instance.OpenSearchBox();
        }
        #endregion
    }
}
