using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Timers;
using DalnoLia.Models;
using Microcharts;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace DalnoLia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StatisticsPage : ContentPage
	{
        public ObservableCollection<LeaderboardCell> Leaderboard { get; set; }
        public StatisticsPage ()
        {
            InitializeComponent ();
            // Leaderboard is created after InitializeComponent and before CreateLeaderboard fills
            // it. CreateLeaderboard clears it first, so calling it again does not duplicate rows.
            Leaderboard = new ObservableCollection<LeaderboardCell>();
            CreateTeamStatistics();
            CreateLeaderboard();
        }

        private void CreateTeamStatistics()
        {
            float matches = 0;
            float matchesAsAHost = 0;
            float matchesAsAGuest = 0;
            float wins = 0;
            float draws = 0;
            float loses = 0;
            float goalsScored = 0;
            float goalsLost = 0;
            foreach (var match in Match.LastMatches)
            {
               
                if (match.Type == "Liga")
                {
                    matches++;
                    if (Team.TeamName == match.TeamA)
                    {
                        matchesAsAHost++;
                        // Only dated past games with Hit set add goals and results, but every
                        // league game counts in matches. A date not in dd.MM.yyyy form makes
                        // ParseExact throw and the page fails to build.
                        if ((DateTime.ParseExact(match.MatchDate, "dd.MM.yyyy", null) < DateTime.Now && match.Hit))
                        { goalsScored += match.HInt; goalsLost += match.AInt;
                            if (match.HInt > match.AInt) wins++;
                            if (match.HInt == match.AInt) draws++;
                            if (match.HInt < match.AInt) loses++;
                        }
                    }
                    // This is a separate if, not else if, so a game whose TeamA and TeamB both
                    // equal TeamName counts here as well.
                    if (Team.TeamName == match.TeamB)
                    {
                        matchesAsAGuest++;
                        if ((DateTime.ParseExact(match.MatchDate, "dd.MM.yyyy", null) < DateTime.Now && match.Hit))
                        { goalsScored += match.AInt; goalsLost += match.HInt;
                            if (match.AInt > match.HInt) wins++;
                            if (match.AInt == match.HInt) draws++;
                            if (match.AInt < match.HInt) loses++;
                        }
                    }
                }
            }

            
            teamStatistics teamStats = new teamStatistics(TeamStatisticsView);

            teamStats.labelOfEveryElement[0].Text = matches + "";
            // colorForGrade parses the label text, so it must run only after the text has been
            // set.
            teamStats.colorForGrade(teamStats.labelOfEveryElement[0]);
            
            // With no league games, matches is 0 and 0/0 is NaN, so the ring is set to 0. Example:
            // 7 home games out of 12 gives 0.5833.
            NumberOfMatchesAsAHostProgress.Progress = float.IsNaN(matchesAsAHost / matches)? 0:matchesAsAHost / matches;
            teamStats.createAnimation(NumberOfMatchesAsAHostProgress, matchesAsAHost / matches);
            // Rounded to two places and turned into a percentage, so 7 of 12 shows "58.33". The
            // NaN case shows "0", and the next line appends "%".
            teamStats.labelOfEveryElement[1].Text = double.IsNaN(Math.Round((matchesAsAHost / matches) * 100f, 2)) ? "0" : Math.Round((matchesAsAHost / matches) * 100f, 2) + "";
            teamStats.labelOfEveryElement[1].Text += "%";
            teamStats.colorForGrade(teamStats.labelOfEveryElement[1]);
            
            NumberOfMatchesAsAGuestProgress.Progress = float.IsNaN(matchesAsAGuest / matches) ? 0 : matchesAsAGuest / matches;
            teamStats.createAnimation(NumberOfMatchesAsAGuestProgress, matchesAsAGuest / matches);
            teamStats.labelOfEveryElement[2].Text = double.IsNaN(Math.Round((matchesAsAGuest / matches) * 100f, 2)) ? "0" : Math.Round((matchesAsAGuest / matches) * 100f, 2) + "";
            teamStats.labelOfEveryElement[2].Text += "%";
            teamStats.colorForGrade(teamStats.labelOfEveryElement[2]);
            
            NumberOfWinsProgress.Progress = float.IsNaN(wins/ matches) ? 0 : wins / matches;
            teamStats.createAnimation(NumberOfWinsProgress, wins / matches);
            teamStats.labelOfEveryElement[3].Text = double.IsNaN(Math.Round((wins / matches) * 100f, 2)) ? "0" : Math.Round((wins / matches) * 100f, 2) + "";
            teamStats.labelOfEveryElement[3].Text += "%";
            teamStats.colorForGrade(teamStats.labelOfEveryElement[3]);
            
            NumberOfDrawsProgress.Progress = float.IsNaN(draws / matches) ? 0 : draws / matches;
            teamStats.createAnimation(NumberOfDrawsProgress, draws / matches);
            teamStats.labelOfEveryElement[4].Text = double.IsNaN(Math.Round((draws / matches) * 100f, 2)) ? "0" : Math.Round((draws / matches) * 100f, 2) + "";
            teamStats.labelOfEveryElement[4].Text += "%";
            teamStats.colorForGrade(teamStats.labelOfEveryElement[4]);
            
            NumberOfLosesProgress.Progress = float.IsNaN(loses / matches) ? 0 : loses / matches;
            teamStats.createAnimation(NumberOfLosesProgress, loses / matches);
            teamStats.labelOfEveryElement[5].Text = double.IsNaN(Math.Round((loses / matches) * 100f, 2)) ? "0" : Math.Round((loses / matches) * 100f, 2) + "";
            teamStats.labelOfEveryElement[5].Text += "%";
            teamStats.colorForGrade(teamStats.labelOfEveryElement[5]);

            

            teamStats.labelOfEveryElement[6].Text = goalsScored + "";
            teamStats.colorForGrade(teamStats.labelOfEveryElement[6]);

            teamStats.labelOfEveryElement[7].Text = goalsLost + "";
            teamStats.colorForGrade(teamStats.labelOfEveryElement[7]);

            List<Microcharts.Entry> forms = new List<Microcharts.Entry>();
            float rating;

            // This adds one chart point per league game involving the team, in the order of
            // Match.LastMatches. A win is 3 and a draw is 1. A loss, or a game not yet played or
            // without Hit, stays 0.
            foreach (var match in Match.LastMatches)
            {
                rating = 0;
                if (match.Type == "Liga")
                    if (Team.TeamName == match.TeamA)
                    {
                        if ((DateTime.ParseExact(match.MatchDate, "dd.MM.yyyy", null) < DateTime.Now && match.Hit))
                            if (match.HInt > match.AInt) rating = 3f;
                            else if (match.HInt == match.AInt) rating = 1f;
                            else if (match.HInt < match.AInt) rating = 0f;
                        // Only wins are green. Draws, losses and unplayed games are all red.
                        if (rating == 3f)
                            forms.Add(new Microcharts.Entry(rating) { Color = SKColor.Parse("#00875A") });
                        else
                            forms.Add(new Microcharts.Entry(rating) { Color = SKColor.Parse("#FF0000") });
                    }
                    else if (Team.TeamName == match.TeamB)
                    {
                        if ((DateTime.ParseExact(match.MatchDate, "dd.MM.yyyy", null) < DateTime.Now && match.Hit))
                            if (match.AInt > match.HInt) rating = 3f;
                            else if (match.AInt == match.HInt) rating = 1f;
                            else if (match.AInt < match.HInt) rating = 0f;
                        if (rating == 3f)
                            forms.Add(new Microcharts.Entry(rating) { Color = SKColor.Parse("#00875A") });
                        else
                            forms.Add(new Microcharts.Entry(rating) { Color = SKColor.Parse("#FF0000") });
                    }
            }

            LineChart draw = new LineChart();
            draw.Entries = forms;
            draw.PointMode = PointMode.None;
            draw.LineMode = LineMode.Straight;
            draw.IsAnimated = true;
            draw.LineSize = 8;
            draw.BackgroundColor = SKColor.Parse("#FFFFFF");
            ChartView.Chart = draw;

        }
        private void CreateLeaderboard()
        {
            Leaderboard.Clear();
            // The ranking keeps the order of Player.Players, and nothing here sorts it.
            foreach (var player in Player.Players)
            {
                Leaderboard.Add(new LeaderboardCell
                {
                    Name = player.Name,
                    Surname = player.Surname,
                    Number = player.Number,
                    PictureSource = player.PictureSource,
                    Goals = player.Goals.ToString(),
                    Assists = player.Assists.ToString(),
                    Matches = player.Matches.ToString(),
                    Minutes = player.Minutes.ToString(),
                    YellowCards = player.YellowCards.ToString(),
                    RedCards = player.RedCards.ToString(),
                });
            }

            
            individualStatistics individualStats = new individualStatistics(IndividualStatisticsView);
            // The summary shows the first entry. An empty Player.Players makes Leaderboard[0]
            // throw ArgumentOutOfRangeException.
            individualStats.labelOfEveryElement[0].Text = Leaderboard[0].Goals;
            individualStats.labelOfEveryElement[1].Text = Leaderboard[0].Assists;
            individualStats.labelOfEveryElement[2].Text = Leaderboard[0].Matches;
            individualStats.labelOfEveryElement[3].Text = Leaderboard[0].Minutes;
            individualStats.labelOfEveryElement[4].Text = Leaderboard[0].YellowCards;
            individualStats.labelOfEveryElement[5].Text = Leaderboard[0].RedCards;
        }
        
        class teamStatistics
        {
            public Label[] labelOfEveryElement=new Label[8];
            /// <summary>
            /// This maps the cell at grid row r, column 0, for rows 1 to 8, to index r-1, so
            /// indexes 0 to 7 follow row order. A non-Label in those cells makes the cast throw. An
            /// empty cell leaves its slot null.
            /// </summary>
            public teamStatistics(Grid TeamStatisticsView)
            {
                foreach (var cell in TeamStatisticsView.Children)
                    if (Grid.GetRow(cell) == 1 && Grid.GetColumn(cell) == 0 ||Grid.GetRow(cell) == 2 && Grid.GetColumn(cell) == 0
                        || Grid.GetRow(cell) == 3 && Grid.GetColumn(cell) == 0|| Grid.GetRow(cell) == 4 && Grid.GetColumn(cell) == 0
                        || Grid.GetRow(cell) == 5 && Grid.GetColumn(cell) == 0 || Grid.GetRow(cell) == 6 && Grid.GetColumn(cell) == 0
                        || Grid.GetRow(cell) == 7 && Grid.GetColumn(cell) == 0 || Grid.GetRow(cell) == 8 && Grid.GetColumn(cell) == 0)
                        labelOfEveryElement[Grid.GetRow(cell)-1] = (Label)cell;
            }
            public void createAnimation(ProgressBar progressBar, float number)
            {
                // Progress is reset to 0 first, so the ring always animates from empty to the
                // target over 1250 ms.
                progressBar.Progress = 0;
                progressBar.ProgressTo(number, 1250, Easing.SinInOut);
            }
            public void colorForGrade(Label label)
            {
                // TrimEnd removes the "%" suffix before parsing. float.Parse uses the current
                // culture, so "58.33" can fail or be misread where the decimal separator is a
                // comma. Text that is not a number throws.
                float grade = float.Parse(label.Text.TrimEnd('%'));
                // A zero value stays plain black and bold. Any other value also starts black and
                // then runs the grey pulse.
                if (grade == 0)
                {
                    label.TextColor = Color.Black;
                    label.FontAttributes = FontAttributes.Bold;
                }
                else
                {
                    label.TextColor = Color.Black;
                    label.FontAttributes = FontAttributes.Bold;
                    ColorAnimation(label, Color.ForestGreen);
                }
            }

            void ColorAnimation(Label label, Color color)
            {
                // Both animations drive the same grey from 200 to 255 over 2505 ms, in 16 ms
                // steps. The two different handles keep one Commit from cancelling the other.
                var WhiteToBlack = new Animation(v => label.TextColor = Color.FromRgb((int)v, (int)v, (int)v), 200, 255);
                WhiteToBlack.Commit(label, "ColorAnimationBlack", 16, 2505, Easing.Linear);
                var BlackToWhite = new Animation(v => label.TextColor = Color.FromRgb((int)v, (int)v, (int)v), 200, 255);
                BlackToWhite.Commit(label, "ColorAnimationWhite", 16, 2505, Easing.Linear, (v, c) => label.FadeTo(1, 0));
            }
        }
        class individualStatistics
        {
            public Label[] labelOfEveryElement = new Label[6];
            /// <summary>
            /// The fill order is column 1 of rows 0 to 4, then column 0 of row 4, so indexes 0 to 5
            /// match the order used in CreateLeaderboard. j grows with every matching cell. A
            /// second view in any of these cells pushes j past 5 and throws
            /// IndexOutOfRangeException.
            /// </summary>
            public individualStatistics(Grid IndividualStatisticsView)
            {
                int j = 0;
                for (int i = 0; i < 5; i++)
                {
                    foreach (var cell in IndividualStatisticsView.Children)
                    {
                        if (Grid.GetRow(cell) == i && Grid.GetColumn(cell) == 1)
                        { labelOfEveryElement[j] = (Label)cell; j++; }
                    }
                    if (i == 4)
                    {
                        foreach (var cell in IndividualStatisticsView.Children)
                        {
                            if (Grid.GetRow(cell) == i && Grid.GetColumn(cell) == 0)
                            { labelOfEveryElement[j] = (Label)cell; j++; }
                        }
                    }
                }
            }
        }
    }
}
