/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegulationsView : ContentView
    {
        public RegulationsView()
        {
            // Builds the XAML-declared elements, so it must run before code touches them.
            InitializeComponent();
        }
    }
}
