// Stands in for Mono.Android's Android.App, Android.Content, Android.OS and Android.Util: one phone-sized device, no UI.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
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
        }
    }

    /// <summary>
    /// Empty here; Android defines Canceled (0), Ok (-1) and FirstUser (1).
    /// </summary>
    public enum Result
    {
    }

    public class Activity : ContextWrapper
    {
        public Window Window { get; } = new Window();

        public IWindowManager WindowManager { get; } = new WindowManager();

        // What the Android system calls when it starts the activity.
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
        }

        protected virtual void OnRestart()
        {
        }

        public virtual void OnBackPressed()
        {
        }
    }

    public class Service : ContextWrapper
    {
    }

    public enum NotificationImportance
    {
        Default = 3
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
        }

        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Device = new NotificationManager();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }
    }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824
    }

    public class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent)
        {
            Intent = intent;
        }

        public Intent Intent { get; }

        /// <summary>
        /// The request code and flags are ignored here; each call just wraps the intent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        // The one device every context of this process runs on.
        static readonly Resources deviceResources = new Resources();
        static readonly Context application = new Context();

        public virtual Resources Resources => deviceResources;

        public virtual Context ApplicationContext => application;

        /// <summary>
        /// The configuration is ignored: the new context shares the device's Resources, where
        /// Android gives resources for the overriding configuration.
        /// </summary>
        public virtual Context CreateConfigurationContext(Configuration overrideConfiguration) => new Context();

        /// <summary>
        /// Only the notification service is known; any other name gives null here, where Android
        /// returns that system service.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) => name == NotificationService ? Android.App.NotificationManager.Device : null;
    }

    public class ContextWrapper : Context
    {
        readonly Context baseContext = new Context();

        public Context BaseContext => baseContext;
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 67108864
    }

    public class Intent : Java.Lang.Object
    {
        public Intent(Context packageContext, Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        /// <summary>
        /// The flags are dropped, not added to the intent as Android does.
        /// </summary>
        public Intent AddFlags(ActivityFlags flags) => this;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
        ScreenLayout = 256
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public float FontScale { get; set; } = 1f;
    }

    public class Resources : Java.Lang.Object
    {
        public Configuration Configuration { get; private set; } = new Configuration();

        public DisplayMetrics DisplayMetrics { get; } = Display.Phone();

        [Obsolete("deprecated")]
        public void UpdateConfiguration(Configuration config, DisplayMetrics metrics)
        {
            if (config != null)
                Configuration = config;
            if (metrics != null)
                DisplayMetrics.SetTo(metrics);
        }

        // The device holds no framework resource table here: every name is unknown (0), as GetIdentifier answers for a missing one.
        public int GetIdentifier(string name, string defType, string defPackage) => 0;
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        O = 26,
        Tiramisu = 33
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at 33 here, whatever code runs; on Android it is the device's API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }
        public float ScaledDensity { get; set; }
        public int WidthPixels { get; set; }

        [Obsolete("deprecated")]
        public void SetTo(DisplayMetrics o)
        {
            Density = o.Density;
            ScaledDensity = o.ScaledDensity;
            WidthPixels = o.WidthPixels;
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
