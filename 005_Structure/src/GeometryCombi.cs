/*
 * Holds the parts of a combination node in four typed lists, plus one modification for each of the
 * X, Y and Z axes, and otherwise only stores what it is given. The constructor marks the node as a
 * geometry combination.
 */
using System;
using System.Collections.Generic;

namespace Structure
{
    /// <summary>
    /// A combination node: geometries, nested combinations and their optional variants, with
    /// modifications along X, Y and Z. Every list starts empty.
    /// </summary>
    [Serializable]
    public class GeometryCombi : BasicFilesObject
    {
        /// <summary>
        /// The lists are created with the object, so a new combi reads as empty rather than null
        /// until a setter replaces a list.
        /// </summary>
        private List<Geometry> m_Geometries = new List<Geometry>();
        private List<GeometryCombi> m_GeometryCombis = new List<GeometryCombi>();
        private List<GeometryOptional> m_GeometryOptionals = new List<GeometryOptional>();
        private List<GeometryCombiOptional> m_GeometryCombiOptionals = new List<GeometryCombiOptional>();

        public GeometryCombi()
        {
            NodeType = (int)StructureEnums.NodeTypes.GeometryCombi;
        }

        public List<Geometry> Geometries
        {
            get { return m_Geometries; }
            // Stores the given list itself, so the caller and this combi share one list, and a
            // null passed here is kept as null.
            set { m_Geometries = value; }
        }

        public List<GeometryCombi> GeometryCombis
        {
            get { return m_GeometryCombis; }
            set { m_GeometryCombis = value; }
        }

        public List<GeometryOptional> GeometryOptionals
        {
            get { return m_GeometryOptionals; }
            set { m_GeometryOptionals = value; }
        }

        public List<GeometryCombiOptional> GeometryCombiOptionals
        {
            get { return m_GeometryCombiOptionals; }
            set { m_GeometryCombiOptionals = value; }
        }

        public GeometryModification ModX { get; set; }

        public GeometryModification ModY { get; set; }

        public GeometryModification ModZ { get; set; }
    }
}
