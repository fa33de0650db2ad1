using System.Collections.Generic;
using System.Linq;
using Wrench_DataContract.Master;

namespace PelvaNix
{
    /// <summary>The cost code tree (COST_CODE_MSTR) kept by COST_CODE_ID, each code pointing at its parent's COST_CODE_ID.</summary>
    public class CCostCodeMaster : CDBoc
    {
        #region Constants

        private const string SELECT_CODES = "SELECT SL_NO, COST_CODE_ID, COST_CODE, COST_CODE_DESCRIPTION, COST_CODE_PARENT_ID, IS_ACTIVE, FNA_ID, PROCESS_ID FROM COST_CODE_MSTR ";

        #endregion

        #region Read

        /// <summary>Every cost code, parents before children.</summary>
        public List<CostCodeMaster> GetCostCodeMasterData()
        {
            return ToList<CostCodeMaster>(Read(SELECT_CODES + "ORDER BY COST_CODE_PARENT_ID NULLS FIRST, COST_CODE").Tables[0]);
        }

        /// <summary>A cost code, or null.</summary>
        public CostCodeMaster GetCostCodeMasterDetails(int iCostCodeID)
        {
            return ToObject<CostCodeMaster>(Read(SELECT_CODES + "WHERE COST_CODE_ID = {0}", iCostCodeID).Tables[0]);
        }

        /// <summary>The parent cost code iParetentCostCodeID, or null.</summary>
        public CostCodeMaster GetCostCodeMasterParentDetails(int iParetentCostCodeID)
        {
            return GetCostCodeMasterDetails(iParetentCostCodeID);
        }

        #endregion

        #region Save

        /// <summary>Adds (no COST_CODE_ID: it becomes the row's SL_NO) or changes a cost code: its COST_CODE_ID, or -1.</summary>
        public int SaveCostCodeMaster(CostCodeMaster oCostCodeMaster)
        {
            if (oCostCodeMaster.COST_CODE_ID.GetValueOrDefault() == 0)
            {
                oCostCodeMaster.COST_CODE_ID = Scalar("INSERT INTO COST_CODE_MSTR (COST_CODE, COST_CODE_DESCRIPTION, COST_CODE_PARENT_ID, IS_ACTIVE, FNA_ID, PROCESS_ID) VALUES ({0}, {1}, {2}, COALESCE({3}::int, 1), {4}, {5}) " +
                    "RETURNING SL_NO", oCostCodeMaster.COST_CODE, oCostCodeMaster.COST_CODE_DESCRIPTION, oCostCodeMaster.COST_CODE_PARENT_ID, oCostCodeMaster.IS_ACTIVE, oCostCodeMaster.FNA_ID, oCostCodeMaster.PROCESS_ID);
                return oCostCodeMaster.COST_CODE_ID <= 0 ? -1 : Execute(Sql("UPDATE COST_CODE_MSTR SET COST_CODE_ID = SL_NO WHERE SL_NO = {0}", oCostCodeMaster.COST_CODE_ID)) < 0 ? -1 : oCostCodeMaster.COST_CODE_ID.Value;
            }
            return Execute(Sql("UPDATE COST_CODE_MSTR SET COST_CODE = {1}, COST_CODE_DESCRIPTION = {2}, COST_CODE_PARENT_ID = {3}, IS_ACTIVE = COALESCE({4}::int, IS_ACTIVE), FNA_ID = {5}, PROCESS_ID = {6} " +
                "WHERE COST_CODE_ID = {0}", oCostCodeMaster.COST_CODE_ID, oCostCodeMaster.COST_CODE, oCostCodeMaster.COST_CODE_DESCRIPTION, oCostCodeMaster.COST_CODE_PARENT_ID, oCostCodeMaster.IS_ACTIVE, oCostCodeMaster.FNA_ID, oCostCodeMaster.PROCESS_ID)) < 0 ? -1 : oCostCodeMaster.COST_CODE_ID.Value;
        }

        /// <summary>Saves every cost code of the list in its order: 1, or -1 at the first refused one.</summary>
        public int SaveCostCodeMaster(List<CostCodeMaster> oCostCodeMaster)
        {
            return oCostCodeMaster.All(x => SaveCostCodeMaster(x) > 0) ? 1 : -1;
        }

        /// <summary>
        /// Gives each new cost code of a rearranged tree (no COST_CODE_ID) its COST_CODE_ID by adding
        /// it; returns the same cost codes, so that their parents can be pointed at those ids.
        /// </summary>
        public List<CostCodeMaster> RearrangeCostCode(List<CostCodeMaster> oCostCodeMaster)
        {
            foreach (CostCodeMaster o in oCostCodeMaster.Where(x => x.COST_CODE_ID.GetValueOrDefault() == 0))
            {
                SaveCostCodeMaster(o);
            }
            return oCostCodeMaster;
        }

        #endregion
    }
}
