using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using Android.App;
using AndroidHost;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace DalnoLia.Tests
{
    // Starts the app as examples/AndroidHost does (device folder, Firestore seed, activity, PerformCreate on the
    // main thread) and drives it there: each call runs on the main thread and returns when the app is idle.
    public sealed class AppHost
    {
        static Thread mainThread;

        public static string RepoFile(params string[] path) => Path.Combine(new[] { Program.RepoFolder }.Concat(path).ToArray());

        // A fresh device (empty app folder) unless one is given, to restart the app on it.
        public static AppHost Start<TActivity>(string seed = null, string deviceDir = null) where TActivity : Activity, new()
        {
            deviceDir ??= Directory.CreateTempSubdirectory("dalnolia-device").FullName;
            Environment.SetEnvironmentVariable("DALNOLIA_DEVICE_DIR", deviceDir);
            if (mainThread == null)
            {
                mainThread = new Thread(Platform.Loop) { IsBackground = true, Name = "main" };
                mainThread.Start();
            }
            lock (Platform.Log)
            {
                Platform.Log.Clear();
            }
            lock (Platform.Alerts)
            {
                Platform.Alerts.Clear();
            }
            Platform.Answers.Clear();
            var host = new AppHost { DeviceDir = deviceDir };
            host.Run(() => Program.Start(seed ?? RepoFile("stubs", "Android", "firestore-seed.json"), new TActivity()));
            return host;
        }

        public string DeviceDir { get; private set; }

        // A photo of the given size in the device's folder, for the gallery stand-in to hand out.
        public string Photo(int width, int height)
        {
            var photo = Path.Combine(DeviceDir, "photo.png");
            using (var bitmap = new SkiaSharp.SKBitmap(width, height))
            using (var file = File.Create(photo))
            {
                bitmap.Encode(file, SkiaSharp.SKEncodedImageFormat.Png, 100);
            }
            return photo;
        }

        public List<string> Log
        {
            get
            {
                lock (Platform.Log)
                {
                    return Platform.Log.ToList();
                }
            }
        }

        public List<string> Alerts
        {
            get
            {
                lock (Platform.Alerts)
                {
                    return Platform.Alerts.ToList();
                }
            }
        }

        public void Run(Action action) => Platform.Run(action);

        public T Run<T>(Func<T> func)
        {
            T result = default;
            Platform.Run(() => result = func());
            return result;
        }

        // The buttons the user taps (or the text typed) in the next dialogs.
        public void Answer(params string[] answers)
        {
            foreach (var answer in answers)
            {
                Platform.Answers.Enqueue(answer);
            }
        }

        public Page CurrentPage => Run(Top);

        // The Shell's flyout content (the side menu).
        public Element Flyout => Run(() => (Element)((IShellController)Shell.Current).FlyoutContent);

        // A control by its x:Name (or the field of a page built in code), on the current page unless a scope is given.
        public T Find<T>(string name, Element scope = null) where T : class => Run(() => Lookup<T>(name, scope));

        public void Type(string name, string text) => Run(() => Lookup<InputView>(name).Text = text);

        public void Tap(string name, Element scope = null) => Run(() => Press(Lookup<View>(name, scope)));

        public void Tap(View view) => Run(() => Press(view));

        public void Execute(ICommand command, object parameter = null) => Run(() => command.Execute(parameter));
    
        static Page Top()
        {
            var main = Application.Current.MainPage;
            return main.Navigation.ModalStack.LastOrDefault()
                ?? (main as Shell)?.CurrentPage
                ?? main.Navigation.NavigationStack.LastOrDefault()
                ?? main;
        }

        static T Lookup<T>(string name, Element scope = null) where T : class
        {
            scope ??= Top();
            var found = NameScope.GetNameScope(scope)?.FindByName(name) ?? scope.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(scope);
            return found as T ?? throw new InvalidOperationException($"{scope.GetType().Name} has no {typeof(T).Name} {name}");
        }

        // Clicks a button, or fires the tap gestures of a view, as a finger does.
        static void Press(View view)
        {
            switch (view)
            {
                case Button button:
                    button.SendClicked();
                    break;
                case ImageButton button:
                    button.SendClicked();
                    break;
                default:
                    var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    if (taps.Count == 0)
                    {
                        throw new InvalidOperationException(view.GetType().Name + " has no tap gesture");
                    }
                    taps.ForEach(t => t.SendTapped(view));
                    break;
            }
        }
    }
}
