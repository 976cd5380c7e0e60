using FFImageLoading.Transformations;

using DalnoLia.Behaviours;
using DalnoLia.Models;
using DalnoLia.Services;
using DalnoLia.Views.MatchView;

using Plugin.ImageResizer;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatchesPage : ContentPage
    {
        /// <summary>
        /// Highlighted as the most recent match; may be null when there are no past results to
        /// show.
        /// </summary>
        public TeamMatchFirebase TheLatestMatch { get; set; }
        public TeamMatchFirebase TheNextMatch { get; set; }

        /// <summary>
        /// Opens the details page for a match.
        /// </summary>
        public Command OpenMatchDetailsCommand { get; set; }
    }
}
