namespace Structure.LUMsearchManufFeatures.Features
{
    /// <summary>
    /// Common base of the providers that supply one kind of feature data for an article.
    /// </summary>
    public interface IFeatureDataProvider
    {
    }
}
