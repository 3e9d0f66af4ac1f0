/*
 * Holds the raw bytes of a photometry file and offers static helpers that inspect or rewrite LDT
 * and IES photometry data. Instances get content from a path, read as text and re-encoded as
 * ASCII, or from a byte array. The static methods classify a file as absolute, relatively measured
 * or derated by reading fixed LDT lines or the IES multiple-use line and comparing the light
 * output ratio against a tolerance kept in tool settings, read the luminous shape size, and
 * convert relative photometry to absolute, optionally saving the converted copy through DBA inside
 * one transaction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Dial.PhotometrySuite.Core;
using Dial.PhotometrySuite.Import;
using PhotometricFunctions;
using StructureEnums;
using System.IO;
using System.Linq;
using System.Text;
using Dial.Dialux.LuminaireData.LuminaireDataTools;
using Dial.Dialux.UnifiedLuminaireData;
using Structure.PhotometryCorrection.Implementation;

namespace Structure
{
    public partial class Photometry
    {
        #region Constants

        /// <summary>
        /// Kept as a string because it is written into tool settings as is and parsed with
        /// Convert.ToInt32 when read back.
        /// </summary>
        public const string DefaultLorToleranceFactor = "3";
        #endregion

        #region Constructors

        public Photometry()
        {
            FileName = string.Empty;
        }

        public Photometry(string fileName)
        {
            FileContent = ReadPhotometryFile(fileName);
            FileName = fileName;
        }

        public Photometry(byte[] fileData)
        {
            FileName = string.Empty;
            // The array is stored by reference, unlike LoadByteArray, which clones it.
            FileContent = fileData;
        }

        public Photometry(byte[] fileData, string fileName)
        {
            FileContent = fileData;
            FileName = fileName;
        }
        #endregion

        #region Properties

        public string FileName { get; set; }

        public byte[] FileContent { get; private set; }
        #endregion

        #region Public Methods

        public void LoadFromFile(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                FileContent = ReadPhotometryFile(fileName);
                FileName = fileName;
            }
        }

        public void LoadByteArray(byte[] fileData)
        {
            // Cloning keeps later changes to the caller's array out of FileContent.
            FileContent = (byte[])fileData.Clone();
            FileName = String.Empty;
        }

        public void LoadByteArray(byte[] fileData, string fileName)
        {
            FileContent = (byte[])fileData.Clone();
            FileName = fileName;
        }

        private byte[] ReadPhotometryFile(string fileName)
        {
            // An empty name is rejected first; a null name passes this test and throws
            // ArgumentNullException below.
            if (fileName == string.Empty)
            {
                throw new ArgumentException();
            }

            if (fileName == null)
            {
                throw new ArgumentNullException();
            }

            if (!System.IO.File.Exists(fileName))
            {
                throw new FileNotFoundException();
            }

            // Read as text and re-encoded as ASCII, so any character outside ASCII becomes '?' in
            // FileContent.
            String temp = System.IO.File.ReadAllText(fileName);
            ASCIIEncoding encoding = new ASCIIEncoding();
            return encoding.GetBytes(temp);
        }

        public Image GetPictureAsImage(int pictureSize)
        {
            return (GetPictureAsImage(pictureSize, ImageFileFormat.BMP));
        }

        public static PhotometryMeasurementType GetPhotometryType(byte[] bytes, string fileName)
        {
            // Any failure inside, including a missing line, falls to the empty catch and yields
            // Absolute, as does a name ending in neither ies nor ldt.
            try
            {
                string content = Encoding.UTF8.GetString(bytes);

                // The extension test has no dot and ignores case, so any name ending in those
                // three letters matches.
                if (fileName.ToLower().EndsWith("ies"))
                {
                    List<string> lines = content.Replace("\r", "").Replace("\t", " ").Split('\n').ToList();

                    string[] identifierSection;
                    new PhotometricIESFunctions().GetMultipleUseLine(lines, out identifierSection);

                    // A negative second field of the IES multiple-use line marks relative
                    // photometry; otherwise the file is fully loaded and its Eta is checked
                    // against the tolerance.
                    double scaleFactor = 0;
                    Helper.ParseToDouble(identifierSection[1], out scaleFactor);
                    if (scaleFactor < 0)
                    {
                        return PhotometryMeasurementType.RelativelyMeasured;
                    }

                    IEulumdat2 impl = new Eulumdat2Impl();
                    LuminaireFileReader.LoadLuminaireStream(bytes, impl);
                    return IsWithinLorToleranceFactor(impl.Eta) ? PhotometryMeasurementType.CalculatedByDerating : PhotometryMeasurementType.Absolute;
                }
                else if (fileName.ToLower().EndsWith("ldt"))
                {
                    if (GetLine(content, 26).Trim() != "1")
                    {
                        return PhotometryMeasurementType.Absolute;
                    }
                    if (Convert.ToInt32(GetLine(content, 27).Trim()) < 0)
                    {
                        return PhotometryMeasurementType.RelativelyMeasured;
                    }

                    return IsWithinLorToleranceFactor(double.Parse(GetLine(content, 23), CultureInfo.InvariantCulture)) ? PhotometryMeasurementType.CalculatedByDerating : PhotometryMeasurementType.Absolute;
                }
            }
            catch {}
            
            return PhotometryMeasurementType.Absolute;
        }

        public static bool IsAbsolutePhotometry(byte[] photometry)
        {
            using (MemoryStream ms = new MemoryStream(photometry))
            {
                // The parse result is cast to the legacy IEulumdat interface; a result of another
                // type throws InvalidCastException.
                return ((Dial.PhotometrySuite.Core.Interfaces.Legacy.IEulumdat)new PhotometryParser(LorReturnMode.Multiply100).Parse(ms, false)).IsAbsolutePhotometry;
            }
        }

        public static LeoShapeSize GetLeoShapeSize(byte[] ldcRawData)
        {
            LeoShapeSize leoShapeSize = new LeoShapeSize();

            // The same raw bytes are read twice: once for the 2D shape id and once into a
            // LightEmittingObjClass for its size vector.
            LdcData ldcData = Helper.GetLdcDataFromByteArray(ldcRawData);
            tagVec3D size;

            LightEmittingObjClass leoClass = new LightEmittingObjClass();
            object arr = ldcRawData;
            leoClass.LoadFromSafearray(ref arr);
            size = leoClass.Size;

            leoShapeSize.Shape2DId = ldcData.Shape2DId;
            leoShapeSize.X = (decimal)size.m_X;
            leoShapeSize.Y = (decimal)size.m_Y;
            leoShapeSize.Z = (decimal)size.m_Z;

            switch ((Shapes2DIds)ldcData.Shape2DId)
            {
                case Shapes2DIds.SURECT:

                    // For a rectangle a zero axis is skipped: size (0, 1.2, 0.3) gives width 0.3
                    // and length 1.2, (0.5, 0, 2) gives width 0.5 and length 2, otherwise X and Y
                    // are used.
                    if (size.m_X.Equals(0))
                    {
                        leoShapeSize.Width = (decimal)size.m_Z;
                        leoShapeSize.Length = (decimal)size.m_Y;
                    }
                    else if (size.m_Y.Equals(0))
                    {
                        leoShapeSize.Width = (decimal)size.m_X;
                        leoShapeSize.Length = (decimal)size.m_Z;
                    }
                    else
                    {
                        leoShapeSize.Width = (decimal)size.m_X;
                        leoShapeSize.Length = (decimal)size.m_Y;
                    }
                    break;

                case Shapes2DIds.SUREROUND:
                    leoShapeSize.Diameter = (decimal)size.m_X;
                    break;

                // Other shapes report zero length, width and diameter, though X, Y and Z above are
                // still filled.
                default:
                    leoShapeSize.Length = Decimal.Zero;
                    leoShapeSize.Width = Decimal.Zero;
                    leoShapeSize.Diameter = Decimal.Zero;
                    break;
            }

            return leoShapeSize;
        }

        private static bool IsWithinLorToleranceFactor(double ldcLor)
        {
            object lorToleranceFactor = ToolSettingsAccess.GetOption("LORtoleranceFactor");

            // A missing option is created with the default and saved, so later calls read it from
            // settings.
            if (lorToleranceFactor == null)
            {
                lorToleranceFactor = DefaultLorToleranceFactor;
                ToolSettingsAccess.SetOption("LORtoleranceFactor", lorToleranceFactor);
            }

            try
            {
                int toleraceFactor = Convert.ToInt32(lorToleranceFactor, CultureInfo.InvariantCulture);

                // Within tolerance means the ratio is at most the factor away from 100: with
                // factor 3, 98.5 passes and 96 fails. An option that is not an integer makes
                // Convert throw, and the method returns false.
                return !(Math.Abs(100 - ldcLor) > toleraceFactor);
            }
            catch
            {
                return false;
            }
        }

        private static string GetLine(string text, int lineNo)
        {
            // Carriage returns are dropped before splitting; lineNo counts from 1 and a text with
            // fewer lines gives null.
            string[] lines = text.Replace("\r", "").Split('\n');
            if (lines.Length < lineNo)
                return null;
            else
                return lines[lineNo - 1];
        }

        public static void SetAbsoluteLdtIndicator(File file, DBA dba)
        {
            if (!file.FileName.ToLower().EndsWith("ldt"))
            {
                throw new ArgumentException("Setting absolute indicator is only possible on LDTs", "file");
            }

            bool exceptionOccured = false;
            try
            {
                dba.BeginTransaction();

                // Order matters: the converted copy is saved first, then the original is saved
                // with ID -1, and links are deleted for whatever ID the file holds after that
                // save.
                byte[] bytes = SetAbsoluteLdtIndicator(file.BinaryContent);
                
                File absFile = (File) file.Clone();
                absFile.BinaryContent = bytes;
                // Inserts _abs before the last dot, e.g. lamp.ldt becomes lamp_abs.ldt; a name
                // without a dot makes Insert throw, which rolls the transaction back.
                absFile.FileName = file.FileName.Insert(file.FileName.LastIndexOf(".", StringComparison.Ordinal), "_abs");

                dba.SaveFileWithoutNode(absFile, true, true);

                file.ID = -1;

                dba.SaveFile(file, true);

                dba.DeleteLinks(file.ID, true);
            }
            catch (Exception)
            {
                exceptionOccured = true;
                dba.RollBackTransaction();
                throw;
            }
            finally
            {
                // The flag keeps EndTransaction from running after a rollback has already closed
                // the transaction.
                if (!exceptionOccured)
                    dba.EndTransaction();
            }
        }

        public static byte[] SetAbsoluteLdtIndicator(byte[] binaryContent)
        {
            PhotometryModifier modifier = new PhotometryModifier();
            using (MemoryStream stream = new MemoryStream(binaryContent))
            {
                byte[] tmpContent;
                // Whatever the out parameter holds is returned; the boolean result of the Try call
                // does not change the return.
                modifier.TryConvertRelativeToAbsolutePhotometry(stream, out tmpContent);
                return tmpContent;
            }
        }

        public static byte[] SetAbsoluteIesIndicator(byte[] binaryContent)
        {
            // Runs the same conversion call as the LDT byte overload.
            PhotometryModifier modifier = new PhotometryModifier();
            using (MemoryStream stream = new MemoryStream(binaryContent))
            {
                byte[] tmpContent;
                modifier.TryConvertRelativeToAbsolutePhotometry(stream, out tmpContent);
                return tmpContent;
            }
        }

        private static bool ChangeAbsoluteIesIndicatorInLine(char[] separator, string line, out string result)
        {
            result = line;
            string[] puTokens = line.Split(separator);

            // With more than two tokens, the first non-empty token after index 0 becomes -1, e.g.
            // '1 1000 1.0' split on space gives '1 -1 1.0'; tokens are rejoined with single spaces
            // whatever the separator was.
            if (puTokens.Length > 2)
            {
                int i = 1;
                while (string.IsNullOrEmpty(puTokens[i])) i++;

                puTokens[i] = "-1";

                result = string.Join(" ", puTokens);
                return true;
            }
            return false;
        }

        private static string SetLine(string text, int lineNo, string value)
        {
            string[] lines = text.Replace("\r", "").Split('\n');

            // lineNo counts from 1; a value past the last line throws.
            if (lines.Count() < lineNo)
            {
                throw new ArgumentException("lineNo is higher than the linecount of the text", "lineNo");
            }

            lines[lineNo - 1] = value;
            // Lines are rejoined with Environment.NewLine, so the result uses the platform line
            // ending even when the input had bare line feeds.
            return lines.Aggregate((aggregate, next) => aggregate + Environment.NewLine + next);
        }

        #endregion

        #region Variables

        /// <summary>
        /// Static and writable, so a change here is seen by every caller in the process.
        /// </summary>
        public static int DefaultPhotometrySize = 150;
        #endregion
    }
}
