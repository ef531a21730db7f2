using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using RalsaTix.Library.Managers;
using RalsaTix.Managers;
using RalsaTix.Models;
using RalsaTix.Resources;
using RalsaTix.Support;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using SilentiumApps.Xamarin.Base.Managers;
using SilentiumApps.Xamarin.Base.Support;
using Xamarin.Forms;

namespace RalsaTix.ViewModels.Views
{
    /**
     * DisciplinesViewModel
     * Discipline list page view Model
     */
    public class DisciplinesViewModel : BaseViewModel, IViewModel
    {
        /// <summary>
        /// True until the first Refresh. That first call runs a full Load, as does a later one while
        /// the list is missing; other calls only rebuild the existing list.
        /// </summary>
        private bool isFirstTime;
        private bool filterApplied;
        /// <summary>
        /// The text of the search that is applied; later pages of its results use it.
        /// </summary>
        private string appliedFilter;
        /// <summary>
        /// Tells the carousel page whether the list changed since it was last opened, so it
        /// rebuilds its items. It is cleared after each navigation.
        /// </summary>
        private bool listChanged;
        public string currentLanguage;

        /// <summary>
        /// Current page of the unfiltered list. It is reset to 1 on a full reload.
        /// </summary>
        private int page;
        /// <summary>
        /// Current page of search results. OnSearch resets it to 1.
        /// </summary>
        private int searchPage;
        public EventHandler SetScrollPositionList;
        int SelectedIndex;

        public LocalizedResources Resources { get; private set; }

        /**
         * DisciplinesViewModel().
         * Discipline constructor.
         */
        public DisciplinesViewModel(EventHandler setScrollPositionList)
        {
            Resources = BaseSingleton<LocalizedResources>.Instance;
            isFirstTime = true;
            this.SetScrollPositionList = setScrollPositionList;
        }

        public ObservableCollection<DisciplineModel> DisciplineList
        {
            get { return this.GetValue<ObservableCollection<DisciplineModel>>("DisciplineList"); }
            set { this.SetValue(value, "DisciplineList"); }
        }

        /// <summary>
        /// The unfiltered list, restored when the search box closes. It is kept in step only while
        /// no filter is active.
        /// </summary>
        private ObservableCollection<DisciplineModel> BackUpDisciplineList { get; set; }

        public DisciplineModel SelectedDiscipline
        {
            get { return this.GetValue<DisciplineModel>("SelectedDiscipline"); }
            set {
                this.SetValue(value, "SelectedDiscipline");
                if (value != null)
                {
                    // The list index is passed to the carousel so it opens at the tapped item.
                    SelectedIndex = DisciplineList.IndexOf(value);
                    BaseSingleton<PageManager>.Instance.GoCarouselPage(new PageArgs{ DisciplinePositionList = SelectedIndex, DisciplinesListChanged = listChanged, Filter = Filter }, false);
                    listChanged = false;
                }
            }
        }

        public bool EmptyData
        {
            get { return this.GetValue<bool>("EmptyData"); }
            set { this.SetValue(value, "EmptyData"); }
        }

        public bool IsFilterVisible
        {
            get { return this.GetValue<bool>("IsFilterVisible"); }
            set { this.SetValue(value, "IsFilterVisible"); }
        }

        public bool IsLoadingNewElements
        {
            get { return this.GetValue<bool>("IsLoadingNewElements"); }
            set { this.SetValue(value, "IsLoadingNewElements"); }
        }

        public string Filter
        {
            get { return this.GetValue<string>("Filter"); }
            set { this.SetValue(value, "Filter"); }
        }

        public string TitlePage { get; set; }

        /**
         * Load().
         * Method that calls the Web Service to get the disciplines list
         * @param args             PageArgs Object   
         */
        public async void Load(BasePageArgs args = null)
        {
            TitlePage = Resources["disciplinelist_title"];
            BaseSingleton<PageManager>.Instance.SetSearchButton(true);
            // Removed before it is added, so repeated loads keep a single subscription.
            BaseSingleton<PageManager>.Instance.OnSearchIconTapped -= OpenSearchBox;
            BaseSingleton<PageManager>.Instance.OnSearchIconTapped += OpenSearchBox;
            this.IsFilterVisible = false;
            this.Filter = "";
            string newLanguage = BaseSingleton<DataManager>.Instance.AppLanguage;
            try
            {
                // A full reload runs only when the list is missing or empty, or when the app
                // language changed since the last load.
                if (DisciplineList == null || DisciplineList.Count == 0 || !newLanguage.Equals(currentLanguage))
                {
                    IsLoading = true;
                    EmptyData = false;
                    currentLanguage = BaseSingleton<DataManager>.Instance.AppLanguage;
                    page = 1;
                    List<DisciplineModel> disciplineList = await BaseSingleton<DataManager>.Instance.GetDisciplines(page);
                    this.listChanged = true;
                    this.filterApplied = false;
                    if (disciplineList != null)
                    {
                        // On iOS this waits a second before replacing the list. The same delay is
                        // used in Refresh.
                        if(Device.RuntimePlatform == Device.iOS)
                        {
                            await Task.Delay(1000);
                        }
                        DisciplineList = new ObservableCollection<DisciplineModel>(disciplineList);
                        BackUpDisciplineList = new ObservableCollection<DisciplineModel>(disciplineList);
                    }
                }
            }
            catch (ServerException ex)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(ex.Message, Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            catch (Exception ex)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            this.IsLoading = false;
            // Evaluated after both success and failure, so an error on first load shows the empty
            // state.
            EmptyData = DisciplineList == null || DisciplineList.Count == 0;
        }

        /**
         * OnBackAction()
         * Invokes when user on Menu Back Action is selected
         */
        public void OnBackAction()
        {
            //This is not used
        }

        /**
         * OnNotificationReceived()
         * Invokes when when push notification is received
         */
        public void OnNotificationReceived()
        {
            //This is not used
        }

        /**
         * OnResume()
         * Invokes when when user press the back button
         */
        public void OnResume()
        {
            //This is not used
        }

        /**
         * Refresh().
         * Updates data without triggering any part of the lifecycle.
         */
        public async void Refresh(BasePageArgs args = null)
        {
            if (isFirstTime || DisciplineList == null)
            {
                // Load is async void and is not awaited, so isFirstTime is cleared before loading
                // finishes.
                this.Load(args);
                isFirstTime = false;
            }
            else
            {
                IsLoading = true;
            
                if (Device.RuntimePlatform == Device.iOS)
                {
                    await Task.Delay(1000);
                }
                
                // Wrapping the same items in a new collection forces the bound list to re-render
                // without fetching.
                DisciplineList = new ObservableCollection<DisciplineModel>(DisciplineList);
                if (this.SelectedDiscipline != null)
                {
                    // Asks the view to scroll back to the item that was opened, then clears the
                    // selection. Clearing it skips navigation because the value is null.
                    SetScrollPositionList?.Invoke(SelectedDiscipline, EventArgs.Empty);
                    SelectedDiscipline = null;
                }

                IsLoading = false;
            }
            BaseSingleton<PageManager>.Instance.SetSearchButton(true);
        }

        /**
         * LoadMoreItems()
         * Command invoke when user requests more disciplines
         * @param state                 Object state   
         */
        [CommandViewModel]
        public async void LoadMoreItems(object state)
        {
            if (!IsLoadingNewElements)
            {
                IsLoadingNewElements = true;

                List<DisciplineModel> disciplineList = new List<DisciplineModel>();
                
                try
                {
                    // An applied search pages through its results instead of the plain list, each
                    // against its own page count, whatever the search box holds now.
                    if (filterApplied)
                    {
                        int pagesCount = BaseSingleton<DataManager>.Instance.GetDisciplinesSearchCountPage();
                        // The counter is incremented even past the last page. Later calls then keep
                        // failing the check and add nothing.
                        searchPage++;
                        if (searchPage <= pagesCount)
                        {
                            disciplineList = await BaseSingleton<DataManager>.Instance.GetFilterDisciplines(searchPage, appliedFilter);
                        }
                    }
                    else
                    {
                        int pagesCount = BaseSingleton<DataManager>.Instance.GetDisciplinesCountPage();
                        page++;
                        if (page <= pagesCount)
                        {
                            disciplineList = await BaseSingleton<DataManager>.Instance.GetDisciplines(page);
                        }
                    }

                    foreach (DisciplineModel discipline in disciplineList)
                    {
                        this.DisciplineList.Add(discipline);
                    }

                    // The backup is refreshed only for unfiltered pages, so search results never
                    // overwrite the list restored on close.
                    if (!filterApplied)
                    {
                        BackUpDisciplineList = new ObservableCollection<DisciplineModel>(DisciplineList);
                    }
                }
                catch
                {
                    // A failed page is asked for again on the next call.
                    if (filterApplied)
                        searchPage--;
                    else
                        page--;
                }

                IsLoadingNewElements = false;
            }
        }

        /**
         * OnCloseSearchBox()
         * Close the search box
         * @param state                 Object state   
         */
        [CommandViewModel]
        public void OnCloseSearchBox(object state)
        {
            this.IsFilterVisible = false;
            this.filterApplied = false;
            this.listChanged = true;
            // Restores the backup instance itself rather than a copy.
            DisciplineList = BackUpDisciplineList;
            EmptyData = DisciplineList == null || DisciplineList.Count == 0;
            this.Filter = "";
        }

        /**
         * OpenSearchBox()
         * Open the search box
         * @param sender 
         * @param args 
         */
        private void OpenSearchBox(object sender, EventArgs args)
        {
            this.IsFilterVisible = true;
        }

        /**
         * OnSearch()
         * When user press the search button
         * @param state                 Object state   
         */
        [CommandViewModel]
        public async void OnSearch(object state)
        {
            this.listChanged = true;
            if (!string.IsNullOrEmpty(Filter))
            {
                this.filterApplied = true;
                string filter = this.Filter;
                this.appliedFilter = filter;
                this.searchPage = 1;
                try
                {
                    IsLoading = true;
                    EmptyData = false;
                    // The filter is copied first, so editing the box during the request does not
                    // change what was searched.
                    List<DisciplineModel> disciplineList = await BaseSingleton<DataManager>.Instance.GetFilterDisciplines(searchPage, filter);
                    if (disciplineList != null)
                    {
                        DisciplineList = new ObservableCollection<DisciplineModel>(disciplineList);
                    }
                }
                catch (ServerException ex)
                {
                    BaseSingleton<AlertManager>.Instance.ShowAlert(ex.Message, Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                }
                catch (Exception)
                {
                    BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                }
                IsLoading = false;
                EmptyData = DisciplineList == null || DisciplineList.Count == 0;
            }
            else
            {
                // An empty search leaves the current list in place and only clears the filtered
                // flag.
                this.filterApplied = false;
            }
        }
    }
}
