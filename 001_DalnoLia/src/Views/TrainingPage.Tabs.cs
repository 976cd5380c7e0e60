/*
 * Draws a six-row month calendar from Constants.Trainings, switches between the calendar,
 * trainings list and statistics tabs, and pages the future and past training lists as the user
 * scrolls. setMonth clears the calendar grid and writes weekday headers into row 0. It then places
 * 42 day cells at the shared row/column cursor, which checkColumnsAndRows advances after each
 * cell. Day cells that have a training get a tap handler that stores the selection and opens the
 * swiping window. GetTrainings filters trainings by date range, recounts each player's attendance,
 * draws a line chart of attendance per training and rebuilds the leaderboard through SetPresent.
 */
using DalnoLia.Helpers;
using DalnoLia.Models;
using Microcharts;
using Microcharts.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class TrainingPage : ContentPage
    {
        /// <summary>
        /// Fills the grid Monday-first: leading cells from the previous month, then this month,
        /// then the next month, for 42 cells in total (six rows of seven) below the header row.
        /// </summary>
        private void setMonth(DateTime currentDate)
        {
            // The slide animation is not awaited, so the grid is rebuilt while the window moves.
            LoadingScreen.IsVisible = true;
            SwipingWindow.TranslateTo(0, SwipingWindow.Height, 250);

            DateTime help = currentDate;
            DateTime helpPreviousMonth = help.AddMonths(-1);
            MonthName.Text = currentDate.ToString("MMMM yyyy");

            int daysInPreviousMonth = DateTime.DaysInMonth(helpPreviousMonth.Year, helpPreviousMonth.Month);
            int numberOfDaysInMonth = DateTime.DaysInMonth(help.Year, help.Month);

            // Normalised to the 1st so that DayOfWeek gives the weekday the month starts on.
            help = new DateTime(help.Year, help.Month, 1);
            int dayOfTheFirstMonthDay = 0;

            // Numbers each day cell's AutomationId from 1 upward, in placement order.
            int idCounter = 1;

            //usuwanie ukladu
            calendar.Children.Clear();

            //wiersze
            row = 1;
            //kolumny
            column = 0;

            // Must run after Clear and before any day cell, because day cells start at row 1 and
            // the headers occupy row 0.
            addNamesOfTheWeeks();

            DateTime helpDate = new DateTime(help.Year, help.Month, 1);

            // Maps the weekday to a Monday-first column index, 0 to 6. This is also the number of
            // previous-month cells to show before the 1st.
            switch (help.DayOfWeek) //pierwszy dzien miesiaca
            {
                case DayOfWeek.Monday:
                    {
                        dayOfTheFirstMonthDay = 0;
                        break;
                    }
                case DayOfWeek.Tuesday:
                    {
                        dayOfTheFirstMonthDay = 1;
                        break;
                    }
                case DayOfWeek.Wednesday:
                    {
                        dayOfTheFirstMonthDay = 2;
                        break;
                    }
                case DayOfWeek.Thursday:
                    {
                        dayOfTheFirstMonthDay = 3;
                        break;
                    }
                case DayOfWeek.Friday:
                    {
                        dayOfTheFirstMonthDay = 4;
                        break;
                    }
                case DayOfWeek.Saturday:
                    {
                        dayOfTheFirstMonthDay = 5;
                        break;
                    }
                case DayOfWeek.Sunday:
                    {
                        dayOfTheFirstMonthDay = 6;
                        break;
                    }
            }

            // The first previous-month day shown is daysInPrevious + 1 - offset. For example, a
            // 31-day previous month with the 1st on Thursday (offset 3) gives 29, so 29, 30 and 31
            // are shown.
            daysInPreviousMonth = daysInPreviousMonth + 1;
            daysInPreviousMonth = daysInPreviousMonth - dayOfTheFirstMonthDay;

            // dataColor is a shared field reused as the label colour; gray marks days outside the
            // shown month.
            dataColor = "#aaaaaa";

            helpDate = help.AddMonths(-1);

            //poprzedni miesiac
            try
            {
                // When the month starts on Monday, offset is 0 and the day becomes daysInPrevious
                // + 1, which is out of range. The DateTime constructor then throws, and the empty
                // catch skips the leading cells, which is the right result since none are needed.
                helpDate = new DateTime(helpDate.Year, helpDate.Month, daysInPreviousMonth);

                for (int i = 0; i < dayOfTheFirstMonthDay; i++)
                {
                    // Matches a training by comparing the first ten characters of its Date string
                    // with the cell date in "yyyy.MM.dd" form; only the first match is used.
                    TrainingFirebase training = Constants.Trainings.FirstOrDefault(x => x.Date.Substring(0, 10) == helpDate.ToString("yyyy.MM.dd"));

                    StackLayout stackLayout = new StackLayout { AutomationId = idCounter.ToString() };
                    Label label = new Label { HorizontalTextAlignment = TextAlignment.Center, Text = daysInPreviousMonth.ToString(), TextColor = Color.FromHex(dataColor), FontFamily = "MainFont" };
                    idCounter++;
                    // The day number and helpDate advance before the training check, so the date
                    // of this cell has to be recovered as helpDate minus one day below.
                    daysInPreviousMonth = daysInPreviousMonth + 1;
                    helpDate = helpDate.AddDays(1);
                    stackLayout.Children.Add(label);

                    if (training != null)
                    {
                        // Copied into a local so each tap handler captures this cell's date rather
                        // than the loop's later value.
                        DateTime datee = helpDate.AddDays(-1);

                        // A tap records the cell date and the training in page fields, then opens
                        // the swiping window titled with the training's own date.
                        var tapped = new TapGestureRecognizer();
                        tapped.Tapped += (s, e) =>
                        {
                            currentDateString = datee.ToString("yyyy.MM.dd");
                            currentDatee = datee;
                            ChoosenTraining = training;
                            swipe_window(ChoosenTraining.DateDateTime.ToString("dd MMMM yyyy"));


                        };
                        stackLayout.GestureRecognizers.Add(tapped);

                        // Icon size is 52 on tablets and 30 otherwise; opacity 0.4 dims trainings
                        // that fall outside the shown month.
                        Image image = new Image
                        {
                            HeightRequest = Device.Idiom == TargetIdiom.Tablet ? 52 : 30,
                            WidthRequest = Device.Idiom == TargetIdiom.Tablet ? 52 : 30,
                            Source = "training.png",
                            Opacity = 0.4
                        };
                        stackLayout.Children.Add(image);
                    }
                    // Places the cell at the current cursor, then moves the cursor to the next
                    // column or row.
                    calendar.Children.Add(stackLayout, column, row);
                    checkColumnsAndRows();
                }
            }
            catch
            {

            }

            //ten miesiac
            helpDate = new DateTime(help.Year, help.Month, 1);

            // Despite its name, this counter first numbers this month's days and then restarts at
            // 1 for the next month. The loop below runs from offset to 41, so leading and trailing
            // cells together always total 42.
            int daysOfNextMonth = 1;

            dataColor = "#000000";

            // Once set, this stays true, keeping labels gray and training icons dimmed for the
            // rest of the grid.
            bool nextMonth = false;

            //dzien, ktory nalezy wykorzystac by poprawnie przenumerowac kolejny miesiac

            for (int i = dayOfTheFirstMonthDay; i < 42; i++)
            {
                // Entered when the counter passes the month length. For example, in a 30-day month
                // the 31st pass resets the counter to 1 and starts the next month.
                if (numberOfDaysInMonth < daysOfNextMonth)
                {
                    daysOfNextMonth = 1;
                    dataColor = "#aaaaaa";
                    nextMonth = true;
                }
                else if (!nextMonth)
                {
                    // With Monday-first columns, 5 and 6 are Saturday and Sunday, shown in red.
                    // This applies only to this month's days.
                    if (column == 6 || column == 5)
                    {
                        dataColor = "#ff0000";
                    }
                    else
                    {
                        dataColor = "#000000";
                    }
                }



                StackLayout stackLayout = new StackLayout { AutomationId = idCounter.ToString() }; ;
                Label label = new Label { HorizontalTextAlignment = TextAlignment.Center, Text = daysOfNextMonth.ToString(), TextColor = Color.FromHex(dataColor), FontFamily = "MainFont" };

                stackLayout.Children.Add(label);

                // Uses the same date-string lookup as the leading cells, but this loop has no
                // try/catch around it.
                TrainingFirebase training = Constants.Trainings.FirstOrDefault(x => x.Date.Substring(0, 10) == helpDate.ToString("yyyy.MM.dd"));

                if (training != null)
                {
                    // helpDate has not been advanced yet at this point, so it is already this
                    // cell's date.
                    DateTime datee = helpDate;

                    var tapped = new TapGestureRecognizer();
                    tapped.Tapped += (s, e) =>
                    {
                        currentDateString = datee.ToString("yyyy.MM.dd");
                        currentDatee = datee;
                        ChoosenTraining = training;
                        swipe_window(ChoosenTraining.DateDateTime.ToString("dd MMMM yyyy"));


                    };
                    stackLayout.GestureRecognizers.Add(tapped);

                    Image image = new Image
                    {
                        HeightRequest = Device.Idiom == TargetIdiom.Tablet ? 52 : 30,
                        WidthRequest = Device.Idiom == TargetIdiom.Tablet ? 52 : 30,
                        Source = "training.png"
                    };
                    // Only next-month trainings are dimmed; this month's icons keep full opacity.
                    if (nextMonth)
                    {
                        image.Opacity = 0.4;
                    }
                    stackLayout.Children.Add(image);
                }
                idCounter++;
                calendar.Children.Add(stackLayout, column, row);
                checkColumnsAndRows();

                daysOfNextMonth++;
                helpDate = helpDate.AddDays(1);
            }

            LoadingScreen.IsVisible = false;
        }

        /// <summary>
        /// Writes the seven weekday abbreviations, Monday to Sunday, into columns 0 to 6 of row 0.
        /// </summary>
        private void addNamesOfTheWeeks()
        {
            string[] namesOfTheWeeks = new string[] { "Pon", "Wto", "Śro", "Czw", "Pią", "Sob", "Nie" };

            for (int i = 0; i < 7; i++)
            {
                Label label = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    BackgroundColor = Color.FromHex("#093A4E"),
                    Padding = new Thickness(0, 0, 0, 10),
                    TextColor = Color.White,
                    Text = namesOfTheWeeks[i],
                    Margin = new Thickness(0, 0, 0, 20),
                    FontFamily = "MainFontBold"
                };
                calendar.Children.Add(label, i, 0);
            }
        }
        /// <summary>
        /// Advances the shared grid cursor one cell, wrapping from column 6 to column 0 of the next
        /// row.
        /// </summary>
        private void checkColumnsAndRows()
        {
            column++;
            if (column == 7)
            {
                column = 0;
                row++;
            }
        }
        /// <summary>
        /// Each tab handler sets full opacity on its own underline BoxView and bold font on its
        /// label, resets the other two tabs, and shows only its own layout.
        /// </summary>
        private void Calendar_Tapped(object sender, EventArgs e)
        {
            CalendarBoxView.Opacity = 1;
            CalendarLabel.FontFamily = "MainFontBold";
            TrainingsBoxView.Opacity = 0;
            TrainingsLabel.FontFamily = "MainFont";
            StatisticsBoxView.Opacity = 0; 
            StatisticsLabel.FontFamily = "MainFont";
            StatisticsLayout.IsVisible = false;
            ListOfTrainingsLayout.IsVisible = false;
            CalendarLayout.IsVisible = true;
        }
        private void Trainings_Tapped(object sender, EventArgs e)
        {
            StatisticsBoxView.Opacity = 0;
            StatisticsLabel.FontFamily = "MainFont";
            CalendarBoxView.Opacity = 0;
            CalendarLabel.FontFamily = "MainFont";
            TrainingsBoxView.Opacity = 1;
            TrainingsLabel.FontFamily = "MainFontBold";
            StatisticsLayout.IsVisible = false;
            CalendarLayout.IsVisible = false;
            ListOfTrainingsLayout.IsVisible = true;

        }
        private void Statistics_Tapped(object sender, EventArgs e)
        {
            TrainingsBoxView.Opacity = 0;
            TrainingsLabel.FontFamily = "MainFont";
            CalendarBoxView.Opacity = 0;
            CalendarLabel.FontFamily = "MainFont";
            StatisticsBoxView.Opacity = 1;
            StatisticsLabel.FontFamily = "MainFontBold";
            ListOfTrainingsLayout.IsVisible = false;
            CalendarLayout.IsVisible = false;
            StatisticsLayout.IsVisible = true;
            
            // Statistics are computed for the full season on the first visit only; GetTrainings
            // sets trainingsLoaded.
            if (!trainingsLoaded)
            {
                GetTrainings(true);
            }
        }

        /// <summary>
        /// Hides both list layouts, then shows the future list if a next training exists, or the
        /// no-training animation if not. The animation calls sit in empty catches so that a failure
        /// there does not stop the visibility updates.
        /// </summary>
        private void SwipeToTheFuture()
        {
            FutureTrainingsLabel.FontFamily = "MainFontBold";
            PreviousTrainignsLabel.FontFamily = "MainFont";

            ThePreviousTrainingsLayout.IsVisible = false;

            TheFutureTrainingsLayout.IsVisible = false;

            if (TheNextTraining != null)
            {
                NoTraining.IsVisible = false;

                try
                {
                    NoTrainingAnim.StopAnimation();

                }
                catch
                {

                }

                TheFutureTrainingsLayout.IsVisible = true;
            }
            else
            {
                try
                {
                    NoTrainingAnim.PlayAnimation();

                }
                catch
                {

                }
                NoTraining.IsVisible = true;
            }

            // The "rest" section is shown only when the paged future list holds at least one item.
            RestFutureTrainings.IsVisible = FutureTrainings.Count > 0;
        }
        /// <summary>
        /// Same as SwipeToTheFuture, but for the past list, TheLastTraining and RestPastTrainings.
        /// </summary>
        private void SwipeToThePast()
        {
            FutureTrainingsLabel.FontFamily = "MainFont";
            PreviousTrainignsLabel.FontFamily = "MainFontBold";

            ThePreviousTrainingsLayout.IsVisible = false;

            TheFutureTrainingsLayout.IsVisible = false;

            if (TheLastTraining != null)
            {
                NoTraining.IsVisible = false;

                try
                {
                    NoTrainingAnim.StopAnimation();

                }
                catch
                {

                }

                ThePreviousTrainingsLayout.IsVisible = true;
            }
            else
            {
                try
                {
                    NoTrainingAnim.PlayAnimation();

                }
                catch
                {

                }
                NoTraining.IsVisible = true;
            }

            RestPastTrainings.IsVisible = PastTrainings.Count > 0;
        }
        private void Future_Tapped(object sender, EventArgs e)
        {
            SwipeToTheFuture();
        }
        private void Previous_Tapped(object sender, EventArgs e)
        {
            // With no last training set, this hides the future list, shows Loading and calls
            // AddPastTrainings(true) instead of switching tabs directly.
            if (TheLastTraining == null)
            {
                TheFutureTrainingsLayout.IsVisible = false;
                Loading.IsVisible = true;
                AddPastTrainings(true);
            }
            else
            {
                SwipeToThePast();
            }
        }
        /// <summary>
        /// Makes the window visible, sets its date title and animates its Y translation to
        /// HeightRequest + 2 over 250 ms.
        /// </summary>
        private async void swipe_window(string dateName)
        {
            SwipingWindow.IsVisible = true;

            DateInTheSwipingWindow.Text = dateName;

            await SwipingWindow.TranslateTo(0, SwipingWindow.HeightRequest + 2, 250);
        }


        /// <summary>
        /// Appends the next page of up to numberToTake items from AllFutureTrainings. The index
        /// always advances by numberToTake, and a page that adds nothing marks the list as fully
        /// loaded. For example, with a page of 10, index 20 and 25 items, 5 are added and the index
        /// becomes 30; the next call adds none and sets loaded_all_future.
        /// </summary>
        private void AddMoreFutureTrainings()
        {
            bool anyAdded = false;

            foreach (var training in AllFutureTrainings.Skip(FutureTrainingsIndex).Take(numberToTake))
            {
                anyAdded = true;
                FutureTrainings.Add(training);
            }

            FutureTrainingsIndex += numberToTake;

            if (!anyAdded)
            {
                loaded_all_future = true;
            }
        }
        /// <summary>
        /// Past-list counterpart of AddMoreFutureTrainings, using PastTrainingsIndex and
        /// loaded_all_past.
        /// </summary>
        private void AddMorePastTrainings()
        {
            bool anyAdded = false;

            foreach (var training in AllPastTrainings.Skip(PastTrainingsIndex).Take(numberToTake))
            {
                anyAdded = true;
                PastTrainings.Add(training);
            }

            PastTrainingsIndex += numberToTake;

            if (!anyAdded)
            {
                loaded_all_past = true;
            }
        }

        /// <summary>
        /// Loads another page when the scroll position comes within 5 units of the bottom. For
        /// example, with content height 1000 and view height 600, loading starts at ScrollY &gt;=
        /// 395. can_load_future is cleared while the check runs and set back afterwards; loading
        /// stops for good once loaded_all_future is true.
        /// </summary>
        private void TheFutureTrainingsLayout_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (can_load_future && !loaded_all_future)
            {
                can_load_future = false;

                try
                {
                    // If the sender is not a ScrollView, this is null, the next line throws and
                    // the catch handles it.
                    var scrollView = sender as ScrollView;

                    var contentHeight = scrollView.ContentSize.Height;
                    var scrollViewHeight = scrollView.Height;
                    var currentScrollPosition = e.ScrollY;

                    if ((currentScrollPosition >= (contentHeight - scrollViewHeight - 5)))
                    {
                        AddMoreFutureTrainings();
                    }
                }
                catch
                {
                    TheFutureTrainingsLayout.IsEnabled = true;

                }
                can_load_future = true;

            }

        }
        /// <summary>
        /// Past-list counterpart of the future scroll handler, guarded by can_load_past and
        /// loaded_all_past.
        /// </summary>
        private void ThePreviousTrainingsLayout_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (can_load_past && !loaded_all_past)
            {
                can_load_past = false;

                try
                {
                    var scrollView = sender as ScrollView;

                    var contentHeight = scrollView.ContentSize.Height;
                    var scrollViewHeight = scrollView.Height;
                    var currentScrollPosition = e.ScrollY;

                    if ((currentScrollPosition >= (contentHeight - scrollViewHeight - 5)))
                    {
                        AddMorePastTrainings();
                    }
                }
                catch
                {
                    TheFutureTrainingsLayout.IsEnabled = true;

                }
                can_load_past = true;

            }

        }

        /// <summary>
        /// Highlights the Present filter and replaces Leaderboard with a new collection ranked by
        /// present count, highest first, with rank labels "1.", "2." and so on. OrderByDescending
        /// is stable, so tied players keep their order from playersList.
        /// </summary>
        private void SetPresent()
        {
            PresentBoxView.Opacity = 1;
            PresentLabel.FontFamily = "MainFontBold";
            UndefiniedBoxView.Opacity = 0;
            UndefiniedLabel.FontFamily = "MainFont";
            AbsentBoxView.Opacity = 0;
            AbsentLabel.FontFamily = "MainFont";

            int counter = 1;

            Leaderboard = new ObservableCollection<LeaderboardCell>();

            foreach (var player in playersList.OrderByDescending(x => x.NumberOfPresentsTrainings).ToList())
            {
                Leaderboard.Add(new LeaderboardCell("Presents", player, player.NumberOfPresentsTrainings, counter.ToString()+"."));
                counter++;
            }


        }
        private void Present_Tapped(object sender, EventArgs e)
        {
            SetPresent();
        }
        /// <summary>
        /// Same ranking as SetPresent, but by absent count, with the Absent filter highlighted.
        /// </summary>
        private void Absent_Tapped(object sender, EventArgs e)
        {
            AbsentBoxView.Opacity = 1;
            AbsentLabel.FontFamily = "MainFontBold";
            UndefiniedLabel.FontFamily = "MainFont";
            PresentLabel.FontFamily = "MainFont";
            UndefiniedBoxView.Opacity = 0;
            PresentBoxView.Opacity = 0;

            int counter = 1;

            Leaderboard = new ObservableCollection<LeaderboardCell>();

            foreach (var player in playersList.OrderByDescending(x => x.NumberOfAbsentsTrainings).ToList())
            {
                Leaderboard.Add(new LeaderboardCell("Absents", player, player.NumberOfAbsentsTrainings, counter.ToString() + "."));
                counter++;
            }

        }
        /// <summary>
        /// Same ranking as SetPresent, but by undefined count, with the Undefinied filter
        /// highlighted.
        /// </summary>
        private void Undefinied_Tapped(object sender, EventArgs e)
        {
            UndefiniedBoxView.Opacity = 1;
            UndefiniedLabel.FontFamily = "MainFontBold";
            PresentBoxView.Opacity = 0;
            PresentLabel.FontFamily = "MainFont";
            AbsentBoxView.Opacity = 0;
            AbsentLabel.FontFamily = "MainFont";

            int counter = 1;

            Leaderboard = new ObservableCollection<LeaderboardCell>();

            foreach (var player in playersList.OrderByDescending(x => x.NumberOfUndefiniedsTrainings).ToList())
            {
                Leaderboard.Add(new LeaderboardCell("Undefinieds", player, player.NumberOfUndefiniedsTrainings, counter.ToString() + "."));
                counter++;
            }
        }


        /// <summary>
        /// Hiding the placeholder marks the From date as chosen; ChoosenPeriodButton_Clicked checks
        /// both placeholders to decide whether a range exists.
        /// </summary>
        private void DateSelectedFrom(object sender, DateChangedEventArgs e)
        {
            ChoosenPeriodButton.Text = "Zastosuj";
            FromPlaceholder.IsVisible = false;
            DatePickerFrom.TextColor = Color.FromHex("#555555");
        }
        private void DateSelectedTo(object sender, DateChangedEventArgs e)
        {
            ChoosenPeriodButton.Text = "Zastosuj";
            ToPlaceholder.IsVisible = false;
            DatePickerTo.TextColor = Color.FromHex("#555555");
        }
        private async void ChoosenPeriodButton_Clicked(object sender, EventArgs e)
        {
            // Proceeds only when both pickers have been set by the user, which is shown by both
            // placeholders being hidden.
            if (!FromPlaceholder.IsVisible && !ToPlaceholder.IsVisible)
            {
                // A start date equal to the end date is accepted; only a start after the end is
                // rejected.
                if (DatePickerFrom.Date > DatePickerTo.Date )
                {
                    
                    await DisplayAlert("Błąd", "Data rozpoczęcia musi być wcześniejsza niż data rozpoczęcia!", "Ok");
                    return;
                }


                FullSeasonPeriod.FontFamily = "MainFont";
                ChoosenPeriodButton.FontFamily = "MainFontBold";
                ChoosenPeriodButton.Text = "Wybrany okres";

                // Recomputes statistics for the picker range, with both ends included.
                GetTrainings();
            }
            else
            {
                await DisplayAlert("Uwaga!", "Musisz podać zakres dat!", "Ok");

            }

        }
        private void FullSeasonPeriodButton_Clicked(object sender, EventArgs e)
        {
            
            ChoosenPeriodButton.FontFamily = "MainFont";
            FullSeasonPeriod.FontFamily = "MainFontBold";

            // Recomputes statistics for the full season range.
            GetTrainings(true);

        }
        /// <summary>
        /// Marks statistics as loaded and builds an inclusive range from "yyyy.MM.dd" strings.
        /// Because these are zero-padded with the year first, string comparison orders them the
        /// same way as the dates they stand for.
        /// </summary>
        private void GetTrainings(bool fullSeason = false)
        {
            trainingsLoaded = true;

            string from = DatePickerFrom.Date.ToString("yyyy.MM.dd");
            string to = DatePickerTo.Date.ToString("yyyy.MM.dd");
            if (fullSeason)
            {
                // The full season is taken as ten years either side of today.
                from = DateTime.Today.AddYears(-10).ToString("yyyy.MM.dd");
                to = DateTime.Today.AddYears(10).ToString("yyyy.MM.dd");
            }

            List<TrainingFirebase> trainingsList = Constants.Trainings.Where(x => (String.Compare(x.Date.Substring(0, 10), from) >= 0 && String.Compare(x.Date.Substring(0, 10), to) <= 0)).ToList();

            // Recounts only for members with StillInTheTeam == 1 whose Position passes
            // HelpFunctions.CheckIfPlayer.
            foreach (var player in Constants.TeamMembers.Values.Where(x => x.StillInTheTeam == 1 && HelpFunctions.CheckIfPlayer(x.Position)))
            {
                player.NumberOfPresentsTrainings = trainingsList.Where(x => x.Presents.Contains(player.ID)).Count();
                player.NumberOfAbsentsTrainings = trainingsList.Where(x => x.Absents.Contains(player.ID)).Count();
                // Undefined is whatever is neither present nor absent. For example, 10 trainings
                // with 6 presents and 3 absents leave 1 undefined.
                player.NumberOfUndefiniedsTrainings = trainingsList.Count - player.NumberOfPresentsTrainings - trainingsList.Where(x => x.Absents.Contains(player.ID)).Count();
            }

            //wykres - treningi to liczba obecności, punkty y to dzień i miesiąc 
            if (trainingsList.Count > 0)
            {
                List<ChartEntry> entryList = new List<ChartEntry>();

                int presents = 0;

                // Date strings sorted in descending order put the newest training first in the
                // chart. The present count is the number of '§' characters in Presents; strings of
                // length 2 or less count as 0, and trainings with 0 presents get no chart point.
                foreach (var training in trainingsList.OrderByDescending(x => x.Date).ToList())
                {
                    presents = 0;
                    if (training.Presents.Length > 2)
                    {
                        presents = training.Presents.Count(x => x == '§');
                    }
                    if (presents > 0)
                    {
                        
                        // The point label is the first six characters of DateString, and the point
                        // shows the present count as its value.
                        ChartEntry chartEntry = new ChartEntry((float)presents)
                        {
                            Label = training.DateString.Substring(0, 6),
                            ValueLabelColor = SkiaSharp.SKColor.Parse("#333333"),
                            Color = SkiaSharp.SKColor.Parse("#07212F"),
                            TextColor = SkiaSharp.SKColor.Parse("#333333"),
                            ValueLabel = presents.ToString()
                        };

                        entryList.Add(chartEntry);
                    }
                }

                // The graph is shown only if at least one training had presents.
                GraphView.IsVisible = entryList.Count > 0;

                // Width is based on every training in the range, including those skipped above, at
                // 52 per training on tablets and 30 otherwise.
                ChartView.WidthRequest = trainingsList.Count * (Device.Idiom == TargetIdiom.Tablet ? 52 : 30);

                ChartView.Chart = new LineChart
                {
                    Entries = entryList,
                    LineMode = LineMode.Straight,
                    LineSize = 8,
                    PointMode = PointMode.Circle,
                    PointSize = 18,
                    LabelTextSize = Device.Idiom == TargetIdiom.Tablet ? 42 : 30,
                    LabelColor = SkiaSharp.SKColor.Parse("#333333"),
                    Typeface = SkiaSharp.SKTypeface.FromFamilyName("Bold"),
                    EnableYFadeOutGradient = true,
                    ValueLabelOrientation = Orientation.Horizontal
                };
            }
            else
            {
                GraphView.IsVisible = false;
            }

            NumberOfTrainings.Text = "Liczba treningów: " + trainingsList.Count.ToString();

            // Resets the leaderboard to the Present ranking using the freshly recomputed counts.
            SetPresent();

        }
    }
}
