using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Structure.FixTools
{
   /// <summary>
   /// Class for manual correction of database structere in lower versions where "SELECT * FROM Information WHERE (InformationTypeID)=51 AND DialDefined=0;" is not null
   /// </summary>
   public class DialDefinedinfoFixer : IIssueFixer
   {
      private readonly List<ErrorItem> _errors;

      private string _pathToDatabase;

      public DialDefinedinfoFixer(List<ErrorItem> errors)
      {
         _errors = errors;
      }

      public void FixIssue(string pathToDatabaseToUpdate)
      {
         // Return, if no database was selected.
         if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
            return;

         _pathToDatabase = pathToDatabaseToUpdate;

         var productDba = new DBA(_pathToDatabase, false);
         try
         {
            productDba.OpenDBConnection();
            // Sets DialDefined on every Information row of type 51, not only those where it was 0.
            const string strUpdate = "UPDATE Information SET DialDefined = '1' WHERE (InformationTypeID)=51;";
            productDba.BeginTransaction();
            productDba.ExecuteDBNonQuery(strUpdate, null, true);
         }
         catch (Exception ex)
         {
            // Rollback runs before EndTransaction in the finally block, so on failure both are
            // called in that order.
            productDba.RollBackTransaction();
            _errors.Add(new ErrorItem(ex, "Exception occured in DialDefinedinfoFixer."));
         }
         finally
         {
            productDba.EndTransaction();
            if (productDba.State == ConnectionState.Open)
               productDba.CloseDBConnection();
         }
      }

      public bool UpdateRequired()
      {
         if (!Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.1.0"))
            return false;

         return !Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.7.2.1");
      }
   }
}
