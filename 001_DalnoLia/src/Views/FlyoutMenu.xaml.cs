/*
 * Runs the app's side menu. Each tap handler either switches to a Shell route or pushes a page,
 * with calendar, statistics and activities pushed as modals, and closes the flyout only after
 * navigation finishes. Logging out blanks the stored fan, player and academy keys and saves them
 * before routing to the login page. A season change shows the loading page, clears the cached
 * lists, reloads players, league teams and team matches, resets each page's opened flag and
 * returns to the main page. The binding context is the view model instance shared through App.
 */
using DalnoLia.Controls;
using DalnoLia.Dependencies;
using DalnoLia.Models;
using Microcharts;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using SkiaSharp;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlyoutMenu : ContentView
    {
        /// <summary>
        /// Set by the first season-picker change seen while Constants.Season is non-blank. That
        /// first event only sets the flag and returns, so it triggers no reload.
        /// </summary>
        bool PickerLoaded;

        public FlyoutMenu()
        {
            InitializeComponent();
            // The picker and ActivitiesNav read and written by the season handler belong to this
            // same shared instance.
            BindingContext = App.flyoutMenuViewModel;
        }

        string selectedColor = "#FF0000";

        async void Home_Tapped(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("//MainPage");
            Shell.Current.FlyoutIsPresented = false;
        }

        async void League_Tapped(object sender, System.EventArgs e)
        {
            await Shell.Current.GoToAsync("//LeaguePage");
            Shell.Current.FlyoutIsPresented = false;
        }

        async void Matches_Tapped(object sender, System.EventArgs e)
        {
            await Shell.Current.GoToAsync("//MatchesPage");
            Shell.Current.FlyoutIsPresented = false;
        }

        async void Team_Tapped(object sender, System.EventArgs e)
        {
            await Shell.Current.GoToAsync("//TeamPage");
            Shell.Current.FlyoutIsPresented = false;
        }

        async void News_Tapped(object sender, System.EventArgs e)
        {
            await Shell.Current.GoToAsync("//NewsPage");
            Shell.Current.FlyoutIsPresented = false;
        }

        async void AddMatch_Tapped(object sender, System.EventArgs e)
        {
            // The second argument is the animation flag, so pushes animate only when App.isAndroid
            // is false. The same rule applies to every push below.
            await Navigation.PushAsync(new MatchPage(null, true), !App.isAndroid); //tworzy nowy mecz
            Shell.Current.FlyoutIsPresented = false;
        }

        async void AddTraining_Tapped(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new TrainingDetailsPage(null), !App.isAndroid);
            Shell.Current.FlyoutIsPresented = false;
        }

        async void Calendar_Tapped(object sender, System.EventArgs e)
        {
            await Navigation.PushModalAsync(new CalendarPage(), !App.isAndroid);
            Shell.Current.FlyoutIsPresented = false;
        }

        async void Statistics_Tapped(object sender, System.EventArgs e)
        {
            await Navigation.PushModalAsync(new StatisticsPage(), !App.isAndroid);
            Shell.Current.FlyoutIsPresented = false;
        }

        async void AdminPanel_Tapped(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new AdminPage(), !App.isAndroid);
            Shell.Current.FlyoutIsPresented = false;
        }

        async void Settings_Tapped(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new AdminPlayerPage(null, false), !App.isAndroid);
            Shell.Current.FlyoutIsPresented = false;
        }

        async void Trainings_Tapped(object sender, System.EventArgs e)
        {
            await Navigation.PushAsync(new TrainingPage(), !App.isAndroid);
            Shell.Current.FlyoutIsPresented = false;
        }

        async void Activities_Tapped(object sender, System.EventArgs e)
        {
            await Navigation.PushModalAsync(new ActivitiesPage(), !App.isAndroid);
            Shell.Current.FlyoutIsPresented = false;
        }

        async void Chat_Tapped(object sender, System.EventArgs e)
        {
            // Cleared before the push so the new chat menu loads its messages, and may then page
            // them.
            ChatMenu.LoadedMessages = false;
            await Navigation.PushAsync(new ChatMenu(false), !App.isAndroid);
            Shell.Current.FlyoutIsPresented = false;
        }

        async void LogInLogOut_Tapped(object sender, System.EventArgs e)
        {
            // Each key is overwritten with an empty string rather than removed.
            // SavePropertiesAsync persists the change before the login route is shown.
            foreach(var property in new string[]{"FanID","PlayerID","Academy"})
            Application.Current.Properties[property] = "";
            await Application.Current.SavePropertiesAsync();
            await Shell.Current.GoToAsync("//LoginPage");
            Shell.Current.FlyoutIsPresented = false;
        }

        async void Seasons_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(Constants.Season))
            {    
                try
                {
                    // Example: with a season already set, the first change event only arms the
                    // flag. The second and every later change goes on to compare seasons.
                    if(!PickerLoaded)
                    {
                        PickerLoaded = true;
                        return;
                    }
                    // Slashes become underscores, so a picker item "2021/2022" is compared as
                    // "2021_2022". If SelectedItem is not a string, the Replace call throws, and
                    // the catch below handles it.
                    var season = (App.flyoutMenuViewModel.SeasonPicker.SelectedItem as string).Replace('/', '_');
                    // Re-selecting the current season changes nothing and stays on the current
                    // page.
                    if(Constants.Season != season)
                    {
                        // The loading page is shown before any shared state changes, which lets
                        // the catch tell that a reload was under way.
                        await Shell.Current.GoToAsync("//LoadingPage");
                        Constants.Season = season;
                        // Activities stay hidden for a fan, for a user whose ID is "None", and for
                        // any season other than the latest.
                        if(User.fanFirebase != null || User.ID == "None" || Constants.Season != Constants.TheLatestSeason)
                            App.flyoutMenuViewModel.ActivitiesNav = false;
                        else
                            App.flyoutMenuViewModel.ActivitiesNav = true;

                        // The lists are cleared before the reads so they hold only the new
                        // season's data. Trainings are cleared here but not reloaded.
                        Constants.LeagueTeams.Clear();
                        LeaguePage.Matches.Clear();
                        Constants.TeamMembers.Clear();
                        Constants.TeamMatches.Clear();
                        Constants.Trainings.Clear();
                        // Players, league teams and team matches are read one after another, each
                        // awaited in turn.
                        await FirestorePlayer.ReadAllPlayers();
                        await FirestoreLeagueTeam.Read();
                        await FirestoreTeamMatch.ReadAllTeamMatches();
                        // Clearing these flags makes each page reload its data the next time it
                        // opens, instead of showing the previous season's data.
                        LeaguePage.pageWasOpened = false;
                        TeamPage.pageWasOpened = false;
                        MatchesPage.pageWasOpened = false;
                        NewsPage.pageWasLoaded = false;
                        HomePage.pageWasOpened = false;
                        await Shell.Current.GoToAsync("//MainPage");
                        Shell.Current.FlyoutIsPresented = false;
                    }
                }
                catch
                {
                    // A failure after the loading page was shown leaves it with a notice, so the
                    // user is not kept there.
                    if (Shell.Current.CurrentPage is LoadingPage)
                    {
                        await Shell.Current.DisplayAlert("Błąd!", "Nie udało się wczytać sezonu!", "Ok");
                        await Shell.Current.GoToAsync("//MainPage");
                    }
                }
            };
        }
    }
}
