// Stand-in for Android.Graphics (Mono.Android): bitmaps decoded, scaled and written as JPEG by SkiaSharp.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public class Bitmap : Java.Lang.Object
    {
        SKBitmap _bitmap;

        internal Bitmap(SKBitmap bitmap) { _bitmap = bitmap; }

        /// <summary>
        /// After Recycle this throws here, whereas Android still answers, logging only a warning.
        /// </summary>
        public int Width => _bitmap.Width;
        public int Height => _bitmap.Height;

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);
            return new Bitmap(src._bitmap.Resize(new SKImageInfo(dstWidth, dstHeight), sampling));
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var image = SKImage.FromBitmap(_bitmap))
            using (var data = image.Encode(format.Format, quality))
            {
                if (data == null) return false;
                data.SaveTo(stream);
                return true;
            }
        }

        public void Recycle()
        {
            _bitmap?.Dispose();
            _bitmap = null;
        }

        public sealed class CompressFormat
        {
            internal SKEncodedImageFormat Format { get; }

            CompressFormat(SKEncodedImageFormat format) { Format = format; }

            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Null when the file is missing or is not an image, as on Android.</summary>
        public static Bitmap DecodeFile(string pathName)
        {
            var bitmap = File.Exists(pathName) ? SKBitmap.Decode(pathName) : null;
            return bitmap == null ? null : new Bitmap(bitmap);
        }
    }
}
