/*
 * Receives Firebase Cloud Messaging messages and shows each one as a local notification that opens
 * MainActivity. A notification whose title contains the current user's name is not shown.
 */
using System;
using Android.App;
using Android.Content;
using Android.Util;
using AndroidX.Core.App;
using Firebase.Messaging;

namespace DalnoLia.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            var body = message.GetNotification().Body;
            var title = message.GetNotification().Title;

            SendNotification(title, body);
        }

        public override async void OnNewToken(string token)
        {
        }

        void SendNotification(string title, string messageBody)
        {
            // Any exception, including one from a null title or user name, is swallowed and no
            // notification is shown.
            try
            {
                if (!title.Contains(Models.User.name))
                {
                    var intent = new Intent(this, typeof(MainActivity));
                    intent.AddFlags(ActivityFlags.ClearTop);
                    // ClearTop returns to an existing MainActivity instead of stacking another
                    // one, and OneShot lets the pending intent fire only once.
                    var pendingIntent = PendingIntent.GetActivity(this, MainActivity.NOTIFICATION_ID, intent, PendingIntentFlags.OneShot);

                    var notificationBuilder = new NotificationCompat.Builder(this, MainActivity.CHANNEL_ID)
                        .SetContentTitle(title)
                        .SetContentText(messageBody)
                        .SetSmallIcon(Resource.Drawable.logoanim)
                        .SetAutoCancel(true)
                        .SetContentIntent(pendingIntent);


                    var notificationManager = NotificationManagerCompat.From(this);
                    // Posting with the fixed NOTIFICATION_ID replaces any notification still on
                    // screen, so only the latest message is visible.
                    notificationManager.Notify(MainActivity.NOTIFICATION_ID, notificationBuilder.Build());
                }
            }
            catch { }
        }
    }
}
