// Stands in for the CircularProgressBar control: a plain view holding its progress (0-100) and look; nothing is drawn.
namespace Xamarin.Forms.Controls
{
    public class CircularProgressBar : View
    {
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(
            nameof(Progress), typeof(double), typeof(CircularProgressBar), 0d);

        public static readonly BindableProperty StartAngleProperty = BindableProperty.Create(
            nameof(StartAngle), typeof(int), typeof(CircularProgressBar), 0);

        public static readonly BindableProperty RoundedCornersProperty = BindableProperty.Create(
            nameof(RoundedCorners), typeof(bool), typeof(CircularProgressBar), false);

        public static readonly BindableProperty AnimationDurationProperty = BindableProperty.Create(
            nameof(AnimationDuration), typeof(int), typeof(CircularProgressBar), 0);

        public static readonly BindableProperty ProgressStartColorProperty = BindableProperty.Create(
            nameof(ProgressStartColor), typeof(Color), typeof(CircularProgressBar), Color.Default);

        public static readonly BindableProperty ProgressEndColorProperty = BindableProperty.Create(
            nameof(ProgressEndColor), typeof(Color), typeof(CircularProgressBar), Color.Default);

        public static readonly BindableProperty EmptyProgressColorProperty = BindableProperty.Create(
            nameof(EmptyProgressColor), typeof(Color), typeof(CircularProgressBar), Color.Default);

        public static readonly BindableProperty ProgressWidthProperty = BindableProperty.Create(
            nameof(ProgressWidth), typeof(double), typeof(CircularProgressBar), 10d);

        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public int StartAngle
        {
            get { return (int)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public bool RoundedCorners
        {
            get { return (bool)GetValue(RoundedCornersProperty); }
            set { SetValue(RoundedCornersProperty, value); }
        }

        public int AnimationDuration
        {
            get { return (int)GetValue(AnimationDurationProperty); }
            set { SetValue(AnimationDurationProperty, value); }
        }

        public Color ProgressStartColor
        {
            get { return (Color)GetValue(ProgressStartColorProperty); }
            set { SetValue(ProgressStartColorProperty, value); }
        }

        public Color ProgressEndColor
        {
            get { return (Color)GetValue(ProgressEndColorProperty); }
            set { SetValue(ProgressEndColorProperty, value); }
        }

        public Color EmptyProgressColor
        {
            get { return (Color)GetValue(EmptyProgressColorProperty); }
            set { SetValue(EmptyProgressColorProperty, value); }
        }

        public double ProgressWidth
        {
            get { return (double)GetValue(ProgressWidthProperty); }
            set { SetValue(ProgressWidthProperty, value); }
        }
    }
}
