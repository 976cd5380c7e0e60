/*
 * Runs the training details page: it switches between the presence list and the chat, lets an
 * admin mark a player present or absent, saves a new or edited training, and loads and sends
 * training messages. Presence is held in three in-memory lists (present, absent, undefined). These
 * lists are mirrored in each player's training-ID sets and in the training's "§"-separated ID
 * strings. Each presence click moves a player between the lists, saves the training, then saves
 * the player. Saving rebuilds the training from the edit fields, updates the affected players,
 * refreshes Constants.Trainings and broadcasts "ReloadTrainings". Chat loading and sending share
 * previousDay/newDay, so a day header is added only when the day changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalnoLia.Models;
using DalnoLia.Dependencies;
using FFImageLoading.Forms;
using Xamarin.Forms.PancakeView;
using DalnoLia.Helpers;
using FFImageLoading;
using DalnoLia.Controls;
using System.Globalization;
using System.Threading.Tasks;
using DalnoLia.Renderers;

namespace DalnoLia.Views
{
    public partial class TrainingDetailsPage : ContentPage
    {
        /// <summary>
        /// Leaves edit mode and shows the read-only player view. The edited title and description
        /// are copied into their display labels so they show the latest values. The edit button is
        /// shown only to admins and its icon is reset to the edit image.
        /// </summary>
        void SwitchToNormalPage()
        {
            ActionText.Text = "Informacje o treningu";
            EditTraining.IsVisible = (User.IsAdmin);
            editing = false;
            EditTraining.Source = "editButton.png";
            TrainingTitleLabel.Text = TrainingTitle.Text;
            TrainingDescriptionForPlayers.Text = TrainingDescription.Text;
            // The edit inputs and the chat are hidden. The chat comes back only through
            // Messages_Tapped, which also brings back the message box.
            TheMessagesView.IsVisible = MessageBox.IsVisible = TrainingDate.IsVisible = TrainingTitle.IsVisible = TrainingTime.IsVisible = TrainingPlace.IsVisible = DeleteTraining.IsVisible = AddTrainingButton.IsVisible = TrainingDescription.IsVisible = false;
            ExpandButton.IsVisible = ListMessagesSwitcher.IsVisible = ThePresencesView.IsVisible = MessagesSwitcher.IsVisible = PrecenceListSwitcher.IsVisible = TrainingTitleLabel.IsVisible =
            TrainingPlaceForPlayers.IsVisible = TrainingDescriptionForPlayers.IsVisible = true;

            // The description block is hidden when the stored description is blank, so an empty
            // section is never shown.
            if (string.IsNullOrWhiteSpace(trainingFirebase.Description))
            {
                DescriptionLayout.IsVisible = false;
            }

        }

        /// <summary>
        /// Makes the presence tab active: its underline is shown and its label made bold, while the
        /// chat view and message box are hidden. The scroll margin is reset because no message box
        /// is at the bottom.
        /// </summary>
        private void Presences_Tapped(object sender, EventArgs e)
        {
            PresencesBoxView.Opacity = 1;
            PresencesLabel.FontFamily = "MainFontBold";

            MessagesBoxView.Opacity = 0;
            MessagesLabel.FontFamily = "MainFont";

            TheMessagesView.IsVisible = MessageBox.IsVisible = false;
            ThePresencesView.IsVisible = true;
            ScrollV.Margin = new Thickness(0, 0, 0, 0);
        }
        /// <summary>
        /// Makes the chat tab active. Messages are read only on the first visit; later visits just
        /// show the list already built.
        /// </summary>
        private async void Messages_Tapped(object sender, EventArgs e)
        {
            PresencesBoxView.Opacity = 0;
            PresencesLabel.FontFamily = "MainFont";

            MessagesBoxView.Opacity = 1;
            MessagesLabel.FontFamily = "MainFontBold";

            ThePresencesView.IsVisible = false;

            if (!loadedMessages)
            {
                // The flag is set before the await, so a second tap while loading does not start a
                // second read and add every message twice.
                loadedMessages = true;
                await ReadMessages();
            }

            TheMessagesView.IsVisible = MessageBox.IsVisible = true;
            // The 50-unit bottom margin keeps the last message above the message box that sits at
            // the bottom of the page.
            ScrollV.Margin = new Thickness(0, 0, 0, 50);
        }

        /// <summary>
        /// Shows the empty-list placeholder when the currently chosen presence list has no players.
        /// The chosen list is not stored anywhere; it is read from which tab label has the bold
        /// font. This is why ReloadPresents, ReloadAbsent and ReloadUndefinied set the fonts before
        /// calling this.
        /// </summary>
        void SetNoPlayersAnimation()
        {
            if(PresentLabel.FontFamily=="MainFontBold")
            {
                EmptyList.IsVisible = (PresentPlayers.Count < 1);
            }
            else if (AbsentLabel.FontFamily == "MainFontBold")
            {
                EmptyList.IsVisible = (AbsentPlayers.Count < 1);
            }
            else
            {
                EmptyList.IsVisible = (UndefiniedPlayers.Count < 1);
            }
        }

        /// <summary>
        /// Sets the text colours of the present and absent buttons in the admin's change-presence
        /// window; both default to white.
        /// </summary>
        void SetFontsColorsAdminEdited(string present = "#ffffff", string absent = "#ffffff")
        {
            PresentButtonLabel2.TextColor = Color.FromHex(present);
            AbsentButtonLabel2.TextColor = Color.FromHex(absent);

        }

        void SetFontsFamilyAdminEdited(string present = "MainFontBold", string absent = "MainFontBold")
        {
            PresentButtonLabel2.FontFamily = present;
            AbsentButtonLabel2.FontFamily = absent;

        }

        /// <summary>
        /// Sets the background colours of the two buttons; both default to the dark theme colour.
        /// </summary>
        void SetFramesColorsAdminEdited(string present = "#093A4E", string absent = "#093A4E")
        {
            PresentButton2.BackgroundColor = Color.FromHex(present);
            AbsentButton2.BackgroundColor = Color.FromHex(absent);
        }

        /// <summary>
        /// Highlights the present choice: a white present button with dark text, and a dark absent
        /// button with white text. AbsentAdminEdited is its mirror image.
        /// </summary>
        void PresentAdminEdited()
        {
            SetFontsColorsAdminEdited("#093A4E", "#ffffff");
            SetFontsFamilyAdminEdited("MainFontBold", "MainFontBold");
            SetFramesColorsAdminEdited("#FFFFFF", "#093A4E");
        }

        /// <summary>
        /// Admin marks the player carried by the button's CommandParameter as present. If the
        /// sender is not a Button, the exception is swallowed and the previously selected player
        /// stays in use. Nothing changes if the player is already present; the window is closed
        /// either way.
        /// </summary>
        async void PresentAdminEdited_Clicked(object sender, EventArgs e)
        {
            try
            {
                SelectedPlayer = (sender as Button).CommandParameter as PlayerFirebase;
            }
            catch
            {

            }
            if (!PresentPlayers.Contains(SelectedPlayer))
            {
                PresentAdminEdited();
                try
                {
                    // The player is removed from both other lists before being added here, so a
                    // player sits in only one of the three lists.
                    UndefiniedPlayers.Remove(SelectedPlayer);
                }
                catch
                {

                }
                try
                {
                    AbsentPlayers.Remove(SelectedPlayer);
                }
                catch
                {

                }
      
                PresentPlayers.Add(SelectedPlayer);

                try
                {
                    // The player's own training sets are changed to match: this training's ID is
                    // added to the present set and dropped from the other two.
                    SelectedPlayer.PresentTrainingsSet.Add(trainingFirebase.ID);
                }
                catch
                {

                }
                try
                {
                    SelectedPlayer.UndefiniedTrainingsSet.Remove(trainingFirebase.ID);
                }
                catch
                {

                }
                try
                {
                    SelectedPlayer.AbsentTrainingsSet.Remove(trainingFirebase.ID);
                }
                catch
                {

                }

                // The training's presence strings are saved before the player record.
                // UpdateThePresenceLists also hides the window and refreshes the empty-list
                // placeholder.
                await UpdateThePresenceLists();
                await FirestorePlayer.Update(SelectedPlayer);

                // A notice is sent to every player only when the training is still in the future
                // and the signed-in account is not the fixed test account.
                if (DateTime.Compare(trainingFirebase.DateDateTime, DateTime.Now) > 0 && User.email != "tester@mail.example")
                {
                    NewActivity.InsertAcrivityForAllPlayers($"{(SelectedPlayer.Name)} będzie na treningu", $"{trainingFirebase.Title}, {trainingTime}", "Training Presence", "Presences");
                }

            }

                ChangeThePresenceWindow.IsVisible = false;
     
        }


        void AbsentAdminEdited()
        {
            SetFontsColorsAdminEdited("#ffffff", "#093A4E");
            SetFontsFamilyAdminEdited("MainFontBold", "MainFontBold");
            SetFramesColorsAdminEdited("#093A4E", "#FFFFFF");
        }

        /// <summary>
        /// Mirror of PresentAdminEdited_Clicked: the player is moved into the absent list and sets,
        /// and the same save-and-notify steps follow.
        /// </summary>
        async void AbsentAdminEdited_Clicked(object sender, EventArgs e)
        {
            try
            {

                SelectedPlayer = (sender as Button).CommandParameter as PlayerFirebase;
            }
            catch
            {

            }
            if (!AbsentPlayers.Contains(SelectedPlayer))
            {
                AbsentAdminEdited();

                try
                {
                    UndefiniedPlayers.Remove(SelectedPlayer);
                }
                catch
                {

                }
                try
                {
                    PresentPlayers.Remove(SelectedPlayer);
                }
                catch
                {

                }

                AbsentPlayers.Add(SelectedPlayer);


                try
                {
                    SelectedPlayer.PresentTrainingsSet.Remove(trainingFirebase.ID);
                }
                catch
                {

                }
                try
                {
                    SelectedPlayer.UndefiniedTrainingsSet.Remove(trainingFirebase.ID);
                }
                catch
                {

                }
                try
                {
                    SelectedPlayer.AbsentTrainingsSet.Add(trainingFirebase.ID);
                }
                catch
                {

                }

                await UpdateThePresenceLists();
                await FirestorePlayer.Update(SelectedPlayer);

                if (DateTime.Compare(trainingFirebase.DateDateTime, DateTime.Now) > 0&&User.email!= "tester@mail.example")
                {
                    NewActivity.InsertAcrivityForAllPlayers($"{SelectedPlayer.Name} nie będzie na treningu", $"{trainingFirebase.Title}, {trainingTime}", "Training Presence", "Presences");
                }


            }
                ChangeThePresenceWindow.IsVisible = false;
        }

        /// <summary>
        /// Saves presence to the training document. Only absent and present IDs are stored. Each
        /// list is joined with "§" and given a trailing "§", so IDs "a" and "b" give "a§b§" and an
        /// empty list gives "§", the same form SaveTraining writes.
        /// </summary>
        async Task UpdateThePresenceLists()
        {
            ChangeThePresenceWindow.IsVisible = false;

            trainingFirebase.Absents = string.Join("§", AbsentPlayers.Select(x => x.ID)) + "§";
            trainingFirebase.Presents = string.Join("§", PresentPlayers.Select(x => x.ID)) + "§";


            await FirestoreTraining.UpdatePresence(trainingFirebase);

            // When the edited player is the signed-in user and the page is in neither add nor edit
            // mode, the user's presence icon on this training is recomputed. "ReloadTrainings" is
            // then broadcast so pages listening for it can refresh.
            if (User.ID == SelectedPlayer.ID)
            {
                if (!adding && !editing)
                {

                if (trainingFirebase.Presents.Contains(User.ID))
                {
                    trainingFirebase.PlayerPresence = "tick.png";
                }
                else if (trainingFirebase.Absents.Contains(User.ID))
                {
                    trainingFirebase.PlayerPresence = "crossed.png";
                }
                else
                {
                    trainingFirebase.PlayerPresence = "nothing.png";
                }
                    try
                    {
                        MessagingCenter.Send<object>(Application.Current, "ReloadTrainings");
                    }
                    catch
                    {

                    }

                }
            }


            SetNoPlayersAnimation();
        }

        /// <summary>
        /// Shows the present-players list and makes its tab bold. The bold font is what
        /// SetNoPlayersAnimation uses to decide which list to check, so the font must be set before
        /// that call.
        /// </summary>
        void ReloadPresents()
        {
            AbsentLabel.FontFamily = UndefiniedLabel.FontFamily = "MainFont";
            PresentLabel.FontFamily = "MainFontBold";

            ListOfUndefiniedPlayers.IsVisible = ListOfAbsentPlayers.IsVisible = false;
            ListOfPresentPlayers.IsVisible = true;
            SetNoPlayersAnimation();
        }

        void ReloadUndefinied()
        {
            AbsentLabel.FontFamily = PresentLabel.FontFamily = "MainFont";
            UndefiniedLabel.FontFamily = "MainFontBold";

            ListOfPresentPlayers.IsVisible = ListOfAbsentPlayers.IsVisible = false;
            ListOfUndefiniedPlayers.IsVisible = true;
            SetNoPlayersAnimation();
        }

        void ReloadAbsent()
        {
            AbsentLabel.FontFamily = "MainFontBold";
            UndefiniedLabel.FontFamily = PresentLabel.FontFamily = "MainFont";

            ListOfPresentPlayers.IsVisible = ListOfUndefiniedPlayers.IsVisible = false;
            ListOfAbsentPlayers.IsVisible = true;
            SetNoPlayersAnimation();
        }

        /// <summary>
        /// Removes this training's ID from the matching set of each player in the three lists and
        /// saves each player in turn, awaiting every update before the next. Being async void, its
        /// caller cannot await it or see its exceptions.
        /// </summary>
        async void RemoveTrainingFromPlayers()
        {
            foreach (PlayerFirebase x in UndefiniedPlayers)
            {
                try
                {
                    x.UndefiniedTrainingsSet.Remove(trainingFirebase.ID);
                }
                catch
                {

                }
                await FirestorePlayer.Update(x);
            }

            foreach (PlayerFirebase x in AbsentPlayers)
            {
                try
                {
                    x.AbsentTrainingsSet.Remove(trainingFirebase.ID);
                }
                catch
                {

                }
                await FirestorePlayer.Update(x);
            }

            foreach (PlayerFirebase x in PresentPlayers)
            {
                try
                {
                    x.PresentTrainingsSet.Remove(trainingFirebase.ID);
                }
                catch
                {

                }
                await FirestorePlayer.Update(x);
            }
        }
        /// <summary>
        /// Checks that place and title are filled in, then saves the training. In edit mode the
        /// existing ID is kept and the training is updated; otherwise a new GUID is used and the
        /// training is inserted. On success the page returns to the read-only view. The page is
        /// popped only after adding, and only when leavePage is true.
        /// </summary>
        private async Task SaveTraining(bool leavePage = true)
        {

            if (string.IsNullOrWhiteSpace(TrainingPlace.Text))
            {
                await DisplayAlert("Uwaga", $"Musisz podać miejsce treningu", "Ok");
            }
            else if (string.IsNullOrWhiteSpace(TrainingTitle.Text))
            {
                await DisplayAlert("Uwaga", $"Musisz podać nazwę treningu", "Ok");
            }
            else
            {

                string trainingID = Guid.NewGuid().ToString();

                if (editing)
                {
                    trainingID = trainingFirebase.ID;
                }

                // usedPlayers collects everyone already marked present or absent. Later, every
                // current team member who passes CheckIfPlayer and is not in this set gets the
                // training in their undefined set.
                HashSet<string> usedPlayers = new HashSet<string>();

                string absentsString = "";
                foreach (PlayerFirebase x in AbsentPlayers)
                {
                    absentsString += $"{x.ID}§";
                    usedPlayers.Add(x.ID);


                    x.AbsentTrainingsSet.Add(trainingID);
                    await FirestorePlayer.Update(x);
                }
                // An empty list is stored as a single "§", matching the form
                // UpdateThePresenceLists writes.
                if (string.IsNullOrWhiteSpace(absentsString))
                {
                    absentsString = "§";
                }

                string presentsString = "";
                foreach (PlayerFirebase x in PresentPlayers)
                {
                    presentsString += $"{x.ID}§";
                    usedPlayers.Add(x.ID);

                    x.PresentTrainingsSet.Add(trainingID);
                    await FirestorePlayer.Update(x);
                }
                if (string.IsNullOrWhiteSpace(presentsString))
                {
                    presentsString = "§";
                }

                foreach (PlayerFirebase x in Enumerable.Where(Constants.TeamMembers.Values, x => x.StillInTheTeam == 1 && HelpFunctions.CheckIfPlayer(x.Position)))
                {
                    if (!usedPlayers.Contains(x.ID))
                    {
                        x.UndefiniedTrainingsSet.Add(trainingID);
                        await FirestorePlayer.Update(x);
                    }
                }

                // Date is the chosen day plus the text of the time label, as "yyyy.MM.dd HH:mm".
                // When the description still holds the placeholder text, it is stored as empty.
                TrainingFirebase training = new TrainingFirebase()
                {
                    ID = trainingID,
                    Date = TrainingDate.Date.ToString("yyyy.MM.dd") + " " + TimeLabel.Text,
                    DateString = TrainingDate.Date.ToString("dd MMMM"),
                    TimeString = TrainingDate.Date.ToString("HH:mm"),
                    Title = TrainingTitle.Text,
                    Description = TrainingDescription.Text == "(opcjonalne)" ? "" : TrainingDescription.Text,
                    Location = TrainingPlace.Text,
                    Absents = absentsString,
                    Presents = presentsString,
                    AddedTime = DateTime.Now.ToString("yyyy.MM.dd.HH.mm")
                };
                // Month is the month name plus the year. Substring(3) skips the "dd " part of
                // DateString, and the first four characters of Date are the year.
                training.Month = training.DateString.Substring(3) + " " + training.Date.Substring(0, 4);

                // From here trainingFirebase refers to the new object, so later reads, such as the
                // presence icon and the notice text, use the saved values.
                trainingFirebase = training;
                trainingTime = DateTime.ParseExact(training.Date, "yyyy.MM.dd HH:mm", CultureInfo.InvariantCulture).ToString("dd.MM, HH:mm");
                // DateString and TimeString are recomputed from the parsed date, which includes
                // the time from the label. The date picker's value on its own carries only the
                // day.
                training.DateDateTime = DateTime.ParseExact(training.Date, "yyyy.MM.dd HH:mm", CultureInfo.InvariantCulture);
                training.DateString = training.DateDateTime.ToString("dd MMMM");
                training.TimeString = training.DateDateTime.ToString("HH:mm");

                if (editing)
                {
                    training.IsNew = true;
                    LastAddedTimes.LastTrainigTime = DateTime.Now.ToString("yyyy.MM.dd.HH.mm");

                    await FirestoreNotifications.Update();

                    // In edit mode, an "update" notice is offered only for the latest season, and
                    // only if the admin confirms in the dialog.
                    if (Constants.Season == Constants.TheLatestSeason && await DisplayAlert("Powiadomienie", "Czy chcesz wysłać powiadomienie o dokonanych zmianach?", "Tak", "Nie"))
                    {
                        NewActivity.InsertAcrivityForAllPlayers("Zmiany w treningu!", $"{trainingFirebase.Title}, {trainingTime}", "Training Adding", "Trainings");

                    }
                    await FirestoreTraining.Update(training);
                    try
                    {
                        // The cached copy with the same ID is replaced. The cache is then rebuilt
                        // ordered by Date descending; the zero-padded "yyyy.MM.dd HH:mm" strings
                        // sort in time order.
                        Constants.Trainings.RemoveWhere(x => x.ID == trainingFirebase.ID);
                    }
                    catch
                    {

                    }
                    Constants.Trainings.Add(training);
                    Constants.Trainings = new HashSet<TrainingFirebase>(Constants.Trainings.OrderByDescending(x => x.Date).ToList());

                    try
                    {
                        MessagingCenter.Send<object>(Application.Current, "ReloadTrainings");
                    }
                    catch
                    {

                    }

                    User.SaveLastOpenedTime("lastTimeTrainings");
                    await DisplayAlert("Sukces!", "Zmiany zostały zapisane", "Ok");
                    savedChanges = true;


                }
                else
                {
                    training.IsNew = true;

                    // For a new training, the creator's presence icon is set only when the
                    // signed-in user is a player. It shows a tick, a cross or nothing, depending
                    // on which presence string holds their ID.
                    if(User.playerFirebase.IsPlayer)
                    {
                        if (trainingFirebase.Presents.Contains(User.ID))
                        {
                            trainingFirebase.PlayerPresence = "tick.png";
                        }
                        else if (trainingFirebase.Absents.Contains(User.ID))
                        {
                            trainingFirebase.PlayerPresence = "crossed.png";
                        }
                        else
                        {
                            trainingFirebase.PlayerPresence = "nothing.png";
                        }
                    }

                    await FirestoreTraining.Insert(training);

                    try
                    {
                        Constants.Trainings.Add(training);
                        Constants.Trainings = new HashSet<TrainingFirebase>(Constants.Trainings.OrderByDescending(x => x.Date).ToList());
                    }
                    catch
                    {

                    }
                    try
                    {
                        MessagingCenter.Send<object>(Application.Current, "ReloadTrainings");
                    }
                    catch
                    {

                    }

                    adding = false;
                    if (Constants.Season == Constants.TheLatestSeason)
                    {
                        // A "new training" notice goes to all players only for the latest season.
                        NewActivity.InsertAcrivityForAllPlayers("Nowy trening!", $"{trainingFirebase.Title}, {trainingTime}", "Training Adding", "Trainings");
                    }

                    LastAddedTimes.LastTrainigTime = DateTime.Now.ToString("yyyy.MM.dd.HH.mm");

                    await FirestoreNotifications.Update();

                    User.SaveLastOpenedTime("lastTimeTrainings");

                    await DisplayAlert("Sukces!", string.Format("Trening został dodany"), "Ok");
                    savedChanges = true;

                    if (leavePage)
                    {
                        await Navigation.PopAsync(!App.isAndroid);
                    }
                }

                SwitchToNormalPage();
            }
        }

        /// <summary>
        /// Adds a day header to the chat when newDay differs from the last header written.
        /// previousDay is then updated, so messages from the same day share one header.
        /// </summary>
        void AddDateLabel()
        {
            if (previousDay != newDay)
            {
                ListOfMessages.Children.Add(AddANewDate(DateTime.ParseExact(newDay, "yyyy.MM.dd", CultureInfo.InvariantCulture).ToString("dd MMMM")));
                previousDay = newDay;
            }
        }

        /// <summary>
        /// Reads this training's messages and builds the chat. Messages are kept only if written by
        /// the signed-in user or by a known team member. A message that throws is skipped on its
        /// own without stopping the loop. Afterwards the view scrolls to the last added message, or
        /// shows the empty placeholder if none was added.
        /// </summary>
        async Task ReadMessages()
        {

            List<MessageFirebase> messages = await FirestoreMessage.ReadMessages("Training", trainingFirebase.ID);

            UserMessage userMessageToScroll = new UserMessage();
            SomebodyMessage somebodyMessageToScroll = new SomebodyMessage();
            // Records which kind of message was added last: -1 for none, 0 for the user's own, 1
            // for someone else's. This decides which control to scroll to at the end.
            int user_somebody = -1;

            foreach (MessageFirebase message in messages)
            {
                try
                {

                    // Stored dates look like "yyyy.MM.dd.HH:mm:ss". The first 10 characters are
                    // the day and the rest, from index 11, is the time. "2025.03.07.18:30:00"
                    // gives day "2025.03.07" and time "18:30", shown from Time as the chats show it.
                    newDay = message.Date.Substring(0, 10);
                    message.Time = message.Date.Substring(11, 5);

                    if (message.AuthorID == User.ID)
                    {

                        // The user's own messages get the user's profile attached and use the
                        // user-message layout.
                        message.PlayerFirebase = User.playerFirebase;
                        userMessageToScroll = new UserMessage() { Message = message };
                        user_somebody = 0;

                        AddDateLabel();

                        ListOfMessages.Children.Add(userMessageToScroll);
                    }
                    else
                    {
                        // Messages from authors not in Constants.TeamMembers are left out
                        // entirely.
                        if (Constants.TeamMembers.ContainsKey(message.AuthorID))
                        {

                            message.PlayerFirebase = Constants.TeamMembers[message.AuthorID];
                            somebodyMessageToScroll = new SomebodyMessage() { Message = message };
                            user_somebody = 1;

                            AddDateLabel();

                            ListOfMessages.Children.Add(somebodyMessageToScroll);
                        }
                    }


                }
                catch
                {

                }

            }
            LoadingMessages.IsVisible = false;
            TheMessagesView.IsVisible = MessageBox.IsVisible = ListOfMessages.IsVisible = true;
            ScrollV.Margin = new Thickness(0, 0, 0, 50);

            await Task.Delay(250);
            if (user_somebody == 0)
            {
                await ScrollV.ScrollToAsync(userMessageToScroll, ScrollToPosition.End, true);
            }
            else if (user_somebody == 1)
            {
                await ScrollV.ScrollToAsync(somebodyMessageToScroll, ScrollToPosition.End, true);
            }
            else
            {
                EmptyMessagesList.IsVisible = true;
            }
        }

        /// <summary>
        /// Sends the typed message unless it is blank. A day header is added first if the day has
        /// changed since the last one. The message is stored under this training, and every player
        /// gets a notice with the author's name and the text. The message is then shown at once
        /// from local data, without re-reading, the box is cleared and the view scrolls to it.
        /// </summary>
        private async Task ExecuteSendMessage()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(MessageBox.MessageText))
                {
                    EmptyMessagesList.IsVisible = false;
                    newDay = DateTime.Now.ToString("yyyy.MM.dd");
                    if (previousDay != newDay)
                    {
                        ListOfMessages.Children.Add(AddANewDate(DateTime.Now.ToString("dd MMMM")));
                        previousDay = newDay;
                    }
                    MessageFirebase theMessage = new MessageFirebase()
                    {
                        ID = Guid.NewGuid().ToString(),
                        AuthorID = User.playerFirebase.ID,
                        Content = MessageBox.MessageText.Trim(),
                        Date = DateTime.Now.ToString("yyyy.MM.dd.HH:mm:ss")
                    };

                    await FirestoreMessage.Insert("Training", trainingFirebase.ID, theMessage);

                    NewActivity.InsertAcrivityForAllPlayers($"{User.playerFirebase.Name}: {theMessage.Content}", $"{trainingFirebase.Title}, {trainingTime}", "Training Message", "Messages");

                    // Time and author are set only on the local copy, after the insert, in the
                    // same form ReadMessages derives them.
                    theMessage.Time = DateTime.Now.ToString("HH:mm");
                    theMessage.PlayerFirebase = User.playerFirebase;

                    UserMessage messageToScroll = new UserMessage() { Message = theMessage };

                    ListOfMessages.Children.Add(messageToScroll);

                    MessageBox.MessageText = "";
                    ScrollV.ScrollToAsync(messageToScroll, ScrollToPosition.End, true);

                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Builds a centred bold day-header label, with wider margins on tablets.
        /// </summary>
        Label AddANewDate(string date)
        {
            return new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(70, 9) : new Thickness(40, 5),
                FontFamily = "MainFontBold",
                MaxLines = 100,
                Text = date
            };
        }

        /// <summary>
        /// Sends a push to the selected player asking them to state their presence. The send runs
        /// on a background thread, so the confirmation alert does not wait for it. SelectedPlayer
        /// and trainingFirebase are read when the thread runs, not when the button is clicked.
        /// </summary>
        async void NotificationsButton_Clicked(object sender, EventArgs e)
        {

            new System.Threading.Thread(() =>
            {
                System.Threading.Thread.CurrentThread.IsBackground = true;
                SendPushNotification.SendNotification(SelectedPlayer.ID, "Określ swoją obecność na treningu", $"{trainingFirebase.Title} | {trainingTime}");
            }).Start();

            await DisplayAlert("Sukces!", "Powiadomienie zostało wysłane", "Ok");
            ChangeThePresenceWindow.IsVisible = false;
        }


    }
}
