namespace DalnoLia.Models
{
    /// <summary>
    /// One entry of the team's activity feed.
    /// </summary>
    public class ActivityFirebase
    {
        /// <summary>
        /// "yyyy.MM.dd.HH.mm".
        /// </summary>
        public string Date { get; set; }
        public string DateString { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string AuthorID { get; set; }
        public string Tag { get; set; }
        public PlayerFirebase PlayerFirebase { get; set; }
        public bool IsNew { get; set; }
    }
}
