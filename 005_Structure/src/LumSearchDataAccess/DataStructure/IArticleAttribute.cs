/*
 * Declares an article attribute's shape: identifiers, localized display name, state, nested detail
 * attributes, integer-keyed translations and an untyped data value. Details holds the concrete
 * ArticleAttribute class rather than this interface.
 */
using System.Collections.Generic;

namespace Structure.LumSearchDataAccess.DataStructure
{
    public interface IArticleAttribute
    {
        int Id { get; set; }
        string ReplicationId { get; set; }
        string LocalizedDisplayName { get; set; }

        DataState DataState { get; set; }

        List<ArticleAttribute> Details { get; set; }
        List<KeyValuePair<int, string>> Translations { get; set; }
        object Data { get; set; }
    }
}
