using System;
using System.Threading.Tasks;
using DalnoLia.Dependencies;
using DalnoLia.Helpers;

namespace DalnoLia.Models
{
    public static class NewActivity
    {
        /// <summary>
        /// Adds one entry to the team's activity feed, marks the feed as updated and pushes the
        /// entry to the subscribers of topic.
        /// </summary>
        public static async Task InsertAcrivityForAllPlayers(string title, string content, string tag, string topic)
        {
            var activity = new ActivityFirebase
            {
                Date = DateTime.Now.ToString("yyyy.MM.dd.HH.mm"),
                Title = title,
                Content = content,
                AuthorID = User.ID,
                Tag = tag
            };
            await FirestoreActivity.Insert(activity);
            LastAddedTimes.LastActivityTime = activity.Date;
            await FirestoreNotifications.Update();
            await Task.Run(() => SendPushNotification.SendNotification(topic, title, content));
        }
    }
}
