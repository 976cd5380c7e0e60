/*
 * Handles the match page's event and team editing: adding substitutions and single events,
 * removing events, keeping both event lists sorted, checking team choices, opening and closing
 * sub-windows, prompting to save on leaving, and sending presence notifications. Events are kept
 * per side in HostEvents and GuestEvents, and the side the club plays on is found by comparing the
 * host name with the club's own team name. After each event is added or removed, CheckForEvents
 * re-sorts and rebinds both lists, the matching counter in ListOfPlayers is adjusted, and the
 * event is added to or removed from the player's PlayerEvents copy in Squad or Bench. The selected
 * player and event-type labels are tracked by their bold font, and AddEvent_Clicked reads that
 * font to decide whether a choice was made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DalnoLia.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalnoLia.Models;

namespace DalnoLia.Views
{
    public partial class MatchPage : ContentPage
    {
        /// <summary>
        /// Records a substitution as two events at the same minute: the incoming player's entry and
        /// the outgoing player's exit. The checks run in order and stop at the first failure. Both
        /// names must be filled in, the minute must parse, and the two players must differ. The
        /// incoming player must not already be on the pitch or have entered before, and the
        /// outgoing player must not have left before. A bench player going off must have come on
        /// earlier.
        /// </summary>
        private async void AddSubstitute_Clicked(object sender, EventArgs e)
        {
            bool incorrectType = false;
            // GetInPlayer and GetOutPlayer carry the display name in Text and the player's key
            // into ListOfPlayers in AutomationId.
            if (GetInPlayer.Text == "" || GetOutPlayer.Text == "")
            {
                await DisplayAlert("Błąd", "Podaj zawodnika wchodzącego na i zchodzącego z boiska!", "Ok");
            }
            else
            {
                try
                {
                    // The value is parsed here only to test the minute's format; it is parsed
                    // again when the events are built.
                    int minute = int.Parse(this.SubstituteMinute.Text);
                }
                catch
                {
                    incorrectType = true;
                }


                if (!incorrectType)
                {
                    // Worked case: bench player B comes on for squad player A at minute 60. B is
                    // "Bench" with no entry event, and A is "Squad", so the bench check is skipped
                    // and both minute-60 events are accepted.
                    MatchEvent playerIn = new MatchEvent(GetInPlayer.AutomationId, GetInPlayer.Text, int.Parse(this.SubstituteMinute.Text), "Wejście na boisko");
                    MatchEvent playerOut = new MatchEvent(GetOutPlayer.AutomationId, GetOutPlayer.Text, int.Parse(this.SubstituteMinute.Text), "Zejście na ławkę");

                    var playerIncoming = this.ListOfPlayers[GetInPlayer.AutomationId];
                    var playerOutgoing = this.ListOfPlayers[GetOutPlayer.AutomationId];

                    if (GetInPlayer.Text == GetOutPlayer.Text)
                    {
                        await DisplayAlert("Błąd", "Zawodnik nie może wejść za samego siebie", "Ok");
                        return;
                    }

                    if (playerIncoming.SquadBench == "Squad")
                    {
                        await DisplayAlert("Błąd", "Zawodnik na boisku nie może na nie wejść!", "Ok");
                        return;
                    }

                    if (playerIncoming.PlayerEvents.Any(x => x.Type == "Wejście na boisko" ))
                    {
                        await DisplayAlert("Błąd", "Zawodnik nie może wejść na boisko więcej niż jeden raz!", "Ok");
                        return;
                    }
                    if (playerOutgoing.PlayerEvents.Any(x => x.Type == "Zejście na ławkę"))
                    {
                        await DisplayAlert("Błąd", "Zawodnik nie może zejść na ławkę więcej niż jeden raz!", "Ok");
                        return;
                    }

                    if (playerOutgoing.SquadBench == "Bench")
                    {
                        bool enteredThePitch = playerOutgoing.PlayerEvents.Any(x => x.Type == "Wejście na boisko");
                        if (!enteredThePitch)
                        {
                            await DisplayAlert("Błąd", "Zawodnik zchodzący z boiska musi najpierw na nim być!", "Ok");
                            return;
                        }
                    }

                    // Substitutions only concern the club's own players, so both events go to
                    // whichever side the club plays on.
                    if (HostTeamName.Text == "Maratończyk Brzeźno")
                    {
                        HostEvents.Add(playerIn);
                        HostEvents.Add(playerOut);
                    }

                    else
                    {
                        GuestEvents.Add(playerIn);
                        GuestEvents.Add(playerOut);
                    }

                    // CheckForEvents sorts with a stable OrderBy, so the entry event stays ahead
                    // of the exit event at the same minute.
                    CheckForEvents();
                    // Substitution types match no branch in SetNewValueOfThePlayerStatistics, so
                    // these calls leave the goal, assist and card counters unchanged.
                    SetNewValueOfThePlayerStatistics(playerIn, 1);
                    SetNewValueOfThePlayerStatistics(playerOut, 1);
                    // A player is normally in only one of Squad or Bench. When FirstOrDefault
                    // returns null for the other list, the empty catch absorbs the null
                    // dereference, so each event ends up only in the list where the player exists.
                    try
                    {
                        var playerInSquad = Squad.FirstOrDefault(x => x.ID == playerIncoming.ID);
                        playerInSquad.PlayerEvents.Add(playerIn);
                    }
                    catch
                    { }

                    try
                    {
                        var playerInBench = Bench.FirstOrDefault(x => x.ID == playerIncoming.ID);                       
                        playerInBench.PlayerEvents.Add(playerIn);
                    }
                    catch
                    { }

                    try
                    {
                        var playerOutSquad = Squad.FirstOrDefault(x => x.ID == playerOutgoing.ID);
                        playerOutSquad.PlayerEvents.Add(playerOut);
                    }
                    catch
                    { }

                    try
                    {
                        var playerOutBench = Bench.FirstOrDefault(x => x.ID == playerOutgoing.ID);
                        playerOutBench.PlayerEvents.Add(playerOut);
                    }
                    catch
                    { }
             
                    await DisplayAlert("Sukces!", "Zmiana została dodana", "Ok");
                    ResetSubstitute();
                }
                else
                {
                    await DisplayAlert("Błąd", "Podano nieprawidłową minutę!", "Ok");
                }
            }
        }
        /// <summary>
        /// Switches both event lists between a preview of their first three items and the full
        /// list, and flips the button caption to match.
        /// </summary>
        public void ShowLessMore_Clicked(object sender, EventArgs e)
        {
            if (ShowMoreLess.Text == "Pokaż mniej")
            {
                BindableLayout.SetItemsSource(GuestEventsLayout, GuestEvents.Take(3));
                BindableLayout.SetItemsSource(HostEventsLayout, HostEvents.Take(3));
                ShowMoreLess.Text = "Pokaż więcej";
            }
            else
            {
                BindableLayout.SetItemsSource(GuestEventsLayout, GuestEvents);
                BindableLayout.SetItemsSource(HostEventsLayout, HostEvents);
                ShowMoreLess.Text = "Pokaż mniej";
            }
        }

        /// <summary>
        /// Replaces both collections with new ObservableCollections ordered by minute, then rebinds
        /// the layouts to the new instances. Example: host events at minutes 30 and 12 are shown as
        /// 12, 30. Any code that kept a reference to the old collection no longer sees later
        /// additions. The events grid is shown only while at least one side has an event.
        /// </summary>
        private void CheckForEvents()
        {
            HostEvents = new System.Collections.ObjectModel.ObservableCollection<MatchEvent>(HostEvents.OrderBy(x => x.Minute).ToList());
            GuestEvents = new System.Collections.ObjectModel.ObservableCollection<MatchEvent>(GuestEvents.OrderBy(x => x.Minute).ToList());
            BindableLayout.SetItemsSource(HostEventsLayout, HostEvents);
            BindableLayout.SetItemsSource(GuestEventsLayout, GuestEvents);
            this.EventsGrid.IsVisible = HostEvents.Count > 0 || GuestEvents.Count > 0;
        }

        /// <summary>
        /// Shows or hides every edit and delete control together, so the page is either fully
        /// editable or fully read-only.
        /// </summary>
        private void ShowHideEditButtons(bool action)
        {
            this.SquadEditButton.IsVisible = action;
            this.BenchEditButton.IsVisible = action;
            this.PitchEditButton.IsVisible = action;
            this.DeleteTheMatch.IsVisible = action;
            this.DeleteTheMatch2.IsVisible = action;
        }

        /// <summary>
        /// The tapped StackLayout's second child is the player's name label. Bold font marks it as
        /// selected, and the previous selection goes back to the regular font, so only one player
        /// stays bold.
        /// </summary>
        private void PlayerEventToBeChoosen_Clicked(object sender, EventArgs e)
        {
            Label label = (sender as StackLayout).Children[1] as Label;
            if (SelectedPlayerEventLabel != null)
            {
                SelectedPlayerEventLabel.FontFamily = "MainFont";
            }
            label.FontFamily = "MainFontBold";
            SelectedPlayerEventLabel = label;
        }

        /// <summary>
        /// Same single-selection scheme as for players, but the sender is the event-type label
        /// itself.
        /// </summary>
        private void TypeOfEvent_Clicked(object sender, EventArgs e)
        {
            Label label = sender as Label;
            if (SelectedTypeEventLabel != null)
            {
                SelectedTypeEventLabel.FontFamily = "MainFont";
            }
            label.FontFamily = "MainFontBold";
            SelectedTypeEventLabel = label;
        }

        /// <summary>
        /// Adds action to the counter matching the event type: 1 when an event is added, -1 when
        /// one is removed. Types other than goal, assist, yellow card and red card leave every
        /// counter untouched.
        /// </summary>
        private void SetNewValueOfThePlayerStatistics(MatchEvent matchEvent, int action)
        {
            if (matchEvent.Type == "Gol")
            {
                ListOfPlayers[matchEvent.PlayerID].NewNumberOfGoals += action;
            }
            else if (matchEvent.Type == "Asysta")
            {
                ListOfPlayers[matchEvent.PlayerID].NewNumberOfAssists += action;
            }
            else if (matchEvent.Type == "Żółta kartka")
            {
                ListOfPlayers[matchEvent.PlayerID].NewNumberOfYellowCards += action;
            }
            else if (matchEvent.Type == "Czerwona kartka")
            {
                ListOfPlayers[matchEvent.PlayerID].NewNumberOfRedCards += action;
            }
        }

        /// <summary>
        /// Adds one goal, assist, card or pitch-movement event. Opponent events go straight into
        /// the opponent's list with no player checks or counter changes. Club events are checked
        /// against the player's squad or bench role and earlier events, then stored, counted and
        /// added to the player's own event list.
        /// </summary>
        private async void AddEvent_Clicked(object sender, EventArgs e)
        {
            bool incorrectType = false;
            try
            {
                // When the individual-event panel is open, its minute field is copied into
                // EventMinute, so the rest of the method reads a single field.
                if (this.IndividualEvent.IsVisible)
                {
                    EventMinute.Text = EventMinute2.Text;
                }

                try
                {
                    int minute = int.Parse(this.EventMinute.Text);
                }
                catch
                {
                    incorrectType = true;
                }


                // A missing selection is detected by the label not being bold. The thrown
                // exception, and the null dereference if nothing was ever selected, both fall
                // through to the outer catch that asks for minute, type and player.
                if (SelectedTypeEventLabel.FontFamily != "MainFontBold" || (!IndividualEvent.IsVisible && SelectedPlayerEventLabel.FontFamily != "MainFontBold"))
                {
                    throw new Exception();
                }

                if (!incorrectType)
                {
                    MatchEvent matchEvent = new MatchEvent(SelectedPlayerEventLabel.AutomationId, SelectedPlayerEventLabel.Text, int.Parse(EventMinute.Text), SelectedTypeEventLabel.Text);

                    // ClassId "Opponent" marks the opposing team's entry. The event goes to the
                    // side the club is not on, and Content is set to that side's label plus the
                    // minute, for example "Gość 75'".
                    if (SelectedPlayerEventLabel.ClassId == "Opponent")
                    {
                        if (HostTeamName.Text != "Maratończyk Brzeźno")
                        {
                            matchEvent.Content = "Gospodarz " + EventMinute.Text + "'";
                            HostEvents.Add(matchEvent);
                        }

                        else
                        {
                            matchEvent.Content = "Gość " + EventMinute.Text + "'";
                            GuestEvents.Add(matchEvent);
                        }

                        CheckForEvents();
                        await DisplayAlert("Sukces!", "Nowe wydarzenie zostało dodane", "Ok");
                        EventMinute.Text = "0";
                        // Both labels go back to the regular font so the next event needs a fresh
                        // selection.
                        SelectedPlayerEventLabel.FontFamily = SelectedTypeEventLabel.FontFamily = "MainFont";
                        return;
                    }

                    var player = this.ListOfPlayers[SelectedPlayerEventLabel.AutomationId];
                    // A starting player cannot come on, and no one can come on or go off twice.
                    if (player.SquadBench == "Squad" && matchEvent.Type == "Wejście na boisko")
                    {
                        await DisplayAlert("Błąd!", "Zawodnik na boisku nie może na nie wejść!", "Ok");
                        return;
                    }
                    if (matchEvent.Type == "Wejście na boisko")
                    {
                        bool nestedOnThePitch = player.PlayerEvents.Any(x => x.Type == "Wejście na boisko");
                        if (nestedOnThePitch)
                        {
                            await DisplayAlert("Błąd!", "Zawodnik nie może wejść na boisko więcej niż jeden raz!", "Ok");
                            return;
                        }
                    }

                    if (matchEvent.Type == "Zejście na ławkę")
                    {
                        bool exitedOnTheBench = player.PlayerEvents.Any(x => x.Type == "Zejście na ławkę");
                        if (exitedOnTheBench)
                        {
                            await DisplayAlert("Błąd!", "Zawodnik nie może zejść na ławkę więcej niż jeden raz!", "Ok");
                            return;
                        }
                    }
                    // A bench player can receive goals, cards or an exit only after an entry event
                    // is recorded for them.
                    if (matchEvent.Type != "Wejście na boisko" && player.SquadBench == "Bench")
                    {
                        bool enteredThePitch = player.PlayerEvents.Any(x => x.Type == "Wejście na boisko");
                        if (!enteredThePitch)
                        {
                            await DisplayAlert("Błąd!", "Ten zawodnik nie wszedł na boisko!", "Ok");
                            return;
                        }
                    }

                    // Club events go to the club's side. The rebinding here is repeated by
                    // CheckForEvents, which swaps in a sorted collection.
                    if (HostTeamName.Text == "Maratończyk Brzeźno")
                    {
                        HostEvents.Add(matchEvent);
                        BindableLayout.SetItemsSource(HostEventsLayout, HostEvents);
                    }
                    else
                    {
                        GuestEvents.Add(matchEvent);
                        BindableLayout.SetItemsSource(GuestEventsLayout, GuestEvents);
                    }
                    CheckForEvents();
                    SetNewValueOfThePlayerStatistics(matchEvent, 1);
                    // As in the substitution handler, the event is added to the player's entry in
                    // whichever of Squad or Bench contains them, and the empty catch covers the
                    // list where they are absent.
                    try
                    {
                        var playerInSquad = Squad.FirstOrDefault(x => x.ID == player.ID);
                        playerInSquad.PlayerEvents.Add(matchEvent);
                    }
                    catch
                    { }
                    try
                    {
                        var playerInBench = Bench.FirstOrDefault(x => x.ID == player.ID);
                        playerInBench.PlayerEvents.Add(matchEvent);
                    }
                    catch
                    { }
                    await DisplayAlert("Sukces!", "Nowe wydarzenie zostało dodane", "Ok");
                    // Both minute fields are reset so the two entry panels stay in sync.
                    EventMinute2.Text =  EventMinute.Text = "0";
                    SelectedPlayerEventLabel.FontFamily = SelectedTypeEventLabel.FontFamily = "MainFont";
                }
                else
                {
                    await DisplayAlert("Błąd", "Podano nieprawidłową minutę!", "Ok");
                }
            }
            catch
            {
                await DisplayAlert("Błąd", "Musisz podać minutę, rodzaj wydarzenia i zawodnika!", "Ok");
            }
        }
        /// <summary>
        /// Deletes a tapped host event after the user confirms, and only in editor mode. The event
        /// comes from the tap gesture's Parameter. Counters and the player's own event lists are
        /// rolled back only when the host is the club, because opponent events never updated them.
        /// </summary>
        private async void RemoveHostEvent_Tapped(object sender, EventArgs e)
        {
            if (editor)
            {
                bool isAccepted = await DisplayAlert("Uwaga", "Czy na pewno chcesz usunąć to wydarzenie?", "Tak", "Nie");
                if (isAccepted)
                {
                    var matchEvent = ((TappedEventArgs)e).Parameter as MatchEvent;
                    HostEvents.Remove(matchEvent);
                    CheckForEvents();

                    if (HostTeamName.Text == "Maratończyk Brzeźno")
                    {
                        SetNewValueOfThePlayerStatistics(matchEvent, -1);
                        try
                        {
                            var playerInSquad = Squad.FirstOrDefault(x => x.ID == matchEvent.PlayerID);
                            playerInSquad.PlayerEvents.Remove(matchEvent);
                        }
                        catch
                        { }
                        try
                        {
                            var playerInBench = Bench.FirstOrDefault(x => x.ID == matchEvent.PlayerID);
                            playerInBench.PlayerEvents.Remove(matchEvent);
                        }
                        catch
                        { }
                    }
                }
            }
        }
        /// <summary>
        /// Mirror of RemoveHostEvent_Tapped for the guest side. Rollback depends on the guest being
        /// the club.
        /// </summary>
        private async void RemoveGuestEvent_Tapped(object sender, EventArgs e)
        {
            if (editor)
            {
                bool isAccepted = await DisplayAlert("Uwaga!", "Czy na pewno chcesz usunąć to wydarzenie?", "Tak", "Nie");
                if (isAccepted)
                {
                    var matchEvent = ((TappedEventArgs)e).Parameter as MatchEvent;
                    GuestEvents.Remove(matchEvent);
                    CheckForEvents();

                    if (GuestTeamName.Text == ("Maratończyk Brzeźno"))
                    {
                        SetNewValueOfThePlayerStatistics(matchEvent, -1);
                        try
                        {
                            var playerInSquad = Squad.FirstOrDefault(x => x.ID == matchEvent.PlayerID);
                            playerInSquad.PlayerEvents.Remove(matchEvent);
                        }
                        catch
                        { }
                        try
                        {
                            var playerInBench = Bench.FirstOrDefault(x => x.ID == matchEvent.PlayerID);
                            playerInBench.PlayerEvents.Remove(matchEvent);
                        }
                        catch
                        { }
                    }
                }
            }
        }

        /// <summary>
        /// Runs once both team names have left their placeholders ("Gospodarz" and "Gość"). The
        /// club must be on exactly one side: if neither name matches it, or both sides carry the
        /// same name, an error is shown and editing is locked. A valid pair unlocks editing. For a
        /// match whose PlayedFuture is "Przyszły", the edit buttons are hidden again and the
        /// preparations view is shown instead of the match description.
        /// </summary>
        private void HostGuestSelectedIndexChanged()
        {
            if (this.HostTeamName.Text != "Gospodarz" && this.GuestTeamName.Text != "Gość")
            {
                if (HostTeamName.Text != "Maratończyk Brzeźno" && GuestTeamName.Text != "Maratończyk Brzeźno")
                {
                    AddAnEventLabel.Text = "Maratończyk Brzeźno musi być gospodarzem lub gościem!";
                    IncorrectTeamSelected();
                    return;
                }
                else if (HostTeamName.Text == GuestTeamName.Text)
                {
                    AddAnEventLabel.Text = "Maratończyk Brzeźno nie może grać przeciwko sobie";
                    IncorrectTeamSelected();
                    return;
                }

                AddAnEventLabel.TextColor = Color.FromHex("#333333");
                AddAnEventLabel.Text = "Dodaj wydarzenie";
                AddAnEventLabel.IsVisible = false;
                ShowHideEditButtons(true);

                if (PlayedFuture == "Przyszły")
                {
                    ShowHideEditButtons(false);
                    AddAnEventLabel.IsVisible = false;
                    PreparationsView.IsVisible = true;
                    return;
                }
                AboutMatchView.IsVisible = true;
            }
        }
        /// <summary>
        /// Ukrywa widoki z opisem meczu i przygotowaniami oraz przyciski edycji i wyświetla etykietę z komunikatem błędu w kolorze czerwonym.
        /// </summary>
        private void IncorrectTeamSelected()
        {
            AboutMatchView.IsVisible = PreparationsView.IsVisible = false;
            AddAnEventLabel.TextColor = Color.FromHex("#BD1816");
            ShowHideEditButtons(false);
            AddAnEventLabel.IsVisible = true;
        }

        /// <summary>
        /// Copies the picked match type into the field and darkens its text from the placeholder
        /// color.
        /// </summary>
        private void MatchType_SelectedIndexChanged(object sender, EventArgs e)
        {
            MatchType.TextColor = Color.FromHex("#333");
            MatchType.Text = (string)((Picker)sender).SelectedItem;
        }

        /// <summary>
        /// Records that the guest side is being set. "Inny zespół" opens the new-team panel instead
        /// of applying a name. Any other choice takes its logo from Constants.LeagueTeams and
        /// revalidates the pairing.
        /// </summary>
        private void GuestTeamPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            hostGuest = "guest";
            if ((string)picker.SelectedItem == "Inny zespół")
            {
                AddANewTeam.IsVisible = true;
            }
            else
            {
                AddANewTeam.IsVisible = false;
                this.GuestTeamImage.Source = Constants.LeagueTeams[(string)picker.SelectedItem].Logo;
                this.GuestTeamName.Text = (string)picker.SelectedItem;
                HostGuestSelectedIndexChanged();
            }

            // The text is darkened only once a real name has replaced the placeholder.
            if (this.GuestTeamName.Text != "Gość")
            {
                this.GuestTeamName.TextColor = Color.FromHex("#333");
            }
        }

        /// <summary>
        /// Host-side counterpart of GuestTeamPicker_SelectedIndexChanged, with the same flow.
        /// </summary>
        private void HostTeamPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = sender as Picker;
            hostGuest = "host";
            if ((string)picker.SelectedItem == "Inny zespół")
            {
                AddANewTeam.IsVisible = true;
            }
            else
            {
                AddANewTeam.IsVisible = false;
                this.HostTeamImage.Source = Constants.LeagueTeams[(string)picker.SelectedItem].Logo;
                this.HostTeamName.Text = (string)picker.SelectedItem;
                HostGuestSelectedIndexChanged();
            }
            if (this.HostTeamName.Text != "Gospodarz")
            {
                this.HostTeamName.TextColor = Color.FromHex("#333");
            }
        }

        private async void CreateAccountToCommentButton_Clicked(object sender, EventArgs e)
        {
            // The leading "//" makes this an absolute Shell route, so login replaces the current
            // navigation stack.
            await Shell.Current.GoToAsync($"//{nameof(LoginPage)}");
        }

        /// <summary>
        /// When an editor leaves with unsaved changes, asks whether to keep them before the page
        /// closes. The add button's image source tells a new match (its source contains
        /// "addButton") from an existing one being edited, and the question is chosen to match.
        /// base.OnDisappearing runs only after the dialog and any save have finished.
        /// </summary>
        protected async override void OnDisappearing()
        {
            if (!savedChanges && editor)
            {
                string question = AddMatchButton.Source.ToString().Contains("addButton") ? "Czy chcesz dodać ten mecz?" : "Czy chcesz zapisać zmiany?";
                bool isAccepted = await DisplayAlert("Uwaga!", question, "Tak", "Nie");
                if (isAccepted)
                {
                    await AddOrUpdateMatch(false);
                }

            }
            base.OnDisappearing();
        }

        private async void AddMatch_Clicked(object sender, EventArgs e)
        {
            await AddOrUpdateMatch(true);
        }

        private void CloseAddPlayersWindow_Tapped(object sender, EventArgs e)
        {
            this.AddPlayersWindow.IsVisible = false;
        }

        private void CloseAddEventWindow_Tapped(object sender, EventArgs e)
        {
            this.AddEventWindow.IsVisible = this.IndividualEvent.IsVisible = this.AddSubstituteWindow.IsVisible = false;
        }

        /// <summary>
        /// The opponent is whichever side is not the club. League teams use their logo from
        /// Constants.LeagueTeams, and any other team uses opponentLoadedImg.
        /// </summary>
        private void SetOpponentImage()
        {
            if (HostTeamName.Text != "Maratończyk Brzeźno")
            {
                if (Constants.LeagueTeams.ContainsKey(HostTeamName.Text))
                {
                    this.OpponentImage.Image = Constants.LeagueTeams[HostTeamName.Text].Logo;
                }
                else
                {
                    this.OpponentImage.Image = opponentLoadedImg;
                }
                OpponentLabel.Text = HostTeamName.Text;
            }
            else
            {
                if (Constants.LeagueTeams.ContainsKey(GuestTeamName.Text))
                {
                    this.OpponentImage.Image = Constants.LeagueTeams[GuestTeamName.Text].Logo;
                }
                else
                {
                    this.OpponentImage.Image = opponentLoadedImg;
                }
                OpponentLabel.Text = GuestTeamName.Text;
            }
        }
        /// <summary>
        /// The opponent image and label are refreshed before the window opens, so they reflect the
        /// current team choice.
        /// </summary>
        private void OpenAddEventWindow_Tapped(object sender, EventArgs e)
        {
            SetOpponentImage();
            this.AddEventWindow.IsVisible = true;
        }

        /// <summary>
        /// Lists players still in the team who are not already in the starting squad. Setting
        /// ItemsSource to null first makes the list rebuild even when the new contents match the
        /// old ones.
        /// </summary>
        private void AddBench_Tapped(object sender, EventArgs e)
        {
            addingPlayerToTheSquad = false;
            this.SquadBenchText.Text = "Edycja ławki";
            PlayersToBeChoosen.ItemsSource = null;
            PlayersToBeChoosen.ItemsSource = ListOfPlayers.Values.ToList().Where(x => x.playerFirebase.StillInTheTeam == 1 && x.SquadBench != "Squad").ToList();
            AddPlayersWindow.IsVisible = true;
        }

        /// <summary>
        /// Lists active players who are not on the bench, and clears any chosen pitch position so
        /// additions do not go to a specific spot.
        /// </summary>
        private void AddSqaud_Tapped(object sender, EventArgs e)
        {
            this.playerOnThePitch = null;
            addingNotToThePitch = addingPlayerToTheSquad = true;
            this.SquadBenchText.Text = "Edycja składu";
            PlayersToBeChoosen.ItemsSource = null;
            PlayersToBeChoosen.ItemsSource = ListOfPlayers.Values.ToList().Where(x => x.playerFirebase.StillInTheTeam == 1 && x.SquadBench != "Bench").ToList();
            AddPlayersWindow.IsVisible = true;
        }

        /// <summary>
        /// The push notification is sent on a background thread so the UI is not blocked.
        /// IsBackground stops that thread from keeping the process alive. The success alert appears
        /// at once, without waiting for the send to finish.
        /// </summary>
        private async void NotificationsButton_Clicked(object sender, EventArgs e)
        {
            new Thread(new ThreadStart(() =>
            {
                Thread.CurrentThread.IsBackground = true;
                SendPushNotification.SendNotification(SelectedPlayerPresence.ID, "Określ swoją obecność na meczu!", teamMatchFirebase.Host + " - " + teamMatchFirebase.Guest);
            })).Start();
            await DisplayAlert("Sukces!", "Powiadomienie zostało wysłane", "Ok");
            this.ChangeThePresenceWindow.IsVisible = false;
        }
    }
}
