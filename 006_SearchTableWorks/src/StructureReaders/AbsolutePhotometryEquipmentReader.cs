/*
 * Keeps the conventional reader's category dispatch but changes three outputs for equipment that
 * holds an absolute-photometry lamp. Power comes from the equipment's TotalLoad, and names come
 * from its single lamp without a lamp-count prefix. The lamp is found through
 * GetAbsoluteDummyLamp, which throws unless there is exactly one lamp and it is absolute, so such
 * errors surface from AddEntries.
 */
using System;
using System.Collections.Generic;
using SearchTableWorksEnums;
using Structure;

namespace SearchTableWorks.StructureReaders
{
    /// <summary>
    /// Specializes the <see cref="ConventionalEquipmentReader"/> for the needs of an <see cref="Equipment"/>
    /// that uses an absolute photometric <see cref="Structure.LampGeometry">lamp</see> as content.
    /// </summary>
    public class AbsolutePhotometryEquipmentReader : ConventionalEquipmentReader
    {
        /// <summary>
        /// Writes one entry per language with TotalLoad rounded to two decimals, e.g. 35.456
        /// becomes 35.46.
        /// </summary>
        protected override void AddPower(ProductParts productPart, SearchCategories searchCategory, IEnumerable<int> langIds, List<SearchTableEntry> entries, Equipment equipment, int articleId, DBA structDba)
        {
            foreach (int langId in langIds)
            {
                entries.Add(new SearchTableEntry(articleId, langId, productPart, searchCategory, Math.Round(equipment.TotalLoad, 2), equipment.ID));
            }
        }

        protected override void AddLampCountLampName(ProductParts productPart, SearchCategories searchCategory, IEnumerable<int> langIds, List<SearchTableEntry> entries, Equipment equipment, DBA structDba, int articleId)
        {
            // The lamp is fetched once, with language 0, and then named per language. The base
            // class instead re-reads the lamps for each language.
            LampGeometry lamp = GetAbsoluteDummyLamp(equipment, structDba);
            foreach (int langId in langIds)
            {
                entries.Add(new SearchTableEntry(articleId, langId, productPart, searchCategory, lamp.GetName(langId), equipment.ID));
            }
        }

        protected override void AddLampCountLampNameLampPower(ProductParts productPart, SearchCategories searchCategory, IEnumerable<int> langIds, List<SearchTableEntry> entries, Equipment equipment, DBA structDba, int articleId)
        {
            LampGeometry lamp = GetAbsoluteDummyLamp(equipment, structDba);
            foreach (int langId in langIds)
            {
                // string.Format uses the current culture for the number, e.g. a lamp named "LED"
                // with TotalLoad 12.346 gives "LED 12.35W" in en-GB.
                string value = string.Format("{0} {1}W", lamp.GetName(langId), Math.Round(equipment.TotalLoad, 2));
                entries.Add(new SearchTableEntry(articleId, langId, productPart, searchCategory, value, equipment.ID));
            }
        }

        /// <summary>
        /// Get absolute photometric dummy lamp of equipment.
        /// </summary>
        /// <param name="equipment">Equipment with absolute lamp.</param>
        /// <param name="dba">DBA for database access.</param>
        /// <returns>Absolute photometric lamp.</returns>
        private LampGeometry GetAbsoluteDummyLamp(Equipment equipment, DBA dba)
        {
            // The lamps are requested with language 0; callers get names per language through
            // GetName.
            IList<LampGeometry> lamps = GetEquipmentLamps(equipment.ID, 0, dba);
            // Exactly one lamp is required, and the next check also requires it to be absolute
            // photometry; otherwise an exception is thrown.
            if (lamps.Count != 1)
            {
                throw new Exception("Invalid lamp count in absolute photometry equipment.");
            }
            LampGeometry lamp = lamps[0];
            if (!lamp.LampData.IsAbsolutePhotometry)
            {
                throw new Exception("Absolute photometry equipment contains no suitable lamp.");
            }
            return lamp;
        }
    }
}
