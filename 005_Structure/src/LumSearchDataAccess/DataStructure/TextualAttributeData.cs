/*
 * Attribute holding one string, built from a plain ArticleAttribute by copying its fields and
 * fixing Type to String. Value and Data both update _data.
 */
using System;

namespace Structure.LumSearchDataAccess.DataStructure
{
    public class TextualAttributeData : ArticleAttribute
    {
        private string _value;
        public TextualAttributeData(ArticleAttribute articleAttribute)
        {
            DataState = articleAttribute.DataState;
            Data = articleAttribute.Data;
            Type = AttributeType.String;
            Id = articleAttribute.Id;
            ReplicationId = articleAttribute.ReplicationId;
            Translations = articleAttribute.Translations;
            IsDataMined = articleAttribute.IsDataMined;
            DataMinerVersion = articleAttribute.DataMinerVersion;
        }
        public string Value
        {
            get => _value;
            set
            {
                var oldValue = _value;
                _value = value;
                // Strings are compared by content, so setting an equal but separate string reports
                // no change.
                if (oldValue != value)
                {
                    OnDataChanged("NumericValue");
                }
                _data = value;
            }
        }

        #region Implementation of IArticleDataAttribute

        /// <summary>
        /// Gets the given data of the instance.
        /// </summary>
        public new object Data
        {
            get => Value;
            set {
                // Null is ignored, so only the Value setter can clear the text. A non-string
                // object throws InvalidCastException at the cast.
                if(value == null) return;
                Value = (string) value;
                _data = value;
            }
        }

        #endregion
    }
}
