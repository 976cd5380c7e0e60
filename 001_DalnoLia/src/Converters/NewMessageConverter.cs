/*
 * Chooses a font resource name for a conversation row: bold when its last message is newer than
 * the last-read date stored in Application.Current.Properties for that conversation, or when no
 * date is stored yet. Any failure returns an empty string.
 */
using System;
using System.Globalization;
using DalnoLia.Models;
using Xamarin.Forms;

namespace DalnoLia.Converters
{
    public class NewMessageConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {

            try
            {
                LastMessageFirebase message = value as LastMessageFirebase;
                // The conversation key puts the ID that compares greater first, so both
                // participants get the same key whichever one is User.ID.
                string uid = string.Compare(User.ID, message.PlayerFirebase.ID) > 0 ? User.ID + message.PlayerFirebase.ID : message.PlayerFirebase.ID + User.ID;
                if(Xamarin.Forms.Application.Current.Properties.ContainsKey(uid))
                {
                    string date = Application.Current.Properties[uid] as string;
                    // Comparing the strings works as a date comparison only because the stored
                    // format is zero-padded, with the year first.
                    if(string.Compare(message.Date, date)>0)
                    {
                        return "MainFontBold";
                    }
                    return "MainFont";
                }
                return "MainFontBold";
            }
            catch{ return ""; }


        }




        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
