/*
 * Finds stored photometry files that use absolute photometry and fail the
 * DoesIdOmegaDifferFromLampFlux check at a tolerance of 0.005, corrects their I-table, and writes
 * them back in their original LDT or IES format. The item list is turned into a chain of lazy LINQ
 * projections: file-name key, file node id, cached binary content, then parsed data. Nothing is
 * queried or parsed until the foreach enumerates the chain, so the connection opened at the start
 * must stay open through the loop. Any exception is appended to the shared error list, and the
 * connection is closed in finally.
 */
using Data;
using Structure.FixTools;
using StructureEnums;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Dial.PhotometrySuite.Core;
using Dial.PhotometrySuite.Core.Interfaces.Legacy;
using Dial.PhotometrySuite.Export.Eulumdat;
using Dial.PhotometrySuite.Export.IESNA;
using Dial.PhotometrySuite.Export.Base;
using Dial.PhotometrySuite.Import;

namespace Structure.FixTools
{
    class AbsPhotometryITableFixer : DbSetSyncFixer
    {
        /// <summary>
        /// Shared with the caller; failures are recorded here instead of being rethrown.
        /// </summary>
        private readonly List<ErrorItem> _errors;

        public AbsPhotometryITableFixer(List<ErrorItem> errors)
        {
            _errors = errors;
        }

        public override void FixIssue(string pathToDatabaseToUpdate)
        {
            var dba = new DBA(pathToDatabaseToUpdate);
            try
            {
                dba.OpenDBConnection();
                var ldcItems = dba.GetLDCItems(false);
                // FileName is lower-cased so the extension tests in the loop ignore case; for
                // example "Lamp.LDT" matches "ldt". The item's Key is the id of its file-name row.
                var ldcItemWithFileNameId = ldcItems.Select(ldcItem => new
                {
                    ldcItem,
                    FileName = ldcItem.Value.ToLower()
                }).Select(fileNameItem => new
                {
                    fileNameItem.ldcItem,
                    fileNameItem.FileName,
                    fileNameId = fileNameItem.ldcItem.Key
                });
                // Runs one Link query per item as the chain is enumerated.
                var ldcWithFileNameNodeId = ldcItemWithFileNameId.Select(a => new
                {
                    a,
                    fileNodeId = GetFileNodeId(dba, a.fileNameId)
                });
                // The item's Tag is parsed as the file-cache id. A non-numeric tag makes int.Parse
                // throw, which ends the whole run in the catch block.
                var ldcItemWithLdcBinary = ldcWithFileNameNodeId.Select(a => new
                {
                    a,
                    fileContent = dba.GetFileContentUsingFileCache(int.Parse(a.a.ldcItem.Tag.ToString()), false)
                });
                var ldcItemWithLdcData = ldcItemWithLdcBinary.Select(a => new
                {
                    a,
                    ldcData = GetLdcData(a.fileContent)
                });
                // Each Select wraps the previous anonymous object, so the original file name sits
                // four levels down at a.a.a.a.
                var ldcCollectionToUpdate = ldcItemWithLdcData.Where(a =>
                        ((IEulumdat)a.ldcData).IsAbsolutePhotometry &&
                        a.ldcData.ChangeLightDistribution.DoesIdOmegaDifferFromLampFlux(0.005)
                    ).Select(a => new
                    {
                        fileName = a.a.a.a.FileName,
                        a.a.a.fileNodeId,
                        a.ldcData
                    });
                // No transaction is opened here, so files saved before a later item throws stay
                // saved.
                foreach (var ldc in ldcCollectionToUpdate)
                {
                    var file = dba.GetFile(ldc.fileNodeId, false, false);
                    // The correction changes the parsed data in memory, and that data is then
                    // exported.
                    ldc.ldcData.ChangeLightDistribution.CorrectITableInCaseOfAbsPhotometry(0.005);
                    byte[] exportFile;
                    // Only names ending in "ldt" or "ies" are rewritten; any other file is skipped
                    // and left unchanged.
                    if (ldc.fileName.EndsWith("ldt"))
                        exportFile = ExportLdt(ldc.ldcData);
                    else if (ldc.fileName.EndsWith("ies"))
                        exportFile = ExportIes(ldc.ldcData);
                    else
                        continue;
                    file.BinaryContent = exportFile;
                    dba.SaveFile(file, false);
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, $"AbsPhotometryITableFixer failed: {ex.Message}"));
            }
            finally
            {
                dba.CloseDBConnection();
            }
        }

        public override bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.10.3.0");
        }

        /// <summary>
        /// Returns the ParentId of the Link row whose child is the given DA_FileNames row. First()
        /// throws when no row exists, and when several exist the first returned row is used.
        /// </summary>
        private static int GetFileNodeId(DBA dba, int filenameId)
        {
            const TableNames childTableNames = TableNames.DA_FileNames;
            var queryString = $"SELECT ParentId FROM Link Where ChildTableNameId = {(int)childTableNames} AND ChildId = {filenameId}";

            return dba.ExecuteDBQuery(queryString, null, false).Rows.OfType<DataRow>().Select(row => row.Field<int>("ParentId")).First();
        }

        private static IPhotometryData GetLdcData(byte[] ldc)
        {
            using (var stream = new MemoryStream(ldc))
            {
                // The stream is disposed once Parse returns, so the parser must finish reading
                // inside the using block.
                return new PhotometryParser(LorReturnMode.Off).Parse(stream, false);
            }
        }

        private static byte[] ExportLdt(IPhotometryData ldcData)
        {
            Export ldtExport = new LdtExport();
            return ldtExport.ExportAsByteArray(ldcData, Encoding.UTF8);
        }

        private static byte[] ExportIes(IPhotometryData ldcData)
        {
            // IES output is written with reference system A and UTF-8 encoding, the same encoding
            // used for LDT.
            Export ldtExport = new IesExport(ReferenceSystem.A);
            return ldtExport.ExportAsByteArray(ldcData, Encoding.UTF8);
        }
    }
}
