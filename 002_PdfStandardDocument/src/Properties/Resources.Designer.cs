using System.IO;

namespace PdfStandardDocument.Properties
{
    /// <summary>
    /// The stylesheets embedded from src/Resources.
    /// </summary>
    internal class Resources
    {
        internal static string StandardDatasheetStyle
        {
            get { return Read("StandardDatasheetStyle.xsl"); }
        }

        internal static string StandardLampDatasheetStyle
        {
            get { return Read("StandardLampDatasheetStyle.xsl"); }
        }

        private static string Read(string name)
        {
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("PdfStandardDocument.Resources." + name))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
