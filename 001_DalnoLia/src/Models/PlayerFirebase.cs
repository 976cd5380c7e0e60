/*
 * Plain record of one team member: identity, contact and role fields, season totals of match
 * statistics, and training attendance kept both as counts and as sets of strings. Player copies
 * ID, the three names, Image and Number from it for line-ups. Its NumberOf totals are what a
 * Player's NewNumberOf values add to after a match.
 */
using System.Collections.Generic;

namespace DalnoLia.Models
{
    /// <summary>
    /// A team member (player, coach, staff or parent) as stored in the season's Players collection.
    /// </summary>
    public class PlayerFirebase
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string Image { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string PhoneNumber { get; set; }
        /// <summary>
        /// HelpFunctions.CheckIfPlayer accepts a position here in English or in Polish; any other
        /// text counts as a non-player.
        /// </summary>
        public string Position { get; set; }
        public string Number { get; set; }
        /// <summary>
        /// IsAdmin and StillInTheTeam are stored as ints, while User.IsAdmin is a bool.
        /// </summary>
        public int IsAdmin { get; set; }
        public int StillInTheTeam { get; set; }
        public bool IsPlayer { get; set; }

        public int NumberOfGoals { get; set; }
        public int NumberOfAssists { get; set; }
        public int NumberOfMinutes { get; set; }
        public int NumberOfRedCards { get; set; }
        public int NumberOfYellowCards { get; set; }
        public int NumberOfMatchesInSquad { get; set; }

        public int NumberOfPresentsTrainings { get; set; }
        public int NumberOfAbsentsTrainings { get; set; }
        public int NumberOfUndefiniedsTrainings { get; set; }

        /// <summary>
        /// The sets start empty rather than null, so adding to them needs no null check.
        /// </summary>
        public HashSet<string> MatchesSet { get; set; } = new HashSet<string>();
        public HashSet<string> PresentTrainingsSet { get; set; } = new HashSet<string>();
        public HashSet<string> AbsentTrainingsSet { get; set; } = new HashSet<string>();
        public HashSet<string> UndefiniedTrainingsSet { get; set; } = new HashSet<string>();
    }
}
