// Stands for the photometry file model of the maker's photometry libraries (Dial.PhotometrySuite,
// Dial.PhotometryTools, Dial.Photometry, LuminaireDataTools): one reader and writer of EULUMDAT (.ldt)
// and IESNA LM-63 (.ies) text, shared by all their stand-ins. It keeps the header lines as read,
// unfolds the stored planes by their symmetry, integrates the luminous flux over the intensity table
// and knows the absolute-photometry markers (LDT: negative number of lamps, IES: lumens per lamp -1).
// An IES distribution is turned into EULUMDAT for the host's ULD stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Dial.PhotometrySuite.Core
{
    internal class LightDistribution
    {
        public bool IsIes;
        /// <summary>LDT: the lines before the C angles. IES: the lines up to the TILT line and its tilt data.</summary>
        public List<string> Header;
        /// <summary>IES: the 13 numbers that follow the tilt data.</summary>
        public string[] IesValues;
        /// <summary>EULUMDAT Isym; for IES taken from the range of the horizontal angles.</summary>
        public int Symmetry;
        /// <summary>LDT: all Mc C angles. IES: the horizontal angles.</summary>
        public double[] CAngles;
        public double[] RowAngles;
        public double[] Gammas;
        /// <summary>Intensities of the stored planes (RowAngles), LDT in cd/klm, IES in cd.</summary>
        public double[][] Rows;

        public static LightDistribution Read(byte[] content)
        {
            string text;
            try
            {
                text = new UTF8Encoding(false, true).GetString(content);
            }
            catch (DecoderFallbackException)
            {
                text = Encoding.GetEncoding(28591).GetString(content);
            }
            var lines = text.TrimStart('\uFEFF').Replace("\r\n", "\n").Replace('\r', '\n').Split('\n').ToList();
            var tilt = lines.FindIndex(line => line.TrimStart().StartsWith("TILT", StringComparison.OrdinalIgnoreCase));
            return tilt >= 0 ? ReadIes(lines, tilt) : ReadLdt(lines);
        }

        private static LightDistribution ReadLdt(List<string> lines)
        {
            var data = new LightDistribution { Symmetry = (int)Number(lines[2]) };
            var headerCount = 26 + 6 * (int)Number(lines[25]) + 10;
            data.Header = lines.Take(headerCount).ToList();
            int mc = (int)Number(lines[3]), ng = (int)Number(lines[5]);
            var numbers = Tokens(lines, headerCount).Select(token => Number(token.Item2)).ToArray();
            var count = data.Symmetry == 0 ? mc : data.Symmetry == 1 ? 1 : data.Symmetry == 4 ? mc / 4 + 1 : mc / 2 + 1;
            if (numbers.Length < mc + ng + count * ng)
            {
                throw new FormatException("The EULUMDAT intensity table is incomplete.");
            }
            // Isym 3 stores the planes C270 ... C360/C0 ... C90.
            var start = data.Symmetry == 3 ? 3 * mc / 4 : 0;
            data.CAngles = numbers.Take(mc).ToArray();
            data.Gammas = numbers.Skip(mc).Take(ng).ToArray();
            data.RowAngles = Enumerable.Range(start, count).Select(i => data.CAngles[i % mc]).ToArray();
            data.Rows = Enumerable.Range(0, count).Select(row => numbers.Skip(mc + ng + row * ng).Take(ng).ToArray()).ToArray();
            return data;
        }

        private static LightDistribution ReadIes(List<string> lines, int tilt)
        {
            var data = new LightDistribution { IsIes = true };
            var tokens = Tokens(lines, tilt + 1).ToList();
            // TILT=INCLUDE is followed by the lamp-to-luminaire geometry, the number of pairs, the angles and the factors.
            var used = lines[tilt].Trim().EndsWith("INCLUDE", StringComparison.OrdinalIgnoreCase) ? 2 + 2 * (int)Number(tokens[1].Item2) : 0;
            data.Header = lines.Take(used == 0 ? tilt + 1 : tokens[used - 1].Item1 + 1).ToList();
            data.IesValues = tokens.Skip(used).Take(13).Select(token => token.Item2).ToArray();
            var numbers = tokens.Skip(used + 13).Select(token => Number(token.Item2)).ToArray();
            int nv = (int)Number(data.IesValues[3]), nh = (int)Number(data.IesValues[4]);
            if (numbers.Length < nv + nh + nv * nh)
            {
                throw new FormatException("The IES candela table is incomplete.");
            }
            data.Gammas = numbers.Take(nv).ToArray();
            data.CAngles = data.RowAngles = numbers.Skip(nv).Take(nh).ToArray();
            data.Rows = Enumerable.Range(0, nh).Select(row => numbers.Skip(nv + nh + row * nv).Take(nv).ToArray()).ToArray();
            var span = data.CAngles[nh - 1] - data.CAngles[0];
            data.Symmetry = nh == 1 ? 1 : span == 90 ? 4 : span == 180 ? (data.CAngles[0] == 90 ? 3 : 2) : 0;
            return data;
        }

        private static IEnumerable<Tuple<int, string>> Tokens(List<string> lines, int from)
        {
            for (var i = from; i < lines.Count; i++)
            {
                foreach (var token in lines[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    yield return Tuple.Create(i, token);
                }
            }
        }

        /// <summary>Reads "12.5", "12,5" and "1,234.5".</summary>
        public static double Number(string text)
        {
            text = text.Trim();
            return double.Parse(text.Contains(".") ? text.Replace(",", "") : text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static string Format(double value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }

        private static double Mod360(double angle)
        {
            return Math.Round((angle % 360 + 360) % 360, 6) % 360;
        }

        public bool IsAbsolute
        {
            get { return IsIes ? Number(IesValues[1]) < 0 : Number(Header[26]) < 0; }
        }

        /// <summary>Light output ratio as a factor, as the EULUMDAT header states it (IES: computed).</summary>
        public double HeaderLor
        {
            get { return IsIes ? Lor : Number(Header[22]) / 100; }
        }

        /// <summary>Light output ratio as a factor, from the flux integral over the intensity table.</summary>
        public double Lor
        {
            get
            {
                if (!IsIes)
                {
                    return Integral() / 1000;
                }
                return IsAbsolute ? 1 : LuminaireFlux / (Number(IesValues[0]) * Number(IesValues[1]));
            }
        }

        /// <summary>Luminous flux of the luminaire in lm.</summary>
        public double LuminaireFlux
        {
            get { return IsIes ? Integral() * Number(IesValues[2]) : Integral() * Number(Header[28]) / 1000; }
        }

        /// <summary>The stored planes with their mirror images by the symmetry, over the whole circle.</summary>
        public SortedList<double, double[]> Unfolded()
        {
            var full = new SortedList<double, double[]>();
            for (var i = 0; i < Rows.Length; i++)
            {
                var a = RowAngles[i];
                var images = Symmetry == 2 ? new[] { a, -a } : Symmetry == 3 ? new[] { a, 180 - a } : Symmetry == 4 ? new[] { a, -a, 180 - a, 180 + a } : new[] { a };
                foreach (var image in images.Select(Mod360).Where(image => !full.ContainsKey(image)))
                {
                    full.Add(image, Rows[i]);
                }
            }
            return full;
        }

        /// <summary>The intensities of the plane at angle c, linearly between the neighbouring planes.</summary>
        public static double[] At(SortedList<double, double[]> full, double c)
        {
            c = Mod360(c);
            var n = full.Count;
            var i = n - 1;
            while (i >= 0 && full.Keys[i] > c)
            {
                i--;
            }
            int lower = (i + n) % n, upper = (lower + 1) % n;
            var span = Mod360(full.Keys[upper] - full.Keys[lower]);
            var t = span == 0 ? 0 : Mod360(c - full.Keys[lower]) / span;
            return full.Values[lower].Zip(full.Values[upper], (a, b) => a + (b - a) * t).ToArray();
        }

        /// <summary>
        /// The integral of the intensity over the solid angle (cd·sr = lm; for LDT lm per 1000 lm lamp flux),
        /// exact for intensities linear between the measured C planes and gamma angles.
        /// </summary>
        public double Integral(double maxGamma = 180)
        {
            var full = Unfolded();
            int n = full.Count;
            double sum = 0;
            for (var i = 0; i < n; i++)
            {
                var planeWidth = n == 1 ? 360 : (Mod360(full.Keys[(i + 1) % n] - full.Keys[i]) + Mod360(full.Keys[i] - full.Keys[(i + n - 1) % n])) / 2;
                var row = full.Values[i];
                for (var j = 0; j + 1 < Gammas.Length && Gammas[j + 1] <= maxGamma; j++)
                {
                    double a = Gammas[j] * Math.PI / 180, b = Gammas[j + 1] * Math.PI / 180, h = b - a;
                    if (h > 0)
                    {
                        sum += planeWidth * Math.PI / 180 * (row[j] * (Math.Cos(a) - Math.Cos(b)) + (row[j + 1] - row[j]) / h * (Math.Sin(b) - Math.Sin(a) - h * Math.Cos(b)));
                    }
                }
            }
            return sum;
        }

        /// <summary>
        /// The IES distribution as EULUMDAT: all planes over the circle, in cd/klm of the lamp flux (absolute
        /// photometry: of the luminaire flux), the luminous opening (feet or metres) as surface and case in mm.
        /// </summary>
        public LightDistribution ToLdt()
        {
            Func<string, string> keyword = name => Header.Where(line => line.StartsWith("[" + name + "]", StringComparison.OrdinalIgnoreCase)).Select(line => line.Substring(name.Length + 2).Trim()).FirstOrDefault() ?? string.Empty;
            Func<double[], string> step = angles => Format(angles.Length > 1 && angles.Zip(angles.Skip(1), (a, b) => b - a).Distinct().Count() == 1 ? angles[1] - angles[0] : 0);
            var v = IesValues.Select(Number).ToArray();
            double unit = v[6] == 1 ? 304.8 : 1000, width = Math.Abs(v[7]) * unit, length = Math.Abs(v[8]) * unit;
            var round = v[7] < 0 || v[8] < 0;
            var size = new[] { Format(round ? Math.Max(width, length) : length), Format(round ? 0 : width), Format(Math.Abs(v[9]) * unit) };
            var flux = IsAbsolute ? LuminaireFlux : v[0] * v[1];
            var full = Unfolded();
            var ldt = new LightDistribution { Symmetry = Symmetry == 1 ? 1 : 0, Gammas = Gammas, CAngles = full.Keys.ToArray() };
            ldt.RowAngles = ldt.CAngles;
            ldt.Rows = full.Values.Select(row => row.Select(cd => cd * v[2] * 1000 / flux).ToArray()).ToArray();
            ldt.Header = new List<string> { keyword("MANUFAC"), Symmetry == 1 ? "1" : "3", ldt.Symmetry.ToString(CultureInfo.InvariantCulture), ldt.CAngles.Length.ToString(CultureInfo.InvariantCulture), step(ldt.CAngles), Gammas.Length.ToString(CultureInfo.InvariantCulture), step(Gammas), keyword("TEST"), keyword("LUMINAIRE"), keyword("LUMCAT"), string.Empty, keyword("ISSUEDATE") };
            ldt.Header.AddRange(size.Concat(size.Take(2)).Concat(Enumerable.Repeat(size[2], 4)));
            ldt.Header.AddRange(new[] { Format(Integral(90) / Integral() * 100), Format(IsAbsolute ? 100 : Lor * 100), "1", "0", "1", Format(IsAbsolute ? -v[0] : v[0]), keyword("LAMP"), Format(flux), string.Empty, string.Empty, Format(v[12]) });
            ldt.Header.AddRange(Enumerable.Repeat("0", 10));
            return ldt;
        }

        public void Scale(double factor)
        {
            Rows = Rows.Select(row => row.Select(value => value * factor).ToArray()).ToArray();
        }

        /// <summary>Marks the photometry absolute: the lamp flux becomes the luminaire flux, so the LOR is 100 %.</summary>
        public void MakeAbsolute()
        {
            if (IsAbsolute)
            {
                return;
            }
            if (IsIes)
            {
                IesValues[1] = "-1";
                return;
            }
            var lor = Lor;
            Header[28] = Format(Number(Header[28]) * lor);
            Header[26] = "-1";
            Header[22] = "100";
            Scale(1 / lor);
        }

        /// <summary>Turns the distribution by the angle (counter-clockwise seen from above); the planes are unfolded to all Mc C angles.</summary>
        public void Rotate(double degrees)
        {
            if (Symmetry == 1 || Mod360(degrees) == 0)
            {
                return;
            }
            var full = Unfolded();
            Rows = CAngles.Select(c => At(full, c - degrees)).ToArray();
            RowAngles = CAngles;
            Symmetry = 0;
        }

        public string ToText()
        {
            var lines = new List<string>(Header);
            if (IsIes)
            {
                lines.Add(string.Join(" ", IesValues.Take(10)));
                lines.Add(string.Join(" ", IesValues.Skip(10)));
                lines.Add(string.Join(" ", Gammas.Select(Format)));
                lines.Add(string.Join(" ", CAngles.Select(Format)));
                lines.AddRange(Rows.Select(row => string.Join(" ", row.Select(Format))));
            }
            else
            {
                lines[2] = Symmetry.ToString(CultureInfo.InvariantCulture);
                lines.AddRange(CAngles.Concat(Gammas).Concat(Rows.SelectMany(row => row)).Select(Format));
            }
            return string.Join("\r\n", lines) + "\r\n";
        }
    }
}
