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
using FFImageLoading.Transformations;
using DalnoLia.Services;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using DalnoLia.Views.PopupWorkflow.MatchReportPopup;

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
        /// Takes the master page by reference but only keeps a copy in the field, so later
        /// reassignment of the caller's variable is not seen here. The copy is what popups and
        /// error handlers receive.
        /// </summary>
        public MatchPage(MatchFirebase match, ref Page master) 
		{
			InitializeComponent ();
            this.match = match;
            this.master = master;
		}

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Cleared on leaving so the page sets itself up again the next time it appears.
            initalized = false;
        }

        ///////////////   header methods ////////////////////

        async void AddReport_Clicked(object sender, EventArgs e)
        {
            try
            {
                ActivityIndicatorService.PresentLoader();
                // The loader is dismissed only after the popup push returns. If the push throws,
                // the catch path closes it through DismissLoadingIfError instead.
                await PopupNavigation.PushAsync(new MatchReportPopup(match, ref master));
                ActivityIndicatorService.DismissLoader();
            }
            catch (Exception ex)
            {
                await ActivityIndicatorService.DismissLoadingIfError(master, ex);
            }
        }

        async void MatchSummarize_Clicked(object sender, EventArgs e)
        {
            try
            {
                var options = new List<string>();

                // "Zakończ" is offered only once the end time has passed and the match is still
                // open. It is compared against UtcNow, so DateOfEnd must be stored in UTC.
                if (match.DateOfEnd < DateTime.UtcNow && !match.IsClosed)
                {
                    options.Add("Zakończ");
                }

                // Calling fans and showing the rating are only available for closed matches. If
                // neither condition holds, the sheet shows just the cancel button.
                if (match.IsClosed)
                {
                    options.Add("Wzywaj kibiców");
                    options.Add("Pokaż ocenę");
                }

                var answear = await App.Current.MainPage.DisplayActionSheet("Wybierz opcję", "Anuluj", null, options.ToArray());
                // The answer is matched on the exact option texts added above, so any text change
                // must be made in both places. Cancel or dismissal falls to the default branch.
                switch (answear)
                {
                    case "Zakończ":
                        await PopupNavigation.PushAsync(new MatchCloserPopup(match, ref master));
                        break;
                    case "Pokaż ocenę":
                        await PopupNavigation.PushAsync(new MatchCalculatorPopup(match));
                        break;
                    case "Wzywaj kibiców":
                        await PopupNavigation.PushAsync(new MatchCorrectionAlert(match, ref master));
                        break;
                    default:
                        return;
                }
            }
            catch (Exception ex)
            {
                await ActivityIndicatorService.DismissLoadingIfError(master, ex);
            }
        }

        async void MatchEditor_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The match is passed by reference so the editor popup can replace this page's
                // match instance.
                await PopupNavigation.PushAsync(new MatchCreatorPopup(ref match, ref master));
            }
            catch (Exception ex)
            {
                await ActivityIndicatorService.DismissLoadingIfError(master, ex);
            }
        }

        async void Match_Error(object sender, FFImageLoading.Forms.CachedImageEvents.ErrorEventArgs e)
        {
            await ActivityIndicatorService.DismissLoadingIfError(master, e.Exception);
        }


        ///////////////   report methods ////////////////////

        void PresentAdminEdited_Clicked(object sender, EventArgs e)
        {
            try
            {
                Button button = (Button)sender;
                PlayerFirebase player = (PlayerFirebase)button.CommandParameter;
                // The sender is assumed to be a Button whose CommandParameter is a PlayerFirebase.
                // A wrong type throws and is reported as a warning alert rather than crashing.
                match.SwapReportsToAdminEdited(player);
                // Reloads the list so the swipe and option-button state reflect the changed
                // presence.
                loadReports();
            }
            catch (Exception ex)
            {
                App.Current.MainPage.DisplayAlert("Ostrzeżenie", ex.Message, "Anuluj");
            }
        }

        ICommand presentPopup;
        void QuickEditReport_Clicked(object sender, EventArgs e)
        {
            ImageButton button = (ImageButton)sender;
            PlayerFirebase player = (PlayerFirebase)button.CommandParameter;
            // The popup command is invoked with the tapped player and must be assigned before any
            // quick-edit tap, or this throws.
            presentPopup.Execute(player);
        }

        PlayerFirebase currentPlayer;
        async void RemoveReport_Clicked(object sender, EventArgs e)
        {
            try
            {
                ImageButton button = (ImageButton)sender;
                PlayerFirebase player = (PlayerFirebase)button.CommandParameter;

                var deleteAnswear = await App.Current.MainPage.DisplayAlert(player.Name + ": Wykreślanie raportu", "Czy na pewno chcesz usunąć rozegrany mecz piłkarza? Pamiętaj, że jego raport nie zostanie wykreślony z najlepszych 11.", "Potwierdź", "Anuluj");
                if (!deleteAnswear)
                {
                    return;
                }

                // Stored in a field because the delete callback takes no parameters and reads the
                // player from here.
                currentPlayer = player;

                // The closer is created before the action sheet is awaited, so it can dismiss the
                // informational sheet right after it returns.
                SimpleAlertCloser alertCloser = new SimpleAlertCloser();
                await App.Current.MainPage.DisplayActionSheet("Informacje o meczu zostaną odjęte", "Zatwierdź", null, "OK");
                alertCloser.CloseActionSheet();

                await RemoveReportSequence(readyToDeleteReport);
            }
            catch (Exception ex)
            {
                await ActivityIndicatorService.DismissLoadingIfError(master, ex);
            }
        }

        async Task readyToDeleteReport()
        {
            await match.RemoveReport(currentPlayer);
        }

        ///////////////   presence list methods ////////////////////

        DataTemplate CreatePresenceItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // Converters and colours are looked up when each row is built, page resources
                // first, then application resources.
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
                // Binding to "." hands the whole row item (the player) to the click handler.
                presentButton.SetBinding(Button.CommandParameterProperty, ".");

                // Reveal mode keeps the button visible after the swipe, so it must be tapped to
                // take effect.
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
                // The same converter drives both the option button visibility and the swipe
                // enablement, so a row is either editable both ways or neither.
                optionButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(".", converter: presenceConverter));
                optionButton.SetBinding(ImageButton.CommandParameterProperty, ".");
                // The command is bound through the MatchDetails element's BindingContext because
                // the row's own context is the player item.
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
                swipeView.SetBinding(VisualElement.IsEnabledProperty, new Binding(".", converter: presenceConverter));

                return swipeView;
            });
        }

        T ForIdiom<T>(T phone, T tablet)
        {
            // Any idiom other than Tablet, including desktop or unknown, gets the phone value.
            return Device.Idiom == TargetIdiom.Tablet ? tablet : phone;
        }

        object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value;
            }
            // The indexer throws KeyNotFoundException when the key is in neither dictionary.
            return Application.Current.Resources[key];
        }
    }
}
