using System.Collections.Generic;
using Structure;

namespace PdfStandardDocument
{
    /// <summary>
    /// Writes a PDF data sheet for articles.
    /// </summary>
    public interface IPdfCreator
    {
        Translation Translation { get; set; }

        /// <summary>
        /// Font used in PDF; empty chooses the font by the language.
        /// </summary>
        string Font { get; set; }

        void CreatePdf(List<Article> articles, int lcid, DBA dba, string fileName, ManuInfoFallback manuInfoFallback);
    }
}
