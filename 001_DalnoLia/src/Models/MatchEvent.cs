namespace DalnoLia.Models
{
    /// <summary>
    /// A match event (goal, card, substitution) or, on the player's match rows, a status item such
    /// as "Na ławce" or "90'". Events of the opponent carry "Opponent" as PlayerID and the
    /// opponent's name as PlayerName.
    /// </summary>
    public class MatchEvent
    {
        public MatchEvent(string playerID, string playerName, int minute, string type)
        {
            PlayerID = playerID;
            PlayerName = playerName;
            Minute = minute;
            Type = type;
            Content = playerName;
            Image = GetImage(type);
            bool isEvent = Image != "";
            ShortContent = isEvent ? minute + "'" : type;
            MinuteFontFamily = isEvent ? "MainFont" : "MainFontBold";
        }

        public string PlayerID { get; set; }
        public string PlayerName { get; set; }
        public int Minute { get; set; }
        public string Type { get; set; }
        public string Content { get; set; }
        public string ShortContent { get; set; }
        public string Image { get; set; }
        public bool MinuteVisibility { get; set; } = true;
        public bool ImageVisibility { get; set; } = true;
        public string MinuteFontFamily { get; set; }

        /// <summary>
        /// The club's event as stored in a match: "type|PlayerID(minute)".
        /// </summary>
        public string MelnevikFirebaseString => Type + "|" + PlayerID + "(" + Minute + ")";

        /// <summary>
        /// The opponent's event as stored in a match: "type|name(minute)".
        /// </summary>
        public string OpponentFirebaseString => Type + "|" + PlayerName + "(" + Minute + ")";

        static string GetImage(string type)
        {
            switch (type)
            {
                case "Gol":
                    return "goal.png";
                case "Asysta":
                    return "assist.png";
                case "Żółta kartka":
                    return "yellowCard.png";
                case "Czerwona kartka":
                    return "redCard.png";
                case "Wejście na boisko":
                    return "substitutionIn.png";
                case "Zejście na ławkę":
                    return "substitutionOut.png";
                default:
                    return "";
            }
        }
    }
}
