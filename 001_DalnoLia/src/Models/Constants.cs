using System.Collections.Generic;

namespace DalnoLia.Models
{
    /// <summary>
    /// App-wide state: the chosen season and academy, the league settings and the lists read from
    /// Firestore for the current season.
    /// </summary>
    public static class Constants
    {
        public static Dictionary<string, PlayerFirebase> TeamMembers = new Dictionary<string, PlayerFirebase>();
        public static HashSet<TeamMatchFirebase> TeamMatches = new HashSet<TeamMatchFirebase>();
        public static HashSet<TrainingFirebase> Trainings = new HashSet<TrainingFirebase>();
        public static Dictionary<string, LeagueTeamFirebase> LeagueTeams = new Dictionary<string, LeagueTeamFirebase>();

        /// <summary>
        /// Seasons as "YYYY_YYYY", newest first.
        /// </summary>
        public static List<string> Seasons = new List<string>();
        public static string Season = "";
        public static string TheLatestSeason = "";

        /// <summary>
        /// "" for the first team, otherwise the academy document id.
        /// </summary>
        public static string Academy = "";

        public static string MainTeamName = "Maratończyk Brzeźno";
        public static string MainTeamLogo = "MainTeamLogo.png";
        public static string MainLeague = "";
        public static string leagueUrl = "";
        public static string scheduleUrl = "";

        public static bool autoFilling;
        public static bool NotAutoLeague;
    }
}
