// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): web-service answers
// kept by URL in the SQLiteHelper database (usable once SQLiteHelper.Init has run).
using System;
using Newtonsoft.Json.Linq;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.DataAccess;
using SQLite;

namespace SilentiumApps.Xamarin.Base.Support
{
    public class Cache : BaseSingleton<Cache>
    {
        /// <summary>
        /// How long a stored answer counts as fresh.
        /// </summary>
        static readonly TimeSpan Lifetime = TimeSpan.FromHours(1);

        Cache() { }

        /// <summary>
        /// The entry stored for url, or null; isValid is true only while the entry is younger than
        /// the lifetime.
        /// </summary>
        public CacheItem CallCache(string url, out bool isValid)
        {
            var item = BaseSingleton<SQLiteHelper>.Instance.Connection?.Find<CacheItem>(url);
            isValid = item != null && DateTime.UtcNow - item.Date < Lifetime;
            return item;
        }

        /// <summary>
        /// Stores the entry as given, Date included, replacing any entry for its Url.
        /// </summary>
        public void UpdateCache(CacheItem item)
        {
            BaseSingleton<SQLiteHelper>.Instance.Connection?.InsertOrReplace(item);
        }
    }

    public class CacheItem
    {
        [PrimaryKey]
        public string Url { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// When the answer was received, in UTC.
        /// </summary>
        public DateTime Date { get; set; }

        [Ignore]
        public JObject JsonObjectResponse => JObject.Parse(Content);
    }
}
