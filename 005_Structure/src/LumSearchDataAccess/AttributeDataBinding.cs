/*
 * Pairs each bound article attribute with a data-access object made by a factory and sets IsDirty
 * when any bound attribute raises PropertyChanged. SetAttributeDataAccessFactory must be called
 * before BindAttribute, which uses the factory.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Structure.LumSearchDataAccess.DataStructure;

namespace Structure.LumSearchDataAccess
{
    public class AttributeDataBinding
    {
        public bool IsDirty { get; private set; }
        IAbstractAttributeDataAccessFactory _attributeDataAccessFactory;


        readonly Dictionary<ArticleAttribute, IAttributeDataAccess> _boundAttributes = new Dictionary<ArticleAttribute, IAttributeDataAccess>();

        public void SetAttributeDataAccessFactory(IAbstractAttributeDataAccessFactory attributeDataAccessFactory)
        {
            _attributeDataAccessFactory = attributeDataAccessFactory;
        }

        ///<summary>
        /// Bind a new data object to the binding
        ///</summary>
        /// <param name="attribute"></param>
        public void BindAttribute(ArticleAttribute attribute)
        {
            _boundAttributes[attribute] = _attributeDataAccessFactory.CreateDataAccess(attribute);
            attribute.PropertyChanged += Attribute_PropertyChanged;
        }

        void Attribute_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Once set, IsDirty stays true, because nothing in this class sets it back to false.
            IsDirty = true;
        }

        ///<summary>
        /// Updates all persistent data with the values of the bound data.
        ///</summary>
        public void Save()
        {
            foreach (var dataBinding in _boundAttributes)
            {
            }
        }
    }
}
