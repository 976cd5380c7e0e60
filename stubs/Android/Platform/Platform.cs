// Stand-in for Xamarin.Forms.Platform.Android's Platform: shows pages headlessly, prints them and answers alerts.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class Platform : INavigation
    {
        // Every line printed: "page: X", "alert: ...", "crash: ...".
        public static readonly List<string> Log = new List<string>();

        // The alerts, action sheets and prompts shown, with the answer given.
        public static readonly List<string> Alerts = new List<string>();

        // What the user taps or types in the next dialogs: a button's text, or a prompt's text (null cancels it).
        public static readonly ConcurrentQueue<string> Answers = new ConcurrentQueue<string>();

        static Platform current;

        readonly Application application;
        readonly List<Page> pushed = new List<Page>();
        readonly List<Page> modals = new List<Page>();
        Page root;
        Page shown;

        internal Platform(Application application)
        {
            current?.Detach();
            current = this;
            this.application = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (sender, args) =>
            {
                var answer = Answer(args.Accept ?? args.Cancel);
                Show("alert", $"{args.Title}: {args.Message} [{args.Accept}/{args.Cancel}] -> {answer}");
                Device.BeginInvokeOnMainThread(() => args.SetResult(args.Accept != null && answer == args.Accept));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (sender, args) =>
            {
                var answer = Answer(args.Buttons?.FirstOrDefault() ?? args.Destruction ?? args.Cancel);
                Show("actionsheet", $"{args.Title}: {string.Join(", ", args.Buttons ?? Enumerable.Empty<string>())} [{args.Cancel}] -> {answer}");
                Device.BeginInvokeOnMainThread(() => args.SetResult(answer));
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (sender, args) =>
            {
                var answer = Answer(args.InitialValue ?? "");
                Show("prompt", $"{args.Title}: {args.Message} [{args.Accept}/{args.Cancel}] -> {answer}");
                Device.BeginInvokeOnMainThread(() => args.SetResult(answer));
            });
            application.PageAppearing += OnPageAppearing;
            application.DescendantAdded += OnDescendantAdded;
            application.NavigationProxy.Inner = this;
        }

        IReadOnlyList<Page> INavigation.ModalStack => modals.ToList();

        IReadOnlyList<Page> INavigation.NavigationStack => pushed.ToList();

        Page Top => modals.LastOrDefault() ?? pushed.LastOrDefault() ?? root;

        internal static void Print(string kind, string text)
        {
            var line = kind + ": " + text;
            lock (Log)
            {
                Log.Add(line);
            }
            Console.WriteLine(line);
        }

        // Runs an action on the main thread and waits until the app is idle again; rethrows what the action threw.
        public static void Run(Action action, int timeoutSeconds = 20)
        {
            if (MainLooper.IsMainThread)
            {
                throw new InvalidOperationException("Run waits for the main thread, so it cannot be called on it.");
            }
            Exception error = null;
            MainLooper.Instance.Post(_ =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }, null);
            WaitIdle(timeoutSeconds);
            if (error != null)
            {
                throw new AggregateException(error);
            }
        }

        public static void WaitIdle(int timeoutSeconds = 20)
        {
            if (!MainLooper.WaitIdle(TimeSpan.FromSeconds(timeoutSeconds)))
            {
                throw new TimeoutException("The app did not become idle:\n" + string.Join("\n", Log));
            }
        }

        // Runs the main thread's queue until the app quits.
        public static void Loop() => MainLooper.Loop();

        public static void Quit() => MainLooper.Quit();

        static string Answer(string otherwise) => Answers.TryDequeue(out var answer) ? answer : otherwise;

        static void Show(string kind, string text)
        {
            lock (Alerts)
            {
                Alerts.Add(text);
            }
            Print(kind, text);
        }

        void Detach()
        {
            // The leaving page may still ask something as it goes; it is answered like any other.
            Top?.SendDisappearing();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            application.PageAppearing -= OnPageAppearing;
            application.DescendantAdded -= OnDescendantAdded;
            root = null;
        }

        void OnPageAppearing(object sender, Page page) => Shown(page);

        // What a ScrollView's renderer does when asked to scroll: it reports the scroll done (nothing draws here).
        static void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            if (e.Element is IScrollViewController scroll)
            {
                scroll.ScrollToRequested -= ScrollFinished;
                scroll.ScrollToRequested += ScrollFinished;
            }
        }

        static void ScrollFinished(object sender, ScrollToRequestedEventArgs e) => ((IScrollViewController)sender).SendScrollFinished();

        // A modal page of a Shell appears before it has a parent, so the push notes it here too.
        void Shown(Page page)
        {
            page.IsPlatformEnabled = true;
            if (page != shown && !(page is IPageContainer<Page>))
            {
                shown = page;
                Print("page", page.GetType().Name);
                Scrolls(page);
            }
        }

        // The same for the scroll views of a page that appears before it has a parent.
        static void Scrolls(Element element)
        {
            if (element is ScrollView scrollView)
            {
                scrollView.ScrollToRequested -= ScrollFinished;
                scrollView.ScrollToRequested += ScrollFinished;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Scrolls(child);
            }
        }

        internal void SetPage(Page page)
        {
            Top?.SendDisappearing();
            pushed.Clear();
            modals.Clear();
            root = page;
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            if (page is Shell shell)
            {
                shell.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == Shell.CurrentItemProperty.PropertyName || e.PropertyName == Shell.CurrentStateProperty.PropertyName)
                    {
                        ShowContent(shell);
                    }
                };
                ShowContent(shell);
            }
        }

        // What the Shell renderer does: the current ShellContent's page is made when it is shown (Shell then sends
        // its Appearing, and Navigated once it has appeared).
        void ShowContent(Shell shell)
        {
            if (shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content && root == shell)
            {
                content.GetOrCreateContent();
            }
        }

        void Show(List<Page> stack, Page page)
        {
            Top?.SendDisappearing();
            stack.Add(page);
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            Shown(page);
        }

        Task<Page> Hide(List<Page> stack)
        {
            if (stack.Count == 0)
            {
                return Task.FromResult<Page>(null);
            }
            var page = stack[stack.Count - 1];
            stack.RemoveAt(stack.Count - 1);
            page.SendDisappearing();
            if (stack == pushed)
            {
                page.Parent = null;
            }
            Top?.SendAppearing();
            return Task.FromResult(page);
        }

        void INavigation.InsertPageBefore(Page page, Page before) => pushed.Insert(pushed.IndexOf(before), page);

        Task<Page> INavigation.PopAsync() => Hide(pushed);

        Task<Page> INavigation.PopAsync(bool animated) => Hide(pushed);

        Task<Page> INavigation.PopModalAsync() => Hide(modals);

        Task<Page> INavigation.PopModalAsync(bool animated) => Hide(modals);

        Task INavigation.PopToRootAsync() => ((INavigation)this).PopToRootAsync(true);

        Task INavigation.PopToRootAsync(bool animated)
        {
            while (pushed.Count > 0)
            {
                Hide(pushed);
            }
            return Task.CompletedTask;
        }

        Task INavigation.PushAsync(Page page) => ((INavigation)this).PushAsync(page, true);

        // A plain page's push: the page stands above the main page, as in a NavigationPage.
        Task INavigation.PushAsync(Page page, bool animated)
        {
            page.Parent = application;
            page.NavigationProxy.Inner = application.NavigationProxy;
            Show(pushed, page);
            return Task.CompletedTask;
        }

        Task INavigation.PushModalAsync(Page page) => ((INavigation)this).PushModalAsync(page, true);

        Task INavigation.PushModalAsync(Page page, bool animated)
        {
            Show(modals, page);
            return Task.CompletedTask;
        }

        void INavigation.RemovePage(Page page) => pushed.Remove(page);
    }
}
