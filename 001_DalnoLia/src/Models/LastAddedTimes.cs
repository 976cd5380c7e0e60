/*
 * Holds shared, mutable static strings, one for each kind of content, recording when an item of
 * that kind was last added.
 */
using Xamarin.Forms;

namespace DalnoLia.Models
{
    public static class LastAddedTimes
    {
        public static string LastActivityTime;
        public static string LastTrainigTime;
        public static string LastTeamMatchTime;
        public static string LastMessagesTime;
        public static string LastPostTime;
    }
}
