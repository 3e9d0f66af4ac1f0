/*
 * Fills in a missing IK rating, appliance class and IP design category on each luminaire from the
 * rows of the LS_AttributeValues table. FixIssue opens the database and loads that table and the
 * design category list into fields through InitRequiredData. It then walks the luminaire table,
 * loads each article and passes it to the three Fix methods, saving the article only when at least
 * one of them reports a change. Each Fix method leaves a value that is already set alone and finds
 * the article's attribute rows by comparing ArticleNodeID with the article ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Structure.FixTools
{
   /// <summary>
   /// Class for implementing the fix for extracting the lumsearch information to Structure.
   /// </summary>
   internal class LUMsearchInfoToStructureFixer : IIssueFixer
   {
      private DBA _dba;

      private List<DesignCategory> _designCategoryList;
      private DataTable _lsAttributesTable;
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

         _dba = new DBA(_pathToDatabase, false);
         _dba.OpenDBConnection();
         // An empty or unreadable LS_AttributeValues table stops the fix before any article is
         // loaded, since every lookup below reads from that table.
         if (!InitRequiredData())
         {
            _dba.CloseDBConnection();
            return;
         }

         var luminaireTable = _dba.GetLuminaireTable();

         foreach (DataRow luminaireRow in luminaireTable.Rows)
         {
            var articleId = (int) luminaireRow[0];
            var article = _dba.GetLuminaireUsingFileCache(articleId, 0);

            var ikRatingFixed = FixIKRating(article);
            var applianceClassFixed = FixApplianceClass(article);
            var ipRatingFixed = FixIPRating(article);

            // All three fixes run before this check, so an article is saved once even when several
            // of its values were filled in.
            if (ikRatingFixed || applianceClassFixed || ipRatingFixed)
               _dba.SaveSimpleLuminaire(article, false);
         }
         _dba.CloseDBConnection();
      }

      /// <summary>
      /// Indicates if this fx actual version
      /// </summary>
      public bool UpdateRequired()
      {
         if (!Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.2.1"))
            return false;

         return true;
      }

      #region fix methods

      /// <summary>
      /// Any exception while reading counts as missing data and returns false. The design category
      /// list is loaded before the row check, so it is already set even when an empty table makes
      /// this return false.
      /// </summary>
      private bool InitRequiredData()
      {
         try
         {
            string sql = "SELECT * FROM LS_AttributeValues;";
            _lsAttributesTable = _dba.ExecuteDBQuery(sql, null, true);
            _designCategoryList = _dba.GetDesignCategoryList(2, 0, false);

            if (_lsAttributesTable == null || _lsAttributesTable.Rows == null || _lsAttributesTable.Rows.Count <= 0)
               return false;
         }
         catch
         {
            return false;
         }
         return true;
      }

      /// <summary>
      /// An article that already has a DCIP design category is skipped. Otherwise the IP value
      /// built from its attribute rows is looked up as a design category.
      /// </summary>
      private bool FixIPRating(Article article)
      {
         if (ArticleHasIPValues(article))
            return false;

         var lsIpValues = GetLSIPValue(article);
         return lsIpValues != null && SetIPValuesForArticle(article, lsIpValues);
      }

      /// <summary>
      /// The result is true unless an exception is thrown. A value with no matching category adds
      /// nothing but still yields true, so the article counts as changed.
      /// </summary>
      private bool SetIPValuesForArticle(Article article, string lsIpValues)
      {
         try
         {
            DesignCategory category;
            if (GetSearchCriterion("DCIP", lsIpValues, out category))
               article.DesignCategories.Add(category);
         }
         catch
         {
            return false;
         }
         return true;
      }

      private bool ArticleHasIPValues(Article article)
      {
         if (article.DesignCategories == null || article.DesignCategories.Count <= 0) return false;

         foreach (var category in article.DesignCategories)
            if (category.NodeSubType.Equals((int) StructureEnums.NodeSubTypes.DCIP)) return true;

         return false;
      }

      /// <summary>
      /// criterionName is parsed case-insensitively into a NodeSubTypes member, and an unknown name
      /// throws. The first category of that subtype is returned if it has a language-dependent info
      /// that matches on three points: its content equals criterionValue ignoring case, its
      /// InformationTypeID is AttributesSearchinformation and its DialDefined is 1. Before it is
      /// returned, LinkOnly is set to true on that same instance in the shared list.
      /// </summary>
      private bool GetSearchCriterion(string criterionName, string criterionValue, out DesignCategory category)
      {
         var needNodesubtype = (StructureEnums.NodeSubTypes) Enum.Parse(typeof (StructureEnums.NodeSubTypes), criterionName, true);
         category = null;
         foreach (var designCategory in _designCategoryList)
         {
            if (designCategory.NodeSubType == (int) needNodesubtype)
            {
               foreach (var ldi in designCategory.LangDepInfos)
               {
                  if (string.Equals(ldi.Content, criterionValue, StringComparison.InvariantCultureIgnoreCase) &&
                      ldi.InformationTypeID == (int) StructureEnums.InformationType.AttributesSearchinformation &&
                      ldi.DialDefined == 1)
                  {
                     category = designCategory;
                     category.LinkOnly = true;
                     return true;
                  }
               }
            }
         }
         return false;
      }

      /// <summary>
      /// Scans every row of the article and keeps the SingleValue of the last row with AttributeID
      /// 1034 and of the last row with AttributeID 1035. Both must be found; for example, values 6
      /// and 5 give "65". A conversion error ends the scan but keeps what was read so far.
      /// </summary>
      private string GetLSIPValue(Article article)
      {
         var attributeValue2002 = -1;
         var attributeValue2003 = -1;
         try
         {
            foreach (DataRow row in _lsAttributesTable.Rows)
            {
               if (Convert.ToInt32(row["ArticleNodeID"]) == article.ID)
               {
                  if (Convert.ToInt32(row["AttributeID"]) == 1034)
                     attributeValue2002 = Convert.ToInt32(row["SingleValue"]);

                  if (Convert.ToInt32(row["AttributeID"]) == 1035)
                     attributeValue2003 = Convert.ToInt32(row["SingleValue"]);
               }
            }
         }
         catch
         {
            // do nothing
         }

         if (attributeValue2002 != -1 && attributeValue2003 != -1)
         {
            return string.Format("{0}{1}", attributeValue2002, attributeValue2003);
         }

         return null;
      }

      /// <summary>
      /// Returns the IK string for the first row of the article, in table order, whose AttributeID
      /// is one of the eleven listed cases; rows with other IDs are passed over. No match or an
      /// exception gives an empty string, which FixIKRating treats as nothing to set.
      /// </summary>
      private string GetLSIKValue(Article article)
      {
         var ikValue = string.Empty;

         try
         {
            foreach (DataRow row in _lsAttributesTable.Rows)
            {
               if (Convert.ToInt32(row["ArticleNodeID"]) != article.ID || Convert.ToInt32(row["ArticleNodeID"]) != article.ID)
                  continue;

               switch (Convert.ToInt32(row["AttributeID"]))
               {
                  case 962:
                     return "IK00";

                  case 953:
                     return "IK01";

                  case 955:
                     return "IK02";

                  case 954:
                     return "IK03";

                  case 956:
                     return "IK04";

                  case 957:
                     return "IK05";

                  case 958:
                     return "IK06";

                  case 959:
                     return "IK07";

                  case 960:
                     return "IK08";

                  case 961:
                     return "IK09";

                  case 963:
                     return "IK10";
               }
            }
         }
         catch
         {
            // do nothing
         }

         return ikValue;
      }

      /// <summary>
      /// Only an empty appliance class is filled; an existing value is never overwritten.
      /// </summary>
      private bool FixApplianceClass(Article article)
      {
         if (!string.IsNullOrEmpty(article.ApplianceClass))
            return false;

         var lsApplianceClass = GetLSApplianceClassValue(article);

         if (!string.IsNullOrEmpty(lsApplianceClass))
         {
            article.ApplianceClass = lsApplianceClass;
            return true;
         }
         return false;
      }

      /// <summary>
      /// As in GetLSIKValue, the first matching row of the article decides. The ApplianceClass
      /// member is turned into text through its GetHashCode result. An empty string means no match
      /// or an exception.
      /// </summary>
      private string GetLSApplianceClassValue(Article article)
      {
         try
         {
            foreach (DataRow row in _lsAttributesTable.Rows)
               if (Convert.ToInt32(row["ArticleNodeID"]) == article.ID)
                  switch (Convert.ToInt32(row["AttributeID"]))
                  {
                     case 857:
                        return StructureEnums.ApplianceClass.III.GetHashCode().ToString();

                     case 858:
                        return StructureEnums.ApplianceClass.II.GetHashCode().ToString();

                     case 859:
                        return StructureEnums.ApplianceClass.L.GetHashCode().ToString();

                     case 860:
                        return StructureEnums.ApplianceClass.N.GetHashCode().ToString();
                  }
         }
         catch
         {
            // do nothing
         }
         return string.Empty;
      }

      /// <summary>
      /// Only an empty IK rating is filled from the attribute rows; an existing rating is never
      /// overwritten.
      /// </summary>
      private bool FixIKRating(Article article)
      {
         if (!string.IsNullOrEmpty(article.IkRating))
            return false;

         var ikRating = GetLSIKValue(article);

         if (!string.IsNullOrEmpty(ikRating))
         {
            article.IkRating = ikRating;
            return true;
         }
         return false;
      }


      #endregion fix methods
   }
}
