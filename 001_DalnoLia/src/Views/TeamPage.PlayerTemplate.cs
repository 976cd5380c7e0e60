/*
 * Builds in code the row template for the team page's list. Each row is a ViewCell whose panel
 * stacks an optional group heading above a rounded, shadowed card. The card holds a dark top
 * strip, the shirt number, a circular photo, a two-line name and a rotated back.png image. Row
 * controls bind to the item's Number, IsPlayer, Image, Name1 and Name2, while the whole item
 * passes through two converters that decide the heading's visibility and text. Tapping a row sends
 * the item to OpenPlayerDetailsPageCommand, reached through the element named TeamPg. Colors and
 * converters come from GetStaticResource.
 */
using DalnoLia.Controls;
using DalnoLia.Models;

using Xamarin.Forms;

namespace DalnoLia.Views
{
    public partial class TeamPage : ContentPage
    {
        /// <summary>
        /// The factory runs once for each cell the list creates, so every row gets its own
        /// controls. OnIdiom values pick the phone or tablet size when they are applied.
        /// </summary>
        DataTemplate LoadDataTemplate() => new DataTemplate(() =>
        {
            var cell = new ViewCell();

            var panel = new StackLayout
            {
                Margin = new OnIdiom<Thickness> { Phone = new Thickness(10, 0), Tablet = new Thickness(25, 0) }
            };

            var groupLabel = new Label
            {
                Margin = new Thickness(10, 0, 0, -5),
                FontSize = new OnIdiom<double> { Phone = 20, Tablet = 35 },
            };

            // The type converter parses "7" the same way XAML would, giving a uniform radius of 7
            // on all four corners.
            var border = new Xamarin.Forms.PancakeView.PancakeView
            {
                Margin = new OnIdiom<Thickness> { Phone = new Thickness(10, 5), Tablet = new Thickness(10, 8) },
                BackgroundColor = Color.White,
                CornerRadius = (CornerRadius)new CornerRadiusTypeConverter().ConvertFromInvariantString("7"),
                Shadow = new Xamarin.Forms.PancakeView.DropShadow
                {
                    BlurRadius = 1f,
                }
            };

            // Row 0 is a fixed strip (5 on phone, 8 on tablet) for the top line, and row 1 sizes
            // to its content. The columns hold the number, the photo, the name (which takes the
            // remaining width) and the back image.
            var grid = new Grid
            {
                Padding = new OnIdiom<Thickness> { Phone = new Thickness(10, 0), Tablet = new Thickness(17, 0) },
                RowDefinitions = new OnIdiom<RowDefinitionCollection>
                {
                    Phone = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("5,auto"),
                    Tablet = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("8,auto"),
                },
                ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter()
                    .ConvertFromInvariantString("auto,auto,*,auto"),

            };

            // The negative horizontal margin matches the grid padding (10 on phone, 17 on tablet),
            // so the strip reaches both edges of the card.
            var topline = new BoxView
            {
                Margin = new OnIdiom<Thickness> { Phone = new Thickness(-10, 0), Tablet = new Thickness(-17, 0) },
                BackgroundColor = (Color)GetStaticResource("DarkColor"),
            };
            Grid.SetRow(topline, 0);
            Grid.SetColumnSpan(topline, 4);

            var numberLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = new OnIdiom<double> { Phone = 40, Tablet = 74 },
                FontSize = new OnIdiom<double> { Phone = 30, Tablet = 52 },
                FontFamily = "MainFont",
            };
            Grid.SetRow(numberLabel, 1);

            numberLabel.SetBinding(Label.TextProperty, new Binding("Number"));
            // The number and the back image are both bound to IsPlayer, so they appear only for
            // items where it is true.
            numberLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPlayer"));


            var playerImage = new CircleImage
            {
                Margin = new OnIdiom<Thickness> { Phone = new Thickness(0, 10), Tablet = new Thickness(0, 17) },
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Size = new OnIdiom<int> { Phone = 60, Tablet = 105 },
            };
            playerImage.SetBinding(CircleImage.ImageProperty, new Binding("Image"));
            Grid.SetRow(playerImage, 1);
            Grid.SetColumn(playerImage, 1);



            var playerLabel = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center,
                Margin = new OnIdiom<Thickness> { Phone = new Thickness(10, 0), Tablet = new Thickness(17, 0) },
            };
            Grid.SetRow(playerLabel, 1);
            Grid.SetColumn(playerLabel, 2);

            var name = new Label
            {
                TextColor = Color.FromHex("#333333"),
                MaxLines = 2,
                FontSize = new OnIdiom<double> { Phone = 17, Tablet = 29 },
                VerticalOptions = LayoutOptions.Center,
                FontFamily = "MainFont"
            };
            name.SetBinding(Label.TextProperty, new Binding("Name1"));

            var surname = new Label
            {
                TextColor = Color.FromHex("#333333"),
                MaxLines = 2,
                FontSize = new OnIdiom<double> { Phone = 17, Tablet = 29 },
                FontFamily = "MainFontBold",
                VerticalOptions = LayoutOptions.Center,
            };
            surname.SetBinding(Label.TextProperty, new Binding("Name2"));

            var backImage = new FFImageLoading.Forms.CachedImage
            {
                Source = "back.png",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = new OnIdiom<double> { Phone = 18, Tablet = 31 },
                HeightRequest = new OnIdiom<double> { Phone = 18, Tablet = 31 },
                Rotation = 180, 
                Margin = new Thickness(0, 10, 0, 0),
                IsEnabled = false,
            };
            // Spanning both rows centers the image vertically across the strip and the content
            // row. IsEnabled is false, so the image does not take input.
            Grid.SetColumn(backImage, 3);
            Grid.SetRowSpan(backImage, 2);
            backImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPlayer"));

            playerLabel.Children.Add(name);
            playerLabel.Children.Add(surname);

            grid.Children.Add(topline);
            grid.Children.Add(numberLabel);
            grid.Children.Add(playerImage);
            grid.Children.Add(playerLabel);
            grid.Children.Add(backImage);

            border.Content = grid;

            // The path "." hands the whole item to each converter, so the heading depends on the
            // item itself rather than on one property. A missing key yields a null converter, and
            // the binding then applies no conversion.
            groupLabel.SetBinding(IsVisibleProperty, new Binding(".", converter: (IValueConverter)GetStaticResource("PositionGroupVisibilityConverter")));

            groupLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)GetStaticResource("PositionGroupAliasConverter")));

            panel.Children.Add(groupLabel);
            panel.Children.Add(border);

            cell.View = panel;

            TapGestureRecognizer openPlayerTap = new TapGestureRecognizer();

            openPlayerTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            // The source is the element named TeamPg, so the command is looked up on that
            // element's BindingContext rather than on the row item. The parameter bound above is
            // the item itself.
            openPlayerTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenPlayerDetailsPageCommand", source: this.FindByName<Element>("TeamPg")));

            // The recognizer sits on the outer panel, so a tap on the group heading also opens the
            // player details.
            panel.GestureRecognizers.Add(openPlayerTap);

            return cell;
        });

        /// <summary>
        /// Page resources are searched before application resources, so a page key hides an
        /// application key with the same name. The method returns null when the key exists in
        /// neither.
        /// </summary>
        object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The null-conditional check covers the case where no Application.Current exists.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

    }
}
