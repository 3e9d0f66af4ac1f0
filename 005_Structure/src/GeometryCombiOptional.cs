/*
 * A node of type OptionalGeometryCombi that holds a list of GeometryCombi entries. The list starts
 * empty, is exposed by reference, and can be replaced with any list, including null.
 */
using System;
using System.Collections.Generic;

namespace Structure
{
    [Serializable]
    public class GeometryCombiOptional : BasicFilesObject
    {
        private List<GeometryCombi> m_OptionalGeometryCombis = new List<GeometryCombi>();

        public GeometryCombiOptional()
        {
            NodeType = (int)StructureEnums.NodeTypes.OptionalGeometryCombi;
        }

        public List<GeometryCombi> GeometryCombis
        {
            get
            {
                return m_OptionalGeometryCombis;
            }
            set
            {
                // Assigns the list reference as given, without copying it.
                m_OptionalGeometryCombis = value;
            }
        }
         
    }
}
