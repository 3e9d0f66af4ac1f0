/*
 * Attribute holding a RangeValue with Min and Max, built from a plain ArticleAttribute by copying
 * its fields and fixing Type to Range. Value is the only place _data is written.
 */
using System;

namespace Structure.LumSearchDataAccess.DataStructure
{
    public class NumericRangeAttributeData : ArticleAttribute
    {
        private RangeValue _value;

        public NumericRangeAttributeData(ArticleAttribute articleAttribute)
        {
            DataState = articleAttribute.DataState;
            Data = articleAttribute.Data;
            // Data already routes through Value, so this reassigns the current range to itself and
            // changes nothing.
            Value = (RangeValue)Data;
            Type = AttributeType.Range;
            Id = articleAttribute.Id;
            ReplicationId = articleAttribute.ReplicationId;
            Translations = articleAttribute.Translations;
            IsDataMined = articleAttribute.IsDataMined;
            DataMinerVersion = articleAttribute.DataMinerVersion;
        }

        public RangeValue Value
        {
            get => _value;
            set
            {
                // For example, replacing a range of 1 to 5 with another range of 1 to 5 leaves
                // _data untouched. The other typed attributes write _data on every assignment.
                var oldValue = Value;
                _value = value;
                // When either Min or Max differs, the change is reported and _data updated.
                if (oldValue.Min != value.Min || oldValue.Max != value.Max)
                {
                    OnDataChanged(nameof(RangeValue));
                    _data = Value;
                }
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
                // Null is ignored; any other object that is not a RangeValue throws
                // InvalidCastException at the cast.
                if (value != null)
                {
                    Value = (RangeValue)value;
                }
            }
        }

        #endregion
    }
}
