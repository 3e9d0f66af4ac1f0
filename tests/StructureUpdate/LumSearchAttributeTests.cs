/*
 * Imports LUMsearch attribute XML into a new catalogue database with LumSearchXmlImporter and
 * checks what LumsearchDataAccess reads back: groups, attributes with German and English texts,
 * values per article, copying and deleting them, and attribute templates. Each test makes its own
 * file with StructureUpdaterTests.NewDatabase, and raw SQL through StructureUpdaterTests.Query
 * looks at the LS_ tables where the data access has no reader. The main test opens the DBA
 * connection only after both imports and closes it in finally. The other tests show PrepareDb
 * loading the embedded attributes once and an unknown attribute element falling back to Tagged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Structure;
using Structure.LumSearchDataAccess.DataStructure;
using Structure.LumSearchDataAccess.XmlImporter;
using Xunit;

namespace Tests.StructureUpdate
{
    /// <summary>
    /// The LUMsearch attribute XML goes into a catalogue database; attribute values are kept
    /// per article and in templates.
    /// </summary>
    public class LumSearchAttributeTests
    {
        /// <summary>
        /// Two groups, 10 and 20, with four attributes: tagging attribute 100 with detail 101
        /// nested in its Details, textual 102 and numeric 200 with RangeBehaviour Range; the en and
        /// de names come back keyed by 2057 and 1031.
        /// </summary>
        private const string Groups = @"<?xml version=""1.0"" encoding=""utf-8""?>
<LumSearchData>
  <ArticleAttributeGroups>
    <ArticleAttributeGroup Id=""10"" ReplicationId=""grp-optics"">
      <InternalName>Optics</InternalName>
      <LocalizedNames><LocalizedName><Locale>en</Locale><Text>Optics</Text></LocalizedName><LocalizedName><Locale>de</Locale><Text>Optik</Text></LocalizedName></LocalizedNames>
    </ArticleAttributeGroup>
    <ArticleAttributeGroup Id=""20"" ReplicationId=""grp-dimensions"">
      <InternalName>Dimensions</InternalName>
      <LocalizedNames><LocalizedName><Locale>en</Locale><Text>Dimensions</Text></LocalizedName><LocalizedName><Locale>de</Locale><Text>Abmessungen</Text></LocalizedName></LocalizedNames>
    </ArticleAttributeGroup>
  </ArticleAttributeGroups>
  <ArticleAttributes>
    <TaggingArticleAttribute Id=""100"" ReplicationId=""att-louvre"">
      <AttributeGroupId>10</AttributeGroupId>
      <InternalName>Louvre</InternalName>
      <DataMiningKeywords>louvre, Raster</DataMiningKeywords>
      <LocalizedNames><LocalizedName><Locale>en</Locale><Text>Louvre</Text></LocalizedName><LocalizedName><Locale>de</Locale><Text>Raster</Text></LocalizedName></LocalizedNames>
      <Details>
        <TaggingArticleAttribute Id=""101"" ReplicationId=""att-louvre-dark"">
          <InternalName>Darklight louvre</InternalName>
          <LocalizedNames><LocalizedName><Locale>en</Locale><Text>Darklight louvre</Text></LocalizedName><LocalizedName><Locale>de</Locale><Text>Darklight-Raster</Text></LocalizedName></LocalizedNames>
        </TaggingArticleAttribute>
      </Details>
    </TaggingArticleAttribute>
    <TextualArticleAttribute Id=""102"" ReplicationId=""att-optic"">
      <AttributeGroupId>10</AttributeGroupId>
      <InternalName>Optic name</InternalName>
      <LocalizedNames><LocalizedName><Locale>en</Locale><Text>Optic name</Text></LocalizedName><LocalizedName><Locale>de</Locale><Text>Optikname</Text></LocalizedName></LocalizedNames>
    </TextualArticleAttribute>
    <NumericArticleAttribute Id=""200"" ReplicationId=""att-length"">
      <AttributeGroupId>20</AttributeGroupId>
      <InternalName>Length</InternalName>
      <RangeBehaviour>Range</RangeBehaviour>
      <LocalizedNames><LocalizedName><Locale>en</Locale><Text>Length</Text></LocalizedName><LocalizedName><Locale>de</Locale><Text>Länge</Text></LocalizedName></LocalizedNames>
    </NumericArticleAttribute>
  </ArticleAttributes>
</LumSearchData>";

        private static string NewDatabase()
        {
            return StructureUpdaterTests.NewDatabase();
        }

        /// <summary>
        /// Sorting by language id makes the text stable, for example {2057: Optics, 1031: Optik}
        /// gives "1031=Optik,2057=Optics".
        /// </summary>
        private static string Translations(IEnumerable<KeyValuePair<int, string>> translations)
        {
            return string.Join(",", translations.OrderBy(translation => translation.Key).Select(translation => translation.Key + "=" + translation.Value));
        }

        [Fact]
        public void AttributesAreImportedAndKeptPerArticleAndInTemplates()
        {
            var path = NewDatabase();
            // A unique temp file per run, so repeated or parallel runs do not read each other's
            // XML.
            var source = Path.Combine(Path.GetTempPath(), "lumsearch-" + Guid.NewGuid().ToString("N") + ".xml");
            System.IO.File.WriteAllText(source, Groups);
            // The first import reads from SourceFile and the second takes the XML as a string, so
            // both ways into ImportXml are used.
            new LumSearchXmlImporter { SourceFile = source, TargetFile = path }.ImportXml();
            // Imported again with another id for a group, the group keeps the id it has in the
            // database, and its attributes and texts stay with it.
            new LumSearchXmlImporter { TargetFile = path }.ImportXml(Groups.Replace("Id=\"10\"", "Id=\"11\"").Replace("<AttributeGroupId>10<", "<AttributeGroupId>11<"));

            var dba = new DBA(path);
            dba.OpenDBConnection();
            try
            {
                var data = dba.LumsearchDataAccess;
                // Lookup is by ReplicationId; GroupDisplayName comes out as the English text,
                // while Translations hold both languages.
                var optics = data.GetLocalizedGroupAttributeInitData("grp-optics");
                Assert.Equal("Optics", optics.GroupDisplayName);
                Assert.Equal("1031=Optik,2057=Optics", Translations(optics.Translations));
                // The detail is stored under its group with the owning attribute as parent.
                Assert.Equal(new[] { "100 Tagged 1031=Raster,2057=Louvre", "101 Tagged 1031=Darklight-Raster,2057=Darklight louvre", "102 String 1031=Optikname,2057=Optic name" },
                    optics.Attributes.OrderBy(attribute => attribute.Id).Select(attribute => attribute.Id + " " + attribute.Type + " " + Translations(attribute.Translations)));
                // The data access has no reader for the parent link, so the LS_Attribute row is
                // read with SQL.
                Assert.Equal(100, StructureUpdaterTests.Query(path, "SELECT ParentId FROM LS_Attribute WHERE AttributeID = 101").Rows[0][0]);
                // RangeBehaviour Range in the XML gives the numeric attribute the Range type.
                Assert.Equal(AttributeType.Range, data.GetLocalizedAttributeInitData("att-length").Type);

                // Values of the first article, copied to the second, which then gets its own name.
                var louvre = data.GetLocalizedAttributeInitData("att-louvre", 19);
                louvre.Data = true;
                louvre.DataState = DataState.ConfirmedChange;
                var optic = data.GetLocalizedAttributeInitData("att-optic", 19);
                optic.Data = "Darklight";
                optic.DataState = DataState.ConfirmedChange;
                var length = data.GetLocalizedAttributeInitData("att-length", 19);
                // Min is larger than Max here; reading article 29 below gives Min 600 and Max
                // 1200, so the range comes back ordered.
                length.Data = new RangeValue { Min = 1200, Max = 600 };
                length.DataState = DataState.ConfirmedChange;
                // The && chain stops at the first save that returns false, and Assert.True then
                // fails.
                Assert.True(data.SaveAttributeData(louvre, 19) && data.SaveAttributeData(optic, 19) && data.SaveAttributeData(length, 19));
                // Article 29 gets all three values of 19, then only its optic name changes, so 19
                // keeps Darklight while 29 has Lens and the louvre tag.
                data.CopyAttributes(19, 29);
                optic = data.GetLocalizedAttributeInitData("att-optic", 29);
                optic.Data = "Lens";
                optic.DataState = DataState.ConfirmedChange;
                data.SaveAttributeData(optic, 29);

                // grp-dimensions holds only the length attribute, so Single gives the RangeValue
                // article 29 got by the copy.
                var range = (RangeValue)data.GetLocalizedGroupAttributeInitData("grp-dimensions", 29).Attributes.Single().Data;
                Assert.Equal(new[] { 600.0, 1200.0 }, new[] { range.Min, range.Max });
                Assert.Equal("Darklight", data.GetLocalizedAttributeInitData("att-optic", 19).Data);
                Assert.Equal("Lens", data.GetLocalizedAttributeInitData("att-optic", 29).Data);
                Assert.Equal(true, data.GetLocalizedAttributeInitData("att-louvre", 29).Data);

                // A template with the louvre tag, assigned to a third article.
                var template = data.CreateTemplate();
                template.Name = "Darklight downlight";
                // The template's attribute is loaded without an article id.
                var tag = data.GetLocalizedAttributeInitData("att-louvre");
                tag.Data = true;
                tag.DataState = DataState.ConfirmedChange;
                template.Attributes.Add(tag);
                data.SaveTemplate(template);
                // The loaded template lists every attribute, not only the one added: 100 carries
                // True and the other three are Empty.
                var loaded = data.LoadTemplate(template.Id);
                Assert.Equal("Darklight downlight", loaded.Name);
                Assert.Equal(new[] { "100 True", "101 Empty", "102 Empty", "200 Empty" },
                    loaded.Attributes.OrderBy(attribute => attribute.Id).Select(attribute => attribute.Id + " " + (attribute.DataState == DataState.Empty ? "Empty" : attribute.Data)));
                // Article 39 gets the tag's value, while attributes Empty in the template stay
                // Empty on the article.
                data.AssignTemplate(loaded, 39);
                Assert.Equal(true, data.GetLocalizedAttributeInitData("att-louvre", 39).Data);
                Assert.Equal(DataState.Empty, data.GetLocalizedAttributeInitData("att-optic", 39).DataState);

                // After article 19's values and the template are deleted, LS_AttributeValues holds
                // three rows for 29 and one for 39.
                data.DeleteAttributes(19);
                data.DeleteTemplate(template);
                Assert.Empty(data.GetTemplateHeaderList());
                Assert.Equal(new object[] { 29, 29, 29, 39 }, StructureUpdaterTests.Query(path, "SELECT ArticleNodeId FROM LS_AttributeValues ORDER BY ArticleNodeId").Rows.Cast<DataRow>().Select(row => row[0]));
            }
            finally
            {
                dba.CloseDBConnection();
            }
        }

        [Fact]
        public void PrepareDbImportsTheEmbeddedAttributesOnce()
        {
            var path = NewDatabase();
            var dba = new DBA(path);
            dba.OpenDBConnection();
            try
            {
                dba.LumsearchDataAccess.PrepareDb();
                var attributes = dba.ExecuteDBQuery("SELECT COUNT(*) FROM LS_Attribute").Rows[0][0];
                Assert.True((int)attributes > 0);
                // The group's replication id is expected in the embedded XML; a non-null result
                // shows it was imported.
                Assert.NotNull(dba.LumsearchDataAccess.GetLocalizedGroupAttributeInitData("b61d90b018d148dc9351aa0c27577903"));
                // A second call leaves the count unchanged, so the embedded attributes go in once
                // per database.
                dba.LumsearchDataAccess.PrepareDb();
                Assert.Equal(attributes, dba.ExecuteDBQuery("SELECT COUNT(*) FROM LS_Attribute").Rows[0][0]);
                Assert.Matches("^[0-9a-f]{32}$", dba.LumsearchDataAccess.GetImportedXmlCheckSum());
            }
            finally
            {
                dba.CloseDBConnection();
            }
        }

        [Fact]
        public void UnknownAttributeElementBecomesTagged()
        {
            var path = NewDatabase();
            // Group 5 stands alone, not inside ArticleAttributeGroups, and FlagArticleAttribute is
            // none of the three element kinds used above; the only name is in fr.
            new LumSearchXmlImporter { TargetFile = path }.ImportXml(
                "<LumSearchData><ArticleAttributeGroup Id=\"5\" ReplicationId=\"grp\"><InternalName>Group</InternalName></ArticleAttributeGroup>" +
                "<ArticleAttributes><FlagArticleAttribute Id=\"50\" ReplicationId=\"att-flag\"><AttributeGroupId>5</AttributeGroupId><InternalName>Flag</InternalName>" +
                "<LocalizedNames><LocalizedName><Locale>fr</Locale><Text>Drapeau</Text></LocalizedName></LocalizedNames></FlagArticleAttribute></ArticleAttributes></LumSearchData>");

            // Rows are compared as object arrays, so the type is compared as the int the column
            // holds.
            var row = StructureUpdaterTests.Query(path, "SELECT AttributeType, AttributeGroupId FROM LS_Attribute WHERE ReplicationId = 'att-flag'").Rows[0];
            Assert.Equal(new object[] { (int)AttributeType.Tagged, 5 }, row.ItemArray);
            // A locale other than de or en is stored as language 0.
            Assert.Equal(new object[] { 0, "Drapeau" }, StructureUpdaterTests.Query(path, "SELECT LanguageID, DisplayName FROM LS_AttributeText WHERE AttributeID = 50").Rows[0].ItemArray);
        }
    }
}
