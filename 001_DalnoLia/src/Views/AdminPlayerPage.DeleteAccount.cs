/*
 * Handles account deletion: after a yes/no prompt it blanks three stored keys, persists them,
 * confirms, then navigates to the login page and drops this page from the stack.
 */
using System;
using Xamarin.Forms;

namespace DalnoLia.Views
{
    public partial class AdminPlayerPage : ContentPage
    {
        private async void DeleteAccount_Clicked(object sender, EventArgs e)
        {
            var result = await DisplayAlert("Uwaga!", "Czy na pewno chcesz usunąć swoje konto?", "Tak", "Nie");
            if (result)
            {
                string[] tab = { "FanID", "PlayerID", "Academy" };
                foreach(string x in tab)
                {
                    // Keys are overwritten with empty strings, not removed, so later lookups still
                    // find them.
                    Application.Current.Properties[x] = "";
                }
                // Persists the blanked values; otherwise they would change only in memory.
                await Application.Current.SavePropertiesAsync();
                await DisplayAlert("Sukces!", "Twoje konto zostało pomyślnie usunięte?", "Ok");
                savedChanges = true;
                await Shell.Current.GoToAsync("//LoginPage", !App.isAndroid);
                Navigation.RemovePage(this);
            }
        }
    }
}
