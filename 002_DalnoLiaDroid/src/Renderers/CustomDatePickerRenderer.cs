/*
 * Registered for every Xamarin.Forms DatePicker, it removes the native view's background, margins
 * and padding and centres its text.
 */
using Xamarin.Forms;
using DalnoLia.Droid;
using DalnoLia.Droid.Renderers;
using Xamarin.Forms.Platform.Android;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Icu.Text;
using Android.Text;
using static Android.Provider.Telephony;
using Android.Util;
using Android.Views;

[assembly: ExportRenderer(typeof(DatePicker), typeof(CustomDatePickerRenderer))]
namespace DalnoLia.Droid.Renderers
{
    public class CustomDatePickerRenderer : DatePickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

            var marginParams = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
            marginParams.SetMargins(0, 0, 0, 0);
            // With no fill and a zero-width transparent stroke, this drawable draws nothing, so it
            // takes the place of the native background.
            GradientDrawable background = new GradientDrawable();
            background.SetStroke(0, Android.Graphics.Color.Transparent);
            Control.SetBackground(background);
            // The same zero-margin params object is set on both the renderer view and the native
            // control, so neither adds spacing.
            this.LayoutParameters = marginParams;
            Control.LayoutParameters = marginParams;
            Control.SetPadding(0, 0, 0, 0);
            Control.TextAlignment = Android.Views.TextAlignment.Center;
            this.SetPadding(0, 0, 0, 0);
        }
    }
}
