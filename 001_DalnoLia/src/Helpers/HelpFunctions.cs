using DalnoLia.Models;

namespace DalnoLia.Helpers
{
    public static class HelpFunctions
    {
        /// <summary>
        /// True for a playing position, stored in English or shown in Polish; false for coaches,
        /// staff and parents.
        /// </summary>
        public static bool CheckIfPlayer(string position)
        {
            switch (position)
            {
                case "Goalkeeper":
                case "Defender":
                case "Midfielder":
                case "Attacker":
                case "Not defined":
                case "Bramkarz":
                case "Obrońca":
                case "Pomocnik":
                case "Napastnik":
                case "Brak pozycji":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The score of the club match, or of the league match when teamMatch is null, as
        /// "host:guest"; "VS" while a side has no goals set (-1).
        /// </summary>
        public static string ConvertScore(TeamMatchFirebase teamMatch, MatchFirebase match = null)
        {
            int hostGoals = teamMatch != null ? teamMatch.HostGoals : match.HostGoals;
            int guestGoals = teamMatch != null ? teamMatch.GuestGoals : match.GuestGoals;
            if (hostGoals < 0 || guestGoals < 0)
                return "VS";
            return hostGoals + ":" + guestGoals;
        }
    }
}
