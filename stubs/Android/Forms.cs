// Stand-in for Xamarin.Forms' Android platform start (Xamarin.Forms.Platform.Android's Forms,
// ExportRendererAttribute and platform services): runs Xamarin.Forms headless as on an Android
// device and keeps what the device shows (alerts, action sheets, the last opened address).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Alerts and action sheets shown, for whoever holds the device to answer (SetResult).
        /// </summary>
        public static List<AlertArguments> Alerts { get; } = new List<AlertArguments>();
        public static List<ActionSheetArguments> ActionSheets { get; } = new List<ActionSheetArguments>();

        /// <summary>
        /// The address Device.OpenUri last opened.
        /// </summary>
        public static Uri OpenedUri { get; internal set; }

        public static void Init(Context activity, Bundle bundle)
        {
            if (IsInitialized)
            {
                return;
            }

            IsInitialized = true;
            Device.PlatformServices = new Platform.Android.AndroidPlatformServices();
            Device.Info = new Platform.Android.AndroidDeviceInfo();
            // Always the phone idiom here, whereas Xamarin.Forms on Android picks phone or tablet
            // from the device's screen size.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.ResourcesProvider>();
            Internals.Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });

            MessagingCenter.Subscribe<Page, AlertArguments>(Alerts, Page.AlertSignalName, (page, args) => Alerts.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(ActionSheets, Page.ActionSheetSignalName, (page, args) => ActionSheets.Add(args));
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The app's own storage (image cache), a folder under the app's data folder.
    /// </summary>
    internal class AppStore : IIsolatedStorageFile
    {
        private static readonly string Root = Path.Combine(System.Environment.GetEnvironmentVariable("RALSATIX_DATA_DIR") ?? System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "store");

        private static string Full(string path) => Path.Combine(Root, path);
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    internal class AndroidPlatformServices : IPlatformServices
    {
        // Sizes in NamedSize order: Default, Micro, Small, Medium, Large, Body, Header, Title,
        // Subtitle, Caption.
        private static readonly double[] NamedSizes = { 14, 10, 14, 17, 22, 16, 96, 24, 16, 12 };

        /// <summary>
        /// Fixed false; on Android this is true whenever the caller is off the main looper's
        /// thread.
        /// </summary>
        public bool IsInvokeRequired => false;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Runs at once on the caller's thread, so headless runs stay deterministic.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();
        public Ticker CreateTicker() => new AndroidTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => NamedSizes[(int)size];
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// Every native size is zero here; on Android the view's renderer measures it.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore();
        /// <summary>
        /// Only records the address; on Android this starts an activity to view it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Forms.OpenedUri = uri;

        public void QuitApplication()
        {
        }

        /// <summary>
        /// The callback runs on a thread-pool thread, not posted to Android's main looper as on a
        /// device.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Run(async () =>
            {
                do
                {
                    await Task.Delay(interval);
                }
                while (callback());
            });
        }
    }

    internal class AndroidTicker : Ticker
    {
        private Timer timer;

        protected override void EnableTimer() => timer = new Timer(_ => SendSignals(), null, 0, 16);
        protected override void DisableTimer() => timer?.Dispose();
    }

    internal class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// A fixed 1080 by 1920 screen at 2.625 scale, where Android reads the display's metrics.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 1920 / ScalingFactor);
        public override double ScalingFactor => 2.625;
    }

    internal class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
