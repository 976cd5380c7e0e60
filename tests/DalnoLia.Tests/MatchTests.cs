/*
 * Runs the whole app in tests through AppHost. Seed builds the stored data from the repository's
 * seed JSON plus extra players, a fan, posts and three matches. Start resets the app's static
 * state, loads that data into the Firestore store, starts MainActivity and logs in through the
 * login page. Tests then find views with Child, Named and Card, which walk the logical tree of the
 * page on top, and they read the stored results back with Doc, Field and Pushed. Start and Dispose
 * both call NoCrash on the most recently started host, so a crash left in the log fails a test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalnoLia.Controls;
using DalnoLia.Droid;
using DalnoLia.Models;
using DalnoLia.Views;
using Firebase.Firestore;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace DalnoLia.Tests
{
    // The home and matches tabs, adding a match and the calendar, from the app's start on a small club; the helpers the
    // match page's tests share.
    public class MatchTests : IDisposable
    {
        /// <summary>
        /// Serves both as the club's document ID under the season and as the club's team name in
        /// matches and pickers, so Doc, the seed and the picker choices all depend on this one
        /// value.
        /// </summary>
        internal const string Club = "Maratończyk Brzeźno";

        // Four players (each logs in as first-name@dalnolia.pl / first-name1), the shipped seed's admin (a coach), a fan
        // f1, two posts, a played league match m1 with its line-up and events, an older result m0 and a friendly m2 a
        // week ahead.
        internal static string Seed(Action<JObject> more = null)
        {
            var seed = JObject.Parse(File.ReadAllText(AppHost.RepoFile("stubs", "Android", "firestore-seed.json")));
            // The season key is also the collection that Doc and the tests' Activities and Matches
            // queries read from, so the two must stay in step.
            var season = (JObject)seed["2024_2025"];
            // Subcollections of the club document sit under the "__collections__" key, and Players
            // and Matches are read and written there.
            var club = (JObject)season[Club]["__collections__"];
            var players = (JObject)club["Players"];
            // New players are built from the first player of the shipped seed, which Start logs in
            // with "admin123", so every field the app reads on a player is present.
            var admin = (JObject)players.Properties().First().Value;
            foreach (var (id, name, position) in new[] { ("p1", "Adam Nowak", "Goalkeeper"), ("p2", "Piotr Wiśniewski", "Defender"), ("p3", "Michał Kamiński", "Attacker"), ("p4", "Paweł Zieliński", "Midfielder") })
            {
                // Each player gets its own copy, so that merging one player's fields changes
                // neither the admin nor the other players.
                var player = (JObject)admin.DeepClone();
                var first = name.Split(' ')[0].ToLower();
                // The number is the ID without its "p" ("p3" gives "3"). The email and password
                // use the lowercased first word of the name, which is how Start's login argument
                // finds p1 as "adam". The isAdmin value of 0 overrides the admin's flag.
                player.Merge(JObject.FromObject(new { id, name, position, number = id.Substring(1), isAdmin = 0, email = first + "@dalnolia.pl", password = first + "1" }));
                players[id] = player;
            }
            // The fans sit at the root of the seed, not under the season. Start("fan") stores "f1"
            // as FanID.
            seed["Fans"] = JObject.FromObject(new { f1 = new { name = "Ewa Kibic", email = "ewa@dalnolia.pl", password = "ewa1", profileImage = "noImage.png" } });
            // Post a has the later date, so it becomes TheLatestPost, and only b is left in the
            // home page's Posts list.
            season["Posts"] = JObject.FromObject(new { __collections__ = new { Posts = new
            {
                a = new { date = "2024.12.08", title = "Wygrana z Orłem", content = "2:1", image = "a.png", addedTime = "2024.12.08.10.00" },
                b = new { date = "2024.12.01", title = "Nowe stroje", content = "", image = "b.png", addedTime = "2024.12.01.10.00" },
            } } });
            // This replaces every match of the shipped seed, so the collection holds exactly m0,
            // m1 and m2, which the refused-add test counts as 3. Goals of -1 mark an unplayed
            // match. m2's date is computed from today, so it is always a week in the future. The
            // events follow the same type|id(minute) form that MatchEvent writes.
            club["Matches"] = new JObject
            {
                ["m0"] = Match("2024.11.16 14:00", "Fala Jelitkowo", Club, 1, 3, "p1(#)p2(#)p3(#)", "", "Gol|p3(10)", "Gol|Jan Fala(50)"),
                ["m1"] = Match("2024.12.07 17:00", Club, "Orzeł Oliwa", 2, 1, "p1(pos1)p2(#)p3(pos10)", "p4§",
                    "Gol|p3(23)Żółta kartka|p2(38)Zejście na ławkę|p2(60)Wejście na boisko|p4(60)Gol|p4(77)", "Gol|Jakub Mazur(45)"),
                ["m2"] = Match(DateTime.Today.AddDays(7).ToString("yyyy.MM.dd") + " 17:00", "Sokół Wrzeszcz", Club, -1, -1, "", "", "", "", "p1§", "p2§", "Zbiórka o 16:00", "Sparing"),
            };
            // This runs after the default matches are set, so a test can add matches such as m3 or
            // m4, or attach subcollections to existing ones, before the JSON is produced.
            more?.Invoke(club);
            return seed.ToString();
        }

        /// <summary>
        /// Every match gets the same opponentLogo, "opponent.png", which the calendar test expects
        /// in each logo cell. The optional arguments default to an unplayed-looking league entry,
        /// unless the goals passed in say otherwise.
        /// </summary>
        static JObject Match(string date, string host, string guest, int hostGoals, int guestGoals, string squad, string bench, string events, string opponentEvents, string presents = "§", string absents = "§", string about = "", string matchType = "Klasa A")
        {
            return JObject.FromObject(new { date, host, guest, hostGoals, guestGoals, squad, bench, events, opponentEvents, presents, absents, about, matchType, opponentLogo = "opponent.png", addedTime = "2024.09.01.12.00" });
        }

        // A device started on the seed ("": the data as the last run left it) and logged in: "admin", a player's first
        // name, "fan" (f1, logged in on this device before) or null (a guest). The static state is a new process's. The push server runs as with the club's real credentials (the shipped ones are placeholders).
        internal static AppHost Start(string login = "admin", string seed = null)
        {
            // This checks the previous host's log before last is replaced by the new host.
            NoCrash();
            // An empty seed keeps what the store already holds, and null loads the default Seed().
            if (seed != "")
            {
                FirebaseFirestore.Load(seed ?? Seed());
            }
            // The admin app is created only once in the process, and later Start calls reuse it.
            if (FirebaseAdmin.FirebaseApp.DefaultInstance == null)
            {
                FirebaseAdmin.FirebaseApp.Create(new FirebaseAdmin.AppOptions());
            }
            // Pushes are added from other threads, so the outbox is locked. Clearing it means
            // Pushed only sees this test's messages.
            lock (FirebaseAdmin.Messaging.FirebaseMessaging.Outbox)
            {
                FirebaseAdmin.Messaging.FirebaseMessaging.Outbox.Clear();
            }
            // These static fields outlive a host within the test process, so they are reset here
            // to make each started app behave as in a new process.
            HomePage.pageWasOpened = MatchesPage.pageWasOpened = false;
            DalnoLia.Droid.Dependencies.FirestoreLeagueTeam.readingLeagueInfo = true;
            Constants.Season = Constants.TheLatestSeason = "";
            Constants.Seasons.Clear();
            Constants.TeamMembers.Clear();
            Constants.TeamMatches.Clear();
            User.fanFirebase = null;
            // The host is stored in last, so that NoCrash and Dispose check this host's log.
            var host = last = AppHost.Start<MainActivity>();
            if (login == "fan")
            {
                // The FanID is saved to the device's properties and the call is waited on, so that
                // the restart below on the same DeviceDir starts the app as the returning fan
                // without going through the login page.
                host.Run(() =>
                {
                    Application.Current.Properties["FanID"] = "f1";
                    return Application.Current.SavePropertiesAsync();
                }).Wait();
                return last = AppHost.Start<MainActivity>(deviceDir: host.DeviceDir);
            }
            // The cast expects a fresh device, which opens on the login page.
            var page = (LoginPage)host.CurrentPage;
            host.Run(() =>
            {
                page.TeamCommand.Execute(null);
                page.PlayerEmail = login + "@dalnolia.pl";
                // The admin's password comes from the shipped seed, and any other login uses the
                // first name plus "1", as Seed builds it. For a guest (null), the email and
                // password are filled in but not used, because the continue-without-account
                // command runs instead.
                page.PlayerPassword = login == "admin" ? "admin123" : login + "1";
                (login == null ? page.ContinueWithoutAccountCommand : page.PlayerLoginCommand).Execute(null);
            });
            Assert.IsType<HomePage>(host.CurrentPage);
            return host;
        }

        static AppHost last;

        // An exception the app left unhandled (on a device: the app closes) fails the test.
        internal static void NoCrash()
        {
            Assert.DoesNotContain(last?.Log ?? new List<string>(), x => x.StartsWith("crash:"));
        }

        public void Dispose() => NoCrash();

        // The first element under root (an element, the x:Name of one, or the page on top) of type T that fits: the
        // views a page leaves unnamed.
        internal static T Child<T>(AppHost host, object root = null, Func<T, bool> fits = null) where T : Element
        {
            // The root resolves in this order: an Element is used as given, a string is looked up
            // by x:Name on the top page, and anything else means the top page. The search runs on
            // the main thread and returns the first match in tree order. First throws if no view
            // fits.
            return host.Run(() => All(root as Element ?? (root is string name ? Top().FindByName<Element>(name) : Top())).OfType<T>().First(x => fits == null || fits(x)));
        }

        // The page on top, as the user sees it (on the main thread).
        internal static Page Top() => Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() ?? Shell.Current.CurrentPage;

        static IEnumerable<Element> All(Element root)
        {
            // Yields each child before its own descendants, so the walk is depth-first in the
            // order the page declares its views.
            return ((IElementController)root).LogicalChildren.SelectMany(x => All(x).Prepend(x));
        }

        /// <summary>
        /// Matches only a Label or Button whose Text is exactly equal to the given text, and takes
        /// the first one in tree order.
        /// </summary>
        internal static T Named<T>(AppHost host, string text) where T : View => Child<T>(host, null, x => (x as Label)?.Text == text || (x as Button)?.Text == text);

        // The view that shows a match card of the current page (taps open the match).
        internal static View Card(AppHost host, string matchID) => Child<View>(host, null, x => x.GestureRecognizers.Count > 0 && x is Layout<View> card && card.Children.OfType<TeamMatchCard>().Any(c => c.TeamMatch?.ID == matchID));

        // A document of the club's season as stored, e.g. "Players/p1" or "Matches/m1".
        internal static DocumentSnapshot Doc(string path)
        {
            // "Matches/m1" splits into the collection "Matches" and the document "m1". Any further
            // segments are ignored. The call blocks on Result until the read finishes.
            var parts = path.Split('/');
            return (DocumentSnapshot)FirebaseFirestore.Instance.Collection("2024_2025").Document(Club).Collection(parts[0]).Document(parts[1]).Get().Result;
        }

        /// <summary>
        /// Returns null when the field is missing. For example, Field("Matches/m1", "date") gives
        /// "2024.12.07 17:00".
        /// </summary>
        internal static string Field(string path, string field) => Doc(path).Get(field)?.ToString();

        // The latest push the server took for a topic (they are sent from other threads).
        internal static FirebaseAdmin.Messaging.Message Pushed(string topic)
        {
            // Polls up to 100 times with 20 ms sleeps, which is about 2 seconds in all, releasing
            // the lock between tries so the sending threads can add the message.
            for (var i = 0; i < 100; i++)
            {
                lock (FirebaseAdmin.Messaging.FirebaseMessaging.Outbox)
                {
                    var message = FirebaseAdmin.Messaging.FirebaseMessaging.Outbox.LastOrDefault(x => x.Topic == topic);
                    if (message != null)
                    {
                        return message;
                    }
                }
                System.Threading.Thread.Sleep(20);
            }
            throw new InvalidOperationException("No push to " + topic);
        }

        internal static void Pick(AppHost host, string picker, string item)
        {
            var view = host.Find<Picker>(picker);
            // An item that is not in ItemsSource gives an index of -1, which leaves the picker
            // with no selection.
            host.Run(() => view.SelectedIndex = view.ItemsSource.Cast<string>().ToList().IndexOf(item));
        }

        internal static void Back(AppHost host) => host.Run(() => Shell.Current.Navigation.PopAsync());

        [Fact]
        public void Home_tab_shows_the_latest_result_the_next_match_and_the_latest_posts_which_open()
        {
            var host = Start();
            var home = (HomePage)host.CurrentPage;
            // m1 is the most recent match with goals, and m2 is the only future match. The older
            // m0 is in neither slot.
            Assert.Equal(("m1", "m2"), (home.TheLatestMatch.ID, home.TheNextMatch.ID));
            Assert.True(host.Find<StackLayout>("TheNextMatchLayout").IsVisible && host.Find<StackLayout>("TheLatestMatchLayout").IsVisible);
            Assert.Equal("Wygrana z Orłem", home.TheLatestPost.Title);
            Assert.Equal(new[] { "Nowe stroje" }, home.Posts.Select(x => x.Title));
            Assert.False(host.Find<ActivityIndicator>("LoadingScreen").IsVisible);

            host.Tap(Card(host, "m1"));
            Assert.Equal("Orzeł Oliwa", host.Find<Label>("GuestTeamName").Text);
            Back(host);
            host.Tap(Card(host, "m2"));
            Assert.Equal("Sokół Wrzeszcz", host.Find<Label>("HostTeamName").Text);
            Back(host);
            // A post's card is found by its BindingContext, since posts show no named view.
            host.Tap(Child<View>(host, null, x => x.GestureRecognizers.Count > 0 && x.BindingContext is PostFirebase post && post.Title == "Nowe stroje"));
            Assert.IsType<PostPage>(host.CurrentPage);

            // The app opened again in the same process (Android keeps it after Back): the new home page loads too.
            host = AppHost.Start<MainActivity>(deviceDir: host.DeviceDir);
            home = Assert.IsType<HomePage>(host.CurrentPage);
            Assert.Equal(("Wygrana z Orłem", "m1"), (home.TheLatestPost.Title, home.TheLatestMatch?.ID));
            Assert.False(host.Find<ActivityIndicator>("LoadingScreen").IsVisible);
        }

        [Fact]
        public void Matches_tab_groups_future_and_played_matches_by_month_switches_opens_and_reloads_after_a_change()
        {
            var host = Start("admin", Seed(club =>
            {
                // m3 falls on the first of the month two months ahead, so it is in a different
                // month from m2. m4 is a played 0:0 match in November 2024.
                club["Matches"]["m3"] = Match(DateTime.Today.AddMonths(2).ToString("yyyy.MM.01") + " 12:00", Club, "Fala Jelitkowo", -1, -1, "", "", "", "");
                club["Matches"]["m4"] = Match("2024.11.02 12:00", Club, "Orzeł Oliwa", 0, 0, "", "", "", "");
            }));
            host.Run(() => Shell.Current.GoToAsync("//MatchesPage"));
            var page = (MatchesPage)host.CurrentPage;
            Assert.Equal(("m1", "m2"), (page.TheLatestMatch.ID, page.TheNextMatch.ID));
            var future = host.Find<StackLayout>("ListOfMatches");
            var results = host.Find<StackLayout>("ListOfResults");
            // Takes the first child of each month group as its header, and gives "" for a hidden
            // header.
            string[] Months(StackLayout list) => host.Run(() => list.Children.Select(x => ((StackLayout)x).Children[0]).Select(x => x.IsVisible ? ((Label)x).Text : "").ToArray());
            // Only m3's month appears, so m2, although it is in the future, is not listed there.
            Assert.Equal(new[] { DateTime.Today.AddMonths(2).ToString("MMMM yyyy") }, Months(future));
            Assert.Equal(new[] { new DateTime(2024, 11, 1).ToString("MMMM yyyy"), "" }, Months(results));
            Assert.True(host.Find<Grid>("MatchesScrollView").IsVisible);

            host.Tap(Child<Label>(host, null, x => x.Text == "Rozegrane").Parent as View);
            Assert.True(host.Find<Grid>("ResultsScrollView").IsVisible);
            Assert.False(host.Find<Grid>("MatchesScrollView").IsVisible);
            // Opens the first card of the second results group. The 0 guest goals show that this
            // is m4, not m1.
            host.Tap(host.Run(() => ((StackLayout)results.Children[1]).Children[1]));
            Assert.Equal(("Orzeł Oliwa", "0"), (host.Find<Label>("GuestTeamName").Text, host.Find<Entry>("GuestGoals").Text));
            Back(host);

            // The edit steps turn m2 into a played match with a 0:2 score. After that, m2 is the
            // latest result, m3 becomes the next match, the future list is empty and the results
            // gain a third month group.
            host.Tap(Card(host, "m2"));
            host.Tap("EditMatchButton");
            host.Answer("Tak");
            host.Tap(Child<Label>(host, null, x => x.Text == "Rozegrany").Parent as View);
            host.Type("HostGoals", "0");
            host.Type("GuestGoals", "2");
            host.Answer("Nie");
            host.Tap("EditMatchButton");
            Back(host);
            Assert.Equal(("m2", "m3"), (page.TheLatestMatch.ID, page.TheNextMatch.ID));
            Assert.Empty(Months(future));
            Assert.Equal(3, Months(results).Length);

            // The app opened again in the same process: the new matches page loads its lists too.
            host = AppHost.Start<MainActivity>(deviceDir: host.DeviceDir);
            host.Run(() => Shell.Current.GoToAsync("//MatchesPage"));
            page = (MatchesPage)host.CurrentPage;
            Assert.Equal(("m2", "m3"), (page.TheLatestMatch.ID, page.TheNextMatch.ID));
            Assert.False(host.Find<ActivityIndicator>("Loading").IsVisible);
        }

        [Fact]
        public void Admin_adds_a_match_from_the_matches_page_against_a_custom_team_with_a_logo_from_a_url()
        {
            using var site = new Site();
            site.Pages["/logo.png"] = Png();
            var host = Start();
            host.Run(() => Shell.Current.GoToAsync("//MatchesPage"));
            // The add button is the ImageButton in the matches page's Shell title view.
            host.Tap(Child<ImageButton>(host, Shell.GetTitleView(host.CurrentPage)));
            Assert.IsType<MatchPage>(host.CurrentPage);
            Pick(host, "HostTeamPicker", Club);
            // Choosing the club on both sides is refused on the form's label, before any save is
            // attempted.
            Pick(host, "GuestTeamPicker", Club);
            Assert.Equal("Maratończyk Brzeźno nie może grać przeciwko sobie", host.Find<Label>("AddAnEventLabel").Text);
            Pick(host, "GuestTeamPicker", "Inny zespół");
            Assert.True(host.Find<Grid>("AddANewTeam").IsVisible);
            // The site serves a generated PNG at /logo.png, so the load from the URL succeeds.
            host.Type("UrlEntry", site.Url + "/logo.png");
            host.Tap(Named<Button>(host, "Wczytaj logo z adresu"));
            host.Type("LoadedName", "Gryf Gdańsk");
            host.Tap(Named<Button>(host, "Dodaj drużynę"));
            Assert.Equal("Gryf Gdańsk", host.Find<Label>("GuestTeamName").Text);
            Pick(host, "MatchTypeName", "Sparing");
            // The match is three days ahead, before m2's seven, so it becomes TheNextMatch on both
            // the matches page and the home page.
            var date = DateTime.Today.AddDays(3);
            var (day, time) = (host.Find<DatePicker>("MatchTerm"), host.Find<TimePicker>("MatchTime"));
            host.Run(() => day.Date = date);
            host.Run(() => time.Time = new TimeSpan(18, 30, 0));
            host.Tap("AddMatchButton");

            Assert.Contains("Sukces!: Mecz został dodany! [/Ok] -> Ok", host.Alerts);
            var added = Assert.IsType<MatchesPage>(host.CurrentPage).TheNextMatch;
            // The date is stored as "yyyy.MM.dd HH:mm", and a new match is stored with -1 host
            // goals.
            Assert.Equal(("Gryf Gdańsk", date.ToString("yyyy.MM.dd") + " 18:30", -1), (added.Guest, Field("Matches/" + added.ID, "date"), added.HostGoals));
            Assert.StartsWith("file://", Field("Matches/" + added.ID, "opponentLogo"));
            Assert.Equal(("Nowy mecz!", Club + " - Gryf Gdańsk"), (Pushed("Matches").Notification.Title, Pushed("Matches").Notification.Body));
            // Activities live in their own document under the season, beside the club's document.
            var activities = (QuerySnapshot)FirebaseFirestore.Instance.Collection("2024_2025").Document("Activities").Collection("Activities").Get().Result;
            Assert.Contains(activities.Documents, x => x.Get("title").ToString() == "Nowy mecz!" && x.Get("tag").ToString() == "Match Adding");
            host.Run(() => Shell.Current.GoToAsync("//MainPage"));
            Assert.Equal(added, ((HomePage)host.CurrentPage).TheNextMatch);
        }

        [Fact]
        public void Add_form_refuses_no_teams_one_team_no_club_no_competition_or_score_and_a_custom_team_without_name_or_logo()
        {
            using var site = new Site();
            var host = Start();
            // This time the form is opened from the flyout's menu item.
            host.Tap(Child<Label>(host, host.Flyout, x => x.Text == "Dodaj mecz"));
            // The first two saves, with no team and then with only a host, both give the same
            // "host and guest" refusal.
            host.Tap("AddMatchButton");
            Pick(host, "HostTeamPicker", Club);
            host.Tap("AddMatchButton");
            Pick(host, "HostTeamPicker", "Inny zespół");
            host.Tap(Named<Button>(host, "Dodaj drużynę"));
            host.Type("LoadedName", "Gryf Gdańsk");
            host.Tap(Named<Button>(host, "Dodaj drużynę"));
            // /none.png is not in Pages, so the site answers 404, and the app gives its
            // invalid-URL refusal.
            host.Type("UrlEntry", site.Url + "/none.png");
            host.Tap(Named<Button>(host, "Wczytaj logo z adresu"));
            // The gallery pick returns a PNG written into the device folder. PhotoPath is cleared
            // afterwards so later picks get no photo.
            Xamarin.Essentials.DeviceGallery.PhotoPath = Path.Combine(host.DeviceDir, "logo.png");
            File.WriteAllBytes(Xamarin.Essentials.DeviceGallery.PhotoPath, Png());
            host.Tap(Named<Button>(host, "Wybierz logo z galerii"));
            Xamarin.Essentials.DeviceGallery.PhotoPath = null;
            host.Tap(Named<Button>(host, "Dodaj drużynę"));
            Assert.Contains("file://", host.Find<FFImageLoading.Forms.CachedImage>("HostTeamImage").Source.ToString());
            Pick(host, "GuestTeamPicker", "Inny zespół");
            host.Type("LoadedName", "Orlęta");
            host.Tap(Named<Button>(host, "Dodaj drużynę"));
            // With two custom teams, the club is on neither side, so both the label and the next
            // save attempt give this refusal.
            Assert.Equal("Maratończyk Brzeźno musi być gospodarzem lub gościem!", host.Find<Label>("AddAnEventLabel").Text);
            host.Tap("AddMatchButton");
            Pick(host, "GuestTeamPicker", Club);
            host.Tap("AddMatchButton");
            Pick(host, "MatchTypeName", "Puchar");
            // An empty host goals field is what makes the save attempt fail with the invalid score
            // refusal.
            host.Type("HostGoals", "");
            host.Tap("AddMatchButton");
            host.Answer("Nie");
            Back(host);

            var refusals = new[] { "Aby dodać mecz musisz wybrać gospodarza i gościa!", "Aby dodać mecz musisz wybrać gospodarza i gościa!", "Musisz podać nazwę drużyny!", "Musisz podać logo drużyny!", "Wprowadzony adres URL jest nieprawidłowy!", "Maratończyk Brzeźno musi być gospodarzem lub gościem!", "Aby dodać mecz musisz wybrać rodzaj rozgrywek", "Podano nieprawidłowy wynik!" };
            // The alerts come in the order of the attempts above, one refusal each, followed by
            // the confirmation that is answered "Nie".
            Assert.Equal(refusals.Select(x => "Błąd!: " + x + " [/Ok] -> Ok").Append("Uwaga!: Czy chcesz dodać ten mecz? [Tak/Nie] -> Nie"), host.Alerts);
            // Nothing is stored, so the collection still holds only the seed's three matches.
            Assert.Equal(3, ((QuerySnapshot)FirebaseFirestore.Instance.Collection("2024_2025").Document(Club).Collection("Matches").Get().Result).Documents.Count);
        }

        [Fact]
        public void Calendar_shows_the_match_days_logos_moves_by_month_and_date_and_a_tapped_day_opens_its_match()
        {
            // A comment subcollection is added under m1, so that its comments tab has one entry to
            // show.
            var host = Start("adam", Seed(club => club["Matches"]["m1"]["__collections__"] = JObject.FromObject(new { Comments = new { c = new { authorID = "p2", content = "Brawo!", date = "2024.12.07.19:00" } } })));
            host.Tap(Child<Label>(host, host.Flyout, x => x.Text == "Kalendarz"));
            var month = host.Find<Label>("MonthName");
            var calendar = host.Find<Grid>("calendar");
            // The cells of the month's days that show a logo: day number and logo.
            (string, string)[] Logos() => host.Run(() => calendar.Children.OfType<StackLayout>().Where(x => x.Children.Count > 1 && ((Label)x.Children[0]).TextColor != Color.FromHex("#aaaaaa"))
                .Select(x => (((Label)x.Children[0]).Text, ((FileImageSource)((ImageButton)x.Children[1]).Source).File)).ToArray());
            Assert.Equal(new DateTime(2024, 12, 1).ToString("MMMM yyyy"), month.Text);
            // The grid has a fixed 49 children for the month.
            Assert.Equal(49, host.Run(() => calendar.Children.Count));
            Assert.Equal(new[] { ("7", "opponent.png") }, Logos());

            // Of the two tappable images, the one with RotationY 0 moves back one month, here from
            // December to November, where m0's day 16 shows a logo.
            host.Tap(Child<View>(host, null, x => x.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && x is FFImageLoading.Forms.CachedImage && x.RotationY == 0));
            Assert.Equal(new DateTime(2024, 11, 1).ToString("MMMM yyyy"), month.Text);
            Assert.Equal(new[] { ("16", "opponent.png") }, Logos());
            var next = DateTime.Today.AddDays(7);
            var picker = host.Find<DatePicker>("DatePickerDate");
            // Setting the date picker jumps the calendar to m2's month, and m2's day shows its
            // logo.
            host.Run(() => picker.Date = next);
            Assert.Equal(next.ToString("MMMM yyyy"), month.Text);
            Assert.Contains((next.Day.ToString(), "opponent.png"), Logos());
            host.Run(() => picker.Date = new DateTime(2024, 12, 20));

            // Day 7 of December 2024 is m1's day. Tapping it opens the swiping window, whose card
            // leads to m1.
            host.Tap(host.Run(() => calendar.Children.OfType<StackLayout>().First(x => x.Children.Count > 1 && ((Label)x.Children[0]).Text == "7")));
            Assert.True(host.Find<View>("SwipingWindow").IsVisible);
            Assert.Equal(new DateTime(2024, 12, 7).ToString("dd MMMM yyyy"), host.Find<Label>("DateInTheSwipingWindow").Text);
            host.Tap(Child<TeamMatchCard>(host).Parent as View);
            Assert.Equal("Orzeł Oliwa", host.Find<Label>("GuestTeamName").Text);
            host.Tap(Child<Label>(host, null, x => x.Text == "Komentarze").Parent as View);
            Assert.Equal(1, host.Run(() => Top().FindByName<StackLayout>("ListOfComments").Children.OfType<SomebodyMessage>().Count()));
        }

        internal static byte[] Png()
        {
            // Encodes a new 40×40 bitmap as PNG, which gives the site and the gallery a valid
            // image file.
            using var bitmap = new SkiaSharp.SKBitmap(40, 40);
            return bitmap.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100).ToArray();
        }

        // The test's own small website on 127.0.0.1 (a free port): its pages by path.
        internal sealed class Site : IDisposable
        {
            /// <summary>
            /// Stays open until Dispose, and closing it ends the serving thread.
            /// </summary>
            readonly System.Net.HttpListener listener = new System.Net.HttpListener();

            /// <summary>
            /// Maps a request's absolute path to a body. A byte[] is sent as it is, a string is
            /// sent as UTF-8, and a missing path gets 404 with an empty body.
            /// </summary>
            public readonly Dictionary<string, object> Pages = new Dictionary<string, object>();

            public Site()
            {
                // Binding to port 0 makes the system choose a free port. The probe is stopped so
                // that the HttpListener can take that port.
                var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                probe.Start();
                Url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                listener.Prefixes.Add(Url + "/");
                listener.Start();
                new System.Threading.Thread(() =>
                {
                    // Serves one request at a time. Once Dispose closes the listener, GetContext
                    // throws and the catch ends the thread.
                    while (listener.IsListening)
                    {
                        try
                        {
                            var context = listener.GetContext();
                            Pages.TryGetValue(context.Request.Url.AbsolutePath, out var page);
                            var body = page as byte[] ?? System.Text.Encoding.UTF8.GetBytes(page as string ?? "");
                            context.Response.StatusCode = page == null ? 404 : 200;
                            context.Response.OutputStream.Write(body);
                            context.Response.Close();
                        }
                        catch
                        {
                            return;
                        }
                    }
                }) { IsBackground = true }.Start();
            }

            public string Url { get; }

            public void Dispose() => listener.Close();
        }
    }
}
