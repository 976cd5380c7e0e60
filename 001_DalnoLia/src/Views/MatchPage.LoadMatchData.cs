/*
 * Fills the match page from the stored match record, parsing its compact text fields into players,
 * pitch positions and events. The squad is read as "id(position)" pairs, the bench as a
 * '§'-separated id list, and both event fields as "type|id(minute)" entries. Each parsed player is
 * looked up in ListOfPlayers and added to Squad, Bench and PlayersAvailabeForEvents, while events
 * go to HostEvents or GuestEvents. Minutes played are then worked out from each player's events.
 * Last, visibility is set for a past or future match, fan or admin access and the loading screen,
 * and the presence list is filled once.
 */
using FFImageLoading.Forms;
using DalnoLia.Controls;
using DalnoLia.Converters;
using DalnoLia.Models;
using DalnoLia.Renderers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.ImageResizer;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace DalnoLia.Views
{
    public partial class MatchPage : ContentPage
    {
        private void LoadMatchData()
        {
            HostTeamName.Text = teamMatchFirebase.Host;
            HostTeamImage.Source = teamMatchFirebase.HostLogo;
            GuestTeamName.Text = teamMatchFirebase.Guest;
            // The team names are set before this call and the goal labels after it, so the call
            // sees the new names but the old goal text.
            HostGuestSelectedIndexChanged();
            GuestTeamImage.Source = teamMatchFirebase.GuestLogo;
            HostGoals.Text = teamMatchFirebase.HostGoals.ToString();
            GuestGoals.Text = teamMatchFirebase.GuestGoals.ToString();
            MatchType.Text = teamMatchFirebase.MatchType;
            matchID = teamMatchFirebase.ID;

            InfoForThePlayers.Text = teamMatchFirebase.About;
            opponentLoadedImg = teamMatchFirebase.OpponentLogo;
            // A goal count of -1 marks a match not yet played, so both labels show 0 and the
            // future-match panels replace the result panels.
            if (teamMatchFirebase.GuestGoals == -1 || teamMatchFirebase.HostGoals == -1)
            {
                HostGoals.Text = "0";
                GuestGoals.Text = "0";
                PlayedFuture = "Przyszły";
                PlayedMatch.IsVisible = false;
                FutureMatch.IsVisible = true;
                // The info panel for a future match appears only when the About text has content
                // beyond whitespace.
                Infoo.IsVisible = !string.IsNullOrWhiteSpace(teamMatchFirebase.About);
            }
            // The pitch and every slot start hidden, and only slots named by a squad position are
            // shown again below, so a squad with only "#" positions leaves the pitch hidden.
            ThePitch.IsVisible = false;
            foreach(var v in playersOnThePitch)
            {
                v.Opacity = 0;
            }
            string squad = teamMatchFirebase.Squad;
            // Each pass takes one "id(position)" pair off the front. For "A12(GK)B7(#)" the first
            // pass reads "A12", removes 4 characters, reads "GK", removes 3, and leaves "B7(#)".
            while(!string.IsNullOrWhiteSpace(squad))
            {
                string playerID;
                string playerPosition;
                playerID = squad.Substring(0, squad.IndexOf('('));
                squad = squad.Remove(0, playerID.Length + 1);
                playerPosition = squad.Substring(0, squad.IndexOf(')'));
                squad = squad.Remove(0, playerPosition.Length + 1);
                try
                {
                    Player p;
                    p = ListOfPlayers[playerID];
                    // Starters begin at 90 minutes, and the minutes pass below changes this only
                    // when their events call for it.
                    p.OldNumberOfMinutes = 90;
                    p.SquadBench = "Squad";
                    p.OldSquadOrBench = "Squad";
                    p.Position = playerPosition;
                    Squad.Add(p);
                    PlayersAvailabeForEvents.Add(p);

                    ListOfPlayers[playerID] = p;

                    // A "#" position keeps the player in the squad without a pitch slot; any other
                    // position is taken as the name of a PlayerOnThePitch element on the page.
                    if (playerPosition != "#")
                    {
                        PitchSwitcher.IsToggled = true;
                        PlayerOnThePitch playerOnThePitch = this.FindByName(playerPosition) as PlayerOnThePitch;
                        playerOnThePitch.Player = p;
                        playerOnThePitch.PlayerImage = p.Image;
                        playerOnThePitch.PlayerName = p.Name;
                        playerOnThePitch.Opacity = 1;
                        ThePitch.IsVisible = true;
                    }
                }
                catch { }


            }
            // Split keeps empty pieces, such as those from a trailing '§', and their failed
            // lookups are dropped by the catch. Bench players begin at 0 minutes.
            foreach (string s in teamMatchFirebase.Bench.Split('§'))
            {
                try
                {
                    Player p;
                    p = ListOfPlayers[s];
                    p.SquadBench = "Bench";
                    p.OldSquadOrBench = "Bench";
                    p.OldNumberOfMinutes = 0;
                    Bench.Add(p);
                    PlayersAvailabeForEvents.Add(p);

                    ListOfPlayers[s] = p;
                    // The auto-fill control hides as soon as one bench player loads.
                    AutoFilling.IsVisible = false;
                }
                catch { }


            }
            string eventType;
            string playerName;
            string min;
            string eventPlayerID;

            // If either event string is under 2 characters, the edit buttons and the add-event
            // label are hidden before any event is parsed.
            if (teamMatchFirebase.Events.Length < 2 || teamMatchFirebase.OpponentEvents.Length<2)
            {
                ShowHideEditButtons(false);
                AddAnEventLabel.IsVisible = false;
            }

            string opponentEvents = teamMatchFirebase.OpponentEvents;
            // Opponent entries use the same "type|id(minute)" layout. For "Gol|P3(27)" the type is
            // "Gol", the id text is "P3" and the minute is 27, and the text is stored as given,
            // with no player lookup.
            while(!string.IsNullOrWhiteSpace(opponentEvents))
            {
                ShowHideEditButtons(false);
                AddAnEventLabel.IsVisible = AddAnEventLabel.IsEnabled = false;
                eventType = opponentEvents.Substring(0,opponentEvents.IndexOf('|'));
                opponentEvents = opponentEvents.Remove(0, eventType.Length + 1);
                eventPlayerID = opponentEvents.Substring(0, opponentEvents.IndexOf('('));
                opponentEvents = opponentEvents.Remove(0, eventPlayerID.Length + 1);
                min = opponentEvents.Substring(0, opponentEvents.IndexOf(')'));
                opponentEvents = opponentEvents.Remove(0, min.Length + 1);

                MatchEvent matchEvent = new MatchEvent("Opponent", eventPlayerID,Int32.Parse(min),eventType);

                // Opponent events go on the side opposite the fixed team name compared here, and
                // the team's own events below use the same test the other way round.
                if(HostTeamName.Text!="Maratończyk Brzeźno")
                {
                    HostEvents.Add(matchEvent);
                }
                else
                {
                    GuestEvents.Add(matchEvent);
                }
            }
            string events = teamMatchFirebase.Events;
            // A remainder without '|' holds no event and ends the loop.
            while (!string.IsNullOrWhiteSpace(events) && events.IndexOf('|') >= 0)
            {
                try
                {
                    ShowHideEditButtons(false);
                    AddAnEventLabel.IsVisible = AddAnEventLabel.IsEnabled = false;
                    eventType = events.Substring(0, events.IndexOf('|'));
                    events = events.Remove(0, eventType.Length + 1);
                    eventPlayerID = events.Substring(0, events.IndexOf('('));
                    events = events.Remove(0, eventPlayerID.Length + 1);
                    min = events.Substring(0, events.IndexOf(')'));
                    events = events.Remove(0, min.Length + 1);
                    // The id must exist in ListOfPlayers; if it doesn't, the catch drops this
                    // event, which has already been cut from the string.
                    playerName = ListOfPlayers[eventPlayerID].Name;


                    MatchEvent matchEvent = new MatchEvent(eventPlayerID, playerName, Int32.Parse(min), eventType);
                    if (HostTeamName.Text == "Maratończyk Brzeźno")
                    {
                        HostEvents.Add(matchEvent);
                    }
                    else
                    {
                        GuestEvents.Add(matchEvent);
                    }
                    try
                    {
                        // The event is attached to the player in whichever list holds the id.
                        // FirstOrDefault returns null for the other list, and that exception is
                        // swallowed.
                        Squad.FirstOrDefault(x => x.ID == eventPlayerID).PlayerEvents.Add(matchEvent);
                    }
                    catch { }

                    try
                    {
                        Bench.FirstOrDefault(x => x.ID == eventPlayerID).PlayerEvents.Add(matchEvent);
                    }
                    catch { }
                }
                catch { }


            }
            CheckForEvents();
            // Squad and Bench are joined so one pass can work out minutes for every loaded player.
            var allplayers = new List<Player>(Squad);
            foreach (var player1 in Bench)
            {
                allplayers.Add(player1);
            }
            foreach (var player1 in allplayers)
            {
                try
                {
                    // With a red card, minutes run to the card minute, minus the first entry
                    // minute if the player came on, so entry at 60 and red at 75 gives 15. Two red
                    // cards make Single throw, and the catch sets 0.
                    if (player1.PlayerEvents.Any(x => x.Type == "Czerwona kartka"))
                    {
                        if (player1.PlayerEvents.Any(x => x.Type == "Wejście na boisko"))
                        {
                            player1.OldNumberOfMinutes = player1.PlayerEvents.Single(x => x.Type == "Czerwona kartka").Minute - player1.PlayerEvents.FirstOrDefault(x => x.Type == "Wejście na boisko").Minute;
                        }
                        else
                        {
                            player1.OldNumberOfMinutes = player1.PlayerEvents.Single(x => x.Type == "Czerwona kartka").Minute;
                        }
                    }
                    else if (player1.PlayerEvents.Count(x => x.Type == "Żółta kartka") > 1)
                    {
                        // With two or more yellows, the latest yellow minute ends the player's
                        // time, reduced by the first entry minute when one exists.
                        int minute = player1.PlayerEvents.Where(x => x.Type == "Żółta kartka").OrderByDescending(x => x.Minute).FirstOrDefault().Minute;
                        if (player1.PlayerEvents.Any(x => x.Type == "Wejście na boisko"))
                        {
                            player1.OldNumberOfMinutes = minute - player1.PlayerEvents.FirstOrDefault(x => x.Type == "Wejście na boisko").Minute;
                        }
                        else
                        {
                            player1.OldNumberOfMinutes = minute;
                        }
                    }
                    else
                    {
                        if (player1.PlayerEvents.Any(x => x.Type == "Zejście na ławkę"))
                        {
                            // With both an entry and an exit, minutes are exit minus entry, so on
                            // at 30 and off at 80 gives 50. The continue skips the single-event
                            // cases.
                            if (player1.PlayerEvents.Any(x => x.Type == "Wejście na boisko"))
                            {
                                player1.OldNumberOfMinutes = player1.PlayerEvents.FirstOrDefault(x => x.Type == "Zejście na ławkę").Minute - player1.PlayerEvents.FirstOrDefault(x => x.Type == "Wejście na boisko").Minute;
                                continue;
                            }
                        }
                        if (player1.PlayerEvents.Any(x => x.Type == "Zejście na ławkę"))
                        {
                            player1.OldNumberOfMinutes = player1.PlayerEvents.FirstOrDefault(x => x.Type == "Zejście na ławkę").Minute;
                        }
                        else if (player1.PlayerEvents.Any(x => x.Type == "Wejście na boisko"))
                        {
                            // An entry with no exit counts up to 90, so coming on at 70 gives 20.
                            // A player with no such events keeps the 90 or 0 set during parsing.
                            player1.OldNumberOfMinutes = 90 - player1.PlayerEvents.FirstOrDefault(x => x.Type == "Wejście na boisko").Minute;
                        }
                    }
                }
                catch
                {
                    player1.OldNumberOfMinutes = 0;
                }
            }

            // Only the first three events per side are bound, and the show-more toggle appears
            // only when either side has more than three.
            BindableLayout.SetItemsSource(GuestEventsLayout, GuestEvents.Take(3));
            BindableLayout.SetItemsSource(HostEventsLayout, HostEvents.Take(3));
            ShowMoreLess.IsVisible = HostEvents.Count > 3 || GuestEvents.Count > 3;
            ShowMoreLess.Text = "Pokaż więcej";

            // Only players whose StillInTheTeam value is 1 can be chosen.
            PlayersToBeChoosen.ItemsSource = ListOfPlayers.Values.ToList().Where(x => x.playerFirebase.StillInTheTeam == 1);
            if (teamMatchFirebase.HostGoals == -1 || teamMatchFirebase.GuestGoals == -1)
            {
                MatchThePreparations.IsVisible = PastFuture.IsVisible = AboutMatchView.IsVisible = false;
                OnlyTheFutureMatch.IsVisible = PreparationsView.IsVisible = true;
            }
            else
            {
                MatchThePreparations.IsVisible = true;
                PastFuture.IsVisible = false;
            }
            // A fan account or the "None" user ID hides both the result and preparation tabs and
            // shows the fan view, overriding the choice just made above.
            if (User.fanFirebase != null || User.ID=="None")
            {
                PastFuture.IsVisible = MatchThePreparations.IsVisible = false;
                OnlyForFansMatch.IsVisible = true;
            }

            // Holds a set of the players loaded into PlayersAvailabeForEvents at load time.
            AllPlayersInEditedMatch = new HashSet<Player>(PlayersAvailabeForEvents.ToList());
            LoadingScreen.IsVisible = false;
            EditMatchButton.IsVisible = User.IsAdmin;
            InfoForThePlayers.IsVisible = false;
            InfoForThePlayersText.IsVisible = true;
            // The date picker and time picker are both filled from the one stored DateTime.
            matchDateTime = teamMatchFirebase.DateDateTime;
            MatchTerm.Date = matchDateTime;
            MatchTime.Time = matchDateTime.TimeOfDay;

            // The flag stops the presence list from being filled again when this method runs more
            // than once.
            if (!loadedPresenceList)
            {
                FillPresencesList();
            }

        }

    }
}
