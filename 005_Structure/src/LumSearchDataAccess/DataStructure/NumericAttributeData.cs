/*
 * Attribute holding one double, built from a plain ArticleAttribute by copying its fields and
 * fixing Type to Numeric. Value and Data both update _data.
 */
using System;

namespace Structure.LumSearchDataAccess.DataStructure
{
    public class NumericAttributeData : ArticleAttribute
    {
        private double _value;

        public NumericAttributeData(ArticleAttribute articleAttribute)
        {
            DataState = articleAttribute.DataState;
            Data = articleAttribute.Data;
            Type = AttributeType.Numeric;
            Id = articleAttribute.Id;
            ReplicationId = articleAttribute.ReplicationId;
            Translations = articleAttribute.Translations;
            IsDataMined = articleAttribute.IsDataMined;
            DataMinerVersion = articleAttribute.DataMinerVersion;
        }

        public double Value
        {
            get => _value;
            set
            {
                var oldValue = _value;
                _value = value;
                // This is a plain double comparison, so assigning NaN over NaN still counts as a
                // change.
                if (oldValue != value)
                {
                    OnDataChanged("NumericValue");
                }
                _data = value;
            }
        }

        #region Implementation of IArticleDataAttribute

        /// <summary>
        /// Gets the given data of the instance or sets them.
        /// </summary>
        public object Data
        {
            get => Value;
            set
            {
                if (value != null)
                {
                    Value = Convert.ToDouble(value);
                    _data = value;
                }
            }
        }

        #endregion
    }
}
