/*
 * Plain record of one training: the stored date with display strings and a DateTime beside it, the
 * title, place and description, the attendance strings, and a new-item flag.
 */
using System;

namespace DalnoLia.Models
{
    /// <summary>
    /// A training; Presents and Absents hold '§'-joined player IDs.
    /// </summary>
    public class TrainingFirebase
    {
        public string ID { get; set; }

        /// <summary>
        /// "yyyy.MM.dd HH:mm".
        /// </summary>
        public string Date { get; set; }
        public string DateString { get; set; }
        public string TimeString { get; set; }
        /// <summary>
        /// DateDateTime is a separate auto-property, so changing Date does not update it; set both
        /// together.
        /// </summary>
        public DateTime DateDateTime { get; set; }
        public string Month { get; set; }
        public string Title { get; set; }
        public string Location { get; set; }
        public string Description { get; set; }
        public string Presents { get; set; }
        public string Absents { get; set; }
        public string AddedTime { get; set; }
        public string PlayerPresence { get; set; }
        public bool IsNew { get; set; }
    }
}
