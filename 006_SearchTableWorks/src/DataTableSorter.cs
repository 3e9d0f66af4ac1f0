using System.Data;

namespace SearchTableWorks
{
    /// <summary>
    /// Sorts the rows of a DataTable by a DataView sort expression (for example "Article_ArticleName"),
    /// replacing the table by its sorted copy.
    /// </summary>
    public static class DataTableSorter
    {
        public static void Sort(ref DataTable table, string orderBy, bool descending)
        {
            if (table == null || string.IsNullOrEmpty(orderBy))
            {
                return;
            }

            var view = table.DefaultView;
            view.Sort = descending ? orderBy + " DESC" : orderBy;
            table = view.ToTable();
        }
    }
}
