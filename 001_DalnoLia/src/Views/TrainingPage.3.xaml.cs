using DalnoLia.Characteristics;
using DalnoLia.Models;
using DalnoLia.Services;
using DalnoLia.ViewModels;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using DalnoLia.ViewModels.LocalizationResources;
using DalnoLia.ViewModels.TrainingsProperties;
using System.Reactive.Linq;
using DalnoLia.Models.TrainingEvent;
using DalnoLia.Views.Maratons;
using DalnoLia.Models.Events;
using Microcharts;
using SkiaSharp;
using System.Reactive;
using DalnoLia.Renderers;

namespace DalnoLia.Views
{
    public partial class TrainingPage : ContentPage
    {
        /// <summary>
        /// These auto-properties raise no change notification, so a binding sees only the
        /// collection instance present when it binds; add or remove items in place rather than
        /// assigning a new collection.
        /// </summary>
        public ObservableCollection<LeaderboardCell> Leaderboard { get; set; }
        public ObservableCollection<TrainingFirebase> FutureTrainings { get; set; }
        public ObservableCollection<TrainingFirebase> PastTrainings { get; set; }
        /// <summary>
        /// The same holds here: assigning another session later does not refresh bound views.
        /// </summary>
        public TrainingFirebase TheNextTraining { get; set; }
        public TrainingFirebase ChoosenTraining { get; set; }
        public TrainingFirebase TheLastTraining { get; set; }
        public Command OpenTrainingsDetails { get; set; }
        public Command OpenTrainingsDetailsModal { get; set; }
    }
}
