// Stands in for the Android halves of the plugins: Rg.Plugins.Popup, FFImageLoading, Plugin.GoogleClient, Plugin.FacebookClient, Xamarin.Essentials, glidex.forms.
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(Context context)
        {
        }

        // A back press closes the top popup page; with none open it goes on to the activity's own handler.
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            if (Services.PopupNavigation.Instance.PopupStack.Count > 0)
            {
                Services.PopupNavigation.Instance.PopAsync();
                return true;
            }
            backPressedHandler?.Invoke();
            return false;
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}

namespace Plugin.GoogleClient
{
    public static class GoogleClientManager
    {
        public static void Initialize(Activity activity, string serverClientId = null, string clientId = null, string[] scopes = null, int requestCode = 9637)
        {
        }

        /// <summary>
        /// Ignores the result here; the plugin completes a pending Google sign-in from it.
        /// </summary>
        public static void OnAuthCompleted(int requestCode, Result resultCode, Intent data)
        {
        }
    }
}

namespace Plugin.FacebookClient
{
    public static class FacebookClientManager
    {
        public static void Initialize(Activity activity)
        {
        }

        /// <summary>
        /// Ignores the result here; the Facebook plugin passes it on to finish a pending login.
        /// </summary>
        public static void OnActivityResult(int requestCode, Result resultCode, Intent intent)
        {
        }
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}

namespace Android.Glide
{
    public static class Forms
    {
        public static void Init(Activity activity, bool debug = false)
        {
        }
    }
}
