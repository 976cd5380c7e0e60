using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalnoLia.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Pages;

namespace DalnoLia.Views
{
    public partial class TrainingDetailsPage : ContentPage
    {
    }
}
