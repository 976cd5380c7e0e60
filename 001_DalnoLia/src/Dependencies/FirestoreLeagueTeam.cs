/*
 * A static facade over the platform IFirestoreLeagueTeam service. It inserts a team from a logo
 * and a name.
 */
using System;
using Xamarin.Essentials;
using DalnoLia.Models;
using static DalnoLia.Models.Constants;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    public class FirestoreLeagueTeam
    {

        private static IFirestoreLeagueTeam firestore = DependencyService.Get<IFirestoreLeagueTeam>();
        public static async Task<bool> Insert(string logo, string name)
        {
            return await firestore.Insert(logo, name);
        }

        /// <summary>
        /// Returns no data; what Read loads is handled by the platform implementation.
        /// </summary>
        public static async Task Read()
        {
            await firestore.Read();
        }

    }
}
