using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using Dial.Photometry;
using StructureEnums;

namespace Structure
{
    public partial class Photometry
    {
        /// <summary>
        /// The light-distribution picture of the file, square with the given size, encoded in the given format
        /// (the System.Drawing format of the same name; BMP when there is none).
        /// </summary>
        public Image GetPictureAsImage(int pictureSize, ImageFileFormat imageFileFormat)
        {
            Image picture = new Dial.Photometry.Photometry(FileContent).GetPictureAsBitmap(PictureFormat.UVE, pictureSize);
            PropertyInfo format = typeof(ImageFormat).GetProperty(imageFileFormat.ToString(), BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            MemoryStream stream = new MemoryStream();
            picture.Save(stream, format == null ? ImageFormat.Bmp : (ImageFormat)format.GetValue(null, null));
            return Image.FromStream(stream);
        }
    }
}
