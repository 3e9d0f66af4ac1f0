/*
 * Contract for turning one equipment of an article into search-table entries for a given category.
 * ConventionalEquipmentReader returns false for categories it does not handle.
 */
using System.Collections.Generic;
using SearchTableWorksEnums;
using Structure;

namespace SearchTableWorks.StructureReaders
{
    public interface IEquipmentReader
    {
        bool AddEntries(ProductParts productPart, SearchCategories searchCategory, IEnumerable<int> langIds, ref List<SearchTableEntry> entries, Article art, Equipment equipment, DBA structDba);
    }
}
