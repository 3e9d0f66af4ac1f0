namespace StandardCatalogue
{
    using System;
    using System.IO;

    /// <summary>
    /// Appends dated lines to the log file &lt;temp folder&gt;/&lt;manufacturer&gt;/Logs/&lt;name&gt;.log.
    /// </summary>
    public class CUtilitiesLogger
    {
        private readonly string _logFile;

        public CUtilitiesLogger(string name)
        {
            this._logFile = Path.Combine(Path.GetTempPath(), CatalogueResource.constManufName, "Logs", name + ".log");
        }

        public void Error(string message)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(this._logFile));
            System.IO.File.AppendAllText(this._logFile, string.Format("{0:yyyy-MM-dd HH:mm:ss} ERROR {1}{2}", DateTime.Now, message, Environment.NewLine));
        }
    }
}
