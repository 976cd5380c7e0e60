// Stands in for Mono.Android's Android.Views, Android.Widget and Android.Graphics: headless views that keep what is set on them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 1024
    }

    public class Window : Java.Lang.Object
    {
        /// <summary>
        /// Ignores the flags, unlike Android, where Fullscreen hides the status bar.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags)
        {
        }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    internal class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        // A phone 1080 pixels wide at 440 dpi.
        internal static DisplayMetrics Phone() => new DisplayMetrics { Density = 2.75f, ScaledDensity = 2.75f, WidthPixels = 1080 };

        public void GetMetrics(DisplayMetrics outMetrics)
        {
#pragma warning disable CS0618
            // Gives the same fixed metrics whatever the device, unlike Android, which reports the
            // real display.
            outMetrics.SetTo(Phone());
#pragma warning restore CS0618
        }
    }

    public enum TextAlignment
    {
        Center = 4
    }

    [Flags]
    public enum GravityFlags
    {
        Center = 17
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public Resources Resources => Context?.Resources;
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Drawable Background { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public bool Enabled { get; set; } = true;
        public int Id { get; set; }

        public void SetBackground(Drawable background)
        {
            Background = background;
        }

        public virtual void SetBackgroundColor(Color color)
        {
            Background = new ColorDrawable(color);
        }

        /// <summary>
        /// Ignored in this stub, unlike Android, which stores the padding and lays out by it.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public void SetMinimumWidth(int minWidth)
        {
        }

        public void SetMinimumHeight(int minHeight)
        {
        }

        public void SetForegroundGravity(GravityFlags gravity)
        {
        }

        public void ClearFocus()
        {
        }

        /// <summary>
        /// Checks only this view; Android also searches a ViewGroup's descendants, which this
        /// stub's ViewGroup does not.
        /// </summary>
        public View FindViewById(int id) => id == Id ? this : null;
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        public List<View> Children { get; } = new List<View>();

        public void AddView(View child)
        {
            Children.Add(child);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            /// <summary>
            /// A null source gives WrapContent for both sizes in this stub; Android fails on a null
            /// source.
            /// </summary>
            public MarginLayoutParams(LayoutParams source) : base(source?.Width ?? WrapContent, source?.Height ?? WrapContent)
            {
            }

            public void SetMargins(int left, int top, int right, int bottom)
            {
            }
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public void SetTextColor(Color color)
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public void SetColorFilter(Color color)
        {
        }

        public void SetImageDrawable(Drawable drawable)
        {
        }
    }

    public class SearchView : ViewGroup
    {
        public SearchView(Context context) : base(context)
        {
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        /// <summary>
        /// Only alpha is kept, unlike Android's Color, so Black and Red compare equal in this stub.
        /// </summary>
        public Color(int r, int g, int b, int a)
        {
            A = (byte)a;
        }

        public byte A { get; }

        public static Color Transparent => new Color(0, 0, 0, 0);
        public static Color Black => new Color(0, 0, 0, 255);
        public static Color Red => new Color(255, 0, 0, 255);
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public class LightingColorFilter : ColorFilter
    {
        public LightingColorFilter(Color mul, Color add)
        {
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public int Alpha { get; set; } = 255;

        public Drawable Mutate() => this;

        public void SetColorFilter(ColorFilter colorFilter)
        {
        }
    }

    public class ColorDrawable : Drawable
    {
        /// <summary>
        /// The color is dropped, unlike Android's ColorDrawable, which draws and reports it.
        /// </summary>
        public ColorDrawable(Color color)
        {
        }
    }

    public class GradientDrawable : Drawable
    {
        public void SetStroke(int width, Color color)
        {
        }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public class Shape : Java.Lang.Object
    {
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
    }
}

namespace Android.Text
{
    public static class TextUtils
    {
    }
}

namespace Android.Icu.Text
{
    public class SimpleDateFormat : Java.Lang.Object
    {
    }
}

namespace Android.Provider
{
    public static class Telephony
    {
    }
}
