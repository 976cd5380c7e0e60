using System.Collections.Generic;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Internals;
using Xunit;

namespace DalnoLia.Tests
{
    // Until the app's own pages are in the build: the platform shows a Shell's pages and answers alerts.
    public class PlatformTests
    {
        public class TestPage : ContentPage
        {
            public readonly List<string> Events = new List<string>();

            public TestPage()
            {
                var button = new Button();
                button.Clicked += async (s, e) => Events.Add("answer " + await DisplayAlert("Pytanie", "Na pewno?", "Tak", "Nie"));
                Content = button;
                NameScope.SetNameScope(this, new NameScope());
                NameScope.GetNameScope(this).RegisterName("Ask", button);
                Appearing += (s, e) => Events.Add("appearing");
                Disappearing += (s, e) => Events.Add("disappearing");
            }
        }

        public class TestApp : Application
        {
            public TestApp()
            {
                var shell = new Shell();
                shell.Items.Add(new ShellContent { Route = "First", ContentTemplate = new DataTemplate(typeof(TestPage)) });
                shell.Items.Add(new ShellContent { Route = "Second", ContentTemplate = new DataTemplate(typeof(TestPage)) });
                MainPage = shell;
            }
        }

        public class TestActivity : FormsAppCompatActivity
        {
            protected override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                Forms.Init(this, savedInstanceState);
                LoadApplication(new TestApp());
            }
        }

        [Fact]
        public void ShellPagesAppearAndAlertsAreAnswered()
        {
            var host = AppHost.Start<TestActivity>();
            var first = (TestPage)host.CurrentPage;
            Assert.Equal(new[] { "appearing" }, first.Events);

            host.Run(async () => await Shell.Current.GoToAsync("//Second"));
            var second = (TestPage)host.CurrentPage;
            Assert.NotSame(first, second);
            Assert.Equal(new[] { "appearing", "disappearing" }, first.Events);
            Assert.Equal(new[] { "appearing" }, second.Events);

            host.Run(async () => await second.Navigation.PushModalAsync(new TestPage()));
            var modal = (TestPage)host.CurrentPage;
            Assert.Equal(new[] { "appearing", "disappearing" }, second.Events);
            host.Answer("Nie");
            host.Tap("Ask");
            host.Tap("Ask");
            Assert.Equal(new[] { "appearing", "answer False", "answer True" }, modal.Events);
            Assert.Equal(2, host.Alerts.Count);

            host.Run(async () => await modal.Navigation.PopModalAsync());
            Assert.Same(second, host.CurrentPage);
            Assert.Equal(new[] { "appearing", "disappearing", "appearing" }, second.Events);

            host.Run(async () => await second.Navigation.PushAsync(new TestPage()));
            var pushed = (TestPage)host.CurrentPage;
            host.Run(async () => await pushed.Navigation.PopAsync());
            Assert.Equal(new[] { "appearing", "disappearing" }, pushed.Events);
            Assert.Equal(new[] { "page: TestPage", "page: TestPage", "page: TestPage", "alert: Pytanie: Na pewno? [Tak/Nie] -> Nie", "alert: Pytanie: Na pewno? [Tak/Nie] -> Tak", "page: TestPage", "page: TestPage", "page: TestPage" }, host.Log);

            host.Run(async () =>
            {
                Application.Current.Properties["FanID"] = "7";
                await Application.Current.SavePropertiesAsync();
            });
            var restarted = AppHost.Start<TestActivity>(deviceDir: host.DeviceDir);
            Assert.Equal("7", restarted.Run(() => Application.Current.Properties["FanID"]));
        }
    }
}
