/*
 * Fixed pixel dimensions for the images produced during export, held as static readonly Size
 * values so they are shared and cannot be reassigned.
 */
using System.Drawing;

namespace PhotometryExport
{
    public static class ImageSettings
    {
        public static readonly Size AccessoryImageSize = new Size(115, 155);
        /// <summary>
        /// Arguments are width then height; this is the only entry with a zero height.
        /// </summary>
        public static readonly Size AccordionSkuImage = new Size(900, 0);
        public static readonly Size LumAppExLarge = new Size(203, 319);
        public static readonly Size LumAppExSmall = new Size(47, 74);
        public static readonly Size OptDrawImage = new Size(160, 108);
        public static readonly Size PolarPhot = new Size(520, 520);
        public static readonly Size RegularImage = new Size(220, 220);
        public static readonly Size SearchImage = new Size(145, 145);
        public static readonly Size TechnDrawImage = new Size(243, 189);
    }
}
