/*
 * Builds the per-item template for the past matches list: each item becomes a vertical stack
 * holding a month-and-year heading above a tappable match card, both bound to that item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DalnoLia.Controls;
using DalnoLia.Models;

namespace DalnoLia.Views
{
    public partial class MatchesPage : ContentPage
    {
        public void CreateDataTemplate()
        {
            // The factory runs once for each item view the list creates, so every item gets its
            // own label, card and gesture recognizer; the resource lookups also happen then.
            ItemTemplate = new DataTemplate(() =>
            {
                var dateMonthLabel = new Label()
                {
                    Margin = new OnIdiom<Thickness> { Phone = new Thickness(20, 10, 20, 0), Tablet = new Thickness(35, 17, 35, 0) },
                    FontSize = new OnIdiom<double> { Phone = 15, Tablet = 26 },
                    TextColor = Color.FromRgba(51, 51, 51, 255),
                    HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("End")
                };
                // Visibility comes from the item's DateString through a converter, while the text
                // comes from Date, so whether a heading shows is decided separately from what it
                // says.
                dateMonthLabel.SetBinding(Label.IsVisibleProperty, new Binding(path: "DateString", converter: (IValueConverter)Resources["PastMatchesMonthsVisibility"]));
                dateMonthLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: (IValueConverter)Resources["DateTimeToMonthAndYear"]));
                dateMonthLabel.FontFamily = "MainFontBold";
                dateMonthLabel.HorizontalOptions = LayoutOptions.End;

                var matchesStack = new StackLayout();

                matchesStack.Children.Add(dateMonthLabel);

                //Match Card
                var matchCardStack = new StackLayout();
                // The whole item goes to the converter, which decides whether this card is
                // enabled.
                matchCardStack.SetBinding(IsEnabledProperty, new Binding(".", converter: (IValueConverter)Resources["OpenTeamMatchConverter"]));
                var tapGestureMatch = new TapGestureRecognizer();
                // The item's own binding context is the match, so the command is taken from
                // MatchViewPage's binding context, and the tapped item itself is passed as the
                // parameter.
                tapGestureMatch.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(path: "BindingContext.OpenMatchDetailsCommand", source: MatchViewPage));
                tapGestureMatch.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(path: "."));
                matchCardStack.GestureRecognizers.Add(tapGestureMatch);
                var matchCard = new TeamMatchCard();
                matchCard.SetBinding(TeamMatchCard.TeamMatchProperty, new Binding(path: "."));

                matchCardStack.Children.Add(matchCard);
                matchesStack.Children.Add(matchCardStack);
                return matchesStack;
            });
        }
    }
}
