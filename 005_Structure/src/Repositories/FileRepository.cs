/*
 * Reads and writes files stored as a Node of type File, linked through a Link row to a FileName
 * row, which points to a FileContent row holding the bytes, checksum and category. Loaders run
 * parameterized joins, map each row into File or Item objects, and fetch attached information
 * lists from StructureRepository. Cache-aware variants first load metadata without bytes, then
 * fill BinaryContent from the shared RepositoryStorage.FileContentCache keyed by checksum,
 * querying by checksum only on a miss. Savers reuse content by checksum and names by label plus
 * content ID, allocate keys through GetNextFreeId, and use -1 for "new" or "not found".
 * Maintenance methods relink or delete FileName rows and drop FileContent rows once no FileName
 * references them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using Dial.Data.OleDatabases;
using StructureEnums;

namespace Structure.Repositories
{
    /// <summary>
    /// Each SQL string marks its values as [Name:] placeholders, and each parameter added to a
    /// collection carries the matching name. The constructor only hands the DBI instance to the
    /// DataRepository base, whose query helpers every method here uses.
    /// </summary>
    internal class FileRepository : DataRepository
    {
        public FileRepository(DBI.DBI dbi) : base(dbi) { }

        /// <summary>
        /// Lists each distinct file name hung under a File node whose subtype is
        /// LuminaireDataComment, sorted by label. DISTINCT collapses the case where several such
        /// nodes link to the same FileName row: a name shared by three nodes yields one Item,
        /// because FileName ID, label and content ID are identical in all three rows.
        /// </summary>
        public List<Item> GetLDCItems(bool transaction)
        {
            List<Item> ret = new List<Item>();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            // The three values narrow the join to parent nodes of this type and subtype, and to
            // Link rows whose child table is FileName, so Link.ChildID is read as a FileName ID
            // and not as an ID from another table.
            OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.File);
            OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, (int)NodeSubTypes.LuminaireDataComment);
            OleDatabaseCommandParameter parameter3 = new OleDatabaseCommandParameter("TableNameID", OleDbType.Integer, (int)TableNames.FILE_NAME);
            parameters.Add(parameter1);
            parameters.Add(parameter2);
            parameters.Add(parameter3);
            DataTable myTable = ExecuteDBQuery(
                "SELECT DISTINCT FileName.ID AS FileNodeID, FileName.Label, FileContent.ID AS FileContentID, FileContent.CheckSum\r\n"
                + "            FROM (Link INNER JOIN Node ON Link.ParentID = Node.ID) INNER JOIN (FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) ON Link.ChildID = FileName.ID\r\n"
                + "            WHERE (((Node.NodeTypeID)=[NodeTypeID:]) AND ((Node.NodeSubTypeID)=[NodeSubTypeID:]) AND ((Link.ChildTableNameID)=[TableNameID:])) ORDER BY FileName.Label",
                parameters, transaction);
            // Label is cast directly to string, so a NULL label arrives as DBNull and the cast
            // throws InvalidCastException, ending the whole listing rather than skipping that row.
            int rows = myTable.Rows.Count;
            for (int i = 0; i < rows; i++)
            {
                // The column aliased FileNodeID holds FileName.ID, so the Item's first value is a
                // FileName ID, not a Node ID.
                int id = Convert.ToInt32(myTable.Rows[i]["FileNodeID"]);
                string fileName = (string)myTable.Rows[i]["Label"];
                int fileContentId = Convert.ToInt32(myTable.Rows[i]["FileContentID"]);
                Item newItem = new Item(id, fileName, fileContentId);
                ret.Add(newItem);
            }
            return ret;
        }

        /// <summary>
        /// Chooses one of three loading paths from the shared RepositoryStorage flags, tested in
        /// this order: search-table building gets metadata only, an enabled and not deactivated
        /// content cache goes through GetFileListUsingCache, and anything else reads bytes straight
        /// from FileContent. The result covers File nodes that are direct NodeLink children of
        /// nodeId, each paired with its FileName and content.
        /// </summary>
        public List<File> GetFileList(int nodeId, bool transaction)
        {
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();
            // ForSearchTableBuilderOnly takes precedence even when the cache is on, so those
            // callers always get files whose BinaryContent is not loaded.
            if (storage.ForSearchTableBuilderOnly)
            {
                return GetFileListWithoutContent(nodeId, transaction);
            }
            else if (storage.UseFileContentCache && !storage.DeactivateFileCache)
            {
                // GetFileListUsingCache calls back into GetFileList only when DeactivateFileCache
                // is true, and this branch requires it to be false, so the two methods cannot call
                // each other in a loop.
                return GetFileListUsingCache(nodeId, transaction);
            }
            else
            {
                StructureRepository sr = Locator.Resolve<StructureRepository>();
                List<File> ret = new List<File>();
                OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = 
                    new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                // FileNameTableID makes Link.ChildID refer to FileName rows; without it a Link to
                // another table whose child ID happens to equal a FileName ID would join in an
                // unrelated name.
                parameters.Add(new OleDatabaseCommandParameter("FileNameTableID", OleDbType.Integer, (int)TableNames.FILE_NAME));
                parameters.Add(new OleDatabaseCommandParameter("TopNodeID", OleDbType.Integer, nodeId));
                parameters.Add(new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, (int)NodeTypes.File));
                // One result row per pair of File node and FileName link; a node linked to two
                // FileName rows produces two File objects that share the same ID.
                DataTable myTable = ExecuteDBQuery(
                    "SELECT FileName.ID AS FileNameID, FileName.Label, FileContent.ID AS FileContentID, Node.NodeSubTypeID, Node.Label AS NodeLabel, FileContent.FileCategory, FileContent.BinaryContent, FileContent.CheckSum, Node.ID AS FileNodeID\r\n"
                    + "            FROM (NodeLink INNER JOIN Node AS TopNode ON NodeLink.ParentID = TopNode.ID) INNER JOIN ((Link INNER JOIN Node ON Link.ParentID = Node.ID) INNER JOIN (FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) ON Link.ChildID = FileName.ID) ON NodeLink.ChildID = Node.ID\r\n"
                    + "            WHERE Link.ChildTableNameID=[FileNameTableID:] AND TopNode.ID=[TopNodeID:] AND Node.NodeTypeID=[NodeTypeID:]",
                    parameters, transaction);
                int rows = myTable.Rows.Count;
                for (int i = 0; i < rows; i++)
                {
                    int nodeID = Convert.ToInt32(myTable.Rows[i]["FileNodeID"]);
                    int fileNameID = Convert.ToInt32(myTable.Rows[i]["FileNameID"]);
                    int fileContentID = Convert.ToInt32(myTable.Rows[i]["FileContentID"]);
                    string fileName = (string)myTable.Rows[i]["Label"];
                    int nodeSubType = Convert.ToInt32(myTable.Rows[i]["NodeSubTypeID"]);
                    // A NULL FileCategory comes back as DBNull, which Convert.ToInt32 rejects with
                    // InvalidCastException; the catch maps that, and any other unconvertible
                    // value, to category 0 instead of failing the load.
                    int fileCategory;
                    try
                    {
                        fileCategory = Convert.ToInt32(myTable.Rows[i]["FileCategory"]);
                    }
                    catch
                    {
                        fileCategory = 0;
                    }
                    // BinaryContent and CheckSum are cast, not converted, so a NULL in either
                    // column throws InvalidCastException.
                    byte[] binaryContent = (byte[])myTable.Rows[i]["BinaryContent"];
                    string checkSum = (string)myTable.Rows[i]["CheckSum"];
                    File newFile = new File();
                    newFile.ID = nodeID;
                    newFile.FileNameID = fileNameID;
                    newFile.FileContentID = fileContentID;
                    newFile.FileName = fileName;
                    newFile.FileCategory = fileCategory;
                    newFile.BinaryContent = binaryContent;
                    newFile.Checksum = checkSum;
                    newFile.ID = nodeID;
                    newFile.NodeType = (int)NodeTypes.File;
                    newFile.NodeSubType = nodeSubType;
                    // Attached information is fetched separately for every file after the main
                    // query, keyed by the node ID rather than the FileName ID, so the number of
                    // extra lookups grows with the number of files.
                    newFile.Infos = sr.GetInformationList(nodeID, transaction);
                    newFile.LangDepInfos = sr.GetLanguageDependentInformationList(nodeID, 0, transaction);
                    ret.Add(newFile);
                }
                return ret;
            }
        }

        /// <summary>
        /// Loads metadata through GetFileListWithoutContent and fills each BinaryContent from
        /// FileContentCache by checksum; on a miss it reads bytes by checksum and adds them.
        /// Example: two files with checksum X and an empty cache cost one content query, since the
        /// first misses and adds X and the second hits.
        /// </summary>
        public List<File> GetFileListUsingCache(int nodeID, bool transaction)
        {
            // A node ID of 0 or below returns an empty list before any storage lookup or query.
            if (nodeID <= 0) { return new List<File>(); }
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();
            if (!storage.DeactivateFileCache)
            {
                List<File> ret = GetFileListWithoutContent(nodeID, transaction);
                for(int i=0;i<ret.Count;i++)
                {
                    if (storage.FileContentCache.ContainsKey(ret[i].Checksum))
                    {
                        ret[i].BinaryContent = storage.FileContentCache.GetItem(ret[i].Checksum);
                    }
                    else
                    {
                        // GetFileContent returns null when no FileContent row has this checksum,
                        // and that null is what gets added to the cache and assigned to the file.
                        byte[] fileContent = GetFileContent(ret[i].Checksum, transaction);
                        storage.FileContentCache.Add(ret[i].Checksum, fileContent);
                        ret[i].BinaryContent = fileContent;
                    }
                }
                return ret;
            }
            // Reached only when DeactivateFileCache is true; GetFileList then skips its cache
            // branch and reads bytes directly, or metadata only in search-table mode.
            return GetFileList(nodeID, transaction);
        }

        /// <summary>
        /// Same join and filters as the direct branch of GetFileList but without selecting
        /// BinaryContent, so every returned File lacks bytes; GetFileListUsingCache and the
        /// search-table path of GetFileList both rely on this.
        /// </summary>
        public List<File> GetFileListWithoutContent(int nodeID, bool transaction)
        {
            StructureRepository sr = Locator.Resolve<StructureRepository>();
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();
            List<File> ret = new List<File>();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                "FileNameTableID", OleDbType.Integer, (int)TableNames.FILE_NAME);
            OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                "TopNodeID", OleDbType.Integer, nodeID);
            OleDatabaseCommandParameter parameter3 = new OleDatabaseCommandParameter(
                "NodeTypeID", OleDbType.Integer, (int)NodeTypes.File);
            parameters.Add(parameter1);
            parameters.Add(parameter2);
            parameters.Add(parameter3);
            DataTable myTable = ExecuteDBQuery(
                "SELECT FileName.ID AS FileNameID, FileName.Label, FileContent.ID AS FileContentID, Node.NodeSubTypeID, Node.Label AS NodeLabel, FileContent.FileCategory, FileContent.CheckSum, Node.ID AS FileNodeID\r\n"
                + "            FROM (NodeLink INNER JOIN Node AS TopNode ON NodeLink.ParentID = TopNode.ID) INNER JOIN ((Link INNER JOIN Node ON Link.ParentID = Node.ID) INNER JOIN (FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) ON Link.ChildID = FileName.ID) ON NodeLink.ChildID = Node.ID\r\n"
                + "            WHERE Link.ChildTableNameID=[FileNameTableID:] AND TopNode.ID=[TopNodeID:] AND Node.NodeTypeID=[NodeTypeID:]",
                parameters, transaction);
            int rows = myTable.Rows.Count;
            for (int i = 0; i < rows; i++)
            {
                int nodeID1 = Convert.ToInt32(myTable.Rows[i]["FileNodeID"]);
                int fileNameID = Convert.ToInt32(myTable.Rows[i]["FileNameID"]);
                int fileContentID = Convert.ToInt32(myTable.Rows[i]["FileContentID"]);
                string fileName = (string)myTable.Rows[i]["Label"];
                int nodeSubType = Convert.ToInt32(myTable.Rows[i]["NodeSubTypeID"]);
                int fileCategory;
                try
                {
                    fileCategory = Convert.ToInt32(myTable.Rows[i]["FileCategory"]);
                }
                catch
                {
                    fileCategory = 0;
                }
                string checkSum = (string)myTable.Rows[i]["CheckSum"];
                File newFile = new File();
                newFile.ID = nodeID1;
                newFile.FileNameID = fileNameID;
                newFile.FileContentID = fileContentID;
                newFile.FileName = fileName;
                newFile.FileCategory = fileCategory;
                newFile.Checksum = checkSum;
                newFile.ID = nodeID1;
                newFile.NodeType = (int)NodeTypes.File;
                newFile.NodeSubType = nodeSubType;
                newFile.Infos = sr.GetInformationList(nodeID1, transaction);
                // LoadFileContentWithoutLdi skips the language-dependent lookup per file;
                // LangDepInfos then keeps whatever value the File constructor gives it.
                if (!storage.LoadFileContentWithoutLdi) { newFile.LangDepInfos = sr.GetLanguageDependentInformationList(nodeID1, 0, transaction); }
                ret.Add(newFile);
            }
            return ret;
        }

        /// <summary>
        /// Makes the stored files under baseObjectID match fileList. First every stored file whose
        /// node ID is absent from the list is removed along with its links, then each list entry
        /// that has a FileName is saved and linked under baseObjectID. Matching is by File.ID only,
        /// so an entry still carrying ID -1 never matches a stored file and is saved as a new node.
        /// </summary>
        public void SaveFileList(int baseObjectID, List<File> fileList, bool transaction)
        {
            StructureRepository sr = Locator.Resolve<StructureRepository>();
            
            // Datei aus DB loeschen, wenn sie nicht mehr in fileList vorhanden ist
            List<File> fileListDB = GetFileList(baseObjectID, transaction);
            // GetFileList may return metadata only in search-table mode, but this loop reads only
            // the IDs, so the content mode makes no difference to the deletions.
            foreach (File fileDB in fileListDB)
            {
                bool isFileInList = false;
                foreach (File file in fileList)
                {
                    // Null entries in fileList are skipped both here and in the save loop below.
                    if (file == null) { continue; }
                    if (fileDB.ID == file.ID)
                    {
                        isFileInList = true; break;
                    }
                }
                if (!isFileInList)
                {
                    // Delete order is the node's own links, its information and language
                    // information links, the Node row, and finally the parent link from
                    // baseObjectID if CheckLinkInDb still finds it. This method issues no delete
                    // against FileName or FileContent rows itself.
                    sr.DeleteLinks(fileDB.ID, transaction);
                    sr.DeleteAllInfoLinks(fileDB.ID, transaction);
                    sr.DeleteAllLangDepInfoLinks(fileDB.ID, transaction);
                    sr.DeleteNode(fileDB.ID, transaction);
                    if (sr.CheckLinkInDb(
                        baseObjectID, TableNames.NODE, fileDB.ID, TableNames.NODE, transaction))
                    {
                        sr.DeleteLink(baseObjectID, fileDB.ID, TableNames.NODE, transaction);
                    }
                }
            }
            foreach (File file in fileList)
            {
                if (file == null) { continue; }
                // An entry without a FileName is neither saved nor linked, yet because it is in
                // the list its ID still protected the stored counterpart from deletion in the
                // first loop.
                if (file.FileName != null)
                {
                    // SaveFile returns the node ID, newly allocated for entries with ID -1, and
                    // that ID is linked under baseObjectID as a NODE-to-NODE link.
                    int id = SaveFile(file, transaction);
                    sr.CreateLinkIfNotExists(baseObjectID, TableNames.NODE, id, TableNames.NODE);
                }
            }
        }

        /// <summary>
        /// Persists one file and returns its Node ID. ID -1 means a new node: content and name rows
        /// are reused when matching ones exist, a fresh Node row is inserted and linked to its
        /// FileName, and each information entry is reused or created and linked. Any other ID keeps
        /// the node, relinks it to the FileName matching the current label and content, and
        /// rebuilds its information links. The IDs found or allocated are written back into file.
        /// </summary>
        public int SaveFile(File file, bool transaction)
        {
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();
            // The cache is filled before any database write, keyed by checksum; an entry already
            // present under that checksum is left as it is, so later reads by that checksum return
            // the first bytes cached for it.
            if (!storage.DeactivateFileCache && !storage.FileContentCache.ContainsKey(file.Checksum))
            {
                storage.FileContentCache.Add(file.Checksum, file.BinaryContent);
            }

            StructureRepository sr = Locator.Resolve<StructureRepository>();
            if (file.ID == -1)
            {
                // Content is shared by checksum: if any FileContent row has the same checksum its
                // ID is reused and the bytes are not inserted again. Example: a file whose
                // checksum matches stored content row 12 gets FileContentID 12 and skips the
                // insert.
                file.FileContentID = CheckFileContentInDB(file, transaction);
                if (file.FileContentID == -1)
                {
                    // GetNextFreeId supplies the key for the insert, and an insert that reports
                    // anything other than exactly one affected row raises a plain Exception,
                    // stopping the remaining steps.
                    file.FileContentID = sr.GetNextFreeId("FileContent", transaction);
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                        new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                        "ID", OleDbType.Integer, file.FileContentID);
                    OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                        "BinaryContent", OleDbType.Binary, file.BinaryContent);
                    OleDatabaseCommandParameter parameter3 = new OleDatabaseCommandParameter(
                        "CheckSum", OleDbType.VarWChar, file.Checksum);
                    OleDatabaseCommandParameter parameter4 = new OleDatabaseCommandParameter(
                        "FileCategory", OleDbType.Integer, file.FileCategory);
                    parameters.Add(parameter1);
                    parameters.Add(parameter2);
                    parameters.Add(parameter3);
                    parameters.Add(parameter4);
                    int rows = ExecuteDBNonQuery(
                        "INSERT INTO FileContent (ID, BinaryContent, CheckSum, FileCategory) VALUES ([ID:], [BinaryContent:], [CheckSum:], [FileCategory:])",
                        parameters, transaction);
                    if (rows != 1)
                    {
                        throw new Exception();
                    }
                }
                // A FileName row is reused only when both label and content ID match; the same
                // label with different content, or a different label with the same content, gets a
                // new FileName row.
                file.FileNameID = GetFileNameID(file.FileName, file.FileContentID, transaction);
                if (file.FileNameID == -1)
                {
                    file.FileNameID = sr.GetNextFreeId("FileName", transaction);
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                        new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                        "ID", OleDbType.Integer, file.FileNameID);
                    // The placeholders named BinaryContent and CheckSum here carry the label and
                    // the content ID into the Label and FileContentID columns; the names only need
                    // to match the SQL text.
                    OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                        "BinaryContent", OleDbType.VarWChar, file.FileName);
                    OleDatabaseCommandParameter parameter3 = new OleDatabaseCommandParameter(
                        "CheckSum", OleDbType.VarWChar, file.FileContentID);
                    parameters.Add(parameter1);
                    parameters.Add(parameter2);
                    parameters.Add(parameter3);
                    int rows = ExecuteDBNonQuery(
                        "INSERT INTO FileName (ID, Label, FileContentID) VALUES ([ID:], [BinaryContent:], [CheckSum:])",
                        parameters, transaction);
                    if (rows != 1)
                    {
                        throw new Exception();
                    }
                }
                // A Node row is inserted on every call with ID -1, even when name and content were
                // both reused, so each save of a new file yields its own node pointing at shared
                // rows.
                file.ID = sr.GetNextFreeId("Node", transaction);
                {
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                        new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                        "FileNodeID", OleDbType.Integer, file.ID);
                    OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                        "NodeTypeID", OleDbType.Integer, (int)NodeTypes.File);
                    OleDatabaseCommandParameter parameter3 = new OleDatabaseCommandParameter(
                        "NodeSubTypeID", OleDbType.Integer, file.NodeSubType);
                    parameters.Add(parameter1);
                    parameters.Add(parameter2);
                    parameters.Add(parameter3);
                    // The Node row is written with only its ID, the File type and the file's
                    // NodeSubType.
                    int rows = ExecuteDBNonQuery(
                        "INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID) VALUES ([FileNodeID:], [NodeTypeID:], [NodeSubTypeID:])",
                        parameters, transaction);
                    if (rows != 1)
                    {
                        throw new Exception();
                    }
                }
                // This Node-to-FileName link is what every loader joins through with
                // ChildTableNameID set to FILE_NAME; without it the new node would not appear in
                // any file list.
                sr.CreateLinkIfNotExists(file.ID, TableNames.NODE, file.FileNameID, TableNames.FILE_NAME);

                // Each language-dependent entry is checked with
                // CheckLanguageDependentInformationInDB; on -1 a new ID is written into the entry
                // before SaveLanguageDependentInformation stores it, otherwise the stored record's
                // ID is linked, so a matching stored record is shared rather than duplicated.
                foreach (LanguageDependentInformation langInfo in file.LangDepInfos)
                {
                    int langInfoID = sr.CheckLanguageDependentInformationInDB(langInfo, transaction);
                    if (langInfoID == -1)
                    {
                        int newLangInfoId = sr.GetNextFreeId("LanguageDependentInfo", transaction);
                        langInfo.ID = newLangInfoId;
                        sr.SaveLanguageDependentInformation(langInfo);
                        sr.CreateLinkIfNotExists(file.ID, TableNames.NODE, langInfo.ID, TableNames.LANGUAGE_DEPENDENT_INFO);
                    }
                    else
                    {
                        sr.CreateLinkIfNotExists(file.ID, TableNames.NODE, langInfoID, TableNames.LANGUAGE_DEPENDENT_INFO);
                    }
                }
                // Information entries follow the same reuse-or-create pattern as the
                // language-dependent ones, each ending in a link from the file node.
                foreach (Information info in file.Infos)
                {
                    int infoID = sr.CheckInformationInDB(info, transaction);
                    if (infoID == -1)
                    {
                        int newInfoId = sr.GetNextFreeId("Information", transaction);
                        info.ID = newInfoId;
                        sr.SaveInformation(info);
                        sr.CreateLinkIfNotExists(file.ID, TableNames.NODE, info.ID, TableNames.INFORMATION);
                    }
                    else
                    {
                        sr.CreateLinkIfNotExists(file.ID, TableNames.NODE, infoID, TableNames.INFORMATION);
                    }
                }
                return file.ID;
            }
            else
            {
                // For an existing node this runs with the node ID and FILE_NAME before the lookups
                // below, which then pick or create the FileName for the current label and content
                // and link it afresh; nothing here deletes the previous FileName row.
                sr.DeleteLinkByChildType(file.ID, (int)TableNames.FILE_NAME, transaction);
                file.FileContentID = CheckFileContentInDB(file, transaction);
                if (file.FileContentID == -1)
                {
                    file.FileContentID = sr.GetNextFreeId("FileContent", transaction);
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                        new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                        "ID", OleDbType.Integer, file.FileContentID);
                    OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                        "BinaryContent", OleDbType.Binary, file.BinaryContent);
                    OleDatabaseCommandParameter parameter3 = new OleDatabaseCommandParameter(
                        "CheckSum", OleDbType.VarWChar, file.Checksum);
                    OleDatabaseCommandParameter parameter4 = new OleDatabaseCommandParameter(
                        "FileCategory", OleDbType.Integer, file.FileCategory);
                    parameters.Add(parameter1);
                    parameters.Add(parameter2);
                    parameters.Add(parameter3);
                    parameters.Add(parameter4);
                    int rows = ExecuteDBNonQuery(
                        "INSERT INTO FileContent (ID, BinaryContent, CheckSum, FileCategory) VALUES ([ID:], [BinaryContent:], [CheckSum:], [FileCategory:])",
                        parameters, transaction);
                    if (rows != 1)
                    {
                        throw new Exception();
                    }
                }
                file.FileNameID = GetFileNameID(file.FileName, file.FileContentID, transaction);
                if (file.FileNameID == -1)
                {
                    file.FileNameID = sr.GetNextFreeId("FileName", transaction);
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                        new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                        "ID", OleDbType.Integer, file.FileNameID);
                    OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                        "BinaryContent", OleDbType.VarWChar, file.FileName);
                    OleDatabaseCommandParameter parameter3 = new OleDatabaseCommandParameter(
                        "CheckSum", OleDbType.VarWChar, file.FileContentID);
                    parameters.Add(parameter1);
                    parameters.Add(parameter2);
                    parameters.Add(parameter3);
                    int rows = ExecuteDBNonQuery(
                        "INSERT INTO FileName (ID, Label, FileContentID) VALUES ([ID:], [BinaryContent:], [CheckSum:])",
                        parameters, transaction);
                    if (rows != 1)
                    {
                        throw new Exception();
                    }
                }
                sr.CreateLinkIfNotExists(file.ID, TableNames.NODE, file.FileNameID, TableNames.FILE_NAME);

                // Information and language information links are dropped first and then rewritten
                // from file.LangDepInfos and file.Infos, so the lists on the object decide what is
                // linked afterwards.
                sr.DeleteAllInfoLinks(file.ID, transaction);
                sr.DeleteAllLangDepInfoLinks(file.ID, transaction);

                sr.SaveLangDepInfoList(file, transaction);
                sr.SaveInformationList(file, transaction);

                return file.ID;
            }
        }

        /// <summary>
        /// Reads the bytes of the FileContent row with this ID, taking only the first row, and
        /// returns null when no row has the ID.
        /// </summary>
        public byte[] GetFileContent(int fileContentID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter = new OleDatabaseCommandParameter(
                "FileContentID", OleDbType.Integer, fileContentID);
            parameters.Add(parameter);
            DataTable myTable = ExecuteDBQuery(
                "SELECT BinaryContent FROM FileContent WHERE ID = [FileContentID:]", parameters, transaction);
            byte[] ret = null;
            if (myTable.Rows.Count > 0)
            {
                ret = (byte[])myTable.Rows[0]["BinaryContent"];
            }
            return ret;
        }

        /// <summary>
        /// Reads the bytes of the first FileContent row whose CheckSum equals checksum, or null if
        /// none. Because the savers reuse content by checksum, one row per checksum is the usual
        /// case, and every cache miss in this class ends up here.
        /// </summary>
        public byte[] GetFileContent(string checksum, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter = new OleDatabaseCommandParameter(
                "FileCheckSum", OleDbType.VarChar, checksum);
            parameters.Add(parameter);
            DataTable myTable = ExecuteDBQuery(
                "SELECT BinaryContent FROM FileContent WHERE CheckSum = [FileCheckSum:]", parameters, transaction);
            byte[] ret = null;
            if (myTable.Rows.Count > 0)
            {
                ret = (byte[])myTable.Rows[0]["BinaryContent"];
            }
            return ret;
        }

        /// <summary>
        /// Resolves a content ID to its checksum with a small query and serves the bytes through
        /// the checksum cache, so a cache hit avoids reading the BLOB. With the cache deactivated
        /// it reads bytes by ID directly; an unknown ID returns null in both modes.
        /// </summary>
        public byte[] GetFileContentUsingFileCache(int fileContentID, bool transaction)
        {
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();
            if (storage.DeactivateFileCache) { return GetFileContent(fileContentID, transaction); }
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter = new OleDatabaseCommandParameter(
                "FileContentID", OleDbType.Integer, fileContentID);
            parameters.Add(parameter);
            DataTable myTable = ExecuteDBQuery(
                "SELECT CheckSum FROM FileContent WHERE ID = [FileContentID:]", parameters, transaction);
            if (myTable.Rows.Count > 0)
            {
                string checkSum = Convert.ToString(myTable.Rows[0]["CheckSum"]);
                return GetFileContentUsingFileCache(checkSum, transaction);
            }
            return null;
        }

        /// <summary>
        /// Cache-first read by checksum: a hit returns the cached value, a miss reads from
        /// FileContent and adds the result, so a second request for the same checksum skips the
        /// database. With the cache deactivated every call goes to the database.
        /// </summary>
        public byte[] GetFileContentUsingFileCache(string checksum, bool transaction)
        {
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();
            if (storage.DeactivateFileCache) { return GetFileContent(checksum, transaction); }
            if (storage.FileContentCache.ContainsKey(checksum))
            {
                return storage.FileContentCache.GetItem(checksum);
            }
            byte[] fileContent = GetFileContent(checksum, transaction);
            storage.FileContentCache.Add(checksum, fileContent);
            return fileContent;
        }

        /// <summary>
        /// Returns the ID of the first FileContent row holding file.Checksum, or -1. Only the
        /// checksum string is compared, so two byte arrays with equal checksum strings count as the
        /// same content; the savers insert new content only on -1.
        /// </summary>
        public int CheckFileContentInDB(File file, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter = new OleDatabaseCommandParameter(
                "CheckSum", OleDbType.VarWChar, file.Checksum);
            parameters.Add(parameter);
            DataTable myTable = ExecuteDBQuery(
                "SELECT ID FROM FileContent WHERE CheckSum=[CheckSum:]", parameters, transaction);
            if (myTable.Rows.Count > 0)
            {
                return Convert.ToInt32(myTable.Rows[0]["ID"]);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns the raw DataTable of File nodes under parentNodeID through NodeLink, with SortNo
        /// and subtype, ordered by SortNo. No FileName join is made, so nodes without a FileName
        /// link are included here while the File loaders leave them out.
        /// </summary>
        public DataTable GetFileNodesWithSortNo(int parentNodeID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                "ParentNodeID", OleDbType.Integer, parentNodeID);
            OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                "NodeTypeID", OleDbType.Integer, (int)NodeTypes.File);
            parameters.Add(parameter1);
            parameters.Add(parameter2);
            DataTable ret = ExecuteDBQuery(
                "SELECT NodeLink.SortNo, FileNode.ID AS FileNodeID, FileNode.NodeSubTypeID\r\n"
                + "            FROM (Node AS ParentNode INNER JOIN NodeLink ON ParentNode.ID = NodeLink.ParentID) INNER JOIN Node AS FileNode ON NodeLink.ChildID = FileNode.ID\r\n" +
                "            WHERE ParentNode.ID=[ParentNodeID:] AND FileNode.NodeTypeID=[NodeTypeID:] ORDER BY NodeLink.SortNo",
                parameters, transaction);
            return ret;
        }

        /// <summary>
        /// Collects node IDs of File-type NodeLink children of parentID in database order. The
        /// (int) unboxing requires the ID column to arrive as Int32; any other numeric type throws
        /// InvalidCastException, unlike the Convert.ToInt32 used elsewhere.
        /// </summary>
        public List<int> GetFileNodeIDList(int parentID, bool transaction)
        {
            List<int> ret = new List<int>();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                "ParentNodeID", OleDbType.Integer, parentID);
            OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                "FileNodeTypeID", OleDbType.Integer, (int)NodeTypes.File);
            parameters.Add(parameter1);
            parameters.Add(parameter2);
            DataTable myTable = ExecuteDBQuery(
                "SELECT Node.ID\r\n"
                + "            FROM Node INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID\r\n"
                + "            WHERE NodeLink.ParentID=[ParentNodeID:] AND Node.NodeTypeID=[FileNodeTypeID:]",
                parameters, transaction);
            int rows = myTable.Rows.Count;
            for (int i = 0; i < rows; i++)
            {
                ret.Add((int)myTable.Rows[i]["ID"]);
            }
            return ret;
        }

        /// <summary>
        /// Ruft alle Dateien eines Knotens mit ihrer Sortiernummer ab.
        /// </summary>
        public List<NumberedObject> GetFileListWithSortNo(int parentNodeID, bool transaction)
        {
            // Joins NodeLink from the parent to each File node, then Link to FileName and
            // FileContent, so every row pairs a file with the SortNo of its NodeLink. No ORDER BY
            // is applied, so list order follows the database and SortNo travels in each
            // NumberedObject.
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();
            StructureRepository sr = Locator.Resolve<StructureRepository>();
            List<NumberedObject> ret = new List<NumberedObject>();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                "FileNodeTypeID", OleDbType.Integer, (int)NodeTypes.File);
            OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                "FileNameTableID", OleDbType.Integer, (int)TableNames.FILE_NAME);
            OleDatabaseCommandParameter parameter3 = new OleDatabaseCommandParameter(
                "ParentNodeID", OleDbType.Integer, parentNodeID);
            parameters.Add(parameter1);
            parameters.Add(parameter2);
            parameters.Add(parameter3);
            DataTable myTable = ExecuteDBQuery(
                "SELECT FileName.ID AS FileNameID, FileName.Label, FileContent.ID AS FileContentID, FileContent.FileCategory, FileContent.BinaryContent, FileContent.CheckSum, FileNode.NodeSubTypeID, FileNode.Label AS NodeLabel, NodeLink.SortNo, FileNode.ID AS FileNodeID\r\n"
                + "            FROM (NodeLink INNER JOIN (Node AS FileNode INNER JOIN (Link INNER JOIN (FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) ON Link.ChildID = FileName.ID) ON FileNode.ID = Link.ParentID) ON NodeLink.ChildID = FileNode.ID) INNER JOIN Node AS ParentNode ON NodeLink.ParentID = ParentNode.ID\r\n"
                + "            WHERE FileNode.NodeTypeID=[FileNodeTypeID:] AND Link.ChildTableNameID=[FileNameTableID:] AND ParentNode.ID=[ParentNodeID:]",
                parameters, transaction);
            int rows = myTable.Rows.Count;
            for (int i = 0; i < rows; i++)
            {
                int sortNo = Convert.ToInt32(myTable.Rows[i]["SortNo"]);
                int fileNodeID = Convert.ToInt32(myTable.Rows[i]["FileNodeID"]);
                int fileNameID = Convert.ToInt32(myTable.Rows[i]["FileNameID"]);
                int fileContentID = Convert.ToInt32(myTable.Rows[i]["FileContentID"]);
                string fileName = (string)myTable.Rows[i]["Label"];
                int nodeSubType = Convert.ToInt32(myTable.Rows[i]["NodeSubTypeID"]);
                int fileCategory;
                try
                {
                    fileCategory = Convert.ToInt32(myTable.Rows[i]["FileCategory"]);
                }
                catch
                {
                    fileCategory = 0;
                }
                // In search-table mode BinaryContent stays null even though the query still
                // selects the column.
                byte[] binaryContent = null;
                if (!storage.ForSearchTableBuilderOnly)
                {
                    binaryContent = (byte[])myTable.Rows[i]["BinaryContent"];
                }
                string checkSum = (string)myTable.Rows[i]["CheckSum"];
                File newFile = new File();
                newFile.FileNameID = fileNameID;
                newFile.FileContentID = fileContentID;
                newFile.FileName = fileName;
                newFile.FileCategory = fileCategory;
                newFile.BinaryContent = binaryContent;
                newFile.Checksum = checkSum;
                newFile.ID = fileNodeID;
                newFile.NodeType = (int)NodeTypes.File;
                newFile.NodeSubType = nodeSubType;
                // Unlike GetFile, this loader fills both Infos and LangDepInfos for every file.
                newFile.Infos = sr.GetInformationList(newFile.ID, transaction);
                newFile.LangDepInfos = sr.GetLanguageDependentInformationList(newFile.ID, 0, transaction);
                NumberedObject numberedFile = new NumberedObject();
                numberedFile.SortNo = sortNo;
                numberedFile.Content = newFile;
                ret.Add(numberedFile);
            }
            return ret;
        }

        /// <summary>
        /// Ruft alle Dateien eines Knotens mit ihrer Sortiernummer ab. Falls der Dateiinhalt 
        /// im Cache ist, wird auf einen Datenbankzugriff mit entsprechenden Ressourcen verzichtet.
        /// </summary>
        public List<NumberedObject> GetFileListWithSortNoUsingCache(int parentNodeID, bool transaction)
        {
            // With the cache active, metadata comes from GetIncompleteFileListWithSortNo and bytes
            // from FileContentCache, querying by checksum only on a miss. With DeactivateFileCache
            // set it falls back to GetFileListWithSortNo, which honours ForSearchTableBuilderOnly;
            // the cache path fills bytes regardless of that flag.
            List<NumberedObject> ret;
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();
            if (!storage.DeactivateFileCache)
            {
                ret = GetIncompleteFileListWithSortNo(parentNodeID, transaction);
                for (int i = 0; i < ret.Count; i++)
                {
                    if (storage.FileContentCache.ContainsKey(((File)ret[i].Content).Checksum))
                    {
                        ((File)ret[i].Content).BinaryContent = storage.FileContentCache.GetItem(((File)ret[i].Content).Checksum);
                    }
                    else
                    {
                        ((File)ret[i].Content).BinaryContent = GetFileContent(((File)ret[i].Content).Checksum, transaction);
                        // Adding right after the read means a later entry in this same list with
                        // the same checksum is served from the cache instead of a second query.
                        storage.FileContentCache.Add(((File)ret[i].Content).Checksum, ((File)ret[i].Content).BinaryContent);
                    }
                }
            }
            else
            {
                ret = GetFileListWithSortNo(parentNodeID, transaction);
            }
            return ret;
        }

        /// <summary>
        /// Ruft alle Dateien eines Knotens mit ihrer Sortiernummer, aber ohne Dateiinhalt ab.
        /// </summary>
        public List<NumberedObject> GetIncompleteFileListWithSortNo(int parentNodeID, bool transaction)
        {
            // Same join and row mapping as GetFileListWithSortNo without selecting BinaryContent,
            // which is set to null on every file; GetFileListWithSortNoUsingCache fills it
            // afterwards.
            StructureRepository sr = Locator.Resolve<StructureRepository>();
            List<NumberedObject> ret = new List<NumberedObject>();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                "FileNodeTypeID", OleDbType.Integer, (int)NodeTypes.File);
            OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                "FileNameTableID", OleDbType.Integer, (int)TableNames.FILE_NAME);
            OleDatabaseCommandParameter parameter3 = new OleDatabaseCommandParameter(
                "ParentNodeID", OleDbType.Integer, parentNodeID);
            parameters.Add(parameter1);
            parameters.Add(parameter2);
            parameters.Add(parameter3);
            DataTable myTable = ExecuteDBQuery(
                "SELECT FileName.ID AS FileNameID, FileName.Label, FileContent.ID AS FileContentID, FileContent.FileCategory, FileContent.CheckSum, FileNode.NodeSubTypeID, FileNode.Label AS NodeLabel, NodeLink.SortNo, FileNode.ID AS FileNodeID\r\n"
                + "            FROM (NodeLink INNER JOIN (Node AS FileNode INNER JOIN (Link INNER JOIN (FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) ON Link.ChildID = FileName.ID) ON FileNode.ID = Link.ParentID) ON NodeLink.ChildID = FileNode.ID) INNER JOIN Node AS ParentNode ON NodeLink.ParentID = ParentNode.ID\r\n"
                + "            WHERE FileNode.NodeTypeID=[FileNodeTypeID:] AND Link.ChildTableNameID=[FileNameTableID:] AND ParentNode.ID=[ParentNodeID:]",
                parameters, transaction);
            int rows = myTable.Rows.Count;
            for (int i = 0; i < rows; i++)
            {
                int sortNo = Convert.ToInt32(myTable.Rows[i]["SortNo"]);
                int fileNodeID = Convert.ToInt32(myTable.Rows[i]["FileNodeID"]);
                int fileNameID = Convert.ToInt32(myTable.Rows[i]["FileNameID"]);
                int fileContentID = Convert.ToInt32(myTable.Rows[i]["FileContentID"]);
                string fileName = (string)myTable.Rows[i]["Label"];
                int nodeSubType = Convert.ToInt32(myTable.Rows[i]["NodeSubTypeID"]);
                int fileCategory;
                try
                {
                    fileCategory = Convert.ToInt32(myTable.Rows[i]["FileCategory"]);
                }
                catch
                {
                    fileCategory = 0;
                }
                string checkSum = (string)myTable.Rows[i]["CheckSum"];
                File newFile = new File();
                newFile.FileNameID = fileNameID;
                newFile.FileContentID = fileContentID;
                newFile.FileName = fileName;
                newFile.FileCategory = fileCategory;
                newFile.BinaryContent = null;
                newFile.Checksum = checkSum;
                newFile.ID = fileNodeID;
                newFile.NodeType = (int)NodeTypes.File;
                newFile.NodeSubType = nodeSubType;
                newFile.Infos = sr.GetInformationList(newFile.ID, transaction);
                newFile.LangDepInfos = sr.GetLanguageDependentInformationList(newFile.ID, 0, transaction);
                NumberedObject numberedFile = new NumberedObject();
                numberedFile.SortNo = sortNo;
                numberedFile.Content = newFile;
                ret.Add(numberedFile);
            }
            return ret;
        }

        /// <summary>
        /// Loads one File node with its bytes, or returns null when the node is missing, is not of
        /// type File, or has no FileName link. If the node links to several FileName rows only the
        /// first row is used, and only Infos is loaded; LangDepInfos keeps the File constructor's
        /// value.
        /// </summary>
        public File GetFile(int fileNodeID, bool transaction)
        {
            StructureRepository sr = Locator.Resolve<StructureRepository>();
            File theFile = null;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                "FileNameTableID", OleDbType.Integer, (int)TableNames.FILE_NAME);
            OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                "FileNodeID", OleDbType.Integer, fileNodeID);
            OleDatabaseCommandParameter parameter3 = new OleDatabaseCommandParameter(
                "NodeTypeID", OleDbType.Integer, (int)NodeTypes.File);
            parameters.Add(parameter1);
            parameters.Add(parameter2);
            parameters.Add(parameter3);
            DataTable myTable = ExecuteDBQuery(
                "SELECT FileName.ID AS FileNameID, FileName.[Label], FileContent.ID AS FileContentID, Node.NodeSubTypeID, Node.[Label] AS NodeLabel, FileContent.FileCategory, FileContent.BinaryContent, FileContent.CheckSum\r\n" +
                "            FROM (Link INNER JOIN Node ON Link.ParentID = Node.ID) INNER JOIN (FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) ON Link.ChildID = FileName.ID\r\n" +
                "            WHERE Link.ChildTableNameID=[FileNameTableID:] AND Node.ID=[FileNodeID:] AND Node.NodeTypeID=[NodeTypeID:]",
                parameters, transaction);
            if (myTable.Rows.Count > 0)
            {
                int fileNameID = Convert.ToInt32(myTable.Rows[0]["FileNameID"]);
                int fileContentID = Convert.ToInt32(myTable.Rows[0]["FileContentID"]);
                string fileName = (string)myTable.Rows[0]["Label"];
                int nodeSubType = Convert.ToInt32(myTable.Rows[0]["NodeSubTypeID"]);
                int fileCategory;
                try
                {
                    fileCategory = Convert.ToInt32(myTable.Rows[0]["FileCategory"]);
                }
                catch
                {
                    fileCategory = 0;
                }
                byte[] binaryContent = (byte[])myTable.Rows[0]["BinaryContent"];
                string checkSum = (string)myTable.Rows[0]["CheckSum"];
                theFile = new File();
                theFile.FileNameID = fileNameID;
                theFile.FileContentID = fileContentID;
                theFile.FileName = fileName;
                theFile.FileCategory = fileCategory;
                theFile.BinaryContent = binaryContent;
                theFile.Checksum = checkSum;
                theFile.ID = fileNodeID;
                theFile.NodeType = (int)NodeTypes.File;
                theFile.NodeSubType = nodeSubType;
                theFile.Infos = sr.GetInformationList(fileNodeID, transaction);
            }
            return theFile;
        }

        /// <summary>
        /// usingCache false and a deactivated cache both route to the direct loader; otherwise
        /// metadata is loaded without bytes and BinaryContent is filled from the checksum cache,
        /// reading and caching on a miss. A missing node yields null on every path.
        /// </summary>
        public File GetFile(int fileNodeID, bool usingCache, bool transaction)
        {
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();
            if (usingCache)
            {
                File theFile;
                if (!storage.DeactivateFileCache)
                {
                    theFile = GetFileWithoutContent(fileNodeID, transaction);
                    // Returning here keeps the checksum lookups below from dereferencing a null
                    // file when the node is missing.
                    if (theFile == null) { return null; }
                    if (storage.FileContentCache.ContainsKey(theFile.Checksum))
                    {
                        theFile.BinaryContent = storage.FileContentCache.GetItem(theFile.Checksum);
                    }
                    else
                    {
                        theFile.BinaryContent = GetFileContent(theFile.Checksum, transaction);
                        storage.FileContentCache.Add(theFile.Checksum, theFile.BinaryContent);
                    }
                }
                else
                {
                    theFile = GetFile(fileNodeID, transaction);
                }
                return theFile;
            }
            else
            {
                return GetFile(fileNodeID, transaction);
            }
        }

        /// <summary>
        /// Same lookup as GetFile(int, bool) without the BinaryContent column; BinaryContent is set
        /// to null and only Infos is loaded, which is what the cache path of GetFile expects to
        /// fill in.
        /// </summary>
        public File GetFileWithoutContent(int fileNodeID, bool transaction)
        {
            StructureRepository sr = Locator.Resolve<StructureRepository>();
            File theFile = null;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                "FileNameTableID", OleDbType.Integer, (int)TableNames.FILE_NAME);
            OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                "FileNodeID", OleDbType.Integer, fileNodeID);
            OleDatabaseCommandParameter parameter3 = new OleDatabaseCommandParameter(
                "NodeTypeID", OleDbType.Integer, (int)NodeTypes.File);
            parameters.Add(parameter1);
            parameters.Add(parameter2);
            parameters.Add(parameter3);
            DataTable myTable = ExecuteDBQuery(
                "SELECT FileName.ID AS FileNameID, FileName.[Label], FileContent.ID AS FileContentID, Node.NodeSubTypeID, Node.[Label] AS NodeLabel, FileContent.FileCategory, FileContent.CheckSum\r\n" +
                "            FROM (Link INNER JOIN Node ON Link.ParentID = Node.ID) INNER JOIN (FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) ON Link.ChildID = FileName.ID\r\n" +
                "            WHERE Link.ChildTableNameID=[FileNameTableID:] AND Node.ID=[FileNodeID:] AND Node.NodeTypeID=[NodeTypeID:]",
                parameters, transaction);
            if (myTable.Rows.Count > 0)
            {
                int fileNameID = Convert.ToInt32(myTable.Rows[0]["FileNameID"]);
                int fileContentID = Convert.ToInt32(myTable.Rows[0]["FileContentID"]);
                string fileName = (string)myTable.Rows[0]["Label"];
                int nodeSubType = Convert.ToInt32(myTable.Rows[0]["NodeSubTypeID"]);
                int fileCategory;
                try
                {
                    fileCategory = Convert.ToInt32(myTable.Rows[0]["FileCategory"]);
                }
                catch
                {
                    fileCategory = 0;
                }
                string checkSum = (string)myTable.Rows[0]["CheckSum"];
                theFile = new File();
                theFile.FileNameID = fileNameID;
                theFile.FileContentID = fileContentID;
                theFile.FileName = fileName;
                theFile.FileCategory = fileCategory;
                theFile.BinaryContent = null;
                theFile.Checksum = checkSum;
                theFile.ID = fileNodeID;
                theFile.NodeType = (int)NodeTypes.File;
                theFile.NodeSubType = nodeSubType;
                theFile.Infos = sr.GetInformationList(fileNodeID, transaction);
            }
            return theFile;
        }

        /// <summary>
        /// Builds an unsaved File from an existing FileName row and its content, with ID -1 and the
        /// given subtype, or returns null for an unknown fileNameID. Passed to SaveFile, its
        /// checksum and label normally lead back to the same FileContent and FileName rows, so only
        /// a new Node is created. Infos and LangDepInfos are not loaded here.
        /// </summary>
        public File GetNewFileNodeByFileNameID(int fileNameID, NodeSubTypes nodeSubType, bool transaction)
        {
            File theFile = null;
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                "FileNameID", OleDbType.Integer, fileNameID);
            parameters.Add(parameter1);
            DataTable myTable =
                ExecuteDBQuery(
                    "SELECT FileName.ID AS FileNameID, FileName.[Label], FileContent.ID AS FileContentID, FileContent.FileCategory, FileContent.BinaryContent, FileContent.CheckSum\r\n" +
                    "            FROM FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID\r\n" +
                    "            WHERE FileName.ID = [FileNameID:]",
                    parameters, transaction);
            if (myTable.Rows.Count > 0)
            {
                int fileNameID1 = Convert.ToInt32(myTable.Rows[0]["FileNameID"]);
                int fileContentID = Convert.ToInt32(myTable.Rows[0]["FileContentID"]);
                string fileName = (string)myTable.Rows[0]["Label"];
                int fileCategory;
                try
                {
                    fileCategory = Convert.ToInt32(myTable.Rows[0]["FileCategory"]);
                }
                catch
                {
                    fileCategory = 0;
                }
                byte[] binaryContent = (byte[])myTable.Rows[0]["BinaryContent"];
                string checkSum = (string)myTable.Rows[0]["CheckSum"];
                theFile = new File();
                theFile.FileNameID = fileNameID1;
                theFile.FileContentID = fileContentID;
                theFile.FileName = fileName;
                theFile.FileCategory = fileCategory;
                theFile.BinaryContent = binaryContent;
                theFile.Checksum = checkSum;
                theFile.ID = -1;
                theFile.NodeType = (int)NodeTypes.File;
                theFile.NodeSubType = (int)nodeSubType;
            }
            return theFile;
        }

        /// <summary>
        /// Looks up a FileName row by exact label and content ID and returns its ID, or -1.
        /// Example: label a.txt on content 12 matches only a row holding both values; the same
        /// label on content 13 returns -1, and the savers then insert a new row.
        /// </summary>
        public int GetFileNameID(string fileName, int fileContentID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                "FileName", OleDbType.VarWChar, fileName);
            OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                "FileContentID", OleDbType.Integer, fileContentID);
            parameters.Add(parameter1);
            parameters.Add(parameter2);
            DataTable myTable = ExecuteDBQuery(
                "SELECT FileName.ID AS FileNameID\r\n" +
                "            FROM FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID\r\n" +
                "            WHERE (((FileName.Label)=[FileName:]) AND ((FileContent.ID)=[FileContentID:]))",
                parameters, transaction);
            if (myTable.Rows.Count > 0)
            {
                return Convert.ToInt32(myTable.Rows[0]["FileNameID"]);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns one row per FileName with its content ID, category and checksum, sorted by
        /// category then label, plus a computed Used column counting Link rows that point at that
        /// FileName. Example: FileName 7 linked from three nodes gets Used 3; a name with no links
        /// gets 0.
        /// </summary>
        public DataTable GetFileTable(bool transaction)
        {
            // First(...) is an Access SQL aggregate; with CheckSum outside the GROUP BY it takes
            // one value per group, and each group is a single FileName and content pair, so it is
            // that content's checksum.
            string query = "SELECT FileName.ID AS FileNameID, FileName.Label, FileContent.ID AS FileContentID, FileContent.FileCategory, First(FileContent.CheckSum) AS CheckSum\r\n" +
                                "                                FROM FileContent INNER JOIN FileName ON FileContent.ID = FileName.FileContentID\r\n" +
                                "                                GROUP BY FileName.ID, FileName.Label, FileContent.ID, FileContent.FileCategory\r\n" +
                                "                                ORDER BY FileContent.FileCategory, FileName.Label;\r\n" +
                                "                                ";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            DataTable dt = ExecuteDBQuery(query, parameters, transaction);
            // Link.ChildTableNameID is part of the GROUP BY so HAVING can filter on it; counts are
            // per child ID within the FileName table, so links from other tables that share a
            // numeric ID are not counted.
            query = "SELECT Link.ChildID, Count(Link.ChildID) AS Used FROM Link\r\n"
                + "            GROUP BY Link.ChildID, Link.ChildTableNameID\r\n"
                + "            HAVING Link.ChildTableNameID=[FileNameTableID:]";
            parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter =
                new OleDatabaseCommandParameter("FileNameTableID", OleDbType.Integer, (int)TableNames.FILE_NAME);
            parameters.Add(parameter);
            DataTable dt2 = ExecuteDBQuery(query, parameters, transaction);
            // The Used column is added after loading and filled row by row, comparing every file
            // row against every link group; rows without a matching group get 0.
            dt.Columns.Add("Used", Type.GetType("System.Int32"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                bool found = false;
                for (int j = 0; j < dt2.Rows.Count; j++)
                {
                    // Both IDs are converted to UInt32 so values of differing integer column types
                    // still compare by value; a negative ID would throw OverflowException here.
                    if (Convert.ToUInt32(dt2.Rows[j]["ChildID"]) == Convert.ToUInt32(dt.Rows[i]["FileNameID"]))
                    {
                        dt.Rows[i]["Used"] = Convert.ToUInt32(dt2.Rows[j]["Used"]);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    dt.Rows[i]["Used"] = 0;
                }
            }
            return dt;
        }

        #region Maintenance

        /// <summary>
        /// Stores content and name rows without touching Node rows. With update false it behaves
        /// like the first half of SaveFile. With update true, file.FileNameID and FileContentID are
        /// read as the currently stored rows: it finds or creates rows for the new label and
        /// content, moves the FILE_NAME links from the old name to the new one, deletes the old
        /// FileName row, and deletes the old content once unreferenced.
        /// </summary>
        public int SaveFileWithoutNode(File file, bool update, bool transaction)
        {
            RepositoryStorage storage = Locator.Resolve<RepositoryStorage>();
            StructureRepository sr = Locator.Resolve<StructureRepository>();
            if (!storage.DeactivateFileCache && !storage.FileContentCache.ContainsKey(file.Checksum))
            {
                storage.FileContentCache.Add(file.Checksum, file.BinaryContent);
            }

            if (!update)
            {
                file.FileContentID = CheckFileContentInDB(file, transaction);
                if (file.FileContentID == -1)
                {
                    file.FileContentID = sr.GetNextFreeId("FileContent", transaction);
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                        new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                        "ID", OleDbType.Integer, file.FileContentID);
                    OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                        "BinaryContent", OleDbType.Binary, file.BinaryContent);
                    OleDatabaseCommandParameter parameter3 = new OleDatabaseCommandParameter(
                        "CheckSum", OleDbType.VarWChar, file.Checksum);
                    OleDatabaseCommandParameter parameter4 = new OleDatabaseCommandParameter(
                        "FileCategory", OleDbType.Integer, file.FileCategory);
                    parameters.Add(parameter1);
                    parameters.Add(parameter2);
                    parameters.Add(parameter3);
                    parameters.Add(parameter4);
                    int rows = ExecuteDBNonQuery(
                        "INSERT INTO FileContent (ID, BinaryContent, CheckSum, FileCategory) VALUES ([ID:], [BinaryContent:], [CheckSum:], [FileCategory:])",
                        parameters, transaction);
                    if (rows != 1)
                    {
                        throw new Exception();
                    }
                }
                file.FileNameID = GetFileNameID(file.FileName, file.FileContentID, transaction);
                if (file.FileNameID == -1)
                {
                    file.FileNameID = sr.GetNextFreeId("FileName", transaction);
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                        new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                        "ID", OleDbType.Integer, file.FileNameID);
                    OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                        "BinaryContent", OleDbType.VarWChar, file.FileName);
                    OleDatabaseCommandParameter parameter3 = new OleDatabaseCommandParameter(
                        "CheckSum", OleDbType.VarWChar, file.FileContentID);
                    parameters.Add(parameter1);
                    parameters.Add(parameter2);
                    parameters.Add(parameter3);
                    int rows = ExecuteDBNonQuery(
                        "INSERT INTO FileName (ID, Label, FileContentID) VALUES ([ID:], [BinaryContent:], [CheckSum:])",
                        parameters, transaction);
                    if (rows != 1)
                    {
                        throw new Exception();
                    }
                }
                // Returns the FileName ID, not a node ID as SaveFile does.
                return file.FileNameID;
            }
            else
            {
                // The incoming IDs are captured before the lookups overwrite them; they identify
                // what to relink and clean up afterwards.
                int oldFileContentID = file.FileContentID;
                file.FileContentID = CheckFileContentInDB(file, transaction);
                if (file.FileContentID == -1)
                {
                    file.FileContentID = sr.GetNextFreeId("FileContent", transaction);
                    string query =
                        "INSERT INTO FileContent (ID, BinaryContent, CheckSum, FileCategory) VALUES ([ID:], [BinaryContent:], [CheckSum:], [FileCategory:])";
                    OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                        new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                    OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                        "ID", OleDbType.Integer, file.FileContentID);
                    OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                        "BinaryContent", OleDbType.Binary, file.BinaryContent);
                    OleDatabaseCommandParameter parameter3 = new OleDatabaseCommandParameter(
                        "CheckSum", OleDbType.VarWChar, file.Checksum);
                    OleDatabaseCommandParameter parameter4 = new OleDatabaseCommandParameter(
                        "FileCategory", OleDbType.Integer, file.FileCategory);
                    parameters.Add(parameter1);
                    parameters.Add(parameter2);
                    parameters.Add(parameter3);
                    parameters.Add(parameter4);
                    int rows = ExecuteDBNonQuery(query, parameters, transaction);
                    if (rows != 1)
                    {
                        throw new Exception();
                    }
                }
                int oldFileNameID = file.FileNameID;
                file.FileNameID = GetFileNameID(file.FileName, file.FileContentID, transaction);
                // Both lookups landing on the previous IDs means label and content are unchanged.
                // Example: old name 5 on content 12 with the same label and checksum gives content
                // 12 and name 5, so RollBackTransaction runs and -2 is returned instead of an ID.
                if (file.FileNameID == oldFileNameID && file.FileContentID == oldFileContentID)
                {
                    RollBackTransaction();
                    return -2;
                }
                else
                {
                    // Reached when label or content changed. If a FileName row with the new label
                    // and content already exists it is reused, so the old row's links are merged
                    // into it below.
                    if (file.FileNameID == -1)
                    {
                        file.FileNameID = sr.GetNextFreeId("FileName", transaction);
                        string query = "INSERT INTO FileName (ID, Label, FileContentID) VALUES ([ID:], [BinaryContent:], [CheckSum:])";
                        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                            new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                                            "ID", OleDbType.Integer, file.FileNameID);
                        OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                            "BinaryContent", OleDbType.VarWChar, file.FileName);
                        OleDatabaseCommandParameter parameter3 = new OleDatabaseCommandParameter(
                            "CheckSum", OleDbType.VarWChar, file.FileContentID);
                        parameters.Add(parameter1);
                        parameters.Add(parameter2);
                        parameters.Add(parameter3);
                        int rows = ExecuteDBNonQuery(query, parameters, transaction);
                        if (rows != 1)
                        {
                            throw new Exception();
                        }
                    }
                    // An old ID of -1 means no stored name existed, so there are no links to move
                    // and no row to delete. Links are repointed before the old FileName row is
                    // deleted, so no Link row is left naming a removed FileName.
                    if (oldFileNameID != -1)
                    {
                        string query = "UPDATE Link SET ChildID=[NewChildID:] WHERE ChildTableNameID=[ChildTableNameID:] AND ChildID=[ChildID:]";
                        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = 
                            new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                            "NewChildID", OleDbType.Integer, file.FileNameID);
                        OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                            "ChildTableNameID", OleDbType.Integer, (int)TableNames.FILE_NAME);
                        OleDatabaseCommandParameter parameter3 = new OleDatabaseCommandParameter(
                            "ChildID", OleDbType.Integer, oldFileNameID);
                        parameters.Add(parameter1);
                        parameters.Add(parameter2);
                        parameters.Add(parameter3);
                        // The affected row count of this UPDATE is not inspected, so a name with
                        // zero links passes through without error.
                        ExecuteDBNonQuery(query, parameters, transaction);
                        query = "DELETE FileName.* FROM FileName WHERE ID=[OldFileNameID:]";
                        parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        parameter1 = new OleDatabaseCommandParameter(
                            "OldFileNameID", OleDbType.Integer, oldFileNameID);
                        parameters.Add(parameter1);
                        ExecuteDBNonQuery(query, parameters, transaction);
                    }
                    if (oldFileContentID != -1)
                    {
                        // usedCount starts at 1 so a content ID the grouping query does not return
                        // is left alone. The LEFT JOIN makes a content row with no referencing
                        // FileName come back with Used 0, which triggers the delete: old content
                        // 12 whose only name was just deleted counts 0 and is removed.
                        int usedCount = 1;
                        string query = "SELECT FileContent.ID, Count(FileName.ID) AS Used FROM FileContent LEFT JOIN FileName ON FileContent.ID = FileName.FileContentID\r\n" +
                                            "                    GROUP BY FileContent.ID HAVING FileContent.ID=[FileContentID:]";
                        OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                           new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                        OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                            "FileContentID", OleDbType.Integer, oldFileContentID);
                        parameters.Add(parameter1);
                        DataTable myTable = ExecuteDBQuery(query, parameters, transaction);
                        if (myTable.Rows.Count > 0)
                        {
                            usedCount = Convert.ToInt32(myTable.Rows[0]["Used"]);
                        }
                        if (usedCount == 0)
                        {
                            query = "DELETE FileContent.* FROM FileContent WHERE FileContent.ID=[FileContentID:]";
                            parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                            parameter1 = new OleDatabaseCommandParameter(
                                                        "FileContentID", OleDbType.Integer, oldFileContentID);
                            parameters.Add(parameter1);
                            int rows = ExecuteDBNonQuery(query, parameters, transaction);
                            if (rows != 1)
                            {
                                throw new Exception();
                            }
                        }
                    }
                }
                // On the changed path this is the FileName ID found or inserted above; -1 cannot
                // come back here because a missing name is inserted before this point.
                return file.FileNameID;
            }
        }

        /// <summary>
        /// Removes a FileName row, optionally every FILE_NAME Link pointing at it, then its content
        /// if no other FileName still uses it; Node rows are not touched. An unknown fileNameID
        /// leaves fileContentID at -1, the count query then returns no row, usedCount stays 1 and
        /// no content is deleted.
        /// </summary>
        public void DeleteFile(int fileNameID, bool withTopLinks, bool transaction)
        {
            int fileContentID = -1;
            string query = "SELECT FileName.FileContentID FROM FileName WHERE FileName.ID=[FileNameID:]";
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter1 = new OleDatabaseCommandParameter(
                "FileNameID", OleDbType.Integer, fileNameID);
            parameters.Add(parameter1);
            DataTable myTable = ExecuteDBQuery(query, parameters, transaction);
            if (myTable.Rows.Count > 0)
            {
                fileContentID = Convert.ToInt32(myTable.Rows[0]["FileContentID"]);
            }
            // The content ID has to be read before this delete, because afterwards the FileName
            // row no longer exists to supply it.
            query = "DELETE FileName.* FROM FileName WHERE FileName.ID=[FileNameID:]";
            parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameter1 = new OleDatabaseCommandParameter(
                "FileNameID", OleDbType.Integer, fileNameID);
            parameters.Add(parameter1);
            ExecuteDBNonQuery(query, parameters, transaction);

            // With withTopLinks false, Link rows whose ChildID names the deleted FileName stay in
            // place.
            if (withTopLinks)
            {
                query = "DELETE FROM Link WHERE ChildID=[ChildID:] AND ChildTableNameID=[TableNameID:]";
                parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parameter1 = new OleDatabaseCommandParameter(
                    "ChildID", OleDbType.Integer, fileNameID);
                OleDatabaseCommandParameter parameter2 = new OleDatabaseCommandParameter(
                    "TableNameID", OleDbType.Integer, (int)TableNames.FILE_NAME);
                parameters.Add(parameter1);
                parameters.Add(parameter2);
                ExecuteDBNonQuery(query, parameters, transaction);
            }

            // The reference count runs after the FileName delete, so the row just removed no
            // longer counts; content still used by another name keeps a count of 1 or more and is
            // kept.
            int usedCount = 1;
            query = "SELECT FileContent.ID, Count(FileName.ID) AS Used FROM FileContent LEFT JOIN FileName ON FileContent.ID = FileName.FileContentID\r\n" +
                                "                GROUP BY FileContent.ID HAVING FileContent.ID=[FileContentID:]";
            parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            parameter1 = new OleDatabaseCommandParameter(
                "FileContentID", OleDbType.Integer, fileContentID);
            parameters.Add(parameter1);
            myTable = ExecuteDBQuery(query, parameters, transaction);
            if (myTable.Rows.Count > 0)
            {
                usedCount = Convert.ToInt32(myTable.Rows[0]["Used"]);
            }
            if (usedCount == 0)
            {
                query = "DELETE FileContent.* FROM FileContent WHERE FileContent.ID=[FileContentID:]";
                parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                parameter1 = new OleDatabaseCommandParameter(
                    "FileContentID", OleDbType.Integer, fileContentID);
                parameters.Add(parameter1);
                int rows = ExecuteDBNonQuery(query, parameters, transaction);
                // The count query just returned this content ID, so the delete must affect exactly
                // one row; any other count raises a plain Exception.
                if (rows != 1)
                {
                    throw new Exception();
                }
            }
        }

        #endregion Maintenance
        #region Pictures
        /// <summary>
        /// Decodes a FileContent row into a System.Drawing Image, or returns null when the ID is
        /// unknown. Image.FromStream throws ArgumentException when the bytes are not a supported
        /// image format, and a NULL BinaryContent fails earlier at the byte[] cast.
        /// </summary>
        public Image GetPicture(int fileContentID, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter = new OleDatabaseCommandParameter(
                "FileContentID", OleDbType.Integer, fileContentID);
            parameters.Add(parameter);
            DataTable myTable = ExecuteDBQuery(
                "SELECT BinaryContent FROM FileContent WHERE ID=[FileContentID:]", parameters, transaction);
            byte[] content;
            if (myTable.Rows.Count > 0)
            {
                content = (byte[])myTable.Rows[0]["BinaryContent"];
            }
            else
            {
                return null;
            }
            Image img;
            // The stream must stay open for the lifetime of the image.
            MemoryStream stream = new MemoryStream(content);
            img = Image.FromStream(stream);
            return img;
        }

        /// <summary>
        /// Same query as GetFileItemList with the category fixed at 1, returning Item(FileName ID,
        /// label, FileContent ID) sorted by label; content shared by several names yields one item
        /// per name.
        /// </summary>
        public List<Item> GetPictureList(bool transaction)
        {
            List<Item> ret = new List<Item>();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter = new OleDatabaseCommandParameter(
                "FC", OleDbType.Integer, 1);
            parameters.Add(parameter);
            DataTable myTable = ExecuteDBQuery(
                "SELECT [FileName].[Label], [FileName].[ID] AS [FileNameID], [FileContent].[ID] AS [FCID] FROM [FileName] INNER JOIN [FileContent] ON [FileName].[FileContentID] = [FileContent].[ID] WHERE [FileContent].[FileCategory]=[FC:] ORDER BY [FileName].[Label]",
                parameters, transaction);
            int rows = myTable.Rows.Count;
            for (int i = 0; i < rows; i++)
            {
                int fileNameID = Convert.ToInt32(myTable.Rows[i]["FileNameID"]);
                string label = (string)myTable.Rows[i]["Label"];
                int fcid = Convert.ToInt32(myTable.Rows[i]["FCID"]);
                Item newItem = new Item(fileNameID, label, fcid);
                ret.Add(newItem);
            }
            return ret;
        }

        /// <summary>
        /// Lists FileName rows whose content carries the given category, one Item per name, sorted
        /// by label, and returns an empty list when no content has that category.
        /// </summary>
        public List<Item> GetFileItemList(FileCategories fileCategory, bool transaction)
        {
            List<Item> ret = new List<Item>();
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters =
                new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter parameter = new OleDatabaseCommandParameter(
                "FC", OleDbType.Integer, (int)fileCategory);
            parameters.Add(parameter);
            DataTable myTable = ExecuteDBQuery(
                "SELECT [FileName].[Label], [FileName].[ID] AS [FileNameID], [FileContent].[ID] AS [FCID] FROM [FileName] INNER JOIN [FileContent] ON [FileName].[FileContentID] = [FileContent].[ID] WHERE [FileContent].[FileCategory]=[FC:] ORDER BY [FileName].[Label]",
                parameters, transaction);
            int rows = myTable.Rows.Count;
            for (int i = 0; i < rows; i++)
            {
                int fileNameID = Convert.ToInt32(myTable.Rows[i]["FileNameID"]);
                string label = (string)myTable.Rows[i]["Label"];
                int fcid = Convert.ToInt32(myTable.Rows[i]["FCID"]);
                Item newItem = new Item(fileNameID, label, fcid);
                ret.Add(newItem);
            }
            return ret;
        }
        #endregion Pictures
    }
}
