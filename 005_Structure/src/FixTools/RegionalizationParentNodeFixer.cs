using System;
using System.Linq;
using Structure;

namespace Structure.FixTools
{
    internal class RegionalizationParentNodeFixer:IIssueFixer
    {
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            var dba = new DBA(pathToDatabaseToUpdate);
            dba.OpenDBConnection();
            
            // Nodes of types 7, 33 and 34, or of the regionalization subtype, that are still
            // linked under the Assigned top node are moved to the Pool top node, where the
            // country and region repositories read them.
            var childNodeTypeIds =new [] { 7, 33, 34}.Select(x => x.ToString());
            var strSQl = string.Format("UPDATE NodeLink " +
                                         "SET NodeLink.ParentID = {3} " +
                                         "WHERE (NodeLink.ChildID IN " +
                                         "    (SELECT Node.ID FROM Node " +
                                         "        WHERE NodeTypeId IN ({0}) " +
                                         "        OR NodeSubTypeID = {1})) " +
                                         "AND NodeLink.ParentID = {2};"
                    , string.Join(", ", childNodeTypeIds), (int)StructureEnums.TopNode.ProductRegionalization, (int)StructureEnums.TopNode.Assigned, (int)StructureEnums.TopNode.Pool);

            dba.ExecuteDBNonQuery(strSQl, null, false);
            dba.CloseDBConnection(); 
        }

        public bool UpdateRequired()
        {
            // regionalization node fixer was implemented in 3.8.0.0
            var dmsVersionInUserDbTooOld = new Version(Helper.LastOpenendWithDmsVersion) <= new Version(3,9,0,0);
            return dmsVersionInUserDbTooOld;
        }
    }
}
