/*
 * Draws a month view of team matches into a 7-column grid: row 0 holds weekday headers and rows 1
 * to 6 hold 42 day cells, starting on Monday and padded with grey days from the neighbouring
 * months. setMonth rebuilds the whole grid from the static date each time the month changes,
 * whether through the arrows, the date picker or a "ReloadCalendarMatches" message. Each day whose
 * date matches an entry in Constants.TeamMatches gets a logo and a tap handler. The tap stores the
 * match in TeamMatch and slides SwipingWindow with the match date.
 */
using DalnoLia.Models;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPage : ContentPage
    {
        /// <summary>
        /// Static, so every CalendarPage instance shares the displayed month, and the reload
        /// message redraws from it.
        /// </summary>
        public static DateTime date;
        public ObservableCollection<string> Calendars { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// Colour of the day label being built: grey for days outside the month, black for
        /// weekdays, red for Saturday and Sunday.
        /// </summary>
        private string dataColor = "#aaaaaa";

        /// <summary>
        /// Grid cursor for the next day cell; checkColumnsAndRows advances it. Row starts at 1
        /// because row 0 holds the weekday headers.
        /// </summary>
        int column;
        int row = 1;

        public string currentDateString;
        public static DateTime dateFromPicker;
        public DateTime currentDatee;

        /// <summary>
        /// Set by a day's tap handler. The setter raises PropertyChanged so bindings on the sliding
        /// window refresh.
        /// </summary>
        private TeamMatchFirebase _teamMatch;
        public TeamMatchFirebase TeamMatch
        {
            get => _teamMatch;
            set
            {
                _teamMatch = value;
                OnPropertyChanged("TeamMatch");
            }
        }
        /// <summary>
        /// Opens MatchPage modally for the match passed as parameter. The transition is animated
        /// everywhere except Android.
        /// </summary>
        public Command OpenMatchDetailsCommand { get; set; }

        public CalendarPage()
        {
            InitializeComponent();

            OpenMatchDetailsCommand = new Command(async parametr => {
                await Navigation.PushModalAsync(new MatchPage((TeamMatchFirebase)parametr, false), !DalnoLia.App.isAndroid);
            });

            // Drops any earlier subscription on Application.Current before subscribing. Otherwise
            // building the page again would register a second handler, and one message would
            // redraw the grid more than once.
            try
            {
                MessagingCenter.Unsubscribe<object>(Application.Current, "ReloadCalendarMatches");
            }
            catch
            {

            }

            MessagingCenter.Subscribe<object>(Application.Current, "ReloadCalendarMatches", (e) => {
                setMonth(date);

            });

            SettingTheInitialMonth();

            BindingContext = this;
        }

        /// <summary>
        /// Picks the year from Constants.Season by calendar half. From July on it parses the first
        /// four characters; before July it parses the text from index 5. It then keeps today's
        /// month and day.
        /// </summary>
        void SettingTheInitialMonth()
        {
            var today = DateTime.Today;
            int year;
            if (today.Month >= 7)
            {
                year = int.Parse(Constants.Season.Substring(0, 4));
            }
            else
            {
                year = int.Parse(Constants.Season.Substring(5));
            }

            date = new DateTime(year, today.Month, today.Day);

            setMonth(date);
        }

        /// <summary>
        /// setMonth draws from its argument, so the static date is updated afterwards, only for
        /// later arrow clicks and reload messages.
        /// </summary>
        private void DatePickerDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            dateFromPicker = (sender as Xamarin.Forms.DatePicker).Date;
            setMonth(dateFromPicker);
            date = dateFromPicker;
        }

        void nextDate_Clicked(object sender, EventArgs e)
        {
            date = date.AddMonths(1);
            setMonth(date);
        }

        void previousDate_Clicked(object sender, EventArgs e)
        {
            date = date.AddMonths(-1);
            setMonth(date);
        }

        /// <summary>
        /// Clears and refills the grid, then hides the loading screen. The first loop adds the
        /// previous month's trailing days and the second fills the remaining cells up to 42,
        /// wrapping into the next month.
        /// </summary>
        private void setMonth(DateTime currentDate)
        {
            LoadingScreen.IsVisible = true;

            // Moves the match window down by its own height whenever the month is redrawn.
            SwipingWindow.TranslateTo(0, SwipingWindow.Height, 250, null);

            var help = currentDate;
            var pm = help.AddMonths(-1);

            MonthName.Text = currentDate.ToString("MMMM yyyy");

            var prevcountDay = DateTime.DaysInMonth(pm.Year, pm.Month);
            var countDay = DateTime.DaysInMonth(help.Year, help.Month);
            help = new DateTime(help.Year, help.Month, 1);

            // Number of leading cells from the previous month, using a Monday-first week.
            int firstDay = 0;
            // Sequential AutomationId shared by both loops, so the cells are numbered 1 to 42 in
            // grid order.
            var idButton = 1;

            calendar.Children.Clear();


            row = 1;
            column = 0;

            addNamesOfTheWeeks();
            
            DateTime helpDate = new DateTime(help.Year, help.Month, 1);

            switch (help.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    firstDay = 0;
                    break;
                case DayOfWeek.Tuesday:
                    firstDay = 1;
                    break;
                case DayOfWeek.Wednesday:
                    firstDay = 2;
                    break;
                case DayOfWeek.Thursday:
                    firstDay = 3;
                    break;
                case DayOfWeek.Friday:
                    firstDay = 4;
                    break;
                case DayOfWeek.Saturday:
                    firstDay = 5;
                    break;
                case DayOfWeek.Sunday:
                    firstDay = 6;
                    break;
            }

            // First day of the previous month to show: its length + 1 - firstDay. Example: the
            // previous month has 31 days and this month starts on Wednesday (firstDay 2), so
            // 31+1-2 = 30 and the leading cells show 30 and 31.
            prevcountDay++;
            prevcountDay -= firstDay;
            dataColor = "#aaaaaa";

            helpDate = help.AddMonths(-1);

            try
            {
                // When firstDay is 0, prevcountDay is one past the month's end, so this
                // constructor throws. The outer catch then skips a loop that would add no cells
                // anyway.
                helpDate = new DateTime(helpDate.Year, helpDate.Month, prevcountDay);
                for (var a = 0; a < firstDay; a++)
                {
                    var stack = new StackLayout() { AutomationId= idButton.ToString() };
                    var dayLabel = new Label() { HorizontalTextAlignment = TextAlignment.Center, Text = prevcountDay.ToString(), TextColor = Color.FromHex(dataColor), FontFamily = "MainFont" };
                    idButton++;
                    prevcountDay++;
                    stack.Children.Add(dayLabel);
                    
                    try
                    {
                        // Matches compare the first ten characters of their Date text with the
                        // cell date in "yyyy.MM.dd" form. Only the first match for a day is used.
                        var teamMatch = Constants.TeamMatches.FirstOrDefault(x => x.Date.Substring(0, 10) == helpDate.ToString("yyyy.MM.dd"));

                        if (teamMatch != null)
                        {
                            // prevcountDay was already incremented for the next cell above, so
                            // subtracting 1 gives this cell's day.
                            var datee = new DateTime(helpDate.Year, helpDate.Month, prevcountDay - 1);

                            var cliclTeam = new TapGestureRecognizer();
                            cliclTeam.Tapped += (s, e) =>
                            {
                                currentDateString = datee.ToString("yyyy.MM.dd");
                                currentDatee = datee;

                                TeamMatch = teamMatch;

                                swipe_window(teamMatch.DateDateTime.ToString("dd MMMM yyyy"));
                            };
                            stack.GestureRecognizers.Add(cliclTeam);

                            Image image = new Image
                            {
                                HeightRequest = Device.Idiom == TargetIdiom.Tablet ? 52 : 30,
                                WidthRequest = Device.Idiom == TargetIdiom.Tablet ? 52 : 30,
                                Source = teamMatch.Host== "Maratończyk Brzeźno" ? teamMatch.GuestLogo : teamMatch.HostLogo,
                                Opacity=0.4
                            };
                            
                            stack.Children.Add(image);
                        }
                    }
                    catch
                    {

                    }

                    // helpDate must advance even for cells without a match, so it stays in step
                    // with the cell being drawn.
                    helpDate = helpDate.AddDays(1);

                    calendar.Children.Add(stack, column, row);
                    checkColumnsAndRows();
                }
            }
            catch
            {

            }


            helpDate = new DateTime(help.Year, help.Month, 1);

            int secondDay = 1;
            dataColor = "#000000";
            bool isAnotherMonth = false;
            // Fills the remaining 42 - firstDay cells. When secondDay passes countDay, the days
            // restart at 1 in grey and mark the next month.
            for (var b = firstDay; b < 42; b++)
            {
                if (countDay < secondDay)
                {
                    secondDay = 1;
                    dataColor = "#aaaaaa";
                    isAnotherMonth = true;
                }
                else if (isAnotherMonth == false)
                {
                    // Column is read before checkColumnsAndRows advances it, so columns 5 and 6
                    // are Saturday and Sunday. Weekend red applies only to the current month's
                    // days.
                    if (column == 6 || column == 5)
                    {
                        dataColor = "#ff0000";
                    }
                    else
                    {
                        dataColor = "#000000";
                    }
                }

                var stack = new StackLayout() { AutomationId = idButton.ToString() };
                var dayLabel = new Label() { HorizontalTextAlignment = TextAlignment.Center, Text = secondDay.ToString(), TextColor = Color.FromHex(dataColor), FontFamily = "MainFont" };

                stack.Children.Add(dayLabel);

                try
                {
                    var teamMatch = Constants.TeamMatches.FirstOrDefault(x => x.Date.Substring(0, 10) == helpDate.ToString("yyyy.MM.dd"));

                    if (teamMatch != null)
                    {
                        // helpDate keeps moving day by day into the next month, so for wrapped
                        // cells its year and month already belong to that month and fit the
                        // restarted secondDay.
                        var datee = new DateTime(helpDate.Year, helpDate.Month, secondDay);

                        var cliclTeam = new TapGestureRecognizer();
                        cliclTeam.Tapped += (s, e) =>
                        {
                            currentDateString = datee.ToString("yyyy.MM.dd");
                            currentDatee = datee;

                            TeamMatch = teamMatch;

                            swipe_window(teamMatch.DateDateTime.ToString("dd MMMM yyyy"));
                        };
                        stack.GestureRecognizers.Add(cliclTeam);

                        // The button is disabled, so taps go to the stack's gesture recognizer
                        // rather than the button.
                        var imageBtn = new ImageButton
                        {
                            IsEnabled=false,
                            BackgroundColor=Color.Transparent,
                            HeightRequest = Device.Idiom == TargetIdiom.Tablet ? 52 : 30,
                            WidthRequest = Device.Idiom == TargetIdiom.Tablet ? 52 : 30,
                            Source = teamMatch.Host == "Maratończyk Brzeźno" ? teamMatch.GuestLogo : teamMatch.HostLogo,
                            
                        };
                        // Matches in the following month are shown faded, like those in the
                        // leading cells.
                        if (isAnotherMonth)
                        {
                            imageBtn.Opacity = 0.4;
                        }
                        stack.Children.Add(imageBtn);
                    }
                }
                catch
                {

                }

                idButton++;
                calendar.Children.Add(stack, column, row);
                checkColumnsAndRows();

                secondDay++;

                helpDate = helpDate.AddDays(1);
            }

            LoadingScreen.IsVisible = false;
        }

        /// <summary>
        /// Fills row 0 with the seven Polish weekday abbreviations, Monday first, matching the
        /// firstDay offsets.
        /// </summary>
        private void addNamesOfTheWeeks()
        {
            var namesOfTheWeeks = new string[] { "Pon", "Wto", "Śro", "Czw", "Pią", "Sob", "Nie" };

            for (int i = 0; i < 7; i++)
            {
                Label label = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontFamily = "MainFontBold",
                    BackgroundColor = Color.FromHex("#093A4E"),
                    Padding = new Thickness(0, 0, 0, 10),
                    TextColor = Color.White,
                    Text = namesOfTheWeeks[i],
                    Margin = new Thickness(0, 0, 0, 20),
                };
                calendar.Children.Add(label, i, 0);
            }
        }

        /// <summary>
        /// Moves one cell right and wraps to column 0 of the next row after Sunday. Six rows of
        /// seven cells use exactly the 42 cells.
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
        /// Shows the window with the chosen date text, then animates it to its requested height
        /// plus 2 over 250 ms.
        /// </summary>
        private async void swipe_window(string dateName)
        {
            SwipingWindow.IsVisible = true;
            DateInTheSwipingWindow.Text = dateName;
            await SwipingWindow.TranslateTo(0, SwipingWindow.HeightRequest + 2, 250, null);
        }

        /// <summary>
        /// Uses the same translation as setMonth, moving the window down by its current height.
        /// </summary>
        void closeSwipingWindow_Clicked(object sender, EventArgs e)
        {
            SwipingWindow.TranslateTo(0, SwipingWindow.Height, 250, null);
        }
    }
}
