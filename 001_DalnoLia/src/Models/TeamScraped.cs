namespace DalnoLia.Models
{
    /// <summary>
    /// A row of the league table read from the league website.
    /// </summary>
    public class TeamScraped
    {
        public string Name { get; set; }
        public string NumberOfMatches { get; set; }
        public string Points { get; set; }
        public string Wins { get; set; }
        public string Draws { get; set; }
        public string Loses { get; set; }
        public string GoalDifference { get; set; }
        public string Position { get; set; }
        public string Logo { get; set; }
    }
}
