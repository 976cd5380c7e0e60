using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using DalnoLia.Droid;
using DalnoLia.Helpers;
using DalnoLia.Models;
using DalnoLia.Views;
using Firebase.Database;
using Firebase.Database.Query;
using Firebase.Messaging;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DalnoLia.Tests
{
    // The jobs of the chat menu, the chat with a player, the new messages popup and the pushes, from the app's start.
    public class ChatTests
    {
        /// <summary>
        /// Post writes under this realtime database address; the app's live listeners pick the
        /// messages up from there.
        /// </summary>
        const string Database = "https://club-chat-default-rtdb.example";

        /// <summary>
        /// For example, 10 September 2024 at 18:05:00 gives "2024.09.10.18:05:00".
        /// </summary>
        static string Stamp(DateTime time) => time.ToString("yyyy.MM.dd.HH:mm:ss");

        // The conversation document of two members: the larger id first, as the app keys it.
        static string Conversation(string a, string b) => string.CompareOrdinal(a, b) > 0 ? a + b : b + a;

        // 22 group messages a minute apart, the admin's private talks with Piotr (new) and Adam (read on this device), a post.
        static void Chats(JObject season)
        {
            // This is the single post the home page shows; the popup test deletes it to make home
            // reload.
            Club.Docs(season, "Posts", "Posts")["p1"] = JObject.FromObject(new { title = "Nowy trener", content = "Witamy trenera.", image = "post.png", date = "2024.09.10", addedTime = "2024.09.10.12.00" });
            var group = Club.Docs(season, "Group Chat", "Group Chat");
            // Message i is dated i - 60 minutes from now, so g0 is the oldest and g21 the newest.
            // Even i are Piotr's and odd i are Adam's.
            for (int i = 0; i < 22; i++)
                group["g" + i] = JObject.FromObject(new { authorID = i % 2 == 0 ? Club.Piotr : Club.Adam, content = "Wiadomość " + i, date = Stamp(DateTime.Now.AddMinutes(i - 60)) });
            var chats = Club.Docs(season, "Private Chats", "Private Chats");
            foreach (var (player, minutes) in new[] { (Club.Piotr, -30), (Club.Adam, -90) })
            {
                var id = Conversation(Club.Admin, player);
                // lastMessageContent holds the text, a §, and the author id. The id is split at
                // character 36 into player1 and player2, which holds only when the larger id is 36
                // characters long. Piotr's talk ends 30 minutes ago and Adam's 90, so Piotr's is
                // the newer one.
                var chat = chats[id] = JObject.FromObject(new { lastMessageContent = "Do jutra§" + player, lastMessageDate = Stamp(DateTime.Now.AddMinutes(minutes)), player1 = id.Substring(0, 36), player2 = id.Substring(36) });
                var messages = Club.Docs((JObject)chat, "Messages");
                // The admin's question is dated 5 minutes before the player's reply, and the
                // reply's date matches the conversation's lastMessageDate.
                messages[player + "1"] = JObject.FromObject(new { authorID = Club.Admin, content = "Jesteś jutro?", date = Stamp(DateTime.Now.AddMinutes(minutes - 5)) });
                messages[player + "2"] = JObject.FromObject(new { authorID = player, content = "Do jutra", date = Stamp(DateTime.Now.AddMinutes(minutes)) });
            }
        }

        // The admin logged in on a device that has read the talk with Adam; the popup tells of Piotr's.
        static AppHost Admin()
        {
            // After login, the callback stores the current time under the Adam conversation's key
            // in Application.Current.Properties, while Piotr's key gets no entry. The popup test
            // then expects only Piotr's name.
            return Club.Start("admin@dalnolia.pl", "admin123", Chats, host => host.Run(() => Application.Current.Properties[Conversation(Club.Admin, Club.Adam)] = Stamp(DateTime.Now)));
        }

        static AppHost ChatMenu()
        {
            var host = Admin();
            // Single fails unless the popup holds exactly one "Zamknij" button; tapping it should
            // leave HomePage on top.
            host.Tap(Club.All(Assert.IsType<NewMessagesPopup>(host.CurrentPage)).OfType<Button>().Single(b => b.Text == "Zamknij"));
            Assert.IsType<HomePage>(host.CurrentPage);
            Club.Menu(host, "Czat");
            Assert.IsType<ChatMenu>(host.CurrentPage);
            return host;
        }

        // Whether a change of the list came off the main thread, from now on.
        static Func<bool> OffMainThread(AppHost host, INotifyCollectionChanged list)
        {
            // The flag is captured by the handler and read later through the returned function.
            // Because of |=, one change raised off the main thread keeps it true. The handler is
            // added inside Run so that it is attached on the main thread.
            var off = false;
            host.Run(() => list.CollectionChanged += (s, e) => off |= Device.IsInvokeRequired);
            return () => off;
        }

        // Whether each row of a message list shows its date header, the rows made in order as the list scrolls down.
        static bool[] DateHeaders(AppHost host, ListView list) => host.Run(() => Enumerable.Range(0, list.TemplatedItems.Count)
            .Select(i => ((StackLayout)((ViewCell)list.TemplatedItems[i]).View).Children[0].IsVisible).ToArray());

        /// <summary>
        /// PostAsync is awaited with Wait on the test thread, not inside Run, so the app receives
        /// the message through its listener. Constants.TeamMembers[author] throws if the author is
        /// not a team member.
        /// </summary>
        static void Post(string node, string author, string text) => new FirebaseClient(Database).Child(node)
            .PostAsync(new MessageFirebase { ID = Guid.NewGuid().ToString(), AuthorID = author, Content = text, Date = Stamp(DateTime.Now), Time = DateTime.Now.ToString("HH:mm"), PlayerFirebase = Constants.TeamMembers[author] }).Wait();

        [Fact]
        public void Chat_menu_group_chat_loads_older_messages_on_pull_sends_and_shows_others_live()
        {
            var host = ChatMenu();
            var page = (ChatMenu)host.CurrentPage;
            var list = host.Find<ListView>("ListOfMessages");
            // The page first shows the newest 20 of the 22 seeded messages, g2 to g21, oldest
            // first.
            Club.Until(host, () => page.Messages.Count == 20 && list.IsVisible);
            Assert.Equal("Wiadomość 2", page.Messages[0].Content);
            Assert.Equal("Wiadomość 21", page.Messages[19].Content);

            // A pull to refresh should prepend the two oldest messages, g0 and g1, bringing the
            // count to 22.
            host.Run(() => list.BeginRefresh());
            Club.Until(host, () => page.Messages.Count == 22 && !list.IsRefreshing);
            Assert.Equal("Wiadomość 0", page.Messages[0].Content);

            var times = LastAddedTimes.LastMessagesTime;
            var pushes = FirebaseAdmin.Messaging.FirebaseMessaging.Outbox.Count;
            Club.Send(host, "Trening o 18");
            Assert.Equal("Trening o 18", page.Messages.Last().Content);
            Assert.Contains(Club.Read(Club.Stored("Group Chat", "Group Chat")), d => d.Get("content").ToString() == "Trening o 18");
            Club.Until(host, () => LastAddedTimes.LastMessagesTime != times);
            // No push reaches the outbox; the push test shows that SendNotification stops before
            // creating a Firebase app.
            Assert.Equal(pushes, FirebaseAdmin.Messaging.FirebaseMessaging.Outbox.Count);

            var vibrations = Vibration.Count;
            var offMain = OffMainThread(host, page.Messages);
            Post("Everyone", Club.Piotr, "Będę");
            // The list should reach 24 messages: 22 seeded, 1 sent and Piotr's. Piotr's message
            // should also trigger a vibration.
            Club.Until(host, () => page.Messages.Last().Content == "Będę" && Vibration.Count > vibrations);
            Assert.Equal(24, page.Messages.Count);
            Assert.False(offMain());
        }

        [Fact]
        public void Chat_menu_lists_the_latest_conversations_and_the_players_with_search()
        {
            var host = ChatMenu();
            var page = (ChatMenu)host.CurrentPage;
            // Club.Tab is given the name of the label that opens the private conversations.
            Club.Tab(host, "PrivateLabel");
            Assert.True(host.Find<View>("PrivateView").IsVisible);
            var conversations = host.Find<ListView>("ListOfConversations");
            Club.Until(host, () => page.LastMessages.Count == 2);
            // Newest first, each row shows the sender's first name, a colon and the text before
            // the §. For example, "Do jutra§" followed by Piotr's id shows as "Piotr: Do jutra".
            Assert.Equal(new[] { "Piotr: Do jutra", "Adam: Do jutra" }, page.LastMessages.Select(m => m.Content));
            Assert.False(host.Find<View>("LackOfTheLatestMessagesAnim").IsVisible);

            Club.Tab(host, "NewMessageLabel");
            Assert.True(host.Find<View>("PlayersList").IsVisible);
            // Only the two players are expected, Adam before Piotr.
            Assert.Equal(new[] { "Adam Wiśniewski", "Piotr Nowak" }, page.Players.Select(p => p.Name));
            var search = host.Find<SearchBar>("Search");
            // "NOW" matches "Nowak", so the search ignores case; clearing the text brings back
            // both players.
            host.Run(() => search.Text = "NOW");
            Assert.Equal(new[] { "Piotr Nowak" }, page.Players.Select(p => p.Name));
            host.Run(() => search.Text = "");
            Assert.Equal(2, page.Players.Count);

            var players = host.Find<ListView>("ChatPagee");
            // The first row is Adam's, and the tap fires the row's tap gestures. CallButton stays
            // hidden in this chat with Adam, while the chat with Piotr shows it.
            host.Tap(((ViewCell)players.TemplatedItems[0]).View);
            var chat = Assert.IsType<ChatWithThePlayerPage>(host.CurrentPage);
            Assert.Equal("Adam Wiśniewski", host.Find<Label>("ChatWithLabel").Text);
            Assert.False(host.Find<View>("CallButton").IsVisible);
        }

        [Fact]
        public void Chat_with_a_player_shows_the_history_sends_and_receives_and_calls_his_number()
        {
            var host = ChatMenu();
            var menu = (ChatMenu)host.CurrentPage;
            Club.Tab(host, "PrivateLabel");
            var conversations = host.Find<ListView>("ListOfConversations");
            Club.Until(host, () => menu.LastMessages.Count == 2);
            // The first conversation is Piotr's, the newer of the two.
            host.Tap(((ViewCell)conversations.TemplatedItems[0]).View);
            var page = Assert.IsType<ChatWithThePlayerPage>(host.CurrentPage);
            Club.Until(host, () => page.Messages.Count == 2);
            Assert.Equal(new[] { "Jesteś jutro?", "Do jutra" }, page.Messages.Select(m => m.Content));

            Club.Send(host, "Tak, będę");
            Assert.Equal("Tak, będę", page.Messages.Last().Content);
            var id = Conversation(Club.Admin, Club.Piotr);
            // The count is 3: the two seeded messages plus the one just sent.
            Assert.Equal(3, Club.Read(Club.Stored("Private Chats", "Private Chats", id, "Messages")).Count);
            // The conversation's summary now holds the new text, a § and the admin's id, the same
            // form as the seed.
            Assert.Equal("Tak, będę§" + Club.Admin, Club.Field(Club.Stored("Private Chats", "Private Chats").Document(id), "lastMessageContent"));

            var offMain = OffMainThread(host, page.Messages);
            // A private message is posted under the conversation id, which serves as the database
            // node.
            Post(id, Club.Piotr, "Super");
            Club.Until(host, () => page.Messages.Last().Content == "Super");
            Assert.False(offMain());

            Assert.True(host.Find<View>("CallButton").IsVisible);
            host.Tap("CallButton");
            Assert.Equal("600100200", PhoneDialer.Dialed.Last());

            // Left for good, the chat no longer takes his messages (no vibration for a closed page).
            MatchTests.Back(host);
            Assert.Same(menu, host.CurrentPage);
            var vibrations = Vibration.Count;
            Post(id, Club.Piotr, "Jesteś?");
            // A vibration would only show up within this wait, so a missing vibration is checked
            // over half a second.
            Thread.Sleep(500);
            Assert.Equal(vibrations, Vibration.Count);
        }

        [Fact]
        public void New_messages_popup_opens_after_login_for_new_conversations_and_leads_to_the_private_chats()
        {
            var host = Admin();
            var popup = Assert.IsType<NewMessagesPopup>(host.CurrentPage);
            // Only Piotr's conversation counts as new, because Adam's was marked read at login.
            Assert.Equal(new[] { "- Piotr Nowak" }, host.Find<StackLayout>("ListOfNames").Children.OfType<Label>().Select(l => l.Text));
            // Single fails unless exactly one button has this text.
            host.Tap(Club.All(popup).OfType<Button>().Single(b => b.Text == "Zobacz wiadomości"));
            var menu = Assert.IsType<ChatMenu>(host.CurrentPage);
            Assert.True(host.Find<View>("PrivateView").IsVisible);
            Assert.False(host.Find<View>("AllView").IsVisible);
            // The group messages load even though the menu opened on the private tab.
            Club.Until(host, () => menu.Messages.Count == 20);
            Assert.True(DateHeaders(host, host.Find<ListView>("ListOfMessages"))[0]);

            // Back home, the admin deletes the post; home reloads and the popup leads to a chat menu loaded again.
            MatchTests.Back(host);
            var home = Assert.IsType<HomePage>(host.CurrentPage);
            // The command gets the post that home shows as the latest, which is the seeded p1.
            host.Execute(home.OpenPostPageCommand, home.TheLatestPost);
            host.Tap("EditPostButton");
            // The queued answers go, in order, to the next three dialogs that deleting the post
            // raises.
            host.Answer("Tak", "Ok", "Nie");
            host.Tap("DeletePostButton");
            popup = Assert.IsType<NewMessagesPopup>(host.CurrentPage);
            host.Tap(Club.All(popup).OfType<Button>().Single(b => b.Text == "Zobacz wiadomości"));
            menu = Assert.IsType<ChatMenu>(host.CurrentPage);
            // The menu is a new instance, so both the messages and the players list load again.
            Club.Until(host, () => menu.Messages.Count == 20 && menu.Players.Count == 2);
            Assert.True(DateHeaders(host, host.Find<ListView>("ListOfMessages"))[0]);
        }

        [Fact]
        public void Pushes_stop_at_the_codes_credentials_and_a_received_one_is_shown_unless_it_is_the_users_own()
        {
            // Piotr logs in with no chats seeded, so no popup opens and home is on top.
            var host = Club.Start("piotr@dalnolia.pl", "pilka");
            Assert.IsType<HomePage>(host.CurrentPage);
            var pushes = FirebaseAdmin.Messaging.FirebaseMessaging.Outbox.Count;
            // The sent notification should stop before it creates a Firebase app: created stays
            // false, there is no default app, and the outbox count is unchanged.
            host.Run(() => SendPushNotification.SendNotification("Messages", "Piotr Nowak: Cześć", "Wiadomość dla wszystkich"));
            Assert.False(SendPushNotification.created);
            Assert.Null(FirebaseAdmin.FirebaseApp.DefaultInstance);
            Assert.Equal(pushes, FirebaseAdmin.Messaging.FirebaseMessaging.Outbox.Count);

            var service = new MyFirebaseMessagingService();
            // The list is cleared under its lock, so a check for empty sees only the notifications
            // shown from here on.
            lock (AndroidX.Core.App.NotificationManagerCompat.Shown)
                AndroidX.Core.App.NotificationManagerCompat.Shown.Clear();
            // The title starts with Piotr's own name, so no notification should be shown for his
            // own message.
            host.Run(() => service.OnMessageReceived(new RemoteMessage("Piotr Nowak: Cześć", "Wiadomość dla wszystkich")));
            Assert.Empty(AndroidX.Core.App.NotificationManagerCompat.Shown);
            host.Run(() => service.OnMessageReceived(new RemoteMessage("Adam Wiśniewski: Hej", "Wiadomość dla wszystkich")));
            // Adam's message is shown, and its content intent opens MainActivity.
            var shown = AndroidX.Core.App.NotificationManagerCompat.Shown[100];
            Assert.Equal(("Adam Wiśniewski: Hej", "Wiadomość dla wszystkich"), (shown.Title, shown.Text));
            Assert.Equal(typeof(MainActivity), shown.ContentIntent.Intent.Type);
        }
    }
}
