/*
 * Shows one chat message: assigning the bindable Message property runs OnPropertyChanged, which
 * copies the sender's image and name and the message content and time into child elements created
 * by InitializeComponent.
 */
using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SomebodyMessage : Grid
    {

        public static readonly BindableProperty MessageProperty = BindableProperty.Create("Message", typeof(MessageFirebase), typeof(SomebodyMessage));

        public SomebodyMessage()
        {
            // Creates PlayerImg, Name, ContentMsg and DateMsg, which OnPropertyChanged writes to.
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
                // Other property changes are ignored; a null Message leaves the previous texts
                // shown.
                if (propertyName == MessageProperty.PropertyName && Message != null)
                {
                    PlayerImg.Image = Message.PlayerFirebase.Image;
                    Name.Text = Message.PlayerFirebase.Name;
                    ContentMsg.Text = Message.Content;
                    DateMsg.Text = Message.Time;
                }
            }
            catch { }
        }

    }
}
