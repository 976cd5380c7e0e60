using System.Collections.Generic;
using Xamarin.Forms;

namespace DalnoLia.Controls
{
    /// <summary>
    /// A row of options, one segment each; drawing the segments is left to each platform's renderer.
    /// </summary>
    [ContentProperty(nameof(Children))]
    public class SegmentedControl : View
    {
        public static readonly BindableProperty SelectedSegmentColorProperty = BindableProperty.Create(nameof(SelectedSegmentColor), typeof(Color), typeof(SegmentedControl), Color.Default);

        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(SegmentedControl), Color.Default);

        public static readonly BindableProperty SegmentHeightProperty = BindableProperty.Create(nameof(SegmentHeight), typeof(double), typeof(SegmentedControl), 0d);

        public IList<SegmentedControlOption> Children { get; } = new List<SegmentedControlOption>();

        public Color SelectedSegmentColor
        {
            get => (Color)GetValue(SelectedSegmentColorProperty);
            set => SetValue(SelectedSegmentColorProperty, value);
        }

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        public double SegmentHeight
        {
            get => (double)GetValue(SegmentHeightProperty);
            set => SetValue(SegmentHeightProperty, value);
        }
    }
}
