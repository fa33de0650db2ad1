using System.Collections.Generic;
using System.Data;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    /// <summary>
    /// Cost code data of the legacy admin (COST_CODE_MSTR, its revisions, order types and the cost
    /// codes named as triggers). SL_NO is the row's serial; COST_CODE_ID the code other rows point at.
    /// </summary>
    public class CDBocCostCodeMaster : CDBoc
    {
        #region Constants

        private const string SELECT_CODES = "SELECT SL_NO, COST_CODE_ID, COST_CODE, COST_CODE_DESCRIPTION, COST_CODE_PARENT_ID, IS_ACTIVE, FNA_ID, PROCESS_ID FROM COST_CODE_MSTR ";

        #endregion

        #region Read

        /// <summary>The active cost codes.</summary>
        public List<CostCodeMaster> getCostCodes()
        {
            return ToList<CostCodeMaster>(Read(SELECT_CODES + "WHERE IS_ACTIVE = 1 ORDER BY COST_CODE").Tables[0]);
        }

        /// <summary>Every cost code, active or not.</summary>
        public List<CostCodeMaster> getAllCostCodes()
        {
            return ToList<CostCodeMaster>(Read(SELECT_CODES + "ORDER BY COST_CODE").Tables[0]);
        }

        /// <summary>The active cost codes open to VRS.</summary>
        public List<CostCodeMaster> getCostCodesForVRS()
        {
            return ToList<CostCodeMaster>(Read(SELECT_CODES + "WHERE IS_ACTIVE = 1 AND FOR_VRS = 1 ORDER BY COST_CODE").Tables[0]);
        }

        /// <summary>The active cost codes that can replace cost code OPERATION_ID (every other one).</summary>
        public List<CostCodeMaster> getAllCostCodesForReplace(int OPERATION_ID)
        {
            return ToList<CostCodeMaster>(Read(SELECT_CODES + "WHERE IS_ACTIVE = 1 AND COST_CODE_ID <> {0} ORDER BY COST_CODE", OPERATION_ID).Tables[0]);
        }

        /// <summary>The saved revisions of the cost code of row SL_NO, latest first.</summary>
        public DataSet getCostCodeRevision(int SL_NO)
        {
            return Read("SELECT * FROM COST_CODE_REVISION WHERE SL_NO = {0} ORDER BY REVISION_ID DESC", SL_NO);
        }

        /// <summary>The cost code named as the direct cost trigger.</summary>
        public CostCodeMaster getDirectCostTrigger()
        {
            return GetTrigger("DIRECT_COST");
        }

        /// <summary>The cost code named as the OTC trigger.</summary>
        public CostCodeMaster getOTCTrigger()
        {
            return GetTrigger("OTC");
        }

        /// <summary>The cost code named as the functional area trigger.</summary>
        public CostCodeMaster getFunctionalAreaTrigger()
        {
            return GetTrigger("FUNCTIONAL_AREA");
        }

        /// <summary>The cost code named as the PSE trigger.</summary>
        public CostCodeMaster getPSETrigger()
        {
            return GetTrigger("PSE");
        }

        /// <summary>The cost code named as the active trigger.</summary>
        public CostCodeMaster getActiveTrigger()
        {
            return GetTrigger("ACTIVE");
        }

        #endregion

        #region Save

        /// <summary>
        /// Adds (SL_NO 0) or changes a cost code, keeping the old row as a revision, and sets its
        /// order types to those on the child node. Returns the SL_NO, or -1.
        /// </summary>
        public int CostCodeMaintainance(CostCodeMaster objCostCodeMaster)
        {
            int iSlNo = objCostCodeMaster.SL_NO;
            if (iSlNo == 0)
            {
                iSlNo = Scalar("INSERT INTO COST_CODE_MSTR (COST_CODE_ID, COST_CODE, COST_CODE_DESCRIPTION, COST_CODE_PARENT_ID, IS_ACTIVE, FNA_ID, PROCESS_ID) " +
                    "VALUES ({0}, {1}, {2}, {3}, COALESCE({4}::int, 1), {5}, {6}) RETURNING SL_NO", objCostCodeMaster.COST_CODE_ID, objCostCodeMaster.COST_CODE,
                    objCostCodeMaster.COST_CODE_DESCRIPTION, objCostCodeMaster.COST_CODE_PARENT_ID, objCostCodeMaster.IS_ACTIVE, objCostCodeMaster.FNA_ID, objCostCodeMaster.PROCESS_ID);
                if (iSlNo <= 0 || Execute(Sql("UPDATE COST_CODE_MSTR SET COST_CODE_ID = SL_NO WHERE SL_NO = {0} AND COST_CODE_ID IS NULL", iSlNo)) < 0)
                {
                    return -1;
                }
            }
            else if (Execute(Sql(KEEP_REVISION, iSlNo),
                Sql("UPDATE COST_CODE_MSTR SET COST_CODE = {1}, COST_CODE_DESCRIPTION = {2}, COST_CODE_PARENT_ID = {3}, IS_ACTIVE = COALESCE({4}::int, IS_ACTIVE), FNA_ID = {5}, PROCESS_ID = {6} WHERE SL_NO = {0}",
                    iSlNo, objCostCodeMaster.COST_CODE, objCostCodeMaster.COST_CODE_DESCRIPTION, objCostCodeMaster.COST_CODE_PARENT_ID, objCostCodeMaster.IS_ACTIVE,
                    objCostCodeMaster.FNA_ID, objCostCodeMaster.PROCESS_ID)) < 0)
            {
                return -1;
            }
            if (objCostCodeMaster.costCodeMasterChildNode?.CostCodeOrderTypesCollection != null)
            {
                List<SQL> oStatements = new List<SQL> { Sql("DELETE FROM COST_CODE_ORDER_TYPES WHERE COST_CODE_ID = (SELECT COST_CODE_ID FROM COST_CODE_MSTR WHERE SL_NO = {0})", iSlNo) };
                foreach (ActivityProjectTypes objOrderType in objCostCodeMaster.costCodeMasterChildNode.CostCodeOrderTypesCollection)
                {
                    oStatements.Add(Sql("INSERT INTO COST_CODE_ORDER_TYPES (COST_CODE_ID, ORDER_TYPE_ID) SELECT COST_CODE_ID, {1}::int FROM COST_CODE_MSTR WHERE SL_NO = {0}", iSlNo, objOrderType.ORDER_TYPE_ID));
                }
                if (Execute(oStatements) < 0)
                {
                    return -1;
                }
            }
            return iSlNo;
        }

        /// <summary>Puts back the latest revision of the cost code of row SL_NO (the row as it is now is kept as a revision): 1, or -1.</summary>
        public int CostCodeRestore(int SL_NO)
        {
            return Execute(Sql("WITH R AS (SELECT * FROM COST_CODE_REVISION WHERE SL_NO = {0} ORDER BY REVISION_ID DESC LIMIT 1), K AS (" + KEEP_REVISION + ") " +
                "UPDATE COST_CODE_MSTR C SET COST_CODE = R.COST_CODE, COST_CODE_DESCRIPTION = R.COST_CODE_DESCRIPTION, COST_CODE_PARENT_ID = R.COST_CODE_PARENT_ID, " +
                "IS_ACTIVE = R.IS_ACTIVE, FNA_ID = R.FNA_ID FROM R WHERE C.SL_NO = R.SL_NO", SL_NO));
        }

        #endregion

        #region Private

        /// <summary>Copies the row SL_NO {0} as it is now into its revisions.</summary>
        private const string KEEP_REVISION = "INSERT INTO COST_CODE_REVISION (SL_NO, COST_CODE_ID, COST_CODE, COST_CODE_DESCRIPTION, COST_CODE_PARENT_ID, IS_ACTIVE, FNA_ID) " +
            "SELECT SL_NO, COST_CODE_ID, COST_CODE, COST_CODE_DESCRIPTION, COST_CODE_PARENT_ID, IS_ACTIVE, FNA_ID FROM COST_CODE_MSTR WHERE SL_NO = {0}";

        /// <summary>The cost code COST_CODE_TRIGGER names for a trigger, or null.</summary>
        private CostCodeMaster GetTrigger(string sTriggerName)
        {
            return ToObject<CostCodeMaster>(Read(SELECT_CODES + "WHERE COST_CODE_ID = (SELECT COST_CODE_ID FROM COST_CODE_TRIGGER WHERE TRIGGER_NAME = {0})", sTriggerName).Tables[0]);
        }

        #endregion
    }
}
