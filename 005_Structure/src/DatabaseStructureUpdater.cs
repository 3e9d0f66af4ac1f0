/*
 * Brings an existing database file up to the structure and data this build expects. UpdateDatabase
 * opens a DBA on the file and writes an embedded template database to a temp file. It then runs,
 * in order, a structure comparison against the template, an enum import, the minimum-version stamp
 * and a fixed chain of issue fixers, and finally deletes the temp file. The template path is kept
 * in a field because several fixers are built with it. Problems collect in one error list that
 * callers read through GetErrors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Dial.Data;
using Structure.FixTools;
using StructureEnums;

namespace Structure
{
    public class DatabaseStructureUpdater
    {
        /// <summary>
        /// Never cleared here, so errors pile up across calls; the same list instance is handed to
        /// several fixers.
        /// </summary>
        private readonly List<ErrorItem> _errors = new List<ErrorItem>();
        /// <summary>
        /// Set on each UpdateDatabase call before any fixer that takes the template path is
        /// constructed.
        /// </summary>
        private string _pathToTemplateDatabase;

        /// <summary>
        /// Returns a new list holding the same items, so adding to or removing from it leaves the
        /// collected errors unchanged.
        /// </summary>
        public List<ErrorItem> GetErrors()
        {
            return new List<ErrorItem>(_errors);
        }

        /// <summary>
        /// Only the file path of dba is used; the update opens its own DBA instance on that file.
        /// </summary>
        public bool UpdateDatabaseIfRequired(DBA dba, bool transaction)
        {
            return UpdateDatabase(dba.PathToDatabaseFile);
        }

        public bool UpdateDatabase(string pathToDatabaseToUpdate)
        {
            // Starts true and is ANDed with each step's result, so one failing step makes the
            // result false while the later steps still run.
            bool wasUpdateSuccessful = true;

            var dbAccess = new DBA(pathToDatabaseToUpdate);

            try
            {
                dbAccess.OpenDBConnection();

                // GetTempFileName creates an empty temp file, which the next call overwrites with
                // the embedded template bytes.
                _pathToTemplateDatabase = Path.GetTempFileName();

                DeserializeTemplateDatabaseToFile(_pathToTemplateDatabase);

                wasUpdateSuccessful &= UpdateDatabaseStructure(dbAccess, _pathToTemplateDatabase);

                wasUpdateSuccessful &= UpdateEnums(dbAccess);
                dbAccess.OpenDBConnection();
                wasUpdateSuccessful &= SetRequiredDmsVersion(dbAccess);

                // Fixers work on the file path rather than on this connection, and their failures
                // appear only in the error list, never in the returned result.
                FixDataIssuesIfRequired(pathToDatabaseToUpdate);

                DeleteTemplateDatabase(_pathToTemplateDatabase);
            }
            catch (Exception e)
            {
                _errors.Add(new ErrorItem(e, "UpdateDatabase() failed to update productive database."));

                dbAccess.CloseDBConnection();

                return false;
            }

            dbAccess.CloseDBConnection();

            return wasUpdateSuccessful;
        }

        /// <summary>
        /// Skips the template comparison when the product database already stores at least the
        /// compiled latest version; a missing or unparsable stored version counts as 0.
        /// </summary>
        private bool UpdateDatabaseStructure(DBA productDatabaseAccess, string pathToTemplateDatabase)
        {
            var incrementalDatabaseVersion = GetIncrementalDatabaseVersion(productDatabaseAccess, false);

            if (incrementalDatabaseVersion >= (int)StructureEnums.DbVersion.latest)
                return true;

            var tempDbAccess1 = new DBA(pathToTemplateDatabase);

            // DbaConnectionScope manages the template DBA for the whole comparison.
            using (var dbScope = new DbaConnectionScope(tempDbAccess1))
            {
                var wasUpdateSuccessful = false;
                try
                {
                    wasUpdateSuccessful = UpdateDatabaseStructure(productDatabaseAccess, dbScope.Dba);
                }
                catch (Exception e)
                {
                    _errors.Add(new ErrorItem(e, "UpdateDatabaseStructure() caught an unhandled exception from UpdateDatabaseIfRequired()"));
                }

                // If the inner call throws, the flag is still false, so two error entries are
                // recorded: the exception and this generic failure.
                if (!wasUpdateSuccessful)
                {
                    _errors.Add(new ErrorItem(null, "UpdateDatabaseStructure() failed to update database structure."));
                }

                return wasUpdateSuccessful;

            }
        }

        /// <summary>
        /// The template's own stored version must equal the compiled latest value; a mismatch
        /// throws, and the caller records that as an error.
        /// </summary>
        private bool UpdateDatabaseStructure(DBA productiveDba, DBA templateDba)
        {
            var currentVersion = GetIncrementalDatabaseVersion(templateDba, false);

            var productVersion = GetIncrementalDatabaseVersion(productiveDba, false);

            if (currentVersion != (int)DbVersion.latest)
                throw new Exception("Included template database version differs from compiled constant.");

            if (currentVersion <= productVersion)
                return true;


            var sc = new DBStructureComparer.DBStructureCompare();
            var result = sc.Compare(templateDba.PathToDatabaseFile, string.Empty, productiveDba.PathToDatabaseFile, string.Empty, true);

            // The product connection is closed and reopened after the comparer has worked on the
            // file, so the status writes below use a fresh connection.
            productiveDba.CloseDBConnection();
            productiveDba.OpenDBConnection();

            // The stored version is raised to the template's only when the comparer's flags
            // include TargetHasNewVersion; otherwise it stays below latest and the comparison runs
            // again on the next update.
            if ((result & DBStructureComparer.CompareResult.TargetHasNewVersion) == DBStructureComparer.CompareResult.TargetHasNewVersion)
            {
                productiveDba.SetDataBaseStatus("IncrementalDatabaseVersion", currentVersion.ToString(CultureInfo.InvariantCulture), false);
            }

            // The comparer result is logged both by name and as its integer value, whether or not
            // the version was raised.
            productiveDba.AddLoggingInformation(LoggingEvent.Info, Application.ProductVersion, "Northwind Software",
                                                  string.Format("Comparer result: {0} ({1})", result, (int)result), false);

            return true;
        }

        private void DeserializeTemplateDatabaseToFile(string pathToTemplateDatabase)
        {
            System.IO.File.WriteAllBytes(pathToTemplateDatabase, FileResource.TemplateDatabase);
        }

        private void DeleteTemplateDatabase(string pathToTemplateDatabase)
        {
            // A failed delete is recorded as an error but does not change the update result.
            try
            {
                System.IO.File.Delete(pathToTemplateDatabase);
            }
            catch (Exception e)
            {
                _errors.Add(new ErrorItem(e, "Failed to delete temporary template database."));
            }
        }

        /// <summary>
        /// The stored version is copied into Helper before any check, so this happens for every
        /// product. Only the product named Database Editor goes on to write, and it skips the write
        /// when Helper.IsSecondVersionBigger reports the stored version as bigger than its own.
        /// </summary>
        private bool SetRequiredDmsVersion(DBA testDba)
        {
            var wasUpdateSuccessful = true;
            var lastOpenendWithDmsVersion = testDba.GetDatabaseStatus("MinRequiredDMTVersion", false);

            Helper.LastOpenendWithDmsVersion = lastOpenendWithDmsVersion;

            if (!string.Equals(Application.ProductName, "Database Editor"))
                return true;

            if (Helper.IsSecondVersionBigger(Application.ProductVersion, lastOpenendWithDmsVersion))
            {
                return true;
            }

            try
            {
                // The running product version is written to three status keys.
                testDba.SetDataBaseStatus("MinRequiredDMTVersion", Application.ProductVersion, false);
                testDba.SetDataBaseStatus("EnumVersion", Application.ProductVersion, false);
                testDba.SetDataBaseStatus("DBStructure", Application.ProductVersion, false);
            }
            catch (Exception e)
            {
                _errors.Add(new ErrorItem(e, "Exception occured in SetRequiredDmsVersion()."));
                wasUpdateSuccessful = false;
            }
            return wasUpdateSuccessful;
        }

        private static string GetAssemblyFileVersion(Assembly assembly)
        {
            // Reads the file version from the assembly file on disk, which can differ from the
            // assembly version.
            var versionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);

            return versionInfo.FileVersion;
        }

        private static string GetAssemblyName(Assembly enumAssembly)
        {
            // FullName has the form "Name, Version=..., Culture=..., PublicKeyToken=...", so the
            // simple name is the text before the first comma.
            var assemblyInfo = enumAssembly.FullName.Split(',');

            if (assemblyInfo.Length > 0)
                return assemblyInfo[0].Trim();

            return string.Empty;
        }

        /// <summary>
        /// The enum assembly's simple name serves as the status key for its stored file version,
        /// while EnumDefinitionFileName records which assembly was last imported.
        /// </summary>
        private bool UpdateEnums(DBA testDba)
        {
            var wasUpdateSuccessful = true;

            testDba.OpenDBConnection();

            try
            {
                var enumAssembly = Assembly.GetAssembly(typeof(LanguageDependentInfoTypes));

                var fileName = GetAssemblyName(enumAssembly);
                var newVersion = GetAssemblyFileVersion(enumAssembly);

                var oldVersion = testDba.GetDatabaseStatus(fileName, false);
                var enumsFileName = testDba.GetDatabaseStatus("EnumDefinitionFileName", false);

                var wordingChanged = !string.Equals(fileName, enumsFileName, StringComparison.InvariantCultureIgnoreCase);
                var wrongOrMissingStatus = string.IsNullOrWhiteSpace(oldVersion);
                var versionBigger = true;

                if (!wrongOrMissingStatus)
                {
                    versionBigger = Helper.IsSecondVersionBigger(oldVersion, newVersion);
                }

                // Enums are reimported when the recorded assembly name differs, no version is
                // stored, or the stored version is older than the new one; a blank stored version
                // skips the comparison and forces an import.
                if ((wordingChanged || wrongOrMissingStatus || versionBigger))
                {
                    wasUpdateSuccessful = testDba.ImportEnums();

                    // Status keys are written only after a successful import, so a failed import
                    // is tried again on the next run.
                    if (wasUpdateSuccessful)
                    {
                        testDba.SetDataBaseStatus("EnumDefinitionFileName", fileName, false);
                        testDba.SetDataBaseStatus(fileName, newVersion, false);
                    }
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, "Exception\u00A0occured\u00A0in\u00A0UpdateEnums()."));
                wasUpdateSuccessful = false;
            }

            return wasUpdateSuccessful;
        }

        /// <summary>
        /// Reads IncrementalDatabaseVersion; a null, empty or non-integer value gives 0, e.g. "12"
        /// gives 12 and "abc" gives 0.
        /// </summary>
        public static int GetIncrementalDatabaseVersion(DBA dba, bool useTransaction)
        {
            int version;
            var versionOk = int.TryParse(dba.GetDatabaseStatus("IncrementalDatabaseVersion", useTransaction), out version);

            if (!versionOk) version = 0;

            return version;
        }

        private void FixDataIssuesIfRequired(string pathToDatabaseToUpdate)
        {
            // Each fixer decides through UpdateRequired whether to run. An exception from FixIssue
            // is logged with the fixer's full type name, and the next fixer still runs. An
            // exception thrown by UpdateRequired is not caught here.
            Action<IIssueFixer> fixIssue = fixer =>
                                           {
                                               if (fixer.UpdateRequired())
                                               {
                                                   try
                                                   {
                                                       fixer.FixIssue(pathToDatabaseToUpdate);
                                                   }
                                                   catch (Exception e)
                                                   {
                                                       _errors.Add(new ErrorItem(e, string.Format("Error in {0}", fixer.GetType().FullName)));
                                                   }
                                               }
                                           };

            // Fixers run one after another in exactly this order on the database file; some are
            // given the template path or the shared error list.
            fixIssue(new LampColorTemperatureSetter(_errors));
            fixIssue(new DialDefinedinfoFixer(_errors));
            fixIssue(new LampColorTemperatureSetter(_errors));
            fixIssue(new MultipleUsedFakelampFixer(_errors));
            fixIssue(new EnergyLabelEnlargeFieldFixer(_errors));
            fixIssue(new Dimmable1_10LSFixer(_errors));
            fixIssue(new LUMsearchInfoToStructureFixer());
            fixIssue(new MissingArticleUpdateGuidFixer());
            fixIssue(new LumSearchElectricTranslationFixer());
            fixIssue(new MissingDesignCriteriaFixer(_pathToTemplateDatabase));
            fixIssue(new DcControllabilityFixer());
            fixIssue(new WrongDcLdisFixer());
            fixIssue(new UpdateLumsearchTables(_pathToTemplateDatabase, _errors));
            fixIssue(new CorrectLampPowerForAbsolutePhotometries(_errors));
            fixIssue(new CorrectNoLampsForAbsoluteLuminaires(_errors));
            fixIssue(new DcLampTypesFixer(_pathToTemplateDatabase));
            fixIssue(new DcLampTypeDuplicatesFixer());
            fixIssue(new CleanLampTableFixer());
            fixIssue(new DcAdjustabilityFixer());
            fixIssue(new DeleteLsMountingTypeAttributes());
            fixIssue(new CleanUpLumSearchAttributes());
            fixIssue(new EquipmentFixer());
            fixIssue(new CreateRegionalisationEntries(_pathToTemplateDatabase));
            fixIssue(new CreateAttributeEntries(_pathToTemplateDatabase));
            fixIssue(new LastModifiedSetFixer());
            fixIssue(new MissingSpectrumFixer(_pathToTemplateDatabase));
            fixIssue(new LumSearchColorRenderingIndexFixer());
            fixIssue(new AddDynAttrSortNoAndFlagColumnFixer());
            fixIssue(new AddSearchTableColumns());
            fixIssue(new MaintenanceTypeFixer());
            fixIssue(new RegionalizationParentNodeFixer());
            fixIssue(new LumSearchPdfTypeFixer());
            fixIssue(new OverrideModelGeometryEnumFixer());
            fixIssue(new CountryToRegionAssignmentFixer(_errors));
            fixIssue(new AfricanRegionTemplateFixer(_errors));
            fixIssue(new ChineseTranslationFixer(_errors));
            fixIssue(new LumSearchAttributeAddDiameterFixer(_errors));
            fixIssue(new AbsPhotometryITableFixer(_errors));
        }
    }
}
