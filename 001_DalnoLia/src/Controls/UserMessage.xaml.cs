/*
 * Shows one chat message as a grid. Setting the bindable Message property copies the sender's
 * image and name, the text and the time into named child views, which InitializeComponent must
 * already have created.
 */
using FFImageLoading.Forms;
using DalnoLia.Helpers;
using DalnoLia.Models;
using Microcharts;
using Microcharts.Forms;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserMessage : Grid
    {
        /// <summary>
        /// Defaults to null, so until a message is bound the child views keep their markup values.
        /// </summary>
        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message),typeof(MessageFirebase), typeof(UserMessage), null);

        public UserMessage()
        {
            InitializeComponent();
        }

        public MessageFirebase Message
        {
            get => (MessageFirebase)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            try
            {
                // Refreshes only on Message changes. Any exception, such as a null PlayerFirebase,
                // is swallowed, so some views may stay stale.
                if (propertyName == MessageProperty.PropertyName && Message != null)
                {
                    PlayerImg.Image = Message.PlayerFirebase.Image;
                    Name.Text = Message.PlayerFirebase.Name;
                    ContentMsg.Text = Message.Content;
                    DateMsg.Text = Message.Time;
                }
            }
            catch
            {
                //ignore
            }
        }
    }
}
