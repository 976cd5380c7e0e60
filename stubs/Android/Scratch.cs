// Throwaway: minimal Forms and FormsAppCompatActivity until the platform part (stubs/Android/Platform) is merged; delete at merge.
using Android.Content;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
        }
    }

    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
        }

        protected void LoadApplication(Application application)
        {
        }
    }
}
