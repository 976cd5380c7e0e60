// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: hosts the application on the headless platform.
using System;
using System.ComponentModel;
using Android.OS;
using AndroidX.AppCompat.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Application application;
        Platform platform;

        /// <summary>
        /// Both resource IDs are kept but never read here, as no toolbar or tab layout is inflated.
        /// </summary>
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            MainLooper.Prepare();
        }

        protected void LoadApplication(Application application)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }
            Application.SetCurrentApplication(application);
            this.application = application;
            platform = new Platform(application);
            application.PropertyChanged += OnApplicationPropertyChanged;
            application.SendStart();
            platform.SetPage(application.MainPage);
        }

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                platform.SetPage(application.MainPage);
            }
        }
    }
}
