/*
 * Abstract base for the nodes: it holds a database identity (ID, node type and subtype) and two
 * lists of attached entries, Information for numbers and strings and LanguageDependentInformation
 * for per-language text. Subclasses expose most of their data as properties that call the
 * protected helpers here. Those helpers work only on entries whose DialDefined is 1 and find them
 * by InformationTypeID, so the first such entry of a type acts as its value. The list helpers
 * treat every matching entry as a set member. Reflection helpers list direct child nodes and copy
 * same-named properties from another object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StructureEnums;

namespace Structure
{
    [Serializable]
    public abstract class BasicObject
    {
        #region data

        #region database relevant
        /// <summary>
        /// -1 marks an object without a database ID; the entries created below start with the same
        /// -1.
        /// </summary>
        protected int m_ID = -1;
        protected int m_NodeType;
        protected int m_NodeSubType;

        /// <summary>
        /// Entries keyed by InformationTypeID; the helpers below read and write only those with
        /// DialDefined == 1 and leave all others untouched.
        /// </summary>
        protected List<Information> m_Infos = new List<Information>();
        /// <summary>
        /// Each entry holds Content in its own LangID plus a Translations dictionary from other
        /// language IDs to text.
        /// </summary>
        protected List<LanguageDependentInformation> m_LangDepInfos = new List<LanguageDependentInformation>();
        #endregion

        #region dmsDefined
        /// <summary>
        /// Tag is protected, so the GetProperties calls in GetSubNodes and FillFromObject do not
        /// see it.
        /// </summary>
        private object m_Tag;
        private bool m_LinkOnly;
        #endregion

        #endregion

        #region properties

        public string Comment
        {
            // Reads string.Empty when no dial-defined Comment entry exists; setting creates the
            // entry on first use.
            get { return GetDialDefinedInfoValue(InfoTypes.Comment, string.Empty); }
            set { SetDialDefinedInfoValue(InfoTypes.Comment, value); }
        }

        public virtual int SortNo
        {
            // The value is stored as a double and cast back, so any fraction is truncated: a
            // stored 2.9 reads as 2, and a missing entry reads as 0.
            get { return (int)GetDialDefinedInfoValue(InfoTypes.SortNumber,0.0); }
            set { SetDialDefinedInfoValue(InfoTypes.SortNumber, (double)value); }
        }

        #region dmsDefined
        public bool LinkOnly
        {
            get { return m_LinkOnly; }
            set { m_LinkOnly = value; }
        }
        #endregion

        #region database relevant
        public int ID
        {
            get { return m_ID; } 
            set { m_ID = value; }
        }
        public int NodeType
        {
            get { return m_NodeType; }
            set { m_NodeType = value; }
        }
        public int NodeSubType
        {
            get { return m_NodeSubType; }
            set { m_NodeSubType = value; }
        }

        protected object Tag
        {
            get { return m_Tag; }
            set { m_Tag = value; }
        }

        public List<Information> Infos
        {
            get { return m_Infos; }
            set { m_Infos = value; }
        }
        public List<LanguageDependentInformation> LangDepInfos
        {
            get { return m_LangDepInfos; }
            set { m_LangDepInfos = value; }
        }
        #endregion

        #endregion

        #region methods

        #region dialDefined infos

        /// <summary>
        /// Writes text for one language. If the first dial-defined entry of ldiType has langID as
        /// its LangID, the text goes into Content; otherwise it goes into Translations[langID],
        /// added or overwritten. Example: an entry with LangID 1, called with langID 2 and "x",
        /// gets Translations[2] = "x" and keeps its Content. A new entry whose LangID is langID is
        /// appended only when no such entry exists.
        /// </summary>
        protected void SetDialDefinedLDIString(LanguageDependentInfoTypes ldiType, int langID, string value)
        {
            LanguageDependentInformation newLDI = new LanguageDependentInformation();
            int ldiID = -1;
            bool found = false;
            foreach (LanguageDependentInformation ldi in m_LangDepInfos)
            {
                if (ldi.InformationTypeID == (int)ldiType && ldi.DialDefined == 1)
                {
                    found = true;
                    ldiID = ldi.ID;
                    if (langID == ldi.LangID)
                    {
                        ldi.Content = value;
                    }
                    else
                    {
                        if (!ldi.Translations.ContainsKey(langID))
                        {
                            ldi.Translations.Add(langID, value);
                        }
                        else
                        {
                            ldi.Translations[langID] = value;
                        }
                    }
                    break;
                }
            }
            if (!found)
            {
                newLDI.Content = value;
                // ldiID is still -1 here, because it is only assigned when an entry is found.
                newLDI.ID = ldiID;
                newLDI.DialDefined = 1;
                newLDI.InformationTypeID = (int)ldiType;
                newLDI.LangID = langID;
                m_LangDepInfos.Add(newLDI);
            }
            
        }

        /// <summary>
        /// Replaces the first dial-defined entry with the same InformationTypeID by the given
        /// object, which is appended at the end of the list; the given object's own DialDefined is
        /// not checked. A null argument changes nothing.
        /// </summary>
        protected void SetDialDefinedLDI(LanguageDependentInformation ldi)
        {
            if (ldi == null)
            {
                return;
            }
            LanguageDependentInformation tmpLDI = null;
            foreach (LanguageDependentInformation ldiTemp in m_LangDepInfos)
            {
                if (ldiTemp.InformationTypeID == ldi.InformationTypeID && ldiTemp.DialDefined == 1)
                {
                    tmpLDI = ldiTemp;
                    break;
                }
            }
            if (tmpLDI != null)
            {
                m_LangDepInfos.Remove(tmpLDI);
            }

            m_LangDepInfos.Add(ldi);
        }

        /// <summary>
        /// Only the first dial-defined entry of ldiType is examined: its Content when LangID
        /// matches, otherwise Translations[langID]; in any other case it returns string.Empty
        /// without looking at later entries.
        /// </summary>
        protected string GetDialDefinedLDIString(LanguageDependentInfoTypes ldiType, int langID)
        {
            string value = string.Empty;
            foreach (LanguageDependentInformation ldi in m_LangDepInfos)
            {
                if (ldi.InformationTypeID == (int)ldiType && ldi.DialDefined == 1)
                {
                    if (ldi.LangID == langID)
                    {
                        value = ldi.Content;
                        break;
                    }
                    else if (ldi.Translations.ContainsKey(langID))
                    {
                        value = ldi.Translations[langID];
                        break;
                    }
                    break;
                }
            }
            return value;
        }

        protected LanguageDependentInformation GetDialDefinedLDI(LanguageDependentInfoTypes ldiType)
        {
            foreach (LanguageDependentInformation ldi in m_LangDepInfos)
            {
                if (ldi.InformationTypeID == (int)ldiType && ldi.DialDefined == 1)
                {
                    return ldi;
                }
            }
            return null;
        }

        /// <summary>
        /// Fallback lookup on the first matching entry, tried in this order: Content for langID,
        /// Translations[langID], Translations[defaultLangID], Content if LangID is defaultLangID
        /// and Content is not null, Translations[0], Content if LangID is 0, and otherwise
        /// string.Empty. Example: for an entry with LangID 1 and Translations {0: "a"}, asking for
        /// langID 3 with default 1 returns its Content; with default 2 it returns "a".
        /// </summary>
        protected string GetDialDefinedLDIString(LanguageDependentInfoTypes ldiType, int langID, int defaultLangID)
        {
            string value = string.Empty;
            foreach (LanguageDependentInformation ldi in m_LangDepInfos)
            {
                if (ldi.InformationTypeID == (int)ldiType && ldi.DialDefined == 1)
                {
                    if (ldi.LangID == langID)
                    {
                        value = ldi.Content;
                        break;
                    }

                    if (ldi.Translations.ContainsKey(langID))
                    {
                        value = ldi.Translations[langID];
                        break;
                    }

                    if (ldi.Translations.ContainsKey(defaultLangID))
                    {
                        value = ldi.Translations[defaultLangID];
                        break;
                    }
                    if (ldi.LangID == defaultLangID && ldi.Content != null)
                    {
                        value = ldi.Content;
                        break;
                    }

                    if (ldi.Translations.ContainsKey(0))
                    {
                        value = ldi.Translations[0];
                        break;
                    }

                    if (ldi.LangID == 0)
                    {
                        value = ldi.Content;
                        break;
                    }
                    break;
                }
            }
            return value;
        }

        /// <summary>
        /// Returns NumericContent of the first dial-defined entry of infoType, or defaultValue if
        /// there is none; the string overload below does the same with Content.
        /// </summary>
        protected double GetDialDefinedInfoValue(InfoTypes infoType, double defaultValue)
        {
            foreach (Information info in m_Infos)
            {
                if (info.InformationTypeID == (int)infoType && info.DialDefined == 1)
                {
                    return info.NumericContent;
                }
            }
            return defaultValue;
        }

        protected string GetDialDefinedInfoValue(InfoTypes infoType, string defaultValue)
        {
            foreach (Information info in m_Infos)
            {
                if (info.InformationTypeID == (int)infoType && info.DialDefined == 1)
                {
                    return info.Content;
                }
            }
            return defaultValue;            
        }

        /// <summary>
        /// Collects Content of every dial-defined entry of infoType in list order, or an empty list
        /// if none match; valueType only chooses between this overload and the double one.
        /// </summary>
        protected List<string> GetDialDefinedInfoValueList(InfoTypes infoType, string valueType)
        {
            List<string> retList = new List<string>();
            foreach (Information info in m_Infos)
            {
                if (info.InformationTypeID == (int)infoType && info.DialDefined == 1)
                {
                    retList.Add(info.Content);
                }
            }
            return retList;      

        }

        protected List<double> GetDialDefinedInfoValueList(InfoTypes infoType, double valueType)
        {
            List<double> retList = new List<double>();
            foreach (Information info in m_Infos)
            {
                if (info.InformationTypeID == (int)infoType && info.DialDefined == 1)
                {
                    retList.Add(info.NumericContent);
                }
            }
            return retList;      
        }

        /// <summary>
        /// Walks from the end so that RemoveAt does not shift entries not yet visited; a forward
        /// loop would skip the entry after each removed one. Returns the number removed, 0 when
        /// none matched.
        /// </summary>
        protected int ClearDialDefinedInfoList(InfoTypes infoType)
        {
            int removed = 0;
            for (int i = m_Infos.Count - 1; i>=0; i--)
            {
                if (m_Infos[i].InformationTypeID == (int)infoType && m_Infos[i].DialDefined == 1)
                {
                    m_Infos.RemoveAt(i);
                    removed++;
                }
            }
            return removed;
        }

        /// <summary>
        /// Removes every dial-defined entry of infoType whose Content equals value (ordinal string
        /// comparison) and returns the count.
        /// </summary>
        protected int DeleteDialDefinedInfoFromList(InfoTypes infoType, string value)
        {
            int removed = 0;
            for (int i = m_Infos.Count - 1; i >= 0; i--)
            {
                if (m_Infos[i].InformationTypeID == (int)infoType && m_Infos[i].DialDefined == 1)
                {
                    if (m_Infos[i].Content == value)
                    {
                        m_Infos.RemoveAt(i);
                        removed++;
                    }
                }
            }
            return removed;
        }

        /// <summary>
        /// Compares NumericContent with exact double equality, so a stored 0.1+0.2 does not match
        /// 0.3.
        /// </summary>
        protected int DeleteDialDefinedInfoFromList(InfoTypes infoType, double value)
        {
            int removed = 0;
            for (int i = m_Infos.Count - 1; i >= 0; i--)
            {
                if (m_Infos[i].InformationTypeID == (int)infoType && m_Infos[i].DialDefined == 1)
                {
                    if (m_Infos[i].NumericContent == value)
                    {
                        m_Infos.RemoveAt(i);
                        removed++;
                    }
                }
            }
            return removed;
        }

        /// <summary>
        /// Keeps the entries of infoType as a set: a new entry with ID -1 and empty Content is
        /// appended only if no dial-defined entry of that type already has this NumericContent, so
        /// a repeated call changes nothing.
        /// </summary>
        protected void AddDialDefinedInfoToList(InfoTypes infoType, double value)
        {
            int found = 0;
            for (int i = m_Infos.Count - 1; i >= 0; i--)
            {
                if (m_Infos[i].InformationTypeID == (int)infoType && m_Infos[i].DialDefined == 1)
                {
                    if (m_Infos[i].NumericContent == value)
                    {
                        found++;
                    }
                }
            }
            if (found == 0)
            {
                Information info = new Information();
                info.Content = string.Empty;
                info.NumericContent = value;
                info.ID = -1;
                info.DialDefined = 1;
                info.InformationTypeID = (int)infoType;
                m_Infos.Add(info);
            }
        }

        /// <summary>
        /// String variant of the same set insert, matched on Content.
        /// </summary>
        protected void AddDialDefinedInfoToList(InfoTypes infoType, string value)
        {
            int found = 0;
            for (int i = m_Infos.Count - 1; i >= 0; i--)
            {
                if (m_Infos[i].InformationTypeID == (int)infoType && m_Infos[i].DialDefined == 1)
                {
                    if (m_Infos[i].Content == value)
                    {
                        found++;
                    }
                }
            }
            if (found == 0)
            {    
                Information info = new Information();
                info.Content = string.Empty;
                info.Content = value;
                info.ID = -1;
                info.DialDefined = 1;
                info.InformationTypeID = (int)infoType;
                m_Infos.Add(info);
            }
        }

        /// <summary>
        /// Single-value write: overwrites Content of the first dial-defined entry of infoType, or
        /// appends a new entry with ID -1 when there is none. Any later entries of the same type
        /// keep their values and are never read by the single-value getters.
        /// </summary>
        protected void SetDialDefinedInfoValue(InfoTypes infoType, string value)
        {
            int id = -1;
            bool found = false;
            foreach (Information info in m_Infos)
            {
                if (info.InformationTypeID == (int)infoType && info.DialDefined == 1)
                {
                    found = true;
                    id = info.ID;
                    info.Content = value;
                    break;
                }
            }
            if (!found)
            {    
                Information info = new Information();
                info.Content = value;
                info.ID = id;
                info.DialDefined = 1;
                info.InformationTypeID = (int)infoType;
                m_Infos.Add(info);
            }
        }

        /// <summary>
        /// Numeric write; it also sets Content to string.Empty so the entry holds only the number.
        /// </summary>
        protected void SetDialDefinedInfoValue(InfoTypes infoType, double value)
        {
            int id = -1;
            bool found = false;
            foreach (Information info in m_Infos)
            {
                if (info.InformationTypeID == (int)infoType && info.DialDefined == 1)
                {
                    found = true;
                    id = info.ID;
                    info.Content = string.Empty;
                    info.NumericContent = value;
                    break;
                }
            }
            if (!found)
            {    
                Information info = new Information();
                info.Content = string.Empty;
                info.NumericContent = value;
                info.ID = id;
                info.DialDefined = 1;
                info.InformationTypeID = (int)infoType;
                m_Infos.Add(info);
            }
        }

        #endregion

        /// <summary>
        /// Sets the flag on every entry in LangDepInfos, not only the dial-defined ones.
        /// </summary>
        public void SetTranslationSavingMode(bool saveTranslations)
        {
            foreach (LanguageDependentInformation ldi in LangDepInfos)
            {
                ldi.SaveTranslations = saveTranslations;
            }
        }

        #region SubNodes

        /// <summary>
        /// Returns direct child nodes found by reflection over public properties. Elements of
        /// list-typed properties (anything implementing IList except byte[]) are collected, as are
        /// values of class-typed properties, and each is kept only if it is a BasicObject.
        /// Duplicates are dropped with ArrayList.Contains, which calls Equals, so two Country
        /// objects with the same CountryCode count once. The children are not searched in turn.
        /// </summary>
        public ArrayList GetSubNodes()
        {
            ArrayList al = new ArrayList();
            PropertyInfo[] pi = this.GetType().GetProperties();
            foreach (PropertyInfo prop in pi)
            {
                if (prop.PropertyType.GetInterface("System.Collections.IList") != null)
                {   // should be list
                    // Byte arrays implement IList too; skipping them avoids walking raw data byte
                    // by byte.
                    if (!typeof(Byte[]).IsAssignableFrom(prop.PropertyType))
                    {
                        IList sublist = (IList)prop.GetValue(this, null);
                        if (sublist != null && sublist.Count > 0)
                        {
                            foreach (object subnode in sublist)
                            {
                                if (subnode is BasicObject && !al.Contains(subnode)) // avoid circular relationships like ftg
                                    al.Add(subnode);
                            }
                        }
                    }
                }
                else
                {
                    object obj = null;
                    // Only class-typed properties are read; value-type and interface-typed
                    // properties are skipped.
                    if(prop.PropertyType.IsClass)
                    {
                        obj = prop.GetValue(this, null);
                    }
                    if (obj is BasicObject && !al.Contains(obj)) // avoid circular relationships like ftg
                        al.Add(obj);
                }
            }
            return al;
        }

        #endregion

        /// <summary>
        /// Copies into this object every writable public property of obj that has the same name and
        /// the same type full name. Values are assigned as they are, so lists and other reference
        /// values end up shared by both objects. An exception from one getter or setter is
        /// swallowed, and that property keeps its old value. A null obj throws
        /// NullReferenceException at obj.GetType().
        /// </summary>
        public void FillFromObject(object obj)
        {
            Type thatType = this.GetType();
            Type thisType = obj.GetType();
            PropertyInfo[] propsThat = thatType.GetProperties();
            PropertyInfo[] propsThis = thisType.GetProperties();
            foreach (PropertyInfo pThat in propsThat)
            {
                foreach (PropertyInfo pThis in propsThis)
                {
                    if (pThat.Name == pThis.Name && pThat.PropertyType.FullName == pThis.PropertyType.FullName)
                    {
                        try
                        {
                            if (pThat.CanWrite)
                                pThat.SetValue(this, pThis.GetValue(obj, null), null);
                        }
                        catch
                        {
                        }
                        // Stops at the first property that matches in name and type, so each
                        // target property is written at most once.
                        break;
                    }
                }
            }
        }


        #endregion
    }
}
