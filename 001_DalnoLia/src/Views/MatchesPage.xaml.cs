/*
 * Shows the team's played matches (results) and its upcoming fixtures in two switchable tabs. Each
 * tab has a highlighted first match and a list of the rest. The lists load on the first appearance
 * and again whenever the "LoadMatchesView" message is sent. InitialSetup splits
 * Constants.TeamMatches by whether both scores are set, binds the two lists and picks the starting
 * tab by season. FixStats rebuilds every member's match and training sets and league totals from
 * the stored matches and trainings, then writes each member back through FirestorePlayer.Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalnoLia.Dependencies;
using DalnoLia.Helpers;
using DalnoLia.Models;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class MatchesPage : ContentPage
    {
        /// <summary>
        /// This is static, so only the first appearance of a MatchesPage loads the lists. Later
        /// refreshes arrive through the "LoadMatchesView" message.
        /// </summary>
        public static bool pageWasOpened = false;

        /// <summary>
        /// Played matches left after the first one is moved to TheLatestMatch; InitialSetup binds
        /// this list to ListOfResults.
        /// </summary>
        List<TeamMatchFirebase> Results = new List<TeamMatchFirebase>();
        /// <summary>
        /// Upcoming matches in date order, left after the soonest one is moved to TheNextMatch;
        /// InitialSetup binds this list to ListOfMatches.
        /// </summary>
        List<TeamMatchFirebase> Matches = new List<TeamMatchFirebase>();

        TeamMatchFirebase _theLatestMatch = new TeamMatchFirebase();
        /// <summary>
        /// Raises PropertyChanged on each set, so bindings on this page (its own BindingContext)
        /// show whichever match InitialSetup picks.
        /// </summary>
        public TeamMatchFirebase TheLatestMatch
        {
            get { return _theLatestMatch; }
            set
            {
                _theLatestMatch = value;
                OnPropertyChanged(nameof(TheLatestMatch));
            }
        }

        TeamMatchFirebase _theNextMatch = new TeamMatchFirebase();
        /// <summary>
        /// Raises PropertyChanged on each set, like TheLatestMatch, so bindings refresh when
        /// InitialSetup assigns the soonest upcoming match.
        /// </summary>
        public TeamMatchFirebase TheNextMatch
        {
            get { return _theNextMatch; }
            set
            {
                _theNextMatch = value;
                OnPropertyChanged(nameof(TheNextMatch));
            }
        }

        /// <summary>
        /// This auto-property raises no change notice, so it is assigned in Commads before
        /// BindingContext is set.
        /// </summary>
        public Command AddAMatchCommand { get; set; }

        public MatchesPage()
        {
            // A new page (the app opened again in the same process) has loaded nothing yet.
            pageWasOpened = false;
            InitializeComponent();

            // Must run before BindingContext = this below, so the command properties already hold
            // their Commands when bindings first read them.
            Commads();

            try
            {
                // Drops any handler an earlier MatchesPage registered for the same subscriber and
                // message, so the message runs InitialSetup only on the newest page. Any failure
                // here is ignored by the empty catch.
                MessagingCenter.Unsubscribe<Object>(Xamarin.Forms.Application.Current, "LoadMatchesView");
            }
            catch { }
            MessagingCenter.Subscribe<Object>(Xamarin.Forms.Application.Current, "LoadMatchesView", (e) =>
            {
                InitialSetup();
            });

            BindingContext = this;
        }

        protected override void OnAppearing()
        {
            // Later appearances, such as returning from a pushed MatchPage, keep the lists as they
            // are.
            if (pageWasOpened == false)
            {
                pageWasOpened = true;

                InitialSetup();
            }
        }

        private async void FixStats()
        {
            // The first pass clears every counter and set of every member, so the totals below are
            // rebuilt from scratch rather than added to old values.
            foreach (PlayerFirebase player in Constants.TeamMembers.Values)
            {
                player.MatchesSet = new HashSet<string>();
                player.NumberOfAssists = 0;
                player.NumberOfGoals = 0;
                player.NumberOfMatchesInSquad = 0;
                player.NumberOfMinutes = 0;
                player.NumberOfRedCards = 0;
                player.NumberOfYellowCards = 0;
                player.PresentTrainingsSet = new HashSet<string>();
                player.AbsentTrainingsSet = new HashSet<string>();
                player.UndefiniedTrainingsSet = new HashSet<string>();
            }

            // Only matches whose guest score is set feed MatchesSet; -1 marks a score not yet
            // entered.
            foreach (TeamMatchFirebase match in Constants.TeamMatches.Where(x => x.GuestGoals != -1))
            {
                // Squad may be a '§'-separated list of numbers. A piece that is not a member key,
                // such as a whole "7(GK)9(CB)" string, is skipped, and the HashSet ignores an ID
                // it already holds.
                foreach (string number2 in match.Squad.Split('§'))
                {
                    if (Constants.TeamMembers.ContainsKey(number2))
                    {
                        Constants.TeamMembers[number2].MatchesSet.Add(match.ID);
                    }
                }

                string number, position, allsquad = match.Squad;
                // Each pass consumes one "number(position)" pair. For example, "7(GK)9(CB)" gives
                // 7, then 9. A remainder without a '(' followed by a ')' (the '§' shape) holds no
                // pair and ends the loop.
                while (allsquad.IndexOf('(') >= 0 && allsquad.IndexOf(')') > allsquad.IndexOf('('))
                {
                    number = allsquad.Substring(0, allsquad.IndexOf('('));
                    allsquad = allsquad.Remove(0, number.Length + 1);
                    position = allsquad.Substring(0, allsquad.IndexOf(')'));
                    allsquad = allsquad.Remove(0, position.Length + 1);
                    if (Constants.TeamMembers.ContainsKey(number))
                    {
                        Constants.TeamMembers[number].MatchesSet.Add(match.ID);
                    }
                }

                // Bench members are added to the same MatchesSet as squad members.
                foreach (string number2 in match.Bench.Split('§'))
                {
                    if (Constants.TeamMembers.ContainsKey(number2))
                    {
                        Constants.TeamMembers[number2].MatchesSet.Add(match.ID);
                    }
                }
            }

            // Trainings are read after the match pass and before the attendance pass that walks
            // Constants.Trainings.
            await FirestoreTraining.ReadAllTrainings();
            foreach (TrainingFirebase training in Constants.Trainings)
            {
                foreach (string number in training.Presents.Split('§'))
                {
                    if (Constants.TeamMembers.ContainsKey(number))
                    {
                        Constants.TeamMembers[number].PresentTrainingsSet.Add(training.ID);
                    }
                }
                foreach (string number in training.Absents.Split('§'))
                {
                    if (Constants.TeamMembers.ContainsKey(number))
                    {
                        Constants.TeamMembers[number].AbsentTrainingsSet.Add(training.ID);
                    }
                }
                // A still-active player has StillInTheTeam == 1 and a position that CheckIfPlayer
                // accepts. If such a player is marked neither present nor absent, the training
                // goes into UndefiniedTrainingsSet.
                foreach (PlayerFirebase player in Constants.TeamMembers.Values.Where(x => HelpFunctions.CheckIfPlayer(x.Position) && x.StillInTheTeam == 1))
                {
                    if (!player.PresentTrainingsSet.Contains(training.ID) && !player.AbsentTrainingsSet.Contains(training.ID))
                    {
                        player.UndefiniedTrainingsSet.Add(training.ID);
                    }
                }
            }

            foreach (PlayerFirebase player in Constants.TeamMembers.Values)
            {
                int minutes = 0, goals = 0, appearances = 0, yellowCards = 0, redCards = 0, tempMinutes;
                // Members whose position CheckIfPlayer rejects keep the zeroed counters from the
                // first pass, but they are still written by Update below.
                if (HelpFunctions.CheckIfPlayer(player.Position))
                {
                    // A player with no training marks and no match at all is set to StillInTheTeam
                    // = 0.
                    if (player.PresentTrainingsSet.Count == 0 && player.AbsentTrainingsSet.Count == 0 && player.MatchesSet.Count == 0)
                        player.StillInTheTeam = 0;

                    // Totals count only league matches with both scores set. For each match,
                    // PlayerEvents first collects this player's events, then yields the minutes
                    // played, then is cleared.
                    foreach (var match in Constants.TeamMatches.Where(x => x.HostGoals != -1 && x.GuestGoals != -1 && x.MatchType == Constants.MainLeague))
                    {
                        tempMinutes = 0;
                        // appearances counts every match whose Squad text contains the player ID
                        // as a substring.
                        if (match.Squad.Contains(player.ID)) appearances++;

                        string eventType, playerNumber, playerMinute, events = match.Events;



                        // Events are chained as "type|number(minute)". For example, "Gol|9(34)"
                        // yields type "Gol", number 9 and minute 34. Any parse error is swallowed
                        // by the catch below; a remainder without '|' holds no event and ends the
                        // loop.
                        while (!string.IsNullOrWhiteSpace(events) && events.IndexOf('|') >= 0)
                        {
                            try
                            {
                                eventType = events.Substring(0, events.IndexOf('|'));
                                events = events.Remove(0, eventType.Length + 1);
                                playerNumber = events.Substring(0, events.IndexOf('('));
                                events = events.Remove(0, playerNumber.Length + 1);
                                playerMinute = events.Substring(0, events.IndexOf(')'));
                                events = events.Remove(0, playerMinute.Length + 1);

                                // Only this player's events are counted and kept. A minute that
                                // Int32.Parse cannot read throws, and the catch skips that event.
                                if (playerNumber == player.ID)
                                {
                                    if (eventType == "Gol") goals++;
                                    else if (eventType == "Żółta kartka") yellowCards++;
                                    else if (eventType == "Czerwona kartka") redCards++;

                                    MatchEvent pl = new MatchEvent(player.ID, player.Name, Int32.Parse(playerMinute), eventType);
                                    pl.MinuteVisibility = false;
                                    match.PlayerEvents.Add(pl);
                                }
                            }
                            catch
                            {

                            }
                        }

                        try
                        {
                            // Minutes come from the first case that matches, and the start is the
                            // first "Wejście na boisko" minute, or 0 if there is none. A red card
                            // at 60 after an entry at 30 gives 30. A second "Żółta kartka" at 70
                            // with no entry gives 70. A "Zejście na ławkę" at 65 gives 65. An
                            // entry at 75 alone gives 90 - 75 = 15. With none of these events,
                            // tempMinutes stays 0.
                            if (match.PlayerEvents.Any(x => x.Type == "Czerwona kartka"))
                            {
                                if (match.PlayerEvents.Any(x => x.Type == "Wejście na boisko"))
                                {
                                    // Single throws if this player has more than one "Czerwona
                                    // kartka" event, and the catch below then sets 0.
                                    tempMinutes = match.PlayerEvents.Single(x => x.Type == "Czerwona kartka").Minute - match.PlayerEvents.FirstOrDefault(x => x.Type == "Wejście na boisko").Minute;
                                }
                                else
                                {
                                    tempMinutes = match.PlayerEvents.Single(x => x.Type == "Czerwona kartka").Minute;
                                }
                            }
                            else if (match.PlayerEvents.Count(x => x.Type == "Żółta kartka") > 1)
                            {
                                // With two or more yellow cards, the latest one by minute ends the
                                // player's time.
                                int yellow = match.PlayerEvents.Where(x => x.Type == "Żółta kartka").OrderByDescending(x => x.Minute).FirstOrDefault().Minute;
                                if (match.PlayerEvents.Any(x => x.Type == "Wejście na boisko"))
                                {
                                    tempMinutes = yellow - match.PlayerEvents.FirstOrDefault(x => x.Type == "Wejście na boisko").Minute;
                                }
                                else
                                {
                                    tempMinutes = yellow;
                                }
                            }
                            else if (match.PlayerEvents.Any(x => x.Type == "Zejście na ławkę"))
                            {
                                if (match.PlayerEvents.Any(x => x.Type == "Wejście na boisko"))
                                {
                                    tempMinutes = match.PlayerEvents.FirstOrDefault(x => x.Type == "Zejście na ławkę").Minute - match.PlayerEvents.FirstOrDefault(x => x.Type == "Wejście na boisko").Minute;
                                }
                                else
                                {
                                    tempMinutes = match.PlayerEvents.FirstOrDefault(x => x.Type == "Zejście na ławkę").Minute;
                                }
                            }
                            else if (match.PlayerEvents.Any(x => x.Type == "Wejście na boisko"))
                            {
                                tempMinutes = 90 - match.PlayerEvents.FirstOrDefault(x => x.Type == "Wejście na boisko").Minute;
                            }
                        }
                        catch
                        {
                            tempMinutes = 0;
                        }

                        MatchEvent pl2;

                        // A zero result means no timed event. A player found in the Squad text is
                        // then given 90 minutes; anyone else gets 0, labelled "Na ławce".
                        if (tempMinutes != 0)
                        {
                            pl2 = new MatchEvent(player.ID, player.Name, 0, tempMinutes.ToString() + "'");
                        }
                        else
                        {
                            if (match.Squad.Contains(player.ID))
                            {
                                pl2 = new MatchEvent(player.ID, player.Name, 0, "90'");
                                tempMinutes = 90;
                            }
                            else
                            {
                                pl2 = new MatchEvent(player.ID, player.Name, 0, "Na ławce");
                                tempMinutes = 0;
                            }
                        }

                        minutes += tempMinutes;
                        // Clearing here keeps this player's events out of the next player's pass
                        // over the same match objects.
                        match.PlayerEvents.Clear();
                    }

                    player.NumberOfGoals = goals;
                    player.NumberOfMatchesInSquad = appearances;
                    player.NumberOfMinutes = minutes;
                    player.NumberOfRedCards = redCards;
                    player.NumberOfYellowCards = yellowCards;
                }
                // Each member is saved by one awaited write at a time, and the alert shows only
                // once the loop ends.
                await FirestorePlayer.Update(player);
            }

            await DisplayAlert("Success", "Successfully fixed player's statistics!", "Ok");
        }

        private void Commads()
        {
            OpenMatchDetailsCommand = new Command
            (
                async (object parametr) =>
                {
                    // The tapped item arrives as the command parameter and is cast to
                    // TeamMatchFirebase. The push is animated everywhere except Android.
                    await Navigation.PushAsync(new MatchPage((TeamMatchFirebase)parametr, false), !App.isAndroid);
                }
            );

            AddAMatchCommand = new Command
            (
                async () =>
                {
                    await Navigation.PushAsync(new MatchPage(null, true), !App.isAndroid);
                }
            );
        }

        public void InitialSetup()
        {
            // The converter's static previousMonth is cleared before the results list is re-bound,
            // so no value from an earlier binding carries into the first item.
            Converters.PastMatchesMonthsVisibility.previousMonth = "";

            try
            {
                // A match counts as played only when both scores differ from -1. Order follows
                // Constants.TeamMatches, and the first played match becomes TheLatestMatch.
                Results = Constants.TeamMatches.Where(x => x.HostGoals != -1 && x.GuestGoals != -1).ToList();
            }
            catch { }

            try
            {
                // With no played matches, Results[0] throws and the catch shows the empty-state
                // view instead of the scroll view.
                TheLatestMatch = Results[0];
                Results.Remove(Results[0]);
                NoPastMatches.IsVisible = false;
                try
                {
                    // The animation call is wrapped on its own, so a failure there does not switch
                    // the page to the empty state.
                    NoPastMatchesAnim.StopAnimation();
                }
                catch { }
                PastMatchesScrollView.IsVisible = true;
                // TheRestOfTheResults is shown only when matches remain after the first one is
                // taken.
                if (Results.Count == 0)
                {
                    TheRestOfTheResults.IsVisible = false;
                }
                else
                {
                    TheRestOfTheResults.IsVisible = true;
                }
            }
            catch
            {
                PastMatchesScrollView.IsVisible = false;
                NoPastMatches.IsVisible = true;
                try
                {
                    NoPastMatchesAnim.PlayAnimation();
                }
                catch { }
            }
            // Binding runs after both branches, so an empty list still replaces any items from an
            // earlier load.
            BindableLayout.SetItemsSource(ListOfResults, Results);

            Converters.FutureMatchesMonthsVisibility.previousMonth = "";
            try
            {
                // A match with either score at -1 is upcoming. Sorting by Date puts the soonest
                // first, and that match becomes TheNextMatch.
                Matches = Constants.TeamMatches.Where(x => x.HostGoals == -1 || x.GuestGoals == -1).OrderBy(x => x.Date).ToList();
            }
            catch { }

            try
            {
                TheNextMatch = Matches[0];
                Matches.Remove(Matches[0]);
                NoFutureMatches.IsVisible = false;
                try
                {
                    NoFutureMatchesAnim.StopAnimation();
                }
                catch { }
                FutureMatchesScrollView.IsVisible = true;
                if (Matches.Count == 0)
                {
                    TheRestOfTheMatches.IsVisible = false;
                }
                else
                {
                    TheRestOfTheMatches.IsVisible = true;
                }
            }
            catch
            {
                FutureMatchesScrollView.IsVisible = false;
                NoFutureMatches.IsVisible = true;
                try
                {
                    NoFutureMatchesAnim.PlayAnimation();
                }
                catch { }
            }
            BindableLayout.SetItemsSource(ListOfMatches, Matches);

            // When Constants.Season is not TheLatestSeason, the tab switcher is hidden and only
            // results are shown; in the latest season the upcoming tab opens first.
            if (Constants.Season != Constants.TheLatestSeason)
            {
                MatchesSwitcher.IsVisible = false;
                SetResults();
            }
            else
            {
                MatchesSwitcher.IsVisible = true;
                SetMatches();
            }

            // The loading view is hidden only after both lists are bound and a tab is chosen.
            User.SaveLastOpenedTime("lastTimeTeamMatches");
            Loading.IsVisible = false;
        }

        /// <summary>
        /// The active tab gets its box at full opacity and a bold label, and only its scroll view
        /// stays visible; SetMatches mirrors this for the other tab.
        /// </summary>
        private void SetResults()
        {
            MatchesBoxView.Opacity = 0;
            MatchesLabel.FontFamily = "MainFont";
            ResultsBoxView.Opacity = 1;
            ResultsLabel.FontFamily = "MainFontBold";
            MatchesScrollView.IsVisible = false;
            ResultsScrollView.IsVisible = true;
        }

        private void SetMatches()
        {
            MatchesBoxView.Opacity = 1;
            MatchesLabel.FontFamily = "MainFontBold";
            ResultsBoxView.Opacity = 0;
            ResultsLabel.FontFamily = "MainFont";
            ResultsScrollView.IsVisible = false;
            MatchesScrollView.IsVisible = true;
        }

        private void Matches_Tapped(object sender, EventArgs e)
        {
            SetMatches();
        }

        private void Results_Tapped(object sender, EventArgs e)
        {
            SetResults();
        }

        private void Menu_Tapped(object sender, EventArgs e)
        {
            // Each tap flips the Shell flyout between open and closed.
            Shell.Current.FlyoutIsPresented = !Shell.Current.FlyoutIsPresented;
        }
    }
}
