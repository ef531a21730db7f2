/*
 * Builds a comment from a JSON object, reading the author's username and avatar from the nested
 * user_profile object.
 */
using Newtonsoft.Json.Linq;

namespace RalsaTix.Models
{
    public class CommentModel
    {
        public string Id { get; set; }
        public string Image { get; set; }
        public string UserName { get; set; }
        public string Body { get; set; }

        public CommentModel()
        {
        }

        public CommentModel(JObject jsonObject)
        {
            Id = jsonObject["id"].ToString();
            JToken _attributes = jsonObject["attributes"];
            // Both user_profile.username and body are required; if either is missing, ToString
            // throws out of the constructor.
            UserName = _attributes["user_profile"]["username"].ToString();
            Body = _attributes["body"].ToString();
            // Any missing level in the thumb path, or a blank value, falls back to the
            // "default_profile_image" name.
            try
            {
                Image = _attributes["user_profile"]["image"]["versions"]["thumb"].ToString();
                if (Image == null || string.IsNullOrWhiteSpace(Image))
                    Image = "default_profile_image";
            }
            catch { Image = "default_profile_image"; }
        }
    }
}
