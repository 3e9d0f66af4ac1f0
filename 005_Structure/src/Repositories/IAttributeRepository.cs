/*
 * Declares storage operations for dynamic attributes, their categories and masking rules, grouped
 * into queries, removals and saves, and existence checks. Many methods come in pairs that take a
 * section either as a DynamicAttributeSection or as a plain int. Queries return typed sequences,
 * DataTables, counts or int-to-string dictionaries.
 */
using StructureEnums;
using System.Collections.Generic;
using System.Data;

namespace Structure.Repositories
{
    public interface IAttributeRepository
    {
        IEnumerable<DynamicAttribute> GetAllAttributesBySectionId(DynamicAttributeSection section);
        IEnumerable<DynamicAttribute> GetAllAttributesBySectionId(int section);
        DataTable GetAllAttributesBySectionAndCategory(int section, string category);
        DataTable GetAllAttributesBySectionAndCategory(DynamicAttributeSection section, string category);
        DynamicAttribute GetAttributeById(int id);
        IEnumerable<DynamicAttributeMasking> GetAllMaskedAttributes(int attributeId);
        /// <summary>
        /// Both assignment counts return plain ints for a single attribute or category id.
        /// </summary>
        int GetNumberOfAssignedAttributes(int attributeId);
        int GetNumberOfAssignedCategories(int categoryId);
        IEnumerable<DynamicAttributeCategory> GetAllCategoriesBySection(int section);
        IEnumerable<DynamicAttributeCategory> GetAllCategoriesBySection(DynamicAttributeSection section);
        Dictionary<int, string> GetAllSections();
        Dictionary<int, string> GetAllTypes();

        void RemoveAttributeById(int id);
        void RemoveCategoryById(int categoryId);
        void ClearMaskingByAttributeId(int attributeId);
        /// <summary>
        /// Unlike the other removals, this returns an int rather than nothing.
        /// </summary>
        int RemoveUsedAttributeValues(int attributeId);
        /// <summary>
        /// Unlike the other save methods, this returns a DbCommandTypeResult instead of void.
        /// </summary>
        DbCommandTypeResult SaveAttribute(DynamicAttribute attribute);
        void SaveMasking(int id, string rule, string name, bool isHidden);
        void SaveCategory(int id, string name, DynamicAttributeSection section);
        void SaveCategory(int id, string name, int section);
        void SaveCategory(DynamicAttributeCategory category);

        /// <summary>
        /// Existence checks return bool; category checks accept an id, name and section, or a whole
        /// category object.
        /// </summary>
        bool IsAttributeDefined(DynamicAttribute attribute);
        bool IsCategoryDefined(int id, string name, DynamicAttributeSection section);
        bool IsCategoryDefined(int id, string name, int section);
        bool IsCategoryDefined(DynamicAttributeCategory category);
    }
}
