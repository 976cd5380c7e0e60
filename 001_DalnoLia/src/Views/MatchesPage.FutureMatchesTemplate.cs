/*
 * Builds in code the view for one item of a future-matches list: a month heading label stacked
 * above a tappable match card. LoadDataTemplate creates the views and binds them to the item. It
 * gets value converters through FindResource and gets the page element through FindByName. Both
 * helpers walk parentValues in order, so the first parent that holds the key or name wins.
 */
using DalnoLia.Controls;
using Xamarin.Forms;

namespace DalnoLia.Views
{
    public partial class MatchesPage : ContentPage
    {
        private sealed partial class FutureMatchesTemplate
        {
            internal object LoadDataTemplate()
            {
                var monthLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    FontFamily = "MainFontBold",
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new OnIdiom<Thickness> { Phone = new Thickness(20, 10, 20, 0), Tablet = new Thickness(35, 17, 35, 0) },
                    FontSize = new OnIdiom<double> { Phone = 15, Tablet = 26 },
                    TextColor = new Color(0.2, 0.2, 0.2, 1.0)
                };
                // Visibility is computed from DateString while the text comes from Date, so the
                // converter decides which items show a month heading.
                monthLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("DateString", converter: (IValueConverter)FindResource("FutureMatchesMonthsVisibility")));
                monthLabel.SetBinding(Label.TextProperty,
                    new Binding("Date", converter: (IValueConverter)FindResource("DateTimeToMonthAndYear")));

                var matchLayout = new StackLayout();
                // The binding path "." passes the whole item to the converter, which turns it into
                // the card's enabled state.
                matchLayout.SetBinding(VisualElement.IsEnabledProperty,
                    new Binding(".", converter: (IValueConverter)FindResource("OpenTeamMatchConverter")));

                var openMatchGesture = new TapGestureRecognizer();
                openMatchGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                // The item is this view's binding context, so the command is read from the named
                // page's BindingContext instead; the parameter is the item itself.
                openMatchGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.OpenMatchDetailsCommand", source: FindByName("MatchViewPage")));
                matchLayout.GestureRecognizers.Add(openMatchGesture);

                var matchCard = new TeamMatchCard();
                matchCard.SetBinding(TeamMatchCard.TeamMatchProperty, new Binding("."));
                matchLayout.Children.Add(matchCard);

                var all = new StackLayout();
                all.Children.Add(monthLabel);
                all.Children.Add(matchLayout);
                return all;
            }

            /// <summary>
            /// Each parent's own Resources are checked, or the parent itself when it is a
            /// ResourceDictionary, before application resources. If no key is found, null is
            /// returned and the binding gets no converter.
            /// </summary>
            private object FindResource(string key)
            {
                object value;
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out value))
                            return value;
                        if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out value))
                            return value;
                    }
                }
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                return null;
            }

            /// <summary>
            /// Only Element parents are searched, and the first non-null hit is returned.
            /// </summary>
            private object FindByName(string name)
            {
                if (parentValues == null)
                    return null;
                foreach (var parent in parentValues)
                {
                    if (parent is Element element)
                    {
                        var found = element.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                return null;
            }
        }
    }
}
