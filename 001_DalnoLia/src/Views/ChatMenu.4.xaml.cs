using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChatMenu : ContentPage
	{
		public ChatMenu ()
		{
			// Builds the XAML list; the ChatPagee field is null until this runs.
			InitializeComponent ();
		}
	}
}
