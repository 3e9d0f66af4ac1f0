// Stand-in for the host program's model library (Dial.Dialux.M3DToolBox, COM): the base interfaces
// of the model descriptions and the M3D/M4D readers. The host's model formats are not rebuilt:
// loading a model throws NotSupportedException, and the callers go on with the catalogue's own
// geometry, as they do for any model that can't be read.
using System;

namespace Dial.Dialux.M3DToolBox
{
    public interface IM3DDescr2
    {
    }

    public interface IDataItemDescr2
    {
    }

    public class M3DDescr : IM3DDescr2
    {
        public object Previews
        {
            get { throw new InvalidOperationException("No M3D model has been loaded."); }
        }

        public void LoadSafeArray(ref object data)
        {
            throw ModelReader.NotAvailable("M3D");
        }
    }

    public class M4DDescr
    {
        public object DataItemDescrs
        {
            get { throw new InvalidOperationException("No M4D model has been loaded."); }
        }

        public void LoadSafeArray(ref object data)
        {
            throw ModelReader.NotAvailable("M4D");
        }
    }

    internal static class ModelReader
    {
        internal static NotSupportedException NotAvailable(string format)
        {
            return new NotSupportedException("The host program's model library, which reads " + format + " models, is not available here.");
        }
    }
}
