/*
 * Builds an author from a JSON object that has "id" at the top level and its other fields under
 * "attributes". It also adds display strings that join localized resource text with the author's
 * data.
 */
using Newtonsoft.Json.Linq;
using SilentiumApps.Xamarin.Base.Base;
using RalsaTix.Resources;

namespace RalsaTix.Models
{
    public class AuthorModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Location { get; set; }
        public string Bio { get; set; }
        public string Image { get; set; }

        /// <summary>
        /// When Bio is null, empty or only whitespace, this returns the "author_emptybio" resource
        /// text instead, so a view always has something to show.
        /// </summary>
        public string FormattedBioText
        {
            get 
            {
                if (string.IsNullOrWhiteSpace(Bio))
                    return BaseSingleton<LocalizedResources>.Instance["author_emptybio"];
                else
                    return Bio;
            }
        }
        /// <summary>
        /// The text before the name comes from the resource key "author_more_from".
        /// </summary>
        public string MoreFromAuthorText => BaseSingleton<LocalizedResources>.Instance["author_more_from"] + " " + Name;
        /// <summary>
        /// Returns the "in_text" resource, a space, then the location. With no location it returns
        /// an empty string rather than a bare prefix.
        /// </summary>
        public string LocationInText
        {
            get 
            {
                if (!string.IsNullOrWhiteSpace(Location))
                    return BaseSingleton<LocalizedResources>.Instance["in_text"] + " " + Location;
                else
                    return string.Empty;
            }
        }

        public AuthorModel(JObject jsonObject)
        {
            // The id, attributes, name, location and bio keys must all exist: a missing key yields
            // null, ToString then throws, and the constructor fails.
            Id = jsonObject["id"].ToString();
            JToken _attributes = jsonObject["attributes"];
            Name = _attributes["name"].ToString();
            Location = _attributes["location"].ToString();
            Bio = _attributes["bio"].ToString();
            // The image path is optional. A missing level in the indexer chain throws, and both
            // that case and an empty thumb fall back to the "default_profile_image" name.
            try
            {
                Image = _attributes["image"]["versions"]["thumb"].ToString();
                if (string.IsNullOrEmpty(Image))
                    Image = "default_profile_image";
            }
            catch { Image = "default_profile_image"; }
        }
    }
}
