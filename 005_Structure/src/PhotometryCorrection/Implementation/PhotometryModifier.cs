using System;
using System.IO;
using Dial.PhotometrySuite.Core;
using Dial.PhotometrySuite.Core.Extensions;
using Dial.PhotometrySuite.Core.Interfaces.Legacy;
using Dial.PhotometrySuite.Export.Base;
using Dial.PhotometrySuite.Export.Eulumdat;
using Dial.PhotometrySuite.Export.IESNA;
using Dial.PhotometrySuite.Import;
using Dial.PhotometrySuite.Import.Base;
using Structure.PhotometryCorrection.Interface;

namespace Structure.PhotometryCorrection.Implementation
{
    /// <summary>
    /// Parses EULUMDAT and IES data, converts relative photometry to absolute and corrects
    /// intensity tables. Output is written back in the format detected from the input.
    /// </summary>
    public class PhotometryModifier : IPhotometryModifier
    {
        #region public

        /// <summary>
        /// Tries to convert a relative LDC to absolute if the LightOutputRatio(Lor) deviates from 100 percent
        /// by at most the given tolerance range.
        /// Eg: the tolerance range is 3 percent and the Lor of the LDC-File is 0.97 or bigger, it will be converted.
        /// </summary>
        /// <param name="inputLdc">The input LDC.</param>
        /// <param name="outputLdcFile">The output LDC file.</param>
        /// <param name="lorToleranceRangeInPercent">The lorTolaranceRange in percent.</param>
        /// <returns>
        ///   <c>true</c> if it was able to parse the input and conversion was possible/needed, otherwise false.
        /// </returns>
        public bool TryConvertRelativeLdcToAbsoluteIfLorIsWithinBounds(File inputLdc, out File outputLdcFile, int lorToleranceRangeInPercent)
        {
            // A tolerance of 0 or less is rejected, so no conversion is tried for an exact LOR of
            // 1.
            if (inputLdc.EqualsNull() || lorToleranceRangeInPercent <= 0.0)
            {
                outputLdcFile = null;
                return false;
            }

            bool hasBeenConverted = false;

            // Any parse or export failure gives a false result with a null output, never an
            // exception.
            try
            {
                outputLdcFile = ConvertRelativePhotometryToAbsoluteIfLorToleranceFactorIsInRange(inputLdc, out hasBeenConverted, lorToleranceRangeInPercent);
            }
            catch (Exception)
            {
                outputLdcFile = null;
                hasBeenConverted = false;
            }

            return hasBeenConverted;

        }

        /// <summary>
        /// Tries to convert a relative LDC to absolute if the LightOutputRatio(Lor) deviates from 100 percent
        /// by at most the given tolerance range.
        /// Eg: the tolerance range is 3 percent and the Lor of the LDC-File is 0.97 or bigger, it will be converted.
        /// </summary>
        /// <param name="contentStream">The input LDC.</param>
        /// <param name="outputLdcFileAsByteArray">The output LDC file.</param>
        /// <param name="lorToleranceRangeInPercent">The lorTolaranceRange in percent.</param>
        /// <returns>
        ///   <c>true</c> if it was able to parse the input stream and conversion was possible/needed, otherwise false.
        /// </returns>
        public bool TryConvertRelativeLdcToAbsoluteIfLorIsWithinBounds(MemoryStream contentStream, out byte[] outputLdcFileAsByteArray, int lorToleranceRangeInPercent)
        {
            bool hasBeenConverted = false;

            if (contentStream.EqualsNull())
            {
                outputLdcFileAsByteArray = null;
                return false;
            }

            // The format is detected before parsing. Both calls read the same stream, so the
            // parser depends on the stream state that detection leaves behind.
            PhotometryFileType fileType = PhotometryFileTypeDetector.GetPhotometryTypeByContent(contentStream);

            try
            {
                outputLdcFileAsByteArray = ExportPhotometryAsByteArrayByFileType(fileType, ConvertRelativePhotometryToAbsoluteIfLorToleranceFactorIsInRange(contentStream, out hasBeenConverted, lorToleranceRangeInPercent));
            }
            catch (Exception)
            {
                outputLdcFileAsByteArray = null;
                hasBeenConverted = false;
            }

            return hasBeenConverted;

        }


        #region Correction

        /// <summary>
        ///     Corrects the I tables in absolute photometry file.
        /// </summary>
        /// <param name="inputLdcFile">The input LDC file.</param>
        /// <param name="outputLdcFile">The corrected output file.</param>
        /// <returns>
        ///     Returns true if the file was corrected, returns false if the file did not have to be corrected.
        ///     If an error occurs while parsing the input file or exporting the corrected input, false is also returned.
        /// </returns>
        public bool TryCorrectITablesInAbsolutePhotometryFile(File inputLdcFile, out File outputLdcFile)
        {
            if (inputLdcFile == null)
            {
                throw new ArgumentNullException("inputLdcFile");
            }

            IPhotometryData correctedPhotometryData;
            PhotometryFileType fileType;
            // lor stays 0 when no correction was needed. The check below then gives |0 - 1| = 1,
            // which is not below 0.005, so an uncorrected file also returns false.
            double lor = 0;

            try
            {
                fileType = GetPhotometryFileTypeFromStructureFile(inputLdcFile);
                correctedPhotometryData = CorrectPhotometryFile(inputLdcFile.BinaryContent, ref lor);
            }
            catch (Exception)
            {
                outputLdcFile = null;
                return false;
            }

            //validate, whether it was really necessary for the file to be corrected or not
            bool fileWasCorrected = Math.Abs(lor - 1d) < 0.005;
            // The output is always exported, even when nothing was corrected, and it keeps the
            // other properties of a clone of the input file.
            outputLdcFile = ExportPhotometryAsStructureFileByFileType(inputLdcFile, fileType, correctedPhotometryData);

            return fileWasCorrected;
        }

        /// <summary>
        /// Corrects the I tables in absolute photometry file.
        /// </summary>
        /// <param name="contentStream">The content stream.</param>
        /// <param name="outputLdcFileAsByteArray">The output LDC file as byte array.</param>
        /// <returns>
        ///   <c>true</c> if the file was corrected, returns false if the file did not have to be corrected.
        ///   If an error occurs while parsing the input file or exporting the corrected input, false is also returned.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">contentStream</exception>
        public bool TryCorrectITablesInAbsolutePhotometryFile(MemoryStream contentStream, out byte[] outputLdcFileAsByteArray)
        {
            if (contentStream == null)
            {
                throw new ArgumentNullException("contentStream");
            }

            IPhotometryData correctedPhotometryData;

            PhotometryFileType fileType;
            double lor = 0;

            try
            {
                fileType = PhotometryFileTypeDetector.GetPhotometryTypeByContent(contentStream);
                correctedPhotometryData = CorrectPhotometryFile(contentStream, ref lor);
            }
            catch (Exception)
            {
                outputLdcFileAsByteArray = null;
                return false;
            }

            //validate, whether it was really necessary for the file to be corrected or not
            bool fileWasCorrected = Math.Abs(lor - 1d) < 0.005;
            // Output is UTF-8 encoded, in IES or LDT form depending on the detected type.
            outputLdcFileAsByteArray = ExportPhotometryAsByteArrayByFileType(fileType, correctedPhotometryData);

            return fileWasCorrected;
        }

        #endregion

        private PhotometryFileType GetPhotometryFileTypeFromStructureFile(File file)
        {
            if (file == null)
            {
                // This throws ArgumentException rather than ArgumentNullException, unlike the
                // public methods.
                throw new ArgumentException("file");
            }

            PhotometryFileType fileType;

            using (var inputStream = new MemoryStream(file.BinaryContent))
            {
                fileType = PhotometryFileTypeDetector.GetPhotometryTypeByContent(inputStream);
            }


            return fileType;

        }

        /// <summary>
        /// Returns true if the photometry is absolut photometry.
        /// </summary>
        /// <param name="structureFile">The photometry file to check, whether it is absolute or not.</param>
        /// <returns>True if the photometry is absolute, otherwise false.</returns>
        public bool IsAbsolutePhotometry(File structureFile)
        {
            var photometryFileAsPhotometryData = ConvertStructureFiletoIPhotometryObject(structureFile);

            // The cast requires the parser result to implement IEulumdat. A parse failure surfaces
            // as ArgumentException from the converter.
            return ((IEulumdat)photometryFileAsPhotometryData).IsAbsolutePhotometry;
        }

        /// <summary>
        /// Determines whether the photometry is absolute photometry.
        /// </summary>
        /// <param name="contentStream">The content stream.</param>
        /// <returns>True if the photometry is absolute, otherwise false.</returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        public bool IsAbsolutePhotometry(MemoryStream contentStream)
        {
            if (contentStream == null)
            {
                throw new ArgumentNullException("contentStream");
            }

            var parser = new PhotometryParser(LorReturnMode.FromPhotometricData);

            try
            {
                // Parse failures return false here, so "not absolute" and "unreadable" look the
                // same to the caller.
                return ((IEulumdat)parser.Parse(contentStream, false)).IsAbsolutePhotometry;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether a correction of the I-Tables in the absolute photometry file is needed or not.
        /// </summary>
        /// <param name="structureFile">The structure file.</param>
        /// <returns>True of a correction is necessary, false if not.
        /// Will also return false if a parse exception occurrs.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">structureFile</exception>
        public bool IsCorrectionOfITablesInAbsolutePhotometryNecessary(File structureFile)
        {
            if (structureFile == null)
            {
                throw new ArgumentNullException("structureFile");
            }

            using (var inputStream = new MemoryStream(structureFile.BinaryContent))
            {
                return IsCorrectionOfITablesInAbsolutePhotometryNecessary(inputStream);
            }
        }

        ///<summary>
        /// Determines whether a correction of the I-Tables in the absolute photometry file is needed or not.
        /// </summary>
        /// <param name="contentStream">The memory stream of the photometry file.</param>
        /// <returns>True of a correction is necessary, false if not.
        /// Will also return false if a parse exception occurrs.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">contentStream</exception>
        public bool IsCorrectionOfITablesInAbsolutePhotometryNecessary(MemoryStream contentStream)
        {
            if (contentStream == null)
            {
                throw new ArgumentNullException("contentStream");
            }

            var parser = new PhotometryParser(LorReturnMode.FromPhotometricData);

            try
            {
                var photometryFile = parser.Parse(contentStream, false);
                // A correction is needed only for absolute photometry whose integrated intensity
                // differs from the lamp flux by more than the 0.005 tolerance used in
                // CorrectPhotometryFile.
                return ((IEulumdat)photometryFile).IsAbsolutePhotometry &&
                       photometryFile.ChangeLightDistribution.DoesIdOmegaDifferFromLampFlux(0.005);
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Tries to convert provided byte content of photometry file to absolute photometry.
        /// </summary>
        /// <param name="contentStream">The content stream.</param>
        /// <param name="absolutePhotometry">The output result. If unsucessful, null. Sucessbit = Func return</param>
        /// <returns>True if sucessful</returns>
        public bool TryConvertRelativeToAbsolutePhotometry(MemoryStream contentStream, out byte[] absolutePhotometry)
        {
            if (contentStream == null)
            {
                throw new ArgumentNullException("contentStream");
            }

            // This is set before the try block so the out value is null on every failure path.
            absolutePhotometry = null;

            IPhotometryData photometryData;
            PhotometryFileType fileType;

            var parser = new PhotometryParser(LorReturnMode.FromPhotometricData);

            try
            {
                fileType = PhotometryFileTypeDetector.GetPhotometryTypeByContent(contentStream);
                photometryData = parser.Parse(contentStream, false);
                // This converts without any LOR tolerance check, unlike the
                // TryConvertRelativeLdcToAbsolute methods.
                photometryData.ConvertFromRelativeToAbsolute();
            }
            catch (Exception)
            {
                return false;
            }

            absolutePhotometry = ExportPhotometryAsByteArrayByFileType(fileType, photometryData);
            return true;
        }

        #endregion

        #region private helper methodes

        /// <summary>
        ///     Converts the given structure file to an object of type IPhotometryData.
        /// </summary>
        /// <param name="structureFile">The structure file.</param>
        /// <returns>An object of type IPhotometryData</returns>
        /// <exception cref="System.ArgumentNullException">structureFile</exception>
        /// <exception cref="System.ArgumentException">
        ///     Was not able to parse the photometry file.
        /// </exception>
        public IPhotometryData ConvertStructureFiletoIPhotometryObject(File structureFile)
        {
            if (structureFile == null)
            {
                throw new ArgumentNullException("structureFile");
            }

            var parser = new PhotometryParser(LorReturnMode.FromPhotometricData);
            IPhotometryData photometryFileAsPhotometryData;
            try
            {
                using (var inputStream = new MemoryStream(structureFile.BinaryContent))
                {
                    photometryFileAsPhotometryData = parser.Parse(inputStream, false);
                }
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Was not able to parse the photometry file.", ex);
            }

            return photometryFileAsPhotometryData;
        }

        /// <summary>
        ///     Corrects the photometry file.
        /// </summary>
        /// <param name="contentStream">The byte content.</param>
        /// <param name="lor">The LightOutputRatio. Remains unchanged if no correction was necessary.</param>
        /// <returns>An IPhotometryData object that represents the corrected I-Table/Ldt file.</returns>
        private IPhotometryData CorrectPhotometryFile(MemoryStream contentStream, ref double lor)
        {
            var parser = new PhotometryParser(LorReturnMode.FromPhotometricData);

            IPhotometryData photometryData = parser.Parse(contentStream, false);

            // lor is only written when a correction runs, which keeps the caller's 0 otherwise.
            if (photometryData.ChangeLightDistribution.DoesIdOmegaDifferFromLampFlux(0.005))
            {
                lor = photometryData.ChangeLightDistribution.CorrectITableInCaseOfAbsPhotometry(0.005);
            }

            return photometryData;
        }

        private IPhotometryData CorrectPhotometryFile(byte[] byteContent, ref double lor)
        {
            using (var inputStream = new MemoryStream(byteContent))
            {
                return CorrectPhotometryFile(inputStream, ref lor);
            }
        }

        /// <summary>
        /// Convert the given file to absolute photometry if the given Lor-tolerance-factor is within bounds.
        /// </summary>
        /// <param name="ldcFile">The LDC file. Must not be null.</param>
        /// <param name="hasBeenConverted">If there was a conversion, returns true.</param>
        /// <param name="lorToleranceRangeInPercent">The lor tolarance range in percent. Pass eg. 3 for 3% etc.</param>
        /// <returns>The exported ldcFile.</returns>
        /// <exception cref="System.ArgumentException">
        ///     Was not able to parse the photometry file.
        /// </exception>
        private File ConvertRelativePhotometryToAbsoluteIfLorToleranceFactorIsInRange(File ldcFile, out bool hasBeenConverted, int lorToleranceRangeInPercent = 3)
        {
            PhotometryFileType fileType;
            IPhotometryData photometryData;

            try
            {
                using (var inputStream = new MemoryStream(ldcFile.BinaryContent))
                {
                    fileType = PhotometryFileTypeDetector.GetPhotometryTypeByContent(inputStream);
                    photometryData = ConvertRelativePhotometryToAbsoluteIfLorToleranceFactorIsInRange(inputStream, out hasBeenConverted, lorToleranceRangeInPercent);
                }
            }
            catch (Exception ex)
            {
                hasBeenConverted = false;
                throw new ArgumentException("Was not able to parse the photometry file.", ex);
            }
            // Export runs outside the try block, so export errors propagate to the public callers'
            // catch.
            return ExportPhotometryAsStructureFileByFileType(ldcFile, fileType, photometryData);
        }

        /// <summary>
        /// Convert the given byte array of photometry content to absolute photometry if the given Lor-tolerance-factor is within bounds.
        /// </summary>
        /// <param name="contentStream">The memory stream of the photometry file.</param>
        /// <param name="hasBeenConverted">if set to <c>true</c> [has been converted].</param>
        /// <param name="lorTolaranceFactor">The lor tolarance range in percent. Pass eg. 3 for 3% etc.</param>
        /// <returns>
        /// The parsed photometry data object.
        /// </returns>
        private IPhotometryData ConvertRelativePhotometryToAbsoluteIfLorToleranceFactorIsInRange(MemoryStream contentStream,
            out bool hasBeenConverted, int lorTolaranceFactor)
        {
            var parser = new PhotometryParser(LorReturnMode.FromPhotometricData);

            IPhotometryData photometricData;
            try
            {
                photometricData = parser.Parse(contentStream, false);

                hasBeenConverted = ConvertFromRelativeToAbsoluteIfLorIsInRange(photometricData, lorTolaranceFactor);
            }
            catch (Exception ex)
            {
                hasBeenConverted = false;
                throw new ArgumentException("Was not able to parse the photometry file.", ex);
            }
            return photometricData;

        }

        /// <summary>
        ///     Convert the photometric data object and return true if Lor is within the provided tolarance factor.
        /// </summary>
        /// <param name="data">The photometric data object to convert.</param>
        /// <param name="lorTolaranceFactorInPercent">The Lor tolarance range in percent. Pass always percent eg. 3 for 3% etc.</param>
        /// <returns>true if the conversion was possible and conducted.</returns>
        private bool ConvertFromRelativeToAbsoluteIfLorIsInRange(IPhotometryData data, int lorTolaranceFactorInPercent)
        {
            // This is how far the light output ratio falls short of 100 percent. For example, an
            // LOR of 0.97 gives 3 and converts with a tolerance of 3, while 0.96 gives 4 and does
            // not. An LOR above 1 gives a negative value and always converts.
            double lorPercent = 100 - ((IEulumdat)data).LightOutputRatio * 100;
            if (lorPercent <= lorTolaranceFactorInPercent)
            {
                data.ConvertFromRelativeToAbsolute();
                return true;
            }
            return false;
        }


        private byte[] ExportPhotometryAsByteArrayByFileType(PhotometryFileType photometryTypeByContent, IPhotometryData data)
        {
            byte[] outFile;

            if (photometryTypeByContent == PhotometryFileType.Ies)
            {
                // IES output uses the ABC reference system. Every type other than IES, including
                // unrecognised ones, is exported as LDT.
                var iesExport = new IesExport(ReferenceSystem.Abc);
                outFile = iesExport.ExportAsByteArray(data, System.Text.Encoding.UTF8);
            }
            else
            {
                var ldtExport = new LdtExport();
                outFile = ldtExport.ExportAsByteArray(data, System.Text.Encoding.UTF8);
            }
            return outFile;
        }

        private File ExportPhotometryAsStructureFileByFileType(File originalFile, PhotometryFileType photometryTypeByContent, IPhotometryData data)
        {
            if (originalFile == null)
            {
                throw new ArgumentNullException("originalFile");
            }

            // If Clone does not yield a File, null is returned and no export is written.
            var correctedFile = originalFile.Clone() as File;

            if (photometryTypeByContent == PhotometryFileType.Ies)
            {
                var iesExport = new IesExport(ReferenceSystem.Abc);
                if (correctedFile != null) correctedFile.BinaryContent = iesExport.ExportAsByteArray(data, System.Text.Encoding.UTF8);
            }
            else
            {
                var ldtExport = new LdtExport();
                if (correctedFile != null) correctedFile.BinaryContent = ldtExport.ExportAsByteArray(data, System.Text.Encoding.UTF8);
            }

            return correctedFile;
        }

        #endregion

    }
}
