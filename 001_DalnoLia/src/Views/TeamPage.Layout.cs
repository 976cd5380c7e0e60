/*
 * Builds the team page in code: a title view whose logo takes taps, a scrollable strip of position
 * labels wired to tap handlers, and a player list with a loading spinner added later into the same
 * grid row.
 */
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using DalnoLia.Converters;
using DalnoLia.Models;

namespace DalnoLia.Views
{
    public partial class TeamPage : ContentPage
    {
        private TeamPage TeamPg;
        private ListView PlayersList;
        private Label AllLabel;
        private Label GoalkeepersLabel;
        private Label DefendersLabel;
        private Label MidfieldersLabel;
        private Label AttackersLabel;
        private ActivityIndicator Loading;

        /// <summary>
        /// Builds one row of the player list from the template in TeamPage.PlayerTemplate.cs.
        /// </summary>
        private sealed class PlayerRowTemplate
        {
            internal TeamPage root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                // Each row gets new content from the page's template, so root must be set before
                // the list asks for rows.
                return root.LoadDataTemplate().CreateContent();
            }
        }

        private void InitializeComponent()
        {
            var textColor = Color.FromHex("#333333");
            var pageColor = Color.FromHex("#FAFAFA");

            TeamPg = this;
            // The row template finds the page by this name, as it would in a XAML page.
            Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
            nameScope.RegisterName("TeamPg", this);
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);

            Resources = new ResourceDictionary
            {
                { "PositionGroupVisibilityConverter", new PositionGroupVisibilityConverter() },
                { "PositionGroupAliasConverter", new PositionGroupAliasConverter() }
            };
            BackgroundColor = pageColor;
            Shell.SetTabBarIsVisible(this, true);

            var titleGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new OnIdiom<GridLength> { Phone = 35, Tablet = 60 } },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new OnIdiom<GridLength> { Phone = 20, Tablet = 30 } }
                }
            };

            var logo = new CachedImage
            {
                HeightRequest = new OnIdiom<double> { Phone = 35, Tablet = 60 },
                VerticalOptions = LayoutOptions.Center,
                Source = Constants.MainTeamLogo
            };
            Grid.SetColumn(logo, 0);
            var menuTap = new TapGestureRecognizer();
            menuTap.Tapped += Menu_Tapped;
            logo.GestureRecognizers.Add(menuTap);
            titleGrid.Children.Add(logo);

            var titleLabel = new Label
            {
                TextColor = textColor,
                FontSize = new OnIdiom<double> { Phone = 18, Tablet = 31 },
                VerticalOptions = LayoutOptions.Center,
                Text = "Maratończyk Brzeźno"
            };
            Grid.SetColumn(titleLabel, 1);
            titleGrid.Children.Add(titleLabel);

            Shell.SetTitleView(this, titleGrid);

            var contentGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 1 },
                    new RowDefinition { Height = new OnIdiom<GridLength> { Phone = 45, Tablet = 70 } },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            PlayersList = new ListView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                BackgroundColor = pageColor,
                SeparatorColor = pageColor,
                HasUnevenRows = true
            };
            Grid.SetRow(PlayersList, 2);

            var templateLoader = new PlayerRowTemplate { root = this };
            var playerTemplate = new DataTemplate(templateLoader.LoadDataTemplate);
            templateLoader.parentValues = new object[] { playerTemplate, PlayersList, contentGrid, this };
            PlayersList.ItemTemplate = playerTemplate;

            PlayersList.Footer = new BoxView
            {
                HeightRequest = new OnIdiom<double> { Phone = 5, Tablet = 8 },
                WidthRequest = 10,
                BackgroundColor = Color.Transparent
            };
            PlayersList.Header = new BoxView
            {
                HeightRequest = new OnIdiom<double> { Phone = 20, Tablet = 35 },
                WidthRequest = 10,
                BackgroundColor = Color.Transparent
            };
            contentGrid.Children.Add(PlayersList);

            var positionsPanel = new PancakeView
            {
                BackgroundColor = Color.White,
                Shadow = new DropShadow { BlurRadius = 1f }
            };
            Grid.SetRow(positionsPanel, 1);

            var positionsScroll = new ScrollView
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Orientation = ScrollOrientation.Horizontal
            };

            var positionsStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 25,
                Orientation = StackOrientation.Horizontal
            };

            AllLabel = new Label
            {
                FontFamily = "MainFontBold",
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Wszyscy",
                TextColor = textColor,
                HeightRequest = new OnIdiom<double> { Phone = 25, Tablet = 43 },
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 26 }
            };
            var allTap = new TapGestureRecognizer();
            allTap.Tapped += AllFrame_Tapped;
            AllLabel.GestureRecognizers.Add(allTap);
            positionsStack.Children.Add(AllLabel);

            GoalkeepersLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Bramkarze",
                TextColor = textColor,
                FontFamily = "MainFont",
                HeightRequest = new OnIdiom<double> { Phone = 25, Tablet = 43 },
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 26 }
            };
            var goalkeepersTap = new TapGestureRecognizer();
            goalkeepersTap.Tapped += GoalkeepersFrame_Tapped;
            GoalkeepersLabel.GestureRecognizers.Add(goalkeepersTap);
            positionsStack.Children.Add(GoalkeepersLabel);

            DefendersLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Obrońcy",
                TextColor = textColor,
                FontFamily = "MainFont",
                HeightRequest = new OnIdiom<double> { Phone = 25, Tablet = 43 },
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 26 }
            };
            var defendersTap = new TapGestureRecognizer();
            defendersTap.Tapped += DefendersFrame_Tapped;
            DefendersLabel.GestureRecognizers.Add(defendersTap);
            positionsStack.Children.Add(DefendersLabel);

            MidfieldersLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Pomocnicy",
                TextColor = textColor,
                FontFamily = "MainFont",
                HeightRequest = new OnIdiom<double> { Phone = 25, Tablet = 43 },
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 26 }
            };
            var midfieldersTap = new TapGestureRecognizer();
            midfieldersTap.Tapped += MidfildersFrame_Tapped;
            MidfieldersLabel.GestureRecognizers.Add(midfieldersTap);
            positionsStack.Children.Add(MidfieldersLabel);

            AttackersLabel = new Label
            {
                Margin = new Thickness(0, 0, 10, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Napastnicy",
                TextColor = textColor,
                FontFamily = "MainFont",
                HeightRequest = new OnIdiom<double> { Phone = 25, Tablet = 43 },
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 26 }
            };
            var attackersTap = new TapGestureRecognizer();
            attackersTap.Tapped += AttackersFrame_Tapped;
            AttackersLabel.GestureRecognizers.Add(attackersTap);
            positionsStack.Children.Add(AttackersLabel);

            positionsScroll.Content = positionsStack;
            positionsPanel.Content = positionsScroll;
            contentGrid.Children.Add(positionsPanel);

            Loading = new ActivityIndicator
            {
                HeightRequest = new OnIdiom<double> { Phone = 30, Tablet = 52 },
                WidthRequest = new OnIdiom<double> { Phone = 30, Tablet = 52 },
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 20, 0, 0),
                Color = (Color)Application.Current.Resources["LightColor"],
                IsRunning = true
            };
            Grid.SetRow(Loading, 2);
            contentGrid.Children.Add(Loading);

            Content = contentGrid;
        }
    }
}
