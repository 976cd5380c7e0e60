/*
 * Android renderers that strip the native background from Forms controls so they show whatever
 * lies behind them. Each OnElementChanged calls base first, because Control only exists after that
 * call, and only then restyles it. The search bar variants also tint the magnifier icon. The Shell
 * renderer swaps in a bottom-navigation appearance tracker that adds a red strip, once per
 * tracker.
 */
using DalnoLia.Droid;
using DalnoLia.Droid.Renderers;
using DalnoLia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Graphics;
using Android.Text;
using Android.Icu.Text;
using Android.Widget;
using Google.Android.Material.BottomNavigation;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(Entry), typeof(CustomEntryRenderer))]
[assembly: ExportRenderer(typeof(Picker), typeof(CustomPickerRenderer))]
[assembly: ExportRenderer(typeof(DalnoLia.Renderers.CustomEditor), typeof(CustomEditorRenderer))]
[assembly: ExportRenderer(typeof(DalnoLia.Renderers.CustomEditor2), typeof(CustomEditorRenderer2))]
[assembly: ExportRenderer(typeof(Xamarin.Forms.TimePicker), typeof(CustomTimePickerRenderer))]
[assembly: ExportRenderer(typeof(SearchBar), typeof(CustomSearchBarRenderer))]
[assembly: ExportRenderer(typeof(SearchBar), typeof(CustomSearchBarRenderer2))]
namespace DalnoLia.Droid.Renderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Drops any focus the native view holds when it is created.
            Control.ClearFocus();
            // The drawable is dropped first and a transparent colour set next, so the view ends up
            // with no visible background.
            Control.Background = null;
            Control.SetBackgroundColor(Color.Transparent);
        }
    }
    public class CustomEntryRenderer2 : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            Control.ClearFocus();
            Control.Background = null;
            // This is its only difference from CustomEntryRenderer: the text is drawn black.
            Control.SetTextColor(Color.Black);
            Control.SetBackgroundColor(Color.Transparent);
        }
    }

    public class CustomPickerRenderer : PickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            Control.ClearFocus();
            Control.Background = null;
            Control.SetBackgroundColor(Color.Transparent);
        }
    }

    public class CustomEditorRenderer : EditorRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            Control.ClearFocus();
            Control.Background = null;
            Control.SetBackgroundColor(Color.Transparent);
            // Unlike CustomEditorRenderer2, this editor also centres its text.
            Control.TextAlignment = Android.Views.TextAlignment.Center;
        }
    }

    public class CustomEditorRenderer2 : EditorRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            Control.ClearFocus();
            Control.Background = null;
            Control.SetBackgroundColor(Color.Transparent);
        }
    }

    public class CustomTimePickerRenderer : TimePickerRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.TimePicker> e)
        {
            base.OnElementChanged(e);

            // Same steps as the date picker renderer: zero margins and padding, an empty
            // background and centred text.
            var marginParams = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
            marginParams.SetMargins(0, 0, 0, 0);
            GradientDrawable background = new GradientDrawable();
            background.SetStroke(0, Android.Graphics.Color.Transparent);
            Control.SetBackground(background);
            this.LayoutParameters = marginParams;
            Control.LayoutParameters = marginParams;
            Control.SetPadding(0, 0, 0, 0);
            Control.TextAlignment = Android.Views.TextAlignment.Center;
            this.SetPadding(0, 0, 0, 0);
        }
    }



    public class CustomSearchBarRenderer : SearchBarRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);

            // Looks the platform's magnifier view up by name. If it is not found or is not an
            // ImageView, the null-conditional calls skip the tint.
            var searchImage = Control?.FindViewById(Context.Resources.GetIdentifier("android:id/search_mag_icon", null, null));
            (searchImage as Android.Widget.ImageView)?.SetColorFilter(Xamarin.Forms.Color.White.ToAndroid()); 
            Control.ClearFocus();
            Control.Background = null;
            Control.SetBackgroundColor(Color.Transparent);
        }
    }

    public class CustomSearchBarRenderer2 : SearchBarRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);

            var searchImage = Control?.FindViewById(Context.Resources.GetIdentifier("android:id/search_mag_icon", null, null));
            (searchImage as Android.Widget.ImageView)?.SetColorFilter(Xamarin.Forms.Color.Black.ToAndroid());
            Control.ClearFocus();
            Control.Background = null;
            Control.SetBackgroundColor(Color.Transparent);
        }
    }
    
    public class CustomShellRenderer : ShellRenderer
    {
        public CustomShellRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Each call returns a new BottomNavView, so each tracker keeps its own bar.
        /// </summary>
        protected override IShellBottomNavViewAppearanceTracker CreateBottomNavViewAppearanceTracker(ShellItem shellItem)
        {
            return new BottomNavView(this, shellItem);
        }
    }

    public class BottomNavView : ShellBottomNavViewAppearanceTracker
    {
        public BottomNavView(IShellContext context, ShellItem shellItem) : base(context, shellItem)
        {
        }

        /// <summary>
        /// Null until the first SetAppearance, it also serves as the marker that the bar was
        /// already added.
        /// </summary>
        Android.Widget.ImageView bar;

        /// <summary>
        /// Base styling is applied first; the extra view is added on top of it, once.
        /// </summary>
        public override void SetAppearance(BottomNavigationView bottomView, IShellAppearanceElement appearance)
        {
            base.SetAppearance(bottomView, appearance);
            // Later calls rerun only the base styling and return here.
            if (bar != null)
                return;
            var displayMetrics = bottomView.Resources.DisplayMetrics;

            bar = new Android.Widget.ImageView(bottomView.Context);
            var layoutParams = new Android.Views.ViewGroup.MarginLayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
            bar.LayoutParameters = layoutParams;
            bar.SetForegroundGravity(Android.Views.GravityFlags.Center);
            bar.SetPadding(0, 0, 0, 0);
            // With WrapContent sizing and no image, the bar's size comes from these minimums: the
            // full screen width in pixels and at least 10 pixels of height.
            bar.SetMinimumWidth(displayMetrics.WidthPixels);
            bar.SetMinimumHeight(10);
            bar.Enabled = false;
            // The red background is the bar's only visible content, since no image is set.
            bar.SetBackgroundColor(Color.Red);


            // Added by the first run only; later runs keep the bar already on the view.
            bottomView.AddView(bar);
        }
    }
}
