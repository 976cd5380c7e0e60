/*
 * Builds, in code, the row template for a player's list of matches. Each row is a two-row,
 * five-column grid with the date, the host and guest teams with logos, a sideways-scrolling strip
 * of the player's events, both scores and a coloured result badge. Every size comes from ByIdiom,
 * so phones and tablets get different measurements. Each row binds to its match item: a converter
 * on the item sets IsEnabled, and a tap runs the page's OpenMatchDetailsCommand with that item.
 * Each event in the strip is drawn with LoadDataTemplate.
 */
using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class PlayerDetailsPage : ContentPage
    {
        /// <summary>
        /// Returns an OnIdiom&lt;T&gt;, which is converted implicitly to T at the return, so the
        /// phone or tablet value is chosen from Device.Idiom on each call. For example,
        /// ByIdiom(25d, 43d) gives 25 on a phone and 43 on a tablet.
        /// </summary>
        private static T ByIdiom<T>(T phone, T tablet)
        {
            return new OnIdiom<T> { Phone = phone, Tablet = tablet };
        }

        private DataTemplate CreateMatchTemplate()
        {
            // The factory lambda runs for each item the template renders, so every row gets its
            // own controls, bindings and tap recognizer.
            return new DataTemplate(() =>
            {
                // Columns from left to right: date, team names, event strip, scores and result
                // badge. On a phone the fixed columns take 56 + 140 + 50 units, the score column
                // sizes to its text, and the event strip fills the rest.
                var grid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    Margin = ByIdiom(new Thickness(0, 10, 0, 0), new Thickness(0, 17, 0, 0)),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = ByIdiom(25d, 43d) },
                        new RowDefinition { Height = ByIdiom(25d, 43d) }
                    },

                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = ByIdiom(56d, 98d) },
                        new ColumnDefinition { Width = ByIdiom(140d, 245d) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = ByIdiom(50d, 87d) }
                    }
                };

                // The converter is looked up in the page's own resources first and then in the
                // application's resources, so a page-level entry takes precedence over the shared
                // one.
                object openTeamMatchConverter;
                if (!Resources.TryGetValue("OpenTeamMatchConverter", out openTeamMatchConverter))
                    openTeamMatchConverter = Application.Current.Resources["OpenTeamMatchConverter"];
                // The path "." passes the whole match item to the converter, which decides from it
                // whether the row is enabled.
                grid.SetBinding(VisualElement.IsEnabledProperty, new Binding(".", converter: (IValueConverter)openTeamMatchConverter));

                var gr = new TapGestureRecognizer();
                // The tapped row's match item becomes the parameter of the command.
                gr.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", mode: BindingMode.Default));
                // The row's binding context is the match item, so the command is taken from the
                // BindingContext of the element named "PlayerPage". That element is found when the
                // template is built, not when the row is tapped.
                gr.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenMatchDetailsCommand", mode: BindingMode.Default, source: FindByName("PlayerPage")));

                grid.GestureRecognizers.Add(gr);

                var DateLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    FontFamily = "MainFont",
                    FontSize = ByIdiom(12d, 21d),
                    HorizontalTextAlignment = TextAlignment.Center,
                };
                // No column is set, so the date sits in column 0 and spans both rows.
                DateLabel.SetBinding(Label.TextProperty, new Binding("ShortDate", mode: BindingMode.Default));
                DateLabel.SetValue(Grid.RowSpanProperty, 2);
                grid.Children.Add(DateLabel);
                var sl1 = new StackLayout
                {
                    Spacing = 2,
                    Orientation = StackOrientation.Horizontal
                };
                // The host team goes in row 0, column 1, and the guest team goes below it in row
                // 1, column 1.
                sl1.SetValue(Grid.RowProperty, 0);
                sl1.SetValue(Grid.ColumnProperty, 1);
                sl1.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);

                var HostImage = new FFImageLoading.Forms.CachedImage { HeightRequest = ByIdiom(20d, 35d), WidthRequest = ByIdiom(20d, 35d) };
                HostImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("HostLogo", mode: BindingMode.Default));
                sl1.Children.Add(HostImage);

                var HostNameLabel = new Label
                {
                    FontFamily = "MainFont"
                    ,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = ByIdiom(12d, 21d)
                };
                HostNameLabel.SetBinding(Label.TextProperty, new Binding("Host", mode: BindingMode.Default));
                sl1.Children.Add(HostNameLabel);
                grid.Children.Add(sl1);
                var sl2 = new StackLayout
                {
                    Spacing = 2,
                    Orientation = StackOrientation.Horizontal
                };
                // The guest stack mirrors the host stack in row 1 of the same column.
                sl2.SetValue(Grid.RowProperty, 1);

                sl2.SetValue(Grid.ColumnProperty, 1);

                sl2.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);

                var GuestImage = new FFImageLoading.Forms.CachedImage { HeightRequest = ByIdiom(20d, 35d), WidthRequest = ByIdiom(20d, 35d) };
                GuestImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("GuestLogo", mode: BindingMode.Default));
                sl2.Children.Add(GuestImage);

                var GuestNameLabel = new Label
                {
                    FontFamily = "MainFont"
                   ,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = ByIdiom(12d, 21d)
                };
                GuestNameLabel.SetBinding(Label.TextProperty, new Binding("Guest", mode: BindingMode.Default));
                sl2.Children.Add(GuestNameLabel);
                grid.Children.Add(sl2);

                // Sits in the star column and spans both rows. It scrolls sideways with no visible
                // bar, so a long list of events can be swiped instead of being cut off.
                ScrollView PlayerEventsScrollView = new ScrollView { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.CenterAndExpand, HorizontalScrollBarVisibility = ScrollBarVisibility.Never, Orientation = ScrollOrientation.Horizontal, Margin = ByIdiom(new Thickness(5, 0), new Thickness(8, 0)) };
                PlayerEventsScrollView.SetValue(Grid.RowSpanProperty, 2);
                PlayerEventsScrollView.SetValue(Grid.ColumnProperty, 2);

                var PlayerEventsStack = new StackLayout { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, Orientation = StackOrientation.Horizontal, Padding = ByIdiom(new Thickness(5, 0), new Thickness(8, 0)) };
                // BindableLayout creates one child per entry in the item's PlayerEvents, using the
                // template from LoadDataTemplate.
                PlayerEventsStack.SetBinding(BindableLayout.ItemsSourceProperty, "PlayerEvents");
                BindableLayout.SetItemTemplate(PlayerEventsStack, LoadDataTemplate());

                PlayerEventsScrollView.Content = PlayerEventsStack;
                grid.Children.Add(PlayerEventsScrollView);

                var HostGoalsLabel = new Label
                {
                    FontFamily = "MainFont",
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = ByIdiom(12d, 21d)
                };
                HostGoalsLabel.SetBinding(Label.TextProperty, new Binding("HostGoals", mode: BindingMode.Default));

                // No row is set, so the host score goes in row 0 of column 3, next to the host
                // name.
                HostGoalsLabel.SetValue(Grid.ColumnProperty, 3);

                grid.Children.Add(HostGoalsLabel);

                var GuestGoalsLabel = new Label
                {
                    FontFamily = "MainFont",
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = ByIdiom(12d, 21d)
                };

                GuestGoalsLabel.SetBinding(Label.TextProperty, new Binding("GuestGoals", mode: BindingMode.Default));
                // The guest score goes in row 1, below the host score and next to the guest name.
                GuestGoalsLabel.SetValue(Grid.RowProperty, 1);
                GuestGoalsLabel.SetValue(Grid.ColumnProperty, 3);

                grid.Children.Add(GuestGoalsLabel);
                // The background of the Frame is bound to WinLoseDrawColor, so the badge colour
                // follows the match result, while the text stays white.
                var innerSl = new Frame { HasShadow = false };
                innerSl.SetBinding(VisualElement.BackgroundColorProperty, new Binding("WinLoseDrawColor", mode: BindingMode.Default));

                // A 1-unit padding keeps the label inside the 20×20 (phone) or 35×35 (tablet)
                // badge.
                innerSl.Padding = new Thickness(1);
                innerSl.HeightRequest = ByIdiom(20d, 35d);
                innerSl.WidthRequest = ByIdiom(20d, 35d);
                innerSl.SetValue(Grid.RowSpanProperty, 2);
                innerSl.SetValue(Grid.ColumnProperty, 4);
                innerSl.HorizontalOptions = LayoutOptions.Center;
                innerSl.VerticalOptions = LayoutOptions.Center;

                var WinLoseDraw = new Label();
                // The converter turns the string "Center" into TextAlignment.Center.
                WinLoseDraw.SetValue(Label.HorizontalTextAlignmentProperty, new TextAlignmentConverter().ConvertFromInvariantString("Center"));
                WinLoseDraw.SetValue(Label.FontFamilyProperty, "MainFontBold");
                WinLoseDraw.SetBinding(Label.TextProperty, new Binding("WinLoseDraw", mode: BindingMode.Default));
                WinLoseDraw.SetValue(Label.TextColorProperty, Color.White);
                WinLoseDraw.FontSize = ByIdiom(12d, 21d);
                WinLoseDraw.VerticalTextAlignment = TextAlignment.Center;
                innerSl.Content = WinLoseDraw;
                grid.Children.Add(innerSl);

                // The grid is the root of the template, so it is the element that receives the
                // match item as its binding context.
                return grid;
            });
        }
    }
}
