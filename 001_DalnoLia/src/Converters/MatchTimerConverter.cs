using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalnoLia.Converters
{
    /// <summary>
    /// Shows a match duration, a TimeSpan or a number of seconds, as "mm:ss"; anything else gives "".
    /// </summary>
    public class MatchTimerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                TimeSpan duration = value is TimeSpan span ? span : TimeSpan.FromSeconds(System.Convert.ToDouble(value));
                return ((int)duration.TotalMinutes).ToString("00") + ":" + duration.Seconds.ToString("00");
            }
            catch
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
