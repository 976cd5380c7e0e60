/*
 * Builds the row template for absent players in a training's presence list. Each row is a swipe
 * view: swiping reveals an "Obecny" button on the right, over a white horizontal row with the
 * player's image, name and options button. Colors and converters are looked up through the page's
 * resources first, then the application's. Sizes, fonts and padding are picked per device idiom.
 */
using Firebase.Database;
using Firebase.Database.Query;
using DalnoLia.Controls;
using DalnoLia.Models;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace DalnoLia.Views
{
    public partial class TrainingDetailsPage : ContentPage
    {
        private DataTemplate CreateAbsentPresenceItemTemplate()
        {
            // The factory runs once per created row, so every row gets its own controls, handlers
            // and bindings.
            return new DataTemplate(() =>
            {
                var presentButton = new Button
                {
                    FontSize = ByIdiom(12d, 21d),
                    FontFamily = "MainFontBold",
                    Text = "Obecny",
                    TextColor = Color.White,
                    CornerRadius = 0,
                    Padding = ByIdiom(new Thickness(10), new Thickness(17)),
                    BackgroundColor = (Color)FindTemplateResource("DarkColor")
                };
                // The click handler gets the row's item through CommandParameter, which is bound
                // on the next line to the whole binding context.
                presentButton.Clicked += PresentAdminEdited_Clicked;
                presentButton.SetBinding(Button.CommandParameterProperty, ".");

                // Reveal mode leaves the button in place and slides the row content aside to show
                // it.
                var swipeItems = new SwipeItems { Mode = SwipeMode.Reveal };
                swipeItems.Add(new SwipeItemView { Content = presentButton });

                var playerImage = new CircleImage
                {
                    Margin = ByIdiom(new Thickness(10, 0, 0, 0), new Thickness(17, 0, 0, 0)),
                    Size = ByIdiom(30, 52)
                };
                playerImage.SetBinding(CircleImage.ImageProperty, "Image");

                var nameLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontFamily = "MainFont"
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");

                var optionsButton = new ImageButton
                {
                    HorizontalOptions = LayoutOptions.End
                };
                // The options button's visibility and the swipe view's IsEnabled use the same
                // converter on the whole item, so both are governed by one rule.
                optionsButton.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding(".", converter: (IValueConverter)FindTemplateResource("PresenceListVisibility")));
                optionsButton.SetBinding(ImageButton.CommandParameterProperty, ".");
                // The row's binding context is the item, so the command is taken from the
                // BindingContext of the element named "TrainingDetails".
                optionsButton.SetBinding(ImageButton.CommandProperty,
                    new Binding("BindingContext.ChangePresenceCommand", source: FindByName("TrainingDetails")));
                optionsButton.Source = "option.png";
                optionsButton.HeightRequest = ByIdiom(25d, 43d);
                optionsButton.WidthRequest = ByIdiom(25d, 43d);
                optionsButton.VerticalOptions = LayoutOptions.Center;

                var rowLayout = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Spacing = ByIdiom(15d, 26d),
                    Padding = ByIdiom(new Thickness(10, 10, 10, 0), new Thickness(17, 17, 17, 0)),
                    Orientation = StackOrientation.Horizontal
                };
                rowLayout.Children.Add(playerImage);
                rowLayout.Children.Add(nameLabel);
                rowLayout.Children.Add(optionsButton);

                var swipeView = new SwipeView();
                // While this is false, the row cannot be swiped, so the "Obecny" button cannot be
                // reached.
                swipeView.SetBinding(VisualElement.IsEnabledProperty,
                    new Binding(".", converter: (IValueConverter)FindTemplateResource("PresenceListVisibility")));
                swipeView.RightItems = swipeItems;
                swipeView.Content = rowLayout;

                return swipeView;
            });
        }

        private object FindTemplateResource(string key)
        {
            // A key in the page's own dictionary shadows one with the same key at application
            // level.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private static T ByIdiom<T>(T phone, T tablet)
        {
            // Only Tablet gets the second value; phone, desktop and any other idiom get the first.
            // For example, ByIdiom(25d, 43d) is 43 on a tablet and 25 otherwise.
            return Device.Idiom == TargetIdiom.Tablet ? tablet : phone;
        }
    }
}
