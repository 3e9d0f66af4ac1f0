namespace StandardCatalogue
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using Dial.Catalogues.UpdateDetection;
    using Dial.PlugInComponents.RegistryManager;

    public partial class Catalogue
    {
        /// <summary>
        /// At start (from FirstCheckForUpdates) and on each tick of the update timer: checks in the
        /// background whether the update server holds a newer catalogue or an update of a registered
        /// database and shows or hides the update badge through OnUpdateAvailable, which stops the
        /// timer once an update is there. The update list and links are filled by FirstCheckForUpdates.
        /// </summary>
        private void CheckForUpdates(object sender, EventArgs e)
        {
            if (this._updateDetector != null)
            {
                this._updateDetector.AbortUpdateCheck();
            }

            RegistryCatalogueInfo catalogueInfo = this._registryManager.GetCatalogueInfo();
            List<KeyValuePair<string, long>> databaseUpdateIndexes = catalogueInfo.Databases.Select(this.GetDatabaseInfo).Select(x => new KeyValuePair<string, long>(x.UpdateIndexUrl, x.Date.Ticks)).ToList();
            var updateDetector = new UpdateDetector(catalogueInfo.CatalogueUpdateInfo, Application.ProductVersion, databaseUpdateIndexes);
            this._updateDetector = updateDetector;
            updateDetector.StartUpdateCheck(this.OnUpdateAvailable);
        }

        /// <summary>
        /// Puts the cell in place of the row's cell at the index. Mono's cell collection inserts a cell
        /// set through its indexer instead of replacing the cell there, so the pushed-on cell goes.
        /// </summary>
        private static void ReplaceCell(DataGridViewRow row, int index, DataGridViewCell cell)
        {
            row.Cells[index] = cell;
            if (row.Cells.Count > row.DataGridView.Columns.Count)
            {
                row.Cells.RemoveAt(index + 1);
            }
        }
    }
}
