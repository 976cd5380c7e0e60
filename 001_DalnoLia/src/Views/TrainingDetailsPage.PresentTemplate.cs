/*
 * Builds the template view for one entry of a presence list, whose binding context is the list
 * item. Each row shows a round picture bound to Image, a label bound to Name and an options
 * button, all inside a swipe view. Swiping left reveals a red absence button that raises
 * AbsentAdminEdited_Clicked. One converter, looked up by key, decides both whether the options
 * button shows and whether swiping is enabled.
 */
using DalnoLia.Controls;
using DalnoLia.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class TrainingDetailsPage : ContentPage
    {
        View CreatePresenceItemView()
        {
            object presenceVisibility;
            // Page resources are checked first, then application resources; if neither holds the
            // key, the application indexer throws.
            if (!Resources.TryGetValue("PresenceListVisibility", out presenceVisibility))
                presenceVisibility = Application.Current.Resources["PresenceListVisibility"];
            // The resource must be an IValueConverter, or this cast throws.
            IValueConverter converter = (IValueConverter)presenceVisibility;

            Button absentButton = new Button
            {
                FontSize = ByIdiom(12d, 21d),
                FontFamily = "MainFontBold",
                Text = "Nie obecny",
                TextColor = Color.White,
                CornerRadius = 0,
                Padding = ByIdiom(new Thickness(10), new Thickness(17)),
                BackgroundColor = Color.FromRgb(189, 24, 22)
            };
            absentButton.Clicked += AbsentAdminEdited_Clicked;
            // The "." path passes the whole list item as the parameter, so the click handler can
            // tell which row was swiped.
            absentButton.SetBinding(Button.CommandParameterProperty, ".");

            SwipeItems rightItems = new SwipeItems
            {
                Mode = SwipeMode.Reveal
            };
            // Reveal mode leaves the button showing after the swipe until the view is closed.
            rightItems.Add(new SwipeItemView { Content = absentButton });

            CircleImage playerImage = new CircleImage
            {
                Margin = ByIdiom(new Thickness(10, 0, 0, 0), new Thickness(17, 0, 0, 0)),
                Size = ByIdiom(30, 52)
            };
            playerImage.SetBinding(CircleImage.ImageProperty, "Image");

            Label nameLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontFamily = "MainFont"
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");

            ImageButton optionsButton = new ImageButton
            {
                HorizontalOptions = LayoutOptions.End,
                Source = "option.png",
                HeightRequest = ByIdiom(25d, 43d),
                WidthRequest = ByIdiom(25d, 43d),
                VerticalOptions = LayoutOptions.Center
            };
            // This converter result also sets the swipe view's IsEnabled, so one answer per item
            // drives both.
            optionsButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", converter: converter));
            optionsButton.SetBinding(ImageButton.CommandParameterProperty, ".");
            // The command path resolves against TrainingDetails' BindingContext, not the item's,
            // while the item still arrives as the parameter.
            optionsButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.ChangePresenceCommand", source: TrainingDetails));

            StackLayout row = new StackLayout
            {
                BackgroundColor = Color.White,
                Spacing = ByIdiom(15d, 26d),
                Padding = ByIdiom(new Thickness(10, 10, 10, 0), new Thickness(17, 17, 17, 0)),
                Orientation = StackOrientation.Horizontal
            };
            row.Children.Add(playerImage);
            row.Children.Add(nameLabel);
            row.Children.Add(optionsButton);

            SwipeView swipeView = new SwipeView
            {
                RightItems = rightItems,
                Content = row
            };
            swipeView.SetBinding(VisualElement.IsEnabledProperty, new Binding(".", converter: converter));
            return swipeView;
        }
    }
}
