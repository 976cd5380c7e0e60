/*
 * Builds the league page's list item templates in code, sizing views for tablet or phone. The
 * match template binds a whole item to a LeagueMatchCard. The logo template stacks an image bound
 * to the item's Value.Logo above a label bound to its Key.
 */
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalnoLia.Models;
using DalnoLia.Controls;
using Xamarin.Essentials;
using FFImageLoading;
using FFImageLoading.Forms;
using System.Xml.Serialization;
using System.Reactive;
using System.Runtime.CompilerServices;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeaguePage : ContentPage
    {
        /// <summary>
        /// Only the Tablet idiom gets the tablet value; every other idiom gets the phone value. For
        /// example, ForIdiom(60, 105) is 105 on a tablet and 60 elsewhere.
        /// </summary>
        private static double ForIdiom(double phone, double tablet)
        {
            return Device.Idiom == TargetIdiom.Tablet ? tablet : phone;
        }

        private DataTemplate CreateMatchTemplate()
        {
            return new DataTemplate(() =>
            {
                var card = new LeagueMatchCard();
                // The "." path binds the card's Match to the whole bound item, not to one of its
                // properties.
                card.SetBinding(LeagueMatchCard.MatchProperty, ".");
                return card;
            });
        }

        private DataTemplate CreateTeamLogoTemplate()
        {
            return new DataTemplate(() =>
            {
                var layout = new StackLayout();

                var logo = new CachedImage
                {
                    HeightRequest = ForIdiom(60, 105),
                    WidthRequest = ForIdiom(60, 105)
                };
                // The paths "Value.Logo" and "Key" expect an item with Key and Value members.
                logo.SetBinding(CachedImage.SourceProperty, "Value.Logo");
                layout.Children.Add(logo);

                var name = new Label
                {
                    WidthRequest = ForIdiom(100, 175),
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = ForIdiom(12, 21)
                };
                name.SetBinding(Label.TextProperty, "Key");
                layout.Children.Add(name);

                return layout;
            });
        }
    }
}
