// Stands in for Xamarin.Firebase.Messaging: this device's topic subscriptions, and the service a push is handed to.
using System.Collections.Generic;
using Android.Gms.Tasks;

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        readonly HashSet<string> topics = new HashSet<string>();

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        // The topics this device is subscribed to.
        public IReadOnlyCollection<string> Topics
        {
            get
            {
                lock (topics)
                    return new List<string>(topics);
            }
        }

        /// <summary>
        /// The topic is recorded at once, with no server call; in Firebase the subscription runs in
        /// the background.
        /// </summary>
        public Task SubscribeToTopic(string topic)
        {
            lock (topics)
                topics.Add(topic);
            return new Task(null);
        }

        public Task UnsubscribeFromTopic(string topic)
        {
            lock (topics)
                topics.Remove(topic);
            return new Task(null);
        }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification notification;

        public RemoteMessage(string title, string body)
        {
            notification = new Notification(title, body);
        }

        public Notification GetNotification() => notification;

        public class Notification : Java.Lang.Object
        {
            internal Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }
            public string Body { get; }
        }
    }
}
