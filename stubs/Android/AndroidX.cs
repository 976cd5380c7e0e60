// Stands in for the AndroidX and Material libraries: AppCompat, Core (permissions, notifications), BottomNavigationView.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
    }

    public static class AppCompatDelegate
    {
        public const int ModeNightFollowSystem = -1;
        public const int ModeNightNo = 1;

        public static int DefaultNightMode { get; set; } = ModeNightFollowSystem;
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        // The device grants what is asked and answers the activity, as a user tapping "Allow" does.
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            // Every entry keeps its default, 0, which is Permission.Granted, so each requested
            // permission is reported granted.
            var results = new Permission[permissions.Length];
            lock (Content.ContextCompat.Granted)
                foreach (var permission in permissions)
                    Content.ContextCompat.Granted.Add(permission);
            // The answer comes at once, before RequestPermissions returns, where Android shows a
            // dialog and answers later.
            activity.OnRequestPermissionsResult(requestCode, permissions, results);
        }
    }

    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId)
            {
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            /// <summary>
            /// The icon is dropped; Android refuses to post a notification without a valid small
            /// icon, while this stub posts it.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;

            public Builder SetAutoCancel(bool autoCancel) => this;

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Notification Build() => notification;
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        static readonly NotificationManagerCompat device = new NotificationManagerCompat();

        // The notifications in the device's shade, by id.
        public static Dictionary<int, Notification> Shown { get; } = new Dictionary<int, Notification>();

        public static NotificationManagerCompat From(Context context) => device;

        public void Notify(int id, Notification notification)
        {
            lock (Shown)
                Shown[id] = notification;
            Console.WriteLine("Notification: " + notification.Title + ": " + notification.Text);
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        internal static readonly HashSet<string> Granted = new HashSet<string>();

        public static Permission CheckSelfPermission(Context context, string permission)
        {
            lock (Granted)
                return Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public static class DrawableCompat
    {
    }
}

namespace AndroidX.Annotations
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class NonNullAttribute : Attribute
    {
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : global::Android.Views.ViewGroup
    {
        public BottomNavigationView(Context context) : base(context)
        {
        }
    }
}
