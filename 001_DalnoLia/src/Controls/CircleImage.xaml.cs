/*
 * Shows an image clipped to a circle, with the bindable Image and Size properties pushed into the
 * named XAML children whenever they change. Size makes the Box a square and sets its corner radius
 * to half the side, which rounds it into a circle.
 */
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;


namespace DalnoLia.Controls
{
    public partial class CircleImage : PancakeView
    {
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(
            nameof(Image), typeof(string), typeof(CircleImage), null, BindingMode.TwoWay);

        public string Image
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public static readonly BindableProperty SizeProperty = BindableProperty.Create(
            nameof(Size), typeof(int), typeof(CircleImage), 0, BindingMode.TwoWay);

        public int Size
        {
            get { return (int)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }


        public CircleImage()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Any exception while updating the children is swallowed, so a change to Image or Size
            // never throws from its setter.
            try
            {
                if (propertyName == ImageProperty.PropertyName)
                {
                    // The string goes through ImageSource's implicit conversion from string rather
                    // than being set as a path directly.
                    ImageSrc.Source = (ImageSource)Image;
                }

                if (propertyName == SizeProperty.PropertyName)
                {
                    Box.HeightRequest = Box.WidthRequest = Size;
                    // Size / 2 is integer division, so an odd size rounds down: 45 gives a radius
                    // of 22, not 22.5.
                    Box.CornerRadius = (double)(Size / 2);
                }
            }
            catch
            {
            }
        }
    }
}
