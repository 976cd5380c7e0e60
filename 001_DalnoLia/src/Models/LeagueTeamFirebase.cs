using System.Collections.Generic;

namespace DalnoLia.Models
{
    /// <summary>
    /// A team of the league with its logo.
    /// </summary>
    public class LeagueTeamFirebase
    {
        public string Name { get; set; }
        public string Logo { get; set; }
        public List<MatchFirebase> matches = new List<MatchFirebase>();
    }
}
