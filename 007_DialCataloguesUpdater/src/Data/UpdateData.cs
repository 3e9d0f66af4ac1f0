using System.IO;
using System.Text;

namespace Dial.Catalogues.Updater.Data
{
    /// <summary>
    /// Settings for one update run. ToString turns them into the argument line that
    /// CommandLineDataParser reads back.
    /// </summary>
    internal class UpdateData
    {
        public string CatalogueUpdateLabel
        {
            get;
            set;
        }

        /// <summary>
        /// The file name and path of file to execute after the process is complete (dialux4.exe, CatalogueFetcher.exe)
        /// </summary>
        public string CatalogueExecutableFilename
        {
            get;
            set;
        }

        /// <summary>
        /// Arguments passed to the catalogue executable on startup
        /// </summary>
        public string CatalogueStartupArguments
        {
            get;
            set;
        }

        public string CatalogueDatabaseLocation
        {
            get;
            set;
        }

        public string CatalogueUpdateLocation
        {
            get;
            set;
        }
        public string CatalogueUpdateInformationUrl
        {
            get;
            set;
        }
        public string CatalogueDatabaseUpdateIndexUrl
        {
            get;
            set;
        }

        public int NumberOfDownloadRetries { get; set; }
        public bool SuppressUserRequestMessages { get; set; }

        public bool DeleteDownloadsAfterUpdate { get; set; }
        public bool DeleteBackupsAfterUpdate { get; set; }

        public string ErrorLogFileName { get; set; }

        public bool CloseUpdaterAutomatically { get; set; }
        public int DelayTimeBeforeUpdaterIsClosed { get; set; }

        public string DownloaderClassName { get; set; }

        /// <summary>
        /// Unlike the command-line parser, this requires non-blank startup arguments.
        /// CatalogueUpdateLocation is not checked.
        /// </summary>
        public void Validate()
        {
            Guard.CheckForNullOrEmpty(CatalogueExecutableFilename, "Path to the catalogue has not been set");
            // This runs after the blank check, so File.Exists never sees a null path.
            Guard.Against<FileNotFoundException>(!File.Exists(CatalogueExecutableFilename), "The catalogue executable has not been found");
            Guard.CheckForNullOrEmpty(CatalogueStartupArguments, "The catalogue startup arguments has not been defined.");
            Guard.CheckForNullOrEmpty(CatalogueDatabaseLocation, "Path to the database has not been set");
            Guard.CheckForNullOrEmpty(CatalogueUpdateInformationUrl, "Catalogue update information url has not been set");
            Guard.CheckForNullOrEmpty(CatalogueDatabaseUpdateIndexUrl, "Catalogue database update index url has not been set");
        }

        private string BoolToString(bool flag)
        {
            // Written as 1 or 0 because ParseBoolArgument treats only 1 as true.
            return flag ? "1" : "0";
        }

        public override string ToString()
        {
            // ToString throws when validation fails, so incomplete data cannot be turned into
            // arguments.
            Validate();

            // Each value is quoted and followed by a space, so values containing spaces stay one
            // argument. A value must not contain a double quote, because that would flip the
            // splitter's quote state. With 16 values the line ends in a space, so splitting yields
            // 17 pieces, the last one empty, while indices 0 to 15 still line up.
            var argumentFormat = "\"{0}\" ";
            var arguments = new StringBuilder();

            //  In real parameter "submitted" [0] = executable name
            arguments.AppendFormat(argumentFormat, string.Empty);                               //      argument [0]    dummy

            // Index 0 is written empty because the parser never reads it.
            arguments.AppendFormat(argumentFormat, CatalogueExecutableFilename);                //      argument [1]    Filename of 'launcher file'
            arguments.AppendFormat(argumentFormat, CatalogueStartupArguments);                  //      argument [2]    Startup arguments for 'launcher file'
            arguments.AppendFormat(argumentFormat, CatalogueDatabaseLocation);                  //      argument [3]    ... where to extract the downloaded .mdb file
            arguments.AppendFormat(argumentFormat, CatalogueUpdateLocation);                    //      argument [4]    ... where to bakup the existing .mdb file
            arguments.AppendFormat(argumentFormat, CatalogueUpdateInformationUrl);              //      argument [5]    ... URL of the .hta file that provides information for the application
            arguments.AppendFormat(argumentFormat, CatalogueDatabaseUpdateIndexUrl);            //      argument [6]    ... URL of the .xml file that provides mor information about the update
            // The parser never reads index 7. The slot keeps the later indices in place.
            arguments.AppendFormat(argumentFormat, string.Empty);                               //      argument [7]    unused

            arguments.AppendFormat(argumentFormat, NumberOfDownloadRetries);                    //      argument [8]    Retry count on network timeouts
            arguments.AppendFormat(argumentFormat, BoolToString(SuppressUserRequestMessages));  //      argument [9]    '1' for Only display user request Balloontip - '0' for asking for Yes/No if in debug case
            arguments.AppendFormat(argumentFormat, BoolToString(DeleteDownloadsAfterUpdate));   //      argument [10]   '1' for Delete downloaded files after finishing the update
            arguments.AppendFormat(argumentFormat, BoolToString(DeleteBackupsAfterUpdate));     //      argument [11]   '1' for Delete .mdb backup after finishing the update
            // A null log name is formatted as an empty value, which Program treats as no logging.
            arguments.AppendFormat(argumentFormat, ErrorLogFileName);                           //      argument [12]   Logfile path and name.. if any exception is thrown log contents will be written to this file
            arguments.AppendFormat(argumentFormat, BoolToString(CloseUpdaterAutomatically));    //      argument [13]    '1' to close the updater window after the update is done, '0' otherwise.
            // Written as is. The parser substitutes 4000 only if this does not parse as a number.
            arguments.AppendFormat(argumentFormat, DelayTimeBeforeUpdaterIsClosed);             //      argument [14]   Delay time in ms of the udpater window after the update is done.
            arguments.AppendFormat(argumentFormat, DownloaderClassName);                        //      argument [15]   Name of the downloader class 

            return arguments.ToString();
        }
    }
}
