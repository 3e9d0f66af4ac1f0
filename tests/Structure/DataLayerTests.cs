/*
 * Exercises DBA against catalogue databases made from the template: luminaires, lamps, files,
 * regions, mountings, manufacturer data, design categories, status values and language filling.
 * Each test makes its own database through NewDba or NewPath and works inside a
 * DbaConnectionScope, which keeps the connection open for the block and closes it on leaving.
 * SaveLamp and NewLuminaire build the objects most tests store. A lamp is saved first and then
 * placed in a luminaire's tree, which SaveSimpleLuminaire writes in one call and
 * GetLuminaireUsingFileCache reads back. Texts are set in English and German through SetTexts and
 * saved with translation saving mode on, so both languages read back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Structure;
using StructureEnums;
using Xunit;
using File = Structure.File;
using static Tests.StructureData.TemplateDatabase;

namespace Tests.StructureData
{
    /// <summary>
    /// A catalogue database made from the template, filled and read through DBA.
    /// </summary>
    public class DataLayerTests
    {
        /// <summary>
        /// Saves a lamp with the given flux and power, a colour index of 80 and a correction factor
        /// of 1, naming it in both languages. The test fails if SaveLamp returns -1. The lamp is
        /// then marked LinkOnly, and a luminaire that holds it reads back this same lamp ID, as
        /// StoreAndReadLuminaires checks.
        /// </summary>
        private static LampGeometry SaveLamp(DBA dba, string name, double flux, double load)
        {
            var lamp = new LampGeometry { LampData = new LampDataObj { Flux = flux, Power = load, ColorIndex = 80, CorrectionFactor = 1 } };
            SetTexts(lamp.SetName, name, name);
            SetTexts(lamp.SetLampColor, "3000K", "3000K");
            lamp.SetTranslationSavingMode(true);
            Assert.NotEqual(-1, dba.SaveLamp(lamp, true));
            lamp.LinkOnly = true;
            return lamp;
        }

        /// <summary>
        /// The shape of the product tree the catalogue reads: a shape, and a light-emitting surface
        /// with the photometry over the equipment and its lamp.
        /// </summary>
        private static Article NewLuminaire(string number, string english, string german, LampGeometry lamp, File photometry)
        {
            var lampCombi = new GeometryCombi();
            // The equipment's total load is twice the lamp's power: a 20 W lamp gives 40, which
            // StoreAndReadLuminaires reads back.
            lampCombi.Geometries.Add(new Equipment { NoLamps = 2, TotalLoad = 2 * lamp.LampData.Power });
            lampCombi.Geometries.Add(lamp);
            var leoCombi = new GeometryCombi();
            leoCombi.Geometries.Add(new PhotometricGeometry { LDC = photometry });
            // The lamp combination sits inside the combination that carries the photometry.
            // GetDataItems later finds one light-emitting object whose surface holds this file.
            leoCombi.GeometryCombis.Add(lampCombi);

            var luminaire = new Article
            {
                InternalIdentifier = number,
                Manufacturer = "Example Lighting",
                Status = ProductStatusEnum.Live,
                Picture = new File(new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 }) { FileName = number + ".png", FileCategory = (int)FileCategory.Picture },
                MountingNode = new Mounting { MountingType = 3, MountingHeight = 2.5, DefaultDistance = 1.5 }
            };
            // A shape geometry 0.2 wide beside the light-emitting combination.
            luminaire.Geometries.Add(new Geometry { NodeType = (int)NodeTypes.Geometry, NodeSubType = (int)GeometrySubType.SHAPE, SizeX = 0.2 });
            luminaire.GeometryCombis.Add(leoCombi);
            SetTexts(luminaire.SetName, english, german);
            SetTexts(luminaire.SetNumber, number, number);
            SetTexts(luminaire.SetDescription, english + " description", german + " Beschreibung");
            // Set after all texts so that the save writes the German translations as well as
            // language 0.
            luminaire.SetTranslationSavingMode(true);
            return luminaire;
        }

        [Fact]
        public void CreateDatabaseFromTemplate()
        {
            var path = NewPath();
            // With false the call throws IOException for this path; with true it creates the
            // database there.
            Assert.Throws<IOException>(() => Helper.CreateNewDatabaseFromTemplate(path, false));
            Helper.CreateNewDatabaseFromTemplate(path, true);

            var dba = new DBA(path);
            using (new DbaConnectionScope(dba))
            {
                Assert.Equal(ConnectionState.Open, dba.State);
                // A fresh template carries the minimum required structure value and no luminaires.
                Assert.Equal(DBA.MinRequiredDBStructure, dba.GetDatabaseStatus("DBStructure", false));
                Assert.Equal(0, dba.GetLuminaireTable().Rows.Count);
            }
            // Leaving the scope closed the connection.
            Assert.Equal(ConnectionState.Closed, dba.State);
        }

        [Fact]
        public void StoreAndReadLuminaires()
        {
            var dba = NewDba();
            using (new DbaConnectionScope(dba))
            {
                var lamp = SaveLamp(dba, "LED 20W", 2000, 20);
                var ldt = ExampleFile("Sample.ldt");
                // Both luminaires refer to the one saved lamp. One carries the example LDT and the
                // other the example IES.
                int first = dba.SaveSimpleLuminaire(NewLuminaire("DL-100", "Downlight", "Einbauleuchte", lamp, ldt), true);
                int second = dba.SaveSimpleLuminaire(NewLuminaire("DL-200", "Spot", "Strahler", lamp, ExampleFile("Sample.ies")), true);

                var read = dba.GetLuminaireUsingFileCache(first, 0);
                Assert.Equal("DL-100", read.InternalIdentifier);
                Assert.Equal("Example Lighting", read.Manufacturer);
                Assert.Equal(ProductStatusEnum.Live, read.Status);
                Assert.Equal("Downlight", read.GetName(English));
                Assert.Equal("Einbauleuchte", read.GetName(German));
                Assert.Equal("Einbauleuchte Beschreibung", read.GetDescription(German));
                Assert.Equal("DL-100", read.GetNumber(0));
                // The picture bytes come back unchanged.
                Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 }, read.Picture.BinaryContent);

                var lampData = read.GetLampData().Single();
                Assert.Equal(lamp.ID, lampData.Lamp.ID);
                Assert.Equal(2000, lampData.Lamp.LampData.Flux);
                Assert.Equal("LED 20W", lampData.Lamp.GetName(German));
                // Two lamps and 40 W total load, as NewLuminaire derives them from a 20 W lamp.
                Assert.Equal(2, lampData.Equip.NoLamps);
                Assert.Equal(40, lampData.Equip.TotalLoad);
                var leo = ULDEngine.GetDataItems(read).Single().LEOList.Single();
                // The photometry comes back with both its bytes and its file name.
                Assert.Equal(ldt.BinaryContent, leo.LightEmittingSurface.LDC.BinaryContent);
                Assert.Equal("Sample.ldt", leo.LightEmittingSurface.LDC.FileName);

                var table = dba.GetLuminaireTable();
                Assert.Equal(new[] { "DL-100", "DL-200" }, table.Rows.Cast<DataRow>().Select(row => (string)row["ArticleNumber"]).OrderBy(n => n));
                // Both luminaires are Live, so excluding Archived keeps both.
                Assert.Equal(2, dba.GetLuminaireTableWithoutStatus(ArticleStatus.Archived, true).Rows.Count);
                Assert.Equal("Spot", dba.GetIncompleteLuminaire(second, 0).GetName(English));

                // An update keeps the node and replaces the texts.
                read.SetName(0, "Downlight new");
                // Translation saving mode is set again before the save. Passing false updates the
                // article, so its id stays the same.
                read.SetTranslationSavingMode(true);
                Assert.Equal(first, dba.SaveSimpleLuminaire(read, false));
                var updated = dba.GetLuminaireUsingFileCache(first, 0);
                Assert.Equal("Downlight new", updated.GetName(0));
                // The update leaves the linked lamp untouched.
                Assert.Equal(2000, updated.GetLampData().Single().Lamp.LampData.Flux);

                // Saved where the day comes first, the time stamp and the expiration date keep their
                // day and month.
                var culture = CultureInfo.CurrentCulture;
                int third;
                // Saves under a culture that writes the day before the month. The original culture
                // is restored in finally.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    var dated = NewLuminaire("DL-300", "Wall light", "Wandleuchte", lamp, ldt);
                    dated.TimeStamp = new DateTime(2024, 5, 12);
                    dated.ExpirationDate = new DateTime(2025, 3, 31);
                    third = dba.SaveSimpleLuminaire(dated, true);
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
                // The raw column value is converted with the invariant culture, so the day and
                // month must have been stored in the right fields.
                Assert.Equal(new DateTime(2024, 5, 12), Convert.ToDateTime(dba.ExecuteDBQuery("SELECT [TimeStamp] FROM Article WHERE InternalIdentifier = 'DL-300'").Rows[0][0], CultureInfo.InvariantCulture));
                Assert.Equal(new DateTime(2025, 3, 31), dba.GetLuminaireUsingFileCache(third, 0).ExpirationDate);
            }
        }

        [Fact]
        public void StoreReadAndDeleteLamps()
        {
            var dba = NewDba();
            using (new DbaConnectionScope(dba))
            {
                var lamp = SaveLamp(dba, "LED 35W", 3500, 35);
                // A link to a missing maintenance-factor row does not stop the lamp from saving
                // again below.
                dba.CreateLink(lamp.ID, TableNames.Node, 999, TableNames.LampMF);
                // Reads through the file cache; 0 selects the language for texts such as the
                // colour.
                var read = dba.GetLampUsingFileCache(lamp.ID, 0, true);
                Assert.Equal(3500, read.LampData.Flux);
                Assert.Equal(35, read.LampData.Power);
                Assert.Equal("LED 35W", read.GetName(English));
                Assert.Equal("3000K", read.GetLampColor(0));
                // The new lamp is the only one listed.
                Assert.Equal(1, dba.GetLampList(0, true, false).Rows.Count);

                // Updated without manufacturer, ILCOS, socket and gear type, it reads back with
                // empty texts.
                read.LampData.Manufacturer = read.LampData.ILCOS = read.LampData.SocketType = read.LampData.ControlGearType = null;
                Assert.NotEqual(-1, dba.SaveLamp(read, false));
                // A null text reads back as an empty string.
                Assert.Equal(string.Empty, dba.GetLampUsingFileCache(lamp.ID, 0, true).LampData.Manufacturer);

                // After deleting, the lamp list is empty.
                Assert.True(dba.DeleteLamp(lamp.ID, true, true));
                Assert.Equal(0, dba.GetLampList(0, true, false).Rows.Count);
            }
        }

        [Fact]
        public void FilesKeepOneContentPerChecksum()
        {
            var dba = NewDba();
            using (new DbaConnectionScope(dba))
            {
                var first = ExampleFile("Sample.ldt");
                var second = ExampleFile("Sample.ldt");
                second.FileName = "Copy.ldt";
                // Two file rows with identical bytes but different names.
                int firstId = dba.SaveFile(first, true);
                int secondId = dba.SaveFile(second, true);

                Assert.NotEqual(firstId, secondId);
                // The second save takes over the first's content id, and FileContent holds a
                // single row.
                Assert.Equal(first.FileContentID, second.FileContentID);
                Assert.Equal(1, dba.ExecuteDBQuery("SELECT COUNT(*) FROM FileContent").Rows[0][0]);
                var read = dba.GetFile(secondId, false, true);
                // The file row keeps its own name while sharing the content.
                Assert.Equal("Copy.ldt", read.FileName);
                Assert.Equal(first.BinaryContent, read.BinaryContent);
                // The content can also be read by its content id alone.
                Assert.Equal(first.BinaryContent, dba.GetFileContentUsingFileCache(first.FileContentID, true));
            }
        }

        [Fact]
        public void RegionsAndCountries()
        {
            var dba = NewDba();
            using (new DbaConnectionScope(dba))
            {
                // An ID of -1 marks a country not yet stored.
                var germany = new Country { ID = -1, CountryCode = "DE" };
                SetTexts(germany.SetName, "Germany", "Deutschland");
                var austria = new Country { ID = -1, CountryCode = "AT" };
                SetTexts(austria.SetName, "Austria", "Österreich");
                dba.SaveCountry(germany, true);
                dba.SaveCountry(austria, true);
                Assert.Equal(new[] { "AT", "DE" }, dba.GetAllCountries(true).Select(c => c.CountryCode).OrderBy(c => c));
                Assert.Equal("Österreich", dba.GetAllCountries(true).Single(c => c.CountryCode == "AT").GetName(German));

                var dach = new Region();
                SetTexts(dach.SetName, "German-speaking", "Deutschsprachig");
                dach.Countries.Add(germany);
                dach.Countries.Add(austria);
                int regionId = dba.SaveRegion(dach, true);
                // A region with the template node type. GetAllRegions leaves it out, which Single
                // below relies on.
                var template = new Region { NodeType = (int)NodeTypes.REGIONTEMPLATE };
                SetTexts(template.SetName, "Europe", "Europa");
                template.Countries.Add(germany);
                dba.SaveRegion(template, true);

                var region = dba.GetAllRegions(true).Single();
                Assert.Equal(regionId, region.ID);
                Assert.Equal("Deutschsprachig", region.GetName(German));
                Assert.Equal(new[] { "AT", "DE" }, region.Countries.Select(c => c.CountryCode).OrderBy(c => c));
                Assert.Equal("Europa", dba.GetTemplateRegions(true).Single().GetName(German));

                // Renaming updates the region in place.
                region.SetName(0, "DACH");
                // Saving a stored region updates it and returns the same id.
                Assert.Equal(regionId, dba.SaveRegion(region, true));
                Assert.Equal("DACH", dba.GetAllRegions(true).Single().GetName(0));

                // The one template region yields one DefaultRegion node.
                dba.CopyRegionsFromTemplate(true);
                Assert.Equal(1, dba.GetNoNodesByType(NodeTypes.DefaultRegion, true));

                // A luminaire assigned to the region reads it back.
                var luminaire = NewLuminaire("DL-1", "Downlight", "Einbauleuchte", SaveLamp(dba, "LED", 1000, 10), ExampleFile("Sample.ldt"));
                luminaire.Regions.Add(region);
                int id = dba.SaveSimpleLuminaire(luminaire, true);
                // The luminaire links the existing region rather than a copy with a new id.
                Assert.Equal(regionId, dba.GetLuminaireUsingFileCache(id, 0).Regions.Single().ID);
            }
        }

        [Fact]
        public void Mountings()
        {
            var dba = NewDba();
            using (new DbaConnectionScope(dba))
            {
                var luminaire = NewLuminaire("DL-1", "Downlight", "Einbauleuchte", SaveLamp(dba, "LED", 1000, 10), ExampleFile("Sample.ldt"));
                // A new optional-mounting group with one name information, stored by the luminaire
                // save.
                luminaire.MountingOptionalsNode = new MountingOptional();
                luminaire.MountingOptionalsNode.Infos.Add(new Information("Ceiling or wall") { InformationTypeID = (int)InformationTypes.Name });
                int id = dba.SaveSimpleLuminaire(luminaire, true);
                var mounting = dba.GetLuminaireUsingFileCache(id, 0).MountingNode;
                Assert.Equal(3, mounting.MountingType);
                Assert.Equal(2.5, mounting.MountingHeight);
                Assert.Equal(1.5, mounting.DefaultDistance);
                // The read-back mounting has DialDefined 1, though NewLuminaire never sets it.
                Assert.Equal(1, mounting.DialDefined);
                // Mounting type 3 with DialDefined 1 has the German name expected here.
                Assert.Equal("Abgehängt", dba.GetMountingTypeName(mounting.MountingType, mounting.DialDefined, German));
                // The mounting is stored as a subnode of the luminaire with the Mounting node
                // type.
                Assert.Equal(StructureEnums.NodeTypes.Mounting, dba.GetSubNodes(id, true).Single(n => n.Id == mounting.ID).Type);
                // A new group of optional mountings keeps its information.
                Assert.Equal("Ceiling or wall", dba.ExecuteDBQuery("SELECT Information.Content FROM InformationLink INNER JOIN Information ON InformationLink.ChildID = Information.ID WHERE InformationLink.ParentID = " + luminaire.MountingOptionalsNode.ID).Rows.Cast<DataRow>().Single()[0]);
            }
        }

        [Fact]
        public void AnArticleFileIsReadBackAndAFileOfAnotherTypeIsRefused()
        {
            var dba = NewDba();
            // A unique file under the temp folder, named with a GUID.
            var path = Path.Combine(Path.GetTempPath(), "article-" + Guid.NewGuid().ToString("N") + ".bin");
            using (new DbaConnectionScope(dba))
            {
                int id = dba.SaveSimpleLuminaire(NewLuminaire("DL-1", "Downlight", "Einbauleuchte", SaveLamp(dba, "LED", 1000, 10), ExampleFile("Sample.ldt")), true);
                // The article is written while the connection is open. It is read back after the
                // scope ends, so reading needs no database.
                ArticleDeSerializer.Write(dba.GetLuminaireUsingFileCache(id, 0), path);
            }

            var read = ArticleDeSerializer.Read(path);
            Assert.Equal("Einbauleuchte", read.GetName(German));
            Assert.Equal(1000, read.GetLampData().Single().Lamp.LampData.Flux);

            using (var stream = System.IO.File.Create(path))
            {
                // A BinaryFormatter stream that holds an ArrayList instead of an article.
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, new System.Collections.ArrayList { "not an article" });
            }
            // Read refuses a stream of another type with SerializationException.
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => ArticleDeSerializer.Read(path));
        }

        [Fact]
        public void ManufacturerInfo()
        {
            var dba = NewDba();
            using (new DbaConnectionScope(dba))
            {
                var manufacturer = new ManufacturerInfo();
                SetTexts(manufacturer.SetName, "Example Lighting", "Example Lighting");
                SetTexts(manufacturer.SetDescription, "Luminaires", "Leuchten");
                manufacturer.SetURL(0, "http://127.0.0.1/");
                manufacturer.SetTranslationSavingMode(true);
                // The logo is a media file with the logo subtype, set for language 0.
                var logo = new File(new byte[] { 1, 2, 3 }) { FileName = "logo.png", FileCategory = (int)FileCategories.Media, NodeSubType = (int)NodeSubTypes.ManImageLogo };
                manufacturer.SetLogo(0, logo);
                int id = dba.SaveManufacturerInformation(manufacturer, true);

                // The template holds no other manufacturer information, so the saved one is the
                // single entry.
                var read = dba.GetManufacturerInfoList(true).Single();
                Assert.Equal(id, read.ID);
                Assert.Equal("Example Lighting", read.GetName(0));
                Assert.Equal("Leuchten", read.GetDescription(German));
                Assert.Equal("http://127.0.0.1/", read.GetURL(0));
                Assert.Equal(new byte[] { 1, 2, 3 }, read.GetLogo(0).BinaryContent);

                manufacturer.SetName(0, "Example Lighting Ltd");
                // Saving the same object again updates it under the same id.
                Assert.Equal(id, dba.SaveManufacturerInformation(manufacturer, true));
                Assert.Equal("Example Lighting Ltd", dba.GetManufacturerInfoList(true).Single().GetName(0));
            }
        }

        /// <summary>
        /// Design categories are nodes with a name text; the template's lists hold them, a
        /// luminaire links them.
        /// </summary>
        private static int SaveCategory(DBA dba, int parentNodeId, NodeSubTypes subType, int textType, string english, string german)
        {
            // Creates the category node, with an empty string as the third argument.
            int id = dba.CreateNewNode((int)NodeTypes.DesignCategory, (int)subType, string.Empty, true);
            // The text takes the next free id of LanguageDependentInfo, with the English text as
            // the language 0 content.
            var text = new LanguageDependentInformation
            {
                ID = dba.GetNextFreeID("LanguageDependentInfo"), DialDefined = 1, InformationTypeID = textType, LangID = 0, Content = english, SaveTranslations = true
            };
            text.Translations.Add(English, english);
            text.Translations.Add(German, german);
            Assert.True(dba.SaveLanguageDependentInformation(text));
            // Links the name text to the node, then the node under its parent list.
            dba.CreateLink(id, TableNames.Node, text.ID, TableNames.LanguageDependentInformation);
            dba.CreateLink(parentNodeId, TableNames.Node, id, TableNames.Node);
            return id;
        }

        [Fact]
        public void DesignCategories()
        {
            var dba = NewDba();
            using (new DbaConnectionScope(dba))
            {
                // Directionality goes under parent node 9, and the mounting place goes under the
                // search criteria category.
                int direct = SaveCategory(dba, 9, NodeSubTypes.DirectionalityClassification, (int)LanguageDependentInformationTypes.DesignCategoryName, "Direct", "Direkt");
                int ceiling = SaveCategory(dba, (int)CategoryTypes.SearchCriteria, NodeSubTypes.MountingPlace, (int)LanguageDependentInformationTypes.DesignCategoryName, "Ceiling", "Decke");
                // The search criterion's value is its DIALux id, an information of the node.
                var dialuxId = new Information("Ceiling") { ID = dba.GetNextFreeID("Information"), InformationTypeID = (int)InformationTypes.DesignCategoryDialuxID };
                // The information holding "Ceiling" is stored and linked to the criterion node.
                Assert.True(dba.SaveInformation(dialuxId, true));
                dba.CreateLink(ceiling, TableNames.Node, dialuxId.ID, TableNames.Information);

                var luminaire = NewLuminaire("DL-1", "Downlight", "Einbauleuchte", SaveLamp(dba, "LED", 1000, 10), ExampleFile("Sample.ldt"));
                // A LinkOnly category refers to the stored node by its ID.
                luminaire.DesignCategories.Add(new DesignCategory { ID = direct, LinkOnly = true });
                int id = dba.SaveSimpleLuminaire(luminaire, true);

                // The luminaire lists exactly the one category it links.
                var category = dba.GetDesignCategoryList(id, 0, true).Single();
                Assert.Equal(direct, category.ID);
                Assert.Equal((int)NodeSubTypes.DirectionalityClassification, category.NodeSubType);
                Assert.Equal("Direkt", category.GetName(German));
                Assert.Equal("Direct", dba.GetDesignCategory(direct, 0, true).GetName(English));
                Assert.Equal(direct, dba.GetLuminaireUsingFileCache(id, 0).DesignCategories.Single().ID);

                DesignCategory found;
                // Lower-case "ceiling" finds the criterion whose information holds "Ceiling".
                Assert.True(dba.GetSearchCriterion("MountingPlace", "ceiling", 0, true, out found));
                Assert.Equal(ceiling, found.ID);
                // With no match the call returns false and sets found to null.
                Assert.False(dba.GetSearchCriterion("MountingPlace", "wall", 0, true, out found));
                Assert.Null(found);
            }
        }

        [Fact]
        public void DatabaseStatus()
        {
            var dba = NewDba();
            using (new DbaConnectionScope(dba))
            {
                // A second set overwrites the first value under the same key.
                dba.SetDataBaseStatus("SearchTableVersion", "7", true);
                Assert.Equal("7", dba.GetDatabaseStatus("SearchTableVersion", true));
                dba.SetDataBaseStatus("SearchTableVersion", "8", true);
                Assert.Equal("8", dba.GetDatabaseStatus("SearchTableVersion", true));
                Assert.Equal(DBA.MinRequiredDBStructure, dba.GetDatabaseStatus("DBStructure", true));
                // The template database has no label.
                Assert.Null(dba.GetDatabaseLabel(true));
            }
        }

        [Fact]
        public void FillingAMissingLanguageCopiesEachTemplateTextOnce()
        {
            // Uses a search table database because it already holds language 0 texts.
            var dba = new DBA(Tests.SearchTableWorks.SearchTableDatabase.Create());
            using (new DbaConnectionScope(dba))
            {
                // Counts the language 0 texts that a new language is filled from.
                int texts = Convert.ToInt32(dba.ExecuteDBQuery("SELECT COUNT(*) FROM LanguageDependentInfo WHERE LanguageID = 0").Rows[0][0]);
                Assert.True(texts > 0);
                // The first fill for language 1036 copies each language 0 text once and returns
                // that count.
                Assert.Equal(texts, LdiTableHelper.FillLanguageDependentInfos(new List<int> { 1036 }, dba));
                // A second fill finds every text already present and adds none.
                Assert.Equal(0, LdiTableHelper.FillLanguageDependentInfos(new List<int> { 1036 }, dba));
            }
        }
    }
}
