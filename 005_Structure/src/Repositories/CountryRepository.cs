/*
 * Stores and loads Country objects as nodes of the structure tree, with every database step done
 * by the StructureRepository resolved from Locator. Each operation has one overload that takes a
 * transaction flag and one that uses DefaultUseTransaction. Insert creates the node and links it
 * under the Pool top node. Update rebuilds the node's info and language-dependent links, and
 * Upsert chooses between the two by ID. Delete drops the node's links and cleans up, and reads
 * rebuild a Country from the node's stored lists.
 */
namespace Structure.Repositories
{
    using Structure;
    using Structure.Business_Object;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>Summary description for CountryRepository</summary>
    internal class CountryRepository : DataRepository {
        /// <summary>
        /// Transaction flag used by every overload that takes none; true unless the two-argument
        /// constructor sets it.
        /// </summary>
        protected bool DefaultUseTransaction = true;

        public CountryRepository(DBI.DBI dbi) : base(dbi) {
        }

        public CountryRepository(DBI.DBI dbi, bool useTransaction) : base(dbi) {
            this.DefaultUseTransaction = useTransaction;
        }

        public int Insert(Country country) {
            return this.Insert(country, this.DefaultUseTransaction);
        }

        /// <summary>
        /// Creates a Country node with no subtype and an empty label, then writes the new ID into
        /// country.ID. The saves and the Pool link below need that ID, and it is also the return
        /// value.
        /// </summary>
        public int Insert(Country country, bool useTransaction) {
            var structRepo = this.Locator.Resolve<StructureRepository>();
            country.ID = structRepo.CreateNewNode(
                (int)StructureEnums.NodeTypes.Country,
                (int)StructureEnums.NodeSubTypes.NotAssigned,
                string.Empty,
                useTransaction);
            structRepo.SaveInformationList(country, useTransaction);
            // Each language-dependent entry is flagged here, and this must happen before
            // SaveLangDepInfoList below receives the list.
            foreach (LanguageDependentInformation info in country.LangDepInfos) {
                info.SaveTranslations = true;
            }

            structRepo.SaveLangDepInfoList(country, useTransaction);

            // add Links
            structRepo.CreateLinkIfNotExists(StructureEnums.TopNode.Pool, StructureEnums.TableNames.NotAssigned, country.ID, StructureEnums.TableNames.NotAssigned, 0, useTransaction);

            return country.ID;
        }

        public void Update(Country country) {
            this.Update(country, this.DefaultUseTransaction);
        }

        /// <summary>
        /// Replaces the stored data rather than merging it. The node's info and language-dependent
        /// links are removed, then the current lists are saved again, so entries dropped from the
        /// object vanish from the node. The Pool link is recreated only if missing, and
        /// CleanUpDatabase runs last.
        /// </summary>
        public void Update(Country country, bool useTransaction) {
            var structRepo = this.Locator.Resolve<StructureRepository>();

            // delete all Info links
            structRepo.DeleteAllInfoLinks(country.ID, useTransaction);
            // delete all LangDepInfo links
            structRepo.DeleteAllLangDepInfoLinks(country.ID, useTransaction);

            // save infos
            foreach (LanguageDependentInformation info in country.LangDepInfos) {
                info.SaveTranslations = true;
            }

            structRepo.SaveInformationList(country, useTransaction);
            structRepo.SaveLangDepInfoList(country, useTransaction);

            // add Links
            structRepo.CreateLinkIfNotExists(StructureEnums.TopNode.Pool, StructureEnums.TableNames.NotAssigned, country.ID, StructureEnums.TableNames.NotAssigned, 0, useTransaction);
            structRepo.CleanUpDatabase(useTransaction);
        }

        public int Upsert(Country country) {
            return this.Upsert(country, this.DefaultUseTransaction);
        }

        /// <summary>
        /// An ID of -1 marks a country not yet stored; it goes to Insert and the new ID is
        /// returned. Any other ID, for example 17, is updated in place and 17 is returned.
        /// </summary>
        public int Upsert(Country country, bool useTransaction) {
            if (country.ID == -1) {
                return this.Insert(country, useTransaction);
            }

            this.Update(country, useTransaction);
            return country.ID;
        }

        public void Delete(Country country) {
            this.Delete(country, this.DefaultUseTransaction);
        }

        public void Delete(Country country, bool useTransaction) {
            var structRepo = this.Locator.Resolve<StructureRepository>();

            // delete all Node Links
            structRepo.DeleteNodeLinks(country.ID, useTransaction);
            structRepo.CleanUpDatabase(useTransaction);
        }

        public IEnumerable<Country> GetAll() {
            return this.GetAll(this.DefaultUseTransaction);
        }

        /// <summary>
        /// GetSubNodes runs at call time, but the Select is deferred. Each GetById runs only while
        /// the result is enumerated, once per node, and runs again on every further enumeration.
        /// </summary>
        public IEnumerable<Country> GetAll(bool useTransaction) {
            var structRepo = this.Locator.Resolve<StructureRepository>();
            return structRepo.GetSubNodes(StructureEnums.TopNode.Pool, (int)StructureEnums.NodeTypes.Country, useTransaction).Select(node => this.GetById(node.Id, useTransaction));
        }

        public Country GetById(int nodeId) {
            return this.GetById(nodeId, this.DefaultUseTransaction);
        }

        /// <summary>
        /// Builds a Country from the node's info list and its language-dependent list, read with 0
        /// as second argument; the node's existence and type are not checked.
        /// </summary>
        public Country GetById(int nodeId, bool useTransaction) {
            var structRepo = this.Locator.Resolve<StructureRepository>();
            return new Country {
                ID = nodeId,
                Infos = structRepo.GetInformationList(nodeId, useTransaction),
                LangDepInfos = structRepo.GetLanguageDependentInformationList(nodeId, 0, useTransaction)
            };
        }
    }
}
