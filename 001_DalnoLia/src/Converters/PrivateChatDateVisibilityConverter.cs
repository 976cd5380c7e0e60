/*
 * Decides whether a private chat row shows its date header, returning true when the row's day
 * differs from the row converted just before it. Its static state is separate from the group chat
 * converter's, so the two chat views don't affect each other.
 */
using DalnoLia.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace DalnoLia.Converters
{
    public class PrivateChatDateVisibilityConverter : IValueConverter
    {
        public static Dictionary<string, int> previousDate = new Dictionary<string, int>();
        public static string previousDateString = "";
        public static string currentDate => DateTime.Now.ToString("yyyy.MM.dd");

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {

            try
            {
                string date = value as string;
                // Only the yyyy.MM.dd prefix counts; a null or shorter value throws and falls into
                // the catch, which hides the header.
                date = date.Substring(0, 10);
                if (previousDateString == date)
                {
                    return false;
                }
                previousDateString = date;
                // A day already seen is hidden again only when it is today.
                if (previousDate.ContainsKey(date) && date == currentDate) { return false; }
                previousDate[date] = 1;
                return true;
            }
            catch { return false; }

        }




        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

    }
}
