namespace Dial.Catalogues.Updater.Xml
{
    /// <summary>
    /// Used to create an Update.xml from which the Updater can update databases and applications.
    /// </summary>
    public interface IUpdateXmlBuilder
    {
        /// <summary>
        /// Writes the complete update settings file to the given path.
        /// </summary>
        void Create(string path);
    }
}
