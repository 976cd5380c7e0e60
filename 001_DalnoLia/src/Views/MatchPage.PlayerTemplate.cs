/*
 * Builds the row template a MatchPage list uses to show one player: a tappable stack holding a
 * three-column grid over a thin separator line. The grid holds number and round photo, then first
 * and last name, then horizontally scrolling event icons. Each row binds to a player item for
 * Number, Image, Name1, Name2 and PlayerEvents. The tap command comes from MatchDetails' binding
 * context instead, so that context must expose OpenPlayerDetailsPageCommand.
 */
using FFImageLoading;
using FFImageLoading.Forms;
using DalnoLia.Controls;
using DalnoLia.Helpers;
using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class MatchPage : ContentPage
    {
        /// <summary>
        /// Returns a template rather than a view, so the lambda runs once per item and every row
        /// gets its own controls.
        /// </summary>
        private DataTemplate CreatePlayerTemplate()
        {
            return new DataTemplate(() =>
            {
                var playerLayout = new StackLayout();

                var tapGesture = new TapGestureRecognizer();
                // The "." path passes the whole row item, the player itself, as the command
                // parameter rather than one of its properties.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                // The row's binding context is the player, which carries no command, so this
                // binding reads it from MatchDetails' BindingContext; if that context has no such
                // command, taps do nothing.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenPlayerDetailsPageCommand", source: MatchDetails));
                playerLayout.GestureRecognizers.Add(tapGesture);

                // Both Auto columns size to their content (number with photo, then names), and the
                // Star column takes whatever width remains for the events.
                var playerGrid = new Grid
                {
                    Padding = new OnIdiom<Thickness> { Phone = new Thickness(0, 5), Tablet = new Thickness(0, 8) },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };

                var numberLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                var numberLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = new OnIdiom<double> { Phone = 40, Tablet = 70 },
                    FontSize = new OnIdiom<double> { Phone = 30, Tablet = 52 },
                    FontFamily = "MainFont"
                };
                numberLabel.SetBinding(Label.TextProperty, "Number");
                numberLayout.Children.Add(numberLabel);

                var playerImage = new CircleImage();
                playerImage.SetBinding(CircleImage.ImageProperty, "Image");
                numberLayout.Children.Add(playerImage);

                // No column is set here, so this stack falls into column 0 by default.
                playerGrid.Children.Add(numberLayout);

                var namesLayout = new StackLayout
                {
                    Margin = new OnIdiom<Thickness> { Phone = new Thickness(10, 0), Tablet = new Thickness(17, 0) },
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 0
                };
                Grid.SetColumn(namesLayout, 1);

                // First and last name differ only in font (regular here, bold below); MaxLines 2
                // stops long names from wrapping further.
                var firstNameLabel = new Label
                {
                    MaxLines = 2,
                    FontSize = new OnIdiom<double> { Phone = 17, Tablet = 29 },
                    FontFamily = "MainFont",
                    TextColor = Color.FromHex("#333333"),
                    VerticalOptions = LayoutOptions.Center
                };
                firstNameLabel.SetBinding(Label.TextProperty, "Name1");
                namesLayout.Children.Add(firstNameLabel);

                var lastNameLabel = new Label
                {
                    MaxLines = 2,
                    FontSize = new OnIdiom<double> { Phone = 17, Tablet = 29 },
                    FontFamily = "MainFontBold",
                    TextColor = Color.FromHex("#333333"),
                    VerticalOptions = LayoutOptions.Center
                };
                lastNameLabel.SetBinding(Label.TextProperty, "Name2");
                namesLayout.Children.Add(lastNameLabel);

                playerGrid.Children.Add(namesLayout);

                // Horizontal scrolling keeps a long event list on one line inside the Star column
                // instead of widening the row; EndAndExpand pushes short lists to the right edge.
                var eventsScrollView = new ScrollView
                {
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Orientation = ScrollOrientation.Horizontal
                };
                Grid.SetColumn(eventsScrollView, 2);

                var eventsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };
                // Each entry in PlayerEvents becomes one child view, built from the template that
                // CreatePlayerEventTemplate returns, a new one for every row created.
                eventsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "PlayerEvents");
                BindableLayout.SetItemTemplate(eventsLayout, CreatePlayerEventTemplate());

                eventsScrollView.Content = eventsLayout;
                playerGrid.Children.Add(eventsScrollView);

                playerLayout.Children.Add(playerGrid);

                // A height of 1 draws a thin rule under each player row.
                var separator = new BoxView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.Center,
                    Color = Color.FromHex("#333333")
                };
                playerLayout.Children.Add(separator);

                return playerLayout;
            });
        }
    }
}
