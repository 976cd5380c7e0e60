/*
 * Builds, in code, the row template for a list of players. Each item is a swipe view whose
 * revealed right-side button raises a page click handler, around a horizontal row with a round
 * image, a name label and an options button that runs a command taken from the element named
 * "MatchDetails". Every control gets the row's item itself as binding source or command parameter.
 * Converters are found by key through FindResource.
 */
using Xamarin.Forms;
using DalnoLia.Controls;

namespace DalnoLia.Views
{
    public partial class MatchPage : ContentPage
    {
        private sealed partial class PresentPlayerTemplate
        {
            internal object LoadDataTemplate()
            {
                var swipeView = new SwipeView();
                // The converter receives the whole item. If the key is missing or not a converter,
                // the "as" cast yields null and the binding passes the item unconverted.
                swipeView.SetBinding(VisualElement.IsEnabledProperty, new Binding(".", converter: FindResource("PresenceListVisibility") as IValueConverter));

                // In Reveal mode a swipe uncovers the button and leaves it showing until closed,
                // rather than acting at once.
                var swipeItems = new SwipeItems { Mode = SwipeMode.Reveal };

                var absentButton = new Button
                {
                    FontSize = new OnIdiom<double> { Phone = 12, Tablet = 21 },
                    FontFamily = "MainFontBold",
                    Text = "Nie obecny",
                    TextColor = Color.White,
                    CornerRadius = 0,
                    Padding = new OnIdiom<Thickness> { Phone = 10, Tablet = 17 },
                    BackgroundColor = Color.FromRgba(189, 24, 22, 255)
                };
                // The click goes to the page's handler, not to a command, while the bound
                // CommandParameter puts the row's item on the button itself.
                absentButton.Clicked += root.AbsentAdminEdited_Clicked;
                absentButton.SetBinding(Button.CommandParameterProperty, ".");

                swipeItems.Add(new SwipeItemView { Content = absentButton });
                swipeView.RightItems = swipeItems;

                var stackLayout = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Spacing = new OnIdiom<double> { Phone = 15, Tablet = 26 },
                    Padding = new OnIdiom<Thickness> { Phone = new Thickness(10, 5), Tablet = new Thickness(17, 8) },
                    Orientation = StackOrientation.Horizontal
                };

                var circleImage = new CircleImage
                {
                    Margin = new OnIdiom<Thickness> { Phone = new Thickness(10, 0, 0, 0), Tablet = new Thickness(17, 0, 0, 0) },
                    Size = new OnIdiom<int> { Phone = 30, Tablet = 52 }
                };
                circleImage.SetBinding(CircleImage.ImageProperty, "Image");
                stackLayout.Children.Add(circleImage);

                var label = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontFamily = "MainFont"
                };
                label.SetBinding(Label.TextProperty, "Name");
                stackLayout.Children.Add(label);

                var imageButton = new ImageButton
                {
                    HorizontalOptions = LayoutOptions.End
                };
                // The same converter drives both this button's visibility and the swipe's enabled
                // state, so both follow one item state.
                imageButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", converter: FindResource("PresenceListVisibility") as IValueConverter));
                imageButton.SetBinding(ImageButton.CommandParameterProperty, ".");
                // The template's binding context is the item, so the command is read from the
                // BindingContext of the named element instead.
                imageButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.ChangePresenceCommand", source: root.FindByName("MatchDetails")));
                imageButton.Source = "option.png";
                imageButton.HeightRequest = new OnIdiom<double> { Phone = 25, Tablet = 43 };
                imageButton.WidthRequest = new OnIdiom<double> { Phone = 25, Tablet = 43 };
                imageButton.VerticalOptions = LayoutOptions.Center;
                stackLayout.Children.Add(imageButton);

                swipeView.Content = stackLayout;
                return swipeView;
            }

            private object FindResource(string key)
            {
                // Page resources are searched first, so a page key hides an application key of the
                // same name.
                if (root.Resources.TryGetValue(key, out object value))
                    return value;
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                // Null means no match in either dictionary; callers cast with "as" and get no
                // converter.
                return null;
            }
        }
    }
}
