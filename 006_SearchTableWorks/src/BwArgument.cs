using System.Collections.Generic;
using SearchTableWorksEnums;

namespace SearchTableWorks
{
    /// <summary>
    /// The argument handed to the background worker that fills the search table: the article or
    /// lamp ids, the ProductPart / SearchCategory pairs to write, the language ids and the nag mode.
    /// </summary>
    internal class BwArgument
    {
        public BwArgument(List<int> idList, List<KeyValuePair<ProductParts, SearchCategories>> infoList, List<int> langIdList, bool nagMode)
        {
            IDList = idList;
            InfoList = infoList;
            LangIdList = langIdList;
            NagMode = nagMode;
        }

        public List<int> IDList { get; private set; }

        public List<KeyValuePair<ProductParts, SearchCategories>> InfoList { get; private set; }

        public List<int> LangIdList { get; private set; }

        public bool NagMode { get; private set; }
    }
}
