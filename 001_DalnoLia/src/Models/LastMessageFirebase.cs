namespace DalnoLia.Models
{
    /// <summary>
    /// The latest message of a private conversation, with the other side of it.
    /// </summary>
    public class LastMessageFirebase
    {
        public PlayerFirebase PlayerFirebase { get; set; }
        public string Content { get; set; }
        public string Date { get; set; }
    }
}
