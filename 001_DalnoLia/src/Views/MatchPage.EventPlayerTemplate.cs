/*
 * Builds the row template for a player list: each row lays out a circular player image and a name
 * label side by side, and a tap on the row hands that row's bound item to
 * PlayerEventToBeChoosen_Clicked.
 */
using DalnoLia.Controls;
using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class MatchPage : ContentPage
    {
        private void GetSetMatch()
        {
        }

        private DataTemplate CreateEventPlayerTemplate()
        {
            // The factory lambda runs once per row, so each row gets its own layout and tap
            // recognizer.
            return new DataTemplate(() =>
            {
                var playerLayout = new StackLayout
                {
                    Spacing = new OnIdiom<double> { Phone = 15, Tablet = 26 },
                    Padding = new OnIdiom<Thickness> { Phone = 10, Tablet = 17 },
                    Orientation = StackOrientation.Horizontal
                };

                var playerTap = new TapGestureRecognizer();
                // The "." path binds the row's whole item as CommandParameter, which the Tapped
                // handler receives through its event arguments' Parameter.
                playerTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                playerTap.Tapped += PlayerEventToBeChoosen_Clicked;
                playerLayout.GestureRecognizers.Add(playerTap);

                var playerImage = new CircleImage
                {
                    Size = new OnIdiom<int> { Phone = 30, Tablet = 52 }
                };
                playerImage.SetBinding(CircleImage.ImageProperty, "Image");
                playerLayout.Children.Add(playerImage);

                var playerName = new Label
                {
                    ClassId = "Player",
                    VerticalTextAlignment = TextAlignment.Center,
                    FontFamily = "MainFont"
                };
                // The item's ID becomes the label's AutomationId, so each row can be told apart by
                // automation tools.
                playerName.SetBinding(Element.AutomationIdProperty, "ID");
                playerName.SetBinding(Label.TextProperty, "Name");
                playerLayout.Children.Add(playerName);

                // ViewCell wrapping lets list views host the layout as a row.
                return new ViewCell { View = playerLayout };
            });
        }
    }
}
