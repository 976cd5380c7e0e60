// Stands in for Plugin.Media: picks the photo from the device's camera roll (Xamarin.Essentials.DeviceGallery).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Full,
        MaxWidthHeight
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public int? MaxWidthHeight { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }
    }

    public interface IMedia
    {
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation : IMedia
    {
        public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            // This stub takes DeviceGallery.PhotoPath without showing a picker, unlike
            // Plugin.Media, which lets the user choose. No photo gives null, as a cancel does
            // there.
            var path = DeviceGallery.PhotoPath;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            var copy = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + System.IO.Path.GetExtension(path));
            if (options != null && options.PhotoSize == PhotoSize.MaxWidthHeight && options.MaxWidthHeight.HasValue)
            {
                var size = options.MaxWidthHeight.Value;
                var bytes = await Task.Run(() => ImageResizer.ImageResizer.Resize(File.ReadAllBytes(path), size, size));
                File.WriteAllBytes(copy, bytes);
            }
            else
            {
                File.Copy(path, copy);
            }
            return new MediaFile(copy);
        }
    }
}
