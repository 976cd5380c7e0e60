using System.Collections.ObjectModel;
using System.ComponentModel;
using DalnoLia.Controls;

namespace DalnoLia.Models
{
    /// <summary>
    /// A team member in a match line-up, with the statistics the match adds to his totals.
    /// SquadBench notifies, as the line-up lists show it while players are moved.
    /// </summary>
    public class Player : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Player(PlayerFirebase playerFirebase)
        {
            this.playerFirebase = playerFirebase;
            ID = playerFirebase.ID;
            Name = playerFirebase.Name;
            Name1 = playerFirebase.Name1;
            Name2 = playerFirebase.Name2;
            Image = playerFirebase.Image;
            Number = playerFirebase.Number;
        }

        public PlayerFirebase playerFirebase;
        public PlayerOnThePitch playerOnThePitch;

        public string ID { get; set; }
        public string Name { get; set; }
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string Image { get; set; }
        public string Number { get; set; }

        string squadBench = "";
        /// <summary>
        /// "Squad", "Bench" or "".
        /// </summary>
        public string SquadBench
        {
            get => squadBench;
            set
            {
                squadBench = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SquadBench)));
            }
        }
        public string OldSquadOrBench { get; set; }

        /// <summary>
        /// The pitch slot (x:Name of the PlayerOnThePitch) or "#".
        /// </summary>
        public string Position { get; set; }

        public int OldNumberOfMinutes { get; set; }
        public int NewNumberOfMinutes { get; set; }
        public int NewNumberOfGoals { get; set; }
        public int NewNumberOfAssists { get; set; }
        public int NewNumberOfYellowCards { get; set; }
        public int NewNumberOfRedCards { get; set; }

        public ObservableCollection<MatchEvent> PlayerEvents { get; set; } = new ObservableCollection<MatchEvent>();

        public void ResetNewValues()
        {
            NewNumberOfMinutes = 0;
            NewNumberOfGoals = 0;
            NewNumberOfAssists = 0;
            NewNumberOfYellowCards = 0;
            NewNumberOfRedCards = 0;
        }
    }
}
