/*
 * Starts the Xamarin.Forms app: loads App.xaml, sets an AppShell as root page, and turns on App
 * Center analytics and crash reporting at start.
 */
using DalnoLia.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using FFImageLoading;
using Rg.Plugins.Popup.Pages;

namespace DalnoLia
{
    public partial class App : Application
    {
        /// <summary>
        /// Static, so all pages share one flyout menu state.
        /// </summary>
        public static Views.FlyoutMenuViewModel flyoutMenuViewModel = new Views.FlyoutMenuViewModel();
        public static bool isAndroid = true;
        public App()
        {
            InitializeComponent();
            isAndroid = Device.RuntimePlatform == "Android";
            isAndroid = false;
            MainPage = new DalnoLia.Views.AppShell();
        }

        protected override void OnStart()
        {
            // App Center matches one platform key in this string to the running platform.
            AppCenter.Start("ios={ios-app-secret};" +
                   "android={android-app-secret};",
                   typeof(Analytics), typeof(Crashes));
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
