/*
 * Represents a named, sortable group whose data lives almost entirely in one list of numbered
 * entries rather than in fields. Each accessor scans that list in order for the first entry of a
 * given kind, matched by content type, information type, a DialDefined value of 1 and sometimes a
 * slot number, and setters overwrite that entry or append a new one. The sort number and name read
 * this way drive CompareTo, whose result depends on the sort mode, and ToString resolves the name
 * in the display language with language 0 as fallback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Dial.IO;
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// Класс Группа
    /// </summary>
    [Serializable]
    public class Group : BasicObject, IComparable<Group>
    {
        /// <summary>
        /// Single store for descriptions, names, pictures and information values; lookups are
        /// linear and stop at the first match, so a later duplicate entry of the same kind is never
        /// read.
        /// </summary>
        private List<NumberedObject> m_ContentList = new List<NumberedObject>();

        /// <summary>
        /// OptionalField lets data serialized without this field still load; field initializers do
        /// not run during such deserialization, so the field then holds its type's zero value.
        /// </summary>
        [OptionalField]
        private int m_DisplayLanguage = 0;

        /// <summary>
        /// Same rule here: data lacking this field loads with the enum's zero value, which equals
        /// ByValue only if ByValue is the zero member.
        /// </summary>
        [OptionalField]
        private StructureEnums.SortMode m_SortMode = SortMode.ByValue;

        /// <summary>
        /// Chooses the CompareTo branch; any value other than ByValue or Alphabetical makes
        /// CompareTo throw.
        /// </summary>
        public StructureEnums.SortMode SortMode
        {
            get { return m_SortMode; }
            set { m_SortMode = value; }
        }

        public List<NumberedObject> ContentList
        {
            get
            {
                return m_ContentList;
            }
            // Replaces the whole store; a null list makes every accessor that iterates it throw
            // NullReferenceException.
            set
            {
                m_ContentList = value;
            }
        }

        public string NameString
        {
            get
            {
                return ToString();
            }
        }

        /// <summary>
        /// Computed on every read from the first ArbSorting Information entry with DialDefined 1,
        /// giving 0 if none exists. Convert.ToInt32 rounds to the nearest integer with ties to
        /// even, so 2.5 gives 2 and 3.5 gives 4, and a value outside the int range throws
        /// OverflowException.
        /// </summary>
        public override int SortNo
        {
            get
            {
                Information i = null;
                foreach (NumberedObject no in m_ContentList)
                {
                    if (no.Content is Information)
                        if (((Information)no.Content).InformationTypeID == (int)InfoTypes.ArbSorting)
                            if (((Information)no.Content).DialDefined == 1)
                            {
                                i = (Information)no.Content;
                                break;
                            }
                }
                if (i == null)
                    return 0;
                else
                    return Convert.ToInt32(i.NumericContent);
            }
        }
		
		/// <summary>
		/// Returns the first LightingSchemeDescription entry with DialDefined 1, or null when there
		/// is none.
		/// </summary>
		public LanguageDependentInformation Description
        {
            get
            {
                LanguageDependentInformation ldi = null;
                foreach (NumberedObject no in m_ContentList)
                {
                    if (no.Content is LanguageDependentInformation)
                        if (((LanguageDependentInformation)no.Content).InformationTypeID == 
                                    (int)InfoTypes.LightingSchemeDescription)
                            if (((LanguageDependentInformation)no.Content).DialDefined == 1)
                            {
                                ldi = (LanguageDependentInformation)no.Content; 
                                break;
                            }
                }
                return ldi;
            }
            // Replaces the content of the first matching entry and keeps its slot number; if none
            // matches, appends the value in slot 0. The getter finds the stored value again only
            // if it carries LightingSchemeDescription and DialDefined 1, otherwise each later set
            // appends another entry; setting null blanks the matched entry, which the getter then
            // skips.
            set
            {
                bool setVal = false;
                foreach (NumberedObject no in m_ContentList)
                {
                    if (no.Content is LanguageDependentInformation)
                        if (((LanguageDependentInformation)no.Content).InformationTypeID ==
                                    (int)InfoTypes.LightingSchemeDescription)
                            if (((LanguageDependentInformation)no.Content).DialDefined == 1)
                            {
                                no.Content = value;
                                setVal = true;
                                break;
                            }
                }
                //Neue Beschreibung hinzufügen falls sie noch nicht vorhanden ist.
                if (!setVal)
                {
                    NumberedObject no_new = new NumberedObject();
                    no_new.SortNo = 0;
                    no_new.Content = value;
                    m_ContentList.Add(no_new);
                }
            }
        }
        /// <summary>
        /// Picture slot 0: the first PictureGroup file entry whose slot number is 0, or null.
        /// </summary>
        public File Picture1
        {
            get
            {
                File p1 = null;
                foreach (NumberedObject no in m_ContentList)
                {
                    if (no.Content is File)
                        if (((File)no.Content) != null)
                            if (((File)no.Content).NodeSubType == (int)StructureEnums.NodeSubTypes.PictureGroup)
                                if (no.SortNo == 0)
                                {
                                    p1 = (File)no.Content;
                                    break;
                                }
                }
                return p1;
            }
            set
            {
                // The type is checked before the list is touched, so a wrong file leaves the group
                // unchanged.
                if (value != null)
                {
                    if (value.NodeSubType != (int)StructureEnums.NodeSubTypes.PictureGroup)
                        throw new ArgumentException("File must have NodeSubType PictureGroup");
                }
                bool setVal = false;
                // Searching from the end means that with duplicate slot-0 pictures the setter
                // replaces or removes the last one while the getter reads the first. Removing
                // inside the loop does not disturb the iteration because the loop breaks right
                // after.
                for (int i = m_ContentList.Count - 1; i >= 0; i--)
                {
                    NumberedObject no = m_ContentList[i];
                    if (no.Content is File)
                        if (((File)no.Content) != null)
                            if (((File)no.Content).NodeSubType == (int)StructureEnums.NodeSubTypes.PictureGroup)
                                if (no.SortNo == 0)
                                {
                                    if (value != null)
                                    {
                                        no.Content = value;
                                        setVal = true;
                                        break;
                                    }
                                    else
                                    {
                                        // Null removes one matching entry; setVal stays false but
                                        // the null check below skips the append.
                                        m_ContentList.Remove(no);
                                        break;
                                    }
                                }
                }
                //Neues Bild hinzufügen falls es noch nicht vorhanden ist.
                if (!setVal)
                    if (value != null)
                    {
                        NumberedObject no_new = new NumberedObject();
                        no_new.SortNo = 0;
                        no_new.Content = value;
                        m_ContentList.Add(no_new);
                    }
            }
        }
        /// <summary>
        /// Same as Picture1 but for slot 1, so the two pictures are told apart only by slot number.
        /// </summary>
        public File Picture2
        {
            get
            {
                File p1 = null;
                foreach (NumberedObject no in m_ContentList)
                {
                    if (no.Content is File)
                        if (((File)no.Content) != null)
                            if (((File)no.Content).NodeSubType == (int)StructureEnums.NodeSubTypes.PictureGroup)
                                if (no.SortNo == 1)
                                {
                                    p1 = (File)no.Content;
                                    break;
                                }
                }
                return p1;
            }
            // Example: with no slot-1 picture, setting a PictureGroup file appends it with slot 1;
            // setting another one afterwards replaces that entry instead of adding a second.
            set
            {
                if (value != null)
                {
                    if (value.NodeSubType != (int)StructureEnums.NodeSubTypes.PictureGroup)
                        throw new ArgumentException("File must have NodeSubType PictureGroup");
                }

                bool setVal = false;
                for (int i = m_ContentList.Count - 1; i >= 0; i--)
                {
                    NumberedObject no = m_ContentList[i];
                    if (no.Content is File)
                        if (((File)no.Content) != null)
                            if (((File)no.Content).NodeSubType == (int)StructureEnums.NodeSubTypes.PictureGroup)
                                if (no.SortNo == 1)
                                {
                                    if (value != null)
                                    {
                                        no.Content = value;
                                        setVal = true;
                                        break;
                                    }
                                    else
                                    {
                                        m_ContentList.Remove(no);
                                        break;
                                    }
                                }
                }
                //Neues Bild hinzufügen falls es noch nicht vorhanden ist.
                if (!setVal)
                    if (value != null)
                    {
                        NumberedObject no_new = new NumberedObject();
                        no_new.SortNo = 1;
                        no_new.Content = value;
                        m_ContentList.Add(no_new);
                    }
            }
        }
        /// <summary>
        /// The getter passes -1 so the value is found in any slot and an absent entry reads as
        /// empty; the setter writes through the text overload, which moves the entry to slot 0 and
        /// zeroes its numeric part.
        /// </summary>
        public string UpdateGUID
        {
            get
            {
                return GetDialDefinedInfoValueNO(InfoTypes.UpdateGUID, string.Empty, -1);
            }
            set
            {
                SetDialDefinedInfoValueNO(InfoTypes.UpdateGUID, value, 0);
            }
        }

        /// <summary>
        /// Language ID tried first by ToString before it falls back to language 0.
        /// </summary>
        public int DisplayLanguage
        {
            get
            {
                return m_DisplayLanguage;
            }
            set
            {
                m_DisplayLanguage = value;
            }
        }
        /// <summary>
        /// Uses this group's SortMode, not the other's, and throws NullReferenceException for a
        /// null other. In ByValue mode sort numbers 3 and 5 give -1, while equal numbers fall
        /// through to a culture-sensitive name comparison; each SortNo read rescans the list.
        /// </summary>
        public int CompareTo(Group other)
        {
            switch (SortMode)
            {
                case StructureEnums.SortMode.ByValue:
                    if (SortNo > other.SortNo)
                        return 1;
                    else if (SortNo < other.SortNo)
                        return -1;
                    else
                        return ToString().CompareTo(other.ToString());
                case StructureEnums.SortMode.Alphabetical:
                    return ToString().CompareTo(other.ToString());
                default:
                    throw new ArgumentException("SortMode");
            }
        }

        /// <summary>
        /// Takes the first LightingSchemeName entry with DialDefined 1 and returns its own text if
        /// its language matches, otherwise the translation for langID, otherwise empty. Example: an
        /// entry with LangID 0, text A and a translation 1 to B gives B for langID 1 and empty for
        /// langID 2.
        /// </summary>
        public string GetName(int langID)
        {
            LanguageDependentInformation ldi = null;

            foreach (NumberedObject no in m_ContentList)
            {
                if (no.Content is LanguageDependentInformation)
                    if (((LanguageDependentInformation)no.Content).InformationTypeID == (int)InfoTypes.LightingSchemeName)
                        if (((LanguageDependentInformation)no.Content).DialDefined == 1)
                        {
                            ldi = (LanguageDependentInformation)no.Content;
                            break;
                        }
            }

            if (ldi == null)
                return string.Empty;

            string ret;
            ret = string.Empty;
            if (ldi.LangID == langID)
                ret = ldi.Content;
            else if (ldi.Translations.ContainsKey(langID))
                ret = ldi.Translations[langID];
			
            return ret;
        }
		
		/// <summary>
		/// Returns the stored name object itself after setting its Tag to an array of the group ID
		/// and node subtype, so the Tag change is visible through the list. Without a name entry it
		/// returns a new empty object rather than null.
		/// </summary>
		public LanguageDependentInformation GetNameLDI()
        {
            LanguageDependentInformation ret = new LanguageDependentInformation();
            foreach (NumberedObject no in m_ContentList)
            {
                if (no.Content is LanguageDependentInformation)
                    if (((LanguageDependentInformation)no.Content).InformationTypeID == (int)InfoTypes.LightingSchemeName)
                        if (((LanguageDependentInformation)no.Content).DialDefined == 1)
                        {
                            ret = (LanguageDependentInformation)no.Content;
                            //Tag: [0] = ID; [1] = NodeSubTyp
                            ret.Tag = new int[2] { ID, (int)NodeSubType };
                            break;
                        }
            }
            return ret;
        }

        /// <summary>
        /// Example: with DisplayLanguage 2 and no language-2 name, GetName(2) is empty so the
        /// language-0 name is returned; when the display language has a name, the list is scanned
        /// twice.
        /// </summary>
        public override string ToString()
        {
            if (GetName(DisplayLanguage) == string.Empty)
                return GetName(0);
            else
                return GetName(DisplayLanguage);
        }

        /// <summary>
        /// Finds the first plain Information entry, not a LanguageDependentInformation, of this
        /// type with DialDefined 1, writes the text, resets the numeric part to 0 and moves the
        /// entry to sortNumber. Otherwise it appends a new entry with DialDefined 1 in that slot,
        /// so repeated calls update one entry instead of adding more.
        /// </summary>
        protected void SetDialDefinedInfoValueNO(InfoTypes infoType, string content, int sortNumber)
        {
            bool setVal = false;
            foreach (NumberedObject no in m_ContentList)
            {
                if (no.Content is Information && !(no.Content is LanguageDependentInformation))
                    if (((Information)no.Content).InformationTypeID == (int)infoType)
                        if (((Information)no.Content).DialDefined == 1)
                        {
                            ((Information)no.Content).Content = content;
                            ((Information)no.Content).NumericContent = 0;
                            no.SortNo = sortNumber;
                            setVal = true;
                            break;
                        }
            }
            //Neues Information hinzufügen falls es noch nicht vorhanden ist.
            if (!setVal)
            {
                Information updateGUID = new Information();
                updateGUID.DialDefined = 1;
                updateGUID.InformationTypeID = (int)infoType;
                updateGUID.NumericContent = 0.0;
                updateGUID.Content = content;

                NumberedObject no_new = new NumberedObject();
                no_new.SortNo = sortNumber;
                no_new.Content = updateGUID;
                m_ContentList.Add(no_new);
            }
        }

        /// <summary>
        /// Numeric counterpart: stores the number and clears the text to empty, so an entry carries
        /// either text or a number from the last write.
        /// </summary>
        protected void SetDialDefinedInfoValueNO(InfoTypes infoType, double numericContent, int sortNumber)
        {
            bool setVal = false;
            foreach (NumberedObject no in m_ContentList)
            {
                if (no.Content is Information && !(no.Content is LanguageDependentInformation))
                    if (((Information)no.Content).InformationTypeID == (int)infoType)
                        if (((Information)no.Content).DialDefined == 1)
                        {
                            ((Information)no.Content).Content = string.Empty;
                            ((Information)no.Content).NumericContent = numericContent;
                            no.SortNo = sortNumber;
                            setVal = true;
                            break;
                        }
            }
            //Neues Information hinzufügen falls es noch nicht vorhanden ist.
            if (!setVal)
            {
                Information updateGUID = new Information();
                updateGUID.DialDefined = 1;
                updateGUID.InformationTypeID = (int)infoType;
                updateGUID.NumericContent = numericContent;
                updateGUID.Content = string.Empty;

                NumberedObject no_new = new NumberedObject();
                no_new.SortNo = sortNumber;
                no_new.Content = updateGUID;
                m_ContentList.Add(no_new);
            }
        }

        /// <summary>
        /// A sortNumber of -1 accepts any slot; otherwise a matching entry in another slot is
        /// skipped and the search continues, returning defaultValue when nothing fits.
        /// </summary>
        protected string GetDialDefinedInfoValueNO(InfoTypes infoType, string defaultValue, int sortNumber)
        {
            foreach (NumberedObject no in m_ContentList)
            {
                if (no.Content is Information && !(no.Content is LanguageDependentInformation))
                    if (((Information)no.Content).InformationTypeID == (int)infoType)
                        if (((Information)no.Content).DialDefined == 1)
                        {
                            if (no.SortNo == sortNumber || sortNumber == -1)
                                return ((Information)no.Content).Content;
                        }
            }
            return defaultValue;
        }

        /// <summary>
        /// Numeric counterpart with the same slot rule; it returns NumericContent even for an entry
        /// last written as text, which the text setter leaves at 0.
        /// </summary>
        protected double GetDialDefinedInfoValueNO(InfoTypes infoType, double defaultValue, int sortNumber)
        {
            foreach (NumberedObject no in m_ContentList)
            {
                if (no.Content is Information && !(no.Content is LanguageDependentInformation))
                    if (((Information)no.Content).InformationTypeID == (int)infoType)
                        if (((Information)no.Content).DialDefined == 1)
                        {
                            if (no.SortNo == sortNumber || sortNumber == -1)
                                return ((Information)no.Content).NumericContent;
                        }
            }
            return defaultValue;
        }
    }
}
