/*
 * Builds, in code, the row template for a presence list in which each item appears as a swipeable
 * row. The visible row shows the item's image, its name and an option button whose command comes
 * from the binding context of the element named "MatchDetails". Swiping reveals two buttons that
 * pass the row's item to the page's present and absent click handlers. The template's resource
 * lookups go through FindStaticResource, which checks the page's resources before the
 * application's.
 */
using FFImageLoading;
using FFImageLoading.Forms;
using DalnoLia.Controls;
using DalnoLia.Helpers;
using DalnoLia.Models;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class MatchPage : ContentPage
    {
        private DataTemplate CreatePresenceItemTemplate()
        {
            // The factory overload calls LoadPresenceItem for each row the list creates, so every
            // row gets its own controls and bindings.
            return new DataTemplate(LoadPresenceItem);
        }

        private object LoadPresenceItem()
        {
            var swipeView = new SwipeView();
            // The whole item, passed through the "PresenceListVisibility" converter, decides
            // whether the row can be swiped. The same converter controls whether the option button
            // is visible.
            swipeView.SetBinding(VisualElement.IsEnabledProperty,
                new Binding(".", converter: (IValueConverter)FindStaticResource("PresenceListVisibility")));

            // In Reveal mode the content slides aside and the buttons stay uncovered until the row
            // is closed again.
            var swipeItems = new SwipeItems { Mode = SwipeMode.Reveal };
            var swipeItemView = new SwipeItemView();
            var buttonsLayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal
            };

            var presentButton = new Button
            {
                FontSize = new OnIdiom<double> { Phone = 12, Tablet = 21 },
                FontFamily = "MainFontBold",
                Text = "Obecny",
                TextColor = Color.White,
                CornerRadius = 0,
                Padding = new OnIdiom<Thickness> { Phone = new Thickness(10), Tablet = new Thickness(17) },
                BackgroundColor = (Color)FindStaticResource("DarkColor")
            };
            presentButton.Clicked += PresentAdminEdited_Clicked;
            // Binding "." sets the button's CommandParameter to the row's own item, so the Clicked
            // handler can read it from the sending button.
            presentButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            buttonsLayout.Children.Add(presentButton);

            var absentButton = new Button
            {
                FontSize = new OnIdiom<double> { Phone = 12, Tablet = 21 },
                FontFamily = "MainFontBold",
                Text = "Nie obecny",
                TextColor = Color.White,
                CornerRadius = 0,
                Padding = new OnIdiom<Thickness> { Phone = new Thickness(10), Tablet = new Thickness(17) },
                BackgroundColor = Color.FromHex("#BD1816")
            };
            absentButton.Clicked += AbsentAdminEdited_Clicked;
            absentButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            buttonsLayout.Children.Add(absentButton);

            swipeItemView.Content = buttonsLayout;
            swipeItems.Add(swipeItemView);
            // RightItems are uncovered by swiping the row toward the left.
            swipeView.RightItems = swipeItems;

            var rowLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Spacing = new OnIdiom<double> { Phone = 15, Tablet = 26 },
                Padding = new OnIdiom<Thickness> { Phone = new Thickness(10, 5), Tablet = new Thickness(17, 8) },
                Orientation = StackOrientation.Horizontal
            };

            var playerImage = new CircleImage
            {
                Margin = new OnIdiom<Thickness> { Phone = new Thickness(10, 0, 0, 0), Tablet = new Thickness(17, 0, 0, 0) },
                Size = new OnIdiom<int> { Phone = 30, Tablet = 52 }
            };
            // CircleImage exposes its picture through ImageProperty, which is bound here to the
            // item's Image member.
            playerImage.SetBinding(CircleImage.ImageProperty, new Binding("Image"));
            rowLayout.Children.Add(playerImage);

            var nameLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontFamily = "MainFont"
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            rowLayout.Children.Add(nameLabel);

            var optionButton = new ImageButton
            {
                HorizontalOptions = LayoutOptions.End
            };
            optionButton.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(".", converter: (IValueConverter)FindStaticResource("PresenceListVisibility")));
            optionButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
            // The binding source is the named page element rather than the row, so the command
            // comes from the page-level binding context while the parameter is still the row item.
            optionButton.SetBinding(ImageButton.CommandProperty,
                new Binding("BindingContext.ChangePresenceCommand", source: this.FindByName<Element>("MatchDetails")));
            optionButton.Source = ImageSource.FromFile("option.png");
            optionButton.HeightRequest = new OnIdiom<double> { Phone = 25, Tablet = 43 };
            optionButton.WidthRequest = new OnIdiom<double> { Phone = 25, Tablet = 43 };
            optionButton.VerticalOptions = LayoutOptions.Center;
            rowLayout.Children.Add(optionButton);

            swipeView.Content = rowLayout;
            return swipeView;
        }

        /// <summary>
        /// Page resources are checked first, then the application's resources. The method returns
        /// null when neither holds the key; for example, "DarkColor" defined only at application
        /// level is still found.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            object appValue = null;
            Application.Current?.Resources?.TryGetValue(key, out appValue);
            return appValue;
        }
    }
}
