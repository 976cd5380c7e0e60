/*
 * Drives the news tab, the post page and the admin's post editor end to end through AppHost, on a
 * Firestore store built by Seed and loaded before each start. Every test goes through OpenNews and
 * StartAsAdmin, which lower the pages' static flags, log the admin in, wait for the home page and
 * then switch the shell to the news route. The helpers read the list through its templated cells
 * and its Posts collection, and read what was stored straight from FirebaseFirestore. Each
 * assertion can therefore check both what is on screen and what was written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DalnoLia.Controls;
using DalnoLia.Dependencies;
using DalnoLia.Droid;
using DalnoLia.Models;
using DalnoLia.Views;
using Firebase.Firestore;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace DalnoLia.Tests
{
    // The news tab, the post page and the admin's post editing, each from the app's start with the admin logged in.
    public class NewsTests
    {
        // The shipped seed with five posts (Post 1 the oldest), two comments under Post 5 and the fan who wrote one.
        static string Seed()
        {
            // The shipped seed is kept as it is, apart from the season's Posts document and the
            // Fans collection, so the admin account and the seasons stay as shipped.
            var seed = JObject.Parse(File.ReadAllText(AppHost.RepoFile("stubs", "Android", "firestore-seed.json")));
            var posts = new JObject();
            // The date and addedTime grow with i, so Post 5 is the newest and lists first. The §
            // in each content is what the post page turns into a line break, as the first test
            // checks.
            for (int i = 1; i <= 5; i++)
            {
                posts["p" + i] = new JObject { ["title"] = "Post " + i, ["content"] = "Treść§posta " + i, ["image"] = "post.png", ["date"] = $"2024.09.0{i}", ["addedTime"] = $"2024.09.0{i}.12.00" };
            }
            // The comments hang under p5 as a nested __collections__ object. The first comment is
            // by fan1, so it needs the Fans entry below to resolve its author's name and picture.
            // The test expects the second comment to render as the logged-in user's own message.
            posts["p5"]["__collections__"] = JObject.Parse(@"{ ""Comments"": {
                ""c1"": { ""authorID"": ""fan1"", ""content"": ""Brawo!"", ""date"": ""2024.09.05.18:00"" },
                ""c2"": { ""authorID"": ""0b6f4d2e-5a41-4c3e-9f7a-2d8c1e4b7a90"", ""content"": ""Dziękujemy"", ""date"": ""2024.09.06.09:30"" } } }");
            // Posts become the Posts subcollection of the Posts document in season 2024_2025,
            // which is the path StoredTitles reads back.
            seed["2024_2025"]["Posts"] = new JObject { ["__collections__"] = new JObject { ["Posts"] = posts } };
            seed["Fans"] = JObject.Parse(@"{ ""fan1"": { ""name"": ""Adam Kibic"", ""profileImage"": ""fan.png"", ""email"": ""adam@dalnolia.pl"", ""password"": ""x"" } }");
            return seed.ToString();
        }

        // A fresh process: the pages' once-per-process flags are down; the admin logs in and opens the news tab.
        internal static AppHost StartAsAdmin(string seed)
        {
            // Without network access the app shows its no-connection notice instead of the login
            // page, as StartTests checks, so access is set before every start.
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            // These statics outlive a test in the same process. Lowering them lets each page treat
            // this start as its first open, as it would in a new process.
            NewsPage.pageWasLoaded = HomePage.pageWasOpened = LeaguePage.pageWasOpened = false;
            // The store has to be loaded before the host starts, because the login checks the
            // credentials against it.
            FirebaseFirestore.Load(seed);
            var host = AppHost.Start<MainActivity>();
            var login = Assert.IsType<LoginPage>(host.CurrentPage);
            // TeamCommand has to run first, because it is what brings up the player inputs. The
            // fields are set inside host.Run, like every other page access in these tests.
            host.Execute(login.TeamCommand);
            host.Run(() =>
            {
                login.PlayerEmail = "admin@dalnolia.pl";
                login.PlayerPassword = "admin123";
            });
            host.Execute(login.PlayerLoginCommand);
            // A failed login leaves LoginPage on screen, so this assertion stops the test at the
            // login rather than at a later, less clear step.
            Assert.IsType<HomePage>(host.CurrentPage);
            return host;
        }

        static (AppHost, NewsPage) OpenNews()
        {
            var host = StartAsAdmin(Seed());
            // The absolute route switches the shell to the news tab. NewsPage is therefore the
            // root, and a PopAsync from a post returns to it.
            host.Run(async () => await Shell.Current.GoToAsync("//NewsPage"));
            return (host, Assert.IsType<NewsPage>(host.CurrentPage));
        }

        /// <summary>
        /// The news list is the first child of the page's Grid. If that layout changes, every
        /// helper below breaks.
        /// </summary>
        static ListView List(NewsPage page) => (ListView)((Grid)page.Content).Children[0];

        /// <summary>
        /// Posts is read inside Run because the page changes the collection as it loads more.
        /// </summary>
        static string[] Titles(AppHost host, NewsPage page) => host.Run(() => page.Posts.Select(p => p.Title).ToArray());

        // Taps the row of the post with the given title, as a finger on the visible row.
        static PostPage OpenPost(AppHost host, NewsPage page, string title)
        {
            var list = List(page);
            // The list is bound to Posts, so an index in Posts is also the index of the templated
            // cell. Tapping the cell's view goes through the row's own gesture handling. First
            // throws if no post has that title.
            host.Tap(host.Run(() => ((ViewCell)list.TemplatedItems[page.Posts.IndexOf(page.Posts.First(p => p.Title == title))]).View));
            return Assert.IsType<PostPage>(host.CurrentPage);
        }

        /// <summary>
        /// Depth-first search over logical children: each child is checked before its own
        /// descendants, so the first match in that order wins. With match null, any element of type
        /// T matches. Returns null when nothing matches.
        /// </summary>
        internal static T Descendant<T>(Element root, Func<T, bool> match = null) where T : Element
        {
            foreach (var child in ((IElementController)root).LogicalChildren)
            {
                if (child is T found && (match == null || match(found)))
                {
                    return found;
                }
                var deeper = Descendant(child, match);
                if (deeper != null)
                {
                    return deeper;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the stored titles straight from Firestore by blocking on Result, in whatever order
        /// the query returns them. Callers either sort the result or only test membership.
        /// </summary>
        static IEnumerable<string> StoredTitles() => ((QuerySnapshot)FirebaseFirestore.Instance.Collection("2024_2025").Document("Posts").Collection("Posts").Get().Result).Documents.Select(d => d.Get("title").ToString());

        // The alerts shown, without their buttons.
        static string[] Alerts(AppHost host) => host.Alerts.Select(a => a.Substring(0, a.LastIndexOf(" ["))).ToArray();

        static SKSizeI StoredSize(string url)
        {
            // Decodes the stored image from the local path behind its file URL and returns its
            // pixel size. The tests use it to check how picked photos are scaled.
            using (var bitmap = SKBitmap.Decode(new Uri(url).LocalPath))
            {
                return new SKSizeI(bitmap.Width, bitmap.Height);
            }
        }

        [Fact]
        public void News_tab_lists_posts_newest_first_loads_more_at_the_end_and_opens_a_post()
        {
            // Only three posts load at first, newest first.
            var (host, page) = OpenNews();
            Assert.Equal(new[] { "Post 5", "Post 4", "Post 3" }, Titles(host, page));

            var list = List(page);
            // Cell 1 appearing loads nothing. Only the last loaded cell, index 2, triggers loading
            // the remaining two posts.
            host.Run(() => list.SendCellAppearing(list.TemplatedItems[1]));
            Assert.Equal(3, page.Posts.Count);
            host.Run(() => list.SendCellAppearing(list.TemplatedItems[2]));
            Assert.Equal(new[] { "Post 5", "Post 4", "Post 3", "Post 2", "Post 1" }, Titles(host, page));

            OpenPost(host, page, "Post 4");
            Assert.Equal("Post 4", host.Find<Label>("PostTitleRead").Text);
            // The § from the seed shows as a line break.
            Assert.Equal("Treść\nposta 4", host.Find<Label>("PostContentRead").Text);
            // The month name comes from the current culture, so the expected text is built with
            // the same format rather than written out.
            Assert.Equal("04 " + new DateTime(2024, 9, 4).ToString("MMMM") + " 2024", host.Find<Label>("PostDateRead").Text);
            Assert.True(host.Find<ImageButton>("EditPostButton").IsVisible);
            // Post 4 has no comments, so the page shows its no-comments label.
            Assert.True(host.Find<Label>("LackOfComments").IsVisible);
        }

        [Fact]
        public async Task Post_page_shows_the_comments_by_day_and_sends_a_comment()
        {
            var (host, page) = OpenNews();
            OpenPost(host, page, "Post 5");
            var comments = host.Find<StackLayout>("ListOfComments");
            var shown = host.Run(() => comments.Children.ToList());
            // The two comments fall on different days, so each gets a day label above it: two
            // labels plus two messages make four children.
            Assert.Equal(4, shown.Count);
            Assert.Equal("05 " + new DateTime(2024, 9, 5).ToString("MMMM"), ((Label)shown[0]).Text);
            var fan = Assert.IsType<SomebodyMessage>(shown[1]).Message;
            // The author's name is looked up in Fans through authorID. The shown time is the
            // hour-and-minute part of the stored date.
            Assert.Equal(("Brawo!", "Adam Kibic", "18:00"), (fan.Content, fan.PlayerFirebase.Name, fan.Date));
            Assert.Equal("06 " + new DateTime(2024, 9, 6).ToString("MMMM"), ((Label)shown[2]).Text);
            Assert.Equal("Dziękujemy", Assert.IsType<UserMessage>(shown[3]).Message.Content);
            Assert.False(host.Find<Label>("LackOfComments").IsVisible);

            var box = host.Find<MessageEntry>("MessageBox");
            var entry = host.Find<Editor>("MessageContentEntry", box);
            // The text is typed with surrounding spaces to check that the sent comment is trimmed.
            host.Run(() => entry.Text = " Świetny mecz ");
            // The send icon is the first IconView inside the MessageEntry.
            host.Tap(host.Run(() => Descendant<IconView>(box)));
            var sent = Assert.IsType<UserMessage>(host.Run(() => comments.Children.Last())).Message;
            // The sender's name is the logged-in admin's name from the shipped seed, and the entry
            // box is emptied after sending.
            Assert.Equal(("Świetny mecz", "Jan Kowalski"), (sent.Content, sent.PlayerFirebase.Name));
            Assert.Equal("", host.Run(() => box.MessageText));
            // Reading back from the store shows the new comment persisted after the two seeded
            // ones, with the current user as its author.
            var stored = await host.Run(() => FirestoreMessage.ReadMessages("Post", "p5"));
            Assert.Equal(new[] { "Brawo!", "Dziękujemy", "Świetny mecz" }, stored.Select(m => m.Content));
            Assert.Equal(User.ID, stored[2].AuthorID);
        }

        [Fact]
        public void Admin_adds_a_post_with_a_gallery_photo_and_the_news_and_home_tabs_show_it()
        {
            var (host, page) = OpenNews();
            // The add button is the first child of the list header. It is visible here because an
            // admin is logged in.
            var add = (Button)host.Run(() => ((StackLayout)List(page).Header).Children[0]);
            Assert.True(add.IsVisible);
            host.Tap(add);
            var post = Assert.IsType<PostPage>(host.CurrentPage);

            // A 2000x1200 gallery photo is stored as 1000x600. The longer side is brought down to
            // 1000 and the ratio is kept; the URL test below gets 1200x3000 down to 400x1000 the
            // same way.
            DeviceGallery.PhotoPath = host.Photo(2000, 1200);
            host.Tap(host.Run(() => Descendant<Button>(post, b => b.Text == "Wybierz zdjęcie z galerii")));
            Assert.Equal(new SKSizeI(1000, 600), StoredSize(post.Post.Image));
            // Decoding the preview's stream shows that the image on screen is the scaled one and
            // not the original.
            using (var preview = SKBitmap.Decode(((StreamImageSource)host.Find<Image>("PostImage").Source).Stream(CancellationToken.None).Result))
            {
                Assert.NotNull(preview);
                Assert.Equal(new SKSizeI(1000, 600), new SKSizeI(preview.Width, preview.Height));
            }
            var date = host.Find<DatePicker>("PostDate");
            host.Run(() =>
            {
                // The title gets surrounding spaces here so the save can be checked for trimming.
                Descendant<Entry>(post, e => e.Placeholder == "Tytuł").Text = " Nowy trener ";
                Descendant<Editor>(post, e => e.Placeholder == "Treść").Text = "Witamy trenera.";
                date.Date = new DateTime(2024, 9, 10);
            });
            // Saving pops back to the news page. The new post goes to the top, and the list still
            // shows three.
            host.Tap("SavePostButton");
            Assert.Contains("Sukces!: Nowy post został dodany", Alerts(host));
            Assert.Same(page, host.CurrentPage);
            Assert.Equal(new[] { "Nowy trener", "Post 5", "Post 4" }, Titles(host, page));
            var added = page.Posts[0];
            Assert.Equal(("Witamy trenera.", "2024.09.10"), (added.Content, added.Date));
            // The store holds the five seeded posts plus the new one. Ordinal sorting puts the new
            // title before the "Post" titles.
            Assert.Equal(new[] { "Nowy trener", "Post 1", "Post 2", "Post 3", "Post 4", "Post 5" }, StoredTitles().OrderBy(t => t));

            host.Run(async () => await Shell.Current.GoToAsync("//MainPage"));
            var home = Assert.IsType<HomePage>(host.CurrentPage);
            // After the tab switch, the home page's latest post is the new one.
            Assert.Equal("Nowy trener", home.TheLatestPost.Title);
        }

        [Fact]
        public void Admin_edits_and_saves_a_post_then_deletes_it()
        {
            var (host, page) = OpenNews();
            var post = OpenPost(host, page, "Post 5");
            // EditPostButton toggles between reading and editing. The first tap shows the form and
            // hides the read view.
            host.Tap("EditPostButton");
            Assert.True(host.Find<ScrollView>("AddEditPost").IsVisible);
            Assert.False(host.Find<ScrollView>("ReadPost").IsVisible);
            host.Run(() => Descendant<Entry>(post, e => e.Placeholder == "Tytuł").Text = "Post 5 poprawiony");
            // The reply is set before the tap that raises the question. The second tap of
            // EditPostButton asks whether to save, and this answer confirms it.
            host.Answer("Tak");
            host.Tap("EditPostButton");
            Assert.Equal("Post 5 poprawiony", host.Find<Label>("PostTitleRead").Text);
            Assert.True(host.Find<ScrollView>("ReadPost").IsVisible);
            // Going back shows the renamed post still first in the news list.
            host.Run(async () => await post.Navigation.PopAsync());
            Assert.Equal(new[] { "Post 5 poprawiony", "Post 4", "Post 3" }, Titles(host, page));

            post = OpenPost(host, page, "Post 5 poprawiony");
            host.Tap("EditPostButton");
            // Two replies: one confirms the deletion, the other dismisses the success alert.
            host.Answer("Tak", "Ok");
            host.Tap("DeletePostButton");
            Assert.Same(page, host.CurrentPage);
            Assert.Equal("Sukces!: Post został usunięty", Alerts(host).Last());
            // After the deletion the list refills to three, and Post 2 moves up into view.
            Assert.Equal(new[] { "Post 4", "Post 3", "Post 2" }, Titles(host, page));
            Assert.DoesNotContain("Post 5 poprawiony", StoredTitles());
        }

        [Fact]
        public void Post_form_refuses_missing_parts_and_a_bad_image_address_and_takes_a_good_one()
        {
            var (host, page) = OpenNews();
            host.Tap((Button)host.Run(() => ((StackLayout)List(page).Header).Children[0]));
            var post = Assert.IsType<PostPage>(host.CurrentPage);
            var fromUrl = host.Run(() => Descendant<Button>(post, b => b.Text == "Pobierz zdjęcie z adresu URL"));
            var title = host.Run(() => Descendant<Entry>(post, e => e.Placeholder == "Tytuł"));

            // Saving an empty form is refused for the image first. The URL button then refuses an
            // empty entry and then text that is not a URL, giving the three alerts in that order.
            host.Tap("SavePostButton");
            host.Tap(fromUrl);
            host.Type("UrlEntry", "zdjecie z meczu");
            host.Tap(fromUrl);
            Assert.Equal(new[] { "Uwaga!: Musisz ustawić zdjęcie posta!", "Błąd!: Musisz podać adres URL zdjęcia!", "Błąd!: Wprowadzony adres URL jest nieprawidłowy!" }, Alerts(host));

            // LeagueSite serves the photo over local HTTP only inside this block, so the fetch has
            // to finish before the block ends.
            using (var site = new LeagueSite(new Dictionary<string, byte[]> { ["/photo.png"] = File.ReadAllBytes(host.Photo(1200, 3000)) }))
            {
                host.Type("UrlEntry", site.Url + "/photo.png");
                host.Tap(fromUrl);
            }
            // 1200x3000 scales to 400x1000 (a factor of one third).
            Assert.Equal(new SKSizeI(400, 1000), StoredSize(post.Post.Image));
            // The loading indicator is hidden again once the photo has arrived.
            Assert.False(host.Find<ActivityIndicator>("LoadingPhotoIndicator").IsVisible);
            // With an image but no title, the save is refused for the title. With a title but no
            // content, it is refused for the content. Skip(3) drops the three earlier alerts.
            host.Tap("SavePostButton");
            host.Run(() => title.Text = "Tytuł");
            host.Tap("SavePostButton");
            Assert.Equal(new[] { "Uwaga!: Musisz podać tytuł!", "Uwaga!: Musisz podać treść!" }, Alerts(host).Skip(3));
            Assert.Same(post, host.CurrentPage);

            // "Nie" answers the publish question asked on leaving the form, so nothing is added
            // and the list is unchanged.
            host.Answer("Nie");
            host.Run(async () => await post.Navigation.PopAsync());
            Assert.Equal("Uwaga: Czy chcesz opublikować ten post?", Alerts(host).Last());
            Assert.Equal(new[] { "Post 5", "Post 4", "Post 3" }, Titles(host, page));
        }
    }
}
