/*
 * Turns a timestamp string in the form yyyy.MM.dd.HH:mm:ss into a short label: the time as HH:mm
 * when it falls on today's local date, otherwise the day and abbreviated month. An unparsable or
 * null value yields an empty string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalnoLia.Converters
{
    public class ConversationDateLabelConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var date = DateTime.ParseExact(value as string, "yyyy.MM.dd.HH:mm:ss", CultureInfo.InvariantCulture);


                string currentDate = DateTime.Now.ToString("yyyy.MM.dd");
                // The two dates are compared as yyyy.MM.dd strings, so the time of day is ignored.
                if (date.ToString("yyyy.MM.dd") == currentDate)
                {
                    return date.ToString("HH:mm");
                }
                return date.ToString("dd MMM");
            }
            catch
            {
                return "";
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
