// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): the app's settings,
// kept across restarts in their own SQLite file (properties.db3) in the local data folder.
using System;
using System.Globalization;
using Newtonsoft.Json;
using SilentiumApps.Xamarin.Base.Base;
using SQLite;

namespace SilentiumApps.Xamarin.Base.DataAccess
{
    public class PropertiesData : BaseSingleton<PropertiesData>
    {
        readonly SQLiteConnection connection;

        PropertiesData()
        {
            connection = SQLiteHelper.Open("properties.db3");
            connection.CreateTable<PropertyItem>();
        }

        /// <summary>
        /// The stored value of key (JSON when isObject), or defaultValue when none is stored.
        /// </summary>
        public T GetProperty<T>(string key, T defaultValue, bool isObject)
        {
            var item = connection.Find<PropertyItem>(key);
            if (item == null)
                return defaultValue;
            return isObject
                ? JsonConvert.DeserializeObject<T>(item.Value)
                : (T)Convert.ChangeType(item.Value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Stores value under key (as JSON when isObject); null removes the key.
        /// </summary>
        public void SaveProperty<T>(string key, T value, bool isObject)
        {
            if (value == null)
            {
                connection.Delete<PropertyItem>(key);
                return;
            }
            connection.InsertOrReplace(new PropertyItem
            {
                Key = key,
                Value = isObject ? JsonConvert.SerializeObject(value) : Convert.ToString(value, CultureInfo.InvariantCulture)
            });
        }

        class PropertyItem
        {
            [PrimaryKey]
            public string Key { get; set; }
            public string Value { get; set; }
        }
    }
}
