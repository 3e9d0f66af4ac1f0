/*
 * Attribute whose value is a list of doubles, built from a plain ArticleAttribute by copying its
 * fields and fixing Type to MultipleNumeric. Values and Data both keep _data pointing at the
 * current list, so the base view of the attribute agrees with the typed one.
 */
using System;
using System.Collections.Generic;

namespace Structure.LumSearchDataAccess.DataStructure
{
    public class MultipleDiscreteNumericAttributeData : ArticleAttribute
    {
        private List<double> _values;

        /// <summary>
        /// ParentId, LocalizedDisplayName, Details and DataMiningKeywords are not copied. A
        /// non-null source Data that is not a List&lt;double&gt; throws InvalidCastException.
        /// </summary>
        public MultipleDiscreteNumericAttributeData(ArticleAttribute articleAttribute)
        {
            DataState = articleAttribute.DataState;
            Data = articleAttribute.Data;
            Type = AttributeType.MultipleNumeric;
            Id = articleAttribute.Id;
            ReplicationId = articleAttribute.ReplicationId;
            Translations = articleAttribute.Translations;
            IsDataMined = articleAttribute.IsDataMined;
            DataMinerVersion = articleAttribute.DataMinerVersion;
        }

        public List<double> Values
        {
            get => _values;
            set
            {
                var oldValue = _values;
                _values = value;
                // Change is judged by reference, so assigning the same list instance again after
                // editing it reports no change.
                if (!ReferenceEquals(oldValue, value))
                {
                    OnDataChanged("MultipleDiscreteNumericValues");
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
            get => Values;
            set
            {
                // Null is ignored, so Data cannot clear Values; only the Values setter can set it
                // to null.
                if (value != null)
                {
                    Values = (List<double>) value;
                    _data = value;
                }
            }
        }

        #endregion
    }
}
