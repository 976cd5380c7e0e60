/*
 * A chat page with a group tab and a private tab. On its first appearance it empties the live
 * "Everyone" node, fills Messages from FirestoreGroupChat history and then subscribes to that
 * node, so messages from other authors are appended on the UI thread. Every appearance reloads the
 * latest private conversations and the name-sorted list of active team members other than the
 * current user, which the search box filters. Sending stores the message in FirestoreGroupChat,
 * shows it locally, posts it to the live node and sends a push notification. The constructor
 * resets the static LoadedMessages flag and the converters' static state so each page starts
 * fresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Firebase.Database;
using Firebase.Database.Query;
using DalnoLia.Converters;
using DalnoLia.Controls;
using DalnoLia.Dependencies;
using DalnoLia.Helpers;
using DalnoLia.Models;
using DalnoLia.Renderers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatMenu : ContentPage
    {
        /// <summary>
        /// Active team members except the current user, built on the first appearance. Players is a
        /// sorted or filtered copy of it, so the source list itself is never reordered.
        /// </summary>
        List<PlayerFirebase> PlayersAndStaff;

        /// <summary>
        /// Set once this page starts its history load, node reset and live subscription; each new
        /// ChatMenu clears it in its constructor, so every page loads its own messages.
        /// </summary>
        public static bool LoadedMessages = false;

        // The live group chat subscription, released when the page is removed for good.
        IDisposable subscription;

        FirebaseClient firebaseClient = new FirebaseClient("https://club-chat-default-rtdb.example");

        public Command OpenChatWithCommand { get; set; }
        public Command SendMessageCommand { get; set; }

        public ObservableCollection<MessageFirebase> Messages { get; set; } = new ObservableCollection<MessageFirebase>();

        /// <summary>
        /// Replaced by a new list on every ReloadMessages call, so any outside reference to the old
        /// list goes stale.
        /// </summary>
        public List<LastMessageFirebase> LastMessages = new List<LastMessageFirebase>();

        /// <summary>
        /// With privateChats true the page opens on the private tab. ChatSelector picks between the
        /// two message templates for each item.
        /// </summary>
        public ChatMenu(bool privateChats = false)
        {
            InitializeComponent();
            LoadedMessages = false;
            // The date converter keeps static state between pages, so it is reset here or the
            // first date header of this list could be hidden by the previous list's last date.
            ChatDateVisibilityConverter.previousDateString = "";
            ChatDateVisibilityConverter.previousDate.Clear();
            ListOfMessages.ItemTemplate = new ChatSelector
            {
                UserChatted = CreateUserMessageTemplate(),
                SomebodyChatted = CreateSomebodyMessageTemplate()
            };
            ListOfConversations.ItemTemplate = new DataTemplate(CreateLastMessageCell);
            OpenChatWithCommand = new Command((parametr) =>
            {
                // The parameter is cast with as, so a non-player parameter yields a null player.
                // The push is animated everywhere except Android.
                Navigation.PushAsync(new ChatWithThePlayerPage(parametr as PlayerFirebase), App.isAndroid == false);
            });
            SendMessageCommand = new Command(async () => await ExecuteSendMessage());

            User.SaveLastOpenedTime("lastTimeMessages");

            if (privateChats) SwitchToPrivateMessages();

            BindingContext = this;
        }

        /// <summary>
        /// Guards the one-time setup; ReloadMessages below still runs on every appearance.
        /// </summary>
        bool pageWasOpened = false;
        protected override async void OnAppearing()
        {
            if (!pageWasOpened)
            {
                pageWasOpened = true;

                // ' ' is the same value Search_TextChanged sets for the unfiltered list, so the
                // member list starts from that state.
                PositionGroupVisibilityConverterAlphabet.previousLetter = ' ';
                if (!LoadedMessages)
                {
                    // The flag is set before any await. It also enables the pull-to-refresh
                    // handler.
                    LoadedMessages = true;
                    try
                    {
                        // The live node is emptied once per page before subscribing, so the
                        // subscription below replays only messages posted after this point; stored
                        // history comes from FirestoreGroupChat instead. A failed delete is
                        // ignored and loading continues.
                        await firebaseClient.Child("Everyone").DeleteAsync();
                    }
                    catch
                    {

                    }

                    PlayersAndStaff = new List<PlayerFirebase>(Constants.TeamMembers.Values.Where(x => x.StillInTheTeam == 1));
                    try
                    {
                        // Single throws when the current user is missing or listed twice; the
                        // exception is caught and the list then keeps every member.
                        PlayersAndStaff.Remove(PlayersAndStaff.Single(x => x.ID == User.ID));
                    }
                    catch
                    {

                    }
                    await LoadMessages();
                }
            }

            // ReloadMessages is async void and is not awaited, so OnAppearing returns before the
            // conversations arrive.
            ReloadMessages();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A page popped off the stack loses its parent and is not shown again.
            if (Parent == null)
                subscription?.Dispose();
        }

        async void ReloadMessages()
        {
            // Latest conversations
            LastMessages.Clear();
            LastMessages = new List<LastMessageFirebase>(await FirestorePrivateChats.ReadLastMessages());
            // Setting ItemsSource to null first makes the view rebind, even if the same kind of
            // list is assigned again.
            ListOfConversations.ItemsSource = null;
            ListOfConversations.ItemsSource = LastMessages;

            LackOfTheLatestMessagesAnim.IsVisible = (LastMessages.Count == 0);

            try
            {
                // A new collection is assigned rather than the old one being edited, so the
                // Players setter raises change notification. A null PlayersAndStaff is caught and
                // leaves Players unchanged.
                Players = new ObservableCollection<PlayerFirebase>(PlayersAndStaff.OrderBy(x => x.Name1));
            }
            catch
            {

            }
            // The spinner is hidden only after the conversations have loaded. On the first
            // appearance the group history has already been awaited by then.
            Loading.IsVisible = false;
            ListOfMessages.IsVisible = true;
        }

        private void All_Tapped(object sender, EventArgs e)
        {
            // Mirror image of SwitchToPrivateMessages: the underline and bold font move to the All
            // tab.
            AllBoxView.Opacity = 1;
            AllLabel.FontFamily = "MainFontBold";
            PrivateBoxView.Opacity = 0;
            PrivateLabel.FontFamily = "MainFont";

            PrivateView.IsVisible = false;
            AllView.IsVisible = true;
        }

        void SwitchToPrivateMessages()
        {
            AllBoxView.Opacity = 0;
            AllLabel.FontFamily = "MainFont";
            PrivateBoxView.Opacity = 1;
            PrivateLabel.FontFamily = "MainFontBold";

            AllView.IsVisible = false;
            PrivateView.IsVisible = true;
        }

        private void Private_Tapped(object sender, EventArgs e)
        {
            SwitchToPrivateMessages();
        }

        async Task LoadMessages()
        {
            // Download old messages
            var list = await FirestoreGroupChat.ReadMessages(0);
            // Each add is guarded separately, so one failing message does not stop the rest.
            foreach (var message in list) try { Messages.Add(message); } catch { }

            // New messages
            subscription = firebaseClient.Child("Everyone").AsObservable<MessageFirebase>().Subscribe(dbevent =>
            {
                if (dbevent.Object != null)
                    if (dbevent.Object.AuthorID != User.ID)
                    {
                        // This callback may run off the UI thread, so the view and the bound
                        // collection are changed on it, with the scroll and vibration.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            LackOfMessages.IsVisible = false;
                            Messages.Add(dbevent.Object);
                            Vibration.Vibrate();
                            ListOfMessages.ScrollTo(Messages[Messages.Count - 1], ScrollToPosition.End, animated: false);

                            // The LastLogged property is stored with minute precision, whereas the
                            // send path stores seconds.
                            Application.Current.Properties[Constants.Academy + "LastLogged"] = DateTime.Now.ToString("yyyy.MM.dd.HH:mm");
                            Application.Current.SavePropertiesAsync();
                        });
                    }
            });

            // After a 250 ms delay on the UI thread, the list scrolls to the newest message, or
            // the empty-state view appears when no history was loaded.
            Device.BeginInvokeOnMainThread(async () => {
                await Task.Delay(250);
                if (Messages.Count > 0)
                    ListOfMessages.ScrollTo(Messages[Messages.Count - 1], ScrollToPosition.End, animated: false);
                else
                    LackOfMessages.IsVisible = true;
            });
        }

        private async void ListOfMessages_Refreshing(object sender, EventArgs e)
        {
            if (LoadedMessages)
            {
                // Older messages come in with argument 1, where the initial load uses 0. Each
                // message is inserted at index 0, so the last one in the list ends up on top.
                var list = await FirestoreGroupChat.ReadMessages(1);
                // i counts only the messages actually inserted. With three new messages, i is 3
                // after the second insert and equals Count, so the date string is cleared just
                // before the third, topmost one goes in. A single-message list is cleared before
                // the loop instead.
                int i = 1;
                if (list.Count == 1)
                    ChatDateVisibilityConverter.previousDateString = "";
                foreach (var message in list)
                {
                    try
                    {
                        // IDs are GUIDs assigned at send time, so a message that is already shown
                        // is not inserted twice.
                        if (!Messages.Any(x => x.ID == message.ID))
                        {
                            Messages.Insert(0, message);
                            i++;
                            if (i == list.Count)
                                ChatDateVisibilityConverter.previousDateString = "";
                        }
                    }
                    catch
                    {

                    }
                }
            }
            // The refresh indicator is cleared even when no load ran because LoadedMessages was
            // false.
            ListOfMessages.IsRefreshing = false;
        }

        /// <summary>
        /// Sends Message
        /// </summary>
        /// <returns></returns>
        async Task ExecuteSendMessage()
        {
            try
            {
                // Whitespace-only text is ignored, and the stored content is trimmed.
                if (!string.IsNullOrWhiteSpace(MessageBox.MessageText))
                {
                    var message = new MessageFirebase()
                    {
                        AuthorID = User.ID,
                        Content = MessageBox.MessageText.Trim(),
                        Date = DateTime.Now.ToString("yyyy.MM.dd.HH:mm:ss"),
                        ID = Guid.NewGuid().ToString(),
                        PlayerFirebase = User.playerFirebase,
                        Time = DateTime.Now.ToString("HH:mm"),
                        DayMonth = DateTime.Now.ToString("dd MMMM")
                    };
                    // The box is cleared before any await, so if a later step throws, the text is
                    // not restored.
                    MessageBox.MessageText = "";

                    // Order: first the stored copy, then the local list and scroll, then the live
                    // node that other pages' subscriptions receive.
                    await FirestoreGroupChat.Insert(message);

                    LackOfMessages.IsVisible = false;

                    Messages.Add(message);

                    ListOfMessages.ScrollTo(Messages[Messages.Count - 1], ScrollToPosition.End, animated: false);

                    await firebaseClient.Child("Everyone").PostAsync(message, true);
                    // The notification runs on a background thread without holding up the UI;
                    // it is awaited, so what it throws is caught by the surrounding try, and the
                    // timestamp and property saving follow on the UI thread.
                    await Task.Run(() => SendPushNotification.SendNotification("Messages", User.playerFirebase.Name + ": " + message.Content, "Wiadomość dla wszystkich"));
                    // The timestamp is assigned before FirestoreNotifications.Update is awaited.
                    LastAddedTimes.LastMessagesTime = DateTime.Now.ToString("yyyy.MM.dd.HH:mm:ss");
                    await FirestoreNotifications.Update();

                    // Per-academy key for the group chat, stored with seconds precision.
                    Application.Current.Properties[Constants.Academy + "Everyone"] = DateTime.Now.ToString("yyyy.MM.dd.HH:mm:ss");
                    await Application.Current.SavePropertiesAsync();
                }
            }
            catch
            {

            }
        }

        private void NewMessage_Tapped(object sender, EventArgs e)
        {
            // Switches the private tab to the member list and search bar; Latest_Tapped reverses
            // it.
            NewMessageLabel.FontFamily = "MainFontBold";
            LatestLabel.FontFamily = "MainFont";
            ListOfConversationsView.IsVisible = false;
            PlayersList.IsVisible = true;
            SearchBarr.IsVisible = true;
        }

        private void Latest_Tapped(object sender, EventArgs e)
        {
            NewMessageLabel.FontFamily = "MainFont";
            LatestLabel.FontFamily = "MainFontBold";
            PlayersList.IsVisible = false;
            SearchBarr.IsVisible = false;
            ListOfConversationsView.IsVisible = true;
        }

        #region Chat with the Player

        private ObservableCollection<PlayerFirebase> _players = new ObservableCollection<PlayerFirebase>();
        /// <summary>
        /// The setter raises change notification, so callers replace the whole collection instead
        /// of editing it in place.
        /// </summary>
        public ObservableCollection<PlayerFirebase> Players
        {
            get
            {
                return _players;
            }
            set
            {
                _players = value;
                OnPropertyChanged(nameof(Players));
            }
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty or blank query restores the full list sorted by Name1, with the converter
            // letter set back to ' '.
            if (string.IsNullOrWhiteSpace(Search.Text))
            {
                try
                {
                    PositionGroupVisibilityConverterAlphabet.previousLetter = ' ';
                    Players = new ObservableCollection<PlayerFirebase>(PlayersAndStaff.OrderBy(x => x.Name1));
                }
                catch
                {

                }
            }
            else
            {
                try
                {
                    PositionGroupVisibilityConverterAlphabet.previousLetter = '§';
                    // Case-insensitive prefix match on either name: the query "ko" keeps a member
                    // whose Name2 starts with "Ko", even if Name1 does not match. A null name
                    // throws, the exception is caught, and the previous Players is kept.
                    Players = new ObservableCollection<PlayerFirebase>(PlayersAndStaff.Where(x => x.Name1.ToLower().StartsWith(Search.Text.ToLower()) || x.Name2.ToLower().StartsWith(Search.Text.ToLower())).OrderBy(x => x.Name1));
                }
                catch
                {

                }
            }
        }
        #endregion
    }
}
