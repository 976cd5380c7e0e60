/*
 * Loads the shared last-added times and the season list from Firestore into LastAddedTimes and
 * Constants, and writes the times back. Read queries the "Constants" collection when
 * Constants.Academy is empty and the "Academy" collection otherwise. It then polls hasReadTimes,
 * which OnComplete raises after copying from the first matching document. Update writes the five
 * times and leaves the stored seasons untouched.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;
using Firebase.Firestore;
using Firebase.Auth;
using System.Collections.Generic;
using DalnoLia.Models;
using Android.Gms.Tasks;
using Android.Net;
using Android.Runtime;
using System.Linq;
using DalnoLia.Dependencies;
using DalnoLia.Droid;
using DalnoLia.Droid.Dependencies;
using Java.Util;
using DalnoLia.Views;

[assembly: Dependency(typeof(DalnoLia.Droid.Dependencies.FirestoreNotifications))]
namespace DalnoLia.Droid.Dependencies
{
    public class FirestoreNotifications : Java.Lang.Object, IFirestoreNotifications, IOnCompleteListener
    {
        bool hasReadTimes = false;
        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                // Cleared only after a successful read, so a failed read keeps the seasons known.
                Constants.Seasons.Clear();
                QuerySnapshot documents = (QuerySnapshot)task.Result;
                foreach (DocumentSnapshot doc in documents.Documents)
                {
                    // With Constants.Academy empty, the first document of the collection is used;
                    // otherwise only the document whose ID equals it. If no document matches,
                    // Seasons stays empty after the clear above, and the times keep their earlier
                    // values.
                    if (Constants.Academy == "" || doc.Id == Constants.Academy)
                    {
                        LastAddedTimes.LastActivityTime = doc.Get("LastActivityTime").ToString();
                        LastAddedTimes.LastMessagesTime = doc.Get("LastMessagesTime").ToString();
                        LastAddedTimes.LastPostTime = doc.Get("LastPostTime").ToString();
                        LastAddedTimes.LastTeamMatchTime = doc.Get("LastTeamMatchTime").ToString();
                        LastAddedTimes.LastTrainigTime = doc.Get("LastTrainigTime").ToString();

                        string seasons = doc.Get("Seasons").ToString();
                        // Seasons are stored as one "§"-separated string, with empty pieces
                        // dropped. The first entry becomes both the latest and the current season;
                        // with no entry at all both stay as they were.
                        Constants.Seasons = seasons.Split("§", StringSplitOptions.RemoveEmptyEntries).ToList();
                        // For a stored "A§B§" the list is A, B, and both TheLatestSeason and
                        // Season become A.
                        if (Constants.Seasons.Count > 0)
                        {
                            Constants.TheLatestSeason = Constants.Seasons[0];
                            Constants.Season = Constants.Seasons[0];
                        }
                        break;
                    }
                }
            }
            // Also raised when the query fails, so Read returns at its next poll with the earlier
            // times and seasons still in place.
            hasReadTimes = true;
        }
        /// <summary>
        /// Returns nothing: callers see the result only through LastAddedTimes and Constants, once
        /// this completes or after about 5 s if no callback arrives.
        /// </summary>
        public async System.Threading.Tasks.Task Read()
        {
            hasReadTimes = false;
            if (Constants.Academy == "")
                FirebaseFirestore.Instance.Collection("Constants").Get().AddOnCompleteListener(this);
            else
                FirebaseFirestore.Instance.Collection("Academy").Get().AddOnCompleteListener(this);
            // Waits up to about 5 s in 100 ms steps.
            for (int i = 0; i < 50; i++)
            {
                await System.Threading.Tasks.Task.Delay(100);
                if (hasReadTimes) break;
            }
        }
        public async Task<bool> Update()
        {
            try
            {
                var timesDocument = new Dictionary<string, Java.Lang.Object>
                {
                    { "LastActivityTime", LastAddedTimes.LastActivityTime },
                    { "LastMessagesTime", LastAddedTimes.LastMessagesTime },
                    { "LastPostTime", LastAddedTimes.LastPostTime },
                    { "LastTeamMatchTime", LastAddedTimes.LastTeamMatchTime },
                    { "LastTrainigTime", LastAddedTimes.LastTrainigTime },
                };
                // Update changes only these five fields of an existing document, unlike the Set in
                // FirestoreAcademy.Insert. It is not awaited, so true means only that starting it
                // threw nothing.
                if (Constants.Academy == "")
                    FirebaseFirestore.Instance.Collection("Constants").Document("Constants").Update(timesDocument);
                else
                    FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Update(timesDocument);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
