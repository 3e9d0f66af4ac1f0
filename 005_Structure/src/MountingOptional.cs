using System;
using System.Collections.Generic;

namespace Structure
{
    /// <summary>
    /// Montage Optional.
    /// </summary>
    [Serializable]
    public class MountingOptional : BasicObject
    {
        List<Mounting> m_Mountings = new List<Mounting>();

        /// <summary>
        /// Montage Optional.
        /// </summary>
        public MountingOptional()
        {
            // 11 is the node type of optional mounting.
            NodeType = 11;
            NodeSubType = 0;
        }

        /// <summary>
        /// Eine Liste der optionalen Moutages.
        /// </summary>
        public List<Mounting> Mountings
        {
            get { return m_Mountings; }
            set { m_Mountings = value; }
        }  
 
    }
}
