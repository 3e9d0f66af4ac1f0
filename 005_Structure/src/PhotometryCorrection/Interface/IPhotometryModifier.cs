/*
 * Declares photometry file operations: checking whether content holds absolute photometry,
 * checking whether its ITables need correction, converting relative data to absolute, and
 * correcting ITables. Most operations have one overload taking a File and one taking a
 * MemoryStream. The Try methods return success as a bool and hand back the result through an out
 * File or byte array.
 */
using Dial.PhotometrySuite.Core;
using System.IO;

namespace Structure.PhotometryCorrection.Interface
{
    public interface IPhotometryModifier
    {
        /// <summary>
        /// The LOR tolerance is a whole-number percentage.
        /// </summary>
        bool TryConvertRelativeLdcToAbsoluteIfLorIsWithinBounds(File inputLdc, out File outputLdcFile, int lorToleranceRangeInPercent);
        bool TryConvertRelativeLdcToAbsoluteIfLorIsWithinBounds(MemoryStream contentStream, out byte[] outputLdcFileAsByteArray, int lorToleranceRangeInPercent);
        bool TryCorrectITablesInAbsolutePhotometryFile(File inputLdcFile, out File outputLdcFile);
        bool TryCorrectITablesInAbsolutePhotometryFile(MemoryStream contentStream, out byte[] outputLdcFileAsByteArray);

        IPhotometryData ConvertStructureFiletoIPhotometryObject(File structureFile);
        bool IsAbsolutePhotometry(File structureFile);
        bool IsAbsolutePhotometry(MemoryStream contentStream);
        bool IsCorrectionOfITablesInAbsolutePhotometryNecessary(File structureFile);
        bool IsCorrectionOfITablesInAbsolutePhotometryNecessary(MemoryStream contentStream);
        bool TryConvertRelativeToAbsolutePhotometry(MemoryStream contentStream, out byte[] absolutePhotometry);
    }
}
