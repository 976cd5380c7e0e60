/*
 * A static facade over the platform IFirestoreActivity service, resolved once through
 * DependencyService. Each method passes its arguments straight through and returns the platform
 * result.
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
    public class FirestoreActivity
    {

        private static IFirestoreActivity firestore = DependencyService.Get<IFirestoreActivity>();
        /// <summary>
        /// index defaults to 0 and tag to an empty string. Both are forwarded without checks.
        /// </summary>
        public static async Task<List<ActivityFirebase>> ReadActivities(int index = 0, string tag = "")
        {

            return await firestore.ReadActivities(index, tag);
        }

       
       

        public static async Task<bool> Insert(ActivityFirebase activityFirebase)
        {
            
            return await firestore.Insert(activityFirebase);


        }

    }
}
