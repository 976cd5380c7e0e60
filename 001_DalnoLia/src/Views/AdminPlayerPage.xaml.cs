/*
 * Shows a profile form that either edits an existing team member, edits the signed-in fan's or
 * player's own account, or creates a new team member, depending on what the constructor receives.
 * Save clicks and leaving the page both go to SaveSelfChanges when selfChanges is set and to
 * SaveChanges otherwise. Those methods send the record through FirestoreFan or FirestorePlayer,
 * update Constants.TeamMembers where they write one, and broadcast "ReloadTeamView" so other views
 * refresh. Roles appear in Polish on screen and are stored in English, with SetPositionText
 * converting in both directions. The savedChanges flag stops the unsaved-changes prompt once a
 * save or delete has gone through.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Linq;
using DalnoLia.Dependencies;
using DalnoLia.Models;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using Plugin.Media.Abstractions;
using DalnoLia.Helpers;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AdminPlayerPage : ContentPage
	{
        /// <summary>
        /// The member being edited. It stays null in own-account mode, and in add mode LoadToAdd
        /// replaces it with a fresh record.
        /// </summary>
        public PlayerFirebase playerFirebase;
        /// <summary>
        /// Holds the value returned by uploading a newly picked photo. While it is empty or
        /// whitespace, both save paths keep the image already stored.
        /// </summary>
        private string profileImage = "";
        /// <summary>
        /// Polish labels for the picker. Each must match a case in SetPositionText(true), or it is
        /// stored as "Staff".
        /// </summary>
        public List<string> Roles = new List<string>() { "Bramkarz", "Obrońca", "Pomocnik", "Napastnik", "Brak pozycji", "Trener", "Kierownictwo" };
        /// <summary>
        /// Set after a successful save or delete, so OnDisappearing no longer asks whether to save.
        /// </summary>
        bool savedChanges;
        /// <summary>
        /// True only after LoadAsUser, and routes every save to SaveSelfChanges instead of
        /// SaveChanges.
        /// </summary>
        bool selfChanges;

        /// <summary>
        /// Mode selection: a non-null record always opens admin editing, whatever admin says. A
        /// null record opens the own account when admin is false, and a blank new member when admin
        /// is true.
        /// </summary>
        public AdminPlayerPage(PlayerFirebase playerFirebase = null, bool admin = true)
		{
			InitializeComponent();

            this.playerFirebase = playerFirebase;

            if (playerFirebase != null)
            {
                LoadAsAdmin();
            }
            else
            {
                if (!admin)
                {
                   LoadAsUser();
                }
                else
                {
                    LoadToAdd();
                }
            }

            // "Rodzic" is appended only after the load methods run, but before the list is bound
            // to the picker.
            if (Constants.Academy != "")
            {
                Roles.Add("Rodzic");
            }
            PositionPicker.ItemsSource = Roles;
            // Upper-cases the season key and turns its underscores into slashes for display.
            SeasonTitle.Text = "Sezon: " + Constants.Season.ToUpper().Replace('_','/');

            // Older-season handling applies only when the selected season is not the latest one,
            // the page is not a fan account, and the page was opened in admin mode.
            if ((Constants.Season != Constants.TheLatestSeason && TitleText.Text != "Konto Kibica") && admin)
            {      
                LoadPlayerFromDifferentSeason();
            }
        }

        /// <summary>
        /// For a past season, hides the credential, phone, admin and still-in-team fields. The
        /// delete button is offered only when the record has no activity at all: every training and
        /// match set is empty and every counter is zero.
        /// </summary>
        private void LoadPlayerFromDifferentSeason()
        {
           
            PasswordLayout.IsVisible = PhoneLayout.IsVisible = EmailLayout.IsVisible = IsAdminLayout.IsVisible = StillInTheTeamView.IsVisible = false;

            if (playerFirebase.AbsentTrainingsSet.Count == 0 && playerFirebase.MatchesSet.Count == 0 && playerFirebase.PresentTrainingsSet.Count == 0 &&
                playerFirebase.UndefiniedTrainingsSet.Count == 0 && playerFirebase.NumberOfMatchesInSquad == 0 && playerFirebase.NumberOfGoals == 0 &&
                playerFirebase.NumberOfMinutes == 0 && playerFirebase.NumberOfRedCards == 0 && playerFirebase.NumberOfYellowCards == 0 && playerFirebase.NumberOfAssists == 0 &&
                playerFirebase.NumberOfAbsentsTrainings == 0 && playerFirebase.NumberOfPresentsTrainings == 0 && playerFirebase.NumberOfUndefiniedsTrainings == 0)
            {
                DeleteFromTheSeason.Text = "Usuń z sezonu: " + Constants.Season.Replace('_','/');
                DeleteFromTheSeason.IsVisible = true;
            }
        }

        /// <summary>
        /// Fills the form from playerFirebase. The number field is shown only for positions that
        /// HelpFunctions.CheckIfPlayer accepts. IsAdmin and StillInTheTeam are stored as 1/0 and
        /// become switch states here.
        /// </summary>
        private void LoadAsAdmin()
        {
            // SaveChanges checks this image name: any source without "addButton" leads to an
            // update rather than an insert.
            SaveButton.Source = "saveButton.png";
            if (!HelpFunctions.CheckIfPlayer(playerFirebase.Position))
            {
                NumberView.IsVisible = false;
            }
            else
            {
                PlayerNumber.Text = playerFirebase.Number;
                NumberView.IsVisible = true;
            }

            PositionName.TextColor = Color.FromHex("#333333");
            ProfileImage.Image = playerFirebase.Image;
            PlayerNumber.Text = playerFirebase.Number;
            PlayerName.Text = playerFirebase.Name;
            Email.Text = playerFirebase.Email;
            PlayerPhoneNumber.Text = playerFirebase.PhoneNumber;
            Password.Text = playerFirebase.Password;
            AdminBox.IsToggled = playerFirebase.IsAdmin == 1 ? true : false;
            StillInTheTeam.IsToggled = playerFirebase.StillInTheTeam == 1 ? true : false;
            // Turns the stored English position into its Polish label.
            PositionName.Text = SetPositionText(false);
        }

        /// <summary>
        /// Sets up own-account editing. A fan gets the fan title, while a player's title depends on
        /// the stored position, and admins get a suffix. Only players see the notification switches
        /// and phone; their name field and image button are hidden.
        /// </summary>
        private void LoadAsUser()
        {
            selfChanges = true;
            if (User.fanFirebase != null)
            {
                TitleText.Text = "Konto Kibica";
                SeasonTitle.IsVisible = false;
            }
            else
            {
                switch (User.playerFirebase.Position)
                {
                    case "Coach":
                        TitleText.Text = "Konto Trenera";
                        break;
                    case "Staff":
                        TitleText.Text = "Konto Kierownictwa Zespołu";
                        break;
                    default:
                        TitleText.Text = "Konto Zawodnika";
                        break;
                }
            }

            if (User.IsAdmin)
            {
                TitleText.Text += " / Admina";
            }

            if (User.playerFirebase != null)
            {
                PlayerName.IsVisible = PlayerNameLabel.IsVisible = ChangeImageButton.IsVisible = false;
                PlayerPhoneNumber.Text = User.playerFirebase.PhoneNumber;
                Notifications.IsVisible = true;
                // The "Matches" key acts as the marker for all five preferences. When it is
                // missing, all five are stored as true and saved without awaiting, and the
                // switches keep their initial state.
                if (!(App.Current.Properties.ContainsKey(Constants.Academy + "Matches")))
                {
                    List<string> notificationNames = new List<string>() { "Matches", "Trainings", "Posts", "Messages", "Presences" };
                    foreach (var item in notificationNames)
                    {
                        App.Current.Properties[Constants.Academy + item] = true;
                    }
                    App.Current.SavePropertiesAsync();
                }
                else
                {
                    // Each switch is read back from App properties under the academy prefix plus
                    // the topic name, so each academy keeps its own settings.
                    Matches.IsToggled = (bool)App.Current.Properties[Constants.Academy + "Matches"];
                    Trainings.IsToggled = (bool)App.Current.Properties[Constants.Academy + "Trainings"];
                    Posts.IsToggled = (bool)App.Current.Properties[Constants.Academy + "Posts"];
                    Messages.IsToggled = (bool)App.Current.Properties[Constants.Academy + "Messages"];
                    Presences.IsToggled = (bool)App.Current.Properties[Constants.Academy + "Presences"];
                }
            }
            else
            {
                PhoneLayout.IsVisible = false;
            }

            PlayerName.Text = User.name;
            Email.Text = User.email;
            Password.Text = User.password;
            // Users cannot change their own role, admin flag or team membership, so those controls
            // are hidden.
            IsAdminLayout.IsVisible = StillInTheTeamView.IsVisible = RoleLayout.IsVisible = false;
            SaveButton.Source = "saveButton.png";
            ProfileImage.Image = User.profileImage;
        }

        /// <summary>
        /// Builds a blank member with a new GUID as ID, zeroed counters, the "noImage.png"
        /// placeholder and StillInTheTeam = 1. The switch is then hidden, so a new member always
        /// starts in the team.
        /// </summary>
        private void LoadToAdd()
        {
            playerFirebase = new PlayerFirebase()
            {
                ID = Guid.NewGuid().ToString(),
                Email = "",
                PhoneNumber = "",
                IsAdmin = 0,
                NumberOfMatchesInSquad = 0,
                NumberOfAbsentsTrainings = 0,
                NumberOfAssists = 0,
                Image = "noImage.png",
                Name = "",
                Number = "",
                NumberOfGoals = 0,
                NumberOfMinutes = 0,
                NumberOfPresentsTrainings = 0,
                NumberOfRedCards = 0,
                NumberOfUndefiniedsTrainings = 0,
                NumberOfYellowCards = 0,
                Password = "",
                Position = "",
                StillInTheTeam = 1
            };
            StillInTheTeam.IsToggled = true;
            StillInTheTeamView.IsVisible = false;
        }

        /// <summary>
        /// Asks once whether to save, unless a save already happened. It passes leavePage = false
        /// because the page is already going away. The save methods are async void and are not
        /// awaited, so they keep running after base.OnDisappearing.
        /// </summary>
        protected async override void OnDisappearing()
        {
            if (!savedChanges && await DisplayAlert("Uwaga!","Czy chcesz zapisać zmiany?","Tak", "Nie"))
            {
                if (selfChanges)
                {
                    SaveSelfChanges(false);
                }
                else
                {
                    SaveChanges(false);
                }
            }
            base.OnDisappearing();
        }

        /// <summary>
        /// Validates in order and stops at the first failure. A name is required only for fans,
        /// since the name field is hidden for players. Email and password are always required.
        /// </summary>
        private async void SaveSelfChanges(bool leavePage = true)
        {
            if (User.fanFirebase != null && string.IsNullOrWhiteSpace(PlayerName.Text))
            {
                await DisplayAlert("Uwaga!", "Musisz podać swoją nazwę", "Ok");
            }
            else if (string.IsNullOrWhiteSpace(Email.Text))
            {
                await DisplayAlert("Uwaga!", "Musisz podać email!", "Ok");
            }
            else if (string.IsNullOrWhiteSpace(Password.Text))
            {
                await DisplayAlert("Uwaga!", "Musisz podać hasło", "Ok");
            }
            else
            {
                // If any Text is null, the exception skips the rest of the trimming and space
                // removal, because the catch is empty.
                try
                {
                    PlayerName.Text = PlayerName.Text.Trim();
                    Email.Text = Email.Text.Trim();
                    Password.Text = Password.Text.Trim();
                    PlayerPhoneNumber.Text = PlayerPhoneNumber.Text.Replace(" ",string.Empty);
                }
                catch
                {

                }

                if(User.fanFirebase != null)
                {
                    // Keeps the stored image unless a new photo was uploaded during this visit.
                    User.fanFirebase.ProfileImage = !string.IsNullOrWhiteSpace(profileImage) ? profileImage : User.fanFirebase.ProfileImage;
                    User.fanFirebase.Name = PlayerName.Text;
                    User.fanFirebase.Email = Email.Text;
                    User.fanFirebase.Password = Password.Text;
                    await FirestoreFan.Update(User.fanFirebase);
                }
                else if(User.playerFirebase != null)
                {
                    User.playerFirebase.Image = !string.IsNullOrWhiteSpace(profileImage) ? profileImage : User.playerFirebase.Image;
                    User.playerFirebase.Name = PlayerName.Text;
                    User.playerFirebase.Email = Email.Text;
                    User.playerFirebase.Password = Password.Text;
                    User.playerFirebase.PhoneNumber = string.IsNullOrWhiteSpace(PlayerPhoneNumber.Text) ? "" : PlayerPhoneNumber.Text;
                    // Keeps the in-memory team cache, keyed by the user's ID, in line with the
                    // edited record.
                    Constants.TeamMembers[User.ID] = User.playerFirebase;

                    // For each of the five topics, stores the switch state and subscribes or
                    // unsubscribes the device from the topic named by academy plus topic. Any
                    // exception here is swallowed, so the Firestore update below still runs.
                    try
                    {
                        App.Current.Properties[Constants.Academy + "Matches"] = Matches.IsToggled;
                        if (Matches.IsToggled)
                        {
                            NativeFunctions.SubscribeUserToNotifications(Constants.Academy + "Matches");
                        }
                        else
                        {
                            NativeFunctions.UnsubscribeUserFromNotifications(Constants.Academy + "Matches");
                        }

                        App.Current.Properties[Constants.Academy + "Trainings"] = Trainings.IsToggled;
                        if (Trainings.IsToggled)
                        {
                            NativeFunctions.SubscribeUserToNotifications(Constants.Academy + "Trainings");
                        }
                        else
                        {
                            NativeFunctions.UnsubscribeUserFromNotifications(Constants.Academy + "Trainings");
                        }

                        App.Current.Properties[Constants.Academy + "Posts"] = Posts.IsToggled;
                        if (Posts.IsToggled)
                        {
                            NativeFunctions.SubscribeUserToNotifications(Constants.Academy + "Posts");
                        }
                        else
                        {
                            NativeFunctions.UnsubscribeUserFromNotifications(Constants.Academy + "Posts");
                        }

                        App.Current.Properties[Constants.Academy + "Messages"] = Messages.IsToggled;
                        if (Messages.IsToggled)
                        {
                            NativeFunctions.SubscribeUserToNotifications(Constants.Academy + "Messages");
                        }
                        else
                        {
                            NativeFunctions.UnsubscribeUserFromNotifications(Constants.Academy + "Messages");
                        }

                        App.Current.Properties[Constants.Academy + "Presences"] = Presences.IsToggled;
                        if (Presences.IsToggled)
                        {
                            NativeFunctions.SubscribeUserToNotifications(Constants.Academy + "Presences");
                        }
                        else
                        {
                            NativeFunctions.UnsubscribeUserFromNotifications(Constants.Academy + "Presences");
                        }

                        await App.Current.SavePropertiesAsync();
                    }
                    catch
                    {

                    }

                    await FirestorePlayer.Update(User.playerFirebase);
                    MessagingCenter.Send<object>(Application.Current, "ReloadTeamView");
                }

                // Updates the session fields for fans and players alike, then refreshes the flyout
                // menu with them.
                User.profileImage = !string.IsNullOrWhiteSpace(profileImage) ? profileImage : User.profileImage;
                User.name = PlayerName.Text;
                User.email = Email.Text;
                User.password = Password.Text;
                App.flyoutMenuViewModel.SetInitialData(false);
                await DisplayAlert("Sukces!", "Zmiany zostały zapisane!", "Ok");
                savedChanges = true;
                if (leavePage)
                {
                    // Navigation is animated on every platform except Android.
                    await Navigation.PopAsync(!App.isAndroid);
                }
            }
        }

        /// <summary>
        /// Copies the form into playerFirebase before validating, so CheckIfCanAddOrSave sees the
        /// new Position. A failed check leaves those edits in the object without sending them.
        /// </summary>
        private async void SaveChanges(bool leavePage = true)
        {
            try
            {
                PlayerName.Text = PlayerName.Text.Trim();
                Email.Text = Email.Text.Trim();
                Password.Text = Password.Text.Trim();
                PlayerPhoneNumber.Text = PlayerPhoneNumber.Text.Replace(" ",string.Empty);
            }
            catch
            {
             
            }

            playerFirebase.Name = PlayerName.Text;
            playerFirebase.Image = !string.IsNullOrWhiteSpace(profileImage) ? profileImage : playerFirebase.Image;
            playerFirebase.Email = string.IsNullOrWhiteSpace(Email.Text) ? "" : Email.Text;
            playerFirebase.PhoneNumber = string.IsNullOrWhiteSpace(PlayerPhoneNumber.Text) ? "" : PlayerPhoneNumber.Text;
            playerFirebase.Password = string.IsNullOrWhiteSpace(Password.Text) ? "" : Password.Text;
            // The placeholder "Wybierz rolę" has no case and maps to "Staff", but the validation
            // below rejects it before anything is sent.
            playerFirebase.Position = SetPositionText(true);
            // Non-player roles such as "Coach" or "Staff" get an empty number even if one was
            // typed.
            playerFirebase.Number = !HelpFunctions.CheckIfPlayer(playerFirebase.Position) ? "" : PlayerNumber.Text;
            playerFirebase.StillInTheTeam = StillInTheTeam.IsToggled ? 1 : 0;
            playerFirebase.IsAdmin = AdminBox.IsToggled ? 1 : 0;
            playerFirebase.IsPlayer = HelpFunctions.CheckIfPlayer(playerFirebase.Position) ? true : false;

            if (await CheckIfCanAddOrSave())
            {
                // Insert or update is decided by the save button's image name. Only the update
                // branch writes into Constants.TeamMembers.
                if (SaveButton.Source.ToString().Contains("addButton"))
                {
                    await FirestorePlayer.Insert(playerFirebase);
                    await DisplayAlert("Sukces!", "Nowa osoba została dodana do zespołu!", "Ok");
                    savedChanges = true;
                    MessagingCenter.Send<object>(Application.Current, "ReloadTeamView");
                    if (leavePage)
                    {
                        await Navigation.PopAsync(!App.isAndroid);
                    }
                }
                else
                {
                    await FirestorePlayer.Update(playerFirebase);                 
                    Constants.TeamMembers[playerFirebase.ID] = playerFirebase;
                    MessagingCenter.Send<object>(Application.Current, "ReloadTeamView");
                    await DisplayAlert("Sukces!", "Zmiany zostały zapisane!", "Ok");
                    savedChanges = true;
                    if (leavePage)
                    {
                        await Navigation.PopAsync(!App.isAndroid);
                    }
                }
            }
        }

        private void SaveButton_Clicked(object sender, EventArgs e)
        {
            if (selfChanges)
            {
                SaveSelfChanges();
            }
            else
            {
                SaveChanges();
            }
        }

        /// <summary>
        /// Shows the chosen label in dark text and shows the number field only when the label is a
        /// player role. The label is converted back to English only on save.
        /// </summary>
        private void PositionPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            PositionName.TextColor = Color.FromHex("#333333");
            PositionName.Text = (string)(sender as Picker).SelectedItem;
            NumberView.IsVisible = HelpFunctions.CheckIfPlayer(PositionName.Text);
        }

        /// <summary>
        /// After confirmation, deletes the record for the current season, drops it from the cache,
        /// refreshes the team view and leaves the page. savedChanges is set first so no save prompt
        /// appears on the way out.
        /// </summary>
        private async void DeleteFromTheSeason_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Uwaga!","Czy na pewno chcesz usunąć tę osobę z sezonu: " + Constants.Season.Replace('_','/') + "?", "Tak","Nie"))
            {
                await FirestorePlayer.Delete(playerFirebase);
                Constants.TeamMembers.Remove(playerFirebase.ID);
                MessagingCenter.Send<object>(Application.Current, "ReloadTeamView");

                await DisplayAlert("Sukces!", playerFirebase.Name + " został/a usunięta z sezonu: " + Constants.Season.Replace('_','/'), "Ok");
                savedChanges = true;
                await Navigation.PopAsync(!App.isAndroid);
            }
        }

        /// <summary>
        /// Lets the user pick a photo, scaled to at most 400 px for admins and 300 px for others.
        /// It uploads the photo to the "fans" folder when the signed-in user is a fan and to
        /// "players" otherwise. If the pick yields null or the upload throws, the empty catch
        /// leaves profileImage and the shown image unchanged.
        /// </summary>
        private async void ChangeProfileImage_Clicked(object sender, EventArgs e)
        {

            try
            {
                var picture = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.MaxWidthHeight, MaxWidthHeight = User.IsAdmin ? 400 : 300 });

                if (User.fanFirebase != null)
                {
                   profileImage = await FirebaseStorageHelper.saveFile(picture.GetStream(), "fans");
                }
                else
                {
                     profileImage = await FirebaseStorageHelper.saveFile(picture.GetStream(), "players");
                }

                ProfileImage.Image = profileImage;
            }
            catch
            {

            }
        }

        /// <summary>
        /// With from = true, converts the Polish label in PositionName to the stored English value,
        /// for example "Napastnik" becomes "Attacker". With from = false, converts
        /// playerFirebase.Position to its Polish label. In both directions an unmatched value
        /// returns "Staff".
        /// </summary>
        private string SetPositionText(bool from)
        {
            if (from)
            {
                switch (PositionName.Text)
                {
                    case "Bramkarz":
                        return "Goalkeeper";
                    case "Obrońca":
                        return "Defender";
                    case "Pomocnik":
                        return "Midfielder";
                    case "Napastnik":
                        return "Attacker";
                    case "Brak pozycji":
                        return "Not defined";
                    case "Trener":
                        return "Coach";
                    case "Kierownictwo":
                        return "Staff";
                    case "Rodzic":
                        return "Parent";
                    default:
                        return "Staff";
                }
            }
            else
            {
                switch (playerFirebase.Position)
                {
                    case "Goalkeeper":
                        return "Bramkarz";
                    case "Defender":
                        return "Obrońca";
                    case "Midfielder":
                        return "Pomocnik";
                    case "Attacker":
                        return "Napastnik";
                    case "Not defined":
                        return "Brak pozycji";
                    case "Coach":
                        return "Trener";
                    case "Staff":
                        return "Kierownictwo";
                    case "Parent":
                        return "Rodzic";
                    default:
                        return "Staff";
                }
            }
        }

        /// <summary>
        /// Checks the rules in order, shows an alert for the first one that fails, and returns
        /// false. It returns true only when all rules pass.
        /// </summary>
        private async Task<bool> CheckIfCanAddOrSave()
        {
            // The trimmed name must contain a space, so a single word is rejected and two words
            // are accepted.
            if (string.IsNullOrWhiteSpace(PlayerName.Text) || !PlayerName.Text.Trim().Contains(" "))
            {
                await DisplayAlert("Uwaga!", "Musisz podać imię i nazwisko tej osoby!", "Ok");
            }
            else if (PositionName.Text == "Wybierz rolę")
            {
                await DisplayAlert("Uwaga!", "Musisz wybrać rolę tej osoby!", "Ok");
            }
            else if (string.IsNullOrWhiteSpace(PlayerNumber.Text) && HelpFunctions.CheckIfPlayer(playerFirebase.Position))
            {
                await DisplayAlert("Uwaga!", "Musisz podać numer tego zawodnika!", "Ok");
            }
            else if (Constants.Season == Constants.TheLatestSeason && string.IsNullOrWhiteSpace(Email.Text))
            {
                await DisplayAlert("Uwaga!", "Musisz podać email tej osoby!", "Ok");
            }
            else if (Constants.Season == Constants.TheLatestSeason && string.IsNullOrWhiteSpace(Password.Text))
            {
                await DisplayAlert("Uwaga!", "Musisz podać hasło tej osoby!", "Ok");
            }
            else
            {
                return true;
            }
            return false;
        }
    }
}
