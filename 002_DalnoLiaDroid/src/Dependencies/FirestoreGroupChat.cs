/*
 * Posts group-chat messages to Firestore and reads them back a page at a time, under the season
 * collection or, when an academy is set, under that academy's document. ReadMessages clears the
 * shared list and starts a query for 20 messages, newest first, with this object as the listener.
 * It then polls until OnComplete has parsed the results into list and set hasReadMessages.
 * OnComplete also advances the static lastVisible cursor, which lets a nonzero index fetch the
 * next 20 older messages, so pages must be requested in order after a first page.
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

[assembly: Xamarin.Forms.Dependency(typeof(DalnoLia.Droid.Dependencies.FirestoreGroupChat))]
namespace DalnoLia.Droid.Dependencies
{
    public class FirestoreGroupChat : Java.Lang.Object, IFirestoreGroupChats, IOnCompleteListener
    {
        List<MessageFirebase> list = new List<MessageFirebase>();
        /// <summary>
        /// Static, so every instance shares this paging cursor. It holds the last document added,
        /// which in this newest-first query is the oldest message of the page.
        /// </summary>
        public static DocumentSnapshot lastVisible;

        public async Task<bool> Insert(MessageFirebase messageFirebase)
        {
            try
            {
                Dictionary<string, Java.Lang.Object> data = new Dictionary<string, Java.Lang.Object>();
                data.Add("authorID", messageFirebase.AuthorID);
                data.Add("content", messageFirebase.Content);
                data.Add("date", messageFirebase.Date);

                // An empty academy selects the top-level season path; otherwise the same season
                // and Group Chat path is nested under Academy and the academy's document.
                if(Constants.Academy == "")
                    FirebaseFirestore.Instance.Collection(Constants.Season).Document("Group Chat").Collection("Group Chat").Document(messageFirebase.ID).Set(new HashMap(data));
                else
                    FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Group Chat").Collection("Group Chat").Document(messageFirebase.ID).Set(new HashMap(data));
                return true;
            }
            catch
            {
                return false;
            }
        }

        bool hasReadMessages;

        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                QuerySnapshot snapshotResult = (QuerySnapshot)task.Result;
                try
                {
                    foreach (DocumentSnapshot document in snapshotResult.Documents)
                    {
                        try
                        {
                            var entity = new MessageFirebase()
                            {
                                ID = document.Id,
                                AuthorID = document.Get("authorID").ToString(),
                                Content = document.Get("content").ToString(),
                                Date = document.Get("date").ToString()
                            };

                            // Dates are stored as zero-padded yyyy.MM.dd.HH:mm:ss strings. A value
                            // that does not match makes ParseExact throw, and the inner catch then
                            // drops that message.
                            DateTime dt = DateTime.ParseExact(entity.Date, "yyyy.MM.dd.HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                            entity.Time = dt.ToString("HH:mm");

                            entity.DayMonth = dt.ToString("dd MMMM");

                            // Every field is fixed-width and zero-padded, so string order matches
                            // time order. Messages later than the last time the chat was opened
                            // are therefore marked new.
                            if (string.Compare(entity.Date, User.lastMessagesOpenedTime) > 0)
                            {
                                entity.IsNew = true;
                            }

                            // If the author is missing from TeamMembers, the indexer throws and
                            // the catch below skips the message.
                            entity.PlayerFirebase = Constants.TeamMembers[entity.AuthorID];

                            list.Add(entity);
                            lastVisible = document;
                        }
                        catch { }

                    }
                }
                catch { }

            }
            else
            {
                // On failure the list is emptied, so the caller gets no partial results.
                list.Clear();
            }
            hasReadMessages = true;
        }

        public async Task<List<MessageFirebase>> ReadMessages(int index)
        {
            hasReadMessages = false;
            // Cleared before the query so that results from an earlier call are not returned
            // again.
            list.Clear();
            try
            {
                if (index == 0)
                {
                    if (Constants.Academy == "")
                        FirebaseFirestore.Instance.Collection(Constants.Season).Document("Group Chat").Collection("Group Chat").OrderBy("date", Query.Direction.Descending).Limit(20).Get().AddOnCompleteListener(this);
                    else
                        FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Group Chat").Collection("Group Chat").OrderBy("date", Query.Direction.Descending).Limit(20).Get().AddOnCompleteListener(this);
                }
                else
                {
                    if (Constants.Academy == "")
                        FirebaseFirestore.Instance.Collection(Constants.Season).Document("Group Chat").Collection("Group Chat").OrderBy("date", Query.Direction.Descending).StartAfter(lastVisible).Limit(20).Get().AddOnCompleteListener(this);
                    else
                        FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Group Chat").Collection("Group Chat").OrderBy("date", Query.Direction.Descending).StartAfter(lastVisible).Limit(20).Get().AddOnCompleteListener(this);
                }

            }
            catch
            {
                hasReadMessages = true;
            }

            // Waits in 100 ms steps for at most 50 checks, about 5 seconds, and returns whatever
            // the listener has added by then.
            for (int i = 0; i < 50; i++)
            {
                await System.Threading.Tasks.Task.Delay(100);
                if (hasReadMessages) break;
            }

            if (index == 0)
            {
                if (list.Count == 0) return list;

                // The first page is reordered by date string into ascending order, oldest first.
                // Later pages keep the query's newest-first order.
                return list.OrderBy(x => x.Date).ToList();
            }
            else return list;
        }
    }
}
