/*
 * Provides a message input whose editor grows with its text up to about five lines. Size changes
 * map each editor height to a line count, and at five lines auto-sizing is switched off and the
 * text length is remembered. Text changes turn auto-sizing back on once the text is shorter than
 * that length. Signed-out users see a button leading to the login page instead of a profile image.
 */
using FFImageLoading.Forms;
using DalnoLia.Models;
using DalnoLia.Renderers;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageEntry : MessageFrame
    {
        int commentLines = -1;
        double previousHeight;
        /// <summary>
        /// Maps each editor height seen while growing to its line count, so shrinking back can
        /// recover the count.
        /// </summary>
        Dictionary<double, int> lines = new Dictionary<double, int>();


        int previousLenght;
        public MessageEntry()
        {

            InitializeComponent();
            if (User.ID != ("None"))
            {
                CreateAccountToCommentButton.IsVisible = false;
                profileImage.Source = User.profileImage;

            }
            else
            {
                CreateAccountToCommentButton.IsVisible = true;

            }


        }

        public static BindableProperty SendMessageCommandProperty = BindableProperty.Create(nameof(SendMessageCommand), typeof(Command), typeof(MessageEntry), default(Command), BindingMode.TwoWay);
        public Command SendMessageCommand
        {
            get { return (Command)GetValue(SendMessageCommandProperty); }
            set { SetValue(SendMessageCommandProperty, value); }
        }

        public static BindableProperty MessageTextProperty = BindableProperty.Create(nameof(MessageText), typeof(string), typeof(MessageEntry), default(string), BindingMode.TwoWay);
        public string MessageText
        {
            get { return MessageContentEntry.Text; }
            set
            {

                // The editor is cleared whatever value is assigned; the getter reads the editor,
                // not the stored property.
                MessageContentEntry.Text = "";

                SetValue(MessageTextProperty, value);
            }
        }

        private void MessageContentEntry_SizeChanged(object sender, EventArgs e)
        {
            try
            {

                if (commentLines == -1) { lines[MessageContentEntry.Height] = commentLines += 1; }
                else
                {
                    if (MessageContentEntry.Height > previousHeight)
                        lines[MessageContentEntry.Height] = commentLines += 1;
                    else
                        commentLines = lines[MessageContentEntry.Height];


                    if (commentLines >= 5)
                    {

                        MessageContentEntry.AutoSize = EditorAutoSizeOption.Disabled;
                        previousLenght = MessageContentEntry.Text.Length;
                    }



                    previousHeight = MessageContentEntry.Height;
                }


            }
            catch
            {

            }
        }

        private void MessageContentEntry_TextChanged(object sender, TextChangedEventArgs e)
        {

            try
            {
                // Deleting below the length recorded at five lines restores growth; null text
                // throws and is swallowed.
                if (MessageContentEntry.Text.Length < previousLenght)
                {
                    MessageContentEntry.AutoSize = EditorAutoSizeOption.TextChanges;
                }
            }
            catch { }




        }

        private async void CreateAccountToCommentButton_Clicked(object sender, EventArgs e)
        {
            // Navigation is animated only when not on Android.
            await Shell.Current.GoToAsync("//LoginPage", !App.isAndroid);

        }
    }
}
