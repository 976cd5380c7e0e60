/*
 * Shows one training record as a card with two bindable properties, Training and Presence. When
 * Training is assigned, OnPropertyChanged copies its fields into the named child controls, picks a
 * random icon and decides whether the presence panel shows. Only a Training change refreshes the
 * card, so Presence must be set before Training to take effect.
 */
using FFImageLoading.Forms;
using DalnoLia.Models;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Controls
{
    public partial class TrainingCard : Xamarin.Forms.PancakeView.PancakeView
    {
        public static readonly BindableProperty PresenceProperty =
            BindableProperty.Create("Presence", typeof(bool), typeof(TrainingCard), false, propertyChanged: null, defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Static, so it is shared by every card: two cards filled one after another never get the
        /// same icon.
        /// </summary>
        public static int previous = -1;
        int choice;
        Random rnd = new Random();

        public static readonly BindableProperty TrainingProperty =
        BindableProperty.Create("Training", typeof(TrainingFirebase), typeof(TrainingCard), null, propertyChanged: null, defaultBindingMode: BindingMode.OneWay);

        public bool Presence
        {
            set => SetValue(PresenceProperty, value);
            get => (bool)GetValue(PresenceProperty);
        }

        public TrainingCard()
        {
            InitializeComponent();
        }

        public TrainingFirebase Training
        {
            set => SetValue(TrainingProperty, value);
            get => (TrainingFirebase)GetValue(TrainingProperty);
        }


        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Any exception while filling the card is swallowed, so a null Training leaves the
            // card partly filled.
            try
            {
                if (propertyName == TrainingProperty.PropertyName)
                {
                    Title.Text = Training.Title;
                    Date.Text = Training.DateString;
                    IsNew.IsVisible = Training.IsNew;
                    Location.Text = Training.Location;
                    Time.Text = Training.TimeString;
                    PresenceWindow.IsVisible = Presence;

                    // Draws 0 to 3 until the draw differs from the last card's choice. For
                    // example, with previous 2 a draw of 2 is redrawn, and the first card, with
                    // previous -1, accepts any draw.
                    do
                    {
                        choice = rnd.Next(0, 4);
                    } while (choice == previous);
                    previous = choice;

                    if (choice == 0)
                    {
                        Icon.Source = "addTraining.png";
                    }
                    else if(choice == 1)
                    {
                        Icon.Source = "strategy2.png";
                    }
                    else if (choice == 2)
                    {
                        Icon.Source = "strategy3.png";
                    }
                    else
                    {
                        Icon.Source = "strategy.png";
                    }

                    // Staff users never see the presence panel, whatever Presence says.
                    if (DalnoLia.Models.User.IsStaff)
                    {
                        PresenceWindow.IsVisible = false;
                    }
                    if (Presence)
                    {
                        try
                        {
                        PresenceImage.Source = Training.PlayerPresence;
                        }
                        catch { }
                    }
                }
            }
            catch
            { }
        }
    }
}
