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

-- Lookup tables, filled from the enumerations by StructureRepository.ImportEnums; one row per ID.
CREATE TABLE NodeType (ID INTEGER PRIMARY KEY, Label TEXT(255) COLLATE NOCASE);
CREATE TABLE NodeSubType (ID INTEGER PRIMARY KEY, Label TEXT(255) COLLATE NOCASE);
CREATE TABLE LanguageDependentInfoType (ID INTEGER, Label TEXT(255) COLLATE NOCASE, DialDefined INTEGER, PRIMARY KEY (ID, DialDefined));
CREATE TABLE InformationType (ID INTEGER, Label TEXT(255) COLLATE NOCASE, DialDefined INTEGER, PRIMARY KEY (ID, DialDefined));
CREATE TABLE TableName (ID INTEGER PRIMARY KEY, Content TEXT(255) COLLATE NOCASE, PrimaryKeyName TEXT(255) COLLATE NOCASE);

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

-- The special nodes the code addresses by id (StructureEnums): 0 NotAssigned and 1 Assigned (checked
-- with their node type labels by DatabaseRepository), AR_VariableRootNodes.LampTypes 2, TopNode 3-7,
-- HeadNodeIDs.Lamps 8, SpecialNodes 9-10, NodeType.Dummy 11, CategoryTypes.SearchCriteria 17. The
-- ones above 10 hang under Root, so they count as used nodes.
INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID, Label) VALUES
    (0, 12, 0, 'NotAssigned'), (1, 26, 0, 'Assigned'), (2, 23, 0, 'LampTypes'), (3, 23, 0, 'Pool'),
    (4, 23, 0, 'ManufacturerInfoPool'), (5, 23, 0, 'LumSearchApplicationPool'), (6, 23, 0, 'ProductRegionalization'),
    (7, 23, 0, 'TranslatableObject'), (8, 23, 0, 'Lamps'), (9, 23, 0, 'Root'), (10, 23, 0, 'Library'),
    (11, 23, 0, 'Dummy'), (17, 23, 0, 'SearchCriteria');
INSERT INTO NodeLink (ParentID, ChildID, SortNo) VALUES (9, 11, 0), (9, 17, 0);

-- NodeType, NodeSubType, TableName, LanguageDependentInfoType and InformationType hold one row per
-- value of StructureEnums.NodeTypes (with NodeType, TreeNodeType), NodeSubTypes, TableNames, LanguageDependentInfoTypes (with
-- LanguageDependentInformationTypes, LangDependInformationType) and InfoTypes (with InformationTypes,
-- InformationType), labelled with a member name: the one the SQL asks for where it asks for one.
INSERT INTO NodeType (ID, Label) VALUES
    (0, 'Article'), (1, 'Geometry'), (2, 'GeometryCombi'), (3, 'GeometryCombiOptional'), (4, 'GeometryOptional'),
    (5, 'File'), (6, 'Module'), (7, 'Country'), (8, 'Category'), (9, 'Mounting'), (10, 'Template'),
    (11, 'MountingOptionals'), (12, 'NotAssigned'), (13, 'Catalogue'), (14, 'DatabaseLabel'), (15, 'Diagram'),
    (16, 'Family'), (17, 'HierarchyItemNode'), (18, 'Language'), (19, 'LUMSEARCHAPPLICATION'), (20, 'Manufacturer'),
    (21, 'Group'), (22, 'OptionalSubdivision'), (23, 'Structure'), (24, 'ChannelType'), (25, 'SystemSettings'),
    (26, 'Assigned'), (28, 'Accessory'), (29, 'AccessoryCombination'), (30, 'Modification'), (33, 'Region'),
    (34, 'REGIONTEMPLATE'), (35, 'DefaultRegion');
INSERT INTO NodeSubType (ID, Label) VALUES
    (0, 'None'), (1, 'EquipmentGeometry'), (2, 'Lamp'), (3, 'PhotometricGeometry'), (4, 'LuminaireCaseGeometry'),
    (5, 'FilterGeometry'), (6, 'DatabaseLabel'), (7, 'UserDefined'), (8, 'NotAssigned'), (9, 'LUMSEARCHAPPLICATION'),
    (10, 'LampType'), (11, 'MountingPlace'), (12, 'DirectionalityClassification'), (13, 'Adjustability'),
    (14, 'DCIP'), (15, 'PhotometricMeasurementModule'), (16, 'LampPhotometricMeasurementModule'),
    (29, 'LUMSEARCHAPPLICATIONFILE'), (30, 'ManImageLogo'), (31, 'ManImagePictureLarge'),
    (32, 'ManImagePicture2'), (33, 'ManImagePicture3'), (34, 'ManImagePicture4'), (35, 'ManImagePicture5'),
    (36, 'PictureGroup'), (37, 'CalculationRelevantName'), (38, 'CalculationInformation'), (39, 'ArticleEAN'),
    (40, 'VariantOption'), (41, 'ArticleOption'), (42, 'CompatibleLamp'), (43, 'DocumentPath'), (44, 'EMAttachment'),
    (45, 'EMAttachmentParentPartNumber'), (46, 'FieldInformation'), (47, 'OEA'), (48, 'Accessory'),
    (49, 'SparePart'), (50, 'Certificate'), (51, 'MountingInformation'), (52, 'MaintenanceInformation'),
    (53, 'SensorInformation'), (54, 'ControlGearInformation'), (55, 'WarrantyInformation'), (56, 'OEAMainDescription'),
    (57, 'OEAPower'), (58, 'OEAOthers'), (59, 'LampEAN'), (60, 'LampDocumentPath'), (61, 'LampOption'),
    (62, 'LampFieldInformation'), (63, 'LampOEA'), (64, 'LampOEAMainDescription'), (65, 'LampOEAPower'),
    (66, 'LampOEAOthers');
INSERT INTO TableName (ID, Content, PrimaryKeyName) VALUES
    (0, 'Article', ''), (1, 'Node', ''), (2, 'Information', ''), (3, 'LanguageDependentInformation', ''),
    (4, 'Spectrum', ''), (5, 'LampMF', ''), (6, 'LightEmittingObjMF', ''), (7, 'PhotometryData', ''),
    (8, 'DA_TYPE', ''), (9, 'GeometryModification', ''), (10, 'AT_Common', ''), (11, 'GeometryHeightLightEmittingObject', ''),
    (12, 'LampData', ''), (13, 'Geometry', ''), (14, 'HierarchyNode', ''), (15, 'MountingInfo', ''),
    (26, 'FILE_NAME', '');
INSERT INTO LanguageDependentInfoType (ID, Label, DialDefined) VALUES
    (0, 'Name', 1), (1, 'Number', 1), (2, 'Description', 1), (3, 'ArticleAdvertisement', 1), (4, 'Adress', 1),
    (5, 'DBVersion', 1), (6, 'EMailAddress', 1), (7, 'LampColor', 1), (8, 'EMailAddress2', 1), (9, 'PhoneNumber', 1),
    (10, 'CategoryName', 1), (11, 'PhoneNumber2', 1), (22, 'MobileNumber', 1), (23, 'MobileNumber2', 1),
    (24, 'URL', 1), (25, 'ReleaseNote', 1), (37, 'ChannelDisplayName', 1), (38, 'DbLabelDisplayName', 1),
    (39, 'RegionName', 1), (41, 'MountingType', 1), (42, 'OtherPart', 1), (43, 'ISeries', 1), (44, 'LuminarySymbol', 1),
    (45, 'AdditionalInformationViewSymbol', 1), (46, 'Group', 1), (47, 'WebPage', 1);
INSERT INTO InformationType (ID, Label, DialDefined) VALUES
    (1, 'Comment', 1), (2, 'SortNumber', 1), (19, 'InternalName', 1), (4, 'INFO_NOOFBULBS', 1), (5, 'TotalLoad', 1),
    (6, 'CountryCode', 1), (7, 'Others', 1), (8, 'Path', 1), (9, 'LanguageID', 1), (10, 'ProductTypeID', 1),
    (11, 'NominalVoltage', 1), (12, 'IkRating', 1), (13, 'ApplianceClass', 1), (14, 'ExpirationDate', 1),
    (15, 'Price', 1), (16, 'Currency', 1), (17, 'InternalMark', 1), (18, 'ArbSorting', 1), (20, 'LightingSchemeName', 1),
    (21, 'LightingSchemeDescription', 1), (22, 'ReferenceNodeID', 1), (23, 'IncompIes', 1), (24, 'ApplyFilterSpectrum', 1),
    (25, 'GUID', 1), (26, 'OriginalLuminaireID', 1), (27, 'LuminaireEfficacy', 1), (28, 'AdditionalInfo1', 1),
    (29, 'AdditionalInfo2', 1), (30, 'AdditionalInfo3', 1), (31, 'Ean', 1), (32, 'INFO_OVERRIDE_BIM_GEOMETRY', 1),
    (33, 'AdditionalInfo4', 1), (34, 'Position', 1), (35, 'FluxCorrectionFactor', 1), (37, 'AccessoryType', 1),
    (38, 'INFO_EMERGENCY_BALLAST_LUMEN_FACTOR', 1), (39, 'INFO_POSTPOWERUSE', 1), (40, 'INFO_PREPOWERUSE', 1),
    (47, 'INFO_LAMPCANOVERRIDEPHOTOMETRY', 1), (48, 'INFO_POSITION', 1), (49, 'INFO_REFERENCE_LAMP_ID', 1),
    (50, 'INFO_PARTNAME', 1), (52, 'INFO_ROTATION_ORDER', 1), (53, 'INFO_LAMPCHANGECOUNT', 1), (54, 'INFO_LDC_ROTATION', 1),
    (55, 'INFO_SOCKET', 1), (56, 'INFO_POWERRANGE', 1), (57, 'INFO_BUG_LEO_ID', 1), (59, 'PowerSupplyValuesList', 1),
    (60, 'PowerSupplyCurrentList', 1), (61, 'DesignCategoryDialuxID', 1), (62, 'GroupNumber', 1),
    (63, 'Name', 1), (64, 'ReferenceListSortNumber', 1), (65, 'StockNoteStatus', 1), (66, 'StockNoteDate', 1),
    (67, 'PhotometricCode', 1), (69, 'INFO_OVERRIDE_MODEL_GEOMETRY', 1), (101, 'StructuralDescription', 1),
    (102, 'AttributesSearchinformation', 1), (103, 'Ldt1_1', 1), (104, 'Ldt2_1', 1), (105, 'Ldt2_2', 1),
    (106, 'Ldt2_3', 1), (107, 'Ldt2_4', 1), (108, 'Ldt2_5', 1), (109, 'Ldt2_6', 1), (110, 'Ldt2_7', 1),
    (111, 'Ldt3_1', 1), (112, 'Ldt3_2', 1), (113, 'Ldt3_3', 1), (114, 'Ldt3_4', 1), (115, 'Ldt3_5', 1),
    (116, 'Ldt4_1', 1), (117, 'Ldt4_2', 1), (118, 'Ldt4_3', 1), (119, 'Ldt4_4', 1), (120, 'Ldt4_5', 1),
    (121, 'Ldt4_6', 1), (122, 'Ldt4_7', 1);

-- The predefined mounting types (DialDefined 1) MountingRepository reads: one MountingTypeMapping row
-- per type, its LanguageDependentInfoID naming LanguageDependentInfo rows of type 41 (MountingType)
-- in languages 0, 2057 and 1031. DialuxID is the host program's mounting mode, a power of two as
-- 002 and 008 read it (16 suspended, 4 and 64 wall); 8 and 32 are chosen for recessed and surface.
INSERT INTO MountingTypeMapping (ID, DialuxID, LanguageDependentInfoID, DialDefined) VALUES
    (1, 8, 1, 1), (2, 32, 2, 1), (3, 16, 3, 1), (4, 64, 4, 1);
INSERT INTO LanguageDependentInfo (ID, LanguageID, DialDefined, LanguageDependentInfoTypeID, Content) VALUES
    (1, 0, 1, 41, 'Recessed'), (1, 2057, 1, 41, 'Recessed'), (1, 1031, 1, 41, 'Einbau'),
    (2, 0, 1, 41, 'Surface'), (2, 2057, 1, 41, 'Surface'), (2, 1031, 1, 41, 'Anbau'),
    (3, 0, 1, 41, 'Suspended'), (3, 2057, 1, 41, 'Suspended'), (3, 1031, 1, 41, 'Abgehängt'),
    (4, 0, 1, 41, 'Wall'), (4, 2057, 1, 41, 'Wall'), (4, 1031, 1, 41, 'Wand');
