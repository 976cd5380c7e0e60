/*
 * A static facade over the platform IFirestoreMessage service, resolved once through
 * DependencyService. It reads and inserts messages addressed by a pair of strings.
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
    public class FirestoreMessage
    {

        private static IFirestoreMessage firestore = DependencyService.Get<IFirestoreMessage>();

        /// <summary>
        /// Both strings are forwarded unchanged. Insert takes the same pair, so reads and writes
        /// for one thread must use identical values.
        /// </summary>
        public static async Task<List<MessageFirebase>> ReadMessages(string training_preparations_comments, string trainingMatchId)
        {

            return await firestore.ReadMessages(training_preparations_comments, trainingMatchId);
        }

        public static async Task<bool> Insert(string training_preparations_comments, string trainingMatchId, MessageFirebase messageFirebase)
        {
          
            return await firestore.Insert(training_preparations_comments, trainingMatchId, messageFirebase);


        }

    }
}
