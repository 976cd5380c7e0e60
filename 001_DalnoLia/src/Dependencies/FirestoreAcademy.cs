/*
 * A static facade over the platform IFirestoreAcademy service, resolved once through
 * DependencyService. Each method awaits the platform call and returns its result unchanged. Insert
 * and Delete take no arguments, so the platform implementation decides what they act on.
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
    public class FirestoreAcademy
    {

        private static IFirestoreAcademy firestore = DependencyService.Get<IFirestoreAcademy>();

        public static async Task<List<string>>  ReadAvailableAcademies()
        {
            return await firestore.ReadAvailableAcademies();
        }
        public static async Task<bool>Insert()
        {
          
            return await firestore.Insert();
        

        }

        public static async Task<bool> Delete()
        {
          
            return await firestore.Delete();
        
        }

    }
}
