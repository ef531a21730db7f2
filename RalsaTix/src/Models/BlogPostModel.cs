/*
 * Builds a blog post, taking the id from the top level of the JSON object and the title from
 * "attributes".
 */
using Newtonsoft.Json.Linq;

namespace RalsaTix.Models
{
    public class BlogPostModel
    {
        public string Id { get; set; }
        public string Title { get; set; }

        public BlogPostModel(JObject jsonObject)
        {
            Id = jsonObject["id"].ToString();
            JToken _attributes = jsonObject["attributes"];
            // A missing attributes object or title leaves Title null instead of failing the
            // constructor.
            try
            {
                Title = _attributes["title"].ToString();
            }
            catch { }
        }
    }
}
