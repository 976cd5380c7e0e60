/*
 * Builds the whole page in code as a three-row grid: a row of three tappable tabs, a hidden strip
 * of four tappable detail labels, and a list bound to "Activities" that shares its row with a
 * hidden empty-list message. Each list row comes from the page's LoadDataTemplate through a small
 * helper object. The fields keep these controls so tap handlers can restyle or show them.
 */
namespace DalnoLia.Views
{
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Reactive.Linq;
    using System.Runtime.CompilerServices;
    using System.Collections.ObjectModel;

    using Rg.Plugins.Popup.Services;

    using Xamarin.Forms;
    using Xamarin.Essentials;
    using Xamarin.Forms.Xaml;
    using Xamarin.Forms.PancakeView;

    using FFImageLoading.Forms;

    using Firebase.Storage;
    using Firebase.Database;
    using Firebase.Database.Query;

    using Newtonsoft.Json;

    using HtmlAgilityPack;

    using DalnoLia.Views;
    using DalnoLia.Models;

    public partial class ActivitiesPage : ContentPage
    {
        private Label LackOfTheActivities;
        private ListView ListV;
        private Label AllLabel;
        private Label MatchesLabel;
        private Label TrainingsLabel;
        private Label AllDetailsLabel;
        private Label AddingsLabel;
        private Label PresencesLabel;
        private Label MessagesLabel;
        /// <summary>
        /// These are 3-unit-high underlines under each tab; only AllBoxView starts fully opaque, so
        /// the first tab shows as selected at start.
        /// </summary>
        private BoxView AllBoxView;
        private BoxView MatchesBoxView;
        private BoxView TrainingsBoxView;
        private PancakeView DetailedNavigation;

        /// <summary>
        /// Hands the list the row built by LoadDataTemplate for each item.
        /// </summary>
        private class ActivityItemTemplate
        {
            /// <summary>
            /// DataTemplate takes a parameterless factory, so the helper carries the page for each
            /// new row to call back into.
            /// </summary>
            internal ActivitiesPage root;
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                return root.LoadDataTemplate();
            }
        }

        /// <summary>
        /// The tab bar has no row set, so it falls in row 0.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.ModalPresentationStyleProperty,
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.UIModalPresentationStyle.FormSheet);
            NavigationPage.SetHasBackButton(this, false);
            BackgroundColor = Color.White;

            Grid mainGrid = new Grid
            {
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new OnIdiom<GridLength> { Phone = 50d, Tablet = 78d } });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // Message shown when there is nothing to list
            LackOfTheActivities = new Label
            {
                Text = "Brak aktywności",
                IsVisible = false,
                FontFamily = "MainFont",
                TextColor = Color.FromHex("#CCCCCC"),
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 26 },
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new OnIdiom<Thickness> { Phone = new Thickness(0, 30, 0, 0), Tablet = new Thickness(0, 52, 0, 0) }
            };
            Grid.SetRow(LackOfTheActivities, 2);
            mainGrid.Children.Add(LackOfTheActivities);

            // Activities list
            ListV = new ListView
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                HasUnevenRows = true
            };
            Grid.SetRow(ListV, 2);
            ListV.ItemAppearing += ListView_ItemAppearing;
            ListV.SetBinding(ListView.ItemsSourceProperty, "Activities");

            ActivityItemTemplate activityTemplate = new ActivityItemTemplate { root = this };
            DataTemplate itemTemplate = new DataTemplate(activityTemplate.LoadDataTemplate);
            activityTemplate.parentValues = new object[] { itemTemplate, ListV, mainGrid, this };
            ListV.ItemTemplate = itemTemplate;

            mainGrid.Children.Add(ListV);

            // Top tab bar
            PancakeView tabBar = new PancakeView
            {
                BackgroundColor = (Color)Application.Current.Resources["LightColor"],
                Shadow = new DropShadow { BlurRadius = 1 }
            };

            Grid tabGrid = new Grid { ColumnSpacing = 0 };
            tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            tabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            StackLayout allTab = new StackLayout();
            TapGestureRecognizer allTap = new TapGestureRecognizer();
            allTap.Tapped += All_Tapped;
            allTab.GestureRecognizers.Add(allTap);

            AllLabel = new Label
            {
                FontFamily = "MainFontBold",
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Wszystkie"
            };
            allTab.Children.Add(AllLabel);

            AllBoxView = new BoxView
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 3,
                BackgroundColor = Color.White
            };
            allTab.Children.Add(AllBoxView);
            tabGrid.Children.Add(allTab);

            StackLayout matchesTab = new StackLayout();
            Grid.SetColumn(matchesTab, 1);
            TapGestureRecognizer matchesTap = new TapGestureRecognizer();
            matchesTap.Tapped += Matches_Tapped;
            matchesTab.GestureRecognizers.Add(matchesTap);

            MatchesLabel = new Label
            {
                FontFamily = "MainFont",
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Mecze"
            };
            matchesTab.Children.Add(MatchesLabel);

            MatchesBoxView = new BoxView
            {
                Opacity = 0,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 3,
                BackgroundColor = Color.White
            };
            matchesTab.Children.Add(MatchesBoxView);
            tabGrid.Children.Add(matchesTab);

            StackLayout trainingsTab = new StackLayout();
            Grid.SetColumn(trainingsTab, 2);
            TapGestureRecognizer trainingsTap = new TapGestureRecognizer();
            trainingsTap.Tapped += Trainings_Tapped;
            trainingsTab.GestureRecognizers.Add(trainingsTap);

            TrainingsLabel = new Label
            {
                FontFamily = "MainFont",
                Margin = new Thickness(0, 5, 0, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Treningi"
            };
            trainingsTab.Children.Add(TrainingsLabel);

            TrainingsBoxView = new BoxView
            {
                Opacity = 0,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 3,
                BackgroundColor = Color.White
            };
            trainingsTab.Children.Add(TrainingsBoxView);
            tabGrid.Children.Add(trainingsTab);

            tabBar.Content = tabGrid;
            mainGrid.Children.Add(tabBar);

            // Detail navigation bar
            DetailedNavigation = new PancakeView
            {
                IsVisible = false,
                HeightRequest = new OnIdiom<double> { Phone = 35, Tablet = 61 },
                BackgroundColor = Color.White,
                Shadow = new DropShadow { BlurRadius = 1 }
            };
            Grid.SetRow(DetailedNavigation, 1);

            ScrollView detailsScroll = new ScrollView
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Orientation = ScrollOrientation.Horizontal
            };

            StackLayout detailsStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = new OnIdiom<double> { Phone = 25, Tablet = 43 },
                Orientation = StackOrientation.Horizontal
            };

            AllDetailsLabel = new Label
            {
                Margin = new OnIdiom<Thickness> { Phone = new Thickness(10, 0, 0, 0), Tablet = new Thickness(17, 0, 0, 0) },
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Wszystkie",
                TextColor = Color.FromHex("#333333"),
                FontFamily = "MainFontBold",
                HeightRequest = new OnIdiom<double> { Phone = 25, Tablet = 43 },
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 26 }
            };
            TapGestureRecognizer allDetailsTap = new TapGestureRecognizer();
            allDetailsTap.Tapped += AllDetailsLabel_Tapped;
            AllDetailsLabel.GestureRecognizers.Add(allDetailsTap);
            detailsStack.Children.Add(AllDetailsLabel);

            AddingsLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Dodania",
                TextColor = Color.FromHex("#333333"),
                FontFamily = "MainFont",
                HeightRequest = new OnIdiom<double> { Phone = 25, Tablet = 43 },
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 26 }
            };
            TapGestureRecognizer addingsTap = new TapGestureRecognizer();
            addingsTap.Tapped += AddingsLabel_Tapped;
            AddingsLabel.GestureRecognizers.Add(addingsTap);
            detailsStack.Children.Add(AddingsLabel);

            PresencesLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Obecności",
                TextColor = Color.FromHex("#333333"),
                FontFamily = "MainFont",
                HeightRequest = new OnIdiom<double> { Phone = 25, Tablet = 43 },
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 26 }
            };
            TapGestureRecognizer presencesTap = new TapGestureRecognizer();
            presencesTap.Tapped += PresencesLabel_Tapped;
            PresencesLabel.GestureRecognizers.Add(presencesTap);
            detailsStack.Children.Add(PresencesLabel);

            MessagesLabel = new Label
            {
                Margin = new OnIdiom<Thickness> { Phone = new Thickness(0, 0, 10, 0), Tablet = new Thickness(0, 0, 17, 0) },
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = "Wiadomości",
                TextColor = Color.FromHex("#333333"),
                FontFamily = "MainFont",
                HeightRequest = new OnIdiom<double> { Phone = 25, Tablet = 43 },
                FontSize = new OnIdiom<double> { Phone = 15, Tablet = 26 }
            };
            TapGestureRecognizer messagesTap = new TapGestureRecognizer();
            messagesTap.Tapped += MessagesLabel_Tapped;
            MessagesLabel.GestureRecognizers.Add(messagesTap);
            detailsStack.Children.Add(MessagesLabel);

            detailsScroll.Content = detailsStack;
            DetailedNavigation.Content = detailsScroll;
            mainGrid.Children.Add(DetailedNavigation);

            Content = mainGrid;
        }
    }
}
