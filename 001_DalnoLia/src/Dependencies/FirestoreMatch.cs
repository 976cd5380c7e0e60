/*
 * A static facade over the platform IFirestoreMatch service, resolved once through
 * DependencyService. It reads matches for one matchday and inserts, updates or deletes a
 * MatchFirebase, returning each platform result unchanged.
 */
using System;
using Xamarin.Essentials;
using DalnoLia.Models;
using static DalnoLia.Models.Constants;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    public class FirestoreMatch
    {
        private static IFirestoreMatch firestore = DependencyService.Get<IFirestoreMatch>();
        /// <summary>
        /// When no matchday is given, the literal "1. Kolejka" is used.
        /// </summary>
        public static async Task Read(string matchday ="1. Kolejka")
        {
            await firestore.Read(matchday);
        }
  


        public static async Task<bool> Insert(MatchFirebase matchFirebase)
        {
            
            return await firestore.Insert(matchFirebase);
        
        }

        public static async Task<bool> Update(MatchFirebase matchFirebase)
        {
            
            return await firestore.Update(matchFirebase);
        }

        public static async Task<bool> Delete(MatchFirebase matchFirebase)
        {
            
            return await firestore.Delete(matchFirebase);

        }
    }
}
