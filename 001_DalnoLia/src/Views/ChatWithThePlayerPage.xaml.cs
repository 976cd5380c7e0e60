using Firebase.Database;
using Firebase.Database.Query;
using DalnoLia.Helpers;
using DalnoLia.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatWithThePlayerPage : ContentPage
    {
        FirebaseClient firebaseClient = new FirebaseClient("https://club-chat-default-rtdb.example");

        PlayerFirebase PlayerFirebase;
        public ObservableCollection<MessageFirebase> Messages { get; set; } = new ObservableCollection<MessageFirebase>();
        public Command SendMessageCommand { get; set; }
        string conversationID;
        bool loadedMessages;
        bool pageWasOpened;
        // The live conversation subscription, released when the page is removed for good.
        IDisposable subscription;

        public ChatWithThePlayerPage(PlayerFirebase playerFirebase)
        {
            InitializeComponent();
          
            // The date converter keeps static state between pages, so it is reset here or the
            // first date header of this chat could be hidden by the previous chat's last date.
            Converters.PrivateChatDateVisibilityConverter.previousDateString = "";
            Converters.PrivateChatDateVisibilityConverter.previousDate.Clear();
            SendMessageCommand = new Command(async () => await ExecuteSendMessage());
            // Both members derive the same key by putting the lexically greater ID first, so
            // either side joins one live channel; the result depends only on the pair, not on who
            // opens the chat.
            conversationID = String.Compare(User.ID, playerFirebase.ID) > 0 ? User.ID + playerFirebase.ID : playerFirebase.ID + User.ID;
            PlayerFirebase = playerFirebase;
            ChatWithImage.Image = playerFirebase.Image;
            ChatWithLabel.Text = playerFirebase.Name;
            BindingContext = this;
        }

        protected async override void OnAppearing()
        {


            // OnAppearing runs again after returning from another page; the flag keeps the delete,
            // the load and the subscription to a single run per page.
            if (!pageWasOpened)
            {
                pageWasOpened = true;
                try
                {
                    // The live node is emptied before subscribing, so messages already read from
                    // the stored history are not delivered again by the observable; a failed
                    // delete is ignored and the chat still loads.
                    await firebaseClient.Child(conversationID).DeleteAsync();
                }
                catch { }

                LoadMessages();
                CallButton.IsVisible = !String.IsNullOrWhiteSpace(PlayerFirebase.PhoneNumber);
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A page popped off the stack loses its parent and is not shown again.
            if (Parent == null)
                subscription?.Dispose();
        }


        private async void LoadMessages()
        {
            var allMessages = await Dependencies.FirestorePrivateChats.ReadMessages(PlayerFirebase.ID, User.ID, 0);
            foreach (var messageFirebase in allMessages)
            {
                try
                {
                    Messages.Add(messageFirebase);
                }
                catch { }
            }

            subscription = firebaseClient.Child(conversationID).AsObservable<MessageFirebase>().Subscribe(dbevent =>
            {
                // The sender's own posts also come back through the shared node; they are skipped
                // because ExecuteSendMessage has already added them locally.
                if (dbevent.Object != null && (dbevent.Object.AuthorID != User.ID))  //jesli obiekt wiadomosci nie jest null oraz ID autora jest rozne od poprawnego
                {

                    Device.BeginInvokeOnMainThread(() => //glowny wątek
                    {
                        LackOfTheLatestMessagesAnim.IsVisible = false; //ukryj label z animacja (zakladamy ze pojawil sie obiekt wiadomosci)
                        Messages.Add(dbevent.Object); // i dodaj obiekt wiadomosci
                        Vibration.Vibrate(); //wibracja
                        ListOfMessages.ScrollTo(Messages[Messages.Count - 1], ScrollToPosition.MakeVisible, false);//scroll do najnowszego elementu listy
                        // Stores the time of the last read message under the conversation key, so
                        // notifications are not raised for messages already seen here.
                        Application.Current.Properties[conversationID] = DateTime.Now.ToString("yyyy.MM.dd.HH:mm:ss"); // ustawienie daty ostatniej ODCZYTANEJ wiadomosci
                        Application.Current.SavePropertiesAsync();                       
                    });
                }                
            });

            Device.BeginInvokeOnMainThread(async () =>
            {
                // The short delay gives the ListView time to lay out the loaded items before
                // scrolling to the last one.
                await Task.Delay(250);
                if (Messages.Count > 0) // Jesli w chacie jest wiecej niz 0 wiadomosci
                {
                    ListOfMessages.ScrollTo(Messages[Messages.Count - 1], ScrollToPosition.MakeVisible, false);  //scroll do ostatniego elementu             
                }
                else LackOfTheLatestMessagesAnim.IsVisible = true; // Wiec: pokaz label z animacja (podczas startu aplikacji odbierana jest ostatnia wiadomosc czatu)
            });

            Loading.IsVisible = false;
            ListOfMessages.IsVisible = true;
            // Marks everything up to now as read on entry, so older messages do not trigger
            // notifications later.
            Application.Current.Properties[conversationID] = DateTime.Now.ToString("yyyy.MM.dd.HH:mm:ss"); // ustawia ostatni odczyt w okienku danego chatu - jesli ktos wejdzie, zeby "nie dostal powiadomień za stare wiadomości"
            await Application.Current.SavePropertiesAsync();
            loadedMessages = true;

        }

        /// <summary>
        /// Pull to refresh prepends older messages; until the first load has finished it only stops
        /// the spinner.
        /// </summary>
        private async void ListOfMessages_Refreshing(object sender, EventArgs e)
        {
            if (loadedMessages)
            {
                var lastMessages = await DalnoLia.Dependencies.FirestorePrivateChats.ReadMessages(User.ID, PlayerFirebase.ID, 1);
                int i = 1;
                if(lastMessages.Count == 1)
                {
                    Converters.PrivateChatDateVisibilityConverter.previousDateString = "";
                }
                foreach (var messageFirebase in lastMessages)
                {
                    try
                    {
                        // Messages already in the list are skipped by ID, so repeated pulls do not
                        // duplicate them.
                        if (!Messages.Any(x => x.ID == messageFirebase.ID)) //jesli nie ma takiej wiadomosci w ObserableCollection
                        {
                            // Inserting at index 0 keeps the oldest message at the top, since each
                            // fetched item is placed before the previous one.
                            Messages.Insert(0, messageFirebase); //dodaje sie na 0, wiec po 15 wczytaniu pozostanie wczytac tylko 16
                            i++;
                            if(i == lastMessages.Count) //jesli ostatnia pobrana wiadomosc bedzie mialą to samo miejsce co ostatni z 15 pobranych wiadomosci, wymus wyswietlenie daty
                                Converters.PrivateChatDateVisibilityConverter.previousDateString = "";
                        }
                    }
                    catch { }
                }
            }
            ListOfMessages.IsRefreshing = false;

        }

        private async Task ExecuteSendMessage()
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(MessageBox.MessageText))
                {
                    var messageFirebase = new MessageFirebase()
                    {
                        AuthorID = User.ID,
                        Content = MessageBox.MessageText.Trim(),
                        Date = DateTime.Now.ToString("yyyy.MM.dd.HH:mm:ss"),
                        ID = Guid.NewGuid().ToString(),
                        PlayerFirebase = User.playerFirebase,
                        Time = DateTime.Now.ToString("HH:mm"),
                        DayMonth = DateTime.Now.ToString("dd MMMM")
                    };

                    LackOfTheLatestMessagesAnim.IsVisible = false;
                    MessageBox.MessageText = "";
                    // The stored copy lets the recipient be notified through a snapshot; it is
                    // written before the local add, so a failed insert leaves the message out of
                    // the list.
                    await Dependencies.FirestorePrivateChats.Insert(PlayerFirebase.ID, User.ID, messageFirebase); // Dla odbiorcy to nowa wiadomość, musi być w firestore aby poprzez getsnapshot otrzymał notyfikację 
                    Messages.Add(messageFirebase);
                    ListOfMessages.ScrollTo(Messages[Messages.Count - 1], ScrollToPosition.MakeVisible, false);
                    // Posting to the shared node delivers the message live to the recipient, who
                    // listens on the same conversation key.
                    await firebaseClient.Child(conversationID).PostAsync(messageFirebase, true);  //Ma byc u odbiorcy. Dla niego chat to ten sam chat  (dlatego takie same conversationID)


                    // The push notification runs on a background thread so sending does not hold
                    // up the UI; it is awaited, so what it throws is caught below, and the read time
                    // is updated on the UI thread.
                    await Task.Run(() => SendPushNotification.SendNotification(PlayerFirebase.ID, User.name + ": " + messageFirebase.Content, "Nowa prywatna wiadomość"));
                    Application.Current.Properties[conversationID] = DateTime.Now.ToString("yyyy.MM.dd.HH:mm:ss");
                    Application.Current.SavePropertiesAsync();

                }
            }
            catch { }
        }

        private void Call_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Exceptions, for example on a device without a phone dialer, are swallowed, so
                // the tap does nothing.
                PhoneDialer.Open(PlayerFirebase.PhoneNumber);
            }
            catch { }
        }
    }
}
