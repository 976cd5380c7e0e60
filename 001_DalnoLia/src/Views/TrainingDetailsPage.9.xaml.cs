using DalnoLia.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using DalnoLia.Models;
using DalnoLia.Views.MVP.Attendance;
using FFImageLoading;

namespace DalnoLia.Views

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingDetailsPage : ContentPage
    {
      
    }
}
