/*
 * Named list of attributes with a Saved flag that both setters clear, even when given the value
 * already held. Changing the list's contents in place leaves Saved as it is. Id is fixed by the
 * constructor, which also starts an empty list.
 */
using System.Collections.Generic;

namespace Structure.LumSearchDataAccess.DataStructure
{
    public class AttributeTemplate 
    {
        private List<ArticleAttribute> _attributes;
        private string _name;

        public AttributeTemplate(int id)
        {
            Id = id;
            _attributes = new List<ArticleAttribute>();

        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                Saved = false;
            }
        }
        public List<ArticleAttribute> Attributes
        {
            get => _attributes;
            set
            {
                _attributes = value;
                Saved = false;
            }
        }
        public bool Saved { get; set; }
        public int Id { get; private set; }
    }
}
