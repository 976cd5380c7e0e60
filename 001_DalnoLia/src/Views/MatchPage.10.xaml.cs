using FFImageLoading.Forms;
using DalnoLia.Events;
using DalnoLia.Events.EventHandlers;
using DalnoLia.Events.EventsArgs;
using DalnoLia.Models;
using DalnoLia.Services;
using Microsoft.AppCenter.Crashes;
using RenderHeadTableData;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DalnoLia.Services.NotificationManagement;
using TouchEffect = DalnoLia.Events.TouchEffect;

namespace DalnoLia.Views
{
    /// <summary>
    /// Strona z meczem
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatchPage : ContentPage
    {
        /// <summary>
        /// Konstruktor MatchPage
        /// </summary>
        public MatchPage()
        {
            InitializeComponent();
            MessagingCenter.Instance.Send(this, GoogleServices.APICalledMessage); // powiadamia o zużyciu transfery danych

        }

        /// <summary>
        /// Przypisuje mecz z poprzedniej strony do zmiennej wykorzystywanej w View
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Runs on every appearance, including returns to this page, not once per page
                // instance.
                GoogleServices.Number++;
                GoogleServices.Init();

                // The cast throws if IsConnected is null, which lands in the catch and leaves the
                // page.
                if ((bool)NotificationManagement.IsConnected)
                    GoogleMatchesDownloader.DownloadData(); // pobiera podstawowe informacje o meczu

                // Asks the platform whether anything handles the fb scheme, so the button stays
                // hidden when the app is absent.
                if (await Launcher.CanOpenAsync(new Uri("fb://")))
                {
                    FacebookButton.ClassId = $"5"; // wyświetla przycisk do Facebooka jeżeli aplikacja jest zainstalowana
                }


            }
            catch (Exception exe)
            {
                Crashes.TrackError(exe);
                // Popping before the notice leaves the user on the previous page when the notice
                // appears; any exception above, including a failed connectivity cast, ends here.
                await Navigation.PopAsync();
                NotificationManagement.CreateNotification(TypeOfNotificationEnum.Lack);
            }
        }
    }
}
