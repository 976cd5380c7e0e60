// Stands in for Xamarin.Essentials' device calls: a phone with network, no camera roll unless a caller gives it a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public static class Vibration
    {
        public static int Count { get; private set; }

        public static void Vibrate()
        {
            Count++;
        }
    }

    public static class PhoneDialer
    {
        public static List<string> Dialed { get; } = new List<string>();

        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }
            Dialed.Add(number);
        }
    }

    // The device's camera roll: the photo the user picks, if a caller put one there.
    public static class DeviceGallery
    {
        public static string PhotoPath { get; set; }
    }

    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(FullPath));
        }
    }

    public static class MediaPicker
    {
        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null)
        {
            var path = DeviceGallery.PhotoPath;
            return Task.FromResult(string.IsNullOrEmpty(path) || !File.Exists(path) ? null : new FileResult(path));
        }
    }
}
