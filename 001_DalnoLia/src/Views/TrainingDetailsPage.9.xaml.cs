using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using DalnoLia.Models;
using FFImageLoading;

namespace DalnoLia.Views

{
    public partial class TrainingDetailsPage : ContentPage
    {
      
    }
}
