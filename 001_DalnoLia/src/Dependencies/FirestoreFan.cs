/*
 * A static facade over the platform IFirestoreFan service, resolved once through
 * DependencyService. It reads one fan by id and inserts or updates a FanFirebase, returning the
 * platform results unchanged.
 */
using System;
using Xamarin.Essentials;
using DalnoLia.Models;
using static DalnoLia.Models.Constants;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    public class FirestoreFan
    {
        private static IFirestoreFan firestore = DependencyService.Get<IFirestoreFan>();


        public async static Task<FanFirebase> ReadTheFan (string id)
        {

            return await firestore.ReadTheFan(id);
        }


        public static async Task<bool> Insert(FanFirebase fanFirebase)
        {
            
            return await firestore.Insert(fanFirebase);
        
        }

        public static async Task<bool> Update(FanFirebase fanFirebase)
        {
            
            return await firestore.Update(fanFirebase);
        }



    }
}
