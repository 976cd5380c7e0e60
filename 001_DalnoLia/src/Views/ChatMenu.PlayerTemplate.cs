/*
 * Builds the item template for a player list, where each row shows an avatar cell beside the bound
 * Name. Both the avatar cell and the whole row carry tap recognizers whose parameter is the row's
 * own data item.
 */
using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading;
using Rg.Plugins.Popup.Extensions;
using Firebase.Database.Query;
using Xamarin.Essentials;
using FFImageLoading.Forms;
using Microsoft.AppCenter;
using Microcharts;
using SkiaSharp;
using FirebaseAdmin;

namespace DalnoLia.Views
{
    public partial class ChatMenu : ContentPage
    {
        private DataTemplate CreatePlayerTemplate()
        {
            // The factory runs once per displayed item, so every row gets its own views and
            // recognizers.
            return new DataTemplate(() =>
            {
                var avatarTap = new TapGestureRecognizer();
                // The "." path passes the entire bound item as the parameter, not one property.
                avatarTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                var rowTap = new TapGestureRecognizer();
                rowTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                var initial = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // Indexer path: shows only the first character of Name1.
                initial.SetBinding(Label.TextProperty, "Name1[0]");

                var avatar = new CachedImage
                {
                    Aspect = Aspect.AspectFill
                };
                avatar.SetBinding(CachedImage.SourceProperty, "Image");

                var avatarHolder = new Grid();
                avatarHolder.Children.Add(initial);
                // Added after the initial, so the image draws on top of it and the letter shows
                // only where the image leaves it uncovered.
                avatarHolder.Children.Add(avatar);
                avatarHolder.GestureRecognizers.Add(avatarTap);

                var name = new Label
                {
                    VerticalOptions = LayoutOptions.Center
                };
                name.SetBinding(Label.TextProperty, "Name");

                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { avatarHolder, name }
                };
                row.GestureRecognizers.Add(rowTap);

                return row;
            });
        }
    }
}
