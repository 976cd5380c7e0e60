/*
 * Builds, in code, a list cell for one conversation in the chat menu: an avatar, the other
 * player's name, a formatted date and the last message, above a thin separator line. Every size
 * comes from Idiom, which picks a phone or tablet value, and both value converters are looked up
 * through GetConverter. The bindings expect each item to expose PlayerFirebase (with Image and
 * Name), Date and Content. Tapping a row runs the page-level OpenChatWithCommand with that item's
 * PlayerFirebase as its parameter.
 */
using System.Reactive.Linq;
using Firebase.Database;
using Firebase.Database.Query;
using DalnoLia.Controls;
using DalnoLia.Converters;
using DalnoLia.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Newtonsoft.Json.JsonConvert;

namespace DalnoLia.Views
{
    public partial class ChatMenu : ContentPage
    {
        /// <summary>
        /// The OnIdiom is implicitly converted back to T on return, so the phone or tablet value is
        /// chosen for the current device at the moment of the call.
        /// </summary>
        static T Idiom<T>(T phone, T tablet)
        {
            return new OnIdiom<T> { Phone = phone, Tablet = tablet };
        }

        /// <summary>
        /// Checks the page's own resources first and falls back to the application dictionary. A
        /// key missing from both makes the indexer throw, and an entry that is not a converter
        /// makes the cast throw.
        /// </summary>
        IValueConverter GetConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (IValueConverter)value;
            return (IValueConverter)Application.Current.Resources[key];
        }

        ViewCell CreateLastMessageCell()
        {
            var grid = new Grid
            {
                BackgroundColor = Color.White,
                Padding = Idiom(new Thickness(20, 0), new Thickness(35, 0)),
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            // There are four rows: a top spacer, the name and date row, the message row, and the
            // separator row.
            grid.RowDefinitions.Add(new RowDefinition { Height = Idiom<GridLength>(16, 28) });
            grid.RowDefinitions.Add(new RowDefinition { Height = Idiom<GridLength>(20, 35) });
            grid.RowDefinitions.Add(new RowDefinition { Height = Idiom<GridLength>(28, 49) });
            grid.RowDefinitions.Add(new RowDefinition { Height = Idiom<GridLength>(16, 28) });

            // A fixed avatar column; the two star columns share the remaining width equally
            // between name and date.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = Idiom<GridLength>(48, 84) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "PlayerFirebase");
            // The command source is the element named "ChatPagee" and not the cell's item, so the
            // command comes from the page's binding context.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenChatWithCommand", source: this.FindByName("ChatPagee")));
            grid.GestureRecognizers.Add(tap);

            var avatar = new CircleImage
            {
                Size = Idiom(45, 78),
                HeightRequest = Idiom(45d, 78d),
                WidthRequest = Idiom(45d, 78d)
            };
            avatar.SetBinding(CircleImage.ImageProperty, "PlayerFirebase.Image");
            Grid.SetRow(avatar, 1);
            Grid.SetColumn(avatar, 0);
            // Spanning rows 1 and 2 gives the avatar 20+28=48 units on phone, enough for its size
            // of 45, or 35+49=84 on tablet for 78.
            Grid.SetRowSpan(avatar, 2);
            grid.Children.Add(avatar);

            var nameLabel = new Label
            {
                Margin = Idiom(new Thickness(10, 0, 0, 0), new Thickness(17, 0, 0, 0)),
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Idiom(13d, 22d)
            };
            nameLabel.SetBinding(Label.TextProperty, "PlayerFirebase.Name");
            Grid.SetRow(nameLabel, 1);
            Grid.SetColumn(nameLabel, 1);
            grid.Children.Add(nameLabel);

            var dateLabel = new Label
            {
                Margin = Idiom(new Thickness(0, 0, 10, 0), new Thickness(0, 0, 17, 0)),
                VerticalOptions = LayoutOptions.Center,
                FontFamily = "MainFont",
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = Idiom(12d, 21d)
            };
            dateLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: GetConverter("ConversationDateLabelConverter")));
            Grid.SetRow(dateLabel, 1);
            Grid.SetColumn(dateLabel, 2);
            grid.Children.Add(dateLabel);

            var contentLabel = new Label
            {
                Margin = Idiom(new Thickness(10, 0, 0, 0), new Thickness(17, 0, 0, 0)),
                VerticalOptions = LayoutOptions.Center,
                FontSize = Idiom(12d, 21d),
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // The font is chosen from the whole item, bound with ".", rather than from one
            // property.
            contentLabel.SetBinding(Label.FontFamilyProperty, new Binding(".", converter: GetConverter("NewMessageConverter")));
            contentLabel.SetBinding(Label.TextProperty, "Content");
            Grid.SetRow(contentLabel, 2);
            Grid.SetColumn(contentLabel, 1);
            Grid.SetColumnSpan(contentLabel, 2);
            grid.Children.Add(contentLabel);

            var separator = new BoxView
            {
                BackgroundColor = Color.FromRgb(238, 239, 244),
                Margin = Idiom(new Thickness(0, 15, 0, 0), new Thickness(0, 26, 0, 0))
            };
            Grid.SetRow(separator, 3);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 3);
            grid.Children.Add(separator);

            return new ViewCell { View = grid };
        }
    }
}
