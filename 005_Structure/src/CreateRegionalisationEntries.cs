/*
 * Fills a database with regionalisation data from a template database. When the target has no
 * Region nodes, it copies the missing countries, then the template regions linked to the target's
 * countries, and then calls CopyRegionsFromTemplate. When the target has no DefaultRegion nodes,
 * it only calls CopyRegionsFromTemplate. The target connection stays open for the whole run and is
 * closed at the end.
 */
using System;
using System.Linq;
using Structure.FixTools;
using StructureEnums;

namespace Structure
{
    /// <summary>
    /// This Fixtool creates the region and country entries in the databases if they do not exist.
    /// </summary>
    internal class CreateRegionalisationEntries : IIssueFixer
    {
        private readonly string _pathToTemplateDatabase;

        public CreateRegionalisationEntries(string pathToTemplateDatabase)
        {
            _pathToTemplateDatabase = pathToTemplateDatabase;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            var productDatabaseAccess = new DBA(pathToDatabaseToUpdate);
            productDatabaseAccess.OpenDBConnection();

            if (productDatabaseAccess.GetNoNodesByType(NodeTypes.Region, false) <= 0)
            {
                CreateRegions(productDatabaseAccess, _pathToTemplateDatabase);
            }
            if (productDatabaseAccess.GetNoNodesByType(NodeTypes.DefaultRegion, false) <= 0)
            {
                productDatabaseAccess.CopyRegionsFromTemplate(false);
            }

            productDatabaseAccess.CloseDBConnection();
        }

        /// <summary>
        /// Decided only by Helper.IsSecondVersionBigger, comparing the recorded last-opened version
        /// with the fixed version string.
        /// </summary>
        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.7.0");
        }


        private void CreateRegions(DBA productDatabaseAccess, string pathToTemplateDatabase)
        {
            using (var templateDatabaseScope = new DbaConnectionScope(new DBA(pathToTemplateDatabase)))
            {
                // Countries must be saved first, because CreateRegions looks them up by code in
                // the target database.
                CreateCountries(productDatabaseAccess, templateDatabaseScope.Dba);
                CreateRegions(productDatabaseAccess, templateDatabaseScope.Dba);
                productDatabaseAccess.CopyRegionsFromTemplate(false);
            }
        }

        private void CreateCountries(DBA productDatabaseAccess, DBA templateDatabaseAccess)
        {
            var existingCodes = productDatabaseAccess.GetAllCountries(false).Select(c => c.CountryCode).ToList();
            foreach (Country country in templateDatabaseAccess.GetAllCountries(false))
            {
                if (existingCodes.Contains(country.CountryCode))
                {
                    continue;
                }
                // Resets the template object's ID to -1, the BasicObject value for no database ID,
                // before saving it into the target.
                country.ID = -1;
                productDatabaseAccess.SaveCountry(country, false);
            }
        }

        private void CreateRegions(DBA productDatabaseAccess, DBA templateDatabaseAccess)
        {
            // ToDictionary throws ArgumentException if two target countries share a code.
            var dict = productDatabaseAccess.GetAllCountries(false)
                .ToDictionary(country => country.CountryCode);

            foreach (Region templateRegion in templateDatabaseAccess.GetTemplateRegions(false))
            {
                var oldCountries = templateRegion.Countries.ToList();

                // The template object itself is modified and saved; region is only another
                // reference to it.
                var region = templateRegion;
                region.ID = -1;
                region.NodeType = (int) NodeTypes.Region;
                region.Countries.Clear();
                foreach (var country in oldCountries)
                {
                    // Swaps each template country for the target's Country with the same code; if
                    // there is none, FirstOrDefault yields a default pair and null is added.
                    region.Countries.Add(dict.FirstOrDefault(x => x.Key.Equals(country.CountryCode)).Value);
                }

                productDatabaseAccess.SaveRegion(region, false);
            }
        }
    }
}
