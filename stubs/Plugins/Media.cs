// Stand-in for Xam.Plugin.Media (camera) and Xamarin.MediaGallery (gallery): the camera hands back the
// photo the user takes, scaled and saved as the options ask; the gallery the files the user picks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using Emulador;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public class StoreMediaOptions
    {
        public string Directory { get; set; }
    }

    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public int? MaxWidthHeight { get; set; }
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CustomPhotoSize { get; set; } = 100;
        public bool SaveToAlbum { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        public void Dispose() { }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default);
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public static class CrossMedia
    {
        public static IMedia Current { get; } = new Camera();

        class Camera : IMedia
        {
            public Task<bool> Initialize() => Task.FromResult(true);

            /// <summary>
            /// The photo goes to Pictures/&lt;Directory&gt; as JPEG at CompressionQuality, its larger
            /// side at most MaxWidthHeight when PhotoSize asks for it; null when the user cancels.
            /// </summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default)
            {
                if (!Telefono.Camara.TryDequeue(out var taken)) return Task.FromResult<MediaFile>(null);
                // The photo goes under the temp directory and SaveToAlbum is ignored, so it never
                // reaches the public gallery, where the plugin can put it.
                var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Pictures", options.Directory ?? "");
                Directory.CreateDirectory(folder);
                var path = System.IO.Path.Combine(folder, $"IMG_{DateTime.Now:yyyyMMdd_HHmmss_fff}_{Guid.NewGuid():N}.jpg");
                var photo = BitmapFactory.DecodeFile(taken);
                // Only MaxWidthHeight scales here. Small, Medium, Large and Custom keep the full
                // size, whereas Xam.Plugin.Media shrinks those by a fixed or CustomPhotoSize
                // percentage.
                var scale = options.PhotoSize == PhotoSize.MaxWidthHeight && options.MaxWidthHeight.HasValue
                    ? Math.Min(1.0, (double)options.MaxWidthHeight.Value / Math.Max(photo.Width, photo.Height)) : 1.0;
                var scaled = Bitmap.CreateScaledBitmap(photo, (int)Math.Round(photo.Width * scale), (int)Math.Round(photo.Height * scale), true);
                using (var stream = File.Create(path))
                    scaled.Compress(Bitmap.CompressFormat.Jpeg, options.CompressionQuality, stream);
                photo.Recycle(); scaled.Recycle();
                return Task.FromResult(new MediaFile(path));
            }
        }
    }
}

namespace NativeMedia
{
    public enum MediaFileType { Image, Video }

    public class MediaPickRequest
    {
        public MediaPickRequest(int selectionLimit = 1, params MediaFileType[] types) { SelectionLimit = selectionLimit; Types = types; }

        public int SelectionLimit { get; }
        public MediaFileType[] Types { get; }
        public System.Drawing.Rectangle PresentationSourceBounds { get; set; }
        public bool UseCreateChooser { get; set; }
        public string Title { get; set; }
    }

    public interface IMediaFile : IDisposable
    {
        string NameWithoutExtension { get; }
        string Extension { get; }
        string ContentType { get; }
        Task<Stream> OpenReadAsync();
    }

    public class MediaPickResult
    {
        public MediaPickResult(IEnumerable<IMediaFile> files) { Files = files; }

        public IEnumerable<IMediaFile> Files { get; }
    }

    public static class MediaGallery
    {
        /// <summary>The files the user picks in the gallery, at most SelectionLimit; null when cancelled.</summary>
        public static Task<MediaPickResult> PickAsync(MediaPickRequest request, CancellationToken token = default) =>
            Task.FromResult(Telefono.Galeria.TryDequeue(out var files) ? new MediaPickResult(files.Take(request.SelectionLimit).Select(f => (IMediaFile)new GalleryFile(f))) : null);

        class GalleryFile : IMediaFile
        {
            readonly string _path;

            public GalleryFile(string path) { _path = path; }

            public string NameWithoutExtension => Path.GetFileNameWithoutExtension(_path);
            public string Extension => Path.GetExtension(_path);
            /// <summary>
            /// Any extension other than .png is reported as JPEG, where the library gives the
            /// file's own media type.
            /// </summary>
            public string ContentType => Extension.ToLowerInvariant() == ".png" ? "image/png" : "image/jpeg";
            public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(_path));
            public void Dispose() { }
        }
    }

    public static class Platform
    {
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) { }
    }
}
