using DalnoLia.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DalnoLia.Views
{
    public partial class TrainingDetailsPage : ContentPage
    {

    }
}
