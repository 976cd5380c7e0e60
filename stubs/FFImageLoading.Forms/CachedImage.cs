// Stands in for FFImageLoading.Forms' CachedImage: a plain Xamarin.Forms Image holding the loading options set on it.
using FFImageLoading.Cache;
using Xamarin.Forms;

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        All,
        None
    }
}

namespace FFImageLoading.Forms
{
    /// <summary>
    /// Derives from Image in this stub, unlike FFImageLoading, whose CachedImage derives from View.
    /// </summary>
    public class CachedImage : Image
    {
        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(
            nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty CacheTypeProperty = BindableProperty.Create(
            nameof(CacheType), typeof(CacheType), typeof(CachedImage), CacheType.All);

        public bool DownsampleToViewSize
        {
            get { return (bool)GetValue(DownsampleToViewSizeProperty); }
            set { SetValue(DownsampleToViewSizeProperty, value); }
        }

        public CacheType CacheType
        {
            get { return (CacheType)GetValue(CacheTypeProperty); }
            set { SetValue(CacheTypeProperty, value); }
        }
    }
}
