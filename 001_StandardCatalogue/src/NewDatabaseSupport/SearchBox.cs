namespace NewDatabaseSupport
{
    using System.Windows.Forms;
    using SearchTableWorksEnums;

    /// <summary>
    /// A search box of the SearchContainer: lists the values of one category of
    /// the search table; numeric categories are compared and sorted as numbers, the others as text.
    /// </summary>
    public class SearchBox : ComboBox
    {
        public SearchBox()
        {
            this.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public SearchCategories Category { get; set; }

        public CategoryType CategoryType { get; set; }

        public ProductParts ProductPart { get; set; }

        /// <summary>
        /// True while a value of the box is chosen, so that it narrows the other boxes.
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
