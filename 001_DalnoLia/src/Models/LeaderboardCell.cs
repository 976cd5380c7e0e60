namespace DalnoLia.Models
{
    /// <summary>
    /// One row of a leaderboard: the place, the member and his value in the chosen kind.
    /// </summary>
    public class LeaderboardCell
    {
        public LeaderboardCell(string kind, PlayerFirebase player, int value, string place)
        {
            Player = player;
            Place = place;
            Content = kind == "Minutes" ? value + "'" : value.ToString();
        }

        public string Place { get; set; }
        public PlayerFirebase Player { get; set; }
        public string Content { get; set; }
    }
}
