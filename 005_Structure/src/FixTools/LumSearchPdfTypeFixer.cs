/*
 * Shifts the LUMsearchPDF content values of information type 19 down by one, from 1–5 to 0–4,
 * through five ordered UPDATE statements. The connection is closed whether or not a statement
 * fails.
 */
namespace Structure.FixTools
{
    internal class LumSearchPdfTypeFixer : IIssueFixer
    {

        #region Implementation of IIssueFixer

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            var dba = new DBA(pathToDatabaseToUpdate, false);
            try
            {
                dba.OpenDBConnection();
                // The order matters, because each step frees the value that the next step writes
                // into. A row changed from PDF3 to PDF2 is not matched again, since the later
                // steps look only for PDF4 and PDF5. Running 5→4 first instead would let 4→3 pick
                // that row up again and push it further down.
                dba.ExecuteDBNonQuery("UPDATE Information SET Content = 'LUMsearchPDF0' WHERE InformationTypeID = 19 AND Content = 'LUMsearchPDF1'", null, false);
                dba.ExecuteDBNonQuery("UPDATE Information SET Content = 'LUMsearchPDF1' WHERE InformationTypeID = 19 AND Content = 'LUMsearchPDF2'", null, false);
                dba.ExecuteDBNonQuery("UPDATE Information SET Content = 'LUMsearchPDF2' WHERE InformationTypeID = 19 AND Content = 'LUMsearchPDF3'", null, false);
                dba.ExecuteDBNonQuery("UPDATE Information SET Content = 'LUMsearchPDF3' WHERE InformationTypeID = 19 AND Content = 'LUMsearchPDF4'", null, false);
                dba.ExecuteDBNonQuery("UPDATE Information SET Content = 'LUMsearchPDF4' WHERE InformationTypeID = 19 AND Content = 'LUMsearchPDF5'", null, false);
            }
            finally
            {
                dba.CloseDBConnection();
            }
            
        }
        #endregion Implementation of IIssueFixer

        public bool UpdateRequired()
        {
            var greatherForceSetNewVersion310 = Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.1.0");
            return greatherForceSetNewVersion310;
        }
    }
}
