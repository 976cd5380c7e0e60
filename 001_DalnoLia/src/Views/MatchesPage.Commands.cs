
/*
 * Adds a settable Command property to the XAML-compiled matches page partial class.
 */
using DalnoLia.Models;

using Plugin.ImageResizer;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatchesPage : ContentPage
    {
        /// <summary>
        /// Has no initializer here, so it stays null until assigned.
        /// </summary>
        public Command OpenMatchDetailsCommand { get; set; }
    }
}
