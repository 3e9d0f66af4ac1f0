/*
 * Removes the country with code "CH" from the first template region whose language-dependent
 * content is exactly "Africa", and saves that region only when a country was actually removed.
 * Failures go into the shared error list, and the connection is closed in the finally block even
 * when opening it fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure.FixTools
{
    public class AfricanRegionTemplateFixer : IIssueFixer
    {
        private readonly List<ErrorItem> _errors;

        public AfricanRegionTemplateFixer(List<ErrorItem> errors)
        {
            _errors = errors;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            var dba = new DBA(pathToDatabaseToUpdate);

            try
            {
                dba.OpenDBConnection();

                var africanRegion = dba.GetTemplateRegions(false)
                    .FirstOrDefault(region => region.LangDepInfos
                        .Any(ldi => ldi.Content == "Africa"));
                // If no region matches, the null-conditional call leaves countriesRemoved null. A
                // null compared with 0 is false, so nothing is saved.
                var countriesRemoved = africanRegion?.Countries.RemoveWhere(country => country.CountryCode == "CH");
                if (countriesRemoved > 0)
                {
                    dba.SaveRegion(africanRegion, true);
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, $"Exception occured in {nameof(AfricanRegionTemplateFixer)}"));
            }
            finally
            {
                dba.CloseDBConnection();
            }
        }

        public bool UpdateRequired()
        {
            // The fixed version is passed first. The fix is therefore needed unless the helper
            // reports the last-opened version as bigger than 3.10.2.0.
            return !Helper.IsSecondVersionBigger("3.10.2.0", Helper.LastOpenendWithDmsVersion);
        }
    }
}
