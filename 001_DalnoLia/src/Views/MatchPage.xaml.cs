/*
 * Shows and edits one club match: team pickers, squad and bench, match events, pitch positions and
 * the players' presence lists. The constructor sets the match date, creates the commands and calls
 * InitialSetup, which attaches code-built row templates to every list on the page. OnAppearing
 * does its main work only on the first appearance: it builds ListOfPlayers, then either loads the
 * stored match (and, for admins, rebuilds presences in FixPresences) or lays the page out for a
 * new match under a fresh ID. FixPresences pages through activity messages to sort players into
 * present, absent and undefined, and writes the result back to teamMatchFirebase.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using HtmlAgilityPack;
using DalnoLia.Controls;
using DalnoLia.Dependencies;
using DalnoLia.Helpers;
using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views;
public partial class MatchPage : ContentPage
{
#region -------------------------------VARIABLES-----------------------------------
#region -------------------------------COLLECTIONS-----------------------------------
	private Dictionary<string, Label> Labels = [];
	/// <summary>
	/// Player wrappers keyed by member ID; filled once in OnAppearing, where a repeated ID
	/// overwrites the earlier entry.
	/// </summary>
	private Dictionary<string, Player> ListOfPlayers = [];
	ObservableCollection<Player> _playersAvailabeForEvents = [];
	ObservableCollection<Player> _squad = [];
	ObservableCollection<Player> _bench = [];
	ObservableCollection<MatchEvent> _hostEvents = [];
	ObservableCollection<MatchEvent> _guestEvents = [];
	ObservableCollection<PlayerFirebase> _presentPlayers { get; set; } = [];
	ObservableCollection<PlayerFirebase> _undefiniedPlayers { get; set; } = [];
	ObservableCollection<PlayerFirebase> _absentPlayers { get; set; } = [];
	private HashSet<Player> AllPlayersInEditedMatch = [];
	/// <summary>
	/// Filled in InitialSetup with pos1 to pos21 in that order, so index 0 is pos1 and index 20 is
	/// pos21.
	/// </summary>
	private List<PlayerOnThePitch> playersOnThePitch;
	public ObservableCollection<Player> Squad => _squad;
	public ObservableCollection<Player> Bench => _bench;
	public ObservableCollection<MatchEvent> HostEvents { get => _hostEvents; set => _hostEvents = value; }
	public ObservableCollection<MatchEvent> GuestEvents { get => _guestEvents; set => _guestEvents = value; }
	public ObservableCollection<PlayerFirebase> PresentPlayers => _presentPlayers;
	public ObservableCollection<PlayerFirebase> AbsentPlayers => _absentPlayers;
	/// <summary>
	/// Unlike the present and absent lists, this one raises a change notification when the whole
	/// collection is replaced.
	/// </summary>
	public ObservableCollection<PlayerFirebase> UndefiniedPlayers
	{
		get => _undefiniedPlayers;
		set
		{
			_undefiniedPlayers = value;
			OnPropertyChanged();
		}
	}
#endregion
	private TeamMatchFirebase teamMatchFirebase;
	private PlayerFirebase SelectedPlayerPresence;
	private PlayerOnThePitch playerOnThePitch;
	private Label SelectedPlayerEventLabel, SelectedTypeEventLabel, GetInPlayer, GetOutPlayer;
	private DateTime matchDateTime;
	private string matchID, newDay, newDay2, matchUrl;
	private bool addANewMatch, pageWasOpened, loadedPresenceList, editor, savedChanges, autoFilling;
	private bool commentsMessagesOpened, preparationsMessagesOpened, addingNotToThePitch;
	public Command ChangePresenceCommand { get; set; }
	public Command OpenPlayerDetailsPageCommand { get; set; }
	private bool addingPlayerToTheSquad = true;
	/// <summary>
	/// Stays "Rozegrany" for a loaded match and becomes "Przyszły" when a new match is being added.
	/// </summary>
	private string PlayedFuture = "Rozegrany";
	private string previousDay = "";
	private string previousDay2 = "";
	private string hostGuest = "";
	private string opponentLoadedImg = "";
	private HtmlAgilityPack.HtmlDocument document = new();
#endregion

#region -------------------------------INITIAL SETUP-----------------------------------
	/// <summary>
	/// Commands runs before BindingContext is set because the command properties raise no change
	/// notification, so bindings only see commands that already exist when the context is assigned.
	/// A null match leaves teamMatchFirebase null until OnAppearing creates one for a new match.
	/// </summary>
	public MatchPage(TeamMatchFirebase teamMatchFirebaseC = default, bool addANewMatch = false)
	{
		InitializeComponent();
		Commands();
		PlayersAvailabeForEvents = _playersAvailabeForEvents;

		if (addANewMatch)
		{
			Shell.SetTabBarIsVisible(this, false);
			AddMatchButton.Source = "addButton.png";
		}

		if (teamMatchFirebaseC == null)
		{
			// For example, on any day this gives that date at 12:00:00, which becomes the default
			// kickoff shown in both pickers.
			matchDateTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 12, 0, 0);
			MatchTerm.Date = matchDateTime;
			MatchTime.Time = matchDateTime.TimeOfDay;
		}
		else
		{
			matchDateTime = teamMatchFirebaseC.DateDateTime;
		}

		teamMatchFirebase = teamMatchFirebaseC;
		BindingContext = this;
		this.addANewMatch = addANewMatch;
		InitialSetup();
	}
	
	void InitialSetup()
	{
		MatchTypeName.ItemsSource = new List<string>(){Constants.MainLeague, "Puchar", "Sparing"};
		// Both team pickers share this one list instance.
		var hostGuesttemp = new List<string>(){ "Maratończyk Brzeźno", "Inny zespół" };
		HostTeamPicker.ItemsSource = hostGuesttemp;
		GuestTeamPicker.ItemsSource = hostGuesttemp;
		playersOnThePitch = new() { pos1, pos2, pos3, pos4, pos5, pos6, pos7, pos8, pos9, pos10, pos11, pos12, pos13, pos14, pos15, pos16, pos17, pos18, pos19, pos20, pos21 };
		// The lists of the page take the row templates built in code.
		BindableLayout.SetItemTemplate(HostEventsLayout, new DataTemplate(() => new HostEventTemplate { root = this }.LoadDataTemplate()));
		BindableLayout.SetItemTemplate(GuestEventsLayout, new DataTemplate(() => new GuestEventTemplate { root = this }.LoadDataTemplate()));
		BindableLayout.SetItemTemplate(SquadLayout, CreatePlayerTemplate());
		BindableLayout.SetItemTemplate(BenchLayout, CreatePlayerTemplate());
		BindableLayout.SetItemTemplate(ListOfPresentPlayers, new DataTemplate(() => new PresentPlayerTemplate { root = this }.LoadDataTemplate()));
		BindableLayout.SetItemTemplate(ListOfUndefiniedPlayers, CreatePresenceItemTemplate());
		BindableLayout.SetItemTemplate(ListOfAbsentPlayers, CreateAbsentPresenceItemTemplate());
		PlayersToBeChoosen.ItemTemplate = CreatePlayerChoiceTemplate();
		PlayersForEvents.ItemTemplate = CreateEventPlayerTemplate();
		PlayersForSubstitute.ItemTemplate = CreateSubstitutePlayerTemplate();
	}

	private sealed partial class HostEventTemplate
	{
		internal MatchPage root;
	}

	private sealed partial class GuestEventTemplate
	{
		internal MatchPage root;
	}

	private sealed partial class PresentPlayerTemplate
	{
		internal MatchPage root;
	}

	void Commands()
	{
		SendMessageCommand = new Command(async () => await ExecuteSendMessage());
		// Expects a PlayerFirebase. The user's own entry gets the "change presence" title and no
		// notification button. For other players the button shows only for an existing match
		// outside edit mode. The choice buttons are then highlighted by the list the player is in:
		// present, absent, or neither, which gets the neutral white on dark style.
		ChangePresenceCommand = new Command<object>((object parametr) =>
		{
			SelectedPlayerPresence = parametr as PlayerFirebase;
			if (SelectedPlayerPresence.ID == User.ID)
			{
				PresenceInWindowText.Text = "Zmiana obecności";
				NotificationsButton.IsVisible = false;
				YourPresenceText.IsVisible = true;
			}
			else
			{
				PresenceInWindowText.Text = "Obecność zawodnika";
				// Edit mode is recognised by the edit button's image source containing
				// "saveButton".
				if (!addANewMatch && !EditMatchButton.Source.ToString().Contains("saveButton"))
				{
					NotificationsButton.IsVisible = true;
				}
				YourPresenceText.IsVisible = false;
			}
            ChangeThePresenceWindow.IsVisible = true;
            ChangeThePresenceImage.Image = SelectedPlayerPresence.Image;
			ChangeThePresenceName.Text = SelectedPlayerPresence.Name;
			if (PresentPlayers.Contains(SelectedPlayerPresence))
			{
				PresentAdminEdited();
			}
			else if (AbsentPlayers.Contains(SelectedPlayerPresence))
			{
				AbsentAdminEdited();
			}
			else
			{
				SetFontsColorsAdminEdited("#ffffff", "#ffffff");
				SetFontsFamilyAdminEdited("MainFontBold", "MainFontBold");
				SetFramesColorsAdminEdited("#093A4E", "#093A4E");
			}
			
		});
		// Outside edit mode this opens the player's details modally, animated except on Android.
		// In add or edit mode it stores a Label that carries the ID in AutomationId, the name in
		// Text and the squad or bench mark in ClassId, and opens the individual event window for
		// that player.
		OpenPlayerDetailsPageCommand = new Command<object>(parametr =>
		{
			if (!addANewMatch && !EditMatchButton.Source.ToString().Contains("saveButton"))
			{
				Navigation.PushModalAsync(new PlayerDetailsPage((parametr as Player).playerFirebase), !App.isAndroid);
			}
			else
			{
				var s = parametr as Player;
				SelectedPlayerEventLabel = new Label() { AutomationId = s.ID, Text = s.Name, ClassId = s.SquadBench };
				IndividualEventImage.Image = s.Image;
				IndividualEventName.Text = s.Name;
				IndividualEvent.IsVisible = true;
			}
		});
	}
#endregion

#region -------------------------------ON APPEARING-----------------------------------
	private async Task FixPresences()
	{
		try
		{
			List<string> titleWords;
			// Runs only while the match date plus 15 days is later than today. A match on the 1st
			// is handled up to the 15th; on the 16th the dates are equal and nothing runs.
			if (DateTime.Compare(teamMatchFirebase.DateDateTime.AddDays(15), DateTime.Today) > 0)
			{
				ReloadPresents();
				loadedPresenceList = true;
				var conti = true;
				// The opponent is the guest when the club hosts and the host otherwise.
				var team = teamMatchFirebase.Host == "Maratończyk Brzeźno" ? teamMatchFirebase.Guest : teamMatchFirebase.Host;
				titleWords = new List<string>();
				// Holds player names. The first counted message met for a name decides that
				// player's presence, and later messages for the same name are skipped.
				var used = new HashSet<string>();
				AbsentPlayers.Clear();
				PresentPlayers.Clear();
				UndefiniedPlayers.Clear();
				var windowStart = teamMatchFirebase.DateDateTime.AddDays(-15);
				var i = -1;
				// Pages are read with an increasing index until a message older than the window is
				// found, or until a page comes back empty. They are read unfiltered: a tag filter
				// empties a page that holds no presence, while older pages still follow.
				while (conti)
				{
					i ++;
					var messages = await FirestoreActivity.ReadActivities(i, "");
					if (messages.Count == 0)
					{
						break;
					}
					foreach (var message in messages)
					{
						try
						{
							// The first ten characters must read "yyyy.MM.dd". A date that fails
							// to parse drops only that message through the empty catch.
							var s = DateTime.ParseExact(message.Date.Substring(0, 10), "yyyy.MM.dd", System.Globalization.CultureInfo.InvariantCulture);
							if (DateTime.Compare(s, windowStart) < 0)
							{
								conti = false;
								break;
							}
							// A message counts only when it is a presence whose content names the
							// opponent, which is the guest when the club hosts and the host otherwise.
							if (message.Tag.Contains("Match Presence") && message.Content.Contains(team))
							{
								// The first two title words form the player's name and the third
								// word decides: "będzie" means present, "nie" means absent, and
								// anything else is ignored. A title shorter than three words, or a
								// name that matches no member or more than one, throws and the
								// message is skipped.
								titleWords = new List<string>(message.Title.Split(' '));
								var name = titleWords[0] + " " + titleWords[1];
								if (titleWords[2] == "będzie")
								{
									if (!used.Contains(name))
									{
										PresentPlayers.Add(Constants.TeamMembers[Constants.TeamMembers.SingleOrDefault(x => x.Value.Name == name).Value.ID]);
										used.Add(name);
									}
								}
								else if (titleWords[2] == "nie")
								{
									if (!used.Contains(name))
									{
										AbsentPlayers.Add(Constants.TeamMembers[Constants.TeamMembers.SingleOrDefault(x => x.Value.Name == name).Value.ID]);
										used.Add(name);
									}
								}
							}
						}
						catch { }
					}
				}
				// IDs are joined with "§" and one "§" is appended, so IDs a and b give "a§b§" and
				// an empty list gives "§".
				teamMatchFirebase.Absents = string.Join("§", AbsentPlayers.Select(x => x.ID)) + "§";
				teamMatchFirebase.Presents = string.Join("§", PresentPlayers.Select(x => x.ID)) + "§";
				// Active players named in no counted message become undefined. The check uses
				// names because the used set holds names, not IDs.
				foreach (var player in Constants.TeamMembers.Values.Where(x => (x.StillInTheTeam == 1 && HelpFunctions.CheckIfPlayer(x.Position))))
				{
					try
					{
						if (!used.Contains(player.Name) && player.StillInTheTeam == 1)
						{
							UndefiniedPlayers.Add(player);
						}
					}
					catch { }
				}
				await ReloadItemSources();
			}
		}
		catch { }
    }

	protected async override void OnAppearing()
	{
		base.OnAppearing();
        // The flag keeps the page from loading again when it reappears, for example after a modal
        // page closes.
        if (!pageWasOpened)
		{
			pageWasOpened = true;
			if (ListOfPlayers.Count == 0)
			{
				foreach (var p in Constants.TeamMembers.Values.Where(x => HelpFunctions.CheckIfPlayer(x.Position)))
				{
					ListOfPlayers[p.ID] = new Player(p);
				}
				if (!addANewMatch)
				{
					LoadMatchData();
					// Only admins rebuild the presence lists from the activity messages.
					if (User.IsAdmin)
					{
						await FixPresences();
					}
				}
				else
				{
					// A new match hides the sections that only make sense for a stored match and
					// shows the editing controls.
					LoadingScreen.IsVisible = EventsGrid.IsVisible = InfoForThePlayersText.IsVisible = InfoSquadMessages.IsVisible = SquadSwitcher.IsVisible = PreparationsView.IsVisible = AboutMatchView.IsVisible = ShowMoreLess.IsVisible = CommentsSwitcher.IsVisible = MatchThePreparations.IsVisible = false;
					OnlySquadSwitcher.IsVisible = editor = InfoSquad.IsVisible = AddMatchButton.IsVisible = DeleteTheMatch.IsVisible = DeleteTheMatch2.IsVisible = AddAnEventLabel.IsVisible =  MatchDate.IsEnabled =  MatchTypeName.IsVisible = GuestGoals.IsVisible = HostGoals.IsVisible = MatchType.IsVisible = GuestTeamPicker.IsVisible = HostTeamPicker.IsVisible = PastFuture.IsVisible = InfoForThePlayers.IsVisible =true;
					PlayedFuture = "Przyszły";
					FutureMatchSwitch();
					BindableLayout.SetItemsSource(GuestEventsLayout, GuestEvents);
					BindableLayout.SetItemsSource(HostEventsLayout, HostEvents);
					GuestTeamName.TextColor = HostTeamName.TextColor = MatchType.TextColor = Color.FromHex("#cccccc");
					ThePitch.IsVisible = PitchSwitcher.IsToggled;
					// A fresh GUID becomes the match ID, and the match object below uses it right
					// away.
					matchID = Guid.NewGuid().ToString();
					// The presence lists write to the match before its first save, so it exists from the start.
					teamMatchFirebase = new TeamMatchFirebase { ID = matchID };
					AddAnEventLabel.Text = "Wybierz gospodarza i gościa";
					ShowHideEditButtons(false);
					// Only players still in the team can be chosen. ToList takes a copy of the
					// dictionary values before filtering.
					PlayersToBeChoosen.ItemsSource = ListOfPlayers.Values.ToList().Where(x => x.playerFirebase.StillInTheTeam == 1);
					AddMatchButton.IsVisible = true;
				}
			}
		}
		// Checked on every appearance, not only the first, so auto-filling can also run when the
		// page is shown again.
		if (Constants.autoFilling)
		{
			await AutoFillingTask();
		}
	}
#endregion
	}
