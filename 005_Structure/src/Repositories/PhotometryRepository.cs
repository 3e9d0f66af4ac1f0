/*
 * Writes the photometry rows of a geometry through parameterised SQL on the repository base class.
 * SavePhotometryData inserts or updates one PhotometryData row, choosing the statement by whether
 * the object's ID is -1. For LightEmittingObjMF, CheckPhotometryMFInDB finds a stored row with the
 * same five values so a caller can reuse its ID, and SavePhotometryMF only inserts. Both build
 * their value parameters with GetPhotometryMFParameters, so their placeholders agree. New IDs come
 * from StructureRepository.GetNextFreeId, and every call passes the caller's transaction flag
 * through unchanged.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Dial.Data.OleDatabases;

namespace Structure.Repositories
{
    /// <summary>
    /// Writes the photometry rows of photometric geometries: PhotometryData, one row per
    /// geometry, and the maintenance factors in LightEmittingObjMF, shared between geometries
    /// with equal values.
    /// </summary>
    internal class PhotometryRepository : DataRepository
    {
        public PhotometryRepository(DBI.DBI dbi) : base(dbi) { }

        /// <summary>
        /// ID -1 inserts a new row and gives the data its new ID; any other ID updates that row.
        /// Returns the ID.
        /// </summary>
        public int SavePhotometryData(PhotometryData photoData, bool transaction)
        {
            StructureRepository structRepo = Locator.Resolve<StructureRepository>();
            // isNew must be taken before the ID is replaced below. Read afterwards, a new object
            // would look stored and get an UPDATE of a row that does not exist.
            bool isNew = photoData.ID == -1;
            if (isNew)
            {
                // The new ID is set on the object before the write and stays set even when the
                // write throws.
                photoData.ID = structRepo.GetNextFreeId("PhotometryData", transaction);
            }

            // The order of these parameters matches the order of the placeholders in both
            // statements. The INSERT also lists ID as its last column.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            param.Add(new OleDatabaseCommandParameter("PosX", OleDbType.Double, photoData.PosX));
            param.Add(new OleDatabaseCommandParameter("PosY", OleDbType.Double, photoData.PosY));
            param.Add(new OleDatabaseCommandParameter("PosZ", OleDbType.Double, photoData.PosZ));
            param.Add(new OleDatabaseCommandParameter("RotX", OleDbType.Double, photoData.RotX));
            param.Add(new OleDatabaseCommandParameter("RotY", OleDbType.Double, photoData.RotY));
            param.Add(new OleDatabaseCommandParameter("RotZ", OleDbType.Double, photoData.RotZ));
            param.Add(new OleDatabaseCommandParameter("LumDistTypeID", OleDbType.Integer, photoData.LumDistType));
            param.Add(new OleDatabaseCommandParameter("DimValue", OleDbType.Double, photoData.DimValue));
            param.Add(new OleDatabaseCommandParameter("Emergency", OleDbType.Boolean, photoData.Emergency));
            param.Add(new OleDatabaseCommandParameter("CIELightEmittingObjTypeID", OleDbType.Integer, photoData.CIELightEmittingObjTypeID));
            param.Add(new OleDatabaseCommandParameter("ParasiticPower", OleDbType.Double, photoData.ParasiticPower));
            param.Add(new OleDatabaseCommandParameter("FluxCorrectionFactor", OleDbType.Double, photoData.FluxCorrectionFactor));
            param.Add(new OleDatabaseCommandParameter("LampCanOverridePhotometry", OleDbType.Boolean, photoData.LampCanOverridePhotometry));
            param.Add(new OleDatabaseCommandParameter("LampUpdateFlag", OleDbType.Integer, photoData.LampUpdateFlag));
            param.Add(new OleDatabaseCommandParameter("LDTInsertionSide", OleDbType.Integer, photoData.LDTInsertionSide));
            // ID is added last, for the WHERE clause of the update.
            param.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, photoData.ID));

            // The INSERT writes ID as a column value, while the UPDATE uses it only to find the
            // row.
            string query = isNew
                ? "INSERT INTO PhotometryData (PosX, PosY, PosZ, RotX, RotY, RotZ, LumDistTypeID, DimValue, Emergency, CIELightEmittingObjTypeID, ParasiticPower, FluxCorrectionFactor, LampCanOverridePhotometry, LampUpdateFlag, LDTInsertionSide, ID) VALUES " +
                  "([PosX:], [PosY:], [PosZ:], [RotX:], [RotY:], [RotZ:], [LumDistTypeID:], [DimValue:], [Emergency:], [CIELightEmittingObjTypeID:], [ParasiticPower:], [FluxCorrectionFactor:], [LampCanOverridePhotometry:], [LampUpdateFlag:], [LDTInsertionSide:], [ID:])"
                : "UPDATE PhotometryData SET PosX=[PosX:], PosY=[PosY:], PosZ=[PosZ:], RotX=[RotX:], RotY=[RotY:], RotZ=[RotZ:], LumDistTypeID=[LumDistTypeID:], DimValue=[DimValue:], Emergency=[Emergency:], " +
                  "CIELightEmittingObjTypeID=[CIELightEmittingObjTypeID:], ParasiticPower=[ParasiticPower:], FluxCorrectionFactor=[FluxCorrectionFactor:], LampCanOverridePhotometry=[LampCanOverridePhotometry:], LampUpdateFlag=[LampUpdateFlag:], LDTInsertionSide=[LDTInsertionSide:] WHERE ID=[ID:]";
            // Exactly one affected row is required. For example, an UPDATE for an ID with no row
            // affects 0 rows and throws here.
            if (ExecuteDBNonQuery(query, param, transaction) != 1)
            {
                throw new Exception("Saving PhotometryData failed");
            }

            return photoData.ID;
        }

        /// <summary>
        /// Returns the ID of a stored maintenance-factor row with the same interval and factors,
        /// or -1 if there is none.
        /// </summary>
        public int CheckPhotometryMFInDB(PhotometryMF photoMF, bool transaction)
        {
            // This uses the same five parameters as the insert, so the lookup compares exactly the
            // values a save would write.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param = GetPhotometryMFParameters(photoMF);
            // The doubles are compared with =, so only stored values that are exactly equal match.
            // A factor differing in the last digit gives -1.
            DataTable dT = ExecuteDBQuery("SELECT ID FROM LightEmittingObjMF WHERE " +
                                          "MaintenanceInterval=[MaintenanceInterval:] AND MaintenanceFactorVeryClean=[MFVeryClean:] AND MaintenanceFactorClean=[MFClean:] AND " +
                                          "MaintenanceFactorNormal=[MFNormal:] AND MaintenanceFactorDirty=[MFDirty:]", param, transaction);
            // If several rows match, the first row returned is used. The query has no ORDER BY, so
            // which row comes first is left to the database.
            if (dT.Rows.Count > 0)
                return Convert.ToInt32(dT.Rows[0]["ID"]);
            // -1 is the same marker a not-yet-stored PhotometryMF carries as its ID.
            return -1;
        }

        /// <summary>
        /// Inserts the maintenance factors as a new row and returns its ID. Only new rows (ID -1)
        /// are written, as the rows are shared.
        /// </summary>
        public int SavePhotometryMF(PhotometryMF photoMF, bool transaction)
        {
            StructureRepository structRepo = Locator.Resolve<StructureRepository>();
            // Any ID other than -1 throws. Saving the same object a second time therefore fails,
            // because the first save gave it a real ID.
            if (photoMF.ID != -1)
            {
                throw new Exception("PhotometryMF-Update not implemented");
            }

            // The ID is taken and stored on the object before the insert runs.
            photoMF.ID = structRepo.GetNextFreeId("LightEmittingObjMF", transaction);
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param = GetPhotometryMFParameters(photoMF);
            // ID is added after the five value parameters, matching the last placeholder of the
            // INSERT.
            param.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, photoMF.ID));
            if (ExecuteDBNonQuery("INSERT INTO LightEmittingObjMF (MaintenanceInterval, MaintenanceFactorVeryClean, MaintenanceFactorClean, MaintenanceFactorNormal, MaintenanceFactorDirty, ID) VALUES " +
                                  "([MaintenanceInterval:], [MFVeryClean:], [MFClean:], [MFNormal:], [MFDirty:], [ID:])", param, transaction) != 1)
            {
                throw new Exception();
            }

            return photoMF.ID;
        }

        /// <summary>
        /// Builds the five value parameters without ID. The placeholder names (MFVeryClean and so
        /// on) differ from the column names they bind to, so the SQL of both callers must keep
        /// using these short names.
        /// </summary>
        private static OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> GetPhotometryMFParameters(PhotometryMF photoMF)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> param = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            param.Add(new OleDatabaseCommandParameter("MaintenanceInterval", OleDbType.Double, photoMF.MaintenanceInterval));
            param.Add(new OleDatabaseCommandParameter("MFVeryClean", OleDbType.Double, photoMF.MFVeryClean));
            param.Add(new OleDatabaseCommandParameter("MFClean", OleDbType.Double, photoMF.MFClean));
            param.Add(new OleDatabaseCommandParameter("MFNormal", OleDbType.Double, photoMF.MFNormal));
            param.Add(new OleDatabaseCommandParameter("MFDirty", OleDbType.Double, photoMF.MFDirty));
            return param;
        }
    }
}
