/*
 * Finds each value of an application by scanning ContentList in order and taking the first
 * matching item, so if two entries of a type exist, the one earlier in the list wins. Texts and
 * infos count only when dial-defined. The picture is the first File whose sub type marks it as the
 * application file. Setting UpdateGUID changes the found info in place, or appends a new one when
 * there is none.
 */
using System;
using System.Collections.Generic;
using StructureEnums;

namespace Structure.LUMsearchManufFeatures.Container
{
    /// <summary>
    /// A LUMsearch application node of the application pool. Its texts, infos and files are kept
    /// in ContentList with their sort numbers, as the repository stores them; the name is the
    /// dial-defined text of the application type, the picture the application file.
    /// </summary>
    [Serializable]
    public class LUMsearchApplication : BasicObject
    {
        private List<NumberedObject> m_ContentList = new List<NumberedObject>();

        public LUMsearchApplication()
        {
            NodeType = (int)NodeTypes.LUMSEARCHAPPLICATION;
            NodeSubType = (int)NodeSubTypes.LUMSEARCHAPPLICATION;
        }

        public List<NumberedObject> ContentList
        {
            get { return m_ContentList; }
            set { m_ContentList = value; }
        }

        public string NameString
        {
            get
            {
                // The name is looked up with the application file type id used as the information
                // type id; with no such text the result is an empty string.
                LanguageDependentInformation ldi = GetContentLDI((int)FileTypes.LUMSEARCHAPPLICATION);
                return ldi == null ? string.Empty : ldi.Content;
            }
        }

        public LanguageDependentInformation Description
        {
            get { return GetContentLDI((int)LanguageDependentInfoTypes.Description); }
        }

        public File Picture
        {
            get
            {
                // File items of any other sub type are passed over; null when none matches.
                foreach (NumberedObject no in m_ContentList)
                {
                    File file = no.Content as File;
                    if (file != null && file.NodeSubType == (int)NodeSubTypes.LUMSEARCHAPPLICATIONFILE)
                    {
                        return file;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Empty while the application has no dial-defined update GUID info.
        /// </summary>
        public string UpdateGUID
        {
            get
            {
                Information info = GetContentInfo((int)InfoTypes.UpdateGUID);
                return info == null ? string.Empty : info.Content;
            }
            set
            {
                Information info = GetContentInfo((int)InfoTypes.UpdateGUID);
                // Example: on an empty ContentList, setting "abc" appends one item with SortNo 0
                // holding a dial-defined info with ID -1 and content "abc", which the getter then
                // finds.
                if (info == null)
                {
                    info = new Information { ID = -1, DialDefined = 1, InformationTypeID = (int)InfoTypes.UpdateGUID };
                    m_ContentList.Add(new NumberedObject { SortNo = 0, Content = info });
                }
                // An entry that already exists is changed in place, so it keeps its ID.
                info.Content = value;
            }
        }

        /// <summary>
        /// The stored name entry; a new empty entry when there is none.
        /// </summary>
        public LanguageDependentInformation GetNameLDI()
        {
            // Unlike a found entry, the fallback entry is not added to ContentList, so changes to
            // it stay outside the application.
            return GetContentLDI((int)FileTypes.LUMSEARCHAPPLICATION) ?? new LanguageDependentInformation();
        }

        private LanguageDependentInformation GetContentLDI(int typeID)
        {
            foreach (NumberedObject no in m_ContentList)
            {
                LanguageDependentInformation ldi = no.Content as LanguageDependentInformation;
                // Entries whose DialDefined is not 1 are skipped even when their type id matches.
                if (ldi != null && ldi.InformationTypeID == typeID && ldi.DialDefined == 1)
                {
                    return ldi;
                }
            }
            return null;
        }

        private Information GetContentInfo(int typeID)
        {
            foreach (NumberedObject no in m_ContentList)
            {
                Information info = no.Content as Information;
                // Language-dependent entries are excluded, so a text with the same type id is
                // never returned as a plain info.
                if (info != null && !(info is LanguageDependentInformation) && info.InformationTypeID == typeID && info.DialDefined == 1)
                {
                    return info;
                }
            }
            return null;
        }
    }
}
