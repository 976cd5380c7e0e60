using System.ComponentModel;

namespace DalnoLia.Models
{
    /// <summary>
    /// A news post. IsNew notifies, as opening the post clears it while the list shows it.
    /// </summary>
    public class PostFirebase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string ID { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string Image { get; set; }

        /// <summary>
        /// "yyyy.MM.dd".
        /// </summary>
        public string Date { get; set; }
        public string DateString { get; set; }
        public string AddedTime { get; set; }

        bool isNew;
        public bool IsNew
        {
            get => isNew;
            set
            {
                isNew = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsNew)));
            }
        }
    }
}
