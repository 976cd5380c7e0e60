using System;
using System.Reflection;
using DalnoLia.Helpers;
using DalnoLia.Models;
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
            foreach (var position in new[] { "Goalkeeper", "Defender", "Midfielder", "Attacker", "Not defined", "Bramkarz", "Napastnik", "Brak pozycji" })
                Assert.True(HelpFunctions.CheckIfPlayer(position), position);
            foreach (var position in new[] { "Coach", "Staff", "Parent", "Trener", "Kierownictwo", "", null })
                Assert.False(HelpFunctions.CheckIfPlayer(position), position ?? "null");
        }

        [Fact]
        public void ConvertScore_ShowsGoalsOfAPlayedMatch_AndVsWhileASideHasNone()
        {
            Assert.Equal("2:0", HelpFunctions.ConvertScore(new TeamMatchFirebase { HostGoals = 2, GuestGoals = 0 }));
            Assert.Equal("VS", HelpFunctions.ConvertScore(new TeamMatchFirebase { HostGoals = 1, GuestGoals = -1 }));
            Assert.Equal("1:3", HelpFunctions.ConvertScore(null, new MatchFirebase { HostGoals = 1, GuestGoals = 3 }));
            Assert.Equal("VS", HelpFunctions.ConvertScore(null, new MatchFirebase { HostGoals = -1, GuestGoals = -1 }));
        }
    }

    public class UserTests
    {
        public UserTests()
        {
            try
            {
                _ = Device.PlatformServices;
            }
            catch (InvalidOperationException)
            {
                Device.PlatformServices = DispatchProxy.Create<Xamarin.Forms.Internals.IPlatformServices, HeadlessPlatform>();
                DependencyService.RegisterSingleton(DispatchProxy.Create<Xamarin.Forms.Internals.ISystemResourcesProvider, HeadlessPlatform>());
            }
            if (Application.Current == null)
                Application.Current = new Application();
            Constants.Academy = "";
        }

        [Fact]
        public void SavedOpeningTimes_AreRestoredPerAcademy_IntoTheFieldsTheListsCompareWith()
        {
            User.SaveLastXXXXOpenedTime("lastTimeTrainings");
            User.SaveLastXXXXOpenedTime("lastTimeMessages");
            string trainings = User.lastTrainingsOpenedTime, messages = User.lastMessagesOpenedTime;
            Assert.Matches(@"^\d{4}\.\d\d\.\d\d\.\d\d\.\d\d$", trainings);
            Assert.Matches(@"^\d{4}\.\d\d\.\d\d\.\d\d:\d\d:\d\d$", messages);

            User.lastTrainingsOpenedTime = User.lastMessagesOpenedTime = "x";
            User.GetLastXXXOpenedTime("lastTimeTrainings");
            User.GetLastXXXOpenedTime("lastTimeMessages");
            User.GetLastXXXOpenedTime("lastTimeMatches");
            Assert.Equal(trainings, User.lastTrainingsOpenedTime);
            Assert.Equal(messages, User.lastMessagesOpenedTime);

            Constants.Academy = "U12";
            User.GetLastXXXOpenedTime("lastTimeTrainings");
            Assert.Equal("", User.lastTrainingsOpenedTime);
        }

        public class HeadlessPlatform : DispatchProxy
        {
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
