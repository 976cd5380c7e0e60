/*
 * Keeps the main team's matches for a season in Firestore under <MainTeamName>/Matches, and
 * mirrors changes into the cached Constants.TeamMatches set. When Constants.Academy is set, the
 * path runs under Academy/<academy>/<season>; otherwise it starts at the season collection. Insert
 * and Delete issue the write and then adjust the cache; the two update methods only write.
 * ReadAllTeamMatches clears the buffers and starts a query with this object as listener. It then
 * polls a flag until OnComplete has parsed the results or about five seconds pass, and replaces
 * Constants.TeamMatches with the matches sorted by Date descending. The static matchesSet keeps a
 * match ID from being listed twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Gms.Tasks;
using Firebase.Firestore;
using Java.Util;
using DalnoLia.Dependencies;
using DalnoLia.Models;
using Task = System.Threading.Tasks.Task;

[assembly: Xamarin.Forms.Dependency(typeof(DalnoLia.Droid.Dependencies.FirestoreTeamMatch))]
namespace DalnoLia.Droid.Dependencies
{
    public class FirestoreTeamMatch : Java.Lang.Object, IFirestoreTeamMatch, IOnCompleteListener
    {
        /// <summary>
        /// OnComplete fills this buffer. ReadAllTeamMatches clears it before each read and copies
        /// it into Constants.TeamMatches afterwards.
        /// </summary>
        List<TeamMatchFirebase> list = new List<TeamMatchFirebase>();
        /// <summary>
        /// Holds the IDs already in list and is static, so every instance shares it. OnComplete
        /// skips a document whose ID is present, and only ReadAllTeamMatches clears the set.
        /// </summary>
        public static HashSet<string> matchesSet = new HashSet<string>();
        /// <summary>
        /// Cleared when a read starts and set by OnComplete, whether or not the query succeeded.
        /// The polling loop stops on it.
        /// </summary>
        bool hasReadMatches;
        /// <summary>
        /// Deletes the match document with teamMatchFirebase.ID and removes every cached entry with
        /// that ID from Constants.TeamMatches. An error in the cache removal is ignored and true is
        /// still returned; an exception while building the Firestore call returns false.
        /// </summary>
        public async Task<bool> Delete(TeamMatchFirebase teamMatchFirebase)
        {
            try
            {
                if (Constants.Academy == "")
                {
                    FirebaseFirestore.Instance.Collection(Constants.Season).Document(Constants.MainTeamName).Collection("Matches").Document(teamMatchFirebase.ID).Delete();
                }
                else
                {
                    FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document(Constants.MainTeamName).Collection("Matches").Document(teamMatchFirebase.ID).Delete();
                }
                try
                {
                    Constants.TeamMatches.RemoveWhere(x=>x.ID == teamMatchFirebase.ID);
                }
                catch
                {

                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the match under the caller's ID with Set, which creates the document or fully
        /// replaces one with that ID. addedTime is stamped from the local clock in yyyy.MM.dd.HH.mm
        /// form for the new marker in OnComplete. The match is then added to the cache, any error
        /// in that step is ignored, and true is returned.
        /// </summary>
        public async Task<bool> Insert(TeamMatchFirebase teamMatchFirebase)
        {
            Dictionary<string, Java.Lang.Object> matchDocument = new Dictionary<string, Java.Lang.Object>
                {
                    { "bench",          teamMatchFirebase.Bench },
                    { "squad",          teamMatchFirebase.Squad },
                    { "events",         teamMatchFirebase.Events },
                    { "opponentEvents", teamMatchFirebase.OpponentEvents },
                    { "date",           teamMatchFirebase.Date },
                    { "host",           teamMatchFirebase.Host },
                    { "guest",          teamMatchFirebase.Guest },
                    { "matchType",      teamMatchFirebase.MatchType },
                    { "hostGoals",      teamMatchFirebase.HostGoals },
                    { "guestGoals",     teamMatchFirebase.GuestGoals },
                    { "presents",       teamMatchFirebase.Presents },
                    { "absents",        teamMatchFirebase.Absents },
                    { "about",          teamMatchFirebase.About },
                    { "opponentLogo",   teamMatchFirebase.OpponentLogo },
                    { "addedTime",      DateTime.Now.ToString("yyyy.MM.dd.HH.mm") }
                };
            if (Constants.Academy == "")
            {
                FirebaseFirestore.Instance.Collection(Constants.Season).Document(Constants.MainTeamName).Collection("Matches").Document(teamMatchFirebase.ID).Set(new HashMap(matchDocument));
            }
            else
            {
                FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document(Constants.MainTeamName).Collection("Matches").Document(teamMatchFirebase.ID).Set(new HashMap(matchDocument));
            }
            try
            {
                Constants.TeamMatches.Add(teamMatchFirebase);
                // Rebuilds the cache from the matches sorted by Date string, descending. When Date
                // uses the yyyy.MM.dd HH:mm form that OnComplete parses, string order is time
                // order, so 2021.05.02 17:00 comes before 2021.04.25 11:00.
                Constants.TeamMatches = new HashSet<TeamMatchFirebase>(Constants.TeamMatches.OrderByDescending(x=>x.Date).ToList());
            }
            catch
            {

            }
            return true;
        }

        /// <summary>
        /// Turns each returned document into a TeamMatchFirebase, reading every stored field with
        /// Get and casting the two goal counts to int. It then adds derived display fields and
        /// appends the match to list unless its ID is already in matchesSet.
        /// </summary>
        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                QuerySnapshot querySnapshot = (QuerySnapshot)task.Result;

                foreach (var document in querySnapshot.Documents)
                {
                    TeamMatchFirebase match = new TeamMatchFirebase
                    {
                        ID = document.Id,
                        Date = document.Get("date").ToString(),
                        Bench = document.Get("bench").ToString(),
                        Events = document.Get("events").ToString(),
                        MatchType = document.Get("matchType").ToString(),
                        OpponentEvents = document.Get("opponentEvents").ToString(),
                        Squad = document.Get("squad").ToString(),
                        Host = document.Get("host").ToString(),
                        Guest = document.Get("guest").ToString(),
                        HostGoals = (int)document.Get("hostGoals"),
                        GuestGoals = (int)document.Get("guestGoals"),
                        AddedTime = document.Get("addedTime").ToString(),
                        Presents = document.Get("presents").ToString(),
                        Absents = document.Get("absents").ToString(),
                        About = document.Get("about").ToString(),
                        OpponentLogo = document.Get("opponentLogo").ToString()
                    };
                    // When both stamps use the zero-padded yyyy.MM.dd.HH.mm form, string order
                    // equals time order. A match added after the stored last-opened time is
                    // therefore marked new.
                    if (string.Compare(match.AddedTime, User.lastTeamMatchesOpenedTime) > 0)
                    {
                        match.IsNew = true;
                    }
                    try
                    {
                        // For a Date of 2021.05.02 17:00, DateString becomes 02 plus the month
                        // name in the current culture, and TimeString becomes 17:00. An
                        // unparseable Date falls back to today at 12:00 with empty display
                        // strings, so DateDateTime still holds a value.
                        match.DateDateTime = DateTime.ParseExact(match.Date, "yyyy.MM.dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
                        match.DateString = match.DateDateTime.ToString("dd MMMM");
                        match.TimeString = match.DateDateTime.ToString("HH:mm");
                    }
                    catch
                    {
                        match.DateDateTime = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 12, 0, 0);
                        match.DateString = "";
                        match.TimeString = "";
                    }

                    // Whichever side's name equals Constants.MainTeamName gets the main team's
                    // logo, and the other side gets the stored opponent logo. If neither name
                    // matches, both sides get OpponentLogo.
                    match.HostLogo = match.Host == Constants.MainTeamName ? Constants.MainTeamLogo : match.OpponentLogo;
                    match.GuestLogo = match.Guest == Constants.MainTeamName ? Constants.MainTeamLogo : match.OpponentLogo;

                    // Recording the ID here keeps a document from appearing twice in list if
                    // OnComplete runs again before the next clear.
                    if (!matchesSet.Contains(match.ID))
                    {
                        list.Add(match);
                        matchesSet.Add(match.ID);
                    }
                }
            }
            hasReadMatches = true;
        }

        /// <summary>
        /// Reads the whole Matches collection with no ordering or limit. The result is published
        /// through Constants.TeamMatches rather than returned, so callers read the cache after
        /// awaiting.
        /// </summary>
        public async Task ReadAllTeamMatches()
        {
            hasReadMatches = false;
            list.Clear();
            // matchesSet must be cleared together with list; otherwise the IDs from a previous
            // read would filter every match out of this one.
            matchesSet.Clear();
            if (Constants.Academy == "")
            {
                FirebaseFirestore.Instance.Collection(Constants.Season).Document(Constants.MainTeamName).Collection("Matches").Get().AddOnCompleteListener(this);
            }
            else
            {
                FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document(Constants.MainTeamName).Collection("Matches").Get().AddOnCompleteListener(this);
            }
            // Polls at most 50 times at 100 ms, about five seconds. After that the cache is built
            // from whatever list holds, which is empty if OnComplete has not run.
            for (int i = 0; i < 50; i++)
            {
                await Task.Delay(100);
                if (hasReadMatches)
                    break;
            }
            try
            {
                // The cache is replaced by a new set rather than filled in place, so a reference
                // to the old set held elsewhere does not see this result.
                Constants.TeamMatches = new HashSet<TeamMatchFirebase>(list.OrderByDescending(x=>x.Date).ToList());
            }
            catch
            {

            }
        }

        /// <summary>
        /// Sends only the presents and absents fields. A Firestore update changes just the listed
        /// fields and leaves the rest of the document as stored. The cache is not touched here.
        /// </summary>
        public async Task<bool> UpdatePresence(TeamMatchFirebase teamMatchFirebase)
        {
            Dictionary<string, Java.Lang.Object> matchDocument = new Dictionary<string, Java.Lang.Object>
                {
                    { "presents",           teamMatchFirebase.Presents },
                    { "absents",            teamMatchFirebase.Absents },
                };
            return updateMatch(matchDocument, teamMatchFirebase);
        }

        /// <summary>
        /// Sends every match field, including the existing AddedTime, so the edit keeps the
        /// original stamp. Like UpdatePresence, it goes through updateMatch and leaves
        /// Constants.TeamMatches unchanged.
        /// </summary>
        public async Task<bool> Update(TeamMatchFirebase teamMatchFirebase)
        {
            Dictionary<string, Java.Lang.Object> matchDocument = new Dictionary<string, Java.Lang.Object>
                {
                    { "bench",          teamMatchFirebase.Bench },
                    { "squad",          teamMatchFirebase.Squad },
                    { "events",         teamMatchFirebase.Events },
                    { "opponentEvents", teamMatchFirebase.OpponentEvents },
                    { "date",           teamMatchFirebase.Date },
                    { "host",           teamMatchFirebase.Host },
                    { "guest",          teamMatchFirebase.Guest },
                    { "matchType",      teamMatchFirebase.MatchType },
                    { "hostGoals",      teamMatchFirebase.HostGoals },
                    { "guestGoals",     teamMatchFirebase.GuestGoals },
                    { "presents",       teamMatchFirebase.Presents },
                    { "absents",        teamMatchFirebase.Absents },
                    { "about",          teamMatchFirebase.About },
                    { "opponentLogo",   teamMatchFirebase.OpponentLogo },
                    { "addedTime",      teamMatchFirebase.AddedTime }
                };
            return updateMatch(matchDocument, teamMatchFirebase);
        }

        /// <summary>
        /// Shared by both update methods to choose the academy or season path. It issues a field
        /// update on the document with teamMatchFirebase.ID and returns true once the update has
        /// been issued.
        /// </summary>
        private bool updateMatch(Dictionary<string, Java.Lang.Object> matchDocument, TeamMatchFirebase teamMatchFirebase)
        {
            if (Constants.Academy == "")
            {
                FirebaseFirestore.Instance.Collection(Constants.Season).Document(Constants.MainTeamName).Collection("Matches").Document(teamMatchFirebase.ID).Update(matchDocument);
            }
            else
            {
                FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document(Constants.MainTeamName).Collection("Matches").Document(teamMatchFirebase.ID).Update(matchDocument);
            }
            return true;
        }
    }
}
