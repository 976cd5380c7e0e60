/*
 * Builds the statistics page, gives the result and match lists the same Matches object as binding
 * context, and provides a data template that shows each item as a month heading above a match
 * card. The heading's visibility goes through a converter that GetResource looks up in the page
 * resources first and then in the application resources.
 */
using DalnoLia.Controls;
using DalnoLia.Models;
using Microcharts;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class LeagueTeamStatistics : ContentPage
	{
        public LeagueTeamStatistics ()
		{
			// This runs first because it creates ResultsList and MatchesList, which the next lines
			// use.
			InitializeComponent ();

			ResultsList.BindingContext = Matches;
            MatchesList.BindingContext = Matches;
		}

        // Month heading followed by a match card, used for the result and match lists.
        private DataTemplate CreateMonthMatchTemplate()
        {
            return new DataTemplate(() =>
            {
                // With IsEnabled false, the item's layout and its children ignore input.
                var layout = new StackLayout
                {
                    IsEnabled = false
                };

                var monthLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    FontFamily = "MainFontBold",
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new OnIdiom<Thickness> { Phone = new Thickness(20, 10, 20, 0), Tablet = new Thickness(35, 17, 35, 0) },
                    FontSize = new OnIdiom<double> { Phone = 15, Tablet = 26 },
                    TextColor = new Color(0.2, 0.2, 0.2, 1)
                };
                // Visibility depends on the item's Month value after the converter runs.
                monthLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Month", converter: GetResource("MatchesMonthsVisibilityLeagueResults") as IValueConverter));
                monthLabel.SetBinding(Label.TextProperty, new Binding("Month"));
                layout.Children.Add(monthLabel);

                var matchCard = new LeagueMatchCard();
                // The "." path binds the card to the whole item rather than to one of its
                // properties.
                matchCard.SetBinding(LeagueMatchCard.MatchProperty, new Binding("."));
                layout.Children.Add(matchCard);

                return layout;
            });
        }

        private object GetResource(string key)
        {
            // A page entry with the same key hides the application one.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            // The caller's as cast then gives a null converter.
            return null;
        }
	}
}
