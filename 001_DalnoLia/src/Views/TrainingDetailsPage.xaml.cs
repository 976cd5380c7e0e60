/*
 * Runs a page that creates a new training or shows and edits an existing one, depending on whether
 * the constructor receives a training. For an existing training it fills the form and splits the
 * stored '§'-separated id strings into present, absent and undecided player collections. For a new
 * one, each team member still in the team who passes HelpFunctions.CheckIfPlayer starts as
 * undecided. Tapping a player runs ChangePresenceCommand, which opens a presence window styled
 * from that player's current status. The edit button's image source doubles as the edit/save mode,
 * and savedChanges decides whether leaving the page prompts to save or add.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DalnoLia.Dependencies;
using DalnoLia.Helpers;
using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microcharts;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Microsoft.AppCenter.Analytics;
using Firebase.Database.Streaming;
using System.Reactive.Linq;
using System.Reactive;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingDetailsPage : ContentPage
    {
        /// <summary>
        /// The setters raise PropertyChanged so bindings refresh when a whole collection is
        /// replaced, as SetNewTraining does for UndefiniedPlayers, not only when items are added.
        /// </summary>
        public ObservableCollection<PlayerFirebase> PresentPlayers { get => _presentPlayers; set { _presentPlayers = value; OnPropertyChanged("PresentPlayers"); } }
        public ObservableCollection<PlayerFirebase> UndefiniedPlayers { get => _undefiniedPlayers; set { _undefiniedPlayers = value; OnPropertyChanged("UndefiniedPlayers"); } }
        public ObservableCollection<PlayerFirebase> AbsentPlayers { get => _absentPlayers; set { _absentPlayers = value; OnPropertyChanged("AbsentPlayers"); } }
        public Command ChangePresenceCommand { get; set; }
        public Command SendMessageCommand { get; set; }
        private ObservableCollection<PlayerFirebase> _presentPlayers { get; set; } = new ObservableCollection<PlayerFirebase>();
        private ObservableCollection<PlayerFirebase> _undefiniedPlayers { get; set; } = new ObservableCollection<PlayerFirebase>();
        private ObservableCollection<PlayerFirebase> _absentPlayers { get; set; } = new ObservableCollection<PlayerFirebase>();
        PlayerFirebase SelectedPlayer;
        TrainingFirebase trainingFirebase;
        /// <summary>
        /// Starts true and is cleared by LoadTrainingData. ChangePresenceCommand reads it to show
        /// the notifications button only for an existing training, and LeavePage reads it to offer
        /// adding the training.
        /// </summary>
        bool adding = true;
        bool editing;
        bool expanded = true;
        bool loadedMessages;
        /// <summary>
        /// Set after deleting so the prompt in LeavePage, which runs when the page disappears, is
        /// skipped.
        /// </summary>
        bool savedChanges;
        string trainingTime;
        string previousDay = "";
        string newDay;

        public TrainingDetailsPage(TrainingFirebase training)
        {
            InitializeComponent();
            // Each presence list has its own row: a present player can be marked absent, an
            // absent one present, and an undecided one either.
            BindableLayout.SetItemTemplate(ListOfPresentPlayers, new DataTemplate(CreatePresenceItemView));
            BindableLayout.SetItemTemplate(ListOfUndefiniedPlayers, CreatePresenceItemTemplate());
            BindableLayout.SetItemTemplate(ListOfAbsentPlayers, CreateAbsentPresenceItemTemplate());
            // The defaults use the same "dd MMMM" label format as DatePicker_DateSelected.
            // LoadTrainingData overwrites both for an existing training.
            TrainingDate.Date = DateTime.Today; DateLabel.Text = DateTime.Today.ToString("dd MMMM");
            Commands();
            trainingFirebase = training;
            // A null training means adding mode. Both setup methods are async void, so any part
            // after their first await may finish after BindingContext is set below.
            if (training != null) { LoadTrainingData(); } else { SetNewTraining(); }
            BindingContext = this;
        }

        /// <summary>
        /// Metoda określa zachowanie opcji, którymi dowodzi admin. Działają one następująco:
        /// ChangePresenceCommand - opcje gdzie zmieniana jest obecność zawodnika na treningu
        /// </summary>
        private void Commands()
        {
            SendMessageCommand = new Command(async () => await ExecuteSendMessage());
            ChangePresenceCommand = new Command(parametr =>
            {
                // The chosen player is kept in a field because the presence window's later actions
                // work on it.
                SelectedPlayer = parametr as PlayerFirebase;
                // For the current user's own entry the notifications button is hidden. For other
                // players it appears only when viewing an existing training, since adding is then
                // false.
                if (SelectedPlayer.ID == User.ID) { PresenceInWindowText.Text = "Zmiana obecności"; NotificationsButton.IsVisible = false; YourPresenceText.IsVisible = true; }
                else { PresenceInWindowText.Text = "Obecność zawodnika"; NotificationsButton.IsVisible = !adding; YourPresenceText.IsVisible = false; }
                ChangeThePresenceWindow.IsVisible = true;
                ChangeThePresenceImage.Image = SelectedPlayer.Image;
                ChangeThePresenceName.Text = SelectedPlayer.Name;
                // Status is found with a substring test on the '§'-joined id strings.
                // SetNewTraining initialises both strings to "" so this never runs on null for a
                // new training.
                if (trainingFirebase.Presents.Contains(SelectedPlayer.ID)) { PresentAdminEdited(); }
                else if (trainingFirebase.Absents.Contains(SelectedPlayer.ID)) { AbsentAdminEdited(); }
                else
                {
                    // Neither present nor absent: both choices get the same neutral white bold
                    // text on the same frame colour, so neither looks selected.
                    SetFontsColorsAdminEdited("#ffffff", "#ffffff");
                    SetFontsFamilyAdminEdited("MainFontBold", "MainFontBold");
                    SetFramesColorsAdminEdited("#093A4E", "#093A4E");
                };
            });
        }

        /// <summary>
        /// Metoda jest wywołana przy dodawaniu nowego treningu
        /// </summary>
        private async void SetNewTraining()
        {
            adding = true;
            // The cached training list is loaded only when it is empty, so later page openings
            // reuse it.
            if (Constants.Trainings.Count == 0) await FirestoreTraining.ReadAllTrainings();
            trainingFirebase = new TrainingFirebase() { Presents = "", Absents = "" };
            SwitchToAddingPage();
            // Replacing the collection through the property raises the change notification. The
            // next line also binds the new instance directly to the layout, because the item
            // source set earlier pointed to the old one.
            UndefiniedPlayers = new ObservableCollection<PlayerFirebase>(Constants.TeamMembers.Values.Where(x => x.StillInTheTeam == 1 && HelpFunctions.CheckIfPlayer(x.Position)));
            BindableLayout.SetItemsSource(ListOfUndefiniedPlayers, UndefiniedPlayers);
            AbsentLabel.FontFamily = PresentLabel.FontFamily = "MainFont"; UndefiniedLabel.FontFamily = "MainFontBold";
            ListOfUndefiniedPlayers.IsVisible = true;
            // In adding mode only the undecided list stays visible; the messaging views and the
            // other two lists are hidden.
            ListMessagesSwitcher.IsVisible = PrecenceListSwitcher.IsVisible = MessagesSwitcher.IsVisible = ExpandButton.IsVisible = MessageBox.IsVisible = TheMessagesView.IsVisible = ThePresencesView.IsVisible = ListOfAbsentPlayers.IsVisible = ListOfPresentPlayers.IsVisible = false;
        }

        /// <summary>
        /// Metoda jest wywołana przy ładowaniu strony i wczytuje wszystkie potrzebne dane treningu na stronę
        /// </summary>
        private async void LoadTrainingData()
        {
            adding = false;
            AddTrainingButton.IsVisible = false;
            if (Constants.Trainings.Count == 0) await FirestoreTraining.ReadAllTrainings();
            // The description block is hidden when there is nothing to show to players. The edit
            // field below falls back to a placeholder text instead.
            if (string.IsNullOrWhiteSpace(trainingFirebase.Description)) DescriptionLayout.IsVisible = false;
            TrainingTitleLabel.Text = trainingFirebase.Title;
            TrainingTitle.Text = trainingFirebase.Title;
            // The stored date must match "yyyy.MM.dd HH:mm" exactly in the invariant culture,
            // otherwise ParseExact throws.
            TrainingDate.Date = DateTime.ParseExact(trainingFirebase.Date, "yyyy.MM.dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
            DateLabel.Text = trainingFirebase.DateString;
            TrainingTime.Time = TimeSpan.Parse(trainingFirebase.TimeString);
            TimeLabel.Text = trainingFirebase.TimeString;
            // Reformats the same stored value to "dd.MM, HH:mm", keeping only day, month and time.
            trainingTime = DateTime.ParseExact(trainingFirebase.Date, "yyyy.MM.dd HH:mm", System.Globalization.CultureInfo.InvariantCulture).ToString("dd.MM, HH:mm");
            TrainingPlace.Text = trainingFirebase.Location;
            TrainingPlaceForPlayers.Text = trainingFirebase.Location;
            TrainingDescription.Text = trainingFirebase.Description == "" ? "(opcjonalne)" : trainingFirebase.Description;
            TrainingDescriptionForPlayers.Text = trainingFirebase.Description;
            HashSet<string> hashset = new HashSet<string>();
            // Splitting "§a1§b2" gives "", "a1" and "b2". The length filter drops the empty
            // pieces. Any id whose lookup throws is skipped silently and never reaches the
            // hashset, so it is neither listed nor counted as decided.
            foreach (string x in trainingFirebase.Presents.Split('§').ToList().Where(x => x.Length > 1)) { try { PresentPlayers.Add(Constants.TeamMembers[x]); hashset.Add(x); } catch { } };
            foreach (string x in trainingFirebase.Absents.Split('§').ToList().Where(x => x.Length > 1)) { try { AbsentPlayers.Add(Constants.TeamMembers[x]); hashset.Add(x); } catch { } };
            // Every active player whose id did not land in the present or absent list becomes
            // undecided. The hashset keeps each check constant-time.
            foreach (PlayerFirebase player in Constants.TeamMembers.Values.Where(x => x.StillInTheTeam == 1 && HelpFunctions.CheckIfPlayer(x.Position)))
            {
                if (!hashset.Contains(player.ID)) { UndefiniedPlayers.Add(player); }
            }
            SetNoPlayersAnimation();
            EditTraining.IsVisible = User.IsAdmin;
        }

        /// <summary>
        /// Event wykonywany jest za każdym razem, kiedy zmienia się data w widoku - co konwertuje ją na czytelniejszą wartości
        /// </summary>
        private void DatePicker_DateSelected(object sender, DateChangedEventArgs e) => DateLabel.Text = ((DatePicker)sender).Date.ToString("dd MMMM");

        private void Present_Tapped(object sender, EventArgs e) => ReloadPresents();

        private void Undefinied_Tapped(object sender, EventArgs e) => ReloadUndefinied();

        private void Absent_Tapped(object sender, EventArgs e) => ReloadAbsent();

        /// <summary>
        /// Funckja określa zachowanie przycisku, za pomocą którego rozwija się treść informacyjna o treningu
        /// </summary>
        private void ExpandTraining_Clicked(object sender, EventArgs e)
        {
            // The button is rotated 180 degrees while the info is collapsed and back to 0 when it
            // is expanded again.
            if (expanded) ExpandButton.RotateTo(180); else ExpandButton.RotateTo(0);
            TrainingInfo.IsVisible = !expanded;
            expanded = !expanded;
        }

        /// <summary>
        /// Funkcja określa zachowanie przycisku edytowania, który po kliknięciu konwertuje wyświetlane dane na dane możliwe do edytowania
        /// </summary>
        private async void EditTraining_Clicked(object sender, EventArgs e)
        {
            // SwitchToEditedPage swaps the image to "saveButton.png", so the first tap enters edit
            // mode and the next tap saves.
            if (EditTraining.Source.ToString().Contains("editButton")) SwitchToEditedPage();
            else await SaveTraining(true);
        }

        /// <summary>
        /// Funcja aktywuje się po wcisnięciu przycisku deleteTraining. Usuwa on trening z bazy danych
        /// </summary>
        private async void DeleteTheTraining_Clicked(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert("Uwaga", "Czy na pewno chcesz ununąć ten trening?", "Tak", "Nie");
            if (answer)
            {
                // The order matters: the training is removed from the store and from the players
                // first. Then it leaves the local cache, and the reload messages let other pages
                // refresh before this page closes.
                await FirestoreTraining.Delete(trainingFirebase.ID);
                RemoveTrainingFromPlayers();
                await DisplayAlert("Sukces", "Trening został usunięty", "Ok");
                try { Constants.Trainings.RemoveWhere(x => x.ID == trainingFirebase.ID); } catch { }
                try { MessagingCenter.Send<object>(Xamarin.Forms.Application.Current, $"ReloadTrainings"); MessagingCenter.Send<object>(Xamarin.Forms.Application.Current, $"ReloadCalendar"); } catch { }
                savedChanges = true;
                // The pop is animated everywhere except Android.
                await Navigation.PopAsync(!App.isAndroid);
            }
        }

        /// <summary>
        /// Przy opuszczaniu strony pyta, czy zapisać niezapisane zmiany
        /// </summary>
        protected override void OnDisappearing()
        {
            // The prompt is posted to the main thread, so it appears after the page has already
            // started disappearing rather than blocking the navigation.
            Device.BeginInvokeOnMainThread(async () => await LeavePage());
            base.OnDisappearing();
        }

        private async Task LeavePage() {
            // The else belongs to the inner if. The "add this training" question is asked only
            // when the page is not in edit mode and is in adding mode.
            if (!savedChanges)
                if (EditTraining.Source.ToString().Contains("saveButton")) { if (await DisplayAlert("Uwaga", "Czy chcesz zapisać zmiany?", "Tak", "Nie")) await SaveTraining(false); }
                else if (adding) { if (await DisplayAlert("Uwaga", "Czy chcesz dodać ten trening?", "Tak", "Nie")) await SaveTraining(false); }
        }

        /// <summary>
        /// Funkcja określa, co się powinno stać, gdy wartosć w TrainingTime picker zmienia się. Wtedy w polu tekstowym także wczytywana jest zmieniona wartość
        /// </summary>
        private void TrainingTime_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            TimeLabel.Text = TrainingTime.Time.ToString();
            // TimeSpan.ToString gives "hh:mm:ss", so cutting to 5 characters turns 18:30:00 into
            // "18:30".
            TimeLabel.Text = TimeLabel.Text.Substring(0, 5);
        }

        private void ExitChangeThePresenceWindow_Tapped(object sender, EventArgs e) => ChangeThePresenceWindow.IsVisible = false;

        private async void AddTheTraining_Clicked(object sender, EventArgs e) => await SaveTraining(true);

        /// <summary>
        /// Funkcja, która określa, co widzi użytkownik, gdy edytuje dane treningu
        /// </summary>
        private void SwitchToEditedPage()
        {
            // Edit mode shows the input controls and the delete button, and hides the read-only
            // labels and the presence and message views.
            editing = true;
            ActionText.Text = "Edytowanie treningu";
            EditTraining.Source = "saveButton.png";
            TrainingDate.IsVisible = DeleteTraining.IsVisible = TrainingDescription.IsVisible = DescriptionLayout.IsVisible = TrainingTitle.IsVisible = TrainingTime.IsVisible = TrainingPlace.IsVisible = true;
            ListMessagesSwitcher.IsVisible = TrainingTitleLabel.IsVisible = TrainingDescriptionForPlayers.IsVisible = TrainingPlaceForPlayers.IsVisible = ExpandButton.IsVisible = MessageBox.IsVisible = TheMessagesView.IsVisible = ThePresencesView.IsVisible = MessagesSwitcher.IsVisible = PrecenceListSwitcher.IsVisible = false;
        }

        /// <summary>
        /// Funkcja, która określa, co widzi użytkownik, gdy tworzy nowy trening
        /// </summary>
        private void SwitchToAddingPage()
        {
            ActionText.Text = "Dodawanie treningu";
            // Adding mode shows the same inputs as edit mode, plus the add button, and hides the
            // read-only title, place and description labels.
            AddTrainingButton.IsVisible = DescriptionLayout.IsVisible = TrainingDate.IsVisible = TrainingTitle.IsVisible = TrainingTime.IsVisible = TrainingPlace.IsVisible = TrainingDescription.IsVisible = true;
            TrainingTitleLabel.IsVisible = false;
            TrainingDescriptionForPlayers.IsVisible = TrainingPlaceForPlayers.IsVisible = false;
        }
    }
}
