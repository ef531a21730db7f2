/*
 * Models the signed-in user from a JSON object. Account fields come from its top level, a
 * subscription list is kept only for subscriptions that grant disciplines, and an optional profile
 * supplies username, image and language. The constructor reads the required account fields first.
 * It then reads subscriptions and profile in separate try blocks, so either part can fail without
 * losing the rest. Read-only properties choose display values, falling back from profile data to
 * account data or to a default image name. The nested Configuration class carries profile settings
 * under the JSON names given in its attributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RalsaTix.Models
{
    public class ProfileModel
    {
        public class Configuration
        {
            [JsonProperty(PropertyName = "username")]
            public string ProfileName { get; set; }
            [JsonProperty(PropertyName = "enabledNotifications")]
            public bool HasNotifications { get; set; }
            [JsonProperty(PropertyName = "language")]
            public string Language { get; set; }
            [JsonProperty(PropertyName = "image")]
            public UserImage Image { get; set; }
            public class UserImage
            {
                [JsonProperty(PropertyName = "url")]
                public string Url { get; set; }
            }
        }

        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string UserLanguage { get; set; }
        public string Email { get; set; }
        public bool HasSubcriptions { get; set; }
        public string ProfileName { get; set; }
        public string ProfileImage { get; set; }
        public string ProfileLanguage { get; set; }
        public bool HasEmailNotificationsEnabled { get; set; }
        public bool HasPushNotificationsEnabled { get; set; }
        public List<SubscriptionModel> Subscriptions { get; set; }
        /// <summary>
        /// The constructor sorts the list by Since, so on a list it built this returns the active
        /// subscription with the latest start. It returns null when no subscription is active or
        /// there is no list.
        /// </summary>
        public SubscriptionModel ValidSubscription
        {
            get
            {
                if (Subscriptions != null)
                    return Subscriptions.Where(x => x.IsActive).LastOrDefault();
                else
                    return null;
            }
        }
        /// <summary>
        /// Prefers the profile language and falls back to the account locale when the profile
        /// language is blank.
        /// </summary>
        public string AppLanguage
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ProfileLanguage))
                    return UserLanguage;
                else
                    return ProfileLanguage;
            }
        }
        public string FullName => $"{this.FirstName} {this.LastName}";
        public string Photo
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ProfileImage))
                    return "default_profile_image";
                else
                    return ProfileImage;
            }
        }
        /// <summary>
        /// Without a profile name, each of first and last name is lower-cased and then title-cased,
        /// so an all-capital name gets one leading capital. A null FirstName or LastName throws
        /// here.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ProfileName))
                    return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(FirstName.ToLower()) + " " + CultureInfo.CurrentCulture.TextInfo.ToTitleCase(LastName.ToLower());
                else
                    return ProfileName;
            }
        }
        /// <summary>
        /// True only when a profile username was read; Name uses the same test to pick its value.
        /// </summary>
        public bool HasProfile
        {
            get { return !string.IsNullOrWhiteSpace(ProfileName); }
        }

        public ProfileModel() {}

        public ProfileModel(JObject jsonObject)
        {
            Id = int.Parse(jsonObject["id"].ToString());
            // id must be an integer string. The id, first_name, last_name, locale and email keys
            // are required, and a missing one throws out of the constructor.
            FirstName = jsonObject["first_name"].ToString();
            LastName = jsonObject["last_name"].ToString();
            UserLanguage = jsonObject["locale"].ToString();
            Email = jsonObject["email"].ToString();
            try
            {
                 // True when accessible_properties contains "disciplines". If the array is missing
                 // or is not an array, the cast fails and the value stays false.
                 HasSubcriptions = ((JArray)jsonObject["accessible_properties"]).ToList().Contains("disciplines");
            }
            catch {}
            try
            {
                // A subscription is kept only if its product_properties contain "disciplines". An
                // item without product_properties throws inside the inner try and is skipped.
                List<SubscriptionModel> _localSubscriptions = new List<SubscriptionModel>();
                foreach (JToken _token in (JArray)jsonObject["subscriptions"])
                {
                    JObject _item = (JObject)_token;
                    try
                    {
                        if (_item["product_properties"].ToList().Contains("disciplines"))
                        {
                            _localSubscriptions.Add(new SubscriptionModel(_item));
                        }
                    }
                    catch { }
                }
                // An empty result is stored as null rather than an empty list, and
                // ValidSubscription handles both. The ascending sort on Since puts the earliest
                // start first.
                Subscriptions = _localSubscriptions.Count > 0 ? _localSubscriptions.OrderBy(x => x.Since).ToList() : null;
            }
            catch {}
            // The profile fields are set in order. A missing image keeps ProfileName but leaves
            // image and language null. A missing profile leaves all three null and HasProfile
            // false.
            try
            {
                ProfileName = jsonObject["profile"]["username"].ToString();
                ProfileImage = jsonObject["profile"]["image"]["url"].ToString();
                ProfileLanguage = jsonObject["profile"]["language"].ToString();
            }catch
            {}
        }
    }
}
