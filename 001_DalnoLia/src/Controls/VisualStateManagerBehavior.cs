using Xamarin.Forms;

namespace DalnoLia.Controls
{
    /// <summary>
    /// Holds the status bar colour of the page it is attached to: the portrait colour while the page
    /// is taller than wide, else the landscape one. Painting the status bar is left to the platform.
    /// </summary>
    public class VisualStateManagerBehavior : Behavior<Page>
    {
        public static readonly BindableProperty StatusBarColorProperty = BindableProperty.Create(nameof(StatusBarColor), typeof(Color), typeof(VisualStateManagerBehavior), Color.Default);

        public static readonly BindableProperty StatusBarColorPortraitProperty = BindableProperty.Create(nameof(StatusBarColorPortrait), typeof(Color), typeof(VisualStateManagerBehavior), Color.Default);

        public static readonly BindableProperty StatusBarColorLandscapeProperty = BindableProperty.Create(nameof(StatusBarColorLandscape), typeof(Color), typeof(VisualStateManagerBehavior), Color.Default);

        public Color StatusBarColor
        {
            get => (Color)GetValue(StatusBarColorProperty);
            set => SetValue(StatusBarColorProperty, value);
        }

        public Color StatusBarColorPortrait
        {
            get => (Color)GetValue(StatusBarColorPortraitProperty);
            set => SetValue(StatusBarColorPortraitProperty, value);
        }

        public Color StatusBarColorLandscape
        {
            get => (Color)GetValue(StatusBarColorLandscapeProperty);
            set => SetValue(StatusBarColorLandscapeProperty, value);
        }

        protected override void OnAttachedTo(Page page)
        {
            base.OnAttachedTo(page);
            page.SizeChanged += Page_SizeChanged;
        }

        protected override void OnDetachingFrom(Page page)
        {
            page.SizeChanged -= Page_SizeChanged;
            base.OnDetachingFrom(page);
        }

        private void Page_SizeChanged(object sender, System.EventArgs e)
        {
            var page = sender as Page;
            StatusBarColor = page.Width > page.Height ? StatusBarColorLandscape : StatusBarColorPortrait;
        }
    }
}
