/*
 * Attribute holding one boolean tag flag, built from a plain ArticleAttribute by copying its
 * fields and fixing Type to Tagged. IsTagged and Data both update _data.
 */
using System;

namespace Structure.LumSearchDataAccess.DataStructure
{
    public class TaggedAttributeData : ArticleAttribute
    {
        private bool _isTagged;

        public TaggedAttributeData(ArticleAttribute articleAttribute)
        {
            DataState = articleAttribute.DataState;
            Data = articleAttribute.Data;
            Type = AttributeType.Tagged;
            Id = articleAttribute.Id;
            ReplicationId = articleAttribute.ReplicationId;
            Translations = articleAttribute.Translations;
            IsDataMined = articleAttribute.IsDataMined;
            DataMinerVersion = articleAttribute.DataMinerVersion;
        }

        public bool IsTagged
        {
            get => _isTagged;
            set
            {
                var oldvalue = _isTagged;
                _isTagged = value;
                if (oldvalue != value)
                {
                    OnDataChanged(nameof(IsTagged));
                }
                _data = value;
            }
        }

        #region Implementation of IArticleDataAttribute

        /// <summary>
        /// Declared with new, so it hides the base Data. Code holding an ArticleAttribute reference
        /// reads the base property, which returns _data.
        /// </summary>
        public new object Data
        {
            get => IsTagged;
            set
            {
                if (value != null)
                {
                    // The cast needs a boxed bool, so a string such as "true" throws
                    // InvalidCastException. Null is ignored, leaving IsTagged as it was.
                    IsTagged = (bool) value;
                    _data = value;
                }
            }
        }

        #endregion
    }
}
