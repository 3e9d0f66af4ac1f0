// Stand-in for the maker's picture helpers Dial.Graphics.Imaging: scales a picture and converts
// between pictures and their file bytes through System.Drawing.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace Dial.Graphics
{
    public static class Imaging
    {
        public static Image ScaleImage(Image source, int width, int height)
        {
            var result = new Bitmap(width, height);
            using (var graphics = System.Drawing.Graphics.FromImage(result))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(source, 0, 0, width, height);
            }
            return result;
        }

        /// <summary>
        /// The stream stays open for the life of the picture, as GDI+ requires.
        /// </summary>
        public static Image ByteToImage(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return null;
            return Image.FromStream(new MemoryStream(bytes));
        }

        /// <summary>
        /// Keeps the picture's own file format where it has one, else PNG.
        /// </summary>
        public static byte[] ImageToByte(Image image)
        {
            if (image == null)
                return null;
            ImageFormat format = image.RawFormat;
            if (format == null || format.Guid == ImageFormat.MemoryBmp.Guid)
                format = ImageFormat.Png;
            using (var stream = new MemoryStream())
            {
                image.Save(stream, format);
                return stream.ToArray();
            }
        }
    }
}
