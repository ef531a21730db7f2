/*
 * Holds a single token string and does no parsing of its own.
 */
using Newtonsoft.Json;

namespace RalsaTix.Models
{
    public class FacebookProfileModel
    {
        public string Token { get; set; }

        public FacebookProfileModel() { }
    }
}
