/*
 * Holds an ordered list of Modification objects and applies each one to an article, using the same
 * root-first, then depth-first search that Modification uses on its own. Clone makes a deep copy
 * through binary serialization.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

namespace Structure
{
    /// <summary>
    /// Zusatz Parameter Kombination.
    /// </summary>
    [Serializable()]
    public class ModificationCombi : BasicFilesObject, ICloneable
    {
        /// <summary>
        /// Starts as an empty list, so ModifyArticle changes nothing until modifications are added.
        /// </summary>
        List<Modification> _modifications = new List<Modification>();

        /// <summary>
        /// Zusatz Parameter Kombination
        /// </summary>
        public ModificationCombi()
        {
            NodeType = 29;
            NodeSubType = 0;
        }

        /// <summary>
        /// Eine Liste von Zusatz Parametern.
        /// </summary>
        public List<Modification> Modifications
        {
            get { return _modifications; }
            set { _modifications = value; }
        }

        /// <summary>
        /// Klont das Objekt.
        /// </summary>
        /// <returns>Das geklonte Objekt.</returns>
        public new object Clone()
        {
            object _temp;
            using (MemoryStream _mem = new MemoryStream())
            {
                BinaryFormatter _FormMC = new BinaryFormatter();

                _FormMC.Serialize(_mem, this);
                _mem.Position = 0;
                _temp = _FormMC.Deserialize(_mem);
                _mem.Close();
            }

            return _temp;
        }
        /// <summary>
        /// Applies mod only to the first descendant, depth-first, whose ID equals mod's
        /// ReferenceNodeId; true ends the search.
        /// </summary>
        bool ModifySubNodes(BasicObject node, Modification mod)
        {
            foreach (BasicObject obj in node.GetSubNodes())
            {
                if (mod.ReferenceNodeId == obj.ID)
                {
                    mod.ModifyObject(obj);
                    return true;
                }
                else
                {
                    if (ModifySubNodes(obj, mod))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Modifiziert einen Artikel auf Basis des Zusatzkombination.
        /// </summary>
        /// <param name="article">Artikel der modifiziert werden soll.</param>
        public void ModifyArticle(Article article)
        {
            // Modifications run in list order, each on at most one node, so a later one overwrites
            // what an earlier one set. Example: if mods 1 and 2 both replace the same info type on
            // node 5, node 5 keeps mod 2's value.
            foreach(Modification mod in _modifications)
            {
                if (mod.ReferenceNodeId == article.ID)
                {
                    mod.ModifyObject(article);
                }
                else 
                {
                    ModifySubNodes(article, mod);
                }
            }
            
        }
    }
}
