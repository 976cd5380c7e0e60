/*
 * Android entry activity that configures fonts, plugins and Xamarin.Forms, loads the shared App,
 * and prepares the notification channel that MyFirebaseMessagingService posts to. OnCreate fixes
 * the font scale before the base call. It then initializes the popup, image, sign-in and
 * Essentials libraries, requests storage permissions and loads App. Activity results and
 * permission results are forwarded to the sign-in plugins and to Essentials, and back presses go
 * to the popup library first.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.OS;
using Rg.Plugins.Popup;
using Plugin.GoogleClient;
using Xamarin.Essentials;
using Plugin.FacebookClient;
using Xamarin.Forms;
using Android.Gms.Tasks;
using Xamarin.Forms.Platform.Android;
using Plugin.Media;
using Android.Util;
using Android.Content;
using Firebase.Messaging;
using System;
using Android.Gms.Common;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Permission = Android.Content.PM.Permission;
using Android;
using Android.Views;
using FFImageLoading.Forms.Platform;

namespace DalnoLia.Droid
{
    /// <summary>
    /// The listed configuration changes are handled without recreating the activity, and the screen
    /// is locked to portrait.
    /// </summary>
    [Activity(Label = "Maratończyk Brzeźno", Icon = "@drawable/logo", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.ScreenLayout | ConfigChanges.UiMode | ConfigChanges.SmallestScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity, IOnSuccessListener
    {
        /// <summary>
        /// Set in OnCreate so other code can reach the running activity; it is null until then.
        /// </summary>
        internal static MainActivity Instance { get; private set; }

        /// <summary>
        /// MyFirebaseMessagingService posts under this channel and reuses NOTIFICATION_ID, so both
        /// values must stay in step with it.
        /// </summary>
        internal static readonly string CHANNEL_ID = "my_notification_channel";
        internal static readonly int NOTIFICATION_ID = 100;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Runs before base.OnCreate so the adjusted configuration is already in place when the
            // views are set up.
            initFontScale();

            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);
            Instance = this;
            // Forces the light theme whatever the system dark-mode setting is.
            AndroidX.AppCompat.App.AppCompatDelegate.DefaultNightMode = AndroidX.AppCompat.App.AppCompatDelegate.ModeNightNo;

            Popup.Init(this);
            CachedImageRenderer.Init(true);

            GoogleClientManager.Initialize(this, null, null, null, 9637);
            FacebookClientManager.Initialize(this);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            Android.Glide.Forms.Init(this);

            Window.AddFlags(WindowManagerFlags.Fullscreen);

            // Only issues the request: App loads without waiting for the user's answer, which
            // arrives in OnRequestPermissionsResult.
            RequestPermission();
            LoadApplication(new App());

            // The result is discarded, so missing Play Services does not stop startup.
            IsPlayServicesAvailable();
            CreateNotificationChannel();
        }

        void initFontScale()
        {
            var configuration = Resources.Configuration;
            // Fixes text at 90% of normal size whatever the system setting. With a density of 2.0,
            // ScaledDensity becomes 0.9 × 2.0 = 1.8, so 10sp text draws at 18 px instead of 20 px.
            configuration.FontScale = 0.9f;

            var metrics = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(metrics);
            metrics.ScaledDensity = configuration.FontScale * metrics.Density;
            BaseContext.Resources.UpdateConfiguration(configuration, metrics);
            BaseContext.ApplicationContext.CreateConfigurationContext(configuration);

#pragma warning disable CS0618 // Type or member is obsolete
            // Copies the new metrics into the base context's resources too, so they use the
            // reduced scaled density.
            BaseContext.Resources.DisplayMetrics.SetTo(metrics);
#pragma warning restore CS0618 // Type or member is obsolete

        }

        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                return false;
            }

            return true;
        }

        private void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            var channel = new NotificationChannel(CHANNEL_ID, "FCM Notifications", NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            // Creating a channel whose ID already exists does not add a duplicate, so this can run
            // on every start.
            notificationManager.CreateNotificationChannel(channel);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Essentials must receive the result for its own permission requests to complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        private void RequestPermission()
        {
            // Asks for both permissions if either is missing.
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.ReadExternalStorage) != Permission.Granted
            || ContextCompat.CheckSelfPermission(this, Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                ActivityCompat.RequestPermissions(this, new string[]
                {
                    Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage
                }, 0);
            }
        }


        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent intent)
        {
            base.OnActivityResult(requestCode, resultCode, intent);
            // Each plugin gets its own try, so an exception from one does not stop the other from
            // seeing the result.
            try
            {
                FacebookClientManager.OnActivityResult(requestCode, resultCode, intent);
            }
            catch { }
            try
            {
                GoogleClientManager.OnAuthCompleted(requestCode, resultCode, intent);
            }
            catch { }
        }

        protected override void OnRestart()
        {
            base.OnRestart();


        }

        /// <summary>
        /// Lets an open popup handle back first; the default behavior runs only when the popup
        /// library passes it on.
        /// </summary>
        public override void OnBackPressed() => Popup.SendBackPressed(base.OnBackPressed);

        public void OnSuccess(Java.Lang.Object result)
        {

        }
    }
}
