// Stand-in for the maker's namespace ProductScraping.Utility: the code only imports it.
namespace ProductScraping.Utility
{
    internal static class ProductScrapingUtilityNamespace
    {
    }
}
