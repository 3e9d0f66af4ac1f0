using System;

namespace Structure.LUMsearchManufFeatures
{
    /// <summary>
    /// The LUMsearch manufacturer features of one article; the feature data itself comes from the
    /// providers of an IFeatureDataProviderFactory, each asked with the article.
    /// </summary>
    [Serializable]
    public class LUMsearchManufFeatures
    {
        private readonly Article m_Article;

        public LUMsearchManufFeatures(Article article)
        {
            m_Article = article;
        }
    }
}
