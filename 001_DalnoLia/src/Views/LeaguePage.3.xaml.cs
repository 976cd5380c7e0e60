using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeaguePage : ContentPage
    {
        public LeaguePage ()
        {
            // Rows bind taps to this page's BindingContext, so one must be assigned.
            InitializeComponent ();
        }
    }
}
