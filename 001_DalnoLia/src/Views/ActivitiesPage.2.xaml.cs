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
    using DalnoLia.Popups;
    using DalnoLia.Services;
    using DalnoLia.AppResources;

    public partial class ActivitiesPage : ContentPage
    {
        /// <summary>
        /// The list binds to this property by the name "Activities". Most handlers also assign it
        /// directly to ListV.ItemsSource.
        /// </summary>
        public ObservableCollection<ActivityFirebase> Activities { get; set; }

        public ActivitiesPage()
        {
            InitializeComponent();

            // InitializeComponent already hides the back button, so this call repeats that
            // setting.
            NavigationPage.SetHasBackButton(this, false);

            // The loop below reads indexes 0 to 6, so this array needs at least seven entries or
            // indexing throws.
            ListElements[] Elements = GetListElements.CheckList();

            for (int i = 0; i < 7; i++)
            {
                if (Elements[i] == null)
                {
                    i++;

                    if (i > 6)
                        break;

                    if (Elements[i] == null)
                        i--;
                } //end if null

                if (Device.RuntimePlatform == Device.Android)
                    System.Diagnostics.Debug.WriteLine($"**** {Elements[i].Name} Date {Elements[i].Date} ****");

                // Settings must be non-null here, because ListType is read from it in the switch
                // below.
                SmallClubCalendarEvent clubActivity = Elements[i].Settings;

                TappedOnActivity NewApper = new TappedOnActivity();

                NewApper.element = clubActivity;

                // ListType 0 builds a ranking popup and wires its two events. Values 1 to 3 are
                // copied into TypeOfActivity. Any other value leaves NewApper unchanged.
                switch(Elements[i].Settings.ListType)
                {
                    case 0:
                        
                        FromRanking NewPlayerPopup = new FromRanking();

                        NewPlayerPopup.Player = new Models.Player
                        {
                            FirstName = "Witam!"
                        };

                        NewPlayerPopup.AddStatAppearing += FromRanking_AddStatAppearing;
                        NewPlayerPopup.ModifyPlayerAppearing += FromRanking_ModifyPlayerAppearing;
                    break;

                    case 1:
                        NewApper.TypeOfActivity = 1;
                    break;

                    case 2:
                        NewApper.TypeOfActivity = 2;
                    break;

                    case 3:
                        NewApper.TypeOfActivity = 3;
                    break;
                }
            }

            // This runs once, after every element has been visited, and fills the list from
            // StaticCommon.SpecificElement.
            ListViewElement(StaticCommon.SpecificElement);
        }

        void FromRanking_AddStatAppearing(object sender, EventArgs e)
        {
            popupNavigation.PushAsync(new StatisticsPopup("Dodawanie statystyk..."), true);
        }

        void FromRanking_ModifyPlayerAppearing(object sender, EventArgs e)
        {
            popupNavigation.PushAsync(new ModifyPlayerPopup("Edytuj zawodnika"), true);
        }

        public async void MatchesLabel_Tapped(object sender, EventArgs e)
        {
            ListViewElement();
            ListV.ItemsSource = Activities;
        }

        public async void TrainingsLabel_Tapped(object sender, EventArgs e)
        {
            var a = new ArrayOf();

            var b = a.ReadMangager();

            if (b == "[NoField]" && b == "[]" && b == "")
            {
                ListV.ItemsSource = await new ActivityPlayerOrManagerPopup().ResponseFirebase;
            }
            else
                ListV.ItemsSource = await new ActivityPlayerOrManagerPopup().ResponseFirebase;

            // ItemsSource is a non-generic IEnumerable, so it is cast before counting. A null
            // source would throw here.
            if (ListV.ItemsSource.Cast<object>().Count() <= 0)
            {
                // With no items, the detail bar shrinks to 64, the empty message shows and the
                // list collapses to zero height.
                DetailedNavigation.HeightRequest = 64;
                LackOfTheActivities.IsVisible = true;
                ListV.HeightRequest = 0;
            }
            else
            {
                DetailedNavigation.HeightRequest = 90;
                LackOfTheActivities.IsVisible = false;
                // The list fills the page below the bars. For example, a page height of 800 gives
                // 800 - 119 = 681.
                ListV.HeightRequest = App.Current.MainPage.Height - 119;
            }

            // The list is shown only after its height is set, whether or not it has items.
            ListV.IsVisible = true;
        }

        public void AddingsLabel_Tapped(object sender, EventArgs e)
        {
            var a = new ArrayOf();

            var b = a.ReadMangager();

            // The list reloads only when the manager string is not "[NoField]", "[]" or empty.
            // Otherwise it stays as it was.
            if (b != "[NoField]" && b != "[]" && b != "")
            {
                ListViewElement("FromAddings");
                ListV.ItemsSource = Activities;
            }
        }

        public void AllDetailsLabel_Tapped(object sender, EventArgs e)
        {
            ListViewElement("FromAll");
            ListV.ItemsSource = Activities;
        }

        public void PresencesLabel_Tapped(object sender, EventArgs e)
        {
            ListViewElement();
            ListV.ItemsSource = Activities;
        }

        public void MessagesLabel_Tapped(object sender, EventArgs e)
        {
            ListViewElement("Match");
            ListV.ItemsSource = Activities;
        }

        public void All_Tapped(object sender, EventArgs e)
        {
            // Re-tapping the selected tab does nothing, so the list is not hidden again. Each tab
            // handler bolds its own label, unbolds the other two and clears their flags, which
            // keeps only one tab selected.
            if (AllLabelSelected == false)
            {
                ListV.IsVisible = false;
                AllLabel.FontFamily = StaticCommon.MainFontBoldRoute;
                AllLabelSelected = true;
                AllBoxView.Opacity = 1;

                TrainingsLabel.FontFamily = StaticCommon.MainFontRoute;
                TrainingsLabelSelected = false;
                TrainingsBoxView.Opacity = 0;

                MatchesLabel.FontFamily = StaticCommon.MainFontRoute;
                MatchesLabelSelected = false;
                MatchesBoxView.Opacity = 0;
            }
        }

        public void Matches_Tapped(object sender, EventArgs e)
        {
            // Same rule as the All tab: this acts only when Matches is not already selected.
            if (MatchesLabelSelected == false)
            {
                ListV.IsVisible = false;

                MatchesLabel.FontFamily = StaticCommon.MainFontBoldRoute;
                MatchesLabelSelected = true;
                MatchesBoxView.Opacity = 1;

                TrainingsLabel.FontFamily = StaticCommon.MainFontRoute;
                TrainingsLabelSelected = false;
                TrainingsBoxView.Opacity = 0;

                AllLabel.FontFamily = StaticCommon.MainFontRoute;
                AllLabelSelected = false;
                AllBoxView.Opacity = 0;
            }
        }

        public void Trainings_Tapped(object sender, EventArgs e)
        {
            // Same rule as the All tab: this acts only when Trainings is not already selected.
            if (TrainingsLabelSelected == false)
            {
                ListV.IsVisible = false;
                TrainingsLabel.FontFamily = StaticCommon.MainFontBoldRoute;
                TrainingsLabelSelected = true;
                TrainingsBoxView.Opacity = 1;

                MatchesLabel.FontFamily = StaticCommon.MainFontRoute;
                MatchesLabelSelected = false;
                MatchesBoxView.Opacity = 0;

                AllLabel.FontFamily = StaticCommon.MainFontRoute;
                AllLabelSelected = false;
                AllBoxView.Opacity = 0;
            }
        }

        public void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // This runs for every item that scrolls into view and resets the list background each
            // time.
            ListV.BackgroundColor = Color.White;
        }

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
