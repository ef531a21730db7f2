/*
 * Mixes fixed sample data with live web-service calls behind IRemoteDataAccess, extending
 * RemoteDataAccess. The discipline and bookmark list methods build fifteen in-memory models each
 * and wait three seconds before returning. Login, profile and bookmark-write methods send JSON to
 * ConfigValues endpoints through the Network singleton. The write methods return true once the
 * call completes, without reading the response.
 */
namespace RalsaTix.Library.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using SilentiumApps.Xamarin.Base.Base;
    using SilentiumApps.Xamarin.Base.Support;
    using RalsaTix.Library.Interfaces;
    using RalsaTix.Library.Supports;
    using RalsaTix.Models;
    using Newtonsoft.Json;
    using Plugin.InAppBilling;
    using RalsaTix.Library.Support;
    using SilentiumApps.Xamarin.Base.Enums;

    public class DummyDataAccess : RemoteDataAccess, IRemoteDataAccess
    {
        /// <summary>
        /// Trades an authorization code for a login: the body carries the client fields, the
        /// redirect URI, grant_type "authorization_code" and the parameter under the key "code",
        /// and the JSON reply is deserialized straight into LoginModel.
        /// </summary>
        public async Task<LoginModel> Login(string code)
        {
            var url = string.Format(ConfigValues.WebServiceAuthentication);

            var bodyJson = JsonConvert.SerializeObject(new
            {
                client_id = "YOUR_CLIENT_ID",
                client_secret = "YOUR_CLIENT_SECRET",
                redirect_uri = "oauth2example://test",
                grant_type = "authorization_code",
                code
            });

            var response = await BaseSingleton<Network>.Instance.CallApi(url, bodyJson, HttpMethodsEnum.Post);
            return JsonConvert.DeserializeObject<LoginModel>(response.Response);
        }

        /// <summary>
        /// Same exchange as Login but with grant_type "assertion" and the token sent as
        /// "assertion", so both share the endpoint and reply format.
        /// </summary>
        public async Task<LoginModel> LoginWithFacebook(string token)
        {
            var url = string.Format(ConfigValues.WebServiceAuthentication);

            var bodyJson = JsonConvert.SerializeObject(new
            {
                client_id = "YOUR_CLIENT_ID",
                client_secret = "YOUR_CLIENT_SECRET",
                redirect_uri = "oauth2example://test",
                grant_type = "assertion",
                assertion = token,
            });

            var response = await BaseSingleton<Network>.Instance.CallApi(url, bodyJson, HttpMethodsEnum.Post);
            return JsonConvert.DeserializeObject<LoginModel>(response.Response);
        }

        public async Task<List<DisciplineModel>> GetDisciplines(string appLanguage, int pageNumber)
        {
            var disciplines = new List<DisciplineModel>();

            // Every generated item has Id "1" and differs only in Title and Body, which hold the
            // loop index as text, so i = 3 gives Title "3".
            for (var i = 0; i < 15; i++)
            {
                disciplines.Add(
                    new DisciplineModel()
                    {
                        Id = "1",
                        Title = i.ToString(),
                        Image = "sky",
                        Body = i.ToString(),
                    });
            }

            // The three-second wait comes after the list is built, so callers see the same delay
            // on every call whatever the page.
            await this.SimulateDelay();

            return disciplines;
        }

        /// <summary>
        /// Unlike the sample lists, the profile is fetched live with a plain CallApi(url) and
        /// deserialized with JsonConvert rather than through a JObject constructor.
        /// </summary>
        public async Task<ProfileModel> GetProfile()
        {
            var url = string.Format(
                ConfigValues.WebServiceProfile);

            var response = await BaseSingleton<Network>.Instance.CallApi(url);
            return JsonConvert.DeserializeObject<ProfileModel>(response.Response);
        }

        public async Task<List<BookmarkModel>> GetBookmarks()
        {
            var models = new List<BookmarkModel>();
            var now = new DateTime(2008, 6, 01, 07, 47, 00);

            // This one DisciplineModel instance is shared by all fifteen bookmarks, so changing it
            // through one bookmark changes it for all.
            var discipline = new DisciplineModel()
            {
                Id = "2",
                Title = "A Good Samaritan",
                Image = "sky",
                Body = "When I was a child I enjoyed spending time in my father tailor shop, listenging to him tell stories from his childhood"
            };

            // Every bookmark also has Id 1 and the same date and note, so the items cannot be told
            // apart by Id.
            for (var i = 0; i < 15; i++)
            {
                models.Add(
                    new BookmarkModel()
                    {

                        Discipline = discipline,
                        Id = 1,
                        Date = now,
                        Note = "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat. Duis aute irure dolor in reprehenderit in voluptate velit esse cillum dolore eu fugiat nulla pariatur. Excepteur sint occaecat cupidatat non proident, sunt in culpa qui officia deserunt mollit anim id est laborum."                    
                    });
            }

            await this.SimulateDelay();

            return models;
        }

        public async Task<bool> SaveBookmark(BookmarkModel bookmark)
        {
            var url = string.Format(
                ConfigValues.WebServiceBookmarks);

            // The note sits under data.attributes and the discipline link under
            // relationships.bookmarks.data, with relationships placed beside data rather than
            // inside it.
            var body = new
            {
                data = new
                {
                    type = "bookmarks",
                    attributes = new
                    {
                        note = bookmark.Note
                    }
                },
                relationships = new
                {
                    bookmarks = new
                    {
                        data = new
                        {
                            type = "disciplines",
                            id = bookmark.DisciplineId
                        }
                    },

                }
            };

            var bodyJson = JsonConvert.SerializeObject(body);

            // The response is not inspected: true is returned once the call completes, and an
            // exception from CallApi reaches the caller because there is no catch here.
            var response = await BaseSingleton<Network>.Instance.CallApi(url, bodyJson, HttpMethodsEnum.Post);

            return true;
        }

        public async Task<bool> UpdateBookmark(BookmarkModel bookmark)
        {

            // The bookmark id is passed to string.Format, but it shows up in the URL only if the
            // WebServiceBookmarks template has a placeholder for it; SaveBookmark uses the same
            // template with no arguments.
            var url = string.Format(
                ConfigValues.WebServiceBookmarks,
                bookmark.Id);

            var body = new
            {
                data = new
                {
                    id = bookmark.Id,
                    type = "bookmarks",
                    attributes = new
                    {
                        note = bookmark.Note
                    }
                }
            };

            var bodyJson = JsonConvert.SerializeObject(body);

            var response = await BaseSingleton<Network>.Instance.CallApi(url, bodyJson, HttpMethodsEnum.Patch);

            // Unlike SaveBookmark, this write waits three more seconds after the real call.
            await this.SimulateDelay();

            return true;
        }

        public async Task<bool> SaveProfileChanges(string profilePhoto, string userName)
        {
            var url = string.Format(
                ConfigValues.WebServiceProfile);

            // The timezone is the local zone's display name, and newsletter_opt_in is sent as the
            // string "false", not a boolean.
            var body = new
            {
                attributes = new
                {
                    avatar = profilePhoto,
                    timezone = TimeZoneInfo.Local.DisplayName.ToString(),
                    name = userName,
                    newsletter_opt_in = "false"
                }
            };

            // NullValueHandling.Ignore drops null properties, so a null profilePhoto or userName
            // is left out of the PATCH instead of being sent as null.
            var bodyJson = JsonConvert.SerializeObject(
                body,
                Formatting.None,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

            var response = await BaseSingleton<Network>.Instance.CallApi(url, bodyJson, HttpMethodsEnum.Patch);

            return true;
        }

        /// <summary>
        /// Fixed 3000 ms pause shared by the sample list methods and UpdateBookmark.
        /// </summary>
        private async Task SimulateDelay()
        {
            await Task.Delay(3000);
        }
    }
}
