/*
 * Stores and reads news posts for the current season in Firestore. When Constants.Academy is set,
 * the path runs under Academy/<academy>/<season>; otherwise it starts at the season collection.
 * Each post is a document in Posts/Posts. Insert, Update and Delete await a single-document write
 * and turn any exception into false. The two read methods start a query with this object as its
 * completion listener, then poll a flag every 100 ms until OnComplete has filled the shared list
 * or about five seconds pass. One read should finish before the next starts, and lastVisible
 * carries the paging cursor between calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Gms.Tasks;
using Android.Gms.Extensions;
using Firebase.Firestore;
using Java.Util;
using DalnoLia.Dependencies;
using DalnoLia.Models;
using Task = System.Threading.Tasks.Task;

[assembly: Xamarin.Forms.Dependency(typeof(DalnoLia.Droid.Dependencies.FirestorePost))]
namespace DalnoLia.Droid.Dependencies
{
    public class FirestorePost : Java.Lang.Object, IFirestorePost, IOnCompleteListener
    {
        /// <summary>
        /// OnComplete fills this buffer and both read methods return it by reference. Each read
        /// clears it first, so a list returned earlier is emptied by the next read on the same
        /// instance.
        /// </summary>
        List<PostFirebase> list = new List<PostFirebase>();
        /// <summary>
        /// Holds the last document parsed by OnComplete and is static, so every instance shares it.
        /// ReadAllPosts with a nonzero index resumes after this document, whichever read set it.
        /// </summary>
        public static DocumentSnapshot lastVisible;
        /// <summary>
        /// Cleared when a read starts. It is set by OnComplete, or right away if the query cannot
        /// be started, and the polling loops stop on it.
        /// </summary>
        bool hasReadPosts;
        /// <summary>
        /// Deletes the post document with postFirebase.ID at the path chosen by Constants.Academy.
        /// Returns true once the awaited delete completes and false if the call throws.
        /// </summary>
        public async Task<bool> Delete(PostFirebase postFirebase)
        {
            try
            {
                if (Constants.Academy == "")
                {
                    await FirebaseFirestore.Instance.Collection(Constants.Season).Document("Posts").Collection("Posts").Document(postFirebase.ID).Delete();
                }
                else
                {
                    await FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Posts").Collection("Posts").Document(postFirebase.ID).Delete();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes a new document under a random GUID, so each call creates a separate post even for
        /// identical content. addedTime is stamped from the local clock in yyyy.MM.dd.HH.mm form,
        /// which OnComplete later compares to mark new posts.
        /// </summary>
        public async Task<bool> Insert(PostFirebase postFirebase)
        {
            try
            {
                Dictionary<string, Java.Lang.Object> postDocument = new Dictionary<string, Java.Lang.Object>
                {
                    { "content",    postFirebase.Content },
                    { "image",      postFirebase.Image },
                    { "title",      postFirebase.Title },
                    { "date",       postFirebase.Date },
                    { "addedTime",  DateTime.Now.ToString("yyyy.MM.dd.HH.mm") }
                };
                if (Constants.Academy == "")
                {
                    await FirebaseFirestore.Instance.Collection(Constants.Season).Document("Posts").Collection("Posts").Document(Guid.NewGuid().ToString()).Set(new HashMap(postDocument));
                }
                else
                {
                    await FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Posts").Collection("Posts").Document(Guid.NewGuid().ToString()).Set(new HashMap(postDocument));
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs when a query started by a read method finishes. On success it turns each document
        /// into a PostFirebase, appends it to list and moves lastVisible forward. A document whose
        /// field reads or conversion throw is skipped without stopping the rest. The flag is raised
        /// even when the query failed, so the waiting read returns with whatever list holds.
        /// </summary>
        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                QuerySnapshot querySnapshot = (QuerySnapshot)task.Result;
                try
                {
                    foreach (var document in querySnapshot.Documents)
                    {
                        try
                        {
                            PostFirebase post = new PostFirebase
                            {
                                ID = document.Id,
                                Date = document.Get("date").ToString(),
                                Content = document.Get("content").ToString(),
                                Image = document.Get("image").ToString(),
                                Title = document.Get("title").ToString(),
                                AddedTime = document.Get("addedTime").ToString()
                            };
                            try
                            {
                                // Date is expected as yyyy.MM.dd. For example, 2021.03.05 becomes
                                // 05, the month name in the current culture, then 2021. An
                                // unparseable date gets the fixed fallback text instead.
                                DateTime dt = System.DateTime.ParseExact(post.Date, "yyyy.MM.dd", System.Globalization.CultureInfo.InvariantCulture);
                                post.DateString = dt.ToString("dd MMMM yyyy");
                            }
                            catch
                            {
                                post.DateString = "Brak daty";
                            }
                            // When both stamps share the zero-padded yyyy.MM.dd.HH.mm form, string
                            // order follows time order. For example, 2021.03.05.14.30 compares
                            // greater than 2021.03.05.09.00, so the post is marked new.
                            if (string.Compare(post.AddedTime, User.lastPostsOpenedTime) > 0)
                            {
                                post.IsNew = true;
                            }
                            list.Add(post);
                            //śledzenie po czym page
                            lastVisible = document;
                        }
                        catch
                        {

                        }
                    }
                }
                catch
                {

                }
            }
            hasReadPosts = true;
        }

        /// <summary>
        /// Loads one page of up to three posts, newest date first. Index 0 starts from the top,
        /// while any other value continues after lastVisible, so only zero versus nonzero matters
        /// and pages must be requested in order. Ordering on the date string gives date order
        /// because yyyy.MM.dd strings sort chronologically.
        /// </summary>
        public async Task<List<PostFirebase>> ReadAllPosts(int index)
        {
            hasReadPosts = false;
            list.Clear();
            try
            {
                if (index == 0)
                {
                    if (Constants.Academy == "")
                    {
                        FirebaseFirestore.Instance.Collection(Constants.Season).Document("Posts").Collection("Posts").OrderBy("date", Query.Direction.Descending).Limit(3).Get().AddOnCompleteListener(this);
                    }
                    else
                    {
                        FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Posts").Collection("Posts").OrderBy("date", Query.Direction.Descending).Limit(3).Get().AddOnCompleteListener(this);
                    }
                }
                else
                {
                    if (Constants.Academy == "")
                    {
                        FirebaseFirestore.Instance.Collection(Constants.Season).Document("Posts").Collection("Posts").OrderBy("date", Query.Direction.Descending).StartAfter(lastVisible).Limit(3).Get().AddOnCompleteListener(this);
                    }
                    else
                    {
                        FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Posts").Collection("Posts").OrderBy("date", Query.Direction.Descending).StartAfter(lastVisible).Limit(3).Get().AddOnCompleteListener(this);
                    }
                }
            }
            catch
            {
                // If building the query throws, the flag is raised at once so the loop below
                // returns without waiting.
                hasReadPosts = true;
            }
            // Polls at most 50 times at 100 ms, about five seconds. If OnComplete has not run by
            // then, the list is returned as it stands, possibly empty.
            for (int i = 0; i < 50; i++)
            {
                await Task.Delay(100);
                if (hasReadPosts)
                    break;
            }
            return list;
        }

        /// <summary>
        /// Uses the same wait-and-return pattern as ReadAllPosts, but reads from the top with a
        /// limit of four. It shares OnComplete, so it also moves lastVisible to the last post it
        /// parsed.
        /// </summary>
        public async Task<List<PostFirebase>> ReadTheLatestPosts()
        {
            hasReadPosts = false;
            list.Clear();
            try
            {
                if (Constants.Academy == "")
                {
                    FirebaseFirestore.Instance.Collection(Constants.Season).Document("Posts").Collection("Posts").OrderBy("date", Query.Direction.Descending).Limit(4L).Get().AddOnCompleteListener(this);
                }
                else
                {
                    FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Posts").Collection("Posts").OrderBy("date", Query.Direction.Descending).Limit(4L).Get().AddOnCompleteListener(this);
                }
            }
            catch
            {
                hasReadPosts = true;
            }
            for (int i = 0; i < 50; i++)
            {
                await Task.Delay(100);
                if (hasReadPosts)
                    break;
            }
            return list;
        }

        /// <summary>
        /// Updates the five fields of the existing document with postFirebase.ID. It writes back
        /// the caller's AddedTime rather than restamping it, so an edit keeps the new marker as it
        /// was when the read value is passed back. If the document no longer exists, the Firestore
        /// update fails, lands in the catch and returns false.
        /// </summary>
        public async Task<bool> Update(PostFirebase postFirebase)
        {
            try
            {
                Dictionary<string, Java.Lang.Object> postDocument = new Dictionary<string, Java.Lang.Object>
                {
                    { "content",   postFirebase.Content },
                    { "image" ,    postFirebase.Image },
                    { "title" ,    postFirebase.Title },
                    { "date" ,     postFirebase.Date },
                    { "addedTime", postFirebase.AddedTime  }
                };
                if (Constants.Academy == "")
                {
                    await FirebaseFirestore.Instance.Collection(Constants.Season).Document("Posts").Collection("Posts").Document(postFirebase.ID).Update(postDocument);
                }
                else
                {
                    await FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Posts").Collection("Posts").Document(postFirebase.ID).Update(postDocument);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
