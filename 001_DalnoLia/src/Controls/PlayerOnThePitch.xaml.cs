/*
 * Displays one player as a tappable pitch element: image, shortened name, shirt number and an
 * event list. The three bindable properties are plain GetValue/SetValue wrappers. Rendering
 * happens in OnPropertyChanged, which copies PlayerImage and PlayerName into the named XAML
 * elements whenever those properties change. Taps are forwarded through the PlayerClicked event.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalnoLia.Models;
using Xamarin.Essentials;

namespace DalnoLia.Controls
{
    public partial class PlayerOnThePitch : StackLayout
    {
        /// <summary>
        /// The registered names equal the CLR property names, so OnPropertyChanged can match them
        /// through PropertyName.
        /// </summary>
        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create("PlayerImage", typeof(string), typeof(PlayerOnThePitch), default(string), BindingMode.TwoWay, null, null);

        public static readonly BindableProperty NameProperty =
            BindableProperty.Create("PlayerName", typeof(string), typeof(PlayerOnThePitch), default(string), BindingMode.TwoWay, null, null);

        public static readonly BindableProperty PlayerProperty =
            BindableProperty.Create("Player", typeof(Player), typeof(PlayerOnThePitch), null, BindingMode.TwoWay, null, null);

        public PlayerOnThePitch()
        {
            InitializeComponent();
        }

        public string PlayerImage
        {
            get
            {
                return (string)GetValue(ImageProperty);
            }
            set
            {
                SetValue(ImageProperty, value);
            }
        }

        public string PlayerName
        {
            get
            {
                return (string)GetValue(NameProperty);
            }
            set
            {
                SetValue(NameProperty, value);
            }
        }

        public Player Player
        {
            get
            {
                return (Player)GetValue(PlayerProperty);
            }
            set
            {
                SetValue(PlayerProperty, value);
            }
        }

        public event EventHandler PlayerClicked;

        /// <summary>
        /// Changes to Player itself redraw nothing, so Player must be set before PlayerImage.
        /// Otherwise reading Player.Number throws, the outer catch swallows the exception and the
        /// remaining updates are skipped.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            try
            {
                if (propertyName == ImageProperty.PropertyName)
                {
                    img.Source = PlayerImage;
                    // For "plus.png" the number box is hidden and the background cleared. Any
                    // other image shows the number box and the player's events.
                    if(PlayerImage == "plus.png")
                    {
                        NoBox.IsVisible = false;
                        ImageBackground.BackgroundColor = Color.Transparent;
                    }
                    else
                    {
                        NoBox.IsVisible = true;
                        No.Text = Player.Number;
                        // Only "noImage.png" changes the background. Other images keep whatever
                        // colour was set before.
                        if(PlayerImage == "noImage.png")
                        {
                            ImageBackground.BackgroundColor = Color.White;
                        }
                        BindableLayout.SetItemsSource(EventsLayout, Player.PlayerEvents);
                    }
                }

                if (propertyName == NameProperty.PropertyName)
                {
                    try
                    {
                        // This keeps the last word together with its leading space, for example
                        // "Ana Silva" gives " Silva". With no space, LastIndexOf returns -1 and
                        // Substring throws.
                        name.Text = PlayerName.Substring(PlayerName.LastIndexOf(' '));
                    }
                    catch
                    {
                        // This covers names without a space, which are shown whole.
                        name.Text = PlayerName;
                    }
                }
            }
            catch
            {
            }
        }

        void PlayerClicked_Clicked(System.Object sender, System.EventArgs e)
        {
            // The original tap sender and arguments are passed on unchanged.
            PlayerClicked?.Invoke(sender, e);
        }
    }
}
