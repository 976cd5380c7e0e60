/*
 * Builds a data template that shows a match event as two stacked labels, bound to its full text
 * and its short text.
 */
using DalnoLia.Models;
using Xamarin.Forms;


namespace DalnoLia.Views
{
    public partial class MatchPage : ContentPage
    {
        private DataTemplate CreateEventTemplate()
        {
            // The lambda runs each time the template is loaded, so each item gets its own labels
            // whose bindings read that item's binding context.
            return new DataTemplate(() =>
            {
                var content = new Label();
                // nameof keeps the binding path matched to the property name if it is renamed.
                content.SetBinding(Label.TextProperty, nameof(MatchEvent.Content));

                var shortContent = new Label();
                shortContent.SetBinding(Label.TextProperty, nameof(MatchEvent.ShortContent));

                return new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    Children =
                    {
                        content,
                        shortContent
                    }
                };
            });
        }
    }
}
