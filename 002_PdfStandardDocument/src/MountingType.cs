namespace PdfStandardDocument
{
    /// <summary>
    /// The host program's mounting type numbers (a mounting's DialuxMountingType) the data sheet
    /// looks at. The modes are powers of two; 4 and 64 are wall, 16 suspended mountings.
    /// </summary>
    public static class MountingType
    {
        public const int Upward = 128;
    }
}
