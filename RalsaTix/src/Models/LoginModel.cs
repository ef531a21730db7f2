/*
 * Receives a token through Json.NET deserialization, which maps the "access_token" property to
 * Token.
 */
using Newtonsoft.Json;

namespace RalsaTix.Models
{
    public class LoginModel
    {
        [JsonProperty("access_token")]
        public string Token { get; set; }

        public LoginModel() {}
    }
}
