/*
 * Shows a list of activities read from the activity service, filtered by a tag that the tabs and
 * sub-tabs set. Each tap sets the tag string and calls LoadActivities, which clears the list and
 * tries read kinds in turn until one returns items. Scrolling to the last item appends one more
 * read. The page is its own binding source, so Activities feeds the list view. Loads and paging
 * share loadNumber and reading: a load waits for the last read to end, and a read that ends after
 * a newer load has started is dropped.
 */
using DalnoLia.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivitiesPage : ContentPage
    {
        /// <summary>
        /// The setter raises a property change so bindings follow a replaced collection; items
        /// added to the current collection are reported by the collection itself.
        /// </summary>
        public ObservableCollection<ActivityFirebase> Activities
        {
            get => _activities;
            set
            {
                _activities = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Empty means the All tab; other values are built from the tab and sub-tab, such as "Match
        /// Adding".
        /// </summary>
        private string tag = "";
        /// <summary>
        /// Paging gate: set once a load has finished and cleared while a page read is in flight, so
        /// one appearance of the last item starts only one read.
        /// </summary>
        private bool canLoad;

        private ObservableCollection<ActivityFirebase> _activities = new ObservableCollection<ActivityFirebase>();
        /// <summary>
        /// Makes only the first appearance load; returning to the page keeps the list as it was.
        /// </summary>
        private bool pageWasOpened;
        // Counts the loads started, so a load overtaken by a newer one (a quick second tap) drops
        // what it read.
        private int loadNumber;
        // The last read started, by a load or by paging. The activity service shares one result
        // list between its reads, so a load starts its read only once the one before has ended.
        private Task<List<ActivityFirebase>> reading = Task.FromResult(new List<ActivityFirebase>());

        public ActivitiesPage()
        {
            InitializeComponent();

            NavigationPage.SetHasBackButton(this, false);
            Activities.Clear();
            // The page is its own binding context, so the XAML binds to Activities.
            BindingContext = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!pageWasOpened)
            {
                pageWasOpened = true;
                if (Activities.Count == 0)
                {
                    LoadActivities();
                    User.SaveLastOpenedTime("lastTimeActivities");
                }
            }
        }

        private async void LoadActivities()
        {
            int thisLoad = ++loadNumber;
            Activities.Clear();
            // Tries read kinds 0 to 9 in order and stops at the first that yields items. For
            // example, if kinds 0 to 2 come back empty and kind 3 has items, four reads run. If
            // all ten are empty, the empty-state view is shown.
            for (int checkType = 0; checkType < 10; checkType++)
            {
                // Awaiting WhenAny instead of the task means a failed earlier read does not throw
                // here; the loop rechecks because paging may have started another read in the
                // meantime.
                while (!reading.IsCompleted)
                    await Task.WhenAny(reading);
                var activities = await (reading = Dependencies.FirestoreActivity.ReadActivities(checkType, tag));
                // A newer load has already cleared the list and now owns it, so this one leaves it
                // untouched.
                if (thisLoad != loadNumber)
                    return;
                foreach (var s in activities)
                {
                    try
                    {
                        Activities.Add(s);
                    }
                    catch
                    {
                        // ignored
                    }
                }

                if (Activities.Count > 0)
                    break;
            }

            ListV.IsVisible = Activities.Count != 0;
            LackOfTheActivities.IsVisible = Activities.Count == 0;
            canLoad = true;
        }

        private async void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            ListV.BackgroundColor = Color.White;
            try
            {
                // Only the last item's appearance triggers paging. With an empty list the index is
                // -1 and throws, and the catch below then re-enables paging.
                if (canLoad && e.Item == Activities[Activities.Count - 1])
                {
                    canLoad = false;
                    // The load number is read but not increased, so a tab tap during this read
                    // makes its results drop instead of landing in the new list.
                    int thisLoad = loadNumber;
                    // Paging always asks for read kind 1 with the current tag, whichever kind the
                    // load stopped at.
                    var activities = await (reading = Dependencies.FirestoreActivity.ReadActivities(1, tag));
                    if (thisLoad != loadNumber)
                        return;
                    foreach (var s in activities)
                    {
                        Activities.Add(s);
                    }

                    canLoad = true;
                }
            }
            catch
            {
                // A failed fetch frees paging again, so the next scroll to the end retries it.
                canLoad = true;
            }
        }

        private void All_Tapped(object sender, EventArgs e)
        {
            AllBoxView.Opacity = 1;
            AllLabel.FontFamily = "MainFontBold";

            MatchesBoxView.Opacity = 0;
            MatchesLabel.FontFamily = "MainFont";

            TrainingsBoxView.Opacity = 0;
            TrainingsLabel.FontFamily = "MainFont";

            // The sub-tabs apply only to matches and trainings.
            DetailedNavigation.IsVisible = false;
            tag = "";
            LoadActivities();
        }

        private void Matches_Tapped(object sender, EventArgs e)
        {
            AllBoxView.Opacity = 0;
            AllLabel.FontFamily = "MainFont";

            MatchesBoxView.Opacity = 1;
            MatchesLabel.FontFamily = "MainFontBold";

            TrainingsBoxView.Opacity = 0;
            TrainingsLabel.FontFamily = "MainFont";

            DetailedNavigation.IsVisible = true;
            // Resets the sub-tab selection to its All entry, which matches the tag set next.
            SetFontsFamily("MainFontBold", "MainFont", "MainFont", "MainFont");
            tag = "Match";
            LoadActivities();
        }

        private void Trainings_Tapped(object sender, EventArgs e)
        {
            AllBoxView.Opacity = 0;
            AllLabel.FontFamily = "MainFont";

            MatchesBoxView.Opacity = 0;
            MatchesLabel.FontFamily = "MainFont";

            TrainingsBoxView.Opacity = 1;
            TrainingsLabel.FontFamily = "MainFontBold";

            DetailedNavigation.IsVisible = true;
            SetFontsFamily("MainFontBold", "MainFont", "MainFont", "MainFont");
            tag = "Training";
            LoadActivities();
        }


        /// <summary>
        /// Bolds the chosen sub-tab label; the defaults leave any label not passed in regular.
        /// </summary>
        private void SetFontsFamily(string all = "MainFont", string addings = "MainFont", string presences = "MainFont",
            string messages = "MainFont")
        {
            AllDetailsLabel.FontFamily = all;
            AddingsLabel.FontFamily = addings;
            PresencesLabel.FontFamily = presences;
            MessagesLabel.FontFamily = messages;
        }

        private void AllDetailsLabel_Tapped(object sender, EventArgs e)
        {
            SetFontsFamily("MainFontBold", "MainFont", "MainFont", "MainFont");
            // A fully opaque Trainings underline marks the Trainings tab as chosen; any other
            // state is taken as Matches.
            if (TrainingsBoxView.Opacity == 1)
                tag = "Training";
            else
                tag = "Match";
            LoadActivities();
        }

        private void AddingsLabel_Tapped(object sender, EventArgs e)
        {
            SetFontsFamily("MainFont", "MainFontBold", "MainFont", "MainFont");
            if (TrainingsBoxView.Opacity == 1)
                tag = "Training Adding";
            else
                tag = "Match Adding";
            LoadActivities();
        }

        private void PresencesLabel_Tapped(object sender, EventArgs e)
        {
            SetFontsFamily("MainFont", "MainFont", "MainFontBold", "MainFont");
            // For example, Presences tapped under Trainings gives the tag "Training Presence".
            if (TrainingsBoxView.Opacity == 1)
                tag = "Training Presence";
            else
                tag = "Match Presence";
            LoadActivities();
        }

        private void MessagesLabel_Tapped(object sender, EventArgs e)
        {
            SetFontsFamily("MainFont", "MainFont", "MainFont", "MainFontBold");
            if (TrainingsBoxView.Opacity == 1)
                tag = "Training Message";
            else
                tag = "Match Message";
            LoadActivities();
        }

        private void Activity_Tapped(object sender, EventArgs e)
        {
        }
    }
}
