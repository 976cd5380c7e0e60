/*
 * Handles taps on the statistics page. Competition taps bold one entry of the four-slot match
 * navigation and pass a competition key to SetTeamStatistics. Statistic taps bold one of six
 * navigation slots and replace Leaderboard with a fresh collection built from playersList, sorted
 * highest first by that statistic, with each cell labelled by its 1-based position.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DalnoLia.Models;
using Xamarin.Forms;

namespace DalnoLia.Views
{
    public partial class StatisticsPage : ContentPage
    {
        private void League_Tapped(object sender, System.EventArgs e)
        {
            // League, cup and friendly bold the second, third and fourth font slots respectively,
            // and the first slot stays regular in each.
            ChangeFontsInTheMatchesNavigation("MainFont", "MainFontBold", "MainFont", "MainFont");

            // The league key comes from Constants.MainLeague, while cup and friendly pass string
            // literals.
            SetTeamStatistics(Constants.MainLeague);
        }

        private void Cup_Tapped(object sender, System.EventArgs e)
        {
            ChangeFontsInTheMatchesNavigation("MainFont", "MainFont", "MainFontBold", "MainFont");

            SetTeamStatistics("Puchar");
        }

        private void Friendly_Tapped(object sender, System.EventArgs e)
        {
            ChangeFontsInTheMatchesNavigation("MainFont", "MainFont", "MainFont", "MainFontBold");

            SetTeamStatistics("Sparing");
        }

        private void Goals_Tapped(object sender, System.EventArgs e) => SetGoals();

        /// <summary>
        /// This is kept apart from its tap handler so it can be called directly, and it is the only
        /// statistic handler that sets individualStatisticsLoaded.
        /// </summary>
        private void SetGoals()
        {
            individualStatisticsLoaded = true;
            ChangeFontsInTheNavigation("MainFontBold", "MainFont", "MainFont", "MainFont", "MainFont", "MainFont");
            
            // Ranks are list positions. For example, goals of 5, 2 and 7 give cells "1." for 7,
            // "2." for 5 and "3." for 2. OrderByDescending is stable, so tied players keep their
            // playersList order but still get distinct ranks.
            var i = 1;
            // A new collection is assigned rather than the old one being cleared, and an empty
            // playersList yields an empty leaderboard.
            Leaderboard = new ObservableCollection<LeaderboardCell>();
            foreach (var player in playersList.OrderByDescending(x => x.NumberOfGoals).ToList())
            {
                Leaderboard.Add(new LeaderboardCell("Goals", player, player.NumberOfGoals, $"{i}."));
                i = i += 1;
            }
        }

        private void Assists_Tapped(object sender, System.EventArgs e)
        {
            ChangeFontsInTheNavigation("MainFont", "MainFontBold", "MainFont", "MainFont", "MainFont", "MainFont");

            var i = 1;
            Leaderboard = new ObservableCollection<LeaderboardCell>();
            foreach (var player in playersList.OrderByDescending(x => x.NumberOfAssists).ToList())
            {
                Leaderboard.Add(new LeaderboardCell("Assists", player, player.NumberOfAssists, $"{i}."));
                i = i += 1;
            }
        }

        private void Matches_Tapped(object sender, System.EventArgs e)
        {
            ChangeFontsInTheNavigation("MainFont", "MainFont", "MainFontBold", "MainFont", "MainFont", "MainFont");

            var i = 1;
            Leaderboard = new ObservableCollection<LeaderboardCell>();
            // Appearances are counted as the size of each player's MatchesSet rather than read
            // from a stored number.
            foreach (var player in playersList.OrderByDescending(x => x.MatchesSet.Count).ToList())
            {
                Leaderboard.Add(new LeaderboardCell("Matches", player, player.MatchesSet.Count, $"{i}."));
                i = i += 1;
            }
        }

        private void Minutes_Tapped(object sender, System.EventArgs e)
        {
            ChangeFontsInTheNavigation("MainFont", "MainFont", "MainFont", "MainFontBold", "MainFont", "MainFont");

            var i = 1;
            Leaderboard = new ObservableCollection<LeaderboardCell>();
            foreach (var player in playersList.OrderByDescending(x => x.NumberOfMinutes).ToList())
            {
                Leaderboard.Add(new LeaderboardCell("Minutes", player, player.NumberOfMinutes, $"{i}."));
                i = i += 1;
            }
        }

        private void YellowCards_Tapped(object sender, System.EventArgs e)
        {
            ChangeFontsInTheNavigation("MainFont", "MainFont", "MainFont", "MainFont", "MainFontBold", "MainFont");

            var i = 1;
            Leaderboard = new ObservableCollection<LeaderboardCell>();
            foreach (var player in playersList.OrderByDescending(x => x.NumberOfYellowCards).ToList())
            {
                Leaderboard.Add(new LeaderboardCell("Yellow Cards", player, player.NumberOfYellowCards, $"{i}."));
                i = i += 1;
            }
        }

        private void RedCards_Tapped(object sender, System.EventArgs e)
        {
            ChangeFontsInTheNavigation("MainFont", "MainFont", "MainFont", "MainFont", "MainFont", "MainFontBold");

            var i = 1;
            Leaderboard = new ObservableCollection<LeaderboardCell>();
            foreach (var player in playersList.OrderByDescending(x => x.NumberOfRedCards).ToList())
            {
                Leaderboard.Add(new LeaderboardCell("Red Cards", player, player.NumberOfRedCards, $"{i}."));
                i = i += 1;
            }
        }
    }
}
