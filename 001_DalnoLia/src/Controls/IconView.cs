/*
 * Declares a view that only holds a foreground color and a source string as one-way bindable
 * properties; it has no layout or drawing of its own.
 */
using Xamarin.Forms;

namespace DalnoLia.Controls
{
    public class IconView : View
    {
        public Color Foreground
        {
            get => (Color)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public static readonly BindableProperty ForegroundProperty = BindableProperty.Create("Foreground", typeof(Color), typeof(IconView), default(Color), BindingMode.OneWay);

        /// <summary>
        /// The default is null, so Source reads null until it is set or bound.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(string), typeof(IconView), null, BindingMode.OneWay);
    }
}
