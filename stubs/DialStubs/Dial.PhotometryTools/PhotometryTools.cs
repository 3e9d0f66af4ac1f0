// Stands for the maker's EULUMDAT tool library Dial.PhotometryTools: reads and writes an LDT file,
// turns its light distribution by quarter turns (the stored planes unfolded by their symmetry),
// scales the intensities and computes the light output ratio from the flux integral.
using System.IO;
using System.Text;
using Dial.PhotometrySuite.Core;
using Dial.PhotometryTools.Core;

namespace Dial.PhotometryTools.Core
{
    public enum Degree
    {
        Zero,
        Quarter,
        Half,
        ThreeQuarters
    }

    public enum Direction
    {
        Left,
        Right
    }

    public class Rotation
    {
        public Direction Direction { get; set; }
        public Degree Degree { get; set; }
    }
}

namespace Dial.PhotometryTools.LDT
{
    public enum EulumdatFormat
    {
        Version1
    }

    public class LDTFile
    {
        private readonly LightDistribution _distribution;

        private LDTFile(LightDistribution distribution)
        {
            _distribution = distribution;
        }

        /// <summary>Light output ratio in percent, from the flux integral over the intensity table.</summary>
        public double Eta
        {
            get { return _distribution.Lor * 100; }
        }

        /// <summary>The conversion factor for luminous intensities (header line 24).</summary>
        public double OBFactor
        {
            get { return LightDistribution.Number(_distribution.Header[23]); }
        }

        public static LDTFile Read(byte[] fileContent)
        {
            return new LDTFile(LightDistribution.Read(fileContent));
        }

        public static LDTFile Read(string path)
        {
            return Read(System.IO.File.ReadAllBytes(path));
        }

        /// <summary>Left turns counter-clockwise seen from above: the intensity of plane C moves to plane C + angle.</summary>
        public void Rotate(Rotation rotation)
        {
            _distribution.Rotate((int)rotation.Degree * 90 * (rotation.Direction == Direction.Left ? 1 : -1));
        }

        public void ScaleIValues(float factor)
        {
            _distribution.Scale(factor);
        }

        public static void Write(LDTFile ldtFile, string path, EulumdatFormat format)
        {
            System.IO.File.WriteAllBytes(path, ldtFile.GetBytes());
        }

        /// <summary>Writes to the stream and leaves it open.</summary>
        public static void Write(LDTFile ldtFile, Stream stream)
        {
            var bytes = ldtFile.GetBytes();
            stream.Write(bytes, 0, bytes.Length);
        }

        private byte[] GetBytes()
        {
            return Encoding.GetEncoding(28591).GetBytes(_distribution.ToText());
        }
    }
}
