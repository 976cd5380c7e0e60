/*
 * Builds the list-cell template for substitute players: each cell is a horizontal row holding a
 * round image and a name label bound to the item's Image and Name, and tapping the row hands the
 * item to PlayerSubstitute_Clicked.
 */
using DalnoLia.Controls;
using DalnoLia.Models;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
	public partial class MatchPage : ContentPage
	{
		private DataTemplate CreateSubstitutePlayerTemplate()
		{
			// The factory runs for every cell created, so each row gets its own layout, gesture
			// and handler subscription.
			return new DataTemplate(() =>
			{
				var playerLayout = new StackLayout
				{
					Spacing = new OnIdiom<double> { Phone = 15, Tablet = 26 },
					Padding = new OnIdiom<Thickness> { Phone = new Thickness(10), Tablet = new Thickness(17) },
					Orientation = StackOrientation.Horizontal
				};

				var substituteTap = new TapGestureRecognizer();
				// Binding "." sets the whole bound item as the tap's parameter, so the handler
				// receives the player rather than the view.
				substituteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				substituteTap.Tapped += PlayerSubstitute_Clicked;
				playerLayout.GestureRecognizers.Add(substituteTap);

				var playerImage = new CircleImage
				{
					Size = new OnIdiom<int> { Phone = 30, Tablet = 52 }
				};
				playerImage.SetBinding(CircleImage.ImageProperty, "Image");
				playerLayout.Children.Add(playerImage);

				var playerName = new Label
				{
					ClassId = "Player",
					VerticalTextAlignment = TextAlignment.Center,
					FontFamily = "MainFont"
				};
				// The item's ID becomes the label's AutomationId.
				playerName.SetBinding(Element.AutomationIdProperty, "ID");
				playerName.SetBinding(Label.TextProperty, "Name");
				playerLayout.Children.Add(playerName);

				return new ViewCell { View = playerLayout };
			});
		}
	}
}
