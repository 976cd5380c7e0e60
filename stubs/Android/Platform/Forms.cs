// Stand-in for Xamarin.Forms.Platform.Android's Forms.Init: installs headless platform services for a phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        // The device's app folder: DALNOLIA_DEVICE_DIR if set, else a folder in the temp folder.
        internal static string AppFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("DALNOLIA_DEVICE_DIR");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Path.GetTempPath(), "DalnoLia.Device");
                }
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        /// <summary>
        /// The activity and bundle are ignored here; Xamarin.Forms' Android Init builds its
        /// services from the activity's context.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            MainLooper.Prepare();
            if (IsInitialized)
            {
                return;
            }
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new List<string>());
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();
            Registrar.RegisterAll(new[] { typeof(HandlerAttribute), typeof(ExportFontAttribute) });
            IsInitialized = true;
        }

        /// <summary>
        /// A fixed 1080x1920 screen at scale 3, where Xamarin.Forms on Android reads the device's
        /// display metrics.
        /// </summary>
        class AndroidDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        // Animations end at once: nothing draws here.
        class AndroidTicker : Ticker
        {
            public override bool SystemEnabled => false;

            protected override void EnableTimer() => Device.BeginInvokeOnMainThread(SendFinish);

            protected override void DisableTimer()
            {
            }
        }

        class ResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        // Application.Properties, kept in the app folder as the device keeps them. An app's
        // properties go back to the store they were read from, also when a save lands after
        // another device has started.
        class Deserializer : IDeserializer
        {
            static readonly ConditionalWeakTable<IDictionary<string, object>, string> stores = new ConditionalWeakTable<IDictionary<string, object>, string>();

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                var store = Path.Combine(AppFolder, "PropertyStore.forms");
                IDictionary<string, object> properties = new Dictionary<string, object>();
                if (File.Exists(store))
                {
                    using (var stream = File.OpenRead(store))
                    {
                        properties = (IDictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream);
                    }
                }
                stores.Add(properties, store);
                return Task.FromResult(properties);
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                stores.TryGetValue(properties, out var store);
                using (var stream = File.Create(store))
                {
                    new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
                }
                return Task.CompletedTask;
            }
        }

        // The app's isolated storage: a folder in the app folder (UriImageSource keeps its image cache there).
        class IsolatedStorage : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(AppFolder, "IsolatedStorage", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        class AndroidPlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();
            static readonly HashSet<Timer> timers = new HashSet<Timer>();

            public bool IsInvokeRequired => !MainLooper.IsMainThread;

            /// <summary>
            /// Always Light here; Xamarin.Forms on Android reads the theme from the system's UI
            /// mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => MainLooper.Instance.Post(_ => action(), null);

            public Ticker CreateTicker() => new AndroidTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input)
            {
                using (var md5 = MD5.Create())
                {
                    return Convert.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
                }
            }

            public string GetMD5Hash(string input) => GetHash(input);

            /// <summary>
            /// Fixed numbers here, not read from the device's text settings.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro:
                        return 10;
                    case NamedSize.Medium:
                        return 17;
                    case NamedSize.Large:
                        return 22;
                    case NamedSize.Body:
                    case NamedSize.Subtitle:
                        return 16;
                    case NamedSize.Caption:
                        return 12;
                    case NamedSize.Header:
                        return 96;
                    case NamedSize.Title:
                        return 24;
                    default:
                        return 14;
                }
            }

            /// <summary>
            /// Every name gives Color.Default here; on Android Xamarin.Forms looks the name up
            /// among the system colors.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri, cancellationToken);

            public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();

            /// <summary>
            /// Prints the link instead of starting an Android intent to open it.
            /// </summary>
            public void OpenUriAction(Uri uri) => Xamarin.Forms.Platform.Android.Platform.Print("open", uri.ToString());

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => BeginInvokeOnMainThread(() =>
                {
                    if (callback())
                    {
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                        return;
                    }
                    lock (timers)
                    {
                        timers.Remove(timer);
                    }
                    timer.Dispose();
                }));
                lock (timers)
                {
                    timers.Add(timer);
                }
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication() => MainLooper.Quit();

            /// <summary>
            /// Reports a zero size here; the Android platform measures the native view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
        }
    }
}
