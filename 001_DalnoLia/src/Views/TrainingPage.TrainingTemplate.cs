/*
 * Builds, in code, the item template for the training list: each item becomes a tappable vertical
 * stack with a month header above a training card, both bound to the item itself. Tapping passes
 * the item to a command taken from the page's binding context. Converters are resolved by key
 * through page, then application, resources.
 */
using DalnoLia.Controls;
using DalnoLia.Models;
using Lottie.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
// ReSharper disable UseObjectOrCollectionInitializer

namespace DalnoLia.Views
{
    public partial class TrainingPage : ContentPage
    {
        private DataTemplate CreateTrainingTemplate()
        {
            // The factory runs once per realized item, so each item gets its own views and tap
            // recognizer.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout { Spacing = 0 };

                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                // The source is the page, so the command comes from the page's binding context
                // rather than from the list item.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenTrainingsDetails", source: this));
                layout.GestureRecognizers.Add(tap);

                var monthLabel = new Label();
                monthLabel.HorizontalTextAlignment = TextAlignment.End;
                monthLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Month", converter: FindConverter("FutureTrainingsDateVisibility")));
                monthLabel.FontFamily = "MainFontBold";
                monthLabel.HorizontalOptions = LayoutOptions.End;
                // Only Phone and Tablet set margin and size; any other idiom keeps the label
                // defaults.
                switch (Device.Idiom)
                {
                    case TargetIdiom.Phone:
                        monthLabel.Margin = new Thickness(20, 10, 20, 0);
                        monthLabel.FontSize = 15;
                        break;
                    case TargetIdiom.Tablet:
                        monthLabel.Margin = new Thickness(35, 17, 35, 0);
                        monthLabel.FontSize = 26;
                        break;
                }
                // Dark grey, 0.2 on each channel, fully opaque.
                monthLabel.TextColor = new Color(0.2, 0.2, 0.2, 1);
                monthLabel.SetBinding(Label.TextProperty, new Binding("Month"));
                layout.Children.Add(monthLabel);

                var card = new TrainingCard();
                card.SetBinding(TrainingCard.TrainingProperty, new Binding("."));
                card.SetValue(TrainingCard.PresenceProperty, true);
                layout.Children.Add(card);

                return layout;
            });
        }

        /// <summary>
        /// Page resources win over application resources; a missing key or a value that is not a
        /// converter yields null.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }
    }
}
