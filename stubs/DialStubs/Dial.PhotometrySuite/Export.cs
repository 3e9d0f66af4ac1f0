// Stands for the writing side of the maker's photometry library Dial.PhotometrySuite.Export: writes
// parsed (and changed) photometry back as EULUMDAT or IES text in the format it was read in.
using System;
using System.Text;
using Dial.PhotometrySuite.Core;

namespace Dial.PhotometrySuite.Export.Base
{
    public abstract class Export
    {
        internal abstract bool WritesIes { get; }

        public byte[] ExportAsByteArray(IPhotometryData data, Encoding encoding)
        {
            var distribution = ((PhotometryData)data).Distribution;
            if (distribution.IsIes != WritesIes)
            {
                throw new NotSupportedException("This stand-in writes photometry only in the format it was read in.");
            }
            return encoding.GetBytes(distribution.ToText());
        }
    }
}

namespace Dial.PhotometrySuite.Export.Eulumdat
{
    public class LdtExport : Base.Export
    {
        internal override bool WritesIes
        {
            get { return false; }
        }
    }
}

namespace Dial.PhotometrySuite.Export.IESNA
{
    public enum ReferenceSystem
    {
        Abc,
        A
    }

    /// <summary>The intensities are written in the photometric type (A, B or C) of the file that was read.</summary>
    public class IesExport : Base.Export
    {
        public IesExport(ReferenceSystem referenceSystem)
        {
            ReferenceSystem = referenceSystem;
        }

        public ReferenceSystem ReferenceSystem { get; private set; }

        internal override bool WritesIes
        {
            get { return true; }
        }
    }
}
