/*
 * Shows a list of posts, fetching the first batch through FirestorePost.ReadAllPosts when the page
 * appears and appending more when the last row scrolls into view. The static pageWasLoaded flag
 * stops reloads on later appearances until a "ReloadPosts" message clears it. The two commands
 * open PostPage, with the tapped post or empty for a new post.
 */
using DalnoLia.Dependencies;
using DalnoLia.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsPage : ContentPage
    {
        ObservableCollection<PostFirebase> _posts = new ObservableCollection<PostFirebase>();
        public ObservableCollection<PostFirebase> Posts
        {
            get
            {
                return _posts;
            } 
            set
            {
                _posts = value;
                OnPropertyChanged();
            }
            
        }

        public Command OpenPostCommand { get; set; }
        public Command AddNewPostCommand { get; set; }


        /// <summary>
        /// Paging gate: false until the first batch is in and while another batch is being fetched,
        /// so repeated appearance events for the last row cannot start overlapping fetches.
        /// </summary>
        bool canLoad = false;
        /// <summary>
        /// Static, so every NewsPage instance and the message handler share one flag.
        /// </summary>
        public static bool pageWasLoaded = false;

        public NewsPage()
        {
            InitializeComponent();

            Commands();
            // A post added, changed or deleted on PostPage reloads the list when the page shows again.
            MessagingCenter.Subscribe<object>(this, "ReloadPosts", (sender) => pageWasLoaded = false);

            BindingContext = this;
        }

        protected override async void OnAppearing()
        {
            if (!pageWasLoaded)
            {
                // Set before awaiting, so an appearance during the fetch does not start a second
                // load.
                pageWasLoaded = true;
                await InitialSetup();
            }
                
        }

        void Commands()
        {

            OpenPostCommand = new Command(async (parametr) =>
            {
                // The tapped item arrives as the command parameter; the push is not animated on
                // Android.
                await Navigation.PushAsync(new PostPage(parametr as PostFirebase), !App.isAndroid);
            });

            AddNewPostCommand = new Command(async () =>
            {
                await Navigation.PushAsync(new PostPage(), !App.isAndroid);
            });
        }

        public async Task InitialSetup()
        {
            #region Get Posts from Database
            await GetPostsFormDatabase();
            #endregion
        }

        async Task GetPostsFormDatabase()
        {
            // Cleared first so a reload replaces the list instead of appending duplicates.
            Posts.Clear();
            List<PostFirebase> postsList = await FirestorePost.ReadAllPosts(0);
            foreach (PostFirebase item in postsList)
            {
                Posts.Add(item);
            }
            canLoad = true;
            User.SaveLastOpenedTime("lastTimePosts");
        }

        async void ListView_ItemAppearing(System.Object sender, Xamarin.Forms.ItemVisibilityEventArgs e)
        {
            // Only the current last item triggers paging, and only one fetch runs at a time.
            if (canLoad && e.Item == Posts[Posts.Count - 1])
            {
                canLoad = false;
                List<PostFirebase> postsList = await FirestorePost.ReadAllPosts(1);
                foreach (PostFirebase item in postsList)
                {
                    Posts.Add(item);
                }
                canLoad = true;
            }
        }
    }
}
