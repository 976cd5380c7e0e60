using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using DalnoLia.Models;
using Xamarin.Forms;

namespace DalnoLia.Views
{
    /// <summary>
    /// Binding context of the side menu: the signed-in user, which entries he may use, the colour
    /// of each tab's icon and the season picker. App holds the one instance.
    /// </summary>
    public class FlyoutMenuViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        Color homeColor = Color.FromHex("#111111");
        Color leagueColor = Color.FromHex("#111111");
        Color matchesColor = Color.FromHex("#111111");
        Color teamColor = Color.FromHex("#111111");
        Color newsColor = Color.FromHex("#111111");
        string userName;
        string userImage;
        bool activitiesNav;
        bool adminNav;
        bool playerNav;
        bool accountNav;
        string logInLogOutText = "Zaloguj się";

        public Color HomeColor { get => homeColor; set => SetProperty(ref homeColor, value); }
        public Color LeagueColor { get => leagueColor; set => SetProperty(ref leagueColor, value); }
        public Color MatchesColor { get => matchesColor; set => SetProperty(ref matchesColor, value); }
        public Color TeamColor { get => teamColor; set => SetProperty(ref teamColor, value); }
        public Color NewsColor { get => newsColor; set => SetProperty(ref newsColor, value); }

        public string UserName { get => userName; set => SetProperty(ref userName, value); }
        public string UserImage { get => userImage; set => SetProperty(ref userImage, value); }

        /// <summary>
        /// Activities are offered to a signed-in team member viewing the latest season.
        /// </summary>
        public bool ActivitiesNav { get => activitiesNav; set => SetProperty(ref activitiesNav, value); }
        public bool AdminNav { get => adminNav; set => SetProperty(ref adminNav, value); }
        public bool PlayerNav { get => playerNav; set => SetProperty(ref playerNav, value); }
        public bool AccountNav { get => accountNav; set => SetProperty(ref accountNav, value); }
        public string LogInLogOutText { get => logInLogOutText; set => SetProperty(ref logInLogOutText, value); }

        /// <summary>
        /// Seasons shown as "YYYY/YYYY"; its SelectedItem is the season the menu switches to.
        /// </summary>
        public Picker SeasonPicker { get; } = new Picker { Title = "Sezon" };

        /// <summary>
        /// Colours the five tab icons in menu order: home, league, matches, team, news.
        /// </summary>
        public void ChangeImageInSideNavigationColor(string home, string league, string matches, string team, string news)
        {
            HomeColor = Color.FromHex(home);
            LeagueColor = Color.FromHex(league);
            MatchesColor = Color.FromHex(matches);
            TeamColor = Color.FromHex(team);
            NewsColor = Color.FromHex(news);
        }

        /// <summary>
        /// Sets the menu up for the user who has just signed in (or goes on as a guest).
        /// </summary>
        public void InitialSetup()
        {
            ActivitiesNav = !(User.fanFirebase != null || User.ID == "None" || Constants.Season != Constants.TheLatestSeason);
            SetInitialData(true);
        }

        /// <summary>
        /// Shows the user's name, photo and entries; with withSeasons it also fills the season
        /// picker from Constants.Seasons, with the current season selected.
        /// </summary>
        public void SetInitialData(bool withSeasons)
        {
            bool guest = User.ID == "None";
            UserName = guest ? "" : User.name;
            UserImage = guest ? "noImage.png" : User.profileImage;
            AdminNav = User.IsAdmin;
            PlayerNav = User.playerFirebase != null;
            AccountNav = !guest;
            LogInLogOutText = guest ? "Zaloguj się" : "Wyloguj się";

            if (withSeasons)
            {
                SeasonPicker.ItemsSource = Constants.Seasons.Select(x => x.Replace('_', '/')).ToList();
                SeasonPicker.SelectedItem = Constants.Season.Replace('_', '/');
            }
        }

        void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
