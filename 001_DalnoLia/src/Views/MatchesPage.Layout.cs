/*
 * Builds the matches page in code: a title bar, a tab switcher, and played and upcoming match
 * grids that start hidden under a running spinner. Each grid shows one bound match card above a
 * list whose rows a loader makes from the page's shared ItemTemplate.
 */
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using FFImageLoading.Forms;
using Lottie.Forms;
using DalnoLia.Controls;
using DalnoLia.Converters;
using DalnoLia.Models;
using Xamarin.Forms.Internals;

namespace DalnoLia.Views
{
    public partial class MatchesPage : ContentPage
    {
        private MatchesPage MatchViewPage;
        private Grid ResultsScrollView, MatchesScrollView;
        private ScrollView PastMatchesScrollView, FutureMatchesScrollView;
        private Label TheRestOfTheResults, TheRestOfTheMatches, MatchesLabel, ResultsLabel;
        private StackLayout ListOfResults, ListOfMatches, NoPastMatches, NoFutureMatches;
        private AnimationView NoPastMatchesAnim, NoFutureMatchesAnim;
        private PancakeView MatchesSwitcher;
        private BoxView MatchesBoxView, ResultsBoxView;
        private ActivityIndicator Loading;
        private DataTemplate ItemTemplate;

        /// <summary>
        /// Row 2 of the root grid holds both match grids and the spinner, so they overlap and
        /// visibility decides which one shows.
        /// </summary>
        private void InitializeComponent()
        {
            var openTeamMatchConverter = new OpenTeamMatchConverter();

            MatchViewPage = this;
            // The name scope lets the row templates find the page by name, as an x:Name would.
            INameScope nameScope = new NameScope();
            nameScope.RegisterName(nameof(MatchViewPage), this);
            NameScope.SetNameScope(this, nameScope);

            Resources = new ResourceDictionary
            {
                { "Score", new ScoreConverter() },
                { "OpenTeamMatch", new OpenTeamMatchConverter() },
                { "PastMatchesMonthsVisibility", new PastMatchesMonthsVisibility() },
                { "FutureMatchesMonthsVisibility", new FutureMatchesMonthsVisibility() },
                { "DateTimeToMonthAndYear", new DateTimeToMonthAndYear() },
                { "OpenTeamMatchConverter", openTeamMatchConverter }
            };
            BackgroundColor = Color.FromHex("#FAFAFA");

            // Shell title: team logo and name
            var titleView = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = PhoneOrTablet(new GridLength(35), new GridLength(60)) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = PhoneOrTablet(new GridLength(20), new GridLength(30)) }
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var teamLogo = new CachedImage
            {
                HeightRequest = PhoneOrTablet(35d, 60d),
                VerticalOptions = LayoutOptions.Center,
                Source = Constants.MainTeamLogo
            };
            Grid.SetColumn(teamLogo, 0);
            // The logo in the title bar opens the side menu.
            var menuTap = new TapGestureRecognizer();
            menuTap.Tapped += Menu_Tapped;
            teamLogo.GestureRecognizers.Add(menuTap);
            titleView.Children.Add(teamLogo);

            var teamNameLabel = new Label
            {
                TextColor = Color.FromHex("#333333"),
                FontSize = PhoneOrTablet(18d, 31d),
                VerticalOptions = LayoutOptions.Center,
                Text = "Maratończyk Brzeźno"
            };
            Grid.SetColumn(teamNameLabel, 1);
            titleView.Children.Add(teamNameLabel);

            // Admins add a match from here too.
            var addMatchButton = new ImageButton
            {
                Source = "addButton.png",
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = User.IsAdmin
            };
            addMatchButton.SetBinding(ImageButton.CommandProperty, "AddAMatchCommand");
            Grid.SetColumn(addMatchButton, 2);
            titleView.Children.Add(addMatchButton);

            Shell.SetTitleView(this, titleView);

            var rootGrid = new Grid
            {
                BackgroundColor = Color.FromHex("#FAFAFA"),
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            // Played matches
            ResultsScrollView = new Grid
            {
                RowSpacing = 0,
                IsVisible = false,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetRow(ResultsScrollView, 2);

            var pastMatchesStack = new StackLayout();
            PastMatchesScrollView = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            Grid.SetRow(PastMatchesScrollView, 1);

            pastMatchesStack.Children.Add(new Label
            {
                Margin = PhoneOrTablet(new Thickness(20, 15, 20, 0), new Thickness(35, 25, 35, 0)),
                FontSize = PhoneOrTablet(25d, 43d),
                Text = "Ostatni mecz"
            });

            var latestMatchLayout = new StackLayout();
            latestMatchLayout.SetBinding(VisualElement.IsEnabledProperty, new Binding("TheLatestMatch", converter: openTeamMatchConverter));
            var latestMatchTap = new TapGestureRecognizer();
            latestMatchTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "TheLatestMatch");
            latestMatchTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenMatchDetailsCommand");
            latestMatchLayout.GestureRecognizers.Add(latestMatchTap);
            var latestMatchCard = new TeamMatchCard();
            latestMatchCard.SetBinding(TeamMatchCard.TeamMatchProperty, "TheLatestMatch");
            latestMatchLayout.Children.Add(latestMatchCard);
            pastMatchesStack.Children.Add(latestMatchLayout);

            TheRestOfTheResults = new Label
            {
                Margin = PhoneOrTablet(new Thickness(20, 15, 20, -20), new Thickness(35, 25, 35, -35)),
                FontSize = PhoneOrTablet(25d, 43d),
                Text = "Reszta meczy"
            };
            pastMatchesStack.Children.Add(TheRestOfTheResults);

            ListOfResults = new StackLayout
            {
                Margin = PhoneOrTablet(new Thickness(0, 0, 0, 20), new Thickness(0, 0, 0, 35))
            };
            var pastMatchesLoader = new PastMatchesTemplate { root = this };
            var pastMatchesTemplate = new DataTemplate(pastMatchesLoader.LoadDataTemplate);
            pastMatchesLoader.parentValues = new object[] { pastMatchesTemplate, ListOfResults, pastMatchesStack, PastMatchesScrollView, ResultsScrollView, rootGrid, this };
            BindableLayout.SetItemTemplate(ListOfResults, pastMatchesTemplate);
            pastMatchesStack.Children.Add(ListOfResults);

            PastMatchesScrollView.Content = pastMatchesStack;
            ResultsScrollView.Children.Add(PastMatchesScrollView);

            NoPastMatches = new StackLayout { IsVisible = false };
            Grid.SetRow(NoPastMatches, 1);
            NoPastMatchesAnim = new AnimationView
            {
                AutoPlay = true,
                RepeatMode = RepeatMode.Reverse,
                Animation = "noTrainingAnim.json",
                HeightRequest = PhoneOrTablet(250d, 425d),
                WidthRequest = PhoneOrTablet(250d, 425d)
            };
            NoPastMatches.Children.Add(NoPastMatchesAnim);
            NoPastMatches.Children.Add(new Label
            {
                Text = "Brak rozegrancyh meczy",
                FontFamily = "MainFont",
                TextColor = Color.FromHex("#CCCCCC"),
                FontSize = PhoneOrTablet(15d, 26d),
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, -40, 0, 0)
            });
            ResultsScrollView.Children.Add(NoPastMatches);
            rootGrid.Children.Add(ResultsScrollView);

            // Upcoming matches
            MatchesScrollView = new Grid
            {
                RowSpacing = 0,
                IsVisible = false,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetRow(MatchesScrollView, 2);

            var futureMatchesStack = new StackLayout();
            FutureMatchesScrollView = new ScrollView
            {
                IsVisible = false,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            Grid.SetRow(FutureMatchesScrollView, 1);

            futureMatchesStack.Children.Add(new Label
            {
                Margin = PhoneOrTablet(new Thickness(20, 15, 20, 0), new Thickness(35, 25, 35, 0)),
                FontSize = PhoneOrTablet(25d, 43d),
                Text = "Najbliższy mecz"
            });

            var nextMatchLayout = new StackLayout();
            nextMatchLayout.SetBinding(VisualElement.IsEnabledProperty, new Binding("TheNextMatch", converter: openTeamMatchConverter));
            var nextMatchTap = new TapGestureRecognizer();
            nextMatchTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "TheNextMatch");
            nextMatchTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenMatchDetailsCommand");
            nextMatchLayout.GestureRecognizers.Add(nextMatchTap);
            var nextMatchCard = new TeamMatchCard();
            nextMatchCard.SetBinding(TeamMatchCard.TeamMatchProperty, "TheNextMatch");
            nextMatchLayout.Children.Add(nextMatchCard);
            futureMatchesStack.Children.Add(nextMatchLayout);

            TheRestOfTheMatches = new Label
            {
                Margin = PhoneOrTablet(new Thickness(20, 15, 20, -20), new Thickness(35, 25, 35, -35)),
                FontSize = PhoneOrTablet(25d, 43d),
                Text = "Reszta meczy"
            };
            futureMatchesStack.Children.Add(TheRestOfTheMatches);

            ListOfMatches = new StackLayout
            {
                Margin = PhoneOrTablet(new Thickness(0, 0, 0, 20), new Thickness(0, 0, 0, 35))
            };
            var futureMatchesLoader = new FutureMatchesTemplate { root = this };
            var futureMatchesTemplate = new DataTemplate(futureMatchesLoader.LoadDataTemplate);
            futureMatchesLoader.parentValues = new object[] { futureMatchesTemplate, ListOfMatches, futureMatchesStack, FutureMatchesScrollView, MatchesScrollView, rootGrid, this };
            BindableLayout.SetItemTemplate(ListOfMatches, futureMatchesTemplate);
            futureMatchesStack.Children.Add(ListOfMatches);

            FutureMatchesScrollView.Content = futureMatchesStack;
            MatchesScrollView.Children.Add(FutureMatchesScrollView);

            NoFutureMatches = new StackLayout { IsVisible = false };
            Grid.SetRow(NoFutureMatches, 1);
            NoFutureMatchesAnim = new AnimationView
            {
                AutoPlay = true,
                RepeatMode = RepeatMode.Reverse,
                Animation = "noTrainingAnim.json",
                HeightRequest = PhoneOrTablet(250d, 425d),
                WidthRequest = PhoneOrTablet(250d, 425d)
            };
            NoFutureMatches.Children.Add(NoFutureMatchesAnim);
            NoFutureMatches.Children.Add(new Label
            {
                Text = "Brak przysyszłych meczy",
                FontFamily = "MainFont",
                TextColor = Color.FromHex("#CCCCCC"),
                FontSize = PhoneOrTablet(15d, 26d),
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, -40, 0, 0)
            });
            MatchesScrollView.Children.Add(NoFutureMatches);
            rootGrid.Children.Add(MatchesScrollView);

            // Tab switcher
            MatchesSwitcher = new PancakeView
            {
                HeightRequest = PhoneOrTablet(45d, 78d),
                BackgroundColor = Color.White,
                Shadow = new DropShadow { BlurRadius = 1f }
            };
            Grid.SetRow(MatchesSwitcher, 1);

            var switcherGrid = new Grid
            {
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var matchesTab = new StackLayout();
            Grid.SetColumn(matchesTab, 0);
            var matchesTap = new TapGestureRecognizer();
            matchesTap.Tapped += Matches_Tapped;
            matchesTab.GestureRecognizers.Add(matchesTap);
            MatchesLabel = new Label
            {
                FontFamily = "MainFontBold",
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.FromHex("#333333"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Przyszłe"
            };
            matchesTab.Children.Add(MatchesLabel);
            MatchesBoxView = new BoxView
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 3,
                BackgroundColor = (Color)Application.Current.Resources["DarkColor"]
            };
            matchesTab.Children.Add(MatchesBoxView);
            switcherGrid.Children.Add(matchesTab);

            var resultsTab = new StackLayout();
            Grid.SetColumn(resultsTab, 1);
            var resultsTap = new TapGestureRecognizer();
            resultsTap.Tapped += Results_Tapped;
            resultsTab.GestureRecognizers.Add(resultsTap);
            ResultsLabel = new Label
            {
                FontFamily = "MainFont",
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.FromHex("#333333"),
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Rozegrane"
            };
            resultsTab.Children.Add(ResultsLabel);
            ResultsBoxView = new BoxView
            {
                Opacity = 0,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 3,
                BackgroundColor = (Color)Application.Current.Resources["DarkColor"]
            };
            resultsTab.Children.Add(ResultsBoxView);
            switcherGrid.Children.Add(resultsTab);

            MatchesSwitcher.Content = switcherGrid;
            rootGrid.Children.Add(MatchesSwitcher);

            Loading = new ActivityIndicator
            {
                IsVisible = true,
                HeightRequest = PhoneOrTablet(30d, 52d),
                WidthRequest = PhoneOrTablet(30d, 52d),
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                Color = (Color)Application.Current.Resources["LightColor"],
                IsRunning = true
            };
            Grid.SetRow(Loading, 2);
            rootGrid.Children.Add(Loading);

            Content = rootGrid;
        }

        /// <summary>
        /// OnIdiom converts to T by the device idiom, so PhoneOrTablet(35d, 60d) gives 60 on a
        /// tablet.
        /// </summary>
        private static T PhoneOrTablet<T>(T phone, T tablet) => new OnIdiom<T> { Phone = phone, Tablet = tablet };

        /// <summary>
        /// A row of the played matches: the item template that CreateDataTemplate builds once.
        /// </summary>
        private sealed class PastMatchesTemplate
        {
            internal MatchesPage root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                // The template is built on the first row only; later rows reuse it.
                if (root.ItemTemplate == null)
                {
                    root.CreateDataTemplate();
                }
                return root.ItemTemplate.CreateContent();
            }
        }

        private sealed partial class FutureMatchesTemplate
        {
            internal MatchesPage root;
            internal object[] parentValues;
        }
    }
}
