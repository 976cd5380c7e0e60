/*
 * Tests model and helper code without starting the app: score and position helpers, match event
 * strings, the flyout menu's view model, and saving and restoring opening times. The assembly
 * attribute makes every test class in the assembly run one at a time. This matters because these
 * tests and the app-level tests set the same static fields, such as Constants.Season, User.ID and
 * User.fanFirebase. UserTests installs HeadlessPlatform as the Xamarin.Forms platform services
 * when none are set, so Application.Current.Properties works without a device.
 */
using System;
using System.Reflection;
using DalnoLia.Helpers;
using DalnoLia.Models;
using DalnoLia.Views;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalnoLia.Tests
{
    public class HelpFunctionsTests
    {
        [Fact]
        public void CheckIfPlayer_AcceptsPlayingPositionsInEitherLanguage_AndRejectsTheRest()
        {
            // Both English and Polish positions count, including the "no position" values in each
            // language. Staff roles, "" and null do not.
            foreach (var position in new[] { "Goalkeeper", "Defender", "Midfielder", "Attacker", "Not defined", "Bramkarz", "Napastnik", "Brak pozycji" })
                Assert.True(HelpFunctions.CheckIfPlayer(position), position);
            foreach (var position in new[] { "Coach", "Staff", "Parent", "Trener", "Kierownictwo", "", null })
                Assert.False(HelpFunctions.CheckIfPlayer(position), position ?? "null");
        }

        [Fact]
        public void ConvertScore_ShowsGoalsOfAPlayedMatch_AndVsWhileASideHasNone()
        {
            Assert.Equal("2:0", HelpFunctions.ConvertScore(new TeamMatchFirebase { HostGoals = 2, GuestGoals = 0 }));
            // A -1 on either side means the match is unplayed and gives "VS", even when the other
            // side has goals.
            Assert.Equal("VS", HelpFunctions.ConvertScore(new TeamMatchFirebase { HostGoals = 1, GuestGoals = -1 }));
            // When the first argument is null, the score is taken from the MatchFirebase argument.
            Assert.Equal("1:3", HelpFunctions.ConvertScore(null, new MatchFirebase { HostGoals = 1, GuestGoals = 3 }));
            Assert.Equal("VS", HelpFunctions.ConvertScore(null, new MatchFirebase { HostGoals = -1, GuestGoals = -1 }));
        }
    }

    public class MatchEventTests
    {
        [Fact]
        public void EventsAreStoredAsTypeIdMinute_AndStatusItemsShowTheirText()
        {
            // For the club's own events the stored string uses the player ID, while the opponent
            // form uses the player's name. Both are written as type|value(minute).
            var goal = new MatchEvent("p1", "Jan Kowalski", 34, "Gol");
            var opponentGoal = new MatchEvent("Opponent", "Adam Nowak", 80, "Gol");
            Assert.Equal("Gol|p1(34)", goal.MelnevikFirebaseString);
            Assert.Equal("Gol|Adam Nowak(80)", opponentGoal.OpponentFirebaseString);
            Assert.Equal("34'", goal.ShortContent);
            Assert.NotEqual("", goal.Image);

            // A status such as "Na ławce" shows its text instead of a minute, and it has no image.
            var bench = new MatchEvent("p1", "Jan Kowalski", 0, "Na ławce");
            Assert.Equal("Na ławce", bench.ShortContent);
            Assert.Equal("", bench.Image);
        }
    }

    public class FlyoutMenuViewModelTests
    {
        [Fact]
        public void InitialSetup_FillsSeasonsWithTheCurrentSelected_AndOffersActivitiesOnlyToMembersInTheLatestSeason()
        {
            // Season IDs use an underscore and are shown with a slash, for example "2022_2023"
            // becomes "2022/2023". The selected item follows Constants.Season.
            Constants.Seasons = new System.Collections.Generic.List<string> { "2023_2024", "2022_2023" };
            Constants.TheLatestSeason = "2023_2024";
            Constants.Season = "2022_2023";
            User.ID = "p1";
            User.fanFirebase = null;
            var viewModel = new FlyoutMenuViewModel();

            viewModel.InitialSetup();
            Assert.Equal(new[] { "2023/2024", "2022/2023" }, viewModel.SeasonPicker.ItemsSource);
            Assert.Equal("2022/2023", viewModel.SeasonPicker.SelectedItem);
            // Activities are offered only while the latest season is selected and the user is a
            // member. The three calls show false for an older season, true for the latest one, and
            // false when User.ID is "None".
            Assert.False(viewModel.ActivitiesNav);

            Constants.Season = "2023_2024";
            viewModel.InitialSetup();
            Assert.True(viewModel.ActivitiesNav);

            User.ID = "None";
            viewModel.InitialSetup();
            Assert.False(viewModel.ActivitiesNav);
        }

        [Fact]
        public void ChangeImageInSideNavigationColor_ColoursTheTabsInMenuOrder()
        {
            var viewModel = new FlyoutMenuViewModel();
            // The five colours follow the menu order: home first, then matches third, which is the
            // one set to red here.
            viewModel.ChangeImageInSideNavigationColor("#111111", "#111111", "#FF0000", "#111111", "#111111");
            Assert.Equal(Color.FromHex("#FF0000"), viewModel.MatchesColor);
            Assert.Equal(Color.FromHex("#111111"), viewModel.HomeColor);
        }
    }

    public class UserTests
    {
        public UserTests()
        {
            try
            {
                // Reading PlatformServices throws InvalidOperationException when no platform is
                // set up, and the catch installs the headless one.
                _ = Device.PlatformServices;
            }
            catch (InvalidOperationException)
            {
                Device.PlatformServices = DispatchProxy.Create<Xamarin.Forms.Internals.IPlatformServices, HeadlessPlatform>();
                DependencyService.RegisterSingleton(DispatchProxy.Create<Xamarin.Forms.Internals.ISystemResourcesProvider, HeadlessPlatform>());
            }
            if (Application.Current == null)
                Application.Current = new Application();
            // An empty Academy makes the saved keys the plain ones that the first loads read back.
            Constants.Academy = "";
        }

        [Fact]
        public void SavedOpeningTimes_AreRestoredPerAcademy_IntoTheFieldsTheListsCompareWith()
        {
            // Setting the fields to "x" shows that saving writes only to the properties and leaves
            // these fields unchanged.
            User.lastTrainingsOpenedTime = User.lastMessagesOpenedTime = "x";
            User.SaveLastOpenedTime("lastTimeTrainings");
            User.SaveLastOpenedTime("lastTimeMessages");
            var trainings = (string)Application.Current.Properties["lastTimeTrainings"];
            var messages = (string)Application.Current.Properties["lastTimeMessages"];
            // The trainings time uses dots throughout, while the messages time uses colons in its
            // time part.
            Assert.Matches(@"^\d{4}\.\d\d\.\d\d\.\d\d\.\d\d$", trainings);
            Assert.Matches(@"^\d{4}\.\d\d\.\d\d\.\d\d:\d\d:\d\d$", messages);
            Assert.Equal(("x", "x"), (User.lastTrainingsOpenedTime, User.lastMessagesOpenedTime));

            User.LoadLastOpenedTime("lastTimeTrainings");
            User.LoadLastOpenedTime("lastTimeMessages");
            // Loading a key that was never saved must not disturb the other two fields.
            User.LoadLastOpenedTime("lastTimeMatches");
            Assert.Equal(trainings, User.lastTrainingsOpenedTime);
            Assert.Equal(messages, User.lastMessagesOpenedTime);

            // The keys depend on the academy, so under "U12" nothing is saved yet and the field is
            // restored as "".
            Constants.Academy = "U12";
            User.LoadLastOpenedTime("lastTimeTrainings");
            Assert.Equal("", User.lastTrainingsOpenedTime);
        }

        public class HeadlessPlatform : DispatchProxy
        {
            /// <summary>
            /// Answers three members by name: the loaded assemblies, an empty resource dictionary
            /// and Android as the platform. Any other call returns the default of its value type,
            /// or null for reference types and void.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (targetMethod.Name == "GetAssemblies")
                    return AppDomain.CurrentDomain.GetAssemblies();
                if (targetMethod.Name == "GetSystemResources")
                    return new ResourceDictionary();
                if (targetMethod.Name == "get_RuntimePlatform")
                    return Device.Android;
                var type = targetMethod.ReturnType;
                return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            }
        }
    }
}
