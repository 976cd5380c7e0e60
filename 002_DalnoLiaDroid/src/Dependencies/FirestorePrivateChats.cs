/*
 * Stores and reads one-to-one chats in Firestore for the Android side, registered with the
 * Xamarin.Forms dependency service. Insert writes a message into a chat's Messages subcollection.
 * It also rewrites the chat document with a last-message summary and the two participant IDs.
 * ReadLastMessages and ReadMessages each start a query with this object as listener and poll a
 * flag that OnComplete sets. The static readingLastMessages flag tells OnComplete which kind of
 * result to build, and the static lastVisible cursor links successive pages of ReadMessages.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Gms.Tasks;
using Firebase.Firestore;
using Java.Util;
using Xamarin.Forms;
using DalnoLia.Dependencies;
using DalnoLia.Models;
using System;
using Java.Lang;
using Android.Gms.Extensions;
using DalnoLia.Droid.Dependencies;
using System.Linq;
using System.Globalization;

[assembly: Xamarin.Forms.Dependency(typeof(DalnoLia.Droid.Dependencies.FirestorePrivateChats))]
namespace DalnoLia.Droid.Dependencies
{
    public class FirestorePrivateChats : Java.Lang.Object, IFirestorePrivateChats, IOnCompleteListener
    {
        /// <summary>
        /// Last document handled in the latest page of messages. Pages are fetched newest first, so
        /// it is the oldest message loaded so far, and a nonzero index in ReadMessages starts after
        /// it. It is static, so all instances share it.
        /// </summary>
        public static DocumentSnapshot lastVisible;
        /// <summary>
        /// Filled by OnComplete for message pages and returned by ReadMessages, which clears it at
        /// the start of each call.
        /// </summary>
        private List<MessageFirebase> listOfMessages = new List<MessageFirebase>();
        /// <summary>
        /// Collects summaries from both queries of ReadLastMessages before they are sorted.
        /// </summary>
        private List<LastMessageFirebase> listOfLastMessages = new List<LastMessageFirebase>();
        bool hasReadLastMessages, hasReadMessages;
        /// <summary>
        /// Decides the path OnComplete takes: true builds last-message summaries, false builds
        /// messages. It is static, so all instances share it.
        /// </summary>
        public static bool readingLastMessages;
        /// <summary>
        /// Names the chat-document field that holds the other participant. ReadLastMessages sets it
        /// before each of its queries.
        /// </summary>
        string otherPlayerField = "";

        /// <summary>
        /// The chat id is split in half into player1 and player2, so it is read as the two
        /// participant IDs joined together. Both Set calls are issued without awaiting their
        /// results.
        /// </summary>
        public async Task<bool> Insert(string id, MessageFirebase messageFirebase)
        {
            var messageDocument = new Dictionary<string, Java.Lang.Object>();
            messageDocument.Add("authorID", messageFirebase.AuthorID);
            messageDocument.Add("content", messageFirebase.Content);
            messageDocument.Add("date", messageFirebase.Date);
            try
            {
                if (Constants.Academy == "")
                {
                    FirebaseFirestore.Instance.Collection(Constants.Season).Document("Private Chats").Collection("Private Chats").Document(id).Collection("Messages").Document(messageFirebase.ID).Set(new HashMap(messageDocument));
                }
                else
                {
                    FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Private Chats").Collection("Private Chats").Document(id).Collection("Messages").Document(messageFirebase.ID).Set(new HashMap(messageDocument));
                }


                var chatDocument = new Dictionary<string, Java.Lang.Object>();
                // The author ID follows a '§' separator so that OnComplete can tell whether the
                // current user wrote the last message. For example, Hi by author A7 is stored as
                // Hi§A7.
                chatDocument.Add("lastMessageContent", messageFirebase.Content + '§' + messageFirebase.AuthorID);
                chatDocument.Add("lastMessageDate", messageFirebase.Date);
                // Splits the id at Length / 2. For abcdef, player1 is abc and player2 is def. For
                // an odd length such as abcdefg, player1 is abc and player2 is defg.
                chatDocument.Add("player1", id.Substring(0, id.Length / 2));
                chatDocument.Add("player2", id.Substring(id.Length / 2));

                if (Constants.Academy == "")
                {
                    // Set replaces the whole chat document, so the summary and both player fields
                    // are rewritten on every message.
                    FirebaseFirestore.Instance.Collection(Constants.Season).Document("Private Chats").Collection("Private Chats").Document(id).Set(new HashMap(chatDocument));
                }
                else
                {
                    FirebaseFirestore.Instance.Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Private Chats").Collection("Private Chats").Document(id).Set(new HashMap(chatDocument));
                }

                return true;
            }
            catch { return false; }

        }
        /// <summary>
        /// Serves both readers through one callback, so the static flag, not the query, decides how
        /// documents are parsed. The matching done flag is set even when the task fails.
        /// </summary>
        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            try
            {
                if (task.IsSuccessful)
                {
                    // Documents found
                    QuerySnapshot documents = (QuerySnapshot)task.Result;
                    try
                    {
                        foreach (var document in documents.Documents)
                        {
                            // Summary path: a missing field, a lookup that throws or a missing '§'
                            // (IndexOf gives -1, so Substring throws) drops only that chat.
                            if (readingLastMessages)
                            {
                                try
                                {
                                    LastMessageFirebase lastMessageFirebase = new LastMessageFirebase() { Content = document.Get("lastMessageContent").ToString(), Date = document.Get("lastMessageDate").ToString() };
                                    // otherPlayerField names the other participant's field: it is
                                    // player2 when the current user matched player1, and player1
                                    // when the user matched player2.
                                    var playerID = document.Get(otherPlayerField).ToString();
                                    lastMessageFirebase.PlayerFirebase = Constants.TeamMembers[playerID];
                                    // Splits at the first '§', so Hi§A7 gives content Hi and id
                                    // A7. If id equals User.ID the text gets a fixed prefix;
                                    // otherwise it gets the other player's Name1 and a colon.
                                    var content = lastMessageFirebase.Content.Substring(0, lastMessageFirebase.Content.IndexOf('§'));
                                    var id = lastMessageFirebase.Content.Substring(lastMessageFirebase.Content.IndexOf('§') + 1);
                                    if (id == User.ID)
                                        lastMessageFirebase.Content = "Ty: " + content;
                                    else
                                        lastMessageFirebase.Content = lastMessageFirebase.PlayerFirebase.Name1 + ": " + content;
                                    listOfLastMessages.Add(lastMessageFirebase);
                                }
                                catch { }
                                continue;
                            }

                            // Message path: a throw here, from a missing field, an unparsable date
                            // or a failed author lookup, is caught outside the loop. The rest of
                            // the page is then dropped, while documents already added stay in the
                            // list.
                            MessageFirebase messageFirebase = new MessageFirebase() { ID = document.Id, AuthorID = document.Get("authorID").ToString(), Content = document.Get("content").ToString(), Date = document.Get("date").ToString() };
                            // The date is stored as text in the fixed yyyy.MM.dd.HH:mm:ss form.
                            // DayMonth takes its month name from the current culture.
                            var date = DateTime.ParseExact(messageFirebase.Date, "yyyy.MM.dd.HH:mm:ss", CultureInfo.InvariantCulture);
                            messageFirebase.Time = date.ToString("HH:mm");
                            messageFirebase.DayMonth = date.ToString("dd MMMM");
                            messageFirebase.PlayerFirebase = Constants.TeamMembers[messageFirebase.AuthorID];
                            listOfMessages.Add(messageFirebase);
                            // Updated for each document, so after the loop it points to the last
                            // document of the page.
                            lastVisible = document;
                        }
                    }
                    catch { }
                }
            }
            catch { }
            if (!readingLastMessages)
                hasReadMessages = true;
            else
                hasReadLastMessages = true;
        }
        /// <summary>
        /// A user can be stored as player1 or as player2, so two queries run one after the other,
        /// each waiting up to 5 seconds (50 × 100 ms). otherPlayerField is switched before each
        /// query so that OnComplete reads the participant who is not the user. Both queries add to
        /// the same list.
        /// </summary>
        public async Task<List<LastMessageFirebase>> ReadLastMessages()
        {
            // The flags and the list are reset before the first query starts, because its callback
            // may arrive at once.
            hasReadLastMessages = false;
            readingLastMessages = true;
            listOfLastMessages.Clear();
            otherPlayerField = "player2";
            try
            {
                if (Constants.Academy == "")
                {
                    FirebaseFirestore.Instance
                    .Collection(Constants.Season).Document("Private Chats").Collection("Private Chats")
                    .WhereEqualTo("player1", User.ID)
                    .Get().AddOnCompleteListener(this);
                }
                else
                {
                    FirebaseFirestore.Instance
                    .Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Private Chats").Collection("Private Chats")
                    .WhereEqualTo("player1", User.ID)
                    .Get().AddOnCompleteListener(this);
                }
            }
            catch { hasReadLastMessages = true; }
            for (int i = 0; i < 50; i++)
            {
                await System.Threading.Tasks.Task.Delay(100);
                if (hasReadLastMessages)
                    break;
            }
            // Resetting the flag lets the same kind of wait serve the second query.
            hasReadLastMessages = false;
            otherPlayerField = "player1";
            try
            {
                if (Constants.Academy == "")
                {
                    FirebaseFirestore.Instance
                     .Collection(Constants.Season).Document("Private Chats").Collection("Private Chats")
                     .WhereEqualTo("player2", User.ID)
                     .Get().AddOnCompleteListener(this);
                }
                else
                {
                    FirebaseFirestore.Instance
                     .Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Private Chats").Collection("Private Chats")
                     .WhereEqualTo("player2", User.ID)
                     .Get().AddOnCompleteListener(this);
                }

            }
            catch { hasReadLastMessages = true; }
            for (int i = 0; i < 50; i++)
            {
                await System.Threading.Tasks.Task.Delay(100);
                if (hasReadLastMessages)
                    break;
            }
            // Cleared so that a later OnComplete treats its documents as messages.
            readingLastMessages = false;
            if (listOfLastMessages.Count == 0)
                return listOfLastMessages;
            else return listOfLastMessages.OrderByDescending(x => x.Date).ToList();

        }
        /// <summary>
        /// Index 0 fetches the 20 newest messages. Any other index fetches the next 20 older ones
        /// after lastVisible, which only an earlier completed page sets. The first page is returned
        /// oldest first; later pages are returned newest first, as fetched.
        /// </summary>
        public async Task<List<MessageFirebase>> ReadMessages(string id, int index)
        {
            hasReadMessages = false;
            readingLastMessages = false;
            listOfMessages.Clear();
            try
            {
                // This unbraced if owns the inner Academy if/else, and the outer else below pairs
                // with it.
                if (index == 0)
                    if (Constants.Academy == "")
                    {

                        FirebaseFirestore.Instance
                       .Collection(Constants.Season).Document("Private Chats").Collection("Private Chats").Document(id).Collection("Messages").OrderBy("date", Query.Direction.Descending).Limit(20)
                       .Get().AddOnCompleteListener(this);
                    }
                    else
                    {
                        FirebaseFirestore.Instance
                  .Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Private Chats").Collection("Private Chats").Document(id).Collection("Messages").OrderBy("date", Query.Direction.Descending).Limit(20)
                  .Get().AddOnCompleteListener(this);
                    }
                else
                {
                    if (Constants.Academy == "")
                    {
                        FirebaseFirestore.Instance
                                           .Collection(Constants.Season).Document("Private Chats").Collection("Private Chats").Document(id).Collection("Messages").OrderBy("date", Query.Direction.Descending).StartAfter(lastVisible).Limit(20)
                                           .Get().AddOnCompleteListener(this);
                    }
                    else
                    {
                        FirebaseFirestore.Instance
                                          .Collection("Academy").Document(Constants.Academy).Collection(Constants.Season).Document("Private Chats").Collection("Private Chats").Document(id).Collection("Messages").OrderBy("date", Query.Direction.Descending).StartAfter(lastVisible).Limit(20)
                                          .Get().AddOnCompleteListener(this);
                    }
                }
            }

            catch { hasReadMessages = true; }

            for (int i = 0; i < 50; i++)
            {
                await System.Threading.Tasks.Task.Delay(100);
                if (hasReadMessages)
                    break;
            }
            // Only the first page is re-sorted ascending by the date text. An empty list is
            // returned without sorting.
            if (index == 0)
            {
                if (listOfMessages.Count == 0)
                    return listOfMessages;
                else return listOfMessages.OrderBy(x => x.Date).ToList();
            }
            else return listOfMessages;

        }
    }
}
