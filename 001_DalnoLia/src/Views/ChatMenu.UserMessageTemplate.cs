using DalnoLia.Controls;
using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class ChatMenu : ContentPage
    {
        /// <summary>
        /// Builds the row template for a user's chat message: a white vertical stack holding an
        /// optional centered date header above the bound message control.
        /// </summary>
        private DataTemplate CreateUserMessageTemplate()
        {
            // The factory runs once for each created cell, so every row gets its own stack, label
            // and message control.
            return new DataTemplate(() =>
            {
                var stack = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Orientation = StackOrientation.Vertical,
                    Spacing = 5d
                };

                var dateLabel = new Label
                {
                    Margin = GetDateMargin(),
                    FontFamily = "MainFontBold",
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                // Visibility comes from Date passed through the shared converter, while the shown
                // text is DayMonth, so the converter alone decides which rows show a header.
                dateLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding(nameof(MessageFirebase.Date), converter: GetDateVisibilityConverter()));
                dateLabel.SetBinding(Label.TextProperty, nameof(MessageFirebase.DayMonth));
                stack.Children.Add(dateLabel);

                var userMessage = new UserMessage();
                // The "." path binds the whole item, not one of its properties.
                userMessage.SetBinding(UserMessage.MessageProperty, ".");
                stack.Children.Add(userMessage);

                // The cell is disabled so rows cannot be selected.
                return new ViewCell
                {
                    IsEnabled = false,
                    View = stack
                };
            });
        }

        /// <summary>
        /// On a phone the label gets 40 units of left and right margin and 5 of top and bottom, and
        /// any idiom other than phone or tablet gets no margin.
        /// </summary>
        private static Thickness GetDateMargin()
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    return new Thickness(40, 5);
                case TargetIdiom.Tablet:
                    return new Thickness(70, 8);
                default:
                    return new Thickness();
            }
        }

        private IValueConverter GetDateVisibilityConverter()
        {
            const string key = "ChatDateVisibilityConverter";
            // The page's own resources take precedence; otherwise the converter must exist in the
            // application resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (IValueConverter)value;
            return (IValueConverter)Application.Current.Resources[key];
        }
    }
}
