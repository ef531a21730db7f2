/*
 * Reads a verse's id and text from a JSON object, and parses the chapter and verse numbers under
 * "attributes" as integers.
 */
using Newtonsoft.Json.Linq;

namespace RalsaTix.Models
{
    public class BibleVerseModel
    {
        public string Id { get; set; }
        public int Chapter { get; set; }
        public int Verse { get; set; }
        public string Text { get; set; }

        public BibleVerseModel(JObject jsonObject)
        {
            Id = jsonObject["id"].ToString();
            JToken _attributes = jsonObject["attributes"];
            Text = _attributes["text"].ToString();
            // Chapter and verse are parsed in one try block. If chapter fails, both stay 0; if
            // only verse fails, Chapter keeps its parsed value.
            try
            {
                Chapter = int.Parse(_attributes["chapter"].ToString());
                Verse = int.Parse(_attributes["verse"].ToString());
            }
            catch { }
        }
    }
}
