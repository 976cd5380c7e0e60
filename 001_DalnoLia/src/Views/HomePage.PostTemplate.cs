/*
 * Builds, in code, the view for one post card in the home page's list. Each child binds to the
 * current item's Image, DateString, Title and IsNew. The tap command is instead taken from the
 * page's own binding context, with the item itself as the parameter. The card is a two-column
 * grid: the image sits on the left, and the text stack and the "new" badge share the right column.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace DalnoLia.Views
{
    public partial class HomePage : ContentPage
    {
        private object CreatePostCard()
        {
            var openPostGesture = new TapGestureRecognizer();
            // The "." path passes the whole bound item, not one of its properties, to the command.
            openPostGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            // The source is HomePg, so the command resolves against the page's context rather than
            // the post item, which has no such command.
            openPostGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenPostPageCommand", source: HomePg));

            var postImage = new CachedImage
            {
                Aspect = Aspect.AspectFill
            };
            postImage.SetBinding(CachedImage.SourceProperty, new Binding("Image"));

            var dateLabel = new Label
            {
                MaxLines = 1,
                FontSize = new OnIdiom<double>
                {
                    Phone = 12,
                    Tablet = 21
                }
            };
            dateLabel.SetBinding(Label.TextProperty, new Binding("DateString"));

            // Looks in the page's resources first, then falls back to the application's. If
            // neither holds the key, the application indexer throws, and a non-Color value makes
            // the cast below fail.
            object lightColor;
            if (!Resources.TryGetValue("LightColor", out lightColor))
                lightColor = Application.Current.Resources["LightColor"];

            var titleLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                MaxLines = 3,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Start,
                FontSize = new OnIdiom<double>
                {
                    Phone = 18,
                    Tablet = 31
                },
                LineBreakMode = LineBreakMode.TailTruncation
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));

            var textStack = new StackLayout
            {
                Spacing = 0,
                Margin = new OnIdiom<Thickness>
                {
                    Phone = new Thickness(10, 5, 10, 5),
                    Tablet = new Thickness(17, 8, 17, 8)
                },
                Children =
                {
                    new StackLayout
                    {
                        // The date comes first, and the 2-unit-high BoxView expands to fill the
                        // remaining width, drawing a rule after the date.
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            dateLabel,
                            new BoxView
                            {
                                HeightRequest = 2d,
                                VerticalOptions = LayoutOptions.Center,
                                BackgroundColor = (Color)lightColor,
                                HorizontalOptions = LayoutOptions.FillAndExpand
                            }
                        }
                    },
                    titleLabel
                }
            };
            // The image keeps the default column 0, and the text goes in column 1.
            Grid.SetColumn(textStack, 1);

            var newBadge = new CachedImage
            {
                Margin = new Thickness(-2d),
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = new OnIdiom<double>
                {
                    Phone = 50,
                    Tablet = 87
                },
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = new OnIdiom<double>
                {
                    Phone = 50,
                    Tablet = 87
                },
                Source = ImageSource.FromFile("newActivity.png")
            };
            // The badge appears only while the item's IsNew is true.
            newBadge.SetBinding(IsVisibleProperty, new Binding("IsNew"));
            // The badge shares column 1 with the text stack. It is added after the stack, so it is
            // drawn on top of it.
            Grid.SetColumn(newBadge, 1);

            // The 5*,6* columns split the card's width 5:6; for example, a 330-wide grid gives 150
            // to the image and 180 to the text.
            var card = new PancakeView
            {
                Margin = new OnIdiom<Thickness>
                {
                    Phone = new Thickness(20, 0, 20, 10),
                    Tablet = new Thickness(35, 0, 35, 17)
                },
                Shadow = new DropShadow
                {
                    BlurRadius = 1f
                },
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = new CornerRadius(5),
                Content = new Grid
                {
                    ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("5*,6*"),
                    HeightRequest = new OnIdiom<double>
                    {
                        Phone = 110,
                        Tablet = 210
                    },
                    Children =
                    {
                        postImage,
                        textStack,
                        newBadge
                    }
                }
            };
            // The gesture sits on the card itself, so a tap anywhere on the image, text or badge
            // opens the post.
            card.GestureRecognizers.Add(openPostGesture);

            return card;
        }
    }
}
