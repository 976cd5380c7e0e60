/*
 * Subscribes or unsubscribes this device to the Firebase Cloud Messaging topic named by the given
 * id, and discards any exception thrown while making the call. The returned task is not observed,
 * so the caller learns nothing about whether the change succeeded.
 */
using AndroidX.Core.App;
using Android.OS;
using Firebase.Messaging;
using Android.Content;
using Android.Gms.Tasks;
using Java.IO;
using DalnoLia.Dependencies;
using Android.Glide;
using Android.Graphics;
using DalnoLia;

[assembly: Xamarin.Forms.Dependency(typeof(DalnoLia.Droid.Dependencies.androidNativeFunctions))]

namespace DalnoLia.Droid.Dependencies
{
    public class androidNativeFunctions : INativeFunctions
    {
        public void UnsubscribeUserFromNotifications(string id)
        {
            try
            {
                FirebaseMessaging.Instance.UnsubscribeFromTopic(id);
            }
            catch { }
        }

        public void SubscribeUserToNotifications(string id)
        {
            try
            {
                FirebaseMessaging.Instance.SubscribeToTopic(id);
            }
            catch { }
        }
    }
}
