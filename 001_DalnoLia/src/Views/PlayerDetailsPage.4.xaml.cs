using DalnoLia.CustomPopups;
using DalnoLia.CustomPopups.AddPopups;
using DalnoLia.CustomPopups.Favourites;
using DalnoLia.CustomPopups.InfoPopups;
using DalnoLia.Helpers;
using DalnoLia.Models;
using DalnoLia.XFInterfaces;
using FFImageLoading.Forms;
using Lottie.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MatchEvent = DalnoLia.Models.MatchEvent;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayerDetailsPage : ContentPage
    {
        /// <summary>
        /// Held as fields so other members of this partial page class can reach these controls
        /// after they are created, not just one method.
        /// </summary>
        private CustomListView tempCustomListView;
        private CustomDropDownList playerProfileList;
    }
}
