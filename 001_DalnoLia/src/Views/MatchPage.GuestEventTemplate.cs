/*
 * Builds the view for one guest-event row as a three-column grid: the event's Content text in a
 * stretching left column, its Image in a narrow middle column, and its ShortContent in a narrow
 * right column. Sizes and fonts switch between phone values and larger values for other idioms.
 * Tapping anywhere on the row hands the bound item to the handler on root.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace DalnoLia.Views
{
    public partial class MatchPage : ContentPage
    {
        private sealed partial class GuestEventTemplate
        {
            internal object LoadDataTemplate()
            {
                // Column 0 keeps the default star width and takes all leftover space, while
                // columns 1 and 2 are fixed at 20 units on phones and 35 otherwise.
                var grid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            {
                                new ColumnDefinition()
                            },
                            {
                                new ColumnDefinition {
                                Width = new GridLength(Device.Idiom == TargetIdiom.Phone ? 20 : 35, GridUnitType.Absolute)
                                }
                            },
                            {
                                new ColumnDefinition{
                                Width = new GridLength(Device.Idiom == TargetIdiom.Phone ? 20 : 35, GridUnitType.Absolute)
                                }
                            }
                        },
                    ColumnSpacing = 3,
                };
                var tapGesture = new TapGestureRecognizer();
                // Binding "." makes the command parameter the row's whole bound item, so the
                // Tapped handler can tell which event was tapped.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                tapGesture.Tapped += root.RemoveGuestEvent_Tapped;
                grid.GestureRecognizers.Add(tapGesture);
                // At 15 on phones and 26 otherwise, the image fits inside its 20- or 35-unit
                // column.
                var img = new CachedImage { HeightRequest = Device.Idiom == TargetIdiom.Phone ? 15 : 26, WidthRequest = Device.Idiom == TargetIdiom.Phone ? 15 : 26 };
                Grid.SetColumn(img, 1);
                img.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("Image"));
                grid.Children.Add(img);
                // End alignment pushes the text against the image column, and MaxLines 2 limits
                // how tall long content can make the row.
                var contentLabel = new Label
                {
                    HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End,
                    MaxLines = 2,
                    TextColor = Color.FromHex("#333333"),
                    FontSize = Device.Idiom == TargetIdiom.Phone ? 13 : 22,
                    FontFamily = "MainFont"
                };
                Grid.SetColumn(contentLabel, 0);
                contentLabel.SetBinding(Label.TextProperty, new Binding("Content"));
                grid.Children.Add(contentLabel);
                var shortContentLabel = new Label
                {
                    TextColor = Color.FromHex("#333333"),
                    FontSize = Device.Idiom == TargetIdiom.Phone ? 13 : 22,
                    FontFamily = "MainFont"
                };
                Grid.SetColumn(shortContentLabel, 2);
                shortContentLabel.SetBinding(Label.TextProperty, new Binding("ShortContent"));
                grid.Children.Add(shortContentLabel);
                // Each call builds a new grid, so every row gets its own views and tap recognizer.
                return grid;
            }
        }
    }
}
