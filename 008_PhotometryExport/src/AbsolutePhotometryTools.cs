/*
 * Reports whether raw luminaire file bytes describe absolute photometry by loading them into a
 * temporary Eulumdat2Impl and reading its flag.
 */
using Dial.Dialux.LuminaireData.LuminaireDataTools;

namespace PhotometryExport
{
    public class AbsolutePhotometryTools
    {
        public bool IsLDCFileAbsolute(byte[] fileConent)
        {
            try
            {
                var tmpLdt = new Eulumdat2Impl();
                LuminaireFileReader.LoadLuminaireStream(fileConent, tmpLdt);
                return tmpLdt.IsAbsolutePhotometry;
            }
            catch
            {
                // Any failure while loading the content yields false instead of an exception.
                return false;
            }
        }
    }
}
