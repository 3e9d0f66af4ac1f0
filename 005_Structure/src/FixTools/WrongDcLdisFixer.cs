/*
 * Removes the type-10 language-dependent info rows of any ID that also carries another
 * LanguageDependentInfoTypeID. For each distinct ID it reads the distinct type IDs and deletes the
 * type-10 rows only when more than one type is found. For example, an ID with types 3 and 10 loses
 * its type-10 rows, while an ID with only type 10 keeps them. The connection is closed in every
 * case, and exceptions propagate to the caller.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
   internal class WrongDcLdisFixer : IIssueFixer
    {
      public void FixIssue(string pathToDatabaseToUpdate)
      {
         var productDba = new DBA(pathToDatabaseToUpdate, false);
         try
         {
            productDba.OpenDBConnection();
            const string selectIds = "SELECT DISTINCT ID FROM LanguageDependentInfo";

            var idsDataTable = productDba.ExecuteDBQuery(selectIds);
            foreach (DataRow row in idsDataTable.Rows)
            {
               var id = Convert.ToInt32(row[0]);
               const string selectIdSql = "SELECT DISTINCT LanguageDependentInfoTypeID FROM LanguageDependentInfo WHERE ID = [Id:]";
               const string removeColorLdi = "DELETE FROM LanguageDependentInfo WHERE ID = [Id:] AND LanguageDependentInfoTypeID = 10";

               var ldisWithId = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
               {
                  new OleDatabaseCommandParameter("[Id:]", OleDbType.Integer, id)
               };
               var ldisWithIdDataTable = productDba.ExecuteDBQuery(selectIdSql, ldisWithId);
               // An ID whose other types do not include 10 passes this check too, but then the
               // delete matches no rows.
               if (ldisWithIdDataTable.Rows.Count > 1)
               {
                  productDba.ExecuteDBNonQuery(removeColorLdi, ldisWithId);
               }
            }
         }
         finally
         {
            productDba.CloseDBConnection();
         }
      }

      /// <summary>
      /// The fix is required unless IsSecondVersionBigger reports the last-opened version as bigger
      /// than 3.8.6.1.
      /// </summary>
      public bool UpdateRequired()
      {
         return !Helper.IsSecondVersionBigger("3.8.6.1", Helper.LastOpenendWithDmsVersion);
      }
   }
}
