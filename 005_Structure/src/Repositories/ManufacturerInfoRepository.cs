/*
 * Saves and loads manufacturer info nodes. Each is a MANUFACTURERINFO node under the manufacturer
 * info pool top node, with its Information, language-dependent information and files attached
 * through StructureRepository and FileRepository. Saving either creates the node or clears its
 * info links before saving the lists again. The list reader loads each pool child in full.
 */
using System.Collections.Generic;
using DBI;

namespace Structure.Repositories
{
    internal class ManufacturerInfoRepository : DataRepository
    {
        /// <summary>
        /// Initializes a new ManufactuerInfoRepository with a DBI object 
        /// </summary>
        /// <param name="dbi">A database interface object which will be used for database access</param>
        public ManufacturerInfoRepository(DBI.DBI dbi) : base(dbi)
        {
        }
        /// <summary>
        /// Saves/Updates a ManufactuerInfo object
        /// </summary>
        /// <param name="transaction">if true it uses a transaction</param>
        /// <returns>The node ID of the ManufactuerInfo</returns>
        public int SaveManufacturerInformation(ManufacturerInfo manufInfo, bool transaction)
        {
            var structureRepository = Locator.Resolve<StructureRepository>();
            var fileRepository = Locator.Resolve<FileRepository>();
            //Update ManufactuerInfo
            if (manufInfo.ID == -1)
            {
                //New manufInfo
                manufInfo.ID = structureRepository.CreateNewNode((int)StructureEnums.NodeTypes.MANUFACTURERINFO, 0, string.Empty, transaction);
                // The new node id must be on manufInfo before the list saves run, because they
                // receive the object or its ID.
                structureRepository.SaveInformationList(manufInfo, transaction);
                structureRepository.SaveLangDepInfoList(manufInfo, transaction);
                fileRepository.SaveFileList(manufInfo.ID, manufInfo.Files, transaction);
                // CreateLinkIfNotExists keeps repeated saves from adding a second pool link.
                structureRepository.CreateLinkIfNotExists((int)StructureEnums.TopNode.ManufacturerInfoPool, StructureEnums.TableNames.Node, manufInfo.ID, StructureEnums.TableNames.Node, 0, transaction);
            }
            else
            {
                // Existing info and language-dependent info links are removed first, so the lists
                // on manufInfo replace the stored ones. File links are not removed before
                // SaveFileList is called.
                structureRepository.DeleteAllInfoLinks(manufInfo.ID, transaction);
                structureRepository.DeleteAllLangDepInfoLinks(manufInfo.ID, transaction);
                structureRepository.SaveInformationList(manufInfo, transaction);
                structureRepository.SaveLangDepInfoList(manufInfo, transaction);
                fileRepository.SaveFileList(manufInfo.ID, manufInfo.Files, transaction);
                structureRepository.CreateLinkIfNotExists((int)StructureEnums.TopNode.ManufacturerInfoPool, StructureEnums.TableNames.Node, manufInfo.ID, StructureEnums.TableNames.Node, 0, transaction);
            }
            return manufInfo.ID;
        }
        /// <summary>
        /// Reads a ManufactuerInfo object
        /// </summary>
        /// <returns>A ManufactuerInfo object</returns>
        public ManufacturerInfo GetManufacturerInformation(int manufInfoNodeID, bool transaction)
        {
            var structureRepository = Locator.Resolve<StructureRepository>();
            var fileRepository = Locator.Resolve<FileRepository>();
            var manufacturerInfo = new ManufacturerInfo {ID = manufInfoNodeID};
            manufacturerInfo.Infos = structureRepository.GetInformationList(manufacturerInfo.ID, transaction);
            // Language-dependent info is read with langID 0, and files come from FileRepository's
            // cached reader.
            manufacturerInfo.LangDepInfos = structureRepository.GetLanguageDependentInformationList(manufacturerInfo.ID, 0, transaction);
            manufacturerInfo.Files = fileRepository.GetFileListUsingCache(manufacturerInfo.ID, transaction);
            return manufacturerInfo;
        }
        /// <summary>
        /// Returns a List of all ManufactuerInfo objects in the DB
        /// </summary>
        public List<ManufacturerInfo> GetManufacturerInfoList(bool transaction)
        {
            var structureRepository = Locator.Resolve<StructureRepository>();
            var accessoryList = new List<ManufacturerInfo>();
            // Each MANUFACTURERINFO child of the pool is read in full, with one
            // GetManufacturerInformation call per node.
            foreach (var node in structureRepository.GetSubNodes((int)StructureEnums.TopNode.ManufacturerInfoPool, (int)StructureEnums.NodeTypes.MANUFACTURERINFO, transaction))
            {
                //read manufacturer info
                accessoryList.Add(GetManufacturerInformation(node.Id, transaction));
            }
            return accessoryList;
        }
    }
}
