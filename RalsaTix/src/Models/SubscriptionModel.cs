/*
 * Builds a subscription from a JSON object, parsing its price, validity dates, flags and billing
 * interval; the product details sit in a nested "product" object. All parsing happens in one try
 * block. The first bad or missing field therefore silently stops the rest, which keep their
 * defaults (0, false, null, DateTime.MinValue), and no exception escapes.
 */
using System;
using Newtonsoft.Json.Linq;
using SilentiumApps.Xamarin.Base.Base;
using RalsaTix.Library.Enums;
using RalsaTix.Resources;

namespace RalsaTix.Models
{
    public class SubscriptionModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public double Price { get; set; }
        public bool IsActive { get; set; }
        public bool IsTrial { get; set; }
        public SubscriptionInterval Interval { get; set; }
        public bool AutoRenew { get; set; }
        public DateTime Since { get; set; }
        public DateTime Until { get; set; }
        public bool MobileSubscription { get; set; }

        public SubscriptionModel() { }

        public SubscriptionModel(JObject jsonObject)
        {
            // Fields are assigned in sequence. For example, a non-numeric price leaves Id, Title
            // and Description set, but the dates, flags and interval stay at their defaults.
            try {
                Id = int.Parse(jsonObject["id"].ToString());
                Title = jsonObject["product"]["name"].ToString();
                Description = jsonObject["product"]["description"].ToString();
                Price = double.Parse(jsonObject["product"]["price"].ToString());
                // Convert.ToDateTime and double.Parse use the current culture, so the text must
                // match that culture's formats.
                Since = Convert.ToDateTime(jsonObject["valid_from"].ToString());
                Until = Convert.ToDateTime(jsonObject["valid_to"].ToString());
                // bool.Parse accepts "true" or "false" in any letter case. A JSON boolean token's
                // ToString gives "True" or "False", so boolean tokens parse.
                IsActive = bool.Parse(jsonObject["active"].ToString());
                IsTrial = bool.Parse(jsonObject["trial"].ToString());
                AutoRenew = bool.Parse(jsonObject["auto_renew"].ToString());
                MobileSubscription = bool.Parse(jsonObject["mobile_subscription"].ToString());
                // An interval other than "week", "month" or "year" leaves Interval at the enum's
                // default value.
                switch (jsonObject["product"]["interval"].ToString())
                {
                    case "week":
                        Interval = SubscriptionInterval.Weekly;
                        break;
                    case "month":
                        Interval = SubscriptionInterval.Monthly;
                        break;
                    case "year":
                        Interval = SubscriptionInterval.Yearly;
                        break;
                }
            }catch{}
        }

    }
}
