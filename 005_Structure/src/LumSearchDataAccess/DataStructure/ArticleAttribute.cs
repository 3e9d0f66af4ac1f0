/*
 * Base attribute holding an ID, state, translations, nested detail attributes and an untyped Data
 * value stored in the protected _data field. The typed subclasses copy these members in their
 * constructors and write _data from their own setters. That way, reading Data through this base
 * type gives the same value as the subclass's typed property.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Structure.LumSearchDataAccess.DataStructure
{
    public class ArticleAttribute : INotifyPropertyChanged, IArticleAttribute
    {
        /// <summary>
        /// Public field, not a property. The XML importer sets it to 0 for top-level attributes and
        /// to the parent attribute's Id for details.
        /// </summary>
        public int ParentId;
        public string DataMiningKeywords { get; set; }
        public bool IsDataMined { get; set; }
        public int DataMinerVersion{ get; set; }
        #region Implementation of IArticleAttribute

        public AttributeType Type { get; set; }

        public int Id { get; set; }

        public string ReplicationId { get; set; }

        public string LocalizedDisplayName { get; set; }

        public DataState DataState { get; set; }

        public List<ArticleAttribute> Details { get; set; }

        public List<KeyValuePair<int, string>> Translations { get; set; }

        public object Data
        {
            get => _data;
            set => _data = value;
        }

        #endregion

        protected object _data;

        #region Base class implementation of data setters
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnDataChanged(string propertyName)
        {
        }
        /// <summary>
        /// Raises PropertyChanged with the given arguments; nothing happens when no handler is
        /// attached.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }


        #endregion

    }
}
