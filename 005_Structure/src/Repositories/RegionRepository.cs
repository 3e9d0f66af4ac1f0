/*
 * Stores and reads regions. A region is a node linked under the Pool top node that carries
 * Information, language-dependent information and links to country nodes. Each operation has an
 * overload without a transaction flag, which falls back to DefaultUseTransaction; that value is
 * true unless the constructor sets it. Update and Delete first remove the region's links and then
 * rebuild or clean up. GetById adds country lookups from CountryRepository on top of
 * GetByIdWithoutCountries.
 */
using System.Collections.Generic;
using System.Linq;
using DBI;

namespace Structure.Repositories
{
    internal class RegionRepository : DataRepository
    {
        #region init

        /// <summary>
        /// Transaction flag used by the overloads that take none; it is changed only by the
        /// two-argument constructor.
        /// </summary>
        protected bool DefaultUseTransaction = true;

        public RegionRepository(DBI.DBI dbi)
            : base(dbi)
        {
        }

        public RegionRepository(DBI.DBI dbi, bool useTransaction)
            : base(dbi)
        {
            DefaultUseTransaction = useTransaction;
        }

        #endregion

        #region write

        public int Insert(Region region)
        {
            return Insert(region, DefaultUseTransaction);
        }

        public int Insert(Region region, bool useTransaction)
        {
            var structureRepository = Locator.Resolve<StructureRepository>();

            // The region's own node type is used with sub type 0. The new id is written back onto
            // the region before anything is saved or linked under it.
            region.ID = structureRepository.CreateNewNode(region.NodeType, 0, string.Empty, useTransaction);
            foreach (var info in region.LangDepInfos)
            {
                // SaveTranslations is set on every language-dependent info before the list is
                // saved, both here and in Update.
                info.SaveTranslations = true;
            }

            structureRepository.SaveInformationList(region, useTransaction);
            structureRepository.SaveLangDepInfoList(region, useTransaction);

            foreach (var country in region.Countries)
            {
                // Countries are linked as child nodes by their existing IDs; the country nodes
                // themselves are not saved here.
                structureRepository.CreateLinkIfNotExists(region.ID, StructureEnums.TableNames.Node, country.ID, StructureEnums.TableNames.Node, 0, useTransaction);
            }

            //create link to top node for region pool
            structureRepository.CreateLinkIfNotExists(StructureEnums.TopNode.Pool, StructureEnums.TableNames.Node, region.ID, StructureEnums.TableNames.Node, 0, useTransaction);

            return region.ID;
        }

        public void Update(Region region)
        {
            Update(region, DefaultUseTransaction);
        }

        public void Update(Region region, bool useTransaction)
        {
            var structureRepository = Locator.Resolve<StructureRepository>();
            // All node, info and language-dependent info links of the region are dropped first.
            // After the rebuild the region therefore holds exactly the countries and infos on the
            // object, and the pool link is re-created with CreateLinkIfNotExists at the end in
            // either case.
            structureRepository.DeleteAllNodeLinks(region.ID, useTransaction);
            structureRepository.DeleteAllInfoLinks(region.ID, useTransaction);
            structureRepository.DeleteAllLangDepInfoLinks(region.ID, useTransaction);

            foreach (var country in region.Countries)
            {
                structureRepository.CreateLinkIfNotExists(region.ID, StructureEnums.TableNames.Node, country.ID, StructureEnums.TableNames.Node, 0, useTransaction);
            }

            foreach (var info in region.LangDepInfos)
            {
                info.SaveTranslations = true;
            }

            structureRepository.SaveInformationList(region, useTransaction);
            structureRepository.SaveLangDepInfoList(region, useTransaction);

            //create link to top node for region pool
            structureRepository.CreateLinkIfNotExists(StructureEnums.TopNode.Pool, StructureEnums.TableNames.Node, region.ID, StructureEnums.TableNames.Node, 0, useTransaction);
        }

        public int Upsert(Region region)
        {
            return Upsert(region, DefaultUseTransaction);
        }

        public int Upsert(Region region, bool useTransaction)
        {
            // An ID of -1 marks a region that is not yet stored. Any other ID is updated in place
            // and returned unchanged.
            if (region.ID == -1)
            {
                return Insert(region, useTransaction);
            }
            Update(region, useTransaction);
            return region.ID;
        }

        public void Delete(Region region)
        {
            Delete(region, DefaultUseTransaction);
        }

        public void Delete(Region region, bool useTransaction)
        {
            var structureRepository = Locator.Resolve<StructureRepository>();
            // The node itself is not deleted directly. Its links are removed, and then
            // CleanUpDatabase and CleanUpUnusedInfos run; these take no region argument.
            structureRepository.DeleteLinks(region.ID, useTransaction);
            structureRepository.DeleteNodeLinks(region.ID, useTransaction);
            structureRepository.DeleteAllLangDepInfoLinks(region.ID, useTransaction);

            structureRepository.CleanUpDatabase(useTransaction);
            structureRepository.CleanUpUnusedInfos(useTransaction);
        }

        #endregion

        #region read

        public IEnumerable<Region> GetAll()
        {
            return GetAll(DefaultUseTransaction);
        }

        public IEnumerable<Region> GetAll(bool useTransaction)
        {
            // Locator.Resolve and GetSubNodes run when this expression is built. GetById runs for
            // each element only while the result is enumerated, and runs again on every new
            // enumeration.
            return from node in Locator.Resolve<StructureRepository>().GetSubNodes(StructureEnums.TopNode.Pool, (int)StructureEnums.NodeTypes.REGION, useTransaction)
                   select GetById(node.Id, useTransaction);
        }

        public IEnumerable<Region> GetAllWithoutCountries(bool useTransaction)
        {
            return from node in Locator.Resolve<StructureRepository>().GetSubNodes(StructureEnums.TopNode.Pool, (int)StructureEnums.NodeTypes.REGION, useTransaction)
                   select GetByIdWithoutCountries(node.Id, useTransaction);
        }

        public IEnumerable<Region> GetTemplates(bool useTransaction)
        {
            // Same pool as GetAll, but filtered to REGIONTEMPLATE nodes instead of REGION nodes.
            return from node in Locator.Resolve<StructureRepository>().GetSubNodes(StructureEnums.TopNode.Pool, (int)StructureEnums.NodeTypes.REGIONTEMPLATE, useTransaction)
                   select GetById(node.Id, useTransaction);
        }

        public Region GetById(int nodeId)
        {
            return GetById(nodeId, DefaultUseTransaction);
        }

        public Region GetById(int nodeId, bool useTransaction)
        {
            var structureRepository = Locator.Resolve<StructureRepository>();
            var countryRepository = Locator.Resolve<CountryRepository>();

            var region = GetByIdWithoutCountries(nodeId, useTransaction);

            // Countries are read through CountryRepository's single-argument GetById, so
            // useTransaction does not reach those reads.
            foreach (var country in from x in structureRepository.GetSubNodes(nodeId, (int)StructureEnums.NodeTypes.COUNTRY, useTransaction)
                                    select countryRepository.GetById(x.Id))
            {
                region.Countries.Add(country);
            }

            return region;
        }

        public Region GetByIdWithoutCountries(int nodeId, bool useTransaction)
        {
            var structureRepository = Locator.Resolve<StructureRepository>();
            // Language-dependent info is read with langID 0, and the node type is taken from the
            // database rather than assumed.
            var targetRegion = new Region
            {
                ID = nodeId,
                NodeType = structureRepository.GetNodeTypeId(nodeId, useTransaction),
                Infos = structureRepository.GetInformationList(nodeId, useTransaction),
                LangDepInfos = structureRepository.GetLanguageDependentInformationList(nodeId, 0, useTransaction)
            };

            return targetRegion;
        }
        #endregion
    }

}
