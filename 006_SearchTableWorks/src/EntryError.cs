using System;
using SearchTableWorksEnums;

namespace SearchTableWorks
{
    /// <summary>
    /// An error met while writing one entry of the search table: the article (or -1000 for all
    /// articles), the language, the product part and category, the exception, a text and a
    /// description of the row (for example the article's identifier).
    /// </summary>
    public class EntryError
    {
        public EntryError(int dbArtId, int langId, SearchCategories entryCategory, ProductParts entryPart, Exception exception, string txt, string dbTableRowValueAsDescription)
        {
            DbArtId = dbArtId;
            LangId = langId;
            EntryCategory = entryCategory;
            EntryPart = entryPart;
            Exception = exception;
            Text = txt;
            DbTableRowValueAsDescription = dbTableRowValueAsDescription;
        }

        public int DbArtId { get; private set; }

        public int LangId { get; private set; }

        public SearchCategories EntryCategory { get; private set; }

        public ProductParts EntryPart { get; private set; }

        public Exception Exception { get; private set; }

        public string Text { get; private set; }

        public string DbTableRowValueAsDescription { get; private set; }
    }
}
