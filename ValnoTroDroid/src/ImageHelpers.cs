/*
 * Shrinks a photo file for sending. Shared code reaches it as ICompressImages through the
 * Xamarin.Forms dependency service, and it decodes the file, scales it down and re-encodes it as
 * JPEG bytes.
 */
using System;
using System.IO;

using Android.Graphics;

using ValnoTro.Data;
using ValnoTro.Service;

[assembly: Xamarin.Forms.Dependency(typeof(ValnoTro.Droid.ImageHelpers))]
namespace ValnoTro.Droid
{
    public class ImageHelpers : ICompressImages
    {
        public static readonly string collectionName = "ElnoVanInspectores";

        public byte[] CompressImage(string path)
        {
            byte[] imageBytes;
            Bitmap bmp = BitmapFactory.DecodeFile(path);

            int quality = 67;
            // Each side is scaled to 86 percent, so a 4000x3000 photo becomes 3440x2580, about 74
            // percent of the original pixels.
            double scale = 0.86;
            var width = bmp.Width * scale;
            var height = bmp.Height * scale;
            Bitmap resizedBitmap = Android.Graphics.Bitmap.CreateScaledBitmap(bmp, (int)width, (int)height, true);

            using (MemoryStream ms = new MemoryStream())
            {

                resizedBitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, quality, ms);
                imageBytes = ms.ToArray();
            }

            // Recycle frees each bitmap's native pixel memory now rather than at finalization,
            // which matters when many full-size photos are compressed in a row.
            resizedBitmap.Recycle();
            resizedBitmap.Dispose();
            bmp.Recycle();
            bmp.Dispose();
            GC.Collect();           
            return imageBytes;
        }
    }
}
