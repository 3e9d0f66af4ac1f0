using Structure.LumSearchDataAccess.DataStructure;

namespace Structure.LumSearchDataAccess
{
    /// <summary>
    /// Persists a single attribute for one article.
    /// </summary>
    public interface IAttributeDataAccess
    {
        /// <summary>
        /// Saves the attribute data.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="articleId">The article id.</param>
        bool SaveAttributeData(ArticleAttribute attribute, int articleId);
    }
}
