// Stands for the maker's light-distribution picture renderer Dial.Photometry: the renderer is not
// rebuilt; the picture is the plain polar curve drawn by the PolarLdcChart stand-in from the file's
// intensities.
using System.Drawing;
using Dial.PhotometrySuite.Graphics;
using Dial.PhotometrySuite.Graphics.LightDistributionChart;

namespace Dial.Photometry
{
    public enum PictureFormat
    {
        UVE
    }

    public class Photometry
    {
        private readonly byte[] _fileContent;

        public Photometry(byte[] fileContent)
        {
            _fileContent = fileContent;
        }

        /// <summary>A square picture of the given size in pixels.</summary>
        public Bitmap GetPictureAsBitmap(PictureFormat pictureFormat, int size)
        {
            return PolarLdcChart.Draw(_fileContent, new PolarLdcSettings { FrameSize = new CanvasSize(size, size) });
        }
    }
}
