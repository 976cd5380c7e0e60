/*
 * A static facade over the platform IFirestoreNotifications service. Read returns nothing, and
 * Update takes no arguments and returns the platform's bool.
 */
using System;
using Xamarin.Essentials;
using DalnoLia.Models;
using static DalnoLia.Models.Constants;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    public class FirestoreNotifications
    {

        private static IFirestoreNotifications firestore = DependencyService.Get<IFirestoreNotifications>();
        public static async Task Read()
        {
            await firestore.Read();
        }

        public static async Task<bool> Update()
        {

            return await firestore.Update();
        }

    }
}
