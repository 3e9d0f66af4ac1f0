// Stand-in for the maker's EcrionReporter: prepares pictures for the PDF.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace EcrionReporter
{
    public static class PdfImageHelper
    {
        /// <summary>
        /// The picture as PNG, scaled down with its proportions kept so it fits into maxWidth by
        /// maxHeight pixels; a smaller picture keeps its size.
        /// </summary>
        public static byte[] GetResizedImageByteArray(Image image, int maxWidth, int maxHeight)
        {
            var scale = Math.Min(1.0, Math.Min((double)maxWidth / image.Width, (double)maxHeight / image.Height));
            var width = Math.Max(1, (int)Math.Round(image.Width * scale));
            var height = Math.Max(1, (int)Math.Round(image.Height * scale));
            using (var bitmap = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.DrawImage(image, 0, 0, width, height);
                }
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
