/*
 * Fills in a match page's data, either by hand-adding an opponent team with a logo or by scraping
 * a published match report. The logo handlers download or pick an image, shrink it to fit 500×500
 * and upload it, keeping the returned string in opponentLoadedImg; AddACustomTeam requires that
 * value before it copies the name and logo to the host or guest side. AutoFillingTask first calls
 * GetMatchLinkFromLaczyNasPilka to find the report link on the schedule page. It then reuses the
 * shared document field to parse the score, the club's line-up and the timed events. Unknown
 * players are created through AddNewPlayerFirebase, and the match is saved only when the whole
 * parse succeeds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using HtmlAgilityPack;
using DalnoLia.Controls;
using DalnoLia.Dependencies;
using DalnoLia.Models;
using Plugin.ImageResizer;
using Plugin.ImageResizer.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class MatchPage : ContentPage
    {
        /// <summary>
        /// Downloads the image at the typed address, resizes it to fit 500×500 with its aspect
        /// ratio kept, and uploads it to the "logos" folder. The string that comes back becomes
        /// both opponentLoadedImg and the preview source. A bad address, a failed download, a
        /// resize error or an upload error all reach the catch and show the same invalid-URL alert.
        /// </summary>
        private async void LoadTeamLogoFromTheURL(object sender, EventArgs e)
        {
            if (!String.IsNullOrWhiteSpace(UrlEntry.Text))
            {
                try
                {
                    // The download blocks the calling thread until all bytes arrive; only the
                    // resize and the upload that follow are awaited.
                    byte[] imageBytes = new WebClient().DownloadData(UrlEntry.Text);

                    IImageResizer resizer = CrossImageResizer.Current;
                    var imageBytes500 = await resizer.ResizeImageWithAspectRatioAsync(imageBytes, 500, 500);
                    opponentLoadedImg = await FirebaseStorageHelper.saveFile(new MemoryStream(imageBytes500), "logos");
                    LoadedLogo.Source = opponentLoadedImg;
                }
                catch
                {
                    await DisplayAlert("Błąd!", "Wprowadzony adres URL jest nieprawidłowy!", "Ok");
                }
                
            }
            else
            {
                await DisplayAlert("Błąd!", "Musisz podać adres URL zdjęcia!", "Ok");
            }
        }
        /// <summary>
        /// Works like the URL loader, but takes the image from the gallery picker. Cancelling the
        /// picker leaves pickedImage null, so OpenReadAsync throws. The empty catch swallows that
        /// exception, and any upload failure, leaving the previous logo and opponentLoadedImg
        /// unchanged.
        /// </summary>
        private async void LoadTeamLogoFromTheGallery(object sender, EventArgs e)
        {
            try
            {
                var pickedImage = await MediaPicker.PickPhotoAsync(new MediaPickerOptions
                {
                    Title = "Wybierz zdjęcie z galerii"
                });
                IImageResizer resizer = CrossImageResizer.Current;
                var imageStream = await pickedImage.OpenReadAsync();
                var imageBytes = await resizer.ResizeImageWithAspectRatioAsync(imageStream, 500, 500);
                opponentLoadedImg = await FirebaseStorageHelper.saveFile(new MemoryStream(imageBytes), "logos");
                LoadedLogo.Source = opponentLoadedImg;
            }
            catch
            {}
        }
        private void CloseAddANewTeamWindow(object sender, EventArgs e)
        {
            AddANewTeam.IsVisible = false;
        }
        /// <summary>
        /// Needs both a team name and an uploaded logo. opponentLoadedImg is set only by the two
        /// loaders above, so a logo must be loaded first. The hostGuest value then decides whether
        /// the host or the guest side receives the name and logo, and the dialog closes only on
        /// success.
        /// </summary>
        private async void AddACustomTeam(object sender, EventArgs e)
        {
            if (String.IsNullOrWhiteSpace(LoadedName.Text))
            {
                await DisplayAlert("Błąd!", "Musisz podać nazwę drużyny!", "Ok");
            }
            else if(String.IsNullOrWhiteSpace(opponentLoadedImg))
            {
                await DisplayAlert("Błąd!", "Musisz podać logo drużyny!", "Ok");
            }
            else
            {
                if (hostGuest== "host" )
                {
                    HostTeamImage.Source = LoadedLogo.Source;
                    HostTeamName.Text = LoadedName.Text;
                    // The text colour is set after this call, so whatever the call does to the
                    // name's colour is overridden with the dark colour.
                    HostGuestSelectedIndexChanged();
                    HostTeamName.TextColor = Color.FromHex("#333");
                }
                else
                {
                    GuestTeamImage.Source = LoadedLogo.Source;
                    GuestTeamName.Text = LoadedName.Text;
                    HostGuestSelectedIndexChanged();
                    GuestTeamName.TextColor = Color.FromHex("#333");
                }
                AddANewTeam.IsVisible = false;
            }
        }
        /// <summary>
        /// Keeps the pitch view's visibility in step with the switch.
        /// </summary>
        private void PitchSwitcher_Toggled(object sender, ToggledEventArgs e)
        {
            ThePitch.IsVisible = PitchSwitcher.IsToggled;
        }

        /// <summary>
        /// Handlers must return void, so this one only awaits the real task, which does its own
        /// error handling.
        /// </summary>
        private async void AutoFilling_Clicked(object sender, EventArgs e)
        {
            await AutoFillingTask();
        }

        /// <summary>
        /// Chaining both assignments hides the edit and auto-fill buttons together while the
        /// loading screen shows. This keeps either one from being pressed during the scrape.
        /// </summary>
        private async Task AutoFillingTask()
        {
            EditMatchButton.IsVisible = AutoFilling.IsVisible = false;
            AutoFillingLoadingScreen.IsVisible = true;
            try
            {
                // An empty string means no link was found: there was no matching fixture, it is a
                // cup match, or it has no report link. Each case is sent to manual entry.
                matchUrl = await GetMatchLinkFromLaczyNasPilka();
                if (matchUrl == "")
                {
                    await DisplayAlert("Błąd!", "Nie udało się odnaleść tego meczu. Uzupełnij go manualnie", "Ok");
                    autoFilling = false;
                    // When the page was opened for auto-fill, it is left entirely by popping to
                    // the root. savedChanges is set first, presumably so the departure is treated
                    // as already handled.
                    if (Constants.autoFilling)
                    {
                        Constants.autoFilling = false;
                        savedChanges = true;
                        await Navigation.PopToRootAsync();
                    }
                    EditMatchButton.IsVisible = true;
                }
                else
                {
                    using (var client = new HttpClient())
                    {
                        // The collections are cleared before the report is parsed, so a repeated
                        // auto-fill replaces earlier players and events instead of appending to
                        // them.
                        PlayersAvailabeForEvents.Clear();
                        HostEvents.Clear();
                        GuestEvents.Clear();
                        Squad.Clear();
                        Bench.Clear();

                        // The link lookup has already loaded the schedule into this same document.
                        // Loading the report here replaces it, so the lookup must finish first.
                        document.LoadHtml(await client.GetStringAsync(matchUrl));
                        var result = document.DocumentNode.SelectSingleNode("//section[contains(@class, 'report-result-logos')]/div[2]").InnerText.Trim();
                        // The score text is split at the colon. For example, "3:1" gives host
                        // goals "3" and guest goals "1". A missing colon makes IndexOf return -1,
                        // and Substring then throws to the outer catch.
                        HostGoals.Text = result.Substring(0, result.IndexOf(":"));
                        GuestGoals.Text = result.Substring(result.IndexOf(":")+1);

                        TextInfo culture = new CultureInfo("en-US", false).TextInfo;
                        try
                        {
                            // The line-up section holds one column per team. Column 1 is read when
                            // the stored host equals the club's name literal, otherwise column 2.
                            string ind = teamMatchFirebase.Host == "Maratończyk Brzeźno" ? "1" : "2";
                            foreach (var p in document.DocumentNode.SelectNodes("//section[contains(@class, 'report-teams-players')]/div[" + ind + "]/div[1]/a"))
                            {
                                var player_number = p.SelectSingleNode("./div/div[2]").InnerText.Trim();
                                // The name cell is split on spaces and only the first two words
                                // are used. For example, "JAN KOWALSKI" is title-cased to "Jan
                                // Kowalski". A one-word cell throws at index 1, and the inner
                                // catch skips that player.
                                var player_nameSurname = p.SelectSingleNode("./div/div[3]").InnerText.Trim().Split(' ');

                                try
                                {
                                    player_nameSurname[0] = culture.ToTitleCase(player_nameSurname[0].ToLower());
                                    player_nameSurname[1] = culture.ToTitleCase(player_nameSurname[1].ToLower());
                                    string name = player_nameSurname[0] + " " + player_nameSurname[1];
                                    PlayerFirebase playerFirebase;
                                    // A player is matched by full name against the known team
                                    // members; a name not found creates a new record. If two
                                    // members share the name, Single throws and this player is
                                    // skipped.
                                    if (!Constants.TeamMembers.Any(x => x.Value.Name == name))
                                    {
                                        playerFirebase = await AddNewPlayerFirebase(player_nameSurname[0], player_nameSurname[1], player_number);
                                    }
                                    else
                                    {
                                        playerFirebase = Constants.TeamMembers.Single(x => x.Value.Name == name).Value;
                                    }
                                    // Any earlier entry for this ID is overwritten with a fresh
                                    // Player built from the record.
                                    ListOfPlayers[playerFirebase.ID] = new Player(playerFirebase);
                                    var player = ListOfPlayers[playerFirebase.ID];

                                    // Every listed player, whether in the squad or on the bench,
                                    // starts with 90 minutes and the position "#".
                                    player.OldNumberOfMinutes = 90;
                                    player.SquadBench = "Squad";
                                    player.Position = "#";
                                    Squad.Add(player);
                                    PlayersAvailabeForEvents.Add(player);
                                }
                                catch { }
                            }
                            // A side with no reserves has an empty bench, which is no failure.
                            foreach (var p in document.DocumentNode.SelectNodes("//section[contains(@class, 'report-teams-players')]/div[" + ind + "]/div[2]/a") ?? Enumerable.Empty<HtmlNode>())
                            {
                                var player_number = p.SelectSingleNode("./div/div[2]").InnerText.Trim();
                                var player_nameSurname = p.SelectSingleNode("./div/div[3]").InnerText.Trim().Split(' ');

                                try
                                {
                                    player_nameSurname[0] = culture.ToTitleCase(player_nameSurname[0].ToLower());
                                    player_nameSurname[1] = culture.ToTitleCase(player_nameSurname[1].ToLower());
                                    string name = player_nameSurname[0] + " " + player_nameSurname[1];
                                    PlayerFirebase playerFirebase;
                                    if (!Constants.TeamMembers.Any(x => x.Value.Name == name))
                                    {
                                        playerFirebase = await AddNewPlayerFirebase(player_nameSurname[0], player_nameSurname[1], player_number);
                                    }
                                    else
                                    {
                                        playerFirebase = Constants.TeamMembers.Single(x => x.Value.Name == name).Value;
                                    }
                                    ListOfPlayers[playerFirebase.ID] = new Player(playerFirebase);
                                    var player = ListOfPlayers[playerFirebase.ID];

                                    player.OldNumberOfMinutes = 90;
                                    player.SquadBench = "Bench";
                                    player.playerOnThePitch = null;
                                    player.Position = "#";
                                    Bench.Add(player);
                                    PlayersAvailabeForEvents.Add(player);
                                }
                                catch { }
                            }
                            // The picker lists only players whose record marks them as still in
                            // the team.
                            PlayersToBeChoosen.ItemsSource = ListOfPlayers.Values.ToList().Where(x => x.playerFirebase.StillInTheTeam == 1);
                            AllPlayersInEditedMatch = new HashSet<Player>(PlayersAvailabeForEvents.ToList());
                        }
                        catch
                        {
                            // Line-ups that cannot be read fail the auto-fill, as the rest of the report does.
                            throw;
                        }
                        MatchEvent matchEvent = null;
                        // SelectNodes returns null when no action nodes exist, so a report with no
                        // events throws here and fails the whole auto-fill.
                        foreach (var e in document.DocumentNode.SelectNodes("//div[contains(@class, 'report-tracking-action')]"))
                        {
                            string eventTime = e.SelectSingleNode("./div[2]").InnerText.Trim();
                            if (eventTime.Contains('+'))
                            {
                                // The minute is the text before "+" or before the first space. For
                                // example, "45+2" gives 45 and "67 min" gives 67. An icon class
                                // not listed below keeps its raw class name as the event type.
                                eventTime = eventTime.Substring(0, eventTime.IndexOf('+'));
                            }
                            else
                            {
                                eventTime = eventTime.Substring(0, eventTime.IndexOf(' '));
                            }
                            string eventTypeIcon = e.SelectSingleNode("./div[3]/i").GetAttributeValue("class", string.Empty);
                            if (eventTypeIcon == "i-yellow-card")
                            {
                                eventTypeIcon = "Żółta kartka";
                            }
                            else if (eventTypeIcon == "i-red-card")
                            {
                                eventTypeIcon = "Czerwona kartka";
                            }
                            else if (eventTypeIcon == "i-report-ball")
                            {
                                eventTypeIcon = "Gol";
                            }
                            else if (eventTypeIcon == "i-report-arrow-down")
                            {
                                eventTypeIcon = "Zejście na ławkę";
                            }
                            else if (eventTypeIcon == "i-report-arrow-up")
                            {
                                eventTypeIcon = "Wejście na boisko";
                            }
                            var who = culture.ToTitleCase(e.SelectSingleNode("./div[4]/a").InnerText.Trim().ToLower());
                            // Events are matched to line-up players by title-cased name.
                            // SingleOrDefault throws if two available players share a name, which
                            // fails the auto-fill.
                            Player eventMaker = PlayersAvailabeForEvents.SingleOrDefault(x => x.Name == who);
                            if(eventMaker != null)
                            {
                                matchEvent = new MatchEvent(eventMaker.ID, eventMaker.Name, int.Parse(eventTime), eventTypeIcon);

                                // Events by club players go to whichever side the club plays on,
                                // judged by the displayed host name.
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
                                    // The player sits in either Squad or Bench. FirstOrDefault
                                    // returns null for the other list, and the empty catch absorbs
                                    // the resulting exception, so the event is attached once.
                                    Squad.FirstOrDefault(x => x.ID == eventMaker.ID).PlayerEvents.Add(matchEvent);
                                }
                                catch { }
                                try
                                {
                                    Bench.FirstOrDefault(x => x.ID == eventMaker.ID).PlayerEvents.Add(matchEvent);
                                }
                                catch { }
                                SetNewValueOfThePlayerStatistics(matchEvent, 1);
                            }
                            else if (eventTypeIcon == "Gol")
                            {
                                if (HostTeamName.Text != "Maratończyk Brzeźno")
                                {
                                    matchEvent = new MatchEvent("Opponent", who, int.Parse(eventTime), eventTypeIcon);
                                    HostEvents.Add(matchEvent);
                                }
                                else
                                {
                                    matchEvent = new MatchEvent("Opponent", who, int.Parse(eventTime), eventTypeIcon);
                                    GuestEvents.Add(matchEvent);
                                }
                            }
                            
                            // CheckForEvents is called after every event, not once at the end.
                            CheckForEvents();
                        }
                        PlayedMatchSwitch();
                    }
                    autoFilling = true;
                }
            }
            catch
            {
                // Any failure in the steps above, including missing nodes and unparsable minutes,
                // lands here. When in auto-fill mode, the edit button is shown again and the page
                // pops to the root.
                await DisplayAlert("Nie powodzenie!", "Nie udało się uzupełnić automatycznie. Poczekaj aż mecz będzie dostępny w bazie danych lub uzupełnij go samemu", "Ok");
                autoFilling = false;
                if (Constants.autoFilling)
                {
                    Constants.autoFilling = false;
                    EditMatchButton.IsVisible = true;
                    await Navigation.PopToRootAsync();
                }
            }

            AutoFillingLoadingScreen.IsVisible = false;
            // The match is saved only after a complete, successful parse.
            if (autoFilling)
            {
                await AddOrUpdateMatch(true);
            }
            EditMatchButton.IsVisible = true;
        }

        /// <summary>
        /// Scans the schedule page for the fixture whose host and guest text contain the stored
        /// host and guest names, compared case-insensitively. For example, a listed host "KS
        /// Example Team" matches a stored "example team". The first match decides the result.
        /// </summary>
        private async Task<string> GetMatchLinkFromLaczyNasPilka()
        {
            var client = new HttpClient();
            document.LoadHtml(await client.GetStringAsync(Constants.scheduleUrl));
            TextInfo culture = new CultureInfo("en-US", false).TextInfo;
            // If the schedule has no game articles, SelectNodes returns null and the exception
            // propagates to the caller's catch.
            foreach (var m in document.DocumentNode.SelectNodes("//article[contains(@class, 'season__game')]"))
            {
                var day = m.SelectSingleNode("./div[1]/span[1]").InnerText;
                var hour = m.SelectSingleNode("./div[1]/span[2]").InnerText;
                // The parsed date is not used by the matching below.
                DateTime.TryParseExact(day + "/" + hour, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date);
                string host = culture.ToTitleCase(m.SelectSingleNode("./div[2]/div[2]/a[1]").InnerText.ToLower());
                string guest = culture.ToTitleCase(m.SelectSingleNode("./div[2]/div[2]/a[2]").InnerText.ToLower());
                if (host.ToLower().Contains(teamMatchFirebase.Host.ToLower()) && guest.ToLower().Contains(teamMatchFirebase.Guest.ToLower()))
                {
                    string typeOfMatch;
                    try {
                        // A missing competition label counts as empty, so the match is treated as
                        // a league game.
                        typeOfMatch = m.SelectSingleNode("./div[4]/div").InnerText;
                    }
                    catch
                    {
                        typeOfMatch = "";
                    }
                    // A label containing "puchar" returns no link, so that fixture is not
                    // auto-filled.
                    if(typeOfMatch.ToLower().Contains("puchar"))
                    {
                        return "";
                    }
                    try
                    {
                        // A fixture without the report link makes SelectSingleNode return null.
                        // The call on it throws, and the catch turns that into an empty result.
                        return m.SelectSingleNode("./div[4]/form/a").GetAttributeValue("href", string.Empty);
                    }
                    catch
                    {
                        return "";
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Builds a player record with a new GUID as its ID and zeroed counters. It also gets a
        /// name-and-surname Email and a Password taken from the first 8 characters of another GUID.
        /// </summary>
        private async Task<PlayerFirebase> AddNewPlayerFirebase(string name, string surname, string number)
        {
            PlayerFirebase playerFirebase = new PlayerFirebase
            {
                ID = Guid.NewGuid().ToString(),
                Email = name + "." + surname,
                PhoneNumber = "",
                IsAdmin = 0,
                NumberOfMatchesInSquad = 0,
                NumberOfAbsentsTrainings = 0,
                NumberOfAssists = 0,
                Image = "noImage.png",
                Name = name + " " + surname,
                Number = number,
                NumberOfGoals = 0,
                NumberOfMinutes = 0,
                NumberOfPresentsTrainings = 0,
                NumberOfRedCards = 0,
                NumberOfUndefiniedsTrainings = 0,
                NumberOfYellowCards = 0,
                Password = Guid.NewGuid().ToString().Substring(0, 8),
                Position = "Not defined",
                StillInTheTeam = 1
            };
            // The record is inserted before it is returned, so the caller can link events to a
            // player that already exists in the store.
            await FirestorePlayer.Insert(playerFirebase);
            return playerFirebase;
        }
    }
}
