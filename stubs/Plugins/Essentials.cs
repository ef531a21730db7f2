// Stand-in for the Xamarin.Essentials calls the app makes (the served package throws on this
// platform): Share keeps the last request as the device's share sheet would receive it;
// Preferences and SecureStorage are kept in memory.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Text { get; set; }
    }

    public static class Share
    {
        public static ShareTextRequest LastRequest { get; private set; }

        public static Task RequestAsync(ShareTextRequest request)
        {
            LastRequest = request;
            return Task.CompletedTask;
        }
    }

    public static class Preferences
    {
        private static readonly Dictionary<string, bool> values = new Dictionary<string, bool>();

        public static bool Get(string key, bool defaultValue)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        public static void Set(string key, bool value)
        {
            lock (values)
            {
                values[key] = value;
            }
        }
    }

    public static class SecureStorage
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static Task<string> GetAsync(string key)
        {
            lock (values)
            {
                return Task.FromResult(values.TryGetValue(key, out var value) ? value : null);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            lock (values)
            {
                values[key] = value;
            }
            return Task.CompletedTask;
        }
    }
}
