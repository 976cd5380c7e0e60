/*
 * Gives the match page a public settable command and an observable collection of players.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalnoLia.Models;
using Xamarin.Essentials;
using System.Xml.Serialization;
using System.Timers;


namespace DalnoLia.Views
{
    public partial class MatchPage : ContentPage
    {
        public Command SendMessageCommand { get; set; }
        /// <summary>
        /// Adding or removing players notifies listeners, but assigning a new collection through
        /// this auto setter does not.
        /// </summary>
        public ObservableCollection<Player> PlayersAvailabeForEvents { get; set; }
    }
}
