using Lottie.Forms;
using DalnoLia.Controls;
using DalnoLia.Renderers;
using Xamarin.Forms;

namespace DalnoLia.Views
{
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// All views share one Grid cell, so later children draw on top; only the initial chooser
        /// starts visible, the rest are toggled elsewhere.
        /// </summary>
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
                        CreateButton(nameof(ContinueWithoutAccountCommand))
                    }
                }
            };

            AcademiesPicker = new CustomPicker();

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
                        CreateButton(nameof(PlayerLoginCommand))
                    }
                }
            };

            PrivacyPolicy = new StackLayout();
            Regulations = new StackLayout();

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
                        PrivacyPolicy,
                        Regulations
                    }
                }
            };

            ProfileImage = new CircleImage();

            InfoInputsView = new StackLayout
            {
                IsVisible = false,
                Children =
                {
                    ProfileImage,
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
                    InfoInputsView,
                    LoadingScreen,
                    NoInternetConncetion
                }
            };
        }

        private static Entry CreateEntry(string path, bool isPassword = false)
        {
            var entry = new Entry { IsPassword = isPassword };
            // Binding path is resolved against BindingContext, so a misspelled property silently
            // binds nothing.
            entry.SetBinding(Entry.TextProperty, path);
            return entry;
        }

        private static Button CreateButton(string path)
        {
            var button = new Button();
            button.SetBinding(Button.CommandProperty, path);
            return button;
        }
    }
}
