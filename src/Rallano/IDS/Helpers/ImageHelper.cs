using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Rallano.IDS.Helpers
{
    public static class ImageHelper
    {
        /// <summary>
        /// Decodes the bytes into a bitmap of its own, so it can be drawn on and outlives the stream.
        /// </summary>
        public static Image ImageFromBytes(byte[] imageBytes)
        {
            using (var stream = new MemoryStream(imageBytes))
            using (var image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }

        /// <summary>
        /// Encodes the image as JPEG, the format of the VMS snapshots.
        /// </summary>
        public static byte[] BytesFromImage(Image image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
    }
}
