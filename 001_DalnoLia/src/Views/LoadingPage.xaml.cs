/*
 * Code-behind for a XAML page that adds no behavior beyond building its declared layout.
 */
using DalnoLia.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : ContentPage
    {
        public LoadingPage()
        {
            // Creates the controls declared in the page's XAML; they do not exist until this call
            // runs.
            InitializeComponent();
        }
    }
}
