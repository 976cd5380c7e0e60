/*
 * Shows the team members as a list sorted by first name, with a season label, a search box that
 * filters the list, and ways to open a member or add a new one. The page binds to itself, so
 * replacing Members raises a change notice that makes the list refresh. Each rebuild first sets a
 * shared letter value on an alphabet grouping converter.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalnoLia.Models;
using System.Collections.ObjectModel;
using System.Linq;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdminPage : ContentPage
    {
        ObservableCollection<PlayerFirebase> _members = new ObservableCollection<PlayerFirebase>();
        public ObservableCollection<PlayerFirebase> Members
        {
            set
            {
                _members = value;
                OnPropertyChanged("Members");
            }
            get
            {
                return _members;
            }
        }

        public Command OpenDeatiledPageCommand { get; set; }
        public Command BackCommand { get; set; }

        public AdminPage()
        {
            InitializeComponent();
            // The command parameter is cast to PlayerFirebase, so any other type opens the page
            // with null. The transition is animated only when not on Android.
            OpenDeatiledPageCommand = new Command(async (parametr) => await Navigation.PushAsync(new AdminPlayerPage(parametr as PlayerFirebase, true), !App.isAndroid));

            // Underscores in the season string become slashes, so "2019_2020" is shown as
            // "2019/2020".
            TitleSeason.Text = "Sezon: " + Constants.Season.Replace('_', '/');


            BackCommand = new Command(() =>
            {
                Navigation.PopAsync(!App.isAndroid);

            });
            BindingContext = this;
        }

        protected override void OnAppearing()
        {
            // Reset before rebuilding the list so the converter starts grouping from the first
            // entry.
            Converters.PositionGroupVisibilityConverterAlphabet.previousLetter = ' ';

            Members = new ObservableCollection<PlayerFirebase>(Constants.TeamMembers.Values.OrderBy(x => x.Name1));
            // If the box held text, clearing it raises TextChanged, which rebuilds the full list
            // again.
            Search.Text = "";
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (string.IsNullOrWhiteSpace(Search.Text))
            {
                Converters.PositionGroupVisibilityConverterAlphabet.previousLetter = ' ';
                Members = new ObservableCollection<PlayerFirebase>(Constants.TeamMembers.Values.OrderBy(x => x.Name1));
                return;
            }
            // Filtered results use a different converter value than the unfiltered list does.
            Converters.PositionGroupVisibilityConverterAlphabet.previousLetter = '§';
            // A member matches when either name starts with the typed text, ignoring case. For
            // example, "ko" matches a Name2 of "Kowal".
            Members = new ObservableCollection<PlayerFirebase>(Constants.TeamMembers.Values.Where(x => x.Name1.ToLower().StartsWith(Search.Text.ToLower()) || x.Name2.ToLower().StartsWith(Search.Text.ToLower())).OrderBy(x => x.Name1));
        }

        private async void AddButton_Clicked(object sender, EventArgs e)
        {
            // A null player opens the page for a new member, with no animation.
            await Navigation.PushAsync(new AdminPlayerPage(null, true), false);
        }
    }
}
