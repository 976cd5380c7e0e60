using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microcharts;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Rg.Plugins.Popup.Extensions;
using CircularProgressBar;
using Microsoft.AppCenter.Analytics;
using Firebase.Database;
using Firebase.Database.Query;
using Firebase.Database.Streaming;
using System.Reactive.Linq;
using System.Reactive;
using System.Runtime.CompilerServices;
using DalnoLia.Models;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class TrainingDetailsPage : ContentPage
    {
        /// <summary>
        /// Members marked present for this session; as an ObservableCollection, adding or removing
        /// a player raises change notifications so bound lists refresh without being reassigned.
        /// </summary>
        public ObservableCollection<PlayerFirebase> PresentPlayers { get; set; } = new ObservableCollection<PlayerFirebase> { };
        /// <summary>
        /// Members who have not yet marked attendance, kept apart from present and absent.
        /// </summary>
        public ObservableCollection<PlayerFirebase> UndefiniedPlayers { get; set; } = new ObservableCollection<PlayerFirebase> { };
        public ObservableCollection<PlayerFirebase> AbsentPlayers { get; set; } = new ObservableCollection<PlayerFirebase> { };
        /// <summary>
        /// Bound command for posting to the session's message thread.
        /// </summary>
        public Command SendMessageCommand { get; set; }

    }
}
