/*
 * Removes the country with code "CH" from the region whose index-0 name is "Africa", then saves
 * that region. FixIssue first creates the database accessor from the path and then performs the
 * removal. Errors are collected in the shared list instead of being thrown.
 */
using Data;
using Structure.FixTools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Structure.FixTools
{
    public class CountryToRegionAssignmentFixer : IIssueFixer
    {
        private DBA _dba;
        private List<ErrorItem> _errors;

        public CountryToRegionAssignmentFixer(List<ErrorItem> errors)
        {
            _errors = errors;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            InitializeFixer(pathToDatabaseToUpdate);
            RemoveReferenceBetweenAfricaAndSwitzerland();
        }

        public bool UpdateRequired()
        {
            return !Helper.IsSecondVersionBigger("3.10.2.0", Helper.LastOpenendWithDmsVersion);
        }

        private void InitializeFixer(string databasePath)
        {
            // With a null or empty path, _dba stays unset. OpenDBConnection then throws, the error
            // is recorded, and the null-conditional close in finally does not throw again.
            if (string.IsNullOrEmpty(databasePath))
                return;

            _dba = new DBA(databasePath);
        }

        private void RemoveReferenceBetweenAfricaAndSwitzerland()
        {
            try
            {
                _dba.OpenDBConnection();

                // The match is an exact, case-sensitive comparison on the name at index 0. If no
                // region matches, nothing is changed.
                var africanRegion = _dba.GetAllRegions(false).FirstOrDefault(x => x.GetName(0) == "Africa");
                if (africanRegion != null)
                {
                    RemoveSwitzerlandFromAfricaAndSaveRegion(africanRegion);
                }
            }
            catch (Exception ex)
            {
                _errors.Add(new ErrorItem(ex, $"Exception occured in {nameof(RemoveReferenceBetweenAfricaAndSwitzerland)}()"));
            }
            finally
            {
                _dba?.CloseDBConnection();
            }
        }

        private void RemoveSwitzerlandFromAfricaAndSaveRegion(Region africanRegion)
        {
            // Only the first "CH" entry is removed, and the region is saved only when something
            // was removed.
            var switzerlandInAfrica = africanRegion.Countries.FirstOrDefault(x => x.CountryCode == "CH");
            if (switzerlandInAfrica != null)
            {
                africanRegion.Countries.Remove(switzerlandInAfrica);
                _dba.SaveRegion(africanRegion, true);
            }
        }
    }
}
