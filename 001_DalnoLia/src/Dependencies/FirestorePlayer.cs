/*
 * A static facade over the platform IFirestorePlayer service, resolved once through
 * DependencyService. ReadAllPlayers returns no data, so loaded players are handled by the platform
 * implementation. Insert, Update and Delete forward a PlayerFirebase and return the platform's
 * bool.
 */
using System;
using Xamarin.Essentials;
using DalnoLia.Models;
using static DalnoLia.Models.Constants;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    public class FirestorePlayer
    {

        private static IFirestorePlayer firestore = DependencyService.Get<IFirestorePlayer>();
        public static async Task ReadAllPlayers()
        {
            await firestore.ReadAllPlayers();
        }

        


        public static async Task<bool> Insert(PlayerFirebase playerFirebase)
        {
            
            return await firestore.Insert(playerFirebase);
        
        }

        public static async Task<bool> Update(PlayerFirebase playerFirebase)
        {

            return await firestore.Update(playerFirebase);
        
        }

        public static async Task<bool> Delete(PlayerFirebase playerFirebase)
        {
          return await firestore.Delete(playerFirebase);
        }

    }
}
