using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    /// <summary>The defect categories (DEFECT_CATEGORY_MASTER), a tree by PARENT_CATEGORY_ID.</summary>
    public class CDefectCategory : CDBoc
    {
        /// <summary>Every defect category in SL_NO order.</summary>
        public List<DefectCategory> GetDefectCategory()
        {
            return ToList<DefectCategory>(Read("SELECT * FROM DEFECT_CATEGORY_MASTER ORDER BY SL_NO").Tables[0]);
        }

        /// <summary>
        /// Saves every category of the list in one go: a category whose DEFECT_CATEGORY_ID is stored
        /// is changed, any other added (with the next DEFECT_CATEGORY_ID when it has none). 1, or -1.
        /// </summary>
        public int SaveDefectCategory(List<DefectCategory> oDefectCategories)
        {
            List<SQL> oStatements = new List<SQL>();
            foreach (DefectCategory o in oDefectCategories)
            {
                object[] aValues = { o.DEFECT_CATEGORY_ID, o.DEFECT_CATEGORY_CODE, o.CATEGORY_CODE, o.CATEGORY_DESCRIPTION, o.CONTRACTOR_RESPONSIBILITY, o.PARENT_CATEGORY_ID, o.DEFECT_TYPE, o.IS_OBSOLETE, o.PROCESS_ID };
                oStatements.Add(Sql("UPDATE DEFECT_CATEGORY_MASTER SET DEFECT_CATEGORY_CODE = {1}, CATEGORY_CODE = {2}, CATEGORY_DESCRIPTION = {3}, CONTRACTOR_RESPONSIBILITY = {4}, PARENT_CATEGORY_ID = {5}, " +
                    "DEFECT_TYPE = {6}, IS_OBSOLETE = {7}, PROCESS_ID = {8} WHERE DEFECT_CATEGORY_ID = {0}::int", aValues));
                oStatements.Add(Sql("INSERT INTO DEFECT_CATEGORY_MASTER (DEFECT_CATEGORY_ID, SL_NO, DEFECT_CATEGORY_CODE, CATEGORY_CODE, CATEGORY_DESCRIPTION, CONTRACTOR_RESPONSIBILITY, PARENT_CATEGORY_ID, DEFECT_TYPE, IS_OBSOLETE, PROCESS_ID) " +
                    "SELECT COALESCE({0}::int, MAX(DEFECT_CATEGORY_ID) + 1, 1), COALESCE(MAX(SL_NO), 0) + 1, {1}, {2}, {3}, {4}, {5}::int, {6}::int, {7}, {8}::int FROM DEFECT_CATEGORY_MASTER " +
                    "HAVING NOT EXISTS (SELECT 1 FROM DEFECT_CATEGORY_MASTER WHERE DEFECT_CATEGORY_ID = {0}::int)", aValues));
            }
            return Execute(oStatements);
        }
    }
}
