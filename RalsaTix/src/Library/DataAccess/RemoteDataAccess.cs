/*
 * Calls the web service through the shared Network singleton and turns its JSON answers into model
 * objects. Reads go through Get, which parses the response body into a JObject. Writes go through
 * Send, which wraps attributes in a JSON:API data object, or through direct CallApi calls for
 * bookmarks and deletions. List answers pass through MapList, and the discipline list reads also
 * store the server's page count in DataManager. The three login methods share RequestToken, which
 * merges the client values with each grant's own fields.
 */
namespace RalsaTix.Library.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Plugin.InAppBilling;
    using SilentiumApps.Xamarin.Base.Base;
    using SilentiumApps.Xamarin.Base.Enums;
    using SilentiumApps.Xamarin.Base.Support;
    using RalsaTix.Library.Interfaces;
    using RalsaTix.Library.Managers;
    using RalsaTix.Library.Support;
    using RalsaTix.Library.Supports;
    using RalsaTix.Models;

    /// <summary>
    /// Web service client. Answers are mapped as CacheDataAccess maps the cached ones; failures
    /// are thrown, so DataManager can fall back to the cache.
    /// </summary>
    public class RemoteDataAccess : IRemoteDataAccess
    {
        #region Login Methods

        /// <summary>
        /// The code is sent as the "code" field under the authorization_code grant, next to the
        /// client values that RequestToken adds.
        /// </summary>
        public async Task<LoginModel> Login(string code)
        {
            return await RequestToken(new { grant_type = "authorization_code", code });
        }

        public async Task<LoginModel> LoginWithFacebook(string token)
        {
            // The Facebook access token travels as the "assertion" field under the "assertion"
            // grant type.
            return await RequestToken(new { grant_type = "assertion", assertion = token });
        }

        public async Task<LoginModel> LoginWithApple(AppleAccount appleAccount)
        {
            // Apple sign-in sends the token as the assertion, together with the account's user id,
            // email, first name and last name.
            return await RequestToken(new
            {
                grant_type = "apple",
                assertion = appleAccount.Token,
                user_id = appleAccount.UserId,
                email = appleAccount.Email,
                first_name = appleAccount.Name,
                last_name = appleAccount.LastName
            });
        }

        private async Task<LoginModel> RequestToken(object grant)
        {
            // The client values go in first and the grant's fields are merged over them, so one
            // body carries both. A non-null grant field with the same name as a client field would
            // overwrite it.
            var body = JObject.FromObject(new
            {
                client_id = ConfigValues.ClientId,
                client_secret = ConfigValues.ClientSecret,
                redirect_uri = ConfigValues.RedirectUri
            });
            body.Merge(JObject.FromObject(grant));

            var response = await BaseSingleton<Network>.Instance.CallApi(ConfigValues.WebServiceAuthentication, body.ToString(Formatting.None), HttpMethodsEnum.Post);
            // The response body is deserialized straight into LoginModel using Json.NET's default
            // mapping.
            return JsonConvert.DeserializeObject<LoginModel>(response.Response);
        }

        #endregion

        #region Profile Methods

        public async Task<ProfileModel> GetProfile()
        {
            // ProfileModel is built from the whole parsed answer, not from its "data" member as
            // the single-item reads below are.
            return new ProfileModel(await Get(ConfigValues.WebServiceProfile));
        }

        /// <summary>
        /// A null photo or name is left out, so it stays as it is.
        /// </summary>
        public async Task<bool> SaveProfileChanges(string profilePhoto, string userName)
        {
            // The time zone sent is the device's local time zone display name. newsletter_opt_in
            // always goes as the string "false", not as a JSON boolean. The method returns true
            // once the call completes, without reading the answer body.
            await Send(ConfigValues.WebServiceProfile, "profiles", new
            {
                avatar = profilePhoto,
                timezone = TimeZoneInfo.Local.DisplayName,
                name = userName,
                newsletter_opt_in = "false"
            }, HttpMethodsEnum.Patch);
            return true;
        }

        /// <summary>
        /// True when the user name is already taken.
        /// </summary>
        public async Task<bool> VerifyUserName(string userName)
        {
            // The name is escaped before it goes into the query string, so spaces or & cannot
            // break the address. A missing meta object makes this throw instead of returning
            // false.
            var json = await Get(string.Format(ConfigValues.WebServiceVerifyUserName, Uri.EscapeDataString(userName)));
            return (bool)json["meta"]["exists"];
        }

        #endregion

        #region Disciplines Methods

        public async Task<List<DisciplineModel>> GetDisciplines(string appLanguage, int pageNumber)
        {
            var json = await Get(string.Format(ConfigValues.WebServicesDisciplines, appLanguage, pageNumber));
            // The page count is stored before mapping. A missing meta.page_count makes this whole
            // read throw, while the filtered read below tolerates it.
            BaseSingleton<DataManager>.Instance.SetDisciplinesCountPage((int)json["meta"]["page_count"]);
            return MapList(json, x => new DisciplineModel(x));
        }

        public async Task<List<DisciplineModel>> GetFilterDisciplines(string appLanguage, int pageNumber, string filter)
        {
            var json = await Get(string.Format(ConfigValues.WebServicesFilterDisciplines, appLanguage, pageNumber, filter));
            // The page count is optional, as CacheDataAccess reads it.
            try
            {
                // When page_count is absent or not a number, the empty catch leaves the stored
                // search page count as it was.
                BaseSingleton<DataManager>.Instance.SetDisciplinesSearchCountPage((int)json["meta"]["page_count"]);
            }
            catch
            {
            }
            return MapList(json, x => new DisciplineModel(x));
        }

        /// <summary>
        /// IsFavorite tells whether the user has bookmarked the discipline.
        /// </summary>
        public async Task<DisciplineModel> GetDiscipline(string disciplineId)
        {
            // The "data" object becomes the model, then a second request fills IsFavorite. Each
            // discipline read therefore costs two calls and throws if either call throws.
            var discipline = new DisciplineModel((JObject)(await Get(string.Format(ConfigValues.WebServicesDiscipline, disciplineId)))["data"]);
            discipline.IsFavorite = await CheckDisciplineBookmark(disciplineId);
            return discipline;
        }

        public async Task<LectionaryWeekModel> GetDisciplineLectionaryWeek(string disciplineId)
        {
            return new LectionaryWeekModel((JObject)(await Get(string.Format(ConfigValues.WebServiceDisciplineLectionaryWeeks, disciplineId)))["data"]);
        }

        /// <summary>
        /// Takes a discipline id, as CacheDataAccess.GetAuthor does.
        /// </summary>
        public async Task<AuthorModel> GetAuthor(string disciplineId)
        {
            // The discipline id fills the author address, which sits under that discipline's path.
            return new AuthorModel((JObject)(await Get(string.Format(ConfigValues.WebServiceAuthor, disciplineId)))["data"]);
        }

        public async Task<BibleVerseModel> GetBibleVerse(string bibleVerseId)
        {
            return new BibleVerseModel((JObject)(await Get(string.Format(ConfigValues.WebServiceBibleVerses, bibleVerseId)))["data"]);
        }

        public async Task<List<BlogPostModel>> GetBlogPostsByAuthorId(string authorId)
        {
            return MapList(await Get(string.Format(ConfigValues.WebServicesBlogPostsDisciplines, authorId)), x => new BlogPostModel(x));
        }

        #endregion

        #region Comment Methods

        public async Task<List<CommentModel>> GetComments(string disciplineId, int page)
        {
            // page fills {1} of the comments address. An entry that fails to map is dropped, so a
            // page can hold fewer comments than the server sent.
            return MapList(await Get(string.Format(ConfigValues.WebServiceDisciplinesComments, disciplineId, page)), x => new CommentModel(x));
        }

        public async Task<bool> SendComment(string disciplineId, string comment)
        {
            // The text goes as the "body" attribute of a "comments" resource, POSTed to that
            // discipline's comments address.
            await Send(string.Format(ConfigValues.WebServiceComments, disciplineId), "comments", new { body = comment }, HttpMethodsEnum.Post);
            return true;
        }

        #endregion

        #region Bookmark Methods

        /// <summary>
        /// Each bookmark gets its discipline from "included", the answer's discipline list.
        /// </summary>
        public async Task<List<BookmarkModel>> GetBookmarks()
        {
            var json = await Get(ConfigValues.WebServiceBookmarks);
            // "included" lists the disciplines the bookmarks point to. Each bookmark finds its
            // discipline by comparing ids as strings.
            var included = (JArray)json["included"];

            return MapList(json, x =>
            {
                var bookmark = new BookmarkModel(x);
                bookmark.DisciplineId = x["relationships"]["discipline"]["data"]["id"].ToString();
                // First throws when no included discipline has the id, or when "included" is
                // missing. MapList then drops that bookmark instead of failing the whole list.
                bookmark.Discipline = new DisciplineModel((JObject)included.First(d => d["id"].ToString() == bookmark.DisciplineId));
                bookmark.Title = bookmark.Discipline.Title;
                bookmark.ImageSquare = bookmark.Discipline.ImageSquare;
                return bookmark;
            });
        }

        public async Task<bool> SaveBookmark(BookmarkModel bookmark)
        {
            // The body is built here instead of through Send, so a null note is serialized as a
            // JSON null rather than left out.
            var body = new
            {
                data = new { type = "bookmarks", attributes = new { note = bookmark.Note } },
                relationships = new { bookmarks = new { data = new { type = "disciplines", id = bookmark.DisciplineId } } }
            };

            await BaseSingleton<Network>.Instance.CallApi(ConfigValues.WebServiceBookmarks, JsonConvert.SerializeObject(body), HttpMethodsEnum.Post);
            return true;
        }

        /// <summary>
        /// The bookmark id goes in the body, as DummyDataAccess sends it.
        /// </summary>
        public async Task<bool> UpdateBookmark(BookmarkModel bookmark)
        {
            // This is PATCHed to the bookmarks collection address, not to an address that carries
            // the bookmark's id.
            var body = new { data = new { id = bookmark.Id, type = "bookmarks", attributes = new { note = bookmark.Note } } };

            await BaseSingleton<Network>.Instance.CallApi(ConfigValues.WebServiceBookmarks, JsonConvert.SerializeObject(body), HttpMethodsEnum.Patch);
            return true;
        }

        public async Task<bool> DeleteBookmark(int bookmarkId)
        {
            // No body is sent; the bookmark id fills {0} of the single-bookmark address.
            await BaseSingleton<Network>.Instance.CallApi(string.Format(ConfigValues.WebServiceBookmark, bookmarkId), null, HttpMethodsEnum.Delete);
            return true;
        }

        public async Task<bool> CheckDisciplineBookmark(string disciplineId)
        {
            var json = await Get(string.Format(ConfigValues.WebServiceDisciplineIsBookmarked, disciplineId));
            // The discipline counts as bookmarked only when "data" is a JSON object. A null,
            // missing or array "data" gives false.
            return json["data"] is JObject;
        }

        public async Task<string> GetDisciplineIdFromBookmark(int bookmarkId)
        {
            // data.id is read through ToString, so a numeric id comes back as its digits, for
            // example 5 becomes "5".
            return (await Get(string.Format(ConfigValues.WebServiceDisciplineBookmark, bookmarkId)))["data"]["id"].ToString();
        }

        #endregion

        #region Notification Methods

        public async Task<NotificationChannelModel> GetNotificationChannel(string appLanguage, string type)
        {
            // The channel list is mapped and only its first channel is returned; the result is
            // null when no entry maps.
            return MapList(await Get(string.Format(ConfigValues.WebServiceNotificationChannel, appLanguage, type)), x => new NotificationChannelModel(x)).FirstOrDefault();
        }

        public async Task<bool> HasMobileNotification()
        {
            return await HasNotification("mobile_push");
        }

        public async Task<bool> HasEmailNotification()
        {
            return await HasNotification("email");
        }

        public async Task CreateMobilePushNotification(NotificationChannelModel channel, string token)
        {
            await CreateNotification(channel, token);
        }

        public async Task CreateEmailNotification(NotificationChannelModel channel, string email)
        {
            await CreateNotification(channel, email);
        }

        public async Task DeleteMobilePushNotification()
        {
            await DeleteNotification("mobile_push");
        }

        public async Task DeleteEmailNotification()
        {
            await DeleteNotification("email");
        }

        /// <summary>
        /// A type has a registration when the type-filtered list is not empty. A missing "data"
        /// array makes the Count call throw.
        /// </summary>
        private async Task<bool> HasNotification(string type)
        {
            var json = await Get(string.Format(ConfigValues.WebServiceNotificationRegistrationsByType, type));
            return ((JArray)json["data"]).Count > 0;
        }

        private async Task DeleteNotification(string type)
        {
            // Deletion goes through the type-filtered address rather than through a registration
            // id.
            await BaseSingleton<Network>.Instance.CallApi(string.Format(ConfigValues.WebServiceNotificationRegistrationsByType, type), null, HttpMethodsEnum.Delete);
        }

        private async Task CreateNotification(NotificationChannelModel channel, string address)
        {
            // The address is whatever the caller passes, a push token or an email, and channel.Id
            // links it to the channel.
            await Send(ConfigValues.WebServiceNotificationRegistrations, "notification_registrations", new { notification_channel_id = channel.Id, address }, HttpMethodsEnum.Post);
        }

        #endregion

        #region Receipt Methods

        /// <summary>
        /// The server verifies the store purchase and updates the user's subscriptions.
        /// </summary>
        public async Task<bool> VerifyReceiptGoogle(InAppBillingPurchase purchase)
        {
            // The whole purchase object is serialized as the receipt, next to its product id. The
            // Google and Apple methods differ only in the address.
            await Send(ConfigValues.WebServiceReceiptGoogle, "receipts", new { product_id = purchase.ProductId, receipt = purchase }, HttpMethodsEnum.Post);
            return true;
        }

        public async Task<bool> VerifyReceiptApple(InAppBillingPurchase purchase)
        {
            await Send(ConfigValues.WebServiceReceiptApple, "receipts", new { product_id = purchase.ProductId, receipt = purchase }, HttpMethodsEnum.Post);
            return true;
        }

        #endregion

        #region Helpers

        private async Task<JObject> Get(string url)
        {
            var response = await BaseSingleton<Network>.Instance.CallApi(url);
            // A body that is not a JSON object makes JObject.Parse throw.
            return JObject.Parse(response.Response);
        }

        /// <summary>
        /// Sends the attributes as a JSON:API resource; null attributes are left out.
        /// </summary>
        private async Task Send(string url, string type, object attributes, HttpMethodsEnum method)
        {
            // For example, SendComment's body "Hi" becomes
            // {"data":{"type":"comments","attributes":{"body":"Hi"}}}.
            var bodyJson = JsonConvert.SerializeObject(
                new { data = new { type, attributes } },
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

            await BaseSingleton<Network>.Instance.CallApi(url, bodyJson, method);
        }

        /// <summary>
        /// Maps each entry of "data" on its own; an entry that fails to map is dropped.
        /// </summary>
        private List<T> MapList<T>(JObject json, Func<JObject, T> map)
        {
            var items = new List<T>();
            // A missing "data" makes the foreach throw before any mapping. An entry that is not an
            // object fails the JObject cast outside the try, which also throws.
            foreach (JObject result in (JArray)json["data"])
            {
                try
                {
                    items.Add(map(result));
                }
                catch (Exception)
                {
                    // No Action
                }
            }
            return items;
        }

        #endregion
    }
}
