// Stand-in for Mono.Android's core device surface: activities, services, intents, notifications
// (the device's shade), the content resolver, cookies and the small OS types the app names.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Database;
using Android.OS;

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; }

        /// <summary>
        /// Intents started for a result, with their request codes, for whoever holds the device to
        /// answer through ReturnResult.
        /// </summary>
        public List<(Intent Intent, int RequestCode)> StartedForResult { get; } = new List<(Intent, int)>();

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            StartedForResult.Add((intent, requestCode));
        }

        public void ReturnResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }
    }

    public class Service : Context
    {
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        UpdateCurrent = 0x8000000,
        Immutable = 0x4000000,
        Mutable = 0x2000000
    }

    /// <summary>
    /// The system keeps pending intents: asked again for the same request code, target and flags,
    /// it hands back the one it holds, whose extras only UpdateCurrent replaces.
    /// </summary>
    public class PendingIntent : Java.Lang.Object
    {
        private static readonly Dictionary<(int, Type, string, string, string, PendingIntentFlags), PendingIntent> Held = new Dictionary<(int, Type, string, string, string, PendingIntentFlags), PendingIntent>();

        public Intent Intent { get; private set; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // The app targets API 33 (its manifest), so from Android 12 on it must say whether the
            // intent is mutable.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.S && (flags & (PendingIntentFlags.Immutable | PendingIntentFlags.Mutable)) == 0)
            {
                throw new ArgumentException("Targeting S+ (version 31 and above) requires that one of FLAG_IMMUTABLE or FLAG_MUTABLE be specified when creating a PendingIntent.");
            }

            var key = (requestCode, intent.Component, intent.Action, intent.Data?.ToString(), intent.Type, flags & ~PendingIntentFlags.UpdateCurrent);
            if (!Held.TryGetValue(key, out PendingIntent pending))
            {
                Held[key] = pending = new PendingIntent { Intent = intent };
            }
            else if (flags.HasFlag(PendingIntentFlags.UpdateCurrent))
            {
                pending.Intent.Extras.Clear();
                foreach (var extra in intent.Extras)
                {
                    pending.Intent.Extras[extra.Key] = extra.Value;
                }
            }

            return pending;
        }
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; set; }
        public string ContentTitle { get; set; }
        public string ContentText { get; set; }
        public PendingIntent ContentIntent { get; set; }
    }

    public enum NotificationImportance
    {
        Default = 3
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        private static readonly NotificationManager Shade = new NotificationManager();

        private readonly HashSet<string> channels = new HashSet<string>();

        /// <summary>
        /// The notifications posted, by id; a new one with the same id replaces the old.
        /// </summary>
        public Dictionary<int, Notification> Posted { get; } = new Dictionary<int, Notification>();

        public static NotificationManager FromContext(Context context)
        {
            return Shade;
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            channels.Add(channel.Id);
        }

        /// <summary>
        /// From Android 8 on, a notification whose channel the app has not created is dropped.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O && !channels.Contains(notification.ChannelId))
            {
                return;
            }

            Posted[id] = notification;
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public Res.Resources Resources { get; } = new Res.Resources();

        public Java.IO.File GetExternalFilesDir(string type)
        {
            var directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "android-device", "files", type));
            return new Java.IO.File(directory.FullName);
        }

        /// <summary>
        /// Whether an activity has started in this run; clearing the app's data (the tests' reset)
        /// makes the next start a first one again.
        /// </summary>
        public static bool HasStarted { get; set; }

        /// <summary>
        /// Starts the activity the intent names, as the device does on a launch or a tapped
        /// notification. On the first start Firebase hands the app's messaging services a new token.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            var activity = (App.Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.OnCreate(null);
            if (!HasStarted)
            {
                HasStarted = true;
                Firebase.Messaging.FirebaseMessagingService.NewToken(intent.Component.Assembly);
            }
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionPick = "android.intent.action.PICK";

        public Intent()
        {
        }

        public Intent(Context packageContext, System.Type type)
        {
            Component = type;
        }

        public Intent(string action, Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public System.Type Component { get; }
        public string Action { get; set; }
        public Net.Uri Data { get; set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, object value)
        {
            Extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return Extras.TryGetValue(name, out object value) ? value as string : null;
        }
    }

    /// <summary>
    /// Reads the file a uri names (a content uri's path is the file's path); a query answers one
    /// row of zeros, i.e. no rotation.
    /// </summary>
    public class ContentResolver : Java.Lang.Object
    {
        public Stream OpenInputStream(Net.Uri uri)
        {
            return File.OpenRead(uri.Path);
        }

        public ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            return new ZeroCursor(projection);
        }

        private class ZeroCursor : ICursor
        {
            private readonly string[] columns;

            public ZeroCursor(string[] columns)
            {
                this.columns = columns;
            }

            public bool MoveToFirst() => true;
            public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
            public int GetInt(int columnIndex) => 0;
            public void Close() { }
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        bool MoveToFirst();
        int GetColumnIndex(string columnName);
        int GetInt(int columnIndex);
        void Close();
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private string uriString;

        public string Path => System.Uri.UnescapeDataString(new System.Uri(uriString).AbsolutePath);

        public static Uri Parse(string uriString)
        {
            return new Uri { uriString = uriString };
        }

        public static Uri FromFile(Java.IO.File file)
        {
            return Parse("file://" + file.AbsolutePath);
        }

        public override string ToString() => uriString;
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
    }

    public class Build : Java.Lang.Object
    {
        public class VERSION
        {
            /// <summary>
            /// The device runs Android 12L.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.SV2;
        }
    }

    public enum BuildVersionCodes
    {
        O = 26,
        S = 31,
        SV2 = 32
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Webkit
{
    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();

        public void RemoveAllCookie()
        {
        }
    }
}
