/*
 * Accessory node built on BasicFilesObject. Scalar data (EAN, accessory type, flux correction
 * factor) is kept as dial-defined info values, and the localized number, name and description are
 * kept as language-dependent info; both are read and written through base-class helpers. Two
 * picture slots share the inherited Files list and are told apart only by each File's NodeSubType,
 * Image or Image2. The picture setters stamp that subtype onto the assigned file so the matching
 * getter finds it again. SpectrumRef is an ordinary property and is not part of the info store.
 */
using static Structure.Helper;
using Structure.LUMsearchManufFeatures;
using StructureEnums;
using static StructureEnums.StructureEnums;

namespace Structure
{
    public class Accessory : BasicFilesObject
    {
        

        #region ================================== ADDITIONAL PROPERTIES ==============================
        public Spectrum SpectrumRef { get; set; }

        /// <summary>
        /// The accessory's own node ID, under which the search table lists it.
        /// </summary>
        public int ArticleNodeId
        {
            // Read-only alias of the inherited ID, so the two can never differ; changing ID
            // changes this value too.
            get { return ID; }
        }

        #region === DIAL DEFINED ===
        public string Ean
        {
            get { return GetDialDefinedInfoValue(InfoTypes.Ean, string.Empty); }
            set { SetDialDefinedInfoValue(InfoTypes.Ean, value); }
        }

        public AccessoryType AccessoryType
        {
            get
            {
                // The type is stored as a double and truncated to int before the enum cast, e.g.
                // 2.0 gives 2 and the member whose value is 2. An enum cast does not validate its
                // input, so a number with no matching member yields an undefined enum value rather
                // than an error. Reflector is returned only when reading the stored value throws.
                try { return (AccessoryType) (int) GetDialDefinedInfoValue(InfoTypes.AccessoryType, 0.0); }
                catch { return AccessoryType.Reflector; }
            }
            // Written back as a double so that it round-trips through the same numeric info value
            // the getter reads.
            set { SetDialDefinedInfoValue(InfoTypes.AccessoryType, (double) (int) value); }
        }

        public File Picture
        {
            get
            {
                // Only the first file with the Image subtype counts; null entries in Files are
                // skipped.
                foreach (File file in Files)
                    if (file != null && file.NodeSubType == (int)FileSubTypes.Image)
                        return file;

                return null;
            }
            set
            {
                // Tracks whether an existing Image slot was replaced; when it stays false, a
                // non-null value is appended below.
                bool done = false;
                for (int i = 0; i < Files.Count; i++)
                {
                    File file = Files[i];
                    // A matching entry is replaced in place, so the picture keeps its position in
                    // Files. Assigning null removes only this first matching entry and returns
                    // without adding anything.
                    if (file != null && file.NodeSubType == (int)FileSubTypes.Image)
                    {
                        if (value == null)
                        {
                            Files.RemoveAt(i);
                            break;
                        }
                        // The subtype is forced onto the new file so that the getter, which
                        // matches on NodeSubType, finds it.
                        value.NodeSubType = (int)FileSubTypes.Image;
                        Files[i] = value;
                        done = true;
                        break;
                    }
                }
                // Reached with no existing Image slot; assigning null then does nothing at all.
                if(!done && value != null)
                {
                    value.NodeSubType = (int)FileSubTypes.Image;
                    Files.Add(value);
                }
            }
        }

        /// <summary>
        /// Same slot logic as Picture, but keyed on Image2, so the two pictures can coexist in
        /// Files as long as their subtypes differ.
        /// </summary>
        public File Picture2
        {
            get
            {
                foreach (File file in Files)
                    if (file != null && file.NodeSubType == (int)FileSubTypes.Image2)
                        return file;

                return null;
            }
            set
            {
                bool done = false;
                for (int i = 0; i < Files.Count; i++)
                {
                    File file = Files[i];
                    if (file != null && file.NodeSubType == (int)FileSubTypes.Image2)
                    {
                        if (value == null)
                        {
                            Files.RemoveAt(i);
                            break;
                        }
                        value.NodeSubType = (int)FileSubTypes.Image2;
                        Files[i] = value;
                        done = true;
                        break;
                    }
                }
                if(!done && value != null)
                {
                    value.NodeSubType = (int)FileSubTypes.Image2;
                    Files.Add(value);
                }
            }
        }
        #endregion

        

        public double FluxCorrectionFactor
        {
            // 1.0 is passed as the default argument for an accessory that has no stored factor.
            get { return GetDialDefinedInfoValue(InfoTypes.FluxCorrectionFactor, 1.0); }
            set { SetDialDefinedInfoValue(InfoTypes.FluxCorrectionFactor, value); }
        }

        #region === Language Dependent ===

        public string GetNumber(int langID)
        {
            // Looked up by language ID in the Number entry of the language-dependent info; the
            // setters below write the same entries.
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Number, langID);
        }

        public string GetDescription(int langID)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Description, langID);
        }

        public string GetName(int langID)
        {
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langID);
        }

       
        public void SetName(int langID, string name)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langID, name);
        }

        public void SetDescription(int langID, string description)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.Description, langID, description);
        }

        public void SetNumber(int langID, string number)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.Number, langID, number);
        }

        #endregion

        #endregion

        #region === CTOR ===
        public Accessory()
            : base()
        {
            // Fixes the node type and clears the subtype, so the object is identified as an
            // accessory however it was created.
            NodeType = (int)NodeTypes.Accessory;
            NodeSubType = (int)NodeSubTypes.None;
        }
        #endregion
    }
}
