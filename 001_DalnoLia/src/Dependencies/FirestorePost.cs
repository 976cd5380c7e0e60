/*
 * A static facade over the platform IFirestorePost service, resolved once through
 * DependencyService. It offers two reads: the latest posts, and all posts from a given index.
 * Insert, Update and Delete forward a PostFirebase and return the platform's bool unchanged.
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
    public class FirestorePost
    {

        private static IFirestorePost firestore = DependencyService.Get<IFirestorePost>();
        public static async Task<List<PostFirebase>>  ReadTheLatestPosts()
        {
            return await firestore.ReadTheLatestPosts();
        }


        /// <summary>
        /// index defaults to 0 and is forwarded unchanged to the platform read.
        /// </summary>
        public static async Task<List<PostFirebase>>  ReadAllPosts(int index=0)
        {
            return await firestore.ReadAllPosts(index);
        }



        public static async Task<bool> Insert(PostFirebase postFirebase)
        {
            
            return await firestore.Insert(postFirebase);
        
        }

        public static async Task<bool> Update(PostFirebase postFirebase)
        {
            
            return await firestore.Update(postFirebase);
        }

        public static async Task<bool> Delete(PostFirebase postFirebase)
        {
            
            return await firestore.Delete(postFirebase);

        }
    }
}
