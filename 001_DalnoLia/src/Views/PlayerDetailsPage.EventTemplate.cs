/*
 * Builds the item template for match events: each item is a vertically centred, zero-spacing stack
 * with a cached image above a centred label, both bound to paths named after MatchEvent properties
 * for content, font and visibility.
 */
using FFImageLoading.Forms;
using DalnoLia.Models;
using Microcharts;
using Newtonsoft.Json;
using SkiaSharp;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views{
    public partial class PlayerDetailsPage : ContentPage{

        private DataTemplate LoadDataTemplate()  {
            // The factory runs once for each item created, so every item gets its own stack, image
            // and label rather than sharing one instance.
            return new DataTemplate(() =>
            {
                StackLayout StackLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 0
                };



                // The height is 12 on phones and 21 on tablets; any other idiom gets the default
                // value of double.
                CachedImage Image = new CachedImage
                {
                    HeightRequest = new OnIdiom<double> { Phone = 12, Tablet = 21 }
                };
                Image.SetBinding(CachedImage.SourceProperty, nameof(MatchEvent.Image));
                StackLayout.Children.Add(Image);

                Image.SetBinding(CachedImage.IsVisibleProperty, nameof(MatchEvent.ImageVisibility));


                var MinuteLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    FontSize = new OnIdiom<double> { Phone = 12, Tablet = 21 }
                };
                MinuteLabel.SetBinding(Label.TextProperty, nameof(MatchEvent.ShortContent));

                MinuteLabel.SetBinding(Label.FontFamilyProperty, nameof(MatchEvent.MinuteFontFamily));

                // When both visibility bindings are false, the stack has no visible children.
                MinuteLabel.SetBinding(Label.IsVisibleProperty, nameof(MatchEvent.MinuteVisibility));

                StackLayout.Children.Add(MinuteLabel);

                return StackLayout;
            });
        }
    }
}
