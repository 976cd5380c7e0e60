/*
 * Code-behind for a compiled XAML view with no own logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPolicyView : ContentView
    {
        public PrivacyPolicyView()
        {
			// Without this call, none of the XAML-declared controls appear.
			InitializeComponent();
        }
    }
}
