/*
 * Manages a match page's squad and bench, its read-only view, the season totals stored for each
 * player, match deletion and the substitution picker. A tap on a player row moves the player
 * between unassigned, squad and bench. The row label's font family and ClassId record which state
 * the player is in. The same tap keeps Squad, Bench, PlayersAvailabeForEvents, Labels and the
 * pitch slot objects in step, and removing a player also drops his events and reverses their
 * statistics. UpdatePlayers and CleaningPlayersStats add or take away this match's share of each
 * player's playerFirebase totals and save every player through FirestorePlayer.Update. Deleting a
 * stored match runs that clean-up before the match record is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading;
using DalnoLia.Dependencies;
using DalnoLia.Models;
using DalnoLia.Renderers;
using Microcharts;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class MatchPage : ContentPage
    {
        #region AddingToSquadFunctions
        /// <summary>
        /// Tap handler for a row in the player picker. The sender is a StackLayout whose second
        /// child is the name label, and the tapped Player arrives as the gesture parameter. A label
        /// in "MainFont" means the player is unassigned, while the bold font means he is already in
        /// the squad or on the bench. The addingPlayerToTheSquad flag decides which list he joins
        /// or leaves. Any exception, including a failed cast, ends the handler silently in the
        /// outer catch.
        /// </summary>
        private void PlayerToBeChoosen_Clicked(object sender, EventArgs e)
        {
            try
            {
                Label label = (((sender as StackLayout).Children)[1]) as Label;
                var player = (e as TappedEventArgs).Parameter as Player;

                // Unassigned player: he is added to the squad or the bench.
                if (label.FontFamily == "MainFont")
                {
                    // The squad path needs the squad flag and a player who is in neither list, so
                    // no player is added twice.
                    if (addingPlayerToTheSquad && !Squad.Contains(player) && !Bench.Contains(player))
                    {
                        label.FontFamily = "MainFontBold";
                        label.Text = player.Name + " - Skład";
                        Labels[player.ID] = label;
                        label.ClassId = "Squad";
                        player.SquadBench = "Squad";
                        // "#" marks a squad member with no pitch position yet; the branch further
                        // down that checks for "#" uses it to place him later.
                        player.Position = "#";
                        player.playerOnThePitch = null;
                        Squad.Add(player);

                        // Squad and bench players alike become choices for match events.
                        PlayersAvailabeForEvents.Add(player);

                        AutoFilling.IsVisible = false;

                        // When the squad is filled from a pitch slot, the slot takes the player.
                        // The slot's AutomationId becomes his position, the slot and the player
                        // point at each other, and the picker closes.
                        if (!addingNotToThePitch)
                        {
                            player.Position = playerOnThePitch.AutomationId;
                            playerOnThePitch.Player = player;
                            playerOnThePitch.PlayerName = player.Name;
                            playerOnThePitch.PlayerImage = player.Image;
                            playerOnThePitch.Opacity = 1;
                            player.playerOnThePitch = playerOnThePitch;
                            AddPlayersWindow.IsVisible = false;

                            // selectedPlayer is the player who held this slot before. He leaves
                            // the squad with all his events, so the slot ends up with a single
                            // player.
                            if (selectedPlayer != null)
                            {
                                try
                                {
                                    PlayersAvailabeForEvents.Remove(selectedPlayer);

                                    // Events live in the host list or the guest list, chosen by
                                    // whether HostTeamName matches the fixed club name. Each
                                    // removed event's statistics are reversed with -1, and the
                                    // per-event try lets the loop go on past a failing event.
                                    if (HostTeamName.Text == "Maratończyk Brzeźno")
                                    {
                                        foreach (MatchEvent ev in selectedPlayer.PlayerEvents)
                                        {
                                            try
                                            {
                                                HostEvents.Remove(ev);
                                                SetNewValueOfThePlayerStatistics(ev, -1);
                                            }
                                            catch { }
                                        }
                                    }
                                    else
                                    {
                                        foreach (MatchEvent ev in selectedPlayer.PlayerEvents)
                                        {
                                            try
                                            {
                                                GuestEvents.Remove(ev);
                                                SetNewValueOfThePlayerStatistics(ev, -1);
                                            }
                                            catch { }
                                        }
                                    }

                                    // Runs only after the events are gone, so CheckForEvents sees
                                    // the reduced lists.
                                    CheckForEvents();

                                    Squad.Remove(selectedPlayer);

                                    // Once both lists are empty, auto filling is offered again.
                                    if (Squad.Count == 0 && Bench.Count == 0)
                                    {
                                        AutoFilling.IsVisible = true;
                                    }

                                    selectedPlayer.SquadBench = "";
                                    selectedPlayer.playerOnThePitch = null;
                                    selectedPlayer.PlayerEvents.Clear();
                                    // Stores the cleared player back under his ID. The picker's
                                    // ItemsSource is then set to null first so that assigning it
                                    // again makes the view rebind to players with StillInTheTeam
                                    // == 1.
                                    ListOfPlayers[selectedPlayer.ID] = selectedPlayer;

                                    PlayersToBeChoosen.ItemsSource = null;
                                    PlayersToBeChoosen.ItemsSource = ListOfPlayers.Values.ToList().Where(x => x.playerFirebase.StillInTheTeam == 1);
                                }
                                catch { }
                            }
                        }
                    }
                    else if (!Bench.Contains(player) && !Squad.Contains(player) && !Bench.Contains(player))
                    {
                        label.FontFamily = "MainFontBold";
                        label.Text = player.Name + " - Ławka";
                        Labels[player.ID] = label;
                        label.ClassId = "Bench";
                        player.SquadBench = "Bench";
                        player.playerOnThePitch = null;
                        Bench.Add(player);
                        PlayersAvailabeForEvents.Add(player);
                    }
                }
                else
                {
                    // Bold label: the player was already chosen, and the handler picks one of four
                    // cases. In the first, the tapped squad player is the one in the current pitch
                    // slot. His label text is reset, but he is removed only when he is also
                    // selectedPlayer.
                    if (label.ClassId == "Squad" && addingPlayerToTheSquad && playerOnThePitch != null && playerOnThePitch.Player != null && playerOnThePitch.Player.ID == player.ID)
                    {
                        label.Text = player.Name;
                        Labels[player.ID] = label;

                        if (selectedPlayer == player)
                        {
                            try
                            {
                                // Removal order: out of event choices, events reversed,
                                // CheckForEvents, then out of the squad.
                                PlayersAvailabeForEvents.Remove(player);
                                if (HostTeamName.Text == "Maratończyk Brzeźno")
                                {
                                    foreach (MatchEvent ev in player.PlayerEvents)
                                    {
                                        try
                                        {
                                            HostEvents.Remove(ev);
                                            SetNewValueOfThePlayerStatistics(ev, -1);
                                        }
                                        catch { }
                                    }
                                }
                                else
                                {
                                    foreach (MatchEvent ev in player.PlayerEvents)
                                    {
                                        try
                                        {
                                            GuestEvents.Remove(ev);
                                            SetNewValueOfThePlayerStatistics(ev, -1);
                                        }
                                        catch { }
                                    }
                                }
                                CheckForEvents();
                                Squad.Remove(player);

                                if (Squad.Count == 0 && Bench.Count == 0)
                                {
                                    AutoFilling.IsVisible = true;
                                }
                                player.SquadBench = "";
                                player.PlayerEvents.Clear();

                                // Restores the empty slot look with the plus image and clears both
                                // links between slot and player.
                                playerOnThePitch.PlayerImage = "plus.png";
                                playerOnThePitch.Opacity = 1;
                                playerOnThePitch.PlayerName = "";
                                playerOnThePitch.Player = null;

                                player.playerOnThePitch = null;

                                // MainFont and an empty ClassId mark the row as unassigned, so the
                                // next tap adds him again.
                                Labels[player.ID].FontFamily = "MainFont";
                                Labels[player.ID].ClassId = "";
                            }
                            catch { }
                            // The picker closes even when the removal above threw.
                            AddPlayersWindow.IsVisible = false;
                        }
                    }
                    else if (label.ClassId == "Squad" && addingPlayerToTheSquad && player.Position == "#" && playerOnThePitch != null)
                    {
                        player.Position = playerOnThePitch.AutomationId;
                        playerOnThePitch.Player = player;
                        playerOnThePitch.PlayerName = player.Name;
                        playerOnThePitch.PlayerImage = player.Image;
                        playerOnThePitch.Opacity = 1;
                        player.playerOnThePitch = playerOnThePitch;
                        AddPlayersWindow.IsVisible = false;
                    }
                    else
                    {
                        // Third case: any other squad player leaves the squad completely, and his
                        // slot is freed if he held one.
                        if (label.ClassId == "Squad" && addingPlayerToTheSquad)
                        {
                            label.Text = player.Name;
                            Labels[player.ID] = label;

                            try
                            {
                                PlayersAvailabeForEvents.Remove(player);
                                if (HostTeamName.Text == "Maratończyk Brzeźno")
                                {
                                    foreach (MatchEvent ev in player.PlayerEvents)
                                    {
                                        try
                                        {
                                            HostEvents.Remove(ev);
                                            SetNewValueOfThePlayerStatistics(ev, -1);
                                        }
                                        catch { }
                                    }
                                }
                                else
                                {
                                    foreach (MatchEvent ev in player.PlayerEvents)
                                    {
                                        try
                                        {
                                            GuestEvents.Remove(ev);
                                            SetNewValueOfThePlayerStatistics(ev, -1);
                                        }
                                        catch { }
                                    }
                                }
                                CheckForEvents();
                                Squad.Remove(player);

                                if (Squad.Count == 0 && Bench.Count == 0)
                                {
                                    AutoFilling.IsVisible = true;
                                }
                                player.SquadBench = "";
                                player.PlayerEvents.Clear();
                                // Only a player who holds a slot has one to clear.
                                if (player.playerOnThePitch != null)
                                {
                                    player.playerOnThePitch.PlayerImage = "plus.png";
                                    player.playerOnThePitch.Opacity = 1;
                                    player.playerOnThePitch.PlayerName = "";
                                    player.playerOnThePitch.Player = null;
                                    player.playerOnThePitch = null;
                                }

                                Labels[player.ID].FontFamily = "MainFont";
                                Labels[player.ID].ClassId = "";
                            }
                            catch { }
                        }
                        else if (label.ClassId == "Bench" && !addingPlayerToTheSquad)
                        {
                            label.Text = player.Name;
                            Labels[player.ID] = label;
                            label.FontFamily = "MainFont";
                            label.ClassId = "";
                            player.SquadBench = "";
                            player.playerOnThePitch = null;
                            PlayersAvailabeForEvents.Remove(player);

                            try
                            {
                                if (HostTeamName.Text == "Maratończyk Brzeźno")
                                {
                                    foreach (MatchEvent ev in player.PlayerEvents)
                                    {
                                        try
                                        {
                                            HostEvents.Remove(ev);
                                            SetNewValueOfThePlayerStatistics(ev, -1);
                                        }
                                        catch { }
                                    }
                                }
                                else
                                {
                                    foreach (MatchEvent ev in player.PlayerEvents)
                                    {
                                        try
                                        {
                                            GuestEvents.Remove(ev);
                                            SetNewValueOfThePlayerStatistics(ev, -1);
                                        }
                                        catch { }
                                    }
                                }
                                // The player's events are cleared before CheckForEvents runs and
                                // before he leaves the bench.
                                player.PlayerEvents.Clear();
                                CheckForEvents();
                                Bench.Remove(player);
                                if (Squad.Count == 0 && Bench.Count == 0)
                                {
                                    AutoFilling.IsVisible = true;
                                }
                                Labels[player.ID] = label;
                                Labels[player.ID].ClassId = "";
                            }
                            catch { }
                        }
                    }

                }
            }
            catch
            {

            }
        }
        #endregion

        #region SetViews
        /// <summary>
        /// Leaves edit mode: clears editor, hides every editing control, then shows either the
        /// preparation layout or the played-match layout.
        /// </summary>
        private void SetNormalView()
        {
            editor = false;
            // The show more/less toggle appears only when one side has more than three events, and
            // its text starts at "Pokaż mniej".
            ShowMoreLess.IsVisible = HostEvents.Count > 3 || GuestEvents.Count > 3;
            ShowMoreLess.Text = "Pokaż mniej";
            EditMatchButton.Source = "editButton.png";
            AutoFilling.IsVisible = false;
            InfoSquad.IsVisible = false;
            DeleteTheMatch.IsVisible = false;
            DeleteTheMatch2.IsVisible = false;
            MatchDate.IsEnabled = false;
            MatchTypeName.IsVisible = false;
            GuestGoals.IsVisible = false;
            HostGoals.IsVisible = false;
            GuestTeamPicker.IsVisible = false;
            HostTeamPicker.IsVisible = false;
            AddAnEventLabel.IsVisible = false;
            InfoForThePlayers.IsVisible = false;
            // Both assignments take the value true, which makes the messages and the player info
            // text visible.
            InfoSquadMessages.IsVisible = InfoForThePlayersText.IsVisible = true;

            ShowHideEditButtons(false);

            // A goal count of -1 on either side marks a match not yet played, which gets the
            // preparations view and FutureMatchSwitch. Otherwise the squad and comment switchers
            // are shown and PlayedMatchSwitch runs.
            if (teamMatchFirebase.HostGoals == -1 || teamMatchFirebase.GuestGoals == -1)
            {
                MatchThePreparations.IsVisible = false;
                PastFuture.IsVisible = false;
                OnlyTheFutureMatch.IsVisible = true;
                AboutMatchView.IsVisible = false;
                PreparationsView.IsVisible = true;
                FutureMatchSwitch();
            }
            else
            {
                OnlySquadSwitcher.IsVisible = false;
                SquadSwitcher.IsVisible = true;
                CommentsSwitcher.IsVisible = true;
                MatchThePreparations.IsVisible = true;
                PastFuture.IsVisible = false;
                PlayedMatchSwitch();
            }
        }
        #endregion

        #region UpdatingPlayersStatistics
        /// <summary>
        /// Adds this match's changes to each player's stored totals and saves each player in turn.
        /// It acts only for a played match ("Rozegrany") in the main league. The argument is
        /// replaced by the autoFilling field, and true there means a new match. For a new match the
        /// players are those available for events. For an edited match they are merged into
        /// AllPlayersInEditedMatch, which also keeps players removed during editing so their totals
        /// are corrected too. As async void, callers cannot await it.
        /// </summary>
        private async void UpdatePlayers(bool newMatch = false)
        {
            newMatch = autoFilling;
            if (PlayedFuture == "Rozegrany" && MatchType.Text == Constants.MainLeague)
            {
                List<Player> PlayersList;

                if (newMatch)
                {
                    PlayersList = new List<Player>(PlayersAvailabeForEvents.ToList());
                }
                else
                {
                    foreach(Player player in PlayersAvailabeForEvents)
                    {
                        AllPlayersInEditedMatch.Add(player);
                    }
                    PlayersList = AllPlayersInEditedMatch.ToList();
                }

                foreach (Player player in PlayersList)
                {
                    // The New* counts are net changes since the last save, so adding them keeps
                    // the totals in step. ResetNewValues clears them after the save.
                    player.playerFirebase.NumberOfGoals += player.NewNumberOfGoals;
                    player.playerFirebase.NumberOfAssists += player.NewNumberOfAssists;
                    player.playerFirebase.NumberOfYellowCards += player.NewNumberOfYellowCards;
                    player.playerFirebase.NumberOfRedCards += player.NewNumberOfRedCards;
                    if (!newMatch)
                    {
                        // When editing, the minutes credited at the last save come off first, and
                        // the recomputed minutes are added further down.
                        player.playerFirebase.NumberOfMinutes -= player.OldNumberOfMinutes;
                    }

                    // A squad player starts at 90 minutes. A bench player gets no starting value
                    // here and gets minutes only from the events below.
                    if (player.SquadBench == "Squad")
                    {
                        player.NewNumberOfMinutes = 90;
                    }
                    try
                    {
                        // Minutes follow the first matching rule: a red card ends play, two or
                        // more yellow cards end it at the latest yellow, and leaving for the bench
                        // ends it at that minute. Each end time is measured from the minute he
                        // came on, if any. Otherwise, coming on gives 90 minus the entry minute.
                        // For example, on at 60 and a red card at 75 gives 15, and on at 30 with
                        // no exit gives 60.
                        if (player.PlayerEvents.Any(x => x.Type == "Czerwona kartka"))
                        {
                            if (player.PlayerEvents.Any(x => x.Type == "Wejście na boisko"))
                            {
                                // Single throws when a player has more than one red card event,
                                // and the catch then sets his minutes to 0.
                                player.NewNumberOfMinutes = player.PlayerEvents.Single(x => x.Type == "Czerwona kartka").Minute - player.PlayerEvents.FirstOrDefault(x => x.Type == "Wejście na boisko").Minute;
                            }
                            else
                            {
                                player.NewNumberOfMinutes = player.PlayerEvents.Single(x => x.Type == "Czerwona kartka").Minute;
                            }
                        }
                        else if (player.PlayerEvents.Count(x => x.Type == "Żółta kartka") > 1)
                        {
                            // The latest yellow card is used: yellows at 20 and 70 give 70.
                            int minute = player.PlayerEvents.Where(x => x.Type == "Żółta kartka").OrderByDescending(x => x.Minute).FirstOrDefault().Minute;
                            if (player.PlayerEvents.Any(x => x.Type == "Wejście na boisko"))
                            {
                                player.NewNumberOfMinutes = minute - player.PlayerEvents.FirstOrDefault(x => x.Type == "Wejście na boisko").Minute;
                            }
                            else
                            {
                                player.NewNumberOfMinutes = minute;
                            }
                        }
                        else if (player.PlayerEvents.Any(x => x.Type == "Zejście na ławkę"))
                        {
                            if (player.PlayerEvents.Any(x => x.Type == "Wejście na boisko"))
                            {
                                player.NewNumberOfMinutes = player.PlayerEvents.FirstOrDefault(x => x.Type == "Zejście na ławkę").Minute - player.PlayerEvents.FirstOrDefault(x => x.Type == "Wejście na boisko").Minute;
                            }
                            else
                            {
                                player.NewNumberOfMinutes = player.PlayerEvents.FirstOrDefault(x => x.Type == "Zejście na ławkę").Minute;
                            }
                        }
                        else if (player.PlayerEvents.Any(x => x.Type == "Wejście na boisko"))
                        {
                            player.NewNumberOfMinutes = 90 - player.PlayerEvents.FirstOrDefault(x => x.Type == "Wejście na boisko").Minute;
                        }
                    }
                    catch
                    {
                        player.NewNumberOfMinutes = 0;
                    }

                    // For a new match each squad player gains one appearance. For an edit only a
                    // change of squad status counts, with a move into the squad adding one and a
                    // move out of it taking one away.
                    if (newMatch)
                    {
                        if (player.SquadBench == "Squad")
                        {
                            player.playerFirebase.NumberOfMatchesInSquad++;
                        }
                    }
                    else
                    {
                        if (player.OldSquadOrBench != "Squad" && player.SquadBench == "Squad")
                        {
                            player.playerFirebase.NumberOfMatchesInSquad++;
                        }
                        else if (player.OldSquadOrBench == "Squad" && player.SquadBench != "Squad")
                        {
                            player.playerFirebase.NumberOfMatchesInSquad--;
                        }
                    }

                    // MatchesSet holds the ids of the matches a player took part in. Players now
                    // in neither list lose this match's id, and the removal sits in a try.
                    if (player.SquadBench == "Squad" || player.SquadBench == "Bench")
                    {
                        player.playerFirebase.MatchesSet.Add(matchID);
                    }
                    else
                    {
                        try
                        {
                            player.playerFirebase.MatchesSet.Remove(matchID);
                        }
                        catch { }
                    }
                    player.playerFirebase.NumberOfMinutes += player.NewNumberOfMinutes;
                    // The Old* values keep what this save credited, so a later edit or deletion
                    // can take off exactly that amount.
                    player.OldNumberOfMinutes = player.NewNumberOfMinutes;
                    player.OldSquadOrBench = player.SquadBench;
                    // The save happens before ResetNewValues, so the values already added above go
                    // to storage.
                    await FirestorePlayer.Update(player.playerFirebase);
                    player.ResetNewValues();
                }
            }
        }

        /// <summary>
        /// Takes this match's share out of the stored totals of every player linked to it, and
        /// saves each player. It acts only for main league matches. Available players are merged
        /// into AllPlayersInEditedMatch first, so players dropped during editing are cleaned as
        /// well.
        /// </summary>
        private async Task CleaningPlayersStats()
        {
            if (MatchType.Text == Constants.MainLeague)
            {
                foreach (Player p in PlayersAvailabeForEvents)
                {
                    AllPlayersInEditedMatch.Add(p);
                }

                foreach (Player player in AllPlayersInEditedMatch.ToList())
                {
                    // A player saved as a squad member loses the appearance this match gave him.
                    if (player.OldSquadOrBench == "Squad")
                    {
                        player.NewNumberOfMinutes = 90;
                        player.playerFirebase.NumberOfMatchesInSquad--;
                    }
                    // Each saved event stands for one unit of the matching total. The player's events
                    // hold the unsaved edits too, whose net count the New* values keep, so every event
                    // takes one away and the New* values give back what was never saved.
                    foreach (MatchEvent ev in player.PlayerEvents)
                    {
                        if (ev.Type == "Gol")
                        {
                            player.playerFirebase.NumberOfGoals--;
                        }
                        else if (ev.Type == "Asysta")
                        {
                            player.playerFirebase.NumberOfAssists--;
                        }
                        else if (ev.Type == "Żółta kartka")
                        {
                            player.playerFirebase.NumberOfYellowCards--;
                        }
                        else if (ev.Type == "Czerwona kartka")
                        {
                            player.playerFirebase.NumberOfRedCards--;
                        }
                    }
                    player.playerFirebase.NumberOfGoals += player.NewNumberOfGoals;
                    player.playerFirebase.NumberOfAssists += player.NewNumberOfAssists;
                    player.playerFirebase.NumberOfYellowCards += player.NewNumberOfYellowCards;
                    player.playerFirebase.NumberOfRedCards += player.NewNumberOfRedCards;
                    // Takes off the minutes credited at the last save and then drops this match
                    // from his set.
                    player.playerFirebase.NumberOfMinutes -= player.OldNumberOfMinutes;
                    player.playerFirebase.MatchesSet.Remove(matchID);
                    await FirestorePlayer.Update(player.playerFirebase);
                }
            }
        }

        /// <summary>
        /// Handles the delete button. When the edit button shows the save image, a stored match is
        /// being edited. After confirmation the stats of a played match are undone, the Firestore
        /// record is deleted, other pages are told to reload, and the page closes. In any other
        /// state the confirmation only closes the page and touches no storage. savedChanges is set
        /// to true on both paths.
        /// </summary>
        private async void DeleteTheMatch_Clicked(object sender, EventArgs e)
        {
            if ((EditMatchButton.Source).ToString().Contains("saveButton"))
            {
                if (await DisplayAlert("Uwaga!", "Czy na pewno chcesz usunąć ten mecz?", "Tak", "Nie"))
                {
                    if (PlayedFuture == "Rozegrany")
                    {
                        // Stats are cleaned while the players and their events are still loaded,
                        // before the match record is deleted.
                        await CleaningPlayersStats();
                    }
                    await FirestoreTeamMatch.Delete(teamMatchFirebase);
                    UpdateDataOnOtherPages();
                    await DisplayAlert("Sukces!", "Mecz został usunięty!", "Ok");
                    savedChanges = true;
                    await ClosePage();
                }
            }
            else if (await DisplayAlert("Uwaga!", "Czy na pewno chcesz usunąć ten mecz?", "Tak", "Nie"))
            {
                savedChanges = true;
                await ClosePage();
            }
        }

        /// <summary>
        /// The calendar and the player details open this page modally, the other pages push it.
        /// </summary>
        private Task ClosePage()
        {
            // Checks ModalStack to choose between a modal pop and a normal pop. The pop is
            // animated only when App.isAndroid is false.
            return Navigation.ModalStack.Contains(this) ? Navigation.PopModalAsync(!App.isAndroid) : Navigation.PopAsync(!App.isAndroid);
        }

        /// <summary>
        /// Broadcasts three MessagingCenter messages from Application.Current, so any page
        /// subscribed to these names can reload its matches after the match changed.
        /// </summary>
        private void UpdateDataOnOtherPages()
        {
            MessagingCenter.Send<object>(Application.Current, "LoadMatchesView");
            MessagingCenter.Send<object>(Application.Current, "ReloadMatchesOnMainPage");
            MessagingCenter.Send<object>(Application.Current, "ReloadCalendarMatches");
        }
        #endregion

        #region AddingSubstitute
        /// <summary>
        /// The bold label marks which side of the substitution the next tapped player fills; this
        /// tap selects the outgoing side.
        /// </summary>
        private void GetOut_Tapped(object sender, EventArgs e)
        {
            GetInLabel.FontFamily = "MainFont";
            GetOutLabel.FontFamily = "MainFontBold";
        }

        /// <summary>
        /// Selects the incoming side, the mirror of GetOut_Tapped.
        /// </summary>
        private void GetIn_Tapped(object sender, EventArgs e)
        {
            GetOutLabel.FontFamily = "MainFont";
            GetInLabel.FontFamily = "MainFontBold";
        }

        /// <summary>
        /// Copies the tapped row's text into whichever side is bold and keeps the row label in
        /// GetInPlayer or GetOutPlayer. It then moves the bold font to the other side, so taps fill
        /// in, then out, and so on.
        /// </summary>
        private void PlayerSubstitute_Clicked(object sender, EventArgs e)
        {
            Label label = (((sender as StackLayout).Children)[1]) as Label;

            if (GetInLabel.FontFamily == "MainFontBold")
            {
                GetInLabel.Text = label.Text;
                GetInPlayer = label;
                GetInLabel.FontFamily = "MainFont";
                GetOutLabel.FontFamily = "MainFontBold";
            }
            else
            {
                GetOutLabel.Text = label.Text;
                GetOutPlayer = label;
                GetOutLabel.FontFamily = "MainFont";
                GetInLabel.FontFamily = "MainFontBold";
            }
        }


        /// <summary>
        /// New empty labels drop any earlier pick. The incoming side is selected first, the
        /// placeholder texts return and the minute goes back to "0".
        /// </summary>
        private void ResetSubstitute()
        {
            GetInPlayer = new Label() { Text = "" };
            GetOutPlayer = new Label() { Text = "" };

            GetInLabel.FontFamily = "MainFontBold";
            GetOutLabel.FontFamily = "MainFont";

            GetInLabel.Text = "Zawodnik wchodzący";
            GetOutLabel.Text = "Zawodnik zchodzący";

            SubstituteMinute.Text = "0";
        }

        /// <summary>
        /// The window is shown and reset together, so each substitution starts from empty picks.
        /// </summary>
        private void AddSubstitute_Tapped(object sender, EventArgs e)
        {
            AddSubstituteWindow.IsVisible = true;
            ResetSubstitute();
        }
        #endregion
    }
}
