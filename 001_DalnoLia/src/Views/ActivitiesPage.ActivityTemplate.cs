/*
 * Builds, in code, the list cell for one activity: a white grid with a top row holding the centred
 * title and content text and a bottom row showing the player's round avatar and name on the left
 * and a calendar icon with the date on the right, plus a "new" badge in the top-right corner.
 * Every value comes from bindings on the cell's binding context (IsNew, PlayerFirebase.Image,
 * PlayerFirebase.Name, DateString, Title, Content), so the bound item must expose these paths or
 * the views stay empty. Sizes, fonts and spacing use phone and tablet pairs, with the tablet value
 * roughly 1.7 times the phone one (for example 50 against 87). Tapping anywhere on the grid raises
 * the page's Activity_Tapped handler.
 */
using FFImageLoading.Forms;
using DalnoLia.Controls;
using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace DalnoLia.Views
{
    public partial class ActivitiesPage : ContentPage
    {
        /// <summary>
        /// Each call builds a separate view tree and tap recognizer, so each call yields a cell
        /// that shares no views with other rows.
        /// </summary>
        private ViewCell LoadDataTemplate()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            // The recognizer is attached to the grid, so the handler's sender is that grid, and
            // its BindingContext is the item shown in the cell.
            tapGestureRecognizer.Tapped += Activity_Tapped;

            // The negative margin pulls the badge out past the grid padding: on phone the padding
            // is 10 and the margin is -12, so the badge sits 2 units beyond the right and top
            // edges (4 on tablet, 17 against -21).
            var newImage = new CachedImage()
            {
                Source = "newActivity.png",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = new OnIdiom<double>()
                {
                    Phone = 50,
                    Tablet = 87
                },
                HeightRequest = new OnIdiom<double>()
                {
                    Phone = 50,
                    Tablet = 87
                },
                Margin = new OnIdiom<Thickness>()
                {
                    Phone = new Thickness(-12),
                    Tablet = new Thickness(-21)
                }
            };
            // The badge only appears for items whose IsNew is true.
            newImage.SetBinding(VisualElement.IsVisibleProperty, nameof(ActivityFirebase.IsNew));
            // Spanning both rows and all three columns lets End/Start alignment place the badge at
            // the corner of the whole cell. Because it is added to the grid first, the text stacks
            // are drawn over it where they overlap.
            Grid.SetRowSpan(newImage, 2);
            Grid.SetColumnSpan(newImage, 3);

            var playerImage = new CachedImage()
            {
                DownsampleToViewSize = true,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // A dotted path reads Image from the item's PlayerFirebase object, so the avatar
            // updates only if that nested object supports change notification.
            playerImage.SetBinding(CachedImage.SourceProperty, "PlayerFirebase.Image");

            // The corner radius is half the width and height (9 of 18, 15 of 30), which makes the
            // box a circle and clips the filled avatar to that circle.
            var box = new PancakeView()
            {
                StyleId = "Box",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.White,
                CornerRadius = new OnIdiom<CornerRadius>()
                {
                    Phone = new CornerRadius(9),
                    Tablet = new CornerRadius(15)
                },
                HeightRequest = new OnIdiom<double>()
                {
                    Phone = 18,
                    Tablet = 30
                },
                WidthRequest = new OnIdiom<double>()
                {
                    Phone = 18,
                    Tablet = 30
                },
                Content = playerImage
            };
            Grid.SetRow(box, 0);

            var playerNameLabel = new Label()
            {
                VerticalOptions = LayoutOptions.Center,
                FontSize = new OnIdiom<double>()
                {
                    Phone = 11,
                    Tablet = 19
                },
                FontFamily = "MainFontBold"
            };
            playerNameLabel.SetBinding(Label.TextProperty, "PlayerFirebase.Name");

            var dateLabel = new Label()
            {
                FontSize = new OnIdiom<double>()
                {
                    Phone = 11,
                    Tablet = 19
                },
                FontFamily = "MainFontBold"
            };
            dateLabel.SetBinding(Label.TextProperty, "DateString");

            // The left group uses StartAndExpand, so it takes the spare width and pushes the
            // calendar and date group to the right end of the row.
            var infoStack = new StackLayout()
            {
                Margin = new OnIdiom<Thickness>()
                {
                    Phone = new Thickness(5, 0, 0, 0),
                    Tablet = new Thickness(8, 0, 0, 0)
                },
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        Children =
                        {
                            box,
                            playerNameLabel
                        }
                    },
                    new StackLayout()
                    {
                        VerticalOptions = LayoutOptions.Center,
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.End,
                        Children =
                        {
                            new IconView()
                            {
                                // The icon is tinted a near-black colour and sized to match the
                                // date label's font size.
                                Foreground = Color.FromHex("111111"),
                                HeightRequest = new OnIdiom<double>()
                                {
                                    Phone = 11,
                                    Tablet = 19
                                },
                                WidthRequest = new OnIdiom<double>()
                                {
                                    Phone = 11,
                                    Tablet = 19
                                },
                                Source = "calendar.png"
                            },
                            dateLabel
                        }
                    }
                }
            };
            // The info row sits under the text and spans all three columns, so it uses the full
            // width of the cell.
            Grid.SetRow(infoStack, 1);
            Grid.SetColumnSpan(infoStack, 3);

            // The title is limited to two lines and the content to three, so long text is cut off
            // and the cell height stays bounded.
            var titleLabel = new Label()
            {
                FontSize = new OnIdiom<double>()
                {
                    Phone = 20,
                    Tablet = 35
                },
                HorizontalTextAlignment = TextAlignment.Center,
                MaxLines = 2,
                FontFamily = "MainFontBold"
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");

            var contentLabel = new Label()
            {
                FontSize = new OnIdiom<double>()
                {
                    Phone = 15,
                    Tablet = 26
                },
                TextColor = Color.FromHex("333333"),
                HorizontalTextAlignment = TextAlignment.Center,
                MaxLines = 3,
                FontFamily = "MainFont"
            };
            contentLabel.SetBinding(Label.TextProperty, "Content");

            var textStack = new StackLayout()
            {
                Padding = new OnIdiom<Thickness>()
                {
                    Phone = new Thickness(0, 10),
                    Tablet = new Thickness(0, 17)
                },
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = new OnIdiom<double>()
                {
                    Phone = 10,
                    Tablet = 17
                },
                Children =
                {
                    titleLabel,
                    contentLabel
                }
            };
            // Column 1 is the only star column, so the text block gets all the width the two Auto
            // columns leave.
            Grid.SetRow(textStack, 0);
            Grid.SetColumn(textStack, 1);

            // Both rows are Auto, so the cell height follows the text block plus the info row.
            // ColumnSpacing is a fixed 5 on both phone and tablet.
            var grid = new Grid()
            {
                BackgroundColor = Color.White,
                Padding = new OnIdiom<Thickness>()
                {
                    Phone = new Thickness(10),
                    Tablet = new Thickness(17)
                },
                ColumnSpacing = 5,
                RowDefinitions =
                {
                    new RowDefinition() { Height = GridLength.Auto },
                    new RowDefinition() { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition() { Width = GridLength.Auto },
                    new ColumnDefinition() { Width = GridLength.Star },
                    new ColumnDefinition() { Width = GridLength.Auto }
                },
                GestureRecognizers =
                {
                    tapGestureRecognizer
                },
                Children =
                {
                    newImage,
                    infoStack,
                    textStack
                }
            };

            return new ViewCell()
            {
                View = grid
            };
        }
    }
}
