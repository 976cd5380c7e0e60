/*
 * Exercises the app's Firestore data facades (players, team matches, trainings, league teams and
 * matchdays, posts, activities, messages, chats, fans, academies, last-added times, sign-in and
 * topics) through the same static calls the pages make. Every test first calls Fresh, which starts
 * one shared AppHost, reloads Firestore from a JSON seed or nothing, and resets the static
 * Constants and User fields the facades read and fill. A typical test writes through Insert,
 * Update or Delete, clears the in-memory collection, reads back from the store and compares. Tests
 * depend on that reset because the host and all these statics outlive a single test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DalnoLia.Dependencies;
using DalnoLia.Droid;
using DalnoLia.Models;
using Firebase.Firestore;
using Firebase.Messaging;
using Xunit;

namespace DalnoLia.Tests
{
    // The data jobs of the Android head, each through the 001 facade the pages call, on the app started as a device starts it.
    public class DataTests
    {
        /// <summary>
        /// Season name that Fresh puts into Constants.Season; the seed-based test expects it as the
        /// latest season, and the matchday test writes straight into the Firestore collection of
        /// this name.
        /// </summary>
        const string Season = "2024_2025";

        /// <summary>
        /// Shared across all tests and started only once (see Fresh), so app state left by one test
        /// is still there for the next unless Fresh clears it.
        /// </summary>
        static AppHost host;

        // A device loads the head's assemblies before Forms.Init looks for their [assembly: Dependency] services.
        [ModuleInitializer]
        internal static void LoadHead() => _ = typeof(MainActivity).Assembly;

        // The started app on a Firestore that holds the given seed (none: empty), in the root season tree.
        static void Fresh(string seed = null)
        {
            // ??= starts the app on the first Fresh only; every later test reuses it, which is why
            // the statics below are reset by hand.
            host ??= AppHost.Start<MainActivity>();
            // Replaces the whole store, so nothing written by an earlier test survives into this
            // one.
            FirebaseFirestore.Load(seed);
            // A static flag on the head's league facade, set back to true on every Fresh so a
            // value left by an earlier test does not carry over.
            DalnoLia.Droid.Dependencies.FirestoreLeagueTeam.readingLeagueInfo = true;
            // One academy test sets Constants.Academy to a name, so it is emptied here for the
            // others.
            Constants.Academy = "";
            Constants.Season = Season;
            // These caches are static and filled by reads, so clearing them keeps an earlier
            // test's entries out of this test's assertions.
            Constants.TeamMembers.Clear();
            Constants.LeagueTeams.Clear();
            Constants.TeamMatches.Clear();
            Constants.Trainings.Clear();
            // The IsNew checks compare against these opened times; empty here, and the tests that
            // check IsNew against a cut-off set one explicitly.
            User.lastActivitiesOpenedTime = User.lastMessagesOpenedTime = User.lastPostsOpenedTime = User.lastTeamMatchesOpenedTime = User.lastTrainingsOpenedTime = "";
        }

        /// <summary>
        /// Builds an unsaved player with a fresh GUID as ID, so repeated calls never clash; the
        /// email is the name with spaces turned into dots, and StillInTheTeam is 1.
        /// </summary>
        static PlayerFirebase Player(string name, string position = "Midfielder")
        {
            return new PlayerFirebase { ID = Guid.NewGuid().ToString(), Name = name, Position = position, Number = "8", Image = "", Email = name.Replace(' ', '.') + "@dalnolia.pl", Password = "pass", PhoneNumber = "", StillInTheTeam = 1 };
        }

        /// <summary>
        /// Stores the player before returning it, so its ID can be used as an author or user that
        /// the reads can resolve back to a PlayerFirebase.
        /// </summary>
        static async Task<PlayerFirebase> Member(string name)
        {
            var player = Player(name);
            await FirestorePlayer.Insert(player);
            return player;
        }

        [Fact]
        public async Task The_seed_gives_seasons_times_league_and_an_admin_who_can_log_in()
        {
            // Loads the repository's seed file, the same one LeagueTests extends.
            Fresh(File.ReadAllText(AppHost.RepoFile("stubs", "Android", "firestore-seed.json")));
            // Season is emptied so the notifications read has to pick it again; the assertions
            // below expect the newest season.
            Constants.Season = "";

            // Runs first because it fills Constants.Season (the academy test relies on the same
            // effect), which the league and player reads then use.
            await FirestoreNotifications.Read();
            await FirestoreLeagueTeam.Read();
            await FirestorePlayer.ReadAllPlayers();

            // Seasons come back newest first.
            Assert.Equal(new[] { Season, "2023_2024" }, Constants.Seasons);
            Assert.Equal((Season, Season), (Constants.Season, Constants.TheLatestSeason));
            Assert.Equal("2024.09.01.12.00", LastAddedTimes.LastPostTime);
            // The seed's league address points at the loopback host, the kind of address a
            // LeagueSite serves.
            Assert.StartsWith("http://127.0.0.1:", Constants.leagueUrl);
            Assert.Contains("laczynaspilka", Constants.leagueUrl);
            Assert.NotEmpty(Constants.scheduleUrl);
            Assert.NotEmpty(Constants.MainLeague);
            Assert.Contains(Constants.MainTeamName, Constants.LeagueTeams.Keys);
            Assert.True(Constants.LeagueTeams.Count > 2);
            // Single fails if no member or more than one member has the admin's credentials.
            var admin = Constants.TeamMembers.Values.Single(x => x.Email == "admin@dalnolia.pl" && x.Password == "admin123");
            Assert.Equal((1, 1), (admin.IsAdmin, admin.StillInTheTeam));
        }

        [Fact]
        public async Task Players_are_inserted_updated_read_and_deleted()
        {
            Fresh();
            var player = Player("Adam Nowak", "Defender");
            // Insert reports success as a bool.
            Assert.True(await FirestorePlayer.Insert(player));
            player.PresentTrainingsSet.Add("t1");
            player.MatchesSet.Add("m1");
            player.NumberOfGoals = 3;
            await FirestorePlayer.Update(player);

            // Clearing the cache before reading makes the checks below see what was stored, not
            // the object still in memory.
            Constants.TeamMembers.Clear();
            await FirestorePlayer.ReadAllPlayers();
            var read = Constants.TeamMembers[player.ID];
            // The two-word name comes back split into Name1 and Name2, the empty Image comes back
            // as noImage.png, and a Defender reads as IsPlayer.
            Assert.Equal(("Adam", "Nowak", 3, "noImage.png", true), (read.Name1, read.Name2, read.NumberOfGoals, read.Image, read.IsPlayer));
            Assert.Equal(new[] { "t1" }, read.PresentTrainingsSet);
            Assert.Equal(new[] { "m1" }, read.MatchesSet);
            Assert.Empty(read.AbsentTrainingsSet);

            // Deleting and then reading from the store shows the document itself is gone, not only
            // the cached entry.
            await FirestorePlayer.Delete(player);
            Constants.TeamMembers.Clear();
            await FirestorePlayer.ReadAllPlayers();
            Assert.Empty(Constants.TeamMembers);
        }

        static TeamMatchFirebase TeamMatch(string id, string date, string host, string guest)
        {
            // List fields are empty strings; the 2-1 score and the opponent logo are what the logo
            // and goal checks below look for.
            return new TeamMatchFirebase { ID = id, Date = date, Host = host, Guest = guest, Bench = "", Squad = "", Events = "", OpponentEvents = "", MatchType = "Sparing", Presents = "", Absents = "", About = "", OpponentLogo = "opponent.png", HostGoals = 2, GuestGoals = 1 };
        }

        [Fact]
        public async Task Team_matches_are_inserted_updated_read_and_deleted()
        {
            Fresh();
            // Inserted first with the earlier date; the next assertion expects the later-dated
            // match first, so the cache is ordered by date, newest first, not by insertion.
            await FirestoreTeamMatch.Insert(TeamMatch("m1", "2024.09.07 16:00", Constants.MainTeamName, "Orzeł Oliwa"));
            var away = TeamMatch("m2", "2024.09.14 11:00", "Sokół Wrzeszcz", Constants.MainTeamName);
            await FirestoreTeamMatch.Insert(away);
            Assert.Equal(new[] { "m2", "m1" }, Constants.TeamMatches.Select(x => x.ID));
            // Presence IDs are each ended by §; it is written with UpdatePresence, and the test
            // expects it to survive the full Update that follows.
            away.Presents = "p1§";
            await FirestoreTeamMatch.UpdatePresence(away);
            // This AddedTime is earlier than the opened time set below, so the away match is
            // expected not to be new, while the home match, which never got an AddedTime, is
            // expected to be new.
            away.AddedTime = "2024.09.01.10.00";
            away.GuestGoals = 4;
            await FirestoreTeamMatch.Update(away);

            Constants.TeamMatches.Clear();
            User.lastTeamMatchesOpenedTime = "2024.09.02.00.00";
            await FirestoreTeamMatch.ReadAllTeamMatches();
            var read = Constants.TeamMatches.ToList();
            Assert.Equal(new[] { "m2", "m1" }, read.Select(x => x.ID));
            // The club is the guest here, so GuestLogo is the club's logo and HostLogo the match's
            // OpponentLogo; TimeString is the time part of the date, 11:00.
            Assert.Equal(("p1§", 4, "opponent.png", Constants.MainTeamLogo, "11:00", false), (read[0].Presents, read[0].GuestGoals, read[0].HostLogo, read[0].GuestLogo, read[0].TimeString, read[0].IsNew));
            Assert.Equal((Constants.MainTeamLogo, "opponent.png", true), (read[1].HostLogo, read[1].GuestLogo, read[1].IsNew));

            // Delete drops the match from the cache at once, and the following read shows it is
            // gone from the store as well.
            await FirestoreTeamMatch.Delete(away);
            Assert.Equal(new[] { "m1" }, Constants.TeamMatches.Select(x => x.ID));
            await FirestoreTeamMatch.ReadAllTeamMatches();
            Assert.Equal(new[] { "m1" }, Constants.TeamMatches.Select(x => x.ID));
        }

        static TrainingFirebase Training(string id, string date)
        {
            return new TrainingFirebase { ID = id, Date = date, Title = "Trening", Location = "Boisko", Description = "", Presents = "", Absents = "" };
        }

        [Fact]
        public async Task Trainings_are_inserted_updated_read_and_deleted_with_the_users_presence()
        {
            Fresh();
            // User.playerFirebase is whose presence PlayerPresence reports on each training.
            User.playerFirebase = await Member("Jan Kowalski");
            await FirestoreTraining.Insert(Training("t1", "2024.09.03 18:00"));
            var later = Training("t2", "2024.09.05 18:00");
            await FirestoreTraining.Insert(later);
            await FirestoreTraining.Insert(Training("t3", "2024.09.04 18:00"));
            // Marks the user absent from t2, which the read expects as crossed.png; t1 has no mark
            // and reads as nothing.png.
            later.Absents = User.playerFirebase.ID + "§";
            await FirestoreTraining.UpdatePresence(later);
            later.Title = "Trening taktyczny";
            later.AddedTime = "2024.09.01.10.00";
            await FirestoreTraining.Update(later);
            // Trainings are deleted by ID, not by object.
            await FirestoreTraining.Delete("t3");

            await FirestoreTraining.ReadAllTrainings();
            var read = Constants.Trainings.ToList();
            // t3 is gone and the rest come back newest first: t2 is dated after t1.
            Assert.Equal(new[] { "t2", "t1" }, read.Select(x => x.ID));
            Assert.Equal(("Trening taktyczny", "crossed.png", "18:00"), (read[0].Title, read[0].PlayerPresence, read[0].TimeString));
            Assert.Equal("nothing.png", read[1].PlayerPresence);

            // A date in another shape keeps the training, without a date or time, and the rest with it.
            await FirestoreTraining.Insert(Training("t4", "2024.09.06"));
            // t4 is expected first in the list, ahead of the trainings that kept a date and time.
            await FirestoreTraining.ReadAllTrainings();
            Assert.Equal(new[] { "t4", "t2", "t1" }, Constants.Trainings.Select(x => x.ID));
            Assert.Equal(("", ""), (Constants.Trainings.First().DateString, Constants.Trainings.First().TimeString));
        }

        [Fact]
        public async Task League_teams_are_added_and_read_with_the_league_info()
        {
            // The season's LeagueTeams document holds the league name and both addresses; the read
            // is expected to map league, url and scheduleUrl to MainLeague, leagueUrl and
            // scheduleUrl.
            Fresh(@"{ ""2024_2025"": { ""LeagueTeams"": { ""league"": ""Klasa B"", ""url"": ""http://league/rozgrywki"", ""scheduleUrl"": ""http://league/terminarz"" } } }");
            // Insert takes the logo first, then the name.
            await FirestoreLeagueTeam.Insert("orzel.png", "Orzeł Oliwa");
            // Cleared so the check below only sees teams read back from the store.
            Constants.LeagueTeams.Clear();

            await FirestoreLeagueTeam.Read();

            Assert.Equal(("Klasa B", "http://league/rozgrywki", "http://league/terminarz"), (Constants.MainLeague, Constants.leagueUrl, Constants.scheduleUrl));
            Assert.Equal(("orzel.png", "Orzeł Oliwa"), (Constants.LeagueTeams["Orzeł Oliwa"].Logo, Constants.LeagueTeams["Orzeł Oliwa"].Name));
        }

        [Fact]
        public async Task League_matchdays_are_read_into_the_league_pages_matches_with_the_teams_logos()
        {
            // __collections__ in the seed holds a document's subcollections: here the matchday "2.
            // Kolejka" under the Matchdays document, with two matches.
            Fresh(@"{ ""2024_2025"": { ""Matchdays"": { ""__collections__"": { ""2. Kolejka"": {
                ""m0"": { ""date"": """", ""host"": ""Nieznani"", ""guest"": ""Orzeł Oliwa"", ""hostGoals"": 0, ""guestGoals"": 0 },
                ""m1"": { ""date"": """", ""host"": ""Orzeł Oliwa"", ""guest"": ""Fala Jelitkowo"", ""hostGoals"": 2, ""guestGoals"": 1 } } } } } }");
            // Only these two teams are league teams; m0's host is not one of them, and the result
            // below is expected to hold m1 alone.
            await FirestoreLeagueTeam.Insert("orzel.png", "Orzeł Oliwa");
            await FirestoreLeagueTeam.Insert("fala.png", "Fala Jelitkowo");
            // LeaguePage.Matches is static and keyed by matchday name, so it is emptied before
            // this read.
            DalnoLia.Views.LeaguePage.Matches.Clear();

            await FirestoreMatch.Read("2. Kolejka");

            var match = Assert.Single(DalnoLia.Views.LeaguePage.Matches["2. Kolejka"]);
            // An empty date is shown as "Brak daty", and each match carries its matchday name.
            Assert.Equal(("Brak daty", 2, 1, "orzel.png", "fala.png", "2. Kolejka"), (match.Date, match.HostGoals, match.GuestGoals, match.HostLogo, match.GuestLogo, match.Matchday));

            // A matchday read empty is read again: its first match, stored by another device, shows.
            await FirestoreMatch.Read("3. Kolejka");
            Assert.Empty(DalnoLia.Views.LeaguePage.Matches["3. Kolejka"]);
            // Written straight through the Firestore API rather than through FirestoreMatch; the
            // string and int values are converted to Java objects for the HashMap.
            FirebaseFirestore.Instance.Collection(Season).Document("Matchdays").Collection("3. Kolejka").Document("m3").Set(new Java.Util.HashMap(new Dictionary<string, Java.Lang.Object> { { "date", "" }, { "host", "Fala Jelitkowo" }, { "guest", "Orzeł Oliwa" }, { "hostGoals", 0 }, { "guestGoals", 3 } }));
            await FirestoreMatch.Read("3. Kolejka");
            Assert.Equal(3, Assert.Single(DalnoLia.Views.LeaguePage.Matches["3. Kolejka"]).GuestGoals);
        }

        static PostFirebase Post(string date)
        {
            // Each post gets a fresh GUID as ID; Date is the field the ordering checks use.
            return new PostFirebase { ID = Guid.NewGuid().ToString(), Title = "Post " + date, Content = "Treść", Image = "post.png", Date = date };
        }

        [Fact]
        public async Task Posts_give_the_latest_and_page_from_the_newest()
        {
            Fresh();
            // Inserted out of date order so the reads have to sort.
            foreach (var day in new[] { "03", "01", "05", "02", "04" })
                await FirestorePost.Insert(Post("2024.09." + day));

            var latest = await FirestorePost.ReadTheLatestPosts();
            // The latest-posts read gives the four newest.
            Assert.Equal(new[] { "2024.09.05", "2024.09.04", "2024.09.03", "2024.09.02" }, latest.Select(x => x.Date));
            // Page index starts at 0 and pages hold three posts, so five posts give three, then
            // two.
            var first = (await FirestorePost.ReadAllPosts(0)).ToList();
            var second = (await FirestorePost.ReadAllPosts(1)).ToList();
            Assert.Equal(new[] { "2024.09.05", "2024.09.04", "2024.09.03" }, first.Select(x => x.Date));
            Assert.Equal(new[] { "2024.09.02", "2024.09.01" }, second.Select(x => x.Date));
            // Fresh left lastPostsOpenedTime empty, and the newest post is expected to read as
            // new.
            Assert.True(first[0].IsNew);

            second[0].Title = "Zmieniony";
            second[0].AddedTime = "2024.09.02.10.00";
            await FirestorePost.Update(second[0]);
            await FirestorePost.Delete(first[0]);
            // Updating a post that was just deleted reports false.
            Assert.False(await FirestorePost.Update(first[0]));
            var after = await FirestorePost.ReadAllPosts(0);
            // With the newest post deleted, page 0 moves down by one, and the third entry is the
            // post updated above.
            Assert.Equal(new[] { "2024.09.04", "2024.09.03", "2024.09.02" }, after.Select(x => x.Date));
            Assert.Equal("Zmieniony", after[2].Title);
        }

        [Fact]
        public async Task Activities_page_by_ten_and_filter_by_tag()
        {
            Fresh();
            var author = await Member("Jan Kowalski");
            // Twelve activities a day apart; even numbers are tagged as match presence and odd
            // numbers as training presence.
            for (int i = 1; i <= 12; i++)
                await FirestoreActivity.Insert(new ActivityFirebase { Date = $"2024.09.{i:00}.12.00", Title = "A" + i, Content = "", AuthorID = author.ID, Tag = i % 2 == 0 ? "Match Presence" : "Training Presence" });

            var first = (await FirestoreActivity.ReadActivities(0, "")).ToList();
            var second = (await FirestoreActivity.ReadActivities(1, "")).ToList();
            // Pages hold ten, newest first: Range(3, 10) reversed gives A12 down to A3, and page 1
            // holds what is left, A2 and A1.
            Assert.Equal(Enumerable.Range(3, 10).Reverse().Select(i => "A" + i), first.Select(x => x.Title));
            Assert.Equal(new[] { "A2", "A1" }, second.Select(x => x.Title));
            // DateString turns the stored year.month.day.hour.minute form into day.month.year,
            // hour:minute, and the author ID resolves to the member inserted above.
            Assert.Equal(("12.09.2024, 12:00", author.ID), (first[0].DateString, first[0].PlayerFirebase.ID));

            var tagged = await FirestoreActivity.ReadActivities(0, "Match Presence");
            // Six activities carry this tag, but the expected page 0 is exactly the five even ones
            // among A12 to A3; A2 falls on page 1 of the unfiltered paging.
            Assert.Equal(new[] { "A12", "A10", "A8", "A6", "A4" }, tagged.Select(x => x.Title));
        }

        static MessageFirebase Message(string author, string date, string content)
        {
            return new MessageFirebase { ID = Guid.NewGuid().ToString(), AuthorID = author, Date = date, Content = content };
        }

        [Fact]
        public async Task Messages_of_a_training_are_kept_in_date_order_and_an_unknown_kind_is_refused()
        {
            Fresh();
            // The two training messages are inserted with the later one first; the Comments
            // message has the same ID but a different kind, and the read is expected to leave it
            // out.
            await FirestoreMessage.Insert("Training", "t1", Message("p1", "2024.09.03.18:30", "drugi"));
            await FirestoreMessage.Insert("Training", "t1", Message("p2", "2024.09.03.18:10", "pierwszy"));
            await FirestoreMessage.Insert("Comments", "t1", Message("p2", "2024.09.03.18:20", "gdzie indziej"));

            var read = await FirestoreMessage.ReadMessages("Training", "t1");

            // Messages come back in ascending date order, whatever the insertion order.
            Assert.Equal(new[] { "pierwszy", "drugi" }, read.Select(x => x.Content));
            // Insert returns false for a kind it does not handle.
            Assert.False(await FirestoreMessage.Insert("Unknown", "t1", Message("p1", "2024.09.03.18:40", "x")));
        }

        [Fact]
        public async Task Group_chat_gives_the_newest_twenty_oldest_first_then_the_older_ones()
        {
            Fresh();
            var author = await Member("Jan Kowalski");
            // Twenty-two messages, one minute apart, from 12:01 to 12:22.
            for (int i = 1; i <= 22; i++)
                await FirestoreGroupChat.Insert(Message(author.ID, $"2024.09.01.12:{i:00}:00", "m" + i));
            // The opened time falls between the 21st and 22nd messages, so only m22 should be new.
            User.lastMessagesOpenedTime = "2024.09.01.12:21:30";

            var first = await FirestoreGroupChat.ReadMessages(0);
            var older = await FirestoreGroupChat.ReadMessages(1);

            // Page 0 is the newest twenty (m3 to m22), listed oldest first; page 1 holds the
            // remaining m2 and m1.
            Assert.Equal(Enumerable.Range(3, 20).Select(i => "m" + i), first.Select(x => x.Content));
            Assert.Equal(new[] { "m2", "m1" }, older.Select(x => x.Content));
            // Time is the hour and minute of the message date, and the author ID resolves to the
            // inserted member.
            Assert.Equal(("12:22", true, false, author.ID), (first[19].Time, first[19].IsNew, first[18].IsNew, first[19].PlayerFirebase.ID));
        }

        [Fact]
        public async Task A_private_chat_is_one_chat_whichever_player_opens_it()
        {
            Fresh();
            var jan = await Member("Jan Kowalski");
            var ola = await Member("Ola Nowak");
            // The second insert swaps sender and receiver; both messages are expected to land in
            // one chat.
            await FirestorePrivateChats.Insert(jan.ID, ola.ID, Message(jan.ID, "2024.09.01.12:00:00", "cześć"));
            await FirestorePrivateChats.Insert(ola.ID, jan.ID, Message(ola.ID, "2024.09.01.12:05:00", "hej"));

            var fromJan = await FirestorePrivateChats.ReadMessages(jan.ID, ola.ID);
            var fromOla = await FirestorePrivateChats.ReadMessages(ola.ID, jan.ID);
            Assert.Equal(new[] { "cześć", "hej" }, fromJan.Select(x => x.Content));
            Assert.Equal(new[] { "cześć", "hej" }, fromOla.Select(x => x.Content));

            // ReadLastMessages answers for User.ID, so the same chat is read once from each side.
            User.ID = jan.ID;
            var janChats = await FirestorePrivateChats.ReadLastMessages();
            User.ID = ola.ID;
            var olaChats = await FirestorePrivateChats.ReadLastMessages();
            // The last message is prefixed with its author's first name, or with "Ty: " when the
            // author is the current user; PlayerFirebase is always the other participant.
            Assert.Equal(("Ola: hej", ola.ID), (janChats.Single().Content, janChats.Single().PlayerFirebase.ID));
            Assert.Equal(("Ty: hej", jan.ID), (olaChats.Single().Content, olaChats.Single().PlayerFirebase.ID));
        }

        [Fact]
        public async Task Fans_are_inserted_updated_and_read_and_an_unknown_fan_is_none()
        {
            Fresh();
            var fan = new FanFirebase { ID = "fan1", Name = "Kibic", Email = "kibic@dalnolia.pl", Password = "Google", ProfileImage = "noImage.png" };
            // Insert reports success as a bool.
            Assert.True(await FirestoreFan.Insert(fan));
            fan.Name = "Wierny Kibic";
            await FirestoreFan.Update(fan);

            var read = await FirestoreFan.ReadTheFan("fan1");
            Assert.Equal(("fan1", "Wierny Kibic", "kibic@dalnolia.pl"), (read.ID, read.Name, read.Email));
            // A fan ID that was never stored reads as null rather than throwing.
            Assert.Null(await FirestoreFan.ReadTheFan("nobody"));
        }

        [Fact]
        public async Task Academies_are_inserted_listed_once_read_and_deleted()
        {
            Fresh();
            // Seasons and the last-added times are set before the academy inserts; the
            // notifications read below expects to find the season again under the academy.
            Constants.Seasons = new List<string> { Season };
            LastAddedTimes.LastPostTime = LastAddedTimes.LastActivityTime = LastAddedTimes.LastMessagesTime = LastAddedTimes.LastTeamMatchTime = LastAddedTimes.LastTrainigTime = "2024.09.01.12.00";
            foreach (var academy in new[] { "Rocznik 2010", "Rocznik 2012" })
            {
                // Insert takes its target from Constants.Academy, so the name is set before each
                // call.
                Constants.Academy = academy;
                Assert.True(await FirestoreAcademy.Insert());
            }

            Assert.Equal(new[] { "Rocznik 2010", "Rocznik 2012" }, await FirestoreAcademy.ReadAvailableAcademies());
            // Read twice to show a repeated listing does not duplicate the names.
            Assert.Equal(new[] { "Rocznik 2010", "Rocznik 2012" }, await FirestoreAcademy.ReadAvailableAcademies());
            // Constants.Academy is still the last inserted academy, so this read is expected to
            // restore the season from that academy's data.
            Constants.Season = "";
            await FirestoreNotifications.Read();
            Assert.Equal(Season, Constants.Season);

            // Delete removes the academy named in Constants.Academy, the later one, so only the
            // first is left.
            await FirestoreAcademy.Delete();
            Assert.Equal(new[] { "Rocznik 2010" }, await FirestoreAcademy.ReadAvailableAcademies());
        }

        [Fact]
        public async Task Last_added_times_are_written_and_read_with_the_seasons()
        {
            // The Constants document holds the season list as §-ended names, newest first, plus
            // each last-added time; the academy document's Seasons field is only a separator, with
            // no season name.
            Fresh(@"{ ""Constants"": { ""Constants"": { ""Seasons"": ""2025_2026§2024_2025§"", ""LastActivityTime"": ""a"", ""LastMessagesTime"": ""m"", ""LastPostTime"": ""p"", ""LastTeamMatchTime"": ""t"", ""LastTrainigTime"": ""r"" } },
                ""Academy"": { ""Rocznik 2015"": { ""Seasons"": ""§"", ""LastActivityTime"": ""a"", ""LastMessagesTime"": ""m"", ""LastPostTime"": ""p"", ""LastTeamMatchTime"": ""t"", ""LastTrainigTime"": ""r"" } } }");
            await FirestoreNotifications.Read();
            // The newest listed season becomes Constants.Season.
            Assert.Equal(("2025_2026", "p"), (Constants.Season, LastAddedTimes.LastPostTime));

            LastAddedTimes.LastPostTime = "2024.09.10.08.00";
            // Update writes the current last-added times and reports success.
            Assert.True(await FirestoreNotifications.Update());
            LastAddedTimes.LastPostTime = "";
            await FirestoreNotifications.Read();

            // The written post time reads back, and the training time that was not changed keeps
            // its seeded value.
            Assert.Equal(("2024.09.10.08.00", "r"), (LastAddedTimes.LastPostTime, LastAddedTimes.LastTrainigTime));
            Assert.Equal(new[] { "2025_2026", "2024_2025" }, Constants.Seasons);

            // An academy saved with no seasons: the read answers at once and the season stays.
            Constants.Academy = "Rocznik 2015";
            var watch = Stopwatch.StartNew();
            await FirestoreNotifications.Read();
            // Four seconds is the bound for answering at once.
            Assert.True(watch.ElapsedMilliseconds < 4000);
            // With no season saved for the academy, the season from the previous read is expected
            // to stay.
            Assert.Equal("2025_2026", Constants.Season);
        }

        [Fact]
        public void Sign_up_and_sign_in_go_through_Auth()
        {
            Fresh();
            // "N" formats the GUID as 32 hex digits without hyphens, giving an email no earlier
            // run has registered.
            var email = Guid.NewGuid().ToString("N") + "@dalnolia.pl";

            // The Auth calls run through host.Run, and .Result waits for each to finish.
            Assert.True(host.Run(() => Auth.RegisterUser(email, "sekret1")).Result);
            var id = User.ID;
            // Registration fills User.ID with a 28-character user ID.
            Assert.Equal(28, id.Length);
            // A second registration with the same email fails, and a wrong password fails to log
            // in.
            Assert.False(host.Run(() => Auth.RegisterUser(email, "inne123")).Result);
            Assert.False(host.Run(() => Auth.LoginUser(email, "zle")).Result);
            Assert.True(host.Run(() => Auth.LoginUser(email, "sekret1")).Result);
            // After logging in, the current user ID is the one registration gave.
            Assert.Equal(id, Auth.GetCurrentUserId());
            Assert.True(Auth.IsAuthenticated());
        }

        [Fact]
        public void Topics_are_subscribed_and_unsubscribed()
        {
            Fresh();
            // Topics are plain names; subscribing to one and unsubscribing from another shows the
            // two calls only affect the topic they are given.
            NativeFunctions.SubscribeUserToNotifications("Posts");
            NativeFunctions.SubscribeUserToNotifications("fan1");
            NativeFunctions.UnsubscribeUserFromNotifications("fan1");

            Assert.Contains("Posts", FirebaseMessaging.Instance.Topics);
            Assert.DoesNotContain("fan1", FirebaseMessaging.Instance.Topics);
        }
    }
}
