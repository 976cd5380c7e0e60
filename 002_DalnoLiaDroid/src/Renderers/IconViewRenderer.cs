/*
 * Draws IconView as a native ImageView showing the drawable resource named by Source, tinted with
 * Foreground. The ImageView is created when the first element attaches. The drawable is rebuilt on
 * every attach and whenever Source or Foreground changes. After Dispose, a flag turns every later
 * update into a no-op.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DalnoLia.Droid;
using DalnoLia.Droid.Renderers;
using Lottie.Forms;
using Xamarin.Forms.Interactivity;
using Android.Views;
using Android.Util;
using System.ComponentModel;
using Android.Graphics.Drawables;
using Android.App;
using Google.Android.Material.BottomNavigation;
using Android.Content;
using Android.Graphics;
using DalnoLia.Controls;
using Android.Graphics.Drawables.Shapes;
using AndroidX.Core.Graphics.Drawable;
using Android.Icu.Text;
using Android.Widget;
using Color = Xamarin.Forms.Color;
using ImageView = Android.Widget.ImageView;
using ResourceManager = Xamarin.Forms.Platform.Android.ResourceManager;

[assembly: ExportRenderer(typeof(IconView), typeof(IconViewRenderer))]

namespace DalnoLia.Droid.Renderers
{
    public class IconViewRenderer : ViewRenderer<IconView, ImageView>
    {
        private bool _isDisposed;

        public IconViewRenderer()
        {
            // Turns off automatic packaging of child renderers, since the whole view is the single
            // ImageView.
            AutoPackage = false;
        }

        protected override void Dispose(bool disposing)
        {
            // Makes Dispose repeatable: base.Dispose runs only the first time.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<IconView> e)
        {
            base.OnElementChanged(e);

            // A native control is made only for the first element; a later element reuses the same
            // ImageView.
            if (e.OldElement == null)
            {
                SetNativeControl(new ImageView(Context));
            }

            UpdateBitmap(e.OldElement);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == IconView.SourceProperty.PropertyName)
            {
                UpdateBitmap();
            }
            else if (e.PropertyName == IconView.ForegroundProperty.PropertyName)
            {
                UpdateBitmap();
            }
        }

        private void UpdateBitmap(IconView previous = null)
        {
            if (!_isDisposed)
            {
                // An empty or whitespace Source leaves the last drawable in place.
                if (!string.IsNullOrWhiteSpace(Element.Source))
                {
                    // Mutate gives this drawable its own state, so the filter and alpha below do
                    // not change other uses of the same resource.
                    var drawable = ResourceManager.GetDrawable(Resources, Element.Source).Mutate();
                    // The filter multiplies by Foreground and then adds Foreground, per channel.
                    // For Foreground (0,128,0), green becomes g*128/255+128: a black pixel turns
                    // to 128 and a white one clamps at 255, while red and blue become 0.
                    drawable.SetColorFilter(new LightingColorFilter(Element.Foreground.ToAndroid(), Element.Foreground.ToAndroid()));
                    // The colour filter leaves alpha alone, so Foreground's alpha (0–255) is
                    // applied to the whole drawable here instead.
                    drawable.Alpha = Element.Foreground.ToAndroid().A;
                    // After the image is set, Forms is told that the native size changed, so
                    // layout measures the view again with the new drawable.
                    Control.SetImageDrawable(drawable);
                    ((IVisualElementController)Element).NativeSizeChanged();
                }
            }
        }
    }
}
