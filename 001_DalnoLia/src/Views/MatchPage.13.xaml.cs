using DalnoLia.Models;
using DalnoLia.ViewModels;
using Navigation.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class MatchPage : ContentPage
  {
  }
}
