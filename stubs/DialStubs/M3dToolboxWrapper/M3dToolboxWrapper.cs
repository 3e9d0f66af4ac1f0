// Stand-in for the host program's managed model wrapper (M3dToolboxWrapper): descriptions of an
// M4D/M3D model's data items and LEOs. The model formats are not rebuilt: loading throws
// NotSupportedException, and the exporter keeps the photometry's own dimensions.
using System;
using System.Collections.Generic;
using GeometricUtilities;

namespace M3dToolboxWrapper
{
    public class M4dDescr
    {
        public List<DataItemDescr> DataItems { get; private set; }

        public void LoadFile(byte[] content)
        {
            throw new NotSupportedException("The host program's model library, which reads M4D models, is not available here.");
        }
    }

    public class M3dDescr
    {
        public Vector3D Size { get; private set; }

        public List<LeoDescr> Leos { get; private set; }

        public void LoadM3d(byte[] content)
        {
            throw new NotSupportedException("The host program's model library, which reads M3D models, is not available here.");
        }
    }

    /// <summary>
    /// Size in metres, rotation in degrees about X, Y and Z.
    /// </summary>
    public class DataItemDescr
    {
        public Vector3D Size { get; set; }

        public Vector3D Rotation { get; set; }

        public List<LeoDescr> Leos { get; set; }
    }

    public class LeoDescr
    {
        public Vector3D Size { get; set; }

        public Vector3D Rotation { get; set; }
    }
}
