/*
 * Builds the row template for a conversation list, binding each row's views by path to that row's
 * item: the player's avatar and name, the message date, and a one-line preview of the content. The
 * avatar's tap recognizer carries the player object, and the whole row's recognizer carries the
 * item itself.
 */
using DalnoLia.Models;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class ChatMenu : ContentPage
    {
        // Item layout for one conversation (LastMessageFirebase).
        private static DataTemplate CreateLastMessageTemplate()
        {
            // The factory lambda runs for each cell created, so every row gets its own views and
            // recognizers.
            return new DataTemplate(() =>
            {
                var avatar = new Image { Aspect = Aspect.AspectFill };
                avatar.SetBinding(Image.SourceProperty, "PlayerFirebase.Image");
                var avatarTap = new TapGestureRecognizer();
                avatarTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "PlayerFirebase");
                avatar.GestureRecognizers.Add(avatarTap);

                var nameLabel = new Label { FontAttributes = FontAttributes.Bold };
                nameLabel.SetBinding(Label.TextProperty, "PlayerFirebase.Name");

                // EndAndExpand takes the header's spare width, pushing the date to the right edge.
                var dateLabel = new Label { HorizontalOptions = LayoutOptions.EndAndExpand };
                dateLabel.SetBinding(Label.TextProperty, "Date");

                var contentLabel = new Label { LineBreakMode = LineBreakMode.TailTruncation };
                contentLabel.SetBinding(Label.TextProperty, "Content");

                var header = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { nameLabel, dateLabel }
                };

                var texts = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { header, contentLabel }
                };

                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { avatar, texts }
                };
                var rowTap = new TapGestureRecognizer();
                // The path "." binds the parameter to the whole binding context, the conversation
                // item, not to one property.
                rowTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                row.GestureRecognizers.Add(rowTap);

                return new ViewCell { View = row };
            });
        }
    }
}
