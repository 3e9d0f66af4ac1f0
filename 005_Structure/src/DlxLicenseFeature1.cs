using System;

namespace Structure
{
    /// <summary>
    /// Each member is one bit of a 64-bit mask, so features combine with bitwise OR. Values are
    /// stored as numbers, so existing bits must never be renumbered or reused.
    /// </summary>
    [Flags]
    public enum LicenseFeatures1 : ulong
    {
        /// <summary>
        /// Standard license.
        /// </summary>
        Standard = 0x0000000000000000,

        /// <summary>
        /// Create pdf directly from database instead of via htm.
        /// </summary>
        CreatePdfFromDB = 0x0000000000000001,

        /// <summary>
        /// Inlcudes more room-based-operation modes. 
        /// </summary>
        AdvancedStati = 0x0000000000000002,

        /// <summary>
        /// The UserDefinedMountingTypes.
        /// </summary>
        UserDefinedMountingTypes = 0x0000000000000004,

        /// <summary>
        /// AdvancedGroups5.
        /// </summary>
        AdvancedGroups5 = 0x0000000000000008,

        /// <summary>
        /// Advanced group settings for 10 groups.
        /// </summary>
        AdvancedGroups10 = 0x0000000000000010,

        /// <summary>
        /// Be able to summarize multiple articles.
        /// </summary>
        Hierarchy = 0x0000000000000020,

        /// <summary>
        /// Be able to work with 3d models.
        /// </summary>
        EnableModels = 0x0000000000000040,

        /// <summary>
        /// AdditionalTexts
        /// </summary>
        AdditionalTexts = 0x0000000000000080,

        /// <summary>
        /// AdditionalFiles
        /// </summary>
        AdditionalFiles = 0x0000000000000100,

        /// <summary>
        /// Remark: Make a special luminaire with slightly dented light output. So that reinitialize setting does not work.
        /// </summary>
        MaintenanceSpecialLuminaire = 0x0000000000000200,

        /// <summary>
        /// Just enter a PCC value in input mask for compact luminaire. Tht other values will be calculated automatically.
        /// </summary>
        CompactLuminaireInput = 0x0000000000000400,

        /// <summary>
        /// Faster 1-2-3 luminaire construction in input stepper.
        /// </summary>
        GraphicSpektraEditor = 0x0000000000000800,

        /// <summary>
        /// The export lumdats licensed.
        /// </summary>
        LDTExport = 0x0000000000001000,

        /// <summary>
        /// Define group pictures.
        /// </summary>
        GroupPictures = 0x0000000000002000,

        /// <summary>
        /// Be able to define custum lamp types by user.
        /// </summary>
        LDTEditor = 0x0000000000004000,

        /// <summary>
        /// Advanced TimeBasedStati.
        /// </summary>
        TimeBasedStati = 0x0000000000008000,

        /// <summary>
        /// DataImport DataExport of DIALux databases (*.DBI).
        /// </summary>
        DataImportExport = 0x0000000000010000,

        /// <summary>
        /// Support of accessory management for comined objects.
        /// </summary>
        AccessoryManagement = 0x0000000000020000,

        /// <summary>
        /// The MultiUser.
        /// </summary>
        MultiUser = 0x0000000000040000,

        /// <summary>
        /// The DisableDesignCriteria.
        /// </summary>
        DisableDesignCriteria = 0x0000000000080000,

        /// <summary>
        /// The EnableExportCheckSettings.
        /// </summary>
        EnableExportCheckSettings = 0x0000000000100000,

        /// <summary>
        /// The ExportGAEB.
        /// </summary>
        ExportGAEB = 0x0000000000200000,

        /// <summary>
        /// The ExportB2063.
        /// </summary>
        ExportB2063 = 0x0000000000400000,

        /// <summary>
        /// The export licensed.
        /// </summary>
        ULDExport = 0x0000000000800000,

        /// <summary>
        /// UserdeInfo_Group 
        /// </summary>
        AdditionalLinks = 0x0000000001000000,
        /// <summary>
        /// Lamp-level texts, files and links use bits 25 to 27.
        /// </summary>
        AdditionalTextsLamp = 0x0000000002000000,
        AdditionalFilesLamp = 0x0000000004000000,
        AdditionalLinksLamp = 0x0000000008000000,

        /// <summary>
        /// Group-level settings use bits 28 to 31.
        /// </summary>
        GroupDescriptionText = 0x0000000010000000,
        AdditionalTextsGroup = 0x0000000020000000,
        AdditionalFilesGroup = 0x0000000040000000,
        AdditionalLinksGroup = 0x0000000080000000,

        /// <summary>
        /// The custom manufacturer fields.
        /// </summary>
        ManufacturerInformation = 0x0000000100000000,

        /// <summary>
        /// Bit 33. Bits 33 to 37 follow one after another.
        /// </summary>
        LampGroups = 0x0000000200000000,

        AccessoryOrderMatters = 0x0000000400000000,

        AdditionalInfoTemplatesLamp = 0x0000000800000000,

        MarkLampAsPowerSupply = 0x0000001000000000,
        UserDefinedSockets = 0x0000002000000000,

        /// <summary>
        /// This feature flag is used to disable the export of the article name for luminaires and accessories.
        /// </summary>
        ArticleNameExport = 0x0000004000000000,


        /// <summary>
        /// Allows to set the flux value of a luminaire to zero without falling back to airfactor or LORww.
        /// </summary>
        EnableEmptyPhotometries = 0x0000008000000000,

        /// <summary>
        /// Bits 40 to 46 are used by the accessory, template and group features that follow.
        /// </summary>
        AdditionalInfoTemplatesLuminaire = 0x0000010000000000,
        AdditionalInfoTemplatesAccessory = 0x0000020000000000,
        AdditionalTextsAccessory = 0x0000040000000000,
        AdditionalFilesAccessory = 0x0000080000000000,
        AdvancedGroups20 = 0x0000100000000000,
        AdditionalInfoTemplatesGroups = 0x0000200000000000,
        AdditionalInfoTemplatesLampGroups = 0x0000400000000000,

        /// <summary>
        /// Accessory settings for combined luminairesets are divided from accessories inside the luminaire.
        /// </summary>
        AdditionalTextsAccessoryCombi = 0x0000800000000000,

        /// <summary>
        /// Accessory files settings for combined luminairesets are divided from accessory files inside the luminaire.
        /// </summary>
        AdditionalFilesAccessoryCombi = 0x0001000000000000,

        /// <summary>
        /// Included calculation of a accessory flux reduction factor to calculate level of illuminance and uniformities. 
        /// </summary>
        AccessoryFluxReductionFactor = 0x0002000000000000,

        /// <summary>
        /// Bit 50.
        /// </summary>
        DisableGroupRequirements = 0x0004000000000000,

        /// <summary>
        /// Allows to relate accessories to a certain lamp in the EditorFactories (GAA/GAR).
        /// </summary>
        LampAccessoryManagement = 0x0008000000000000,
        /// <summary>
        /// Bit 52.
        /// </summary>
        ExcelExport = 0x0010000000000000,

        /// <summary>
        /// Bit 53.
        /// </summary>
        EnableRegionalizedProducts = 0x0020000000000000,

        /// <summary>
        /// Allows to select multiple database ULDs in the load ULD dialog. The databases will be imported at once.
        /// </summary>
        SupportMultipleDatabases = 0x0040000000000000,

        /// <summary>
        /// Used to adjust the equipment name data in the database fully automatically.
        /// </summary>
        EquipmentPosition = 0x0080000000000000,

        /// <summary>
        /// Switches between the restricted Relux export (without the new header and new line feeds) and the Standard Relux export.
        /// </summary>
        StandardReluxExport = 0x0100000000000000,

        /// <summary>
        /// Allows controlling the the setting to consider altitudes in Relux and File > Export > PDF by this feature flag directly.
        /// </summary>
        OptionalArticleNumber = 0x0200000000000000,

        /// <summary>
        /// Toggles the use of the 'Attribute templates' and 'LumSearch dynamic attributes'
        /// </summary>
        DynamicAttributeRules = 0x0400000000000000,

        /// <summary>
        /// Toggles the export of all lamp information to the *.Dxl file format.
        /// </summary>
        DxLampExport = 0x0800000000000000,

        /// <summary>
        /// Forces the use of the 2D LEO shape of a luminaire as the 2D geometry representation 
        /// in the resulting PDF file - even if it is available in the M3D.
        /// </summary>
        UseLeoShapeAsCaseShapeInPhotometryExportOption = 0x1000000000000000,



    }

    /// <summary>
    /// This is a separate 64-bit mask, so its bits do not overlap those of LicenseFeatures1.
    /// </summary>
    [Flags]
    public enum LicenseFeatures2 : ulong
    {
        /// <summary>
        /// Bit 0 is the only bit defined here.
        /// </summary>
        GroupNamesEdit = 0x0000000000000001 //Lamp-Group Names.
    }

    /// <summary>
    /// This is a separate 64-bit mask for mode features.
    /// </summary>
    [Flags]
    public enum LicenseFeatures3 : ulong
    {
        //Demonstration - Be able to save individual geometries.
        Demo = 0x0000000000000001,

        //Lamp-Management.
        LampMode = 0x0000000000000002,

        //Protect the luminaires input attributes by user interface restrictions.
        LumSearchMode = 0x0000000000000004,

        /// Whether Ftp upload is possible or not.
        FTPUpload = 0x0000000000000005
    }

    /// <summary>
    /// The member names do not follow bit order. The bits run from 0x1 to 0x40000000 (bits 0 to 30)
    /// with no gaps.
    /// </summary>
    [Flags]
    public enum LicenseFeatures4 : ulong
    {
        /// <summary>
        /// Not sorted license features!!!
        /// </summary>
        L1028 = 0x0000000000000001,
        /// <summary>
        /// Bits 1 and 2.
        /// </summary>
        L1029 = 0x0000000000000002,
        L1030 = 0x0000000000000004,

        /// <summary>
        /// Bits 3 to 9 follow one after another.
        /// </summary>
        L1031 = 0x0000000000000008,
        L1032 = 0x0000000000000010,
        L1033 = 0x0000000000000020,
        L1034 = 0x0000000000000040,
        L1035 = 0x0000000000000080,
        L1036 = 0x0000000000000100,
        L1038 = 0x0000000000000200,

        /// <summary>
        /// Extra light input mask.
        /// </summary>
        L1040 = 0x0000000000000400,

        /// <summary>
        /// Changed Interpolating Functions.
        /// </summary>
        L1041 = 0x0000000000000800,

        /// <summary>
        /// Save PDP settings.
        /// </summary>
        L1043 = 0x0000000000001000,

        /// <summary>
        /// Ability to Enter Lmp Override Into Database.
        /// </summary>
        L1044 = 0x0000000000002000,

        /// <summary>
        /// Bit 14.
        /// </summary>
        L1045 = 0x0000000000004000,

        /// <summary>
        /// LuxMate - Create Structured XML Files.
        /// </summary>
        L1048 = 0x0000000000008000,

        /// <summary>
        /// Allow Usage of Empty Photomerty-Data-Files (Luminaire Style Color / Glare).
        /// </summary>
        L1049 = 0x0000000000010000,

        /// <summary>
        /// Rename Field in Editing Groups ( Symbol / Article Number).
        /// </summary>
        L1050 = 0x0000000000020000,

        /// <summary>
        /// Customized Database Export.
        /// </summary>
        L1051 = 0x0000000000040000,

        /// <summary>
        /// No Price Field in Input Mask.
        /// </summary>
        L1053 = 0x0000000000080000,

        /// <summary>
        /// Replace Canvas and Ceiling by Boundaries.
        /// </summary>
        L1055 = 0x0000000000100000,

        /// <summary>
        /// Multiple Lamp Planning Reconstructed.
        /// </summary>
        L1060 = 0x0000000000200000,

        /// <summary>
        /// International LEO Shapes.
        /// </summary>
        L1061 = 0x0000000000400000,

        /// <summary>
        /// Include Logo to Menu.
        /// </summary>
        L1062 = 0x0000000000800000,

        /// <summary>
        /// No Setting for Description in Lamp-Management.
        /// </summary>
        L1063 = 0x0000000001000000,

        /// <summary>
        /// UWS Calculations with PPD.
        /// </summary>
        L2052 = 0x0000000002000000,

        /// <summary>
        /// Register Address into ULD (default for manufacturers data).
        /// </summary>
        L2057 = 0x0000000004000000,

        /// <summary>
        /// AdvStandardSettings for Lum Management.
        /// </summary>
        L2067 = 0x0000000008000000,
        /// <summary>
        /// Bit 28. L1054 and L1042 take bits 29 and 30 after it.
        /// </summary>
        L2070 = 0x0000000010000000,

        /// <summary>
        /// Show Manufacturers Data (Points at Luminaire Manager).
        /// </summary>
        L1054 = 0x0000000020000000,
        /// <summary>
        /// Bit 30 is the highest bit used in this mask.
        /// </summary>
        L1042 = 0x0000000040000000,
    }
}
