// Stands for the light-distribution chart of the maker's photometry library
// (Dial.PhotometrySuite.Graphics): the renderer is not rebuilt; this plain stand-in draws the polar
// curve of the C0-C180 and C90-C270 planes of an LDT or IES file with System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using Dial.PhotometrySuite.Core;

namespace Dial.PhotometrySuite.Graphics
{
    public struct CanvasSize
    {
        public CanvasSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }
    }

    public enum LineType
    {
        Solid,
        Dashed
    }
}

namespace Dial.PhotometrySuite.Graphics.LightDistributionChart
{
    public class PolarLdcSettings
    {
        public Color CrossLineColor { get; set; } = Color.Gray;
        public CanvasSize FrameSize { get; set; } = new CanvasSize(400, 400);
        public bool DrawFrame { get; set; } = true;
        public bool DrawGraphBrush { get; set; }
        public Color ColorForC0 { get; set; } = Color.Red;
        public Color ColorForC90 { get; set; } = Color.Blue;
        public LineType LineTypeForC90 { get; set; } = LineType.Dashed;
        public float FontSizeHugeInPt { get; set; } = 12;
        public float FontSizeNormalInPt { get; set; } = 9;
        public float FontSizeSmallInPt { get; set; } = 7;
        public float GraphPenWidth { get; set; } = 2;
        public float SystemPenWidth { get; set; } = 1;
    }

    public static class PolarLdcChart
    {
        /// <summary>Draws the polar light-distribution curve of an LDT or IES file: gamma 0° points down, C0/C90 to the right.</summary>
        public static Bitmap Draw(byte[] photometryFile, PolarLdcSettings settings)
        {
            var distribution = LightDistribution.Read(photometryFile);
            var full = distribution.Unfolded();
            var planes = new[] { 0.0, 180, 90, 270 }.Select(c => LightDistribution.At(full, c)).ToArray();
            var max = planes.SelectMany(plane => plane).DefaultIfEmpty(0).Max();
            int width = settings.FrameSize.Width, height = settings.FrameSize.Height;
            var center = new PointF(width / 2f, height / 2f);
            var radius = Math.Min(width, height) * 0.42f;
            var bitmap = new Bitmap(width, height);
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
            using (var systemPen = new Pen(settings.CrossLineColor, settings.SystemPenWidth))
            using (var textBrush = new SolidBrush(Color.Black))
            using (var hugeFont = new Font(FontFamily.GenericSansSerif, settings.FontSizeHugeInPt))
            using (var normalFont = new Font(FontFamily.GenericSansSerif, settings.FontSizeNormalInPt))
            using (var smallFont = new Font(FontFamily.GenericSansSerif, settings.FontSizeSmallInPt))
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.Clear(Color.White);
                for (var ring = 1; ring <= 4; ring++)
                {
                    var r = radius * ring / 4;
                    graphics.DrawEllipse(systemPen, center.X - r, center.Y - r, 2 * r, 2 * r);
                    graphics.DrawString((max * ring / 4).ToString("0", CultureInfo.InvariantCulture), normalFont, textBrush, center.X + 2, center.Y - r);
                }
                for (var angle = 0; angle < 360; angle += 30)
                {
                    var point = Polar(center, radius, angle);
                    graphics.DrawLine(systemPen, center, point);
                    graphics.DrawString(Math.Abs(angle > 180 ? angle - 360 : angle) + "°", smallFont, textBrush, Polar(center, radius * 1.08f, angle).X - 8, Polar(center, radius * 1.08f, angle).Y - 6);
                }
                graphics.DrawString(distribution.IsIes ? "cd" : "cd/klm", hugeFont, textBrush, 4, 4);
                var c0 = Curve(center, radius, max, distribution.Gammas, planes[0], planes[1]);
                if (settings.DrawGraphBrush)
                {
                    using (var brush = new SolidBrush(Color.FromArgb(60, settings.ColorForC0)))
                    {
                        graphics.FillPolygon(brush, c0);
                    }
                }
                using (var c0Pen = new Pen(settings.ColorForC0, settings.GraphPenWidth))
                using (var c90Pen = new Pen(settings.ColorForC90, settings.GraphPenWidth) { DashStyle = settings.LineTypeForC90 == LineType.Dashed ? DashStyle.Dash : DashStyle.Solid })
                {
                    graphics.DrawLines(c90Pen, Curve(center, radius, max, distribution.Gammas, planes[2], planes[3]));
                    graphics.DrawLines(c0Pen, c0);
                }
                if (settings.DrawFrame)
                {
                    graphics.DrawRectangle(systemPen, 0, 0, width - 1, height - 1);
                }
            }
            return bitmap;
        }

        /// <summary>The point at the distance from the centre in the direction gamma (0° down, positive to the right).</summary>
        private static PointF Polar(PointF center, float distance, double gamma)
        {
            var radians = gamma * Math.PI / 180;
            return new PointF(center.X + distance * (float)Math.Sin(radians), center.Y + distance * (float)Math.Cos(radians));
        }

        /// <summary>The plane pair as one line: the opposite plane on the left from the last gamma to 0°, then the plane on the right.</summary>
        private static PointF[] Curve(PointF center, float radius, double max, double[] gammas, double[] plane, double[] opposite)
        {
            var points = new List<PointF>();
            for (var j = gammas.Length - 1; j >= 0; j--)
            {
                points.Add(Polar(center, max > 0 ? (float)(radius * opposite[j] / max) : 0, -gammas[j]));
            }
            for (var j = 0; j < gammas.Length; j++)
            {
                points.Add(Polar(center, max > 0 ? (float)(radius * plane[j] / max) : 0, gammas[j]));
            }
            return points.ToArray();
        }
    }
}
