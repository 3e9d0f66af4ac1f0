/*
 * Reads and writes lamp nodes and the rows linked to them, using the inherited ExecuteDBQuery and
 * ExecuteDBNonQuery with named [Name:] placeholders filled from parameter collections. SaveLamp is
 * the central write path: inside one transaction it creates or re-asserts the lamp node, then
 * rebuilds its links to spectrum, LampMF, lamp type, files, information, language-dependent info,
 * groups and LampData, reusing identical rows and taking new IDs from
 * StructureRepository.GetNextFreeId. GetLamp assembles a LampGeometry from several repositories
 * resolved through Locator, steered by RepositoryStorage flags that its wrappers set around the
 * call. DeleteLamp marks a node deleted by linking a shared marked-deleted Information row, and
 * the list queries filter on that link in memory.
 */
using StructureEnums;
namespace Structure.Repositories
{
    using Dial.Data.OleDatabases;
    using StructureExceptions;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.Diagnostics;
    using System.Text;

    /// <summary>
    /// Contains functions for handling functions of the lamp branch.
    /// </summary>
    internal class LampRepository : DataRepository
    {
        /// <summary>
        /// Hands the DBI handle to the DataRepository base; the ExecuteDBQuery, ExecuteDBNonQuery,
        /// BeginTransaction, EndTransaction and RollBackTransaction calls below are inherited from
        /// that base rather than declared here.
        /// </summary>
        public LampRepository(DBI.DBI dbi) : base(dbi)
        {
        }

        /// <summary>
        /// Gets the comment of the given lamp node.
        /// </summary>
        /// <param name="nodeID"></param>
        /// <returns></returns>
        public string GetComment(int nodeID)
        {
            // The single parameter fills the [NodeID:] placeholder; the query walks from the node
            // through InformationLink to Information rows whose InformationType has the label
            // Comment and DialDefined 1.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter nodeIDParam = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID);
            parameters.Add(nodeIDParam);

            // This call passes no transaction flag, unlike most queries in this class, which
            // forward the caller's flag as a third argument.
            DataTable resultTable = ExecuteDBQuery(@"SELECT Information.Content AS LampComment
            FROM (InformationLink INNER JOIN Node ON InformationLink.ParentID = Node.ID) INNER JOIN (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) ON InformationLink.ChildID = Information.ID
            WHERE (((InformationType.[Label])=""Comment"") AND ((InformationType.DialDefined)=1) AND ((Node.ID)=[NodeID:]))", parameters);

            // An empty string is the result when the node has no comment row. When several rows
            // match, only the first is read, and since the query has no ORDER BY that row is
            // whichever the provider returns first.
            string lampComment = string.Empty;
            if (resultTable.Rows.Count > 0)
            {
                // A direct cast, so a DBNull in Content would raise InvalidCastException instead
                // of yielding an empty string.
                lampComment = (string)resultTable.Rows[0]["LampComment"];
            }

            return lampComment;
        }

        /// <summary>
        /// Gets the ID of the LampMF row with the given data, if it exists. -1 otherwise.
        /// </summary>
        /// <param name="lampMF"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public int CheckLampMFInDB(LampMF lampMF, bool transaction)
        {
            // Looks up an existing LampMF row by the exact values of all three doubles; SaveLamp
            // calls this first so that lamps with equal factors share one row rather than
            // inserting a duplicate.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter burningTimeParam = new OleDatabaseCommandParameter("BurningTime", OleDbType.Double, lampMF.BurningTime);
            OleDatabaseCommandParameter lmfParam = new OleDatabaseCommandParameter("LMF", OleDbType.Double, lampMF.LumenMaintenanceFactor);
            OleDatabaseCommandParameter sfParam = new OleDatabaseCommandParameter("SurvivalFactor", OleDbType.Double, lampMF.SurvivalFactor);
            parameters.Add(burningTimeParam);
            parameters.Add(lmfParam);
            parameters.Add(sfParam);

            // Comparison on doubles is exact: a BurningTime of 1000 and one of 1000.0001 count as
            // different rows, and the second would lead SaveLamp to insert a new LampMF.
            DataTable matches = ExecuteDBQuery("SELECT ID FROM LampMF WHERE BurningTime=[BurningTime:] AND LumenMaintenanceFactor=[LMF:] AND SurvivalFactor = [SurvivalFactor:]", parameters, transaction);

            // If several rows hold identical values, the first returned row's ID is used.
            if (matches.Rows.Count > 0)
            {
                return Convert.ToInt32(matches.Rows[0]["ID"]);
            }

            // SaveLamp compares this result with DBConstants.NoID to decide whether to insert, so
            // that constant and this -1 must agree for the insert branch to run.
            return -1;
        }

        /// <summary>
        /// Saves the given LampMF.
        /// </summary>
        /// <param name="lampMF"></param>
        /// <returns></returns>
        public bool SaveLampMF(LampMF lampMF)
        {
            // Inserts using the ID already on the object; nothing here allocates one, so callers
            // take a free ID from StructureRepository.GetNextFreeId first, as SaveLamp does.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter idParam = new OleDatabaseCommandParameter("ID", OleDbType.Integer, lampMF.ID);
            OleDatabaseCommandParameter burningTimeParam = new OleDatabaseCommandParameter("BurningTime", OleDbType.Double, lampMF.BurningTime);
            OleDatabaseCommandParameter lmfParam = new OleDatabaseCommandParameter("LumenMF", OleDbType.Double, lampMF.LumenMaintenanceFactor);
            OleDatabaseCommandParameter sfParam = new OleDatabaseCommandParameter("SurvivalFactor", OleDbType.Double, lampMF.SurvivalFactor);
            // Parameters are added in the same order as their placeholders appear in the INSERT;
            // keep the two in step when adding a column.
            parameters.Add(idParam);
            parameters.Add(burningTimeParam);
            parameters.Add(lmfParam);
            parameters.Add(sfParam);

            // The statement runs with the transaction flag set to true, and success means exactly
            // one affected row; any other count, including 0, returns false.
            if (ExecuteDBNonQuery("INSERT INTO LampMF (ID, BurningTime, LumenMaintenanceFactor, SurvivalFactor) VALUES ([ID:], [BurningTime:], [LumenMF:], [SurvivalFactor:])", parameters, true) == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Saves the given lamp data.
        /// </summary>
        /// <param name="lampData"></param>
        /// <returns></returns>
        public bool SaveLampData(LampDataObj lampData)
        {
            // Null text fields are replaced by empty strings before binding, so these columns
            // receive an empty string rather than a null. GetLampData later reads Manufacturer,
            // ILCOS and Socket with direct string casts, which a stored null would break.
            string controlGearType = lampData.ControlGearType ?? string.Empty;
            string socketType = lampData.SocketType ?? string.Empty;
            string manufacturer = lampData.Manufacturer ?? string.Empty;
            string ilcos = lampData.ILCOS ?? string.Empty;
            string zvei = lampData.Zvei ?? string.Empty;
            int integratedBallast = lampData.IntegratedBallast;
            int requiredBallast = lampData.RequiredBallast;
            int shape = lampData.Shape;

            string energyLabel = lampData.EnergyLabel ?? string.Empty;

            string colorTemp = lampData.ColorTemperature ?? string.Empty;

            int currentType = lampData.CurrentType;

            string utilityFrequency = lampData.UtilityFrequency ?? string.Empty;

            int maintenanceType = lampData.MaintenanceType;

            // The list order mirrors the column order in the INSERT below, placeholder for
            // placeholder; a new column needs a parameter at the matching position.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, lampData.ID));
            parameters.Add(new OleDatabaseCommandParameter("Load", OleDbType.Double, lampData.Power));
            parameters.Add(new OleDatabaseCommandParameter("Flux", OleDbType.Double, lampData.Flux));
            parameters.Add(new OleDatabaseCommandParameter("ColorIndex", OleDbType.Integer, lampData.ColorIndex));
            parameters.Add(new OleDatabaseCommandParameter("CorrectionFactor", OleDbType.Double, lampData.CorrectionFactor));
            parameters.Add(new OleDatabaseCommandParameter("LifeTime", OleDbType.Double, lampData.LifeTime));
            parameters.Add(new OleDatabaseCommandParameter("CIELampTypeID", OleDbType.Integer, lampData.CIELampType));
            parameters.Add(new OleDatabaseCommandParameter("EmergencyBallastLumenFactor", OleDbType.Double, lampData.EmergencyBallastLumenFactor));
            parameters.Add(new OleDatabaseCommandParameter("Manufacturer", OleDbType.VarWChar, manufacturer));
            parameters.Add(new OleDatabaseCommandParameter("ILCOS", OleDbType.VarWChar, ilcos));
            parameters.Add(new OleDatabaseCommandParameter("Voltage", OleDbType.Double, lampData.Voltage));
            parameters.Add(new OleDatabaseCommandParameter("Socket", OleDbType.VarWChar, socketType));
            parameters.Add(new OleDatabaseCommandParameter("ControlGearType", OleDbType.VarWChar, controlGearType));
            // LastModified is bound as the culture-formatted string of the current UTC time under
            // DBTimeStamp, so the provider must parse that text; UpdateLampData instead passes the
            // DateTime itself as OleDbType.Date.
            parameters.Add(new OleDatabaseCommandParameter("LastModified", OleDbType.DBTimeStamp, DateTime.UtcNow.ToString()));
            // The flag is stored as the integer 1 or 0; GetLampData treats only 1 as true and a
            // DBNull as false.
            parameters.Add(new OleDatabaseCommandParameter("IsAbsolutePhotometry", OleDbType.Integer, lampData.IsAbsolutePhotometry ? 1 : 0));
            parameters.Add(new OleDatabaseCommandParameter("Efficacy", OleDbType.Double, lampData.Efficacy));
            parameters.Add(new OleDatabaseCommandParameter("IntegratedBallast", OleDbType.Integer, integratedBallast));
            parameters.Add(new OleDatabaseCommandParameter("ZVEI", OleDbType.VarWChar, zvei));
            parameters.Add(new OleDatabaseCommandParameter("UtilityFrequency", OleDbType.VarWChar, utilityFrequency));
            parameters.Add(new OleDatabaseCommandParameter("RequiredBallast", OleDbType.Integer, requiredBallast));
            parameters.Add(new OleDatabaseCommandParameter("BeamAngle", OleDbType.Double, lampData.BeamAngle));
            parameters.Add(new OleDatabaseCommandParameter("ColorTemp", OleDbType.VarWChar, colorTemp));
            // IsHidden is bound as OleDbType.Boolean, unlike IsAbsolutePhotometry, and GetLampData
            // reads it back through Convert.ToBoolean.
            parameters.Add(new OleDatabaseCommandParameter("IsHidden", OleDbType.Boolean, lampData.IsHidden));
            parameters.Add(new OleDatabaseCommandParameter("Shape", OleDbType.Integer, shape));
            parameters.Add(new OleDatabaseCommandParameter("Length", OleDbType.Double, lampData.Length));
            parameters.Add(new OleDatabaseCommandParameter("Width", OleDbType.Double, lampData.Width));
            parameters.Add(new OleDatabaseCommandParameter("Height", OleDbType.Double, lampData.Height));
            parameters.Add(new OleDatabaseCommandParameter("EnergyLabel", OleDbType.VarWChar, energyLabel));
            parameters.Add(new OleDatabaseCommandParameter("CurrentType", OleDbType.Integer, currentType));
            parameters.Add(new OleDatabaseCommandParameter("MaintenanceType", OleDbType.Integer, maintenanceType));

            // Returns true only when exactly one row was inserted. The ID must be unused in
            // LampData, which is why both callers in this class take it from GetNextFreeId
            // immediately before.
            return ExecuteDBNonQuery("INSERT INTO LampData (ID, Load, Flux, ColorIndex, CorrectionFactor, LifeTime, CIELampTypeID, EmergencyBallastLumenFactor, Manufacturer, ILCOS, Voltage, Socket, ControlGearType, LastModified, IsAbsolutePhotometry, Efficacy, IntegratedBallast, ZVEI, UtilityFrequency, RequiredBallast, BeamAngle, ColorTemp, IsHidden, Shape, Length, Width, Height, EnergyLabel, CurrentType, MaintenanceType) VALUES ([ID:], [Load:], [Flux:], [ColorIndex:], [CorrectionFactor:], [LifeTime:], [CIELampTypeID:], [EmergencyBallastLumenFactor:], [Manufacturer:], [ILCOS:], [Voltage:], [Socket:], [ControlGearType:], [LastModified:], [IsAbsolutePhotometry:], [Efficacy:], [IntegratedBallast:], [ZVEI:], [UtilityFrequency:], [RequiredBallast:], [BeamAngle:], [ColorTemp:], [IsHidden:], [Shape:], [Length:], [Width:], [Height:], [EnergyLabel:], [CurrentType:], [MaintenanceType:])", parameters, true) == 1;
        }

        /// <summary>
        /// Updates the given lamp data.
        /// </summary>
        /// <param name="lampData"></param>
        /// <returns></returns>
        public bool UpdateLampData(LampDataObj lampData)
        {
            // The StructureRepository is only needed for the shared-row branch, where a new
            // LampData ID has to be allocated.
            StructureRepository sRepo = Locator.Resolve<StructureRepository>();

            // A null argument returns false before any query runs.
            if (lampData == null)
            {
                return false;
            }

            // Get parent count. When greater than 1 then look for Lampdata Child, Clone Lampdata and save it
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parCollection = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            // Counts the Link rows whose child is this LampData ID under the fixed
            // ChildTableNameID value used here, which tells how many parents currently share the
            // row.
            parCollection.Add(new OleDatabaseCommandParameter("ChildTableNameID", OleDbType.Integer, 12));
            parCollection.Add(new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, lampData.ID));

            int cntParents = 0;
            // Count always yields one row, so cntParents becomes the number of parents; the
            // Rows.Count guard only protects against an empty table.
            using (DataTable dtLamp = ExecuteDBQuery("SELECT Count(ParentID) AS ParentCount FROM Link WHERE ChildTableNameID=[ChildTableNameID:] AND ChildID=[ChildID:]", parCollection, true))
            {
                if (dtLamp.Rows.Count > 0)
                {
                    cntParents = Convert.ToInt32(dtLamp.Rows[0][0]);
                }
            }

            // A LampData row shared by more than one parent is never edited in place: the object
            // receives a fresh ID and is inserted as a new row, so the other parents keep the old
            // values. Example: count 2 on row 40 gives a new ID such as 57, SaveLampData inserts
            // it, and SaveLamp then sees the changed ID, deletes its link to 40 and links 57.
            if (cntParents > 1)
            {
                lampData.ID = sRepo.GetNextFreeId("LampData", true);
                if (!SaveLampData(lampData))
                  {
                    // On a failed insert the ID is set to -1 before returning false; SaveLamp's
                    // fallback checks for -1 and then skips its own insert attempt before
                    // throwing.
                    lampData.ID = -1;   
                    return false;
                }
                return true;
            }

            // From here on the row has at most one parent, so it is updated in place under its
            // existing ID.
            string zvei = string.Empty;
            int integratedBallast = lampData.IntegratedBallast;
            int requiredBallast = lampData.RequiredBallast;
            int shape = lampData.Shape;

            if (lampData.Zvei != null)
            {
                zvei = lampData.Zvei;
            }

            string energyLabel = lampData.EnergyLabel ?? string.Empty;

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("Load", OleDbType.Double, lampData.Power));
            parameters.Add(new OleDatabaseCommandParameter("Flux", OleDbType.Double, lampData.Flux));
            parameters.Add(new OleDatabaseCommandParameter("ColorIndex", OleDbType.Integer, lampData.ColorIndex));
            parameters.Add(new OleDatabaseCommandParameter("CorrectionFactor", OleDbType.Double, lampData.CorrectionFactor));
            parameters.Add(new OleDatabaseCommandParameter("LifeTime", OleDbType.Double, lampData.LifeTime));
            parameters.Add(new OleDatabaseCommandParameter("CIELampTypeID", OleDbType.Integer, lampData.CIELampType));
            parameters.Add(new OleDatabaseCommandParameter("EmergencyBallastLumenFactor", OleDbType.Double, lampData.EmergencyBallastLumenFactor));
            // As in SaveLampData, a null manufacturer, ILCOS, socket or gear type is stored as an
            // empty string, which GetLampData reads back as a string.
            parameters.Add(new OleDatabaseCommandParameter("Manufacturer", OleDbType.VarWChar, lampData.Manufacturer ?? string.Empty));
            parameters.Add(new OleDatabaseCommandParameter("ILCOS", OleDbType.VarWChar, lampData.ILCOS ?? string.Empty));
            parameters.Add(new OleDatabaseCommandParameter("Voltage", OleDbType.Double, lampData.Voltage));
            parameters.Add(new OleDatabaseCommandParameter("Socket", OleDbType.VarWChar, lampData.SocketType ?? string.Empty));
            parameters.Add(new OleDatabaseCommandParameter("ControlGearType", OleDbType.VarWChar, lampData.ControlGearType ?? string.Empty));
            parameters.Add(new OleDatabaseCommandParameter("LastModified", OleDbType.Date, DateTime.UtcNow));
            parameters.Add(new OleDatabaseCommandParameter("IsAbsolutePhotometry", OleDbType.Integer, lampData.IsAbsolutePhotometry ? 1 : 0));
            parameters.Add(new OleDatabaseCommandParameter("Efficacy", OleDbType.Double, lampData.Efficacy));
            parameters.Add(new OleDatabaseCommandParameter("IntegratedBallast", OleDbType.Integer, integratedBallast));
            parameters.Add(new OleDatabaseCommandParameter("ZVEI", OleDbType.VarWChar, zvei));
            // UtilityFrequency and ColorTemperature are bound as they are, without the
            // empty-string substitution that SaveLampData applies, so a null property reaches the
            // parameter unchanged.
            parameters.Add(new OleDatabaseCommandParameter("UtilityFrequency", OleDbType.VarWChar, lampData.UtilityFrequency));
            parameters.Add(new OleDatabaseCommandParameter("RequiredBallast", OleDbType.Integer, requiredBallast));
            parameters.Add(new OleDatabaseCommandParameter("BeamAngle", OleDbType.Double, lampData.BeamAngle));
            parameters.Add(new OleDatabaseCommandParameter("ColorTemp", OleDbType.VarWChar, lampData.ColorTemperature));
            parameters.Add(new OleDatabaseCommandParameter("IsHidden", OleDbType.Boolean, lampData.IsHidden));
            parameters.Add(new OleDatabaseCommandParameter("Shape", OleDbType.Integer, shape));
            parameters.Add(new OleDatabaseCommandParameter("Length", OleDbType.Double, lampData.Length));
            parameters.Add(new OleDatabaseCommandParameter("Width", OleDbType.Double, lampData.Width));
            parameters.Add(new OleDatabaseCommandParameter("Height", OleDbType.Double, lampData.Height));
            parameters.Add(new OleDatabaseCommandParameter("EnergyLabel", OleDbType.VarWChar, energyLabel));
            parameters.Add(new OleDatabaseCommandParameter("CurrentType", OleDbType.Integer, lampData.CurrentType));
            parameters.Add(new OleDatabaseCommandParameter("MaintenanceType", OleDbType.Integer, lampData.MaintenanceType));
            // ID is added last because its placeholder comes after every SET placeholder, in the
            // WHERE clause.
            parameters.Add(new OleDatabaseCommandParameter("ID", OleDbType.Integer, lampData.ID));

            // True only when exactly one row changes; an ID with no LampData row updates nothing
            // and returns false, which SaveLamp turns into a ReferenceNotFoundException.
            return ExecuteDBNonQuery("UPDATE LampData SET Load=[Load:], Flux=[Flux:], ColorIndex=[ColorIndex:], CorrectionFactor=[CorrectionFactor:], LifeTime=[LifeTime:], CIELampTypeID=[CIELampTypeID:], EmergencyBallastLumenFactor=[EmergencyBallastLumenFactor:], Manufacturer=[Manufacturer:], ILCOS=[ILCOS:], Voltage=[Voltage:], Socket=[Socket:], ControlGearType=[ControlGearType:], LastModified=[LastModified:], IsAbsolutePhotometry=[IsAbsolutePhotometry:], Efficacy=[Efficacy:], IntegratedBallast=[IntegratedBallast:], ZVEI=[ZVEI:], UtilityFrequency=[UtilityFrequency:],RequiredBallast=[RequiredBallast:], BeamAngle=[BeamAngle:], ColorTemp=[ColorTemp:], IsHidden=[IsHidden:], Shape=[Shape:], Length=[Length:], Width=[Width:], Height=[Height:], EnergyLabel=[EnergyLabel:], CurrentType=[CurrentType:], MaintenanceType=[MaintenanceType:]  WHERE ID=[ID:]", parameters, true) == 1;
        }

        /// <summary>
        /// Gets lamp data without considering status ordered by Name.
        /// </summary>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public DataTable GetLampTableWithoutStatusOrderBy(bool transaction)
        {
            // The lampNode subquery keeps nodes of type 1 and sub type 2 linked to a LampData row
            // under table ID 12 whose IsAbsolutePhotometry is null or not 1. The name join is
            // INNER, so a lamp without a matching name row is dropped; the num join is LEFT, so
            // LampNumber is null when absent. Both read language 0 with DialDefined 1, no
            // marked-deleted filter is applied, and the statement has no ORDER BY clause.
            string sqlQry = @"
                SELECT lampNode.ID AS LampNodeID, 
                    name.Content as LampName, num.Content as LampNumber

                FROM (((
                    SELECT Node.ID
                    FROM ((Node
    
                    INNER JOIN Link on link.ParentID = node.ID)
                    INNER JOIN TableName as tbl on link.ChildTableNameID = tbl.ID)
                    INNER JOIN LampData as ld on ld.ID = link.ChildID
                    WHERE node.NodeTypeID = 1 
                      AND node.NodeSubTypeID = 2
                      AND tbl.ID = 12
                      AND (ld.IsAbsolutePhotometry is null or ld.IsAbsolutePhotometry <> 1)
                ) as lampNode

                INNER JOIN (
                    SELECT link.ParentID AS ID, ldi.Content
                    FROM ((
                        SELECT *
                        FROM LanguageDependentInfo as info
                        WHERE info.DialDefined = 1 
                        AND info.LanguageDependentInfoTypeID = 0 
                        AND info.LanguageID = 0
                    ) as ldi
                    INNER JOIN LanguageDependentInfoLink as link ON
                        link.ChildID = ldi.ID)) as name ON
                    name.ID = lampNode.ID)

                LEFT JOIN (
                    SELECT link.ParentID AS ID, ldi.Content
                    FROM ((
                        SELECT *
                        FROM LanguageDependentInfo as info
                        WHERE info.DialDefined = 1 
                        AND info.LanguageDependentInfoTypeID = 1
                        AND info.LanguageID = 0
                    ) as ldi
                    INNER JOIN LanguageDependentInfoLink as link ON
                        link.ChildID = ldi.ID)) as num on
                    num.ID = lampNode.ID);";

            // The stopwatch only feeds the console line below; the returned table is not affected
            // by it.
            Stopwatch queryWatch = Stopwatch.StartNew();

            // Null parameters are passed because the statement contains no placeholders.
            DataTable queryResult = ExecuteDBQuery(sqlQry, null, transaction);

            queryWatch.Stop();
            Console.WriteLine("LampRepository::GetLampTableWithoutStatusOrderBy" + queryWatch.ElapsedMilliseconds + "ms");

            return queryResult;
        }

        /// <summary>
        /// Completely deletes the given lamp and all its links.
        /// </summary>
        /// <param name="lampID"></param>
        /// <param name="transaction"></param>
        public void DestroyLamp(int lampID, bool transaction)
        {
            // No transaction is opened here; the caller's flag is forwarded to both
            // StructureRepository calls, and CleanUpDatabase runs only after the node's links have
            // been removed.
            StructureRepository Repo = Locator.Resolve<StructureRepository>();

            Repo.DeleteNodeLinks(lampID, transaction);
            Repo.CleanUpDatabase(transaction);
        }

        /// <summary>
        /// Saves the given lamp.
        /// </summary>
        /// <param name="lamp"></param>
        /// <param name="newNode"></param>
        /// <returns></returns>
        public int SaveLamp(LampGeometry lamp, bool newNode)
        {
            // All collaborators are resolved up front; storage is used only to report failures
            // through OnOperationFailed in the two catch blocks.
            StructureRepository sRepo = Locator.Resolve<StructureRepository>();
            FileRepository fileRepo = Locator.Resolve<FileRepository>();
            SpectrumRepository specRepo = Locator.Resolve<SpectrumRepository>();
            GroupRepository groupRepo = Locator.Resolve<GroupRepository>();
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();

            // id keeps the caller's lamp.ID so the new-node path can put it back after a rollback.
            int id = -1;

            // A null lamp returns -1 before any transaction is started.
            if (lamp == null)
            {
                return -1;
            }

            // A missing UpdateGUID is filled on both paths before the transaction starts, so a
            // rollback does not undo this change to the object.
            if (String.IsNullOrEmpty(lamp.UpdateGUID))
            {
                lamp.UpdateGUID = Guid.NewGuid().ToString();
            }

            int nodeID;

            // newNode selects between creating a fresh node with all links and updating an
            // existing node by deleting and rebuilding its links; both return the node ID or -1.
            if (newNode)
            {
                // Everything below runs in one transaction; any exception, including those from
                // the other repositories, lands in the catch block, which rolls back and returns
                // -1.
                BeginTransaction();
                try
                {
                    // A new node gets a new GUID: only the first DialDefined Information of the
                    // GUID type has its Content replaced, because of the break. With that fresh
                    // content, CheckInformationInDB below finds no match and a new Information row
                    // is inserted for it.
                    foreach (Information info in lamp.Infos)
                    {
                        if (info.DialDefined == 1 && info.InformationTypeID == (int)StructureEnums.InformationTypes.GUID)
                        {
                            info.Content = Guid.NewGuid().ToString();
                            break;
                        }
                    }

                    id = lamp.ID;
                    // CreateNewNode signals failure with -1, which is turned into a bare Exception
                    // and so reported with message code 0.
                    nodeID = sRepo.CreateNewNode((int)StructureEnums.NodeTypes.Lamp, (int)StructureEnums.NodeSubTypes.Geometry, string.Empty, true);
                    if (nodeID == -1)
                    {
                        throw new Exception();
                    }
                    // From here on lamp.ID holds the new node ID, and every link below uses it as
                    // the parent.
                    lamp.ID = nodeID;
                    sRepo.CreateLinkIfNotExists((int)HeadNodeIDs.Lamps, StructureEnums.TableNames.Node, lamp.ID, StructureEnums.TableNames.Node);
                    #region new
                    //Node - Lamptype link erstellen

                    if (lamp.LampTypeID != -1)
                    {
                        // A LampTypeID of -1 means no lamp type. Any other value must name an
                        // existing Category node of sub type LampType; any other NodeResult aborts
                        // the save with ReferenceNotFoundException, reported as message code 2.
                        if (sRepo.AssertNodeInDB(lamp.LampTypeID, (int)StructureEnums.NodeTypes.Category, (int)StructureEnums.NodeSubTypes.LampType, false, true) != DBA.NodeResult.Success)
                        {
                            throw new ReferenceNotFoundException("LampTypeNode check failed!");
                        }
                        sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, lamp.LampTypeID, StructureEnums.TableNames.Node);
                    }

                    //Spectrum - Link erstellen

                    if (lamp.SpectrumRef != null)
                    {
                        // A returned spectrum with ID -1 means it is not stored yet. It is then
                        // saved only when it carries a real ID, a label, CSV type and non-empty
                        // content; otherwise the save fails with "Spectrum not found."
                        if (specRepo.GetSpectrum(lamp.SpectrumRef.ID, true).ID == -1)
                        {
                            if ((lamp.SpectrumRef.ID != -1) && (!string.IsNullOrEmpty(lamp.SpectrumRef.Label)) && (lamp.SpectrumRef.Type == (int)SpectrumContentTypes.CSV) && (!string.IsNullOrEmpty(lamp.SpectrumRef.Content)))
                            {
                                if (!specRepo.SaveSpectrum(lamp.SpectrumRef, true))
                                {
                                    throw new ReferenceNotFoundException("Spectrum could not be saved.");
                                }
                                // A successful inline spectrum save is reported as debug message
                                // code 1 through this repository's OnOperationDebug, while
                                // failures go through RepositoryStorage.OnOperationFailed.
                                DBAEventArgs opEvent = new DBAEventArgs();
                                opEvent.MessageCode = 1;
                                opEvent.Message = "Spectrum saved during lamp creation!";
                                opEvent.MethodeName = "SaveLamp";
                                opEvent.ThrownException = null;
                                OnOperationDebug(opEvent);
                            }
                            else
                            {
                                throw new ReferenceNotFoundException("Spectrum not found.");
                            }
                        }

                        // The link is created whether the spectrum already existed or was just
                        // saved.
                        sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, lamp.SpectrumRef.ID, StructureEnums.TableNames.Spectrum);
                    }

                    //Group - Link erstellen

                    foreach (Group gr in lamp.Groups)
                    {
                        // Groups are only linked, never written: a single group with LinkOnly
                        // false throws and rolls back the whole save, so callers must set LinkOnly
                        // on every group.
                        if (gr.LinkOnly)
                        {
                            sRepo.CreateLinkIfNotExists(nodeID, StructureEnums.TableNames.Node, gr.ID, StructureEnums.TableNames.Node);
                        }
                        else
                        {
                            throw new Exception("Groups should not be saved while lamp is saved. Groups should be linked");
                        }
                    }

                    //LampMF
                    if (lamp.LampMFs != null && lamp.LampMFs.Count > 0)
                    {
                        foreach (LampMF lampMF in lamp.LampMFs)
                        {
                            // Each LampMF is matched by value and its ID overwritten with the
                            // result. Example: two lamps with BurningTime 1000, LMF 0.9 and SF
                            // 0.95 both end up linked to the same LampMF row; a value set not yet
                            // stored gets a new ID and an insert.
                            lampMF.ID = CheckLampMFInDB(lampMF, true);
                            if (lampMF.ID == DBConstants.NoID)
                            {
                                //SaveLampMF
                                lampMF.ID = sRepo.GetNextFreeId("LampMF", true);
                                // When the insert returns false the LampMF stays unlinked and the
                                // loop continues without raising an error.
                                if (SaveLampMF(lampMF))
                                {
                                    //...and create its link
                                    sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, lampMF.ID, StructureEnums.TableNames.LampMF);
                                }
                            }
                            else
                            {
                                //create its link
                                sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, lampMF.ID, StructureEnums.TableNames.LampMF);
                            }
                        }
                    }

                    //File - Link
                    lamp.Files.ForEach(file =>
                    {
                        // Each non-null file's ID is set to -1 before SaveFileList receives the
                        // list; null entries are left in place and passed on. The change is made
                        // on the caller's File objects and is not undone by a rollback.
                        if (file != null)
                        {
                            file.ID = -1;
                        }
                    });
                    fileRepo.SaveFileList(lamp.ID, lamp.Files, true);
                    #endregion

                    //Information - Links erstellen
                    int infoID;
                    int nextInfoID;
                    foreach (Information info in lamp.Infos)
                    {
                        // CheckInformationInDB returns -1 when no identical row exists; then a new
                        // ID is allocated, written onto info, the row saved and linked. Otherwise
                        // the existing row is linked and info.ID keeps its previous value.
                        infoID = sRepo.CheckInformationInDB(info, true);
                        if (infoID == -1)
                        {
                            nextInfoID = sRepo.GetNextFreeId("Information", true);
                            info.ID = nextInfoID;
                            sRepo.SaveInformation(info);
                            sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, info.ID, StructureEnums.TableNames.Information);
                        }
                        else
                        {
                            sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, infoID, StructureEnums.TableNames.Information);
                        }

                    }

                    //LanguageDependentInformation - Links erstellen
                    int ldiID;
                    int nextLDiID;
                    foreach (LanguageDependentInformation ldi in lamp.LangDepInfos)
                    {
                        // Same reuse-or-insert pattern as for Information; TypeName is passed
                        // along to CreateLinkIfNotExists.
                        ldiID = sRepo.CheckLanguageDependentInformationInDB(ldi, true);
                        if (ldiID == -1)
                        {
                            nextLDiID = sRepo.GetNextFreeId("LanguageDependentInfo", true);
                            ldi.ID = nextLDiID;
                            sRepo.SaveLanguageDependentInformation(ldi);
                            sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, ldi.ID, StructureEnums.TableNames.LanguageDependentInfo, ldi.TypeName);
                        }
                        else
                        {
                            sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, ldiID, StructureEnums.TableNames.LanguageDependentInfo, ldi.TypeName);
                        }
                    }

                    //LampData - Link erstellen

                    int nextLampDataID = sRepo.GetNextFreeId("LampData", true);
                    // A new node always gets a new LampData row, even if lamp.LampData.ID already
                    // referred to an existing one, so the new lamp never shares LampData with its
                    // source. A null LampData throws here and ends in the catch block.
                    lamp.LampData.ID = nextLampDataID;
                    SaveLampData(lamp.LampData);
                    sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, lamp.LampData.ID, StructureEnums.TableNames.LampData);

                    // Commits and returns the new node ID, which also stays on lamp.ID.
                    EndTransaction();
                    return lamp.ID;
                }
                catch (Exception ex)
                {
                    // Failures are reported as code 0, or 2 for ReferenceNotFoundException, then
                    // rolled back. lamp.ID gets its original value back, but IDs already written
                    // onto Information, LampMF, file and LampData objects keep their new values.
                    DBAEventArgs opEvent = new DBAEventArgs();
                    opEvent.MessageCode = 0;
                    if (ex is ReferenceNotFoundException)
                    {
                        opEvent.MessageCode = 2;
                    }
                    opEvent.Message = ex.Message;
                    opEvent.ThrownException = ex;
                    opEvent.MethodeName = "SaveLamp";
                    storage.OnOperationFailed(opEvent);
                    RollBackTransaction();
                    lamp.ID = id;

                    return -1;

                }
            }
            else
            {
                // An update needs a non-negative node ID; this check runs before the transaction
                // and outside the try block, so the exception reaches the caller instead of
                // becoming -1.
                if (lamp.ID < 0)
                {
                    throw new Exception("Update failed: Invalid node id " + lamp.ID);
                }

                BeginTransaction();
                try
                {
                    // NodeMarkedDeleted leads to an undelete inside this transaction, NodeNotFound
                    // to re-inserting a Node row under the same ID, and any other non-success
                    // result aborts with ReferenceNotFoundException.
                    DBA.NodeResult nodeRes = sRepo.AssertNodeInDB(lamp.ID, (int)NodeTypes.Lamp, (int)NodeSubTypes.Geometry, true, true);
                    if (nodeRes == DBA.NodeResult.NodeMarkedDeleted)
                    {
                        if (!UndeleteLamp(lamp.ID, true))
                        {
                            throw new Exception("LampNode is marked deleted, undelete failed!");
                        }
                    }
                    else if (nodeRes == DBA.NodeResult.NodeNotFound)
                    {
                        // The node is recreated with its old ID and fixed Lamp/Geometry types, so
                        // links written below under lamp.ID point at a real node again.
                        string sqlQry = "INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID) VALUES ([LampID:], [NodeTypeID:], [NodeSubTypeID:])";
                        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parCollection = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        OleDatabaseCommandParameter idParam = new OleDatabaseCommandParameter("LampID", OleDbType.Integer, lamp.ID);
                        OleDatabaseCommandParameter typeParam = new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.Lamp);
                        OleDatabaseCommandParameter subtypeParam = new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, (int)NodeSubTypes.Geometry);
                        parCollection.Add(idParam);
                        parCollection.Add(typeParam);
                        parCollection.Add(subtypeParam);

                        // Anything other than one inserted row aborts with a bare Exception,
                        // reported as code 0.
                        if (ExecuteDBNonQuery(sqlQry, parCollection, true) != 1)
                        {
                            throw new Exception();
                        }

                        DBAEventArgs opEvent = new DBAEventArgs();
                        opEvent.MessageCode = 1;
                        opEvent.Message = "LampNode recreated";
                        opEvent.MethodeName = "SaveLamp";
                        opEvent.ThrownException = null;
                        OnOperationDebug(opEvent);
                    }
                    else if (nodeRes != DBA.NodeResult.Success)
                    {
                        throw new ReferenceNotFoundException("Lamp node check failed!");
                    }

                    // All spectrum links are removed first and then recreated from SpectrumRef, so
                    // a null SpectrumRef leaves the lamp without a spectrum link; the save
                    // conditions match the new-node path.
                    sRepo.DeleteLinkByChildType(lamp.ID, (int)TableNames.Spectrum, true);
                    if (lamp.SpectrumRef != null)
                    {
                        if (specRepo.GetSpectrum(lamp.SpectrumRef.ID, true).ID == -1)
                        {
                            if ((lamp.SpectrumRef.ID != -1) && (!string.IsNullOrEmpty(lamp.SpectrumRef.Label)) && (lamp.SpectrumRef.Type == (int)SpectrumContentTypes.CSV) && (!string.IsNullOrEmpty(lamp.SpectrumRef.Content)))
                            {
                                if (!specRepo.SaveSpectrum(lamp.SpectrumRef, true))
                                {
                                    throw new ReferenceNotFoundException("Spectrum could not be saved.");
                                }
                                DBAEventArgs opEvent = new DBAEventArgs();
                                opEvent.MessageCode = 1;
                                opEvent.Message = "Spectrum saved during lamp creation!";
                                opEvent.MethodeName = "SaveLamp";
                                opEvent.ThrownException = null;
                                OnOperationDebug(opEvent);
                            }
                            else
                            {
                                throw new ReferenceNotFoundException("Spectrum not found.");
                            }
                        }

                        sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, lamp.SpectrumRef.ID, StructureEnums.TableNames.Spectrum);
                    }


                    //LampMF
                    sRepo.DeleteLinkByChildType(lamp.ID, (int)TableNames.LampMF, true);
                    // LampMF links were just removed, so the set is rebuilt from lamp.LampMFs with
                    // the same value-matching as the new-node path; a null or empty list leaves
                    // the lamp without LampMF links.
                    if (lamp.LampMFs != null && lamp.LampMFs.Count > 0)
                    {
                        foreach (LampMF lampMF in lamp.LampMFs)
                        {
                            lampMF.ID = CheckLampMFInDB(lampMF, true);
                            if (lampMF.ID == DBConstants.NoID)
                            {
                                //SaveLampMF
                                lampMF.ID = sRepo.GetNextFreeId("LampMF", true);
                                if (SaveLampMF(lampMF))
                                {
                                    //...and create its link
                                    sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, lampMF.ID, StructureEnums.TableNames.LampMF);
                                }
                            }
                            else
                            {
                                //create link
                                sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, lampMF.ID, StructureEnums.TableNames.LampMF);
                            }
                        }
                    }

                    // Lamp-type links are removed and, when LampTypeID is not -1, recreated after
                    // the same category check as for a new node.
                    sRepo.DeleteNodeLinkByChildNodeType(lamp.ID, (int)NodeTypes.Category, (int)NodeSubTypes.LampType, true);
                    if (lamp.LampTypeID != -1)
                    {
                        if (sRepo.AssertNodeInDB(lamp.LampTypeID, (int)StructureEnums.NodeTypes.Category, (int)StructureEnums.NodeSubTypes.LampType, false, true) != DBA.NodeResult.Success)
                        {
                            throw new ReferenceNotFoundException("LampTypeNode check failed!");
                        }
                        sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, lamp.LampTypeID, StructureEnums.TableNames.Node);
                    }

                    ////File - Link erstellen
                    fileRepo.SaveFileList(lamp.ID, lamp.Files, true);
                    ////Information - Links erstellen
                    sRepo.DeleteAllInfoLinks(lamp.ID, true);
                    // Information links are all removed and then rebuilt from lamp.Infos, reusing
                    // identical rows, so afterwards the links match the list exactly. Unlike the
                    // new-node path, file IDs are not reset before the SaveFileList call above.
                    int infoID;
                    int nextInfoID;
                    foreach (Information info in lamp.Infos)
                    {
                        infoID = sRepo.CheckInformationInDB(info, true);
                        if (infoID == -1)
                        {
                            nextInfoID = sRepo.GetNextFreeId("Information", true);
                            info.ID = nextInfoID;
                            sRepo.SaveInformation(info);
                            sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, info.ID, StructureEnums.TableNames.Information);
                        }
                        else
                        {
                            sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, infoID, StructureEnums.TableNames.Information);
                        }

                    }

                    ////LanguageDependentInformation - Links erstellen
                    sRepo.DeleteAllLangDepInfoLinks(lamp.ID, true);
                    // Same delete-and-rebuild for language-dependent information, with TypeName
                    // passed to each link.
                    int ldiID;
                    int nextLDiID;
                    foreach (LanguageDependentInformation ldi in lamp.LangDepInfos)
                    {
                        ldiID = sRepo.CheckLanguageDependentInformationInDB(ldi, true);
                        if (ldiID == -1)
                        {
                            nextLDiID = sRepo.GetNextFreeId("LanguageDependentInfo", true);
                            ldi.ID = nextLDiID;
                            sRepo.SaveLanguageDependentInformation(ldi);
                            sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, ldi.ID, StructureEnums.TableNames.LanguageDependentInfo, ldi.TypeName);
                        }
                        else
                        {
                            sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, ldiID, StructureEnums.TableNames.LanguageDependentInfo, ldi.TypeName);
                        }
                    }

                    ////Group - Link erstellen
                    groupRepo.DeleteAllGroupLinks(lamp.ID, true);

                    // GroupRepository removes the old group links first; the LinkOnly rule is the
                    // same as for a new node.
                    foreach (Group gr in lamp.Groups)
                    {
                        if (gr.LinkOnly)
                        {
                            sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, gr.ID, StructureEnums.TableNames.Node);
                        }
                        else
                        {
                            throw new Exception("Groups should not be saved while lamp is saved. Groups should be linked");
                        }
                    }


                    //LampData - Link erstellen
                    int oldLampDataID = lamp.LampData.ID;
                    // UpdateLampData may replace LampData.ID when the row is shared, so the ID is
                    // captured beforehand. Example: old ID 40 shared by two lamps becomes 57; the
                    // link to 40 is deleted and one to 57 created, while the other lamp keeps 40.
                    if (!UpdateLampData(lamp.LampData))
                    {
                        if (lamp.LampData != null && lamp.LampData.ID != -1)
                        {
                            SaveLampData(lamp.LampData);
                        }
                        // Reaching this throw sends control to the catch block, which reports code
                        // 2 and rolls back the whole update.
                        throw new ReferenceNotFoundException("LampData not found!");
                    }
                    if (lamp.LampData.ID != oldLampDataID)
                    {
                        sRepo.DeleteLink(lamp.ID, StructureEnums.TableNames.Node, oldLampDataID, StructureEnums.TableNames.LampData, true);
                    }
                    // In the unshared case the link usually exists already, and
                    // CreateLinkIfNotExists leaves it in place.
                    sRepo.CreateLinkIfNotExists(lamp.ID, StructureEnums.TableNames.Node, lamp.LampData.ID, StructureEnums.TableNames.LampData);

                    EndTransaction();
                    return lamp.ID;
                }
                catch (Exception ex)
                {
                    // Same reporting and rollback as the new-node path; lamp.ID is not restored
                    // here because this path never changes it.
                    DBAEventArgs opEvent = new DBAEventArgs();
                    opEvent.MessageCode = 0;
                    if (ex is ReferenceNotFoundException)
                    {
                        opEvent.MessageCode = 2;
                    }
                    opEvent.Message = ex.Message;
                    opEvent.ThrownException = ex;
                    opEvent.MethodeName = "SaveLamp";
                    storage.OnOperationFailed(opEvent);
                    RollBackTransaction();

                    return -1;
                }
            }
        }

        /// <summary>
        /// Gets the NodeID of the FileNode in the NodeLinks of the Lamp Node with the given nodeID.
        /// </summary>
        /// <param name="lampNodeID"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public int GetLampPhotometryFileNodeID(int lampNodeID, bool transaction)
        {
            // Finds the File node of sub type LampPhotFile reached from the lamp through NodeLink
            // (not Link); parameters follow the placeholder order of the WHERE clause.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter lampNodeIDParam = new OleDatabaseCommandParameter("LampNodeID", OleDbType.Integer, lampNodeID);
            OleDatabaseCommandParameter nodeTypeIDParam = new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.File);
            OleDatabaseCommandParameter nodeSubTypeIDParam = new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, (int)NodeSubTypes.LampPhotFile);
            parameters.Add(lampNodeIDParam);
            parameters.Add(nodeTypeIDParam);
            parameters.Add(nodeSubTypeIDParam);

            DataTable fileNodeIDTable = ExecuteDBQuery(@"SELECT FileNode.ID AS FileNodeID
            FROM (Node INNER JOIN NodeLink ON Node.ID = NodeLink.ParentID) INNER JOIN Node AS FileNode ON NodeLink.ChildID = FileNode.ID
            WHERE (((Node.ID)=[LampNodeID:]) AND ((FileNode.NodeTypeID)=[NodeTypeID:]) AND ((FileNode.NodeSubTypeID)=[NodeSubTypeID:]))", parameters, transaction);

            // Only the first match is returned; -1 means the lamp has no such file node.
            if (fileNodeIDTable.Rows.Count > 0)
            {
                return Convert.ToInt32(fileNodeIDTable.Rows[0]["FileNodeID"]);
            }

            return -1;
        }


        /// <summary>
        /// Marks the given lampNode as deleted.
        /// </summary>
        /// <param name="nodeID"></param>
        /// <param name="removeLinks"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public bool DeleteLamp(int nodeID, bool removeLinks, bool transaction = true)
        {
            // Marks the node deleted by linking it to one shared Information row of type
            // MarkedDeleted with MarkedDeletedValue as content; GetLampList and GetDeletedLampList
            // look for exactly that content and type.
            StructureRepository sRepo = Locator.Resolve<StructureRepository>();

            // The flag decides whether this method opens, commits and rolls back its own
            // transaction; with false the caller owns it. The inner calls pass true regardless of
            // the flag.
            if (transaction)
            {
                BeginTransaction();
            }

            try
            {
                //Information erstellen
                int infoID;
                int nextInfoID;

                Information newInfo = new Information();
                newInfo.Content = ((int)NodeMarkings.MarkedDeletedValue).ToString();
                newInfo.DialDefined = 1;
                newInfo.InformationTypeID = (int)StructureEnums.InformationTypes.MarkedDeleted;
                infoID = sRepo.CheckInformationInDB(newInfo, true);
                newInfo.ID = infoID;
                // The marker row is created only once; later deletions find it through
                // CheckInformationInDB and reuse its ID, so many nodes link to one row.
                if (infoID == -1)
                {
                    nextInfoID = sRepo.GetNextFreeId("Information", true);
                    newInfo.ID = nextInfoID;
                    sRepo.SaveInformation(newInfo);
                }

                //Link erstellen
                sRepo.CreateLinkIfNotExists(nodeID, StructureEnums.TableNames.Node, newInfo.ID, StructureEnums.TableNames.Information);

                // removeLinks deletes every NodeLink row in which the lamp is the child, detaching
                // it from all parents; rows where it is the parent are kept.
                if (removeLinks)
                {
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parcoll = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    OleDatabaseCommandParameter cpar = new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, nodeID);
                    parcoll.Add(cpar);
                    ExecuteDBNonQuery("DELETE FROM NodeLink WHERE ChildID=[ChildID:]", parcoll, true);
                }
                if (transaction)
                {
                    EndTransaction();
                }

                return true;
            }
            catch (Exception ex)
            {
                // Errors are written to the console and turned into false; with transaction true
                // the work is rolled back first.
                Console.WriteLine(ex.TargetSite + ": " + ex.Message);
                if (transaction)
                {
                    RollBackTransaction();
                }
                return false;
            }
        }


        /// <summary>
        /// Sets the MarkDeleted flag of an lamp to 0.
        /// </summary>
        /// <param name="nodeID"></param>
        /// <returns></returns>
        public bool UndeleteLamp(int nodeID)
        {
            // Looks up the shared marked-deleted Information row and deletes only this node's link
            // to it, so other deleted nodes stay marked. Runs in its own transaction.
            StructureRepository sRepo = Locator.Resolve<StructureRepository>();

            BeginTransaction();
            try
            {
                int infoID;
                Information newInfo = new Information();
                newInfo.Content = ((int)NodeMarkings.MarkedDeletedValue).ToString();
                newInfo.DialDefined = 1;
                newInfo.InformationTypeID = (int)StructureEnums.InformationTypes.MarkedDeleted;
                infoID = sRepo.CheckInformationInDB(newInfo, true);

                sRepo.DeleteLink(nodeID, infoID, TableNames.Information, true);

                EndTransaction();

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.TargetSite + ": " + ex.Message);
                RollBackTransaction();

                return false;
            }
        }

        /// <summary>
        /// Sets the MarkDeleted flag of an lamp to 0.
        /// </summary>
        /// <param name="nodeID"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public bool UndeleteLamp(int nodeID, bool transaction)
        {
            // Same work as the overload above but opens no transaction, forwarding the flag
            // instead; SaveLamp calls it inside its own transaction.
            StructureRepository sRepo = Locator.Resolve<StructureRepository>();

            try
            {
                int infoID;
                Information newInfo = new Information();
                newInfo.Content = ((int)NodeMarkings.MarkedDeletedValue).ToString();
                newInfo.DialDefined = 1;
                newInfo.InformationTypeID = (int)StructureEnums.InformationTypes.MarkedDeleted;
                infoID = sRepo.CheckInformationInDB(newInfo, transaction);

                sRepo.DeleteLink(nodeID, infoID, TableNames.Information, transaction);

                return true;
            }
            catch
            {
                // Any exception becomes false; SaveLamp converts that into an exception of its
                // own, which rolls back its transaction.
                return false;
            }
        }

        /// <summary>
        /// Deletes all LampMF with the given IDs.
        /// </summary>
        /// <param name="lampMFIDs"></param>
        /// <param name="transaction"></param>
        public void DeleteLampMF(List<int> lampMFIDs, bool transaction)
        {
            // The IDs are joined into a comma list for an IN clause. Example: [3, 7] gives "3,7,"
            // and after TrimEnd "3,7", so the statement reads DELETE FROM LampMF WHERE ID In
            // (3,7). An empty list runs no statement.
            if ((lampMFIDs.Count > 0))
            {
                string IDs = string.Empty;

                foreach (int id in lampMFIDs)
                {
                    IDs = IDs + id + ",";
                }

                IDs = IDs.TrimEnd(',');

                if (IDs == string.Empty)
                {
                    return;
                }

                string sqlQry = "DELETE FROM LampMF WHERE ID In (" + IDs + ")";

                ExecuteDBNonQuery(sqlQry, null, transaction);
            }
        }

        /// <summary>
        /// Gets all lamps from the given equipment.
        /// </summary>
        /// <param name="equipmentId"></param>
        /// <param name="useTransaction"></param>
        /// <returns></returns>
        public IList<LampGeometry> GetEquipmentLamps(int equipmentId, bool useTransaction)
        {
            // Walks the nodes returned by GetTopNodes for the equipment and their sub-nodes; a
            // Lamp/Geometry sub-node is loaded directly, a Module is searched one level further.
            // Lamps deeper than that are not collected.
            StructureRepository structureRepo = Locator.Resolve<StructureRepository>();
            List<LampGeometry> equipmentLamps = new List<LampGeometry>();

            foreach (Node productNode in structureRepo.GetTopNodes(equipmentId, useTransaction))
            {
                foreach (Node moduleOrLamp in structureRepo.GetSubNodes(productNode.Id, useTransaction))
                {
                    if (moduleOrLamp.Type == NodeTypes.Lamp && moduleOrLamp.SubType == NodeSubTypes.Geometry)
                    {
                        // Each lamp is loaded in full with language 0 through the file cache
                        // wrapper; a lamp reachable through two modules is added twice.
                        LampGeometry lamp = GetLampUsingFileCache(moduleOrLamp.Id, 0, useTransaction);
                        equipmentLamps.Add(lamp);
                    }
                    else if (moduleOrLamp.Type == NodeTypes.Module)
                    {
                        foreach (Node subNode in structureRepo.GetSubNodes(moduleOrLamp.Id, useTransaction))
                        {
                            if (subNode.Type == NodeTypes.Lamp && subNode.SubType == NodeSubTypes.Geometry)
                            {
                                LampGeometry lamp = GetLampUsingFileCache(subNode.Id, 0, useTransaction);
                                equipmentLamps.Add(lamp);
                            }
                        }
                    }
                }
            }

            return equipmentLamps;
        }

        /// <summary>
        /// Gets the LampPhotometery for the given lampNodeID.
        /// </summary>
        /// <param name="lampNodeID"></param>
        /// <param name="langID"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public File GetLampPhotometry(int lampNodeID, int langID, bool transaction)
        {
            // Loads the lamp's photometry file: the File node is reached through NodeLink, its
            // FileName through a Link row of table type File, and the content through
            // FileName.FileContentID. Parameters follow the placeholder order in the WHERE clause.
            StructureRepository sRepo = Locator.Resolve<StructureRepository>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter nodeTypeIDParam = new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.File);
            OleDatabaseCommandParameter nodeSubTypeIDParam = new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, (int)NodeSubTypes.LampPhotFile);
            OleDatabaseCommandParameter lampNodeIDParam = new OleDatabaseCommandParameter("LampNodeID", OleDbType.Integer, lampNodeID);
            OleDatabaseCommandParameter tableNameIDParam = new OleDatabaseCommandParameter("TableNameID", OleDbType.Integer, (int)TableNames.File);
            parameters.Add(nodeTypeIDParam);
            parameters.Add(nodeSubTypeIDParam);
            parameters.Add(lampNodeIDParam);
            parameters.Add(tableNameIDParam);

            DataTable resultTable = ExecuteDBQuery(@"SELECT FileNode.ID AS FileNodeID, FileName.ID AS FileNameID, FileName.Label, FileContent.ID AS FileContentID, FileContent.BinaryContent, FileContent.CheckSum
            FROM (Node INNER JOIN NodeLink ON Node.ID = NodeLink.ParentID) INNER JOIN (((Node AS FileNode INNER JOIN Link ON FileNode.ID = Link.ParentID) INNER JOIN FileName ON Link.ChildID = FileName.ID) INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) ON NodeLink.ChildID = FileNode.ID
            WHERE (((FileNode.NodeTypeID)=[NodeTypeID:]) AND ((FileNode.NodeSubTypeID)=[NodeSubTypeID:]) AND ((Node.ID)=[LampNodeID:]) AND ((Link.ChildTableNameID)=[TableNameID:]))", parameters, transaction);

            // Null when the lamp has no such file; otherwise only the first row is used.
            File result = null;
            if (resultTable.Rows.Count > 0)
            {
                int fileNodeID = Convert.ToInt32(resultTable.Rows[0]["FileNodeID"]);
                int fileNameID = Convert.ToInt32(resultTable.Rows[0]["FileNameID"]);
                int fileContentID = Convert.ToInt32(resultTable.Rows[0]["FileContentID"]);
                // These casts require non-null BinaryContent, CheckSum and Label; a DBNull in any
                // of them raises InvalidCastException.
                byte[] binaryContent = (byte[])resultTable.Rows[0]["BinaryContent"];
                string checkSum = (string)resultTable.Rows[0]["CheckSum"];
                string fileName = (string)resultTable.Rows[0]["Label"];

                result = new File(binaryContent);
                result.Checksum = checkSum;
                result.FileNameID = fileNameID;
                result.FileContentID = fileContentID;
                result.ID = fileNodeID;
                result.FileName = fileName;
                result.NodeType = (int)StructureEnums.NodeTypes.File;
                result.NodeSubType = (int)StructureEnums.NodeSubTypes.LampPhotFile;

                // Information and language-dependent info are read from the file node, not from
                // the lamp node, in the requested language.
                result.Infos = sRepo.GetInformationList(fileNodeID, transaction);
                result.LangDepInfos = sRepo.GetLanguageDependentInformationList(fileNodeID, langID, transaction);
            }

            return result;
        }

        /// <summary>
        /// Gets the LampData for the given nodeID.
        /// </summary>
        /// <param name="nodeID"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public LampDataObj GetLampData(int nodeID, bool transaction)
        {
            // Null is returned when the node has no LampData link; otherwise the first linked row
            // is used.
            LampDataObj result = null;

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter nodeIDParam = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID);
            OleDatabaseCommandParameter tableNameParam = new OleDatabaseCommandParameter("TableName", OleDbType.Integer, (int)TableNames.LampData);
            parameters.Add(nodeIDParam);
            parameters.Add(tableNameParam);

            DataTable resultTable = ExecuteDBQuery(@"SELECT LampData.ID, LampData.Load, LampData.Flux, LampData.ColorIndex, LampData.CorrectionFactor, LampData.LifeTime, LampData.CIELampTypeID, LampData.Manufacturer, LampData.ILCOS, LampData.Voltage, LampData.Socket, LampData.ControlGearType, LampData.IsAbsolutePhotometry,
            LampData.Efficacy, LampData.IntegratedBallast, LampData.ZVEI, LampData.UtilityFrequency, LampData.RequiredBallast, LampData.BeamAngle, 
            LampData.ColorTemp, LampData.IsHidden, LampData.Shape, LampData.Length,
            LampData.Width, LampData.Height, LampData.EnergyLabel, LampData.CurrentType, LampData.MaintenanceType
            FROM (LampData INNER JOIN Link ON LampData.ID = Link.ChildID) INNER JOIN Node ON Link.ParentID = Node.ID
            WHERE Node.ID=[NodeID:] AND Link.ChildTableNameID=[TableName:]", parameters, transaction);

            if (resultTable.Rows.Count > 0)
            {
                // The first nine columns are read without DBNull checks and throw on a null; from
                // Efficacy on, each column falls back to a default when null.
                int id = Convert.ToInt32(resultTable.Rows[0]["ID"]);
                double power = Convert.ToDouble(resultTable.Rows[0]["Load"]);
                double flux = Convert.ToDouble(resultTable.Rows[0]["Flux"]);
                int colorIndex = Convert.ToInt32(resultTable.Rows[0]["ColorIndex"]);
                double correctionFactor = Convert.ToDouble(resultTable.Rows[0]["CorrectionFactor"]);
                // LifeTime is bound as a double when saved but read through Convert.ToInt32, which
                // rounds to the nearest even integer: 1500.5 becomes 1500, 1501.5 becomes 1502.
                int lifeTime = Convert.ToInt32(resultTable.Rows[0]["LifeTime"]);
                int cieLampType = Convert.ToInt32(resultTable.Rows[0]["CIELampTypeID"]);
                string manufacturer = (string)resultTable.Rows[0]["Manufacturer"];
                string ilcos = (string)resultTable.Rows[0]["ILCOS"];
                double voltage = Convert.ToDouble(resultTable.Rows[0]["Voltage"]);
                string socket = (string)resultTable.Rows[0]["Socket"];
                // A null IsAbsolutePhotometry reads as false, and only the integer 1 reads as
                // true.
                bool isAbsolutePhotometry = resultTable.Rows[0]["IsAbsolutePhotometry"].GetType() != typeof(DBNull) && Convert.ToInt32(resultTable.Rows[0]["IsAbsolutePhotometry"]) == 1;
                double efficacy = 0.0;
                if (resultTable.Rows[0]["Efficacy"] != DBNull.Value)
                {
                    efficacy = Convert.ToDouble(resultTable.Rows[0]["Efficacy"]);
                }
                int integratedBallast = 0;
                if (resultTable.Rows[0]["IntegratedBallast"] != DBNull.Value)
                {
                    integratedBallast = Convert.ToInt32(resultTable.Rows[0]["IntegratedBallast"]);
                }
                string zvei = string.Empty;
                if (resultTable.Rows[0]["ZVEI"] != DBNull.Value)
                {
                    zvei = (string)resultTable.Rows[0]["ZVEI"];
                }
                // A null UtilityFrequency defaults to the text "0.0", while the other text columns
                // default to an empty string.
                string utilityFrequency = "0.0";
                if (resultTable.Rows[0]["UtilityFrequency"] != DBNull.Value)
                {
                    utilityFrequency = (string)resultTable.Rows[0]["UtilityFrequency"];
                }
                int requiredBallast = 0;
                if (resultTable.Rows[0]["RequiredBallast"] != DBNull.Value)
                {
                    requiredBallast = Convert.ToInt32(resultTable.Rows[0]["RequiredBallast"]);
                }
                double beamAngle = 0.0;
                if (resultTable.Rows[0]["BeamAngle"] != DBNull.Value)
                {
                    beamAngle = Convert.ToDouble(resultTable.Rows[0]["BeamAngle"]);
                }
                string colorTemperature = string.Empty;
                if (resultTable.Rows[0]["ColorTemp"] != DBNull.Value)
                {
                    colorTemperature = (string)resultTable.Rows[0]["ColorTemp"];
                }
                bool isHidden = false;
                if (resultTable.Rows[0]["IsHidden"] != DBNull.Value)
                {
                    isHidden = Convert.ToBoolean(resultTable.Rows[0]["IsHidden"]);
                }
                int shape = 0;
                if (resultTable.Rows[0]["Shape"] != DBNull.Value)
                {
                    shape = Convert.ToInt32(resultTable.Rows[0]["Shape"]);
                }
                double length = 0.0;
                if (resultTable.Rows[0]["Length"] != DBNull.Value)
                {
                    length = Convert.ToDouble(resultTable.Rows[0]["Length"]);
                }
                double width = 0.0;
                if (resultTable.Rows[0]["Width"] != DBNull.Value)
                {
                    width = Convert.ToDouble(resultTable.Rows[0]["Width"]);
                }
                double height = 0.0;
                if (resultTable.Rows[0]["Height"] != DBNull.Value)
                {
                    height = Convert.ToDouble(resultTable.Rows[0]["Height"]);
                }
                string energyLabel = string.Empty;
                if (resultTable.Rows[0]["EnergyLabel"] != DBNull.Value)
                {
                    energyLabel = (string)resultTable.Rows[0]["EnergyLabel"];
                }
                int currentType = 0;
                if (resultTable.Rows[0]["CurrentType"] != DBNull.Value)
                {
                    currentType = Convert.ToInt32(resultTable.Rows[0]["CurrentType"]);
                }
                int maintenanceType = 0;
                if (resultTable.Rows[0]["MaintenanceType"] != DBNull.Value)
                {
                    maintenanceType = Convert.ToInt32(resultTable.Rows[0]["MaintenanceType"]);
                }

                // The object is built only after every column read succeeded, so a failing
                // conversion leaves no half-filled result.
                result = new LampDataObj();
                result.ID = id;
                result.Power = power;
                result.Flux = flux;
                result.ColorIndex = colorIndex;
                result.CorrectionFactor = correctionFactor;
                result.LifeTime = lifeTime;
                result.CIELampType = cieLampType;
                result.Manufacturer = manufacturer;
                result.ILCOS = ilcos;
                result.Voltage = voltage;
                result.SocketType = socket;
                result.IsAbsolutePhotometry = isAbsolutePhotometry;
                result.Efficacy = efficacy;
                result.IntegratedBallast = integratedBallast;
                result.Zvei = zvei;
                result.UtilityFrequency = utilityFrequency;
                result.RequiredBallast = requiredBallast;
                result.BeamAngle = beamAngle;
                result.ColorTemperature = colorTemperature;
                result.IsHidden = isHidden;
                result.Shape = shape;
                result.Length = length;
                result.Width = width;
                result.Height = height;
                result.EnergyLabel = energyLabel;
                result.CurrentType = currentType;
                result.MaintenanceType = maintenanceType;
            }

            return result;
        }

        /// <summary>
        /// Gets the lamp with the given node ID.
        /// </summary>
        /// <param name="nodeID"></param>
        /// <param name="langID"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public LampGeometry GetLamp(int nodeID, int langID, bool transaction)
        {
            StructureRepository sRepo = Locator.Resolve<StructureRepository>();
            FileRepository fileRepo = Locator.Resolve<FileRepository>();
            SpectrumRepository specRepo = Locator.Resolve<SpectrumRepository>();
            GroupRepository groupRepo = Locator.Resolve<GroupRepository>();
            GeometryRepository geoRepo = Locator.Resolve<GeometryRepository>();
            DesignCategoryRepository dcRepo = Locator.Resolve<DesignCategoryRepository>();
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();

            // No existence check is made: for an unknown node ID the result still carries that ID,
            // with whatever the individual loaders return for it.
            LampGeometry result = new LampGeometry();
            //Node Geometry
            result.ID = nodeID;
            // Node type and sub type are read from the database rather than assumed, so a non-lamp
            // node ID yields its own types here.
            result.NodeType = (int)sRepo.GetNodeTypeId(nodeID, transaction);
            result.NodeSubType = (int)sRepo.GetNodeSubTypeId(nodeID, transaction);

            //Spectrum
            result.SpectrumRef = specRepo.GetSpectrumByNodeId(nodeID, transaction);

            //Informations
            result.Infos = sRepo.GetInformationList(nodeID, transaction);
            //Language dependent info
            result.LangDepInfos = sRepo.GetLanguageDependentInformationList(nodeID, langID, transaction);
            //LampType
            result.LampTypeID = dcRepo.GetLampTypeID(nodeID, transaction);
            //LampData
            result.LampData = GetLampData(nodeID, transaction);
            //LampMF
            result.LampMFs = GetLampMFList(nodeID, transaction);
            //LampModification
            geoRepo.GetGeometryModificationList(result, transaction);

            // ForUldUsageOnly is checked first and wins when both flags are set: it leaves groups
            // and files empty. WithoutGroups skips only groups; otherwise both are loaded.
            if (storage.ForUldUsageOnly)
            {
                result.Groups = new List<Group>();
                result.Files = new List<File>();
            }
            else if (storage.WithoutGroups)
            {
                result.Groups = new List<Group>();
                result.Files = fileRepo.GetFileList(result.ID, transaction);
            }
            else
            {
                //Groups
                result.Groups = groupRepo.GetNodeGroupList(nodeID, langID, transaction);
                //Files
                result.Files = fileRepo.GetFileList(result.ID, transaction);
            }

            return result;
        }

        /// <summary>
        /// Gets the lamp with the given node id without considering the lamp's groups.
        /// </summary>
        /// <param name="nodeID"></param>
        /// <param name="langID"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public LampGeometry GetLampWithoutGroups(int nodeID, int langID, bool transaction)
        {
            // Both flags are set before GetLamp, which reads WithoutGroups directly.
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();

            try
            {
                storage.UseFileContentCache = true;
                storage.WithoutGroups = true;
                return GetLamp(nodeID, langID, transaction);
            }
            finally
            {
                // The finally block sets both flags to false whatever they held before the call,
                // also when GetLamp throws.
                storage.UseFileContentCache = false;
                storage.WithoutGroups = false;
            }
        }

        /// <summary>
        /// Like GetLamp() but allows cached extraction of files by temporary storing the file contents.
        /// </summary>
        /// <param name="nodeID"></param>
        /// <param name="langID"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public LampGeometry GetLampUsingFileCache(int nodeID, int langID, bool transaction)
        {
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();
            // The previous value is saved so a nested call leaves an outer caller's cache setting
            // intact. There is no finally: if GetLamp throws, the restore line is skipped and the
            // flag stays true.
            bool usedCachedValue = storage.UseFileContentCache;

            storage.UseFileContentCache = true;
            LampGeometry result = GetLamp(nodeID, langID, transaction);
            storage.UseFileContentCache = usedCachedValue;

            return result;
        }

        /// <summary>
        /// Gets the LampMF list for the given lamp node.
        /// </summary>
        /// <param name="parentID"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public List<LampMF> GetLampMFList(int parentID, bool transaction)
        {
            List<LampMF> result = new List<LampMF>();

            int lampNodeID = parentID;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter nodeIDParam = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, lampNodeID);
            OleDatabaseCommandParameter tableNameIDParameter = new OleDatabaseCommandParameter("TableNameID", OleDbType.Integer, (int)TableNames.LampMF);
            parameters.Add(nodeIDParam);
            parameters.Add(tableNameIDParameter);

            // Only link rows of table type LampMF are read here; each LampMF is then loaded with
            // its own query.
            DataTable resultTable = ExecuteDBQuery(@"SELECT Link.ChildID
            FROM Link
            WHERE Link.ParentID=[NodeID:] AND Link.ChildTableNameID=[TableNameID:]", parameters, transaction);

            int cnt = resultTable.Rows.Count;
            int i;
            for (i = 0; i <= cnt - 1; i++)
            {
                int lampMFID = Convert.ToInt32(resultTable.Rows[i]["ChildID"]);
                // GetLampMF returns null for a dangling link, which is left out of the list.
                LampMF lampMF = GetLampMF(lampMFID, transaction);
                if (lampMF != null)
                {
                    result.Add(lampMF);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the photometry data for the given lamp node.
        /// </summary>
        /// <param name="nodeID"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public PhotometryData GetPhotoData(int nodeID, bool transaction)
        {
            // Null when the node has no PhotometryData link; otherwise the first linked row is
            // mapped.
            PhotometryData result = null;

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter nodeIDParam = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeID);
            OleDatabaseCommandParameter tableNameParam = new OleDatabaseCommandParameter("PhotometryDataTableNameID", OleDbType.Integer, (int)TableNames.PhotometryData);

            parameters.Add(nodeIDParam);
            parameters.Add(tableNameParam);

            // The ON clause repeats the same condition five times, which behaves like a single
            // Node.ID = Link.ParentID join.
            DataTable resultTable = ExecuteDBQuery(@"SELECT PhotometryData.ID, PhotometryData.PosX, PhotometryData.PosY, PhotometryData.PosZ, PhotometryData.RotX, PhotometryData.RotY, PhotometryData.RotZ, PhotometryData.LumDistTypeID, PhotometryData.DimValue, PhotometryData.Emergency, PhotometryData.CIELightEmittingObjTypeID, PhotometryData.ParasiticPower, PhotometryData.FluxCorrectionFactor, PhotometryData.LampCanOverridePhotometry, PhotometryData.LampUpdateFlag, PhotometryData.LDTInsertionSide
            FROM (Node INNER JOIN Link ON (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID) AND (Node.ID = Link.ParentID)) INNER JOIN PhotometryData ON Link.ChildID = PhotometryData.ID
            WHERE Node.ID=[NodeID:] AND Link.ChildTableNameID=[PhotometryDataTableNameID:]", parameters, transaction);


            if (resultTable.Rows.Count > 0)
            {
                result = new PhotometryData();
                result.ID = Convert.ToInt32(resultTable.Rows[0]["ID"]);
                result.PosX = Convert.ToDouble(resultTable.Rows[0]["PosX"]);
                result.PosY = Convert.ToDouble(resultTable.Rows[0]["PosY"]);
                result.PosZ = Convert.ToDouble(resultTable.Rows[0]["PosZ"]);
                result.RotX = Convert.ToDouble(resultTable.Rows[0]["RotX"]);
                result.RotY = Convert.ToDouble(resultTable.Rows[0]["RotY"]);
                result.RotZ = Convert.ToDouble(resultTable.Rows[0]["RotZ"]);
                result.LumDistType = Convert.ToInt32(resultTable.Rows[0]["LumDistTypeID"]);
                result.DimValue = Convert.ToDouble(resultTable.Rows[0]["DimValue"]);
                // Emergency and LampCanOverridePhotometry are cast directly to bool, so a DBNull
                // in either throws InvalidCastException.
                result.Emergency = (bool)resultTable.Rows[0]["Emergency"];
                result.CIELightEmittingObjTypeID = Convert.ToInt32(resultTable.Rows[0]["CIELightEmittingObjTypeID"]);
                result.ParasiticPower = Convert.ToDouble(resultTable.Rows[0]["ParasiticPower"]);
                result.FluxCorrectionFactor = Convert.ToDouble(resultTable.Rows[0]["FluxCorrectionFactor"]);
                result.LampCanOverridePhotometry = (bool)resultTable.Rows[0]["LampCanOverridePhotometry"];
                result.LampUpdateFlag = Convert.ToInt32(resultTable.Rows[0]["LampUpdateFlag"]);
                result.LDTInsertionSide = Convert.ToInt32(resultTable.Rows[0]["LDTInsertionSide"]);
            }

            return result;
        }

        /// <summary>
        /// Gets the lamp mf with the given ID.
        /// </summary>
        /// <param name="lampMFID"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public LampMF GetLampMF(int lampMFID, bool transaction)
        {
            // Null when no row has this ID; the ID of the result comes from the argument, not from
            // the row.
            LampMF result = null;

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter idParam = new OleDatabaseCommandParameter("ID", OleDbType.Integer, lampMFID);
            parameters.Add(idParam);

            DataTable resultTable = ExecuteDBQuery(@"SELECT ID, BurningTime, LumenMaintenanceFactor, SurvivalFactor
            FROM LampMF WHERE ID = [ID:]", parameters, transaction);

            if (resultTable.Rows.Count > 0)
            {
                result = new LampMF();
                result.ID = lampMFID;
                result.BurningTime = Convert.ToDouble(resultTable.Rows[0]["BurningTime"]);
                result.LumenMaintenanceFactor = Convert.ToDouble(resultTable.Rows[0]["LumenMaintenanceFactor"]);
                result.SurvivalFactor = Convert.ToDouble(resultTable.Rows[0]["SurvivalFactor"]);
            }

            return result;
        }

        /// <summary>
        /// Gets all lamp types.
        /// </summary>
        /// <param name="langID"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public List<LanguageDependentInformation> GetLampTypeList(int langID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter nodeTypeIDParam = new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)StructureEnums.NodeTypes.Category);
            OleDatabaseCommandParameter nodeSubTypeIDParam = new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, (int)StructureEnums.NodeSubTypes.LampType);
            OleDatabaseCommandParameter langIDParam = new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID);
            OleDatabaseCommandParameter ldiTypeIDParam = new OleDatabaseCommandParameter("LDITypeID", OleDbType.Integer, (int)StructureEnums.LanguageDependentInfoTypes.CategoryName);
            parameters.Add(nodeTypeIDParam);
            parameters.Add(nodeSubTypeIDParam);
            parameters.Add(langIDParam);
            parameters.Add(ldiTypeIDParam);

            DataTable lampQueryResult = ExecuteDBQuery(@"SELECT Node.ID, LanguageDependentInfo.ID AS LangDepInfoID, LanguageDependentInfo.Content
            FROM LanguageDependentInfo INNER JOIN (LanguageDependentInfoLink INNER JOIN Node ON LanguageDependentInfoLink.ParentID = Node.ID) ON LanguageDependentInfo.ID = LanguageDependentInfoLink.ChildID
            WHERE Node.NodeTypeID=[NodeTypeID:] AND Node.NodeSubTypeID=[NodeSubTypeID:] AND LanguageDependentInfo.LanguageID=[LangID:] AND LanguageDependentInfo.DialDefined=1 AND LanguageDependentInfo.LanguageDependentInfoTypeID=[LDITypeID:]", parameters, transaction);

            List<LanguageDependentInformation> lampTypeList = new List<LanguageDependentInformation>();

            // A NotAssigned entry with ID and Tag set to DBConstants.NoID always comes first, so
            // the list has at least one item even when no lamp types exist.
            LanguageDependentInformation notAssignedToTLD = new LanguageDependentInformation();
            notAssignedToTLD.Content = "NotAssigned";
            notAssignedToTLD.ID = DBConstants.NoID;
            notAssignedToTLD.Tag = DBConstants.NoID;
            lampTypeList.Add(notAssignedToTLD);

            int cnt = lampQueryResult.Rows.Count;
            if (cnt > 0)
            {
                int i;
                for (i = 0; i <= cnt - 1; i++)
                {
                    // ID carries the language-dependent info ID and Tag carries the category node
                    // ID, which is the value SaveLamp expects in LampTypeID. Labels are trimmed.
                    int langDepInfoID = Convert.ToInt32(lampQueryResult.Rows[i]["LangDepInfoID"]);
                    string label = ((string)lampQueryResult.Rows[i]["Content"]).Trim();
                    int lampTypeID = Convert.ToInt32(lampQueryResult.Rows[i]["ID"]);
                    LanguageDependentInformation ldi = new LanguageDependentInformation();
                    ldi.ID = langDepInfoID;
                    ldi.Content = label;
                    ldi.Tag = lampTypeID;
                    lampTypeList.Add(ldi);
                }
            }

            return lampTypeList;
        }

        /// <summary>
        /// Gets the color of the given lamp node.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="langID"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public string GetLampColor(int id, int langID, bool transaction)
        {
            // Returns the first language-dependent info of type label LampColor with DialDefined 1
            // in the given language, or an empty string when none exists.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter nodeIDParam = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, id);
            OleDatabaseCommandParameter languageIDParam = new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID);
            parameters.Add(nodeIDParam);
            parameters.Add(languageIDParam);

            DataTable result = ExecuteDBQuery(@"SELECT LanguageDependentInfo.Content AS LampColor
            FROM (LanguageDependentInfoLink INNER JOIN Node ON LanguageDependentInfoLink.ParentID = Node.ID) INNER JOIN (LanguageDependentInfoType INNER JOIN LanguageDependentInfo ON (LanguageDependentInfoType.DialDefined = LanguageDependentInfo.DialDefined) AND (LanguageDependentInfoType.ID = LanguageDependentInfo.LanguageDependentInfoTypeID)) ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID
            WHERE (((LanguageDependentInfoType.Label)=""LampColor"") AND ((LanguageDependentInfoType.DialDefined)=1) AND ((Node.ID)=[NodeID:]) AND ((LanguageDependentInfo.LanguageID)=[LangID:]))", parameters, transaction);

            int cnt = result.Rows.Count;
            string retValue = string.Empty;

            if (cnt > 0)
            {
                retValue = (string)result.Rows[0]["LampColor"];
            }

            return retValue;
        }

        public Dictionary<int, string> GetLampNumbers(int langId, bool transaction)
        {
            // Maps lamp nodes of type 1 and sub type 2 to the content of their language-dependent
            // info with type ID 1 in the given language. The WHERE conditions on the left-joined
            // columns drop nodes without such a row, so only matched nodes appear.
            string sqlQry = @"SELECT Node.ID, LanguageDependentInfo_1.Content, LanguageDependentInfo_1.LanguageID
            FROM (Node LEFT JOIN LanguageDependentInfoLink AS LanguageDependentInfoLink_1 ON Node.ID = LanguageDependentInfoLink_1.ParentID) LEFT JOIN LanguageDependentInfo AS LanguageDependentInfo_1 ON LanguageDependentInfoLink_1.ChildID = LanguageDependentInfo_1.ID
            WHERE (((Node.NodeTypeID)=1) AND ((Node.NodeSubTypeID)=2) AND ((LanguageDependentInfo_1.LanguageDependentInfoTypeID)=1) AND ((LanguageDependentInfo_1.LanguageID)=[LangId:]));";

            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("LangId", OleDbType.Integer, langId));

            DataTable lampNumbers = ExecuteDBQuery(sqlQry, parameters, transaction);

            Dictionary<int, string> retValue = new Dictionary<int, string>();

            foreach (DataRow row in lampNumbers.Rows)
            {
                int lampNodeId = Convert.ToInt32(row["ID"]);
                string lampNumber = Convert.ToString(row["Content"]);
                // Dictionary.Add throws ArgumentException when one node has two matching rows.
                retValue.Add(lampNodeId, lampNumber);
            }

            return retValue;
        }

        /// <summary>
        /// Gets a list of all lamps in the current database.
        /// </summary>
        /// <param name="langID"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public DataTable GetLampList(int langID, bool transaction, bool includeFakeLamps = false)
        {
            // One row per lamp node and name, grouped so Used counts the NodeLink rows in which
            // the lamp is a child. Because NodeLink is an inner join, lamps without any parent are
            // not listed. Unless includeFakeLamps is set, rows with IsAbsolutePhotometry 1 are
            // filtered out.
            string sqlQry = string.Format(@"SELECT Left(LanguageDependentInfo.Content,65000) AS Name, LampData.Load AS Power, LampData.IsAbsolutePhotometry, Count(NodeLink.ParentID) AS Used, LampData.Flux AS Flux, LampData.ColorIndex AS ColorIndex, LampData.LifeTime AS LifeTime, LampData.CIELampTypeID, LampData.EmergencyBallastLumenFactor, LampData.Manufacturer, LampData.ILCOS AS ILCOS, LanguageDependentInfo.DialDefined, LanguageDependentInfoType.[Label], Node.ID, LampData.ID AS LampDataID, LanguageDependentInfo.ID AS NameID, LampData.CorrectionFactor, LampData.Voltage, LampData.Socket, LampData.ControlGearType, LampData.Efficacy, LampData.IntegratedBallast, LampData.ZVEI, LampData.UtilityFrequency, LampData.RequiredBallast, LampData.BeamAngle, LampData.ColorTemp, LampData.IsHidden, LampData.Shape, LampData.Length, LampData.Width, LampData.Height, LampData.EnergyLabel, LampData.CurrentType, LampData.MaintenanceType
            FROM LanguageDependentInfoType INNER JOIN ((LanguageDependentInfoLink INNER JOIN ((NodeSubType INNER JOIN (((Link INNER JOIN (NodeType INNER JOIN Node ON NodeType.ID = Node.NodeTypeID) ON Link.ParentID = Node.ID) INNER JOIN LampData ON Link.ChildID = LampData.ID) INNER JOIN TableName ON Link.ChildTableNameID = TableName.ID) ON NodeSubType.ID = Node.NodeSubTypeID) INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID) ON LanguageDependentInfoLink.ParentID = Node.ID) INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID) ON (LanguageDependentInfoType.ID = LanguageDependentInfo.LanguageDependentInfoTypeID) AND (LanguageDependentInfoType.DialDefined = LanguageDependentInfo.DialDefined) 
            GROUP BY Left(LanguageDependentInfo.Content,65000), LanguageDependentInfo.ID, LampData.Load, LampData.IsAbsolutePhotometry, LampData.Flux, LampData.ColorIndex, LampData.CorrectionFactor, LampData.LifeTime, LampData.CIELampTypeID, LampData.EmergencyBallastLumenFactor, LampData.Manufacturer, LampData.ILCOS, LanguageDependentInfo.DialDefined, LanguageDependentInfoType.[Label], TableName.Content, NodeType.[Label], NodeSubType.[Label], LanguageDependentInfo.LanguageID, Node.ID, LampData.ID, LampData.CorrectionFactor, LampData.Voltage, LampData.Socket, LampData.ControlGearType, LampData.Efficacy, LampData.IntegratedBallast, LampData.ZVEI, LampData.UtilityFrequency, LampData.RequiredBallast, LampData.BeamAngle, LampData.ColorTemp, LampData.IsHidden, LampData.Shape, LampData.Length, LampData.Width, LampData.Height, LampData.EnergyLabel, LampData.CurrentType, LampData.MaintenanceType
            HAVING (((LanguageDependentInfo.DialDefined)=1) AND ((LanguageDependentInfoType.[Label])=""Name"") AND ((TableName.Content)=""LampData"") AND ((NodeType.[Label])=""Geometry"") AND ((NodeSubType.[Label])=""Lamp"") AND ((LanguageDependentInfo.LanguageID)=[LangID:])){0}", includeFakeLamps ? string.Empty : @" AND ((LampData.IsAbsolutePhotometry IS NULL) OR (LampData.IsAbsolutePhotometry <> 1))");

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter langIDParam = new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID);
            parameters.Add(langIDParam);

            DataTable queryResult = ExecuteDBQuery(sqlQry, parameters, transaction);

            int cntAll = queryResult.Rows.Count;

            List<int> LampNodeIDs = new List<int>();

            // Collects lamps with exactly one parent, the only ones whose Used count can change
            // below.
            for (int i = 0; i < cntAll; i++)
            {
                int lampNodeID = Convert.ToInt32(queryResult.Rows[i]["ID"]);
                if (Convert.ToInt32(queryResult.Rows[i]["Used"]) == 1)
                {
                    LampNodeIDs.Add(lampNodeID);
                }
            }

            if (LampNodeIDs.Count > 0)
            {
                string strIDS = string.Empty;
                foreach (int lampNodeID in LampNodeIDs)
                {
                    strIDS = strIDS + lampNodeID + ",";
                }
                strIDS = strIDS.TrimEnd(',');

                // Among those, a lamp whose single parent is node 0 gets Used set to 0. Example:
                // lamp 15 with Used 1 and NodeLink(0, 15) becomes 0; lamp 16 with Used 1 under
                // parent 42 keeps 1.
                string listSQL = @"SELECT NodeLink.ChildID AS ID
                        FROM Node INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID
                        WHERE ((NodeLink.ParentID=0) AND (NodeLink.ChildID In (" + strIDS + ")))";

                DataTable InListQry = ExecuteDBQuery(listSQL, null, transaction);
                int cntList = InListQry.Rows.Count;

                for (int i = 0; i < cntList; i++)
                {
                    int id = Convert.ToInt32(InListQry.Rows[i]["ID"]);
                    foreach (DataRow row in queryResult.Rows)
                    {
                        if (Convert.ToInt32(row["ID"]) == id)
                        {
                            // Index 3 is the Used column by its position in the SELECT list, so
                            // reordering the selected columns changes which value is overwritten.
                            object[] items = row.ItemArray;
                            items[3] = 0; // Used = 0
                            // ItemArray returns a copy, so the modified array has to be assigned
                            // back for the row to change.
                            row.ItemArray = items;
                        }
                    }
                }

            }


            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parCollection = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter infoType = new OleDatabaseCommandParameter("InfoType", OleDbType.Integer, (int)InformationTypes.MarkedDeleted);
            OleDatabaseCommandParameter statusParam = new OleDatabaseCommandParameter("StatusDeleted", OleDbType.VarWChar, Convert.ToString((int)NodeMarkings.MarkedDeletedValue));
            parCollection.Add(infoType);
            parCollection.Add(statusParam);
            // Loads the parent IDs of every marked-deleted Information link, lamps or not, and
            // matches them against the list in memory.
            DataTable deletedLamps = ExecuteDBQuery(@"SELECT InformationLink.ParentID AS ID
            FROM (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID
            WHERE (((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoType:]) AND ((Information.Content)=[StatusDeleted:]))", parCollection, transaction);


            // Rows are collected first and removed afterwards, because removing rows from a
            // DataRowCollection while enumerating it throws InvalidOperationException.
            List<DataRow> rowsToDelete = new List<DataRow>();
            foreach (DataRow queryRow in queryResult.Rows)
            {
                foreach (DataRow deletedRow in deletedLamps.Rows)
                {
                    if (Convert.ToInt32(queryRow["ID"]) == Convert.ToInt32(deletedRow["ID"]))
                    {
                        rowsToDelete.Add(queryRow);
                        break; //should only be one
                    }
                }
            }


            foreach (DataRow deleteRow in rowsToDelete)
            {
                queryResult.Rows.Remove(deleteRow);
            }

            foreach (DataRow row in queryResult.Rows)
            {
                // Names are trimmed after the 65000-character Left cut.
                row["Name"] = row["Name"].ToString().Trim();
            }

            return queryResult;
        }

        /// <summary>
        /// Gets a list of all lamps in the current database.
        /// </summary>
        /// <param name="langID"></param>
        /// <param name="lampNodeIDs"></param>
        /// <param name="transaction"></param>
        /// <param name="includeFakeLamps">if set to <c>true</c> [include fake lamps].</param>
        /// <returns></returns>
        public DataTable GetLampList(int langID, List<int> lampNodeIDs, bool transaction, bool includeFakeLamps)
        {
            // An empty list gets -1 added, which changes the caller's list and makes the IN clause
            // "( -1 )".
            if (lampNodeIDs.Count == 0)
                lampNodeIDs.Add(-1);

            StringBuilder sb = new StringBuilder("( ");
            foreach (int nodeId in lampNodeIDs)
            {
                sb.Append(nodeId + ", ");
            }
            string nodeIdsString = sb.ToString();
            // TrimEnd strips the trailing comma and space. Example: [5, 9] gives "( 5, 9, " then
            // "( 5, 9" and finally "( 5, 9 )".
            nodeIdsString = nodeIdsString.TrimEnd(new char[] { ',', ' ' });
            nodeIdsString += " )";


            // Same grouped query as the first overload, restricted to the given node IDs by an
            // inline IN clause.
            string sqlQry = string.Format(@"SELECT Left(LanguageDependentInfo.Content,65000) AS Name, LampData.Load AS Power, LampData.IsAbsolutePhotometry, Count(NodeLink.ParentID) AS Used, LampData.Flux AS Flux, LampData.ColorIndex AS ColorIndex, LampData.LifeTime AS LifeTime, LampData.CIELampTypeID, LampData.EmergencyBallastLumenFactor, LampData.Manufacturer, LampData.ILCOS AS ILCOS, LanguageDependentInfo.DialDefined, LanguageDependentInfoType.[Label], Node.ID, LampData.ID AS LampDataID, LanguageDependentInfo.ID AS NameID, LampData.CorrectionFactor, LampData.Voltage, LampData.Socket, LampData.ControlGearType, LampData.Efficacy, LampData.IntegratedBallast, LampData.ZVEI, LampData.UtilityFrequency, LampData.RequiredBallast, LampData.BeamAngle, LampData.ColorTemp, LampData.IsHidden, LampData.Shape, LampData.Length, LampData.Width, LampData.Height, LampData.EnergyLabel, LampData.CurrentType, LampData.MaintenanceType
            FROM LanguageDependentInfoType INNER JOIN ((LanguageDependentInfoLink INNER JOIN ((NodeSubType INNER JOIN (((Link INNER JOIN (NodeType INNER JOIN Node ON NodeType.ID = Node.NodeTypeID) ON Link.ParentID = Node.ID) INNER JOIN LampData ON Link.ChildID = LampData.ID) INNER JOIN TableName ON Link.ChildTableNameID = TableName.ID) ON NodeSubType.ID = Node.NodeSubTypeID) INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID) ON LanguageDependentInfoLink.ParentID = Node.ID) INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID) ON (LanguageDependentInfoType.ID = LanguageDependentInfo.LanguageDependentInfoTypeID) AND (LanguageDependentInfoType.DialDefined = LanguageDependentInfo.DialDefined)
            GROUP BY Left(LanguageDependentInfo.Content,65000), LanguageDependentInfo.ID, LampData.Load, LampData.IsAbsolutePhotometry, LampData.Flux, LampData.ColorIndex, LampData.CorrectionFactor, LampData.LifeTime, LampData.CIELampTypeID, LampData.EmergencyBallastLumenFactor, LampData.Manufacturer, LampData.ILCOS, LanguageDependentInfo.DialDefined, LanguageDependentInfoType.[Label], TableName.Content, NodeType.[Label], NodeSubType.[Label], LanguageDependentInfo.LanguageID, Node.ID, LampData.ID, LampData.CorrectionFactor, LampData.Voltage, LampData.Socket, LampData.ControlGearType, LampData.Efficacy, LampData.IntegratedBallast, LampData.ZVEI, LampData.UtilityFrequency, LampData.RequiredBallast, LampData.BeamAngle, LampData.ColorTemp, LampData.IsHidden, LampData.Shape, LampData.Length, LampData.Width, LampData.Height, LampData.EnergyLabel, LampData.CurrentType, LampData.MaintenanceType
            HAVING (((LanguageDependentInfo.DialDefined)=1) AND ((LanguageDependentInfoType.[Label])=""Name"") AND ((TableName.Content)=""LampData"") AND ((NodeType.[Label])=""Geometry"") AND ((NodeSubType.[Label])=""Lamp"") AND ((LanguageDependentInfo.LanguageID)=[LangID:]) AND (Node.ID IN " + nodeIdsString + ")){0}",
                                                    includeFakeLamps ? string.Empty : @" AND ((LampData.IsAbsolutePhotometry IS NULL) OR (LampData.IsAbsolutePhotometry <> 1))");

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter langIDParam = new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID);
            parameters.Add(langIDParam);

            DataTable queryResult = ExecuteDBQuery(sqlQry, parameters, transaction);

            int cntAll = queryResult.Rows.Count;

            List<int> LampNodeIDs = new List<int>();

            for (int i = 0; i < cntAll; i++)
            {
                int lampNodeID = Convert.ToInt32(queryResult.Rows[i]["ID"]);
                if (Convert.ToInt32(queryResult.Rows[i]["Used"]) == 1)
                {
                    LampNodeIDs.Add(lampNodeID);
                }
            }

            // Only the marked-deleted filter follows; unlike the first overload, Used is not
            // adjusted for node 0 and names are not trimmed.
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parCollection = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter infoType = new OleDatabaseCommandParameter("InfoType", OleDbType.Integer, (int)InformationTypes.MarkedDeleted);
            OleDatabaseCommandParameter statusParam = new OleDatabaseCommandParameter("StatusDeleted", OleDbType.VarWChar, Convert.ToString((int)NodeMarkings.MarkedDeletedValue));
            parCollection.Add(infoType);
            parCollection.Add(statusParam);
            DataTable deletedLamps = ExecuteDBQuery(@"SELECT InformationLink.ParentID AS ID
            FROM (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID
            WHERE (((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoType:]) AND ((Information.Content)=[StatusDeleted:]))", parCollection, transaction);


            List<DataRow> rowsToDelete = new List<DataRow>();
            foreach (DataRow queryRow in queryResult.Rows)
            {
                foreach (DataRow deletedRow in deletedLamps.Rows)
                {
                    if (Convert.ToInt32(queryRow["ID"]) == Convert.ToInt32(deletedRow["ID"]))
                    {
                        rowsToDelete.Add(queryRow);
                        break; //should only be one
                    }
                }
            }


            foreach (DataRow deleteRow in rowsToDelete)
            {
                queryResult.Rows.Remove(deleteRow);
            }

            return queryResult;
        }

        /// <summary>
        /// Gets a list of all deleted Lamps.
        /// </summary>
        /// <param name="langID"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public DataTable GetDeletedLampList(int langID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter langIDParam = new OleDatabaseCommandParameter("LangID", OleDbType.Integer, langID);
            parameters.Add(langIDParam);

            // Same grouped query without the IsAbsolutePhotometry column or filter, so lamps of
            // both kinds are included.
            DataTable queryResult = ExecuteDBQuery(@"SELECT Left(LanguageDependentInfo.Content,65000) AS Name, LampData.Load AS Power, Count(NodeLink.ParentID) AS Used, LampData.Flux AS Flux, LampData.ColorIndex AS ColorIndex, LampData.LifeTime AS LifeTime, LampData.CIELampTypeID, LampData.EmergencyBallastLumenFactor, LampData.Manufacturer, LampData.ILCOS AS ILCOS, LanguageDependentInfo.DialDefined, LanguageDependentInfoType.[Label], Node.ID, LampData.ID AS LampDataID, LanguageDependentInfo.ID AS NameID, LampData.CorrectionFactor, LampData.Voltage, LampData.Socket, LampData.ControlGearType, LampData.Efficacy, LampData.IntegratedBallast, LampData.ZVEI, LampData.UtilityFrequency, LampData.RequiredBallast, LampData.BeamAngle, LampData.ColorTemp, LampData.IsHidden, LampData.Shape, LampData.Length, LampData.Width, LampData.Height, LampData.EnergyLabel, LampData.CurrentType, LampData.MaintenanceType
            FROM LanguageDependentInfoType INNER JOIN ((LanguageDependentInfoLink INNER JOIN ((NodeSubType INNER JOIN (((Link INNER JOIN (NodeType INNER JOIN Node ON NodeType.ID = Node.NodeTypeID) ON Link.ParentID = Node.ID) INNER JOIN LampData ON Link.ChildID = LampData.ID) INNER JOIN TableName ON Link.ChildTableNameID = TableName.ID) ON NodeSubType.ID = Node.NodeSubTypeID) INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID) ON LanguageDependentInfoLink.ParentID = Node.ID) INNER JOIN LanguageDependentInfo ON LanguageDependentInfoLink.ChildID = LanguageDependentInfo.ID) ON (LanguageDependentInfoType.ID = LanguageDependentInfo.LanguageDependentInfoTypeID) AND (LanguageDependentInfoType.DialDefined = LanguageDependentInfo.DialDefined)
            GROUP BY Left(LanguageDependentInfo.Content,65000), LanguageDependentInfo.ID, LampData.Load, LampData.Flux, LampData.ColorIndex, LampData.CorrectionFactor, LampData.LifeTime, LampData.CIELampTypeID, LampData.EmergencyBallastLumenFactor, LampData.Manufacturer, LampData.ILCOS, LanguageDependentInfo.DialDefined, LanguageDependentInfoType.[Label], TableName.Content, NodeType.[Label], NodeSubType.[Label], LanguageDependentInfo.LanguageID, Node.ID, LampData.ID, LampData.CorrectionFactor, LampData.Voltage, LampData.Socket, LampData.ControlGearType, LampData.Efficacy, LampData.IntegratedBallast, LampData.ZVEI, LampData.UtilityFrequency, LampData.RequiredBallast, LampData.BeamAngle, LampData.ColorTemp, LampData.IsHidden, LampData.Shape, LampData.Length, LampData.Width, LampData.Height, LampData.EnergyLabel, LampData.CurrentType, LampData.MaintenanceType
            HAVING (((LanguageDependentInfo.DialDefined)=1) AND ((LanguageDependentInfoType.[Label])=""Name"") AND ((TableName.Content)=""LampData"") AND ((NodeType.[Label])=""Geometry"") AND ((NodeSubType.[Label])=""Lamp"") AND ((LanguageDependentInfo.LanguageID)=[LangID:]))", parameters, transaction);


            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parCollection = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter infoType = new OleDatabaseCommandParameter("InfoType", OleDbType.Integer, (int)InformationTypes.MarkedDeleted);
            OleDatabaseCommandParameter statusParam = new OleDatabaseCommandParameter("StatusDeleted", OleDbType.VarWChar, Convert.ToString((int)NodeMarkings.MarkedDeletedValue));
            parCollection.Add(infoType);
            parCollection.Add(statusParam);
            DataTable deletedLamps = ExecuteDBQuery(@"SELECT InformationLink.ParentID AS ID
            FROM (InformationType INNER JOIN Information ON (InformationType.DialDefined = Information.DialDefined) AND (InformationType.ID = Information.InformationTypeID)) INNER JOIN InformationLink ON Information.ID = InformationLink.ChildID
            WHERE (((Information.DialDefined)=1) AND ((Information.InformationTypeID)=[InfoType:]) AND ((Information.Content)=[StatusDeleted:]))", parCollection, transaction);

            // The reverse of the GetLampList filter: only rows whose node has a marked-deleted
            // link are kept.
            List<DataRow> rowsToDelete = new List<DataRow>();
            foreach (DataRow queryRow in queryResult.Rows)
            {
                bool isDeletedLamp = false;
                foreach (DataRow deletedRow in deletedLamps.Rows)
                {
                    if (Convert.ToInt32(queryRow["ID"]) == Convert.ToInt32(deletedRow["ID"]))
                    {
                        isDeletedLamp = true;
                        break;
                    }
                }

                if (!isDeletedLamp)
                {
                    rowsToDelete.Add(queryRow);
                }
            }

            foreach (DataRow deleteRow in rowsToDelete)
            {
                queryResult.Rows.Remove(deleteRow);
            }

            return queryResult;
        }


        /// <summary>
        /// Extracts the all lamp node ids associated with the given parent node id.
        /// </summary>
        /// <param name="NodeID">The node id.</param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public List<int> SearchLampNodes(int NodeID, bool transaction)
        {
            // Recurses downward through GetSubNodes: any non-lamp node is searched further, while
            // lamp nodes end the descent. Results are deduplicated, and a sub-tree reachable
            // through several parents is walked once per path.
            StructureRepository sRepo = Locator.Resolve<StructureRepository>();

            List<int> lampIDs = new List<int>();

            foreach (Node node in sRepo.GetSubNodes(NodeID, transaction))
            {
                if (node.Type != StructureEnums.NodeTypes.Lamp)
                {
                    List<int> tempIDs = SearchLampNodes(node.Id, transaction);
                    foreach (int id in tempIDs)
                    {
                        if (!lampIDs.Contains(id))
                        {
                            lampIDs.Add(id);
                        }
                    }
                }
                else
                {
                    // Only Geometry lamps are collected; a lamp node of another sub type is
                    // neither added nor searched.
                    if ((node.Type == StructureEnums.NodeTypes.Lamp) && (node.SubType == StructureEnums.NodeSubTypes.Geometry) && (!lampIDs.Contains(node.Id)))
                    { //for safty reasons
                        lampIDs.Add(node.Id);
                    }
                }
            }

            return lampIDs;
        }

        /// <summary>
        /// Checks whether the lamp with the given ID is used within a product or module
        /// or diagram and therefore cannot be deleted.
        /// </summary>
        /// <param name="lampNodeID"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        public bool IsLampUsed(int lampNodeID, bool transaction)
        {
            StructureRepository sRepo = Locator.Resolve<StructureRepository>();
            ArticleRepository artRepo = Locator.Resolve<ArticleRepository>();

            bool retValue = false;

            // Walks upward: for each node above the lamp, products and diagrams are judged
            // directly and any other node is checked recursively the same way.
            IList<Node> topNodes = sRepo.GetTopNodes(lampNodeID, transaction);

            foreach (Node node in topNodes)
            {
                if (node.Type != NodeTypes.Product && node.Type != NodeTypes.Diagram)
                {
                    if (IsLampUsed(node.Id, transaction))
                    {
                        return true;
                    }
                }
                else if (node.Type == NodeTypes.Product || node.Type == NodeTypes.Diagram)
                {
                    // The bitwise test treats a product as using the lamp when its status lacks
                    // the Live flag. Example: status Live plus other flags passes on; a status
                    // without Live returns true at once.
                    if (node.Type == NodeTypes.Product && (artRepo.GetArticleStatus(node.Id, transaction) & ProductStatusEnum.Live) != ProductStatusEnum.Live)
                    {
                        return true; // article is non live hence not drafted
                    }
                    if (node.Type == NodeTypes.Diagram && !sRepo.IsNodeMarkedDeleted(node.Id, transaction))
                    {
                        return true; // diagram is not marked deleted
                    }
                }
            }

            // False when no product or diagram on any upward path meets either condition.
            return retValue;
        }

        public List<int> LampUsedInProducts(IList<Node> TopNodes, int lampNodeID, bool transaction)
        {
            // Collects, by walking upward, the IDs of products whose status lacks the Live flag;
            // other node types are searched further through the lamp-ID overload.
            StructureRepository sRepo = Locator.Resolve<StructureRepository>();
            ArticleRepository artRepo = Locator.Resolve<ArticleRepository>();
            List<Int32> retList = new List<Int32>();
            foreach (Node node in TopNodes)
            {
                if (node.Type != NodeTypes.Product)
                {
                    retList.AddRange(LampUsedInProducts(node.Id, transaction));
                }
                else if (node.Type == NodeTypes.Product && (artRepo.GetArticleStatus(node.Id, transaction) & ProductStatusEnum.Live) != ProductStatusEnum.Live && !retList.Contains(node.Id))
                {
                    retList.Add(node.Id);
                }
            }
            return retList;
        }

        public List<int> LampUsedInProducts(int lampNodeID, bool transaction)
        {
            // Starts the upward walk from the lamp's own top nodes.
            IList<Node> topNodes = Locator.Resolve<StructureRepository>().GetTopNodes(lampNodeID, transaction);
            return LampUsedInProducts(topNodes, lampNodeID, transaction);
        }

        public List<int> LampUsedInModules(IList<Node> topNodes, int lampNodeID, bool transaction)
        {
            // Collects, by walking upward, the IDs of Diagram nodes not marked deleted; every
            // other node type, products included, is searched further. Results are deduplicated.
            StructureRepository sRepo = Locator.Resolve<StructureRepository>();
            List<Int32> retList = new List<Int32>();

            foreach (Node node in topNodes)
            {
                if (node.Type != NodeTypes.Diagram)
                {
                    var temp = LampUsedInModules(node.Id, transaction);

                    foreach (int x in temp)
                    {
                        if (!retList.Contains(x))
                        {
                            retList.Add(x);
                        }
                    }
                }
                else if (node.Type == NodeTypes.Diagram && !sRepo.IsNodeMarkedDeleted(node.Id, transaction) && !retList.Contains(node.Id))
                {
                    retList.Add(node.Id);
                }
            }

            return retList;
        }

        public List<int> LampUsedInModules(int lampNodeID, bool transaction)
        {
            // Starts the upward walk from the lamp's own top nodes.
            IList<Node> topNodes = Locator.Resolve<StructureRepository>().GetTopNodes(lampNodeID, transaction);
            return LampUsedInModules(topNodes, lampNodeID, transaction);
        }


        public bool IsDeletedLamp(int nodeId)
        {
            // IIf turns the match count into the text 'true' or 'false'. Any Information of type
            // ID 8 linked to a node of type 1 and sub type 2 counts, whatever its content.
            string sqlQry = @"SELECT IIf(Count(Node.ID)=0,'false','true') AS IsDeletedLamp
            FROM (Node INNER JOIN InformationLink AS link ON Node.ID = link.ParentID) INNER JOIN Information AS info ON link.ChildID = info.ID
            WHERE (((Node.ID)=[LampNodeId:]) AND ((Node.NodeTypeID)=1) AND ((Node.NodeSubTypeID)=2) AND ((info.InformationTypeID)=8));";

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameters.Add(new OleDatabaseCommandParameter("LampNodeId:", OleDbType.Integer, nodeId));

            // Runs with the transaction flag false, and true is returned only when the single
            // result row holds the text "true".
            DataTable result = ExecuteDBQuery(sqlQry, parameters, false);
            return (result.Rows.Count > 0) && result.Rows[0][0].ToString() == "true";
        }
    }
}
