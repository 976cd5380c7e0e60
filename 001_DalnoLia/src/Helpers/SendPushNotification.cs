/*
 * Sends a Firebase Cloud Messaging notification with the given title and body to the topic
 * Constants.Academy followed by toWhom. The first call creates the Admin SDK default app, and the
 * static created flag keeps later calls from creating it again. Sending happens only when
 * Constants.Season equals Constants.TheLatestSeason. The call blocks on the send result, and every
 * exception is swallowed, so callers get no sign of failure.
 */
using FirebaseAdmin.Messaging;
using System.Net.Http;
using static DalnoLia.Models.Constants;
using DalnoLia.Models;

namespace DalnoLia.Helpers
{
    public class SendPushNotification
    {
        /// <summary>
        /// Set only after FirebaseApp.Create returns. If creation throws, the flag stays false and
        /// the next call tries again.
        /// </summary>
        public static bool created = false;
        public static void SendNotification(string toWhom, string title, string body)
        {
            try
            {

               
                try
                {
                    
                    if (!created)
                    {
                        string credentialJson = "{ 'type': 'service_account', 'project_id': 'YOUR_PROJECT_ID', 'private_key_id': 'YOUR_PRIVATE_KEY_ID', 'private_key': 'YOUR_PRIVATE_KEY', 'client_email': 'YOUR_CLIENT_EMAIL', 'client_id': 'YOUR_CLIENT_ID', 'auth_uri': 'https://accounts.google.com/o/oauth2/auth', 'token_uri': 'https://oauth2.googleapis.com/token', 'auth_provider_x509_cert_url': 'https://www.googleapis.com/oauth2/v1/certs', 'client_x509_cert_url': 'YOUR_CLIENT_CERT_URL' }";
                        // The app is created from a service-account credential parsed from inline
                        // JSON. A creation exception is swallowed, and execution still reaches the
                        // message building below.
                        FirebaseAdmin.FirebaseApp.Create(new FirebaseAdmin.AppOptions()
                        {
                            Credential = Google.Apis.Auth.OAuth2.GoogleCredential.FromJson(credentialJson),
                        });
                        created = true;
                    }
                }
                catch { }

                // For example, when toWhom is a user ID, the topic is the academy prefix followed
                // by that ID.
                var message = new FirebaseAdmin.Messaging.Message
                {
                   
                    Notification = new Notification()
                    {
                        Title = title,
                        Body = body,
                    },
                    Topic = Constants.Academy+ toWhom,
                };

              


                // The message is built either way but is sent only for the latest season. The send
                // then waits on SendAsync(...).Result on the calling thread.
                if (Constants.Season != Constants.TheLatestSeason)
                {
                    return;
                }
                // Send a message to the devices subscribed to the provided topic.

                // Response is a message ID string.
                var response = FirebaseMessaging.DefaultInstance.SendAsync(message).Result;

            }
            catch { }


           


        }
    }
}
