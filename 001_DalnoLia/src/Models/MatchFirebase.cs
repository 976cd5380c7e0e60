namespace DalnoLia.Models
{
    /// <summary>
    /// A league fixture. Goals of -1 mean the match is not played yet.
    /// </summary>
    public class MatchFirebase
    {
        public string ID { get; set; }
        public string Matchday { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public string Month { get; set; }
        public string OrderDate { get; set; }
        public string Host { get; set; }
        public string Guest { get; set; }
        public int HostGoals { get; set; }
        public int GuestGoals { get; set; }
        public string HostLogo { get; set; }
        public string GuestLogo { get; set; }
    }
}
