/*
 * Reads lamp-related data for search table entries. One method walks a lamp's node structure to
 * return the total load of its paired equipment geometry. The other appends one lamp-tagged entry
 * per language to a caller's list. The two methods do not call each other.
 */
using Dial.Data.OleDatabases;
using Dial.Infrastructure.Reflection;
using Dial.IO;
using Dial.IO.Compression;
using ProductScraping;
using ProductScraping.Utility;
using SearchTableWorksEnums;
using Structure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Collections.Concurrent;
using Dial.Infrastructure.Logging;

namespace SearchTableWorks
{
    public partial class SearchTableManager : IDisposable
    {
        #region Lamps

        /// <summary>
        /// Returns the TotalLoad of the sibling equipment geometry under the lamp's parent
        /// geometric combination. It throws InvalidDataException when the node counts or types do
        /// not match the expected shape.
        /// </summary>
        private double GetEquipmentTotalLoad(LampGeometry lamp, DBA dba)
        {
            if (lamp == null)
                throw new ArgumentNullException(nameof(lamp));
            if (dba == null)
                throw new ArgumentNullException(nameof(dba));

            var topNodes = dba.GetTopNodes(lamp.ID, false);
            // Exactly two top nodes are required. The combination is whichever of the two has the
            // Geometric_Combination type, and the check below throws if neither does.
            if (topNodes.Count != 2)
                throw new InvalidDataException("Lamp object for absolute photometries must not be re-used.");

            var equipmentCombiNode = topNodes[0].Type == StructureEnums.NodeTypes.Geometric_Combination      // Select the parent node, that contains all geometries of this equipment...
                                   ? topNodes[0]
                                   : topNodes[1];
            if (equipmentCombiNode.Type != StructureEnums.NodeTypes.Geometric_Combination)
                throw new InvalidDataException("Malformed equipment structure found: No parent geometric combination for equipment found.");

            var equipmentNodes = dba.GetSubNodes(equipmentCombiNode.Id, false);
            if (equipmentNodes.Count != 2)
                throw new InvalidDataException("Malformed equipment structure found: Insufficient geometry count in equipment structure.");

            // Of the two sub nodes, the one whose id differs from the lamp's is the equipment. For
            // example, ids [7, 12] with lamp 7 give 12. If neither id matches the lamp, the first
            // is used.
            var equipmentGeometryId = equipmentNodes[0].Id == lamp.ID       // Select the equipment geometry...
                                    ? equipmentNodes[1].Id
                                    : equipmentNodes[0].Id;

            var equipmentGeometry = dba.GetEquipmentGeometry(equipmentGeometryId, 0, false);
            return equipmentGeometry.TotalLoad;
        }
        /// <summary>
        /// Only the Lamp category adds entries, one per language id, all sharing the article, part,
        /// lamp id and group id. Other categories, or an empty langIds, leave the list unchanged.
        /// </summary>
        private void AddGroupEntryLampId(Group group, ProductParts part, SearchCategories searchCategory, IEnumerable<int> langIds, int articleId, int lampId, ref List<SearchTableEntry> entries)
        {
            switch (searchCategory)
            {
                case SearchCategories.Lamp:
                    foreach (var langId in langIds)
                    {
                        var entry = new SearchTableEntry(articleId, langId, part, searchCategory, lampId, group.ID);
                        entries.Add(entry);
                    }
                    break;
                default:
                    // Does not support lamp ids!
                    break;
            }
        }
        #endregion
    }
}
