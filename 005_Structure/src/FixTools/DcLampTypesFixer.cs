/*
 * Copies into production each lamp type from the template whose content does not match any
 * production lamp type case-insensitively. Each copy gets a new LanguageDependentInfo ID, is saved
 * with its translations, and is attached through a new DCLampType node. That node is linked to the
 * info row and hung under the LampTypes root node. Both databases stay open in nested scopes for
 * the whole loop.
 */
using Data;
using Dial.Data.OleDatabases;
using StructureEnums;
using System.Linq;

namespace Structure.FixTools
{
    internal class DcLampTypesFixer : IIssueFixer
    {
        private readonly string _pathToTemplateDatabase;

        public DcLampTypesFixer(string pathToTemplateDatabase)
        {
            _pathToTemplateDatabase = pathToTemplateDatabase;
        }
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            using (var prod = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
            {
                using (var tpl = new DbaConnectionScope(new DBA(_pathToTemplateDatabase)))
                {
                    var tplLanguages = tpl.Dba.GetLampTypeList(0, false);
                    // Loaded once before the loop and not refreshed after inserts.
                    var prodLanguages = prod.Dba.GetLampTypeList(0, false);

                    foreach (LanguageDependentInformation tplLampType in tplLanguages)
                    {
                        if (!prodLanguages.Any(x => x.Content.ToLower().Equals(tplLampType.Content.ToLower())))
                        {
                            // Requested per copy after the previous save, so each copy gets its
                            // own ID.
                            var nextFreeId = prod.Dba.GetNextFreeID("LanguageDependentInfo", false);

                            var currentId = tplLampType.ID;
                            var templateLampType = tpl.Dba.GetLanguageDependentInformation(currentId, 0, false);
                            // The full record is loaded under the template ID and then given the
                            // production ID, so the save writes it under the new ID.
                            templateLampType.ID = nextFreeId;
                            templateLampType.SaveTranslations = true;
                            prod.Dba.SaveLanguageDependentInformation(templateLampType);
                            // The returned node id becomes the parent of the link to the info row
                            // and the child of the link from the LampTypes root.
                            var newNode = prod.Dba.CreateNewNode((int)StructureEnums.TableNames.DA_TYPE, (int)StructureEnums.TableNames.AT_Common, "DCLampType", false);
                            prod.Dba.CreateLink(newNode, StructureEnums.TableNames.AT_ArticleTemplates, nextFreeId, StructureEnums.TableNames.LanguageDependentInfo);
                            prod.Dba.CreateLink((int)AR_VariableRootNodes.LampTypes, StructureEnums.TableNames.AT_ArticleTemplates, newNode, StructureEnums.TableNames.AT_ArticleTemplates);
                        }
                    }
                }
            }
        }

        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.3.1");
        }
    }
}
