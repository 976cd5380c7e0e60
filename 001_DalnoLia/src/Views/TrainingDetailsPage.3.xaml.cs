using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microcharts;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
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

    }
}
