using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// A class to store a language dependent information
    /// Example: The user has in the steetlight project the language english and 
    /// defined fot a street light Name and description.
    /// Then the information will be stored in this class as Content[LangID == 0] and Translations[44] = Description
    /// <remarks>Implements the IComparable interface to sort elements defined in LanguageDependentInformationCollection</remarks>
    /// </summary>
    [Serializable]
    [DebuggerDisplay("TypeName={TypeName}, Content = {Content}")]
    public class LanguageDependentInformation : Information, IComparable<LanguageDependentInformation>
    {
        /// <summary>
        /// Persisted through the SaveTranslations property; when false, Translations is not saved
        /// to the database.
        /// </summary>
        private bool m_SaveTranslations;
        /// <summary>
        /// If this is true, the Translations will be saved to the database as well
        /// </summary>
        public bool SaveTranslations
        {
            get { return m_SaveTranslations; }
            set { m_SaveTranslations = value; }
        }

        private int m_LangID;
        /// <summary>
        /// Content available in the language with the given ID
        /// </summary>
        public int LangID
        {
            get { return m_LangID; }
            set { m_LangID = value; }
        }

        /// <summary>
        /// The setter can replace the dictionary; both GetContent overloads call ContainsKey on it,
        /// so it must not be null.
        /// </summary>
        private Dictionary<int, string> m_Translations = new Dictionary<int, string>();
        /// <summary>
        /// The keys are the languageIDs and the values the translation
        /// </summary>
        public Dictionary<int, string> Translations
        {
            get { return m_Translations; }
            set { m_Translations = value; }
        }

        private string m_TypeName = string.Empty;
        /// <summary>
        /// Gets or sets the name of the type to which this object belongs
        /// </summary>   
        public string TypeName
        {
            get { return m_TypeName; }
            set { m_TypeName = value; }
        }

        /// <summary>
        /// Cosntructor
        /// </summary>
        public LanguageDependentInformation()
        {
            // New instances count as dial defined. The ToString of
            // LanguageDependentInformationInstance reports "UserDefined" only when DialDefined is
            // 0, so user-created entries must reset it.
            DialDefined = 1;
        }

        /// <summary>
        /// For sortiing webLinks
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(LanguageDependentInformation other)
        {
            // An entry with null or empty Content compares equal to every other entry, so where
            // such entries end up after a sort is not determined. Non-empty contents use the
            // culture-sensitive string.CompareTo. other must not be null.
            if (!string.IsNullOrEmpty(this.Content) && !string.IsNullOrEmpty(other.Content))
                return this.Content.CompareTo(other.Content);

            return 0;
        }

        /// <summary>
        /// This function returns the content in the wished language.
        /// If the stored content is not in that language an empty string is returned.
        /// </summary>
        /// <param name="langID"></param>
        /// <returns></returns>
        public string GetContent(int langID)
        {
            string returnstring = string.Empty;

            // A matching LangID returns Content even when it is empty. Translations is only looked
            // at for other languages, and a language with no translation gives string.Empty.
            if (this.LangID == langID)
                returnstring = this.Content;
            else
            {
                if (this.Translations.ContainsKey(langID))
                    returnstring = this.Translations[langID];
            }
            return returnstring;
        }

        /// <summary>
        /// This function returns the content in the wished language.
        /// If the stored content is not in that language and returnDefaultValue 
        /// is set to true the content in the default language is returned instead.
        /// </summary>
        /// <param name="langID"></param>
        /// <param name="returnDefaultValue"></param>
        /// <returns></returns>
        public string GetContent(int langID, bool returnDefaultValue)
        {
            if (returnDefaultValue)
            {
                //Return the content in the local language if no translation is available
                string returnString;
                // Translations is checked before LangID, so an entry keyed by the stored LangID
                // takes precedence over Content. Any language without a translation falls back to
                // Content, whatever language Content is in.
                if (this.Translations.ContainsKey(langID))
                    returnString = this.Translations[langID];                
                else
                    returnString = this.Content;

                return returnString;
            }
            else
                return this.GetContent(langID);
        } 
    }


    public class LanguageDependentInformationInstance : LanguageDependentInformation
    {
        public int NodeType { get; set; }

        public int NodeSubType { get; set; }

        /// <summary>
        /// Fills the content of an object of this class with the properties of any other Object.
        /// Copies only properties with the same name and data type.
        /// </summary>
        /// <param name="obj"></param>
        public void FillFromObject(object obj)
        {
            // Properties are matched by name and by the full name of their type. For each target
            // property only the first source property with that name is tried. obj must not be
            // null.
            Type thisType = this.GetType();
            Type objType = obj.GetType();

            PropertyInfo[] pisThis = thisType.GetProperties();
            PropertyInfo[] pisSource = objType.GetProperties();

            foreach (PropertyInfo piThis in pisThis)
            {
                foreach (PropertyInfo piObj in pisSource)
                {
                    if (piThis.Name == piObj.Name && piThis.PropertyType.FullName == piObj.PropertyType.FullName)
                    {
                        try
                        {
                            // Reference-type values such as the Translations dictionary are
                            // assigned by reference, so this object and obj then share them. A
                            // property without a setter throws here, and the catch skips it.
                            piThis.SetValue(this, piObj.GetValue(obj, null), null);
                        }
                        catch
                        {
                            //Do nothing here
                            //Errors can occour if the fields can not be set because they are null
                        }
                        break;
                    }
                }
            }
        }

        public override string ToString()
        {
            string type = string.Empty;
            // A DialDefined of 0 takes precedence over the information type. An InformationTypeID
            // outside LanguageDependentInfoTypes falls back to "DialDefined".
            if (this.DialDefined == 0)
                type = "UserDefined";
            else if (Enum.IsDefined(typeof(LanguageDependentInfoTypes), this.InformationTypeID))
                type = ((LanguageDependentInfoTypes)this.InformationTypeID).ToString();
            else
                type = "DialDefined";

            return string.Format("{0}: {1}", type, this.Content);
        }
    }
}
