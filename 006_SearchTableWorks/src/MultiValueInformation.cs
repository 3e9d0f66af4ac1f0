using SearchTableWorksEnums;

namespace SearchTableWorks
{
    /// <summary>
    /// Marks a ProductPart / SearchCategory column of the article info table as multi-valued:
    /// while CanBePrinted is true, further different values are appended to the cell, separated
    /// by the Delimiter. PrintedItems counts the values appended in the current build.
    /// </summary>
    public class MultiValueInformation
    {
        public MultiValueInformation(ProductParts productPart, SearchCategories searchCategory, string delimiter)
        {
            ProductPart = productPart;
            SearchCategory = searchCategory;
            Delimiter = delimiter;
            CanBePrinted = true;
        }

        public ProductParts ProductPart { get; set; }

        public SearchCategories SearchCategory { get; set; }

        public string Delimiter { get; set; }

        public bool CanBePrinted { get; set; }

        public int PrintedItems { get; set; }
    }
}
