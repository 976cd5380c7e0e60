using DalnoLia.Helpers;
using DalnoLia.Models;
using FFImageLoading.Forms;
using Lottie.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MatchEvent = DalnoLia.Models.MatchEvent;

namespace DalnoLia.Views
{
    public partial class PlayerDetailsPage : ContentPage
    {
    }
}
