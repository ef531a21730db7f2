/*
 * Reads app data through the shared cache rather than straight from the web service. Each method
 * fills a ConfigValues URL template with its arguments, passes the URL to Cache.Instance.CallCache
 * and builds models from the "data" node of the cached JSON. The out isValid flag set by the cache
 * goes straight back to the caller. Parse failures are swallowed, so callers get null or an empty
 * or partial list instead of an exception. The discipline list and search methods also store the
 * server's page count in DataManager. UpdateDiscipline edits a cached discipline entry in place,
 * so a later GetDiscipline call sees the new comment count.
 */
namespace RalsaTix.Library.DataAccess
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json.Linq;
    using SilentiumApps.Xamarin.Base.Base;
    using SilentiumApps.Xamarin.Base.Support;
    using RalsaTix.Library.Interfaces;
    using RalsaTix.Library.Managers;
    using RalsaTix.Library.Support;
    using RalsaTix.Models;

    /// <summary>
    /// Has no fields of its own; all shared state lives in the Cache and DataManager singletons.
    /// </summary>
    public class CacheDataAccess : ICacheDataAccess
    {
        #region Profile Methods

        public ProfileModel GetProfile(out bool isValid)
        {
            ProfileModel item = null;
            // Pre-set so the out flag is defined and false if anything throws before CallCache
            // assigns it; every read method below opens the same way.
            isValid = false;
            try
            {
                var url = ConfigValues.WebServiceProfile;

                var response = Cache.Instance.CallCache(url, out isValid);

                // Building the model has its own catch, so a response the ProfileModel constructor
                // rejects yields null while isValid keeps the cache's value; a true flag therefore
                // does not promise a non-null profile.
                try
                {
                    item = new ProfileModel(response.JsonObjectResponse);
                }
                catch (Exception)
                {
                    // No Action
                }
            }
            catch (Exception ex)
            {
                
            }

            return item;
        }

        #endregion

        #region Disciplines Methods

        public List<DisciplineModel> GetDisciplines(string appLanguage, int pageNumber, out bool isValid)
        {
            var items = new List<DisciplineModel>();
            isValid = false;

            try
            {
                var url = string.Format(
                    ConfigValues.WebServicesDisciplines,
                    appLanguage,
                    pageNumber);

                var response = Cache.Instance.CallCache(url, out isValid);

                // A missing "data" key gives null here, and the foreach below then throws into the
                // outer catch, returning the empty list; a "data" value that is not an array fails
                // this cast the same way.
                var results = (JArray)response.JsonObjectResponse["data"];

                // The page count is read before the list and in its own try, so it is stored even
                // when entries fail to parse, and a missing count does not stop the list from
                // filling.
                try
                {
                    BaseSingleton<DataManager>.Instance.SetDisciplinesCountPage((int)response.JsonObjectResponse["meta"]["page_count"]);
                }
                catch
                {
                }

                // The foreach casts each element to JObject outside the inner try. A non-object
                // element therefore ends the loop through the outer catch, and only the entries
                // added before it are kept. An object that just fails its constructor is skipped
                // and the loop goes on, so with entries [ok, bad object, ok] both ok entries are
                // returned.
                foreach (JObject result in results)
                {
                    try
                    {
                        items.Add(new DisciplineModel(result));
                    }
                    catch (Exception)
                    {
                        // No Action
                    }
                }
            }
            catch (Exception ex)
            {
                
            }

            return items;
        }

        public DisciplineModel GetDiscipline(string disciplineId, out bool isValid)
        {
            DisciplineModel item = null;
            isValid = false;

            try
            {
                var url = string.Format(
                    ConfigValues.WebServicesDiscipline,
                    disciplineId);

                var response = Cache.Instance.CallCache(url, out isValid);
                // Here "data" is read as a single object; if the constructor throws on it, the
                // inner catch leaves item null while isValid keeps the cache's value.
                var data = (JObject)response.JsonObjectResponse["data"];

                try
                {
                    item = new DisciplineModel(data);
                }
                catch (Exception)
                {
                    // No Action
                }
            }
            catch (Exception ex)
            {
                
            }

            return item;
        }

        public LectionaryWeekModel GetDisciplineLectionaryWeek(string disciplineId, out bool isValid)
        {
            LectionaryWeekModel item = null;
            isValid = false;

            try
            {
                var url = string.Format(
                    ConfigValues.WebServiceDisciplineLectionaryWeeks,
                    disciplineId);

                var response = Cache.Instance.CallCache(url, out isValid);

                // Same single-object shape as GetDiscipline, filled from the discipline id through
                // a different template.
                var data = (JObject)response.JsonObjectResponse["data"];

                try
                {
                    item = new LectionaryWeekModel(data);
                }
                catch (Exception)
                {
                    // No Action
                }
            }
            catch (Exception ex)
            {
                
            }

            return item;
        }

        /// <summary>
        /// As in GetDisciplines, the search page count is optional: a missing or non-integer
        /// "meta.page_count" is ignored and the list is still filled.
        /// </summary>
        public List<DisciplineModel> GetFilterDisciplines(string appLanguage, int pageNumber, string filter, out bool isValid)
        {
            var items = new List<DisciplineModel>();
            isValid = false;

            try
            {
                var url = string.Format(
                    ConfigValues.WebServicesFilterDisciplines,
                    appLanguage,
                    pageNumber,
                    filter);

                var response = Cache.Instance.CallCache(url, out isValid);

                var results = (JArray)response.JsonObjectResponse["data"];
                
                try
                {
                    // Search results keep their own page count in DataManager, apart from the one
                    // GetDisciplines stores, so paging through a filter does not overwrite the
                    // unfiltered count.
                    BaseSingleton<DataManager>.Instance.SetDisciplinesSearchCountPage((int)response.JsonObjectResponse["meta"]["page_count"]);
                }
                catch
                {
                }

                foreach (JObject result in results)
                {
                    try
                    {
                        items.Add(new DisciplineModel(result));
                    }
                    catch (Exception)
                    {
                        // No Action
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
            
            return items;
        }

        #endregion

        #region Author

        public AuthorModel GetAuthor(string disciplineId, out bool isValid)
        {
            AuthorModel item = null;
            isValid = false;

            try
            {
                var url = string.Format(
                    ConfigValues.WebServiceAuthor,
                    disciplineId);

                var response = Cache.Instance.CallCache(url, out isValid);

                // The URL is filled from the id passed in, and the response is read as one author
                // object.
                var data = (JObject)response.JsonObjectResponse["data"];
                
                try
                {
                    item = new AuthorModel(data);
                }
                catch (Exception)
                {
                    // No Action
                }
            }
            catch (Exception ex)
            {
                
            }

            return item;
        }

        #endregion

        #region Comment Methods

        public List<CommentModel> GetComments(string disciplineId, int page, out bool isValid)
        {
            var items = new List<CommentModel>();
            isValid = false;

            try
            {
                // Only the page number goes into the URL; unlike the discipline lists, no page
                // count is read from "meta".
                var url = string.Format(
                    ConfigValues.WebServiceDisciplinesComments,
                    disciplineId, page);

                var response = Cache.Instance.CallCache(url, out isValid);

                var results = (JArray)response.JsonObjectResponse["data"];

                // Each comment is built in its own try, so a malformed entry is dropped without
                // losing the rest.
                foreach (JObject result in results)
                {
                    try
                    {
                        items.Add(new CommentModel(result));
                    }
                    catch (Exception)
                    {
                        // No Action
                    }
                }
            }
            catch (Exception ex)
            {
                
            }

            return items;
        }


        #endregion

        #region Notification
        public NotificationChannelModel GetNotificationChannel(string appLanguage, string type, out bool isValid)
        {
            NotificationChannelModel channel = null;
            isValid = false;

            try
            {
                var url = string.Format(
                    ConfigValues.WebServiceNotificationChannel,
                    appLanguage, type);

                var response = Cache.Instance.CallCache(url, out isValid);

                var results = (JArray)response.JsonObjectResponse["data"];

                // Only the first element of "data" is used, even when several channels come back;
                // a missing or empty array leaves channel null. There is no inner try, so a
                // failing constructor also ends in the outer catch with null.
                if (results != null && results.Count > 0)
                {
                    channel = new NotificationChannelModel((JObject)results.First);
                }

            }
            catch
            {
                
            }

            return channel;
        }
        #endregion

        #region Bible Verses
        public BibleVerseModel GetBibleVerse(string bibleVerseId, out bool isValid)
        {
            BibleVerseModel bibleVerse = null;
            isValid = false;

            try
            {
                var url = string.Format(
                    ConfigValues.WebServiceBibleVerses,
                    bibleVerseId);

                var response = Cache.Instance.CallCache(url, out isValid);
                var results = (JObject)response.JsonObjectResponse["data"];

                // No inner try: a missing "data" or a failing constructor falls to the outer
                // catch, so the verse is null while isValid may still be true.
                bibleVerse = new BibleVerseModel(results);

            }
            catch
            {
                
            }

            return bibleVerse;
        }
        #endregion

        #region Search
        public string GetDisciplineIdFromBookmark(int bookmarkId, out bool isValid)
        {
            string id = null;
            isValid = false;

            try
            {
                var url = string.Format(
                    ConfigValues.WebServiceDisciplineBookmark,
                    bookmarkId);

                var response = Cache.Instance.CallCache(url, out isValid);

                var results = (JObject)response.JsonObjectResponse["data"];

                // The id is taken as text through ToString; a missing "id" key makes results["id"]
                // null, the call throws, and null is returned.
                id = results["id"].ToString();
            }
            catch
            {

            }

            return id;
        }
        #endregion

        #region Blog
        public List<BlogPostModel> GetBlogPostsByAuthorId(string authorId, out bool isValid)
        {
            List<BlogPostModel> models = new List<BlogPostModel>();
            isValid = false;

            try
            {
                var url = string.Format(ConfigValues.WebServicesBlogPostsDisciplines, authorId);
                var response = Cache.Instance.CallCache(url, out isValid);

                // The template is filled with the author id, and each post is parsed on its own,
                // as in the other list methods.
                var results = (JArray)response.JsonObjectResponse["data"];

                foreach (JObject result in results)
                {
                    try
                    {
                        models.Add(new BlogPostModel(result));

                    }
                    catch (Exception)
                    {
                        // No Action
                    }
                }
            }
            catch
            {

            }

            return models;
        }
        #endregion

        /// <summary>
        /// Edits the cached discipline response instead of calling the service; it uses the same
        /// template and id as GetDiscipline, so that method sees the changed comment count without
        /// a refetch.
        /// </summary>
        public bool UpdateDiscipline(string disciplineId, int commentsCount)
        {
            try
            {
                var url = string.Format(ConfigValues.WebServicesDiscipline, disciplineId);

                // The validity flag from this call is not checked, so the edit goes ahead whatever
                // the cache reports about the entry.
                var disciplineCache = Cache.Instance.CallCache(url, out var ci);
                var jobject = disciplineCache.JsonObjectResponse;
                // The count is written as a string, so 5 becomes "comments_count": "5". If "data"
                // or "attributes" is missing, the indexer returns null and this assignment throws
                // before anything is written back.
                jobject["data"]["attributes"]["comments_count"] = commentsCount.ToString();
                // Content is replaced with the edited JSON before the entry goes to UpdateCache,
                // so the stored text carries the new count.
                disciplineCache.Content = Newtonsoft.Json.JsonConvert.SerializeObject(jobject);
                Cache.Instance.UpdateCache(disciplineCache);
                disciplineCache = Cache.Instance.CallCache(url, out var isValid);
            }
            catch
            {
            }

            // True is returned on every path, including when the read, edit or write throws, so
            // the result does not show whether the cache changed.
            return true;
        }

    }
}
