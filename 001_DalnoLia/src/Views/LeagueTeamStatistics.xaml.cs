/*
 * Builds a league team's statistics page from the matches stored for that team in
 * Constants.LeagueTeams. A match with -1 for either side's goals counts as unplayed; the rest are
 * results. The constructor fills everything in one pass through SetTeamStatistics: the results and
 * upcoming-match lists, the win/draw/loss and home/away counts with percentages, goal totals, and
 * a line chart of form. The four tap handlers then switch between the statistics and matches tabs,
 * and between the results and fixtures sub-lists. The counts are computed once and only read
 * afterwards.
 */
using DalnoLia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microcharts;
using Microcharts.Forms;
using SkiaSharp;


namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeagueTeamStatistics : ContentPage
    {
        /// <summary>
        /// Counts over played matches only, filled by SetTeamStatistics; NoLoses is derived rather
        /// than counted.
        /// </summary>
        int NoMatches;
        int NoWins;
        int NoDraws;
        int NoLoses;

        int NoMatchesAsAHost;
        int NoMatchesAsAGuest;

        int NoOfGoalsScored;
        int NoOfGoalsLost;

        /// <summary>
        /// Empty-list flags read by the sub-tab handlers to decide whether the shared NoMatchesAnim
        /// placeholder is shown.
        /// </summary>
        bool noMatches;
        bool noResults;

        public LeagueTeamStatistics(string team)
        {
            InitializeComponent();

            // These converters keep the previously seen month in static fields, so they are
            // cleared before any list is bound. Otherwise the first item's month could be compared
            // against whatever an earlier page left behind.
            Converters.MatchesMonthsVisibilityLeagueMatches.previousMonth = "";
            Converters.MatchesMonthsVisibilityLeagueResults.previousMonth = "";
            SetTeamStatistics(team);

            // Set after SetTeamStatistics, so bindings see the already-filled state.
            this.BindingContext = this;
        }


        void SetTeamStatistics(string team)
        {
            this.TeamName.Text = team;

            this.TeamImage.Source = Constants.LeagueTeams[team].Logo;

            var storedMatches = Constants.LeagueTeams[team].matches;

            // Played matches are shown in reverse of their stored order.
            var teamMatches = storedMatches.Where(x => x.HostGoals != -1 && x.GuestGoals != -1).Reverse().ToList();

            // The placeholder starts tied to the results list, matching the sub-tab visible when
            // the page opens.
            noResults = teamMatches.Count == 0 ? true : false;
            this.NoMatchesAnim.IsVisible = noResults;
            BindableLayout.SetItemsSource(this.ResultsList, teamMatches);



            // A match is unplayed if either score is still -1, the exact complement of the played
            // filter above.
            var unplayedMatches = storedMatches.Where(x => x.HostGoals == -1 || x.GuestGoals == -1).ToList();

            noMatches = unplayedMatches.Count == 0 ? true : false;
            BindableLayout.SetItemsSource(this.MatchesList, unplayedMatches);




            // Rebuilt without Reverse, although order doesn't affect the counts that follow.
            teamMatches = storedMatches.Where(x => x.HostGoals != -1 && x.GuestGoals != -1).ToList();
            NoMatches = teamMatches.Count();

            // A win is the team's own side scoring more, whichever side it played on.
            NoWins = teamMatches.Where(x => (x.Guest == team && x.GuestGoals > x.HostGoals) || (x.Host == team && x.HostGoals > x.GuestGoals)).Count();
            // Draws need no team check, because equal goals is a draw for both sides.
            NoDraws = teamMatches.Where(x => x.HostGoals == x.GuestGoals).Count();
            // Losses are whatever is neither a win nor a draw. For example, 10 played with 4 wins
            // and 3 draws gives 3 losses.
            NoLoses = NoMatches - NoWins - NoDraws;

            NoMatchesAsAHost = teamMatches.Where(x => x.Host == team).Count();
            NoMatchesAsAGuest = teamMatches.Where(x => x.Guest == team).Count();

            NoOfGoalsScored = teamMatches.Where(x => x.Guest == team).Sum(y => y.GuestGoals) + teamMatches.Where(x => x.Host == team).Sum(y => y.HostGoals);
            // Goals conceded are the opponent's goals. GuestGoals is summed where the team wasn't
            // the guest, and HostGoals where it wasn't the host.
            NoOfGoalsLost = teamMatches.Where(x => x.Guest != team).Sum(y => y.GuestGoals) + teamMatches.Where(x => x.Host != team).Sum(y => y.HostGoals);

            this.NumberOfMatches.Text = "Liczba meczy: " + NoMatches.ToString();

            this.NumberOfWinsLabel.Text = NoWins.ToString();
            this.NumberOfDrawsLabel.Text = NoDraws.ToString();
            this.NumberOfLosesLabel.Text = NoLoses.ToString();

            this.NumberOfMatchesAsAHostLabel.Text = NoMatchesAsAHost.ToString();
            this.NumberOfMatchesAsAGuestLabel.Text = NoMatchesAsAGuest.ToString();

            // With no played matches every percentage would divide by zero, so dashes and empty
            // progress are shown instead.
            if (this.NoMatches == 0)
            {
                this.NumberOfWinsPercent.Text = "-";
                this.NumberOfWinsProgress.Progress = 0;

                this.NumberOfDrawsPercent.Text = "-";
                this.NumberOfDrawsProgress.Progress = 0;

                this.NumberOfLosesPercent.Text = "-";
                this.NumberOfLosesProgress.Progress = 0;


                this.NumberOfMatchesAsAGuestPercent.Text = "-";
                this.NumberOfMatchesAsAGuestProgress.Progress = 0;

                this.NumberOfMatchesAsAHostLabelPercent.Text = "-";
                this.NumberOfMatchesAsAHostProgress.Progress = 0;
            }
            else
            {
                // Percentages are truncated toward zero by the int cast.
                int winsPercent = (int)((float)this.NoWins / (float)this.NoMatches * 100);
                int drawsPercent = (int)((float)this.NoDraws / (float)this.NoMatches * 100);
                // Losses take the remainder so the three shares always sum to 100. For 3 matches
                // with 1 win and 1 draw: 33, 33, 34.
                int losesPercent = 100 - winsPercent - drawsPercent;

                int noMatchesAsAHostPercent = (int)((float)this.NoMatchesAsAHost / (float)this.NoMatches * 100);
                // Away share is likewise the remainder of the home share. For 3 matches with 2 at
                // home: 66 and 34.
                int noMatchesAsAGuestPercent = 100 - noMatchesAsAHostPercent;

                this.NumberOfWinsPercent.Text = winsPercent.ToString() + "%";
                this.NumberOfWinsProgress.Progress = winsPercent;

                this.NumberOfDrawsPercent.Text = drawsPercent.ToString() + "%";
                this.NumberOfDrawsProgress.Progress = drawsPercent;

                this.NumberOfLosesPercent.Text = losesPercent.ToString() + "%";
                this.NumberOfLosesProgress.Progress = losesPercent;

                this.NumberOfMatchesAsAHostLabelPercent.Text = noMatchesAsAHostPercent.ToString() + "%";
                this.NumberOfMatchesAsAHostProgress.Progress = noMatchesAsAHostPercent;

                this.NumberOfMatchesAsAGuestPercent.Text = noMatchesAsAGuestPercent.ToString() + "%";
                this.NumberOfMatchesAsAGuestProgress.Progress = noMatchesAsAGuestPercent;
            }

            this.NumberOfGoalsScoredLabel.Text = NoOfGoalsScored.ToString();
            this.NumberOfGoalsLostLabel.Text = NoOfGoalsLost.ToString();

            var activityValues = new List<ChartEntry>();
            // The chart uses only played matches, newest OrderDate first, independent of the list
            // order above.
            var teamMatchesChart = new List<MatchFirebase>(storedMatches
                                                    .OrderByDescending(x => x.OrderDate)
                                                    .Where(x => x.GuestGoals != -1 && x.HostGoals != -1));

            foreach(var match in teamMatchesChart)
            {
                string color = "";
                int value;

                // Each result becomes a point from the team's point of view: win 3 (green), draw 2
                // (yellow), loss 1 (red). The line therefore rises and falls with form rather than
                // with goal counts.
                if(match.Host == team)
                {
                    if (match.HostGoals > match.GuestGoals)
                    {
                        color = "#74B72E";
                        value = 3;
                    }
                    else if(match.HostGoals < match.GuestGoals)
                    {
                        color = "#D0312D";
                        value = 1;
                    }
                    else
                    {
                        color = "#F9E076";
                        value = 2;
                    }
                }
                else
                {
                    if (match.GuestGoals > match.HostGoals)
                    {
                        color = "#74B72E";
                        value = 3;
                    }
                    else if (match.GuestGoals < match.HostGoals)
                    {
                        color = "#D0312D";
                        value = 1;
                    }
                    else
                    {
                        color = "#F9E076";
                        value = 2;
                    }
                }

                // The label is the opponent's name; ValueLabel is a single space so no number is
                // drawn beside the point.
                activityValues.Add(new ChartEntry(value)
                {
                    Label = match.Host == team ? match.Guest : match.Host,
                    ValueLabelColor = SKColor.Parse("#333333"),
                    Color = SKColor.Parse(color),
                    TextColor = SKColor.Parse("#333333"),
                    ValueLabel = " "
                });
            }

            // Width grows with match count so the chart can scroll horizontally instead of
            // squeezing points. For 12 matches: 480 on a phone, 840 on a tablet.
            this.ChartView.WidthRequest = teamMatchesChart.Count() * (Device.Idiom == TargetIdiom.Tablet ? 70 : 40);

            // Label text size and per-point width both scale up on tablets.
            this.ChartView.Chart = new LineChart
            {
                Entries = activityValues,
                LineMode = LineMode.Straight,
                LineSize = 8,
                PointMode = PointMode.Circle,
                PointSize = 18,
                LabelTextSize = (Device.Idiom == TargetIdiom.Tablet ? 42 : 30),
                LabelColor = SKColor.Parse("#333333"),
                Typeface = SKTypeface.FromFamilyName("Bold"),
                EnableYFadeOutGradient = true
            };
        }

        /// <summary>
        /// Switches to the statistics tab: its underline box becomes opaque and its label bold,
        /// while the matches tab is dimmed and hidden.
        /// </summary>
        private void TeamStatistics_Tapped(object sender, EventArgs e)
        {
            this.TeamStatisticsBoxView.Opacity = 1.0;
            this.TeamStatisticsLabel.FontFamily = "MainFontBold";

            this.MatchesBoxView.Opacity = 0.0;
            this.MatchesLabel.FontFamily = "MainFont";

            this.Matches.IsVisible = false;
            this.TeamStatisticsView.IsVisible = true;
        }

        /// <summary>
        /// Mirror of TeamStatistics_Tapped for the matches tab.
        /// </summary>
        private void Matches_Tapped(object sender, EventArgs e)
        {
            this.TeamStatisticsBoxView.Opacity = 0.0;
            this.TeamStatisticsLabel.FontFamily = "MainFont";

            this.MatchesBoxView.Opacity = 1.0;
            this.MatchesLabel.FontFamily = "MainFontBold";

            this.TeamStatisticsView.IsVisible = false;
            this.Matches.IsVisible = true;
        }

        /// <summary>
        /// Shows the upcoming-fixtures sub-list. The placeholder is shared with the results list,
        /// so its visibility is reset from noMatches here.
        /// </summary>
        private void TeamMatchesLabel_Tapped(object sender, EventArgs e)
        {
            this.TeamMatchesLabel.FontFamily = "MainFontBold";
            this.TeamResultsLabel.FontFamily = "MainFont";

            this.TeamResults.IsVisible = false;
            this.TeamMatches.IsVisible = true;

            this.NoMatchesAnim.IsVisible = noMatches;
        }

        /// <summary>
        /// Shows the results sub-list and ties the shared placeholder back to noResults.
        /// </summary>
        private void TeamResultsLabel_Tapped(object sender, EventArgs e)
        {
            this.TeamMatchesLabel.FontFamily = "MainFont";
            this.TeamResultsLabel.FontFamily = "MainFontBold";

            this.TeamMatches.IsVisible = false;
            this.TeamResults.IsVisible = true;

            this.NoMatchesAnim.IsVisible = noResults;
        }
    }
}
