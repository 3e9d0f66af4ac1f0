/*
 * Fills in missing article update GUIDs in the database at the given path and writes one logging
 * entry describing the outcome. FixIssue returns at once for an empty or nonexistent path.
 * Otherwise it opens the connection, times the SetMissingArticleUpdateGuids call with a stopwatch
 * and picks the log message from the returned LoggingEvent, closing the connection in every case.
 * UpdateRequired always returns true, so the fix is offered whatever the last-opened version is.
 */
using System;
using System.IO;
using System.Windows.Forms;
using StructureEnums;

namespace Structure.FixTools
{
   /// <summary>
   /// Fixer which adds missing article update guids.
   /// </summary>
   class MissingArticleUpdateGuidFixer : IIssueFixer
   {
      private DBA _dba;

      #region Methods

      /// <summary>
      /// Adds missing article update guids.
      /// </summary>
      /// <param name="pathToDatabaseToUpdate">Path to database, where article update guids have to be added.</param>
      public void FixIssue(string pathToDatabaseToUpdate)
      {
         if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
            return;

         _dba = new DBA(pathToDatabaseToUpdate, false);
         try
         {
            _dba.OpenDBConnection();

            string exceptionMessage;
            var articleUpdateGuids = new System.Diagnostics.Stopwatch();
            articleUpdateGuids.Start();
            // Only this call is timed, so the milliseconds in each log entry leave out opening the
            // connection and writing the log.
            var result = _dba.SetMissingArticleUpdateGuids(out exceptionMessage);
            articleUpdateGuids.Stop();

            switch (result)
            {
               // The failure entry includes the exception message passed back through the out
               // parameter. A result outside the three known events is still logged, with an
               // unsupported-result message.
               case LoggingEvent.FixMissingArticleUpdateGuidFailed:
                  _dba.AddLoggingInformation(result, Application.ProductVersion, "Example Vendor Ltd", string.Format("{0} Took {1} millisecs.", string.Format("Unable to add missing article update GUIDs: {0}", exceptionMessage), articleUpdateGuids.ElapsedMilliseconds), true);
                  break;
               case LoggingEvent.FixMissingArticleUpdateGuidSucceeded:
                  _dba.AddLoggingInformation(result, Application.ProductVersion, "Example Vendor Ltd", string.Format("Added missing article update GUIDs. Took {0} millisecs.", articleUpdateGuids.ElapsedMilliseconds), true);
                  break;
               case LoggingEvent.AllUpdateGuidsAvailable:
                  _dba.AddLoggingInformation(result, Application.ProductVersion, "Example Vendor Ltd", string.Format("All articles have update GUIDs. Took {0} millisecs.", articleUpdateGuids.ElapsedMilliseconds), true);
                  break;
               default:
                  _dba.AddLoggingInformation(result, Application.ProductVersion, "Example Vendor Ltd", string.Format("Unsupported result in SetMissingArticleUpdateGuids() Took {0} millisecs.", articleUpdateGuids.ElapsedMilliseconds), true);
                  break;
            }
         }
         finally
         {
            _dba.CloseDBConnection();
         }
      }

      /// <summary>
      /// Determines, if an update is required.
      /// </summary>
      /// <returns>True, if an update is required, else false.</returns>
      public bool UpdateRequired()
      {
         // Writes the DBPath tool option to the console before answering; the answer does not
         // depend on it.
         Console.WriteLine(ToolSettingsAccess.GetOption("DBPath"));
         return true;
      }
      #endregion
   }
}
