/*
 * Extends Geometry with a module node that owns two separately held lists, channels and nested
 * geometries. It also has a total load value and a name, both stored through the inherited
 * dial-defined info helpers.
 */
using StructureEnums;
using System;
using System.Collections.Generic;

namespace Structure
{
    /// <summary>
    /// Modules
    /// </summary>
    [Serializable]
    public class Module : Geometry
    {
        #region Fields

        /// <summary>
        /// Both lists start empty so items can be added at once; the property setters replace the
        /// list and accept null.
        /// </summary>
        private List<Channel> m_Channels = new List<Channel>();
        private List<Geometry> m_Geometries = new List<Geometry>();

        #endregion

        #region Constructor
        public Module()
            : base()
        {
            NodeType = (int)NodeTypes.Module;
        }
        #endregion

        #region Properties

        public List<Geometry> Geometries
        {
            get { return m_Geometries; }
            set { m_Geometries = value; }
        }

        public List<Channel> Channels
        {
            get { return m_Channels; }
            set { m_Channels = value; }
        }

        /// <summary>
        /// Total load of all lamps in Watt
        /// </summary>
        public double TotalLoad
        {
            // Passes 0 as the default value for the TotalLoad lookup.
            get { return GetDialDefinedInfoValue(InfoTypes.TotalLoad, 0d); }
            set { SetDialDefinedInfoValue(InfoTypes.TotalLoad, value); }
        }

        public LanguageDependentInformation Name
        {
            get { return GetDialDefinedLDI(LanguageDependentInfoTypes.Name); }
            set
            {
                // Accepts only a non-null LDI of the Name type that is flagged as dial-defined.
                // Anything else throws ArgumentException, so assigning null cannot clear the name.
                if (value != null && value.InformationTypeID == (int)LanguageDependentInfoTypes.Name && value.DialDefined == (int)DialDefinedInformationTypes.DialDefined)
                    SetDialDefinedLDI(value);
                else
                    throw new ArgumentException("The LDI is null, has the wrong information type or is not dialdefined!");
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// gets the name
        /// </summary>
        /// <param name="langID"></param>
        /// <returns></returns>
        public string GetName(int langID)
        {
            // Reads the same Name LDI as the Name property, but returns only the text for one
            // language.
            return GetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langID);
        }

        public void SetName(int langID, string name)
        {
            SetDialDefinedLDIString(LanguageDependentInfoTypes.Name, langID, name);
        }
        #endregion
    }
}
