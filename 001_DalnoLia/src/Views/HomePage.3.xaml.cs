using DalnoLia.Assets;
using DalnoLia.CloudFirestore;
using DalnoLia.Models;
using DalnoLia.ViewModels.MainViewModels;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class HomePage : ContentPage
    {
    }
}
