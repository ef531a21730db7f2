// One short test a job: each runs the app from MainActivity against the web service replacement.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Android.App;
using Android.Content;
using Firebase.Messaging;
using MediaManager;
using MediaManager.Player;
using Plugin.FacebookClient;
using RalsaTix;
using RalsaTix.Droid;
using RalsaTix.Droid.Services;
using RalsaTix.Library.Managers;
using RalsaTix.Library.Support;
using RalsaTix.Pages;
using RalsaTix.ViewModels;
using RalsaTix.ViewModels.Views;
using RalsaTix.Views.PopUpViews;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Support;
using Xamarin.Forms;
using Xunit;
using static Phone;
using Application = Xamarin.Forms.Application;

/// <summary>
/// Drives the app end to end, one fact per job a user does. Each test clears the shared state with
/// Reset, then either launches MainActivity or signs an account in with Start. It then acts through
/// Phone's taps, typing, view-model commands and alert answers, and checks both the screen and
/// DataManager's state. The tests share the DataManager singleton, the web service process and the
/// data folder, so they rely on Reset at their start and on the assembly's disabled test
/// parallelization. Every wait goes through WaitFor, so a missing screen fails with a
/// TimeoutException that describes the screen instead of hanging.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Read anew on each use; tests read session, user and subscription state here after acting on
    /// the screen.
    /// </summary>
    static DataManager Data => BaseSingleton<DataManager>.Instance;
    /// <summary>
    /// A hard cast, so it throws InvalidCastException while the login page is still the main page;
    /// use it only once the signed-in app shows.
    /// </summary>
    static LayoutPage Layout => (LayoutPage)Application.Current.MainPage;

    [Fact]
    public void NewUserSeesLogin()
    {
        // Reset empties the saved properties, the cache and the token, so this launch finds no
        // session and has to end on the login page.
        Reset();
        Launch();
        WaitFor(() => Phone.Page is LoginPage, "the login page");
        Assert.Contains("Sign in with email", Text);
    }

    [Fact]
    public void SignInThroughPopUp()
    {
        Reset();
        Launch();
        // SignIn opens the pop-up through DoLogin and posts the form; if the service answers the
        // wrong password with no redirect, Navigate sends nothing, so the refused code is sent by
        // hand next.
        SignIn("ann", "wrong");
        // The app exchanges this code for a session, the exchange fails, and the app shows an
        // alert whose message holds invalid_grant; Answer both waits for that alert and closes it.
        Navigate("ralsatix://oauth?code=refused");
        Assert.Contains("invalid_grant", Answer("invalid_grant"));
        Assert.IsType<LoginPage>(Application.Current.MainPage);
        Assert.Null(Data.Session);

        // The second attempt runs on the same launched app, which is still on the login page, so
        // no Reset or Launch is needed; success swaps MainPage for LayoutPage.
        SignIn("ann", "ann-pass");
        WaitFor(() => Application.Current.MainPage is LayoutPage, "the app");
        Assert.Equal("ann", Data.User);
    }

    [Fact]
    public void Registration()
    {
        Reset();
        Launch();
        // DoRegister opens the pop-up's web view on the registration address; waiting for that
        // Source keeps the form from being posted before the pop-up exists.
        Run<LoginPageViewModel>("DoRegister");
        WaitFor(() => (All<WebView>().LastOrDefault()?.Source as UrlWebViewSource)?.Url == ConfigValues.RegistrationUrl, "the registration page");
        Navigate(PostForm(ConfigValues.RegistrationUrl, ("first_name", "Nia"), ("last_name", "Reed"), ("email", "nia@example.org"), ("password", "nia-pass")));
        // Registration ends on the welcome pop-up, which Start also accepts as a finished sign-in,
        // and a nonzero user id shows the session was saved.
        WaitFor(() => All<WelcomePopUp>().Any(), "the welcome pop-up");
        Assert.NotEqual(0, Data.Session.UserId);
    }

    [Fact]
    public void FacebookSignIn()
    {
        // Reset leaves the Facebook plugin at Canceled with no token, so this first command is a
        // canceled sign-in: loading has to stop with no alert and no page change.
        Reset();
        Launch();
        var vm = Run<LoginPageViewModel>("DoFacebookLogin");
        WaitFor(() => !vm.IsLoading, "the canceled sign-in");
        Assert.IsType<LoginPage>(Application.Current.MainPage);
        Assert.Equal(0, OpenAlerts);

        // Setting status and token before running the same command again makes it a completed
        // sign-in; the web service maps the token to an account, which Data.User checks.
        CrossFacebookClient.Current.LoginStatus = FacebookActionStatus.Completed;
        CrossFacebookClient.Current.ActiveToken = "fb-token-dan";
        vm["DoFacebookLogin"].Execute(null);
        Showing<DisciplinesCarouselViewModel>();
        Assert.Equal("dan", Data.User);
    }

    [Fact]
    public void FirstProfile()
    {
        Start("fay");
        // Start closes the welcome pop-up and opens the first profile page, whose view model
        // already holds a photo before any name is typed.
        Tap("Start");
        WaitFor(() => Phone.Page is FirstProfilePage, "the first profile page");
        Assert.NotNull(((FirstProfilePageViewModel)Phone.Page.BindingContext).Photo);
        Type("Profile name", "");
        // The empty name is saved through the command rather than the button. The alerts then come
        // in order: a missing name, a name with a space (as HasWhiteSpace rejects), and a name
        // another account already holds. Each is answered, so none is left open at the end.
        Run<FirstProfilePageViewModel>("OnSaveProfileTapped");
        Assert.Equal("Please enter a profile name.", Answer());
        Type("Profile name", "fay b");
        Tap("Save");
        Assert.Equal("The profile name cannot contain spaces.", Answer());
        Type("Profile name", "ann");
        Tap("Save");
        Assert.Equal("This profile name is already taken.", Answer());
        Type("Profile name", "fay");
        Tap("Save");
        // A valid name marks HasProfile and, for this account without a subscription, moves on to
        // the subscriptions page.
        Showing<SubscriptionsViewModel>();
        Assert.True(Data.HasProfile);
        Assert.Equal(0, OpenAlerts);
    }

    [Fact]
    public void WelcomeClosesIntoApp()
    {
        Start("cara");
        // Waiting for the welcome text makes sure the pop-up is showing before its Start button is
        // tapped.
        WaitText("Read a short devotional every day.");
        Tap("Start");
        WaitFor(() => Phone.Page is FirstProfilePage, "the first profile page");
        Assert.Empty(All<WelcomePopUp>());
    }

    [Fact]
    public void StartBySubscription()
    {
        // Start resets between the two accounts. The subscribed one lands on the carousel; the
        // other lands on the subscriptions page with the monthly offer.
        Start("ann");
        Showing<DisciplinesCarouselViewModel>();
        WaitText("The Shepherd's Care");

        Start("ben");
        Showing<SubscriptionsViewModel>();
        WaitText("Subscribe monthly");
    }

    [Fact]
    public void DisciplinesList()
    {
        Start("dan");
        Tap("Disciplines");
        var vm = Showing<DisciplinesViewModel>();
        // The list loads one page at a time, and the first page holds three items.
        WaitFor(() => vm.DisciplineList?.Count == 3, "the first page");
        // ExecuteSearch only shows the filter box. Typing alone does not search, which is why the
        // scroll below still loads the unfiltered second page, giving four items.
        Run<LayoutPageDetailViewModel>("ExecuteSearch");
        Assert.True(vm.IsFilterVisible);
        Type("Search disciplines", "shepherd");
        var list = All<ListView>().Single();
        // Raising CellAppearing on the last templated cell is how the list asks for its next page;
        // the cells are read again on each call, so it always targets the current last row.
        void ScrollToEnd() => list.SendCellAppearing(((ITemplatedItemsView<Cell>)list).TemplatedItems.Last());
        ScrollToEnd();
        WaitFor(() => vm.DisciplineList.Count == 4, "the second page");
        WaitText("Light in the Darkness");

        ((Entry)Type("Search disciplines", "shepherd")).SendCompleted();
        WaitFor(() => vm.DisciplineList.Count == 1, "the search result");
        Assert.Equal("The Shepherd's Care", vm.DisciplineList[0].Title);
        // Clearing the text without completing it keeps the search mode: scrolling to the end asks
        // for a next search page, there is none, and the single result stays.
        Type("Search disciplines", "");
        ScrollToEnd();
        WaitFor(() => !vm.IsLoadingNewElements, "the end of the search results");
        Assert.Single(vm.DisciplineList);
        ((Entry)Type("Search disciplines", "shepherd & wolf")).SendCompleted();
        WaitFor(() => vm.DisciplineList.Count == 0, "the empty search result");
        WaitText("No disciplines found.");

        // Right after the command returns, with no wait, the list again holds the four unfiltered
        // items loaded across both pages.
        Run<DisciplinesViewModel>("OnCloseSearchBox");
        Assert.False(vm.IsFilterVisible);
        Assert.Equal(4, vm.DisciplineList.Count);
    }

    [Fact]
    public void DisciplineDetailAndComments()
    {
        Start("dan");
        // Vm finds the detail view model bound inside the carousel this account lands on; it shows
        // discipline 4, the one whose comments are read at the end.
        var vm = Vm<DisciplinesDetailViewModel>();
        WaitText("4 comments");
        WaitText("More from Grace Miller");
        WaitText("Fourth Sunday in Lent");
        // The view shows three comments while the count text says four; Show more comments fetches
        // the fourth.
        WaitFor(() => vm.Comments?.Count == 3, "the first comments");
        Tap("Show more comments");
        WaitFor(() => vm.Comments.Count == 4, "more comments");

        Type("Write a comment", "Amen to that");
        // Sending puts the new comment first in the list and raises the count text by one. Reading
        // page 1 through DataManager afterwards shows the comment is stored, not only shown.
        Tap("Send");
        WaitText("5 comments");
        Assert.Equal("Amen to that", vm.Comments[0].Body);
        Assert.Equal("Amen to that", Data.GetComments("4", 1).Result[0].Body);
    }

    [Fact]
    public void DisciplineBookmarkShareAndPopUps()
    {
        Start("dan");
        var vm = Vm<DisciplinesDetailViewModel>();
        // The author and the week have to be loaded before the pop-ups below have anything to
        // show.
        WaitFor(() => vm.Author != null && vm.LectionaryWeek != null, "the discipline");

        Tap("Share");
        // Share.LastRequest holds the text the app handed to sharing; its link is built on the web
        // service address.
        Assert.Equal("Read today's discipline: " + Url + "disciplines/4", Xamarin.Essentials.Share.LastRequest.Text);

        Tap("Read Psalm 23:1");
        WaitText("23:1 The LORD is my shepherd; I shall not want.");
        // The last image with a tap gesture closes the pop-up that was just opened; the author
        // pop-up is then opened through its command and closed the same way.
        Tap(All<Image>().Last(i => i.GestureRecognizers.Count > 0));
        vm["OnClickAuthor"].Execute(null);
        WaitText("Grace is a pastor and writer.");
        Tap(All<Image>().Last(i => i.GestureRecognizers.Count > 0));

        // Listen toggles play, pause and play again. FinishCurrent ends the track the way the
        // player would, and the view model has to notice the stop.
        Tap("Listen");
        WaitFor(() => vm.IsAudioPlaying && CrossMediaManager.Current.State == MediaPlayerState.Playing, "the audio to play");
        Tap("Listen");
        WaitFor(() => !vm.IsAudioPlaying && CrossMediaManager.Current.State == MediaPlayerState.Paused, "the audio to pause");
        Tap("Listen");
        WaitFor(() => vm.IsAudioPlaying, "the audio to resume");
        CrossMediaManager.Current.FinishCurrent();
        WaitFor(() => !vm.IsAudioPlaying && CrossMediaManager.Current.State == MediaPlayerState.Stopped, "the audio to end");

        Tap("Bookmark");
        Type("Write a note (optional)", "Keep this");
        Tap("Save");
        // The bookmark's save is confirmed by an alert; answering it here lets the menu tap that
        // follows go through.
        Answer("Bookmark saved.");
        Tap("Bookmarks");
        var bookmarks = Showing<BookmarksViewModel>();
        WaitFor(() => bookmarks.Bookmarks?.Any(b => b.DisciplineId == "4" && b.Note == "Keep this") == true, "the new bookmark");
    }

    [Fact]
    public void Bookmarks()
    {
        Start("eve");
        Tap("Bookmarks");
        var vm = Showing<BookmarksViewModel>();
        WaitFor(() => vm.Bookmarks?.Count == 2, "the bookmarks");
        WaitText("A Good Samaritan");
        // Each Delete button is bound to its row's bookmark; dynamic reads that row's Id without
        // naming the model type, which picks bookmark 2.
        Tap(All<Button>().Single(b => b.Text == "Delete" && ((dynamic)b.BindingContext).Id == 2));
        WaitFor(() => vm.Bookmarks.Count == 1, "the delete");

        // Setting SelectedItem opens the detail, as tapping the row would.
        All<ListView>().Single().SelectedItem = vm.Bookmarks[0];
        var detail = Showing<BookmarkDetailViewModel>();
        WaitText("Read again on Sunday.");
        Tap("Save note");
        Type("Write a note (optional)", "Read on Monday.");
        Tap("Save");
        Assert.Equal("Your note has been saved.", Answer());
        WaitText("Read on Monday.");
        // An invalid token makes the next save fail at the server; the good token is kept so it
        // can be put back.
        string token = BaseSingleton<Network>.Instance.Token;
        BaseSingleton<Network>.Instance.Token = "expired";
        Tap("Save note");
        Type("Write a note (optional)", "Never saved.");
        Tap("Save");
        Assert.Equal("Something went wrong. Please try again.", Answer());
        // The token goes back before later steps reach the server; after the failed save the note
        // still has to hold its last saved text.
        BaseSingleton<Network>.Instance.Token = token;
        WaitFor(() => !detail.IsSavingData, "the failed save");
        Assert.Equal("Read on Monday.", detail.Note);

        Tap("Read the discipline");
        WaitFor(() => Showing<DisciplinesDetailViewModel>() is var read && read.Discipline?.Id == "2" && read.IsFavorite, "the bookmarked discipline");
        // Keeping the shown list lets the check below require a new list object, fetched again,
        // holding the saved note.
        var shown = vm.Bookmarks;
        Tap("Bookmarks");
        WaitFor(() => vm.Bookmarks != shown && vm.Bookmarks?.Single().Note == "Read on Monday.", "the bookmarks from the server");
    }

    [Fact]
    public void Subscriptions()
    {
        Start("ann");
        Tap("Subscriptions");
        Showing<SubscriptionsViewModel>();
        WaitText("Your monthly subscription renews on January 01, 2099.");

        Start("ben");
        var vm = Showing<SubscriptionsViewModel>();
        WaitFor(() => !vm.IsLoading, "the subscriptions page");
        // Reset empties the billing plugin's purchases, so this attempt completes no subscription:
        // no thank-you alert appears, neither DataManager nor the menu marks a subscription, and a
        // new launch still lands on subscriptions.
        Tap("Subscribe monthly");
        WaitFor(() => !vm.IsLoading, "the purchase attempt");
        Settle();
        Assert.DoesNotContain(Xamarin.Forms.Forms.Alerts, a => a.Message == "Thank you for subscribing!");
        Assert.False(Data.HasSubcriptions);
        Assert.False(Layout.LayoutPageMasterViewModel.IsUserSubscribed);
        Launch();
        Showing<SubscriptionsViewModel>();
    }

    [Fact]
    public void Profile()
    {
        Start("ann");
        Tap("Profile");
        var vm = Showing<ProfileViewModel>();
        WaitText("Subscriber since January 2024. It renews on January 01, 2099.");
        Assert.Equal("ann", vm.Name);
        Assert.Equal("data:image/png;base64,AAEC", vm.Photo);
    }

    [Fact]
    public void Settings()
    {
        Start("gus");
        Tap("Settings");
        var vm = Showing<SettingsViewModel>();
        WaitFor(() => vm.ProfileName == "gus" && !vm.IsLoading, "the settings");
        // The new name is only typed here; it is sent along with Save changes.
        Type("Profile name", "gus2");

        // Editing the picture asks through an action sheet. Choosing the gallery starts an
        // activity for a result, which the test answers with a file URI, as the gallery would.
        vm["OnEditProfileImageTapped"].Execute(null);
        Choose("Choose from gallery");
        string photo = Path.Combine(Path.GetTempPath(), "ralsatix-photo.jpg");
        File.WriteAllBytes(photo, new byte[] { 1, 2, 3, 4 });
        // Waiting for the gallery's request code means the result is returned to a request that
        // was actually started.
        WaitFor(() => MainActivity.Context.StartedForResult.Any(r => r.RequestCode == PictureService.GalleryCode), "the gallery");
        MainActivity.Context.ReturnResult(PictureService.GalleryCode, Result.Ok, new Intent { Data = Android.Net.Uri.FromFile(new Java.IO.File(photo)) });
        Assert.Equal("data:image/jpg;base64,AQIDBA==", vm.NewProfileImage);

        // Every switch is turned on, so both notification flags have to read true once saving and
        // reloading end.
        All<Switch>().ToList().ForEach(s => s.IsToggled = true);
        Tap("Save changes");
        Assert.Equal("Your changes have been saved.", Answer());
        WaitFor(() => vm.HasPushNotification && vm.HasEmailNotification && !vm.IsLoading, "the notification settings");
        Settle();
        Assert.Equal(0, OpenAlerts);

        Tap("Profile");
        var profile = Showing<ProfileViewModel>();
        // The profile page showing the new name and picture proves both were saved through the
        // server.
        WaitFor(() => profile.Name == "gus2" && profile.Photo == "data:image/jpg;base64,AQIDBA==", "the saved profile");
    }

    [Fact]
    public void AddressesOpen()
    {
        Start("dan");
        Tap("Settings");
        Showing<SettingsViewModel>();
        // Opens taps a text, waits until the app asks the platform to open exactly the service
        // address plus the page, then fetches that page and checks its content.
        void Opens(string tap, string page, string text)
        {
            Tap(tap);
            WaitFor(() => Xamarin.Forms.Forms.OpenedUri?.ToString() == Url + page, Url + page);
            Assert.Contains(text, new HttpClient().GetStringAsync(Url + page).Result);
        }
        Opens("Help", "help", "Sign in, pick a discipline");
        Opens("Privacy policy", "privacy", "We keep your name");
        Opens("Terms of service", "terms", "Comments must be kind");
        Tap("Contact us");
        Showing<ContactViewModel>();
        Opens("Help center", "help", "Sign in, pick a discipline");
        // Back from Contact returns to Settings before About is opened.
        Run<LayoutPageDetailViewModel>("ExecuteBack");
        Showing<SettingsViewModel>();
        Tap("About");
        Showing<AboutViewModel>();
        Opens("Read more", "about", "RalsaTix brings you a daily discipline");
    }

    [Fact]
    public void MenuAndBack()
    {
        Start("dan");
        Showing<DisciplinesCarouselViewModel>();
        var detail = Vm<LayoutPageDetailViewModel>();
        // The carousel shows a back button, and back leads to the disciplines list.
        Assert.True(detail.ShowButtonBack);
        detail["ExecuteBack"].Execute(null);
        Showing<DisciplinesViewModel>();

        // ExecuteMenu opens the master menu; choosing a page from it has to close the menu again.
        detail["ExecuteMenu"].Execute(null);
        Assert.True(Layout.IsPresented);
        Tap("Profile");
        Showing<ProfileViewModel>();
        Assert.False(Layout.IsPresented);
    }

    [Fact]
    public void Logout()
    {
        Start("dan");
        Tap("Settings");
        Showing<SettingsViewModel>();
        Tap("Log out");
        WaitFor(() => Phone.Page is LoginPage, "the login page");
        // Logging out clears the session, and a relaunch ends on the login page, so nothing saved
        // signs the user in again.
        Assert.Null(Data.Session);
        Launch();
        WaitFor(() => Phone.Page is LoginPage, "the login page after a restart");
    }

    [Fact]
    public void NotificationOpensDiscipline()
    {
        Start("dan");
        Showing<DisciplinesCarouselViewModel>();
        // An earlier push stays untapped; the later one's tap opens its own discipline.
        new FirebaseService().OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { ["discipline_id"] = "2", ["title"] = "A Good Samaritan" }));
        // Both pushes are posted under the same NOTIFICATION_ID, so the second replaces the first
        // in Posted.
        Assert.Equal("A Good Samaritan", NotificationManager.FromContext(Android.App.Application.Context).Posted[MainActivity.NOTIFICATION_ID].ContentTitle);
        new FirebaseService().OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { ["discipline_id"] = "3", ["title"] = "Loved Without Condition", ["author"] = "Grace Miller" }));
        var notification = NotificationManager.FromContext(Android.App.Application.Context).Posted[MainActivity.NOTIFICATION_ID];
        Assert.Equal("Loved Without Condition", notification.ContentTitle);
        // Starting the notification's stored intent is what a tap does; it has to open discipline
        // 3, not the one from the earlier push.
        Android.App.Application.Context.StartActivity(notification.ContentIntent.Intent);
        WaitFor(() => Showing<DisciplinesDetailViewModel>().Discipline?.Id == "3", "discipline 3");
        WaitText("God's love does not wait for us to be worthy of it.");
    }

    [Fact]
    public void PushTokenReachesDataManager()
    {
        Start("dan");
        // OnNewToken hands the token over synchronously, so it can be read at once with no wait.
        new FirebaseService().OnNewToken("token-18");
        Assert.Equal("token-18", Data.NotificationToken);
    }
}
