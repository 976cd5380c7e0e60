/*
 * A static facade over the platform IFirestorePrivateChats service. Before delegating, it turns
 * the two participant IDs into a single conversation key, so messages between the same two users
 * share one key whichever side reads or writes.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using DalnoLia.Models;
using static DalnoLia.Models.Constants;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    public class FirestorePrivateChats
    {
        /// <summary>
        /// For example, ("b","a") and ("a","b") both give "ba", because the ID that compares
        /// greater goes first. NewMessageConverter builds its read-state key the same way.
        /// </summary>
        static string ConversationID(string id1, string id2)
        {
            if (string.Compare(id1,id2)>0)
            {
                return id1 + id2;
            }

            return id2 + id1;
        }
        private static IFirestorePrivateChats firestore = DependencyService.Get<IFirestorePrivateChats>();
        public static async Task<List<MessageFirebase>> ReadMessages(string id1, string id2, int index = 0)
        {
            return await firestore.ReadMessages(ConversationID(id1,id2), index);
            
        }

        public static async Task<List<LastMessageFirebase>> ReadLastMessages()
        {
            return await firestore.ReadLastMessages();

        }




        public static async Task<bool> Insert(string id1, string id2, MessageFirebase messageFirebase)
        {

            return await firestore.Insert(ConversationID(id1, id2), messageFirebase);

        }

    }
}
