/*
 * Builds the login page's view tree in code and stacks every panel in one Grid. The panels are
 * team choice, login, academy login, registration, privacy and regulation steps, profile info,
 * loading and no-internet. Only AcademyTeamView is not hidden at creation. Entries and buttons
 * bind to page properties by name.
 */
using Lottie.Forms;
using DalnoLia.Controls;
using DalnoLia.Renderers;
using Xamarin.Forms;

namespace DalnoLia.Views
{
    public partial class LoginPage : ContentPage
    {
        ScrollView AcademyTeamView, LoginInputsView, AcademyLoginInputsView, RegisterInputsView;
        StackLayout PrivacyPolicy, Regulations, InfoInputsView, NoInternetConncetion;
        AbsoluteLayout LoginWithAppleButtonView, LoadingScreen;
        CustomPicker AcademiesPicker;
        CircleImage ProfileImage;
        AnimationView NoInternetAnim;

        private void InitializeComponent()
        {
            AcademyTeamView = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        CreateButton(nameof(TeamCommand)),
                        CreateButton(nameof(AcademyCommand))
                    }
                }
            };

            LoginWithAppleButtonView = new AbsoluteLayout
            {
                Children =
                {
                    CreateButton(nameof(AppleLoginCommand))
                }
            };

            LoginInputsView = new ScrollView
            {
                IsVisible = false,
                Content = new StackLayout
                {
                    Children =
                    {
                        CreateEntry(nameof(PlayerEmail)),
                        CreateEntry(nameof(PlayerPassword), true),
                        CreateButton(nameof(PlayerLoginCommand)),
                        CreateEntry(nameof(Email)),
                        CreateEntry(nameof(Password), true),
                        CreateButton(nameof(FanLoginCommand)),
                        CreateButton(nameof(FacebookLoginCommand)),
                        CreateButton(nameof(GoogleLoginCommand)),
                        LoginWithAppleButtonView,
                        CreateButton(nameof(ContinueWithoutAccountCommand)),
                        CreateLink(GoToCreateAccount_Tapped),
                        CreateLink(GoToAcademy_Tapped)
                    }
                }
            };

            AcademiesPicker = new CustomPicker();
            AcademiesPicker.SelectedIndexChanged += AcademiesPicker_SelectedIndexChanged;

            AcademyLoginInputsView = new ScrollView
            {
                IsVisible = false,
                Content = new StackLayout
                {
                    Children =
                    {
                        AcademiesPicker,
                        CreateEntry(nameof(PlayerEmail)),
                        CreateEntry(nameof(PlayerPassword), true),
                        CreateButton(nameof(PlayerLoginCommand)),
                        CreateLink(GoToFirstTeam_Tapped)
                    }
                }
            };

            // Shown in turn after registration, when RegisterInputsView is already hidden.
            PrivacyPolicy = CreateStep(new PrivacyPolicyView(), Accept_Privacy_Policy_Clicked);
            Regulations = CreateStep(new RegulationsView(), Accept_Regulations_Clicked);

            RegisterInputsView = new ScrollView
            {
                IsVisible = false,
                Content = new StackLayout
                {
                    Children =
                    {
                        CreateEntry(nameof(Email)),
                        CreateEntry(nameof(Password), true),
                        CreateEntry(nameof(ConfirmPassword), true),
                        CreateButton(nameof(RegisterCommand)),
                        CreateLink(GoToLogIn_Tapped)
                    }
                }
            };

            ProfileImage = new CircleImage();
            var changeProfileImage = new Button();
            changeProfileImage.Clicked += ChangeProfileImage_Clicked;

            InfoInputsView = new StackLayout
            {
                IsVisible = false,
                Children =
                {
                    ProfileImage,
                    changeProfileImage,
                    CreateEntry(nameof(Name)),
                    CreateButton(nameof(CreateAccountCommand))
                }
            };

            LoadingScreen = new AbsoluteLayout
            {
                IsVisible = false
            };

            NoInternetAnim = new AnimationView();

            NoInternetConncetion = new StackLayout
            {
                IsVisible = false,
                Children =
                {
                    NoInternetAnim
                }
            };

            Content = new Grid
            {
                Children =
                {
                    AcademyTeamView,
                    LoginInputsView,
                    AcademyLoginInputsView,
                    RegisterInputsView,
                    PrivacyPolicy,
                    Regulations,
                    InfoInputsView,
                    LoadingScreen,
                    NoInternetConncetion
                }
            };
        }

        /// <summary>
        /// Entry text binds two-way by default, so panels that reuse a name such as PlayerEmail
        /// share one value.
        /// </summary>
        private static Entry CreateEntry(string path, bool isPassword = false)
        {
            var entry = new Entry { IsPassword = isPassword };
            entry.SetBinding(Entry.TextProperty, path);
            return entry;
        }

        private static Label CreateLink(System.EventHandler tapped)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            return new Label { GestureRecognizers = { tap } };
        }

        /// <summary>
        /// The step starts hidden, and its accept button raises the given handler.
        /// </summary>
        private static StackLayout CreateStep(View view, System.EventHandler accepted)
        {
            var accept = new Button();
            accept.Clicked += accepted;
            return new StackLayout { IsVisible = false, Children = { view, accept } };
        }

        /// <summary>
        /// The binding also makes the button's enabled state follow the command's CanExecute.
        /// </summary>
        private static Button CreateButton(string path)
        {
            var button = new Button();
            button.SetBinding(Button.CommandProperty, path);
            return button;
        }
    }
}
