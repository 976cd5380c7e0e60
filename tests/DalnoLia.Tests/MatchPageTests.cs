/*
 * Drives the match page from app start through AppHost, as an admin, a player or a fan, on a club
 * seeded by MatchTests. Each test starts a host with a user and a Seed change, taps cards, tabs
 * and buttons, types into entries and sets dialog answers. It then checks four things: which views
 * show, the texts of alerts, the fields written to the match and player documents, and the pushed
 * notifications. The static helpers find views by name, reach list rows and swipe buttons, and
 * measure a player's statistics before and after. Dispose runs NoCrash after every test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DalnoLia.Controls;
using DalnoLia.Models;
using DalnoLia.Views;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;
using static DalnoLia.Tests.MatchTests;

namespace DalnoLia.Tests
{
    // The match page's jobs as a fan, a player and an admin, each from the app's start on the small club of MatchTests.
    public class MatchPageTests : IDisposable
    {
        /// <summary>
        /// NoCrash comes from the static import of MatchTests, so every test ends with that check,
        /// whether it passed or not.
        /// </summary>
        public void Dispose() => NoCrash();

        // The match opened from the matches tab (its played or future list), as a user taps it.
        static MatchPage Open(AppHost host, string id)
        {
            // Goes to the matches tab by absolute route first, so Open works whatever page is
            // current.
            host.Run(() => Shell.Current.GoToAsync("//MatchesPage"));
            // A HostGoals of -1 marks a match not yet played, which stays on the tab's default
            // list. Any other score means played, so the parent of the "Rozegrane" label is tapped
            // to switch lists. For example, m1 (2:1) needs the switch and m2 does not.
            if (Constants.TeamMatches.Single(x => x.ID == id).HostGoals != -1)
            {
                host.Tap(Named<Label>(host, "Rozegrane").Parent as View);
            }
            host.Tap(Card(host, id));
            // Fails the test unless the tap pushed a MatchPage, and gives the page typed for
            // direct checks of its lists.
            return Assert.IsType<MatchPage>(host.CurrentPage);
        }

        static bool Visible(AppHost host, string name) => host.Find<VisualElement>(name).IsVisible;

        // Which of the named views show.
        static string[] Shown(AppHost host, params string[] names) => host.Run(() => names.Where(x => Top().FindByName<VisualElement>(x).IsVisible).ToArray());

        // The texts the named labels, entries and pitch places show.
        static string[] Texts(AppHost host, params string[] names) => host.Run(() => names.Select(x => Top().FindByName(x) switch { Label l => l.Text, InputView i => i.Text, PlayerOnThePitch p => p.PlayerName, _ => null }).ToArray());

        // The row of a player list (ListView cells, made as the list shows them).
        static View Row(AppHost host, string list, string playerID)
        {
            return host.Run(() =>
            {
                var view = Top().FindByName<ListView>(list);
                // Finds the player's index by ID in the bound items and takes the templated cell
                // at the same index. An ID not in the list gives -1 as the index.
                return ((ViewCell)((ITemplatedItemsView<Cell>)view).TemplatedItems[view.ItemsSource.Cast<Player>().ToList().FindIndex(x => x.ID == playerID)]).View;
            });
        }

        // A button that swiping a row of a presence list reveals.
        static Button Swiped(AppHost host, string list, int row, string text)
        {
            // Each child of the presence StackLayout is a SwipeView. The first right item's
            // content layout holds the buttons, and the first one with the given text is returned.
            // The row is counted from zero.
            return host.Run(() => ((Layout<View>)((SwipeItemView)((SwipeView)Top().FindByName<StackLayout>(list).Children[row]).RightItems[0]).Content).Children.OfType<Button>().First(x => x.Text == text));
        }

        /// <summary>
        /// Taps the label's parent, as Open does for "Rozegrane", since the tap is handled by the
        /// enclosing view.
        /// </summary>
        static void Tab(AppHost host, string text) => host.Tap(Named<Label>(host, text).Parent as View);

        /// <summary>
        /// Reads five counters from Players/&lt;id&gt; in a fixed order: goals, assists, yellow
        /// cards, minutes, matches in squad.
        /// </summary>
        static int[] Stats(string player) => new[] { "numberOfGoals", "numberOfAssists", "numberOfYellowCards", "numberOfMinutes", "numberOfMatchesInSquad" }.Select(x => (int)Doc("Players/" + player).Get(x)).ToArray();

        /// <summary>
        /// Current minus earlier value, counter by counter. For example, minutes 90 before and 0
        /// after gives -90.
        /// </summary>
        static int[] Change(int[] before, string player) => Stats(player).Zip(before, (a, b) => a - b).ToArray();

        [Fact]
        public void Match_page_shows_header_score_pitch_squad_bench_events_and_minutes_to_an_admin_a_player_and_a_fan()
        {
            var host = Start();
            var page = Open(host, "m1");
            // pos1 and pos10 are pitch places, read through PlayerName rather than a label text.
            Assert.Equal(new[] { MatchTests.Club, "Orzeł Oliwa", "Klasa A", "2", "1", "Adam Nowak", "Michał Kamiński" }, Texts(host, "HostTeamName", "GuestTeamName", "MatchType", "HostGoals", "GuestGoals", "pos1", "pos10"));
            Assert.Equal(new[] { "p1", "p2", "p3" }, page.Squad.Select(x => x.ID));
            Assert.Equal(new[] { "p4" }, page.Bench.Select(x => x.ID));
            // Minutes follow squad order, then bench: p1 90, p2 60, p3 90, and p4 30 from the
            // bench.
            Assert.Equal(new[] { 90, 60, 90, 30 }, page.Squad.Concat(page.Bench).Select(x => x.OldNumberOfMinutes));
            Assert.Equal(new[] { 23, 38, 60, 60, 77 }, page.Squad.Concat(page.Bench).SelectMany(x => x.PlayerEvents).Select(x => x.Minute).OrderBy(x => x));
            Assert.Equal(5, page.HostEvents.Count);
            Assert.Equal("Jakub Mazur", page.GuestEvents.Single().Content);
            var hostEvents = host.Find<StackLayout>("HostEventsLayout");
            // Only three of the five host events show until ShowMoreLess is tapped.
            Assert.Equal(3, host.Run(() => hostEvents.Children.Count));
            host.Tap("ShowMoreLess");
            Assert.Equal(5, host.Run(() => hostEvents.Children.Count));
            var views = new[] { "ThePitch", "PlayedMatch", "MatchThePreparations", "AboutMatchView", "EditMatchButton", "FutureMatch", "PreparationsView", "OnlyForFansMatch", "LoadingScreen", "DeleteTheMatch", "SquadEditButton" };
            // The admin sees the first five views of the list and none of the last six.
            Assert.Equal(views.Take(5), Shown(host, views));

            host = Start("adam", "");
            // The card is tapped straight from the start page, without Open, since Start lands
            // where m2's card is reachable.
            host.Tap(Card(host, "m2"));
            // A player opening a future match gets only the future and preparations views, with no
            // editing.
            Assert.Equal(new[] { "FutureMatch", "PreparationsView" }, Shown(host, views));
            Assert.Equal(new[] { "Zbiórka o 16:00" }, Texts(host, "InfoForThePlayersText"));

            // The stored events end in a part without '|', which is passed over.
            host = Start("fan", Seed(club => club["Matches"]["m1"]["events"] += "Gol"));
            // For the fan the future match's card is disabled, so only the played m1 opens.
            Assert.False(Card(host, "m2").IsEnabled);
            host.Tap(Card(host, "m1"));
            Assert.Equal(new[] { "ThePitch", "PlayedMatch", "AboutMatchView", "OnlyForFansMatch" }, Shown(host, views));
            // The appended fragment adds no event, and the count stays at the stored five.
            Assert.Equal(5, ((MatchPage)host.CurrentPage).HostEvents.Count);
        }

        [Fact]
        public void Admin_edits_a_match_and_saves_then_deletes_it_with_the_players_statistics_taken_back()
        {
            var host = Start();
            // Statistics are read before any change, so Change later gives what saving and
            // deleting did.
            var before = new[] { "p2", "p3", "p4" }.Select(Stats).ToList();
            Open(host, "m1");
            host.Tap("EditMatchButton");
            // A non-numeric score is refused on save with the "nieprawidłowy wynik" alert, and
            // edit mode stays open. The second tap below re-enters it, and the valid score is then
            // typed.
            host.Type("HostGoals", "x");
            host.Tap("EditMatchButton");
            host.Type("HostGoals", "3");
            var time = host.Find<TimePicker>("MatchTime");
            host.Run(() => time.Time = new TimeSpan(18, 0, 0));
            // Sets the answer for the confirmation raised by the save that follows.
            host.Answer("Tak");
            host.Tap("EditMatchButton");
            // The date is stored as "yyyy.MM.dd HH:mm"; changing only the time to 18:00 keeps the
            // day.
            Assert.Equal(("3", "2024.12.07 18:00"), (Field("Matches/m1", "hostGoals"), Field("Matches/m1", "date")));
            Assert.Contains("Błąd!: Podano nieprawidłowy wynik! [/Ok] -> Ok", host.Alerts);
            Assert.Contains("Sukces!: Zmiany zostały zapisane! [/Ok] -> Ok", host.Alerts);
            // Saving pushes to the "Matches" topic, with the two team names as the body.
            Assert.Equal(("Zmiany w meczu!", MatchTests.Club + " - Orzeł Oliwa"), (Pushed("Matches").Notification.Title, Pushed("Matches").Notification.Body));
            // After a successful save the score entry is hidden again.
            Assert.False(Visible(host, "HostGoals"));

            host.Tap("EditMatchButton");
            // Unsaved edits: p3, who scored, leaves the line-up and p2 gets a goal; only what was saved is taken back.
            host.Tap("SquadEditButton");
            host.Tap(Row(host, "PlayersToBeChoosen", "p3"));
            // The image button inside AboutMatchView opens the events window used by AddEvent.
            host.Tap(Child<ImageButton>(host, "AboutMatchView"));
            AddEvent(host, "p2", "Gol", "50");
            host.Answer("Tak");
            host.Tap("DeleteTheMatch");
            Assert.Contains("Sukces!: Mecz został usunięty! [/Ok] -> Ok", host.Alerts);
            Assert.False(Doc("Matches/m1").Exists());
            Assert.IsType<MatchesPage>(host.CurrentPage);
            // For p2: the yellow card at 38, 60 minutes and one squad appearance are taken back.
            // The unsaved goal at 50 is not.
            Assert.Equal(new[] { 0, 0, -1, -60, -1 }, Change(before[0], "p2"));
            // For p3: the saved goal, 90 minutes and the squad appearance are taken back, although
            // p3 was removed from the line-up before deleting.
            Assert.Equal(new[] { -1, 0, 0, -90, -1 }, Change(before[1], "p3"));
            // For p4, on the bench: the goal and 30 minutes are taken back; the matches-in-squad
            // counter is unchanged.
            Assert.Equal(new[] { -1, 0, 0, -30, 0 }, Change(before[2], "p4"));
        }

        [Fact]
        public void Squad_bench_pitch_events_and_a_substitution_update_the_players_statistics_when_a_league_match_is_saved()
        {
            var host = Start();
            var before = new[] { "p1", "p2", "p3", "p4" }.Select(Stats).ToList();
            Open(host, "m0");
            host.Tap("EditMatchButton");
            // Adds p4 to the bench and closes the picker with its "X" label.
            host.Tap("BenchEditButton");
            host.Tap(Row(host, "PlayersToBeChoosen", "p4"));
            host.Tap(Child<Label>(host, "AddPlayersWindow", x => x.Text == "X"));
            var pitch = host.Find<Switch>("PitchSwitcher");
            // Turning the pitch switch shows the pitch, where tapping a place opens the player
            // picker for that place.
            host.Run(() => pitch.IsToggled = true);
            host.Tap("pos1");
            host.Tap(Row(host, "PlayersToBeChoosen", "p1"));
            Assert.Equal("Adam Nowak", host.Find<PlayerOnThePitch>("pos1").PlayerName);

            host.Tap(Child<ImageButton>(host, "AboutMatchView"));
            AddEvent(host, "p1", "Asysta", "10");
            host.Tap(Named<Label>(host, "Dodaj zmianę"));
            // The first player tapped comes on and the second goes off, as the stored events at
            // the end show.
            host.Tap(Row(host, "PlayersForSubstitute", "p4"));
            host.Tap(Row(host, "PlayersForSubstitute", "p2"));
            host.Type("SubstituteMinute", "70");
            host.Tap(Named<Button>(host, "Dodaj zmianę"));
            Assert.Contains("Sukces!: Zmiana została dodana [/Ok] -> Ok", host.Alerts);
            AddEvent(host, "p4", "Gol", "80");
            host.Answer("Nie");
            host.Tap("EditMatchButton");

            // Squad entries are stored as ID(place), with # for no place, and bench entries end in
            // §. For example, p1 placed at pos1 gives "p1(pos1)".
            Assert.Equal(("p1(pos1)p2(#)p3(#)", "p4§"), (Field("Matches/m0", "squad"), Field("Matches/m0", "bench")));
            // Events are stored as type|player(minute) and concatenated. p3's goal at 10 was
            // already stored in m0, and the new ones follow in the order added.
            Assert.Equal("Gol|p3(10)Asysta|p1(10)Wejście na boisko|p4(70)Zejście na ławkę|p2(70)Gol|p4(80)", Field("Matches/m0", "events"));
            // p1 gains only the assist: the stored statistics change by what the save adds.
            Assert.Equal(new[] { 0, 1, 0, 0, 0 }, Change(before[0], "p1"));
            // p2 went off at 70 of 90, so 20 minutes are taken away.
            Assert.Equal(new[] { 0, 0, 0, -20, 0 }, Change(before[1], "p2"));
            // p3's goal was already stored, so saving again changes none of p3's counters.
            Assert.Equal(new[] { 0, 0, 0, 0, 0 }, Change(before[2], "p3"));
            // p4 gains the goal at 80 and the 20 minutes from coming on at 70.
            Assert.Equal(new[] { 1, 0, 0, 20, 0 }, Change(before[3], "p4"));
        }

        // In the open events window: the player, the type, the minute, then "Dodaj".
        static void AddEvent(AppHost host, string playerID, string type, string minute)
        {
            // The event's player is chosen first, then its type by label text, then the minute;
            // "Dodaj" adds it.
            host.Tap(Row(host, "PlayersForEvents", playerID));
            host.Tap(Child<Label>(host, "AddEventWindow", x => x.Text == type));
            host.Type("EventMinute", minute);
            host.Tap(Child<Button>(host, "AddEventWindow", x => x.Text == "Dodaj"));
        }

        [Fact]
        public void Presence_is_marked_by_the_player_changed_by_an_admin_who_reminds_an_undecided_player()
        {
            // Ten chat notices newer than any answer: the answers are on the feed's second page.
            var host = Start("piotr", Seed(club => club.Root["2024_2025"]["Activities"] = JObject.FromObject(new { __collections__ = new { Activities = new JObject(Enumerable.Range(0, 10).Select(i =>
                new JProperty("n" + i, JObject.FromObject(new { date = DateTime.Now.AddHours(1).ToString("yyyy.MM.dd.HH.mm"), title = "Adam Nowak: Hej", content = "Sokół Wrzeszcz - " + MatchTests.Club, authorID = "p1", tag = "Match Message" })))) } })));
            // The user "piotr" is p2, as the presence notification's name shows; p2 starts as
            // absent and p1 as present.
            host.Tap(Card(host, "m2"));
            Tab(host, "Obecność");
            var page = (MatchPage)host.CurrentPage;
            Assert.Equal(("p1", "p2"), (page.PresentPlayers.Single().ID, page.AbsentPlayers.Single().ID));
            host.Tap("UndefiniedLabel");
            Assert.True(Visible(host, "ListOfUndefiniedPlayers"));
            Assert.Equal(new[] { "p3", "p4" }, page.UndefiniedPlayers.Select(x => x.ID));
            host.Tap("AbsentLabel");
            // The image button in the absent list opens the change window for the user's own
            // presence.
            host.Tap(Child<ImageButton>(host, "ListOfAbsentPlayers"));
            Assert.True(Visible(host, "ChangeThePresenceWindow") && Visible(host, "YourPresenceText"));
            host.Tap("PresentButton2");
            Assert.Equal(new[] { "p1", "p2" }, page.PresentPlayers.Select(x => x.ID));
            // Presence lists are stored as IDs each ending in §; the emptied absent list is stored
            // as "§".
            Assert.Equal(("p1§p2§", "§"), (Field("Matches/m2", "presents"), Field("Matches/m2", "absents")));
            Assert.Equal(("Piotr Wiśniewski będzie na meczu", "Sokół Wrzeszcz - " + MatchTests.Club), (Pushed("Presences").Notification.Title, Pushed("Presences").Notification.Body));

            host = Start("admin", "");
            host.Tap(Card(host, "m2"));
            page = (MatchPage)host.CurrentPage;
            Assert.Equal(new[] { "p2" }, page.PresentPlayers.Select(x => x.ID));
            // For this host p2 is present and p1 is among the undecided.
            Assert.Equal(new[] { "p1", "p3", "p4" }, page.UndefiniedPlayers.Select(x => x.ID));
            Tab(host, "Obecność");
            host.Tap("UndefiniedLabel");
            // The undecided list is p1, p3, p4, so row 1 is p3. Swiping it and choosing "Nie
            // obecny" moves p3 to absent and writes "p3§".
            host.Tap(Swiped(host, "ListOfUndefiniedPlayers", 1, "Nie obecny"));
            Assert.Equal(new[] { "p3" }, page.AbsentPlayers.Select(x => x.ID));
            Assert.Equal("p3§", Field("Matches/m2", "absents"));
            var undecided = host.Find<StackLayout>("ListOfUndefiniedPlayers");
            // With p3 gone, row 1 of the undecided list is now p4, which is why the window shows
            // Paweł Zieliński.
            host.Tap(Child<ImageButton>(host, host.Run(() => undecided.Children[1])));
            Assert.Equal("Paweł Zieliński", host.Find<Label>("ChangeThePresenceName").Text);
            host.Tap("NotificationsButton");
            Assert.Contains("Sukces!: Powiadomienie zostało wysłane [/Ok] -> Ok", host.Alerts);
            // The reminder is pushed to the topic named by the player's ID.
            Assert.Equal("Określ swoją obecność na meczu!", Pushed("p4").Notification.Title);
        }

        [Fact]
        public void Comments_of_a_played_match_and_the_preparations_chat_of_a_future_one_are_read_and_sent()
        {
            // Seeds one fan comment on the played match and one player message on the future
            // match, each as a subcollection of its match.
            var host = Start("adam", Seed(club =>
            {
                club["Matches"]["m1"]["__collections__"] = JObject.FromObject(new { Comments = new { c = new { authorID = "f1", content = "Brawo!", date = "2024.12.07.19:00" } } });
                club["Matches"]["m2"]["__collections__"] = JObject.FromObject(new { Messages = new { c = new { authorID = "p2", content = "Będę o 16", date = "2024.12.08.10:00" } } });
            }));
            host.Tap(Card(host, "m1"));
            Tab(host, "Komentarze");
            var comments = host.Find<StackLayout>("ListOfComments");
            // The author ID is shown by name: f1 as Ewa Kibic here, and p2 as Piotr Wiśniewski
            // below.
            Assert.Equal(("Ewa Kibic", "Brawo!"), host.Run(() => comments.Children.OfType<SomebodyMessage>().Select(x => (x.Message.PlayerFirebase.Name, x.Message.Content)).Single()));
            Send(host, "Dobry mecz");
            Assert.Equal("Dobry mecz", host.Run(() => comments.Children.OfType<UserMessage>().Single().Message.Content));
            // A sent comment is pushed to "Messages", titled with the author's name and the text.
            Assert.Equal("Adam Nowak: Dobry mecz", Pushed("Messages").Notification.Title);
            Back(host);

            host.Tap(Card(host, "m2"));
            Tab(host, "Wiadomości");
            var messages = host.Find<StackLayout>("ListOfPlayerMessages");
            Assert.Equal(("Piotr Wiśniewski", "Będę o 16"), host.Run(() => messages.Children.OfType<SomebodyMessage>().Select(x => (x.Message.PlayerFirebase.Name, x.Message.Content)).Single()));
            Send(host, "Ja też");
            Assert.Equal("Ja też", host.Run(() => messages.Children.OfType<UserMessage>().Single().Message.Content));
            // Reads the Messages subcollection straight from Firestore. It is ordered before
            // comparing, so the check does not depend on the order the store returns.
            var stored = (Firebase.Firestore.QuerySnapshot)Firebase.Firestore.FirebaseFirestore.Instance.Collection("2024_2025").Document(MatchTests.Club).Collection("Matches").Document("m2").Collection("Messages").Get().Result;
            Assert.Equal(new[] { "Będę o 16", "Ja też" }, stored.Documents.Select(x => x.Get("content").ToString()).OrderBy(x => x));
        }

        static void Send(AppHost host, string text)
        {
            var box = host.Find<MessageEntry>("MessageBox");
            // The editor is looked up inside the MessageEntry, and the IconView inside it sends
            // what the editor holds.
            var editor = host.Find<Editor>("MessageContentEntry", box);
            host.Run(() => editor.Text = text);
            host.Tap(Child<IconView>(host, box));
        }

        [Fact]
        public void Auto_fill_takes_the_score_line_up_and_events_from_the_leagues_match_report()
        {
            using var site = new Site();
            var league = AppHost.RepoFile("stubs", "league", "laczynaspilka");
            // A postponed game with no date yet stands before the match; the report writes two of the club's names in capitals.
            var postponed = "<article class=\"season__game grid\">\n<div><span></span><span></span><span></span></div>\n<div><div></div><div><a href=\"#\">Fala Jelitkowo</a><span>-</span><a href=\"#\">Sokół Wrzeszcz</a></div></div>\n</article>\n";
            // The stub schedule's links point at a fixed local address; they are rewritten to this
            // Site's URL, so the report page below is served from it.
            var schedule = File.ReadAllText(Path.Combine(league, "terminarz", "klasa-a.html")).Replace("http://127.0.0.1:5180/laczynaspilka", site.Url);
            // Put before the first article, the postponed game is read before the real match.
            site.Pages["/terminarz"] = schedule.Insert(schedule.IndexOf("<article"), postponed);
            site.Pages["/mecz/maratonczyk-brzezno-orzel-oliwa"] = File.ReadAllText(Path.Combine(league, "mecz", "maratonczyk-brzezno-orzel-oliwa.html")).Replace("<div>Adam Nowak</div>", "<div>ADAM NOWAK</div>").Replace("<div>Paweł Zieliński</div>", "<div>PAWEŁ ZIELIŃSKI</div>");
            var host = Start("admin", Seed(club =>
            {
                // The seeded schedule URL sends auto-fill to the local Site.
                club.Root["2024_2025"]["LeagueTeams"]["scheduleUrl"] = site.Url + "/terminarz";
                // Clearing m1's squad, bench and events leaves only what auto-fill writes to be
                // checked.
                club["Matches"]["m1"]["squad"] = club["Matches"]["m1"]["bench"] = club["Matches"]["m1"]["events"] = club["Matches"]["m1"]["opponentEvents"] = "";
            }));
            host.Tap(Card(host, "m1"));
            host.Tap("EditMatchButton");
            Assert.True(Visible(host, "AutoFilling"));
            host.Answer("Nie");
            host.Tap("AutoFilling");
            Assert.Contains("Sukces!: Zmiany zostały zapisane! [/Ok] -> Ok", host.Alerts);
            Assert.Equal(("2", "1"), (Field("Matches/m1", "hostGoals"), Field("Matches/m1", "guestGoals")));
            // Replaces each member ID in the stored field with that member's name, so the checks
            // read as the report's names.
            string Names(string stored) => Constants.TeamMembers.Values.Aggregate(Field("Matches/m1", stored), (text, member) => text.Replace(member.ID, member.Name));
            // Capitalised names in the report still match the existing members Adam Nowak and
            // Paweł Zieliński.
            Assert.Equal("Adam Nowak(#)Piotr Wiśniewski(#)Tomasz Wójcik(#)Michał Kamiński(#)Krzysztof Lewandowski(#)", Names("squad"));
            Assert.Equal("Paweł Zieliński§Marcin Szymański§", Names("bench"));
            Assert.Equal("Gol|Michał Kamiński(23)Żółta kartka|Piotr Wiśniewski(38)Zejście na ławkę|Tomasz Wójcik(60)Wejście na boisko|Paweł Zieliński(60)Gol|Krzysztof Lewandowski(77)", Names("events"));
            Assert.Equal("Gol|Dawid Piotrowski(45)", Field("Matches/m1", "opponentEvents"));
            // Tomasz Wójcik is among the members after the fill. His player document has an email
            // made from first and last name, the position "Not defined" and the 60 minutes from
            // going off at 60.
            var added = Constants.TeamMembers.Values.Single(x => x.Name == "Tomasz Wójcik");
            Assert.Equal(("Tomasz.Wójcik", "Not defined", "60"), (Field("Players/" + added.ID, "email"), Field("Players/" + added.ID, "position"), Field("Players/" + added.ID, "numberOfMinutes")));
            Assert.NotEqual("Wójcik", Field("Players/" + added.ID, "password"));
        }

        [Fact]
        public void Events_and_substitutions_are_refused_against_the_rules_an_opponents_goal_goes_to_its_side_and_a_removed_goal_is_taken_back()
        {
            var host = Start();
            var before = Stats("p3");
            Open(host, "m1");
            host.Tap("EditMatchButton");
            host.Tap(Child<ImageButton>(host, "AboutMatchView"));
            // With nothing chosen the event is refused; the refusals are checked in order at the
            // end.
            host.Tap(Named<Button>(host, "Dodaj"));
            // p4 already came on at 60 in m1, so a second entry is refused.
            AddEvent(host, "p4", "Wejście na boisko", "70");
            AddEvent(host, "p1", "Wejście na boisko", "70");
            // A minute of "x" is refused as an invalid minute.
            AddEvent(host, "p1", "Gol", "x");
            // Choosing the opponent side adds the goal at 88 to the opponent's events, stored
            // under the name "Orzeł Oliwa".
            host.Tap(host.Find<Label>("OpponentLabel").Parent as View);
            host.Type("EventMinute", "88");
            host.Tap(Named<Button>(host, "Dodaj"));
            host.Tap(Named<Label>(host, "Dodaj zmianę"));
            host.Tap(Named<Button>(host, "Dodaj zmianę"));
            // With only p4 chosen the substitution is refused again; tapping p4 a second time
            // makes p4 the one going off too, which gives the "za samego siebie" refusal.
            host.Tap(Row(host, "PlayersForSubstitute", "p4"));
            host.Tap(Named<Button>(host, "Dodaj zmianę"));
            host.Tap(Row(host, "PlayersForSubstitute", "p4"));
            host.Tap(Named<Button>(host, "Dodaj zmianę"));
            // p3 is on the pitch, so bringing p3 on for p1 is refused.
            host.Tap(Row(host, "PlayersForSubstitute", "p3"));
            host.Tap(Row(host, "PlayersForSubstitute", "p1"));
            host.Tap(Named<Button>(host, "Dodaj zmianę"));
            var hostEvents = host.Find<StackLayout>("HostEventsLayout");
            host.Answer("Tak");
            // With "Tak" set, tapping the first host event removes it: p3's goal at 23, taken back
            // on save.
            host.Tap(host.Run(() => hostEvents.Children[0]));
            host.Answer("Nie");
            host.Tap("EditMatchButton");

            var refusals = new[] { "Musisz podać minutę, rodzaj wydarzenia i zawodnika!", "Zawodnik nie może wejść na boisko więcej niż jeden raz!", "Zawodnik na boisku nie może na nie wejść!", "Podano nieprawidłową minutę!", "Nowe wydarzenie zostało dodane",
                "Podaj zawodnika wchodzącego na i zchodzącego z boiska!", "Podaj zawodnika wchodzącego na i zchodzącego z boiska!", "Zawodnik nie może wejść za samego siebie", "Zawodnik na boisku nie może na nie wejść!" };
            // Strips each alert's title and the " [/Ok] -> Ok" suffix, leaving only the message
            // for comparison.
            Assert.Equal(refusals, host.Alerts.Take(9).Select(x => x.Substring(x.IndexOf(": ") + 2).Replace(" [/Ok] -> Ok", "")));
            Assert.Equal("Gol|Jakub Mazur(45)Gol|Orzeł Oliwa(88)", Field("Matches/m1", "opponentEvents"));
            Assert.Equal("Żółta kartka|p2(38)Zejście na ławkę|p2(60)Wejście na boisko|p4(60)Gol|p4(77)", Field("Matches/m1", "events"));
            Assert.Equal(new[] { -1, 0, 0, 0, 0 }, Change(before, "p3"));
        }

        [Fact]
        public void Auto_fill_tells_when_the_match_is_not_on_the_schedule_or_a_cup_match_and_when_its_report_cannot_be_read()
        {
            using var site = new Site();
            var schedule = File.ReadAllText(AppHost.RepoFile("stubs", "league", "laczynaspilka", "terminarz", "klasa-a.html")).Replace("http://127.0.0.1:5180/laczynaspilka", site.Url);
            // Relabelling the league as "Puchar Polski" makes the first run find no matching
            // league match.
            site.Pages["/terminarz"] = schedule.Replace("<div>Klasa A</div>", "<div>Puchar Polski</div>");
            var host = Start("admin", Seed(club =>
            {
                club.Root["2024_2025"]["LeagueTeams"]["scheduleUrl"] = site.Url + "/terminarz";
                club["Matches"]["m1"]["squad"] = club["Matches"]["m1"]["bench"] = "";
            }));
            // Each run opens m1, tries auto-fill, stays in edit mode, answers "Nie" to the save
            // question and goes back. Each run therefore adds a result alert and then the
            // question.
            void Fill()
            {
                host.Tap(Card(host, "m1"));
                host.Tap("EditMatchButton");
                host.Tap("AutoFilling");
                Assert.True(Visible(host, "EditMatchButton"));
                host.Answer("Nie");
                Back(host);
            }
            Fill();
            site.Pages["/terminarz"] = schedule;
            // With the proper schedule restored, the report page is not yet served, so this run
            // fails to fill.
            Fill();
            // The report without its line-ups, then the schedule itself not served.
            var report = File.ReadAllText(AppHost.RepoFile("stubs", "league", "laczynaspilka", "mecz", "maratonczyk-brzezno-orzel-oliwa.html"));
            site.Pages["/mecz/maratonczyk-brzezno-orzel-oliwa"] = Regex.Replace(report, "<section class=\"report-teams-players\">[\\s\\S]*?</section>", "");
            Fill();
            site.Pages.Remove("/terminarz");
            Fill();
            // Eight alerts in order: the not-found error, then for runs two to four a failure at
            // index 2, 4 and 6, each followed by the declined save question.
            Assert.Equal(new[] { "Błąd!: Nie udało się odnaleść tego meczu. Uzupełnij go manualnie [/Ok] -> Ok", "Uwaga!: Czy chcesz zapisać zmiany? [Tak/Nie] -> Nie" }, host.Alerts.Take(2));
            Assert.All(new[] { 2, 4, 6 }, i => Assert.StartsWith("Nie powodzenie!: Nie udało się uzupełnić automatycznie.", host.Alerts[i]));
            Assert.Equal(8, host.Alerts.Count);
            // None of the failed runs changed the cleared squad or the stored score of 2.
            Assert.Equal(("", "2"), (Field("Matches/m1", "squad"), Field("Matches/m1", "hostGoals")));
        }
    }
}
