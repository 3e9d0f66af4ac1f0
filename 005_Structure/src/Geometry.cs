/*
 * Geometry is a node that keeps its shape, size, colour and flags in a GeometryData that is
 * created lazily. Until the first write, the getters read a shared static default GeometryData,
 * and any setter creates the instance's own object. The node also holds one modification per axis,
 * a spectrum reference, an M3D file in the inherited Files list, part name and rotation order as
 * dial-defined info values, and a parent link that is allowed only between two LuminaireCase
 * nodes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Dial.Data;

// ReSharper disable once CheckNamespace
namespace Structure
{
    [Serializable]
    public class Geometry : BasicFilesObject
    {
        /// <summary>
        /// One modification object per axis, stored by reference. The properties add no copying and
        /// no checks.
        /// </summary>
        private GeometryModification m_ModX;
        private GeometryModification m_ModY;
        private GeometryModification m_ModZ;
        private Spectrum m_SpectrumRef;
        private GeometryData m_GeoData;
        /// <summary>
        /// Assigned only through the Parent setter, which enforces the LuminaireCase rule.
        /// </summary>
        private Geometry m_Parent;

        /// <summary>
        /// Every setter backed by m_GeoData calls this first, so the per-instance data exists
        /// before it is written to.
        /// </summary>
        private void TestAndCreateGeoData()
        {
            if (m_GeoData == null)
                m_GeoData = new GeometryData();
        }

        public File M3D
        {
            get
            {
                // Returns the first non-null file tagged M3D, or null when there is none.
                foreach (var file in Files)
                {
                    if (file != null && file.NodeSubType == (int)StructureEnums.FileSubTypes.M3D)
                    {
                        return file;
                    }
                }
                return null;
            }
            set
            {
                SetM3DFile(value);
            }
        }

        /// <summary>
        /// When an M3D slot exists, a non-null value is retagged M3D and replaces it, and null
        /// removes the slot. With no slot, a non-null value is retagged and appended, and null does
        /// nothing.
        /// </summary>
        private void SetM3DFile(File m3DFile)
        {
            var added = false;
            for (var I = 0; I < Files.Count; I++)
            {
                if (Files[I] != null && Files[I].NodeSubType == (int)StructureEnums.FileSubTypes.M3D)
                {
                    if (m3DFile != null)
                    {
                        m3DFile.NodeSubType = (int)StructureEnums.FileSubTypes.M3D;
                        Files[I] = m3DFile;
                        added = true;
                        break;
                    }
                    // The loop breaks right after RemoveAt, so the index shift does not matter.
                    Files.RemoveAt(I);
                    break;
                }
            }
            if (!added && m3DFile != null)
            {
                m3DFile.NodeSubType = (int)StructureEnums.FileSubTypes.M3D;
                Files.Add(m3DFile);
            }
        }

        public GeometryData GeoData
        {
            get
            {
                // Stays null until a setter or this property assigns it. The scalar getters cover
                // that case by reading the shared default instead.
                return m_GeoData;
            }
            set
            {
                // Replaces the whole data object. Setting it to null sends the getters back to the
                // shared default values.
                m_GeoData = value;
            }
        }

        public int GeoDataID
        {
            get
            {
                if (m_GeoData != null)
                {
                    return m_GeoData.ID;
                }

                // m_InitialGeoData is a single static instance that this class only reads. Its
                // values are whatever a new GeometryData starts with.
                return m_InitialGeoData.ID;
            }
            set
            {
                TestAndCreateGeoData();
                m_GeoData.ID = value;
            }
        }

        public int GeometryTypeID
        {
            get
            {
                if (m_GeoData != null)
                {
                    return m_GeoData.GeometryTypeID;
                }

                return m_InitialGeoData.GeometryTypeID;
            }
            set
            {
                TestAndCreateGeoData();
                m_GeoData.GeometryTypeID = value;
            }
        }

        public int Shape2D
        {
            get
            {
                if (m_GeoData != null)
                {
                    return m_GeoData.Shape2D;
                }

                return m_InitialGeoData.Shape2D;
            }
            set
            {
                TestAndCreateGeoData();
                m_GeoData.Shape2D = value;
            }
        }

        public int Shape3D
        {
            get
            {
                if (m_GeoData != null)
                {
                    return m_GeoData.Shape3D;
                }

                return m_InitialGeoData.Shape3D;
            }
            set
            {
                TestAndCreateGeoData();
                m_GeoData.Shape3D = value;
            }
        }

        public double SizeX
        {
            get
            {
                if (m_GeoData != null)
                {
                    return m_GeoData.SizeX;
                }

                return m_InitialGeoData.SizeX;
            }
            set
            {
                // Negative sizes are silently ignored and the previous value stays. If no data
                // existed yet, none is created. Zero is accepted. The same rule applies to SizeY
                // and SizeZ.
                if (value >= 0)
                {
                    TestAndCreateGeoData();
                    m_GeoData.SizeX = value;
                }
            }
        }

        public double SizeY
        {
            get
            {
                if (m_GeoData != null)
                {
                    return m_GeoData.SizeY;
                }

                return m_InitialGeoData.SizeY;
            }
            set
            {
                if (value >= 0)
                {
                    TestAndCreateGeoData();
                    m_GeoData.SizeY = value;
                }
            }
        }

        public double SizeZ
        {
            get
            {
                if (m_GeoData != null)
                {
                    return m_GeoData.SizeZ;
                }

                return m_InitialGeoData.SizeZ;
            }
            set
            {
                if (value >= 0)
                {
                    TestAndCreateGeoData();
                    m_GeoData.SizeZ = value;
                }
            }
        }

        public GeometryModification ModX
        {
            get
            {
                return m_ModX;
            }
            set
            {
                m_ModX = value;
            }
        }

        public GeometryModification ModY
        {
            get
            {
                return m_ModY;
            }
            set
            {
                m_ModY = value;
            }
        }

        public GeometryModification ModZ
        {
            get
            {
                return m_ModZ;
            }
            set
            {
                m_ModZ = value;
            }
        }

        public int Color
        {
            get
            {
                if (m_GeoData != null)
                {
                    return m_GeoData.Color;
                }

                return m_InitialGeoData.Color;
            }
            set
            {
                TestAndCreateGeoData();
                m_GeoData.Color = value;
            }
        }

        public Spectrum SpectrumRef
        {
            get
            {
                return m_SpectrumRef;
            }
            set
            {
                m_SpectrumRef = value;
            }
        }

        public string PartName
        {
            get { return GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_PARTNAME, string.Empty); }
            set { SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_PARTNAME, value); }
        }

        public int RotationOrder
        {
            // Defaults to 4 when no entry exists. The stored double is truncated to int.
            get { return (int)GetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_ROTATION_ORDER, 4d); }
            set { SetDialDefinedInfoValue(StructureEnums.InfoTypes.INFO_ROTATION_ORDER, value); }
        }

        public Geometry Parent
        {
            get
            {
                return m_Parent;
            }
            set
            {
                // Null is always accepted, which detaches the node. Otherwise both this node and
                // the new parent must have the LuminaireCase subtype. Any other pair throws and
                // keeps the old parent.
                if (value == null || (NodeSubType == (int)StructureEnums.GeometrySubTypes.LuminaireCase && value.NodeSubType == (int)StructureEnums.GeometrySubTypes.LuminaireCase))
                    m_Parent = value;
                else throw new InvalidOperationException("Both Geometry objects must have NodeSubType LuminaireCase!");
            }
        }

        // Has to be here because of init without geometry data
        private static readonly GeometryData m_InitialGeoData = new GeometryData();

        public bool IncludedInMeasurement
        {
            get
            {
                // Reads the instance data when it exists and the shared default otherwise, the
                // same pattern as the other scalar getters.
                return m_GeoData != null ? m_GeoData.IncludedInMeasurement : m_InitialGeoData.IncludedInMeasurement;
            }
            set
            {
                TestAndCreateGeoData();
                m_GeoData.IncludedInMeasurement = value;
            }
        }

        public bool Rotatable
        {
            get
            {
                return m_GeoData != null ? m_GeoData.Rotatable : m_InitialGeoData.Rotatable;
            }
            set
            {
                TestAndCreateGeoData();
                m_GeoData.Rotatable = value;
            }
        }

        public Geometry()
        {
            // Sets only the node type. The derived classes set their own subtype in their
            // constructors.
            NodeType = (int)StructureEnums.NodeTypes.Geometry;
        }

        public Geometry(int id)
        {
            NodeType = (int)StructureEnums.NodeTypes.Geometry;
            ID = id;
        }
    }
}
