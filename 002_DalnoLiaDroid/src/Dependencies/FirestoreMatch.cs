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
        private bool hasReadMatches = false;
        private MatchFirebase matchFirebasee;
        private string matchday;
        private List<MatchFirebase> list;

        public async Task<bool> Delete(MatchFirebase matchFirebase)
        {
            try
            {
                LeaguePage.Matches[matchFirebase.Matchday].Remove(matchFirebase);
                DocumentReference data;
                if (Constants.Academy == "")
                    data = FirebaseFirestore.Instance.Collection(Constants.Season).Document("Matchdays").Collection(matchFirebase.Matchday).Document(matchFirebase.ID);
                else
                    data = FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Matchdays").Collection(matchFirebase.Matchday).Document(matchFirebase.ID);
                data.Delete();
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

                LeaguePage.Matches[matchFirebase.Matchday].Add(matchFirebase);

                DocumentReference post;
                if (Constants.Academy == "")
                    post = FirebaseFirestore.Instance.Collection(Constants.Season).Document("Matchdays").Collection(matchFirebase.Matchday).Document(matchFirebase.ID);
                else
                    post = FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Matchdays").Collection(matchFirebase.Matchday).Document(matchFirebase.ID);
                post.Set(new HashMap(data));

                return true;
            }
            catch
            {
                return false;
            }
        }

        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                var querySnapshot = (QuerySnapshot)task.Result;

                foreach (var document in querySnapshot.Documents)
                {
                    try
                    {
                        matchFirebasee = new MatchFirebase()
                        {
                            ID = document.Id,
                            Date = document.Get("date").ToString(),
                            Host = document.Get("host").ToString(),
                            Guest = document.Get("guest").ToString(),
                            GuestGoals = (int)document.Get("guestGoals"),
                            HostGoals = (int)document.Get("hostGoals")
                        };

                        matchFirebasee.Date = string.IsNullOrWhiteSpace(matchFirebasee.Date) 
                            ? "Brak daty" 
                            : matchFirebasee.Date;

                        matchFirebasee.HostLogo = Constants.LeagueTeams[matchFirebasee.Host].Logo;
                        matchFirebasee.GuestLogo = Constants.LeagueTeams[matchFirebasee.Guest].Logo;

                        matchFirebasee.Matchday = matchday;

                        list.Add(matchFirebasee);
                    }
                    catch
                    {
                    }
                }
            }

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
                LeaguePage.Matches[matchday] = list;

                if (Constants.Academy == "")
                    FirebaseFirestore.Instance.Collection(Constants.Season).Document("Matchdays").Collection(matchday).Get().AddOnCompleteListener(this);
                else
                    FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Matchdays").Collection(matchday).Get().AddOnCompleteListener(this);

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

                LeaguePage.Matches[matchFirebase.Matchday][LeaguePage.Matches[matchFirebase.Matchday].IndexOf(matchFirebase)] = matchFirebase;

                DocumentReference data2;
                if (Constants.Academy == "")
                    data2 = FirebaseFirestore.Instance.Collection(Constants.Season).Document("Matchdays").Collection(matchFirebase.Matchday).Document(matchFirebase.ID);
                else
                    data2 = FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Matchdays").Collection(matchFirebase.Matchday).Document(matchFirebase.ID);
                data2.Update(data);

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
