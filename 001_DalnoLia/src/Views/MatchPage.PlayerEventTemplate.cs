/*
 * Builds a data template for a match event: a zero-spacing vertical stack holding an image bound
 * to the event's Image, above a centered bold label bound to its ShortContent, with sizes chosen
 * separately for phone and tablet.
 */
using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;

namespace DalnoLia.Views
{
    public partial class MatchPage : ContentPage
    {
        private DataTemplate CreatePlayerEventTemplate()
        {
            // The factory lambda runs for each templated item, so every item gets its own layout,
            // image and label.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Spacing = 0
                };

                var image = new CachedImage
                {
                    HeightRequest = new OnIdiom<double> { Phone = 14, Tablet = 24 }
                };
                // Binding paths resolve against the item's BindingContext, which is expected to be
                // a MatchEvent.
                image.SetBinding(CachedImage.SourceProperty, nameof(MatchEvent.Image));
                layout.Children.Add(image);

                var label = new Label
                {
                    FontFamily = "MainFontBold",
                    FontSize = new OnIdiom<double> { Phone = 12, Tablet = 21 },
                    HorizontalOptions = LayoutOptions.Center
                };
                label.SetBinding(Label.TextProperty, nameof(MatchEvent.ShortContent));
                layout.Children.Add(label);

                return layout;
            });
        }
    }
}
