/*
 * A static facade over the platform IFirestoreTraining service, resolved once through
 * DependencyService. ReadAllTrainings returns no data. Insert, Update and UpdatePresence forward a
 * TrainingFirebase and return the platform's bool.
 */
using System;
using Xamarin.Essentials;
using DalnoLia.Models;
using static DalnoLia.Models.Constants;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    public class FirestoreTraining
    {

        private static IFirestoreTraining firestore = DependencyService.Get<IFirestoreTraining>();
        public static async Task ReadAllTrainings()
        {
            await firestore.ReadAllTrainings();
        }



        public static async Task<bool> Insert(TrainingFirebase trainingFirebase)
        {
            
            return await firestore.Insert(trainingFirebase);
        
        }

        public static async Task<bool> Update(TrainingFirebase trainingFirebase)
        {
            
            return await firestore.Update(trainingFirebase);
        
        }
        public static async Task<bool> UpdatePresence(TrainingFirebase trainingFirebase)
        {
          
            return await firestore.UpdatePresence(trainingFirebase);

        }

        /// <summary>
        /// Unlike the other writes, delete takes only the training's id string.
        /// </summary>
        public static async Task<bool> Delete(string id)
        {
         
            return await firestore.Delete(id);
        
        }

    }
}
