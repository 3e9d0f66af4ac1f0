// Stands for the reading side of the maker's photometry library Dial.PhotometrySuite.Import: the
// parser of LDT and IES streams and the detection of the file type from the content.
using System;
using System.IO;
using Dial.PhotometrySuite.Core;

namespace Dial.PhotometrySuite.Import
{
    /// <summary>How LightOutputRatio is given: Off as the header states it, the others from the flux integral; Multiply100 in percent.</summary>
    public enum LorReturnMode
    {
        Off,
        Factor,
        Multiply100,
        FromPhotometricData,
        TotalLuminousFlux
    }

    public class PhotometryParser
    {
        private readonly LorReturnMode _lorReturnMode;

        public PhotometryParser(LorReturnMode lorReturnMode)
        {
            _lorReturnMode = lorReturnMode;
        }

        public IPhotometryData Parse(Stream stream)
        {
            return Parse(stream, true);
        }

        /// <summary>Reads the stream from its position; closeStream disposes it afterwards.</summary>
        public IPhotometryData Parse(Stream stream, bool closeStream)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            if (closeStream)
            {
                stream.Dispose();
            }
            return new PhotometryData(LightDistribution.Read(buffer.ToArray()), _lorReturnMode);
        }
    }
}

namespace Dial.PhotometrySuite.Import.Base
{
    public enum PhotometryFileType
    {
        Unknown,
        Ldt,
        Ies
    }

    public static class PhotometryFileTypeDetector
    {
        /// <summary>Reads the whole content without moving the stream's position.</summary>
        public static PhotometryFileType GetPhotometryTypeByContent(MemoryStream stream)
        {
            try
            {
                return LightDistribution.Read(stream.ToArray()).IsIes ? PhotometryFileType.Ies : PhotometryFileType.Ldt;
            }
            catch (Exception)
            {
                return PhotometryFileType.Unknown;
            }
        }
    }
}
