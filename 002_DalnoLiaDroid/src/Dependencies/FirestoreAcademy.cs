/*
 * Lists the document IDs of the Firestore "Academy" collection, and writes or deletes the document
 * named by Constants.Academy. ReadAvailableAcademies starts the query with this object as the
 * completion listener. OnComplete fills the academies field and raises hasReadAcademies, which the
 * method polls for before returning the list. Insert and Delete start their writes without waiting
 * for the server.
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
using DalnoLia.Dependencies;
using DalnoLia.Droid;
using DalnoLia.Droid.Dependencies;
using Java.Util;
using DalnoLia.Views;

[assembly: Dependency(typeof(DalnoLia.Droid.Dependencies.FirestoreAcademy))]
namespace DalnoLia.Droid.Dependencies
{
    /// <summary>
    /// Extends Java.Lang.Object so that it can be handed to the Android Firebase API as its own
    /// IOnCompleteListener.
    /// </summary>
    public class FirestoreAcademy : Java.Lang.Object, IFirestoreAcademy, IOnCompleteListener
    {
        bool hasReadAcademies = false;
        /// <summary>
        /// A new list for each call, so repeated calls return each ID once.
        /// </summary>
        List<string> academies = new List<string>();

        /// <summary>
        /// The flag is raised on failure too, so the poll stops either way and returns what was
        /// added, possibly nothing. An exception partway through the loop keeps the IDs added
        /// before it.
        /// </summary>
        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                QuerySnapshot documents = (QuerySnapshot)task.Result;
                try
                {
                    foreach (DocumentSnapshot document in documents.Documents)
                    {
                        academies.Add(document.Id);
                    }
                }
                catch { }
            }
            hasReadAcademies = true;
        }
        
        public async Task<List<string>> ReadAvailableAcademies()
        {
            academies = new List<string>();
            hasReadAcademies = false;
            try
            {
                FirebaseFirestore.Instance.Collection("Academy").Get().AddOnCompleteListener(this);
            }
            catch { hasReadAcademies = true; }

            // Polls for up to about 5 s.
            for (int i = 0; i < 50; i++)
            {
                await System.Threading.Tasks.Task.Delay(100);
                // If no callback comes within the 50 waits, the list is returned as it stands.
                if (hasReadAcademies) break;
            }
            return academies;
        }

        /// <summary>
        /// Writes the academy document Constants.Academy: its last-added times and its seasons, as
        /// FirestoreNotifications reads them.
        /// </summary>
        public async Task<bool> Insert()
        {
            try
            {
                // Seasons are joined with "§" plus one more at the end, so seasons A and B are
                // stored as "A§B§". FirestoreNotifications splits this with empty pieces removed
                // and gets A and B back.
                var academyDocument = new Dictionary<string, Java.Lang.Object>
                {
                    { "LastActivityTime", LastAddedTimes.LastActivityTime },
                    { "LastMessagesTime", LastAddedTimes.LastMessagesTime },
                    { "LastPostTime", LastAddedTimes.LastPostTime },
                    { "LastTeamMatchTime", LastAddedTimes.LastTeamMatchTime },
                    { "LastTrainigTime", LastAddedTimes.LastTrainigTime },
                    { "Seasons", string.Join("§", Constants.Seasons) + '§' }
                };
                // Set replaces the whole document and is not awaited, so true means only that
                // starting the write threw nothing.
                FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Set(new HashMap(academyDocument));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public async Task<bool> Delete()
        {
            try
            {
                // As with Insert, the delete is only started, and true does not confirm it reached
                // the server.
                FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Delete();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
