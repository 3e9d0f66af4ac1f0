/*
 * Keeps at most one DatabaseLabel node per database under the Pool top node, using the same
 * StructureRepository calls as the other node repositories. Insert refuses when a label already
 * exists, Update demands that one exists with the same ID, and Upsert decides by whether one
 * exists rather than by ID. GetAll finds labels by node type and subtype and rebuilds each through
 * GetById. Delete removes whichever label is stored, not one passed in. Every method takes its
 * transaction flag explicitly.
 */
namespace Structure.Repositories {
    using System;
    using System.Linq;
    using Structure;
    using Structure.Business_Object;

    /// <summary>Summary description for DatabaseLabelRepository</summary>
    internal class DatabaseLabelRepository : DataRepository {
        public DatabaseLabelRepository(DBI.DBI dbi) : base(dbi) {
        }

        /// <summary>
        /// GetAll(...).Any() reads the stored labels, so a second label is rejected before any node
        /// is created.
        /// </summary>
        public int Insert(DatabaseLabel databaseLabel, bool transaction) {
            if (this.GetAll(transaction).Any()) {
                throw new InvalidOperationException("Database contains already a label");
            }

            var structRepo = this.Locator.Resolve<StructureRepository>();
            databaseLabel.ID = structRepo.CreateNewNode(
                (int)StructureEnums.NodeTypes.DatabaseLabel,
                (int)StructureEnums.NodeSubTypes.DatabaseLabel,
                string.Empty,
                transaction);
            foreach (LanguageDependentInformation langDepInfo in databaseLabel.LangDepInfos) {
                langDepInfo.SaveTranslations = true;
            }

            structRepo.SaveInformationList(databaseLabel, transaction);
            structRepo.SaveLangDepInfoList(databaseLabel, transaction);
            structRepo.CreateLinkIfNotExists(StructureEnums.TopNode.Pool, StructureEnums.TableNames.NotAssigned, databaseLabel.ID, StructureEnums.TableNames.NotAssigned, 0, transaction);

            return databaseLabel.ID;
        }

        /// <summary>
        /// Example: with stored label ID 42, an argument with ID 42 proceeds, while ID 7 throws
        /// ArgumentException; with no stored label it throws InvalidOperationException. After the
        /// checks the links are rebuilt from the argument's lists, and the Pool link is added only
        /// if missing.
        /// </summary>
        public void Update(DatabaseLabel databaseLabel, bool transaction) {
            var dbLabel = this.GetAll(transaction).FirstOrDefault();
            if (dbLabel == null) {
                throw new InvalidOperationException("Database contains no label to update ");
            }

            if (dbLabel.ID != databaseLabel.ID) {
                throw new ArgumentException("Label in the database has different ID as the argument");
            }

            var structRepo = this.Locator.Resolve<StructureRepository>();

            // delete all Info links
            structRepo.DeleteAllInfoLinks(databaseLabel.ID, transaction);
            // delete all LangDepInfo links
            structRepo.DeleteAllLangDepInfoLinks(databaseLabel.ID, transaction);

            // save infos
            foreach (LanguageDependentInformation info in databaseLabel.LangDepInfos) {
                info.SaveTranslations = true;
            }

            structRepo.SaveInformationList(databaseLabel, transaction);
            structRepo.SaveLangDepInfoList(databaseLabel, transaction);
            structRepo.CreateLinkIfNotExists(StructureEnums.TopNode.Pool, StructureEnums.TableNames.NotAssigned, databaseLabel.ID, StructureEnums.TableNames.NotAssigned, 0, transaction);
        }

        /// <summary>
        /// Decides by what is stored, not by ID. If a label exists, Update runs and the argument's
        /// ID is returned, so a new label whose ID differs from the stored one reaches Update and
        /// throws ArgumentException.
        /// </summary>
        public int Upsert(DatabaseLabel databaseLabel, bool transaction) {
            if (this.GetAll(transaction).Any()) {
                this.Update(databaseLabel, transaction);
                return databaseLabel.ID;
            }

            return this.Insert(databaseLabel, transaction);
        }

        /// <summary>
        /// Looks up the single stored label itself, so no label object is needed. It throws
        /// InvalidOperationException when none is stored, otherwise drops that label's node links
        /// and runs CleanUpDatabase.
        /// </summary>
        public void Delete(bool useTransaction) {
            var dbLabel = this.GetAll(useTransaction).FirstOrDefault();
            if (dbLabel == null) {
                throw new InvalidOperationException("Database contains no label to update ");
            }

            // delete all Node Links
            var structRepo = this.Locator.Resolve<StructureRepository>();
            structRepo.DeleteNodeLinks(dbLabel.ID, useTransaction);
            structRepo.CleanUpDatabase(useTransaction);
        }

        /// <summary>
        /// Filters by both node type and subtype. The Select is deferred, so each enumeration (Any,
        /// FirstOrDefault) runs GetById again for the nodes it reaches.
        /// </summary>
        public System.Collections.Generic.IEnumerable<DatabaseLabel> GetAll(bool transaction) {
            var structRepo = this.Locator.Resolve<StructureRepository>();

            return structRepo.GetSubNodes(StructureEnums.TopNode.Pool, (int)StructureEnums.NodeTypes.DatabaseLabel, (int)StructureEnums.NodeSubTypes.DatabaseLabel, transaction).Select(node => this.GetById(node.Id, transaction));
        }

        /// <summary>
        /// Same rebuild as for a Country: the info list plus the language-dependent list read with
        /// 0 as second argument, with no existence or type check.
        /// </summary>
        public DatabaseLabel GetById(int nodeId, bool transaction) {
            var structRepo = this.Locator.Resolve<StructureRepository>();
            int iD = nodeId;
            System.Collections.Generic.List<Information> infos = structRepo.GetInformationList(nodeId, transaction);
            System.Collections.Generic.List<LanguageDependentInformation> langDepInfos = structRepo.GetLanguageDependentInformationList(nodeId, 0, transaction);
            return new DatabaseLabel {
                ID = iD,
                Infos = infos,
                LangDepInfos = langDepInfos
            };
        }
    }
}
