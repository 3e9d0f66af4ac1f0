namespace StandardCatalogue
{
    using System;

    public partial class Catalogue
    {
        // TODO(issue 12): the update check, filled by the update-check work.
        private void CheckForUpdates(object sender, EventArgs e)
        {
        }
    }
}
