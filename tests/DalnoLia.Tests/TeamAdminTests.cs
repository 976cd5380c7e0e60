/*
 * Builds a small squad seed from raw JSON templates and runs the team tab, the player details
 * page, the admin panel, the member form and the account settings against it. StartAs loads that
 * seed, lowers TeamPage's static flag and logs in by email with the password every member shares.
 * Tree and Seek walk the logical element tree. Rows and Names read a list's on-screen cells and
 * its bound items, and Stored reads a member's fields back from Firestore. The matches, events and
 * trainings are chosen so that player statistics, minutes and training presence can be worked out
 * by hand and compared.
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
using Firebase.Messaging;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace DalnoLia.Tests
{
    // The jobs of the team tab, the player details, the admin panel and the account settings, each from the app's
    // start on a small squad: a coach who is admin, players of each position, staff, a former player, one fan.
    public class TeamAdminTests
    {
        /// <summary>
        /// The $$ raw string keeps single braces as JSON and interpolates with double braces. It
        /// yields one "id": {...} pair to splice into a Players object. matchesList holds
        /// §-terminated match IDs, every member's password is "haslo", and the caller's ints become
        /// stillInTheTeam and isAdmin.
        /// </summary>
        static string Member(string id, string name, string position, string number = "", string email = "", int admin = 0, int inTeam = 1, string matches = "§", int assists = 0) => $$"""
            "{{id}}": { "id": "{{id}}", "image": "", "name": "{{name}}", "position": "{{position}}", "number": "{{number}}",
              "presentTrainingsList": "§", "undefiniedTrainingsList": "§", "absentTrainingsList": "§", "matchesList": "{{matches}}",
              "numberOfGoals": 0, "numberOfAssists": {{assists}}, "numberOfMatches": 0, "numberOfMatchesInSquad": 0, "numberOfMinutes": 0,
              "numberOfRedCards": 0, "numberOfYellowCards": 0, "stillInTheTeam": {{inTeam}}, "isAdmin": {{admin}},
              "email": "{{email}}", "password": "haslo", "phoneNumber": "" }
            """;

        /// <summary>
        /// Matches are all on the same month at 17:00, with the squad's team as host. Events are
        /// concatenated "Type|member(minute)" entries, and squad and bench name member IDs.
        /// </summary>
        static string Match(string id, int day, string type, int host, int guest, string squad, string bench, string events) => $$"""
            "{{id}}": { "date": "2024.09.{{day}} 17:00", "host": "Maratończyk Brzeźno", "guest": "Orzeł Oliwa", "hostGoals": {{host}},
              "guestGoals": {{guest}}, "matchType": "{{type}}", "squad": "{{squad}}", "bench": "{{bench}}", "events": "{{events}}",
              "opponentEvents": "", "presents": "", "absents": "", "about": "", "opponentLogo": "noImage.png", "addedTime": "2024.09.01.12.00" }
            """;

        /// <summary>
        /// A training on the given day at 18:00, with presents and absents as §-separated member
        /// IDs.
        /// </summary>
        static string Training(string id, string date, string presents, string absents) => $$"""
            "{{id}}": { "date": "{{date}} 18:00", "title": "Trening", "location": "Boisko", "description": "", "presents": "{{presents}}",
              "absents": "{{absents}}", "addedTime": "2024.09.01.12.00" }
            """;

        /// <summary>
        /// Shared by both seasons. The host team's name is also the document under each season that
        /// holds Players, Matches and Trainings, which is the path Stored reads.
        /// </summary>
        const string League = """
            "LeagueTeams": { "league": "Klasa A", "url": "http://127.0.0.1:5180/laczynaspilka/rozgrywki/klasa-a",
              "scheduleUrl": "http://127.0.0.1:5180/laczynaspilka/terminarz/klasa-a", "__collections__": { "LeagueTeams": {
                "Maratończyk Brzeźno": { "logo": "MainTeamLogo.png", "name": "Maratończyk Brzeźno" },
                "Orzeł Oliwa": { "logo": "noImage.png", "name": "Orzeł Oliwa" } } } }
            """;

        /// <summary>
        /// Two seasons. The current one holds the full squad, five matches (one of them not of the
        /// league type) and three trainings. The past season holds two members, one with a match
        /// listed and one without, for the season-removal check.
        /// </summary>
        static readonly string Seed = $$"""
            {
              "Constants": { "Constants": { "Seasons": "2024_2025§2023_2024§", "LastActivityTime": "", "LastMessagesTime": "",
                "LastPostTime": "", "LastTeamMatchTime": "", "LastTrainigTime": "" } },
              "Fans": { "fan": { "profileImage": "noImage.png", "name": "Ola Kibic", "email": "ola@dalnolia.pl", "password": "ola123" } },
              "2024_2025": { {{League}}, "Maratończyk Brzeźno": { "__collections__": {
                "Players": {
                  {{Member("coach", "Jan Kowalski", "Coach", email: "admin@dalnolia.pl", admin: 1)}},
                  {{Member("gk", "Adam Nowicki", "Goalkeeper", "1")}},
                  {{Member("def", "Piotr Nowak", "Defender", "4", "piotr@dalnolia.pl", matches: "m1§m2§", assists: 2)}},
                  {{Member("cb", "Michał Wójcik", "Defender", "2")}},
                  {{Member("mid", "Paweł Zieliński", "Midfielder", "8", matches: "m1§m2§m4§m5§")}},
                  {{Member("att", "Tomasz Lis", "Attacker", "9")}},
                  {{Member("staff", "Ewa Wrona", "Staff")}},
                  {{Member("gone", "Karol Były", "Defender", "5", inTeam: 0)}} },
                "Matches": {
                  {{Match("m1", 11, "Klasa A", 2, 1, "def(#)mid(#)", "", "Gol|def(30)Żółta kartka|def(50)Zejście na ławkę|def(70)")}},
                  {{Match("m2", 12, "Klasa A", 0, 1, "mid(#)", "def", "Wejście na boisko|def(60)Gol|def")}},
                  {{Match("m3", 13, "Sparing", 0, 0, "mid(#)", "", "")}},
                  {{Match("m4", 14, "Klasa A", 1, 1, "mid(#)", "", "Żółta kartka|mid(40)Żółta kartka|mid(75)")}},
                  {{Match("m5", 15, "Klasa A", 3, 0, "cb(#)", "mid", "Wejście na boisko|mid(20)Czerwona kartka|mid(80)")}} },
                "Trainings": {
                  {{Training("t1", "2024.09.02", "def§mid", "")}},
                  {{Training("t2", "2024.09.09", "mid", "def")}},
                  {{Training("t3", "2024.10.07", "", "")}} } } } },
              "2023_2024": { {{League}}, "Maratończyk Brzeźno": { "__collections__": { "Players": {
                  {{Member("old", "Stefan Dawny", "Midfielder", "6")}},
                  {{Member("vet", "Roman Stary", "Attacker", "7", matches: "m9§")}} } } } }
            }
            """;

        // A fresh device on the squad (the pages' once-a-run flags down, as in a new process), logged in as this member.
        static AppHost StartAs(string email)
        {
            // The seed is reloaded before every start, so changes never carry over between tests.
            // Only TeamPage's flag is lowered here.
            FirebaseFirestore.Load(Seed);
            TeamPage.pageWasOpened = false;
            var host = AppHost.Start<MainActivity>();
            var login = Assert.IsType<LoginPage>(host.CurrentPage);
            host.Execute(login.TeamCommand);
            host.Run(() =>
            {
                login.PlayerEmail = email;
                login.PlayerPassword = "haslo";
            });
            host.Execute(login.PlayerLoginCommand);
            Assert.IsType<HomePage>(host.CurrentPage);
            return host;
        }

        /// <summary>
        /// Pre-order list of the element and all its logical descendants, the root included.
        /// </summary>
        static IEnumerable<Element> Tree(Element element) => new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Tree));

        // The first control of this kind under the root that matches.
        static T Seek<T>(AppHost host, Element root, Func<T, bool> match) => host.Run(() => Tree(root).OfType<T>().First(match));

        // Taps the side menu's entry that shows this text.
        static void Menu(AppHost host, string text) => host.Tap(Seek<Label>(host, host.Flyout, l => l.Text == text));

        static void Back(AppHost host) => host.Run(async () => await Shell.Current.Navigation.PopAsync());

        // The rows of a list as the list view makes them on screen, top to bottom.
        static List<View> Rows(AppHost host, ListView list) => host.Run(() =>
        {
            // Goes through ITemplatedItemsView to reach the cells the list made. Row i belongs to
            // item i of ItemsSource, which Open relies on.
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            return Enumerable.Range(0, cells.Count).Select(i => ((ViewCell)cells[i]).View).ToList();
        });

        /// <summary>
        /// Names come from the bound items rather than the cells, so they follow any filter the
        /// page applies.
        /// </summary>
        static List<string> Names(ListView list) => ((IEnumerable<PlayerFirebase>)list.ItemsSource).Select(x => x.Name).ToList();

        // Taps the member's row in the page's list of members.
        static void Open(AppHost host, string member)
        {
            var list = host.Find<ListView>("PlayersList");
            // IndexOf gives -1 for a name that is not listed, and the row lookup then throws.
            host.Tap(Rows(host, list)[Names(list).IndexOf(member)]);
        }

        static void Tab(AppHost host, string route) => host.Run(async () => await Shell.Current.GoToAsync("//" + route));

        // A field of a member's document as Firestore holds it; null when there is no such document.
        static string Stored(string id, string field, string season = "2024_2025")
        {
            var snapshot = (DocumentSnapshot)FirebaseFirestore.Instance.Collection(season).Document("Maratończyk Brzeźno").Collection("Players").Document(id).Get().Result;
            // The Exists check makes a deleted member read as null, which the season-removal check
            // uses.
            return snapshot.Exists() ? snapshot.Get(field)?.ToString() : null;
        }

        [Fact]
        public void Team_tab_groups_the_squad_by_position_filters_it_and_opens_a_players_details()
        {
            var host = StartAs("admin@dalnolia.pl");
            Tab(host, "TeamPage");
            var page = Assert.IsType<TeamPage>(host.CurrentPage);
            var list = host.Find<ListView>("PlayersList");
            // The team list goes goalkeeper, defenders, midfielder, attacker, then coach. Staff
            // and the former player are not in it.
            Assert.Equal(new[] { "Goalkeeper", "Defender", "Defender", "Midfielder", "Attacker", "Coach" }, ((IEnumerable<PlayerFirebase>)list.ItemsSource).Select(x => x.Position));
            var headings = Rows(host, list).Select(row => (Label)((StackLayout)row).Children[0]).Select(l => l.IsVisible ? l.Text : null);
            // Only the first row of each position shows a heading, so the second defender's
            // heading is hidden (null).
            Assert.Equal(new[] { "Bramkarze", "Obrońcy", null, "Pomocnicy", "Napastnicy", "Trenerzy" }, headings);

            host.Tap("GoalkeepersLabel");
            Assert.Equal(new[] { "Adam Nowicki" }, Names(list));
            host.Tap("DefendersLabel");
            // The order of the two defenders is not fixed, so the names are sorted.
            Assert.Equal(new[] { "Michał Wójcik", "Piotr Nowak" }, Names(list).OrderBy(x => x));
            host.Tap("MidfieldersLabel");
            Assert.Equal(new[] { "Paweł Zieliński" }, Names(list));
            host.Tap("AttackersLabel");
            Assert.Equal(new[] { "Tomasz Lis" }, Names(list));
            host.Tap("AllLabel");
            Assert.Equal(6, Names(list).Count);

            var rows = Rows(host, list);
            // Row 5 is the coach, and tapping it leaves the team page open.
            host.Tap(rows[5]);
            Assert.Same(page, host.CurrentPage);
            Open(host, "Piotr Nowak");
            Assert.IsType<PlayerDetailsPage>(host.CurrentPage);
            // The full name is split at the space into first name and surname.
            Assert.Equal(("Piotr", "Nowak", "4"), (host.Find<Label>("Name").Text, host.Find<Label>("Surname").Text, host.Find<Label>("Number").Text));
        }

        [Fact]
        public void Player_details_show_match_statistics_training_presence_by_period_and_the_matches_played()
        {
            var host = StartAs("admin@dalnolia.pl");
            Menu(host, "Treningi");
            Back(host);
            Tab(host, "TeamPage");
            Open(host, "Piotr Nowak");
            Assert.IsType<PlayerDetailsPage>(host.CurrentPage);
            string Text(string name) => host.Find<Label>(name).Text;
            double Ring(string name) => host.Find<Xamarin.Forms.Controls.CircularProgressBar>(name).Progress;
            string[] Statistics() => new[] { "NumberOfMatches", "NumberOfMatchesInSquad", "NumberOfMinutes", "NumberOfMatchesFromBench", "NumberOfGoals", "NumberOfAssists", "NumberOfYellowCards", "NumberOfRedCards" }.Select(Text).ToArray();
            Assert.True(host.Find<Grid>("StatisticsView").IsVisible);
            // Before the matches are opened, matches played comes from matchesList (2) and squad
            // starts are still 0. From the bench is 2 minus 0 = 2, and assists are the seeded 2.
            Assert.Equal(new[] { "2", "0", "0", "2", "0", "2", "0", "0" }, Statistics());
            Assert.Equal("Obrońca", Text("Position"));

            host.Tap("MatchesLabel");
            Assert.True(host.Find<Grid>("MatchesView").IsVisible);
            var matches = BindableLayout.GetItemsSource(host.Find<StackLayout>("ListOfMatches")).Cast<TeamMatchFirebase>().OrderBy(x => x.ID).ToList();
            Assert.Equal(new[] { "m1", "m2", "m4", "m5" }, matches.Select(x => x.ID));
            // m1, where def started: minutes played come first (70, leaving at 70), then the goal
            // at 30, the yellow at 50 and going off at 70.
            Assert.Equal(new[] { "70'", "30'", "50'", "70'" }, matches[0].PlayerEvents.Select(x => x.ShortContent));
            // m2, from the bench: coming on at 60 leaves 30 minutes played, then the event at 60.
            Assert.Equal(new[] { "30'", "60'" }, matches[1].PlayerEvents.Select(x => x.ShortContent));
            Assert.Equal(new[] { "Poza składem" }, matches[3].PlayerEvents.Select(x => x.ShortContent));
            // One letter per result in ID order: m1 2:1 gives Z, m2 0:1 gives P, m4 1:1 gives R,
            // m5 3:0 gives Z.
            Assert.Equal("ZPRZ", string.Concat(matches.Select(x => x.WinLoseDraw)));
            Assert.Equal(4, host.Find<StackLayout>("ListOfMatches").Children.Count);
            // Opening the matches view recomputes def's totals and stores them: minutes 70 + 30 =
            // 100, one match in the squad, one goal and one yellow.
            Assert.Equal(new[] { "1", "100", "1", "1" }, new[] { "numberOfGoals", "numberOfMinutes", "numberOfMatchesInSquad", "numberOfYellowCards" }.Select(f => Stored("def", f)));

            host.Tap("StatisticsLabel");
            // After the recount, from the bench is 2 matches minus 1 in the squad = 1.
            Assert.Equal(new[] { "2", "1", "100", "1", "1", "2", "1", "0" }, Statistics());
            // The figures fit four league matches as the base: 2 of 4 is 50, 1 of 4 is 25, and 100
            // of 360 minutes is 27.7, shown as 27.
            Assert.Equal(new double[] { 50, 25, 27, 25 }, new[] { "NumberOfMatchesProgressBar", "NumberOfMatchesInSquadProgressBar", "NumberOfMinutesProgressBar", "NumberOfMatchesFromBenchProgressBar" }.Select(Ring));

            host.Tap("TrainingsLabel");
            Assert.True(host.Find<Grid>("TrainingsView").IsVisible);
            string[] Presence() => new[] { "NumberOfTrainings", "PresentsNumber", "PresentsPercent", "AbsentsNumber", "AbsentsPercent", "UndefiniedsNumber", "UndefiniedsPercent" }.Select(Text).ToArray();
            // def is present at t1, absent at t2 and neither at t3: one each of three, 33% each.
            Assert.Equal(new[] { "Liczba treningów: 3", "1", "33%", "1", "33%", "1", "33%" }, Presence());

            host.Tap("ChoosenPeriodButton");
            // Asking for a period before any date is picked is refused.
            Assert.Contains("Musisz podać zakres dat!", host.Alerts.Last());
            var from = host.Find<DatePicker>("DatePickerFrom");
            var to = host.Find<DatePicker>("DatePickerTo");
            host.Run(() =>
            {
                from.Date = new DateTime(2024, 9, 1);
                to.Date = new DateTime(2024, 9, 30);
            });
            host.Tap("ChoosenPeriodButton");
            // Only the first two trainings fall in the range: one present, one absent, 50% each.
            Assert.Equal(new[] { "Liczba treningów: 2", "1", "50%", "1", "50%", "0", "0%" }, Presence());
            host.Tap("AbsentLabel");
            Assert.Equal(new[] { "t2" }, BindableLayout.GetItemsSource(host.Find<StackLayout>("ListOfTrainings")).Cast<TrainingFirebase>().Select(x => x.ID));
            host.Tap("UndefiniedLabel");
            // No training in the range leaves def undefined, so the empty label shows.
            Assert.True(host.Find<Label>("NoTraining").IsVisible);

            host.Run(() => from.Date = new DateTime(2024, 10, 1));
            host.Tap("ChoosenPeriodButton");
            // A start after the end is refused, and the earlier period's figures stay.
            Assert.Contains("Data rozpoczęcia musi być wcześniejsza niż data rozpoczęcia!", host.Alerts.Last());
            Assert.Equal("Liczba treningów: 2", Text("NumberOfTrainings"));

            host.Tap("FullSeasonPeriod");
            // The full-season button counts all three trainings again.
            Assert.Equal("Liczba treningów: 3", Text("NumberOfTrainings"));
        }

        [Fact]
        public void Admin_panel_lists_the_members_under_letter_headers_and_searches_first_and_last_names()
        {
            var host = StartAs("admin@dalnolia.pl");
            Menu(host, "Panel administratora");
            Assert.IsType<AdminPage>(host.CurrentPage);
            Assert.Equal("Sezon: 2024/2025", host.Find<Label>("TitleSeason").Text);
            var list = host.Find<ListView>("PlayersList");
            // The admin list is alphabetical and includes staff and the former player but not the
            // fan.
            Assert.Equal(new[] { "Adam Nowicki", "Ewa Wrona", "Jan Kowalski", "Karol Były", "Michał Wójcik", "Paweł Zieliński", "Piotr Nowak", "Tomasz Lis" }, Names(list));
            var headers = Rows(host, list).Select(row => (Label)((StackLayout)row).Children[0]).Select(l => l.IsVisible ? l.Text : null);
            // A letter header shows only on the first name of each letter; the two P names share
            // one.
            Assert.Equal(new[] { "A", "E", "J", "K", "M", "P", null, "T" }, headers);

            host.Type("Search", "no");
            // The search matches parts of first and last names regardless of case: "no" finds two
            // surnames, "PA" finds one first name.
            Assert.Equal(new[] { "Adam Nowicki", "Piotr Nowak" }, Names(list));
            host.Type("Search", "PA");
            Assert.Equal(new[] { "Paweł Zieliński" }, Names(list));
            // Once filtered, the rows show no letter headers.
            Assert.False(((StackLayout)Rows(host, list)[0]).Children[0].IsVisible);
            host.Type("Search", "");
            Assert.Equal(8, Names(list).Count);
        }

        static void Role(AppHost host, string role)
        {
            var picker = host.Find<Picker>("PositionPicker");
            host.Run(() => picker.SelectedItem = role);
        }

        [Fact]
        public void Add_a_member_stores_him_and_lists_him_in_the_admin_panel()
        {
            var host = StartAs("admin@dalnolia.pl");
            Menu(host, "Panel administratora");
            host.Tap("AddButton");
            Assert.IsType<AdminPlayerPage>(host.CurrentPage);
            // The in-team option is hidden for a new member.
            Assert.False(host.Find<StackLayout>("StillInTheTeamView").IsVisible);
            // The name is trimmed and the spaces are removed from the phone number, so "600 100
            // 200" is stored as 600100200. The admin switch is stored as 1.
            host.Type("PlayerName", " Robert Lewy ");
            host.Type("Email", "robert@dalnolia.pl");
            host.Type("PlayerPhoneNumber", "600 100 200");
            host.Type("Password", "gol9");
            Role(host, "Napastnik");
            Assert.True(host.Find<StackLayout>("NumberView").IsVisible);
            host.Type("PlayerNumber", "10");
            var admin = host.Find<Switch>("AdminBox");
            host.Run(() => admin.IsToggled = true);
            host.Tap("SaveButton");

            Assert.Contains(host.Alerts, a => a.Contains("Nowa osoba została dodana do zespołu!"));
            Assert.IsType<AdminPage>(host.CurrentPage);
            Assert.Contains("Robert Lewy", Names(host.Find<ListView>("PlayersList")));
            var id = Constants.TeamMembers.Values.Single(x => x.Name == "Robert Lewy").ID;
            Assert.Equal(new[] { "Robert Lewy", "Attacker", "10", "robert@dalnolia.pl", "gol9", "600100200", "1" }, new[] { "name", "position", "number", "email", "password", "phoneNumber", "isAdmin" }.Select(f => Stored(id, f)));
        }

        [Fact]
        public void Member_form_refuses_a_missing_full_name_role_number_email_or_password()
        {
            var host = StartAs("admin@dalnolia.pl");
            Menu(host, "Panel administratora");
            host.Tap("AddButton");
            // Taps save and returns the last alert.
            string Refusal()
            {
                host.Tap("SaveButton");
                return host.Alerts.Last();
            }
            // The fields are checked in order. A single word is refused as a full name, then the
            // role is required, then a number for a goalkeeper, then the email and the password. A
            // coach has no number field.
            host.Type("PlayerName", "Robert");
            Assert.Contains("Musisz podać imię i nazwisko tej osoby!", Refusal());
            host.Type("PlayerName", "Robert Lewy");
            Assert.Contains("Musisz wybrać rolę tej osoby!", Refusal());
            Role(host, "Bramkarz");
            Assert.Contains("Musisz podać numer tego zawodnika!", Refusal());
            Role(host, "Trener");
            Assert.False(host.Find<StackLayout>("NumberView").IsVisible);
            Assert.Contains("Musisz podać email tej osoby!", Refusal());
            host.Type("Email", "robert@dalnolia.pl");
            Assert.Contains("Musisz podać hasło tej osoby!", Refusal());
            Assert.IsType<AdminPlayerPage>(host.CurrentPage);
            // "Nie" answers the save question asked on leaving, so the member is not added.
            host.Answer("Nie");
            Back(host);
            Assert.Contains("Czy chcesz zapisać zmiany?", host.Alerts.Last());
            Assert.DoesNotContain(Constants.TeamMembers.Values, x => x.Name == "Robert Lewy");
        }

        [Fact]
        public void Edit_a_member_saves_the_changes_removes_a_member_from_a_past_season_and_deletes_the_account()
        {
            var host = StartAs("admin@dalnolia.pl");
            Menu(host, "Panel administratora");
            Open(host, "Piotr Nowak");
            // In the current season an existing member cannot be removed from the season.
            Assert.Equal(("Obrońca", "4", "piotr@dalnolia.pl"), (host.Find<Label>("PositionName").Text, host.Find<Entry>("PlayerNumber").Text, host.Find<Entry>("Email").Text));
            Assert.False(host.Find<Button>("DeleteFromTheSeason").IsVisible);
            // Changing the role, number and name saves all three, with the position stored in
            // English.
            Role(host, "Pomocnik");
            host.Type("PlayerNumber", "6");
            host.Type("PlayerName", "Piotr Nowak-Kos");
            host.Tap("SaveButton");
            Assert.Contains(host.Alerts, a => a.Contains("Zmiany zostały zapisane!"));
            Assert.IsType<AdminPage>(host.CurrentPage);
            Assert.Equal(new[] { "Piotr Nowak-Kos", "Midfielder", "6" }, new[] { "name", "position", "number" }.Select(f => Stored("def", f)));
            Assert.Contains("Piotr Nowak-Kos", Names(host.Find<ListView>("PlayersList")));

            Back(host);
            // The season picker is the only picker in the flyout.
            var seasons = Seek<Picker>(host, host.Flyout, p => true);
            host.Run(() => seasons.SelectedItem = "2023/2024");
            Menu(host, "Panel administratora");
            Assert.Equal(new[] { "Roman Stary", "Stefan Dawny" }, Names(host.Find<ListView>("PlayersList")));
            Open(host, "Roman Stary");
            // The past-season member with a match listed has no remove button. The one with no
            // matches has one, showing the season in its text.
            Assert.False(host.Find<Button>("DeleteFromTheSeason").IsVisible);
            Back(host);
            Open(host, "Stefan Dawny");
            // The email field is hidden for a past-season member.
            Assert.False(host.Find<StackLayout>("EmailLayout").IsVisible);
            Assert.Equal("Usuń z sezonu: 2023/2024", host.Find<Button>("DeleteFromTheSeason").Text);
            host.Tap("DeleteFromTheSeason");
            Assert.IsType<AdminPage>(host.CurrentPage);
            // Removing from the season deletes the document, so Stored reads null.
            Assert.Null(Stored("old", "name", "2023_2024"));
            Assert.Equal(new[] { "Roman Stary" }, Names(host.Find<ListView>("PlayersList")));

            Back(host);
            Menu(host, "Ustawienia");
            // The alert count is noted so that only alerts after the account deletion are checked.
            var asked = host.Alerts.Count;
            // "Tak" confirms the deletion and "Ok" dismisses the notice. Leaving settings this way
            // does not ask to save changes.
            host.Answer("Tak", "Ok");
            host.Tap(Seek<Button>(host, host.CurrentPage, b => b.Text == "Usuń konto"));
            Assert.IsType<LoginPage>(host.CurrentPage);
            Assert.DoesNotContain(host.Alerts.Skip(asked), a => a.Contains("Czy chcesz zapisać zmiany?"));
            // Deleting the account clears the stored PlayerID, so a restart of the same device
            // shows the login page with no loading screen.
            Assert.Equal("", host.Run(() => Application.Current.Properties["PlayerID"]));
            var again = AppHost.Start<MainActivity>(deviceDir: host.DeviceDir);
            Assert.IsType<LoginPage>(again.CurrentPage);
            Assert.False(again.Find<AbsoluteLayout>("LoadingScreen").IsVisible);
        }

        [Fact]
        public void Settings_of_a_player_and_of_a_fan_save_the_account_and_the_switches_follow_the_push_topics()
        {
            var host = StartAs("piotr@dalnolia.pl");
            Menu(host, "Ustawienia");
            // In player settings the name is not editable and the notification switches are shown.
            Assert.Equal("Konto Zawodnika", host.Find<Label>("TitleText").Text);
            Assert.False(host.Find<Entry>("PlayerName").IsVisible);
            Assert.True(host.Find<StackLayout>("Notifications").IsVisible);
            host.Type("Email", "piotr.nowak@dalnolia.pl");
            host.Type("Password", "nowe1");
            host.Type("PlayerPhoneNumber", "500 600 700");
            var matches = host.Find<Switch>("Matches");
            var posts = host.Find<Switch>("Posts");
            // Saving with two switches off unsubscribes from those topics and keeps the others,
            // such as Trainings.
            host.Run(() => matches.IsToggled = posts.IsToggled = false);
            host.Tap("SaveButton");
            Assert.Contains(host.Alerts, a => a.Contains("Zmiany zostały zapisane!"));
            Assert.IsType<HomePage>(host.CurrentPage);
            Assert.Equal(new[] { "piotr.nowak@dalnolia.pl", "nowe1", "500600700" }, new[] { "email", "password", "phoneNumber" }.Select(f => Stored("def", f)));
            var topics = FirebaseMessaging.Instance.Topics;
            Assert.DoesNotContain("Matches", topics);
            Assert.DoesNotContain("Posts", topics);
            Assert.Contains("Trainings", topics);

            Menu(host, "Ustawienia");
            matches = host.Find<Switch>("Matches");
            // The reopened settings read the switches back from the saved choices.
            Assert.Equal((false, false, true), (matches.IsToggled, host.Find<Switch>("Posts").IsToggled, host.Find<Switch>("Trainings").IsToggled));
            host.Run(() => matches.IsToggled = true);
            host.Tap("SaveButton");
            Assert.Contains("Matches", FirebaseMessaging.Instance.Topics);

            // The stored login is switched to the fan by editing and saving the application
            // properties. The same device is then restarted as that fan.
            host.Run(async () =>
            {
                Application.Current.Properties["PlayerID"] = "";
                Application.Current.Properties["FanID"] = "fan";
                await Application.Current.SavePropertiesAsync();
            });
            var fan = AppHost.Start<MainActivity>(deviceDir: host.DeviceDir);
            Assert.IsType<HomePage>(fan.CurrentPage);
            Menu(fan, "Ustawienia");
            Assert.Equal("Konto Kibica", fan.Find<Label>("TitleText").Text);
            // Fan settings have no phone field and no notification switches.
            Assert.False(fan.Find<StackLayout>("PhoneLayout").IsVisible);
            Assert.False(fan.Find<StackLayout>("Notifications").IsVisible);
            fan.Type("PlayerName", "Ola Nowa");
            fan.Type("Email", "ola.nowa@dalnolia.pl");
            fan.Type("Password", "ola456");
            DeviceGallery.PhotoPath = fan.Photo(500, 500);
            fan.Tap("ChangeImageButton");
            // The photo path is cleared after the pick so no later pick gets this photo.
            DeviceGallery.PhotoPath = null;
            Assert.StartsWith("file://", fan.Find<CircleImage>("ProfileImage").Image);
            fan.Tap("SaveButton");
            var stored = (DocumentSnapshot)FirebaseFirestore.Instance.Collection("Fans").Document("fan").Get().Result;
            Assert.Equal(new[] { "Ola Nowa", "ola.nowa@dalnolia.pl", "ola456" }, new[] { "name", "email", "password" }.Select(f => stored.Get(f).ToString()));
            Assert.StartsWith("file://", stored.Get("profileImage").ToString());
            // The flyout shows the new name after the save.
            Assert.Equal("Ola Nowa", App.flyoutMenuViewModel.UserName);
        }

        [Fact]
        public void Minutes_played_end_at_a_red_card_or_a_second_yellow_and_count_from_coming_on()
        {
            var host = StartAs("admin@dalnolia.pl");
            Tab(host, "TeamPage");
            Open(host, "Paweł Zieliński");
            host.Tap("MatchesLabel");
            var matches = BindableLayout.GetItemsSource(host.Find<StackLayout>("ListOfMatches")).Cast<TeamMatchFirebase>().OrderBy(x => x.ID);
            // mid's minutes: m1 and m2 full games, 90 each; m4 ends at the second yellow, 75; m5
            // runs from coming on at 20 to the red card at 80, 60. That totals 315, with 3 starts,
            // 2 yellows and 1 red.
            Assert.Equal(new[] { "90'", "90'", "75'", "60'" }, matches.Select(x => x.PlayerEvents[0].ShortContent));
            Assert.Equal(new[] { "315", "3", "2", "1" }, new[] { "numberOfMinutes", "numberOfMatchesInSquad", "numberOfYellowCards", "numberOfRedCards" }.Select(f => Stored("mid", f)));
        }
    }
}
