/*
 * Builds one row of a list item as a Grid with three columns: a short text, a small image and a
 * longer text, each bound to properties of the row's item. Tapping anywhere in the row calls
 * root.RemoveHostEvent_Tapped.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace DalnoLia.Views {
    public partial class MatchPage : ContentPage {
        private sealed partial class HostEventTemplate {
            internal object LoadDataTemplate() {
                var grid = new Grid();
                // Gives two fixed-width columns and one star column that takes the rest, e.g. 20,
                // 20 and the remaining width on a phone. On idioms with no value set, the string
                // is null.
                string columns = new OnIdiom<string> { Phone = "20,20,*", Tablet = "35,35,*" };
                // On a null string the grid keeps its default columns.
                if (columns != null) {
                    grid.ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(columns);
                }
                grid.ColumnSpacing = 3;

                var tapGestureRecognizer = new TapGestureRecognizer();
                // Binding "." passes the row's whole item as the parameter, so the handler knows
                // which event was tapped.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                tapGestureRecognizer.Tapped += root.RemoveHostEvent_Tapped;
                grid.GestureRecognizers.Add(tapGestureRecognizer);

                var shortContentLabel = new Label();
                Grid.SetColumn(shortContentLabel, 0);
                shortContentLabel.TextColor = new Color(0.2, 0.2, 0.2, 1);
                shortContentLabel.FontSize = new OnIdiom<double> { Phone = 13, Tablet = 22 };
                shortContentLabel.FontFamily = "MainFont";
                shortContentLabel.SetBinding(Label.TextProperty, new Binding("ShortContent"));
                grid.Children.Add(shortContentLabel);

                var eventImage = new CachedImage();
                Grid.SetColumn(eventImage, 1);
                // The image is square and narrower than its column, 15 in a 20-wide column on a
                // phone.
                eventImage.HeightRequest = new OnIdiom<double> { Phone = 15, Tablet = 26 };
                eventImage.WidthRequest = new OnIdiom<double> { Phone = 15, Tablet = 26 };
                eventImage.SetBinding(CachedImage.SourceProperty, new Binding("Image"));
                grid.Children.Add(eventImage);

                var contentLabel = new Label();
                // The text stops after two lines, so long content can't make the row taller.
                contentLabel.MaxLines = 2;
                Grid.SetColumn(contentLabel, 2);
                contentLabel.TextColor = new Color(0.2, 0.2, 0.2, 1);
                contentLabel.FontSize = new OnIdiom<double> { Phone = 13, Tablet = 22 };
                contentLabel.FontFamily = "MainFont";
                contentLabel.SetBinding(Label.TextProperty, new Binding("Content"));
                grid.Children.Add(contentLabel);

                return grid;
            }
        }
    }
}
