/*
 * Plain record of one chat message or comment: who wrote it and when, with the author's member
 * record and a new-item flag for display.
 */
namespace DalnoLia.Models
{
    /// <summary>
    /// A chat message or comment.
    /// </summary>
    public class MessageFirebase
    {
        public string ID { get; set; }
        public string AuthorID { get; set; }
        public string Content { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string DayMonth { get; set; }
        public PlayerFirebase PlayerFirebase { get; set; }
        public bool IsNew { get; set; }
    }
}
