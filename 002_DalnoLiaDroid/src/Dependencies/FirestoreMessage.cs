/*
 * Writes and reads chat-style messages kept in Firestore under a match, a training or a post, on
 * Android through the Xamarin.Forms dependency service. Insert and ReadMessages pick the same
 * collection path from the kind string and from whether Constants.Academy is empty. A non-empty
 * Academy nests the whole tree under an Academy document. ReadMessages starts a query with this
 * object as the completion listener, then polls the hasReadMessages flag that OnComplete sets
 * after filling the list. The list and the flag belong to the instance, so two reads on one
 * instance share them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Gms.Tasks;
using Firebase.Firestore;
using Java.Util;
using Xamarin.Forms;
using DalnoLia.Dependencies;
using DalnoLia.Models;

[assembly: Xamarin.Forms.Dependency(typeof(DalnoLia.Droid.Dependencies.FirestoreMessage))]
namespace DalnoLia.Droid.Dependencies
{
    /// <summary>
    /// Derives from Java.Lang.Object so that the instance itself can be handed to
    /// AddOnCompleteListener as the Java listener.
    /// </summary>
    public class FirestoreMessage : Java.Lang.Object, IFirestoreMessage, IOnCompleteListener
    {
        /// <summary>
        /// Filled by OnComplete and returned by ReadMessages as this same object. The next read
        /// clears it, so a list returned earlier is emptied too.
        /// </summary>
        private List<MessageFirebase> list = new List<MessageFirebase>();
        /// <summary>
        /// Set true by OnComplete, or by ReadMessages when starting the query throws. ReadMessages
        /// polls it to learn that the callback has run.
        /// </summary>
        bool hasReadMessages;
        /// <summary>
        /// The kind string selects the path: Preparations goes to a match's Messages, Comments to a
        /// match's Comments, Training to a training's Comments, and Post to a post's Comments. Any
        /// other value returns false without writing. The document key is messageFirebase.ID, so
        /// reusing an ID overwrites that message.
        /// </summary>
        public async Task<bool> Insert(string training_preparations_comments, string trainingMatchId, MessageFirebase messageFirebase)
        {

            // OnComplete reads back the field names authorID, content and date, and ReadMessages
            // orders by date.
            var messageDocument = new Dictionary<string, Java.Lang.Object>();
            messageDocument.Add("authorID", messageFirebase.AuthorID);
            messageDocument.Add("content", messageFirebase.Content);
            messageDocument.Add("date", messageFirebase.Date);

            try
            {
                // With an empty Academy the season collection sits at the root. Otherwise the same
                // tree sits under Academy/{Academy}.
                if (Constants.Academy == "")
                {

                    if (training_preparations_comments == "Preparations")
                        FirebaseFirestore.Instance.Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Matches").Document(trainingMatchId).Collection("Messages").Document(messageFirebase.ID).Set(new HashMap(messageDocument));

                    else if (training_preparations_comments == "Comments")
                        FirebaseFirestore.Instance.Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Matches").Document(trainingMatchId).Collection("Comments").Document(messageFirebase.ID).Set(new HashMap(messageDocument));

                    else if (training_preparations_comments == "Training")
                        FirebaseFirestore.Instance.Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Trainings").Document(trainingMatchId).Collection("Comments").Document(messageFirebase.ID).Set(new HashMap(messageDocument));

                    else if (training_preparations_comments == "Post")
                        FirebaseFirestore.Instance.Collection(Constants.Season).Document("Posts").Collection("Posts").Document(trainingMatchId).Collection("Comments").Document(messageFirebase.ID).Set(new HashMap(messageDocument));

                    else
                        return false;
                }
                else
                {
                    if (training_preparations_comments == "Preparations")
                        FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Matches").Document(trainingMatchId).Collection("Messages").Document(messageFirebase.ID).Set(new HashMap(messageDocument));

                    else if (training_preparations_comments == "Comments")
                        FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Matches").Document(trainingMatchId).Collection("Comments").Document(messageFirebase.ID).Set(new HashMap(messageDocument));

                    else if (training_preparations_comments == "Training")
                        FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Trainings").Document(trainingMatchId).Collection("Comments").Document(messageFirebase.ID).Set(new HashMap(messageDocument));

                    else if (training_preparations_comments == "Post")
                        FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Posts").Collection("Posts").Document(trainingMatchId).Collection("Comments").Document(messageFirebase.ID).Set(new HashMap(messageDocument));

                    else
                        return false;
                }


                // True means the Set call was issued without throwing; the write's own result is
                // not awaited.
                return true;
            }
            catch { return false; }

        }
        /// <summary>
        /// Runs when the query started by ReadMessages completes, and turns each document into a
        /// MessageFirebase in query order, ascending by date. If a document lacks one of the three
        /// fields, Get returns null and ToString throws. The inner catch then skips only that
        /// document.
        /// </summary>
        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            // On failure the list is cleared, so ReadMessages returns an empty list rather than
            // partial results.
            if (task.IsSuccessful)
            {
                // Documents found
                QuerySnapshot documents = (QuerySnapshot)task.Result; try
                {
                    foreach (var document in documents.Documents)
                    {
                        try
                        {

                            MessageFirebase messageFirebase = new MessageFirebase() { ID = document.Id, AuthorID = document.Get("authorID").ToString(), Content = document.Get("content").ToString(), Date = document.Get("date").ToString() };
                            list.Add(messageFirebase);
                        }
                        catch { }
                    }
                }
                catch { }
            }
            else
            {
                // Error
                list.Clear();
            }

            // Set on both outcomes, so the polling loop in ReadMessages stops early instead of
            // waiting out its full time.
            hasReadMessages = true;
        }

        /// <summary>
        /// Resets the shared state, then issues a query over the same path that Insert writes,
        /// ordered ascending by date, and waits for it. Unlike Insert, an unknown kind string
        /// simply starts no query. The method then waits the full timeout and returns an empty
        /// list.
        /// </summary>
        public async Task<List<MessageFirebase>> ReadMessages(string training_preparations_comments, string trainingMatchId)
        {
            // Clearing the list and resetting the flag must come before the query starts, because
            // OnComplete may fill the list and set the flag before the polling begins.
            list.Clear();
            hasReadMessages = false;
            try
            {
                if (Constants.Academy == "")
                {
                    if (training_preparations_comments == "Preparations")
                        FirebaseFirestore.Instance
                                        .Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Matches").Document(trainingMatchId).Collection("Messages").OrderBy("date", Query.Direction.Ascending)
                                        .Get().AddOnCompleteListener(this);

                    else if (training_preparations_comments == "Comments")
                        FirebaseFirestore.Instance
                                        .Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Matches").Document(trainingMatchId).Collection("Comments").OrderBy("date", Query.Direction.Ascending)
                                        .Get().AddOnCompleteListener(this);

                    else if (training_preparations_comments == "Training")
                        FirebaseFirestore.Instance
                                        .Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Trainings").Document(trainingMatchId).Collection("Comments").OrderBy("date", Query.Direction.Ascending)
                                        .Get().AddOnCompleteListener(this);

                    else if (training_preparations_comments == "Post")
                        FirebaseFirestore.Instance
                                        .Collection(Constants.Season).Document("Posts").Collection("Posts").Document(trainingMatchId).Collection("Comments").OrderBy("date", Query.Direction.Ascending)
                                        .Get().AddOnCompleteListener(this);
                }
                else
                {
                    if (training_preparations_comments == "Preparations")
                        FirebaseFirestore.Instance
                                        .Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Matches").Document(trainingMatchId).Collection("Messages").OrderBy("date", Query.Direction.Ascending)
                                        .Get().AddOnCompleteListener(this);

                    else if (training_preparations_comments == "Comments")
                        FirebaseFirestore.Instance
                                        .Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Matches").Document(trainingMatchId).Collection("Comments").OrderBy("date", Query.Direction.Ascending)
                                        .Get().AddOnCompleteListener(this);

                    else if (training_preparations_comments == "Training")
                        FirebaseFirestore.Instance
                                        .Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Maratończyk Brzeźno").Collection("Trainings").Document(trainingMatchId).Collection("Comments").OrderBy("date", Query.Direction.Ascending)
                                        .Get().AddOnCompleteListener(this);

                    else if (training_preparations_comments == "Post")
                        FirebaseFirestore.Instance
                                        .Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Posts").Collection("Posts").Document(trainingMatchId).Collection("Comments").OrderBy("date", Query.Direction.Ascending)
                                        .Get().AddOnCompleteListener(this);
                }
            }

            catch { hasReadMessages = true; }


            // Polls every 100 ms for at most 50 rounds, about 5 seconds. If the callback has not
            // run by then, the list is returned as it stands, possibly empty.
            for (int i = 0; i < 50; i++)
            {
                await System.Threading.Tasks.Task.Delay(100);
                if (hasReadMessages)
                    break;
            }
            return list;
        }
    }
}
