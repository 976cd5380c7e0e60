using System;
using System.Globalization;
using Xamarin.Forms;

namespace DalnoLia.Converters
{
    /// <summary>
    /// Colours a match card by its state: with no state the frame stays white (other elements
    /// transparent); with a state the frame takes LightColor and other elements DarkColor.
    /// </summary>
    public class MatchStateColorConverter : IValueConverter
    {
        public bool IsFrame { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return IsFrame ? Color.White : Color.Transparent;
            }
            return Application.Current.Resources[IsFrame ? "LightColor" : "DarkColor"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
