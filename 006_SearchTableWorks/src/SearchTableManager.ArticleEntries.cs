/*
 * Converts one article from the structure model into search-table rows and inserts them through
 * the shared OLE database connection. WriteArticleInSearchTable walks the requested (product part,
 * search category) pairs in order. Each pair goes to a branch that reads the article, its
 * mountings, design categories, light emitting surfaces, lamps, equipments, groups, regions,
 * accessories or modifications, and appends SearchTableEntry objects to one shared list, in most
 * branches one row per requested language. The rows in that list are inserted one at a time only
 * after every pair has been handled. Failures are logged per pair or per row through
 * AddErrorToList, pairs with no matching branch are remembered in _unimplementedCombinations, and
 * lamp geometries are kept in _lampCache across calls.
 */
#region Using

using Dial.Data.OleDatabases;
using Dial.IO;
using Dial.Infrastructure.Logging;
using PhotometrySuite.Import.Access.Services;
using SearchTableWorks.Infrastructure;
using SearchTableWorks.Model;
using SearchTableWorks.StructureReaders;
using SearchTableWorksEnums;
using Structure;
using StructureEnums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using SingleEquipment = PhotometrySuite.Core.Model.Light.Equipment.SingleEquipment;

#endregion Using

namespace SearchTableWorks
{
    public partial class SearchTableManager : IDisposable
    {
        #region Private methods

        /// <summary>
        /// Writes an article to the SearchTable database.
        /// Articles details are read.
        /// All langIds of the given list with its product information data are processed to create fulltext search taste for this langIds.
        /// </summary>
        /// <param name="art">The article details as dial structure</param>
        /// <param name="langIds">The list of all language ids which should be used to create fulltext search taste</param>
        /// <param name="infosToUse">List of all searchCategories which should be used to create fulltext search taste</param>
        /// <param name="nagMode">In nag mode a warning (code 3) will be set if there are any errors. In non-nag mode a success (code 0) will be send even there are any errors.</param>
        private NonQueryResult WriteArticleInSearchTable(
            Structure.Article art,
            List<int> langIds,
            IEnumerable<KeyValuePair<ProductParts, SearchCategories>> infosToUse,
            bool nagMode,
            Structure.DBA structDba
        )
        {
            // The null checks sit before the try block, so a null langIds or infosToUse reaches
            // the caller as ArgumentNullException instead of being turned into
            // NonQueryResult.Error. The article itself is not checked here: a null art fails at
            // art.ID inside the try, and the method returns Error. structDba, which has no
            // parameter doc, is the structure access used for mounting and light-distribution
            // texts, parent-node lookups, lamp-node searches, lamp geometry loading and the
            // equipment readers.
            if (langIds == null) { throw new ArgumentNullException("langIds"); }
            if (infosToUse == null) { throw new ArgumentNullException("infosToUse"); }

            // ret stays NotExecuted when the connection is not open, so a caller can tell a call
            // that attempted nothing apart from Success and Error. It is reassigned only at the
            // end of the open-connection path or in the outer catch.
            NonQueryResult ret = NonQueryResult.NotExecuted;

            // The outer try covers the accessory and modification reads and the loop machinery. An
            // exception that escapes the per-pair and per-row catches ends the whole article with
            // Error, and every insert not yet issued is skipped.
            try
            {
                // Nothing is read or written unless the shared connection is already open. The
                // method does not open it, so callers must open _oleDatabaseAccess before writing
                // articles.
                if (_oleDatabaseAccess.State == ConnectionState.Open)
                {
                    // articleId goes into every row as its article key. For article-level data it
                    // is also the parent id, while the mounting, surface, accessory, region and
                    // modification branches put the id of that sub-object in the parent slot
                    // instead.
                    int articleId = art.ID;
                    // Accessories are fetched once per article before the loop, whether or not any
                    // Accessory pair is requested, and every Accessory branch reuses this list.
                    // Each item pairs an accessory with the combination id it belongs to, so an
                    // accessory listed under two combinations yields two sets of rows. An
                    // exception here is not caught per pair and turns the whole call into Error.
                    List<AccessoryAndCombiId> combisWithAccessories = GetCombisWithAccessoriesForLuminaire(articleId);
                    // The combination ids are projected from the accessory list, so an id repeats
                    // once for each accessory in that combination. These ids are what the
                    // modification lookup receives.
                    List<int> combiIds = combisWithAccessories.Select(acc => acc.CombiId).ToList();
                    // Modifications come back grouped by combination id and are read only by the
                    // ProductParts.Modified branch. Like the accessory read, a failure here fails
                    // the whole article rather than a single pair.
                    Dictionary<int, List<Modification>> modifications = GetCombisWithModificationsForLuminaire(articleId, combiIds);

                    // combinationProcessed tells whether the current part/category pair reached a
                    // real branch. Only a default branch or an equipment reader's return value
                    // sets it false. A pair that throws therefore still counts as processed and is
                    // reported as an error, not as unimplemented.
                    bool combinationProcessed;
                    // All pairs append to this single list, and helper methods receive it by
                    // reference or as an argument. Because it is shared, the Contains checks in
                    // some branches also suppress rows equal to ones added by earlier pairs. Rows
                    // appended before an exception stay in the list and are inserted later.
                    List<SearchTableEntry> entriesAsList = new List<SearchTableEntry>();
                    // Pairs are handled in the order infosToUse yields them. That order fixes the
                    // order of the collected rows and of the inserts, and decides which pair first
                    // loads a lamp node into _lampCache.
                    foreach (KeyValuePair<ProductParts, SearchCategories> info in infosToUse)
                    {
                        // The reset is needed on every iteration because the variable lives
                        // outside the loop. Without it, one unimplemented pair would leave the
                        // flag false and mark every following pair as unimplemented too.
                        combinationProcessed = true;
                        // Each pair has its own try, so an exception in one category is logged
                        // through AddErrorToList and the loop moves on to the next pair with the
                        // rows collected so far.
                        try
                        {
                            // The product part chooses which object of the article is read. Within
                            // most parts the search category then chooses the value.
                            switch (info.Key)
                            {
                                // Article-level categories read data of the article node itself or
                                // values computed over its whole structure. Most of them store the
                                // article id as the parent id.
                                case ProductParts.Article:
                                    // ArticleName,-Number,-Image,-Description; Advertisement text; Light color text (2700K etc.); Design category text ( Produkt Ingress, Produkt Text, Produkt Kosteninformationen)
                                    // Article metadata
                                    object content;
                                    // content is typed object because the branches store strings,
                                    // ints, doubles and nullable ints in it and pass it to the
                                    // SearchTableEntry constructor as object. It is declared once
                                    // in this case block and reused by the branches of the other
                                    // parts, which assign it before each use.
                                    switch (info.Value)
                                    {
                                        // One name row is built per requested language, with the
                                        // article as parent. Whatever GetName returns for a
                                        // language is stored here. Rows whose value counts as null
                                        // or empty are dropped later by the IsNullOrEmpty check,
                                        // not in this branch.
                                        case SearchCategories.ArticleName:
                                            foreach (int langId in langIds)
                                            {
                                                content = art.GetName(langId);
                                                // The six-argument constructor takes article id,
                                                // language id, part, category, value and parent id
                                                // in that order. For article-level values the parent
                                                // slot repeats the article id.
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        // Article numbers are read per language as well, so each
                                        // language row carries GetNumber's result for that
                                        // language id.
                                        case SearchCategories.ArticleNumber:
                                            foreach (int langId in langIds)
                                            {
                                                content = art.GetNumber(langId);
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        // The picture id does not depend on the language, so it is
                                        // read once and copied into every language row. When the
                                        // article has no picture, -1 is stored. Those rows are
                                        // still built and reach the insert unless IsNullOrEmpty
                                        // rejects them.
                                        case SearchCategories.ArticleImage:
                                            content = (art.Picture != null ? art.Picture.ID : -1);
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        // Descriptions follow the same per-language pattern as
                                        // names: one GetDescription call and one row per language.
                                        case SearchCategories.ArticleDescription:
                                            foreach (int langId in langIds)
                                            {
                                                content = art.GetDescription(langId);
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        // ColorCode stores the ID of the first language-dependent
                                        // info whose InformationTypeID is 2, not its text, so
                                        // every language row holds the same number. Without such
                                        // an info, no ColorCode row is produced and the pair still
                                        // counts as processed.
                                        case SearchCategories.ColorCode:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 2)
                                                {
                                                    content = inf.ID;
                                                    foreach (int langId in langIds)
                                                    {
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    // This break leaves the LangDepInfos loop, so a
                                                    // second info of type 2 is ignored. The break after
                                                    // the loop then leaves the category switch.
                                                    break;
                                                }
                                            }
                                            break;

                                        // Advertisement texts are read per language through
                                        // GetAdvertisementText, with the article as parent.
                                        case SearchCategories.AdvertisementText:
                                            foreach (int langId in langIds)
                                            {
                                                content = art.GetAdvertisementText(langId);
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        // MountingTypes writes one row for the main mounting and
                                        // one for each optional mounting, for each language,
                                        // parented to the mounting's own id. Example: two
                                        // languages, a main mounting and three optionals give 2 ×
                                        // (1 + 3) = 8 rows, grouped language by language. Either
                                        // node may be null, and a missing node adds no rows.
                                        case SearchCategories.MountingTypes:
                                            foreach (int langId in langIds)
                                            {
                                                if (art.MountingNode != null)
                                                {
                                                    // The text comes from GetValueFromMountingNode,
                                                    // which receives the language and structDba, so the
                                                    // same mounting can yield a different string per
                                                    // language.
                                                    content = GetValueFromMountingNode(art.MountingNode, langId, structDba);
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, art.MountingNode.ID);
                                                    entriesAsList.Add(entry);
                                                }

                                                // Optional mountings are read through
                                                // MountingOptionalsNode.Mountings. The node is
                                                // checked for null, and each mounting it lists is
                                                // used as it is.
                                                if (art.MountingOptionalsNode != null)
                                                {
                                                    foreach (Mounting m in art.MountingOptionalsNode.Mountings)
                                                    {
                                                        content = GetValueFromMountingNode(m, langId, structDba);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, m.ID);
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                            }

                                            break;

                                        // MountingTypeId stores the MountingType of each mounting.
                                        // The value is the same for all languages and is repeated
                                        // in every language row, mounting by mounting, with the
                                        // main mounting first.
                                        case SearchCategories.MountingTypeId:
                                            foreach (int langId in langIds)
                                            {
                                                if (art.MountingNode != null)
                                                {
                                                    content = art.MountingNode.MountingType;
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, art.MountingNode.ID);
                                                    entriesAsList.Add(entry);
                                                }

                                                if (art.MountingOptionalsNode != null)
                                                {
                                                    foreach (Mounting m in art.MountingOptionalsNode.Mountings)
                                                    {
                                                        content = m.MountingType;
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, m.ID);
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                            }
                                            break;

                                        // Default distances use the MountingTypeId layout: main
                                        // mounting first, then the optionals, for each language,
                                        // each row parented to its mounting id.
                                        case SearchCategories.MountingDefaultDistance:
                                            foreach (int langId in langIds)
                                            {
                                                if (art.MountingNode != null)
                                                {
                                                    content = art.MountingNode.DefaultDistance;
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, art.MountingNode.ID);
                                                    entriesAsList.Add(entry);
                                                }

                                                if (art.MountingOptionalsNode != null)
                                                {
                                                    foreach (Mounting m in art.MountingOptionalsNode.Mountings)
                                                    {
                                                        content = m.DefaultDistance;
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, m.ID);
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                            }
                                            break;

                                        // Mounting heights use the same layout as default
                                        // distances, with one row per mounting and language.
                                        case SearchCategories.MountingHeight:
                                            foreach (int langId in langIds)
                                            {
                                                if (art.MountingNode != null)
                                                {
                                                    content = art.MountingNode.MountingHeight;
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, art.MountingNode.ID);
                                                    entriesAsList.Add(entry);
                                                }

                                                if (art.MountingOptionalsNode != null)
                                                {
                                                    foreach (Mounting m in art.MountingOptionalsNode.Mountings)
                                                    {
                                                        content = m.MountingHeight;
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, m.ID);
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                            }
                                            break;

                                        // Design categories with NodeSubType 19 become
                                        // ProductDescription rows, one for each matching category
                                        // and language. Their names are turned into strings and
                                        // passed to the longer constructor overload. That overload
                                        // also takes the category's DxID and ID, with null in the
                                        // slot between the value and those ids.
                                        case SearchCategories.ProductDescription:
                                            foreach (DesignCategory dc in art.DesignCategories)
                                            {
                                                if (dc.NodeSubType == 19)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = dc.GetName(langId);
                                                        // content.ToString() makes the stored value a string
                                                        // whatever GetName returns. A null name would throw
                                                        // here and end the whole category through the
                                                        // per-pair catch, keeping the rows added before it.
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content.ToString(), null, dc.DxID, dc.ID);
                                                        // List.Contains compares rows with
                                                        // SearchTableEntry's Equals. A row equal to one
                                                        // already collected, from this pair or any earlier
                                                        // one, is therefore skipped.
                                                        if (!entriesAsList.Contains(entry))
                                                        {
                                                            entriesAsList.Add(entry);
                                                        }
                                                    }
                                                }
                                            }
                                            break;

                                        // ProductIntroduction repeats the design-category pattern
                                        // for NodeSubType 20, with the same conversion to string
                                        // and the same Contains check.
                                        case SearchCategories.ProductIntroduction:
                                            foreach (DesignCategory dc in art.DesignCategories)
                                            {
                                                if (dc.NodeSubType == 20)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = dc.GetName(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content.ToString(), null, dc.DxID, dc.ID);
                                                        if (!entriesAsList.Contains(entry))
                                                        {
                                                            entriesAsList.Add(entry);
                                                        }
                                                    }
                                                }
                                            }
                                            break;

                                        // TechnicalData repeats the pattern for NodeSubType 21.
                                        case SearchCategories.TechnicalData:
                                            foreach (DesignCategory dc in art.DesignCategories)
                                            {
                                                if (dc.NodeSubType == 21)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = dc.GetName(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content.ToString(), null, dc.DxID, dc.ID);
                                                        if (!entriesAsList.Contains(entry))
                                                        {
                                                            entriesAsList.Add(entry);
                                                        }
                                                    }
                                                }
                                            }
                                            break;

                                        // Application repeats the pattern for NodeSubType 23. No
                                        // design-category branch here matches NodeSubType 22.
                                        case SearchCategories.Application:
                                            foreach (DesignCategory dc in art.DesignCategories)
                                            {
                                                if (dc.NodeSubType == 23)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = dc.GetName(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content.ToString(), null, dc.DxID, dc.ID);
                                                        if (!entriesAsList.Contains(entry))
                                                        {
                                                            entriesAsList.Add(entry);
                                                        }
                                                    }
                                                }
                                            }
                                            break;

                                        // UniqueSellingPoint repeats the pattern for NodeSubType
                                        // 25.
                                        case SearchCategories.UniqueSellingPoint:
                                            foreach (DesignCategory dc in art.DesignCategories)
                                            {
                                                if (dc.NodeSubType == 25)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = dc.GetName(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content.ToString(), null, dc.DxID, dc.ID);
                                                        if (!entriesAsList.Contains(entry))
                                                        {
                                                            entriesAsList.Add(entry);
                                                        }
                                                    }
                                                }
                                            }
                                            break;

                                        // CustomerBenefit repeats the pattern for NodeSubType 26.
                                        case SearchCategories.CustomerBenefit:
                                            foreach (DesignCategory dc in art.DesignCategories)
                                            {
                                                if (dc.NodeSubType == 26)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = dc.GetName(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content.ToString(), null, dc.DxID, dc.ID);
                                                        if (!entriesAsList.Contains(entry))
                                                        {
                                                            entriesAsList.Add(entry);
                                                        }
                                                    }
                                                }
                                            }
                                            break;

                                        // ProductTree matches NodeSubType 24, so the subtypes do
                                        // not follow the order of the branches: the ones above use
                                        // 19, 20, 21, 23, 25 and 26, and this one 24.
                                        case SearchCategories.ProductTree:
                                            foreach (DesignCategory dc in art.DesignCategories)
                                            {
                                                if (dc.NodeSubType == 24)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = dc.GetName(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content.ToString(), null, dc.DxID, dc.ID);
                                                        if (!entriesAsList.Contains(entry))
                                                        {
                                                            entriesAsList.Add(entry);
                                                        }
                                                    }
                                                }
                                            }
                                            break;

                                        // Property1 takes the first language-dependent info that
                                        // has InformationTypeID 12 and a DialDefined value of 1,
                                        // and writes its content for each language. Infos of the
                                        // right type with another DialDefined value are passed
                                        // over. Without a match, no row is written.
                                        case SearchCategories.Property1:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 12 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        // GetContent is called with the language id, so each
                                                        // row holds that language's text of the one matched
                                                        // info.
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    // Leaving the info loop after the first match means
                                                    // a second info of the same type does not
                                                    // contribute.
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property2 to Property10 follow Property1 with
                                        // consecutive type ids, so PropertyN reads
                                        // InformationTypeID N + 11. For example, Property2 reads
                                        // 13 and Property10 reads 21.
                                        case SearchCategories.Property2:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 13 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property3 reads InformationTypeID 14 with the same
                                        // first-match, DialDefined-only rule.
                                        case SearchCategories.Property3:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 14 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property4 reads InformationTypeID 15.
                                        case SearchCategories.Property4:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 15 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property5 reads InformationTypeID 16.
                                        case SearchCategories.Property5:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 16 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property6 reads InformationTypeID 17.
                                        case SearchCategories.Property6:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 17 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property7 reads InformationTypeID 18.
                                        case SearchCategories.Property7:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 18 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property8 reads InformationTypeID 19.
                                        case SearchCategories.Property8:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 19 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property9 reads InformationTypeID 20.
                                        case SearchCategories.Property9:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 20 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property10 reads InformationTypeID 21, the last id of
                                        // the N + 11 run.
                                        case SearchCategories.Property10:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 21 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // From Property11 the mapping shifts: Property11 to
                                        // Property20 read types 26 to 35, so PropertyN reads N +
                                        // 15. Types 22 to 25 are therefore not read by any
                                        // PropertyN branch.
                                        case SearchCategories.Property11:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 26 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property12 reads InformationTypeID 27.
                                        case SearchCategories.Property12:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 27 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property13 reads InformationTypeID 28.
                                        case SearchCategories.Property13:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 28 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property14 reads InformationTypeID 29.
                                        case SearchCategories.Property14:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 29 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property15 reads InformationTypeID 30.
                                        case SearchCategories.Property15:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 30 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property16 reads InformationTypeID 31.
                                        case SearchCategories.Property16:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 31 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property17 reads InformationTypeID 32.
                                        case SearchCategories.Property17:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 32 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property18 reads InformationTypeID 33.
                                        case SearchCategories.Property18:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 33 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property19 reads InformationTypeID 34.
                                        case SearchCategories.Property19:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 34 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property20 reads InformationTypeID 35, the last id of
                                        // the N + 15 run.
                                        case SearchCategories.Property20:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 35 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property21 to Property30 share InformationTypeID 36 and
                                        // are told apart by TypeName; Property21 needs exactly
                                        // "text21". The == comparison on strings is ordinal and
                                        // case sensitive, so "Text21" would not match and no row
                                        // would be written.
                                        case SearchCategories.Property21:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 36 && inf.TypeName == "text21" && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property22 matches TypeName "text22" under type 36,
                                        // first match only.
                                        case SearchCategories.Property22:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 36 && inf.TypeName == "text22" && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property23 matches "text23" under type 36.
                                        case SearchCategories.Property23:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 36 && inf.TypeName == "text23" && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property24 matches "text24" under type 36.
                                        case SearchCategories.Property24:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 36 && inf.TypeName == "text24" && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property25 matches "text25" under type 36.
                                        case SearchCategories.Property25:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 36 && inf.TypeName == "text25" && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property26 matches "text26" under type 36.
                                        case SearchCategories.Property26:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 36 && inf.TypeName == "text26" && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property27 matches "text27" under type 36.
                                        case SearchCategories.Property27:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 36 && inf.TypeName == "text27" && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property28 matches "text28" under type 36.
                                        case SearchCategories.Property28:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 36 && inf.TypeName == "text28" && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property29 matches "text29" under type 36.
                                        case SearchCategories.Property29:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 36 && inf.TypeName == "text29" && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // Property30 matches "text30" under type 36. Numbered
                                        // texts above 30 are reached only through AdditionalText.
                                        case SearchCategories.Property30:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 36 && inf.TypeName == "text30" && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // AdditionalText collects every DialDefined info whose
                                        // TypeName contains "text" and whose number exceeds 20,
                                        // whatever its InformationTypeID. Unlike the PropertyN
                                        // branches there is no break, so each matching info
                                        // contributes rows. The category written is a string built
                                        // from the number instead of the enum value, so the same
                                        // info can appear both here and under a PropertyN
                                        // category.
                                        case SearchCategories.AdditionalText:
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                // The number is parsed after removing every "text"
                                                // from TypeName: "text23" gives 23 and passes, and
                                                // "text5" gives 5 and is skipped. A TypeName such as
                                                // "textA" makes Convert.ToInt32 throw
                                                // FormatException, which ends the whole
                                                // AdditionalText pair through the per-pair catch,
                                                // while rows already added stay. The && order runs
                                                // the DialDefined and Contains checks before the
                                                // parse.
                                                if (inf.DialDefined == 1 && inf.TypeName.Contains("text") && Convert.ToInt32(inf.TypeName.Replace("text", string.Empty)) > 20)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        // This branch uses the two-argument GetContent
                                                        // overload with true, whereas the PropertyN branches
                                                        // call the one-argument form.
                                                        content = inf.GetContent(langId, true);
                                                        // Example: TypeName "text27" yields the category
                                                        // name "AdditionalText27". The number is parsed
                                                        // again here, once per language.
                                                        string propName = $"AdditionalText{Convert.ToInt32(inf.TypeName.Replace("text", string.Empty))}";
                                                        // This overload takes the category as a string
                                                        // instead of the SearchCategories value. All other
                                                        // arguments match the article-level layout, with the
                                                        // article as parent.
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, propName, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                            }
                                            break;

                                        // Image1 builds a row whose initial content is -1 typed as
                                        // int? and hands it by ref to
                                        // AddBasicAdditionalFileIdToEntry with key "Pic1". The row
                                        // is kept only when the helper returns true. Because the
                                        // row is passed by ref, the helper may replace it, and the
                                        // instance added is whatever the variable holds
                                        // afterwards.
                                        case SearchCategories.Image1:
                                            foreach (int langId in langIds)
                                            {
                                                // The (int?) cast gives the literal the nullable
                                                // type, which fixes the constructor overload chosen
                                                // and the boxed type of the initial value.
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "Pic1", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        // Image2 differs from Image1 only in the key "Pic2"; the
                                        // same keep-only-on-true rule applies.
                                        case SearchCategories.Image2:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "Pic2", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        // Image3 uses key "Pic3".
                                        case SearchCategories.Image3:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "Pic3", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        // Image4 uses key "Pic4".
                                        case SearchCategories.Image4:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "Pic4", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        // Image5 uses key "Pic5".
                                        case SearchCategories.Image5:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "Pic5", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        // Image6 uses key "Pic6".
                                        case SearchCategories.Image6:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "Pic6", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        // Image7 uses key "Pic7".
                                        case SearchCategories.Image7:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "Pic7", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        // Image8 uses key "Pic8".
                                        case SearchCategories.Image8:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "Pic8", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        // Image9 uses key "Pic9".
                                        case SearchCategories.Image9:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "Pic9", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        // Image10 uses key "Pic10", the last of the image keys.
                                        case SearchCategories.Image10:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "Pic10", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        // The Pdf branches call the same helper with keys "PDF1"
                                        // to "PDF10". These keys are written in upper case, while
                                        // the image and file keys use mixed case, so the exact
                                        // spelling passed matters to the helper.
                                        case SearchCategories.Pdf1:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "PDF1", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        // Pdf2 uses key "PDF2".
                                        case SearchCategories.Pdf2:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "PDF2", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.Pdf3:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "PDF3", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.Pdf4:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "PDF4", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.Pdf5:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "PDF5", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.Pdf6:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "PDF6", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.Pdf7:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "PDF7", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.Pdf8:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "PDF8", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.Pdf9:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "PDF9", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.Pdf10:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "PDF10", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        // File1 to File10 call the helper with keys "File1" to
                                        // "File10" and keep a row only when it returns true.
                                        case SearchCategories.File1:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "File1", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        // File2 uses key "File2".
                                        case SearchCategories.File2:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "File2", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.File3:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "File3", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.File4:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "File4", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.File5:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "File5", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.File6:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "File6", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.File7:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "File7", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.File8:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "File8", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.File9:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "File9", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.File10:
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, (int?)-1, articleId);
                                                if (AddBasicAdditionalFileIdToEntry(art, "File10", ref entry))
                                                {
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        // GetInfoNumericContent is called inside the language
                                        // loop, once per language with identical arguments. The
                                        // branches that follow read their value once before the
                                        // loop instead.
                                        case SearchCategories.ElectricalEfficency:
                                            foreach (int langId in langIds)
                                            {
                                                content = GetInfoNumericContent(art, InfoTypes.LuminaireEfficacy);
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        // The GetNumericLumSearchInfo value is read once per
                                        // article by its key and copied into every language row,
                                        // with the article as parent.
                                        case SearchCategories.EconomicUrbanVehicularProduct:
                                            content = GetNumericLumSearchInfo(articleId, "4ff360bf30b2442ea7046b50ac672eb3"); //internal name of LSPS-Translation-Entry for EconomicUrbanVehicularProduct
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        // Same pattern as the category above, with a different
                                        // key.
                                        case SearchCategories.ExtendedRoadwayPlacementProduct:
                                            content = GetNumericLumSearchInfo(articleId, "f541a542d25944b695e494d970e1c7d9"); //internal name of LSPS-Translation-Entry for ExtendedRoadwayPlacementProduct
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        case SearchCategories.CommuterRoadAccessProduct:
                                            content = GetNumericLumSearchInfo(articleId, "3e76e2c678d54090ad506d147a37df5e"); //internal name of LSPS-Translation-Entry for CommuterRoadAccessProduct
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        // Same single-read pattern, with the value copied to each
                                        // language row.
                                        case SearchCategories.PropertyWithTotalLoad:
                                            content = GetNumericLumSearchInfo(articleId, "9225018f1d1c4fe5a352ab044ac238b4"); //internal name of LSPS-Translation-Entry for ETKGRW
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        case SearchCategories.PropertyOutdoor:
                                            content = GetNumericLumSearchInfo(articleId, "dd7908ca5f714df3b04c6162d0763493"); //internal name of LSPS-Translation-Entry for Outdoor
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        // Same single-read pattern with its own key.
                                        case SearchCategories.PropertyIndoor:
                                            content = GetNumericLumSearchInfo(articleId, "bfcd2378611740b2a7de12a959a7ca12"); //internal name of LSPS-Translation-Entry for Indoor
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        // ControlGearId stores each light emitting surface's
                                        // Socket.Content, parented to the surface id. Surfaces
                                        // without a socket and those whose content is "---" are
                                        // skipped.
                                        case SearchCategories.ControlGearId:

                                            List<DataItem> disForCGs;
                                            try
                                            {
                                                // If GetDataItems throws, the list is replaced by an
                                                // empty one. The category then produces no rows and
                                                // logs no error.
                                                disForCGs = ULDEngine.GetDataItems(art);
                                            }
                                            catch (Exception)
                                            {
                                                disForCGs = new List<DataItem>();
                                            }

                                            foreach (DataItem di in disForCGs)
                                            {
                                                // The check throws only when there is exactly one
                                                // data item and it has no surfaces. The exception
                                                // reaches the per-pair catch and is logged with
                                                // language -1. With two data items, one of them
                                                // empty, nothing is thrown and the empty one is
                                                // simply skipped.
                                                if (disForCGs.Count == 1 && di.LEOList.Count == 0)
                                                {
                                                    throw new Exception("No light emitting surface found.");
                                                }
                                                // OrderBy is stable and ascending by the Emergency
                                                // value, so surfaces with equal Emergency keep their
                                                // list order. This fixes the row order and decides
                                                // which of two equal rows survives the Contains
                                                // check.
                                                foreach (LEO leo in di.LEOList.OrderBy(leo => leo.LightEmittingSurface.Emergency))
                                                {
                                                    if (leo.LightEmittingSurface.Socket != null && !leo.LightEmittingSurface.Socket.Content.Equals("---"))
                                                    {
                                                        content = leo.LightEmittingSurface.Socket.Content;
                                                        foreach (int langId in langIds)
                                                        {
                                                            // Rows equal to one already collected, according to
                                                            // SearchTableEntry's Equals, are skipped.
                                                            SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, leo.LightEmittingSurface.ID);
                                                            if (!entriesAsList.Contains(entry))
                                                            {
                                                                entriesAsList.Add(entry);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            break;

                                        // LumDistType writes a light-distribution text per surface
                                        // and language. It uses the same GetDataItems fallback,
                                        // single-empty-item check and Emergency ordering as
                                        // ControlGearId.
                                        case SearchCategories.LumDistType:
                                            List<DataItem> disForLum;
                                            try
                                            {
                                                disForLum = ULDEngine.GetDataItems(art);
                                            }
                                            catch (Exception)
                                            {
                                                disForLum = new List<DataItem>();
                                            }

                                            foreach (DataItem di in disForLum)
                                            {
                                                if (disForLum.Count == 1 && di.LEOList.Count == 0)
                                                {
                                                    throw new Exception("No light emitting surface found.");
                                                }
                                                foreach (LEO leo in di.LEOList.OrderBy(leo => leo.LightEmittingSurface.Emergency))
                                                {
                                                    //ignore IsDefault ... invalid lumdists need to be shown bc. the product data is also (currently) invalid | Related BLDE-779
                                                    foreach (int langId in langIds)
                                                    {
                                                        // GetLumDistFromId turns the surface's LumDistType
                                                        // into text for the given language through
                                                        // structDba, once per surface and language.
                                                        content = GetLumDistFromId(leo.LightEmittingSurface.LumDistType, langId, structDba);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, leo.LightEmittingSurface.ID);
                                                        if (!entriesAsList.Contains(entry))
                                                        {
                                                            entriesAsList.Add(entry);
                                                        }
                                                    }
                                                }
                                            }
                                            break;

                                        case SearchCategories.LightSourceName:
                                            // Light source names come fully built from
                                            // GetArticleLightSourceNames for all languages. A null
                                            // result adds nothing and logs no error.
                                            List<SearchTableEntry> entries = GetArticleLightSourceNames(art, langIds);
                                            if (entries != null)
                                            {
                                                entriesAsList.AddRange(entries);
                                            }
                                            break;

                                        case SearchCategories.ProductTypeID:
                                            // The product type id is stored as double, the numeric
                                            // form also used by the counts and sums in this
                                            // switch.
                                            content = (double)art.ProductTypeID;
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        case SearchCategories.ProductTypeName:
                                            foreach (int langId in langIds)
                                            {
                                                // Product type names are looked up per language
                                                // through GetLazyProductTypeNames and skipped when
                                                // empty, so languages without a name get no row.
                                                // content.ToString() needs a non-null result; a null
                                                // would throw and end the pair.
                                                content = GetLazyProductTypeNames(art.ProductTypeID, langId);
                                                if (!string.IsNullOrEmpty(content.ToString()))
                                                {
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        // LampCount sums lamp numbers over all surfaces of all
                                        // data items. A surface with LampData adds its
                                        // Equip.NoLamps. Otherwise, if optional lamp data exist,
                                        // the first one after sorting adds its NoLamps, and a
                                        // surface with neither adds 0. Example: one surface with 2
                                        // lamps and one with a single lamp in its first optional
                                        // give 3. GetDataItems is not wrapped here, so its failure
                                        // is logged by the per-pair catch.
                                        case SearchCategories.LampCount:

                                            List<DataItem> disLD = ULDEngine.GetDataItems(art);
                                            double lampCount = 0;

                                            foreach (DataItem di in disLD)
                                            {
                                                foreach (LEO leo in di.LEOList)
                                                {
                                                    if (leo.LampData != null)
                                                    {
                                                        lampCount += leo.LampData.Equip.NoLamps;
                                                    }
                                                    else if (leo.LampDataOptionals != null && leo.LampDataOptionals.Count > 0)
                                                    {
                                                        // Sort works in place: it reorders the surface's
                                                        // LampDataOptionals list itself using the element
                                                        // type's default comparison. Later code that reads
                                                        // the same list object sees the new order.
                                                        leo.LampDataOptionals.Sort();
                                                        lampCount += leo.LampDataOptionals[0].Equip.NoLamps;
                                                    }
                                                }
                                            }

                                            // The total is computed even when langIds is empty,
                                            // but rows are written only per language, so an empty
                                            // language list stores nothing.
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, lampCount, articleId);
                                                entriesAsList.Add(entry);
                                            }

                                            break;

                                        // The count is the number of LEO entries summed over all
                                        // data items; for example, data items with 2 and 1
                                        // surfaces give 3. The result is stored as double, and
                                        // GetDataItems failures go to the per-pair catch.
                                        case SearchCategories.NumberOfHalfTransparentSurfaces:

                                            double numberOfLightEmittingSurfaces = 0;
                                            foreach (DataItem dataItem in ULDEngine.GetDataItems(art))
                                            {
                                                numberOfLightEmittingSurfaces += dataItem.LEOList.Count;
                                            }

                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, numberOfLightEmittingSurfaces, articleId);
                                                entriesAsList.Add(entry);
                                            }

                                            break;

                                        case SearchCategories.EAN:
                                            // The EAN does not depend on the language and is
                                            // copied into every language row.
                                            content = art.Ean;
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        case SearchCategories.SaleText:
                                            // SaleText takes the first DialDefined info with
                                            // InformationTypeID 3 and writes its per-language
                                            // content, then leaves the info loop.
                                            foreach (LanguageDependentInformation inf in art.LangDepInfos)
                                            {
                                                if (inf.InformationTypeID == 3 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.GetContent(langId);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                    break;
                                                }
                                            }
                                            break;

                                        // FocusShape and the four categories after it scan
                                        // art.Infos rather than LangDepInfos and have no break, so
                                        // each DialDefined info of the type produces rows. The
                                        // single Content value is repeated for every language.
                                        case SearchCategories.FocusShape:
                                            //article->infos t_id=45
                                            foreach (Information inf in art.Infos)
                                            {
                                                if (inf.InformationTypeID == 45 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.Content;
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                            }
                                            break;

                                        // Two infos of type 43 would give two rows per language
                                        // with the same parent, and both reach the insert.
                                        case SearchCategories.MountingObjects:
                                            //article->infos t_id=43
                                            foreach (Information inf in art.Infos)
                                            {
                                                if (inf.InformationTypeID == 43 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.Content;
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                            }
                                            break;

                                        // MountingPurpose applies the same every-match rule to
                                        // type 44.
                                        case SearchCategories.MountingPurpose:
                                            //article->infos t_id=44
                                            foreach (Information inf in art.Infos)
                                            {
                                                if (inf.InformationTypeID == 44 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.Content;
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                            }
                                            break;

                                        // FireResistant applies the same every-match rule to type
                                        // 42.
                                        case SearchCategories.FireResistant:
                                            //article->infos t_id=42
                                            foreach (Information inf in art.Infos)
                                            {
                                                if (inf.InformationTypeID == 42 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.Content;
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                            }
                                            break;

                                        // Battery applies the same every-match rule to type 25.
                                        case SearchCategories.Battery:
                                            // article->infos t_id = 25
                                            foreach (Information inf in art.Infos)
                                            {
                                                if (inf.InformationTypeID == 25 && inf.DialDefined == 1)
                                                {
                                                    foreach (int langId in langIds)
                                                    {
                                                        content = inf.Content;
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                            }
                                            break;

                                        // Two attributes are checked separately, and for each one
                                        // whose numeric value equals 1 its translation is written
                                        // per language. An article can therefore get zero, one or
                                        // two rows per language under this category. Each
                                        // attribute's key is used for both the value check and the
                                        // translation lookup.
                                        case SearchCategories.LumSearchAttributeTexts:
                                            if (GetNumericLumSearchInfo(articleId, "3f40cfa7af9f4936b27a40564274b147") == 1)
                                            {
                                                foreach (int langId in langIds)
                                                {
                                                    content = GetLumSearchAttributeTranslation("3f40cfa7af9f4936b27a40564274b147", langId);
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                    entriesAsList.Add(entry);
                                                }
                                            }

                                            if (GetNumericLumSearchInfo(articleId, "5bf21f198ec345fca1f33d50aa4ca686") == 1)
                                            {
                                                foreach (int langId in langIds)
                                                {
                                                    content = GetLumSearchAttributeTranslation("5bf21f198ec345fca1f33d50aa4ca686", langId);
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.PropertyMountedOnPole:
                                            // PropertyMountedOnPole stores the numeric value read
                                            // by its key, once per article, in every language row.
                                            content = GetNumericLumSearchInfo(articleId, "a60bf1254d68400a82312aa2e1ede98e"); //internal name of LSPS-Translation-Entry for isPole
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        case SearchCategories.LumSearchProperty3:
                                            // The three LumSearchProperty categories each store
                                            // one numeric value read by their own key and copied
                                            // to every language.
                                            content = GetNumericLumSearchInfo(articleId, "397a6ef79465444682917d1d46e9e461");
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        case SearchCategories.LumSearchProperty2:
                                            content = GetNumericLumSearchInfo(articleId, "3f19dad2bda3472ca9aeb6698e1b85ec");
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        case SearchCategories.LumSearchProperty1:
                                            content = GetNumericLumSearchInfo(articleId, "76bca149646049c7915e700e4ac843d6");
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        // Only mountings whose DialuxMountingType is 16 are used,
                                        // main mounting and optionals alike. Unlike the other
                                        // mounting branches, the language loop sits inside each
                                        // mounting, so rows are grouped mounting by mounting.
                                        // Example: a matching main mounting and one matching
                                        // optional with two languages give main/lang1, main/lang2,
                                        // opt/lang1, opt/lang2.
                                        case SearchCategories.SpecialMountingDefaultDistance:
                                            if (art.MountingNode != null && art.MountingNode.DialuxMountingType == 16)
                                            {
                                                content = art.MountingNode.DefaultDistance;
                                                foreach (int langId in langIds)
                                                {
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, art.MountingNode.ID);
                                                    entriesAsList.Add(entry);
                                                }
                                            }

                                            if (art.MountingOptionalsNode != null)
                                            {
                                                foreach (Mounting m in art.MountingOptionalsNode.Mountings)
                                                {
                                                    if (m.DialuxMountingType == 16)
                                                    {
                                                        content = m.DefaultDistance;
                                                        foreach (int langId in langIds)
                                                        {
                                                            SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, m.ID);
                                                            entriesAsList.Add(entry);
                                                        }
                                                    }
                                                }
                                            }
                                            break;

                                        case SearchCategories.AdditionalInfo1:
                                            // When GetInfoFromArticle gives null, no row is
                                            // written. Otherwise the info's single Content is
                                            // repeated for each language with the article as
                                            // parent.
                                            Information additionalInfo1 = GetInfoFromArticle(art, InfoTypes.AdditionalInfo1);
                                            if (additionalInfo1 != null)
                                            {
                                                content = additionalInfo1.Content;
                                                foreach (int langId in langIds)
                                                {
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.AdditionalInfo2:
                                            // AdditionalInfo2 differs from AdditionalInfo1 only in
                                            // the InfoTypes value requested.
                                            Information additionalInfo2 = GetInfoFromArticle(art, InfoTypes.AdditionalInfo2);
                                            if (additionalInfo2 != null)
                                            {
                                                content = additionalInfo2.Content;
                                                foreach (int langId in langIds)
                                                {
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.AdditionalInfo3:
                                            // AdditionalInfo3 uses InfoTypes.AdditionalInfo3 with
                                            // the same null check.
                                            Information additionalInfo3 = GetInfoFromArticle(art, InfoTypes.AdditionalInfo3);
                                            if (additionalInfo3 != null)
                                            {
                                                content = additionalInfo3.Content;
                                                foreach (int langId in langIds)
                                                {
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.AdditionalInfo4:
                                            // AdditionalInfo4 uses InfoTypes.AdditionalInfo4 with
                                            // the same null check.
                                            Information additionalInfo4 = GetInfoFromArticle(art, InfoTypes.AdditionalInfo4);
                                            if (additionalInfo4 != null)
                                            {
                                                content = additionalInfo4.Content;
                                                foreach (int langId in langIds)
                                                {
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.ProductIsUpToDate:
                                            // art.Status is stored cast to double, so the row
                                            // holds the numeric status.
                                            content = (double)art.Status;

                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }

                                            break;

                                        case SearchCategories.LastModified:
                                            DateTime lastModified = art.LastModified;
                                            // DateTime.ToString() without a format uses the
                                            // current culture, so the stored text depends on the
                                            // culture of the thread running the import. The same
                                            // string goes into every language row.
                                            content = lastModified.ToString();
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }

                                            break;

                                        // Article-level LDC passes every surface of every data
                                        // item, ordered by Emergency, to WriteLdcEntry. It uses
                                        // the GetDataItems fallback and the single-empty-item
                                        // check described for ControlGearId.
                                        case SearchCategories.LDC: // !!!equipment independent ldc!!!
                                            List<DataItem> allDataitems;

                                            try
                                            {
                                                allDataitems = ULDEngine.GetDataItems(art);
                                            }
                                            catch (Exception)
                                            {
                                                allDataitems = new List<DataItem>();
                                            }

                                            foreach (DataItem dataitem in allDataitems)
                                            {
                                                if (allDataitems.Count == 1 && dataitem.LEOList.Count == 0)
                                                {
                                                    throw new Exception("No light emitting surface found.");
                                                }
                                                foreach (LEO leo in dataitem.LEOList.OrderBy(leo => leo.LightEmittingSurface.Emergency))
                                                {
                                                    // WriteLdcEntry receives the part, category,
                                                    // language ids and the shared list, and appends its
                                                    // rows to that list directly.
                                                    WriteLdcEntry(leo, articleId, langIds, info.Key, info.Value, entriesAsList);
                                                }
                                            }
                                            break;

                                        // LOR mirrors the LDC branch but calls WriteLorEntry,
                                        // which also receives structDba.
                                        case SearchCategories.LOR:
                                            List<DataItem> ldis;

                                            try
                                            {
                                                ldis = ULDEngine.GetDataItems(art);
                                            }
                                            catch (Exception)
                                            {
                                                ldis = new List<DataItem>();
                                            }

                                            foreach (DataItem ldi in ldis)
                                            {
                                                if (ldis.Count == 1 && ldi.LEOList.Count == 0)
                                                {
                                                    throw new Exception("No light emitting surface found.");
                                                }
                                                foreach (LEO leo in ldi.LEOList.OrderBy(leo => leo.LightEmittingSurface.Emergency))
                                                {
                                                    WriteLorEntry(leo, articleId, langIds, info.Key, info.Value, entriesAsList, structDba);
                                                }
                                            }
                                            break;

                                        // Both flux categories run the same calculation and differ
                                        // only in the category stored. For each surface the flux
                                        // is NoLamps times the lamp's flux, taken from LampData
                                        // when present and otherwise from the chosen optional. The
                                        // surface values are summed over all data items and
                                        // rounded.
                                        case SearchCategories.TotalFluxFromLamps:
                                        case SearchCategories.TotalFluxFromLampsPlusLampSwitch:

                                            List<DataItem> disPN;

                                            try
                                            {
                                                disPN = ULDEngine.GetDataItems(art);
                                            }
                                            catch (Exception)
                                            {
                                                disPN = new List<DataItem>();
                                            }

                                            // tffl accumulates across all data items and all their
                                            // surfaces. A surface with neither LampData nor
                                            // optionals adds 0.
                                            double tffl = 0;
                                            foreach (DataItem di in disPN)
                                            {
                                                if (disPN.Count == 1 && di.LEOList.Count == 0)
                                                {
                                                    throw new Exception("No light emitting surface found.");
                                                }
                                                foreach (LEO leo in di.LEOList.OrderBy(leo => leo.LightEmittingSurface.Emergency))
                                                {
                                                    double tffLedAndLE = 0;

                                                    if (leo.LampData != null)
                                                    {
                                                        // Example: LampData with 2 lamps of 1500 lm gives
                                                        // 3000 for this surface.
                                                        tffLedAndLE = leo.LampData.Equip.NoLamps * leo.LampData.Lamp.LampData.Flux;
                                                    }
                                                    else if (leo.LampDataOptionals.Any())
                                                    {
                                                        // The fallback is the first optional, and the first
                                                        // one whose Equip.IsDefault is set replaces it.
                                                        var defaultLampData = leo.LampDataOptionals.First();
                                                        if (leo.LampDataOptionals.Any(ld => ld.Equip.IsDefault))
                                                        {
                                                            defaultLampData = leo.LampDataOptionals.First(ld => ld.Equip.IsDefault);
                                                        }

                                                        if (defaultLampData != null)
                                                        {
                                                            double flux = defaultLampData.Lamp.LampData.Flux;
                                                            // When the chosen equipment names a standard lamp
                                                            // (StandardLampID above -1), the flux comes from the
                                                            // optional whose Lamp.ID matches, while NoLamps
                                                            // still comes from the chosen equipment. For
                                                            // example, 4 lamps with a standard lamp flux of 800
                                                            // give 3200. First throws InvalidOperationException
                                                            // if no optional has that lamp id, which ends the
                                                            // pair through the per-pair catch.
                                                            if (defaultLampData.Equip.StandardLampID > -1)
                                                            {
                                                                flux = leo.LampDataOptionals.First(la => la.Lamp.ID == defaultLampData.Equip.StandardLampID).Lamp.LampData.Flux;
                                                            }

                                                            tffLedAndLE = defaultLampData.Equip.NoLamps * flux;
                                                        }
                                                    }

                                                    tffl += tffLedAndLE;
                                                }
                                            }
                                            // Math.Round without further arguments rounds to the
                                            // nearest integer and sends halves to the even
                                            // neighbour: 3200.4 becomes 3200, 2500.5 becomes 2500
                                            // and 2501.5 becomes 2502. The rounded double is
                                            // copied into every language row.
                                            content = Math.Round(tffl);
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        // TotalLoadFromLamps sums Equip.TotalLoad per surface,
                                        // choosing the equipment the same way as the flux branch.
                                        // The load is not multiplied by NoLamps and not rounded.
                                        // Example: surfaces with loads of 36.5 and 12 give 48.5.
                                        case SearchCategories.TotalLoadFromLamps:

                                            List<DataItem> disAA;

                                            try
                                            {
                                                disAA = ULDEngine.GetDataItems(art);
                                            }
                                            catch (Exception)
                                            {
                                                disAA = new List<DataItem>();
                                            }
                                            double totalLoadFromLampsPlusLampSwitch = 0;
                                            foreach (DataItem di in disAA)
                                            {
                                                if (disAA.Count == 1 && di.LEOList.Count == 0)
                                                {
                                                    throw new Exception("No light emitting surface found.");
                                                }
                                                foreach (LEO leo in di.LEOList.OrderBy(leo => leo.LightEmittingSurface.Emergency))
                                                {
                                                    double totalLoadFromLampsPlusLampSwitchLeo = 0;

                                                    if (leo.LampData != null)
                                                    {
                                                        // With fixed LampData the equipment's TotalLoad is
                                                        // used as it is.
                                                        totalLoadFromLampsPlusLampSwitchLeo = leo.LampData.Equip.TotalLoad;
                                                    }
                                                    else if (leo.LampDataOptionals.Any())
                                                    {
                                                        var defaultLampData = leo.LampDataOptionals.First();
                                                        if (leo.LampDataOptionals.Any(ld => ld.Equip.IsDefault))
                                                        {
                                                            defaultLampData = leo.LampDataOptionals.First(ld => ld.Equip.IsDefault);
                                                        }

                                                        if (defaultLampData != null)
                                                        {
                                                            // The chosen optional's TotalLoad is the starting
                                                            // value, which the standard-lamp lookup may replace.
                                                            totalLoadFromLampsPlusLampSwitchLeo = defaultLampData.Equip.TotalLoad;
                                                            if (defaultLampData.Equip.StandardLampID > -1)
                                                            {
                                                                // With a standard lamp id, the load is taken from
                                                                // the optional whose Lamp.ID matches, replacing the
                                                                // value just read. First throws if no optional
                                                                // matches.
                                                                totalLoadFromLampsPlusLampSwitchLeo = leo.LampDataOptionals.First(la => la.Lamp.ID == defaultLampData.Equip.StandardLampID).Equip.TotalLoad;
                                                            }
                                                        }
                                                    }

                                                    // Surface loads accumulate over all data items, and
                                                    // the unrounded sum is stored below.
                                                    totalLoadFromLampsPlusLampSwitch += totalLoadFromLampsPlusLampSwitchLeo;
                                                }
                                            }
                                            content = totalLoadFromLampsPlusLampSwitch;
                                            foreach (int langId in langIds)
                                            {
                                                SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, articleId);
                                                entriesAsList.Add(entry);
                                            }
                                            break;

                                        default:
                                            // Categories without a branch for the Article part are
                                            // marked unprocessed and later recorded in
                                            // _unimplementedCombinations.
                                            combinationProcessed = false;
                                            break;
                                    }
                                    // This break leaves the part switch; the category switch above
                                    // has already ended with its own break.
                                    break;

                                case ProductParts.LightEmittingSurface:
                                    // LightEmittingSurface reads the geometry of each data item,
                                    // and the category switch runs once per data item. When
                                    // GetDataItems returns no items the switch is never reached,
                                    // so an unsupported category then leaves combinationProcessed
                                    // true and is not recorded as unimplemented. GetDataItems is
                                    // not wrapped here, so an exception from it ends the pair.
                                    foreach (DataItem di in ULDEngine.GetDataItems(art))
                                    {
                                        switch (info.Value)
                                        {
                                            case SearchCategories.LEOColor:
                                                // Geometry values are cast to double and parented to
                                                // the geometry id. Contains skips a row that
                                                // SearchTableEntry's Equals treats as equal to one
                                                // from an earlier data item.
                                                content = (double)di.Geo.Color;
                                                foreach (int langId in langIds)
                                                {
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, di.Geo.ID);
                                                    if (!entriesAsList.Contains(entry))
                                                    {
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                                break;

                                            case SearchCategories.LEOSizeX:
                                                // SizeX uses the same per-geometry, deduplicated
                                                // layout as LEOColor.
                                                content = (double)di.Geo.SizeX;
                                                foreach (int langId in langIds)
                                                {
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, di.Geo.ID);
                                                    if (!entriesAsList.Contains(entry))
                                                    {
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                                break;

                                            case SearchCategories.LEOSizeY:
                                                // SizeY uses the same layout.
                                                content = (double)di.Geo.SizeY;
                                                foreach (int langId in langIds)
                                                {
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, di.Geo.ID);
                                                    if (!entriesAsList.Contains(entry))
                                                    {
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                                break;

                                            case SearchCategories.LEOSizeZ:
                                                // SizeZ uses the same layout.
                                                content = (double)di.Geo.SizeZ;
                                                foreach (int langId in langIds)
                                                {
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, di.Geo.ID);
                                                    if (!entriesAsList.Contains(entry))
                                                    {
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                                break;

                                            default:
                                                // This default is reached once per data item. Only
                                                // the flag's final value is read after the switch,
                                                // so repeated passes give the same result.
                                                combinationProcessed = false;
                                                break;
                                        }
                                    }
                                    break;

                                // LightEmittingSurfacePlus writes per-surface values parented to
                                // the surface's first parent node instead of the geometry id. It
                                // adds rows without a Contains check, so a surface seen twice
                                // gives repeated rows.
                                case ProductParts.LightEmittingSurfacePlus:
                                    //LeoPlus = LeoSearchCategories + ParentNode + InternalIdentifier + ...
                                    switch (info.Value)
                                    {
                                        // Here LDC covers all surfaces in list order, without the
                                        // Emergency ordering, without the single-empty-item check
                                        // and without a fallback for GetDataItems failures. Such
                                        // failures are logged by the per-pair catch instead.
                                        case SearchCategories.LDC:
                                            foreach (DataItem di in ULDEngine.GetDataItems(art))
                                            {
                                                foreach (LEO leo in di.LEOList)
                                                {
                                                    WriteLdcEntry(leo, articleId, langIds, info.Key, info.Value, entriesAsList);
                                                }
                                            }
                                            break;
                                        case SearchCategories.LEOSizeX:
                                            foreach (DataItem di in ULDEngine.GetDataItems(art))
                                            {
                                                foreach (LEO leo in di.LEOList)
                                                {
                                                    content = Convert.ToDouble(leo.LightEmittingSurface.SizeX);
                                                    // GetParentNodes(..., false).First() takes the first
                                                    // parent returned. A surface with no parent node
                                                    // throws InvalidOperationException and ends the
                                                    // pair, keeping the rows already added.
                                                    int leoNodeId = structDba.GetParentNodes(leo.LightEmittingSurface.ID, false).First().Id;

                                                    foreach (int langId in langIds)
                                                    {
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, leoNodeId);

                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                            }
                                            break;

                                        case SearchCategories.LEOSizeY:

                                            foreach (DataItem di in ULDEngine.GetDataItems(art))
                                            {
                                                foreach (LEO leo in di.LEOList)
                                                {
                                                    // SizeY follows the same parent-node rule as SizeX.
                                                    content = Convert.ToDouble(leo.LightEmittingSurface.SizeY);
                                                    int leoNodeId = structDba.GetParentNodes(leo.LightEmittingSurface.ID, false).First().Id;

                                                    foreach (int langId in langIds)
                                                    {
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, leoNodeId);

                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                            }
                                            break;

                                        case SearchCategories.LEOSizeZ:
                                            foreach (DataItem di in ULDEngine.GetDataItems(art))
                                            {
                                                foreach (LEO leo in di.LEOList)
                                                {
                                                    // SizeZ follows the same parent-node rule as SizeX.
                                                    content = Convert.ToDouble(leo.LightEmittingSurface.SizeZ);
                                                    int leoNodeId = structDba.GetParentNodes(leo.LightEmittingSurface.ID, false).First().Id;

                                                    foreach (int langId in langIds)
                                                    {
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, leoNodeId);

                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                            }
                                            break;

                                        case SearchCategories.LampCanOverridePhotometry:
                                            foreach (DataItem di in ULDEngine.GetDataItems(art))
                                            {
                                                foreach (LEO leo in di.LEOList)
                                                {
                                                    // The boolean is stored as 1.0 for true and 0.0 for
                                                    // false, parented to the surface's first parent
                                                    // node.
                                                    content = Convert.ToDouble(leo.LightEmittingSurface.LampCanOverridePhotometry ? 1 : 0);
                                                    int leoNodeId = structDba.GetParentNodes(leo.LightEmittingSurface.ID, false).First().Id;

                                                    foreach (int langId in langIds)
                                                    {
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, leoNodeId);

                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                            }
                                            break;

                                        default:
                                            combinationProcessed = false;
                                            break;
                                    }
                                    break;

                                case ProductParts.LampGroup1:
                                case ProductParts.LampGroup2:
                                case ProductParts.LampGroup3:
                                case ProductParts.LampGroup4:
                                case ProductParts.LampGroup5:
                                case ProductParts.LampGroup6:
                                case ProductParts.LampGroup7:
                                case ProductParts.LampGroup8:
                                case ProductParts.LampGroup9:
                                case ProductParts.LampGroup10:
                                    // The ten lamp group parts share one branch: each lamp node of
                                    // the article is loaded, and the groups that GetGroupIndex
                                    // selects for this part are written. An article without lamp
                                    // nodes writes nothing and still counts as processed.
                                    List<int> nodes = structDba.SearchLampNodes(articleId, false);
                                    Structure.LampGeometry lgeo;

                                    foreach (int id in nodes)
                                    {
                                        // cache structDba.GetLampUsingFileCache(id, 0) (StandardLampId isn't used yet)
                                        if (_lampCache.ContainsKey(id))
                                        {
                                            // _lampCache is an instance field keyed by node id
                                            // that outlives this call, so a lamp node loaded for
                                            // one article or pair is reused for every later one.
                                            // Its values are stored as object and cast back to
                                            // LampGeometry here.
                                            lgeo = (LampGeometry)_lampCache[id];
                                        }
                                        else
                                        {
                                            lgeo = structDba.GetLampUsingFileCache(id, 0, false);
                                            // Adding only after the ContainsKey miss avoids a
                                            // duplicate-key exception from the dictionary.
                                            _lampCache.Add(id, lgeo);
                                        }

                                        // GetGroupIndex yields the indexes into lgeo.Groups that
                                        // belong to this lamp group part. Each index is used
                                        // directly, so it must be valid for Groups.
                                        foreach (int groupIndex in GetGroupIndex(lgeo, info.Key))
                                        {
                                            Structure.Group group = lgeo.Groups[groupIndex];

                                            // Each selected group gets two kinds of rows:
                                            // AddGroupEntryLampId also receives the lamp geometry
                                            // id, and AddGroupEntry writes the group's own values.
                                            // Both append to the shared list by ref.
                                            AddGroupEntryLampId(group, info.Key, info.Value, langIds, articleId, lgeo.ID, ref entriesAsList);
                                            AddGroupEntry(group, info.Key, info.Value, langIds, articleId, ref entriesAsList);
                                        }
                                    }
                                    break;

                                case ProductParts.Lamp:

                                    // Lamp uses the same lamp node search and the same cache as
                                    // the lamp group branch.
                                    List<int> nodesLamp = structDba.SearchLampNodes(articleId, false);
                                    Structure.LampGeometry lampGeo;

                                    foreach (int id in nodesLamp)
                                    {
                                        // cache structDba.GetLampUsingFileCache(id, 0) (StandardLampId isn't used yet)
                                        if (_lampCache.ContainsKey(id))
                                        {
                                            lampGeo = (LampGeometry)_lampCache[id];
                                        }
                                        else
                                        {
                                            lampGeo = structDba.GetLampUsingFileCache(id, 0, false);
                                            _lampCache.Add(id, lampGeo);
                                        }

                                        // Every lamp node is handed to WriteLampInSearchTable with
                                        // the whole infosToUse list and the current category. No
                                        // value is taken from that call, so this pair stays
                                        // counted as processed.
                                        WriteLampInSearchTable(articleId, lampGeo, langIds, infosToUse, info.Value, nagMode, structDba);
                                    }
                                    break;

                                case ProductParts.Equipment:
                                    // Distinct uses the default equality of Structure.Equipment,
                                    // so an equipment that GetEquipments returns twice under that
                                    // equality is handled once.
                                    List<Structure.Equipment> equipments = art.GetEquipments().Distinct().ToList();
                                    
                                    foreach (var eqm in equipments)
                                    {
                                        // Each equipment is read by
                                        // AbsolutePhotometryEquipmentReader when
                                        // IsAbsolutePhotometryEquipment says so, and otherwise by
                                        // ConventionalEquipmentReader. Casting one branch to
                                        // IEquipmentReader gives the conditional expression a
                                        // common type. The reader's return value overwrites
                                        // combinationProcessed for every equipment, so the last
                                        // equipment decides; with no equipments the flag stays
                                        // true.
                                        combinationProcessed = (IsAbsolutePhotometryEquipment(eqm, structDba) ? (IEquipmentReader) new AbsolutePhotometryEquipmentReader() : new ConventionalEquipmentReader()).AddEntries(info.Key, info.Value, langIds, ref entriesAsList, art, eqm, structDba);
                                    }
                                    break;

                                case ProductParts.StandardEquipment:
                                    foreach (Structure.Equipment eqm in art.GetEquipments())
                                    {
                                        // StandardEquipment uses only the first equipment with
                                        // SortNo 0 and stops after it. Without one, nothing is
                                        // written and the pair still counts as processed.
                                        if (eqm.SortNo == 0)
                                        {
                                            combinationProcessed = (IsAbsolutePhotometryEquipment(eqm, structDba) ? (IEquipmentReader) new AbsolutePhotometryEquipmentReader() : new ConventionalEquipmentReader()).AddEntries(info.Key, info.Value, langIds, ref entriesAsList, art, eqm, structDba);
                                            break;
                                        }
                                    }
                                    break;

                                case ProductParts.HousingGroup1:
                                case ProductParts.HousingGroup2:
                                case ProductParts.HousingGroup3:
                                case ProductParts.HousingGroup4:
                                case ProductParts.HousingGroup5:
                                case ProductParts.HousingGroup6:
                                case ProductParts.HousingGroup7:
                                case ProductParts.HousingGroup8:
                                case ProductParts.HousingGroup9:
                                case ProductParts.HousingGroup10:
                                case ProductParts.HousingGroup11:
                                case ProductParts.HousingGroup12:
                                case ProductParts.HousingGroup13:
                                case ProductParts.HousingGroup14:
                                case ProductParts.HousingGroup15:
                                case ProductParts.HousingGroup16:
                                case ProductParts.HousingGroup17:
                                case ProductParts.HousingGroup18:
                                case ProductParts.HousingGroup19:
                                case ProductParts.HousingGroup20:
                                    // The twenty housing group parts share one branch that writes
                                    // the article's own groups selected by GetGroupIndex. Unlike
                                    // the lamp groups, no lamp-id row is added.
                                    foreach (int groupIndex in GetGroupIndex(art, info.Key))
                                    {
                                        // Indexes from GetGroupIndex address art.Groups directly
                                        // and must lie within it.
                                        Structure.Group group = art.Groups[groupIndex];
                                        AddGroupEntry(group, info.Key, info.Value, langIds, articleId, ref entriesAsList);
                                    }
                                    break;

                                case ProductParts.Region:
                                    switch (info.Value)
                                    {
                                        // Region supports only ArticleName: one row per region and
                                        // language, parented to the region id. Any other category
                                        // falls to the default and is recorded as unimplemented.
                                        case SearchCategories.ArticleName:
                                            foreach (Region reg in art.Regions)
                                            {
                                                foreach (int langId in langIds)
                                                {
                                                    content = reg.GetName(langId);
                                                    int parentId = reg.ID;
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, parentId);
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        default:
                                            combinationProcessed = false;
                                            break;
                                    }
                                    break;

                                case ProductParts.Accessory:
                                    switch ((info.Value))
                                    {
                                        case SearchCategories.ArticleName:
                                            // Accessory rows come from the list read before the
                                            // loop and are parented to the accessory id. Two
                                            // combinations holding the same accessory therefore
                                            // produce rows with the same parent.
                                            foreach (AccessoryAndCombiId acc in combisWithAccessories)
                                            {
                                                foreach (int langId in langIds)
                                                {
                                                    content = acc.Accessory.GetName(langId);
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, acc.Accessory.ID);
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.CombiId:
                                            // Of the accessory categories, CombiId is the one
                                            // whose value differs between two combinations of the
                                            // same accessory.
                                            foreach (AccessoryAndCombiId acc in combisWithAccessories)
                                            {
                                                foreach (int langId in langIds)
                                                {
                                                    content = acc.CombiId;
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, acc.Accessory.ID);
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.ArticleNumber:
                                            // Accessory numbers are read per language through
                                            // GetNumber, like the article's own number.
                                            foreach (AccessoryAndCombiId acc in combisWithAccessories)
                                            {
                                                foreach (int langId in langIds)
                                                {
                                                    content = acc.Accessory.GetNumber(langId);
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, acc.Accessory.ID);
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.ArticleDescription:
                                            foreach (AccessoryAndCombiId acc in combisWithAccessories)
                                            {
                                                foreach (int langId in langIds)
                                                {
                                                    content = acc.Accessory.GetDescription(langId);
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, acc.Accessory.ID);
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.EAN:
                                            // The accessory's EAN is copied into each language
                                            // row.
                                            foreach (AccessoryAndCombiId acc in combisWithAccessories)
                                            {
                                                foreach (int langId in langIds)
                                                {
                                                    content = acc.Accessory.Ean;
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, acc.Accessory.ID);
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.ArticleImage:
                                            // Accessories without a picture are filtered out
                                            // before the loops, so no -1 is stored here, unlike
                                            // the article image branch.
                                            foreach (AccessoryAndCombiId acc in combisWithAccessories.Where(acc => acc.Accessory.Picture != null))
                                            {
                                                foreach (int langId in langIds)
                                                {
                                                    content = acc.Accessory.Picture.ID;
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, acc.Accessory.ID);
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.Image2ND:
                                            // Image2ND does the same with Picture2, skipping
                                            // accessories where it is null.
                                            foreach (AccessoryAndCombiId acc in combisWithAccessories.Where(acc => acc.Accessory.Picture2 != null))
                                            {
                                                foreach (int langId in langIds)
                                                {
                                                    content = acc.Accessory.Picture2.ID;
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, acc.Accessory.ID);
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        case SearchCategories.AccessoryType:
                                            foreach(AccessoryAndCombiId acc in combisWithAccessories)
                                            {
                                                foreach (int langId in langIds)
                                                {
                                                    // AccessoryType is stored as its ToString text, the
                                                    // same for every language.
                                                    content = acc.Accessory.AccessoryType.ToString();
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, acc.Accessory.ID);
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;
                                        
                                        case SearchCategories.AccessoryFluxCorrectionFactor:
                                            foreach (AccessoryAndCombiId acc in combisWithAccessories)
                                            {
                                                foreach (int langId in langIds)
                                                {
                                                    // FluxCorrectionFactor is stored as read, once per
                                                    // language and accessory.
                                                    content = acc.Accessory.FluxCorrectionFactor;
                                                    SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, acc.Accessory.ID);
                                                    entriesAsList.Add(entry);
                                                }
                                            }
                                            break;

                                        default:
                                            combinationProcessed = false;
                                            break;
                                    }
                                    break;

                                case ProductParts.Modified:
                                    // Modified works per combination id from the dictionary read
                                    // before the loop, and each row is parented to that
                                    // combination id. With no combinations the category switch is
                                    // not reached, so an unsupported category then stays counted
                                    // as processed.
                                    foreach (int combiId in modifications.Keys)
                                    {
                                        List<Modification> mods = modifications[combiId];
                                        // The language-dependent infos of all modifications in one
                                        // combination are flattened into one list, keeping
                                        // modification order and then info order. When two
                                        // modifications carry the same info type and language, the
                                        // one listed first wins in the lookups below.
                                        List<LanguageDependentInformation> ldInfos = mods.SelectMany(mod => mod.LangDepInfos).ToList();
                                        // Files are flattened the same way for the image lookup.
                                        List<Structure.File> files = mods.SelectMany(mod => mod.Files).ToList();
                                        
                                        switch (info.Value)
                                        {
                                            case SearchCategories.LDC:
                                                foreach (int langId in langIds)
                                                {
                                                    // Only modifications with at least one file of
                                                    // FileCategory 2 produce LDC rows.
                                                    // GetLdcModificationEntry builds the value per
                                                    // modification and is called again for each
                                                    // language, because the language loop is the outer
                                                    // one.
                                                    foreach (Modification mod in mods.Where(mod => mod.Files.Any(f => f.FileCategory == 2)))
                                                    {
                                                        content = GetLdcModificationEntry(mod);
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, combiId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                                break;

                                            case SearchCategories.ArticleName:
                                                foreach (int langId in langIds)
                                                {
                                                    // ArticleName takes the first flattened info for
                                                    // this language with InformationTypeID 0. Languages
                                                    // without one get no row.
                                                    LanguageDependentInformation inf = ldInfos.FirstOrDefault(l => l.LangID == langId && l.InformationTypeID == 0);
                                                    if (inf != null)
                                                    {
                                                        content = inf.Content;
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, combiId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                                break;

                                            case SearchCategories.ArticleNumber:
                                                foreach (int langId in langIds)
                                                {
                                                    // ArticleNumber does the same with InformationTypeID
                                                    // 1.
                                                    LanguageDependentInformation inf = ldInfos.FirstOrDefault(l => l.LangID == langId && l.InformationTypeID == 1);
                                                    if (inf != null)
                                                    {
                                                        content = inf.Content;
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, combiId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                                break;

                                            case SearchCategories.ArticleDescription:
                                                foreach (int langId in langIds)
                                                {
                                                    // ArticleDescription uses InformationTypeID 2 on the
                                                    // modification infos.
                                                    LanguageDependentInformation inf = ldInfos.FirstOrDefault(l => l.LangID == langId && l.InformationTypeID == 2);
                                                    if (inf != null)
                                                    {
                                                        content = inf.Content;
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, combiId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                                break;

                                            case SearchCategories.ArticleImage:
                                                foreach (int langId in langIds)
                                                {
                                                    // The image is the first file with NodeSubType 5
                                                    // across the combination's modifications. The lookup
                                                    // does not depend on the language, so each language
                                                    // row gets the same file id.
                                                    Structure.File file = files.FirstOrDefault(f => f.NodeSubType == 5);
                                                    if (file != null)
                                                    {
                                                        content = file.ID;
                                                        SearchTableEntry entry = new SearchTableEntry(articleId, langId, info.Key, info.Value, content, combiId);
                                                        entriesAsList.Add(entry);
                                                    }
                                                }
                                                break;

                                            default:
                                                combinationProcessed = false;
                                                break;
                                        }
                                    } 
                                    break;

                                default:
                                    // Parts without a branch are marked unprocessed and end up in
                                    // _unimplementedCombinations.
                                    combinationProcessed = false;
                                    break;
                            }
                        }
                        catch (Exception exception)
                        {
                            // Per-pair failures are logged with language -1 because a pair spans
                            // all language rows. The article's InternalIdentifier and the
                            // exception message go along. Rows added before the exception are not
                            // removed and are still inserted.
                            this.AddErrorToList(new EntryError(articleId, -1, info.Value, info.Key, exception, exception.Message, art.InternalIdentifier));
                        }

                        if (!combinationProcessed)
                        {
                            // A pair that hit a default branch is added to
                            // _unimplementedCombinations once. KeyValuePair's equality compares
                            // both part and category, so the same pair from later articles is not
                            // added again.
                            if (!_unimplementedCombinations.Contains(info))
                            {
                                _unimplementedCombinations.Add(info);
                            }
                        }
                    }

                    // Inserts start only after all pairs have been gathered, one command per row
                    // in list order, so a failure in one row does not stop the others.
                    foreach (SearchTableEntry entry in entriesAsList)
                    {
                        try
                        {
                            // Rows whose IsNullOrEmpty is true are skipped silently, without an
                            // error entry.
                            if (!entry.IsNullOrEmpty)
                            {
                                // Each row is turned into parameters by ToParamCollection and run
                                // through the InsertSearchTableEntry command on the open
                                // connection.
                                _oleDatabaseAccess.ExecuteDBNonQuery(SqlCommands.InsertSearchTableEntry, entry.ToParamCollection(), false);
                            }
                        }
                        catch (Exception exception)
                        {
                            // Insert failures are logged with the row's own language, category and
                            // part, unlike pair failures, which carry -1.
                            this.AddErrorToList(new EntryError(articleId, entry.LangId, entry.Category, entry.Part, exception, exception.Message, art.InternalIdentifier));
                        }
                    }

                    // Logged pair and row errors do not feed into ret in this method. The value
                    // set here depends only on nagMode and on what ret holds at this point.
                    if (!nagMode || ret != NonQueryResult.Warning)
                    {
                        ret = NonQueryResult.Success;
                    }
                }
            }
            catch
            {
                // Any exception escaping the inner handlers, including one from the accessory and
                // modification reads, yields Error. Rows not yet inserted are dropped.
                ret = NonQueryResult.Error;
            }

            // The result is NotExecuted when the connection was not open, Error after an unhandled
            // failure, and otherwise the value set by the nag-mode check.
            return ret;
        }
        #endregion Private methods
    }
}
