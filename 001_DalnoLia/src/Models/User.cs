using System;
using Xamarin.Forms;

namespace DalnoLia.Models
{
    /// <summary>
    /// The signed-in account: a player, a fan, or the guest "None".
    /// </summary>
    public static class User
    {
        public static string ID;
        public static string name;
        public static string email;
        public static string password;
        public static string profileImage = "noImage.png";
        public static PlayerFirebase playerFirebase;
        public static FanFirebase fanFirebase;
        public static bool IsAdmin;
        public static bool IsStaff;

        /// <summary>
        /// When this user last opened each list; newer items are marked as new.
        /// </summary>
        public static string lastActivitiesOpenedTime = "";
        public static string lastMessagesOpenedTime = "";
        public static string lastPostsOpenedTime = "";
        public static string lastTeamMatchesOpenedTime = "";
        public static string lastTrainingsOpenedTime = "";

        /// <summary>
        /// Keeps now as the last opening of the list named by key in the application properties
        /// of the current academy, for the next login; the times read at login stay in use.
        /// Group-chat times carry seconds, as the messages they are compared with do.
        /// </summary>
        public static void SaveLastOpenedTime(string key)
        {
            string time = DateTime.Now.ToString(key == "lastTimeMessages" ? "yyyy.MM.dd.HH:mm:ss" : "yyyy.MM.dd.HH.mm");
            Application.Current.Properties[Constants.Academy + key] = time;
            Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Restores the stored last opening of the list named by key; "" when it was never opened.
        /// </summary>
        public static void LoadLastOpenedTime(string key)
        {
            Application.Current.Properties.TryGetValue(Constants.Academy + key, out object time);
            SetLastOpenedTime(key, time as string ?? "");
        }

        static void SetLastOpenedTime(string key, string time)
        {
            switch (key)
            {
                case "lastTimeActivities":
                    lastActivitiesOpenedTime = time;
                    break;
                case "lastTimeMessages":
                    lastMessagesOpenedTime = time;
                    break;
                case "lastTimePosts":
                    lastPostsOpenedTime = time;
                    break;
                case "lastTimeTeamMatches":
                    lastTeamMatchesOpenedTime = time;
                    break;
                case "lastTimeTrainings":
                    lastTrainingsOpenedTime = time;
                    break;
            }
        }
    }
}
