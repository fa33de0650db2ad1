using System.Data;
using Wrench_DataContract.Master;

namespace PelvaNix
{
    /// <summary>The branches (BRANCH_MSTR).</summary>
    public class CBranch : CDBoc
    {
        /// <summary>Every row of the branches.</summary>
        public DataSet GetBranchData()
        {
            return Read("SELECT * FROM BRANCH_MSTR ORDER BY BRANCH_NAME");
        }

        /// <summary>One row of the branches, or null.</summary>
        public Branch GetBranchDetails(int iBranchID)
        {
            return ToObject<Branch>(Read("SELECT * FROM BRANCH_MSTR WHERE BRANCH_ID = {0}", iBranchID).Tables[0]);
        }

        /// <summary>Adds (no BRANCH_ID) or changes a row of the branches: its BRANCH_ID, or -1.</summary>
        public int SaveBranch(Branch oBranch)
        {
            return Save("BRANCH_MSTR", "BRANCH_ID", oBranch.BRANCH_ID, false, ("BRANCH_CODE", oBranch.BRANCH_CODE), ("BRANCH_NAME", oBranch.BRANCH_NAME), ("UNIT_ID", oBranch.UNIT_ID), ("IS_ACTIVE", oBranch.IS_ACTIVE));
        }
    }
}
