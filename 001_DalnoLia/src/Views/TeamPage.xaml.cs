/*
 * Shows the team's current players and coaches in one list ordered by position, with frames acting
 * as tabs that filter by position and bold the chosen label. The full list is built from
 * Constants.TeamMembers on the first appearance in the app's lifetime and again whenever a
 * "ReloadTeamView" message arrives, which also selects the All tab. Each rebuild and tab tap first
 * clears two static fields on PositionGroupVisibilityConverter so the list's position grouping
 * starts fresh. Tapping an entry opens a details page for players only.
 */
using DalnoLia.Helpers;
using DalnoLia.Models;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;


namespace DalnoLia.Views
{
    public partial class TeamPage : ContentPage
    {
        /// <summary>
        /// The complete filtered and sorted list; every tab filters this instance, so it must be
        /// built before any tab tap, or the Where call throws and the empty catch swallows it.
        /// </summary>
        List<PlayerFirebase> PlayersAndCoaches;
        /// <summary>
        /// Static, so it is shared by every TeamPage instance: once set, a later instance skips
        /// InitialSetup and its list stays empty until a ReloadTeamView message arrives.
        /// </summary>
        public static bool pageWasOpened = false;

        #region Commands
        public Command OpenPlayerDetailsPageCommand { get; set; }
        #endregion
        public TeamPage()
        {
            InitializeComponent();
            Commands();
            // AdminPlayerPage sends this after a member is added, changed or removed.
            MessagingCenter.Subscribe<object>(Application.Current, "ReloadTeamView", (sender) =>
            {
                SetFontsFamily("MainFontBold");
                GetPlayersFromTheDatabase();
            });
            BindingContext = this; //Konieczne żeby umożliwić dostęp do poleceń z powiązania
        }

        protected override void OnAppearing()
        {
            if (!pageWasOpened) // żeby wykonywać to tylko raz w cyklu życia aplikacji
            {
                pageWasOpened = true;
                InitialSetup();
            }
        }
        public void InitialSetup()
        {
            //resetowanie do wartości początkowych
            Converters.PositionGroupVisibilityConverter.previousPosition = "";
            Converters.PositionGroupVisibilityConverter.id = "";

            GetPlayersFromTheDatabase();
        }

        void Commands()
        {
            OpenPlayerDetailsPageCommand = new Command((parametr) =>
            {
                var player = parametr as PlayerFirebase;
                // Entries whose IsPlayer is not true, such as coaches, do nothing; the push is
                // animated only when not on Android.
                if (player.IsPlayer is true)
                    Navigation.PushModalAsync(new PlayerDetailsPage(player), App.isAndroid is false);
            });
        }

        void GetPlayersFromTheDatabase()
        {
            Loading.IsVisible = false;

            // Keeps members whose StillInTheTeam equals 1 and whose position passes CheckIfPlayer
            // or is exactly "Coach".
            PlayersAndCoaches = new List<PlayerFirebase>(Constants.TeamMembers.Values.Where(x => x.StillInTheTeam is 1 && (HelpFunctions.CheckIfPlayer(x.Position) is true || x.Position is "Coach")));
            // Sorts by the position's index in this array, so Goalkeeper (0) comes first and Coach
            // (5) last; a position missing from the array gets -1 and sorts before goalkeepers,
            // and OrderBy keeps the original order among equal positions.
            PlayersAndCoaches = PlayersAndCoaches.OrderBy(x => Array.IndexOf(new string[] { "Goalkeeper", "Defender", "Midfielder", "Attacker", "Not defined", "Coach" }, x.Position)).ToList();
            PlayersList.ItemsSource = PlayersAndCoaches;
        }

        /// <summary>
        /// Every argument defaults to the regular font; each caller passes the bold font for
        /// exactly one label.
        /// </summary>
        void SetFontsFamily(string all = "MainFont", string goalkeepers = "MainFont", string defenders = "MainFont", string midfilders = "MainFont", string attackers = "MainFont")
        {
            //resetowanie do wartości początkowych
            Converters.PositionGroupVisibilityConverter.previousPosition = "";
            Converters.PositionGroupVisibilityConverter.id = "";

            AllLabel.FontFamily = all;
            GoalkeepersLabel.FontFamily = goalkeepers;
            DefendersLabel.FontFamily = defenders;
            MidfieldersLabel.FontFamily = midfilders;
            AttackersLabel.FontFamily = attackers;
        }

        void AllFrame_Tapped(object sender, EventArgs e)
        {
            try
            {
                SetFontsFamily("MainFontBold", "MainFont", "MainFont", "MainFont", "MainFont");

                // PlayersAndCoaches is the same list already bound, so it is cleared first;
                // reassigning an identical value raises no change and the cells would not be
                // rebuilt with the reset converter state.
                PlayersList.ItemsSource = null; //reset
                PlayersList.ItemsSource = PlayersAndCoaches;
            }
            catch { }
        }

        void GoalkeepersFrame_Tapped(object sender, EventArgs e)
        {
            try
            {
                SetFontsFamily("MainFont", "MainFontBold", "MainFont", "MainFont", "MainFont");

                PlayersList.ItemsSource = null; //reset
                PlayersList.ItemsSource = PlayersAndCoaches.Where(x => x.Position is "Goalkeeper").ToList();
            }
            catch { }
        }

        void DefendersFrame_Tapped(object sender, EventArgs e)
        {
            try
            {
                SetFontsFamily("MainFont", "MainFont", "MainFontBold", "MainFont", "MainFont");

                PlayersList.ItemsSource = null; //reset
                PlayersList.ItemsSource = PlayersAndCoaches.Where(x => x.Position is "Defender").ToList();
            }
            catch { }
        }

        void MidfildersFrame_Tapped(object sender, EventArgs e)
        {
            try
            {
                SetFontsFamily("MainFont", "MainFont", "MainFont", "MainFontBold", "MainFont");

                // A new list is created here, so the binding changes even without clearing
                // ItemsSource first.
                PlayersList.ItemsSource = PlayersAndCoaches.Where(x => x.Position is "Midfielder").ToList();
            }
            catch { }
        }

        void AttackersFrame_Tapped(object sender, EventArgs e)
        {
            try
            {
                SetFontsFamily("MainFont", "MainFont", "MainFont", "MainFont", "MainFontBold");

                PlayersList.ItemsSource = PlayersAndCoaches.Where(x => x.Position is "Attacker").ToList();
            }
            catch { }
        }
        void Menu_Tapped(object sender, EventArgs e)
        {
            // Toggles the Shell flyout menu open or closed.
            Shell.Current.FlyoutIsPresented = !Shell.Current.FlyoutIsPresented;
        }
    }
}
