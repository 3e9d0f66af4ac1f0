using System.Data;
using System.IO;

namespace Structure.FixTools
{
   /// <summary>
   /// Class for correct translation of attribute "Electric"
   /// </summary>
   internal class LumSearchElectricTranslationFixer : IIssueFixer
   {
      private string _pathToDatabase;

      /// <summary>
      /// Fixes the issue
      /// </summary>
      /// <param name="pathToDatabaseToUpdate">defines the database</param>
      public void FixIssue(string pathToDatabaseToUpdate)
      {
         // Return, if no database was selected.
         if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
            return;

         _pathToDatabase = pathToDatabaseToUpdate;

         var productDatabaseAccess = new DBA(_pathToDatabase,false);
         try
         {
            productDatabaseAccess.OpenDBConnection();
            // Only the language 2057 text of attribute 1299 is changed; other languages keep their
            // text.
            var strUpdate = "UPDATE LS_AttributeText SET DisplayName = 'Dimmable 1..10V' WHERE AttributeID = 1299 AND LanguageID = 2057";
            productDatabaseAccess.ExecuteDBNonQuery(strUpdate);
         }
         finally
         {
            // Closes only when open, so a failed open does not lead to a second error from the
            // close.
            if (productDatabaseAccess.State == ConnectionState.Open)
               productDatabaseAccess.CloseDBConnection();
         }
      }

      /// <summary>
      /// Indicates if this fx actual version
      /// </summary>
      public bool UpdateRequired()
      {
         return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.3.0");
      }
   }
}
