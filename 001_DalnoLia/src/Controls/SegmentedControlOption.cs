using Xamarin.Forms;

namespace DalnoLia.Controls
{
    /// <summary>
    /// One segment of a SegmentedControl.
    /// </summary>
    public class SegmentedControlOption : BindableObject
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SegmentedControlOption), null);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
