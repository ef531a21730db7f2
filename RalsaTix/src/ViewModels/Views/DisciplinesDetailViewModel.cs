/*
 * Runs the detail page for one discipline. Load fetches the discipline, either by the id in the
 * page arguments or by the model given to the constructor. When that id differs from the last one
 * shown, it also fetches the author, the lectionary week and the profile, and then it reloads the
 * first page of comments. Bindable properties are stored through GetValue and SetValue under their
 * own names. Commands open popups and links, share, post and page comments, save bookmarks, and
 * play the week's audio through the shared CrossMediaManager player, whose events set
 * IsAudioPlaying.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalsaTix.Library.Support;
using RalsaTix.Managers;
using RalsaTix.Models;
using RalsaTix.Resources;
using RalsaTix.Support;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using SilentiumApps.Xamarin.Base.Managers;
using SilentiumApps.Xamarin.Base.Support;
using Xamarin.Essentials;
using Xamarin.Forms;
using MediaManager;
using MediaManager.Library;
using MediaManager.Media;
using MediaManager.Player;
using MediaManager.Playback;
using RalsaTix.Library.Managers;

namespace RalsaTix.ViewModels.Views
{
    /**
     * DisciplinesDetailViewModel
     * Discipline page view Model
     */
    public class DisciplinesDetailViewModel : BaseViewModel, IViewModel
    {

        /// <summary>
        /// One-based number of the comment page last requested. Load resets it to 1 and
        /// LoadMoreComments moves it forward.
        /// </summary>
        private int commentPage;
        /// <summary>
        /// Model passed to the constructor. Only its Id is used, and only when the page arguments
        /// carry no discipline id.
        /// </summary>
        private DisciplineModel CarouselDisciplineModel;
        /// <summary>
        /// Discipline whose author, lectionary week and profile were last fetched. Load compares
        /// its Id with the requested id to decide whether to fetch them again.
        /// </summary>
        public DisciplineModel discipline;
        /// <summary>
        /// Collects the loaded pages and any newly posted comments. Comments is assigned this list
        /// after each change.
        /// </summary>
        private List<CommentModel> allComments;

        public LocalizedResources Resources { get; private set; }

        /**
         * DisciplinesDetailViewModel().
         * Discipline constructor.
         */
        public DisciplinesDetailViewModel(DisciplineModel discipline = null)
        {
            CarouselDisciplineModel = discipline;
            Resources = BaseSingleton<LocalizedResources>.Instance;
            // IsLoading starts true only when a model was given, so the page shows loading until
            // Load has fetched it.
            this.IsLoading = discipline != null;
        }

        public DisciplineModel Discipline
        {
            get { return this.GetValue<DisciplineModel>("Discipline"); }
            set { this.SetValue(value, "Discipline"); }
        }

        public bool IsAudioPlaying
        {
            get { return this.GetValue<bool>("IsAudioPlaying"); }
            set { this.SetValue(value, "IsAudioPlaying"); }
        }

        public bool IsLoadMoreCommentsLoading
        {
            get { return this.GetValue<bool>("IsLoadMoreCommentsLoading"); }
            set { this.SetValue(value, "IsLoadMoreCommentsLoading"); }
        }

        public bool HasAudio
        {
            get { return this.GetValue<bool>("HasAudio"); }
            set { this.SetValue(value, "HasAudio"); }
        }

        public bool IsAudioLoading
        {
            get { return this.GetValue<bool>("IsAudioLoading"); }
            set { this.SetValue(value, "IsAudioLoading"); }
        }

        public LectionaryWeekModel LectionaryWeek
        {
            get { return this.GetValue<LectionaryWeekModel>("LectionaryWeek"); }
            set { this.SetValue(value, "LectionaryWeek"); }
        }

        public AuthorModel Author
        {
            get { return this.GetValue<AuthorModel>("Author"); }
            set { this.SetValue(value, "Author"); }
        }

        public BlogPostModel SelectedAuthorBlogPost
        {
            get { return this.GetValue<BlogPostModel>("SelectedAuthorBlogPost"); }
            set {
                this.SetValue(value, "SelectedAuthorBlogPost");
                // After the post's URL is opened, the property is set back to null so the same
                // post can be picked again. That inner set re-enters this setter with null, which
                // only stores the value.
                if(value != null)
                {
                    Device.OpenUri(new Uri(string.Format(ConfigValues.BlogPostAuthor, value.Id)));
                    this.SelectedAuthorBlogPost = null;
                }
            }
        }

        public ProfileModel Profile
        {
            get { return this.GetValue<ProfileModel>("Profile"); }
            set { this.SetValue(value, "Profile"); }
        }

        public string ImageUrl
        {
            get { return this.GetValue<string>("ImageUrl"); }
            set { this.SetValue(value, "ImageUrl"); }
        }

        public string Comment
        {
            get { return this.GetValue<string>("Comment"); }
            set { this.SetValue(value, "Comment"); }
        }

        public string CommentCountText
        {
            get { return this.GetValue<string>("CommentCountText"); }
            set { this.SetValue(value, "CommentCountText"); }
        }

        public int CommentCount
        {
            get
            {
                return this.GetValue<int>("CommentCount");
            }
            set
            {
                this.SetValue(value, "CommentCount");
                // A count of 1 uses the singular resource, giving "1 " plus comment_title. Any
                // other value, including 0 or 5, uses comments_title, as in "5 " plus the plural
                // text.
                this.CommentCountText = value == 1 ? value.ToString() + " " + Resources["comment_title"] : value.ToString() + " " + Resources["comments_title"];
            }  
        }

        public bool EmptyData
        {
            get { return this.GetValue<bool>("EmptyData"); }
            set { this.SetValue(value, "EmptyData"); }
        }

        public bool IsFavorite
        {
            get { return this.GetValue<bool>("IsFavorite"); }
            set { this.SetValue(value, "IsFavorite"); }
        }

        public bool HasComments
        {
            get { return this.GetValue<bool>("HasComments"); }
            set { this.SetValue(value, "HasComments"); }
        }

        public bool IsSendCommentLoading
        {
            get { return this.GetValue<bool>("IsSendCommentLoading"); }
            set { this.SetValue(value, "IsSendCommentLoading"); }
        }

        public List<CommentModel> Comments
        {
            get { return this.GetValue<List<CommentModel>>("Comments"); }
            set { this.SetValue(value, "Comments"); }
        }

        public string TitlePage { get; set; }

        /**
         * Load().
         * Method that calls the Web Service to get the discipline with its author, lectionary week, profile and comments
         * @param args             PageArgs Object   
         */
        public async void Load(BasePageArgs args = null)
        {
            try
            {
                // The flags are reset at the start so a reused page does not keep a spinner,
                // favorite mark or playing state from the discipline shown before.
                IsLoadMoreCommentsLoading = false;
                IsFavorite = false;
                IsSendCommentLoading = false;
                IsAudioPlaying = false;
                IsAudioLoading = false;
                // args must be a PageArgs or null. Any other BasePageArgs type throws here, and
                // the generic catch below shows the standard error alert.
                PageArgs arguments = (PageArgs)args;
                string disciplineId = string.Empty;
                // Page arguments take precedence over the constructor model. Only this branch
                // passes FromSubscription on to GetDiscipline; the carousel branch always passes
                // false.
                if(arguments != null && !string.IsNullOrWhiteSpace(arguments.DisciplineId))
                {
                    IsLoading = true;
                    DisciplineModel disciplineResult = await BaseSingleton<DataManager>.Instance.GetDiscipline(arguments.DisciplineId, arguments.FromSubscription);
                    if (disciplineResult != null)
                    {
                        Discipline = disciplineResult;
                    }
                    else
                    {
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                        // On a failed fetch this goes back to the list and stops, so the previous
                        // discipline is not loaded again under this id.
                        BaseSingleton<PageManager>.Instance.GoDisciplinesPage(null, false);
                        this.IsLoading = false;
                        return;
                    }
                    // Kept so the check below can tell whether this is the same discipline as the
                    // one whose secondary data is already loaded.
                    disciplineId = arguments.DisciplineId;
                }
                else if(CarouselDisciplineModel != null)
                {
                    IsLoading = true;
                    DisciplineModel disciplineResult = await BaseSingleton<DataManager>.Instance.GetDiscipline(CarouselDisciplineModel.Id, false);
                    if (disciplineResult != null)
                    {
                        Discipline = disciplineResult;
                    }
                    else
                    {
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                        BaseSingleton<PageManager>.Instance.GoDisciplinesPage(null, false);
                        this.IsLoading = false;
                        return;
                    }
                    disciplineId = CarouselDisciplineModel.Id;
                }
                // The title is set on the main thread because this part can run after an await on
                // another thread. It is read here, so a missing discipline throws into the generic
                // catch below rather than on the main thread.
                string title = Discipline.MeditationDateText;
                Device.BeginInvokeOnMainThread(() =>
                {
                    BaseSingleton<PageManager>.Instance.SetTitle(title);
                });
                IsFavorite = Discipline.IsFavorite;
                // If neither branch ran, disciplineId stays empty. A previous discipline with id
                // "42" then fails the Equals test and its secondary data is fetched again.
                if (discipline == null || !discipline.Id.Equals(disciplineId))
                {
                    Comment = "";
                    EmptyData = false;
                    this.IsLoading = true;
                    this.ImageUrl = null;
                    // The field is updated before the fetches. A second Load for the same id
                    // therefore skips them even if they failed this time.
                    this.discipline = this.Discipline;
                    this.CommentCount = Discipline.CommentsCount;
                    if (this.Discipline != null)
                    {
                        // Each secondary fetch has its own catch, so a failure in one does not stop
                        // the others or the comments. A failed author or lectionary week is cleared
                        // rather than left from the previous discipline.
                        try
                        {
                            AuthorModel author = await BaseSingleton<DataManager>.Instance.GetAuthor(this.Discipline.Id);
                            if(author != null)
                            {
                                Author = author;
                            }
                        }
                        catch
                        {
                            Author = null;
                        }
                        try
                        {
                            LectionaryWeek = await BaseSingleton<DataManager>.Instance.GetDisciplineLectionaryWeek(this.Discipline.Id);
                            // HasAudio is true only when a week came back with a non-empty
                            // AudioUrl, the same test PlayDailyDiscipline uses before playing.
                            HasAudio = LectionaryWeek != null && !string.IsNullOrEmpty(LectionaryWeek.AudioUrl);
                        }
                        catch
                        {
                            LectionaryWeek = null;
                            HasAudio = false;
                        }
                        try
                        {
                            ProfileModel profile = await BaseSingleton<DataManager>.Instance.GetProfile(false);
                            if (profile != null)
                            {
                                this.Profile = profile;
                                // The page mode follows the profile's subscription flag. A null
                                // profile leaves the earlier Profile in place, and AddComment
                                // needs a Profile.
                                BaseSingleton<PageManager>.Instance.ChangeSubscriptedMode(Profile.HasSubcriptions, false);
                            }
                        }
                        catch
                        {
                        }
                    }
                    // ImageUrl was cleared at the start of this block and is set again only after
                    // the secondary fetches, so the image binding changes once they finish.
                    this.ImageUrl = this.Discipline.Image;
                }
                try
                {
                    IsLoadMoreCommentsLoading = true;
                    // Every Load restarts at page 1, which drops later pages and locally inserted
                    // comments from the list.
                    this.commentPage = 1;
                    this.allComments = await BaseSingleton<DataManager>.Instance.GetComments(this.Discipline.Id, this.commentPage);
                    // HasComments is false for a null or empty result. If GetComments throws,
                    // allComments, HasComments and Comments keep their earlier values.
                    this.HasComments = this.allComments != null && this.allComments.Count > 0;
                    this.Comments = this.allComments;
                }
                catch
                {
                }
                // Cleared whether or not the comment fetch failed, since that fetch's catch
                // swallows every error. This reopens LoadMoreComments.
                IsLoadMoreCommentsLoading = false;
            }
            catch (ServerException ex)
            {
                // A ServerException shows its own message. Any other error shows the generic
                // localized message.
                BaseSingleton<AlertManager>.Instance.ShowAlert(ex.Message, Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            catch (Exception ex)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            // The early returns above clear IsLoading themselves. Every other path ends up here.
            this.IsLoading = false;
            try
            {
                // Stops the shared player at the end of every Load, so audio started for an
                // earlier discipline does not keep playing. Any error from Stop is ignored.
                await CrossMediaManager.Current.Stop();
            }
            catch
            {
            }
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
        public void Refresh(BasePageArgs args = null)
        {
            //Not used
        }

        /**
         * OnClickRead()
         * Command invoked when read button is pressed
         * @param state                 Object state   
         */
        [CommandViewModel]
        public void OnClickRead(object state)
        {
            // Does nothing until a discipline has been loaded.
            if (Discipline != null)
            {
                BaseSingleton<PageManager>.Instance.OpenScripturePopUp(Discipline);
            }
        }


        /**
         * OnClickAuthor()
         * Command invoked when Author button is pressed
         * @param state                 Object state   
         */
        [CommandViewModel]
        public void OnClickAuthor(object state)
        {
            if (Author != null)
            {
                BaseSingleton<PageManager>.Instance.OpenAuthorPopUp(Author);
            }
        }

        /**
         * AddComment()
         * Command invoked when AddComment button is pressed
         * @param state                 Object state   
         */
        [CommandViewModel]
        public async void AddComment(object state)
        {
            try
            {
                // A comment is sent only with a loaded discipline, non-empty text and a profile.
                // Otherwise the command does nothing and shows no alert.
                if (Discipline != null && !string.IsNullOrEmpty(Comment) && Profile != null)
                {
                    this.IsSendCommentLoading = true;
                    await BaseSingleton<DataManager>.Instance.SendComment(Discipline.Id, Comment);
                    await Task.Delay(1000);
                    // The posted comment is built locally from the profile and inserted at index 0
                    // instead of being fetched again. Only Image, UserName and Body are set on it.
                    CommentModel newComment = new CommentModel
                    {
                        Image = Profile.Photo,
                        UserName = Profile.FullName,
                        Body = Comment
                    };
                    if(allComments == null)
                    {
                        allComments = new List<CommentModel>();
                    }
                    allComments.Insert(0, newComment);
                    this.Comments = allComments;
                    // Going through the CommentCount setter also rewrites the label, so a count of
                    // 4 becomes 5 with the text "5 " plus the plural resource.
                    this.CommentCount = CommentCount + 1;
                    this.HasComments = CommentCount > 0;
                    this.Comment = "";
                    this.IsSendCommentLoading = false;
                    // The cached discipline gets the new count after the spinner is cleared. If
                    // this call throws, the catch only clears the spinner again, and the local
                    // list and count stay changed.
                    await BaseSingleton<DataManager>.Instance.UpdateCachedDiscipline(this.Discipline.Id, this.CommentCount);
                }
            }
            catch (Exception)
            {
                // Comment is cleared only on the success path, so after a failure the typed text
                // stays in the box. No alert is shown.
                this.IsSendCommentLoading = false;
            }
        }
        
        /**
         * AddBookmark()
         * Command invoked when AddBookmark button is pressed
         * @param state                 Object state   
         */
        [CommandViewModel]
        public void AddBookmark(object state)
        {
            // A discipline already marked favorite gets an alert instead of the bookmark popup.
            if (!IsFavorite)
            {
                if (Discipline != null)
                {
                    BaseSingleton<PageManager>.Instance.OpenBookmarkPopUp(new BookmarkModel { DisciplineId = this.Discipline.Id }, delegate (object s, EventArgs e)
                    {
                        // The popup hands the bookmark back as the sender. If it is null, nothing
                        // is saved.
                        BookmarkModel bookmark = (BookmarkModel)s;
                        if (bookmark != null)
                        {
                            // SaveBookmark marks the discipline as favorite once it is saved.
                            SaveBookmark(bookmark);
                        }
                    });

                }
            }
            else
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["bookmark_already_saved_text"], Resources["bookmark_already_saved_title"], Resources["bookmark_already_saved_button"]);
            }
        }


        /**
         * Share()
         * Command invoked when Shared button is pressed
         * @param state                 Object state   
         */
        [CommandViewModel]
        public async void Share(object state)
        {
            if (Discipline != null)
            {
                ShareTextRequest request = new ShareTextRequest();
                request.Title = Resources["shared_title"];
                // The shared text is the localized prefix, then ": ", then the share URL formatted
                // with the discipline Id.
                request.Text = Resources["shared_text"] + ": " + string.Format(ConfigValues.WebServicesShareDisciplines, Discipline.Id);
                await Xamarin.Essentials.Share.RequestAsync(request);
            }
        }

        /**
         * LoadMoreComments()
         * Command invoke when user press Load More Comments button
         * @param state                 Object state   
         */
        [CommandViewModel]
        public async void LoadMoreComments(object state)
        {
            // The same flag is set during Load's comment fetch, so a load-more request cannot
            // overlap it or another load-more.
            if (!IsLoadMoreCommentsLoading)
            {
                IsLoadMoreCommentsLoading = true;
                // The page number is incremented before the request and taken back if it fails,
                // so the next call asks for the same page.
                this.commentPage++;
                try
                {
                    // If Discipline, allComments or the returned page is null, this block throws
                    // into the catch, which takes the page number back. For example, page 2 fails
                    // and the next call asks for page 2 again.
                    List<CommentModel> comments = await BaseSingleton<DataManager>.Instance.GetComments(this.Discipline.Id, commentPage);
                    this.allComments.AddRange(comments);
                    // The list is reassigned on the main thread because the await may resume on
                    // another thread.
                    Device.BeginInvokeOnMainThread(()=>
                    {
                        this.Comments = allComments;
                    });
                }
                catch
                {
                    this.commentPage--;
                }
                // Cleared after success or failure, so the command can run again.
                IsLoadMoreCommentsLoading = false;
            }
        }

        /**
         * MoreFromAuthor()
         * Show the author's blogpost in a external link
         * @param state                 Object state   
         */
        [CommandViewModel]
        public void MoreFromAuthor(object state)
        {
            if (Author != null)
            {
                // Uses the same URL format as SelectedAuthorBlogPost, filled with the author's Id
                // instead of a post Id.
                Device.OpenUri(new Uri(string.Format(ConfigValues.BlogPostAuthor, Author.Id)));
            }
        }

        /**
         * ShowImageCredit()
         * Show the discipline's image credit in a external link
         * @param state                 Object state   
         */
        [CommandViewModel]
        public void ShowImageCredit(object state)
        {
            // Opens the credit link stored on the discipline itself.
            if (this.Discipline != null)
            {
                Device.OpenUri(new Uri(Discipline.ImageCreditUrl));
            }
        }

        /**
         * PlayDailyDiscipline()
         * Play the current Discipline audio 
         * @param state                 Object state   
         */
        [CommandViewModel]
        public async void PlayDailyDiscipline(object state)
        {
            // Acts as a toggle. While playing it pauses, while paused it resumes, and in any other
            // state it builds a new item from the week's AudioUrl.
            if (LectionaryWeek != null && !string.IsNullOrEmpty(LectionaryWeek.AudioUrl))
            {
                // Removed before it is added, so repeated taps keep a single handler.
                MediaManager.CrossMediaManager.Current.StateChanged -= OnDisciplineAudioStateChanged;
                MediaManager.CrossMediaManager.Current.StateChanged += OnDisciplineAudioStateChanged;

                if (MediaManager.CrossMediaManager.Current.State == MediaPlayerState.Playing)
                {
                    await MediaManager.CrossMediaManager.Current.Pause();
                    // Pausing detaches the finished handler. The handler is attached again below
                    // after a resume or a new play.
                    MediaManager.CrossMediaManager.Current.MediaItemFinished -= OnDisciplineAudioFinished;
                }
                else
                {
                    if(MediaManager.CrossMediaManager.Current.State == MediaPlayerState.Paused)
                    {
                        // Resumes whatever item the shared player holds, without building a new
                        // one.
                        await MediaManager.CrossMediaManager.Current.MediaPlayer.Play();
                    }
                    else
                    {
                        IsAudioLoading = true;
                        try
                        {
                            // The item is extracted from the audio URL and given the week's title
                            // before playback starts.
                            IMediaItem mediaItem = await MediaManager.CrossMediaManager.Current.Extractor.CreateMediaItem(this.LectionaryWeek.AudioUrl);
                            mediaItem.Title = LectionaryWeek.Title;
                            await MediaManager.CrossMediaManager.Current.Play(mediaItem);
                        }
                        catch (Exception)
                        {
                            // A failure while extracting or starting the item shows the generic
                            // alert. IsAudioLoading is cleared on the next line in both cases.
                            BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                        }
                        IsAudioLoading = false;
                    }
                    // Removed before it is added, so a finished or stopped item leaves no duplicate.
                    MediaManager.CrossMediaManager.Current.MediaItemFinished -= OnDisciplineAudioFinished;
                    MediaManager.CrossMediaManager.Current.MediaItemFinished += OnDisciplineAudioFinished;
                }
            }
        }

        /**
         * SaveBookmark()
         * Save the bookmarks information
         * @param bookmark  Bookmark to save Object
         */
        public async void SaveBookmark(BookmarkModel bookmark)
        {
            // IsLoading covers the save. IsFavorite is set only when the save succeeds, so after a
            // failure AddBookmark offers the popup again.
            this.IsLoading = true;
            try
            {
                await BaseSingleton<DataManager>.Instance.SaveBookmark(bookmark);
                this.IsFavorite = true;
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["bookmark_ok"], "", Resources["exception_accept_button_text"]);
            }
            catch (Exception ex)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["bookmark_error"], Resources["bookmark_error_title"], Resources["exception_accept_button_text"]);
            }
            this.IsLoading = false;
        }

        /**
         * OnDisciplineAudioUrlFinished()
         * Handle the if audio ended 
         * @param sender 
         * @param args 
         */
        private async void OnDisciplineAudioUrlFinished(object sender, EventArgs args)
        {
            IsAudioPlaying = false;
            await CrossMediaManager.Current.Stop();
        }

        /**
         * OnDisciplineAudioFinished()
         * Handle if media is completed 
         * @param sender 
         * @param e MediaItemEventArgs Object
         */
        private async void OnDisciplineAudioFinished(object sender, MediaItemEventArgs e)
        {
            // When an item finishes, the playing flag is cleared and the shared player is stopped.
            IsAudioPlaying = false;
            await CrossMediaManager.Current.Stop();
        }

        /**
         * OnDisciplineAudioStateChanged()
         * Handle if the media player state changes
         * @param sender 
         * @param e StateChangedEventArgs Object
         */
        private void OnDisciplineAudioStateChanged(object sender, StateChangedEventArgs e)
        {
            // Only the Playing, Paused and Stopped states change the flag. Any other state, such
            // as buffering, leaves IsAudioPlaying as it was.
            if (CrossMediaManager.Current.State == MediaPlayerState.Playing)
            {
                IsAudioPlaying = true;
            }
            else
            {
                if(CrossMediaManager.Current.State == MediaPlayerState.Paused || CrossMediaManager.Current.State == MediaPlayerState.Stopped)
                {
                    IsAudioPlaying = false;
                }
            }
        }

    }
}
