/*
 * Stores and reads groups, hierarchies, accessories with their combinations and modifications,
 * dynamic attributes, templates and a database label through Structure's internal repositories,
 * each test on a new database from NewDba inside a DbaConnectionScope. Repository takes DBA's
 * private _locator field and calls its generic Resolve with a type found by name in
 * Structure.Repositories. Call invokes repository methods by name, so the tests compile without
 * seeing the internal types. Results come back as object and are cast to the public model types,
 * and some reads go through public DBA methods, so both routes are shown to see the same rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Structure;
using StructureEnums;
using Xunit;
using static Tests.StructureData.TemplateDatabase;

namespace Tests.StructureData
{
    /// <summary>
    /// Purposes DBA has no members for, stored and read through the repositories that do the
    /// work. The repositories are internal to Structure and resolve each other through the locator
    /// DBA builds, so the tests take them from that locator, as DBA does.
    /// </summary>
    public class RepositoryTests
    {
        /// <summary>
        /// A renamed repository or locator fails only at run time: GetType with true throws
        /// TypeLoadException for an unknown name, and a missing _locator field or Resolve method
        /// ends in a NullReferenceException.
        /// </summary>
        private static object Repository(DBA dba, string name)
        {
            object locator = typeof(DBA).GetField("_locator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dba);
            Type type = typeof(DBA).Assembly.GetType("Structure.Repositories." + name, true);
            return locator.GetType().GetMethod("Resolve").MakeGenericMethod(type).Invoke(locator, null);
        }

        /// <summary>
        /// Overload resolution follows the runtime types of args, so the boxed ints, bools and
        /// enums pick the matching public instance method; whatever that method throws arrives
        /// wrapped in TargetInvocationException.
        /// </summary>
        private static object Call(object repository, string method, params object[] args)
        {
            try
            {
                return repository.GetType().InvokeMember(method, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, repository, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the repository's own exception with its original stack trace, so a
                // failing test shows the real error and not the reflection wrapper.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                // Never reached, since Throw does not return; the compiler still needs every path
                // of the catch to end.
                throw;
            }
        }

        /// <summary>
        /// Content is the English text, and both English and German translations are added because
        /// the reads below look up the German one.
        /// </summary>
        private static LanguageDependentInformation Text(int type, string english, string german)
        {
            var text = new LanguageDependentInformation { DialDefined = 1, InformationTypeID = type, LangID = 0, Content = english, SaveTranslations = true };
            text.Translations.Add(English, english);
            text.Translations.Add(German, german);
            return text;
        }

        [Fact]
        public void GroupsAndHierarchies()
        {
            var dba = NewDba();
            using (new DbaConnectionScope(dba))
            {
                var groups = Repository(dba, "GroupRepository");
                var group = new Group { NodeSubType = (int)NodeSubTypes.UserDefined };
                group.ContentList.Add(new NumberedObject { Content = Text((int)InfoTypes.LightingSchemeName, "Downlights", "Einbauleuchten") });
                int groupId = (int)Call(groups, "SaveGroup", group, true);
                var read = (Group)Call(groups, "GetGroup", groupId, 0, true);
                Assert.Equal("Einbauleuchten", read.GetName(German));
                // The update GUID that the new group was given is kept by the save and read back
                // unchanged.
                Assert.Equal(group.UpdateGUID, read.UpdateGUID);
                // Single asserts that the UserDefined list holds exactly this one group.
                Assert.Equal(groupId, ((List<Group>)Call(groups, "GetGroupList", (int)NodeSubTypes.UserDefined, 0, true)).Single().ID);

                // Hierarchy items name the language nodes they stand for (HierarchyNode.LanguageID).
                int top = dba.CreateNewNode((int)NodeTypes.Language, 0, string.Empty, true);
                int sub = dba.CreateNewNode((int)NodeTypes.Language, 0, string.Empty, true);
                // Both items start with ItemID -1 and carry the language node ids as GroupID; the
                // child is linked both ways, as an entry of HierarchyChildItems and through
                // ParentItem.
                var topItem = new HierarchyItem { ItemID = -1, GroupID = top, SortNo = 1 };
                topItem.HierarchyChildItems.Add(new HierarchyItem { ItemID = -1, GroupID = sub, Level = 1, ParentItem = topItem });
                var hierarchy = new Hierarchy();
                hierarchy.HierarchyTopLevelItems.Add(topItem);
                var hierarchies = Repository(dba, "HierarchyRepository");
                int hierarchyId = (int)Call(hierarchies, "SaveHierarchy", hierarchy, NodeSubTypes.UserDefined, true);

                var item = ((Hierarchy)Call(hierarchies, "GetHierarchy", hierarchyId, true)).HierarchyTopLevelItems.Single();
                // Comparing small arrays checks id and sort number in one assertion.
                Assert.Equal(new[] { top, 1 }, new[] { item.GroupID, item.SortNo });
                Assert.Equal(new[] { sub, 1 }, new[] { item.HierarchyChildItems.Single().GroupID, item.HierarchyChildItems.Single().Level });
            }
        }

        [Fact]
        public void AccessoriesAndModifications()
        {
            var dba = NewDba();
            using (new DbaConnectionScope(dba))
            {
                var accessories = Repository(dba, "AccessoryRepository");
                var louvre = new Accessory { AccessoryType = AccessoryType.Reflector };
                louvre.SetName(0, "Louvre");
                int louvreId = (int)Call(accessories, "SaveAccessory", louvre, true);
                var lens = new Accessory();
                lens.SetName(0, "Lens");
                int lensId = (int)Call(accessories, "SaveAccessory", lens, true);
                // The combination is saved from the ids in one order and again in the other;
                // getting the same id back shows that a combination is matched by its set of
                // accessories, not by list order.
                int combiId = (int)Call(accessories, "SaveAccessoryCombination", new List<int> { lensId, louvreId }, false, true);
                Assert.Equal(combiId, (int)Call(accessories, "SaveAccessoryCombination", new List<int> { louvreId, lensId }, false, true));

                int articleId = dba.CreateNewNode((int)NodeTypes.Article, 0, string.Empty, true);
                int modificationId = (int)Call(accessories, "SaveModification", new Modification { ReferenceNodeId = articleId }, true);
                // Links article, combination and modification in one row, so each DBA read below
                // can reach the others from the article or combination id.
                Assert.True((bool)Call(accessories, "SaveLuminaireAccessoryCombiModification", articleId, combiId, modificationId, true));

                Assert.Equal(combiId, dba.GetAccessoryCombinationsFromSelectedLuminaire(articleId).Single());
                // The assertion fixes the read order as lens then louvre, the order of the first
                // save, so index 1 below is the louvre carrying the Reflector type.
                Assert.Equal(new[] { "Lens", "Louvre" }, dba.GetAccessoriesFromAccessoryCombination(combiId).Select(a => a.GetName(0)));
                Assert.Equal(AccessoryType.Reflector, dba.GetAccessoriesFromAccessoryCombination(combiId)[1].AccessoryType);
                Assert.Equal(modificationId, dba.GetModificationNodeId(articleId, combiId));
                Assert.Equal(articleId, dba.GetModification(modificationId).ReferenceNodeId);
            }
        }

        [Fact]
        public void DynamicAttributes()
        {
            var dba = NewDba();
            using (new DbaConnectionScope(dba))
            {
                var attributes = Repository(dba, "AttributeRepository");
                // SaveCategory gets 0, the name and 1; the read by section 1 finding exactly this
                // category shows 1 is the section it went into.
                Call(attributes, "SaveCategory", 0, "Optics", 1);
                var category = ((IEnumerable<DynamicAttributeCategory>)Call(attributes, "GetAllCategoriesBySection", 1)).Single();
                Assert.Equal("Optics", category.Name);

                // Section 1 is the category's section, which GetAllAttributesBySectionId(1) at the
                // end relies on.
                var attribute = new DynamicAttribute
                {
                    Name = "Beam angle", CategoryId = category.Id, Section = (DynamicAttributeSection)1, SortIndex = 2, TypeName = "BA", ProductPart = "Optic", SearchCategory = "Light"
                };
                attribute.LangDepInfos.Add(Text((int)LanguageDependentInfoTypes.Name, "Beam angle", "Ausstrahlwinkel"));
                attribute.Maskings.Add(new DynamicAttributeMasking { RuleName = "LUMsearch", MaskedName = "Beam" });
                // The result is not used; the attribute's ID is read from the same instance
                // afterwards, so the save must set it there.
                Call(attributes, "SaveAttribute", attribute);

                var read = (DynamicAttribute)Call(attributes, "GetAttributeById", attribute.ID);
                Assert.Equal(new[] { "Beam angle", "BA", "Optic", "Light" }, new[] { read.Name, read.TypeName, read.ProductPart, read.SearchCategory });
                Assert.Equal(new[] { category.Id, 1, 2 }, new[] { read.CategoryId, (int)read.Section, read.SortIndex });
                Assert.Equal("Beam", read.Maskings.Single().MaskedName);
                Assert.Equal(attribute.ID, ((IEnumerable<DynamicAttribute>)Call(attributes, "GetAllAttributesBySectionId", 1)).Single().ID);
            }
        }

        [Fact]
        public void Templates()
        {
            var dba = NewDba();
            using (new DbaConnectionScope(dba))
            {
                var templates = Repository(dba, "TemplateRepository");
                var template = new Template { InternalName = "Downlight template" };
                // The one sub node is a geometry node made directly through DBA, so its id can be
                // compared after the round trip.
                template.SubNodes.Add(new Node(dba.CreateNewNode((int)NodeTypes.Geometry, 0, string.Empty, true), NodeTypes.Geometry, NodeSubTypes.None));
                int id = (int)Call(templates, "SaveTemplate", template, true);

                var read = (Template)Call(templates, "GetTemplate", id, true);
                Assert.Equal("Downlight template", read.InternalName);
                Assert.Equal(template.SubNodes[0].Id, read.SubNodes.Single().Id);
                // GetTemplateList is asked with 27, and Single asserts that only the saved
                // template comes back.
                Assert.Equal(id, ((List<Template>)Call(templates, "GetTemplateList", 27, true)).Single().ID);
            }
        }

        [Fact]
        public void DatabaseLabelAndItsNames()
        {
            var dba = NewDba();
            using (new DbaConnectionScope(dba))
            {
                var label = new DatabaseLabel { InternalName = "Example catalogue" };
                label.SetDisplayName(0, "Example Lighting");
                label.SetDisplayName(German, "Example Lighting Leuchten");
                int id = (int)Call(Repository(dba, "DatabaseLabelRepository"), "Upsert", label, true);

                // Read through DBA, not the repository, so the label that Upsert stored is the one
                // DBA returns.
                var read = dba.GetDatabaseLabel(true);
                Assert.Equal(id, read.ID);
                Assert.Equal("Example catalogue", read.InternalName);
                Assert.Equal("Example Lighting Leuchten", read.GetDisplayName(German));
            }
        }
    }
}
