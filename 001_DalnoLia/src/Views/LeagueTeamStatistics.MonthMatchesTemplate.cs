/*
 * Builds, in code, the item view for a list of a month's matches: a vertical stack holding a month
 * heading label and a match card. The label's text and visibility both bind to Month, with
 * visibility passed through a converter. That converter is looked up first in the resources of the
 * elements in parentValues, in array order, and only then in the application resources. So
 * parentValues must be set before LoadDataTemplate runs if a page-level resource is to take
 * precedence.
 */
using DalnoLia.Controls;
using Xamarin.Forms;

namespace DalnoLia.Views
{
    public partial class LeagueTeamStatistics : ContentPage
    {
        private sealed partial class MonthMatchesTemplate
        {
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var stackLayout = new StackLayout
                {
                    IsEnabled = false
                };

                var label = new Label
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    FontFamily = "MainFontBold",
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new OnIdiom<Thickness>
                    {
                        Phone = new Thickness(20, 10, 20, 0),
                        Tablet = new Thickness(35, 17, 35, 0)
                    },
                    FontSize = new OnIdiom<double>
                    {
                        Phone = 15,
                        Tablet = 26
                    },
                    TextColor = Color.FromHex("#333333")
                };
                // If no element and not the application holds this key, the final dictionary
                // indexer in FindResource throws.
                var visibilityConverter = (IValueConverter)FindResource("MatchesMonthsVisibilityLeagueResults");
                label.SetBinding(VisualElement.IsVisibleProperty, new Binding("Month", converter: visibilityConverter));
                label.SetBinding(Label.TextProperty, "Month");
                stackLayout.Children.Add(label);

                var countyMatchesCard = new LeagueMatchCard();
                // The "." path binds the card's Match to the whole list item rather than to one of
                // its properties.
                countyMatchesCard.SetBinding(LeagueMatchCard.MatchProperty, ".");
                stackLayout.Children.Add(countyMatchesCard);

                return stackLayout;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Non-visual parents, and elements without a dictionary or without the
                        // key, are skipped, so the first matching element wins.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
