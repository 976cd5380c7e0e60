/*
 * Runs the sign-in screen. On first appearance it loads notification times and players, then tries
 * to restore a saved player or fan ID from Application.Current.Properties before showing the
 * manual forms. Player login checks email and password against the cached Constants.TeamMembers
 * dictionary. Fan login, registration and the Google, Apple and Facebook sign-ins go through
 * helper classes, and the outcome comes back through the "successfullyRegistered" and
 * "successfullyAuthenticated" messages. Successful logins fill the static User fields through
 * SetUserAsPlayer or SetUserAsFan, and NavigateToMainPage then saves properties, loads league
 * teams and matches, and opens the main page.
 */
using Firebase.Storage;
using FFImageLoading;
using DalnoLia.Controls;
using DalnoLia.Dependencies;
using DalnoLia.Helpers;
using DalnoLia.Models;
using DalnoLia.Renderers;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Google.Apis.Auth;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Set on the first OnAppearing, so the network check and automatic login run once per page
        /// instance. Later appearances only hide the loading screen.
        /// </summary>
        private bool pageWasOpened = false;
        /// <summary>
        /// Becomes true once LoadAcademy opens the academy view. ExecutePlayerLoginCommand then
        /// blocks login until a group is picked in AcademiesPicker.
        /// </summary>
        private bool academy = false;

        /// <summary>
        /// Backing fields for the bound entries. OnAppearing resets all six each time the page
        /// shows.
        /// </summary>
        private string _email = "";
        private string _playerEmail = "";
        private string _playerPassword = "";
        private string _password = "";
        private string _confirmPassword = "";
        private string _name = "";

        public Command TeamCommand { get; set; }
        public Command AcademyCommand { get; set; }
        public Command RegisterCommand { get; set; }
        public Command FanLoginCommand { get; set; }
        public Command PlayerLoginCommand { get; set; }
        public Command GoogleLoginCommand { get; set; }
        public Command AppleLoginCommand { get; set; }
        public Command FacebookLoginCommand { get; set; }
        public Command CreateAccountCommand { get; set; }
        public Command ContinueWithoutAccountCommand { get; set; }

        /// <summary>
        /// ResetConstants runs first so no previous session's data survives. Commands must run
        /// before BindingContext is set so bindings receive the created commands. It must also run
        /// before any Name assignment, because the Name setter calls
        /// CreateAccountCommand.ChangeCanExecute.
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();

            ResetConstants();

            MessagingCenters();

            Commands();
            BindingContext = this;
        }

        private void MessagingCenters()
        {
            // Unsubscribing first removes a handler that an earlier LoginPage instance registered
            // on Application.Current, so one message does not run two handlers. The catch ignores
            // a failed unsubscribe.
            try { MessagingCenter.Unsubscribe<object>(Application.Current, "successfullyRegistered"); } catch { }

            // After registration both input forms hide and the privacy policy step starts, showing
            // whatever image User.profileImage currently holds.
            MessagingCenter.Subscribe<object>(Application.Current, "successfullyRegistered", (s) =>
            {
                RegisterInputsView.IsVisible = LoginInputsView.IsVisible = false;
                PrivacyPolicy.IsVisible = true;
                ProfileImage.Image = User.profileImage;
            });

            try { MessagingCenter.Unsubscribe<object>(Application.Current, "successfullyAuthenticated"); } catch { }

            // Hands off to FanSuccessfullyAuthenticated, which looks the fan up by User.ID.
            MessagingCenter.Subscribe<object>(Application.Current, "successfullyAuthenticated", (s) =>
            {
                FanSuccessfullyAuthenticated();
            });
        }

        private void Commands()
        {
            AcademyCommand = new Command(() =>
            {
                LoadAcademy();
            });

            TeamCommand = new Command(() =>
            {
                // Choosing the first team resets the logo constant and shows the normal login
                // inputs instead of the team or academy choice.
                Constants.MainTeamLogo = "MainTeamLogo.png";
                AcademyTeamView.IsVisible = false;
                LoginInputsView.IsVisible = true;
            });

            RegisterCommand = new Command(ExecuteRegisterCommand);

            PlayerLoginCommand = new Command(ExecutePlayerLoginCommand);
            // Enabled only when Name is non-blank. The Name setter calls ChangeCanExecute, so the
            // button updates as the user types.
            CreateAccountCommand = new Command(ExecuteCreateAccountCommand, () =>
            {
                return !string.IsNullOrWhiteSpace(Name);
            });

            GoogleLoginCommand = new Command(async () =>
            {
                await GoogleAuthentication.LoginGoogleAsync();
            });

            AppleLoginCommand = new Command(async () =>
            {
                // A null account does nothing. Otherwise User gets the account's email and name,
                // and registration runs with the fixed string "AppleLogin" in the second argument,
                // where ExecuteRegisterCommand passes the password.
                var account = await DependencyService.Get<Dependencies.IAppleSignInService>().SignInAsync();
                if (account != null)
                {
                    User.email = account.Email;
                    User.name = account.Name;
                    await Auth.RegisterUser(account.Email, "AppleLogin");
                }
            });

            FacebookLoginCommand = new Command(async () => await FacebookAuthentication.LoginFacebookAsync());

            ContinueWithoutAccountCommand = new Command(async () =>
            {
                // Guest mode with ID "None". It loads the same data as NavigateToMainPage but does
                // not save properties, so no login is restored on the next launch.
                User.ID = "None";
                await FirestoreLeagueTeam.Read();
                await FirestoreTeamMatch.ReadAllTeamMatches();
                App.flyoutMenuViewModel.InitialSetup();
                await Shell.Current.GoToAsync("//MainPage");
            });

            FanLoginCommand = new Command(async () =>
            {
                // A blank email or password does nothing. Only a true result from Auth.LoginUser
                // leads to the fan lookup.
                if (!string.IsNullOrWhiteSpace(Password) && !string.IsNullOrWhiteSpace(Email))
                {
                    if (await Auth.LoginUser(Email, Password))
                    {
                        FanSuccessfullyAuthenticated();
                    }
                }
            });
        }


        void ResetConstants()
        {
            // Clears cached lists, the academy and the user objects so the next login starts from
            // empty data.
            Constants.TeamMatches.Clear();
            Constants.TeamMembers.Clear();
            Constants.Trainings.Clear();
            Constants.LeagueTeams.Clear();
            Constants.Seasons.Clear();
            Constants.Academy = "";

            User.playerFirebase = null;
            User.fanFirebase = null;
            User.IsAdmin = false;
        }

        protected override async void OnAppearing()
        {
            // Runs on every appearance, so the form is always blank when the user returns to it.
            PlayerEmail = PlayerPassword = Email = Password = ConfirmPassword = Name = "";

            if (!pageWasOpened)
            {
                pageWasOpened = true;

                // Without network the no-connection view and animation show. The loading screen is
                // never hidden in this branch, and a later appearance only hides it because
                // pageWasOpened is already true.
                if (Connectivity.NetworkAccess == NetworkAccess.None)
                {
                    NoInternetConncetion.IsVisible = true;
                    try { NoInternetAnim.PlayAnimation(); } catch { }
                }
                else
                {
                  
                    // Restores the academy saved at the last player login before the reads below
                    // run.
                    if (Application.Current.Properties.ContainsKey("Academy")) Constants.Academy = (string)Application.Current.Properties["Academy"];

                    await GetLastLoggedTimes();


                    if (Constants.TeamMembers.Count == 0) await FirestorePlayer.ReadAllPlayers();
                    // A saved PlayerID is tried before a saved FanID. SetUserAsPlayer and
                    // SetUserAsFan each blank the other key, so after either one only one ID is
                    // non-empty.
                    if (Application.Current.Properties.ContainsKey("PlayerID") && (string)Application.Current.Properties["PlayerID"] != "")
                    {
                        await InstantPlayerLogin();
                    }
                    else if (Application.Current.Properties.ContainsKey("FanID") && (string)Application.Current.Properties["FanID"] != "")
                    {
                        await InstantFanLogin();
                    }
                    else
                    {
                        LoadingScreen.IsVisible = false;
                    }
                }
            }
            else
            {
                LoadingScreen.IsVisible = false;
            }
        }

        async Task InstantPlayerLogin()
        {
            string id = Application.Current.Properties["PlayerID"] as string;
            // An unknown ID, or a member whose StillInTheTeam is not 1, hides the loading screen
            // and leaves the user on manual login. The stale PlayerID stays in properties.
            if (Constants.TeamMembers.ContainsKey(id))
            {
                var member = Constants.TeamMembers[id];
                if (member.StillInTheTeam == 1)
                {
                    SetUserAsPlayer(member);
                    await NavigateToMainPage();
                    return;
                }
                else
                {
                    await DisplayAlert("Błąd", "Nie jesteś już członkiem tej drużyny", "Ok");
                }
            }
            LoadingScreen.IsVisible = false;
        }

        async Task InstantFanLogin()
        {
            // A null result from ReadTheFan means no stored fan, so manual login is shown instead.
            var fanFirebase = await FirestoreFan.ReadTheFan(Application.Current.Properties["FanID"] as string);
            if (fanFirebase != null)
            {
                SetUserAsFan(fanFirebase);
                await NavigateToMainPage();
            }
            else
            {
                LoadingScreen.IsVisible = false;
            }
        }

        void SetUserAsFan(FanFirebase fanFirebase)
        {
            // Subscribes to notifications under the fan's ID.
            NativeFunctions.SubscribeUserToNotifications(fanFirebase.ID);

            // These writes change only the in-memory property dictionary. They persist when
            // NavigateToMainPage calls SavePropertiesAsync.
            Application.Current.Properties["PlayerID"] = "";
            Application.Current.Properties["FanID"] = fanFirebase.ID;

            User.fanFirebase = fanFirebase;
            User.name = fanFirebase.Name;
            User.profileImage = fanFirebase.ProfileImage;
            User.ID = fanFirebase.ID;
            User.password = fanFirebase.Password;
            User.email = fanFirebase.Email;
        }

        void SetUserAsPlayer(PlayerFirebase member)
        {
            // Staff status comes from the member's position. IsAdmin is stored as an integer where
            // 1 means admin.
            User.IsStaff = !HelpFunctions.CheckIfPlayer(member.Position);

            Application.Current.Properties["FanID"] = "";
            Application.Current.Properties["PlayerID"] = member.ID;

            User.playerFirebase = member;
            User.ID = member.ID;
            User.name = member.Name;
            User.IsAdmin = member.IsAdmin == 1 ? true : false;
            User.profileImage = member.Image;
            User.password = member.Password;
            User.email = member.Email;
        }


        async Task NavigateToMainPage()
        {
            // Saves the IDs written by SetUserAsPlayer or SetUserAsFan before the data loads and
            // navigation.
            await Application.Current.SavePropertiesAsync();


            await FirestoreLeagueTeam.Read();
            await FirestoreTeamMatch.ReadAllTeamMatches();
            App.flyoutMenuViewModel.InitialSetup();
            await Shell.Current.GoToAsync("//MainPage");
        }

        private async void ExecutePlayerLoginCommand()
        {
            // In academy mode with no group chosen, the picker title turns red and an alert stops
            // the login.
            if (academy && Constants.Academy == "")
            {
                AcademiesPicker.TitleColor = Color.FromHex("#BD1816");
                await DisplayAlert("Uwaga!", "Aby się zalogować wybierz swoją grupę", "Ok");
            }
            else
            {

                // The cache can be empty here because changing the academy in the picker clears
                // TeamMembers.
                if (Constants.TeamMembers.Count == 0) await FirestorePlayer.ReadAllPlayers();

                if (!string.IsNullOrWhiteSpace(PlayerPassword) && !string.IsNullOrWhiteSpace(PlayerEmail))
                {
                    LoadingScreen.IsVisible = true;

                    // The email comparison ignores case, but the password must match exactly. When
                    // nothing matches, FirstOrDefault returns a default pair whose Value is null,
                    // which leads to the alert below.
                    var member = Constants.TeamMembers.FirstOrDefault(x => x.Value.Email.ToLower() == PlayerEmail.ToLower() && x.Value.Password == PlayerPassword).Value;
                    if (member != null && member.StillInTheTeam == 1)
                    {
                        // Topics and property keys are the academy name followed by each suffix.
                        // For example, with academy "X" the topics are the member ID prefixed with
                        // "X", then "XMatches", "XTrainings" and so on, and each key is set to
                        // true.
                        SetAndSaveNotifications(new[] { member.ID, "Matches", "Trainings", "Posts", "Messages", "Presences" });

                        // Stored so the next launch's OnAppearing can restore the same academy.
                        Application.Current.Properties["Academy"] = Constants.Academy;

                        SetUserAsPlayer(member);
                        await NavigateToMainPage();


                    }
                    else
                    {
                        await DisplayAlert("Niepowodzenie!", "Nie znaleziono takiej osoby w zespole!", "Ok");
                        LoadingScreen.IsVisible = false;
                    }
                }
            }
        }


        void SetAndSaveNotifications(string[] whats)
        {
            foreach (var what in whats)
            {
                NativeFunctions.SubscribeUserToNotifications(Constants.Academy + what);
                Application.Current.Properties[Constants.Academy + what] = true;
            }
        }

        async Task GetLastLoggedTimes()
        {
            // Notification data is read before the six last-opened times are loaded into User.
            await FirestoreNotifications.Read();

            var whats = new[] { "lastTimeActivities", "lastTimeMessages", "lastTimeTrainings", "lastTimeTeamMatches", "lastTimePosts", "lastTimeMatches" };
            foreach (var what in whats)
            {
                User.LoadLastOpenedTime(what);
            }
        }
        private void GoToCreateAccount_Tapped(object sender, EventArgs e)
        {
            LoginInputsView.IsVisible = false;
            RegisterInputsView.IsVisible = true;
        }

        private void GoToLogIn_Tapped(object sender, EventArgs e)
        {
            RegisterInputsView.IsVisible = false;
            LoginInputsView.IsVisible = true;
        }

        private void GoToAcademy_Tapped(object sender, EventArgs e)
        {
            LoginInputsView.IsVisible = false;
            AcademyLoginInputsView.IsVisible = true;
        }

        private void GoToFirstTeam_Tapped(object sender, EventArgs e)
        {
            AcademyLoginInputsView.IsVisible = false;
            LoginInputsView.IsVisible = true;
        }

        private async void ExecuteRegisterCommand()
        {
            // Registers only when both fields are non-blank and the confirmation equals the
            // password. Otherwise nothing happens and no message is shown.
            if (!string.IsNullOrWhiteSpace(Password) && !string.IsNullOrWhiteSpace(Email) && Password == ConfirmPassword)
            {
                await Auth.RegisterUser(Email, Password);
            }
        }

        private async void ExecuteCreateAccountCommand()
        {
            // Any profile image other than the default "noImage.png" is downloaded and uploaded
            // again to the "fans" storage folder. If either step fails, the original value is
            // kept.
            if (User.profileImage != "noImage.png")
            {
                try
                {
                    User.profileImage = await FirebaseStorageHelper.saveFile(new System.IO.MemoryStream(new WebClient().DownloadData(User.profileImage)), "fans");
                }
                catch { }
            }

            // The ID, email and password come from User as set earlier in sign-in. Only the name
            // comes from this form.
            var fanFirebase = new FanFirebase
            {
                ID = User.ID,
                Email = User.email,
                Password = User.password,
                Name = Name,
                ProfileImage = User.profileImage
            };

            // Fills User and the property IDs, inserts the record, then navigation saves the
            // properties.
            SetUserAsFan(fanFirebase);
            await FirestoreFan.Insert(fanFirebase);
            await NavigateToMainPage();
        }

        private async void FanSuccessfullyAuthenticated()
        {
            // Looks the fan up by the current User.ID. A missing record shows an alert and keeps
            // the page open.
            var fanFirebase = await FirestoreFan.ReadTheFan(User.ID);
            if (fanFirebase != null)
            {
                SetUserAsFan(fanFirebase);
                await NavigateToMainPage();
            }
            else
            {
                await DisplayAlert("Niepowodzenie!!", "Nie znaleziono takiego fana!", "Ok");
            }
        }

        /// <summary>
        /// The onboarding steps run in a fixed order: privacy policy, then regulations, then the
        /// name and photo inputs.
        /// </summary>
        private void Accept_Privacy_Policy_Clicked(object sender, EventArgs e)
        {
            PrivacyPolicy.IsVisible = false;
            Regulations.IsVisible = true;
        }

        private void Accept_Regulations_Clicked(object sender, EventArgs e)
        {
            Regulations.IsVisible = false;
            InfoInputsView.IsVisible = true;
        }

        private async void ChangeProfileImage_Clicked(object sender, EventArgs e)
        {
           
                try
                {
                    // The picked photo is scaled to at most 300 pixels on its longer side. If no
                    // file comes back, GetStream throws and the catch leaves the current image
                    // unchanged.
                    var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                    {
                        PhotoSize = PhotoSize.MaxWidthHeight,
                        MaxWidthHeight = 300
                    });

                    var profilePhotoUrl = await FirebaseStorageHelper.saveFile(file.GetStream(), "fans");
                    User.profileImage = profilePhotoUrl;

                    // The image is stored in User and shown immediately, so
                    // ExecuteCreateAccountCommand puts it in the new fan record.
                    ProfileImage.Image = profilePhotoUrl;
                }
                catch { }

        
        }

        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public string PlayerEmail
        {
            get => _playerEmail;
            set
            {
                _playerEmail = value;
                OnPropertyChanged(nameof(PlayerEmail));
            }
        }

        public string PlayerPassword
        {
            get => _playerPassword;
            set
            {
                _playerPassword = value;
                OnPropertyChanged(nameof(PlayerPassword));
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        public string ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                _confirmPassword = value;
                OnPropertyChanged(nameof(ConfirmPassword));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                // Refreshes whether CreateAccountCommand can run before the binding is notified of
                // the new name.
                CreateAccountCommand.ChangeCanExecute();
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Shows the academy login inputs, sets academy mode and fills the picker with the groups
        /// read from Firestore.
        /// </summary>
        private async void LoadAcademy()
        {
            AcademyTeamView.IsVisible = false;
            AcademyLoginInputsView.IsVisible = true;
            academy = true;

            AcademiesPicker.ItemsSource = await FirestoreAcademy.ReadAvailableAcademies();
        }

        private async void AcademiesPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedAcademy = AcademiesPicker.SelectedItem as string;

            // Only a real change of group clears the cached team members, so the next player login
            // reloads players. Notifications are then read again for the new academy.
            if (Constants.Academy != selectedAcademy)
            {
                Constants.TeamMembers.Clear();

                Constants.Academy = selectedAcademy;
                await FirestoreNotifications.Read();
            }
        }
        /// <summary>
        /// Returning true consumes the hardware back button, so it cannot leave the login page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
