/*
 * Plain record of one club match: the sides, the score, its date in several forms, and line-up,
 * attendance and event data kept as strings, with derived display fields.
 * HelpFunctions.ConvertScore turns HostGoals and GuestGoals into "host:guest", for example 2 and 1
 * into "2:1", or "VS" while either is negative.
 */
using System;
using System.Collections.Generic;

namespace DalnoLia.Models
{
    /// <summary>
    /// A match of the club. Goals of -1 mean the match is not played yet.
    /// </summary>
    public class TeamMatchFirebase
    {
        public string ID { get; set; }
        public string Host { get; set; }
        public string Guest { get; set; }
        public int HostGoals { get; set; }
        public int GuestGoals { get; set; }
        public string HostLogo { get; set; }
        public string GuestLogo { get; set; }

        /// <summary>
        /// "yyyy.MM.dd HH:mm".
        /// </summary>
        public string Date { get; set; }
        public string DateString { get; set; }
        public string TimeString { get; set; }
        public DateTime DateDateTime { get; set; }
        public string ShortDate { get; set; }

        public string MatchType { get; set; }
        public string Squad { get; set; }
        public string Bench { get; set; }
        /// <summary>
        /// Events holds the club's events as MatchEvent.MelnevikFirebaseString writes them, with
        /// player IDs. OpponentEvents holds the opponent's as OpponentFirebaseString writes them,
        /// with names.
        /// </summary>
        public string Events { get; set; }
        public string OpponentEvents { get; set; }
        public string Presents { get; set; }
        public string Absents { get; set; }
        public string About { get; set; }
        public string OpponentLogo { get; set; }
        public string AddedTime { get; set; }
        public bool IsNew { get; set; }

        /// <summary>
        /// PlayerEvents starts as an empty list, not null.
        /// </summary>
        public List<MatchEvent> PlayerEvents { get; set; } = new List<MatchEvent>();
        public string WinLoseDraw { get; set; }
        public string WinLoseDrawColor { get; set; }
    }
}
