/*
 * Modifies the first node in an article or lamp tree whose ID equals ReferenceNodeId.
 * ModifyArticle and ModifyLamp test the root, then ModifySubNodes searches depth-first and passes
 * the match to ModifyObject, which merges files through ModifyFilesObject and replaces matching
 * infos. ReferenceNodeId and the two flags live in inherited info storage, not in fields. Lamp
 * data is only accepted while NodeSubType is 2.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Structure
{
    /// <summary>
    /// Zusatz Parameter.
    /// </summary>
    [Serializable()]
    public class Modification : BasicFilesObject, ICloneable
    {
        LampDataObj _lampData;

        /// <summary>
        /// Zusatz Parameter.
        /// </summary>
        public Modification()
        {
            // NodeSubType starts at 0, so it must be set to 2 before LampData can be assigned.
            NodeType = 30;
            NodeSubType = 0;
        }

        /// <summary>
        /// Id des Artikels oder Lampe die geändert werden kann.
        /// </summary>
        public int ReferenceNodeId
        {
            get
            {
                // Passes -1 as the default argument and casts the result to int.
                return (int)GetDialDefinedInfoValue(StructureEnums.InfoTypes.ReferenceNodeID, -1d);
            }
            set
            {
                SetDialDefinedInfoValue(StructureEnums.InfoTypes.ReferenceNodeID, value);
            }
        }

        /// <summary>
        /// Die Photometrie des Artikels oder der Lampe ist unvolständig.
        /// </summary>
        public bool PhotometryIncomplete
        {
            get
            {
                // The setter stores 1 or 0; any nonzero stored value reads as true.
                int _ret = (int)GetDialDefinedInfoValue(StructureEnums.InfoTypes.IncompIes, 0);
                return _ret != 0;
            }
            set
            {
                SetDialDefinedInfoValue(StructureEnums.InfoTypes.IncompIes, value ? 1 : 0);
            }
        }

         /// <summary>
        /// Das Filterspektrum wird angewendet.
        /// </summary>
        public bool ApplyFilterSpectrum
        {
            get
            {
                int _ret = (int)GetDialDefinedInfoValue(StructureEnums.InfoTypes.ApplyFilterSpectrum, 0);
                return _ret != 0;
            }
            set
            {
                SetDialDefinedInfoValue(StructureEnums.InfoTypes.ApplyFilterSpectrum, value ? 1 : 0);
            }
        }


        /// <summary>
        /// Lampen Data der Modification.
        /// </summary>
        public LampDataObj LampData
        {
            get
            {
                // The getter throws only when a value is stored and NodeSubType is not 2; with
                // nothing stored it returns null for any subtype.
                if (_lampData !=null && NodeSubType != 2)
                    throw new InvalidOperationException("Modification needs to be a lamp modification");

                return _lampData;
            }
            set
            {
                // The setter rejects every value, null included, unless NodeSubType is 2.
                if (NodeSubType != 2)
                    throw new InvalidOperationException("Modification needs to be a lamp modification");

                _lampData = value;
            }
        }

        /// <summary>
        /// Klont das Objekt.
        /// </summary>
        /// <returns>Das geklonte Objekt.</returns>
        public new object Clone()
        {
            object _temp;
            using (MemoryStream _mem = new MemoryStream())
            {
                BinaryFormatter _FormModify = new BinaryFormatter();

                // A serialize and deserialize round trip gives a deep copy of every serialized
                // field. Because Clone is declared with new, a call through a base-class reference
                // runs the base Clone instead.
                _FormModify.Serialize(_mem, this);
                _mem.Position = 0;
                _temp = _FormModify.Deserialize(_mem);
                _mem.Close();
            }

            return _temp;
        }

        /// <summary>
        /// Each own file replaces every file in obj with equal language, category, subtype and
        /// internal name, or is appended if none match. Example: own files A and B against obj
        /// holding only a match for A leaves obj with A and B.
        /// </summary>
        void ModifyFilesObject(BasicFilesObject obj)
        {
            for (int i = 0; i < m_Files.Count; i++)
            {
                bool _added = false;
                for (int j = 0; j < obj.Files.Count; j++)
                {
                    if (m_Files[i].LanguageID == obj.Files[j].LanguageID
                        && m_Files[i].FileCategory == obj.Files[j].FileCategory
                        && m_Files[i].NodeSubType == obj.Files[j].NodeSubType
                        && m_Files[i].InternalName == obj.Files[j].InternalName)
                    {
                        obj.Files[j] = m_Files[i];
                        _added = true;
                    }
                }

                if (!_added)
                {
                    obj.Files.Add(m_Files[i]);
                }
            }
        }

        /// <summary>
        /// Infos and language-dependent infos match on DialDefined plus InformationTypeID and are
        /// replaced in place; unlike files, entries with no counterpart in obj are not added.
        /// </summary>
        internal void ModifyObject(Structure.BasicObject obj)
        {
            if (obj is BasicFilesObject)
                ModifyFilesObject((BasicFilesObject)obj);

            for (int i = 0; i < m_Infos.Count; i++)
            {
                for (int j = 0; j < obj.Infos.Count; j++)
                {
                    if (m_Infos[i].DialDefined == obj.Infos[j].DialDefined && m_Infos[i].InformationTypeID == obj.Infos[j].InformationTypeID)
                    {
                        obj.Infos[j] = m_Infos[i];
                    }
                }
            }

            for (int i = 0; i < m_LangDepInfos.Count; i++)
            {
                for (int j = 0; j < obj.LangDepInfos.Count; j++)
                {
                    if (m_LangDepInfos[i].DialDefined == obj.LangDepInfos[j].DialDefined && m_LangDepInfos[i].InformationTypeID == obj.LangDepInfos[j].InformationTypeID)
                    {
                        obj.LangDepInfos[j] = m_LangDepInfos[i];
                    }
                }
            }
        }

        /// <summary>
        /// The first matching descendant is modified and true ends the whole search, so later nodes
        /// with the same ID stay unchanged.
        /// </summary>
        bool ModifySubNodes(BasicObject node)
        {
            foreach (BasicObject obj in node.GetSubNodes())
            {
                if (ReferenceNodeId == obj.ID)
                {
                    ModifyObject(obj);
                    return true;
                }
                else
                {
                    if (ModifySubNodes(obj))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Modifiziert einen Artikel auf Basis der Zusatzparameter Definition.
        /// </summary>
        /// <param name="article">Artikel der modifiziert werden soll.</param>
        public void ModifyArticle(Article article)
        {
            // Descendants are searched only if the root does not match, so at most one node is
            // modified.
            if (ReferenceNodeId == article.ID)
            {
                ModifyObject(article);
            }
            else
            {
                ModifySubNodes(article);
            }
        }

        /// <summary>
        /// Modifiziert eine Lampe auf Basis der Zusatzparameter Definition.
        /// </summary>
        /// <param name="lamp">Lampe die modifiziert werden soll.</param>
        public void ModifyLamp(LampGeometry lamp)
        {
            if (ReferenceNodeId == lamp.ID)
            {
                ModifyObject(lamp);
            }
            else
            {
                ModifySubNodes(lamp);
            }
        }
    }
}
