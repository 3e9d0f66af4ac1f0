/*
 * Holds the label and message strings a data sheet writer needs, as plain settable properties that
 * stay null until the caller sets them. The first group covers the dimension label, an error
 * message, notices and equipment headlines; the second holds the lamp data sheet labels, with one
 * text per ballast kind and one per lamp shape.
 */
namespace PdfStandardDocument
{
    /// <summary>
    /// The texts of the data sheets in the language of the PDF; the caller fills them from its
    /// resources.
    /// </summary>
    public class Translation
    {
        public string Dimension { get; set; }
        public string ErrorPdfIsOpen { get; set; }
        public string NoticeCreatedByDial { get; set; }
        public string NoticeDescription { get; set; }
        public string NoticeDesignSpecification { get; set; }
        public string NoticeEquipment { get; set; }
        public string NoticeLdcPart { get; set; }
        public string PdfEquipmentSingleHeadline { get; set; }
        public string PdfEquipmentMultiHeadline { get; set; }

        // Lamp data sheet
        public string BallastNone { get; set; }
        /// <summary>
        /// Four ballast labels: none, electronic, magnetic, and one for a lamp that takes either
        /// kind.
        /// </summary>
        public string BallastElectronic { get; set; }
        public string BallastMagnetic { get; set; }
        public string BallastElectronicOrMagnetic { get; set; }
        public string PdfTextColorRenderingIndex { get; set; }
        public string PdfTextColorTemperature { get; set; }
        public string PdfTextEfficacy { get; set; }
        public string PdfTextFlux { get; set; }
        public string PdfTextIntegratedBallast { get; set; }
        public string PdfTextLampColor { get; set; }
        public string PdfTextLampType { get; set; }
        public string PdfTextPower { get; set; }
        public string PdfTextSocket { get; set; }
        public string PdfTextVoltage { get; set; }
        public string PdfTextRequiredBallast { get; set; }
        public string PdfTextHalfSpreadDivergence { get; set; }
        /// <summary>
        /// Two dimension labels, matching the two shapes in LampShape: length, width and height, or
        /// diameter and height.
        /// </summary>
        public string PdfTextDimensionsLWH { get; set; }
        public string PdfTextDimensionsDH { get; set; }
    }
}
