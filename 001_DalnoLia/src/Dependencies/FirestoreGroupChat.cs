/*
 * A static facade over the platform IFirestoreGroupChats service, resolved once through
 * DependencyService. It reads group messages and inserts one message, forwarding the platform
 * results.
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
    public class FirestoreGroupChat
    {

        private static IFirestoreGroupChats firestore = DependencyService.Get<IFirestoreGroupChats>();
        /// <summary>
        /// index defaults to 0 and is forwarded unchanged.
        /// </summary>
        public static async Task<List<MessageFirebase>> ReadMessages(int index = 0)
        {

            return await firestore.ReadMessages(index);
            
        }

        


      

        public static async Task<bool> Insert(MessageFirebase messageFirebase)
        {
         
            return await firestore.Insert(messageFirebase);
        
        }

    }
}
