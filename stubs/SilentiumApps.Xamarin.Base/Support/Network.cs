// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): calls the web
// service with a JSON body and the session's bearer token; successful GETs go to the Cache.
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Enums;

namespace SilentiumApps.Xamarin.Base.Support
{
    public class Network : BaseSingleton<Network>
    {
        static readonly HttpClient client = new HttpClient();

        public string Token { get; set; }

        Network() { }

        /// <summary>
        /// Sends the request to url (absolute). Throws ServerException with the server's error
        /// text when the answer is not a success.
        /// </summary>
        public async Task<NetworkResponse> CallApi(string url, string body = null, HttpMethodsEnum method = HttpMethodsEnum.Get)
        {
            var request = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), url);
            if (body != null)
                request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            if (!string.IsNullOrEmpty(Token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token);

            using (var answer = await client.SendAsync(request))
            {
                var text = await answer.Content.ReadAsStringAsync();
                if (!answer.IsSuccessStatusCode)
                    throw new ServerException(ErrorText(text) ?? answer.ReasonPhrase);

                if (method == HttpMethodsEnum.Get)
                    Cache.Instance.UpdateCache(new CacheItem { Url = url, Content = text, Date = DateTime.UtcNow });

                return new NetworkResponse { Response = text };
            }
        }

        /// <summary>
        /// The message of a JSON error answer ({"errors":[{"detail"|"title"}]}, {"error_description"},
        /// {"message"} or {"error"}), else the answer's text itself.
        /// </summary>
        static string ErrorText(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            try
            {
                var json = JObject.Parse(text);
                var error = json["errors"]?.FirstOrDefault();
                var message = error?["detail"] ?? error?["title"] ?? json["error_description"] ?? json["message"] ?? json["error"];
                if (message != null && message.Type == JTokenType.String)
                    return (string)message;
            }
            catch (Exception)
            {
                // Not JSON: the text is the message.
            }
            return text;
        }
    }

    public class NetworkResponse
    {
        public string Response { get; set; }
    }
}
