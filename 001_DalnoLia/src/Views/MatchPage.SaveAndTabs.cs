/*
 * Saves the match shown on the page and switches its tabs. AddOrUpdateMatch checks the form,
 * builds a TeamMatchFirebase from the page's controls and player lists, and then updates an
 * existing record (edit mode or auto-filling) or inserts a new one, refreshing the shared
 * Constants.TeamMatches cache and the other pages. EditMatchButton_Clicked toggles between view
 * and edit mode. The button's image source, "editButton" or "saveButton", is the mode state, and
 * the switch methods and SetNoInfo read it too. PlayedMatchSwitch and FutureMatchSwitch set
 * PlayedFuture, which decides whether the goals are saved or stored as -1. The other tap handlers
 * swap which sub-view, marker box and bold label are active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microcharts;
using Microcharts.Forms;
using DalnoLia.Controls;
using DalnoLia.Dependencies;
using DalnoLia.Models;
using Plugin.FacebookClient;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalnoLia.Renderers;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatchPage : ContentPage
    {
        /// <summary>
        /// Checks run in a fixed order and stop at the first failure with an alert, so nothing is
        /// built or written unless every check passes. leavePage only affects the insert path,
        /// where it decides whether the page is popped after the success alert.
        /// </summary>
        private async Task AddOrUpdateMatch(bool leavePage = true)
        {
            // A team still showing its placeholder label was not picked; both must be.
            if (HostTeamName.Text == "Gospodarz" || GuestTeamName.Text == "Gość")
            {
                await DisplayAlert("Błąd!", "Aby dodać mecz musisz wybrać gospodarza i gościa!", "Ok");
                return;
            }

            // The main team's name must appear on one side. The Events and OpponentEvents split
            // and the logo choice below depend on it.
            if (HostTeamName.Text != "Maratończyk Brzeźno" && GuestTeamName.Text != "Maratończyk Brzeźno")
            {
                await DisplayAlert("Błąd!", "Maratończyk Brzeźno musi być gospodarzem lub gościem!", "Ok");
                return;
            }

            // Both goal boxes must be filled even for a future match, where the goals are later
            // stored as -1. A played match needs a whole number of goals, 0 or more, on each side.
            if (string.IsNullOrWhiteSpace(HostGoals.Text) || string.IsNullOrWhiteSpace(GuestGoals.Text)
                || (PlayedFuture == "Rozegrany" && (!int.TryParse(HostGoals.Text, out int hostGoals) || !int.TryParse(GuestGoals.Text, out int guestGoals) || hostGoals < 0 || guestGoals < 0)))
            {
                await DisplayAlert("Błąd!", "Podano nieprawidłowy wynik!", "Ok");
                return;
            }

            // "Rozgrywki" is the picker's placeholder text, so it means no competition type was
            // chosen.
            if (MatchType.Text == "Rozgrywki")
            {
                await DisplayAlert("Błąd!", "Aby dodać mecz musisz wybrać rodzaj rozgrywek", "Ok");
                return;
            }

            if (!loadedPresenceList)
            {
                // Presence lists are filled here if they were never loaded, because Absents and
                // Presents below are built from them.
                FillPresencesList();
            }

            // Seconds are always set to 0, because only the date picker's day and the time
            // picker's hours and minutes are used.
            matchDateTime = new DateTime(MatchTerm.Date.Year, MatchTerm.Date.Month, MatchTerm.Date.Day,
                MatchTime.Time.Hours, MatchTime.Time.Minutes, 0);

            SetOpponentImage();

            // int.Parse on the goal boxes runs only for a played match, where TryParse above
            // already succeeded. Otherwise the goals become -1, the marker EditMatchButton_Clicked
            // later reads to reopen the match as future.
            teamMatchFirebase = new TeamMatchFirebase
            {
                ID = matchID,
                Host = HostTeamName.Text,
                Guest = GuestTeamName.Text,
                HostGoals = PlayedFuture == "Rozegrany" ? int.Parse(HostGoals.Text) : -1,
                GuestGoals = PlayedFuture == "Rozegrany" ? int.Parse(GuestGoals.Text) : -1,
                Date = matchDateTime.ToString("yyyy.MM.dd HH:mm"),
                MatchType = MatchType.Text,
                Squad = string.Join("", Squad.Select(x => x.ID+"("+x.Position+")").ToList()),
                Bench = string.Join("", Bench.Select(x => x.ID + "§").ToList()),
                Events = HostTeamName.Text == "Maratończyk Brzeźno"? string.Join("", HostEvents.Select(x => x.MelnevikFirebaseString).ToList()): string.Join("", GuestEvents.Select(x => x.MelnevikFirebaseString).ToList()),
                OpponentEvents = HostTeamName.Text != "Maratończyk Brzeźno"? string.Join("", HostEvents.Select(x => x.OpponentFirebaseString).ToList()) : string.Join("", GuestEvents.Select(x => x.OpponentFirebaseString).ToList()),
                Absents = string.Join("§", AbsentPlayers.Select(x => x.ID).ToList()) + "§",
                Presents = string.Join("§", PresentPlayers.Select(x => x.ID).ToList()) + "§",
                About = string.IsNullOrWhiteSpace(InfoForThePlayers.Text)? "": InfoForThePlayers.Text,
                OpponentLogo = OpponentImage.Image,
                DateString = matchDateTime.ToString("dd MMMM"),
                TimeString = matchDateTime.ToString("HH:mm")
            };

            teamMatchFirebase.DateDateTime = matchDateTime;

            // The main team's side gets Constants.MainTeamLogo and the other side gets the
            // opponent logo chosen by SetOpponentImage.
            teamMatchFirebase.HostLogo = teamMatchFirebase.Host == "Maratończyk Brzeźno"
                ? Constants.MainTeamLogo
                : teamMatchFirebase.OpponentLogo;
            teamMatchFirebase.GuestLogo = teamMatchFirebase.Guest == "Maratończyk Brzeźno"
                ? Constants.MainTeamLogo
                : teamMatchFirebase.OpponentLogo;

            // The "saveButton" image means an existing match is being edited. Auto-filling is also
            // treated as an update, not an insert.
            if (EditMatchButton.Source.ToString().Contains("saveButton") || Constants.autoFilling)
            {
                UpdatePlayers(false);

                // AddedTime and LastTeamMatchTime use a dot-separated format, unlike Date.
                teamMatchFirebase.AddedTime = DateTime.Now.ToString("yyyy.MM.dd.HH.mm");
                LastAddedTimes.LastTeamMatchTime = DateTime.Now.ToString("yyyy.MM.dd.HH.mm");
                await FirestoreNotifications.Update();

                try
                {
                    // Absents and Presents are rebuilt after UpdatePlayers so the stored strings
                    // match the lists as they stand after that call. Any exception is ignored, and
                    // the values from the initializer are kept.
                    teamMatchFirebase.Absents = string.Join("§", AbsentPlayers.Select(x => x.ID).ToList()) + "§";
                    teamMatchFirebase.Presents = string.Join("§", PresentPlayers.Select(x => x.ID).ToList()) + "§";
                }
                catch 
                {

                }

                await FirestoreTeamMatch.Update(teamMatchFirebase);

                if (!Constants.autoFilling)
                {

                    try
                    {
                        // Any cached entry with the same ID is removed before the new object is
                        // added, so the cache keeps a single copy of the edited match.
                        Constants.TeamMatches.RemoveWhere(x => x.ID == teamMatchFirebase.ID);
                    }
                    catch 
                    {

                    }
                    Constants.TeamMatches.Add(teamMatchFirebase);

                    
                    // Date strings are zero-padded and start with the year, so ordering them as
                    // text is the same as ordering by time, newest first.
                    Constants.TeamMatches = new HashSet<TeamMatchFirebase>(Constants.TeamMatches
                        .OrderByDescending(x => x.Date)
                        .ToList());

                    UpdateDataOnOtherPages();

                    var notify = false;

                    // The notification question is asked only in the latest season. In any other
                    // season notify stays false and no activity is sent.
                    if (Constants.Season == Constants.TheLatestSeason)
                    {
                        notify = await DisplayAlert("Powiadomienie", "Czy chcesz wysłać powiadomienie o dokonancyh zmianach?", "Tak", "Nie");
                    }
                    if (notify)
                    {
                        NewActivity.InsertAcrivityForAllPlayers("Zmiany w meczu!", teamMatchFirebase.Host + " - " + teamMatchFirebase.Guest, "Match Adding", "Matches");
                    }

                    await DisplayAlert("Sukces!", "Zmiany zostały zapisane!", "Ok");

                    savedChanges = true;

                    // The set of players available for events is captured at save time as the new
                    // baseline for this edit.
                    AllPlayersInEditedMatch = new HashSet<Player>(PlayersAvailabeForEvents.ToList());

                    SetNormalView();
                }
                else
                {
                    // The auto-fill flag is cleared before leaving, so the next save on a page is
                    // not treated as auto-filling.
                    Constants.autoFilling = false;

                    savedChanges = true;

                    await Navigation.PopToRootAsync();
                }
            }
            else
            {
                
                // IsNew is set only on this insert path. Edited matches never set it.
                teamMatchFirebase.IsNew = true;

                await FirestoreTeamMatch.Insert(teamMatchFirebase);

                LastAddedTimes.LastTeamMatchTime = DateTime.Now.ToString("yyyy.MM.dd.HH.mm");
                await FirestoreNotifications.Update();

                UpdatePlayers(true);

                

                UpdateDataOnOtherPages();

                if (Constants.Season == Constants.TheLatestSeason)
                {
                    NewActivity.InsertAcrivityForAllPlayers("Nowy mecz!", teamMatchFirebase.Host + " - " + teamMatchFirebase.Guest, "Match Adding", "Matches");
                }

                await DisplayAlert("Sukces!", "Mecz został dodany!", "Ok");

                savedChanges = true;

                if (leavePage)
                {
                    // The pop is animated on every platform except Android.
                    await Navigation.PopAsync(!App.isAndroid);
                }
            }
        }

        private async void EditMatchButton_Clicked(object sender, EventArgs e)
        {
            // The button's image acts as the mode flag. "editButton" enters edit mode, and any
            // other source saves.
            if (EditMatchButton.Source.ToString().Contains("editButton"))
            {
                editor = true;

                // A goal value of -1 on either side marks a future match, written that way by
                // AddOrUpdateMatch, so the future layout is opened for it.
                if (teamMatchFirebase.HostGoals == -1 || teamMatchFirebase.GuestGoals == -1)
                {
                    FutureMatchSwitch();
                }
                else
                {
                    PlayedMatchSwitch();
                }

                ThePitch.IsVisible = PitchSwitcher.IsToggled;

                EditMatchButton.Source = "saveButton.png";

                DeleteTheMatch2.IsVisible =
                    DeleteTheMatch.IsVisible =
                        OnlySquadSwitcher.IsVisible =
                            InfoSquad.IsVisible =
                                InfoForThePlayers.IsVisible =
                                    PastFuture.IsVisible =
                                        HostTeamPicker.IsVisible =
                                            GuestTeamPicker.IsVisible =
                                                MatchType.IsVisible =
                                                    HostGoals.IsVisible =
                                                        GuestGoals.IsVisible =
                                                            MatchDate.IsEnabled =
                                                                SquadEditButton.IsVisible =
                                                                    BenchEditButton.IsVisible =
                                                                        PitchEditButton.IsVisible =
                                                                            DeleteTheMatch.IsVisible = true;

                ShowMoreLess.IsVisible =
                    AddAnEventLabel.IsVisible =
                        InfoForThePlayersText.IsVisible =
                            InfoSquadMessages.IsVisible =
                                SquadSwitcher.IsVisible =
                                    MatchThePreparations.IsVisible =
                                        OnlyTheFutureMatch.IsVisible =
                                            CommentsSwitcher.IsVisible = false;

                
                // Auto-filling is offered only when both the squad and the bench are empty.
                AutoFilling.IsVisible = Squad.Count == 0 && Bench.Count == 0;

                switchToInfo();

                

                foreach (var p in playersOnThePitch)
                {
                    // Pitch slots hidden with opacity 0 in view mode are shown again, so they can
                    // be picked while editing.
                    if (p.Opacity == 0f)
                    {
                        p.Opacity = 1;
                    }
                }

                // This text doubles as a state flag. PlayedMatchSwitch and FutureMatchSwitch
                // compare AddAnEventLabel.Text with it to decide which views and edit buttons to
                // show.
                AddAnEventLabel.Text = "Dodaj wydarzenie";

                // The event layouts are bound again to the current event collections on entering
                // edit mode.
                BindableLayout.SetItemsSource(GuestEventsLayout, GuestEvents);
                BindableLayout.SetItemsSource(HostEventsLayout, HostEvents);
            }
            else
            {
                // A save that passed leaves edit mode (editor false); if validation failed, the
                // page stays in edit mode and its empty slots stay shown.
                await AddOrUpdateMatch();
                foreach (var p in playersOnThePitch)
                {
                    if (p.PlayerImage == "plus.png" && !editor)
                    {
                        p.Opacity = 0;
                    }
                }

                // The pitch shows only while its switch is on, and only when there is a squad or
                // the page is still in edit mode.
                ThePitch.IsVisible = (Squad.Count > 0 || editor) && PitchSwitcher.IsToggled;
            }
        }

        private void PlayedMatchSwitch()
        {
            FutureBoxView.Opacity = 0;
            FutureLabel.FontFamily = "MainFont";

            PlayedBoxView.Opacity = 1;
            PlayedLabel.FontFamily = "MainFontBold";

            CheckForEvents();

            // "Rozegrany" is the value AddOrUpdateMatch checks to parse and save real goals.
            PlayedFuture = "Rozegrany";

            MessageBox.IsVisible = FutureMatch.IsVisible = PreparationsView.IsVisible = false;
            PlayedMatch.IsVisible = true;

            ScrollV.Margin = new Thickness(0, 0, 0, 0);

            // On a new match or in view mode, the about section shows only when the event label
            // holds the edit-mode text. Otherwise, in edit mode of an existing match, it is always
            // shown.
            if (addANewMatch || EditMatchButton.Source.ToString().Contains("editButton"))
            {
                AboutMatchView.IsVisible = AddAnEventLabel.Text == "Dodaj wydarzenie";
            }
            else
            {
                AboutMatchView.IsVisible = true;
            }

            AboutComments.IsVisible = false;
            AboutSquadView.IsVisible = true;

            ShowHideEditButtons(AddAnEventLabel.Text == "Dodaj wydarzenie");

            // Outside add and edit mode, this overrides the call above and hides the edit buttons
            // and the event label.
            if (!addANewMatch && !EditMatchButton.Source.ToString().Contains("saveButton"))
            {
                ShowHideEditButtons(false);
                AddAnEventLabel.IsVisible = false;
            }
        }

        private async void Played_Tapped(object sender, EventArgs e)
        {
            // Tapping the already active option does nothing. A change needs confirmation, and
            // declining leaves the mode unchanged.
            if (PlayedFuture != "Rozegrany")
            {
                var result = await DisplayAlert("Uwaga!", "Czy chcesz zmienić ten mecz na rozegrane spotaknie?", "Tak", "Nie");

                if (result)
                {
                    PlayedMatchSwitch();
                }
            }
        }

        private void FutureMatchSwitch()
        {
            PlayedBoxView.Opacity = 0;
            PlayedLabel.FontFamily = "MainFont";

            FutureBoxView.Opacity = 1;
            FutureLabel.FontFamily = "MainFontBold";

            EventsGrid.IsVisible = false;

            // "Przyszły" makes AddOrUpdateMatch store -1 for both goals, whatever the goal boxes
            // hold.
            PlayedFuture = "Przyszły";

            PlayedMatch.IsVisible = false;
            FutureMatch.IsVisible = true;

            AboutMatchView.IsVisible = false;

            if (addANewMatch || EditMatchButton.Source.ToString().Contains("editButton"))
            {
                PreparationsView.IsVisible = AddAnEventLabel.Text == "Dodaj wydarzenie";
            }
            else
            {
                PreparationsView.IsVisible = true;
            }

            // With the edit-mode label text, the edit buttons and label are hidden. Otherwise the
            // buttons show for an existing match and stay hidden for a new one.
            if (AddAnEventLabel.Text == "Dodaj wydarzenie")
            {
                ShowHideEditButtons(false);
                AddAnEventLabel.IsVisible = false;
            }
            else
            {
                ShowHideEditButtons(!addANewMatch);
            }

            // SetNoInfo runs last because it reads the button image and addANewMatch to choose
            // between the info view and the no-info placeholder.
            SetNoInfo();
        }

        private async void Future_Tapped(object sender, EventArgs e)
        {
            if (PlayedFuture != "Przyszły")
            {
                var result = await DisplayAlert("Uwaga!", "Czy chcesz zmienić ten mecz na nadchodzące spotkanie?", "Tak", "Nie");

                if (result)
                {
                    FutureMatchSwitch();
                }
            }
        }

        private void AboutTheMatch_Tapped(object sender, EventArgs e)
        {
            AboutBoxView.Opacity = 1;
            AboutLabel.FontFamily = "MainFontBold";

            PreparationsBoxView.Opacity = 0;
            PreparationsLabel.FontFamily = "MainFont";

            ShowHideEditButtons(false);
            PreparationsView.IsVisible = AddAnEventLabel.IsVisible = false;
            AboutMatchView.IsVisible = true;

            // The message box shows only if the comments sub-tab was the open one. The 50-unit
            // bottom scroll margin is set exactly when the message box is visible.
            MessageBox.IsVisible = AboutComments.IsVisible;

            if (AboutComments.IsVisible)
            {
                ScrollV.Margin = new Thickness(0, 0, 0, 50);
            }
            else
            {
                ScrollV.Margin = new Thickness(0, 0, 0, 0);
            }
        }


        private void AboutSquad_Tapped(object sender, EventArgs e)
        {
            AboutSquadBoxView.Opacity = 1;
            AboutSquadLabel.FontFamily = "MainFontBold";

            AboutCommentsBoxView.Opacity = 0;
            AboutCommentsLabel.FontFamily = "MainFont";

            AboutComments.IsVisible = MessageBox.IsVisible = false;
            ScrollV.Margin = new Thickness(0, 0, 0, 0);
            AboutSquadView.IsVisible = true;

        }

        private async void AboutComments_Tapped(object sender, EventArgs e)
        {
            
            AboutSquadBoxView.Opacity = 0;
            AboutSquadLabel.FontFamily = "MainFont";

            AboutCommentsBoxView.Opacity = 1;
            AboutCommentsLabel.FontFamily = "MainFontBold";

            AboutSquadView.IsVisible = false;

            MessageBox.IsVisible = AboutComments.IsVisible = true;
            // Any draft text is cleared each time the comments tab opens.
            MessageBox.MessageText = "";

            ScrollV.Margin = new Thickness(0, 0, 0, 50);

            // Comments are read only the first time this tab opens on the page, because the flag
            // is set before the read and never reset here.
            if (!commentsMessagesOpened)
            {

                commentsMessagesOpened = true;

                await ReadCommentsMessages();
            }
        }

        private void Preparations_Tapped(object sender, EventArgs e)
        {
            AboutBoxView.Opacity = 0;
            AboutLabel.FontFamily = "MainFont";

            PreparationsBoxView.Opacity = 1;
            PreparationsLabel.FontFamily = "MainFontBold";

            ShowHideEditButtons(false);
            AboutMatchView.IsVisible = AddAnEventLabel.IsVisible = false;
            PreparationsView.IsVisible = true;

            // This mirrors AboutTheMatch_Tapped: the message box and the 50-unit margin follow
            // whether the messages sub-tab is visible.
            MessageBox.IsVisible = PreparationsMessagesView.IsVisible;

            if (PreparationsMessagesView.IsVisible)
            {
                ScrollV.Margin = new Thickness(0, 0, 0, 50);
            }
            else
            {
                ScrollV.Margin = new Thickness(0, 0, 0, 0);
            }

            SetNoInfo();
        }

        /// <summary>
        /// Resets the preparations section to its info sub-tab and hides the message box.
        /// EditMatchButton_Clicked calls it on entering edit mode.
        /// </summary>
        private void switchToInfo()
        {
            PreparationsInfoBoxView.Opacity = 1;
            PreparationsInfoLabel.FontFamily = "MainFontBold";

            PreparationsSquadBoxView.Opacity = PreparationsMessagesBoxView.Opacity = 0;
            PreparationsSquadLabel.FontFamily = PreparationsMessagesLabel.FontFamily = "MainFont";

            PreparationsSquadView.IsVisible = PreparationsMessagesView.IsVisible = MessageBox.IsVisible = false;
            ScrollV.Margin = new Thickness(0, 0, 0, 0);
            PreparationsInfoView.IsVisible = true;

            SetNoInfo();

        } 

        private void PreparationsInfo_Tapped(object sender, EventArgs e)
        {
            switchToInfo();
        }

        private void SetNoInfo()
        {
            // The placeholder shows only for an existing match in view mode with a blank About.
            // While adding or editing, the editable info view is shown instead.
            if (!addANewMatch && string.IsNullOrWhiteSpace(teamMatchFirebase.About) && !EditMatchButton.Source.ToString().Contains("saveButton"))
            {
                Infoo.IsVisible = false;
                NoInfo.IsVisible = true;
            }
            else
            {
                NoInfo.IsVisible = false;
                Infoo.IsVisible = true;
            }
        }

        private void PreparationsSquad_Tapped(object sender, EventArgs e)
        {
            PreparationsMessagesBoxView.Opacity = PreparationsInfoBoxView.Opacity = 0;
            PreparationsMessagesLabel.FontFamily = PreparationsInfoLabel.FontFamily = "MainFont";

            PreparationsSquadBoxView.Opacity = 1;
            PreparationsSquadLabel.FontFamily = "MainFontBold";

            PreparationsInfoView.IsVisible = PreparationsMessagesView.IsVisible = MessageBox.IsVisible = false;
            ScrollV.Margin = new Thickness(0, 0, 0, 0);
            PreparationsSquadView.IsVisible = true;

        }

        private async void PreparationsMessages_Tapped(object sender, EventArgs e)
        {
            PreparationsSquadBoxView.Opacity = PreparationsInfoBoxView.Opacity = 0;
            PreparationsSquadLabel.FontFamily = PreparationsInfoLabel.FontFamily = "MainFont";

            PreparationsMessagesBoxView.Opacity = 1;
            PreparationsMessagesLabel.FontFamily = "MainFontBold";

            PreparationsInfoView.IsVisible = PreparationsSquadView.IsVisible = false;
            MessageBox.IsVisible = PreparationsMessagesView.IsVisible = true;
            MessageBox.MessageText = "";

            ScrollV.Margin = new Thickness(0, 0, 0, 50);

            // As with comments, preparations messages are read only on the first opening, because
            // the flag is set before the awaited read.
            if (!preparationsMessagesOpened)
            {
                preparationsMessagesOpened = true;
                
                await ReadPreparationsMessages();
            }
        }

        /// <summary>
        /// The three presence taps pass straight to their matching reload method.
        /// </summary>
        private void Present_Tapped(object sender, EventArgs e)
        {
            ReloadPresents();
        }

        private void Undefinied_Tapped(object sender, EventArgs e)
        {
            ReloadUndefinied();
        }

        private void Absent_Tapped(object sender, EventArgs e)
        {
            ReloadAbsent();
        }
    }
}
