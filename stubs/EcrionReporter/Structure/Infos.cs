// Stand-in for the maker's EcrionReporter.Structure: what the renderer knows of the database and
// of the article or lamp being prepared.
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace EcrionReporter.Structure
{
    public static class DatabaseInfos
    {
        public static global::Structure.DBA Dba { get; set; }

        public static int LangId { get; set; }
    }

    public static class ArticleInfo
    {
        public static global::Structure.Article SelectedArticle { get; set; }

        /// <summary>The selected article's rows of the search table (columns ProductPart_SearchCategory).</summary>
        public static DataTable ArticleSearchTable { get; set; }
    }

    public static class ArticleInfoLamp
    {
        public static global::Structure.LampGeometry SelectedArticle { get; set; }
    }

    public static class LampInfo
    {
        /// <summary>The distinct lamps of the standard equipment named in the search table rows.</summary>
        public static List<string> GetStandardEquipmentLampsFromSearchTable(DataTable articleSearchTable)
        {
            const string column = "StandardEquipment_Lamp";
            if (articleSearchTable == null || !articleSearchTable.Columns.Contains(column))
            {
                return new List<string>();
            }
            return articleSearchTable.Rows.Cast<DataRow>()
                .Select(row => row[column].ToString())
                .Where(lamp => lamp.Length > 0)
                .Distinct()
                .ToList();
        }
    }
}
