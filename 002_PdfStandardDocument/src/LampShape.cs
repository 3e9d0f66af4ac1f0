namespace PdfStandardDocument
{
    /// <summary>
    /// The shape of a lamp (LampData.Shape): length, width and height, or diameter and height.
    /// </summary>
    public enum LampShape
    {
        LampShapeLWH = 0,
        LampShapeDH = 1
    }
}
