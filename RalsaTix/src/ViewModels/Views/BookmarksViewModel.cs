/*
 * Fetches the bookmark list from the DataManager singleton into an observable collection and
 * deletes single bookmarks through the same manager, raising IsLoading around each call and
 * recomputing EmptyData when it ends. Errors become alerts: a ServerException shows its own
 * message, and any other exception shows a generic localized one. Refresh just calls Load again,
 * so the whole list is replaced rather than merged.
 */
using System;
using System.Collections.ObjectModel;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using SilentiumApps.Xamarin.Base.Managers;
using SilentiumApps.Xamarin.Base.Support;
using RalsaTix.Library.Managers;
using RalsaTix.Managers;
using RalsaTix.Models;
using RalsaTix.Resources;
using RalsaTix.Support;

namespace RalsaTix.ViewModels.Views
{
    /// <summary>
    /// Lists the user's bookmarks; a chosen one opens its detail, and each can be deleted.
    /// </summary>
    public class BookmarksViewModel : BaseViewModel, IViewModel
    {
        public LocalizedResources Resources { get; private set; }

        public BookmarksViewModel()
        {
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }

        public string TitlePage { get; set; }

        public ObservableCollection<BookmarkModel> Bookmarks
        {
            get => GetValue<ObservableCollection<BookmarkModel>>();
            set => SetValue(value);
        }

        /// <summary>
        /// Choosing a bookmark opens its detail, then the selection is cleared so the same one can
        /// be chosen again.
        /// </summary>
        public BookmarkModel SelectedBookmark
        {
            get => GetValue<BookmarkModel>();
            set
            {
                SetValue(value);
                if (value != null)
                {
                    // The chosen bookmark travels to the detail page in PageArgs; false here,
                    // where the side menu passes true.
                    BaseSingleton<PageManager>.Instance.GoBookmarkDetailPage(new PageArgs { SelectedBookmark = value }, false);
                    // Re-enters this setter with null, which stores null and skips navigation, so
                    // the recursion stops after one level.
                    SelectedBookmark = null;
                }
            }
        }

        public bool EmptyData
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        /// <summary>
        /// Being async void, its errors are caught below, and IsLoading is reset after either
        /// outcome.
        /// </summary>
        public async void Load(BasePageArgs args = null)
        {
            TitlePage = Resources["bookmarks_title_text"];
            IsLoading = true;
            // Cleared first so the empty-state view does not show while the request is pending.
            EmptyData = false;
            try
            {
                var bookmarks = await BaseSingleton<DataManager>.Instance.GetBookmarks();
                // A null result leaves Bookmarks null, which the last line below counts as empty.
                Bookmarks = bookmarks != null ? new ObservableCollection<BookmarkModel>(bookmarks) : null;
            }
            catch (ServerException ex)
            {
                // After any failure, Bookmarks keeps whatever the previous load stored.
                BaseSingleton<AlertManager>.Instance.ShowAlert(ex.Message, Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            IsLoading = false;
            // Three bookmarks give false; a null list or zero items give true.
            EmptyData = Bookmarks == null || Bookmarks.Count == 0;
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

        /// <summary>
        /// Coming back from a bookmark's detail reads the list again.
        /// </summary>
        public void Refresh(BasePageArgs args = null)
        {
            Load(args);
        }

        /// <summary>
        /// The state is the bookmark of the row whose delete button was tapped.
        /// </summary>
        [CommandViewModel]
        public async void OnDeleteTapped(object state)
        {
            var bookmark = (BookmarkModel)state;
            IsLoading = true;
            try
            {
                // The row is removed only when the manager returns true; false leaves the list
                // unchanged and shows nothing.
                if (await BaseSingleton<DataManager>.Instance.DeleteBookmark(bookmark.Id))
                {
                    // ObservableCollection raises its change event, so the row leaves the bound
                    // list without a reload.
                    Bookmarks.Remove(bookmark);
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
            // Deleting the last remaining bookmark drops Count to 0 and turns the empty state on.
            EmptyData = Bookmarks == null || Bookmarks.Count == 0;
        }
    }
}
