using DalnoLia.Controls;
using DalnoLia.Models;
using DalnoLia.Popups;
using DalnoLia.Services;
using DalnoLia.Services.Firebase;
using DalnoLia.Tools;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MatchPage : ContentPage
	{
		/// <summary>
		/// Constructor only loads the XAML layout; it takes no match and loads no data.
		/// </summary>
		public MatchPage()
		{
			// Must run first; named XAML elements are null until this call builds them.
			InitializeComponent();
		}
	}
}
