using FFImageLoading.Transformations;
using MarathonApp.Helpers;
using DalnoLia.Models;
using DalnoLia.Services.FirebaseServices;
using DalnoLia.Services.Heleprs.TrainingDetails;
using DalnoLia.Services.UserServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingDetailsPage : ContentPage
    {

    }
}
