/*
 * Shows one player's profile in three tabs: statistics, trainings and played league matches. The
 * constructor wires the commands and item templates, fills the statistics from the player's stored
 * totals and loads trainings over a wide date range. Trainings are split into present, absent and
 * undefined lists, each shown ten at a time, and scrolling to the bottom appends the next ten. The
 * first time the matches tab opens, each played league match's event string is parsed, per-match
 * player events are rebuilt, and the player's totals are recomputed and passed to
 * FirestorePlayer.Update, so the statistics tab then shows the new values. Which training list is
 * active is held only in the label fonts, which the scroll handler reads back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DalnoLia.Dependencies;
using DalnoLia.Helpers;
using DalnoLia.Models;
using Lottie.Forms;
using Microcharts;
using Microcharts.Forms;
using Rg.Plugins.Popup.Extensions;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MatchEvent = DalnoLia.Models.MatchEvent;

namespace DalnoLia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PlayerDetailsPage : ContentPage
	{
		PlayerFirebase playerFirebase;
		/// <summary>
		/// Set on the first open of the matches tab, so parsing, recomputing and the update call
		/// run at most once per page instance.
		/// </summary>
		bool loadedMatches;

		/// <summary>
		/// Full filtered lists for the current date range; the three collections below hold only
		/// the pages shown so far.
		/// </summary>
		List<TrainingFirebase> AllPresents;
		List<TrainingFirebase> AllAbsents;
		List<TrainingFirebase> AllUndefinieds;
		ObservableCollection<TrainingFirebase> Presents;
		ObservableCollection<TrainingFirebase> Absents;
		ObservableCollection<TrainingFirebase> Undefinieds;
		/// <summary>
		/// Page size for the training lists: the first page and each scroll load add up to this
		/// many items.
		/// </summary>
		int numberToTake = 10;
		/// <summary>
		/// Skip offsets for the next page of each list; GetTrainings resets them to numberToTake.
		/// </summary>
		int presentsTrainingsIndex;
		int absentsTrainingsIndex;
		int undefiniedTrainingsIndex;
		/// <summary>
		/// Re-entry guards for the scroll handler, cleared while a page is being added.
		/// </summary>
		bool canLoadPresent;
		bool canLoadAbsent;
		bool canLoadUndefinied;
		/// <summary>
		/// Set once a page load adds nothing, after which scrolling no longer tries that list.
		/// </summary>
		bool loadedAllPresents;
		bool loadedAllAbsents;
		bool loadedAllUndefinied;

		public Command OpenTrainingsDetails { get; set; }
		public Command OpenMatchDetailsCommand { get; set; }

		public PlayerDetailsPage(PlayerFirebase playerFirebase)
		{
			InitializeComponent();
			this.playerFirebase = playerFirebase;
			// The page is modal, so a training or a match opens modally over it.
			OpenTrainingsDetails = new Command(async (parametr) =>
			{
				// Page transitions are animated everywhere except on Android.
				await Navigation.PushModalAsync(new TrainingDetailsPage(parametr as TrainingFirebase), !App.isAndroid);
			});
			OpenMatchDetailsCommand = new Command(async (parametr) =>
			{
				await Navigation.PushModalAsync(new MatchPage(parametr as TeamMatchFirebase, false), !App.isAndroid);
			});
			// The page is its own binding context, so XAML bindings reach the two commands.
			BindingContext = this;

			// Guests and fans get the tab strip without trainings.
			ViewForTheFans.IsVisible = User.ID == "None" || User.fanFirebase != null;
			ViewForThePlayers.IsVisible = !ViewForTheFans.IsVisible;
			BindableLayout.SetItemTemplate(ListOfTrainings, TrainingItemTemplate);
			BindableLayout.SetItemTemplate(ListOfMatches, CreateMatchTemplate());

			SetPlayerStatistics();
			// The first load uses the wide range, hides the loading view and selects the present
			// list.
			GetTrainings(true);
		}

		/// <summary>
		/// Shows the player's card and totals. The bars give the share of the played league
		/// matches: in the match squad, in the starting line-up, minutes of all minutes, from the
		/// bench.
		/// </summary>
		private void SetPlayerStatistics()
		{
			Name.Text = playerFirebase.Name1;
			Surname.Text = playerFirebase.Name2;
			Number.Text = playerFirebase.Number;
			Position.Text = playerFirebase.Position switch
			{
				"Goalkeeper" => "Bramkarz",
				"Defender" => "Obrońca",
				"Midfielder" => "Pomocnik",
				"Attacker" => "Napastnik",
				_ => "Brak pozycji"
			};
			PlayerImage.Image = playerFirebase.Image;

			int matches = playerFirebase.MatchesSet.Count;
			// Matches the player was listed for minus matches in the starting line-up, e.g. 12
			// listed with 9 started gives 3 from the bench.
			int fromBench = matches - playerFirebase.NumberOfMatchesInSquad;
			NumberOfMatches.Text = matches.ToString();
			NumberOfMatchesInSquad.Text = playerFirebase.NumberOfMatchesInSquad.ToString();
			NumberOfMinutes.Text = playerFirebase.NumberOfMinutes.ToString();
			NumberOfMatchesFromBench.Text = fromBench.ToString();
			NumberOfGoals.Text = playerFirebase.NumberOfGoals.ToString();
			NumberOfAssists.Text = playerFirebase.NumberOfAssists.ToString();
			NumberOfYellowCards.Text = playerFirebase.NumberOfYellowCards.ToString();
			NumberOfRedCards.Text = playerFirebase.NumberOfRedCards.ToString();

			// A league match counts as played when neither goal count is -1; the same filter is
			// used in SetPlayerMatches.
			int leagueMatches = Constants.TeamMatches.Count(x => x.HostGoals != -1 && x.GuestGoals != -1 && x.MatchType == Constants.MainLeague);
			// With no played league matches the bars keep whatever progress they had.
			if (leagueMatches != 0)
			{
				// Casts truncate: 7 of 10 matches gives 70, 2 of 3 gives 66.
				NumberOfMatchesProgressBar.Progress = (int)((float)matches / leagueMatches * 100);
				NumberOfMatchesInSquadProgressBar.Progress = (int)((float)playerFirebase.NumberOfMatchesInSquad / leagueMatches * 100);
				// Minutes are compared with 90 per played league match, e.g. 450 minutes over 10
				// matches is 450 / 900, so 50.
				NumberOfMinutesProgressBar.Progress = (int)((float)playerFirebase.NumberOfMinutes / (leagueMatches * 90) * 100);
				NumberOfMatchesFromBenchProgressBar.Progress = (int)((float)fromBench / leagueMatches * 100);
			}
		}

		/// <summary>
		/// Builds the matches list and the player's totals from the played league matches; it does
		/// its work only on the first call, and the list is bound only after the update call has
		/// been awaited.
		/// </summary>
		private async void SetPlayerMatches()
		{
			int numberOfGoals = 0;
			int numberOfMatchesInSquad = 0;
			int numberOfMinutes = 0;
			int numberOfRedCards = 0;
			int numberOfYellowCards = 0;
			if (!loadedMatches)
			{
				loadedMatches = true;
				List<TeamMatchFirebase> matches = Constants.TeamMatches.Where(x => x.HostGoals != -1 && x.GuestGoals != -1 && x.MatchType == Constants.MainLeague).ToList();

				int minutesOnPitch;
				string type;
				string player;
				string time;
				MatchEvent minute;
				foreach (var match in matches)
				{
					minutesOnPitch = 0;
					// Events are rebuilt from scratch on every pass, so earlier entries on these
					// shared match objects are cleared first.
					match.PlayerEvents.Clear();
					match.ShortDate = match.DateDateTime.ToString("dd MMM");
					// Result is judged from the side of the club named here: Z for a win, P for a
					// loss, R for a draw, shown in green, red and yellow.
					if (match.Host == "Maratończyk Brzeźno")
					{
						match.WinLoseDraw = (match.HostGoals > match.GuestGoals) ? "Z" : (match.HostGoals < match.GuestGoals) ? "P" : "R";
						match.WinLoseDrawColor = (match.HostGoals > match.GuestGoals) ? "#74B72E" : (match.HostGoals < match.GuestGoals) ? "#D0312D" : "#F9E076";
					}
					else
					{
						match.WinLoseDraw = (match.HostGoals < match.GuestGoals) ? "Z" : (match.HostGoals > match.GuestGoals) ? "P" : "R";
						match.WinLoseDrawColor = (match.HostGoals < match.GuestGoals) ? "#74B72E" : (match.HostGoals > match.GuestGoals) ? "#D0312D" : "#F9E076";
					}
					if (!playerFirebase.MatchesSet.Contains(match.ID))
					{
						// A Squad longer than two selects the "Poza składem" label, otherwise
						// "Brak składu"; no minutes are counted either way.
						if (match.Squad.Length > 2)
							match.PlayerEvents.Add(new MatchEvent(playerFirebase.ID, playerFirebase.Name, 0, "Poza składem"));
						else
							match.PlayerEvents.Add(new MatchEvent(playerFirebase.ID, playerFirebase.Name, 0, "Brak składu"));
					}
					else
					{
						// Listed for the match and present in Squad counts as a match in the
						// starting line-up.
						if (match.Squad.Contains(playerFirebase.ID))
							numberOfMatchesInSquad++;
						// Events is parsed as repeated "type|player(minute)" records. A record
						// that fails to parse ends the loop, so the records after it are not
						// read.
						string events = match.Events;
						while (!string.IsNullOrWhiteSpace(events))
						{
							try
							{
								// Trace for "Gol|abc(23)": type becomes "Gol", then player "abc",
								// then time "23", leaving an empty string that ends the loop.
								type = events.Substring(0, events.IndexOf('|'));
								events = events.Remove(0, type.Length + 1);
								player = events.Substring(0, events.IndexOf('('));
								events = events.Remove(0, player.Length + 1);
								time = events.Substring(0, events.IndexOf(')'));
								events = events.Remove(0, time.Length + 1);
								// Only this player's records are kept, including substitutions,
								// which the minutes rules below read.
								if (player == playerFirebase.ID)
								{
									if (type == "Gol")
										numberOfGoals++;
									else if (type == "Żółta kartka")
										numberOfYellowCards++;
									else if (type == "Czerwona kartka")
										numberOfRedCards++;
									// int.Parse throws on a non-numeric minute, which the catch
									// turns into the end of parsing for this match.
									var singleMatchEvent = new MatchEvent(playerFirebase.ID, playerFirebase.Name, int.Parse(time), type);
									singleMatchEvent.MinuteVisibility = false;
									match.PlayerEvents.Add(singleMatchEvent);

								}
							}
							catch
							{ break; }
						}
						// Minutes on the pitch follow the first matching rule: a red card, then a
						// second yellow, then going to the bench, then coming on. In each case a
						// coming-on minute, if any, is subtracted; otherwise play counts from the
						// start.
						try
						{
							if (match.PlayerEvents.Any(x => x.Type == "Czerwona kartka"))
							{
								if (match.PlayerEvents.Any(x => x.Type == "Wejście na boisko"))
								{
									// On at 60 and sent off at 80 gives 20; Single throws when
									// there are two red cards, and the catch then leaves 0.
									minutesOnPitch += match.PlayerEvents.Single(x => x.Type == "Czerwona kartka").Minute -
										match.PlayerEvents.FirstOrDefault(x => x.Type == "Wejście na boisko").Minute;
								}
								else
								{
									minutesOnPitch += match.PlayerEvents.Single(x => x.Type == "Czerwona kartka").Minute;
								}
							}
							else if (match.PlayerEvents.Count(x => x.Type == "Żółta kartka") > 1)
							{
								// The latest yellow ends the time on the pitch, e.g. yellows at 30
								// and 75 with no coming on gives 75.
								int maxMinute = match.PlayerEvents.Where(x => x.Type == "Żółta kartka").OrderByDescending(x => x.Minute).FirstOrDefault().Minute;
								if (match.PlayerEvents.Any(x => x.Type == "Wejście na boisko"))
								{
									minutesOnPitch += maxMinute - match.PlayerEvents.FirstOrDefault(x => x.Type == "Wejście na boisko").Minute;
								}
								else
								{
									minutesOnPitch += maxMinute;
								}
							}
							else if (match.PlayerEvents.Any(x => x.Type == "Zejście na ławkę"))
							{
								if (match.PlayerEvents.Any(x => x.Type == "Wejście na boisko"))
								{
									// On at 46 and off at 70 gives 24; off at 70 without coming on
									// gives 70.
									minutesOnPitch += match.PlayerEvents.FirstOrDefault(x => x.Type == "Zejście na ławkę").Minute -
										match.PlayerEvents.FirstOrDefault(x => x.Type == "Wejście na boisko").Minute;
								}
								else
								{
									minutesOnPitch += match.PlayerEvents.FirstOrDefault(x => x.Type == "Zejście na ławkę").Minute;
								}
							}
							else if (match.PlayerEvents.Any(x => x.Type == "Wejście na boisko"))
							{
								// Coming on at 60 with no later exit gives 30.
								minutesOnPitch += 90 - match.PlayerEvents.FirstOrDefault(x => x.Type == "Wejście na boisko").Minute;
							}
						}
						catch
						{
							minutesOnPitch = 0;
						}
						// Zero minutes, including after a caught error, means a full 90 for a
						// starter and "Na ławce" with 0 for anyone else.
						if (minutesOnPitch != 0)
							minute = new MatchEvent(playerFirebase.ID, playerFirebase.Name, 0, minutesOnPitch + "'");
						else if (match.Squad.Contains(playerFirebase.ID))
						{
							minute = new MatchEvent(playerFirebase.ID, playerFirebase.Name, 0, "90'");
							minutesOnPitch = 90;
						}
						else
						{
							minute = new MatchEvent(playerFirebase.ID, playerFirebase.Name, 0, "Na ławce");
							minutesOnPitch = 0;
						}
						numberOfMinutes += minutesOnPitch;
						minute.ImageVisibility = false;
						// The minutes entry goes first, so it leads the match's event list.
						match.PlayerEvents.Insert(0, minute);
					}
				}
				// These totals overwrite the player's stored values; assists are not recomputed
				// here.
				playerFirebase.NumberOfGoals = numberOfGoals;
				playerFirebase.NumberOfMatchesInSquad = numberOfMatchesInSquad;
				playerFirebase.NumberOfMinutes = numberOfMinutes;
				playerFirebase.NumberOfRedCards = numberOfRedCards;
				playerFirebase.NumberOfYellowCards = numberOfYellowCards;
				await FirestorePlayer.Update(playerFirebase);
				BindableLayout.SetItemsSource(ListOfMatches, matches);
				if (matches.Count == 0)
				{
					// Animation failures are ignored; only the visibility of the empty-state view
					// matters.
					try
					{
						NoMatchesPlayedAnim.PlayAnimation();
					}
					catch
					{ }
					NoMatchesPlayed.IsVisible = true;
				}
				else
				{
					NoMatchesPlayed.IsVisible = false;
					try
					{
						NoMatchesPlayedAnim.StopAnimation();
					}
					catch
					{ }
				}
			}
		}

		/// <summary>
		/// Filters trainings by date and fills the chart, the three lists and the attendance
		/// percentages; fullSeason replaces the picked dates with ten years either side of today.
		/// </summary>
		private void GetTrainings(bool fullSeason = false)
		{
			string from = DatePickerFrom.Date.ToString("yyyy.MM.dd");
			string to = DatePickerTo.Date.ToString("yyyy.MM.dd");
			if (fullSeason)
			{
				from = DateTime.Today.AddYears(-10).ToString("yyyy.MM.dd");
				to = DateTime.Today.AddYears(10).ToString("yyyy.MM.dd");
			}
			// Dates in yyyy.MM.dd form compare correctly as strings, so the first ten characters
			// of each training date are compared with the two bounds.
			List<TrainingFirebase> trainings = Constants.Trainings.Where(x => string.Compare(x.Date.Substring(0, 10), from) >= 0 && string.Compare(x.Date.Substring(0, 10), to) <= 0).ToList();
			if (trainings.Count > 0)
			{
				List<ChartEntry> values = new List<ChartEntry>();
				// The chart runs newest first, while the lists below keep the order of
				// Constants.Trainings.
				foreach (var training in trainings.OrderByDescending(x => x.Date))
				{
					string color = "";
					int value;
					if (training.Presents.Contains(playerFirebase.ID))
					{
						// Point height encodes attendance: 3 present, 2 undefined, 1 absent.
						color = "#74B72E";
						value = 3;
					}
					else if (training.Absents.Contains(playerFirebase.ID))
					{
						color = "#D0312D";
						value = 1;
					}
					else
					{
						color = "#F9E076";
						value = 2;
					}
					values.Add(new ChartEntry(value)
					{
						Label = training.DateString.Substring(0, 6),
						ValueLabelColor = SKColor.Parse("#333333"),
						Color = SKColor.Parse(color),
						TextColor = SKColor.Parse("#333333"),
						ValueLabel = " "
					});
				}
				GraphView.IsVisible = values.Count > 0;
				// The chart widens with the data: 20 trainings give 600 on a phone and 840 on a
				// tablet.
				ChartView.WidthRequest = (trainings.Count) * ((Device.Idiom == TargetIdiom.Tablet) ? 42 : 30);
				ChartView.Chart = new LineChart()
				{
					Entries = values,
					LineMode = LineMode.Straight,
					LineSize = 8,
					PointMode = PointMode.Circle,
					PointSize = 18,
					LabelTextSize = (Device.Idiom == TargetIdiom.Tablet) ? 52 : 30,
					LabelColor = SKColor.Parse("#333333"),
					Typeface = SKTypeface.FromFamilyName("Bold"),
					EnableYFadeOutGradient = true
				};
			}
			else
			{
				GraphView.IsVisible = false;
			}

			AllPresents = trainings.Where(x => x.Presents.Contains(playerFirebase.ID)).ToList();
			AllAbsents = trainings.Where(x => x.Absents.Contains(playerFirebase.ID)).ToList();
			AllUndefinieds = trainings.Where(x => !x.Absents.Contains(playerFirebase.ID) && !x.Presents.Contains(playerFirebase.ID)).ToList();

			// A new range resets each list to its first page, the offsets to one page, and both
			// guard flags, so scrolling can load again.
			Undefinieds = new ObservableCollection<TrainingFirebase>(AllUndefinieds.Take(numberToTake));
			undefiniedTrainingsIndex = numberToTake;

			Absents = new ObservableCollection<TrainingFirebase>(AllAbsents.Take(numberToTake));
			absentsTrainingsIndex = numberToTake;

			Presents = new ObservableCollection<TrainingFirebase>(AllPresents.Take(numberToTake));
			presentsTrainingsIndex = numberToTake;

			canLoadUndefinied = canLoadAbsent = canLoadPresent = true;
			loadedAllAbsents = loadedAllPresents = loadedAllUndefinied = false;

			int amount = trainings.Count;
			NumberOfTrainings.Text = "Liczba treningów: " + amount.ToString();

			if (amount != 0)
			{
				TrainingsStats.IsVisible = true;

				int presentsNumberInt = AllPresents.Count;
				PresentsNumber.Text = presentsNumberInt.ToString();
				// Percentages are truncated, so the three may add up to less than 100; e.g. 7 of 9
				// gives 77.
				int presentNumberPercent = (int)(presentsNumberInt / (float)amount * 100);
				PresentsPercent.Text = presentNumberPercent.ToString() + "%";
				PresentsProgressBar.Progress = presentNumberPercent;

				int absentsNumberInt = AllAbsents.Count;
				AbsentsNumber.Text = absentsNumberInt.ToString();
				int absentsNumberPercent = (int)(absentsNumberInt / (float)amount * 100);
				AbsentsPercent.Text = absentsNumberPercent.ToString() + "%";
				AbsentsProgressBar.Progress = absentsNumberPercent;

				// Undefined is whatever remains after present and absent.
				int undefiniedNumberInt = amount - (absentsNumberInt + presentsNumberInt);
				UndefiniedsNumber.Text = undefiniedNumberInt.ToString();
				int undefinedNumberPercent = (int)(undefiniedNumberInt / (float)amount * 100);
				UndefiniedsPercent.Text = undefinedNumberPercent.ToString() + "%";
				UndefiniedsProgressBar.Progress = undefinedNumberPercent;
			}
			else
			{
				TrainingsStats.IsVisible = false;
			}

			Loading.IsVisible = false;
			ScrollV.IsVisible = true;
			// Every reload switches the list back to the present trainings.
			SetPresents();
		}

		private async void ChoosenPeriodButton_Clicked(object sender, EventArgs e)
		{
			// Both placeholders are hidden only after a date has been picked in each picker.
			if (!(FromPlaceholder.IsVisible || ToPlaceholder.IsVisible))
			{
				if (DatePickerFrom.Date > DatePickerTo.Date)
				{
					await DisplayAlert("Błąd", "Data rozpoczęcia musi być wcześniejsza niż data rozpoczęcia!", "Ok");
					return;
				}
				FullSeasonPeriod.FontFamily = "MainFont";
				ChoosenPeriodButton.FontFamily = "MainFontBold";
				ChoosenPeriodButton.Text = "Okres";
				// Applies the picked range; the button text changes back to "Okres" from
				// "Zastosuj".
				GetTrainings();
				return;
			}
			await DisplayAlert("Uwaga!", "Musisz podać zakres dat!", "Ok");
		}

		private void FullSeasonPeriodButton_Clicked(object sender, EventArgs e)
		{
			ChoosenPeriodButton.FontFamily = "MainFont";
			FullSeasonPeriod.FontFamily = "MainFontBold";
			GetTrainings(true);
		}

		private void Present_Tapped(object sender, EventArgs e)
		{
			SetPresents();
		}

		/// <summary>
		/// Selects the present list; the bold label font set here is what the scroll handler uses
		/// to find the active list.
		/// </summary>
		private void SetPresents()
		{
			PresentBoxView.Opacity = 1;
			PresentLabel.FontFamily = "MainFontBold";
			AbsentBoxView.Opacity = 0;
			AbsentLabel.FontFamily = "MainFont";
			UndefiniedBoxView.Opacity = 0;
			UndefiniedLabel.FontFamily = "MainFont";

			// Clearing the source first drops the rendered items before the other collection is
			// bound.
			BindableLayout.SetItemsSource(ListOfTrainings, null);

			BindableLayout.SetItemsSource(ListOfTrainings, Presents);
			// The empty message depends on the full list, not the page shown.
			NoTrainings(AllPresents.Count);
		}

		private void Absent_Tapped(object sender, EventArgs e)
		{
			AbsentBoxView.Opacity = 1;
			AbsentLabel.FontFamily = "MainFontBold";
			PresentBoxView.Opacity = 0;
			PresentLabel.FontFamily = "MainFont";
			UndefiniedBoxView.Opacity = 0;
			UndefiniedLabel.FontFamily = "MainFont";

			BindableLayout.SetItemsSource(ListOfTrainings, null);

			BindableLayout.SetItemsSource(ListOfTrainings, Absents);
			NoTrainings(AllAbsents.Count);
		}

		private void Undefinied_Tapped(object sender, EventArgs e)
		{
			UndefiniedBoxView.Opacity = 1;
			UndefiniedLabel.FontFamily = "MainFontBold";
			AbsentBoxView.Opacity = 0;
			AbsentLabel.FontFamily = "MainFont";
			PresentBoxView.Opacity = 0;
			PresentLabel.FontFamily = "MainFont";

			BindableLayout.SetItemsSource(ListOfTrainings, null);

			BindableLayout.SetItemsSource(ListOfTrainings, Undefinieds);
			NoTrainings(AllUndefinieds.Count);
		}

		private void AddMoreAbsentsTrainings()
		{
			bool anyAdded = false;
			// anyAdded stays false on an empty page, which marks
			// this list as fully loaded, and scrolling then stops calling this method.
			foreach (var training in AllAbsents.Skip(absentsTrainingsIndex).Take(numberToTake))
			{
				anyAdded = true;
				Absents.Add(training);
			}
			// The offset advances by a full page even when fewer items were left.
			absentsTrainingsIndex += numberToTake;
			if (!anyAdded)
				loadedAllAbsents = true;
		}

		private void AddMorePresentsTrainings()
		{
			bool anyAdded = false;
			foreach (var training in AllPresents.Skip(presentsTrainingsIndex).Take(numberToTake))
			{
				anyAdded = true;
				Presents.Add(training);
			}
			presentsTrainingsIndex += numberToTake;
			if (!anyAdded)
				loadedAllPresents = true;
		}

		private void AddMoreUndefiniedTrainings()
		{
			bool anyAdded = false;
			foreach (var training in AllUndefinieds.Skip(undefiniedTrainingsIndex).Take(numberToTake))
			{
				anyAdded = true;
				Undefinieds.Add(training);
			}
			undefiniedTrainingsIndex += numberToTake;
			if (!anyAdded)
				loadedAllUndefinied = true;
		}

		/// <summary>
		/// When the view is scrolled to within 5 units of its bottom, the next page is added to
		/// whichever list has the bold label. Errors, such as a sender that is not a ScrollView,
		/// are ignored.
		/// </summary>
		private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
		{
			if (UndefiniedLabel.FontFamily == "MainFontBold")
			{
				if (canLoadUndefinied && !loadedAllUndefinied)
				{
					// The flag is cleared while the page is added and restored afterwards, even if
					// the load threw.
					canLoadUndefinied = false;
					try
					{
						ScrollView scrollView = sender as ScrollView;
						double endOfPageY = scrollView.ContentSize.Height - scrollView.Height;
						if (e.ScrollY >= (endOfPageY - 5))
						{
							AddMoreUndefiniedTrainings();
						}
					}
					catch { }
					canLoadUndefinied = true;
				}
			}
			else if (AbsentLabel.FontFamily == "MainFontBold")
			{
				if (canLoadAbsent && !loadedAllAbsents)
				{
					canLoadAbsent = false;
					try
					{
						ScrollView scrollView = sender as ScrollView;
						double endOfPageY = scrollView.ContentSize.Height - scrollView.Height;
						if (e.ScrollY >= (endOfPageY - 5))
						{
							AddMoreAbsentsTrainings();
						}
					}
					catch { }
					canLoadAbsent = true;
				}
			}
			else if (PresentLabel.FontFamily == "MainFontBold")
			{
				if (canLoadPresent && !loadedAllPresents)
				{
					canLoadPresent = false;
					try
					{
						ScrollView scrollView = sender as ScrollView;
						double endOfPageY = scrollView.ContentSize.Height - scrollView.Height;
						if (e.ScrollY >= (endOfPageY - 5))
						{
							AddMorePresentsTrainings();
						}
					}
					catch { }
					canLoadPresent = true;
				}
			}
		}
		private void NoTrainings(int count)
		{
			NoTraining.IsVisible = count == 0;
		}

		private void DateSelectedFrom(object sender, DateChangedEventArgs e)
		{
			// Picking either date offers "Zastosuj" and hides that picker's placeholder, which the
			// apply handler requires.
			ChoosenPeriodButton.Text = "Zastosuj";
			FromPlaceholder.IsVisible = false;
			DatePickerFrom.TextColor = Color.FromHex("#555555");
		}

		private void DateSelectedTo(object sender, DateChangedEventArgs e)
		{
			ChoosenPeriodButton.Text = "Zastosuj";
			ToPlaceholder.IsVisible = false;
			DatePickerTo.TextColor = Color.FromHex("#555555");
		}

		private void Statistics_Tapped(object sender, EventArgs e)
		{
			ShowTab(StatisticsView);
			// Refills from the player's stored totals, so the values recomputed by the matches tab
			// appear here.
			SetPlayerStatistics();
		}

		private void Trainings_Tapped(object sender, EventArgs e)
		{
			ShowTab(TrainingsView);
		}

		private void Matches_Tapped(object sender, EventArgs e)
		{
			ShowTab(MatchesView);
			// Not awaited; after the first call it returns at once.
			SetPlayerMatches();
		}

		/// <summary>
		/// Shows one of the three views and marks its label in both tab strips.
		/// </summary>
		private void ShowTab(Grid view)
		{
			StatisticsView.IsVisible = view == StatisticsView;
			TrainingsView.IsVisible = view == TrainingsView;
			MatchesView.IsVisible = view == MatchesView;

			// Statistics and matches have a marker in both tab strips, fan and player; trainings
			// has one only in the player strip.
			StatisticsBoxView.Opacity = StatisticsBoxView2.Opacity = StatisticsView.IsVisible ? 1 : 0;
			StatisticsLabel.FontFamily = StatisticsLabel2.FontFamily = StatisticsView.IsVisible ? "MainFontBold" : "MainFont";
			TrainingsBoxView.Opacity = TrainingsView.IsVisible ? 1 : 0;
			TrainingsLabel.FontFamily = TrainingsView.IsVisible ? "MainFontBold" : "MainFont";
			MatchesBoxView.Opacity = MatchesBoxView2.Opacity = MatchesView.IsVisible ? 1 : 0;
			MatchesLabel.FontFamily = MatchesLabel2.FontFamily = MatchesView.IsVisible ? "MainFontBold" : "MainFont";
		}
	}
}
