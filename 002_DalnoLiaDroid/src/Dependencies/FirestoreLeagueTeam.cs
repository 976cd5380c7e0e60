/*
 * Keeps the league's teams and league info in step between Firestore and the static Constants
 * cache. Insert writes one team document and adds the team to Constants.LeagueTeams at the same
 * moment. Read sends up to two queries in turn: the league info query, only while the static
 * readingLeagueInfo flag is set, then the team list query. Both queries are answered by the shared
 * OnComplete, which fills Constants and sets hasReadLeague, while Read polls that flag. Each path
 * starts under Academy/<Constants.Academy> when Constants.Academy is non-empty, and at the
 * top-level season collection otherwise.
 */
using Android.Gms.Tasks;
using AndroidX.Annotations;
using Firebase.Firestore;
using Java.Util;
using DalnoLia.Dependencies;
using DalnoLia.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

[assembly: Xamarin.Forms.Dependency(typeof(DalnoLia.Droid.Dependencies.FirestoreLeagueTeam))]
namespace DalnoLia.Droid.Dependencies
{
    public class FirestoreLeagueTeam : Java.Lang.Object, IFirestoreLeagueTeam, IOnCompleteListener
    {
        /// <summary>
        /// Public and static, so it is shared by every instance. Once a Read clears it, later Read
        /// calls on any instance skip the league info query unless something sets it true again.
        /// </summary>
        public static bool readingLeagueInfo = true;
        /// <summary>
        /// Set by OnComplete and polled by Read. Read clears it before each query so that an
        /// earlier answer cannot end the next wait.
        /// </summary>
        bool hasReadLeague = false;
        /// <summary>
        /// The league info query, so that its answer is told from the team list's also when it
        /// comes after its wait has ended.
        /// </summary>
        Android.Gms.Tasks.Task leagueInfoQuery;
        public async Task<bool> Insert(string logo, string name)
        {
            try
            {
                Dictionary<string, Java.Lang.Object> docData = new Dictionary<string, Java.Lang.Object>();
                docData.Add("logo", logo);
                docData.Add("name", name);
                DocumentReference teamReference;
                // An empty Academy selects the top-level season path; any other value nests the
                // same path under Academy/<academy>. Read makes the same choice.
                if (Constants.Academy == "")
                    teamReference = FirebaseFirestore.Instance.Collection(Constants.Season).Document("LeagueTeams").Collection("LeagueTeams").Document(name);
                else
                    teamReference = FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("LeagueTeams").Collection("LeagueTeams").Document(name);
                // The cache is updated before the write is sent. Both are keyed by name, so
                // inserting an existing name replaces its cache entry and overwrites its document.
                Constants.LeagueTeams[name] = new LeagueTeamFirebase() { Name = name, Logo = logo, matches = new List<MatchFirebase>() };
                // The write's task is neither awaited nor listened to, so returning true only
                // means the write was started, not that it succeeded.
                teamReference.Set(new HashMap(docData));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Shared callback for both queries in Read; the task tells which one is being answered.
        /// </summary>
        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            // On a failed query nothing is read, but the line at the end still sets hasReadLeague,
            // so Read stops waiting at once instead of timing out.
            if (task.IsSuccessful)
            {
                QuerySnapshot snapshot = (QuerySnapshot)task.Result;
                foreach (DocumentSnapshot document in snapshot.Documents)
                {
                    if (task == leagueInfoQuery)
                    {
                        // Of all the documents in the season collection, only the one with id
                        // "LeagueTeams" holds league info. If none matches, the loop ends and the
                        // flag is still set below.
                        if (document.Id != "LeagueTeams")
                            continue;

                        Constants.MainLeague = document.Get("league").ToString();
                        Constants.leagueUrl = document.Get("url").ToString();
                        Constants.scheduleUrl = document.Get("scheduleUrl").ToString();
                        hasReadLeague = true;
                        // Returns early, so hasReadLeague is set here rather than by the line at
                        // the end of the method.
                        return;
                    }
                    else
                    {
                        LeagueTeamFirebase leagueTeam = new LeagueTeamFirebase()
                        {
                            Logo = document.Get("logo").ToString(),
                            Name = document.Get("name").ToString(),
                            matches = new List<MatchFirebase>()
                        };
                        // Keyed by document id, which Insert sets to the team name. Existing
                        // entries are overwritten, and the cache is never cleared here, so entries
                        // whose documents are gone remain.
                        Constants.LeagueTeams[document.Id] = leagueTeam;
                    }
                }
            }
            hasReadLeague = true;
        }
        public async Task Read()
        {
            hasReadLeague = false;

            if (readingLeagueInfo)
            {
                if (Constants.Academy == "")
                {
                    leagueInfoQuery = FirebaseFirestore.Instance.Collection(Constants.Season).Get();
                    leagueInfoQuery.AddOnCompleteListener(this);
                }
                else
                {
                    leagueInfoQuery = FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Get();
                    leagueInfoQuery.AddOnCompleteListener(this);
                }
                // Polls every 100 ms for at most 50 rounds, so the wait ends after about five
                // seconds even if OnComplete never sets hasReadLeague.
                for (int i = 0; i < 50; i++)
                {
                    await Task.Delay(100);
                    if (hasReadLeague)
                        break;
                }

                // Cleared even when the wait timed out, so the league info is not asked for again
                // on later calls.
                readingLeagueInfo = false;
            }
            hasReadLeague = false;

            if (Constants.Academy == "")
                FirebaseFirestore.Instance.Collection(Constants.Season).Document("LeagueTeams").Collection("LeagueTeams").Get().AddOnCompleteListener(this);
            else
                FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("LeagueTeams").Collection("LeagueTeams").Get().AddOnCompleteListener(this);
            // Waits with the same five-second bound as above. Read returns either way, giving no
            // sign of whether the answer came or the wait timed out.
            for (int i = 0; i < 50; i++)
            {
                await Task.Delay(100);
                if (hasReadLeague)
                    break;
            }
        }
    }
}
