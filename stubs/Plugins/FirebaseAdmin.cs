// Stands in for FirebaseAdmin (App, Messaging): a plain push server that keeps each message sent in its outbox.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;

namespace FirebaseAdmin
{
    public class AppOptions
    {
        public GoogleCredential Credential { get; set; }
    }

    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; private set; }

        /// <summary>
        /// The options, credential included, are neither checked nor kept, unlike FirebaseAdmin,
        /// which stores them on the app.
        /// </summary>
        public static FirebaseApp Create(AppOptions options)
        {
            lock (typeof(FirebaseApp))
            {
                if (DefaultInstance != null)
                {
                    throw new ArgumentException("The default FirebaseApp already exists.");
                }
                DefaultInstance = new FirebaseApp();
                return DefaultInstance;
            }
        }

        public void Delete()
        {
            lock (typeof(FirebaseApp))
            {
                if (DefaultInstance == this)
                {
                    DefaultInstance = null;
                }
            }
        }
    }
}

namespace FirebaseAdmin.Messaging
{
    public class Notification
    {
        public string Title { get; set; }

        public string Body { get; set; }
    }

    public class Message
    {
        public Notification Notification { get; set; }

        public string Topic { get; set; }
    }

    public class FirebaseMessaging
    {
        // Like the real one, there is no messaging instance until the app was created with working credentials.
        public static FirebaseMessaging DefaultInstance => FirebaseApp.DefaultInstance == null ? null : instance;

        private static readonly FirebaseMessaging instance = new FirebaseMessaging();

        // The messages the server has accepted, in order.
        public static List<Message> Outbox { get; } = new List<Message>();

        private static int count;

        public Task<string> SendAsync(Message message)
        {
            var topic = message.Topic?.StartsWith("/topics/") == true ? message.Topic.Substring(8) : message.Topic;
            if (string.IsNullOrEmpty(topic) || !Regex.IsMatch(topic, "^[a-zA-Z0-9-_.~%]+$"))
            {
                throw new ArgumentException("Malformed topic name.");
            }
            lock (Outbox)
            {
                Outbox.Add(message);
                // The name comes from a fixed project and a local counter, not from the messaging
                // service as in FirebaseAdmin.
                return Task.FromResult("projects/dalnolia/messages/" + ++count);
            }
        }
    }
}
