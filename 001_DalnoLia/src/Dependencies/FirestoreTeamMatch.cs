using System;
using Xamarin.Essentials;
using DalnoLia.Models;
using static DalnoLia.Models.Constants;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    /// <summary>
    /// A static facade over the platform IFirestoreTeamMatch service, resolved once through
    /// DependencyService. ReadAllTeamMatches returns no data. Insert, Update and Delete forward a
    /// TeamMatchFirebase and return the platform's bool. UpdatePresence is a separate platform call
    /// from Update, so a presence change goes through its own method.
    /// </summary>
    public class FirestoreTeamMatch
    {

        private static IFirestoreTeamMatch firestore = DependencyService.Get<IFirestoreTeamMatch>();
        public static async Task ReadAllTeamMatches()
        {
            await firestore.ReadAllTeamMatches();
        }



        public static async Task<bool> Insert(TeamMatchFirebase teamMatchFirebase)
        {
           
            return await firestore.Insert(teamMatchFirebase);
        
        }

        public static async Task<bool> Update(TeamMatchFirebase teamMatchFirebase)
        {
            
            return await firestore.Update(teamMatchFirebase);
        
        }
        public static async Task<bool> UpdatePresence(TeamMatchFirebase teamMatchFirebase)
        {

            return await firestore.UpdatePresence(teamMatchFirebase);

        }

        public static async Task<bool> Delete(TeamMatchFirebase teamMatchFirebase)
        {
           
            return await firestore.Delete(teamMatchFirebase);
        
        }

        

    }
}
