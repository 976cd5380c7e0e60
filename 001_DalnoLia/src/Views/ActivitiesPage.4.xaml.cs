using System;
using System.Threading.Tasks;
using Lottie.Forms;
using DalnoLia.Helpers;
using DalnoLia.Models;
using DalnoLia.Models.KeyValue;
using DalnoLia.Services;
using DalnoLia.Services.Authentication;
using DalnoLia.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivitiesPage
    {
        #region private properties
        private HomePage HomePageRef { get; set; }
        private ActivitiesPageViewModel ViewModel { get; set; }
        private bool IsReadyToDisplay { get; set; }
        private bool _isCreate = false;
        #endregion

        #region activity item layout
        private static DataTemplate ActivityItemTemplate { get; } = new DataTemplate(() =>
        {
            var newIndicator = new BoxView { WidthRequest = 8, HeightRequest = 8, VerticalOptions = LayoutOptions.Center };
            newIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(ActivityFirebase.IsNew));

            var playerImage = new Image { WidthRequest = 40, HeightRequest = 40 };
            playerImage.SetBinding(Image.SourceProperty, "PlayerFirebase.Image");

            var playerName = new Label { FontAttributes = FontAttributes.Bold };
            playerName.SetBinding(Label.TextProperty, "PlayerFirebase.Name");

            var date = new Label();
            date.SetBinding(Label.TextProperty, nameof(ActivityFirebase.DateString));

            var title = new Label { FontAttributes = FontAttributes.Bold };
            title.SetBinding(Label.TextProperty, nameof(ActivityFirebase.Title));

            var content = new Label();
            content.SetBinding(Label.TextProperty, nameof(ActivityFirebase.Content));

            return new StackLayout
            {
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { newIndicator, playerImage, playerName, date }
                    },
                    title,
                    content
                }
            };
        });
        #endregion

        public ActivitiesPage()
        {
            InitializeComponent();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing runs on every return to this page; the flag keeps setup and event
            // subscriptions to a single pass, so handlers are never attached twice.
            if (_isCreate) return;
            SetScreenSize();
            await InitAll();
            // The flag is set only after InitAll finishes, so a page shown again before that
            // completes runs setup a second time.
            _isCreate = true;
        }
        private async Task InitAll()
        {
            // Anonymous users get the sign-in popup and setup stops here, with no subscriptions
            // and MainGrid opacity left unchanged.
            if (App.AuthenticationInfo.CURRENT_SIGNED_IN_AUTH_METHOD == AuthenticationMethods.NO_AUTHENTICATION)
            {
                await AuthenticationService.DisplayIncorrectAuthenticationPopup("Musisz być zalogowany żeby nadać aktywność");
                return;
            }
            // Assumes the main page is a NavigationPage whose current page is a HomePage; any
            // other shape throws an InvalidCastException here.
            HomePageRef = ((HomePage)((Xamarin.Forms.NavigationPage)Application.Current.
                            MainPage).CurrentPage);
            // ConfigPage receives null when BindingContext is not an ActivitiesPageViewModel.
            await ViewModel.ConfigPage(BindingContext as ActivitiesPageViewModel);
            await SubscribeMyEvents();
            MainGrid.Opacity = 1;
            // HomePageRef must be set before this line, since the gradient is read from the home
            // page's background layout.
            PreviousPageGradient = HomePageRef.BackgroundLayout;
            SetGradientActivity();
        }

        #region private method

        private async Task SubscribeMyEvents()
        {
            NotificationActiveCentral.CollectionChanged += Notification_CollectionChanged;
            ActivityCentral.CollectionChanged += Message_CollectionChanged;
            PlayersCentral.CollectionChanged += Likes_CollectionChanged;
        }

        private void Likes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            
        }

        private void Message_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ;
        }

        private void Notification_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Removals and resets carry no new items and are ignored.
            bool isAdded = (e.NewItems != null);
            if (!isAdded)
            {
                return;
            }
            // Only the first added notification is matched; when the lookup reports a match
            // (Item2), that activity loses its "new" highlight.
            var tuple = MyHelper.FindFirstByCategory(ActivityCentral, e.NewItems[0]);
            if (tuple.Item2)
            {
                tuple.Item1.IsNew = false;
                return;
            };
        }

        private async Task InitSingleActivity()
        {
            // Rewrites items in place, so each item should pass through only once: a second pass
            // would resolve an already-resolved image URL again and shorten the title and content
            // again.
            foreach (var item in ActivityCentral)
            {
                if (item?.PlayerFirebase?.Image != null)
                {
                    item.PlayerFirebase.Image = await StorageService.GetDownloadUrlAsync(item.PlayerFirebase.Image);
                }
                // The signed-in player's own entries show "Ty" instead of their name.
                if (item?.PlayerFirebase?.Name != null && App.SessionInfo?.Player?.AuthId == item.PlayerFirebase.AuthId)
                {
                    item.PlayerFirebase.Name = "Ty";
                }
                // An item that is null passes the null-conditional check and then throws on the
                // assignment.
                if (item?.DateString == null)
                {
                    // The "ago" text is computed once and kept, so it does not update while the
                    // page stays open.
                    item.DateString = MyHelper.ToAgoTextFormat(item.Date);
                }
                if (item?.Title != null)
                {
                    item.Title = MyHelper.CheckIfHaveWordsWithCommasAndHtml(item.Title, App.TitleMaxSize);
                }
                if (item?.Content != null)
                {
                    item.Content = MyHelper.CheckIfHaveWordsWithCommasAndHtml(item.Content, App.ContentMaxSize);
                }
            }
        }
        #endregion
    }
}
