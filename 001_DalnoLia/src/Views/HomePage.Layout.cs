/*
 * Builds the home page's layout in code: a logo title bar that opens the menu, then a scroll view
 * with next-match, posts and latest-match sections that start hidden, bound to the binding
 * context, with a spinner sharing the same grid row.
 */
using FFImageLoading.Forms;
using DalnoLia.Controls;
using DalnoLia.Converters;
using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    [QueryProperty("FbInvite", "fbinvitation")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        private HomePage HomePg;
        private ScrollView HomeVieww;
        private StackLayout TheNextMatchLayout;
        private StackLayout PostsLayout;
        private StackLayout TheLatestMatchLayout;
        private ActivityIndicator LoadingScreen;

        private static T ByIdiom<T>(T phone, T tablet)
        {
            // The OnIdiom value converts implicitly to T, which picks the phone or tablet value
            // for the current device.
            return new OnIdiom<T> { Phone = phone, Tablet = tablet };
        }

        private void InitializeComponent()
        {
            var scoreConverter = new ScoreConverter();
            var openTeamMatchConverter = new OpenTeamMatchConverter();
            Resources = new ResourceDictionary
            {
                { "Score", scoreConverter },
                { "OpenTeamMatchConverter", openTeamMatchConverter }
            };

            HomePg = this;
            BackgroundColor = Color.FromRgb(250, 250, 250);
            Routing.SetRoute(this, "HomePage");

            var lightColor = (Color)Application.Current.Resources["LightColor"];

            // Title bar
            var titleGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = ByIdiom(35d, 60d) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = ByIdiom(20d, 30d) }
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var logoImage = new CachedImage
            {
                HeightRequest = ByIdiom(35d, 60d),
                VerticalOptions = LayoutOptions.Center,
                Source = Constants.MainTeamLogo
            };
            Grid.SetColumn(logoImage, 0);
            // The logo in the title bar opens the side menu.
            var menuTap = new TapGestureRecognizer();
            menuTap.Tapped += Menu_Tapped;
            logoImage.GestureRecognizers.Add(menuTap);
            titleGrid.Children.Add(logoImage);
            var titleLabel = new Label
            {
                TextColor = Color.FromRgb(51, 51, 51),
                FontSize = ByIdiom(18d, 31d),
                VerticalOptions = LayoutOptions.Center,
                Text = "Maratończyk Brzeźno"
            };
            Grid.SetColumn(titleLabel, 1);
            titleGrid.Children.Add(titleLabel);
            Shell.SetTitleView(this, titleGrid);

            var mainGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1) },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            HomeVieww = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            Grid.SetRow(HomeVieww, 1);

            var contentStack = new StackLayout { Spacing = 0 };

            // Next match
            TheNextMatchLayout = new StackLayout
            {
                IsVisible = false,
                Spacing = 0
            };
            TheNextMatchLayout.Children.Add(new Label
            {
                Margin = ByIdiom(new Thickness(20, 5, 20, 0), new Thickness(35, 8, 35, 0)),
                FontSize = ByIdiom(25d, 43d),
                Text = "Następny mecz"
            });
            var nextMatchStack = new StackLayout();
            nextMatchStack.SetBinding(IsEnabledProperty, new Binding("TheNextMatch", converter: openTeamMatchConverter));
            var nextMatchTap = new TapGestureRecognizer();
            nextMatchTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "TheNextMatch");
            nextMatchTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenMatchDetailsCommand");
            nextMatchStack.GestureRecognizers.Add(nextMatchTap);
            var nextMatchCard = new TeamMatchCard();
            nextMatchCard.SetBinding(TeamMatchCard.TeamMatchProperty, "TheNextMatch");
            nextMatchStack.Children.Add(nextMatchCard);
            TheNextMatchLayout.Children.Add(nextMatchStack);
            contentStack.Children.Add(TheNextMatchLayout);

            // Posts
            PostsLayout = new StackLayout { IsVisible = false };
            PostsLayout.Children.Add(new Label
            {
                Margin = ByIdiom(new Thickness(20, 10, 20, 0), new Thickness(35, 17, 35, 0)),
                FontSize = ByIdiom(25d, 43d),
                Text = "Posty"
            });

            var latestPostCard = new PancakeView
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Start,
                CornerRadius = new CornerRadius(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = ByIdiom(new Thickness(20, 0, 20, 10), new Thickness(35, 0, 35, 17)),
                Shadow = new DropShadow { BlurRadius = 1f }
            };
            var latestPostTap = new TapGestureRecognizer();
            latestPostTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "TheLatestPost");
            latestPostTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenPostPageCommand");
            latestPostCard.GestureRecognizers.Add(latestPostTap);

            var latestPostGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = ByIdiom(200d, 350d) },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var postImage = new CachedImage
            {
                IsOpaque = true,
                Aspect = Aspect.AspectFill
            };
            postImage.SetBinding(CachedImage.SourceProperty, "TheLatestPost.Image");
            latestPostGrid.Children.Add(postImage);

            var newBadge = new CachedImage
            {
                Source = "newActivity.png",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = ByIdiom(50d, 87d),
                HeightRequest = ByIdiom(50d, 87d),
                Margin = new Thickness(-2)
            };
            newBadge.SetBinding(IsVisibleProperty, "TheLatestPost.IsNew");
            latestPostGrid.Children.Add(newBadge);

            var postDetails = new StackLayout
            {
                Spacing = 0,
                Margin = ByIdiom(new Thickness(20, 0), new Thickness(35, 0))
            };
            Grid.SetRow(postDetails, 1);

            var dateRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            var dateLabel = new Label { FontSize = ByIdiom(12d, 21d) };
            dateLabel.SetBinding(Label.TextProperty, "TheLatestPost.DateString");
            dateRow.Children.Add(dateLabel);
            dateRow.Children.Add(new BoxView
            {
                HeightRequest = 2,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = lightColor,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });
            postDetails.Children.Add(dateRow);

            var postTitle = new Label
            {
                Margin = new Thickness(0, 5, 0, 10),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                TranslationY = 0,
                MaxLines = 2,
                FontSize = ByIdiom(18d, 31d),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            postTitle.SetBinding(Label.TextProperty, "TheLatestPost.Title");
            postDetails.Children.Add(postTitle);

            latestPostGrid.Children.Add(postDetails);
            latestPostCard.Content = latestPostGrid;
            PostsLayout.Children.Add(latestPostCard);

            var postsList = new StackLayout();
            postsList.SetBinding(BindableLayout.ItemsSourceProperty, "Posts");
            BindableLayout.SetItemTemplate(postsList, new DataTemplate(CreatePostCard));
            PostsLayout.Children.Add(postsList);
            contentStack.Children.Add(PostsLayout);

            // Latest match
            TheLatestMatchLayout = new StackLayout
            {
                IsVisible = false,
                Margin = ByIdiom(new Thickness(0, 0, 0, 20), new Thickness(0, 0, 0, 35)),
                Spacing = 0
            };
            TheLatestMatchLayout.Children.Add(new Label
            {
                Margin = ByIdiom(new Thickness(20, 0, 20, 0), new Thickness(35, 0, 35, 0)),
                FontSize = ByIdiom(25d, 43d),
                Text = "Ostatni mecz"
            });
            var latestMatchStack = new StackLayout();
            latestMatchStack.SetBinding(IsEnabledProperty, new Binding("TheLatestMatch", converter: openTeamMatchConverter));
            var latestMatchTap = new TapGestureRecognizer();
            latestMatchTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "TheLatestMatch");
            latestMatchTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenMatchDetailsCommand");
            latestMatchStack.GestureRecognizers.Add(latestMatchTap);
            var latestMatchCard = new TeamMatchCard();
            latestMatchCard.SetBinding(TeamMatchCard.TeamMatchProperty, "TheLatestMatch");
            latestMatchStack.Children.Add(latestMatchCard);
            TheLatestMatchLayout.Children.Add(latestMatchStack);
            contentStack.Children.Add(TheLatestMatchLayout);

            HomeVieww.Content = contentStack;
            mainGrid.Children.Add(HomeVieww);

            // Loading indicator
            LoadingScreen = new ActivityIndicator
            {
                HeightRequest = ByIdiom(30d, 52d),
                WidthRequest = ByIdiom(30d, 52d),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20, 0, 0),
                Color = lightColor,
                IsRunning = true
            };
            Grid.SetRow(LoadingScreen, 1);
            mainGrid.Children.Add(LoadingScreen);

            Content = mainGrid;
        }
    }
}
