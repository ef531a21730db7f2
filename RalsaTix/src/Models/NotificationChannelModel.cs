/*
 * Builds a notification channel from a JSON object. Neither constructor sets
 * NotificationChannelId, so it stays 0 unless a caller assigns it.
 */
using System;
using Newtonsoft.Json.Linq;

namespace RalsaTix.Models
{
    public class NotificationChannelModel
    {
        public int NotificationChannelId { get; set; }
        public int Id { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string RelevantPreferences { get; set; }
        public string Locale { get; set; }


        public NotificationChannelModel() { }
        public NotificationChannelModel(JObject jsonObject)
        {
            // id must be an integer string. The id, type and all three attributes are required,
            // and a missing or malformed one throws.
            Id = int.Parse(jsonObject["id"].ToString());
            Type = jsonObject["type"].ToString();
            JToken _attributes = jsonObject["attributes"];
            Name = _attributes["name"].ToString();
            // relevant_preferences is stored as the token's text, so an array or object arrives as
            // its JSON text.
            RelevantPreferences = _attributes["relevant_preferences"].ToString();
            Locale = _attributes["locale"].ToString();
        }  
    }
}
