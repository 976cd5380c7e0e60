using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalnoLia.Models;
using DalnoLia.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using DalnoLia.Services;
using DalnoLia.Models.PopUpModels;
using Rg.Plugins.Popup.Pages;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingDetailsPage : ContentPage
    {
    }
}
