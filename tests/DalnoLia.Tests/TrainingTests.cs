/*
 * End-to-end tests of the trainings page, the training details and the activities feed, each run
 * against a newly started app host that has logged in through the login page. Club builds the
 * store from the repository's seed file and lets a test edit the season before it is loaded. It
 * then starts the app and offers helpers to tap, type and read back what the app wrote to the
 * store. Each test shapes the season first, either trainings with presence lists and comments or a
 * run of activities. It then drives the UI and checks both the pages' properties and the stored
 * documents, polling through Club.Until for writes the app makes off the calling thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DalnoLia.Controls;
using DalnoLia.Droid;
using DalnoLia.Models;
using DalnoLia.Views;
using Firebase.Firestore;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DalnoLia.Tests
{
    // The shipped seed with two players besides the admin (a coach), started and logged in as a device does.
    internal static class Club
    {
        /// <summary>
        /// Key of the season in the seed and root collection of every path Stored builds; Start
        /// hands the object under this key to the data hook.
        /// </summary>
        public const string Season = "2024_2025";
        public const string Admin = "0b6f4d2e-5a41-4c3e-9f7a-2d8c1e4b7a90";
        /// <summary>
        /// Document ids of the two players Start writes into the seed; tests find rows by them and
        /// expect them inside stored presence strings, each id followed by "§".
        /// </summary>
        public const string Piotr = "1f0e2d3c-4b5a-4697-8879-6a5b4c3d2e1f";
        public const string Adam = "2e1d0c9b-8a79-4685-9473-5a4b3c2d1e0f";

        /// <summary>
        /// The order matters: the seed is edited and loaded before the activity starts, so the app
        /// reads the final data. The data hook gets the season after both players are added. The
        /// device hook runs after start and before login. The returned host has already run the
        /// login command with the given credentials.
        /// </summary>
        public static AppHost Start(string email, string password, Action<JObject> data = null, Action<AppHost> device = null)
        {
            // No push server app: the code's own credentials never make one.
            FirebaseAdmin.FirebaseApp.DefaultInstance?.Delete();
            // Parsed anew on each call, so edits made through one test's data hook never reach
            // another start.
            var seed = JObject.Parse(File.ReadAllText(AppHost.RepoFile("stubs", "Android", "firestore-seed.json")));
            var season = (JObject)seed[Season];
            // Both players go into the team document's Players collection, which Docs creates if
            // the seed lacks it; the second player has an empty phone number.
            Docs(season, "Maratończyk Brzeźno", "Players")[Piotr] = Player("Piotr Nowak", "Midfielder", "piotr@dalnolia.pl", "600100200");
            Docs(season, "Maratończyk Brzeźno", "Players")[Adam] = Player("Adam Wiśniewski", "Defender", "adam@dalnolia.pl", "");
            data?.Invoke(season);
            // The whole seed, edits included, becomes the store's contents; this has to come
            // before AppHost.Start.
            FirebaseFirestore.Load(seed.ToString());
            // A new process: the pages' once-per-run flags start cleared.
            HomePage.pageWasOpened = false;
            ChatMenu.LoadedMessages = false;
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            var host = AppHost.Start<MainActivity>();
            device?.Invoke(host);
            // Start must land on the login page; the team command runs before the credentials are
            // set, and they are set inside host.Run like the other UI changes in these tests.
            var login = Assert.IsType<LoginPage>(host.CurrentPage);
            host.Execute(login.TeamCommand);
            host.Run(() =>
            {
                login.PlayerEmail = email;
                login.PlayerPassword = password;
            });
            host.Execute(login.PlayerLoginCommand);
            return host;
        }

        /// <summary>
        /// A non-admin player still in the team, with the password the player tests log in with;
        /// each of the four lists starts as the lone "§", the same value a training with nobody
        /// listed holds.
        /// </summary>
        static JObject Player(string name, string position, string email, string phone) => JObject.FromObject(new
        {
            image = "", name, position, number = "7", email, password = "pilka", phoneNumber = phone, stillInTheTeam = 1, isAdmin = 0,
            presentTrainingsList = "§", undefiniedTrainingsList = "§", absentTrainingsList = "§", matchesList = "§"
        });

        // The documents of a collection under a document of the season.
        public static JObject Docs(JObject season, string document, string collection) => Docs((JObject)(season[document] ??= new JObject()), collection);

        /// <summary>
        /// Follows the seed's layout, where a document's subcollections sit under its
        /// "__collections__" key. Each missing level is created with ??=, and the live child object
        /// is returned, so writes to it land in the seed.
        /// </summary>
        public static JObject Docs(JObject document, string collection)
        {
            var collections = (JObject)(document["__collections__"] ??= new JObject());
            return (JObject)(collections[collection] ??= new JObject());
        }

        /// <summary>
        /// Names alternate document and collection below the season, starting with a document. For
        /// example ("team", "Trainings", "t2", "Comments") resolves to
        /// season/team/Trainings/t2/Comments. The count must be even and at least two, or an index
        /// throws.
        /// </summary>
        public static CollectionReference Stored(params string[] path)
        {
            var collection = FirebaseFirestore.Instance.Collection(Season).Document(path[0]).Collection(path[1]);
            for (int i = 2; i < path.Length; i += 2)
                collection = collection.Document(path[i]).Collection(path[i + 1]);
            return collection;
        }

        /// <summary>
        /// Blocks on the query's task through Result, so it returns what the store holds at the
        /// moment of the call; Until polls it for background writes.
        /// </summary>
        public static IList<DocumentSnapshot> Read(CollectionReference collection) => ((QuerySnapshot)collection.Get().Result).Documents;

        /// <summary>
        /// Null when the field is absent, otherwise the field's value as text.
        /// </summary>
        public static string Field(DocumentReference document, string field) => ((DocumentSnapshot)document.Get().Result).Get(field)?.ToString();

        /// <summary>
        /// Depth-first, the element itself before its logical descendants; used to reach views that
        /// have no name to look up.
        /// </summary>
        public static IEnumerable<Element> All(Element element) => new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(All));

        // A tab: its label, tapped where its gesture is (on the label or the layout around it).
        public static void Tab(AppHost host, string label)
        {
            // Some tabs carry the tap gesture on the label and others on the layout around it, so
            // the parent is tapped when the label has no recognizer.
            var view = host.Find<View>(label);
            host.Tap(view.GestureRecognizers.Count > 0 ? view : (View)view.Parent);
        }

        /// <summary>
        /// Types into the editor inside the message box and runs the box's send command, as the
        /// send button would.
        /// </summary>
        public static void Send(AppHost host, string text)
        {
            var box = host.Find<MessageEntry>("MessageBox");
            var entry = host.Find<Editor>("MessageContentEntry", box);
            host.Run(() => entry.Text = text);
            host.Execute(box.SendMessageCommand);
        }

        /// <summary>
        /// Single throws when the flyout has no label with that text, or more than one.
        /// </summary>
        public static void Menu(AppHost host, string item) => host.Tap(All(host.Flyout).OfType<Label>().Single(l => l.Text == item));

        // Waits for what the app does on other threads (listeners, background sends).
        public static void Until(AppHost host, Func<bool> done)
        {
            // Up to 50 checks with 100 ms sleeps between them, about five seconds in all, each
            // check run through host.Run.
            for (int i = 0; i < 50 && !host.Run(done); i++)
                Thread.Sleep(100);
            // A last check after the loop, so a condition met during the final sleep still passes,
            // and a timeout fails as a plain assertion.
            Assert.True(host.Run(done));
        }
    }

    // The jobs of the trainings page, the training details and the activities feed, from the app's start.
    public class TrainingTests
    {
        /// <summary>
        /// A training date this many days from today at 18:00, in the trainings' date format; for
        /// example, At(2) is the day after tomorrow at "18:00".
        /// </summary>
        static string At(int days) => DateTime.Today.AddDays(days).AddHours(18).ToString("yyyy.MM.dd HH:mm");

        // Five trainings to come and two past ones: Piotr is down as present at three, Adam at one and absent at one.
        static void Trainings(JObject season)
        {
            var trainings = Club.Docs(season, "Maratończyk Brzeźno", "Trainings");
            // Every training gets the same place and added time; presents and absents list ids
            // each followed by "§", or hold "§" alone when nobody is listed.
            void Add(string id, int days, string title, string presents, string absents) => trainings[id] = JObject.FromObject(new
            {
                date = At(days), title, location = "Boisko Brzeźno", description = "", presents, absents, addedTime = "2024.09.01.12.00"
            });
            Add("t1", 2, "Trening taktyczny", Club.Piotr + "§", "§");
            // For i from 2 to 5, 7i−5 gives 9, 16, 23 and 30 days ahead, so t1 at two days is the
            // next training and t2–t5 follow weekly.
            for (int i = 2; i <= 5; i++)
                Add("t" + i, 7 * i - 5, "Trening " + i, "§", "§");
            // Past trainings: t6 at −5 has both players present, and t7 at −12 has Club.Piotr
            // present and Club.Adam absent. Over seven trainings that leaves Club.Piotr with 3
            // present and 4 undecided, and Club.Adam with 1 present, 1 absent and 5 undecided, the
            // numbers the statistics test expects.
            Add("t6", -5, "Trening siłowy", Club.Piotr + "§" + Club.Adam + "§", "§");
            Add("t7", -12, "Gierka", Club.Piotr + "§", Club.Adam + "§");
            // Comments form a subcollection of t2's document, dated yesterday at 20:15 and 20:31;
            // the messages test expects them in that order and "20:15" on the first.
            var comments = Club.Docs((JObject)trainings["t2"], "Comments");
            comments["c1"] = JObject.FromObject(new { authorID = Club.Piotr, content = "Biorę piłki", date = DateTime.Today.AddDays(-1).ToString("yyyy.MM.dd") + ".20:15:00" });
            comments["c2"] = JObject.FromObject(new { authorID = Club.Adam, content = "Ja znaczniki", date = DateTime.Today.AddDays(-1).ToString("yyyy.MM.dd") + ".20:31:00" });
        }

        /// <summary>
        /// Defaults to the admin's seeded credentials; the flyout item must lead to the trainings
        /// page.
        /// </summary>
        static AppHost Open(string email = "admin@dalnolia.pl", string password = "admin123")
        {
            var host = Club.Start(email, password, Trainings);
            Club.Menu(host, "Treningi");
            Assert.IsType<TrainingPage>(host.CurrentPage);
            return host;
        }

        [Fact]
        public void Trainings_page_marks_training_days_in_the_month_pages_its_lists_and_opens_a_training()
        {
            var host = Open();
            var page = (TrainingPage)host.CurrentPage;

            // t1 is the next training, and the future list starts at t2 holding three entries
            // until it is scrolled.
            Assert.Equal("Trening taktyczny", page.TheNextTraining.Title);
            Assert.Equal(new[] { "Trening 2", "Trening 3", "Trening 4" }, page.FutureTrainings.Select(t => t.Title));
            var future = host.Find<ScrollView>("TheFutureTrainingsLayout");
            Assert.True(future.IsVisible);
            // Scrolling far down loads the next page of future trainings, which brings in t5.
            host.Run(() => ((IScrollViewController)future).SetScrolledPosition(0, 5000));
            Assert.Equal("Trening 5", page.FutureTrainings.Last().Title);
            // The previous tab shows t6 as the last training, leaving t7 alone in the past list.
            Club.Tab(host, "PreviousTrainignsLabel");
            Assert.Equal("Trening siłowy", page.TheLastTraining.Title);
            Assert.Equal(new[] { "Gierka" }, page.PastTrainings.Select(t => t.Title));
            Assert.True(host.Find<ScrollView>("ThePreviousTrainingsLayout").IsVisible);

            Club.Tab(host, "CalendarLabel");
            Assert.True(host.Find<AbsoluteLayout>("CalendarLayout").IsVisible);
            var month = host.Find<Label>("MonthName");
            var bar = (StackLayout)month.Parent.Parent;
            var next = page.TheNextTraining.DateDateTime;
            // The date picker is the second child of the grid that holds the month name; setting
            // it moves the calendar to the month of t1.
            host.Run(() => ((DatePicker)((Grid)month.Parent).Children[1]).Date = next.Date);
            Assert.Equal(next.ToString("MMMM yyyy"), month.Text);
            // Marked training days are cells with a tap gesture whose second child is fully
            // opaque. Their count must match the trainings in whatever month t1 falls in.
            var days = host.Find<Grid>("calendar").Children.OfType<StackLayout>().Where(d => d.GestureRecognizers.Count > 0 && d.Children[1].Opacity == 1).ToList();
            Assert.Equal(Constants.Trainings.Count(t => t.DateDateTime.ToString("yyyy.MM") == next.ToString("yyyy.MM")), days.Count);
            // Tapping t1's day selects it as the chosen training and fills the swiping window.
            host.Tap(days.Single(d => ((Label)d.Children[0]).Text == next.Day.ToString()));
            Assert.Equal(next.ToString("dd MMMM yyyy"), host.Find<Label>("DateInTheSwipingWindow").Text);
            Assert.Same(page.TheNextTraining, page.ChoosenTraining);
            // The bar's third child moves one month forward and its first one month back, so two
            // taps back from the following month land one month before t1's.
            host.Tap((View)bar.Children[2]);
            Assert.Equal(next.AddMonths(1).ToString("MMMM yyyy"), month.Text);
            host.Tap((View)bar.Children[0]);
            host.Tap((View)bar.Children[0]);
            Assert.Equal(next.AddMonths(-1).ToString("MMMM yyyy"), month.Text);

            // The window holds t1's only card, which opens its details; the time label shows the
            // 18:00 set by At.
            host.Tap(Club.All(host.Find<View>("SwipingWindow")).OfType<TrainingCard>().Single());
            Assert.IsType<TrainingDetailsPage>(host.CurrentPage);
            Assert.Equal("Trening taktyczny", host.Find<Label>("TrainingTitleLabel").Text);
            Assert.Equal("Boisko Brzeźno", host.Find<Label>("TrainingPlaceForPlayers").Text);
            Assert.Equal("18:00", host.Find<Label>("TimeLabel").Text);
        }

        [Fact]
        public void Training_statistics_count_presence_per_player_for_the_full_season_or_a_chosen_period()
        {
            var host = Open();
            var page = (TrainingPage)host.CurrentPage;
            string Board() => string.Join(", ", page.Leaderboard.Select(c => c.Place + c.Player.Name1 + " " + c.Content));

            Club.Tab(host, "StatisticsLabel");
            // With no period chosen all seven trainings count.
            Assert.Equal("Liczba treningów: 7", host.Find<Label>("NumberOfTrainings").Text);
            Assert.Equal("1.Piotr 3, 2.Adam 1", Board());
            Assert.Equal(new float[] { 1, 2, 1 }, host.Find<Microcharts.Forms.ChartView>("ChartView").Chart.Entries.Select(e => e.Value));
            Assert.True(host.Find<View>("GraphView").IsVisible);
            // The absent and undecided tabs re-rank the same players: undecided is seven minus
            // each player's marked trainings.
            Club.Tab(host, "AbsentLabel");
            Assert.Equal("1.Adam 1, 2.Piotr 0", Board());
            Club.Tab(host, "UndefiniedLabel");
            Assert.Equal("1.Adam 5, 2.Piotr 4", Board());

            // With no period entered the button only alerts.
            host.Tap("ChoosenPeriodButton");
            Assert.Contains(host.Alerts, a => a.Contains("Musisz podać zakres dat!"));
            var from = host.Find<DatePicker>("DatePickerFrom");
            var to = host.Find<DatePicker>("DatePickerTo");
            // A start after the end is refused with an alert, and the full-season count stays
            // shown.
            host.Run(() => from.Date = DateTime.Today.AddDays(-1));
            host.Run(() => to.Date = DateTime.Today.AddDays(-14));
            host.Tap("ChoosenPeriodButton");
            Assert.Contains(host.Alerts, a => a.Contains("Data rozpoczęcia musi być wcześniejsza"));
            Assert.Equal("Liczba treningów: 7", host.Find<Label>("NumberOfTrainings").Text);

            // From −14 to −1 covers only t6 and t7: two trainings, Club.Piotr present at both,
            // Club.Adam present at one and absent at the other.
            host.Run(() => from.Date = DateTime.Today.AddDays(-14));
            host.Run(() => to.Date = DateTime.Today.AddDays(-1));
            host.Tap("ChoosenPeriodButton");
            Assert.Equal("Liczba treningów: 2", host.Find<Label>("NumberOfTrainings").Text);
            Assert.Equal("1.Piotr 2, 2.Adam 1", Board());
            Club.Tab(host, "AbsentLabel");
            Assert.Equal("1.Adam 1, 2.Piotr 0", Board());

            host.Tap("FullSeasonPeriod");
            Assert.Equal("Liczba treningów: 7", host.Find<Label>("NumberOfTrainings").Text);
        }

        [Fact]
        public void Training_details_admin_adds_a_training_with_title_and_place_edits_and_deletes_it()
        {
            var host = Open();
            // The page left by its back button and opened again: only the new one takes the reloads.
            var left = (TrainingPage)host.CurrentPage;
            host.Execute(left.BackCommand);
            Club.Menu(host, "Treningi");
            var list = (TrainingPage)host.CurrentPage;
            host.Tap("AddTrainingAdminButton");
            var page = Assert.IsType<TrainingDetailsPage>(host.CurrentPage);
            Assert.Equal("Dodawanie treningu", host.Find<Label>("ActionText").Text);
            Assert.Equal(new[] { "Adam Wiśniewski", "Piotr Nowak" }, page.UndefiniedPlayers.Select(p => p.Name).OrderBy(n => n));
            var title = host.Find<Editor>("TrainingTitle");
            var place = host.Find<Editor>("TrainingPlace");

            // With both fields empty the place alert comes first; with only the place filled the
            // title alert shows and the page stays open.
            host.Tap("AddTrainingButton");
            Assert.Contains(host.Alerts, a => a.Contains("Musisz podać miejsce treningu"));
            host.Run(() => place.Text = "Hala MOSiR");
            host.Tap("AddTrainingButton");
            Assert.Contains(host.Alerts, a => a.Contains("Musisz podać nazwę treningu"));
            Assert.Same(page, host.CurrentPage);
            var date = host.Find<DatePicker>("TrainingDate");
            var time = host.Find<TimePicker>("TrainingTime");
            // Three days ahead puts the new training between t1 at two days and t2 at nine.
            host.Run(() =>
            {
                title.Text = "Trening wieczorny";
                date.Date = DateTime.Today.AddDays(3);
                time.Time = new TimeSpan(19, 30, 0);
            });
            host.Tap("AddTrainingButton");
            Assert.Contains(host.Alerts, a => a.Contains("Trening został dodany"));
            Assert.Same(list, host.CurrentPage);
            var trainings = Club.Stored("Maratończyk Brzeźno", "Trainings");
            var added = Club.Read(trainings).Single(d => d.Get("title")?.ToString() == "Trening wieczorny");
            // The stored date joins the picked day and time in "yyyy.MM.dd HH:mm".
            Assert.Equal(DateTime.Today.AddDays(3).ToString("yyyy.MM.dd") + " 19:30", added.Get("date").ToString());
            // The new id is added to the players' undecided lists; the check reads Club.Adam's.
            Assert.Contains(added.Id, Club.Field(Club.Stored("Maratończyk Brzeźno", "Players").Document(Club.Adam), "undefiniedTrainingsList"));
            // The reopened page shows the new training first among the future ones, while the page
            // left earlier still shows t2.
            Assert.Equal("Trening wieczorny", list.FutureTrainings[0].Title);
            Assert.Equal("Trening 2", left.FutureTrainings[0].Title);
            // The activity is written in the background, so it is polled for.
            Club.Until(host, () => Club.Read(Club.Stored("Activities", "Activities")).Any(a => a.Get("title").ToString() == "Nowy trening!"));

            // The first row of the rest of the future list is now the added training.
            host.Tap((View)host.Find<StackLayout>("RestFutureTrainings").Children[0]);
            Assert.IsType<TrainingDetailsPage>(host.CurrentPage);
            // The edit button toggles: the first tap enters edit mode with delete shown, and the
            // second saves and returns to the info mode.
            host.Tap("EditTraining");
            Assert.Equal("Edytowanie treningu", host.Find<Label>("ActionText").Text);
            Assert.True(host.Find<Button>("DeleteTraining").IsVisible);
            title = host.Find<Editor>("TrainingTitle");
            host.Run(() => title.Text = "Trening na hali");
            host.Tap("EditTraining");
            Assert.Contains(host.Alerts, a => a.Contains("Zmiany zostały zapisane"));
            Assert.Equal("Informacje o treningu", host.Find<Label>("ActionText").Text);
            Assert.Equal("Trening na hali", Club.Field(trainings.Document(added.Id), "title"));
            Club.Until(host, () => Club.Read(Club.Stored("Activities", "Activities")).Any(a => a.Get("title").ToString() == "Zmiany w treningu!"));

            // Delete is tapped from edit mode, where it was shown visible above.
            host.Tap("EditTraining");
            host.Tap("DeleteTraining");
            Assert.Contains(host.Alerts, a => a.Contains("Trening został usunięty"));
            Assert.Same(list, host.CurrentPage);
            // Deletion clears the document, the shared Constants.Trainings list and the list page,
            // where t2 is first again.
            Assert.DoesNotContain(Club.Read(trainings), d => d.Id == added.Id);
            Assert.DoesNotContain(Constants.Trainings, t => t.ID == added.Id);
            Assert.Equal("Trening 2", list.FutureTrainings[0].Title);
        }

        // A row of a presence list: its option button, or the buttons its swipe reveals.
        static ImageButton Option(View row) => (ImageButton)((StackLayout)((SwipeView)row).Content).Children[2];

        /// <summary>
        /// The buttons revealed by a row's right swipe, found anywhere inside the first right
        /// item's content.
        /// </summary>
        static IEnumerable<Button> Swiped(View row) => Club.All((Element)((SwipeItemView)((SwipeView)row).RightItems[0]).Content).OfType<Button>();

        [Fact]
        public void Training_details_player_marks_his_own_presence()
        {
            var host = Open("piotr@dalnolia.pl", "pilka");
            var list = (TrainingPage)host.CurrentPage;
            // A player sees no add button and, in the details, no edit button.
            Assert.False(host.Find<ImageButton>("AddTrainingAdminButton").IsVisible);
            // The first card in the future layout is t1's, where this player is listed present.
            host.Tap(Club.All(host.Find<ScrollView>("TheFutureTrainingsLayout")).OfType<TrainingCard>().First());
            var page = Assert.IsType<TrainingDetailsPage>(host.CurrentPage);
            Assert.False(host.Find<ImageButton>("EditTraining").IsVisible);
            Assert.Equal(new[] { "Piotr Nowak" }, page.PresentPlayers.Select(p => p.Name));
            Club.Tab(host, "UndefiniedLabel");
            // The option button is hidden on another player's row.
            Assert.False(Option(host.Find<StackLayout>("ListOfUndefiniedPlayers").Children[0]).IsVisible);
            Club.Tab(host, "PresentLabel");

            // The option on his own row opens the window with no reminder button.
            host.Tap(Option(host.Find<StackLayout>("ListOfPresentPlayers").Children[0]));
            Assert.True(host.Find<View>("ChangeThePresenceWindow").IsVisible);
            Assert.Equal("Zmiana obecności", host.Find<Label>("PresenceInWindowText").Text);
            Assert.False(host.Find<Button>("NotificationsButton").IsVisible);
            // Marking absent moves him on the page and in the store: t1's presents go back to "§",
            // its absents hold his id, and his absent list becomes "t1§".
            host.Tap("AbsentButton2");
            Assert.False(host.Find<View>("ChangeThePresenceWindow").IsVisible);
            Assert.Empty(page.PresentPlayers);
            Assert.Equal(new[] { "Piotr Nowak" }, page.AbsentPlayers.Select(p => p.Name));
            var t1 = Club.Stored("Maratończyk Brzeźno", "Trainings").Document("t1");
            Assert.Equal(("§", Club.Piotr + "§"), (Club.Field(t1, "presents"), Club.Field(t1, "absents")));
            Assert.Equal("t1§", Club.Field(Club.Stored("Maratończyk Brzeźno", "Players").Document(Club.Piotr), "absentTrainingsList"));
            // The list page, still on the stack, shows the crossed icon for the next training.
            Assert.Equal("crossed.png", list.TheNextTraining.PlayerPresence);
            Club.Until(host, () => Club.Read(Club.Stored("Activities", "Activities")).Any(a => a.Get("title").ToString() == "Piotr Nowak nie będzie na treningu" && a.Get("tag").ToString() == "Training Presence"));
        }

        [Fact]
        public void Training_details_admin_changes_presence_reminds_a_player_and_reads_and_sends_messages()
        {
            var host = Open();
            // With no training added, the first row of the rest of the future list is t2.
            host.Tap((View)host.Find<StackLayout>("RestFutureTrainings").Children[0]);
            var page = Assert.IsType<TrainingDetailsPage>(host.CurrentPage);
            Assert.Equal("Trening 2", host.Find<Label>("TrainingTitleLabel").Text);
            Club.Tab(host, "UndefiniedLabel");
            var undecided = host.Find<StackLayout>("ListOfUndefiniedPlayers");
            // Rows are bound to PlayerFirebase values, so Club.Adam's row is found by its ID.
            var adam = undecided.Children.Single(r => ((PlayerFirebase)r.BindingContext).ID == Club.Adam);
            // The swipe's present button replaces t2's lone "§" with Club.Adam's id followed by
            // "§".
            host.Tap(Swiped(adam).Single(b => b.Text == "Obecny"));
            Assert.Equal(new[] { "Adam Wiśniewski" }, page.PresentPlayers.Select(p => p.Name));
            Assert.Equal(Club.Adam + "§", Club.Field(Club.Stored("Maratończyk Brzeźno", "Trainings").Document("t2"), "presents"));

            // Only Club.Piotr is left undecided, so Single finds his row.
            host.Tap(Option(undecided.Children.Single()));
            Assert.Equal("Obecność zawodnika", host.Find<Label>("PresenceInWindowText").Text);
            Assert.Equal("Piotr Nowak", host.Find<Label>("ChangeThePresenceName").Text);
            // The admin's window has a reminder button; sending one alerts and closes the window.
            host.Tap("NotificationsButton");
            Assert.Contains(host.Alerts, a => a.Contains("Powiadomienie zostało wysłane"));
            Assert.False(host.Find<View>("ChangeThePresenceWindow").IsVisible);

            Club.Tab(host, "MessagesLabel");
            var messages = host.Find<StackLayout>("ListOfMessages");
            // Comments load asynchronously, so the list's visibility is polled.
            Club.Until(host, () => messages.IsVisible);
            Assert.Equal(new[] { "Biorę piłki", "Ja znaczniki" }, messages.Children.OfType<SomebodyMessage>().Select(m => m.Message.Content));
            Assert.Equal("20:15", host.Find<Label>("DateMsg", messages.Children.OfType<SomebodyMessage>().First()).Text);
            // The sent text shows as the user's own message, becomes t2's third stored comment and
            // an activity tagged "Training Message".
            Club.Send(host, "Zbiórka 17:45");
            var sent = messages.Children.OfType<UserMessage>().Single();
            Assert.Equal("Zbiórka 17:45", sent.Message.Content);
            Assert.Equal(3, Club.Read(Club.Stored("Maratończyk Brzeźno", "Trainings", "t2", "Comments")).Count);
            Club.Until(host, () => Club.Read(Club.Stored("Activities", "Activities")).Any(a => a.Get("title").ToString() == "Jan Kowalski: Zbiórka 17:45" && a.Get("tag").ToString() == "Training Message"));
        }

        // Twelve activities, an hour apart, of all kinds in turn.
        static void Activities(JObject season)
        {
            // Tags cycle by i % 6, so even entries are training kinds and odd ones match kinds;
            // Presence falls on 0 and 3, Adding on 4 and 1, Message on 2 and 5.
            var tags = new[] { "Training Presence", "Match Adding", "Training Message", "Match Presence", "Training Adding", "Match Message" };
            var activities = Club.Docs(season, "Activities", "Activities");
            // Entry 0 is the newest, an hour old, and entry 11 is twelve hours old; authors
            // alternate, so entry 1 is Club.Adam's.
            for (int i = 0; i < 12; i++)
                activities["a" + i] = JObject.FromObject(new
                {
                    date = DateTime.Now.AddHours(-i - 1).ToString("yyyy.MM.dd.HH.mm"), title = tags[i % 6], content = i.ToString(), authorID = i % 2 == 0 ? Club.Piotr : Club.Adam, tag = tags[i % 6]
                });
        }

        [Fact]
        public void Activities_feed_shows_the_newest_first_more_on_scroll_and_filters_by_tab_and_kind()
        {
            var host = Club.Start("piotr@dalnolia.pl", "pilka", Activities);
            Club.Menu(host, "Aktywności");
            var page = Assert.IsType<ActivitiesPage>(host.CurrentPage);
            var list = host.Find<ListView>("ListV");
            // Waits until the shown contents, joined with commas, equal the given text.
            void Shows(string contents) => Club.Until(host, () => string.Join(",", page.Activities.Select(a => a.Content)) == contents);

            // The first page holds the ten newest.
            Shows("0,1,2,3,4,5,6,7,8,9");
            Assert.True(list.IsVisible);
            Assert.Equal("Adam Wiśniewski", page.Activities[1].PlayerFirebase.Name);
            // The tenth cell appearing loads the last two entries.
            host.Run(() => list.SendCellAppearing(list.TemplatedItems[9]));
            Shows("0,1,2,3,4,5,6,7,8,9,10,11");

            // Two tabs tapped quickly: the second before the first one's entries arrive.
            var tabs = new[] { "MatchesLabel", "TrainingsLabel" }.Select(l => host.Find<View>(l)).Select(v => v.GestureRecognizers.Count > 0 ? v : (View)v.Parent).ToList();
            // Both taps go in one host.Run, and the feed must end on the trainings tab's entries,
            // the second tap's.
            host.Run(() => tabs.ForEach(t => ((TapGestureRecognizer)t.GestureRecognizers[0]).SendTapped(t)));
            // The even entries 0 to 8 are the training kinds among those asserted.
            Shows("0,2,4,6,8");
            Assert.True(host.Find<View>("DetailedNavigation").IsVisible);
            // Training Presence entries fall where i % 6 is 0, here 0 and 6.
            Club.Tab(host, "PresencesLabel");
            Shows("0,6");
            Club.Tab(host, "MatchesLabel");
            Shows("1,3,5,7,9");
            // Within matches, Match Message is shown only for 5, and Match Adding below for 1 and
            // 7.
            Club.Tab(host, "MessagesLabel");
            Shows("5");
            Club.Tab(host, "AddingsLabel");
            Shows("1,7");
            // All restores the first page and hides the second row of tabs.
            Club.Tab(host, "AllLabel");
            Shows("0,1,2,3,4,5,6,7,8,9");
            Assert.False(host.Find<View>("DetailedNavigation").IsVisible);
        }

        // Ten training messages, then a match added and a match presence, so the match entries lie past the first page.
        static void MatchActivitiesPastTheFirstPage(JObject season)
        {
            // Entries 0–9 are training messages; 10 is a match added and 11 a match presence, the
            // two oldest and outside the first page of ten.
            var activities = Club.Docs(season, "Activities", "Activities");
            for (int i = 0; i < 12; i++)
                activities["a" + i] = JObject.FromObject(new
                {
                    date = DateTime.Now.AddHours(-i - 1).ToString("yyyy.MM.dd.HH.mm"), title = "", content = i.ToString(), authorID = Club.Piotr, tag = i < 10 ? "Training Message" : i == 10 ? "Match Adding" : "Match Presence"
                });
        }

        [Fact]
        public void Activities_since_the_last_opening_are_marked_new_and_a_filter_finds_entries_past_the_first_page()
        {
            var host = Club.Start("piotr@dalnolia.pl", "pilka", MatchActivitiesPastTheFirstPage);
            Club.Menu(host, "Aktywności");
            var page = Assert.IsType<ActivitiesPage>(host.CurrentPage);
            // On the first opening every entry of the first page is marked new.
            Club.Until(host, () => page.Activities.Count == 10);
            Assert.All(page.Activities, a => Assert.True(a.IsNew));
            Club.Tab(host, "MatchesLabel");
            // The match filter finds 10 and 11 even though the first page held neither.
            Club.Until(host, () => string.Join(",", page.Activities.Select(a => a.Content)) == "10,11");
            Club.Tab(host, "PresencesLabel");
            Club.Until(host, () => string.Join(",", page.Activities.Select(a => a.Content)) == "11");

            // Written through the app's own activity writer and dated a minute ahead, so it is
            // newer than the first opening.
            host.Run(() => new DalnoLia.Droid.Dependencies.FirestoreActivity().Insert(new ActivityFirebase { Date = DateTime.Now.AddMinutes(1).ToString("yyyy.MM.dd.HH.mm"), Title = "", Content = "later", AuthorID = Club.Piotr, Tag = "Match Adding" }));
            // The second start reuses the first host's device directory, so what the first run
            // saved there carries over and only the inserted entry is new.
            var again = AppHost.Start<MainActivity>(deviceDir: host.DeviceDir);
            Club.Menu(again, "Aktywności");
            page = Assert.IsType<ActivitiesPage>(again.CurrentPage);
            Club.Until(again, () => page.Activities.Count == 10);
            Assert.Equal(new[] { "later" }, page.Activities.Where(a => a.IsNew).Select(a => a.Content));
        }
    }
}
