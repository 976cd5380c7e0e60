/*
 * Starts the app from MainActivity for each case and drives the login page, the social and Apple
 * sign-ins, the guest path, the side menu, the season switch and logout. Start reloads the shipped
 * Firestore seed only for a fresh device. A restart of an existing device directory, or a start
 * with keepData, leaves the store as the previous host left it, so a second start sees what the
 * first one wrote. PlayerLogin fills the team login through the page's commands. The tests then
 * check the current page, the static User and Constants state, the push topics and the stored
 * application properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalnoLia.Controls;
using DalnoLia.Dependencies;
using DalnoLia.Droid;
using DalnoLia.Models;
using DalnoLia.Views;
using Firebase.Firestore;
using Lottie.Forms;
using Microsoft.AppCenter;
using Newtonsoft.Json.Linq;
using Plugin.FacebookClient;
using Plugin.GoogleClient;
using Plugin.GoogleClient.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DalnoLia.Tests
{
    // The start and the jobs of the login page and the side menu, each from the app's start on the shipped seed.
    public class StartTests
    {
        const string AdminEmail = "admin@dalnolia.pl";
        const string AdminPassword = "admin123";

        /// <summary>
        /// The seed file is read from disk on every access.
        /// </summary>
        static string Seed => File.ReadAllText(AppHost.RepoFile("stubs", "Android", "firestore-seed.json"));

        // A fresh device on the shipped seed; the same data when it restarts a device or keeps the data.
        static AppHost Start(string deviceDir = null, bool keepData = false)
        {
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            // Reloading on a restart would replace data that the earlier host wrote and that the
            // stored login refers to, so only a brand-new device without keepData reloads.
            if (deviceDir == null && !keepData)
                FirebaseFirestore.Load(Seed);
            // Passing the directory of an earlier host restarts that device with its saved
            // properties, as the second-start and logout tests rely on.
            return AppHost.Start<MainActivity>(deviceDir: deviceDir);
        }

        static LoginPage Login(AppHost host) => Assert.IsType<LoginPage>(host.CurrentPage);

        static void PlayerLogin(AppHost host, string email, string password)
        {
            var page = Login(host);
            // TeamCommand switches the page from the team choice to the login inputs, so it has to
            // come before the fields are set.
            host.Execute(page.TeamCommand);
            host.Run(() =>
            {
                page.PlayerEmail = email;
                page.PlayerPassword = password;
            });
            host.Execute(page.PlayerLoginCommand);
        }

        [Fact]
        public void Start_shows_the_login_page_with_the_team_choice_and_starts_appcenter()
        {
            var host = Start();
            Login(host);
            // At start only the team/academy choice is visible. The inputs and the loading screen
            // stay hidden.
            Assert.True(host.Find<ScrollView>("AcademyTeamView").IsVisible);
            Assert.False(host.Find<ScrollView>("LoginInputsView").IsVisible);
            Assert.False(host.Find<AbsoluteLayout>("LoadingScreen").IsVisible);
            // Both AppCenter services, Analytics and Crashes, are expected to be registered at
            // start.
            Assert.Contains(typeof(Microsoft.AppCenter.Analytics.Analytics), AppCenter.Services);
            Assert.Contains(typeof(Microsoft.AppCenter.Crashes.Crashes), AppCenter.Services);
        }

        [Fact]
        public void Academy_choice_lists_the_stored_academies_and_picking_one_reads_its_seasons()
        {
            var host = Start();
            var page = Login(host);
            // FirestoreAcademy.Insert writes the academy with the values in the global Constants.
            // Academy and Seasons are set for the insert and then restored, so the rest of the
            // test starts from the original state.
            host.Run(async () =>
            {
                var seasons = Constants.Seasons;
                Constants.Academy = "Orlik";
                Constants.Seasons = new List<string> { "2025_2026" };
                await FirestoreAcademy.Insert();
                Constants.Academy = "";
                Constants.Seasons = seasons;
            });
            host.Execute(page.AcademyCommand);
            var picker = host.Find<Picker>("AcademiesPicker");
            Assert.True(host.Find<ScrollView>("AcademyLoginInputsView").IsVisible);
            // The picker lists only the academy inserted above.
            Assert.Equal(new[] { "Orlik" }, picker.ItemsSource.Cast<string>());

            host.Run(() => picker.SelectedIndex = 0);
            // Picking the academy sets Constants.Academy and takes its only season as the current
            // one.
            Assert.Equal("Orlik", Constants.Academy);
            Assert.Equal("2025_2026", Constants.Season);
        }

        [Fact]
        public void Player_login_refuses_a_wrong_password_and_opens_the_main_page_with_the_right_one()
        {
            var host = Start();
            // The password check is case-sensitive: both the wrong password and the upper-cased
            // one are refused with the same alert. The email check is not, as the upper-cased
            // email below still logs in.
            PlayerLogin(host, AdminEmail, "wrong");
            PlayerLogin(host, AdminEmail, AdminPassword.ToUpper());
            Assert.Equal(2, host.Alerts.Count(a => a.Contains("Nie znaleziono takiej osoby w zespole!")));
            Login(host);

            PlayerLogin(host, AdminEmail.ToUpper(), AdminPassword);
            Assert.IsType<HomePage>(host.CurrentPage);
            // The admin's shell has five tabs.
            Assert.Equal(5, host.Run(() => Shell.Current.CurrentItem.Items.Count));
            Assert.True(User.IsAdmin);
            var topics = Firebase.Messaging.FirebaseMessaging.Instance.Topics;
            // The login subscribes to a topic named by the user's own ID plus five shared topics.
            foreach (var topic in new[] { User.ID, "Matches", "Trainings", "Posts", "Messages", "Presences" })
            {
                Assert.Contains(topic, topics);
            }
        }

        [Fact]
        public void Fan_signs_up_through_the_registration_steps_and_logs_in_with_the_account()
        {
            var host = Start();
            var page = Login(host);
            host.Execute(page.TeamCommand);
            // The register link is the next-to-last child of the login StackLayout, hence Reverse,
            // Skip(1), First. If the content is not a StackLayout, Tap receives null.
            host.Tap(host.Find<ScrollView>("LoginInputsView").Content is StackLayout login ? (View)login.Children.Reverse().Skip(1).First() : null);
            Assert.True(host.Find<ScrollView>("RegisterInputsView").IsVisible);

            host.Run(() =>
            {
                page.Email = "kibic@dalnolia.pl";
                page.Password = "haslo1";
                page.ConfirmPassword = "haslo2";
            });
            // A mismatched confirmation keeps the registration from moving on to the privacy
            // policy.
            host.Execute(page.RegisterCommand);
            Assert.False(host.Find<StackLayout>("PrivacyPolicy").IsVisible);

            host.Run(() => page.ConfirmPassword = "haslo1");
            host.Execute(page.RegisterCommand);
            // The registration steps run privacy policy, regulations, then personal info. Tapping
            // the second child of each step accepts it and shows the next one.
            var privacy = host.Find<StackLayout>("PrivacyPolicy");
            Assert.True(privacy.IsVisible);
            Assert.IsType<PrivacyPolicyView>(privacy.Children[0]);
            host.Tap(privacy.Children[1]);
            var regulations = host.Find<StackLayout>("Regulations");
            Assert.True(regulations.IsVisible);
            host.Tap(regulations.Children[1]);
            var info = host.Find<StackLayout>("InfoInputsView");
            Assert.True(info.IsVisible);

            DeviceGallery.PhotoPath = host.Photo(600, 400);
            host.Tap(info.Children[1]);
            Assert.StartsWith("file://", host.Find<CircleImage>("ProfileImage").Image);

            host.Run(() => page.Name = "Adam Kibic");
            host.Execute(page.CreateAccountCommand);
            // The host log is the failure message, so a failed account creation shows what the app
            // logged.
            Assert.True(host.CurrentPage is HomePage, string.Join("\n", host.Log));
            var fan = host.Run(() => FirestoreFan.ReadTheFan(User.ID)).Result;
            Assert.Equal("Adam Kibic", fan.Name);
            Assert.StartsWith("file://", fan.ProfileImage);
            // Restarting the same device opens the home page directly, because the fan's login is
            // stored.
            Assert.IsType<HomePage>(Start(host.DeviceDir).CurrentPage);

            // On a new device with keepData, the store still holds the new account, so the fan can
            // log in with the email and password.
            var again = Start(keepData: true);
            var loginPage = Login(again);
            again.Execute(loginPage.TeamCommand);
            again.Run(() =>
            {
                loginPage.Email = "kibic@dalnolia.pl";
                loginPage.Password = "haslo1";
            });
            again.Execute(loginPage.FanLoginCommand);
            Assert.IsType<HomePage>(again.CurrentPage);
            Assert.Equal("Adam Kibic", User.name);
            Assert.NotNull(User.fanFirebase);
        }

        [Fact]
        public void Google_and_Facebook_sign_in_register_the_account_and_show_the_privacy_policy()
        {
            // Google and then Facebook, each on a fresh start. In each pass only one provider has
            // an account and the other is null.
            foreach (var facebook in new[] { false, true })
            {
                var host = Start();
                var page = Login(host);
                host.Execute(page.TeamCommand);
                CrossGoogleClient.Account = facebook ? null : new GoogleUser { Id = "g1", Name = "Ewa Google", Email = "ewa@gmail.com", Picture = new Uri("https://lh3.example/photo=s96-c") };
                CrossFacebookClient.Account = facebook ? JObject.Parse(@"{ ""id"": ""f1"", ""email"": ""ola@fb.com"", ""first_name"": ""Ola"", ""last_name"": ""Fb"", ""picture"": { ""data"": { ""url"": ""https://fb.example/ola.jpg"" } } }") : null;
                // The finally block clears the static accounts even if Execute throws, so neither
                // account reaches another test.
                try
                {
                    host.Execute(facebook ? page.FacebookLoginCommand : page.GoogleLoginCommand);
                }
                finally
                {
                    CrossGoogleClient.Account = null;
                    CrossFacebookClient.Account = null;
                }
                Assert.Equal(facebook ? "ola@fb.com" : "ewa@gmail.com", User.email);
                // For social sign-ins the user's password is set to the provider's name.
                Assert.Equal(facebook ? "Facebook" : "Google", User.password);
                // A successful social sign-in goes straight to the privacy step of the
                // registration.
                Assert.True(host.Find<StackLayout>("PrivacyPolicy").IsVisible);
            }
        }

        [Fact]
        public void Apple_sign_in_signs_up_a_fan_the_same_account_logs_straight_in_on_another_device_and_a_canceled_one_stays()
        {
            // Sets the WebAuthenticator result to a token and email, or to null for a cancelled
            // sign-in, runs the Apple command, and clears the result in finally.
            AppHost Apple(AppHost host, bool account)
            {
                var page = Login(host);
                host.Execute(page.TeamCommand);
                WebAuthenticator.Account = account ? new WebAuthenticatorResult(new Dictionary<string, string> { { "id_token", "t" }, { "email", "jan@icloud.com" } }) : null;
                try
                {
                    host.Execute(page.AppleLoginCommand);
                }
                finally
                {
                    WebAuthenticator.Account = null;
                }
                return host;
            }

            // A cancelled sign-in stays on the login page without starting the registration.
            var canceled = Apple(Start(), false);
            Assert.False(canceled.Find<StackLayout>("PrivacyPolicy").IsVisible);
            Assert.IsType<LoginPage>(canceled.CurrentPage);

            var host = Apple(Start(), true);
            var privacy = host.Find<StackLayout>("PrivacyPolicy");
            Assert.True(privacy.IsVisible);
            host.Tap(privacy.Children[1]);
            // The privacy policy and regulations are accepted, then a name is given and the
            // account is created.
            host.Tap(host.Find<StackLayout>("Regulations").Children[1]);
            var page = Login(host);
            host.Run(() => page.Name = "Jan Apple");
            host.Execute(page.CreateAccountCommand);
            Assert.IsType<HomePage>(host.CurrentPage);
            var fan = host.Run(() => FirestoreFan.ReadTheFan(User.ID)).Result;
            Assert.Equal(("Jan Apple", "jan@icloud.com"), (fan.Name, fan.Email));

            // On another device that keeps the store, the same Apple email is found. The user logs
            // straight in, with the password recorded as "AppleLogin".
            var other = Apple(Start(keepData: true), true);
            Assert.IsType<HomePage>(other.CurrentPage);
            Assert.Equal(("jan@icloud.com", "AppleLogin"), (User.email, User.password));
        }

        [Fact]
        public void Guest_continues_without_an_account()
        {
            var host = Start();
            var page = Login(host);
            host.Execute(page.TeamCommand);
            host.Execute(page.ContinueWithoutAccountCommand);
            Assert.IsType<HomePage>(host.CurrentPage);
            // A guest gets the ID "None" and no activities entry in the menu.
            Assert.Equal("None", User.ID);
            Assert.False(App.flyoutMenuViewModel.ActivitiesNav);
        }

        [Fact]
        public void A_second_start_after_a_player_login_opens_the_main_page_without_the_form()
        {
            var host = Start();
            PlayerLogin(host, AdminEmail, AdminPassword);
            Assert.IsType<HomePage>(host.CurrentPage);

            // The same device directory keeps the stored login, so the app opens the home page
            // without the form and restores the admin's email.
            var again = Start(host.DeviceDir);
            Assert.IsType<HomePage>(again.CurrentPage);
            Assert.Equal(AdminEmail, User.email);
        }

        [Fact]
        public void No_network_shows_the_notice_and_plays_its_animation()
        {
            // The network is cut before the start, and finally restores it so later tests start
            // with access.
            Connectivity.NetworkAccess = NetworkAccess.None;
            try
            {
                var host = AppHost.Start<MainActivity>();
                Assert.True(host.Find<StackLayout>("NoInternetConncetion").IsVisible);
                Assert.True(host.Find<AnimationView>("NoInternetAnim").IsAnimating);
            }
            finally
            {
                Connectivity.NetworkAccess = NetworkAccess.Internet;
            }
        }

        [Fact]
        public void Tabs_light_their_menu_entry_and_each_menu_entry_opens_its_page()
        {
            var host = Start();
            PlayerLogin(host, AdminEmail, AdminPassword);
            var menu = App.flyoutMenuViewModel;
            // The active tab's menu entry is red. After each navigation exactly one of the five
            // entries is red, and the loop ends back on the main page.
            var red = Color.FromHex("#FF0000");
            Assert.Equal(red, menu.HomeColor);
            foreach (var (route, color) in new (string, Func<Color>)[] { ("LeaguePage", () => menu.LeagueColor), ("MatchesPage", () => menu.MatchesColor), ("TeamPage", () => menu.TeamColor), ("NewsPage", () => menu.NewsColor), ("MainPage", () => menu.HomeColor) })
            {
                host.Run(async () => await Shell.Current.GoToAsync("//" + route));
                Assert.Equal(red, color());
                Assert.Equal(1, new[] { menu.HomeColor, menu.LeagueColor, menu.MatchesColor, menu.TeamColor, menu.NewsColor }.Count(c => c == red));
            }

            // Each pair is an entry index and the page type it should open. Flyout children are
            // offset by 3 because three children sit above the entries; the season picker is the
            // third.
            var entries = new (int, Type)[] { (5, typeof(MatchPage)), (6, typeof(TrainingDetailsPage)), (7, typeof(CalendarPage)), (8, typeof(StatisticsPage)), (9, typeof(TrainingPage)), (10, typeof(ActivitiesPage)), (11, typeof(ChatMenu)), (12, typeof(AdminPage)), (13, typeof(AdminPlayerPage)) };
            foreach (var (index, type) in entries)
            {
                var flyout = (StackLayout)((ScrollView)((ContentView)host.Flyout).Content).Content;
                host.Tap((View)flyout.Children[index + 3]);
                Assert.IsType(type, host.CurrentPage);
                // Each opened page is closed again, popping the modal stack if it has a page and
                // the navigation stack otherwise, so the next tap starts from the root.
                host.Run(async () =>
                {
                    var navigation = Shell.Current.Navigation;
                    if (navigation.ModalStack.Count > 0)
                        await navigation.PopModalAsync();
                    else
                        await navigation.PopAsync();
                });
            }
        }

        [Fact]
        public void Season_switch_reloads_the_seasons_data_and_returns_to_the_main_page()
        {
            var host = Start();
            // A player and a league team are written into season 2023_2024 by switching
            // Constants.Season around the inserts. The season is then restored and the caches
            // cleared, so the login loads only the current season.
            host.Run(async () =>
            {
                Constants.Season = "2023_2024";
                await FirestorePlayer.Insert(new PlayerFirebase { ID = "p2023", Name = "Piotr Dawny", Position = "Midfielder", Number = "7", Image = "", Email = "piotr@dalnolia.pl", Password = "x", PhoneNumber = "", StillInTheTeam = 1 });
                await FirestoreLeagueTeam.Insert("noImage.png", "Dawna Drużyna");
                Constants.Season = "2024_2025";
                Constants.TeamMembers.Clear();
                Constants.LeagueTeams.Clear();
            });
            PlayerLogin(host, AdminEmail, AdminPassword);
            Assert.DoesNotContain("p2023", Constants.TeamMembers.Keys);

            var picker = (Picker)((StackLayout)((ScrollView)((ContentView)host.Flyout).Content).Content).Children[2];
            // Seasons are shown with a slash; the newest is first.
            Assert.Equal(new[] { "2024/2025", "2023/2024" }, picker.ItemsSource.Cast<string>());
            // Picking the past season sets Constants.Season and reloads that season's members and
            // league teams. It returns to the home page with the activities entry hidden.
            host.Run(() => picker.SelectedItem = "2023/2024");
            Assert.Equal("2023_2024", Constants.Season);
            Assert.Contains("p2023", Constants.TeamMembers.Keys);
            Assert.Contains("Dawna Drużyna", Constants.LeagueTeams.Keys);
            Assert.IsType<HomePage>(host.CurrentPage);
            Assert.False(App.flyoutMenuViewModel.ActivitiesNav);
        }

        [Fact]
        public void Logout_returns_to_the_login_page_and_clears_the_stored_login()
        {
            var host = Start();
            PlayerLogin(host, AdminEmail, AdminPassword);
            var flyout = (StackLayout)((ScrollView)((ContentView)host.Flyout).Content).Content;
            // Logout is the last flyout child.
            host.Tap((View)flyout.Children.Last());
            Login(host);
            // Logging out sets the stored PlayerID to an empty string.
            Assert.Equal("", host.Run(() => Application.Current.Properties["PlayerID"]));

            var again = Start(host.DeviceDir);
            Login(again);
            // A restart after logout finds no login to restore, so it shows the login page without
            // the loading screen.
            Assert.False(again.Find<AbsoluteLayout>("LoadingScreen").IsVisible);
        }
    }
}
