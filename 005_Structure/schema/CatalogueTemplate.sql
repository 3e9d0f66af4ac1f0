-- The catalogue database template: every table and column the SQL of 005, 006 and 001 names, and
-- the rows the code reads as given. The build makes the template database behind
-- FileResource.TemplateDatabase from this script (Structure.csproj, target CatalogueTemplate):
--     sqlite3 obj/CatalogueTemplate.db < schema/CatalogueTemplate.sql
-- The file is a SQLite database, reached through the Dial.Data.OleDatabases stand-in in stubs/.
-- Column types are named as JET names them, so values read back typed as JET gives them:
-- INTEGER (Long) as Int32, DOUBLE as Double, BIT (Yes/No) as Boolean, DATETIME as DateTime,
-- TEXT (Text, Memo) as String, compared without case as in JET, BLOB (OLE object) as byte[].
-- SearchTable and LampSearchTable are made by SearchTableWorks when it builds the search table.

PRAGMA page_size = 4096;

-- Structure: nodes, the links between them and to the rows of other tables.
CREATE TABLE Node (ID INTEGER PRIMARY KEY, NodeTypeID INTEGER, NodeSubTypeID INTEGER, Label TEXT(255) COLLATE NOCASE);
CREATE TABLE NodeLink (ParentID INTEGER, ChildID INTEGER, SortNo INTEGER);
CREATE INDEX [NodeLink.ParentID] ON NodeLink (ParentID);
CREATE INDEX [NodeLink.ChildID] ON NodeLink (ChildID);
CREATE TABLE Link (ParentID INTEGER, ChildID INTEGER, ChildTableNameID INTEGER, SortNo INTEGER);
CREATE INDEX [Link.ParentID] ON Link (ParentID);
CREATE INDEX [Link.ChildID] ON Link (ChildID);
-- Column order as "INSERT INTO Information VALUES (...)" and "INSERT INTO InformationLink VALUES (...)" give it.
CREATE TABLE Information (ID INTEGER PRIMARY KEY, DialDefined INTEGER, SortNo INTEGER, InformationTypeID INTEGER, Content TEXT COLLATE NOCASE, NumericContent DOUBLE);
CREATE TABLE InformationLink (ParentID INTEGER, ChildID INTEGER, SortNo INTEGER);
CREATE INDEX [InformationLink.ParentID] ON InformationLink (ParentID);
CREATE INDEX [InformationLink.ChildID] ON InformationLink (ChildID);
CREATE TABLE LanguageDependentInfo (ID INTEGER, LanguageID INTEGER, DialDefined INTEGER, SortNo INTEGER, LanguageDependentInfoTypeID INTEGER, Content TEXT COLLATE NOCASE, TypeName TEXT(255) COLLATE NOCASE, CopiedFrom INTEGER);
CREATE INDEX [LanguageDependentInfo.ID] ON LanguageDependentInfo (ID);
CREATE TABLE LanguageDependentInfoLink (ParentID INTEGER, ChildID INTEGER, SortNo INTEGER, TypeName TEXT(255) COLLATE NOCASE);
CREATE INDEX [LanguageDependentInfoLink.ParentID] ON LanguageDependentInfoLink (ParentID);
CREATE INDEX [LanguageDependentInfoLink.ChildID] ON LanguageDependentInfoLink (ChildID);
CREATE TABLE PropertyTranslation (ParentTableID INTEGER, ParentID INTEGER, LanguageDependentInfoID INTEGER, SortNo INTEGER);
CREATE TABLE HierarchyNode (NodeID INTEGER PRIMARY KEY, LanguageID INTEGER, PreviousNodeID INTEGER, HierarchyLevel INTEGER, SortNo INTEGER, NodePresentationTypeID INTEGER);

-- Lookup tables, filled from the enumerations by StructureRepository.ImportEnums.
CREATE TABLE NodeType (ID INTEGER, Label TEXT(255) COLLATE NOCASE);
CREATE TABLE NodeSubType (ID INTEGER, Label TEXT(255) COLLATE NOCASE);
CREATE TABLE LanguageDependentInfoType (ID INTEGER, Label TEXT(255) COLLATE NOCASE, DialDefined INTEGER);
CREATE TABLE InformationType (ID INTEGER, Label TEXT(255) COLLATE NOCASE, DialDefined INTEGER);
CREATE TABLE TableName (ID INTEGER, Content TEXT(255) COLLATE NOCASE, PrimaryKeyName TEXT(255) COLLATE NOCASE);

-- Helper tables with texts per language.
CREATE TABLE Shape3D (ID INTEGER, LanguageID INTEGER, Label TEXT(255) COLLATE NOCASE);
CREATE TABLE LumDistType (ID INTEGER, LanguageID INTEGER, Content TEXT(255) COLLATE NOCASE);
CREATE TABLE ProductType (ID INTEGER, LanguageID INTEGER, Label TEXT(255) COLLATE NOCASE);

-- Database status and log.
CREATE TABLE _DatabaseStatus (Property TEXT(255) COLLATE NOCASE PRIMARY KEY, Value TEXT COLLATE NOCASE);
CREATE TABLE _Logging (ID INTEGER PRIMARY KEY AUTOINCREMENT, TimeStamp DATETIME, Action INTEGER, ToolVersion TEXT(255) COLLATE NOCASE, Manufacturer TEXT(255) COLLATE NOCASE, Description TEXT COLLATE NOCASE);

-- Articles (luminaires).
CREATE TABLE Article (ID INTEGER PRIMARY KEY, InternalIdentifier TEXT(255) COLLATE NOCASE, TimeStamp TEXT(255) COLLATE NOCASE, Manufacturer TEXT(255) COLLATE NOCASE, LastModified DATETIME);
CREATE TABLE _ArticleStatus (ArticleID INTEGER PRIMARY KEY, ArticleStatusID INTEGER);
CREATE TABLE LuminaireTypeInformation (ID INTEGER PRIMARY KEY, MountingType INTEGER, GUIShapeID INTEGER, LumDistType INTEGER, Shape3D INTEGER, Shape2D INTEGER, DataItemPosY DOUBLE, LeoPosX DOUBLE, LeoPosY DOUBLE, LeoPosZ DOUBLE, DefaultDistanceID INTEGER, MountingHeightID INTEGER, DataItemTextXID INTEGER, DataItemTextYID INTEGER, DataItemTextZID INTEGER, LeoTextXID INTEGER, LeoTextYID INTEGER, LeoTextZID INTEGER, Picture INTEGER, Comment TEXT COLLATE NOCASE);
CREATE TABLE LuminairePictures (ID INTEGER PRIMARY KEY, BinaryContent BLOB);

-- Files: a content is stored once per checksum, names point at it.
CREATE TABLE FileName (ID INTEGER PRIMARY KEY, Label TEXT(255) COLLATE NOCASE, FileContentID INTEGER);
CREATE TABLE FileContent (ID INTEGER PRIMARY KEY, BinaryContent BLOB, CheckSum TEXT(255) COLLATE NOCASE, FileCategory INTEGER);
CREATE INDEX [FileContent.CheckSum] ON FileContent (CheckSum);

-- Geometry.
CREATE TABLE Geometry (ID INTEGER PRIMARY KEY, GeometryTypeID INTEGER, Shape2DID INTEGER, Shape3DID INTEGER, SizeX DOUBLE, SizeY DOUBLE, SizeZ DOUBLE, Color INTEGER, IncludedInMeasurement BIT, Rotatable BIT);
CREATE TABLE GeometryModification (ID INTEGER PRIMARY KEY, Axis INTEGER, MinAngle DOUBLE, MaxAngle DOUBLE, Step DOUBLE, DefaultAngle DOUBLE, BasicAngle DOUBLE, Displacement DOUBLE, MinDisplacement DOUBLE, MaxDisplacement DOUBLE);
CREATE TABLE GeometryHeightLightEmittingObject (ID INTEGER PRIMARY KEY, HeightC0 DOUBLE, HeightC90 DOUBLE, HeightC180 DOUBLE, HeightC270 DOUBLE);
CREATE TABLE GeometryValues (MountingType INTEGER, Shape3D INTEGER, Shape2D INTEGER, DefaultDistanceEnabled BIT, MountingHeightEnabled BIT, DataItemWidthEnabled BIT, DataItemLengthEnabled BIT, DataItemHeightEnabled BIT, LeoWidthEnabled BIT, LeoLengthEnabled BIT, PictureSet INTEGER, Recessed BIT);

-- Lamps, photometry and maintenance factors.
CREATE TABLE LampData (ID INTEGER PRIMARY KEY, Load DOUBLE, Flux DOUBLE, ColorIndex INTEGER, CorrectionFactor DOUBLE, LifeTime DOUBLE, CIELampTypeID INTEGER, EmergencyBallastLumenFactor DOUBLE, Manufacturer TEXT(255) COLLATE NOCASE, ILCOS TEXT(255) COLLATE NOCASE, Voltage DOUBLE, Socket TEXT(255) COLLATE NOCASE, ControlGearType TEXT(255) COLLATE NOCASE, LastModified DATETIME, IsAbsolutePhotometry INTEGER, Efficacy DOUBLE, IntegratedBallast INTEGER, ZVEI TEXT(255) COLLATE NOCASE, UtilityFrequency TEXT(255) COLLATE NOCASE, RequiredBallast INTEGER, BeamAngle DOUBLE, ColorTemp TEXT(255) COLLATE NOCASE, IsHidden BIT, Shape INTEGER, Length DOUBLE, Width DOUBLE, Height DOUBLE, EnergyLabel TEXT(255) COLLATE NOCASE, CurrentType INTEGER, MaintenanceType INTEGER);
CREATE TABLE LampMF (ID INTEGER PRIMARY KEY, BurningTime DOUBLE, LumenMaintenanceFactor DOUBLE, SurvivalFactor DOUBLE);
CREATE TABLE Spectrum (ID INTEGER PRIMARY KEY, Label TEXT(255) COLLATE NOCASE, Content TEXT COLLATE NOCASE, Type INTEGER);
CREATE TABLE PhotometryData (ID INTEGER PRIMARY KEY, PosX DOUBLE, PosY DOUBLE, PosZ DOUBLE, RotX DOUBLE, RotY DOUBLE, RotZ DOUBLE, LumDistTypeID INTEGER, DimValue DOUBLE, Emergency BIT, CIELightEmittingObjTypeID INTEGER, ParasiticPower DOUBLE, FluxCorrectionFactor DOUBLE, LampCanOverridePhotometry BIT, LampUpdateFlag INTEGER, LDTInsertionSide INTEGER);
CREATE TABLE LightEmittingObjMF (ID INTEGER PRIMARY KEY, MaintenanceInterval DOUBLE, MaintenanceFactorVeryClean DOUBLE, MaintenanceFactorClean DOUBLE, MaintenanceFactorNormal DOUBLE, MaintenanceFactorDirty DOUBLE);

-- Mountings.
CREATE TABLE MountingInformation (ID INTEGER PRIMARY KEY, DefaultDistance DOUBLE, MountingHeight DOUBLE, MountingTypeMappingID INTEGER, DialDefined INTEGER);
CREATE TABLE MountingTypeMapping (ID INTEGER, DialuxID INTEGER, LanguageDependentInfoID INTEGER, DialDefined INTEGER);

-- Accessories and their combinations.
CREATE TABLE AccessoryCombinationData (ID INTEGER PRIMARY KEY, HashValue TEXT(255) COLLATE NOCASE);
CREATE TABLE AccessoryCombinations (ID INTEGER, AccessoryNodeId INTEGER, OrderNo INTEGER);
CREATE TABLE ArticleAccessoryModifications (ArticleNodeId INTEGER, AccessoryCombinationId INTEGER, ModificationId INTEGER);
CREATE TABLE LampAccessoryModifications (LampNodeId INTEGER, AccessoryCombinationId INTEGER, ModificationId INTEGER);

-- Dynamic attributes.
CREATE TABLE DA_Section (ID INTEGER PRIMARY KEY, Name TEXT(255) COLLATE NOCASE, NodeType INTEGER, NodeSubType INTEGER);
CREATE TABLE DA_SectionNodes (SectionId INTEGER, NodeTypeId INTEGER, NodeSubTypeId INTEGER);
CREATE TABLE DA_Type (ID INTEGER PRIMARY KEY, Name TEXT(255) COLLATE NOCASE);
CREATE TABLE DA_Category (ID INTEGER PRIMARY KEY, Name TEXT(255) COLLATE NOCASE, SectionId INTEGER, SortNo INTEGER, Flag BIT);
CREATE TABLE DA_Attributes (ID INTEGER PRIMARY KEY, Name TEXT(255) COLLATE NOCASE, NameId INTEGER, TypeId INTEGER, CategoryId INTEGER, SectionId INTEGER, SortIndex INTEGER, TypeNumber TEXT(255) COLLATE NOCASE, ProductPart TEXT(255) COLLATE NOCASE, SearchCategory TEXT(255) COLLATE NOCASE);
CREATE TABLE DA_RuleMasking (ID INTEGER PRIMARY KEY AUTOINCREMENT, MaskedName TEXT(255) COLLATE NOCASE, RuleName TEXT(255) COLLATE NOCASE, AttributeId INTEGER, IsHidden BIT);

-- LUMsearch attributes, values and templates (layout as UpdateLumsearchTables makes it).
CREATE TABLE LS_Attribute (AttributeID INTEGER, AttributeGroupId INTEGER, ReplicationId TEXT(255) COLLATE NOCASE, InternalName TEXT(255) COLLATE NOCASE, ParentId INTEGER, AttributeType INTEGER, DataMiningKeywords TEXT(255) COLLATE NOCASE);
CREATE TABLE LS_AttributeText (AttributeID INTEGER, LanguageID INTEGER, DisplayName TEXT(255) COLLATE NOCASE);
CREATE TABLE LS_AttributeGroup (AttributeGroupID INTEGER, ReplicationId TEXT(255) COLLATE NOCASE, InternalName TEXT(255) COLLATE NOCASE);
CREATE TABLE LS_AttributeGroupText (AttributeGroupID INTEGER, LanguageID INTEGER, DisplayName TEXT(255) COLLATE NOCASE);
CREATE TABLE LS_AttributeValues (ArticleNodeId INTEGER, AttributeID INTEGER, TextValue TEXT(255) COLLATE NOCASE, MinValue DOUBLE, MaxValue DOUBLE, SingleValue DOUBLE, DataState INTEGER, IsDataMined INTEGER, DataMinerVersion INTEGER);
CREATE INDEX [LS_AttributeValues.ArticleNodeID] ON LS_AttributeValues (ArticleNodeId);
CREATE TABLE LS_AttributeTemplate (TemplateId INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT(255) COLLATE NOCASE);
CREATE TABLE LS_AttributeTemplateValues (TemplateId INTEGER, AttributeID INTEGER, TextValue TEXT(255) COLLATE NOCASE, MinValue DOUBLE, MaxValue DOUBLE, SingleValue DOUBLE);

-- Rows the code reads as given.
INSERT INTO _DatabaseStatus (Property, Value) VALUES ('IncrementalDatabaseVersion', '21');
INSERT INTO _DatabaseStatus (Property, Value) VALUES ('DBStructure', '3.10.3.0');
INSERT INTO _DatabaseStatus (Property, Value) VALUES ('MinRequiredDMTVersion', '3.10.3.0');
INSERT INTO _DatabaseStatus (Property, Value) VALUES ('EnumVersion', '3.10.3.0');
