/*
 * Drives the league tab, a league team's statistics page and the club's statistics page against
 * HTML served from a local LeagueSite. The pages describe one five-team league in two layouts (a
 * standings table followed by per-matchday result tables, or game articles with an optional
 * standings table and a separate table page). Each league test serves the pages, starts the app as
 * admin on a seed extended by three players, sets Constants.leagueUrl to one path on the site and
 * navigates to the league page. It then reads the standings, the matchday picker and the team
 * views through AppHost's Find, Run and Tap. LeaguePage.Matches and Constants are static, so each
 * test starts its own app and site.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DalnoLia.Controls;
using DalnoLia.Models;
using DalnoLia.Renderers;
using DalnoLia.Views;
using Firebase.Firestore;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace DalnoLia.Tests
{
    // A small website on 127.0.0.1 (a free port) that serves the given files by path.
    public sealed class LeagueSite : IDisposable
    {
        /// <summary>
        /// Serves requests until Dispose closes it.
        /// </summary>
        readonly HttpListener listener = new HttpListener();

        public LeagueSite(Dictionary<string, byte[]> files)
        {
            // Binding to port 0 lets the OS pick a free port; the probe is stopped at once so the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end with a slash.
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            // A background thread, so a site that is never disposed does not keep the test process
            // alive; it handles one request at a time.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        // Blocks until a request arrives; once Dispose closes the listener this
                        // throws, and the catch below ends the thread.
                        var context = listener.GetContext();
                        // Matched by path only; any path not in the dictionary, including the ones
                        // the not-found test uses, gets a 404 with an empty body.
                        if (files.TryGetValue(context.Request.Url.AbsolutePath, out var body))
                        {
                            context.Response.OutputStream.Write(body, 0, body.Length);
                        }
                        else
                        {
                            context.Response.StatusCode = 404;
                        }
                        // Closing the response sends it to the client.
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public string Url { get; }

        public void Dispose() => listener.Close();
    }

    // The league tab, a league team's statistics and the club's statistics page, from the app's start with the admin logged in.
    public class LeagueTests
    {
        // 90minut layout: four rows before the standings, a heading table then a results table per matchday.
        const string NinetyMinut = @"<html><body><table class=""main2""><tr><td>Klasa A</td></tr><tr><td></td></tr><tr><td></td></tr><tr><td>Drużyna</td></tr>
<tr><td>1.</td><td><a>MARATOŃCZYK BRZEŹNO</a></td><td>2</td><td><b>6</b></td><td>2</td><td>0</td><td>0</td><td>5-2</td></tr>
<tr><td>2.</td><td><a>Sokół Wrzeszcz</a></td><td>1</td><td><b>1</b></td><td>0</td><td>1</td><td>0</td><td>0-0</td></tr>
<tr><td>3.</td><td><a>Gryf Przymorze</a></td><td>1</td><td><b>1</b></td><td>0</td><td>1</td><td>0</td><td>2-2</td></tr>
<tr><td>4.</td><td><a>Orzeł Oliwa</a></td><td>2</td><td><b>1</b></td><td>0</td><td>1</td><td>1</td><td>3-4</td></tr>
<tr><td>5.</td><td><a>Fala Jelitkowo</a></td><td>2</td><td><b>1</b></td><td>0</td><td>1</td><td>1</td><td>1-3</td></tr></table>
<table class=""main""><tr><td><u>1. kolejka - 7-8 września</u></td></tr></table><table class=""main"">
<tr><td>Maratończyk Brzeźno</td><td>2-1</td><td>Orzeł Oliwa</td><td>7 września, 17:00</td></tr>
<tr><td>Sokół Wrzeszcz</td><td>0-0</td><td>Fala Jelitkowo</td><td>8 września, 11:00</td></tr></table>
<table class=""main""><tr><td><u>2. kolejka - 14-15 września</u></td></tr></table><table class=""main"">
<tr><td>Fala Jelitkowo</td><td>1-3</td><td>Maratończyk Brzeźno</td><td>14 września, 16:00</td></tr>
<tr><td>Orzeł Oliwa</td><td>2-2</td><td>Gryf Przymorze</td><td>15 września, 12:00</td></tr></table>
<table class=""main""><tr><td><u>3. kolejka - 21-22 września</u></td></tr></table><table class=""main"">
<tr><td>Maratończyk Brzeźno</td><td>-</td><td>Gryf Przymorze</td><td>21 września, 17:00</td></tr>
<tr><td>Sokół Wrzeszcz</td><td>-</td><td>Orzeł Oliwa</td><td></td></tr></table></body></html>";

        // laczynaspilka layout: the same league (or the given games) as articles; the standings table comes first unless left out.
        static string LaczyNasPilka(bool withTable, IEnumerable<(string, string, string, string, int)> games = null)
        {
            // Built in one string, so a test can leave out the standings table or supply its own
            // games.
            var page = new StringBuilder("<html><body>");
            if (withTable)
            {
                page.Append(@"<table class=""table-template table-ranking""><thead><tr><th>Lp.</th></tr></thead><tbody>");
                foreach (var row in Standings)
                {
                    // The team name goes in the fourth cell, followed by Standings columns one to
                    // six: matches, points, wins, draws, losses, goals.
                    page.Append($"<tr><td></td><td></td><td></td><td><strong>{row[0]}</strong></td><td>{row[1]}</td><td>{row[2]}</td><td>{row[3]}</td><td>{row[4]}</td><td>{row[5]}</td><td>{row[6]}</td></tr>");
                }
                page.Append("</tbody></table>");
            }
            // Each game is (day, host, score, guest, matchday); the default six games cover three
            // matchdays, and the third matchday's "-" scores mark unplayed games.
            foreach (var (day, host, score, guest, matchday) in games ?? new[] { ("07", "Maratończyk Brzeźno", "2:1", "Orzeł Oliwa", 1), ("08", "Sokół Wrzeszcz", "0:0", "Fala Jelitkowo", 1),
                ("14", "Fala Jelitkowo", "1:3", "Maratończyk Brzeźno", 2), ("15", "Orzeł Oliwa", "2:2", "Gryf Przymorze", 2), ("21", "Maratończyk Brzeźno", "-", "Gryf Przymorze", 3), ("22", "Sokół Wrzeszcz", "-", "Orzeł Oliwa", 3) })
            {
                // Every game shows the same month, year and 17:00 kick-off; the score uses a
                // colon, and the matchday number is taken from the round text.
                page.Append($@"<article class=""season__game grid""><div><span>{day}</span><span>09/2024</span><span>17:00</span></div><div><div></div><div><a>{host}</a><span>{score}</span><a>{guest}</a></div></div><div><div>Runda jesienna, {matchday}. kolejka</div></div></article>");
            }
            return page.Append("</body></html>").ToString();
        }

        /// <summary>
        /// Columns are name, matches, points, wins, draws, losses and goals; the first name is in
        /// capitals, and the standings tests expect it shown in normal case.
        /// </summary>
        static readonly string[][] Standings =
        {
            new[] { "MARATOŃCZYK BRZEŹNO", "2", "6", "2", "0", "0", "5-2" }, new[] { "Sokół Wrzeszcz", "1", "1", "0", "1", "0", "0-0" }, new[] { "Gryf Przymorze", "1", "1", "0", "1", "0", "2-2" },
            new[] { "Orzeł Oliwa", "2", "1", "0", "1", "1", "3-4" }, new[] { "Fala Jelitkowo", "2", "1", "0", "1", "1", "1-3" },
        };

        /// <summary>
        /// The separate table page, where the numbers sit in nested divs after the linked team
        /// name; Pages serves it under the rozgrywki-tabela path.
        /// </summary>
        static string LaczyNasPilkaTable()
        {
            var page = new StringBuilder(@"<html><body><table class=""table-template table-pro""><tbody>");
            foreach (var row in Standings)
            {
                page.Append($"<tr><td><a>{row[0]}</a></td><td><div><div>{row[1]}</div><div>{row[2]}</div><div>{row[3]}</div><div>{row[4]}</div><div>{row[5]}</div><div>{row[6]}</div></div></td></tr>");
            }
            return page.Append("</tbody></table></body></html>").ToString();
        }

        /// <summary>
        /// The 90minut path with no table and the unlisted paths are what the not-found test uses.
        /// </summary>
        static Dictionary<string, byte[]> Pages(bool withTable = true) => new Dictionary<string, byte[]>
        {
            ["/90minut/liga"] = Encoding.UTF8.GetBytes(NinetyMinut),
            ["/laczynaspilka/rozgrywki/klasa-a"] = Encoding.UTF8.GetBytes(LaczyNasPilka(withTable)),
            ["/laczynaspilka/rozgrywki-tabela/klasa-a"] = Encoding.UTF8.GetBytes(LaczyNasPilkaTable()),
            ["/90minut/bez-tabeli"] = Encoding.UTF8.GetBytes("<html><body><p>Brak tabeli</p></body></html>"),
        };

        // Both layouts with eleven matchdays, one game each: the club wins matchday n n-0.
        static Dictionary<string, byte[]> ElevenMatchdays()
        {
            // Cycles through the four teams other than the club: n = 1 gives Standings[2], n = 11
            // gives 11 % 4 = 3, so Standings[4].
            string Opponent(int n) => Standings[1 + n % 4][0];
            // Keeps the standings part of the page, everything before the first results table,
            // then appends the eleven matchdays.
            var ninety = new StringBuilder(NinetyMinut.Substring(0, NinetyMinut.IndexOf(@"<table class=""main"">")));
            for (int n = 1; n <= 11; n++)
            {
                ninety.Append($@"<table class=""main""><tr><td><u>{n}. kolejka - {n} września</u></td></tr></table><table class=""main""><tr><td>Maratończyk Brzeźno</td><td>{n}-0</td><td>{Opponent(n)}</td><td>{n} września, 17:00</td></tr></table>");
            }
            // The day is zero-padded with n:00, and the score is n:0 with the club at home.
            var games = Enumerable.Range(1, 11).Select(n => ($"{n:00}", "Maratończyk Brzeźno", $"{n}:0", Opponent(n), n));
            return new Dictionary<string, byte[]>
            {
                ["/90minut/liga"] = Encoding.UTF8.GetBytes(ninety.Append("</body></html>").ToString()),
                ["/laczynaspilka/rozgrywki/klasa-a"] = Encoding.UTF8.GetBytes(LaczyNasPilka(true, games)),
            };
        }

        // Three players with their season's numbers, beside the seed's coach.
        static string Seed()
        {
            // Parsed as JSON so players can be added under the season's club Players collection
            // before the seed is handed to the app.
            var seed = JObject.Parse(File.ReadAllText(AppHost.RepoFile("stubs", "Android", "firestore-seed.json")));
            var players = (JObject)seed["2024_2025"]["Maratończyk Brzeźno"]["__collections__"]["Players"];
            var coach = (JObject)players.Properties().First().Value;
            foreach (var (id, name, position, goals, assists, matches, minutes, yellow, red) in new[] { ("g1", "Piotr Bramka", "Goalkeeper", 0, 1, "m1§m2§m3§", 270, 0, 0), ("d1", "Adam Obrona", "Defender", 1, 0, "m1§m2§", 150, 2, 1), ("a1", "Kamil Napad", "Attacker", 4, 2, "m1§", 60, 1, 0) })
            {
                // DeepClone gives each new player its own copy, so the coach entry and the other
                // players are left unchanged.
                var player = (JObject)coach.DeepClone();
                player["id"] = id;
                player["name"] = name;
                player["position"] = position;
                player["numberOfGoals"] = goals;
                player["numberOfAssists"] = assists;
                // Each § ends one match ID, so the match lists count three, two and one matches.
                player["matchesList"] = matches;
                player["numberOfMinutes"] = minutes;
                player["numberOfYellowCards"] = yellow;
                player["numberOfRedCards"] = red;
                // Set to 0 so the seeded admin stays the only admin.
                player["isAdmin"] = 0;
                player["email"] = id + "@dalnolia.pl";
                players[id] = player;
            }
            return seed.ToString();
        }

        // The admin on the league tab, read from the given site address.
        static AppHost OpenLeague(LeagueSite site, string path)
        {
            var host = NewsTests.StartAsAdmin(Seed());
            // Set after the app starts and before navigating, so the league page loads from the
            // test site.
            Constants.leagueUrl = site.Url + path;
            // GoToAsync runs inside host.Run and is awaited there, so the page is loaded before
            // the type check.
            host.Run(async () => await Shell.Current.GoToAsync("//LeaguePage"));
            Assert.IsType<LeaguePage>(host.CurrentPage);
            return host;
        }

        static List<TeamScraped> Table(AppHost host)
        {
            var board = host.Find<ListView>("Leaderboard");
            // ItemsSource is read inside host.Run, on the app's side.
            return host.Run(() => board.ItemsSource.Cast<TeamScraped>().ToList());
        }

        static string[] Shown(AppHost host, string name, Func<View, string> text)
        {
            var list = host.Find<StackLayout>(name);
            return host.Run(() => list.Children.Select(text).ToArray());
        }

        // Taps the tab that holds the label.
        static void TapTab(AppHost host, string label)
        {
            var tab = host.Find<Label>(label);
            // The label sits inside the tab view, and the tap goes to that parent.
            host.Tap(host.Run(() => (View)tab.Parent));
        }

        /// <summary>
        /// Formats a match card as "Host H-G Guest"; unplayed games show goals of -1, so they read
        /// as "-1--1".
        /// </summary>
        static string Game(View card) => ((LeagueMatchCard)card).Match is var m ? $"{m.Host} {m.HostGoals}-{m.GuestGoals} {m.Guest}" : null;

        [Theory]
        [InlineData("/90minut/liga")]
        [InlineData("/laczynaspilka/rozgrywki/klasa-a")]
        public void League_tab_shows_the_standings_of_the_league_page_and_stores_teams_it_did_not_know(string path)
        {
            using (var site = new LeagueSite(Pages()))
            {
                var host = OpenLeague(site, path);
                var table = Table(host);
                // Both layouts must give the same rows: position, name, points, matches, wins,
                // draws, losses and goals.
                Assert.Equal(new[] { "1 Maratończyk Brzeźno 6 2 2 0 0 5-2", "2 Sokół Wrzeszcz 1 1 0 1 0 0-0", "3 Gryf Przymorze 1 1 0 1 0 2-2", "4 Orzeł Oliwa 1 2 0 1 1 3-4", "5 Fala Jelitkowo 1 2 0 1 1 1-3" },
                    table.Select(t => $"{t.Position} {t.Name} {t.Points} {t.NumberOfMatches} {t.Wins} {t.Draws} {t.Loses} {t.GoalDifference}"));
                Assert.Equal(new[] { "MainTeamLogo.png", "noImage.png", "nothing.png" }, table.Take(3).Select(t => t.Logo));
                Assert.True(host.Find<ListView>("Leaderboard").IsVisible);
                Assert.False(host.Find<ActivityIndicator>("Loading").IsVisible);
                // A team the app did not know is stored in LeagueTeams with the nothing.png logo,
                // and the next lines check its Firestore document by name.
                Assert.Equal("nothing.png", Constants.LeagueTeams["Gryf Przymorze"].Logo);
                var stored = host.Run(() => FirebaseFirestore.Instance.Collection("2024_2025").Document("LeagueTeams").Collection("LeagueTeams").Document("Gryf Przymorze").Get());
                Assert.Equal("Gryf Przymorze", ((DocumentSnapshot)stored.Result).Get("name").ToString());
            }
        }

        [Fact]
        public void Matchdays_picker_lists_the_matchdays_and_shows_the_chosen_ones_matches_and_pausing_teams()
        {
            using (var site = new LeagueSite(Pages()))
            {
                var host = OpenLeague(site, "/90minut/liga");
                TapTab(host, "ScheduleLabel");
                Assert.True(host.Find<ScrollView>("ScheduleView").IsVisible);
                var picker = host.Find<CustomPicker>("Matchdays");
                // The picker lists the three matchdays, with the third selected when the tab
                // opens.
                Assert.Equal(new[] { "1. kolejka", "2. kolejka", "3. kolejka" }, host.Run(() => picker.ItemsSource.Cast<string>().ToArray()));
                Assert.Equal("3. kolejka", host.Run(() => picker.SelectedItem));
                Assert.Equal(new[] { "Maratończyk Brzeźno -1--1 Gryf Przymorze", "Sokół Wrzeszcz -1--1 Orzeł Oliwa" }, Shown(host, "Schedule", Game));

                // Choosing index 0 shows the first matchday; four teams play in it, so the fifth
                // is listed as pausing.
                host.Run(() => picker.SelectedIndex = 0);
                Assert.Equal(new[] { "Maratończyk Brzeźno 2-1 Orzeł Oliwa", "Sokół Wrzeszcz 0-0 Fala Jelitkowo" }, Shown(host, "Schedule", Game));
                // Each pausing-team row is a StackLayout whose second child is the name label.
                Assert.Equal(new[] { "Gryf Przymorze" }, Shown(host, "PausedTeamsList", v => ((Label)((StackLayout)v).Children[1]).Text));
                Assert.True(host.Find<View>("PausedTeamsView").IsVisible);
                Assert.False(host.Find<View>("NoMatchesAnim").IsVisible);

                TapTab(host, "TableLabel");
                Assert.True(host.Find<ListView>("Leaderboard").IsVisible);
                Assert.False(host.Find<ScrollView>("ScheduleView").IsVisible);
            }
        }

        [Theory]
        [InlineData("/90minut/liga")]
        [InlineData("/laczynaspilka/rozgrywki/klasa-a")]
        public void Matchdays_picker_lists_two_digit_matchdays_with_their_own_games_once_also_after_a_season_switch(string path)
        {
            using (var site = new LeagueSite(ElevenMatchdays()))
            {
                var host = OpenLeague(site, path);
                // Picker order is expected to be numeric, with 10 and 11 after 9.
                var days = Enumerable.Range(1, 11).Select(n => n + ". kolejka").ToArray();
                TapTab(host, "ScheduleLabel");
                var picker = host.Find<CustomPicker>("Matchdays");
                Assert.Equal(days, host.Run(() => picker.ItemsSource.Cast<string>().ToArray()));
                // Index 10 is the eleventh matchday: 11-0 against Standings[4].
                host.Run(() => picker.SelectedIndex = 10);
                Assert.Equal(new[] { "Maratończyk Brzeźno 11-0 Fala Jelitkowo" }, Shown(host, "Schedule", Game));
                host.Run(() => picker.SelectedIndex = 0);
                Assert.Equal(new[] { "Maratończyk Brzeźno 1-0 Gryf Przymorze" }, Shown(host, "Schedule", Game));

                // Switching to the previous season and back, then revisiting the page, must not
                // repeat any matchday in the picker.
                host.Run(() => App.flyoutMenuViewModel.SeasonPicker.SelectedItem = "2023/2024");
                host.Run(() => App.flyoutMenuViewModel.SeasonPicker.SelectedItem = "2024/2025");
                host.Run(async () => await Shell.Current.GoToAsync("//LeaguePage"));
                TapTab(host, "ScheduleLabel");
                picker = host.Find<CustomPicker>("Matchdays");
                Assert.Equal(days, host.Run(() => picker.ItemsSource.Cast<string>().ToArray()));
            }
        }

        [Fact]
        public void Tapping_a_team_shows_its_wins_draws_losses_home_and_away_goals_chart_results_and_matches()
        {
            using (var site = new LeagueSite(Pages()))
            {
                var host = OpenLeague(site, "/laczynaspilka/rozgrywki/klasa-a");
                var board = host.Find<ListView>("Leaderboard");
                // Row 3 is the fourth team, which lost 2-1 away and drew 2-2 at home.
                host.Tap(host.Run(() => ((ViewCell)board.TemplatedItems[3]).View));
                Assert.IsType<LeagueTeamStatistics>(host.CurrentPage);
                string Text(string name) => host.Find<Label>(name).Text;
                Assert.Equal("Orzeł Oliwa", Text("TeamName"));
                Assert.Equal("Liczba meczy: 2", Text("NumberOfMatches"));
                // One draw and one loss in two matches give 0%, 50% and 50%.
                Assert.Equal(new[] { "0", "1", "1", "0%", "50%", "50%" }, new[] { "NumberOfWinsLabel", "NumberOfDrawsLabel", "NumberOfLosesLabel", "NumberOfWinsPercent", "NumberOfDrawsPercent", "NumberOfLosesPercent" }.Select(Text));
                Assert.Equal(new[] { "1", "1", "50%", "50%" }, new[] { "NumberOfMatchesAsAHostLabel", "NumberOfMatchesAsAGuestLabel", "NumberOfMatchesAsAHostLabelPercent", "NumberOfMatchesAsAGuestPercent" }.Select(Text));
                // Goals scored are 1 + 2 = 3 and goals lost are 2 + 2 = 4.
                Assert.Equal(("3", "4"), (Text("NumberOfGoalsScoredLabel"), Text("NumberOfGoalsLostLabel")));
                var chart = (Microcharts.LineChart)host.Find<Microcharts.Forms.ChartView>("ChartView").Chart;
                // One chart entry per played match, newest first, with the opponent's name and the
                // goals this team scored in it.
                Assert.Equal(new[] { "Gryf Przymorze 2", "Maratończyk Brzeźno 1" }, chart.Entries.Select(e => $"{e.Label} {e.Value}"));

                host.Tap("MatchesLabel");
                Assert.True(host.Find<View>("Matches").IsVisible);
                Assert.False(host.Find<View>("TeamStatisticsView").IsVisible);
                Assert.Equal(new[] { "Orzeł Oliwa 2-2 Gryf Przymorze", "Maratończyk Brzeźno 2-1 Orzeł Oliwa" }, Shown(host, "ResultsList", v => Game(((StackLayout)v).Children[1])));
                host.Tap("TeamMatchesLabel");
                Assert.True(host.Find<View>("TeamMatches").IsVisible);
                // The remaining match is the unplayed third-matchday game.
                Assert.Equal(new[] { "Sokół Wrzeszcz -1--1 Orzeł Oliwa" }, Shown(host, "MatchesList", v => Game(((StackLayout)v).Children[1])));
                Assert.False(host.Find<View>("NoMatchesAnim").IsVisible);
            }
        }

        [Fact]
        public void Statistics_page_shows_each_leaderboard_on_its_tab_and_a_player_tap_opens_his_details()
        {
            var host = NewsTests.StartAsAdmin(Seed());
            host.Run(() =>
            {
                // An away 2-0 win and a home 1-3 loss give the club 1 win, 2 + 1 = 3 goals scored
                // and 0 + 3 = 3 goals lost.
                Constants.TeamMatches.Add(new TeamMatchFirebase { ID = "w", Date = "2024.09.07 16:00", Host = "Orzeł Oliwa", Guest = Constants.MainTeamName, HostGoals = 0, GuestGoals = 2, MatchType = "Sparing" });
                Constants.TeamMatches.Add(new TeamMatchFirebase { ID = "l", Date = "2024.09.14 16:00", Host = Constants.MainTeamName, Guest = "Fala Jelitkowo", HostGoals = 1, GuestGoals = 3, MatchType = "Sparing" });
            });
            // The flyout's labels sit in a StackLayout inside a ScrollView inside the flyout
            // ContentView.
            var flyout = (StackLayout)((ScrollView)((ContentView)host.Flyout).Content).Content;
            host.Tap(host.Run(() => flyout.Children.OfType<Label>().First(l => l.Text == "Statystyki")));
            var page = Assert.IsType<StatisticsPage>(host.CurrentPage);
            var club = new[] { "NumberOfWinsLabel", "NumberOfGoalsScoredLabel", "NumberOfGoalsLostLabel" }.Select(n => host.Find<Label>(n)).ToList();
            Assert.Equal(new[] { "1", "3", "3" }, host.Run(() => club.Select(l => l.Text).ToArray()));
            host.Tap("IndividualStatisticsLabel");
            Assert.True(host.Find<View>("IndividualStatisticsView").IsVisible);
            Assert.False(host.Find<View>("TeamStatisticsView").IsVisible);
            // Each entry is place, player name and the value for the selected tab.
            string[] Board() => host.Run(() => page.Leaderboard.Select(c => $"{c.Place} {c.Player.Name} {c.Content}").ToArray());
            Assert.Equal(new[] { "1. Kamil Napad 4", "2. Adam Obrona 1", "3. Piotr Bramka 0" }, Board());
            host.Tap("Assists");
            Assert.Equal(new[] { "1. Kamil Napad 2", "2. Piotr Bramka 1", "3. Adam Obrona 0" }, Board());
            host.Tap("Matches");
            Assert.Equal(new[] { "1. Piotr Bramka 3", "2. Adam Obrona 2", "3. Kamil Napad 1" }, Board());
            host.Tap("Minutes");
            // Minutes carry a trailing apostrophe.
            Assert.Equal(new[] { "1. Piotr Bramka 270'", "2. Adam Obrona 150'", "3. Kamil Napad 60'" }, Board());
            host.Tap("YellowCards");
            Assert.Equal(new[] { "1. Adam Obrona 2", "2. Kamil Napad 1", "3. Piotr Bramka 0" }, Board());
            host.Tap("RedCards");
            Assert.Equal("1. Adam Obrona 1", Board()[0]);
            // The selected tab's label uses the bold font, and the others use the regular one.
            Assert.Equal("MainFontBold", host.Find<Label>("RedCards").FontFamily);
            Assert.Equal("MainFont", host.Find<Label>("Goals").FontFamily);

            var list = host.Run(() => NewsTests.Descendant<ListView>(page));
            // The red-card board is still selected, so its leader is the first row.
            var row = host.Run(() => (LeaderboardCellView)((ViewCell)list.TemplatedItems[0]).View);
            Assert.Equal("Adam Obrona", row.SingleCell.Player.Name);
            host.Tap(row);
            Assert.IsType<PlayerDetailsPage>(host.CurrentPage);
            // The details page's Name label shows the first name.
            Assert.Equal("Adam", host.Find<Label>("Name").Text);
        }

        [Fact]
        public void Laczynaspilka_standings_come_from_the_table_page_when_the_fixtures_page_has_none()
        {
            using (var site = new LeagueSite(Pages(withTable: false)))
            {
                var host = OpenLeague(site, "/laczynaspilka/rozgrywki/klasa-a");
                // With no table on the fixtures page, the standings come from the table page and
                // the matchdays still come from the fixtures page.
                Assert.Equal(new[] { "Maratończyk Brzeźno", "Sokół Wrzeszcz", "Gryf Przymorze", "Orzeł Oliwa", "Fala Jelitkowo" }, Table(host).Select(t => t.Name));
                Assert.Equal(new[] { "1", "2" }, Table(host).Take(2).Select(t => t.Position));
                Assert.Equal(3, LeaguePage.Matches.Count);
            }
        }

        [Theory]
        [InlineData("/inna-strona/liga")]
        [InlineData("/90minut/bez-tabeli")]
        [InlineData("/90minut/brak-strony")]
        public void A_league_address_the_app_cannot_read_hides_the_tabs_and_shows_the_not_found_animation(string path)
        {
            using (var site = new LeagueSite(Pages()))
            {
                // The three paths cover a path outside both layouts, a page with no table, and a
                // page the site answers with 404.
                var host = OpenLeague(site, path);
                Assert.Null(host.Find<ListView>("Leaderboard").ItemsSource);
                Assert.False(host.Find<ActivityIndicator>("Loading").IsVisible);
                // The tab switcher is hidden by zero opacity, and the schedule view stays visible
                // to show the not-found animation.
                Assert.Equal(0, host.Find<View>("TopSwitcher").Opacity);
                Assert.True(host.Find<ScrollView>("ScheduleView").IsVisible);
                Assert.True(host.Find<View>("NoMatchesAnim").IsVisible);
                Assert.False(host.Find<View>("PausedTeamsView").IsVisible);
            }
        }
    }
}
