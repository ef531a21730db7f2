/*
 * A singleton gives pages one place to reach data: Init takes the remote, cache and Firebase
 * access objects from ConfigValues, and the session and settings properties persist through
 * PropertiesData. Most getters read the cache first, call the remote service only when the cache's
 * out flag is false, and rethrow a remote failure only when the cache gave nothing. Each login
 * call ends in SetLogin, which stores the token and then loads the profile to save the user id,
 * name, language and profile flag. On the first profile load of a session, GetProfile first sends
 * any store subscription receipt. Logging calls go to Firebase and swallow their own errors.
 */
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.DataAccess;
using SilentiumApps.Xamarin.Base.Support;
using RalsaTix.Library.Interfaces;
using RalsaTix.Library.Supports;
using RalsaTix.Library.Support;
using RalsaTix.Models;
using RalsaTix.Resources;

using System.Threading.Tasks;
using System.Collections.Generic;
using System;

using Plugin.InAppBilling;

using Xamarin.Forms;

namespace RalsaTix.Library.Managers
{
    /// <summary>
    /// The constructor is private and runs Init, so the SQLite helper, the data sources and
    /// Properties are assigned before any other member of the instance can be used.
    /// </summary>
    public class DataManager : BaseSingleton<DataManager>
    {
        #region Local Variables
        /// <summary>
        /// These page counters are only stored and returned through the get and set methods at the
        /// end of the class; GetDisciplines does not read them.
        /// </summary>
        private int disciplinesCountPage;
        private int disciplinesSearchCountPage;
        #endregion

        #region Properties
        /// <summary>
        /// These data source properties are assigned in Init from ConfigValues and can be replaced
        /// afterwards through their setters.
        /// </summary>
        public IRemoteDataAccess RemoteData { get; set; }
        public ICacheDataAccess CacheData { get; set; }
        public IFirebaseDataAccess FirebaseData { get; set; }
        public PropertiesData Properties { get; set; }
        /// <summary>
        /// Starts true and is set true again by CleanSessionAndConfigurations. GetProfile clears it
        /// before sending the receipt, so the receipt goes out once per session unless a caller
        /// forces it.
        /// </summary>
        public bool IsNewSession = true;
        #endregion

        #region Constructors
        private DataManager() { Init(); }
        #endregion

        #region Settings Properties

        /// <summary>
        /// Unlike the other settings, this one passes true as the third argument to GetProperty and
        /// SaveProperty. When nothing has been stored, it reads as null.
        /// </summary>
        public Session Session
        {
            get { return Properties.GetProperty<Session>("Session", null, true); }
            set { Properties.SaveProperty<Session>("Session", value, true); }
        }

        /// <summary>
        /// ChangeAppLanguage compares against this value, so a new language only takes effect when
        /// it differs from the stored one, which defaults to "en-US".
        /// </summary>
        public string AppLanguage
        {
            get { return Properties.GetProperty<string>("AppLanguage", "en-US", false); }
            set { Properties.SaveProperty<string>("AppLanguage", value, false); }
        }

        public bool HasProfile
        {
            get { return Properties.GetProperty<bool>("HasProfile", false, false); }
            set { Properties.SaveProperty<bool>("HasProfile", value, false); }
        }

        public string User
        {
            get { return Properties.GetProperty<string>("User", "", false); }
            set { Properties.SaveProperty<string>("User", value, false); }
        }

        public bool IsFirstTime
        {
            get { return Properties.GetProperty<bool>("IsFirstTime", true, false); }
            set { Properties.SaveProperty<bool>("IsFirstTime", value, false); }
        }

        /// <summary>
        /// CheckUserSubscription reads HasSubcriptions from the profile, not from this stored flag.
        /// </summary>
        public bool HasSubcriptions
        {
            get { return Properties.GetProperty<bool>("HasSubcriptions", false, false); }
            set { Properties.SaveProperty<bool>("HasSubcriptions", value, false); }
        }
        /// <summary>
        /// Stays null until the token callback registered in Init fires. Its setter writes through
        /// Properties.
        /// </summary>
        public string NotificationToken
        {
            get { return Properties.GetProperty<string>("NotificationToken", null, false); }
            set { Properties.SaveProperty<string>("NotificationToken", value, false); }
        }
        #endregion

        #region Custom Methods

        /// <summary>
        /// The SQLite helper is set up before the data sources are taken from ConfigValues.
        /// Properties is bound before the token callback is registered, because the callback writes
        /// NotificationToken through Properties and would fail if the callback ran before
        /// Properties was set.
        /// </summary>
        public void Init()
        {
            BaseSingleton<SQLiteHelper>.Instance.Init(ConfigValues.CacheSQLiteDbName, ConfigValues.CacheSQLiteDbVersion);
            RemoteData = ConfigValues.RemoteData;
            CacheData = ConfigValues.CacheData;
            FirebaseData = ConfigValues.FirebaseData;
            Properties = BaseSingleton<PropertiesData>.Instance;
            // The push token arrives through a callback, possibly after Init returns. Until then
            // NotificationToken stays null and CreateMobilePushNotification does nothing.
            DependencyService.Get<ITokenService>().Token(async (token, e) =>
            {
                // The token arrives untyped and is cast to string. The second callback argument is
                // ignored.
                NotificationToken = (string)token;
            });
        }

        /// <summary>
        /// Going through GetProfile means that, on a new session, the store receipt is sent before
        /// the flag is read. When the remote call fails, the cached profile is used, and the call
        /// throws only if neither source has a profile.
        /// </summary>
        public async Task<bool> CheckUserSubscription()
        {
            var profile = await GetProfile();
            return profile.HasSubcriptions;
        }

        /// <summary>
        /// Each login variant passes the remote result to SetLogin, which returns false when the
        /// result is null. Exceptions from the remote call propagate to the caller.
        /// </summary>
        public async Task<bool> Login(string code)
        {
            var res = await RemoteData.Login(code);
            return await SetLogin(res);
        }

        public async Task<bool> LoginWithFacebook(string token)
        {
            var res = await RemoteData.LoginWithFacebook(token);
            return await SetLogin(res);
        }

        public async Task<bool> LoginWithApple(AppleAccount appleAccount)
        {
            var res = await RemoteData.LoginWithApple(appleAccount);
            return await SetLogin(res);
        }

        /// <summary>
        /// The session and the Network token are set before GetProfile, so the new token is in
        /// place when the profile is requested. The user id is then written into the Session value
        /// read back from Properties and saved again.
        /// </summary>
        private async Task<bool> SetLogin(LoginModel loginModel)
        {
            if (loginModel != null)
            {
                //Save Session
                SetSessionWithToken(loginModel);

                var profile = await GetProfile();

                //Save UserID in Session
                SaveUserIdInSession(profile.Id,Session);

                //Save User name
                User = profile.ProfileName;

                //Set App Language
                if (profile.AppLanguage.Contains("en"))
                {
                    // The match is on a substring, and "en" is tested first. For example, "en-GB"
                    // maps to "en-US" and "es-MX" maps to "es-ES". Any other value leaves the
                    // current language unchanged.
                    ChangeAppLanguage("en-US");
                }
                else if (profile.AppLanguage.Contains("es"))
                {
                    ChangeAppLanguage("es-ES");
                }

                //Set if Has Profile 
                HasProfile = profile.HasProfile;

                return true;
            }

            return false;
        }

        public async Task<bool> UpdateBookmark(BookmarkModel bookmark)
        {
            return await RemoteData.UpdateBookmark(bookmark);
        }

        public async Task<ProfileModel> GetProfile(bool forceCheckRecipt = false)
        {
            // Both operands are evaluated, so forceCheckRecipt resends the receipt even after the
            // session's first check. The flag is cleared before the await, so a second call made
            // while the receipt is being sent does not send it again.
            if (IsNewSession | forceCheckRecipt)
            {
                IsNewSession = false;
                await CheckAndSendRecipt();
            }

            ProfileModel result = null;
            // The remote copy comes first, and the cache is only a fallback. The bare throw
            // rethrows the remote exception when the cache has no profile either. The fromCache
            // flag is ignored here.
            try
            {
                result = await RemoteData.GetProfile();
            }
            catch
            {
                bool fromCache;
                result = CacheData.GetProfile(out fromCache);
                if (result == null)
                {
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// Verification errors are logged through AddError and not thrown, so GetProfile still
        /// fetches the profile when receipt sending fails. Every platform other than Android takes
        /// the Apple path.
        /// </summary>
        private async Task CheckAndSendRecipt()
        {
            AddEvent("GetProfile", "Verify store subscription");
            InAppBillingPurchase purchase = await BaseSingleton<PurchaseManager>.Instance.HasSubscriptions();
            // When PurchaseManager returns no purchase, nothing is sent.
            if (purchase != null)
            {
                //Detect if there is receipt and send it
                if (Device.RuntimePlatform == Device.Android)
                {
                    try
                    {
                        await RemoteData.VerifyReceiptGoogle(purchase);
                    }
                    catch (Exception ex)
                    {
                        AddError("VerifyReceiptGoogle", ex.Message);
                    }
                }
                else // Apple
                {
                    try
                    {
                        await RemoteData.VerifyReceiptApple(purchase);
                    }
                    catch (Exception ex)
                    {
                        AddError("VerifyReceiptApple", ex.Message);
                    }
                }
            }
        }


        /// <summary>
        /// The language is fixed at "en". Besides the out flag, a null or empty cached list also
        /// triggers a remote fetch. For example, if the cache returns 0 items with fromCache true
        /// and the remote call then throws, that empty list is returned, because it is not null.
        /// </summary>
        public async Task<List<DisciplineModel>> GetDisciplines(int page)
        {
            var lang = "en";

            bool fromCache;
            var result = CacheData.GetDisciplines(lang, page, out fromCache);

            try
            {
                if (!fromCache || result == null || result.Count == 0)
                {
                    result = await RemoteData.GetDisciplines(lang, page);
                }
            }
            catch
            {
                if (result == null)
                {
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// A forceUpdate value of true bypasses the cache's flag and always asks the remote
        /// service. A cached copy still serves as the fallback if that request fails.
        /// </summary>
        public async Task<DisciplineModel> GetDiscipline(string disciplineId, bool forceUpdate = false)
        {
            bool fromCache;
            DisciplineModel result = CacheData.GetDiscipline(disciplineId,out fromCache);

            try
            {
                if (!fromCache | forceUpdate)
                {
                    result = await RemoteData.GetDiscipline(disciplineId);
                }
            }
            catch
            {
                if (result == null)
                {
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Same cache-first pattern, decided by the out flag alone.
        /// </summary>
        public async Task<LectionaryWeekModel> GetDisciplineLectionaryWeek(string disciplineId)
        {
            bool fromCache;
            LectionaryWeekModel result = CacheData.GetDisciplineLectionaryWeek(disciplineId, out fromCache);

            try
            {
                if (!fromCache)
                {
                    result = await RemoteData.GetDisciplineLectionaryWeek(disciplineId);
                }
            }
            catch
            {
                if (result == null)
                {
                    throw;
                }
            }

            return result;
        }

        public async Task<List<DisciplineModel>> GetFilterDisciplines(int page,string filter)
        {
            var lang = "en";
            // The filter is escaped before both the cache lookup and the remote call, so both see
            // the escaped form. For example, "grace & peace" becomes "grace%20%26%20peace".
            filter = Uri.EscapeDataString(filter);

            bool fromCache;
            var result = CacheData.GetFilterDisciplines(lang, page, filter, out fromCache);

            try
            {
                if (!fromCache)
                {
                    result = await RemoteData.GetFilterDisciplines(lang,page,filter);
                }
            }
            catch
            {
                if (result == null)
                {
                    throw;
                }
            }

            return result;
        }


        /// <summary>
        /// Bookmarks are always read from the remote service with no cache fallback, so failures
        /// reach the caller.
        /// </summary>
        public async Task<List<BookmarkModel>> GetBookmarks()
        {
            return await RemoteData.GetBookmarks();
        }

        /// <summary>
        /// CreateMobilePushNotification and CreateEmailNotification look channels up through here,
        /// so a cached channel can serve them while offline.
        /// </summary>
        public async Task<NotificationChannelModel> GetNotificationChannel(string appLanguage,string type)
        {
            bool fromCache;
            NotificationChannelModel result = CacheData.GetNotificationChannel(appLanguage,type,out fromCache);

            try
            {
                if (!fromCache)
                {
                    result = await RemoteData.GetNotificationChannel(appLanguage, type);
                }
            }
            catch
            {
                if (result == null)
                {
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// A null cached id also forces a remote lookup, even when the cache's flag is true.
        /// </summary>
        public async Task<string> GetDisciplineIdFromBookmark(int bookmarkId)
        {
            bool fromCache;
            var result = CacheData.GetDisciplineIdFromBookmark(bookmarkId, out fromCache);

            try
            {
                if (!fromCache || result == null)
                {
                    result = await RemoteData.GetDisciplineIdFromBookmark(bookmarkId);
                }
            }
            catch
            {
                if (result == null)
                {
                    throw;
                }
            }
            return result;
        }

        /// <summary>
        /// As with bookmark ids, a null cached author triggers a remote fetch regardless of the
        /// flag.
        /// </summary>
        public async Task<AuthorModel> GetAuthor(string disciplineId)
        {
            bool fromCache;
            var result = CacheData.GetAuthor(disciplineId,out fromCache);

            try
            {
                if (!fromCache || result == null)
                {
                    result = await RemoteData.GetAuthor(disciplineId);
                }
            }
            catch
            {
                if (result == null)
                {
                    throw;
                }
            }
            return result;
        }

        public async Task<BibleVerseModel> GetBibleVerse(string bibleVerseId)
        {
            bool fromCache;
            var result = CacheData.GetBibleVerse(bibleVerseId, out fromCache);

            try
            {
                if (!fromCache)
                {
                    result = await RemoteData.GetBibleVerse(bibleVerseId);
                }
            }
            catch
            {
                if (result == null)
                {
                    throw;
                }
            }

            return result;
        }

        public async Task<bool> SaveBookmark(BookmarkModel bookmark)
        {
            return await RemoteData.SaveBookmark(bookmark);
        }

        public async Task<bool> SendComment(string disciplineId, string comment)
        {
            return await RemoteData.SendComment(disciplineId,comment);
        }
        /// <summary>
        /// The order is reversed compared with the other reads: the remote service is asked first
        /// and the cache is the fallback. If the cache returns null, null is returned. If reading
        /// the cache also throws, the original remote exception is rethrown.
        /// </summary>
        public async Task<List<CommentModel>> GetComments(string disciplineId,int page)
        {
            List<CommentModel> result = null;

            try
            {
                result = await RemoteData.GetComments(disciplineId, page);
            }
            catch (Exception ex)
            {
                try
                {
                    bool fromCache;
                    result = CacheData.GetComments(disciplineId, page, out fromCache);
                }
                catch
                {
                    if (result == null)
                    {
                        throw ex;
                    }
                }

            }
            return result;
        }

        public async Task<bool> SaveProfileChanges(string profilePhoto,string userName)
        {
            return await RemoteData.SaveProfileChanges(profilePhoto,userName);
        }

        /// <summary>
        /// Clears the stored session and user name and marks a new session, so the next GetProfile
        /// sends the receipt again. HasProfile, AppLanguage and NotificationToken are kept.
        /// </summary>
        public void CleanSessionAndConfigurations()
        {
            Session = null;
            IsNewSession = true;
            User = null;
        }

        /// <summary>
        /// Returns false and does nothing when the language is unchanged. The "CultureChanged"
        /// message goes out before AppLanguage is saved, so code handling that message still reads
        /// the previous AppLanguage value.
        /// </summary>
        public bool ChangeAppLanguage(string newLanguage)
        {
            if (newLanguage != AppLanguage)
            {
                //Get Local Resource
                BaseSingleton<LocalizedResources>.Instance.ChangeCulture(newLanguage);
                MessagingCenter.Send<object, string>(this, "CultureChanged", newLanguage);
                AppLanguage = newLanguage;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the whole stored session with one holding only the token. The user id is added
        /// afterwards by SaveUserIdInSession.
        /// </summary>
        private void SetSessionWithToken(LoginModel response)
        {
            Session session = new Session
            {
                Token = response.Token,
            };

            Session = session;
            Network.Instance.Token = Session.Token;
        }

        /// <summary>
        /// The session passed in is the value read from Properties. It has to be saved back for the
        /// user id to persist.
        /// </summary>
        private void SaveUserIdInSession(int userId,Session session)
        {
            session.UserId = userId;
            Session = session;
        }
        #endregion

        public async Task<bool> HasMobileNotification()
        {
            return await RemoteData.HasMobileNotification();
        }
        public async Task<bool> HasEmailNotification()
        {
            return await RemoteData.HasEmailNotification();
        }
        /// <summary>
        /// Silently does nothing when the token callback has not fired yet or when no channel is
        /// found. GetNotificationChannel can still throw when neither cache nor remote has a
        /// channel.
        /// </summary>
        public async Task CreateMobilePushNotification()
        {
            var lang = "en";
            var channel = await GetNotificationChannel(lang, "mobile_push");
            if (channel != null && !string.IsNullOrEmpty(NotificationToken))
            {
                await RemoteData.CreateMobilePushNotification(channel, NotificationToken);
            }
        }

        public async Task DeleteMobilePushNotification()
        {
            await RemoteData.DeleteMobilePushNotification();
        }

        /// <summary>
        /// GetProfile throws when both remote and cache fail, so this method can throw rather than
        /// skip. Its first GetProfile of a session also sends the store receipt.
        /// </summary>
        public async Task CreateEmailNotification()
        {
            var lang = "en";
            var channel = await GetNotificationChannel(lang, "email");
            ProfileModel profile = await GetProfile();
            if (profile != null && channel != null)
            {
                await RemoteData.CreateEmailNotification(channel, profile.Email);
            }
        }

        public async Task DeleteEmailNotification()
        {
            await RemoteData.DeleteEmailNotification();
        }

        /// <summary>
        /// Unlike CheckAndSendRecipt, verification errors propagate to the caller here. The
        /// platform is compared against the literal "Android".
        /// </summary>
        public async Task<bool> VerifyReceipt(InAppBillingPurchase receipt)
        {
            //Detect if there is receipt and send it
            if (Device.RuntimePlatform == "Android")
            {
                return await RemoteData.VerifyReceiptGoogle(receipt);
            }
            else // Apple
            {
                return await RemoteData.VerifyReceiptApple(receipt);
            }
        }

        public async Task<bool> CheckDisciplineBookmark(string disciplineId)
        {
            return await RemoteData.CheckDisciplineBookmark(disciplineId);
        }

        public async Task<bool> DeleteBookmark(int bookmarkId)
        {
            return await RemoteData.DeleteBookmark(bookmarkId);
        }

        /// <summary>
        /// Same cache-first pattern, with the cached list used as a fallback when the remote call
        /// fails.
        /// </summary>
        public async Task<List<BlogPostModel>> GetBlogPostsByAuthorId(string authorId)
        {
            bool fromCache;
            var result = CacheData.GetBlogPostsByAuthorId(authorId, out fromCache);

            try
            {
                if (!fromCache)
                {
                    result = await RemoteData.GetBlogPostsByAuthorId(authorId);
                }
            }
            catch
            {
                if (result == null)
                {
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Only the cached discipline's comment count is updated, and the remote service is not
        /// called. The synchronous result is wrapped in a completed task so callers can await it
        /// like the other methods.
        /// </summary>
        public Task<bool> UpdateCachedDiscipline(string disciplineId, int commentsCount)
        {
            var result = CacheData.UpdateDiscipline(disciplineId, commentsCount);
            return Task.FromResult(result);
        }

        public async Task<bool> VerifyUserName(string userName)
        {
            return await RemoteData.VerifyUserName(userName);
        }

        /// <summary>
        /// Each Firebase logging helper swallows every exception, so logging failures never reach
        /// callers. CheckAndSendRecipt relies on this when it calls AddError inside its own catch
        /// blocks.
        /// </summary>
        public void AddInAppBilling(string tag,string purchaseJson)
        {
            try
            {
                FirebaseData.AddInAppBilling(tag,purchaseJson);
            }
            catch { }
        }
        public void AddNotificationRegister(string request)
        {
            try
            {
                FirebaseData.AddNotificationRegister(request);
            }
            catch { }
        }

        public void AddError(string tag, string error)
        {
            try
            {
                FirebaseData.AddError(tag, error);
            }
            catch { }
        }
        public void AddEvent(string tag,string message)
        {
            try
            {
                FirebaseData.AddEvent(tag,message);
            }
            catch { }
        }

        /// <summary>
        /// Plain accessors for the page counters. Their values come only from callers through the
        /// set methods.
        /// </summary>
        public int GetDisciplinesCountPage()
        {
            return this.disciplinesCountPage;
        }
        public int GetDisciplinesSearchCountPage()
        {
            return this.disciplinesSearchCountPage;
        }

        public void SetDisciplinesCountPage(int value)
        {
            this.disciplinesCountPage = value;
        }
        public void SetDisciplinesSearchCountPage(int value)
        {
            this.disciplinesSearchCountPage = value;
        }
    }
}
