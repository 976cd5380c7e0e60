/*
 * Builds the row template for one player in a match's presence list. Each row shows an avatar, a
 * name and an option button, wrapped in a swipe view whose right swipe reveals an "Obecny" button.
 * The option button's visibility and the swipe's enabled state both come from the same
 * "PresenceListVisibility" converter applied to the whole item. Sizes are picked per device idiom
 * through ForIdiom, and styles are resolved page-first through GetStaticResource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalnoLia.Models;
using DalnoLia.Controls;
using System.Windows.Input;
using Xamarin.Essentials;
using FFImageLoading;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;

namespace DalnoLia.Views
{
	public partial class MatchPage : ContentPage
    {
        MatchFirebase match;

        public Command EditMatchCommand { get; }
        public Command RemoveMatchCommand { get; }
        public Command AddReportCommand { get; }
        public Command RemoveReportCommand { get; }

        Page master;
        /// <summary>
        /// Only the reference held by master at construction is copied into the field, so if the
        /// caller later reassigns its variable, this page does not see the change.
        /// </summary>
        public MatchPage(MatchFirebase match, ref Page master) 
		{
			InitializeComponent ();
            this.match = match;
            this.master = master;
		}

        ///////////////   report methods ////////////////////

        ICommand presentPopup;
        PlayerFirebase currentPlayer;

        ///////////////   presence list methods ////////////////////

        DataTemplate CreateAbsentPresenceItemTemplate()
        {
            // The factory runs once per created row, so every row gets its own controls and
            // handlers.
            return new DataTemplate(() =>
            {
                // The lookup sits inside the factory, so it is resolved again for each row rather
                // than once for the template.
                IValueConverter presenceConverter = (IValueConverter)GetStaticResource("PresenceListVisibility");

                Button presentButton = new Button
                {
                    FontSize = ForIdiom(12d, 21d),
                    FontFamily = "MainFontBold",
                    Text = "Obecny",
                    TextColor = Color.White,
                    CornerRadius = 0,
                    Padding = ForIdiom(new Thickness(10), new Thickness(17)),
                    BackgroundColor = (Color)GetStaticResource("DarkColor")
                };
                presentButton.Clicked += PresentAdminEdited_Clicked;
                // Binding "." makes the row's whole item the CommandParameter, which the click
                // handler can read from the sender button.
                presentButton.SetBinding(Button.CommandParameterProperty, ".");

                // Reveal mode leaves the button showing after the swipe, so it takes a tap to act
                // rather than firing on the swipe itself.
                SwipeItems swipeItems = new SwipeItems { Mode = SwipeMode.Reveal };
                swipeItems.Add(new SwipeItemView { Content = presentButton });

                CircleImage playerImage = new CircleImage
                {
                    Margin = ForIdiom(new Thickness(10, 0, 0, 0), new Thickness(17, 0, 0, 0)),
                    Size = ForIdiom(30, 52)
                };
                playerImage.SetBinding(CircleImage.ImageProperty, "Image");

                Label nameLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontFamily = "MainFont"
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");

                ImageButton optionButton = new ImageButton
                {
                    HorizontalOptions = LayoutOptions.End,
                    Source = "option.png",
                    HeightRequest = ForIdiom(25d, 43d),
                    WidthRequest = ForIdiom(25d, 43d),
                    VerticalOptions = LayoutOptions.Center
                };
                optionButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", converter: presenceConverter));
                optionButton.SetBinding(ImageButton.CommandParameterProperty, ".");
                // The command is read from MatchDetails' BindingContext because the row's own
                // context is the player item, which the command then receives as its parameter.
                optionButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.ChangePresenceCommand", source: MatchDetails));

                StackLayout itemLayout = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Spacing = ForIdiom(15d, 26d),
                    Padding = ForIdiom(new Thickness(10, 5), new Thickness(17, 8)),
                    Orientation = StackOrientation.Horizontal
                };
                itemLayout.Children.Add(playerImage);
                itemLayout.Children.Add(nameLabel);
                itemLayout.Children.Add(optionButton);

                SwipeView swipeView = new SwipeView
                {
                    RightItems = swipeItems,
                    Content = itemLayout
                };
                // This uses the same converter as the option button, so a row that hides that
                // button also cannot be swiped.
                swipeView.SetBinding(VisualElement.IsEnabledProperty, new Binding(".", converter: presenceConverter));

                return swipeView;
            });
        }

        /// <summary>
        /// Returns the tablet value only on tablets and the phone value on every other idiom; for
        /// example, ForIdiom(12d, 21d) gives 21 on a tablet and 12 on a phone or desktop.
        /// </summary>
        T ForIdiom<T>(T phone, T tablet)
        {
            return Device.Idiom == TargetIdiom.Tablet ? tablet : phone;
        }

        /// <summary>
        /// Resources on the page take priority, and when the page has no entry for the key the
        /// lookup falls back to the application's resources.
        /// </summary>
        object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
