/*
 * A node of type OptionalGeometry that holds a list of Geometry entries. The list starts empty and
 * is exposed and replaced by reference.
 */
using System;
using System.Collections.Generic;

namespace Structure
{
    [Serializable]
    public class GeometryOptional : BasicFilesObject
    {
        private List<Geometry> m_OptionalGeometries = new List<Geometry>();

        public GeometryOptional()
        {
            NodeType = (int)StructureEnums.NodeTypes.OptionalGeometry;
        }

        public List<Geometry> Geometries
        {
            get
            {
                return m_OptionalGeometries;
            }
            set
            {
                m_OptionalGeometries = value;
            }
        }
    }
}
