namespace NewDatabaseSupport
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using SearchTableWorksEnums;

    /// <summary>
    /// Holds the search boxes and filters the articles of the search table by their chosen values.
    /// Each box lists the values of its category for the articles that the other boxes leave; the
    /// empty first entry of a box chooses nothing.
    /// </summary>
    public class SearchContainer : Panel
    {
        private bool _filling;

        public delegate void SelectionChangedHandler(object sender, SelectionChangedArgs args);

        /// <summary>
        /// Raised when the choice of the boxes changed, with the ids of the articles that remain.
        /// </summary>
        public event SelectionChangedHandler SelectionChanged;

        /// <summary>
        /// The search table of one language: rows of ArticleNodeId, ProductPart, Category, Value, NumericValue, Id.
        /// </summary>
        public DataTable SearchTable { get; set; }

        private IEnumerable<SearchBox> SearchBoxes
        {
            get { return this.Controls.OfType<SearchBox>(); }
        }

        /// <summary>
        /// Fills every box with the values left by the other boxes; with clearSelection the chosen
        /// values are dropped first, so every box lists the values of all articles.
        /// </summary>
        public void FillSearchBoxes(bool clearSelection)
        {
            this._filling = true;
            try
            {
                // Dropped before any box is filled, so that no box is narrowed by a choice about to go.
                if (clearSelection)
                {
                    foreach (SearchBox box in this.SearchBoxes)
                    {
                        box.IsSelected = false;
                    }
                }

                foreach (SearchBox box in this.SearchBoxes)
                {
                    object selected = box.IsSelected ? box.SelectedItem : string.Empty;
                    box.IsSelected = !string.Empty.Equals(selected);

                    HashSet<int> ids = this.GetRemainingIds(box);
                    box.Items.Clear();
                    box.Items.Add(string.Empty);
                    box.Items.AddRange(this.GetRows(box).Where(row => ids.Contains(Convert.ToInt32(row["ArticleNodeId"])))
                        .Select(row => GetValue(box, row)).Where(value => value != null).Distinct().OrderBy(value => value).ToArray());
                    box.SelectedItem = selected;
                }
            }
            finally
            {
                this._filling = false;
            }
        }

        /// <summary>
        /// Drops every chosen value and raises SelectionChanged with all articles.
        /// </summary>
        public void Reset()
        {
            this.FillSearchBoxes(true);
            this.RaiseSelectionChanged();
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            var box = e.Control as SearchBox;
            if (box != null)
            {
                box.SelectedIndexChanged += this.OnSearchBoxSelectedIndexChanged;
            }
        }

        private void OnSearchBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            if (this._filling)
            {
                return;
            }

            var box = (SearchBox)sender;
            box.IsSelected = box.SelectedIndex > 0;
            this.FillSearchBoxes(false);
            this.RaiseSelectionChanged();
        }

        private void RaiseSelectionChanged()
        {
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, new SelectionChangedArgs(this.GetRemainingIds(null).OrderBy(id => id).ToList()));
            }
        }

        /// <summary>
        /// The ids of the articles that match the chosen values of all boxes but the given one.
        /// </summary>
        private HashSet<int> GetRemainingIds(SearchBox except)
        {
            if (this.SearchTable == null)
            {
                return new HashSet<int>();
            }

            var ids = new HashSet<int>(this.SearchTable.Rows.Cast<DataRow>().Select(row => Convert.ToInt32(row["ArticleNodeId"])));
            foreach (SearchBox box in this.SearchBoxes.Where(box => box != except && box.IsSelected))
            {
                ids.IntersectWith(this.GetRows(box).Where(row => Equals(GetValue(box, row), box.SelectedItem)).Select(row => Convert.ToInt32(row["ArticleNodeId"])));
            }

            return ids;
        }

        private IEnumerable<DataRow> GetRows(SearchBox box)
        {
            if (this.SearchTable == null)
            {
                return Enumerable.Empty<DataRow>();
            }

            // By category alone: the form's designer sets product parts (General, DX_Article) that the search table never holds.
            string category = box.Category.ToString();
            return this.SearchTable.Rows.Cast<DataRow>().Where(row => row["Category"].ToString() == category);
        }

        /// <summary>
        /// The row's value as the box compares it: a number for numeric categories, else the text;
        /// null when the row holds none.
        /// </summary>
        private static object GetValue(SearchBox box, DataRow row)
        {
            string text = row["Value"].ToString();
            object number = !row.IsNull("NumericValue") ? row["NumericValue"] : !row.IsNull("Id") ? row["Id"] : null;
            if (box.CategoryType == CategoryType.Numeric)
            {
                double parsed;
                if (number != null)
                {
                    return Convert.ToDouble(number, CultureInfo.InvariantCulture);
                }

                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed) ? (object)parsed : null;
            }

            if (text.Length > 0)
            {
                return text;
            }

            return number == null ? null : Convert.ToString(number, CultureInfo.CurrentCulture);
        }

        public class SelectionChangedArgs : EventArgs
        {
            public SelectionChangedArgs(List<int> remainingIds)
            {
                this.RemainingIds = remainingIds;
            }

            public List<int> RemainingIds { get; private set; }
        }
    }
}
