/*
 * Shows a season's trainings split into upcoming and past lists, plus a month view driven by a
 * shared static date. On first appearance, the page loads trainings into the Constants.Trainings
 * cache if it is empty. It then fills one list: the upcoming list for the latest season, the past
 * list otherwise. A "ReloadTrainings" message rebuilds both lists and keeps whichever tab is
 * currently selected. Each list shows its first training on its own. The rest are shown in pages
 * of numberToTake, with an index that marks where the next page starts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using DalnoLia.Dependencies;
using DalnoLia.Helpers;
using DalnoLia.Models;
using Microcharts;
using Microcharts.Forms;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingPage : ContentPage
    {
        /// <summary>
        /// Static, so every instance of the page shares this month; the arrow buttons, the date
        /// picker and the reload message all read or change it.
        /// </summary>
        public static DateTime date;
        private int column;
        public string currentDateString;
        public DateTime currentDatee;
        public static DateTime dateFromPicker;
        public static bool AddANewTraining;

        #region NavigationBar
        private void SetInintialMonth()
        {
            // A zero duration hides the sliding panel at once by moving it down by its own height;
            // the close button later does the same move over 250 ms.
            SwipingWindow.TranslateTo(0, SwipingWindow.Height, 0);
            date = DateTime.Today;
            DateTime today = DateTime.Today;
            int yearForInitialMonth;
            // The year comes from Constants.Season: the first four characters from July onward,
            // the text from index 5 before July. For a value like "2023-2024", October gives 2023
            // and March gives 2024.
            if (today.Month >= 7) yearForInitialMonth = Int32.Parse(Constants.Season.Substring(0, 4));
            else yearForInitialMonth = Int32.Parse(Constants.Season.Substring(5));
            // The day is clamped to the target month's length, so 29 February today becomes the
            // 28th when the chosen year is not a leap year.
            date = new DateTime(yearForInitialMonth, today.Month, Math.Min(today.Day, DateTime.DaysInMonth(yearForInitialMonth, today.Month)));

            User.SaveLastOpenedTime("lastTimeTrainings");
        }
        #endregion

        #region Calendar
        private string dataColor = "#aaaaaa";
        private int row = 1;

        private bool can_load_future = true;
        private bool can_load_past = true;

        bool loaded_all_future;    // Has all data been loaded?
        bool loaded_all_past;    // Has all data been loaded?

        bool pageWasOpened;
        /// <summary>
        /// Reset by AddFutureTrainings and AddPastTrainings each time a list is rebuilt.
        /// </summary>
        private async void AddTraining_Clicked(object sender, EventArgs e)
        {
            AddANewTraining = true;
            // A null training opens the details page in "new" mode, and AddANewTraining tells that
            // page a training is being created.
            await Navigation.PushAsync(new TrainingDetailsPage(null), !App.isAndroid);
        }

        private void closeSwipingWindow_Clicked(object sender, EventArgs e)
        {
            SwipingWindow.TranslateTo(0, SwipingWindow.Height, 250);
        }

        private void DatePickerDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The picked date also becomes the shared month after setMonth has been called with
            // it.
            dateFromPicker = (sender as DatePicker).Date;
            setMonth(dateFromPicker);
            date = dateFromPicker;
        }
        #endregion

        #region HiddenSwipeView
        public Command BackCommand { get; set; }
        #endregion

        #region Leaderboards

        public ObservableCollection<LeaderboardCell> Leaderboard
        {
            set
            {
                _leaderboard = value;
                OnPropertyChanged(nameof(Leaderboard));
            }
            get { return _leaderboard; }
        }

        private ObservableCollection<LeaderboardCell> _leaderboard = new ObservableCollection<LeaderboardCell>();


        #endregion

        #region Trainings

        public ObservableCollection<string> Calendars { get; set; } = new ObservableCollection<string>();
        public ObservableCollection<TrainingFirebase> FutureTrainings
        {
            set
            {
                _futureTrainings = value;
                OnPropertyChanged(nameof(FutureTrainings));
            }
            get { return _futureTrainings; }
        }
        private ObservableCollection<TrainingFirebase> _futureTrainings = new ObservableCollection<TrainingFirebase>();

        public ObservableCollection<TrainingFirebase> PastTrainings
        {
            set
            {
                _pastTrainings = value;
                OnPropertyChanged(nameof(PastTrainings));
            }
            get { return _pastTrainings; }
        }
        private ObservableCollection<TrainingFirebase> _pastTrainings = new ObservableCollection<TrainingFirebase>();


        /// <summary>
        /// Runs as a field initializer, before the constructor, keeping only members with
        /// StillInTheTeam equal to 1 whose position passes CheckIfPlayer.
        /// </summary>
        List<PlayerFirebase> playersList = Constants.TeamMembers.Values
                                                                .Where(x => x.StillInTheTeam == 1 && HelpFunctions.CheckIfPlayer(x.Position))
                                                                .ToList<PlayerFirebase>();

        #region NextTraining
        private TrainingFirebase _theNextTraining;
        private TrainingFirebase _choosenTraining;
        private TrainingFirebase _theLastTraining;
        public TrainingFirebase TheNextTraining
        {
            get { return _theNextTraining; }
            set
            {
                _theNextTraining = value;
                OnPropertyChanged(nameof(TheNextTraining));
            }
        }
        public TrainingFirebase ChoosenTraining
        {
            get { return _choosenTraining; }
            set
            {
                _choosenTraining = value;
                OnPropertyChanged(nameof(ChoosenTraining));
            }
        }
        public TrainingFirebase TheLastTraining
        {
            get { return _theLastTraining; }
            set
            {
                _theLastTraining = value;
                OnPropertyChanged(nameof(TheLastTraining));
            }
        }


        /// <summary>
        /// Hold every training after the first one in each direction; the matching index is the
        /// position where the next page of numberToTake begins.
        /// </summary>
        List<TrainingFirebase> AllFutureTrainings;
        int FutureTrainingsIndex;
        List<TrainingFirebase> AllPastTrainings;
        int PastTrainingsIndex;

        public Command OpenTrainingsDetails { get; set; }
        public Command OpenTrainingsDetailsModal { get; set; }
        /// <summary>
        /// Page size: three trainings are shown after the first one until more are loaded.
        /// </summary>
        int numberToTake = 3;
        #endregion


        #region DataLoad
        public TrainingPage()
        {
            InitializeComponent();
            BindableLayout.SetItemTemplate(RestFutureTrainings, CreateTrainingTemplate());

            // The switch between upcoming and past trainings only appears when the selected season
            // is the latest one.
            TrainingsSwitcher.IsVisible = Constants.Season == Constants.TheLatestSeason;

            // Any earlier handler registered under App.Current is removed first, so a newer page
            // instance does not stack a second handler for the same message.
            try { MessagingCenter.Unsubscribe<object>(App.Current, "ReloadTrainings"); }
            catch { }
            MessagingCenter.Subscribe<object>(App.Current, "ReloadTrainings", e =>
            {
                try
                {
                    // Clearing both converters' remembered month makes them start their month
                    // grouping afresh for the rebuilt lists.
                    Converters.PastTrainingsDateVisibility.previousMonth
                    = Converters.FutureTrainingsDateVisibility.previousMonth
                    = "";

                    // Both lists are rebuilt without swiping; the bold label then tells which tab
                    // was showing, so the same tab is selected again.
                    AddFutureTrainings(false);
                    AddPastTrainings(false);
                    setMonth(date);

                    if (FutureTrainingsLabel.FontFamily == "MainFontBold")
                        SwipeToTheFuture();
                    else
                        SwipeToThePast();
                }
                catch { }
            });
            // Commands are created before BindingContext is set at the end of the constructor, so
            // bindings see them on first evaluation.
            BackCommand = new Command(async () =>
            {
                await Shell.Current.GoToAsync("//MainPage");
            });
            OpenTrainingsDetails = new Command<Object>(async (parametr) =>
            {
                // On non-Android platforms the details page is pushed with animation; on Android
                // it is pushed without it.
                await Navigation.PushAsync
                (
                    new TrainingDetailsPage(parametr as TrainingFirebase),
                    !App.isAndroid
                );
            });
            OpenTrainingsDetailsModal = new Command<Object>(async (parametr) =>
            {
                await Navigation.PushModalAsync
                (
                    new TrainingDetailsPage(parametr as TrainingFirebase),
                    !App.isAndroid
                );
            });

            SetInintialMonth();
            BindingContext = this;
        }
        #endregion

        bool trainingsLoaded;
        protected override async void OnAppearing()
        {
            // All setup happens only on the first appearance; later returns to the page rely on
            // the "ReloadTrainings" message instead.
            if (!pageWasOpened)
            {
                pageWasOpened = true;
                if (Constants.Trainings.Count == 0)
                {
                    await FirestoreTraining.ReadAllTrainings();
                }

                DalnoLia.Converters.PastTrainingsDateVisibility.previousMonth
                    = DalnoLia.Converters.FutureTrainingsDateVisibility.previousMonth
                    = "";
                if (Constants.Season != Constants.TheLatestSeason)
                {
                    AddPastTrainings();
                    SwipeToThePast();
                }
                else
                    AddFutureTrainings();
                setMonth(date);
                // Only admins see the button that opens the details page in create mode.
                AddTrainingAdminButton.IsVisible = User.IsAdmin;
            }
        }

        private void AddFutureTrainings(bool swipe = true)
        {
            try
            {
                can_load_future = true;
                loaded_all_future = false;

                FutureTrainingsIndex = 0;
                // The date strings are compared as text, so this ordering matches time order only
                // when Date uses the same zero-padded "yyyy.MM.dd HH:mm" layout.
                string currentDate = DateTime.Now.ToString("yyyy.MM.dd HH:mm");

                var all = Constants.Trainings
                    .Where(x => string.Compare(x.Date, currentDate) > 0)
                    .OrderBy(x => x.Date)
                    .ToList();

                if (all != null)
                {
                    try
                    {
                        TheNextTraining = null;
                        // On an empty list this indexer throws, and the inner catch turns that
                        // into an empty state with no next training.
                        TheNextTraining = all[0];


                        // Example: with five future trainings, the earliest becomes
                        // TheNextTraining, four go to AllFutureTrainings, three are shown and the
                        // index moves to 3.
                        AllFutureTrainings = new List<TrainingFirebase>(all.Skip(1));
                        // Assigning null first raises a separate change notification before the
                        // new collection is assigned.
                        FutureTrainings = null;
                        FutureTrainings = new ObservableCollection<TrainingFirebase>(AllFutureTrainings
                        .Skip(FutureTrainingsIndex)
                        .Take(numberToTake));
                        FutureTrainingsIndex = numberToTake;
                    }
                    catch
                    {
                        TheNextTraining = null;
                        AllFutureTrainings = new List<TrainingFirebase>();
                        FutureTrainings = null;
                        FutureTrainings = new ObservableCollection<TrainingFirebase>();
                    }
                }
                else
                {
                    TheNextTraining = null;
                    AllFutureTrainings = new List<TrainingFirebase>();
                    FutureTrainings = null;
                    FutureTrainings = new ObservableCollection<TrainingFirebase>();
                }
            }
            catch { }
            // Runs even when an exception was swallowed above, so the loading indicator never
            // stays visible after a rebuild.
            Loading.IsVisible = false;

            if (swipe) SwipeToTheFuture();
        }
        private void AddPastTrainings(bool swipe = true)
        {
            try
            {
                can_load_past = true;
                loaded_all_past = false;

                PastTrainingsIndex = 0;
                string currentDate = DateTime.Now.ToString("yyyy.MM.dd HH:mm");

                // Unlike the future list, this one is not sorted here, so TheLastTraining and the
                // page order follow the order of Constants.Trainings.
                var all = Constants.Trainings
                    .Where(x => string.Compare(x.Date, currentDate) < 0)
                    .ToList();

                if (all != null)
                {
                    try
                    {
                        TheLastTraining = null;
                        TheLastTraining = all[0];

                        AllPastTrainings = new List<TrainingFirebase>(all.Skip(1));
                        PastTrainings = null;
                        PastTrainings = new ObservableCollection<TrainingFirebase>(AllPastTrainings
                        .Skip(PastTrainingsIndex)
                        .Take(numberToTake));
                        // Marks the start of the next page in AllPastTrainings; three items are
                        // visible at this point.
                        PastTrainingsIndex = numberToTake;
                    }
                    catch
                    {
                        TheLastTraining = null;
                        AllPastTrainings = new List<TrainingFirebase>();
                        PastTrainings = null;
                        PastTrainings = new ObservableCollection<TrainingFirebase>();
                    }
                }
                else
                {
                    TheLastTraining = null;
                    AllPastTrainings = new List<TrainingFirebase>();
                    PastTrainings = null;
                    PastTrainings = new ObservableCollection<TrainingFirebase>();
                }
            }
            catch { }
            Loading.IsVisible = false;

            if (swipe) SwipeToThePast();
        }


        private void nextDate_Clicked(object sender, EventArgs e)
        {
            // AddMonths clamps the day, so 31 January becomes 28 or 29 February, and the earlier
            // day is not restored on later moves.
            date = date.AddMonths(1);
            setMonth(date);
        }

        private void previousDate_Clicked(object sender, EventArgs e)
        {
            date = date.AddMonths(-1);
            setMonth(date);
        }
        #endregion
    }
}
