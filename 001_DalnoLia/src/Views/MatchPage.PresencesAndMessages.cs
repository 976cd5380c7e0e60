using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DalnoLia.Helpers;
using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class MatchPage : ContentPage
    {
        /// <summary>
        /// Marks the presence lists as loaded and fills the three lists. A new match puts every
        /// player who is still in the team and passes CheckIfPlayer into the undecided list. An
        /// existing match splits the stored Presents and Absents strings on '§' and drops fragments
        /// shorter than two characters. For example, "a1§b2§" splits into "a1", "b2" and "", and
        /// the empty trailing piece is dropped.
        /// </summary>
        async void FillPresencesList()
        {
            loadedPresenceList = true;
            if (addANewMatch)
            {
                UndefiniedPlayers = new ObservableCollection<PlayerFirebase>(Constants.TeamMembers.Values.Where(x => x.StillInTheTeam == 1 && HelpFunctions.CheckIfPlayer(x.Position)));
            }
            else
            {
                // Collects every ID that was placed in the present or absent list, so the last
                // loop can add only players with no stored decision.
                HashSet<string> set = new HashSet<string>();

                // An ID that is missing from Constants.TeamMembers makes the indexer throw
                // KeyNotFoundException. The empty catch skips it, and set.Add is not reached, so
                // that ID stays out of the set.
                foreach (var presentPlayerID in teamMatchFirebase.Presents.Split('§').ToList().Where(x => x.Length > 1))
                {
                    try
                    {
                        PresentPlayers.Add(Constants.TeamMembers[presentPlayerID]);
                        set.Add(presentPlayerID);
                    }
                    catch
                    {

                    }
                }
                // Absents are read after Presents with the same rules. An ID stored in both
                // strings ends up in both lists.
                foreach (var absentPlayerID in teamMatchFirebase.Absents.Split('§').ToList().Where(x => x.Length > 1))
                {
                    try
                    {
                        AbsentPlayers.Add(Constants.TeamMembers[absentPlayerID]);
                        set.Add(absentPlayerID);
                    }
                    catch
                    {

                    }
                }
                // Only active players who pass CheckIfPlayer become undecided. Team members
                // filtered out here appear nowhere unless their ID was stored as present or
                // absent.
                foreach (var playerFirebase in Constants.TeamMembers.Values.Where(x => x.StillInTheTeam == 1 && HelpFunctions.CheckIfPlayer(x.Position)))
                {
                    if (!set.Contains(playerFirebase.ID) && playerFirebase.StillInTheTeam == 1)
                    {
                        UndefiniedPlayers.Add(playerFirebase);
                    }
                }
            }

            // The present tab is shown first. ReloadPresents also sets the bold font that
            // SetNoPlayersAnimation relies on.
            ReloadPresents();
            // This writes the lists back online straight after loading. Stored IDs that were
            // skipped above, or an existing match with nobody marked, are saved in the rebuilt
            // form. A new match is not stored yet: its lists are saved with it.
            if (!addANewMatch)
            {
                await ReloadItemSources();
            }
        }

        /// <summary>
        /// Present, undecided and absent tabs switch the same way: the active tab's label gets
        /// "MainFontBold", the others "MainFont", and only its list is visible.
        /// SetNoPlayersAnimation reads that bold font back to know which tab is active, so the font
        /// must be set before it is called.
        /// </summary>
        void ReloadPresents()
        {
            UndefiniedLabel.FontFamily = AbsentLabel.FontFamily = "MainFont";
            PresentLabel.FontFamily = "MainFontBold";

            ListOfAbsentPlayers.IsVisible = ListOfUndefiniedPlayers.IsVisible = false;
            ListOfPresentPlayers.IsVisible = true;

            SetNoPlayersAnimation();
        }
        void ReloadUndefinied()
        {
            PresentLabel.FontFamily = AbsentLabel.FontFamily = "MainFont";
            UndefiniedLabel.FontFamily = "MainFontBold";

            ListOfAbsentPlayers.IsVisible = ListOfPresentPlayers.IsVisible = false;
            ListOfUndefiniedPlayers.IsVisible = true;

            SetNoPlayersAnimation();
        }
        void ReloadAbsent()
        {
            AbsentLabel.FontFamily = "MainFontBold";
            PresentLabel.FontFamily = UndefiniedLabel.FontFamily = "MainFont";

            ListOfUndefiniedPlayers.IsVisible = ListOfPresentPlayers.IsVisible = false;
            ListOfAbsentPlayers.IsVisible = true;

            SetNoPlayersAnimation();
        }

        /// <summary>
        /// Rebuilds both stored strings from the current lists, with every ID followed by '§'. IDs
        /// "a1" and "b2" become "a1§b2§", and an empty list becomes "§". FillPresencesList reads
        /// "§" back as no IDs. An ID of a single character would be dropped when it is read back.
        /// </summary>
        async Task ReloadItemSources()
        {
            teamMatchFirebase.Absents = string.Join("§", AbsentPlayers.Select(x => x.ID)) + "§";
            teamMatchFirebase.Presents = string.Join("§", PresentPlayers.Select(x => x.ID)) + "§";

            // The whole match object is passed, and the save is awaited before the empty-list
            // placeholder is refreshed.
            await Dependencies.FirestoreTeamMatch.UpdatePresence(teamMatchFirebase);

            SetNoPlayersAnimation();
        }

        /// <summary>
        /// Picks the list whose count drives the empty placeholder by checking which tab label is
        /// bold. When neither the present nor the absent label is bold, the undecided list is used.
        /// </summary>
        void SetNoPlayersAnimation()
        {
            if (PresentLabel.FontFamily == "MainFontBold")
            {
                EmptyList.IsVisible = PresentPlayers.Count < 1;
            }
            else if (AbsentLabel.FontFamily == "MainFontBold")
            {
                EmptyList.IsVisible = AbsentPlayers.Count < 1;
            }
            else
            {
                EmptyList.IsVisible = UndefiniedPlayers.Count < 1;
            }
        }

        /// <summary>
        /// Closes the presence popup without touching any list or saving anything.
        /// </summary>
        void ExitChangeThePresenceWindow_Tapped(object sender, EventArgs e)
        {
            ChangeThePresenceWindow.IsVisible = false;
        }

        /// <summary>
        /// Sets the text colours of the present and absent buttons in the popup. The defaults give
        /// white text on both.
        /// </summary>
        void SetFontsColorsAdminEdited(string present = "#ffffff", string absent = "#ffffff")
        {
            PresentButtonLabel2.TextColor = Color.FromHex(present);
            AbsentButtonLabel2.TextColor = Color.FromHex(absent);
        }

        /// <summary>
        /// Sets the fonts of the two popup button labels. Both the defaults and every call in this
        /// class use "MainFontBold".
        /// </summary>
        void SetFontsFamilyAdminEdited(string present = "MainFontBold", string absent = "MainFontBold")
        {
            PresentButtonLabel2.FontFamily = present;
            AbsentButtonLabel2.FontFamily = absent;
        }

        /// <summary>
        /// Sets the frame colours of the two popup buttons. The defaults give both buttons the same
        /// dark background.
        /// </summary>
        void SetFramesColorsAdminEdited(string present = "#093A4E", string absent = "#093A4E")
        {
            PresentButton2.BackgroundColor = Color.FromHex(present);
            AbsentButton2.BackgroundColor = Color.FromHex(absent);
        }

        /// <summary>
        /// Marks "present" as chosen by giving its button a white frame with dark text. The absent
        /// button keeps a dark frame with white text.
        /// </summary>
        void PresentAdminEdited()
        {
            SetFontsColorsAdminEdited("#093A4E", "#ffffff");
            SetFontsFamilyAdminEdited("MainFontBold", "MainFontBold");
            SetFramesColorsAdminEdited("#FFFFFF", "#093A4E");
        }

        /// <summary>
        /// The tapped button's CommandParameter holds the player. If the sender is not a Button,
        /// the `as` cast yields null and the property access throws. The empty catch then leaves
        /// SelectedPlayerPresence at its earlier value, so the handler acts on that player.
        /// </summary>
        async void PresentAdminEdited_Clicked(object sender, EventArgs e)
        {
            try
            {
                SelectedPlayerPresence = (sender as Button).CommandParameter as PlayerFirebase;
            }
            catch
            {

            }

            // Only acts when the player is not already present, so a repeated tap neither
            // duplicates the entry nor saves again.
            if (!PresentPlayers.Contains(SelectedPlayerPresence))
            {
                PresentAdminEdited();
                try
                {
                    // ObservableCollection.Remove returns false when the item is absent, so this
                    // removal simply does nothing for a player who was never undecided.
                    UndefiniedPlayers.Remove(SelectedPlayerPresence);
                }
                catch
                {

                }
                try
                {
                    AbsentPlayers.Remove(SelectedPlayerPresence);
                }
                catch
                {

                }
                // The player is added after being removed from the other two lists, which keeps
                // each player in exactly one list for this change.
                PresentPlayers.Add(SelectedPlayerPresence);
                // The presence strings are saved before the activity is posted.
                await ReloadItemSources();

				// An activity naming the player and the match as "Host - Guest" is posted only
				// when the match date is later than now and the current user's email differs from
				// the fixed account in the condition.
				if (DateTime.Compare(teamMatchFirebase.DateDateTime, DateTime.Now) > 0 && User.email != "admin@club.example")
				{
					NewActivity.InsertAcrivityForAllPlayers(SelectedPlayerPresence.Name + " będzie na meczu", teamMatchFirebase.Host + " - " + teamMatchFirebase.Guest, "Match Presence", "Presences");
				}
            }

            // The popup closes whether or not anything changed.
            ChangeThePresenceWindow.IsVisible = false;
        }

        /// <summary>
        /// Mirror of PresentAdminEdited: the absent button gets the white frame and dark text.
        /// </summary>
        void AbsentAdminEdited()
        {
            SetFontsColorsAdminEdited("#ffffff", "#093A4E");
            SetFontsFamilyAdminEdited("MainFontBold", "MainFontBold");
            SetFramesColorsAdminEdited("#093A4E", "#FFFFFF");
        }

        /// <summary>
        /// Mirrors PresentAdminEdited_Clicked. The player is moved into the absent list, the lists
        /// are saved, and the same date and account condition decides whether an activity is
        /// posted.
        /// </summary>
        async void AbsentAdminEdited_Clicked(object sender, EventArgs e)
        {
            try
            {
                SelectedPlayerPresence = (sender as Button).CommandParameter as PlayerFirebase;
            }
            catch
            {

            }

            if (!AbsentPlayers.Contains(SelectedPlayerPresence))
            {
                AbsentAdminEdited();
                try
                {
                    UndefiniedPlayers.Remove(SelectedPlayerPresence);
                }
                catch
                {

                }
                try
                {
                    PresentPlayers.Remove(SelectedPlayerPresence);
                }
                catch
                {

                }
                AbsentPlayers.Add(SelectedPlayerPresence);
                await ReloadItemSources();

				if (DateTime.Compare(teamMatchFirebase.DateDateTime, DateTime.Now) > 0 && User.email != "admin@club.example")
				{
                    NewActivity.InsertAcrivityForAllPlayers(SelectedPlayerPresence.Name + " nie będzie na meczu", teamMatchFirebase.Host + " - " + teamMatchFirebase.Guest, "Match Presence", "Presences");
				}
            }

            ChangeThePresenceWindow.IsVisible = false;
        }

        /// <summary>
        /// Index 0 targets the preparations thread through previousDay and newDay; any other index
        /// targets the comments thread through previousDay2 and newDay2. A date header is added
        /// only when the day differs from the last header added to that thread.
        /// </summary>
        void AddDateLabel(int index)
        {
            if (index == 0)
            {
                if (previousDay != newDay)
                {
                    // newDay must be in "yyyy.MM.dd" form, or ParseExact throws FormatException.
                    // In the read loops that exception is caught, and the message is skipped. The
                    // header shows the day and the month name in the current culture.
                    ListOfPlayerMessages.Children.Add(AddANewDate(DateTime.ParseExact(newDay, "yyyy.MM.dd", CultureInfo.InvariantCulture).ToString("dd MMMM")));
                    previousDay = newDay;
                }
            }
            else
            {
                if (previousDay2 != newDay2)
                {
                    ListOfComments.Children.Add(AddANewDate(DateTime.ParseExact(newDay2, "yyyy.MM.dd", CultureInfo.InvariantCulture).ToString("dd MMMM")));
                    previousDay2 = newDay2;
                }
            }
        }

        /// <summary>
        /// Loads the "Preparations" messages for this match and adds them to ListOfPlayerMessages
        /// in the order they are returned. A message whose author is neither the current user nor a
        /// team member is skipped, because there is no else branch.
        /// </summary>
        async Task ReadPreparationsMessages()
        {
            var messages = await Dependencies.FirestoreMessage.ReadMessages("Preparations", teamMatchFirebase.ID);

            // These placeholders keep the scroll target non-null. user_somebody records whether
            // the last message added was the user's (0) or someone else's (1). A value of -1 means
            // nothing was added.
            Controls.UserMessage userMessage = new Controls.UserMessage();
            Controls.SomebodyMessage somebodyMessage = new Controls.SomebodyMessage();
            int user_somebody = -1;

            foreach (var message in messages)
            {
                try
                {
                    // Stored dates have the form "yyyy.MM.dd.HH:mm", as ExecuteSendMessage writes
                    // them. The first 10 characters give the day for the header, and everything
                    // from index 11 on is the time shown. A date shorter than 11 characters
                    // throws, and the message is skipped.
                    newDay = message.Date.Substring(0, 10);
                    message.Date = message.Date.Substring(11);

                    if (message.AuthorID == User.ID)
                    {
                        // The current user's messages reuse User.playerFirebase for name and
                        // picture.
                        message.PlayerFirebase = User.playerFirebase;
                        userMessage = new Controls.UserMessage
                        {
                            Message = message
                        };
                        user_somebody = 0;

                        AddDateLabel(0);
                        ListOfPlayerMessages.Children.Add(userMessage);
                    }
                    else
                    {
                        if (Constants.TeamMembers.ContainsKey(message.AuthorID))
                        {
                            message.PlayerFirebase = Constants.TeamMembers[message.AuthorID];
                            somebodyMessage = new Controls.SomebodyMessage
                            {
                                Message = message
                            };
                            user_somebody = 1;

                            AddDateLabel(0);
                            ListOfPlayerMessages.Children.Add(somebodyMessage);
                        }
                    }
                }
                catch
                {

                }
            }
            // The list is made visible first, and the scroll to the last message runs 250 ms
            // later.
            ListOfPlayerMessages.IsVisible = true;
            await Task.Delay(250);
            if (user_somebody == 0)
            {
                await ScrollV.ScrollToAsync(userMessage, ScrollToPosition.End, true);
            }
            else if (user_somebody == 1)
            {
                await ScrollV.ScrollToAsync(somebodyMessage, ScrollToPosition.End, true);
            }
            else
            {
                // The empty placeholder appears only when no message was added to this thread.
                EmptyPlayerMessagesList.IsVisible = true;
            }
        }

        /// <summary>
        /// Works like ReadPreparationsMessages for the "Comments" thread, with two differences. The
        /// user's own messages get a PlayerFirebase built from User.name and User.profileImage.
        /// Authors who are not team members are read as fans.
        /// </summary>
        async Task ReadCommentsMessages()
        {
            var messages = await Dependencies.FirestoreMessage.ReadMessages("Comments", teamMatchFirebase.ID);

            Controls.UserMessage userMessage = new Controls.UserMessage();
            Controls.SomebodyMessage somebodyMessage = new Controls.SomebodyMessage();
            int user_somebody = -1;

            foreach (var message in messages)
            {
                try
                {
                    newDay2 = message.Date.Substring(0, 10);
                    message.Date = message.Date.Substring(11);

                    if (message.AuthorID == User.ID)
                    {
                        message.PlayerFirebase = new PlayerFirebase
                        {
                            Name = User.name,
                            Image = User.profileImage
                        };
                        userMessage = new Controls.UserMessage
                        {
                            Message = message
                        };
                        user_somebody = 0;

                        AddDateLabel(1);
                        ListOfComments.Children.Add(userMessage);
                    }
                    else
                    {
                        if (Constants.TeamMembers.ContainsKey(message.AuthorID))
                        {
                            message.PlayerFirebase = Constants.TeamMembers[message.AuthorID];
                            somebodyMessage = new Controls.SomebodyMessage
                            {
                                Message = message
                            };
                            user_somebody = 1;

                            AddDateLabel(1);
                            ListOfComments.Children.Add(somebodyMessage);
                        }
                        else
                        {
                            // One awaited fan read runs for each such message. If the read returns
                            // null, the property access throws, and the empty catch drops that
                            // message.
                            FanFirebase fanFirebase = await Dependencies.FirestoreFan.ReadTheFan(message.AuthorID);
                            message.PlayerFirebase = new PlayerFirebase
                            {
                                Name = fanFirebase.Name,
                                Image = fanFirebase.ProfileImage
                            };

                            somebodyMessage = new Controls.SomebodyMessage
                            {
                                Message = message
                            };
                            user_somebody = 1;

                            AddDateLabel(1);
                            ListOfComments.Children.Add(somebodyMessage);
                        }
                    }
                }
                catch
                {

                }
            }
            ListOfComments.IsVisible = true;
            await Task.Delay(250);
            if (user_somebody == 0)
            {
                await ScrollV.ScrollToAsync(userMessage, ScrollToPosition.End, true);
            }
            else if(user_somebody == 1)
            {
                await ScrollV.ScrollToAsync(somebodyMessage, ScrollToPosition.End, true);
            }
            else
            {
                EmptyCommentsList.IsVisible = true;
            }
        }

        /// <summary>
        /// Sends the text in MessageBox to the preparations thread when PreparationsView is
        /// visible, and to the comments thread otherwise. Text that is empty or only whitespace is
        /// ignored. Any exception is swallowed. If the insert fails, a date header already added
        /// stays on screen and the text remains in the box.
        /// </summary>
        async Task ExecuteSendMessage()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(MessageBox.MessageText))
                {
                    if (PreparationsView.IsVisible)
                    {
                        EmptyPlayerMessagesList.IsVisible = false;

                        // Keeps newDay in step with the header logic of AddDateLabel, so a later
                        // read or send on the same day adds no second header.
                        newDay = DateTime.Now.ToString("yyyy.MM.dd");
                        if (previousDay != newDay)
                        {
                            ListOfPlayerMessages.Children.Add(AddANewDate(DateTime.Now.ToString("dd MMMM")));
                            previousDay = newDay;
                        }

                        MessageFirebase message = new MessageFirebase
                        {
                            ID = Guid.NewGuid().ToString(),
                            AuthorID = User.ID,
                            Content = MessageBox.MessageText.Trim(),
                            Date = DateTime.Now.ToString("yyyy.MM.dd.HH:mm")
                        };
                        await Dependencies.FirestoreMessage.Insert("Preparations", teamMatchFirebase.ID, message);

                        // After saving, Date is replaced with the "HH:mm" form that the read loops
                        // leave in Date for display.
                        message.Date = DateTime.Now.ToString("HH:mm");
                        message.PlayerFirebase = new PlayerFirebase
                        {
                            Name = User.name,
                            Image = User.profileImage
                        };
                        Controls.UserMessage userMessage = new Controls.UserMessage
                        {
                            Message = message
                        };
                        ListOfPlayerMessages.Children.Add(userMessage);
                        MessageBox.MessageText = "";

                        // The scroll is started without being awaited, so the activity is posted
                        // without waiting for the animation.
                        ScrollV.ScrollToAsync(userMessage, ScrollToPosition.End, true);

                        NewActivity.InsertAcrivityForAllPlayers(User.name + ": " + message.Content, teamMatchFirebase.Host + " - " + teamMatchFirebase.Guest, "Match Message", "Messages");
                    }
                    else
                    {

                        EmptyCommentsList.IsVisible = false;

                        // Same day-header bookkeeping as for preparations, but on the comments
                        // counters.
                        newDay2 = DateTime.Now.ToString("yyyy.MM.dd");
                        if (previousDay2 != newDay2)
                        {
                            ListOfComments.Children.Add(AddANewDate(DateTime.Now.ToString("dd MMMM")));
                            previousDay2 = newDay2;
                        }

                        MessageFirebase message = new MessageFirebase
                        {
                            ID = Guid.NewGuid().ToString(),
                            AuthorID = User.ID,
                            Content = MessageBox.MessageText.Trim(),
                            Date = DateTime.Now.ToString("yyyy.MM.dd.HH:mm")
                        };
                        await Dependencies.FirestoreMessage.Insert("Comments", teamMatchFirebase.ID, message);

                        message.Date = DateTime.Now.ToString("HH:mm");
                        message.PlayerFirebase = new PlayerFirebase
                        {
                            Name = User.name,
                            Image = User.profileImage
                        };
                        Controls.UserMessage userMessage = new Controls.UserMessage
                        {
                            Message = message
                        };

                        // In the comments branch, the activity is posted before the message is
                        // added to the list, the reverse of the preparations order.
                        NewActivity.InsertAcrivityForAllPlayers(User.name + ": " + message.Content, teamMatchFirebase.Host + " - " + teamMatchFirebase.Guest, "Match Message", "Messages");

                        ListOfComments.Children.Add(userMessage);
                        MessageBox.MessageText = "";

                        ScrollV.ScrollToAsync(userMessage, ScrollToPosition.End, true);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Builds the centred bold date header used by both threads. Tablets get a larger margin of
        /// 70 by 9 instead of 40 by 5.
        /// </summary>
        Label AddANewDate(string date)
        {
            return new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(70, 9) : new Thickness(40, 5),
                MaxLines = 100,
                FontFamily = "MainFontBold",
                Text = date
            };
        }

        /// <summary>
        /// On a tapped pitch slot, an editor or a new match opens the chooser for that slot. Anyone
        /// else gets the details page of the player in the slot.
        /// </summary>
        void PlayerOnThePitch_PlayerClicked(object sender, EventArgs e)
        {
            SquadBenchText.Text = "Wybór pozycji";
            playerOnThePitch = sender as Controls.PlayerOnThePitch;

            if (editor || addANewMatch)
            {
                // Clearing ItemsSource before assigning makes the picker rebuild from a fresh list
                // of players still in the team whose SquadBench is not "Bench".
                PlayersToBeChoosen.ItemsSource = null;
                PlayersToBeChoosen.ItemsSource = ListOfPlayers.Values.ToList().Where(x => x.playerFirebase.StillInTheTeam == 1 && x.SquadBench != "Bench").ToList();

                addingPlayerToTheSquad = true;
                addingNotToThePitch = false;

                if (playerOnThePitch.Player != null)
                {
                    // selectedPlayer is the slot's current occupant, or null for an empty slot.
                    // The picker selection is then cleared so no row starts highlighted.
                    selectedPlayer = playerOnThePitch.Player;
                }
                else
                {
                    selectedPlayer = null;
                }
                PlayersToBeChoosen.SelectedItem = null;
                AddPlayersWindow.IsVisible = true;
            }
            else
            {
                try
                {
                    // The page is opened modally with animation everywhere except Android, and the
                    // push is not awaited. An empty slot makes playerOnThePitch.Player null, and
                    // the resulting exception is caught, so nothing opens.
                    Navigation.PushModalAsync(new PlayerDetailsPage(playerOnThePitch.Player.playerFirebase), !App.isAndroid);
                }
                catch
                {

                }
            }
        }
    }
}
