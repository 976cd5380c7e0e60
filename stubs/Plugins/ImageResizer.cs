// Stands in for Plugin.ImageResizer: resizes images with SkiaSharp, keeping their proportions.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.ImageResizer.Abstractions;
using SkiaSharp;

namespace Plugin.ImageResizer.Abstractions
{
    public interface IImageResizer
    {
        Task<byte[]> ResizeImageWithAspectRatioAsync(byte[] imageData, int width, int height);

        Task<byte[]> ResizeImageWithAspectRatioAsync(Stream imageStream, int width, int height);
    }
}

namespace Plugin.ImageResizer
{
    public static class CrossImageResizer
    {
        public static IImageResizer Current { get; } = new ImageResizer();
    }

    public class ImageResizer : IImageResizer
    {
        public Task<byte[]> ResizeImageWithAspectRatioAsync(byte[] imageData, int width, int height)
        {
            return Task.Run(() => Resize(imageData, width, height));
        }

        public async Task<byte[]> ResizeImageWithAspectRatioAsync(Stream imageStream, int width, int height)
        {
            var memory = new MemoryStream();
            await imageStream.CopyToAsync(memory);
            return await ResizeImageWithAspectRatioAsync(memory.ToArray(), width, height);
        }

        // Scales the image down to fit within width x height; the encoding stays PNG or JPEG as it was.
        public static byte[] Resize(byte[] imageData, int width, int height)
        {
            using (var codec = SKCodec.Create(new MemoryStream(imageData)))
            {
                if (codec == null)
                {
                    throw new ArgumentException("Not an image.", nameof(imageData));
                }
                var format = codec.EncodedFormat == SKEncodedImageFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg;
                using (var bitmap = SKBitmap.Decode(codec))
                {
                    var scale = Math.Min(1.0, Math.Min((double)width / bitmap.Width, (double)height / bitmap.Height));
                    var info = new SKImageInfo(Math.Max(1, (int)Math.Round(bitmap.Width * scale)), Math.Max(1, (int)Math.Round(bitmap.Height * scale)));
                    using (var resized = bitmap.Resize(info, new SKSamplingOptions(SKCubicResampler.Mitchell)))
                    using (var image = SKImage.FromBitmap(resized))
                    using (var data = image.Encode(format, 90))
                    {
                        return data.ToArray();
                    }
                }
            }
        }
    }
}
