/*
 * Stores activity posts for the current season in Firestore and pages through them. The posts sit
 * under a season collection at the root when Constants.Academy is empty, and under that academy's
 * document otherwise. Insert writes one post. ReadActivities starts a date-descending query for
 * ten posts. OnComplete, as the listener, turns each document into an ActivityFirebase, filters it
 * by tag and appends it to the shared list, then raises hasReadActivities, which ReadActivities
 * polls. The static lastVisible cursor links each page to the next, so index 0 has to be read
 * before any later page.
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

[assembly: Dependency(typeof(DalnoLia.Droid.Dependencies.FirestoreActivity))]
namespace DalnoLia.Droid.Dependencies
{
    public class FirestoreActivity : Java.Lang.Object, IFirestoreActivity, IOnCompleteListener
    {
        public async Task<bool> Insert(ActivityFirebase activityFirebase)
        {
            try
            {
                // Date is expected as "yyyy.MM.dd.HH.mm", the shape OnComplete parses. A post in
                // any other shape is still written but is dropped when read.
                var activityDocument = new Dictionary<string, Java.Lang.Object>
                {
                    { "date", activityFirebase.Date },
                    { "title", activityFirebase.Title },
                    { "content", activityFirebase.Content },
                    { "authorID", activityFirebase.AuthorID },
                    { "tag",activityFirebase.Tag },
                };
                // Each activity gets a random GUID document ID, so repeated inserts never overwrite
                // each other.
                if (Constants.Academy == "")
                    FirebaseFirestore.Instance.Collection(Constants.Season).Document("Activities").Collection("Activities")
                        .Document(Guid.NewGuid().ToString()).Set(new HashMap(activityDocument));
                else
                    FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Activities").Collection("Activities")
                        .Document(Guid.NewGuid().ToString()).Set(new HashMap(activityDocument));
                // Set is not awaited, so true means only that starting the write threw nothing.
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        bool hasReadActivities = false;
        /// <summary>
        /// Advanced past every post read, kept or not, so the next page follows this one also
        /// when a tag filter kept none of its posts.
        /// </summary>
        public static DocumentSnapshot lastVisible;
        /// <summary>
        /// Set by ReadActivities so that the callback can apply the caller's filter.
        /// </summary>
        public string tag;
        public bool lastAcitvity;
        List<ActivityFirebase> list = new List<ActivityFirebase>();

        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                QuerySnapshot documents = (QuerySnapshot)task.Result;
                try
                {
                    foreach (DocumentSnapshot document in documents.Documents)
                    {
                        lastVisible = document;
                        try
                        {
                            // Get returns null for a missing field, so ToString throws and the
                            // outer catch skips the post.
                            ActivityFirebase activity = new ActivityFirebase
                            {
                                Date = document.Get("date").ToString(),
                                Title = document.Get("title").ToString(),
                                Content = document.Get("content").ToString(),
                                AuthorID = document.Get("authorID").ToString(),
                                Tag = document.Get("tag").ToString()
                            };
                            try
                            {
                                var datetime = DateTime.ParseExact(activity.Date, "yyyy.MM.dd.HH.mm", System.Globalization.CultureInfo.InvariantCulture);
                                activity.DateString = datetime.ToString("dd.MM.yyyy, HH:mm");
                                // The indexer throws for an author who is not in
                                // Constants.TeamMembers, which also drops the post.
                                activity.PlayerFirebase = Constants.TeamMembers[activity.AuthorID];

                                // Zero-padded, year-first strings sort in time order. This marks
                                // posts newer than User.lastActivitiesOpenedTime as long as that
                                // value uses the same format.
                                if (string.Compare(activity.Date, User.lastActivitiesOpenedTime) > 0)
                                    activity.IsNew = true;

                                // This is a substring match: with tag "ab", a post tagged "xabx"
                                // is kept. Because filtering happens after the limit of ten, a
                                // page can hold fewer than ten posts, or none.
                                if (tag != "")
                                {
                                    if (activity.Tag.Contains(tag))
                                    {
                                        list.Add(activity);
                                    }
                                }
                                else
                                {
                                    list.Add(activity);
                                }
                            }
                            catch { }
                        }
                        catch { }
                    }
                }
                catch { }
            }
            hasReadActivities = true;
        }
        
        /// <summary>
        /// The returned list is the instance field, and the next call clears and refills it, so a
        /// caller that keeps a page across calls needs its own copy. Calls must not overlap,
        /// because they share the list, the flag and the tag.
        /// </summary>
        public async Task<List<ActivityFirebase>> ReadActivities(int index, string tag)
        {
            list.Clear();
            hasReadActivities = false;
            this.tag = tag;
            try
            {
                // Index 0 starts from the newest post. Any other value only means "continue after
                // lastVisible" and is never used as an offset.
                if (index == 0)
                {
                    if(Constants.Academy == "")
                        FirebaseFirestore.Instance.Collection(Constants.Season).Document("Activities").Collection("Activities").OrderBy("date", Query.Direction.Descending).Limit(10).Get().AddOnCompleteListener(this);
                    else
                        FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Activities").Collection("Activities").OrderBy("date", Query.Direction.Descending).Limit(10).Get().AddOnCompleteListener(this);
                }
                else
                {
                    if (Constants.Academy == "")
                        FirebaseFirestore.Instance.Collection(Constants.Season).Document("Activities").Collection("Activities").OrderBy("date", Query.Direction.Descending).StartAfter(lastVisible).Limit(10).Get().AddOnCompleteListener(this);
                    else
                        FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Activities").Collection("Activities").OrderBy("date", Query.Direction.Descending).StartAfter(lastVisible).Limit(10).Get().AddOnCompleteListener(this);
                }
            }
            catch { hasReadActivities = true; }

            // If starting the query threw, the flag is already set and the loop ends after one 100
            // ms wait. Otherwise it waits up to about 5 s and returns whatever the callback has
            // added by then.
            for (int i = 0; i < 50; i++)
            {
                await System.Threading.Tasks.Task.Delay(100);
                if (hasReadActivities) break;
            }
            return list;
        }
    }
}
