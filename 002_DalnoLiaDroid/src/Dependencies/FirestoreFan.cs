/*
 * Stores and loads fan profiles as documents in the Firestore "Fans" collection, keyed by the
 * fan's ID. The write methods issue the request and return at once. ReadTheFan registers this
 * object as the completion listener, then polls the hasReadFan flag that OnComplete sets and
 * returns the fan field it filled in. Both fields belong to the instance, so overlapping reads on
 * one instance share them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Gms.Tasks;
using Firebase.Firestore;
using Java.Util;
using DalnoLia.Dependencies;
using DalnoLia.Models;

[assembly: Xamarin.Forms.Dependency(typeof(DalnoLia.Droid.Dependencies.FirestoreFan))]
namespace DalnoLia.Droid.Dependencies
{
    public class FirestoreFan : Java.Lang.Object, IFirestoreFan, IOnCompleteListener
    {
        /// <summary>
        /// Result slot written by OnComplete: the parsed fan on success, or null when the read
        /// failed or the document does not exist.
        /// </summary>
        FanFirebase fan = new FanFirebase();
        bool hasReadFan;

        public async Task<bool> Insert(FanFirebase fanFirebase)
        {
            try
            {
                Dictionary<string, Java.Lang.Object> data = new Dictionary<string, Java.Lang.Object>();
                data.Add("profileImage", fanFirebase.ProfileImage);
                data.Add("name", fanFirebase.Name);
                data.Add("email", fanFirebase.Email);
                data.Add("password", fanFirebase.Password);

                // Set replaces the whole document with these four fields. The returned task is not
                // awaited, so true means only that the request was issued, and false comes only
                // from an exception thrown while building or sending it.
                FirebaseFirestore.Instance.Collection("Fans").Document(fanFirebase.ID).Set(new HashMap(data));
                return true;
            }
            catch
            {
                return false;
            }
        }


        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful && ((DocumentSnapshot)task.Result).Exists())
            {
                DocumentSnapshot document = (DocumentSnapshot)task.Result;
                var entity = new FanFirebase()
                {
                    ID = document.Id,
                    ProfileImage = document.Get("profileImage").ToString(),
                    Name = document.Get("name").ToString(),
                    Email = document.Get("email").ToString(),
                    Password = document.Get("password").ToString()
                };
                fan = entity;
            }
            else
            {
                fan = null;
            }
            // Set last in both branches, so the polling loop in ReadTheFan stops only after fan
            // holds its final value.
            hasReadFan = true;
        }

        public async Task<FanFirebase> ReadTheFan(string id)
        {
            hasReadFan = false;
            try
            {
                FirebaseFirestore.Instance.Collection("Fans").Document(id).Get().AddOnCompleteListener(this);
            }
            catch
            {

                hasReadFan = true;
            }

            // Polls at most 50 times with 100 ms between checks. A read that has not completed
            // within about 5 seconds returns whatever fan held before the call.
            for (int i = 0; i < 50; i++)
            {
                await System.Threading.Tasks.Task.Delay(100);
                if (hasReadFan) break;
            }

            return fan;
        }

        public async Task<bool> Update(FanFirebase fanFirebase)
        {
            try
            {
                Dictionary<string, Java.Lang.Object> data = new Dictionary<string, Java.Lang.Object>();
                data.Add("profileImage", fanFirebase.ProfileImage);
                data.Add("name", fanFirebase.Name);
                data.Add("email", fanFirebase.Email);
                data.Add("password", fanFirebase.Password);

                // Update changes only the listed fields of an existing document; as with Insert,
                // true reflects only that the request was issued.
                FirebaseFirestore.Instance.Collection("Fans").Document(fanFirebase.ID).Update(data);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
