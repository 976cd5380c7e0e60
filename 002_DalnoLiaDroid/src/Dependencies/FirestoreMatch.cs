/*
 * Keeps league match results in Firestore in step with the in-memory cache LeaguePage.Matches,
 * which is keyed by matchday name. Delete, Insert and Update change the cache first and then issue
 * a Firestore delete, set or update. The Firestore path depends on whether Constants.Academy is
 * empty. Read uses the class as its own completion listener: it stores the matchday and a fresh
 * list in fields, starts the query and polls a flag that OnComplete sets once it has filled that
 * list. OnComplete therefore relies on Read having set those fields first. The write methods
 * report true once the call is issued, not once the server confirms it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Gms.Tasks;
using Firebase.Firestore;
using Xamarin.Forms;
using DalnoLia.Dependencies;
using DalnoLia.Models;
using DalnoLia.Views;
using Java.Util;

[assembly: Xamarin.Forms.Dependency(typeof(DalnoLia.Droid.Dependencies.FirestoreMatch))]
namespace DalnoLia.Droid.Dependencies
{
    public class FirestoreMatch : Java.Lang.Object, IFirestoreMatch, IOnCompleteListener
    {
        /// <summary>
        /// Cleared by Read before each query and set by OnComplete on success or failure; the
        /// polling loop in Read stops as soon as it turns true.
        /// </summary>
        private bool hasReadMatches = false;
        /// <summary>
        /// These two fields hold the state of the read in progress, and OnComplete writes into
        /// them, so one Read per instance at a time is needed: a second call replaces both before
        /// the first completes.
        /// </summary>
        private string matchday;
        private List<MatchFirebase> list;

        public async Task<bool> Delete(MatchFirebase matchFirebase)
        {
            try
            {
                // A match that is not in the list leaves the list unchanged. A matchday key
                // missing from the dictionary throws, so the method returns false before any
                // delete is issued.
                LeaguePage.Matches[matchFirebase.Matchday].Remove(matchFirebase);
                DocumentReference matchReference;
                // With no academy the season collection sits at the root; otherwise it is nested
                // under Academy/{academy}. Every method here builds the same
                // Season/Matchdays/{matchday}/{id} layout.
                if (Constants.Academy == "")
                    matchReference = FirebaseFirestore.Instance.Collection(Constants.Season).Document("Matchdays").Collection(matchFirebase.Matchday).Document(matchFirebase.ID);
                else
                    matchReference = FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Matchdays").Collection(matchFirebase.Matchday).Document(matchFirebase.ID);
                // The returned Firestore task is not awaited, so true means only that the delete
                // was issued.
                matchReference.Delete();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public async Task<bool> Insert(MatchFirebase matchFirebase)
        {
            try
            {
                // These keys must match the ones OnComplete reads back.
                var data = new Dictionary<string, Java.Lang.Object>
                {
                    { "date", matchFirebase.Date },
                    { "host", matchFirebase.Host },
                    { "guest", matchFirebase.Guest },
                    { "hostGoals", matchFirebase.HostGoals },
                    { "guestGoals", matchFirebase.GuestGoals }
                };

                // A host or guest name missing from LeagueTeams throws here, and the method
                // returns false before the cache or the store changes.
                matchFirebase.HostLogo = Constants.LeagueTeams[matchFirebase.Host].Logo;
                matchFirebase.GuestLogo = Constants.LeagueTeams[matchFirebase.Guest].Logo;

                LeaguePage.Matches[matchFirebase.Matchday].Add(matchFirebase);

                DocumentReference matchReference;
                if (Constants.Academy == "")
                    matchReference = FirebaseFirestore.Instance.Collection(Constants.Season).Document("Matchdays").Collection(matchFirebase.Matchday).Document(matchFirebase.ID);
                else
                    matchReference = FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Matchdays").Collection(matchFirebase.Matchday).Document(matchFirebase.ID);
                // Set replaces the whole document. Logos and matchday are not stored; they are
                // rebuilt when the match is read.
                matchReference.Set(new HashMap(data));

                return true;
            }
            catch
            {
                return false;
            }
        }

        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            // If the query fails, the empty list is still cached and the flag is still set, so
            // Read returns at once. The next Read sees Count 0 and queries again.
            if (task.IsSuccessful)
            {
                var querySnapshot = (QuerySnapshot)task.Result;

                foreach (var document in querySnapshot.Documents)
                {
                    // A document with a missing field, or a team that is not in LeagueTeams, is
                    // skipped here; the rest of the matchday still loads.
                    try
                    {
                        var match = new MatchFirebase()
                        {
                            ID = document.Id,
                            Date = document.Get("date").ToString(),
                            Host = document.Get("host").ToString(),
                            Guest = document.Get("guest").ToString(),
                            GuestGoals = (int)document.Get("guestGoals"),
                            HostGoals = (int)document.Get("hostGoals")
                        };

                        // A blank or whitespace-only date is replaced with a fixed placeholder
                        // text for display.
                        match.Date = string.IsNullOrWhiteSpace(match.Date) 
                            ? "Brak daty" 
                            : match.Date;

                        match.HostLogo = Constants.LeagueTeams[match.Host].Logo;
                        match.GuestLogo = Constants.LeagueTeams[match.Guest].Logo;

                        // The matchday is not a stored field; it comes from the folder name that
                        // Read saved in the field.
                        match.Matchday = matchday;

                        list.Add(match);
                    }
                    catch
                    {
                    }
                }
            }

            // This is the same list object Read already cached, so the entry stays valid even if
            // Read stopped waiting earlier.
            LeaguePage.Matches[matchday] = list;

            hasReadMatches = true;
        }

        public async System.Threading.Tasks.Task Read(string matchday)
        {
            // A matchday cached empty (its read failed, timed out or found nothing yet) is read again.
            if (!LeaguePage.Matches.ContainsKey(matchday) || LeaguePage.Matches[matchday].Count == 0)
            {
                hasReadMatches = false;
                this.matchday = matchday;

                list = new List<MatchFirebase>();
                // The list is cached before the query starts, so callers see the entry right away,
                // even while it is still empty.
                LeaguePage.Matches[matchday] = list;

                if (Constants.Academy == "")
                    FirebaseFirestore.Instance.Collection(Constants.Season).Document("Matchdays").Collection(matchday).Get().AddOnCompleteListener(this);
                else
                    FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Matchdays").Collection(matchday).Get().AddOnCompleteListener(this);

                // The loop waits at most 50 × 100 ms, about 5 seconds. On timeout Read returns
                // with whatever the list holds, and a late OnComplete can still fill it
                // afterwards.
                for (int i = 0; i < 50; ++i)
                {
                    await System.Threading.Tasks.Task.Delay(100);

                    if (hasReadMatches)
                        break;
                }
            }
        }

        public async Task<bool> Update(MatchFirebase matchFirebase)
        {
            try
            {
                var data = new Dictionary<string, Java.Lang.Object>
                {
                    { "date", matchFirebase.Date },
                    { "host", matchFirebase.Host },
                    { "guest", matchFirebase.Guest },
                    { "hostGoals", matchFirebase.HostGoals },
                    { "guestGoals", matchFirebase.GuestGoals }
                };

                matchFirebase.HostLogo = Constants.LeagueTeams[matchFirebase.Host].Logo;
                matchFirebase.GuestLogo = Constants.LeagueTeams[matchFirebase.Guest].Logo;

                // If IndexOf finds no equal entry it returns -1, the indexer throws, and the
                // method returns false without writing to Firestore.
                LeaguePage.Matches[matchFirebase.Matchday][LeaguePage.Matches[matchFirebase.Matchday].IndexOf(matchFirebase)] = matchFirebase;

                DocumentReference matchReference;
                if (Constants.Academy == "")
                    matchReference = FirebaseFirestore.Instance.Collection(Constants.Season).Document("Matchdays").Collection(matchFirebase.Matchday).Document(matchFirebase.ID);
                else
                    matchReference = FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Matchdays").Collection(matchFirebase.Matchday).Document(matchFirebase.ID);
                // Unlike Set in Insert, Update writes only these five fields into the existing
                // document.
                matchReference.Update(data);

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
