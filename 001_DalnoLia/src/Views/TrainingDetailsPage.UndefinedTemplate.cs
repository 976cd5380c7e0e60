/*
 * Builds, in code, the DataTemplate for one row of a presence list. Each row is a swipe view: the
 * visible row holds a bound circular image, a name label and an options image button, and a right
 * swipe reveals two buttons wired to PresentAdminEdited_Clicked and AbsentAdminEdited_Clicked.
 * Sizes come from OnIdiom, while colours and the visibility converter come from FindResource. The
 * options button takes its command from the BindingContext of the element named "TrainingDetails",
 * looked up each time a row is built.
 */
using DalnoLia.Models;
using Xamarin.Essentials;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalnoLia.Controls;

namespace DalnoLia.Views
{
    public partial class TrainingDetailsPage : ContentPage
    {
        public TrainingDetailsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Picks the phone value or the tablet value from Device.Idiom. Every other idiom gets
        /// default(T), so on such devices OnIdiom(30, 52) gives 0 and each Thickness gives zero on
        /// all sides.
        /// </summary>
        private static T OnIdiom<T>(T phone, T tablet)
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    return phone;
                case TargetIdiom.Tablet:
                    return tablet;
                default:
                    return default(T);
            }
        }

        /// <summary>
        /// Page resources win over application resources. If neither has the key, the
        /// Application.Current.Resources indexer throws instead of returning null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private DataTemplate CreatePresenceItemTemplate()
        {
            // This factory runs once for each realized item, so each row gets new controls and its
            // own Clicked subscriptions.
            return new DataTemplate(() =>
            {
                var presentButton = new Button
                {
                    FontSize = OnIdiom(12d, 21d),
                    FontFamily = "MainFontBold",
                    Text = "Obecny",
                    TextColor = Color.White,
                    CornerRadius = 0,
                    Padding = OnIdiom(new Thickness(10), new Thickness(17)),
                    BackgroundColor = (Color)FindResource("DarkColor")
                };
                presentButton.Clicked += PresentAdminEdited_Clicked;
                // Binding "." sets CommandParameter to the row's whole bound item, not to one of
                // its properties.
                presentButton.SetBinding(Button.CommandParameterProperty, new Binding("."));

                var absentButton = new Button
                {
                    FontSize = OnIdiom(12d, 21d),
                    FontFamily = "MainFontBold",
                    Text = "Nie obecny",
                    TextColor = Color.White,
                    CornerRadius = 0,
                    Padding = OnIdiom(new Thickness(10), new Thickness(17)),
                    BackgroundColor = Color.FromRgb(189, 24, 22)
                };
                absentButton.Clicked += AbsentAdminEdited_Clicked;
                absentButton.SetBinding(Button.CommandParameterProperty, new Binding("."));

                var buttonsLayout = new StackLayout
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal
                };
                buttonsLayout.Children.Add(presentButton);
                buttonsLayout.Children.Add(absentButton);

                var swipeItems = new SwipeItems
                {
                    Mode = SwipeMode.Reveal
                };
                // Reveal mode keeps the buttons still while the row slides aside. The
                // SwipeItemView lets both buttons share one swipe item as a single horizontal
                // layout.
                swipeItems.Add(new SwipeItemView { Content = buttonsLayout });

                var playerImage = new CircleImage
                {
                    Margin = OnIdiom(new Thickness(10, 0, 0, 0), new Thickness(17, 0, 0, 0)),
                    Size = OnIdiom(30, 52)
                };
                playerImage.SetBinding(CircleImage.ImageProperty, new Binding("Image"));

                var nameLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontFamily = "MainFont"
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

                var optionsButton = new ImageButton
                {
                    HorizontalOptions = LayoutOptions.End,
                    Source = "option.png",
                    HeightRequest = OnIdiom(25d, 43d),
                    WidthRequest = OnIdiom(25d, 43d),
                    VerticalOptions = LayoutOptions.Center
                };
                // This uses the same converter over the whole item as the swipe view's IsEnabled
                // binding, so the options button and swiping are turned on or off by one rule.
                optionsButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", converter: (IValueConverter)FindResource("PresenceListVisibility")));
                optionsButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));
                // The path goes through the named element's BindingContext, so the command comes
                // from that context rather than from the row item. The row item is still passed in
                // as the parameter.
                optionsButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.ChangePresenceCommand", source: FindByName("TrainingDetails")));

                var rowLayout = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Spacing = OnIdiom(15d, 26d),
                    Padding = OnIdiom(new Thickness(10, 10, 10, 0), new Thickness(17, 17, 17, 0)),
                    Orientation = StackOrientation.Horizontal
                };
                rowLayout.Children.Add(playerImage);
                rowLayout.Children.Add(nameLabel);
                rowLayout.Children.Add(optionsButton);

                var swipeView = new SwipeView
                {
                    RightItems = swipeItems,
                    Content = rowLayout
                };
                // When the converter yields false, the row can't be swiped, so its two reveal
                // buttons can't be reached.
                swipeView.SetBinding(VisualElement.IsEnabledProperty, new Binding(".", converter: (IValueConverter)FindResource("PresenceListVisibility")));

                return swipeView;
            });
        }
    }
}
