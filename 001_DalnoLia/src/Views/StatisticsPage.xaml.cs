/*
 * Works out and shows a team's match statistics on a page with two tabs, one for team figures and
 * one for individual figures. The constructor calls SetTeamStatistics once with no filter. That
 * call reads the shared Constants.TeamMatches list, refills the counter fields, writes them into
 * labels and progress bars, and builds a line chart of the counted matches from newest to oldest.
 * Tab taps switch which view is visible and restyle the tab labels, and the individual tab calls
 * SetGoals while individualStatisticsLoaded is false. The All tap bolds its label and runs the
 * team statistics again with no match type filter.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Shapes;
using DalnoLia.Models;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using System.Net.Http;
using SkiaSharp;
using Microcharts;
using DalnoLia.Helpers;
using System.Collections.ObjectModel;
using Microcharts.Forms;



namespace DalnoLia.Views
{
    public partial class StatisticsPage : ContentPage
    {
        /// <summary>
        /// The setter raises OnPropertyChanged, so bindings against this page (its BindingContext
        /// is the page itself) notice when the whole collection is replaced.
        /// </summary>
        public ObservableCollection<LeaderboardCell> Leaderboard
        {
            get
            {
                return _leaderboard;
            }
            set
            {
                _leaderboard = value;
                OnPropertyChanged(nameof(Leaderboard));
            }
        }
        /// <summary>
        /// Starting with an empty collection means the getter does not return null before anything
        /// is assigned.
        /// </summary>
        ObservableCollection<LeaderboardCell> _leaderboard = new ObservableCollection<LeaderboardCell>();

        /// <summary>
        /// Rebuilt on each SetTeamStatistics call from the counted matches, filtered by type when
        /// one is given and sorted by Date descending; both the chart and FormLabel read it.
        /// </summary>
        List<TeamMatchFirebase> listOfAllMatches;
        /// <summary>
        /// These counters are overwritten on every SetTeamStatistics call rather than added to, so
        /// running it again with another filter gives fresh numbers.
        /// </summary>
        int NoMatches = 0;
        int NoWins = 0;
        int NoDraws = 0;
        int NoLoses = 0;

        int NoMatchesAsAHost = 0;
        int NoMatchesAsAGuest = 0;

        int NoOfGoalsScored = 0;
        int NoOfGoalsLost = 0;

        /// <summary>
        /// Field initializers run before the constructor, so this list is taken from
        /// Constants.TeamMembers when the page is created. It keeps members whose StillInTheTeam is
        /// 1 and whose Position passes HelpFunctions.CheckIfPlayer.
        /// </summary>
        List<PlayerFirebase> playersList = Constants.TeamMembers.Values.Where(x => x.StillInTheTeam == 1 && HelpFunctions.CheckIfPlayer(x.Position)).ToList();

        
        bool individualStatisticsLoaded = false;

        public StatisticsPage()
        {
            // Must come before SetTeamStatistics, because that method writes to the named XAML
            // elements that this call creates.
            InitializeComponent();
            SetTeamStatistics();

            BindingContext = this;
        }

        /// <summary>
        /// The active tab is marked by full opacity on its BoxView and the bold font on its label,
        /// and the other tab gets the reverse. Then the two views swap visibility.
        /// </summary>
        private void TeamStatistics_Tapped(object sender, EventArgs e)
        {
            TeamStatisticsBoxView.Opacity = 1;
            TeamStatisticsLabel.FontFamily = "MainFontBold";
            IndividualStatisticsBoxView.Opacity = 0;
            IndividualStatisticsLabel.FontFamily = "MainFont";

            IndividualStatisticsView.IsVisible = false;
            TeamStatisticsView.IsVisible = true;
        }

        private void IndividualStatistics_Tapped(object sender, EventArgs e)
        {
            TeamStatisticsBoxView.Opacity = 0;
            TeamStatisticsLabel.FontFamily = "MainFont";
            IndividualStatisticsBoxView.Opacity = 1;
            IndividualStatisticsLabel.FontFamily = "MainFontBold";

            TeamStatisticsView.IsVisible = false;
            IndividualStatisticsView.IsVisible = true;

            // SetGoals runs only while the flag is still false.
            if (!individualStatisticsLoaded)
            {
                SetGoals();
            }
        }
        /// <summary>
        /// Every parameter defaults to MainFont, so a caller passes the bold font only for the
        /// selected item and all the others are reset.
        /// </summary>
        private void ChangeFontsInTheNavigation(string goals = "MainFont", string assists = "MainFont", string matches = "MainFont",
                                               string minutes = "MainFont", string yellowCards = "MainFont", string redCards = "MainFont")
        {
            Goals.FontFamily = goals;
            Assists.FontFamily = assists;
            Matches.FontFamily = matches;
            Minutes.FontFamily = minutes;
            YellowCards.FontFamily = yellowCards;
            RedCards.FontFamily = redCards;
        }

        /// <summary>
        /// Works like ChangeFontsInTheNavigation, but for the match type filter labels.
        /// </summary>
        private void ChangeFontsInTheMatchesNavigation(string all = "MainFont", string league = "MainFont", string cup = "MainFont", string friendly = "MainFont")
        {
            AllMatches.FontFamily = all;
            League.FontFamily = league;
            Cup.FontFamily = cup;
            Friendly.FontFamily = friendly;
        }

        /// <summary>
        /// An empty matchType counts all matches. Any other value keeps only matches whose
        /// MatchType is exactly equal to it.
        /// </summary>
        private void SetTeamStatistics(string matchType = "")
        {
            #region "KOMENTARZ"
            //Te wszystkie else equal nizej to taki rozjazd w statystykach, wtedy wyswietlaja sie odpowiednie filtrowania po typie meczy
            #endregion

            var matches = Constants.TeamMatches.Where(x => x.HostGoals != -1 && x.GuestGoals != -1).ToList();

            // The matches list above leaves out any match in which either score is -1, so every
            // count below covers only the remaining ones.
            if (matchType == "")
            {
                NoMatches = matches.Count();
                NoWins = matches.Where(x => (x.Guest == Constants.MainTeamName && x.GuestGoals > x.HostGoals) ||
                                                         (x.Host == Constants.MainTeamName && x.HostGoals > x.GuestGoals)).Count();
                NoDraws = matches.Where(x => x.HostGoals == x.GuestGoals).Count();
                // Losses are found by subtraction. For example, 11 matches with 7 wins and 3 draws
                // give 1 loss. Draws are counted by equal score, whichever side the main team
                // played on.
                NoLoses = NoMatches - NoWins - NoDraws;

                NoMatchesAsAHost = matches.Where(x => x.Host == Constants.MainTeamName).Count();
                NoMatchesAsAGuest = matches.Where(x => x.Guest == Constants.MainTeamName).Count();

                // Goals scored add the main team's own score, which is GuestGoals when it was the
                // guest and HostGoals when it was the host. Goals lost take the other side's
                // score, so a 2:1 home win adds 2 scored and 1 lost.
                NoOfGoalsScored = matches.Where(x => x.Guest == Constants.MainTeamName).Sum(y => y.GuestGoals) +
                                  matches.Where(x => x.Host == Constants.MainTeamName).Sum(y => y.HostGoals);
                NoOfGoalsLost = matches.Where(x => x.Guest != Constants.MainTeamName).Sum(y => y.GuestGoals) +
                                matches.Where(x => x.Host != Constants.MainTeamName).Sum(y => y.HostGoals);
            }
            else
            {
                // Uses the same formulas as the unfiltered branch, with each query also required
                // to match matchType.
                NoMatches = matches.Where(x => x.MatchType == matchType).Count();
                NoWins = matches.Where(x => x.MatchType == matchType && ((x.Guest == Constants.MainTeamName && x.GuestGoals > x.HostGoals) ||
                                                         (x.Host == Constants.MainTeamName && x.HostGoals > x.GuestGoals))).Count();
                NoDraws = matches.Where(x => x.HostGoals == x.GuestGoals && x.MatchType == matchType).Count();
                NoLoses = NoMatches - NoWins - NoDraws;

                NoMatchesAsAHost = matches.Where(x => x.Host == Constants.MainTeamName && x.MatchType == matchType).Count();
                NoMatchesAsAGuest = matches.Where(x => x.Guest == Constants.MainTeamName && x.MatchType == matchType).Count();

                NoOfGoalsScored = matches.Where(x => x.Guest == Constants.MainTeamName && x.MatchType == matchType).Sum(y => y.GuestGoals) +
                                  matches.Where(x => x.Host == Constants.MainTeamName && x.MatchType == matchType).Sum(y => y.HostGoals);
                NoOfGoalsLost = matches.Where(x => x.Guest != Constants.MainTeamName && x.MatchType == matchType).Sum(y => y.GuestGoals) +
                                matches.Where(x => x.Host != Constants.MainTeamName && x.MatchType == matchType).Sum(y => y.HostGoals);

            }


            
            NumberOfMatches.Text = "Liczba meczy: " + NoMatches.ToString();
            NumberOfWinsLabel.Text = NoWins.ToString();
            NumberOfDrawsLabel.Text = NoDraws.ToString();
            NumberOfLosesLabel.Text = NoLoses.ToString();

            NumberOfMatchesAsAHostLabel.Text = NoMatchesAsAHost.ToString();
            NumberOfMatchesAsAGuestLabel.Text = NoMatchesAsAGuest.ToString();

            // With no matches, every ratio would divide by zero, so the percentages show "-" and
            // the progress bars are set to 0.
            if(NoMatches == 0)
            {
                NumberOfWinsPercent.Text = NumberOfDrawsPercent.Text = NumberOfLosesPercent.Text =
                NumberOfMatchesAsAGuestPercent.Text = NumberOfMatchesAsAHostLabelPercent.Text = "-";

                NumberOfWinsProgress.Progress = NumberOfDrawsProgress.Progress = NumberOfLosesProgress.Progress =
                NumberOfMatchesAsAGuestProgress.Progress = NumberOfMatchesAsAHostProgress.Progress = 0;
            }
            else
            {
                // The float cast avoids integer division, and the int cast then truncates the
                // result.
                int NoWinsPercent = (int)((float)NoWins / NoMatches * 100);
                int NoDrawsPercent = (int)((float)NoDraws / NoMatches * 100);
                // Losses take whatever is left so that the three values add up to 100. With 7
                // wins, 3 draws and 1 loss in 11 matches you get 63, 27 and 10, so the part lost
                // to truncation lands on losses even though 1 of 11 is about 9.
                int NoLosesPercent = 100 - NoWinsPercent - NoDrawsPercent;

                int NoMatchesAsAHostPercent = (int)((float)NoMatchesAsAHost / NoMatches * 100);
                // The guest share is also a remainder, so host and guest percentages always add up
                // to 100.
                int NoMatchesAsAGuestPercent = 100 - NoMatchesAsAHostPercent;

                NumberOfWinsPercent.Text = NoWinsPercent.ToString() + "%";
                NumberOfWinsProgress.Progress = NoWinsPercent;

                NumberOfDrawsPercent.Text = NoDrawsPercent.ToString() + "%";
                NumberOfDrawsProgress.Progress = NoDrawsPercent;

                NumberOfLosesPercent.Text = NoLosesPercent.ToString() + "%";
                NumberOfLosesProgress.Progress = NoLosesPercent;

                NumberOfMatchesAsAHostLabelPercent.Text = NoMatchesAsAHostPercent.ToString() + "%";
                NumberOfMatchesAsAHostProgress.Progress = NoMatchesAsAHostPercent;

                NumberOfMatchesAsAGuestPercent.Text = NoMatchesAsAGuestPercent.ToString() + "%";
                NumberOfMatchesAsAGuestProgress.Progress = NoMatchesAsAGuestPercent;
            }



            NumberOfGoalsScoredLabel.Text = NoOfGoalsScored.ToString();
            NumberOfGoalsLostLabel.Text = NoOfGoalsLost.ToString();

            List<ChartEntry> chartEntries = new List<ChartEntry>();

            // Uses the same match type filter as the counters, so the chart and the numbers
            // describe the same matches.
            if (matchType == "")
                listOfAllMatches = matches.OrderByDescending(x => x.Date).ToList();
            else
                listOfAllMatches = matches.Where(x => x.MatchType == matchType).OrderByDescending(x => x.Date).ToList();

            // Each match is judged from the main team's side. A win is green with value 3, a draw
            // is yellow with 2 and a loss is red with 1, so the line's height shows the result.
            foreach(var match in listOfAllMatches)
            {
                string color = "";
                int value;

                // Any match where the main team is not the host is handled by the else branch,
                // which compares scores as if the main team were the guest.
                if(match.Host == Constants.MainTeamName)
                {
                    if (match.HostGoals > match.GuestGoals)
                    {
                        color = "#74B72E"; // green
                        value = 3;
                    } 
                    else if(match.HostGoals < match.GuestGoals)
                    {
                        color = "#D0312D"; // red
                        value = 1;
                    }    
                    else
                    {
                        color = "#F9E076"; // yellow
                        value = 2;
                    } 
                        
                }
                else
                {
                    if (match.GuestGoals > match.HostGoals)
                    {
                        color = "#74B72E"; // green
                        value = 3;
                    }
                    else if (match.GuestGoals < match.HostGoals)
                    {
                        color = "#D0312D"; // red
                        value = 1;
                    }      
                    else
                    {
                        color = "#F9E076"; // yellow
                        value = 2;
                    } 
                        
                }


                // Each point's label is the opponent's name, and ValueLabel is a single space.
                chartEntries.Add(new ChartEntry(value)
                {
                    Label = match.Host == Constants.MainTeamName ? match.Guest : match.Host,
                    ValueLabelColor = SKColor.Parse("#333333"),
                    Color = SKColor.Parse(color),
                    TextColor = SKColor.Parse("#333333"),
                    ValueLabel = " "
                });
                


            }

            // The chart grows in width with the match count. Ten matches make it 400 wide on a
            // phone and 700 on a tablet, and no matches make it 0.
            ChartView.WidthRequest = listOfAllMatches.Count() * (Device.Idiom == TargetIdiom.Tablet ? 70 : 40);

            // Entries are drawn in list order, so the newest match is the first point.
            ChartView.Chart = new LineChart
            {
                Entries = chartEntries,
                LineMode = LineMode.Straight,
                LineSize = 8,
                PointMode = PointMode.Circle,
                PointSize = 18,
                LabelTextSize = Device.Idiom == TargetIdiom.Tablet ? 42 : 30,
                LabelColor = SKColor.Parse("#333333"),
                Typeface = SKTypeface.FromFamilyName("Bold"),
                EnableYFadeOutGradient = true,
            };

            // Shows the no-matches text when the list is empty, and otherwise the caption
            // describing the newest-to-oldest order.
            FormLabel.Text = listOfAllMatches.Count == 0 ? "Brak meczy" : "Od najnowszych do najstarszych";



        }


        /// <summary>
        /// Bolds the first match filter label, resets the others, and calls SetTeamStatistics with
        /// its default empty filter.
        /// </summary>
        private void All_Tapped(object sender, EventArgs e)
        {
            ChangeFontsInTheMatchesNavigation("MainFontBold", "MainFont", "MainFont", "MainFont");
            SetTeamStatistics();
        }
    }
}
