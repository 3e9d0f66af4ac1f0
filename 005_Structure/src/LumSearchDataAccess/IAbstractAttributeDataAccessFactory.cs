using Structure.LumSearchDataAccess.DataStructure;

namespace Structure.LumSearchDataAccess
{
    /// <summary>
    /// Abstract factory for creating concrete data access objects
    /// </summary>
    public interface IAbstractAttributeDataAccessFactory
    {
        /// <summary>
        /// Creates a data access object for a given attribute type.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns>A concrete data access object</returns>
        IAttributeDataAccess CreateDataAccess(ArticleAttribute attribute);
    }
}
