// Stand-in for the maker's library ProductScraping: the code only imports its namespace.
namespace ProductScraping
{
    internal static class ProductScrapingNamespace
    {
    }
}
