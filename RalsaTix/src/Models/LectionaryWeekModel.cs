/*
 * Builds a lectionary week from a JSON object. The id comes from the top level, and the title,
 * year, week number, overview, reflection, week span and audio URL come from "attributes".
 */
using Newtonsoft.Json.Linq;

namespace RalsaTix.Models
{
    public class LectionaryWeekModel
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public int Year { get; set; }
        public int LectionaryWeekNumber { get; set; }
        public string ScriptureOverview { get; set; }
        public string Reflection { get; set; }
        public string WeekSpan { get; set; }
        public string AudioUrl { get; set; }

        public LectionaryWeekModel()
        {
        }

        public LectionaryWeekModel(JObject jsonObject)
        {
            Id = jsonObject["id"].ToString();
            JToken _attributes = jsonObject["attributes"];
            Title = _attributes["title"].ToString();
            // Year and week number are parsed in separate try blocks, so a bad or missing value
            // leaves only that one at 0.
            try { Year = int.Parse(_attributes["year"].ToString()); } catch { }
            try { LectionaryWeekNumber = int.Parse(_attributes["lectionary_week"].ToString()); } catch { }
            // The title and the remaining text fields are required; a missing key makes ToString
            // throw out of the constructor.
            ScriptureOverview = _attributes["scripture_overview"].ToString();
            Reflection = _attributes["reflection"].ToString();
            WeekSpan = _attributes["week_span"].ToString();
            AudioUrl = _attributes["audio_url"].ToString();
        }
    }
}
