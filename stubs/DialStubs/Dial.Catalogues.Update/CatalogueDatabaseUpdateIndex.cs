// Stand-in for the maker's update library (Dial.Catalogues.Update): the update index of one
// catalogue database on the update server, an XML file (XmlSerializer, root element
// CatalogueDatabaseUpdateIndex) listing the database's updates.
using System;
using System.Linq;

namespace Dial.Catalogues.Update
{
    public class CatalogueDatabaseUpdateIndex
    {
        public CatalogueDatabaseUpdateInformation[] Updates { get; set; }

        /// <summary>
        /// The newest update that is newer than the database date and that the product version can read,
        /// or null. An empty product version reads every update.
        /// </summary>
        public CatalogueDatabaseUpdateInformation RelevantUpdates(string productVersion, long dbDateTicks)
        {
            return (this.Updates ?? new CatalogueDatabaseUpdateInformation[0])
                .Where(x => x.DatabaseDate.Ticks > dbDateTicks)
                .Where(x => string.IsNullOrEmpty(productVersion) || new Version(x.MinimumProductVersion) <= new Version(productVersion))
                .OrderByDescending(x => x.DatabaseDate)
                .FirstOrDefault();
        }
    }
}
