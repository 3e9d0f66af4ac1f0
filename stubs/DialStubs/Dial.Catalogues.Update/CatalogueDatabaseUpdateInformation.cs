// Stand-in for the maker's update library (Dial.Catalogues.Update): one update of a catalogue
// database, listed in its update index. The first update file is the new database.
using System;

namespace Dial.Catalogues.Update
{
    public class CatalogueDatabaseUpdateInformation
    {
        /// <summary>
        /// The date of the database this update brings.
        /// </summary>
        public DateTime DatabaseDate { get; set; }

        /// <summary>
        /// The oldest catalogue program version that can read the updated database.
        /// </summary>
        public string MinimumProductVersion { get; set; }

        public CatalogueUpdateFile[] UpdateFiles { get; set; }
    }
}
