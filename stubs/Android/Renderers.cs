// Stands in for Xamarin.Forms.Platform.Android's renderers: plain, headless base classes (nothing is drawn) that the head's renderers derive from.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Widget;
using Google.Android.Material.BottomNavigation;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        /// <summary>
        /// Both types are dropped, unlike Xamarin.Forms, which keeps them for renderer
        /// registration.
        /// </summary>
        public ExportRendererAttribute(Type handler, Type target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        /// <summary>
        /// No NewElement or setter exists, so OldElement is always null in this stub; Xamarin.Forms
        /// sets both through the constructor.
        /// </summary>
        public TElement OldElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Never set, so always null in this stub; Xamarin.Forms' SetElement assigns it before
        /// calling OnElementChanged.
        /// </summary>
        public TElement Element { get; }

        protected bool AutoPackage { get; set; } = true;

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        [Obsolete("This constructor is obsolete as of version 2.5. Please use ViewRenderer(Context) instead.")]
        protected ViewRenderer() : base(null)
        {
        }

        public TNativeView Control { get; private set; }

        /// <summary>
        /// Only stores the control; Xamarin.Forms also adds it to the renderer as a child view.
        /// </summary>
        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }
    }

    public class FormsEditText : EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            // Applies none of the Entry's properties to the bare control, unlike Xamarin.Forms,
            // which also sets its text, colors and font.
            if (Control == null)
                SetNativeControl(new FormsEditText(Context));
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            if (Control == null)
                SetNativeControl(new FormsEditText(Context));
        }
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, EditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            if (Control == null)
                SetNativeControl(new EditText(Context));
        }
    }

    public class TimePickerRenderer : ViewRenderer<TimePicker, EditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            if (Control == null)
                SetNativeControl(new EditText(Context));
        }
    }

    public class PickerRenderer : ViewRenderer<Picker, EditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            if (Control == null)
                SetNativeControl(new EditText(Context));
        }
    }

    public class SearchBarRenderer : ViewRenderer<SearchBar, SearchView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            if (Control == null)
                SetNativeControl(new SearchView(Context));
        }
    }

    public interface IShellContext
    {
        Context AndroidContext { get; }
    }

    public interface IShellBottomNavViewAppearanceTracker : IDisposable
    {
        void SetAppearance(BottomNavigationView bottomView, IShellAppearanceElement appearance);

        void ResetAppearance(BottomNavigationView bottomView);
    }

    public class ShellRenderer : IShellContext
    {
        public ShellRenderer(Context context)
        {
            AndroidContext = context;
        }

        public Context AndroidContext { get; }

        protected virtual IShellBottomNavViewAppearanceTracker CreateBottomNavViewAppearanceTracker(ShellItem shellItem) => new ShellBottomNavViewAppearanceTracker(this, shellItem);
    }

    public class ShellBottomNavViewAppearanceTracker : IShellBottomNavViewAppearanceTracker
    {
        public ShellBottomNavViewAppearanceTracker(IShellContext shellContext, ShellItem shellItem)
        {
        }

        public virtual void SetAppearance(BottomNavigationView bottomView, IShellAppearanceElement appearance)
        {
        }

        public virtual void ResetAppearance(BottomNavigationView bottomView)
        {
        }

        public void Dispose()
        {
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) => new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
    }

    public static class ResourceManager
    {
        // The app's drawables are blank placeholders here: any name gives a blank drawable.
        [Obsolete("GetDrawable(this Resources, string) is obsolete as of version 2.5. Please use GetDrawable(this Context, string) instead.")]
        public static Drawable GetDrawable(this Resources resource, string name) => new Drawable();
    }
}
