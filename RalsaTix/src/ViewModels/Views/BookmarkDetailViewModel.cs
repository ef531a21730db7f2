/*
 * Shows one bookmark and lets the user edit it. Load takes the bookmark from PageArgs and copies
 * its note into Note, or sets EmptyData when no bookmark is given. OnEditTapped opens
 * PageManager's bookmark popup with DoUpdateBookmark as its close callback. That callback saves
 * the edited copy through DataManager and replaces Bookmark and Note only when the save succeeds.
 * ReadDiscipline navigates to the bookmark's discipline page when it has one.
 */
using System;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using RalsaTix.Library.Managers;
using RalsaTix.Managers;
using RalsaTix.Models;
using RalsaTix.Resources;
using RalsaTix.Support;

namespace RalsaTix.ViewModels.Views
{
    public class BookmarkDetailViewModel : BaseViewModel, IViewModel
    {
        public LocalizedResources Resources { get; private set; }
        public BookmarkDetailViewModel()
        {
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }

        /// <summary>
        /// Plain auto-property, set in Load from the localized resources.
        /// </summary>
        public string TitlePage { get; set; }

        public BookmarkModel Bookmark
        {
            get => GetValue<BookmarkModel>();
            set => SetValue(value);
        }

        public bool EmptyData
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        /// <summary>
        /// Kept separately from Bookmark.Note and refreshed whenever Bookmark is replaced, both in
        /// Load and after a saved edit.
        /// </summary>
        public string Note
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public bool IsSavingData
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        public void Load(BasePageArgs args = null)
        {
            try
            {
                IsLoading = true;
                IsSavingData = false;

                TitlePage = Resources["bookmarks_title_text"];

                // If args is null or not a PageArgs, pageArgs becomes null, so the next line
                // throws and the catch shows the generic error alert.
                var pageArgs = args as PageArgs;

                if (pageArgs.SelectedBookmark != null)
                {
                    Bookmark = pageArgs.SelectedBookmark;
                    Note = Bookmark.Note;
                    EmptyData = false;
                }
                else
                {
                    EmptyData = true;
                }

                IsLoading = false;
            }
            catch (Exception)
            {
                BaseSingleton<SilentiumApps.Xamarin.Base.Managers.AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
        }

        public void OnBackAction()
        {
        }

        public void OnNotificationReceived()
        {
        }

        public void OnResume()
        {
        }

        public void Refresh(BasePageArgs args = null)
        {
        }

        [CommandViewModel]
        public void OnEditTapped(object state)
        {
            BaseSingleton<PageManager>.Instance.OpenBookmarkPopUp(Bookmark, DoUpdateBookmark);
        }

        [CommandViewModel]
        public void ReadDiscipline(object state)
        {
            // Navigation is skipped when no bookmark is loaded or when its DisciplineId is null or
            // empty.
            if(Bookmark != null && !string.IsNullOrEmpty(Bookmark.DisciplineId))
            {
                BaseSingleton<PageManager>.Instance.GoDisciplineDetailPage(new PageArgs() { DisciplineId = Bookmark.DisciplineId }, false);
            }
        }

        /// <summary>
        /// sender is the edited BookmarkModel from the popup. A null sender saves nothing and shows
        /// no alert; it only toggles IsSavingData. A sender of any other type throws inside the
        /// try, and the generic alert is shown.
        /// </summary>
        async void DoUpdateBookmark(object sender, EventArgs e)
        {
            BookmarkModel result = null;
            IsSavingData = true;

            try
            {
                result = ((BookmarkModel)sender);

                if (result != null)
                {
                    // The popup's copy takes the displayed bookmark's Id so the update targets the
                    // same record.
                    result.Id = Bookmark.Id;

                    if(await BaseSingleton<DataManager>.Instance.UpdateBookmark(result))
                    {
                        BaseSingleton<SilentiumApps.Xamarin.Base.Managers.AlertManager>.Instance.ShowAlert(Resources["bookmarkdetail_updatemessage_text"], Resources["bookmarkdetail_updatemessage_title"], Resources["exception_accept_button_text"]);
                    }
                    else
                    {
                        // A false result from UpdateBookmark is handled like an exception: result
                        // is cleared, so the display keeps its old values.
                        result = null;
                        BaseSingleton<SilentiumApps.Xamarin.Base.Managers.AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                    }
                }
            }
            catch (Exception)
            {
                result = null;
                BaseSingleton<SilentiumApps.Xamarin.Base.Managers.AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }

            // The displayed bookmark and note take the edited values only when the update was
            // saved.
            if (result != null)
            {
                Bookmark = result;
                Note = result.Note;
            }
            IsSavingData = false;
        }
    }
}
