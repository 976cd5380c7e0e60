/*
 * Builds the list-item template for messages from other chat participants. Each cell stacks a
 * centred date label above a SomebodyMessage view on a white background. The date label's margin
 * depends on the device type, and its converter is looked up in the page's resources and then in
 * the application's.
 */
using DalnoLia.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalnoLia.Controls;
using DalnoLia.Converters;
using DalnoLia.Models;
using Firebase.Database;
using Plugin.ImageResizer;
using Newtonsoft.Json;
using Microcharts;
using SkiaSharp;
using Xamarin.Essentials;
using Plugin.GoogleClient.Shared;

namespace DalnoLia.Views
{
    public partial class ChatMenu : ContentPage
    {
        private DataTemplate CreateSomebodyMessageTemplate()
        {
            // The factory runs for each cell the list creates, so the resource lookup and margin
            // choice are repeated per cell.
            return new DataTemplate(() =>
            {
                object dateConverter;
                // The application resources are checked only when the page has no entry and an
                // application exists.
                if (!Resources.TryGetValue("ChatDateVisibilityConverter", out dateConverter) && Application.Current != null)
                    Application.Current.Resources.TryGetValue("ChatDateVisibilityConverter", out dateConverter);

                Thickness dateMargin;
                // A phone gets 40 horizontal and 5 vertical; a tablet gets 70 and 8; any other
                // idiom gets zero margins.
                switch (Device.Idiom)
                {
                    case TargetIdiom.Phone:
                        dateMargin = new Thickness(40, 5);
                        break;
                    case TargetIdiom.Tablet:
                        dateMargin = new Thickness(70, 8);
                        break;
                    default:
                        dateMargin = default(Thickness);
                        break;
                }

                var dateLabel = new Label
                {
                    Margin = dateMargin,
                    FontFamily = "MainFontBold",
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                dateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Date", converter: dateConverter as IValueConverter));
                dateLabel.SetBinding(Label.TextProperty, "DayMonth");

                var message = new SomebodyMessage();
                // The "." path binds the whole item, not one property, to the message view.
                message.SetBinding(SomebodyMessage.MessageProperty, ".");

                var layout = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 5
                };
                layout.Children.Add(dateLabel);
                layout.Children.Add(message);

                // The cell is disabled, so tapping it does not act on the item.
                return new ViewCell
                {
                    IsEnabled = false,
                    View = layout
                };
            });
        }
    }
}
