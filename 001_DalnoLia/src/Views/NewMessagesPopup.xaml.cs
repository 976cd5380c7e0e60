using System;
using System.Collections.Generic;
using DalnoLia.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewMessagesPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        List<string> names = new List<string>();
        public NewMessagesPopup(List<LastMessageFirebase> messages)
        {
            this.InitializeComponent();
            foreach(var message in messages)
            {
                // Every entry is prefixed with "- " so that each sender shows as a dash-led line.
                // If messages is empty, the list stays empty.
                names.Add("- "+message.PlayerFirebase.Name);
            }
            BindableLayout.SetItemsSource(ListOfNames,names);
        }

        private void SeeMesages_Clicked(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync(true);
            // A popup stands outside the page stack, so the chat menu goes onto the Shell's; it is
            // pushed without waiting for the popup to close. The animation flag is off on Android,
            // so the push is animated only on other platforms.
            Shell.Current.Navigation.PushAsync(new ChatMenu(true),!App.isAndroid);
        }

        private void NewMessagesClosed_Clicked(object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync(true);
        }
    }
}
