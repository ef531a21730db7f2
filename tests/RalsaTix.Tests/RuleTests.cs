// The rules the jobs rest on, in the first commit's own code: DataManager's cache and server
// fallbacks, CacheDataAccess's skipped items and page counts, the models' mapping from JSON,
// StringAnalyzer, and the back chains of NavigationManager and BasePage.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling;
using RalsaTix.Library.Enums;
using RalsaTix.Library.Interfaces;
using RalsaTix.Library.Managers;
using RalsaTix.Library.Navigation;
using RalsaTix.Library.Support;
using RalsaTix.Models;
using RalsaTix.Pages;
using RalsaTix.Support;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Support;
using Xamarin.Forms;
using Xunit;

/// <summary>
/// Checks, below the screen, the rules the app relies on: how the models read JSON, how the cache
/// serves pages and page counts, when DataManager trusts the cache, asks the server or falls back,
/// and how NavigationManager builds its back chain. DataManager tests start a clean app on the
/// login page and swap DataManager.RemoteData for a Remote proxy, which answers only what the test
/// sets and records every call. They then seed the cache with answers of a chosen age. Dispose
/// restores the real server and clears the billing plugin's purchases, because the tests share the
/// app's singletons with every other test in the assembly.
/// </summary>
public class RuleTests : IDisposable
{
    // ConfigValues reads the web service address once, so Phone must set it first.
    static RuleTests() => _ = Phone.Url;

    /// <summary>
    /// The real server that App replaces, kept for Dispose. It stays null in tests that never call
    /// App, and xUnit makes a new instance for each test, so it cannot carry over.
    /// </summary>
    IRemoteDataAccess server;

    static DataManager Data => BaseSingleton<DataManager>.Instance;

    public void Dispose()
    {
        // Restores the server only when App swapped it; tests that never called App leave
        // RemoteData alone.
        if (server != null)
            Data.RemoteData = server;
        // A purchase left in the plugin makes GetProfile send a store receipt, so later tests
        // would see extra server calls.
        CrossInAppBilling.Current.Purchases.Clear();
    }

    /// <summary>A web service that answers only what a test puts in Answers (by method name) and fails every other call.</summary>
    public class Remote : DispatchProxy
    {
        /// <summary>
        /// Answers are keyed by method name only, so overloads share one answer; each answer
        /// receives the call's arguments.
        /// </summary>
        public readonly Dictionary<string, Func<object[], object>> Answers = new();
        /// <summary>
        /// Every call is recorded in order, answered or not, so a test can assert exactly which
        /// server calls happened and in what order.
        /// </summary>
        public readonly List<string> Calls = new();

        protected override object Invoke(MethodInfo method, object[] args)
        {
            Calls.Add(method.Name);
            // Every proxied method has to return Task or Task<T>. For a plain Task the result type
            // is object, because Task<object> is itself a Task; otherwise the type is the single
            // generic argument.
            var type = method.ReturnType == typeof(Task) ? typeof(object) : method.ReturnType.GenericTypeArguments[0];
            try
            {
                // A method with no answer throws ServerException("offline"), and so does any
                // exception from an answer. The catch turns either into a faulted task, so the
                // caller sees the failure on await, as it would from a failing server.
                var value = Answers.TryGetValue(method.Name, out var answer) ? answer(args) : throw new ServerException("offline");
                return typeof(Task).GetMethod("FromResult").MakeGenericMethod(type).Invoke(null, new[] { value });
            }
            catch (Exception e)
            {
                // Asking for one generic parameter picks the generic FromException<T> over the
                // non-generic FromException(Exception), so the task's type matches the method's
                // return type.
                return typeof(Task).GetMethod("FromException", 1, new[] { typeof(Exception) }).MakeGenericMethod(type).Invoke(null, new object[] { e });
            }
        }
    }

    static void Device()
    {
        // Reset removes the session and the cache, and waiting for the login page makes sure the
        // app has finished starting before a test touches DataManager.
        Phone.Reset();
        Phone.Launch();
        Phone.WaitFor(() => Phone.Page is LoginPage, "the login page");
    }

    /// <summary>The app started on a clean device, with DataManager's server replaced by a Remote.</summary>
    Remote App()
    {
        Device();
        // DispatchProxy.Create builds a Remote that implements IRemoteDataAccess, and every
        // interface call lands in Invoke.
        var remote = DispatchProxy.Create<IRemoteDataAccess, Remote>();
        // The real server is saved before the swap, so Dispose can put it back.
        server = Data.RemoteData;
        Data.RemoteData = remote;
        return (Remote)(object)remote;
    }

    /// <summary>
    /// Seeded cache entries only match when their key is the very address the app asks the cache
    /// for, so keys are filled from the same ConfigValues templates.
    /// </summary>
    static string Url(string format, params object[] values) => string.Format(format, values);

    /// <summary>Stores a web service answer in the cache, fresh or two hours old.</summary>
    static void Cached(string url, object answer, bool fresh = true) => Cache.Instance.UpdateCache(new CacheItem
    {
        Url = url,
        Content = JToken.FromObject(answer).ToString(),
        Date = DateTime.UtcNow.AddHours(fresh ? 0 : -2)
    });

    /// <summary>
    /// Builds a discipline in the web service's JSON shape with every field DisciplineModel reads;
    /// tests remove single fields to see what a gap does. comments defaults to 2 and may be passed
    /// as a string to check conversion.
    /// </summary>
    static JObject Discipline(string id, string theme = "Rest", object comments = null) => JObject.FromObject(new
    {
        id,
        attributes = new
        {
            image = new { url = "i.jpg", versions = new { square = "s.jpg" } },
            image_credit = "c",
            image_original_source_url = "u",
            theme,
            prayer = "p",
            body = "b",
            meditation_date = "2021-03-15",
            comments_count = comments ?? 2,
            scripture_references = new[]
            {
                new { scripture_reference = "Ps 23", full_text = "The Lord", bible_verse_ids = new[] { "v1", "v2" } },
                new { scripture_reference = "Jn 1", full_text = "In the", bible_verse_ids = new[] { "v9" } }
            }
        }
    });

    /// <summary>
    /// Builds one subscription as relaxed JSON text with single quotes and unquoted names, which
    /// JObject.Parse accepts. properties is spliced raw into the product_properties array, so its
    /// quotes belong in the argument.
    /// </summary>
    static string Subscription(int id, string since, bool active, string interval = "month", string properties = "'disciplines'") =>
        $"{{id:{id}, product:{{name:'P{id}', description:'d', price:'4', interval:'{interval}'}}, product_properties:[{properties}], valid_from:'{since}',"
        + $" valid_to:'2099-01-01', active:{active.ToString().ToLowerInvariant()}, trial:false, auto_renew:true, mobile_subscription:false}}";

    #region StringAnalyzer and models

    [Theory]
    [InlineData(null, true)]
    [InlineData("ann", false)]
    [InlineData("an n", true)]
    public void HasWhiteSpace_rejects_null_and_any_space(string text, bool expected)
    {
        // null counts as having whitespace, so a missing name is refused just like a name with a
        // space.
        Assert.Equal(expected, StringAnalyzer.HasWhiteSpace(text));
    }

    [Fact]
    public void Profile_keeps_discipline_subscriptions_picks_the_latest_active_and_stops_at_a_missing_field()
    {
        // Of five subscriptions, only 1, 4 and 5 are kept: 2 grants audio alone, and the bare 3 is
        // dropped too. Among the kept ones, 4 is chosen as valid: it is active and newer than 1,
        // while 5 is newer still but inactive.
        var profile = new ProfileModel(JObject.Parse("{id:'7', first_name:'Ann', last_name:'Test', locale:'es', email:'a@x.org',"
            + " accessible_properties:['audio','disciplines'], subscriptions:[" + Subscription(4, "2022-01-01", true, "year") + ","
            + Subscription(1, "2020-01-01", true) + "," + Subscription(5, "2024-01-01", false) + ","
            + Subscription(2, "2023-01-01", true, properties: "'audio'") + ", {id:3, active:true}],"
            + " profile:{username:'ann', image:null, language:'en'}}"));

        Assert.True(profile.HasSubcriptions);
        Assert.Equal(new[] { 1, 4, 5 }, profile.Subscriptions.Select(s => s.Id));
        Assert.Equal((4, SubscriptionInterval.Yearly), (profile.ValidSubscription.Id, profile.ValidSubscription.Interval));
        // The missing image stops the reading before the profile's language, so the locale counts.
        Assert.Equal(("ann", "default_profile_image", "es"), (profile.ProfileName, profile.Photo, profile.AppLanguage));
    }

    [Fact]
    public void Profile_without_access_or_user_name_has_no_subscription_and_takes_its_names()
    {
        // The first and last names are title-cased word by word, so 'VAN TEST' becomes 'Van Test'.
        // A blank user name means no profile. The only subscription grants audio alone, which
        // leaves Subscriptions null rather than empty. The image is present here, so reading goes
        // on to the profile's language.
        var profile = new ProfileModel(JObject.Parse("{id:8, first_name:'ANN', last_name:'VAN TEST', locale:'en', email:'a@x.org',"
            + " subscriptions:[" + Subscription(2, "2023-01-01", true, properties: "'audio'") + "],"
            + " profile:{username:' ', image:{url:'me.png'}, language:'es'}}"));

        Assert.False(profile.HasSubcriptions);
        Assert.Null(profile.Subscriptions);
        Assert.Null(profile.ValidSubscription);
        Assert.False(profile.HasProfile);
        Assert.Equal(("Ann Van Test", "me.png", "es"), (profile.Name, profile.Photo, profile.AppLanguage));
    }

    [Fact]
    public void Subscription_stops_reading_at_the_first_malformed_field()
    {
        // price 'free' is not a number, so reading stops there: the id, title and description are
        // set. Since stays default, IsActive stays false and Interval stays Weekly, although the
        // JSON says year.
        var subscription = new SubscriptionModel(JObject.Parse(
            "{id:3, product:{name:'Monthly', description:'d', price:'free', interval:'year'}, valid_from:'2020-01-01', active:true}"));

        Assert.Equal((3, "Monthly", "d"), (subscription.Id, subscription.Title, subscription.Description));
        Assert.Equal((default(DateTime), false, SubscriptionInterval.Weekly), (subscription.Since, subscription.IsActive, subscription.Interval));
    }

    [Fact]
    public void Discipline_reads_the_first_scripture_reference_and_requires_its_other_fields()
    {
        // comments_count given as the string "7" reads as 7, and the first of the two scripture
        // references supplies the reference, the text and the verse ids.
        var full = new DisciplineModel(Discipline("5", comments: "7"));
        Assert.Equal(("Ps 23", "The Lord", 7), (full.ScriptureReference, full.ScriptureFullText, full.CommentsCount));
        Assert.Equal(new[] { "v1", "v2" }, full.ReadingVerseIds);

        var bare = Discipline("6");
        ((JObject)bare["attributes"]).Remove("scripture_references");
        // Without scripture_references the other fields still read, and the scripture fields stay
        // null.
        var withoutScripture = new DisciplineModel(bare);
        Assert.Equal(("Rest", "s.jpg"), (withoutScripture.Title, withoutScripture.ImageSquare));
        Assert.Null(withoutScripture.ScriptureReference);
        Assert.Null(withoutScripture.ReadingVerseIds);

        var noSquare = Discipline("7");
        ((JObject)noSquare["attributes"]["image"]).Remove("versions");
        // Without image versions the square image is missing, and construction throws instead of
        // leaving it empty.
        Assert.ThrowsAny<Exception>(() => new DisciplineModel(noSquare));
    }

    [Fact]
    public void Meditation_date_texts_are_title_cased_or_empty()
    {
        var culture = CultureInfo.CurrentCulture;
        // Spanish day names are lower case; the text still starts with a capital.
        CultureInfo.CurrentCulture = new CultureInfo("es-ES");
        try
        {
            var discipline = new DisciplineModel { MeditationDate = "2021-03-15" };
            // The long text puts the capitalized day name before the date. Both texts write the
            // date as month/day/year, even under the Spanish culture.
            Assert.Equal(("Lunes - 03/15/2021", "03/15/2021"), (discipline.MeditationDateText, discipline.MeditationDateSmallText));
            // An unparsable date gives an empty string, not an exception.
            Assert.Equal("", new DisciplineModel { MeditationDate = "soon" }.MeditationDateText);
        }
        finally
        {
            // The culture is put back even when an assertion fails, so later tests format under
            // the culture they started with.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void Author_and_comment_pictures_fall_back_to_the_default_but_a_comment_needs_its_user()
    {
        // A null author image, or a blank comment thumbnail, falls back to default_profile_image;
        // a comment without user_profile throws.
        Assert.Equal("default_profile_image", new AuthorModel(JObject.Parse("{id:1, attributes:{name:'A', location:'', bio:'', image:null}}")).Image);
        Assert.Equal("a.png", new AuthorModel(JObject.Parse("{id:1, attributes:{name:'A', location:'', bio:'', image:{versions:{thumb:'a.png'}}}}")).Image);
        var comment = new CommentModel(JObject.Parse("{id:2, attributes:{body:'hi', user_profile:{username:'ann', image:{versions:{thumb:' '}}}}}"));
        Assert.Equal(("ann", "default_profile_image"), (comment.UserName, comment.Image));
        Assert.ThrowsAny<Exception>(() => new CommentModel(JObject.Parse("{id:3, attributes:{body:'hi'}}")));
    }

    #endregion

    #region CacheDataAccess

    [Fact]
    public void Cached_discipline_pages_drop_bad_items_and_keep_the_last_page_count()
    {
        // App gives a clean cache; the remote stays unused because these reads go straight to
        // CacheData.
        App();
        // The item without comments_count cannot be read and is skipped, so the rest of the page
        // still loads.
        var bad = Discipline("3");
        ((JObject)bad["attributes"]).Remove("comments_count");
        Cached(Url(ConfigValues.WebServicesDisciplines, "en", 901), new { data = new[] { Discipline("1"), bad, Discipline("2") }, meta = new { page_count = 4 } });
        Cached(Url(ConfigValues.WebServicesDisciplines, "en", 902), new { data = new[] { Discipline("4") } });

        var page = Data.CacheData.GetDisciplines("en", 901, out var valid);
        Assert.True(valid);
        Assert.Equal(new[] { "1", "2" }, page.Select(d => d.Id));
        // Reading a page that has meta stores its page_count in DataManager; page 902 has no meta,
        // so reading it leaves the count at 4.
        Assert.Equal(4, Data.GetDisciplinesCountPage());
        Assert.Single(Data.CacheData.GetDisciplines("en", 902, out _));
        Assert.Equal(4, Data.GetDisciplinesCountPage());
    }

    [Fact]
    public void Cached_search_pages_without_a_page_count_keep_their_items_and_the_last_count()
    {
        App();
        Cached(Url(ConfigValues.WebServicesFilterDisciplines, "en", 1, "rest"), new { data = new[] { Discipline("1") }, meta = new { page_count = 2 } });
        Cached(Url(ConfigValues.WebServicesFilterDisciplines, "en", 1, "calm"), new { data = new[] { Discipline("2") } });

        Assert.Single(Data.CacheData.GetFilterDisciplines("en", 1, "rest", out _));
        Assert.Equal(2, Data.GetDisciplinesSearchCountPage());
        // A search page without page_count still returns its items as valid and keeps the count of
        // 2 from the earlier search.
        Assert.Single(Data.CacheData.GetFilterDisciplines("en", 1, "calm", out var valid));
        Assert.True(valid);
        Assert.Equal(2, Data.GetDisciplinesSearchCountPage());
    }

    [Fact]
    public async Task A_new_comment_count_is_written_into_the_cached_discipline_only()
    {
        App();
        Cached(Url(ConfigValues.WebServicesDiscipline, "5"), new { data = Discipline("5") });

        // The new comment count is written into the cached entry, which stays fresh. For an id
        // that was never cached the call still returns true and creates no entry.
        Assert.True(await Data.UpdateCachedDiscipline("5", 3));
        var discipline = Data.CacheData.GetDiscipline("5", out var valid);
        Assert.Equal((3, true), (discipline.CommentsCount, valid));
        Assert.True(await Data.UpdateCachedDiscipline("6", 1));
        Assert.Null(Cache.Instance.CallCache(Url(ConfigValues.WebServicesDiscipline, "6"), out _));
    }

    #endregion

    #region DataManager

    [Fact]
    public async Task A_fresh_cached_discipline_is_used_unless_an_update_is_forced()
    {
        var remote = App();
        // The answer echoes the requested id and is titled Server, so each result shows where it
        // came from.
        remote.Answers["GetDiscipline"] = a => new DisciplineModel { Id = (string)a[0], Title = "Server" };
        Cached(Url(ConfigValues.WebServicesDiscipline, "41"), new { data = Discipline("41", "Cached") });
        Cached(Url(ConfigValues.WebServicesDiscipline, "42"), new { data = Discipline("42", "Cached") }, fresh: false);

        // A fresh entry is served with no server call; forcing an update asks the server; an entry
        // two hours old counts as stale, so the server is asked.
        Assert.Equal("Cached", (await Data.GetDiscipline("41")).Title);
        Assert.Empty(remote.Calls);
        Assert.Equal("Server", (await Data.GetDiscipline("41", true)).Title);
        Assert.Equal("Server", (await Data.GetDiscipline("42")).Title);
    }

    [Fact]
    public async Task Readers_fall_back_to_a_stale_cache_when_the_server_fails_else_rethrow()
    {
        var remote = App();
        // No answers are set, so every server call fails with offline.
        Cached(Url(ConfigValues.WebServicesDiscipline, "43"), new { data = Discipline("43", "Old") }, fresh: false);
        Cached(Url(ConfigValues.WebServicesDisciplines, "en", 903), new { data = new[] { Discipline("1", "Old") }, meta = new { page_count = 9 } }, fresh: false);
        Cached(Url(ConfigValues.WebServiceDisciplinesComments, "43", 1),
            new { data = new[] { new { id = "1", attributes = new { body = "hi", user_profile = new { username = "ann" } } } } }, fresh: false);

        // Each reader asks the server first when the cache is stale, and on failure returns the
        // stale copy. With nothing cached, the ServerException reaches the caller.
        Assert.Equal("Old", (await Data.GetDiscipline("43")).Title);
        Assert.Equal("Old", (await Data.GetDisciplines(903)).Single().Title);
        Assert.Equal("hi", (await Data.GetComments("43", 1)).Single().Body);
        Assert.Equal("offline", (await Assert.ThrowsAsync<ServerException>(() => Data.GetDiscipline("44"))).Message);
        // Each reader asked the server exactly once before falling back.
        Assert.Equal(new[] { "GetDiscipline", "GetDisciplines", "GetComments", "GetDiscipline" }, remote.Calls);
    }

    [Fact]
    public async Task A_fresh_cache_hit_without_a_value_still_asks_the_server()
    {
        var remote = App();
        remote.Answers["GetDisciplines"] = a => new List<DisciplineModel> { new DisciplineModel { Id = "9" } };
        remote.Answers["GetDisciplineIdFromBookmark"] = a => "12";
        // A fresh page whose data array is empty counts as no value, so the server is asked
        // anyway; the bookmark entry, which holds no discipline id, is treated the same.
        Cached(Url(ConfigValues.WebServicesDisciplines, "en", 904), new { data = new object[0], meta = new { page_count = 1 } });
        Cached(Url(ConfigValues.WebServiceDisciplineBookmark, 7), new { data = new { type = "disciplines" } });

        Assert.Equal("9", (await Data.GetDisciplines(904)).Single().Id);
        Assert.Equal("12", await Data.GetDisciplineIdFromBookmark(7));
    }

    [Fact]
    public async Task The_profile_comes_from_the_server_then_the_cache_else_the_server_error()
    {
        var remote = App();
        // With no answer and nothing cached, the server's own error is thrown.
        Assert.Equal("offline", (await Assert.ThrowsAsync<ServerException>(() => Data.GetProfile())).Message);

        // With a stale copy cached, the failing server is answered from the cache; once the server
        // answers, it wins over the cache.
        Cached(ConfigValues.WebServiceProfile, new { id = 7, first_name = "A", last_name = "B", locale = "en", email = "a@x.org" }, fresh: false);
        Assert.Equal(7, (await Data.GetProfile()).Id);

        remote.Answers["GetProfile"] = a => new ProfileModel { Id = 8 };
        Assert.Equal(8, (await Data.GetProfile()).Id);
    }

    [Fact]
    public async Task The_store_receipt_is_sent_once_a_session_unless_forced_and_its_failure_is_swallowed()
    {
        var remote = App();
        remote.Answers["GetProfile"] = a => new ProfileModel { Id = 8 };
        // A purchase of the monthly Google product makes GetProfile send its receipt.
        // VerifyReceiptGoogle has no answer, so every send fails, yet GetProfile still returns the
        // profile.
        CrossInAppBilling.Current.Purchases.Add(new InAppBillingPurchase { ProductId = ConfigValues.SubscriptionMonthlyGoogleId, PurchaseToken = "t" });
        int Sent() => remote.Calls.Count(c => c == "VerifyReceiptGoogle");

        // Sends: the first call of a session sends the receipt (1), a repeat does not (1), forcing
        // does (2), and after CleanSessionAndConfigurations the next call sends again (3).
        Assert.Equal(8, (await Data.GetProfile()).Id);
        await Data.GetProfile();
        Assert.Equal(1, Sent());
        await Data.GetProfile(true);
        Assert.Equal(2, Sent());
        Data.CleanSessionAndConfigurations();
        await Data.GetProfile();
        Assert.Equal(3, Sent());
    }

    [Fact]
    public async Task Push_registration_needs_a_channel_and_a_device_token()
    {
        var remote = App();
        var sent = new List<string>();
        // Each registration is recorded as channel id and token.
        remote.Answers["CreateMobilePushNotification"] = a => { sent.Add(((NotificationChannelModel)a[0]).Id + "/" + a[1]); return null; };
        var channels = Url(ConfigValues.WebServiceNotificationChannel, "en", "mobile_push");
        object Channel(int id) => new { id, type = "mobile_push", attributes = new { name = "Push", relevant_preferences = "", locale = "en" } };

        // A token with no channels, then channels with no token: neither case sends anything.
        Data.NotificationToken = "device-1";
        Cached(channels, new { data = new object[0] });
        await Data.CreateMobilePushNotification();
        Data.NotificationToken = null;
        Cached(channels, new { data = new[] { Channel(4), Channel(5) } });
        await Data.CreateMobilePushNotification();
        Assert.Empty(sent);

        Data.NotificationToken = "device-1";
        // With both present, only the first channel, 4, is registered; 5 is not.
        await Data.CreateMobilePushNotification();
        Assert.Equal(new[] { "4/device-1" }, sent);
    }

    [Fact]
    public async Task A_sign_in_saves_the_session_user_and_language_from_the_profile()
    {
        var remote = App();
        // A null login answer means refused: Login returns false and no session is saved.
        remote.Answers["Login"] = a => null;
        Assert.False(await Data.Login("refused"));
        Assert.Null(Data.Session);

        remote.Answers["Login"] = a => new LoginModel { Token = "tok" };
        // The profile language es-MX is saved as es-ES, and having a profile name sets HasProfile.
        remote.Answers["GetProfile"] = a => new ProfileModel { Id = 9, ProfileName = "ann", UserLanguage = "en", ProfileLanguage = "es-MX" };
        try
        {
            Assert.True(await Data.Login("code"));
            Assert.Equal(("tok", 9, "ann", true, "es-ES"), (Data.Session.Token, Data.Session.UserId, Data.User, Data.HasProfile, Data.AppLanguage));
        }
        finally
        {
            // English goes back even when an assertion fails, since later tests share this
            // DataManager.
            Data.ChangeAppLanguage("en-US");
        }
    }

    [Fact]
    public void A_language_change_reaches_subscribers_before_it_is_saved_and_the_same_one_is_ignored()
    {
        Device();
        var heard = new List<string>();
        // The handler logs the new language next to the one still saved, which shows the message
        // goes out before saving.
        MessagingCenter.Subscribe<object, string>(this, "CultureChanged", (s, language) => heard.Add(language + " over " + Data.AppLanguage));
        try
        {
            // Asking for the language already in use returns false and sends nothing.
            Assert.False(Data.ChangeAppLanguage("en-US"));
            Assert.True(Data.ChangeAppLanguage("es-ES"));
            Assert.Equal(new[] { "es-ES over en-US" }, heard);
            Assert.Equal("es-ES", Data.AppLanguage);
        }
        finally
        {
            MessagingCenter.Unsubscribe<object, string>(this, "CultureChanged");
            Data.ChangeAppLanguage("en-US");
        }
    }

    #endregion

    #region Navigation

    /// <summary>A navigator over fresh pages, started on the subscriptions page; log gets each page shown ("&lt;" when its back button shows).</summary>
    static NavigationManager Navigator(List<string> log)
    {
        Device();
        var nav = new NavigationManager();
        bool back = false;
        // Drops "Page" from the type name and adds " <" when the last visibility event turned the
        // back button on.
        string Name(object page) => page.GetType().Name.Replace("Page", "") + (back ? " <" : "");
        // The visibility flag arrives as the sender, not in the event args.
        nav.OnSetBackButtonVisibility += (s, e) => back = (bool)s;
        nav.OnPageChange += (s, e) => log.Add(Name(s));
        nav.OnPageChangeFromBack += (s, e) => log.Add("back to " + Name(s));
        nav.Init(false, false, null);
        // Entries from Init are cleared, so each test sees only its own steps.
        log.Clear();
        return nav;
    }

    [Fact]
    public void Back_walks_the_chain_of_origins_and_stops_at_its_end()
    {
        var log = new List<string>();
        var nav = Navigator(log);

        nav.GoBookmarksPage(null, true);
        nav.GoBookmarkDetailPage(new PageArgs(), false);
        nav.GoDisciplineDetailPage(new PageArgs { DisciplineId = "1" }, false);
        nav.GoBack(null);
        nav.GoBack(null);
        nav.GoBack(null);

        // Going forward, each page opened from another keeps that page as its origin. Two backs
        // retrace the chain; the third, at Bookmarks, which came from the menu, logs nothing.
        Assert.Equal(new[] { "Bookmarks", "BookmarkDetail <", "DisciplineDetail <", "back to BookmarkDetail <", "back to Bookmarks" }, log);
    }

    [Fact]
    public void Back_from_a_carousel_opened_on_subscriptions_skips_them_for_the_list()
    {
        var log = new List<string>();
        var nav = Navigator(log);

        nav.GoCarousel(null, false);
        nav.GoBack(null);

        // The carousel opened on subscriptions shows a back button, yet back leads to the
        // disciplines list instead of subscriptions.
        Assert.Equal(new[] { "Carousel <", "back to Disciplines" }, log);
    }

    [Fact]
    public void Without_the_menu_a_page_opens_only_the_pages_it_leads_to()
    {
        var log = new List<string>();
        var nav = Navigator(log);

        nav.GoBookmarksPage(null, false);
        nav.GoSubscriptionsPage(new PageArgs { InternalId = 3 }, true);
        nav.GoSettingsPage(null, true);
        nav.GoAboutPage(null, true);

        // Neither the bookmarks call with false nor the subscriptions call is logged; About,
        // opened from Settings, shows a back button.
        Assert.Equal(new[] { "Settings", "About <" }, log);
    }

    #endregion
}
