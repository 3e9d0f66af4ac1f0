/*
 * Turns one equipment of an article into SearchTableEntry rows for one requested search category,
 * usually one row per language id, and appends them to the caller's list. AddEntries switches on
 * the category and returns false, adding nothing, for categories it does not handle. Most helpers
 * read equipment properties or its lamps through SearchTableManager.GetEquipmentLamps. The
 * FactoryPhotometry and FactoryLamp helpers instead walk the article's ULDEngine data items and
 * skip entries already in the list. Protected virtual helpers let subclasses such as
 * AbsolutePhotometryEquipmentReader change how power and lamp names are produced.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SearchTableWorksEnums;
using Structure;
using StructureEnums;

namespace SearchTableWorks.StructureReaders
{
    public class ConventionalEquipmentReader : IEquipmentReader
    {
        /// <summary>Adds the entries for an equipment.</summary>
        /// <param name="productPart">The product part.</param>
        /// <param name="searchCategory">The search category.</param>
        /// <param name="langIds">The lang ids.</param>
        /// <param name="entries">The entries.</param>
        /// <param name="art">The art.</param>
        /// <param name="equipment">The equipment.</param>
        /// <param name="structDba">The struct dba.</param>
        /// <returns>True if entries exist</returns>
        public bool AddEntries(ProductParts productPart, SearchCategories searchCategory, IEnumerable<int> langIds, ref List<SearchTableEntry> entries, Article art, Equipment equipment, DBA structDba)
        {
            // The flag stays true for every handled category even if the helper adds nothing, e.g.
            // MasterEquipment on an equipment without lamps.
            var existraEntries = true;
            int articleId = art.ID;
            // The helpers receive the same list object and append to it in place; the list
            // reference itself is never replaced.
            switch (searchCategory)
            {
                case SearchCategories.TotalPower:
                    AddPower(productPart, searchCategory, langIds, entries, equipment, articleId, structDba);
                    break;
                case SearchCategories.NumberOfLights:
                    AddNumberOfLamps(productPart, searchCategory, langIds, entries, equipment, articleId);
                    break;
                case SearchCategories.MasterEquipment:
                    AddName(productPart, searchCategory, langIds, entries, art, equipment, structDba, articleId);
                    break;
                case SearchCategories.LightCountAndNameForEquipmentTable:
                    AddLampCountLampName(productPart, searchCategory, langIds, entries, equipment, structDba, articleId);
                    break;
                case SearchCategories.LightCountAndLampPower:
                    AddLampCountLampPower(productPart, searchCategory, langIds, entries, equipment, structDba, articleId);
                    break;
                case SearchCategories.LightCountAndLightLampNameAndLampPower:
                    AddLampCountLampNameLampPower(productPart, searchCategory, langIds, entries, equipment, structDba, articleId);
                    break;
                case SearchCategories.FactoryPhotometry:
                    AddPhotometry(productPart, searchCategory, langIds, entries, art, articleId);
                    break;
                case SearchCategories.FactoryLamp:
                    AddLampId(productPart, searchCategory, langIds, entries, art, articleId);
                    break;
                case SearchCategories.ULDIdsOnlyEquipment:
                    AddLeoId(productPart, searchCategory, langIds, entries, equipment, art, structDba, articleId);
                    break;
                case SearchCategories.SortNoOnlyEquipment:
                    AddSortNo(productPart, searchCategory, langIds, entries, equipment, articleId);
                    break;
                case SearchCategories.SetInternalPhotometry:
                    AddUseLampPhotometry(productPart, searchCategory, langIds, entries, equipment, articleId);
                    break;
                case SearchCategories.Position:
                    AddPosition(productPart, searchCategory, langIds, entries, equipment, articleId);
                    break;
                default:
                    existraEntries = false;
                    break;
            }
            return existraEntries;
        }

        private void AddPosition(ProductParts productPart, SearchCategories searchCategory, IEnumerable<int> langIds, List<SearchTableEntry> entries, Equipment equipment, int articleId)
        {
            var position = equipment.Position;
            foreach (var langId in langIds)
            {
                entries.Add(new SearchTableEntry(articleId, langId, productPart, searchCategory, position, equipment.ID));
            }
        }

        private void AddUseLampPhotometry(ProductParts productPart, SearchCategories searchCategory, IEnumerable<int> langIds, List<SearchTableEntry> entries, Equipment equipment, int articleId)
        {
            // The flag is stored numerically, 1 for true and 0 for false.
            var lampCanOverridePhotometry = Convert.ToDouble(equipment.LampCanOverridePhotometry ? 1 : 0);
            foreach (var langId in langIds)
            {
                entries.Add(new SearchTableEntry(articleId, langId, productPart, searchCategory, lampCanOverridePhotometry, equipment.ID));
            }
        }

        private void AddSortNo(ProductParts productPart, SearchCategories searchCategory, IEnumerable<int> langIds, List<SearchTableEntry> entries, Equipment equipment, int articleId)
        {
            // SortNo is converted to double so that it is stored as a numeric value.
            var sortNo = Convert.ToDouble(equipment.SortNo);
            foreach (var langId in langIds)
            {
                entries.Add(new SearchTableEntry(articleId, langId, productPart, searchCategory, sortNo, equipment.ID));
            }
        }

        private void AddLeoId(ProductParts productPart, SearchCategories searchCategory, IEnumerable<int> langIds, List<SearchTableEntry> entries, Equipment equipment, Article article, DBA structDba, int articleId)
        {
            int finalId;
            int equipmentId = equipment.ID;
            // Starts from the equipment's first parent. If that parent has a Family ancestor, the
            // result is the Family's first parent; otherwise it is the first parent of the
            // equipment's parent. First() throws when a parent is missing.
            int parentId = structDba.GetParentNodes(equipmentId).First().Id;
            Node node = structDba.GetParentNodes(parentId, NodeTypes.Family).FirstOrDefault();
            if (node != null)
            {
                finalId = structDba.GetParentNodes(node.Id).First().Id;
            }
            else
            {
                finalId = structDba.GetParentNodes(parentId).First().Id;
            }
            foreach (var langId in langIds)
            {
                entries.Add(new SearchTableEntry(articleId, langId, productPart, searchCategory, finalId, equipment.ID));
            }
        }

        /// <summary>
        /// For every LEO, the optional lamp data and then the main lamp data each produce an entry.
        /// The value is the lamp's ID and the Id is its Equip's ID, so entries cover the whole
        /// article, not just the equipment passed to AddEntries.
        /// </summary>
        protected virtual void AddLampId(ProductParts productPart, SearchCategories searchCategory, IEnumerable<int> langIds, List<SearchTableEntry> entries, Article art, int articleId)
        {
            List<DataItem> dataItemList;
            try
            {
                // Any exception from GetDataItems is treated as no data, so the article adds no
                // entries here.
                dataItemList = ULDEngine.GetDataItems(art);
            }
            catch (Exception)
            {
                // ignore empty uds
                dataItemList = new List<DataItem>();
            }
            foreach (var item in dataItemList)
            {
                foreach (var leo in item.LEOList)
                {
                    var lampDatas = new List<LampData>();
                    if (leo.LampDataOptionals != null)
                    {
                        foreach (var lampDataOptional in leo.LampDataOptionals)
                        {
                            lampDatas.Add(lampDataOptional);
                        }
                    }
                    if (leo.LampData != null)
                    {
                        lampDatas.Add(leo.LampData);
                    }
                    foreach (var lampData in lampDatas)
                    {
                        if (lampData.Equip == null)
                        {
                            continue;
                        }
                        foreach (var langId in langIds)
                        {
                            var tmpEntry = new SearchTableEntry(articleId, langId, productPart, searchCategory, lampData.Lamp.ID, lampData.Equip.ID);
                            // Contains relies on SearchTableEntry equality, so a lamp reached
                            // through several LEOs is written once per language.
                            if (!entries.Contains(tmpEntry))
                            {
                                entries.Add(tmpEntry);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An entry is written only when three conditions hold: the LEO's surface lets a lamp
        /// override photometry, the lamp data's Equip allows it too, and that Equip has a
        /// PhotometryFile. The stored value is that file's ID.
        /// </summary>
        protected virtual void AddPhotometry(ProductParts productPart, SearchCategories searchCategory, IEnumerable<int> langIds, List<SearchTableEntry> entries, Article art, int articleId)
        {
            List<DataItem> dataItemList;
            try
            {
                dataItemList = ULDEngine.GetDataItems(art);
            }
            catch (Exception)
            {
                // ignore empty uds
                dataItemList = new List<DataItem>();
            }
            foreach (var item in dataItemList)
            {
                foreach (var leo in item.LEOList)
                {
                    if (!leo.LightEmittingSurface.LampCanOverridePhotometry)
                    {
                        continue;
                    }
                    var lampDatas = new List<LampData>();
                    if (leo.LampDataOptionals != null)
                    {
                        foreach (var lampDataOptional in leo.LampDataOptionals)
                        {
                            lampDatas.Add(lampDataOptional);
                        }
                    }
                    if (leo.LampData != null)
                    {
                        lampDatas.Add(leo.LampData);
                    }
                    foreach (var lampData in lampDatas)
                    {
                        if (lampData.Equip == null ||
                            !lampData.Equip.LampCanOverridePhotometry ||
                            lampData.Equip.PhotometryFile == null)
                        {
                            continue;
                        }
                        var fileId = lampData.Equip.PhotometryFile.ID;
                        foreach (var langId in langIds)
                        {
                            var tmpEntry = new SearchTableEntry(articleId, langId, productPart, searchCategory, fileId, lampData.Equip.ID);
                            if (!entries.Contains(tmpEntry))
                            {
                                entries.Add(tmpEntry);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The language id serves as the LCID for number formatting, and 0 falls back to the
        /// current culture. For example, with NoLamps 2, a lamp "LED" of 12.346 W and language
        /// 1031, the text is "2 x LED 12,35W" and the numeric value is 24.7. Each lamp of the
        /// equipment gives its own entry.
        /// </summary>
        protected virtual void AddLampCountLampNameLampPower(ProductParts productPart, SearchCategories searchCategory, IEnumerable<int> langIds, List<SearchTableEntry> entries, Equipment equipment, DBA structDba, int articleId)
        {
            foreach (var langId in langIds)
            {
                var culture = CultureInfo.CurrentCulture;
                if (langId != 0)
                {
                    // new CultureInfo throws CultureNotFoundException for a language id that is
                    // not a known LCID.
                    culture = new CultureInfo(langId);
                }
                var lamps = GetEquipmentLamps(equipment.ID, langId, structDba);
                foreach (var lamp in lamps)
                {
                    entries.Add(new SearchTableEntry(articleId, langId, productPart, searchCategory,
                                                     equipment.NoLamps + " x " + lamp.GetName(langId) + " " +
                                                     Math.Round(lamp.LampData.Power, 2).ToString(culture) + "W", Math.Round(lamp.LampData.Power, 2) * equipment.NoLamps, null, equipment.ID));
                }
            }
        }

        /// <summary>
        /// Works like the name-and-power variant without the lamp name, and puts a space before W,
        /// e.g. "2 x 12.35 W" under 2057 with a numeric value of 24.7.
        /// </summary>
        private static void AddLampCountLampPower(ProductParts productPart, SearchCategories searchCategory, IEnumerable<int> langIds, List<SearchTableEntry> entries, Equipment equipment, DBA structDba, int articleId)
        {
            foreach (var langId in langIds)
            {
                var culture = CultureInfo.CurrentCulture;
                if (langId != 0)
                {
                    culture = new CultureInfo(langId);
                }
                var lamps = GetEquipmentLamps(equipment.ID, langId, structDba);
                foreach (var lamp in lamps)
                {
                    entries.Add(new SearchTableEntry(articleId, langId, productPart, searchCategory,
                                                     equipment.NoLamps + " x " + Math.Round(lamp.LampData.Power, 2).ToString(culture) + " W", Math.Round(lamp.LampData.Power, 2) * equipment.NoLamps, null, equipment.ID));
                }
            }
        }

        /// <summary>
        /// For example, with NoLamps 3 and a lamp named "T5", the text is "3 x T5"; each lamp adds
        /// one entry per language.
        /// </summary>
        protected virtual void AddLampCountLampName(ProductParts productPart, SearchCategories searchCategory, IEnumerable<int> langIds, List<SearchTableEntry> entries, Equipment equipment, DBA structDba, int articleId)
        {
            foreach (var langId in langIds)
            {
                var lamps = GetEquipmentLamps(equipment.ID, langId, structDba);
                foreach (var lamp in lamps)
                {
                    entries.Add(new SearchTableEntry(articleId, langId, productPart, searchCategory, equipment.NoLamps + " x " + lamp.GetName(langId), equipment.ID));
                }
            }
        }

        /// <summary>
        /// Writes one entry per lamp and language holding that lamp's name in the language.
        /// </summary>
        protected virtual void AddName(ProductParts productPart, SearchCategories searchCategory, IEnumerable<int> langIds, List<SearchTableEntry> entries, Article art, Equipment equipment, DBA structDba, int articleId)
        {
            foreach (var langId in langIds)
            {
                var lamps = GetEquipmentLamps(equipment.ID, langId, structDba);
                foreach (var lamp in lamps)
                {
                    entries.Add(new SearchTableEntry(articleId, langId, productPart, searchCategory, lamp.GetName(langId), equipment.ID));
                }
            }
        }

        /// <summary>
        /// NoLamps is stored as a double, so it can be compared numerically.
        /// </summary>
        protected virtual void AddNumberOfLamps(ProductParts productPart, SearchCategories searchCategory, IEnumerable<int> langIds, List<SearchTableEntry> entries, Equipment equipment, int articleId)
        {
            foreach (var langId in langIds)
            {
                entries.Add(new SearchTableEntry(articleId, langId, productPart, searchCategory, Convert.ToDouble(equipment.NoLamps), equipment.ID));
            }
        }

        /// <summary>
        /// TotalLoad is rounded to two decimals, the same rounding the lamp-power texts use.
        /// </summary>
        protected virtual void AddPower(ProductParts productPart, SearchCategories searchCategory, IEnumerable<int> langIds, List<SearchTableEntry> entries, Equipment equipment, int articleId, DBA structDba)
        {
            foreach (int langId in langIds)
            {
                entries.Add(new SearchTableEntry(articleId, langId, productPart, searchCategory, Math.Round(equipment.TotalLoad, 2), equipment.ID));
            }
        }

        /// <summary>
        /// Forwards to the static lookup on SearchTableManager, so readers and subclasses call it
        /// without holding a manager instance.
        /// </summary>
        protected static IList<LampGeometry> GetEquipmentLamps(int equipmentId, int langId, DBA dba)
        {
            return SearchTableManager.GetEquipmentLamps(equipmentId, langId, dba);
        }
    }
}
