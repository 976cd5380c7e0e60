/*
 * Loads a league's table and fixtures by scraping one of two football web sites the first time the
 * page appears. It then lets the user switch between a leaderboard and a schedule grouped by
 * matchday. OnAppearing runs InitialSetup, which retries the scraper chosen by URL. The scraper
 * refills the shared teamsInLeaderboards, Matches and matchdays collections, sets
 * TheLatestMatchday and appends each match to both teams' entries in Constants.LeagueTeams.
 * CheckForErrors then shows either the table or the no-matches state. The first Schedule tap after
 * each load fills the matchday picker through SettingTheMatchdays. SetSelectedMatchday then binds
 * that matchday's matches and the teams that have no match in it.
 */
using DalnoLia.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using HtmlAgilityPack;
using DalnoLia.Dependencies;
using Plugin.ImageResizer;
using Firebase.Database;
using Firebase.Database.Query;
using Microcharts;
using SkiaSharp;
using Xamarin.Essentials;
using DalnoLia.Renderers;
using Xamarin.Forms.Xaml;
using System.Reactive.Subjects;
using System.Reactive.Linq;

namespace DalnoLia.Views
{
    public partial class LeaguePage : ContentPage
    {
        /// <summary>
        /// False until the matchday picker has been filled from the current data; InitialSetup
        /// clears it so the next Schedule tap rebuilds the picker.
        /// </summary>
        private bool LeagueViewScheduleAlreadyOpened;
        /// <summary>
        /// Leaderboard rows in page order; outside NotAutoLeague mode they are also the team list
        /// from which the teams without a match are taken.
        /// </summary>
        private List<TeamScraped> teamsInLeaderboards = new List<TeamScraped>();
        /// <summary>
        /// Matchday keys in the order first seen while scraping; each is also a key of Matches and
        /// they are the picker's items.
        /// </summary>
        private List<string> matchdays = new List<string>(); 
        /// <summary>
        /// Last matchday bound by SetSelectedMatchday, which does nothing when asked for the same
        /// one again.
        /// </summary>
        private string previousMathchday = "";
        private bool _canEditMatch;
        public Command EditMatchComamnd { get; set; }
        public Command AddMatchComamnd { get; set; }
        public Command OpenLeagueStatisticsCommand { get; set; }

        /// <summary>
        /// Raises OnPropertyChanged because the page is its own BindingContext, so bindings to this
        /// flag refresh when it changes.
        /// </summary>
        public bool CanEditMatch
        {
            get => _canEditMatch;
            set
            {
                _canEditMatch = value;
                OnPropertyChanged(nameof(CanEditMatch));
            }
        }
        public LeaguePage()
        {
            InitializeComponent();
            BindableLayout.SetItemTemplate(Schedule, CreateMatchTemplate());
            BindableLayout.SetItemTemplate(PausedTeamsList, CreateTeamLogoTemplate());
            // Runs before BindingContext is assigned because the command properties raise no
            // change notification, so bindings read them only once, when the context is set.
            Commands();
            BindingContext = this;
        }

        protected override async void OnAppearing()
        {
       
            // pageWasOpened limits scraping to the first appearance; later appearances, such as
            // returning from the statistics modal, keep the loaded data.
            if (!pageWasOpened)
            {
                pageWasOpened = true;
                await InitialSetup();
            }
        }
        private void Commands()
        {
            // The binding parameter is cast to string and passed to the statistics page; the modal
            // push is animated everywhere except on Android.
            OpenLeagueStatisticsCommand = new Command(async (parametr) => await Navigation.PushModalAsync(new LeagueTeamStatistics((string)parametr), !App.isAndroid));
        }

        /// <summary>
        /// Tries up to four times and stops at the first attempt that yields a non-null table. Only
        /// the laczynaspilka scraper returns null on failure; a 90minut attempt that throws counts as
        /// failed here. A URL matching neither site, or a failure on every pass, leaves ItemsSource
        /// null after all four passes, which shows the no-matches state.
        /// </summary>
        public async Task InitialSetup()
        {
            Leaderboard.IsVisible = false;
            Loading.IsVisible = true;
            // Clearing the source first means the null check inside the loop sees only a result
            // produced by this call.
            Leaderboard.ItemsSource = null;
            for (int i = 0; i < 4; i++)
            {
                // The site is chosen on each pass by a substring of the league URL.
                if (Constants.leagueUrl.Contains("90minut"))
                {
                    try
                    {
                        // An exception from this scraper is swallowed, so ItemsSource stays null
                        // and the next pass retries.
                        Leaderboard.ItemsSource = await ScrapDataFrom90Minut();
                    }
                    catch
                    {

                    }
                }
                else if (Constants.leagueUrl.Contains("laczynaspilka"))
                    Leaderboard.ItemsSource = await ScrapDataFromLaczyNasPilka();
                if (Leaderboard.ItemsSource != null)
                    break;
            }
            // Decides between table view and the no-matches state from whether any pass produced a
            // table.
            await CheckForErrors();
            LeagueViewScheduleAlreadyOpened = false;
            Loading.IsVisible = false;
        }
        private async Task CheckForErrors()
        {
            // An empty list still counts as success here, so a page whose rows all failed to parse
            // shows an empty table rather than the no-matches state.
            if (Leaderboard.ItemsSource != null)
            {
                await ChangeToTableView();
                TopSwitcher.Opacity = SelectMatchday.Opacity = 1;
            }
            else
            {
                // Without data, the tab switcher and matchday picker are faded out and the
                // schedule area is shown holding only the no-matches animation.
                TopSwitcher.Opacity = SelectMatchday.Opacity= 0;
                ScheduleView.IsVisible = true;
                SetNoMatchesAnim();
            }
        }
        private async Task<List<TeamScraped>> ScrapDataFrom90Minut()
        {
            // Parses the first table of class main2 into leaderboard rows. It then walks the
            // tables of class main, which alternate between a matchday heading and that matchday's
            // results.
            HtmlDocument document = new HtmlDocument();
            HttpClient httpClient = new HttpClient();
            string response = await httpClient.GetStringAsync(Constants.leagueUrl);
            document.LoadHtml(response);
            int position = 1;
            // The shared collections are emptied at the start so a retry after a failed pass does
            // not duplicate rows or matchdays.
            teamsInLeaderboards.Clear();
            Matches.Clear();
            matchdays.Clear();
            // Names are lower-cased and then title-cased with Polish rules, so "KS ORZEŁ" becomes
            // "Ks Orzeł". Match rows use the same steps so their names find the same
            // Constants.LeagueTeams keys.
            TextInfo textInfo = new CultureInfo("pl-PL").TextInfo;
            // The first four rows are skipped. If no main2 table exists, SelectNodes returns null,
            // the call throws and InitialSetup counts the pass as failed.
            foreach (HtmlNode row in document.DocumentNode.SelectNodes("//table[@class='main2']//tr").Skip(4))
            {
                try
                {
                    TeamScraped team = new()
                    {
                        Name = textInfo.ToTitleCase(row.SelectSingleNode("./td[2]/a").InnerText.Trim().ToLower()),
                        NumberOfMatches = row.SelectSingleNode("./td[3]").InnerText.Trim(),
                        Points = row.SelectSingleNode("./td[4]/b").InnerText.Trim(),
                        Wins = row.SelectSingleNode("./td[5]").InnerText.Trim(),
                        Draws = row.SelectSingleNode("./td[6]").InnerText.Trim(),
                        Loses = row.SelectSingleNode("./td[7]").InnerText.Trim(),
                        GoalDifference = row.SelectSingleNode("./td[8]").InnerText.Trim(),
                        Position = position.ToString(),
                    };
                    // A team missing from Constants.LeagueTeams is inserted with a placeholder
                    // logo; the lookup on the next line depends on that entry now being present,
                    // and otherwise the row is dropped by the catch.
                    if (!Constants.LeagueTeams.ContainsKey(team.Name))
                        await FirestoreLeagueTeam.Insert("nothing.png", team.Name);
                    team.Logo = Constants.LeagueTeams[team.Name].Logo;
                    // The position advances only after a row parses, so header or separator rows
                    // that throw do not take up a rank.
                    position++;
                    teamsInLeaderboards.Add(team);
                }
                catch
                {

                }
            }

            // State for the fixtures walk: datePrevious holds the current matchday key, and
            // previousLeagueDayToSet with the counter j picks TheLatestMatchday.
            string datePrevious = "";
            string TeamHosts;
            string TeamGuests;
            string score;
            int scoreHost = 0;
            int scoreGuest = 0;
            string previousLeagueDayToSet = "";
            int j = 0;
            DateTime date = DateTime.Now;
            bool iterateScore = false;
            TheLatestMatchday = "";
            // With iterateScore false a table is read as a heading; with it true, as that
            // heading's result rows.
            foreach (HtmlNode doc in document.DocumentNode.SelectNodes("//table[@class='main']"))
            {
                try
                {
                    if (!iterateScore)
                    {
                        datePrevious = doc.SelectSingleNode(".//u").InnerText;
                        try
                        {
                            // Keeps the heading up to the end of "kolejka" ("11. kolejka") as
                            // the matchday key. A heading without that word keeps its first six
                            // characters; shorter text throws, and the untrimmed full text is
                            // kept instead.
                            datePrevious = datePrevious.Substring(0, datePrevious.IndexOf("kolejka") + 7).Trim();
                        }
                        catch
                        {

                        }
                    }
                    else
                    {
                        // Each row is one match: host, score, guest and kick-off text in cells 1
                        // to 4.
                        foreach (HtmlNode row in doc.SelectNodes("./tr"))
                        {
                            try
                            {
                                string timeString;
                                try
                                {
                                    timeString = row.SelectSingleNode("./td[4]").InnerText.Trim();
                                    // A kick-off text that does not match the Polish "day month,
                                    // hour:minute" pattern is replaced by the "Brak daty" marker,
                                    // and the stale date is not used.
                                    date = DateTime.ParseExact(timeString, "d MMMM, HH:mm", new CultureInfo("pl-PL"));
                                }
                                catch
                                {
                                    timeString = "Brak daty";
                                }
                                TeamHosts = textInfo.ToTitleCase(row.SelectSingleNode("./td[1]").InnerText.Trim().ToLower());
                                score = row.SelectSingleNode("./td[2]").InnerText.Trim();
                                TeamGuests = textInfo.ToTitleCase(row.SelectSingleNode("./td[3]").InnerText.Trim().ToLower());
                                try
                                {
                                    // A score such as "2-1" splits at the dash into 2 and 1. Text
                                    // without two numbers around a dash throws, and -1 for both
                                    // sides marks the match as unplayed.
                                    scoreHost = int.Parse(score.Substring(0, score.IndexOf("-")));
                                    scoreGuest = int.Parse(score.Substring(score.IndexOf("-") + 1));
                                }
                                catch
                                {
                                    scoreHost = -1;
                                    scoreGuest = -1;

                                }
                                // The logo lookups require both names to be keys of
                                // Constants.LeagueTeams; an unknown team makes this throw and the
                                // match is dropped.
                                MatchFirebase match = new()
                                {
                                    Guest = TeamGuests,
                                    Host = TeamHosts,
                                    GuestGoals = scoreGuest,
                                    HostGoals = scoreHost,
                                    HostLogo = Constants.LeagueTeams[TeamHosts].Logo,
                                    GuestLogo = Constants.LeagueTeams[TeamGuests].Logo
                                };
                                if (timeString == "Brak daty")
                                {
                                    match.Date = timeString;
                                    match.Time = "";
                                    match.Month = "Brak daty";
                                }
                                else
                                {
                                    // These strings use the current culture, so month names follow
                                    // the device settings.
                                    match.Month = date.ToString("MMMM yyyy");
                                    match.Date = date.ToString("dd MMMM");
                                    match.Time = date.ToString("HH:mm");

                                }
                                // The first match of a matchday creates its list and registers the
                                // key in picker order.
                                if (!Matches.ContainsKey(datePrevious))
                                {
                                    Matches[datePrevious] = new List<MatchFirebase>();
                                    matchdays.Add(datePrevious);
                                }
                                // The same match object is shared by both teams' lists and the
                                // matchday list.
                                Constants.LeagueTeams[TeamHosts].matches.Add(match);
                                Constants.LeagueTeams[TeamGuests].matches.Add(match);
                                Matches[datePrevious].Add(match);
                                // j counts the played matches of the current matchday after its
                                // first one. For a matchday with three played matches A, B, C, A
                                // sets previousLeagueDayToSet and resets j, B makes j 1 and C
                                // makes j 2. The next matchday's first played match then sees j of
                                // at least 2 and becomes TheLatestMatchday. Unplayed matches
                                // change neither j nor the current matchday.
                                if (previousLeagueDayToSet == datePrevious && scoreHost != -1 && scoreGuest != -1)
                                {
                                    j++;
                                    continue;
                                }
                                if (scoreHost != -1 && scoreGuest != -1)
                                {
                                    previousLeagueDayToSet = datePrevious;
                                    if (j >= 2)
                                        TheLatestMatchday = datePrevious;
                                    j = 0;
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                    // The toggle sits inside the try, so a heading table with no u element does
                    // not flip it and the following table is read as a heading again.
                    iterateScore = !iterateScore;
                }
                catch
                {

                }
            }
            // With no matchday chosen by the rule above, the last heading read is used.
            if (TheLatestMatchday == "")
                TheLatestMatchday = datePrevious;
            return teamsInLeaderboards;
        }
        /// <summary>
        /// Any failure not caught inside, including an empty page or a failed fallback, returns
        /// null, which InitialSetup treats as a failed pass.
        /// </summary>
        private async Task<List<TeamScraped>> ScrapDataFromLaczyNasPilka()
        {

            try
            {
                HtmlDocument document = new HtmlDocument();
                HttpClient httpClient = new HttpClient();
                string response = await httpClient.GetStringAsync(Constants.leagueUrl);
                document.LoadHtml(response);
                int position = 1;
                teamsInLeaderboards.Clear();
                Matches.Clear();
                matchdays.Clear();
                // Uses English title-casing, unlike the Polish rules in the 90minut scraper.
                TextInfo textInfo = new CultureInfo("en-US", false).TextInfo;
                try
                {
                    // Reads the ranking table from the league page. If that table is missing or
                    // any row fails, the catch below rebuilds the table from a separate standings
                    // page.
                    foreach (HtmlNode row in document.DocumentNode.SelectNodes("//table[@class='table-template table-ranking']/tbody/tr"))
                    {
                        TeamScraped team = new()
                        {
                            Name = textInfo.ToTitleCase(row.SelectSingleNode("./td[4]/strong").InnerText.ToLower()),
                            NumberOfMatches = row.SelectSingleNode("./td[5]").InnerText.Trim(),
                            Points = row.SelectSingleNode("./td[6]").InnerText.Trim(),
                            Wins = row.SelectSingleNode("./td[7]").InnerText.Trim(),
                            Draws = row.SelectSingleNode("./td[8]").InnerText.Trim(),
                            Loses = row.SelectSingleNode("./td[9]").InnerText.Trim(),
                            GoalDifference = row.SelectSingleNode("./td[10]").InnerText.Trim(),
                            Position = position.ToString()
                        };
                        if (!Constants.LeagueTeams.ContainsKey(team.Name))
                            await FirestoreLeagueTeam.Insert("nothing.png", team.Name);
                        team.Logo = Constants.LeagueTeams[team.Name].Logo;
                        position++;
                        teamsInLeaderboards.Add(team);
                    }
                }
                catch
                {
                    // Rows added before the failure are discarded and numbering restarts at 1.
                    teamsInLeaderboards.Clear();
                    position = 1;
                    // The standings page address comes from replacing every "rozgrywki" in the URL
                    // with "rozgrywki-tabela".
                    response = await httpClient.GetStringAsync(Constants.leagueUrl.Replace("rozgrywki", "rozgrywki-tabela"));
                    document.LoadHtml(response);
                    // In this layout the team name is in the first cell and the statistics are six
                    // nested divs of the second cell.
                    foreach (HtmlNode row in document.DocumentNode.SelectNodes("//table[@class='table-template table-pro']/tbody/tr"))
                    {
                        TeamScraped team = new()
                        {
                            Name = textInfo.ToTitleCase(row.SelectSingleNode("./td[1]/a").InnerText.ToLower()),
                            NumberOfMatches = row.SelectSingleNode("./td[2]/div/div[1]").InnerText.Trim(),
                            Points = row.SelectSingleNode("./td[2]/div/div[2]").InnerText.Trim(),
                            Wins = row.SelectSingleNode("./td[2]/div/div[3]").InnerText.Trim(),
                            Draws = row.SelectSingleNode("./td[2]/div/div[4]").InnerText.Trim(),
                            Loses = row.SelectSingleNode("./td[2]/div/div[5]").InnerText.Trim(),
                            GoalDifference = row.SelectSingleNode("./td[2]/div/div[6]").InnerText.Trim(),
                            Position = position.ToString(),
                        };
                        if (!Constants.LeagueTeams.ContainsKey(team.Name))
                            await FirestoreLeagueTeam.Insert("nothing.png", team.Name);
                        team.Logo = Constants.LeagueTeams[team.Name].Logo;
                        position++;
                        teamsInLeaderboards.Add(team);
                    }
                    // The document now holds the standings page, so the league page is fetched
                    // again for the fixture articles below.
                    response = await httpClient.GetStringAsync(Constants.leagueUrl);
                    document.LoadHtml(response);
                }
                string TeamHosts;
                string LeagueDay = "";
                string score;
                string TeamGuests;
                int scoreHost = 0;
                int scoreGuest = 0;
                string previousLeagueDayToSet = "";
                int j = 0;
                TheLatestMatchday = "";
                // Each article of this class is one match; a failure anywhere inside drops only
                // that match.
                foreach (HtmlNode parent in document.DocumentNode.SelectNodes("//article[@class='season__game grid']"))
                {
                    try
                    {
                        string Day = parent.SelectSingleNode("./div[1]/span[1]").InnerText;
                        string datePart = parent.SelectSingleNode("./div[1]/span[2]").InnerText;
                        string time = parent.SelectSingleNode("./div[1]/span[3]").InnerText;
                        // The day span and the month-and-year span joined by a slash must form
                        // exactly dd/MM/yyyy, or parsing throws and the match is dropped.
                        DateTime date = DateTime.ParseExact($"{Day}/{datePart}", "dd/MM/yyyy", CultureInfo.InvariantCulture);
                        string MonthOfTheMatch = date.ToString("MMMM yyyy");
                        TeamHosts = textInfo.ToTitleCase(parent.SelectSingleNode("./div[2]/div[2]/a[1]").InnerText.ToLower());
                        TeamGuests = textInfo.ToTitleCase(parent.SelectSingleNode("./div[2]/div[2]/a[2]").InnerText.ToLower());
                        score = parent.SelectSingleNode("./div[2]/div[2]/span").InnerText.Trim();

                        try
                        {
                            // Scores here use a colon, so "3:0" gives 3 and 0; anything else
                            // becomes -1 for both sides, as unplayed.
                            scoreHost = int.Parse(score.Substring(0, score.IndexOf(":")));
                            scoreGuest = int.Parse(score.Substring(score.IndexOf(":") + 1));
                        }
                        catch
                        {
                            scoreHost = -1;
                            scoreGuest = -1;

                        }
                        LeagueDay = parent.SelectSingleNode("./div[3]/div").InnerText;
                        // The matchday key is the "N. kolejka" ending the text, N of one or more
                        // digits. Text without that word gives a negative start, which throws and
                        // drops the match.
                        LeagueDay = LeagueDay.Substring(0, LeagueDay.IndexOf("kolejka") + 7);
                        // The backward search starts before the dot ahead of "kolejka". For "Grupa
                        // 11. kolejka" (length 17) it starts at index 8, finds the space at 5 and
                        // keeps "11. kolejka". With no earlier space the index is -1 and the whole
                        // text is kept.
                        LeagueDay = LeagueDay.Substring(LeagueDay.LastIndexOf(' ', LeagueDay.Length - 9) + 1);
                        // Only this scraper sets OrderDate, as a year.month.day string that sorts
                        // by date.
                        MatchFirebase match = new()
                        {
                            Date = date.ToString("dd MMMM"),
                            OrderDate = date.ToString("yyyy.MM.dd"),
                            Guest = TeamGuests,
                            Host = TeamHosts,
                            Time = time,
                            GuestGoals = scoreGuest,
                            HostGoals = scoreHost,
                            Month = MonthOfTheMatch,
                            HostLogo = Constants.LeagueTeams[TeamHosts].Logo,
                            GuestLogo = Constants.LeagueTeams[TeamGuests].Logo
                        };
                        if (!Matches.ContainsKey(LeagueDay))
                        {
                            Matches[LeagueDay] = new List<MatchFirebase>();
                            matchdays.Add(LeagueDay);
                        }
                        Constants.LeagueTeams[TeamHosts].matches.Add(match);
                        Constants.LeagueTeams[TeamGuests].matches.Add(match);
                        Matches[LeagueDay].Add(match);
                        // Picks TheLatestMatchday by the same counting rule as the 90minut
                        // scraper.
                        if (previousLeagueDayToSet == LeagueDay && scoreHost != -1 && scoreGuest != -1)
                        {
                            j++;
                            continue;
                        }

                        if (scoreHost != -1 && scoreGuest != -1)
                        {
                            previousLeagueDayToSet = LeagueDay;
                            if (j >= 2)
                                TheLatestMatchday = LeagueDay;
                            j = 0;
                        }

                    }
                    catch { }

                }

                // The fallback is the matchday text from the last article reached.
                if (TheLatestMatchday == "")
                    TheLatestMatchday = LeagueDay;
                return teamsInLeaderboards;
            }
            catch
            {
                return null;
            }

        }
        private void SettingTheMatchdays()
        {
            try
            {
                // The picker receives the matchdays list itself, in the order the scraper met
                // them.
                Matchdays.ItemsSource = matchdays;
                Loading.IsVisible = true;
                LeagueViewScheduleAlreadyOpened = true;
                // TheLatestMatchday is bound first and previousMathchday records it. The selection
                // set two lines below then fires SelectedIndexChanged, which finds the same
                // matchday and does nothing.
                SetSelectedMatchday(TheLatestMatchday);
                Matchdays.Title = TheLatestMatchday;
                Matchdays.SelectedItem = TheLatestMatchday;
                Loading.IsVisible = false;
            }
            catch
            {

            }
        }
        private void SetNoMatchesAnim()
        {
            // Hides the list of teams without a match and shows the animation; a failure to play
            // the animation is ignored.
            PausedTeamsView.IsVisible = false;
            NoMatchesAnim.IsVisible = true;
            try
            {
                NoMatchesAnim.PlayAnimation();
            }
            catch
            {

            }
        }
        private void CheckIfAnyMatches(string matchday)
        {
            // The key must exist in Matches, otherwise the lookup throws into the caller's catch.
            if (Matches[matchday].Count == 0)
            {
                SetNoMatchesAnim();
                return;
            }
            NoMatchesAnim.IsVisible = false;
            try
            {
                NoMatchesAnim.StopAnimation();
            }
            catch
            {

            }
            // SetSelectedMatchday may hide this view again right after, when the team count is
            // zero or above ten.
            PausedTeamsView.IsVisible = true;
        }
        private async void SetSelectedMatchday(string matchday)
        {
            try
            {
                // Repeated or blank selections are ignored; a null SelectedItem from the picker
                // counts as blank.
                if (previousMathchday != matchday && !string.IsNullOrWhiteSpace(matchday))
                {

                    previousMathchday = matchday;
                    teamsWhichPlayed.Clear();
                    if (Constants.NotAutoLeague)
                    {
                        // In NotAutoLeague mode the matchday is read from Firestore and awaited
                        // before Matches[matchday] is used below.
                        await FirestoreMatch.Read(matchday);
                    }
                    BindableLayout.SetItemsSource(Schedule, Matches[matchday]);
                    foreach (MatchFirebase match in Matches[matchday])
                    {
                        teamsWhichPlayed.Add(match.Host);
                        teamsWhichPlayed.Add(match.Guest);
                    }
                    List<KeyValuePair<string, LeagueTeamFirebase>> teamsToPauseNow;
                    if (Constants.NotAutoLeague)
                    {
                        // Teams without a match are every Constants.LeagueTeams key that appears
                        // as neither host nor guest this matchday.
                        teamsToPauseNow = Constants.LeagueTeams.Where(x => !teamsWhichPlayed.Any(y => y == x.Key)).ToList();
                    }
                    else
                    {
                        teamsToPauseNow = new();
                        foreach(var team in teamsInLeaderboards.Where(x => !teamsWhichPlayed.Any(y => y == x.Name)).ToList())
                        {
                            // Leaderboard teams are wrapped as LeagueTeamFirebase pairs holding
                            // only the logo, so one team-logo template serves both modes.
                            teamsToPauseNow.Add(new KeyValuePair<string, LeagueTeamFirebase>(team.Name, new LeagueTeamFirebase()
                            {
                                Logo = team.Logo
                            }));
                        }
                    }
                    BindableLayout.SetItemsSource(PausedTeamsList, teamsToPauseNow);
                    if(teamsToPauseNow.Count == 0)
                    {
                        PausedTeamsView.IsVisible = false;
                    }
                    else
                    {
                        PausedTeamsView.IsVisible = true;
                    }
                    CheckIfAnyMatches(matchday);
                    // More than ten teams without a match hides the section: with 12 teams and one
                    // match listed, 10 remain and are shown, while 11 would be hidden.
                    if(teamsToPauseNow.Count == 0 || teamsToPauseNow.Count > 10)
                    {
                        PausedTeamsView.IsVisible = false;
                    }
                }
            }
            catch
            {
            }
        }
        private void Matchdays_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetSelectedMatchday((string)Matchdays.SelectedItem);
        }
        private void Schedule_Tapped(object sender, EventArgs e)
        {
            // Taps are ignored while the loading indicator shows; the first tap after a load fills
            // the picker.
            if (!Loading.IsVisible)
            {
                ScheduleBoxView.Opacity = 1;
                ScheduleLabel.FontFamily = "MainFontBold";
                TableBoxView.Opacity = 0;
                TableLabel.FontFamily = "MainFont";
                Leaderboard.IsVisible = false;
                if (!LeagueViewScheduleAlreadyOpened)
                    SettingTheMatchdays();
                ScheduleView.IsVisible = true;
            }
        }
        private void Table_Tapped(object sender, EventArgs e)
        {

            // Switching to the table is ignored while loading, like the schedule tab.
            if (!Loading.IsVisible)
            {
                ChangeToTableView();
            }
        }
        private async Task ChangeToTableView()
        {
            // The half-second wait applies only when the schedule is hidden, which is the case on
            // the call from CheckForErrors after a load. A switch from the schedule tab happens at
            // once.
            if (!ScheduleView.IsVisible)
            {
                await Task.Delay(500);
                Leaderboard.IsVisible = true;
            }
            ScheduleBoxView.Opacity = 0;
            ScheduleLabel.FontFamily = "MainFont";
            TableBoxView.Opacity = 1;
            TableLabel.FontFamily = "MainFontBold";
            ScheduleView.IsVisible = false;
            Leaderboard.IsVisible = true;
        }
        private void Menu_Tapped(object sender, EventArgs e)
        {
            // Toggles the Shell flyout menu open or closed.
            Shell.Current.FlyoutIsPresented = !Shell.Current.FlyoutIsPresented;
        }
    }
}
