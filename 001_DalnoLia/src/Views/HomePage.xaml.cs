using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class HomePage : ContentPage
    {

        public static bool pageWasOpened = false;

        public Command OpenPostPageCommand { get; set; }
        public Command OpenMatchDetailsCommand { get; set; }
        public string FbInvite { get; set; }

        PostFirebase _postFirebase = new PostFirebase();
        public PostFirebase TheLatestPost {
            get => _postFirebase;
            set {
                _postFirebase = value;
                OnPropertyChanged(nameof(TheLatestPost));
            }
        }

        public ObservableCollection<PostFirebase> Posts { get; set; } = new ObservableCollection<PostFirebase>();

        TeamMatchFirebase _theLatestMatch = new TeamMatchFirebase();
        public TeamMatchFirebase TheLatestMatch {
            get => _theLatestMatch;
            set {
                _theLatestMatch = value;
                OnPropertyChanged(nameof(TheLatestMatch));
            }
        }
        TeamMatchFirebase _theNextMatch = new TeamMatchFirebase();
        public TeamMatchFirebase TheNextMatch
        {
            get => _theNextMatch;
            set
            {
                _theNextMatch = value;
                OnPropertyChanged(nameof(TheNextMatch));
            }
        }

        public HomePage()
        {
            // A new page (the app opened again in the same process) has loaded nothing yet.
            pageWasOpened = false;
            InitializeComponent();
            Commands();
            MessagingCenters();

            // Set last, after the commands exist, so bindings pick them up.
            BindingContext = this;
        }

        void MessagingCenters()
        {
            try {
                // Removes any earlier subscription first so a new page instance does not reload
                // matches twice per message.
                MessagingCenter.Unsubscribe<object>(Application.Current, "ReloadMatchesOnMainPage");
            } catch { }
            MessagingCenter.Subscribe<object>(Application.Current, "ReloadMatchesOnMainPage", (object e) =>
            {
                LoadMatches();
            });
            // A post added, changed or deleted on PostPage reloads the posts when the page shows again.
            MessagingCenter.Subscribe<object>(this, "ReloadPosts", (object e) => pageWasOpened = false);

        }

        protected override async void OnAppearing()
        {
            // Static flag, so the load runs once per page rather than on every appearance; the
            // loading screen stays up until it finishes.
            if (!pageWasOpened)
            {
                pageWasOpened = true;

                await InitialSetup();
                LoadingScreen.IsVisible = false;

                // The private conversations with messages this device has not opened yet.
                var newMessages = (await Dependencies.FirestorePrivateChats.ReadLastMessages()).Where(x => (string)new Converters.NewMessageConverter().Convert(x, null, null, null) == "MainFontBold").ToList();
                if (newMessages.Count > 0) await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new NewMessagesPopup(newMessages));

            }
        }

        public async Task InitialSetup()
        {
            await GetLatestPostsFromTheDatabase();
            LoadMatches();
        }

        void Commands()
        {
            OpenPostPageCommand = new Command(async (parametr) =>
            {
                // Page transitions are animated only when not on Android.
                await Navigation.PushAsync(new PostPage(parametr as PostFirebase), !App.isAndroid);
            });
            OpenMatchDetailsCommand = new Command(async (parametr) =>
            {
                await Navigation.PushAsync(new MatchPage((TeamMatchFirebase)parametr, false), !App.isAndroid);
            });
        }

        async Task GetLatestPostsFromTheDatabase()
        {
            try
            {
                // Cleared before the read so a failed load leaves an empty list.
                Posts.Clear();

                var posts = await Dependencies.FirestorePost.ReadTheLatestPosts();

                if(posts.Count > 0) {
                    TheLatestPost = posts[0];
                    PostsLayout.IsVisible = true;
                } else {
                    PostsLayout.IsVisible = false;
                }
                // Runs even when fewer than four posts came back; a short list throws at posts[i],
                // the catch swallows it, and Posts keeps only the items added before the throw.
                for(int i = 1; i < 4; i++)
                {
                    Posts.Add(posts[i]);
                }
            } catch {

            }
        }



        void LoadMatches()
        {
            // A score of -1 on either side marks an unplayed match; this takes the first fully
            // scored match in the order of Constants.TeamMatches.
            TheLatestMatch = Constants.TeamMatches.Where(x => x.GuestGoals != -1 && x.HostGoals != -1).FirstOrDefault();
            // Takes the last unplayed match in list order, so which one counts as "next" depends
            // on how Constants.TeamMatches is sorted.
            TheNextMatch = Constants.TeamMatches.Where(x => x.GuestGoals == -1 || x.HostGoals == -1).LastOrDefault();

            TheNextMatchLayout.IsVisible = TheNextMatch != null;
            TheLatestMatchLayout.IsVisible = TheLatestMatch != null;

        }

        private void Menu_Tapped(object sender, EventArgs e)
        {
            Shell.Current.FlyoutIsPresented = !Shell.Current.FlyoutIsPresented;
        }
    }
}
