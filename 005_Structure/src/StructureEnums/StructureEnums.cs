namespace StructureEnums
{
    // Ids the catalogue stores or looks up in its tables. The numbers the code or its SQL shows
    // are kept; names the code uses for one thing share one value. NodeTypes, NodeSubTypes,
    // LanguageDependentInfoTypes, InfoTypes and TableNames fill the lookup tables of the same
    // names (StructureRepository.ImportEnums), so the labels the SQL asks for ("Geometry", "Lamp",
    // "Name", "LampColor", "Comment", "LampData", "Assigned", "NotAssigned") are members.

    /// <summary>
    /// Target of <c>using static StructureEnums.StructureEnums</c>.
    /// </summary>
    public static class StructureEnums
    {
    }

    public enum NodeTypes
    {
        Product = 0,
        Article = 0,
        Lamp = 1,
        LampAndLDCDefinition = 1,
        Geometry = 1,
        GeometryCombi = 2,
        Geometric_Combination = 2,
        GeometryCombiOptional = 3,
        OptionalGeometryCombi = 3,
        GeometryOptional = 4,
        OptionalGeometry = 4,
        File = 5,
        FILE = 5,
        Module = 6,
        Modules = 6,
        Country = 7,
        COUNTRY = 7,
        CountryType = 7,
        Category = 8,
        DesignCategory = 8,
        DirectionalityClassification = 8,
        Mounting = 9,
        Template = 10,
        MountingOptionals = 11,
        NotAssigned = 12,
        Catalogue = 13,
        DatabaseLabel = 14,
        DatabaseLabelType = 14,
        Diagram = 15,
        Family = 16,
        HierarchyItemNode = 17,
        Language = 18,
        LUMSEARCHAPPLICATION = 19,
        Manufacturer = 20,
        MANUFACTURERINFO = 20,
        Group = 21,
        OptionalSubdivision = 22,
        Structure = 23,
        ChannelType = 24,
        SystemSettings = 25,
        Assigned = 26,
        Accessory = 28,
        Region = 33,
        REGION = 33,
        REGIONTEMPLATE = 34,
        DefaultRegion = 35
    }

    /// <summary>
    /// Node types of the accessory branch (ModificationCombi.cs and Modification.cs write 29
    /// and 30). Dummy is the id of the node the new combinations hang under.
    /// </summary>
    public enum NodeType
    {
        Dummy = 11,
        Accessory = 28,
        AccessoryCombination = 29,
        Modification = 30
    }

    public enum TreeNodeType
    {
        Region = 33
    }

    public enum NodeSubTypes
    {
        None = 0,
        EquipmentGeometry = 1,
        Lamp = 2,
        LampGeometry = 2,
        Geometry = 2,
        PhotometricGeometry = 3,
        LampPhotFile = 3,
        LuminaireCaseGeometry = 4,
        FilterGeometry = 5,
        DatabaseLabel = 6,
        UserDefined = 7,
        NotAssigned = 8,
        LUMSEARCHAPPLICATION = 9,
        LampType = 10,
        MountingPlace = 11,
        DirectionalityClassification = 12,
        Adjustability = 13,
        DCIP = 14,
        PhotometricMeasurementModule = 15,
        LampPhotometricMeasurementModule = 16,
        LuminaireDataComment = 3,
        LUMSEARCHAPPLICATIONFILE = 29,
        ManImageLogo = 30,
        ManImagePictureLarge = 31,
        ManImagePicture2 = 32,
        ManImagePicture3 = 33,
        ManImagePicture4 = 34,
        ManImagePicture5 = 35,
        PictureGroup = 36,
        CalculationRelevantName = 37,
        CalculationInformation = 38,
        ArticleEAN = 39,
        VariantOption = 40,
        ArticleOption = 41,
        CompatibleLamp = 42,
        DocumentPath = 43,
        EMAttachment = 44,
        EMAttachmentParentPartNumber = 45,
        FieldInformation = 46,
        OEA = 47,
        Accessory = 48,
        SparePart = 49,
        Certificate = 50,
        MountingInformation = 51,
        MaintenanceInformation = 52,
        SensorInformation = 53,
        ControlGearInformation = 54,
        WarrantyInformation = 55,
        OEAMainDescription = 56,
        OEAPower = 57,
        OEAOthers = 58,
        LampEAN = 59,
        LampDocumentPath = 60,
        LampOption = 61,
        LampFieldInformation = 62,
        LampOEA = 63,
        LampOEAMainDescription = 64,
        LampOEAPower = 65,
        LampOEAOthers = 66
    }

    /// <summary>
    /// Sub type of the plain geometry whose files carry the model.
    /// </summary>
    public enum NodeSubType
    {
        PreviewImage = 0
    }

    public enum GeometryType
    {
        EQUIPMENT = 1,
        MODULE = 6
    }

    public enum GeometrySubType
    {
        SHAPE = 0,
        EQUIPMENT = 1,
        LAMP = 2,
        LIGHTEMITTINGOBJECT = 3,
        FILTER = 5
    }

    public enum GeometrySubTypes
    {
        Luminaire = 1,
        Lamp = 2,
        LightEmittingObject = 3,
        LuminaireCase = 4
    }

    /// <summary>
    /// Sub types of file nodes.
    /// </summary>
    public enum FileSubTypes
    {
        LDT = 3,
        Image = 5,
        BMP = 67,
        Image2 = 68,
        M3D = 69,
        M4D = 70
    }

    public enum FileSubType
    {
        LUMsearchPDF = 28,
        AdditionalProdImage = 71,
        SketchImage = 72,
        /// <summary>Compared with File.FileCategory, not with the sub type (Structure.FileCategories
        /// holds 1 and 2, FileCategory.Mesh 3).</summary>
        IESFile = 4
    }

    public enum FileSubTypeValues
    {
        Image = 5
    }

    public enum FileTypes
    {
        Photometrics = 3,
        /// <summary>Type of the language dependent name of a LUMsearch application.</summary>
        LUMSEARCHAPPLICATION = 40,
        /// <summary>Information type of the default-article indicator.</summary>
        INDICATORDEFAULTARTICLE = 58
    }

    public enum DocumentTypes
    {
        Picture = 5
    }

    public enum FileCategory
    {
        OtherFiles = 0,
        Picture = 1,
        Mesh = 3
    }

    public enum TableNames
    {
        Article = 0,
        NODE = 1,
        NodeTable = 1,
        NotAssigned = 1,
        AT_ArticleTemplates = 1,
        GeometryCombi = 1,
        Productstructure = 1,
        Node = 1,
        INFORMATION = 2,
        Information = 2,
        InformationTable = 2,
        LanguageDependentInformation = 3,
        LANGUAGE_DEPENDENT_INFO = 3,
        LDI = 3,
        LanguageDependentInformationTable = 3,
        LanguageDependentInfoLink = 3,
        LanguageDependentInfo = 3,
        Spectrum = 4,
        LampMF = 5,
        LampMunkFeldt = 5,
        LightEmittingObjMF = 6,
        PhotometryData = 7,
        /// <summary>Used as the node type of lamp-type nodes (NodeTypes.Category).</summary>
        DA_TYPE = 8,
        GeometryModification = 9,
        /// <summary>Used as the node sub type of lamp-type nodes (NodeSubTypes.LampType).</summary>
        AT_Common = 10,
        GeometryHeightLightEmittingObject = 11,
        LampData = 12,
        Geometry = 13,
        HierarchyNode = 14,
        MountingInfo = 15,
        FILE_NAME = 26,
        File = 26,
        DA_FileNames = 26
    }

    /// <summary>
    /// Language dependent information types. 0 (name), 1 (number), 2 (description) and 7 (lamp
    /// colour) are read as literals elsewhere; 10 is the design category text.
    /// </summary>
    public enum LanguageDependentInfoTypes
    {
        Name = 0,
        LDI_NAME = 0,
        Number = 1,
        LDI_NUMBER = 1,
        Description = 2,
        LDI_DESCRIPTION = 2,
        ArticleAdvertisement = 3,
        Adress = 4,
        DBVersion = 5,
        EMailAddress = 6,
        LDI_LAMPCOLOR = 7,
        LampColor = 7,
        EMailAddress2 = 8,
        PhoneNumber = 9,
        CategoryName = 10,
        PhoneNumber2 = 11,
        MobileNumber = 22,
        MobileNumber2 = 23,
        URL = 24,
        ReleaseNote = 25,
        ChannelDisplayName = 37,
        DbLabelDisplayName = 38,
        RegionName = 39,
        MountingType = 41,
        OtherPart = 42,
        ISeries = 43,
        LuminarySymbol = 44,
        AdditionalInformationViewSymbol = 45
    }

    public enum LanguageDependentInformationTypes
    {
        DesignCategoryName = 10,
        Group = 46
    }

    public enum LangDependInformationType
    {
        WebPage = 47
    }

    /// <summary>
    /// Information types (DialDefined 1). 4 number of lamps, 5 load, 8 deleted marker, 25 update
    /// GUID, 31 EAN, 32 old and 69 new model-geometry override, 37 accessory type, 59 power supply
    /// and 60 electric current are read as literals elsewhere.
    /// </summary>
    public enum InfoTypes
    {
        Comment = 1,
        SortNumber = 2,
        InternalName = 19,
        INFO_NOOFBULBS = 4,
        TotalLoad = 5,
        INFO_TOTALLOAD = 5,
        CountryCode = 6,
        Others = 7,
        Path = 8,
        LanguageID = 9,
        ProductTypeID = 10,
        NominalVoltage = 11,
        IkRating = 12,
        ApplianceClass = 13,
        ExpirationDate = 14,
        Price = 15,
        Currency = 16,
        InternalMark = 17,
        ArbSorting = 18,
        LightingSchemeName = 20,
        LightingSchemeDescription = 21,
        ReferenceNodeID = 22,
        IncompIes = 23,
        ApplyFilterSpectrum = 24,
        GUID = 25,
        UpdateGUID = 25,
        INFO_UPDATEGUID = 25,
        LuminaireEfficacy = 27,
        AdditionalInfo1 = 28,
        AdditionalInfo2 = 29,
        AdditionalInfo3 = 30,
        Ean = 31,
        INFO_EANGTIN = 31,
        INFO_OVERRIDE_BIM_GEOMETRY = 32,
        AdditionalInfo4 = 33,
        Position = 34,
        FluxCorrectionFactor = 35,
        INFO_FLUXCORRECTIONFACTOR = 35,
        AccessoryType = 37,
        INFO_EMERGENCY_BALLAST_LUMEN_FACTOR = 38,
        INFO_POSTPOWERUSE = 39,
        INFO_PREPOWERUSE = 40,
        INFO_LAMPCANOVERRIDEPHOTOMETRY = 47,
        INFO_POSITION = 48,
        INFO_REFERENCE_LAMP_ID = 49,
        INFO_PARTNAME = 50,
        INFO_ROTATION_ORDER = 52,
        INFO_LAMPCHANGECOUNT = 53,
        INFO_LDC_ROTATION = 54,
        INFO_SOCKET = 55,
        INFO_POWERRANGE = 56,
        INFO_BUG_LEO_ID = 57,
        PowerSupplyValuesList = 59,
        PowerSupplyCurrentList = 60,
        INFO_OVERRIDE_MODEL_GEOMETRY = 69
    }

    public enum InformationTypes
    {
        MarkedDeleted = 8,
        GUID = 25,
        OriginalLuminaireID = 26,
        SolidWorksPartName = 50,
        DesignCategoryDialuxID = 61,
        GroupNumber = 62,
        /// <summary>Name of a group entry (DialDefined PreCertified).</summary>
        Name = 63,
        /// <summary>Sort number of a group entry (DialDefined PreCertified).</summary>
        ReferenceListSortNumber = 64
    }

    public enum InformationType
    {
        StockNoteStatus = 65,
        StockNoteDate = 66,
        PhotometricCode = 67,
        StructuralDescription = 101,
        AttributesSearchinformation = 102,
        Ldt1_1 = 103,
        Ldt2_1 = 104,
        Ldt2_2 = 105,
        Ldt2_3 = 106,
        Ldt2_4 = 107,
        Ldt2_5 = 108,
        Ldt2_6 = 109,
        Ldt2_7 = 110,
        Ldt3_1 = 111,
        Ldt3_2 = 112,
        Ldt3_3 = 113,
        Ldt3_4 = 114,
        Ldt3_5 = 115,
        Ldt4_1 = 116,
        Ldt4_2 = 117,
        Ldt4_3 = 118,
        Ldt4_4 = 119,
        Ldt4_5 = 120,
        Ldt4_6 = 121,
        Ldt4_7 = 122
    }

    /// <summary>
    /// Values of the DialDefined column: 1 marks what the program defines.
    /// </summary>
    public enum DialDefined
    {
        DIALDEFINED = 1
    }

    public enum DialDefinedInformationTypes
    {
        DialDefined = 1
    }

    public enum SystemDefined
    {
        Yes = 1
    }

    public enum DialDefinedValues
    {
        PreCertified = 2
    }

    /// <summary>
    /// Content of the deleted-marker information (InfoTypes.Path, InformationTypes.MarkedDeleted).
    /// </summary>
    public enum NodeMarkings
    {
        MarkedDeletedValue = 0
    }

    public enum NodeStockNoteStatusType
    {
        Deleted = 1
    }

    /// <summary>
    /// Bits of _ArticleStatus.ArticleStatusID; bit 16 marks a deleted article.
    /// </summary>
    [System.Flags]
    public enum ArticleStatus
    {
        OBSOLETE = 16,
        Archived = 32
    }

    /// <summary>
    /// Status bits of a product node, compared with the int from GetArticleStatus.
    /// </summary>
    public static class ProductStatusEnum
    {
        public const int Live = 1;
    }

    /// <summary>
    /// Ids of fixed nodes of every catalogue database.
    /// </summary>
    public static class TopNode
    {
        public const int Assigned = 1;
        public const int Pool = 3;
        public const int ManufacturerInfoPool = 4;
        public const int LumSearchApplicationPool = 5;
        public const int ProductRegionalization = 6;
        public const int TranslatableObject = 7;
    }

    public enum AR_VariableRootNodes
    {
        LampTypes = 2
    }

    public enum HeadNodeIDs
    {
        Lamps = 8
    }

    public enum SpecialNodes
    {
        Root = 9,
        Library = 10
    }

    public enum DC_ArticleTemplateNodes
    {
        Rotatable = 14,
        Tiltable = 15,
        FlexibilityForLightColor = 16
    }

    public enum CategoryTypes
    {
        SearchCriteria = 17
    }

    public static class DBConstants
    {
        public const int NoID = -1;
    }

    public enum NodeDetailLevels
    {
        ExclusivelyAllocated = 0
    }

    public enum DatabaseTypes
    {
        AccessFile = 0,
        MicrosoftAccess = 0,
        AccessServer = 1,
        MicrosoftSQLServer = 2,
        PostgreSQL = 3,
        PostGreSQL = 3,
        /// <summary>Node sub type of the database label node (NodeSubTypes.DatabaseLabel).</summary>
        Database1 = 6
    }

    /// <summary>
    /// Incremental database version of this program (TemplateDbConstants.IncrementalDatabaseVersion).
    /// </summary>
    public enum DbVersion
    {
        latest = 21
    }

    public enum LoggingEvent
    {
        Info = 0,
        Warning = 1,
        MissingArticleUpdateGuidUnset = 2,
        MissingArticleUpdateGuidSet = 3,
        MissingArticleUpdateGuidCouldNotBeSet = 4,
        FixMissingArticleUpdateGuidFailed = 4,
        FixMissingArticleUpdateGuidSucceeded = 3,
        AllUpdateGuidsAvailable = 2
    }

    public enum AccessoryType
    {
        Reflector = 0,
        Mechanical = 1,
        LampExtension = 2
    }

    public enum ApplianceClass
    {
        N = 0,
        L = 1,
        II = 2,
        III = 3
    }

    public enum SortMode
    {
        ByValue = 0,
        Alphabetical = 1
    }

    public enum OverrideModelGeometryEnum
    {
        None = 0,
        NoOverride = 0,
        OnlyShape2DAndSize = 1,
        FileValues = 2,
        OverrideModelGeometryAttachment = 3,
        OverrideModelGeometrySleeve = 4
    }

    public enum PhotometryMeasurementType
    {
        Absolute = 0,
        RelativelyMeasured = 1,
        CalculatedByDerating = 2
    }

    /// <summary>
    /// Geometry.Shape2DID values; the same numbers as the ULD LEO shapes.
    /// </summary>
    public enum Shapes2DIds
    {
        SURECT = 1,
        SUREROUND = 2
    }

    public enum ImageFileFormat
    {
        BMP = 0
    }

    public enum SpectrumType
    {
        DIALux = 0
    }

    public enum SpectrumContentTypes
    {
        CSV = 0
    }

    public enum LUMsearchManufFeatureAddtionalPDFTypes
    {
        CataloguePage = 0,
        Datasheet = 1,
        MountingInstruction = 2,
        MaintenanceInstruction = 3,
        SecurityAnnotation = 4
    }

    public enum Color
    {
    }
}
