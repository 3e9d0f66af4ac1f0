namespace PhotometryExport
{
    /// <summary>
    /// Photometry file formats: what a file is (TestPhotometry) and what an export writes.
    /// NONE on export keeps each file's own format.
    /// </summary>
    public enum PhotometryType
    {
        NONE,
        LDT,
        Eulumdat,
        IES,
        TM14,
        LTLI
    }
}
