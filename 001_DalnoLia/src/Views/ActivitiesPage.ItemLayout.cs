/*
 * Builds the shared row template for an activity list, constructing fresh views for each item and
 * binding them by property path to that item. Each row stacks a header line holding a new-item
 * dot, player picture, player name and date above a bold title and the body text.
 */
using System;
using System.Threading.Tasks;
using Lottie.Forms;
using DalnoLia.Helpers;
using DalnoLia.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class ActivitiesPage
    {
        #region private properties
        private bool IsReadyToDisplay { get; set; }
        private bool _isCreate = false;
        #endregion

        #region activity item layout
        /// <summary>
        /// Static, so one template is shared by every page instance; the factory lambda runs once
        /// per realized row, so rows never share view objects.
        /// </summary>
        private static DataTemplate ActivityItemLayout { get; } = new DataTemplate(() =>
        {
            var newIndicator = new BoxView { WidthRequest = 8, HeightRequest = 8, VerticalOptions = LayoutOptions.Center };
            // The dot appears only while the item's IsNew is true.
            newIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(ActivityFirebase.IsNew));

            var playerImage = new Image { WidthRequest = 40, HeightRequest = 40 };
            // Dotted path reads Image from the item's nested PlayerFirebase object.
            playerImage.SetBinding(Image.SourceProperty, "PlayerFirebase.Image");

            var playerName = new Label { FontAttributes = FontAttributes.Bold };
            playerName.SetBinding(Label.TextProperty, "PlayerFirebase.Name");

            var date = new Label();
            date.SetBinding(Label.TextProperty, nameof(ActivityFirebase.DateString));

            var title = new Label { FontAttributes = FontAttributes.Bold };
            title.SetBinding(Label.TextProperty, nameof(ActivityFirebase.Title));

            var content = new Label();
            content.SetBinding(Label.TextProperty, nameof(ActivityFirebase.Content));

            return new StackLayout
            {
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { newIndicator, playerImage, playerName, date }
                    },
                    title,
                    content
                }
            };
        });
        #endregion
    }
}
