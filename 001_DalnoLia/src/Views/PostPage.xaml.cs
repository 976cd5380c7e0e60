/*
 * Shows one post with its comment thread, and lets admins edit or delete it; the parameterless
 * constructor instead opens an empty form for creating a post. The page switches between read,
 * edit and add layouts by toggling panel visibility, and edit mode is tracked only through the
 * edit button's image source ("editButton" versus "saveButton"), which SavePost_Clicked,
 * EditPostButton_Clicked and OnDisappearing all test. Picked or downloaded images are resized,
 * uploaded, and their returned location is stored on Post before saving. Comments load once on
 * first appearance, with a date label inserted whenever the day changes between consecutive
 * messages.
 */
using DalnoLia.Controls;
using DalnoLia.Dependencies;
using DalnoLia.Helpers;
using DalnoLia.Models;
using Plugin.ImageResizer;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class PostPage : ContentPage
    {
        /// <summary>
        /// Day key ("yyyy.MM.dd") of the last date label added; an empty start means the first
        /// comment always gets a label.
        /// </summary>
        string previousDay = "";
        bool addingThePost;
        bool pageWasOpened = false;
        string newDay;
        /// <summary>
        /// Built in the read-mode constructor and bound through BindingContext, presumably by the
        /// message box; the add-mode constructor leaves it null.
        /// </summary>
        public Command SendMessageCommand { get; set; }
        public PostFirebase Post { get; set; }
        /// <summary>
        /// Read mode: fills the read-only view from the given post and mirrors its date into the
        /// picker used when editing.
        /// </summary>
        public PostPage(PostFirebase pst)
        {
            InitializeComponent();
            // Any '§' characters in the stored content become line breaks before display, and Post
            // keeps the converted text.
            pst.Content = pst.Content.Replace('§', '\n');
            Post = pst;
            PostContentRead.Text = pst.Content;
            PostImageRead.Source = pst.Image;
            PostDateRead.Text = pst.DateString;
            PostTitleRead.Text = pst.Title;
            try
            {
                // Post.Date must match "yyyy.MM.dd" exactly; anything unparsable leaves the picker
                // on the current moment instead of throwing.
                PostDate.Date = DateTime.ParseExact(pst.Date, "yyyy.MM.dd", CultureInfo.InvariantCulture);
            }
            catch
            {
                PostDate.Date = DateTime.Now;
            }

            // Only admins see the button that switches into edit mode.
            EditPostButton.IsVisible = User.IsAdmin;
            SendMessageCommand = new Command(async () => { await ExecuteSendMessage(); });

            LackOfPhoto.Text = "";

            BindingContext = this;

        }
        /// <summary>
        /// Add mode: hides the reading view and comment box, shows the editor, and sets
        /// addingThePost so OnAppearing skips loading comments and OnDisappearing offers to
        /// publish.
        /// </summary>
        public PostPage()
        {
            InitializeComponent();
            ReadPost.IsVisible = MessageBox.IsVisible = false;
            AddEditPost.IsVisible = SavePostButton.IsVisible = LoadingPhotoBox.IsVisible = true;
            addingThePost = true;
            // A fresh ID and today's date in both stored forms, "yyyy.MM.dd" for sorting and "dd
            // MMMM yyyy" for display.
            Post = new PostFirebase()
            {
                Image = "",
                Content = "",
                Date = DateTime.Today.ToString("yyyy.MM.dd"),
                ID = Guid.NewGuid().ToString(),
                DateString = DateTime.Today.ToString("dd MMMM yyyy"),
                Title = ""
            };
            BindingContext = this;
        }

        /// <summary>
        /// pageWasOpened keeps comments from loading again when the page reappears, for instance
        /// after the photo picker returns.
        /// </summary>
        protected override async void OnAppearing()
        {
            if (!pageWasOpened)
            {
                pageWasOpened = true;
                if (!addingThePost) await ReadCommentsMessages();
            }
        }

        /// <summary>
        /// Keeps the two date forms on Post in step with the picker.
        /// </summary>
        private void PostDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            Post.Date = PostDate.Date.ToString("yyyy.MM.dd");
            Post.DateString = PostDate.Date.ToString("dd MMMM yyyy");
        }

        /// <summary>
        /// Any failure while picking, resizing or uploading is swallowed here.
        /// </summary>
        private async void ChangeImage_Clicked(object sender, EventArgs e)
        {
            try
            {
                var photo = await MediaPicker.PickPhotoAsync(new MediaPickerOptions
                {
                    Title = "Wybierz zdjęcie z galerii"
                });
                var stream = await photo.OpenReadAsync();
                LackOfPhoto.Text = "";
                LoadingPhotoBox.IsVisible = LoadingPhotoIndicator.IsVisible = true;
                // The image is scaled to fit within 1000×1000 keeping its proportions before
                // upload; the stored value is whatever the storage helper returns.
                // The resizer reads the picked stream to its end, so the preview shows the resized
                // bytes, a fresh stream each time the image asks.
                byte[] resized = await CrossImageResizer.Current.ResizeImageWithAspectRatioAsync(stream, 1000, 1000);
                Post.Image = await FirebaseStorageHelper.saveFile(new MemoryStream(resized), "posts");
                PostImage.Source = ImageSource.FromStream(() => { return new MemoryStream(resized); });
                LoadingPhotoBox.IsVisible = LoadingPhotoIndicator.IsVisible = false;
            }
            catch { }
        }
        /// <summary>
        /// Downloads the image at the typed URL, then resizes and uploads it like a picked photo;
        /// PostImage shows the uploaded location rather than the original URL.
        /// </summary>
        private async void ChangeImageFromURL_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(UrlEntry.Text))
            {
                try
                {
                    LackOfPhoto.Text = "";
                    LoadingPhotoBox.IsVisible = LoadingPhotoIndicator.IsVisible = true;
                    WebClient wc = new WebClient();
                    byte[] downloadBytes = wc.DownloadData(UrlEntry.Text);
                    string imageUrl = await FirebaseStorageHelper.saveFile(new MemoryStream(await CrossImageResizer.Current.ResizeImageWithAspectRatioAsync(downloadBytes, 1000, 1000)), "posts");
                    Post.Image = imageUrl;
                    PostImage.Source = imageUrl;
                    LoadingPhotoBox.IsVisible = LoadingPhotoIndicator.IsVisible = false;
                }
                catch
                {
                    await DisplayAlert("Błąd!", "Wprowadzony adres URL jest nieprawidłowy!", "Ok");
                }
                // Runs after both success and the catch, so the loading indicator is hidden even
                // when the download or upload fails.
                LoadingPhotoBox.IsVisible = LoadingPhotoIndicator.IsVisible = false;
            }
            else await DisplayAlert("Błąd!", "Musisz podać adres URL zdjęcia!", "Ok");
        }
        /// <summary>
        /// Awaited by its callers, so their try/catch covers an insert failure here.
        /// </summary>
        private async System.Threading.Tasks.Task AddThePost(bool leavePage = true)
        {
            // Checks only title and content; SavePost_Clicked checks the image before it gets
            // here, while the OnDisappearing path does not.
            if (string.IsNullOrWhiteSpace(Post.Title))
            {
                await DisplayAlert("Uwaga!", "Musisz podać tytuł!", "Ok");
            }
            else if (string.IsNullOrWhiteSpace(Post.Content))
            {
                await DisplayAlert("Uwaga!", "Musisz podać treść!", "Ok");
            }
            else
            {
                // IsNew marks the inserted post; ReadCommentsMessages clears it on the local
                // object once the post is opened.
                Post.IsNew = true;
                try
                {
                    Post.Content = Post.Content.Trim();
                }
                catch { };
                try
                {
                    Post.Title = Post.Title.Trim();
                }
                catch { }
                // If the insert throws, nothing after it runs, so addingThePost stays true and
                // leaving the page offers to publish again.
                await FirestorePost.Insert(Post);
                // Cleared right after a successful insert so OnDisappearing does not prompt to
                // publish the same post twice.
                addingThePost = false;
                await DisplayAlert("Sukces!", "Nowy post został dodany", "Ok");
                MessagingCenter.Send<object>(Application.Current, "ReloadPosts");
                // The push notification is sent on a background thread that is not awaited, so a
                // slow send never holds up the page.
                new Thread(delegate ()
                {
                    Thread.CurrentThread.IsBackground = true;
                    SendPushNotification.SendNotification("Posts", "Nowy post!", Post.Title);
                }).Start();
                // Records the publication time and marks posts as seen by this user, then pushes
                // the notification data.
                LastAddedTimes.LastPostTime = DateTime.Now.ToString("yyyy.MM.dd.HH.mm");
                User.SaveLastOpenedTime("lastTimePosts");
                await FirestoreNotifications.Update();
                // OnDisappearing passes false because the page is already going away; navigation
                // is animated everywhere except Android.
                if (leavePage)
                    await Navigation.PopAsync(App.isAndroid == false);
            }
        }

        /// <summary>
        /// Publishes in add mode or saves in edit mode, chosen by the edit button's current image;
        /// the image is required in both cases.
        /// </summary>
        private async void SavePost_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Post.Image))
            {
                await DisplayAlert("Uwaga!", "Musisz ustawić zdjęcie posta!", "Ok");
            }
            else if (string.IsNullOrWhiteSpace(Post.Title))
            {
                await DisplayAlert("Uwaga!", "Musisz podać tytuł!", "Ok");
            }
            else if (string.IsNullOrWhiteSpace(Post.Content))
            {
                await DisplayAlert("Uwaga!", "Musisz podać treść!", "Ok");
            }
            else
            {
                try
                {
                    if (EditPostButton.Source.ToString().Contains("saveButton"))
                        await SaveChanges();
                    else
                        await AddThePost();
                }
                catch
                {
                    await DisplayAlert("Błąd!", "Nie udało się dodać posta", "Ok");
                }
            }
        }

        /// <summary>
        /// Acts as a toggle: in read mode it opens the editor; in edit mode it asks whether to
        /// save, and declining returns to the read view without saving.
        /// </summary>
        private async void EditPostButton_Clicked(object sender, EventArgs e)
        {
            if (EditPostButton.Source.ToString().Contains("editButton"))
            {
                ReadPost.IsVisible = MessageBox.IsVisible = false;
                AddEditPost.IsVisible = DeletePostButton.IsVisible = true;
                EditPostButton.Source = SavePostButton.Source = "saveButton.png";
            }
            else
            {
                bool response = await DisplayAlert("Uwaga!", "Czy chcesz zapisać zmiany?", "Tak", "Nie");
                if (response)
                    await SaveChanges();
                else
                {
                    AddEditPost.IsVisible = false;
                    MessageBox.IsVisible = ReadPost.IsVisible = true;
                    EditPostButton.Source = "editButton.png";
                }
            }
        }
        /// <summary>
        /// Asks for confirmation before deleting; after a successful delete the other pages are
        /// told to reload their posts.
        /// </summary>
        private async void Delete_Clicked(object sender, EventArgs e)
        {
            bool response = await DisplayAlert("Uwaga!", "Czy na pewno chcesz usunąć ten post?", "Tak", "Nie");
            if (response)
            {
                try
                {
                    await FirestorePost.Delete(Post);
                    await DisplayAlert("Sukces!", "Post został usunięty", "Ok");
                    MessagingCenter.Send<object>(Application.Current, "ReloadPosts");
                    // Leaves edit mode, so leaving the page offers no save of the deleted post.
                    EditPostButton.Source = "editButton.png";
                    await Navigation.PopAsync(App.isAndroid == false);
                }
                catch
                {
                    await DisplayAlert("Błąd!", "Nie udało się usunąć posta", "Ok");
                }
            }
        }
        /// <summary>
        /// Validates, trims and updates the existing post, then copies the saved values into the
        /// read view and returns to read mode.
        /// </summary>
        private async System.Threading.Tasks.Task SaveChanges()
        {
            if (string.IsNullOrWhiteSpace(Post.Image))
            {
                await DisplayAlert("Uwaga!", "Musisz ustawić zdjęcie!", "Ok");
            }
            else if (string.IsNullOrWhiteSpace(Post.Title))
            {
                await DisplayAlert("Uwaga!", "Musisz podać tytuł!", "Ok");
            }
            else if (string.IsNullOrWhiteSpace(Post.Content))
            {
                await DisplayAlert("Uwaga!", "Musisz podać treść!", "Ok");
            }
            else
            {
                // AddedTime is overwritten with the save moment in "yyyy.MM.dd.HH.mm" form on
                // every save.
                Post.AddedTime = DateTime.Now.ToString("yyyy.MM.dd.HH.mm");
                try
                {
                    Post.Content = Post.Content.Trim();
                }
                catch { };
                try
                {
                    Post.Title = Post.Title.Trim();
                }
                catch { }
                await FirestorePost.Update(Post);
                await DisplayAlert("Sukces!", "Zmiany zostały zapisane", "Ok");
                MessagingCenter.Send<object>(Application.Current, "ReloadPosts");
                // The read view is refreshed from Post here because the constructor copied the
                // values only once.
                PostContentRead.Text = Post.Content;
                PostImageRead.Source = Post.Image;
                PostDateRead.Text = Post.DateString;
                PostTitleRead.Text = Post.Title;
                AddEditPost.IsVisible = DeletePostButton.IsVisible = false;
                MessageBox.IsVisible = ReadPost.IsVisible = true;
                EditPostButton.Source = "editButton.png";
                LastAddedTimes.LastPostTime = DateTime.Now.ToString("yyyy.MM.dd.HH.mm");
                await FirestoreNotifications.Update();
            }
        }
        /// <summary>
        /// Reads newDay, set by the caller for the current message, and adds a "dd MMMM" label only
        /// when it differs from the last one shown.
        /// </summary>
        private void AddDateLabel()
        {
            if (previousDay != newDay)
            {
                ListOfComments.Children.Add(CreateDateLabel(DateTime.ParseExact(newDay, "yyyy.MM.dd", CultureInfo.InvariantCulture).ToString("dd MMMM")));
                previousDay = newDay;
            }
        }

        /// <summary>
        /// Builds the comment list in the order the messages are returned, resolving each author as
        /// the current user, a team member, or a fan looked up one by one.
        /// </summary>
        private async System.Threading.Tasks.Task ReadCommentsMessages()
        {
            List<MessageFirebase> messages = await FirestoreMessage.ReadMessages("Post", Post.ID);
            Post.IsNew = false;
            // -1 means no message has been shown yet; 0 or 1 only mark that at least one was,
            // which decides LackOfComments below.
            int user_somebody = -1;
            foreach (var message in messages)
            {
                try
                {
                    // Stored dates have the form "yyyy.MM.dd.HH:mm": the first 10 characters are
                    // the day key, and from index 11 on is "HH:mm", which is all the bubble shows.
                    newDay = message.Date.Substring(0, 10);
                    message.Date = message.Date.Substring(11);
                    // The current user's own messages use the local profile and the user bubble
                    // style and skip the author lookup.
                    if (message.AuthorID == User.ID)
                    {
                        message.PlayerFirebase = new PlayerFirebase { Name = User.name, Image = User.profileImage };
                        UserMessage messageToAdd = new UserMessage { Message = message };
                        user_somebody = 0;
                        AddDateLabel();
                        ListOfComments.Children.Add(messageToAdd);
                        continue;
                    }
                    // Team members come from the preloaded dictionary; everyone else needs a fan
                    // read, and a failure there drops only that message via the catch.
                    if (Constants.TeamMembers.ContainsKey(message.AuthorID))
                    {
                        message.PlayerFirebase = Constants.TeamMembers[message.AuthorID];
                    }
                    else
                    {
                        FanFirebase fan = await FirestoreFan.ReadTheFan(message.AuthorID);
                        message.PlayerFirebase = new PlayerFirebase { Name = fan.Name, Image = fan.ProfileImage };
                    }
                    user_somebody = 1;
                    SomebodyMessage somebodyMessageToAdd = new SomebodyMessage { Message = message };
                    AddDateLabel();
                    ListOfComments.Children.Add(somebodyMessageToAdd);
                }
                catch { }
            }
            ListOfComments.IsVisible = true;
            // The "no comments" notice shows only if every message failed or none exist.
            LackOfComments.IsVisible = user_somebody == -1;
        }
        /// <summary>
        /// Sends the typed comment, adds it to the list immediately, and starts an activity entry
        /// for players; an empty or blank message does nothing.
        /// </summary>
        private async System.Threading.Tasks.Task ExecuteSendMessage()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(MessageBox.MessageText))
                {
                    LackOfComments.IsVisible = false;
                    // Uses the same day logic as AddDateLabel but with the current date, so a new
                    // comment on a later day gets its own label.
                    newDay = DateTime.Now.ToString("yyyy.MM.dd");
                    if (previousDay != newDay)
                    {
                        ListOfComments.Children.Add(CreateDateLabel(DateTime.Now.ToString("dd MMMM")));
                        previousDay = newDay;
                    }
                    MessageFirebase message = new MessageFirebase
                    {
                        ID = Guid.NewGuid().ToString(),
                        AuthorID = User.ID,
                        Content = MessageBox.MessageText.Trim(),
                        Date = $"{DateTime.Now.ToString("yyyy.MM.dd.HH:mm")}"
                    };
                    // The full "yyyy.MM.dd.HH:mm" stamp is stored; only afterwards is the local
                    // copy cut down to "HH:mm" for display.
                    await FirestoreMessage.Insert("Post", Post.ID, message);
                    NewActivity.InsertAcrivityForAllPlayers(User.name + ": " + message.Content, "Post: " + Post.Title, "Message", "Posts");
                    message.Date = $"{DateTime.Now.ToString("HH:mm")}";
                    message.PlayerFirebase = new PlayerFirebase { Name = User.name, Image = User.profileImage };
                    var messageToAdd = new UserMessage { Message = message };
                    ListOfComments.Children.Add(messageToAdd);
                    MessageBox.MessageText = "";
                    // Not awaited: the scroll to the new message runs while the method finishes.
                    ReadPost.ScrollToAsync(messageToAdd, ScrollToPosition.End, true);
                }

            }
            catch { }
        }
        /// <summary>
        /// Centered day label between comments, with wider margins on tablets.
        /// </summary>
        private Label CreateDateLabel(string date)
        {
            return new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(70, 9) : new Thickness(40, 5),
                FontFamily = "MainFontBold",
                MaxLines = 100,
                Text = date
            };
        }
        /// <summary>
        /// Leaving the page in edit mode offers to save, and leaving an unpublished new post offers
        /// to publish it; both dialogs are awaited before the base call.
        /// </summary>
        protected override async void OnDisappearing()
        {
            if (EditPostButton.Source.ToString().Contains("saveButton"))
            {
                var response = await DisplayAlert("Uwaga", "Czy chcesz zapisać zmiany?", "Tak", "Nie");
                if (response)
                {
                    await SaveChanges();
                }
            }
            else if (addingThePost)
            {
                var response = await DisplayAlert("Uwaga", "Czy chcesz opublikować ten post?", "Tak", "Nie");
                if (response)
                {
                    try
                    {
                        // leavePage is false because the page is already being left, so AddThePost
                        // must not pop it again.
                        await AddThePost(false);
                    }
                    catch
                    {
                        await DisplayAlert("Błąd!", "Nie udało się dodać posta", "Ok");
                    }
                }
            }
            // Called after any prompt and save have finished, because every earlier step is
            // awaited.
            base.OnDisappearing();
        }
    }
}
