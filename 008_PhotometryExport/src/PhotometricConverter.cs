/*
 * Keeps a photometry file both as raw bytes and as an array of text lines, and exposes named
 * fields that read or write fixed line indexes in that array. One of LoadFromFile, LoadByteArray
 * or the FileData setter must run before any field is read, because the line array starts empty.
 * From the equipment count onward, each position shifts by six lines per equipment entry. The
 * C-plane, gamma-angle and intensity blocks follow one another, so each block's offset depends on
 * counts parsed before it. ConvertFile sends the data to the Eulumdat or IES writer, and each
 * writer also replaces the stored bytes with its output.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Dial.PhotometryTools;
using Structure;

namespace PhotometryExport
{
    class PhotometricConverter
    {
        /// <summary>
        /// When nonzero, ConvertToIES02 multiplies every intensity by this value. At its default of
        /// zero, the writer uses the first equipment entry's TotalFlux/1000, or 1.0.
        /// </summary>
        public double MultiplierFactor { get; set; }

        public double ConversionFactor
        {
            get
            {
                double conversionFactor;
                // Reads index 23, the same line OBFactor parses. Unparsable text gives 0, which
                // both IES writers treat as no extra scaling.
                ParseToDouble(m_TextFileContent[23], out conversionFactor);
                return conversionFactor;
            }
        }
        /// <summary>
        /// Raw bytes of the loaded data. Each writer overwrites them with its own output.
        /// </summary>
        byte[] m_BinaryFileData = new byte[0];

        /// <summary>
        /// Every named property indexes a fixed position here, so reading one before a load throws
        /// IndexOutOfRangeException on the empty array.
        /// </summary>
        string[] m_TextFileContent = new string[0];

        public PhotometricConverter()
        {
            FileName = string.Empty;
        }

        /// <summary>
        /// Path to File on disk
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// File Data in photometry format
        /// </summary>
        public byte[] FileData
        {
            get
            {
                return m_BinaryFileData;
            }
            set
            {
                // The clone stops later changes to the caller's array from reaching the stored
                // copy. The line array is then rebuilt from the new bytes.
                m_BinaryFileData = (byte[]) value.Clone();
                ConvertByte2String();
            }
        }

        public string Manufacturer
        {
            get { return m_TextFileContent[0]; }
            set { m_TextFileContent[0] = value; }
        }

        public int Type
        {
            // Convert.ToInt32 parses with the current culture and throws on text such as "1.0".
            // The double-based getters below accept that text.
            get { return Convert.ToInt32(m_TextFileContent[1]); }
            set { m_TextFileContent[1] = value.ToString(); }
        }

        public int Symmetry
        {
            get { return Convert.ToInt32(m_TextFileContent[2]); }
            set { m_TextFileContent[2] = value.ToString(); }
        }

        public int NrCPlanes
        {
            get
            {
                double res;
                // Parsing as a double first lets "36.0" or "36,0" work. Convert.ToInt32 then
                // rounds to the nearest integer, and unparsable text becomes 0.
                ParseToDouble(m_TextFileContent[3], out res);
                return Convert.ToInt32(res);
            }
            set { m_TextFileContent[3] = value.ToString(); }

        }

        public double DeltaC
        {
            get
            {
                double res;
                ParseToDouble(m_TextFileContent[4], out res);
                return res;

            }
            // Setters write with the current culture, so a decimal comma may be stored; the
            // getters still read it because ParseToDouble maps ',' to '.'.
            set { m_TextFileContent[4] = value.ToString(); }
        }

        public int NrGAngles
        {
            get
            {
                double res;
                ParseToDouble(m_TextFileContent[5], out res);
                return Convert.ToInt32(res);

            }
            set { m_TextFileContent[5] = value.ToString(); }
        }

        public double DeltaG
        {
            get
            {
                double res;
                ParseToDouble(m_TextFileContent[6], out res);
                return res;
            }
            set { m_TextFileContent[6] = value.ToString(); }
        }

        public string MeasureProtocol
        {
            get { return m_TextFileContent[7]; }
            set { m_TextFileContent[7] = value; }
        }

        public string LumName
        {
            get { return m_TextFileContent[8]; }
            set { m_TextFileContent[8] = value; }
        }

        public string LumNr
        {
            get { return m_TextFileContent[9]; }
            set { m_TextFileContent[9] = value; }
        }

        public string DateOperator
        {
            // The date and operator come from index 11; no property reads index 10.
            get { return m_TextFileContent[11]; }
            set { m_TextFileContent[11] = value; }
        }

        public double Lenght
        {
            get
            {
                double res;
                ParseToDouble(m_TextFileContent[12],out res);
                return res;

            }

            set { m_TextFileContent[12] = value.ToString(); }
        }

        public double Width
        {
            get
            {
                double res;
                ParseToDouble(m_TextFileContent[13],out res);
                return res;

            }
            set { m_TextFileContent[13] = value.ToString(); }
        }

        public double Height
        {
            get
            {
                double res;
                ParseToDouble(m_TextFileContent[14],out res);
                return res;

            }
            set { m_TextFileContent[14] = value.ToString(); }
        }

        public double LumLenght
        {
            get
            {
                double res;
                ParseToDouble(m_TextFileContent[15],out res);
                return res;

            }
            set { m_TextFileContent[15] = value.ToString(); }
        }

        public double LumWidth
        {
            get
            {
                double res;
                ParseToDouble(m_TextFileContent[16],out res);
                return res;
            }
            set { m_TextFileContent[16] = value.ToString(); }
        }

        public double LumHeightC0
        {
            get
            {
                double res;
                ParseToDouble(m_TextFileContent[17], out res);
                return res;

            }
            set { m_TextFileContent[17] = value.ToString(); }
        }

        public double LumHeightC90
        {
            get
            {
                double res;
                ParseToDouble(m_TextFileContent[18],out res);
                return res;

            }
            set { m_TextFileContent[18] = value.ToString(); }
        }

      
        public double LumHeightC180
        {
            get
            {
                double res;
                ParseToDouble(m_TextFileContent[19],out res);
                return res;

            }
            set { m_TextFileContent[19] = value.ToString(); }
        }

        public double LumHeightC270
        {
            get
            {
                double res;
                ParseToDouble(m_TextFileContent[20],out res);
                return res;

            }
            set { m_TextFileContent[20] = value.ToString(); }
        }

        public double EtaBelow
        {
            get
            {
                double res;
                ParseToDouble(m_TextFileContent[21],out res);
                return res;

            }
            set { m_TextFileContent[21] = value.ToString(); }
        }

        public double Eta
        {
            get
            {
                double res;
                ParseToDouble(m_TextFileContent[22],out res);
                return res;

            }
            set { m_TextFileContent[22] = value.ToString(); }
        }

        public double OBFactor
        {
            get
            {
                double res;
                ParseToDouble(m_TextFileContent[23],out res);
                return res;

            }
            set { m_TextFileContent[23] = value.ToString(); }
        }

        public double MeasureTilt
        {
            get
            {
                double res;
                ParseToDouble(m_TextFileContent[24],out res);
                return res;

            }
            set { m_TextFileContent[24] = value.ToString(); }
        }

        public long NrStdEquipments
        {
            
            // Truncates toward zero, so "2.9" gives 2. Unlike the other numeric getters, this one
            // throws on unparsable text instead of returning 0.
            get { return Convert.ToInt64(Math.Truncate(Convert.ToDouble(m_TextFileContent[25].Replace(",", "."), CultureInfo.InvariantCulture))); }
            set { m_TextFileContent[25] = value.ToString(); }
        }

        public PhotometryStdEquipment[] StdEquipment
        {
            get
            {
                // Returns null rather than an empty array. AppendHeader, AppendEquipmentInfo,
                // AppendTotalLoad and ConvertToIES02 test for null before using entry 0.
                if (NrStdEquipments == 0)
                    return null;
                PhotometryStdEquipment[] res = new PhotometryStdEquipment[NrStdEquipments];
                for (int i = 0; i < NrStdEquipments; i++)
                {
                    // Each entry is built from its zero-based index and the full line array.
                    res[i] = new PhotometryStdEquipment(i, m_TextFileContent);
                }
                return res;
            }
        }

        public double[] Drr
        {
            get
            {

                // Reads ten values starting at index 26 plus six per equipment entry. With one
                // entry they sit at indexes 32 to 41. Unparsable lines leave 0, and the setter
                // needs at least ten values.
                double[] res = new double[10];
                for (int i = 0; i < 10; i++)
                {
                    double result;
                    if (ParseToDouble(m_TextFileContent[(26 + (NrStdEquipments*6) + i)], out result))
                        res[i] = result;
                }
                return res;
            }


            set
            {
                for (int i = 0; i < 10; i++)
                {
                    m_TextFileContent[(26 + (NrStdEquipments*6) + i)] = value[i].ToString();
                }
            }
        }

        public double[] CPlanes
        {
            get
            {

                // C-planes start right after the ten Drr lines, at 36 plus six per equipment
                // entry. With one entry and 24 planes they fill indexes 42 to 65.
                double[] res = new double[NrCPlanes];
                for (int i = 0; i < NrCPlanes; i++)
                {
                    double result;
                    if (ParseToDouble(m_TextFileContent[36 + (NrStdEquipments * 6) + i], out result))
                        res[i] = result;
                }
                return res;
            }


            set
            {
                for (int i = 0; i < NrCPlanes; i++)
                {
                    m_TextFileContent[(36 + (NrStdEquipments*6) + i)] = value[i].ToString();
                }
            }
        }

        public double[] GAngles
        {
            get
            {

                double[] res = new double[NrGAngles];
                for (int i = 0; i < NrGAngles; i++)
                {
                    double result;
                    // Gamma angles follow the C-plane block, so their start also moves with
                    // NrCPlanes.
                    if (ParseToDouble(m_TextFileContent[36 + NrCPlanes + (NrStdEquipments * 6) + i], out result))
                        res[i] = result;
                }
                return res;
            }


            set
            {
                for (int i = 0; i < NrGAngles; i++)
                {
                    m_TextFileContent[(36 + NrCPlanes + (NrStdEquipments*6) + i)] = value[i].ToString();
                }
            }
        }

        public double[][] IValues
        {
            get
            {
                // Builds NumOfChunks rows of NrGAngles values, read one after another starting
                // just past the gamma angles. For example, with Symmetry 0, 24 planes, 19 angles
                // and one entry, reading starts at 36+24+19+6 = 85: row 0 reads 85–103 and row 1
                // reads 104–122.
                double[][] res = new double[NumOfChunks][];
                var num = (36) + NrCPlanes + NrGAngles + (NrStdEquipments * 6);

                for (int i = 0; i < NumOfChunks; i++)
                {
                    res[i] = new double[NrGAngles];
                    // If the cursor stands exactly on the last line of the array, it moves back by
                    // one row's length. That row then re-reads the NrGAngles lines before it
                    // instead of reading past the end.
                    if (m_TextFileContent.Length - 1 == num)
                    {
                        num -= NrGAngles;
                    }
                    for (int j = 0; j < NrGAngles; j++)
                    {
                        double result;
                        if (ParseToDouble(m_TextFileContent[num++], out result))
                            res[i][j] = result;
                    }

                }
                return res;
            }

            // This setter writes each intensity to its own line in the intensity block, which the
            // getter reads after the gamma angles, one chunk of NrGAngles lines per row. The
            // StringBuilders are built but never read.
            set
            {
                StringBuilder test = new StringBuilder();
                foreach (var d in value)
                {
                    foreach (var dd in d)
                    {
                        test.Append(dd + " ");
                    }
                    test.AppendLine();
                }
                for (int i = 0; i < NumOfChunks; i++)
                {
                    // Row i is written at the block start plus i·NrGAngles. No step back is taken
                    // near the end of the array the way the getter does, and `value` needs at
                    // least NumOfChunks rows of NrGAngles values.
                    for (int j = 0; j < NrGAngles; j++)
                        m_TextFileContent[36 + NrCPlanes + NrGAngles + (NrStdEquipments * 6) + i * NrGAngles + j] = value[i][j].ToString();
                }

                test = new StringBuilder();
                foreach (var k in m_TextFileContent)
                {
                    test.AppendLine(k);
                }
            }
        }
        public int NumOfChunks
        {
            get
            {
                
                int im0 = 0;
                int im1 = 0;
                // The row count is im1 − im0 + 1. With 24 planes: Symmetry 0 gives 24, 1 gives 1,
                // 2 gives 13 (im1 = 13), 3 gives 13 (im0 = 19, im1 = 31) and 4 gives 7. Any other
                // Symmetry leaves both at 0 and yields 1.
                switch (Symmetry)
                {
                    case 0:
                        im0 = 1;
                        im1 = NrCPlanes;
                        break;

                    case 1:
                        im0 = 1;
                        im1 = 1;
                        break;

                    case 2:
                        im0 = 1;
                        im1 = NrCPlanes / 2 + 1;
                        break;

                    case 3:
                        im0 = 3 * NrCPlanes / 4 + 1 ;
                        im1 = im0 + NrCPlanes / 2;
                        break;

                    case 4:
                        im0 = 1;
                        im1 = NrCPlanes / 4 + 1;
                        break;
                }
                

                return im1 - im0 + 1;
        }
    }
        /// <summary>
        /// Converts file and returns binaryData to allow saving it to a file
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public byte[] ConvertFile(PhotometryType type)
        {
            // Any other PhotometryType returns null.
            switch (type)
            {
                case PhotometryType.Eulumdat:
                    return ConvertToLDT();

                case PhotometryType.IES:
                    return ConvertToIES02();
            }
            return null;
        }

        public void SaveToFile(PhotometryType type, string fileName)
        {
            // Converting also replaces FileData with the converted bytes. A later Eulumdat export
            // still writes the text lines, because the IES writer never changes them.
            Helper.Bytes2File(ConvertFile(type), fileName);
        }

        public void LoadFromFile(string fileName)
        {
            // A null or empty name is ignored and keeps the current data. Otherwise the file is
            // read twice: once for the bytes and once for the lines.
            if (!string.IsNullOrEmpty(fileName))
            {
                FileName = fileName;
                // ReadAllText decodes the file, then ASCIIEncoding turns each non-ASCII character
                // into '?'. The line array from ReadAllLines keeps those characters, so the two
                // views can differ.
                m_BinaryFileData = ReadPhotometryFileAsByteArray(fileName);
                m_TextFileContent = ReadPhotometryFileAsStringArray(fileName);
            }

        }

       public  void LoadByteArray(byte[] fileData)
        {
            FileName = String.Empty;
            // Clearing FileName detaches the data from any disk path. A null array throws at
            // Clone.
            m_BinaryFileData = (byte[])fileData.Clone();
            ConvertByte2String();
        }

        public void LoadByteArray(byte[] fileData, string fileName)
        {
            FileName = fileName;
            m_BinaryFileData = (byte[])fileData.Clone();
            ConvertByte2String();
        }

        static  byte[] ReadPhotometryFileAsByteArray(string fileName)
        {
            // The empty test comes first, so a null name passes it and is caught by the next check
            // with ArgumentNullException.
            if (fileName == String.Empty)
                throw new ArgumentException();

            if (fileName == null)
                throw new ArgumentNullException();

            if (!System.IO.File.Exists(fileName)) throw new FileNotFoundException();
            ASCIIEncoding ccsid850 = new ASCIIEncoding();
            return ccsid850.GetBytes(System.IO.File.ReadAllText(fileName));
        }

        static  string[] ReadPhotometryFileAsStringArray(string fileName)
        {
            if (fileName == "")
                throw new ArgumentException();

            if (fileName == null)
                throw new ArgumentNullException();

            if (!System.IO.File.Exists(fileName)) throw new FileNotFoundException();

            return System.IO.File.ReadAllLines(fileName);
        }

        void ConvertByte2String()
        {
            // Bytes above 127 decode to '?'. CRLF and lone CR both become LF, then every LF
            // becomes CRLF, so mixed line endings split the same way. For example, "a\rb\r\nc"
            // becomes "a\nb\nc", then "a\r\nb\r\nc", then ["a","b","c"]. A trailing line break
            // leaves a final empty element.
            var sb = new StringBuilder(new ASCIIEncoding().GetString(m_BinaryFileData));
            sb.Replace("\r\n", "\n");
            sb.Replace("\r", "\n");
            sb.Replace("\n", "\r\n");
            m_TextFileContent = sb.ToString().Split(new string[] { "\r\n" }, StringSplitOptions.None);
        }


        byte[] ConvertToIES95()
        {
            StringBuilder fileContent = new StringBuilder();
            ASCIIEncoding ccsid850 = new ASCIIEncoding();
            var k = 0;
            // Writes an LM-63-1995 header and data from StdEquipment[0], so it needs at least one
            // equipment entry. Unlike ConvertToIES02, it does no null test.
            fileContent.AppendLine("IESNA:LM-63-1995");
            fileContent.AppendLine("[TEST] " + MeasureProtocol);
            fileContent.AppendLine("[TESTLAB] ");
            fileContent.AppendLine("[DATE] " + DateOperator);
            fileContent.AppendLine("[MANUFAC] " + Manufacturer);
            fileContent.AppendLine("[LUMCAT] " + LumNr);
            fileContent.AppendLine("[LUMINAIRE] " + LumName);
            fileContent.AppendLine("[LAMPCAT] " + LumNr);
            fileContent.AppendLine("[LAMP] " + StdEquipment[0].LampType);

            fileContent.AppendLine("TILT=NONE");
            fileContent.Append(StdEquipment[0].NrLamps + " ");
            fileContent.Append(StdEquipment[0].TotalFlux/StdEquipment[0].NrLamps + " ");
            fileContent.Append("1.0 ");
            fileContent.Append(NrGAngles + " ");
            fileContent.Append(NrCPlanes + " ");
            fileContent.Append("1 2 ");
            fileContent.AppendFormat("{0} ", ((Width / 1000.0)).ToString("#0.###", CultureInfo.InvariantCulture));
            fileContent.AppendFormat("{0} ", ((Lenght/1000.0)).ToString("#0.###", CultureInfo.InvariantCulture));
            fileContent.AppendFormat("{0}\r\n", ((Height/ 1000.0)).ToString("#0.###", CultureInfo.InvariantCulture));
            fileContent.Append("1.0 1.0 " + (StdEquipment[0].TotalLoad).ToString("#0.###", CultureInfo.InvariantCulture));
            foreach (var i in GAngles)
            {
                // k is tested before it is incremented, so a line break goes before the 1st, 13th,
                // 25th angle and so on. The first angle therefore starts a new line after the load
                // values.
                if (k++%12 == 0)
                {
                    fileContent.Append("\r\n");
                }
                fileContent.Append(i.ToString(" #0.###", CultureInfo.InvariantCulture));
            }
            k = 0;
            foreach (var i in CPlanes)
            {
                if (k++%12 == 0)
                {
                    fileContent.Append("\r\n");
                }
                fileContent.Append(i.ToString(" #0.###", CultureInfo.InvariantCulture));
            }
            fileContent.Append("\r\n");

            // Scales intensities by TotalFlux/1000, so 2500 gives 2.5. A nonzero ConversionFactor
            // multiplies them further.
            double factor = Convert.ToDouble(StdEquipment[0].TotalFlux)/1000.0;
            foreach (var i in IValues)
            {
                k = 0;
                foreach (var j in i)
                {
                    // Math.Abs(x - 0.0) > Epsilon holds for any nonzero ConversionFactor.
                    if ((Math.Abs(ConversionFactor - 0.0) > double.Epsilon))
                        fileContent.Append((j * factor * ConversionFactor).ToString(" " + IvaluesFormat, CultureInfo.InvariantCulture));
                    else 
                        fileContent.Append((j * factor).ToString(" " + IvaluesFormat, CultureInfo.InvariantCulture));

                    
                    // Breaks the line after every eighth value in a row, and each row ends with
                    // its own line break. IvaluesFormat is whatever the property holds at this
                    // point.
                    if ((++k)%8 == 0)
                    {
                        fileContent.Append("\r\n");
                    }
                }
                fileContent.Append("\r\n");
                
            }

            m_BinaryFileData = ccsid850.GetBytes(fileContent.ToString());
            return m_BinaryFileData;
        }
        /// <summary>
        /// Calculates DeltaC angle to be used in IES conversion
        /// </summary>
        /// <returns>-1 if fails</returns>
        double CalculateDeltaCforIES()
        {
            // Returns -1 when DeltaC is zero. Otherwise it uses CPlanes[2] − CPlanes[1] when three
            // or more planes exist, else CPlanes[1] − CPlanes[0], else -1. For planes 0, 15, 30 it
            // returns 15.
            double deltaC = -1.0;

            if (DeltaC == 0.0)
            {
                return deltaC;   
            }
            else
            {
                if (CPlanes.Length > 2)
                    deltaC = CPlanes[2] - CPlanes[1];
                else if (CPlanes.Length == 2)
                    deltaC = CPlanes[1] - CPlanes[0];
                return deltaC;
            }
        }

        /// <summary>
        /// Converts photometry Eulumdat data to IES format
        /// </summary>
        /// <returns></returns>
        byte[] ConvertToIES02()
        {
            double factor;
            StringBuilder fileContent = new StringBuilder();
            ASCIIEncoding ccsid850 = new ASCIIEncoding();

            var counter = 0;
            // Written in this order: header, TILT line, lamp count and per-lamp flux, multiplier
            // 1.0, gamma count, horizontal count, dimension line, load line, vertical angles,
            // horizontal angles, intensity rows.
            AppendHeader(fileContent);

            fileContent.AppendLine("TILT=NONE");
            AppendEquipmentInfo(fileContent);
            fileContent.Append("1.0 ");
            fileContent.AppendFormat("{0} ", NrGAngles);

            // The horizontal count must match the angles and rows written later.
            // AddMissingHorizontalAngle appends one extra angle under the same test, and one extra
            // row follows.
            if (IsCPlaneMissing())
                fileContent.AppendFormat("{0} ", NumOfChunks + 1);
            else
                fileContent.AppendFormat("{0} ", NumOfChunks);
            
            AppendDimensions(fileContent);
            AppendTotalLoad(fileContent);
            AppendVerticalAngles(fileContent);

            // Holds the horizontal angles for Symmetry other than 0, starting at 0, or at 90 for
            // Symmetry 3. Symmetry 0 writes the stored planes directly, and the array stays
            // unwritten.
            double[] chunks = new double[NumOfChunks];
            
            switch (Symmetry)
            {
                case 1:
                case 2:
                case 4:
                    chunks[0] = 0.0;
                    break;
                case 0:
                    AppendCPlanes(fileContent);
                    break;
                case 3:
                    chunks[0] = 90.0;
                    break;
            }

            if (Symmetry != 0)
            {
                // With a nonzero DeltaC, angles step from the start value. For example, Symmetry 2
                // with planes 0, 15, … and 13 rows gives 0, 15, …, 180.
                if (DeltaC != 0)
                {
                    for (var i = 1; i < NumOfChunks; i++)
                    {
                        chunks[i] = chunks[i - 1] + CalculateDeltaCforIES();
                    }
                }
                else if (chunks[0] == 90.0)
                {
                    // For Symmetry 3 with DeltaC zero, copying starts at the first plane exactly
                    // equal to 90, or at the first plane if none matches. With planes 0 to 345 in
                    // steps of 15, index 6 gives 90 to 270.
                    int index = -1;
                    for (int i = 0; i < NumOfChunks; i++)
                    {
                        if (CPlanes[i] == 90.0)
                        {
                            index = i;
                            break;
                        }
                    }
                    if (index == -1)
                    {
                        for (int i = 0; i < NumOfChunks; i++)
                        {
                            chunks[i] = CPlanes[i];
                        }
                    }
                    else
                    {
                        for (int i = 0; i < chunks.Length; i++)
                        {
                            chunks[i] = CPlanes[index++];
                        }
                    }
                }
                else
                {
                    // The remaining symmetric cases copy the first NumOfChunks planes as stored.
                    for (int i = 0; i < NumOfChunks; i++)
                    {
                        chunks[i] = CPlanes[i];
                    }
                }
                foreach (var i in chunks)
                {
                    counter++;
                    // counter is incremented before the test, so the line break comes before the
                    // 12th, 24th angle and so on.
                    if (counter%12 == 0 && counter != 0)
                        fileContent.Append("\r\n");
                    fileContent.Append(i.ToString(" " + IvaluesFormat, CultureInfo.InvariantCulture));
                }
                
            }

            // The returned flag decides whether a matching intensity row is appended after the
            // main rows.
            bool result = AddMissingHorizontalAngle(ref fileContent, CPlanes);

            fileContent.Append("\r\n");

            // Scale choice: MultiplierFactor when nonzero. Otherwise TotalFlux/1000 from the first
            // entry, so 3000 lm gives 3.0, or 1.0 when there is no entry or the flux is zero.
            if (MultiplierFactor == 0.0)
            {
                if (StdEquipment != null)
                {
                    if (StdEquipment[0].TotalFlux == 0)
                        factor = 1.0;
                    else
                        factor = Convert.ToDouble(StdEquipment[0].TotalFlux)/1000.0;
                }
                else
                {
                    factor = 1.0;
                    
                }
            }
               
            else
                factor = MultiplierFactor;

            if (Symmetry == 3)
            {
                // The number format depends on the largest scaled value: below 10 gives three
                // decimals, below 100 two, and otherwise one. A maximum of 57.3 selects "#0.00".
                // With no values at all, Max throws InvalidOperationException.
                var maxValue =
                    IValues.SelectMany(x => x)
                        .Select(x => x*factor)
                        .Max();
                if (maxValue < 10)
                    IvaluesFormat = "#0.000";
                else if (maxValue < 100)
                    IvaluesFormat = "#0.00";
                else if (maxValue >= 100)
                    IvaluesFormat = "#0.0";
                // Symmetry 3 writes rows from last to first and never applies ConversionFactor.
                for (int i = IValues.Length - 1; i >= 0; i--)
                {
                    foreach (var k in IValues[i])
                    {
                        var temp = (k*factor).ToString(" " + IvaluesFormat, CultureInfo.InvariantCulture);
                        fileContent.Append(temp);

                    }
                    fileContent.Append("\r\n");
                }
            }
            else
            {
                // For the other symmetries, a nonzero ConversionFactor affects both the format
                // choice and the written values. A value of 100 with factor 2 and ConversionFactor
                // 0.5 stays 100 and selects "#0.0".
                var maxValue = Math.Abs(ConversionFactor - 0.0) > double.Epsilon
                    ? IValues.SelectMany(x => x)
                        .Select(x => x*factor*ConversionFactor)
                        .Max()
                    : IValues.SelectMany(x => x)
                        .Select(x => x*factor)
                        .Max();

                if (maxValue < 10)
                    IvaluesFormat = "#0.000";
                else if (maxValue < 100)
                    IvaluesFormat = "#0.00";
                else if (maxValue >= 100)
                    IvaluesFormat = "#0.0";

                foreach (var i in IValues)
                {
                    foreach (var j in i)
                    {
                        var temp = (Math.Abs(ConversionFactor - 0.0) > double.Epsilon)
                            ? (j*factor*ConversionFactor).ToString(" " + IvaluesFormat, CultureInfo.InvariantCulture)
                            : (j*factor).ToString(" " + IvaluesFormat, CultureInfo.InvariantCulture);

                        fileContent.Append(temp);

                    }
                    fileContent.Append("\r\n");
                }

            }
            
            // The added closing plane reuses the first block's intensities, scaled the same way
            // as the blocks written above.
            if (result)
                AddMissingHorizontalAngleValues(ref fileContent, IValues, factor);

            // The IES text also becomes FileData.
            return m_BinaryFileData = ccsid850.GetBytes(fileContent.ToString());
        }
        /// <summary>
        /// Format for intensities and for symmetric horizontal angles. ConvertToIES02 overwrites it
        /// on each run, and the new value persists for later calls.
        /// </summary>
        public string IvaluesFormat { get; set; }

        /// <summary>
        /// Appends optical axis horizontal angles (C-planes) to file content
        /// </summary>
        /// <param name="fileContent"></param>
        void AppendCPlanes(StringBuilder fileContent)
        {
            // Every stored plane is written with one decimal on the current line. The line break
            // that follows AddMissingHorizontalAngle ends it.
            foreach (var i in CPlanes)
            {
                fileContent.Append(i.ToString(" 0.0", CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// Appends optical axis vertical angles to file content
        /// </summary>
        /// <param name="fileContent"></param>
        void AppendVerticalAngles(StringBuilder fileContent)
        {
            foreach (var i in GAngles)
            {
                // All gamma angles go on one line with one decimal, and the line is then closed.
                fileContent.Append(i.ToString(" 0.0", CultureInfo.InvariantCulture));
            }
            fileContent.Append("\r\n");
        }
        /// <summary>
        /// Appends total current load to file content
        /// </summary>
        /// <param name="fileContent"></param>
        void AppendTotalLoad(StringBuilder fileContent)
        {
            // The "#0.#" format writes 1.0 as "1". Any exception while reading the equipment falls
            // back to a load of "0".
            fileContent.AppendFormat("{0} ", (1.0).ToString("#0.#", CultureInfo.InvariantCulture));
            fileContent.AppendFormat("{0} ", (1.0).ToString("#0.#", CultureInfo.InvariantCulture));
            try
            {
                var temp = StdEquipment == null ? "0" : (StdEquipment[0].TotalLoad).ToString("#0.###", CultureInfo.InvariantCulture);
                fileContent.Append(temp);
            }
            catch
            {
                fileContent.Append( "0" );
            }
            fileContent.Append("\r\n");
        }
        /// <summary>
        /// Appends file dimensions to file content
        /// </summary>
        /// <param name="fileContent"></param>
        void AppendDimensions(StringBuilder fileContent)
        {
            // Sizes are divided by 1000 and written with up to three decimals, so 600 gives 0.6.
            // Width and length come from LumWidth and LumLenght, and height from Height.
            fileContent.Append("1 2 ");
            fileContent.AppendFormat("{0} ",
                (LumWidth/1000.0).ToString("#0.###", CultureInfo.InvariantCulture));
            fileContent.AppendFormat("{0} ",
                (LumLenght/1000.0).ToString("#0.###", CultureInfo.InvariantCulture));
            fileContent.AppendFormat("{0}",
                (Height/1000.0).ToString("#0.###", CultureInfo.InvariantCulture));
            fileContent.Append("\r\n");
        }

        /// <summary>
        /// Appends typical info to file content including luminaire and equipment information basic measurement description
        /// </summary>
        /// <param name="fileContent"></param>
        void AppendHeader(StringBuilder fileContent)
        {
            fileContent.AppendLine("IESNA:LM-63-2002");
            fileContent.AppendFormat("[TEST] {0}\r\n", MeasureProtocol);
            fileContent.AppendLine("[TESTLAB]");
            fileContent.AppendFormat("[ISSUEDATE] {0}\r\n", DateOperator);
            fileContent.AppendFormat("[MANUFAC] {0}\r\n", Manufacturer);
            fileContent.AppendFormat("[LUMCAT] {0}\r\n", LumNr);
            fileContent.AppendFormat("[LUMINAIRE] {0}\r\n", LumName);
            // [LAMPCAT] repeats LumNr, the same value as [LUMCAT]. [LAMP] is a single space when
            // there is no equipment.
            fileContent.AppendFormat("[LAMPCAT] {0}\r\n", LumNr);

            if (StdEquipment == null)
                fileContent.AppendFormat("[LAMP] {0}\r\n", " ");
            else
                fileContent.AppendFormat("[LAMP] {0}\r\n", StdEquipment[0].LampType);
        }

        void AppendEquipmentInfo(StringBuilder fileContent)
        {
            if (StdEquipment == null)
            {
                // Writes "0 0" when there is no equipment. When the lamp count is zero, the total
                // flux is written as is instead of dividing by zero.
                fileContent.AppendFormat("{0} ", "0");
                fileContent.AppendFormat("{0} ", "0");
            }
            else
            {
                fileContent.AppendFormat("{0} ", StdEquipment[0].NrLamps);
                if (StdEquipment[0].NrLamps == 0)
                {
                    fileContent.AppendFormat("{0} ", (StdEquipment[0].TotalFlux/1));
                }
                else
                {
                    fileContent.AppendFormat("{0} ", (StdEquipment[0].TotalFlux/StdEquipment[0].NrLamps));
                }
            }
        }

        bool IsCPlaneMissing()
        {
            try
            {
                // Returns true only when the stored plane count equals NumOfChunks and the last
                // plane falls short of 90, 180 or 360. Symmetry 2 with 24 planes has 13 rows and
                // returns false. Any exception, such as indexing an empty plane list, ends in
                // false.
                if (CPlanes.Length != NumOfChunks)
                    return false;

                if (CPlanes != null && CPlanes.Length != 0)
                {
                    // No closing plane is needed if the last plane is within 0.1 of 0, or the
                    // first plane is within 0.1 of 90, 180 or 360.
                    if (IsApproximatelyEqual(CPlanes[CPlanes.Length - 1], 0, 0.1) ||
                        IsApproximatelyEqual(CPlanes[0], 90, 0.1) || IsApproximatelyEqual(CPlanes[0], 180, 0.1) ||
                        IsApproximatelyEqual(CPlanes[0], 360, 0.1))
                        return false;
                }

                // Thresholds are checked in the order 90, 180, 360. A last plane of 75 or 345
                // returns true, 360 returns false, and anything above 360 reaches the final true.
                if (CPlanes[CPlanes.Length - 1] == 90.0)
                {
                    return false;
                }
                if ((CPlanes[CPlanes.Length - 1] < 90.0) && (CPlanes[CPlanes.Length - 1] != 90.0))
                {
                    return true;
                }
                if (CPlanes[CPlanes.Length - 1] == 180.0)
                {
                    return false;
                }
                if ((CPlanes[CPlanes.Length - 1] < 180.0) && (CPlanes[CPlanes.Length - 1] != 180.0))
                {
                    return true;
                }
                if (CPlanes[CPlanes.Length - 1] == 360.0)
                {
                    return false;
                }
                if (CPlanes[CPlanes.Length - 1] < 360.0)
                {
                    return true;
                }
                return true;
            }
            catch
            {

            }
            return false;
        }

        bool IsApproximatelyEqual(double x, double y, double acceptableVariance)
        {
            double f;
            if (x > y)
                f = x - y;
            else
                f = y - x;

            // A difference exactly equal to the variance counts as not equal.
            return f < acceptableVariance;
        }

        /// <summary>
        /// Inserts missing horizontal angle (C-Plane) value to file content
        /// </summary>
        /// <param name="fileContent"></param>
        /// <param name="cPlanes"></param>
        /// <returns></returns>
        bool AddMissingHorizontalAngle( ref StringBuilder fileContent, double[] cPlanes)
        {
            // Repeats the tests in IsCPlaneMissing and appends the threshold the last plane falls
            // below. A last plane of 165 appends " 180.0". A last plane above 360 returns true
            // without appending an angle.
            if (IsCPlaneMissing() == false)
                return false;
            
            try
            {
                if (cPlanes != null)
                    if (cPlanes.Length != 0)
                    {
                        if (IsApproximatelyEqual(cPlanes[cPlanes.Length - 1], 0, 0.1) ||
                            IsApproximatelyEqual(cPlanes[0], 90, 0.1) || IsApproximatelyEqual(cPlanes[0], 180, 0.1) ||
                            IsApproximatelyEqual(cPlanes[0], 360, 0.1)) return false;
                    }
                    
                if (cPlanes[cPlanes.Length - 1] == 90.0)
                {
                    return false;
                }
                if ((cPlanes[cPlanes.Length - 1] < 90.0) && (cPlanes[cPlanes.Length - 1] != 90.0))
                {
                    fileContent.Append(90.ToString(" 0.0", CultureInfo.InvariantCulture));
                    return true;
                }
                if (cPlanes[cPlanes.Length - 1] == 180.0)
                {
                    return false;
                }
                if ((cPlanes[cPlanes.Length - 1] < 180.0) && (cPlanes[cPlanes.Length - 1] != 180.0))
                {
                    fileContent.Append((180).ToString(" 0.0", CultureInfo.InvariantCulture));
                    return true;
                }
                if (cPlanes[cPlanes.Length - 1] == 360.0)
                {
                    return false;
                }
                if ((cPlanes[cPlanes.Length - 1] < 360.0) && (cPlanes[cPlanes.Length - 1] != 360.0))
                {
                    fileContent.Append((360).ToString(" 0.0", CultureInfo.InvariantCulture));
                    return true;
                }
                return true;
            }
            catch
            {
                
            }
            return false;




        }
        /// <summary>
        /// Inserts missing horizontal angle (C-Plane) intensities to file content
        /// </summary>
        /// <param name="fileContent"></param>
        /// <param name="values">Velues to add to end of file content</param>
        /// <param name="factor">Multiplier factor</param>
        void AddMissingHorizontalAngleValues(ref StringBuilder fileContent, double[][] values, double factor)
        {
            // For Symmetry 3, values[0] is the row the main loop wrote last, because that loop
            // writes rows in reverse. An empty values array throws here.
            foreach (var i in values[0])
            {
                var temp = (Symmetry != 3 && Math.Abs(ConversionFactor - 0.0) > double.Epsilon)
                    ? (i * factor * ConversionFactor).ToString(" " + IvaluesFormat, CultureInfo.InvariantCulture)
                    : (i * factor).ToString(" " + IvaluesFormat, CultureInfo.InvariantCulture);
                fileContent.Append(temp);
            }
            fileContent.Append("\r\n");
        }
        /// <summary>
        /// Converts photometry to ldt data
        /// </summary>
        /// <returns></returns>
        byte[] ConvertToLDT()
        {
            StringBuilder fileContent = new StringBuilder();
            ASCIIEncoding ccsid850 = new ASCIIEncoding();

            // Writes the text lines back joined with Environment.NewLine, so property edits appear
            // in the output. A final empty element from a trailing line break adds one more line
            // ending.
            foreach (var i in m_TextFileContent)
            {
                fileContent.AppendLine(i);
            }
            return m_BinaryFileData = ccsid850.GetBytes(fileContent.ToString());
        }

        public static bool ParseToDouble( string text, out double value)
        {
            bool success = true;
            
            try
            {
                // A comma becomes a dot before invariant parsing, so "1,5" gives 1.5. "1,234.5"
                // becomes "1.234.5" and fails. Failure, including null text, sets value to 0 and
                // returns false.
                value = double.Parse(text.Replace(',', '.'), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                value = 0.0;
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Parses text to long
        /// </summary>
        /// <param name="text"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool ParseToInt64(string text, out long value)
        {
            bool success = false;
            value = 0;
            try
            {
                // Keeps only the digits before the first comma or dot, so "12.9" gives 12 and
                // "-3,5" gives -3. ",5" leaves an empty string and fails. Text with no separator
                // is parsed with the current culture.
                if (text.Contains(",") || text.Contains("."))
                    value = long.Parse(text.Substring(0, text.IndexOfAny(new [] {',','.'})), CultureInfo.InvariantCulture);
                else
                {
                    value = long.Parse(text);
                }
                success = true;
            }
            catch
            {

            }
            return success;


        }
    }
}
