/*
 * Plain serializable record that pairs a numeric ID with a node type and subtype. It stores the
 * enum values themselves rather than int casts, and every field can be changed after construction.
 */
using System;
using StructureEnums;

namespace Structure
{
    [Serializable]
    public class Node
    {
        #region Fields

        private int m_Id;
        private NodeSubTypes m_SubType;
        private NodeTypes m_Type;

        #endregion

        #region Constructor
        public Node(int id, NodeTypes type, NodeSubTypes subType)
        {
            m_Id = id;
            m_Type = type;
            m_SubType = subType;
        }
        #endregion

        #region Properties
        public int Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        public NodeTypes Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public NodeSubTypes SubType
        {
            get { return m_SubType; }
            set { m_SubType = value; }
        }
        #endregion
    }
}
