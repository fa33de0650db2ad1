/*
 * Validates and inserts a new cost code row into COST_CODE_MASTER as part of the CMaster partial
 * class. CreateCostCode first calls ValidateCreateCostCode, which checks for null input, create
 * permission, a unique code, an existing parent and a depth limit. CreateCostCode then works out
 * the row's level and serial number from the parent or from the top-level query, takes a new id
 * and executes one insert. Both methods report problems by adding error messages to the shared
 * moBaton field and return ReturnCode.Failure unless every step succeeds; exceptions are caught
 * and turned into a Baton message.
 */
using Wrench_Shared;
using PelvaNix;
using System.Data;
using Wrench_DataContract;
using Wrench_DataContract.Master;
using System.Collections.Generic;
using Wrench_Utilities;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;
using Wrench_MessageBank;
using System.Linq;
using System;
using static Wrench_Shared.CEnumerator.Masters;
using static Wrench_Shared.CEnumerator.Utilities;
using Operations = Wrench_Shared.CEnumerator.Masters.Operations;

namespace PelvaNix
{
    public partial class CMaster
    {
        /// <summary>
        /// Runs read-only checks in a fixed order and stops at the first failure, adding that
        /// failure's message and returning Failure; Success is set only after every check has
        /// passed.
        /// </summary>
        public ReturnCode ValidateCreateCostCode(CostCodeMaster oCreateCostCode)
        {
            // INSTANTIATING
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starting at Failure means every early return and any caught exception report failure
            // without extra assignments.
            ReturnCode iRetVal = ReturnCode.Failure;
            CDBManager oDBManager = null;
            DataSet oExact = null;
            List<string> moExceptionList = null;
            // iLevel is a short because GetFieldValue fills it by ref from COST_CODE_LEVEL;
            // iMaxLevel holds the level the new code would receive.
            short iLevel = -1;
            int iMaxLevel = -1;
            // INSTANTIATING
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                // Rejects a null input with message 2 before any of its properties are read.
                if (oCreateCostCode is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_CODE, 2), "", -1, -1, "", 1, null, direction: MessageType.ERROR, format: ReturnCode.Failure);
                    return iRetVal;
                }
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Checks create permission on object 84 for the current login; any result other
                // than Granted returns Failure, and no message is added here.
                if (oSecurity.CheckSecurity<Masters.Security>(Objects.MASTERS, 84, Masters.Security.CREATE, moBaton.msLoginName, false) != SecurityAccess.Granted)
                {
                    return iRetVal;
                }
                oExact = new DataSet();
                // Builds an equality filter on COST_CODE; a row count above zero means the code
                // already exists, so the duplicate is rejected with message 35.
                CSQLManager.MakeParm(ref oExact, "COST_CODE", DBManager.DataTypes.STRING, oCreateCostCode.COST_CODE.ToString(), DBManager.DBOperators.IS_EQUAL_TO);
                if (oDBManager.GetRowCount("COST_CODE_MASTER", "COST_CODE", oExact) > 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_CODE, 35), "", -1, -1, "", 1, null, direction: MessageType.ERROR, format: ReturnCode.Failure);
                    return iRetVal;
                }
                //-------------------------------------------------------------------------------------
                if (oCreateCostCode.COST_CODE_PARENT_ID is object && oCreateCostCode.COST_CODE_PARENT_ID > 0)
                {
                    // The parent checks run only when COST_CODE_PARENT_ID has a value greater than
                    // zero; a null or zero parent means a top-level code.
                    oExact = new DataSet();
                    CSQLManager.MakeParm(ref oExact, "COST_CODE_ID", DBManager.DataTypes.STRING, oCreateCostCode.COST_CODE_PARENT_ID.ToString(), DBManager.DBOperators.IS_EQUAL_TO);
                    oDBManager = new CDBManager(ref moBaton);
                    // A count below one means no row has the given parent id, so the input is
                    // rejected with message 36.
                    if (oDBManager.GetRowCount("COST_CODE_MASTER", "COST_CODE_ID", oExact) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_CODE, 36), "", -1, -1, "", 1, null, direction: MessageType.ERROR, format: ReturnCode.Failure);
                        return iRetVal;
                    }
                }
                //-------------------------------------------------------------------------------------
                if (oCreateCostCode.COST_CODE_PARENT_ID is object && oCreateCostCode.COST_CODE_PARENT_ID > 0)
                {
                    oExact = new DataSet();
                    CSQLManager.MakeParm(ref oExact, "COST_CODE_ID", DBManager.DataTypes.INT32, oCreateCostCode.COST_CODE_PARENT_ID.ToString(), DBManager.DBOperators.IS_EQUAL_TO);
                    // The new code sits one level below its parent, so a parent at level 3 gives
                    // iMaxLevel 4; if the parent's level cannot be read, message 39 is added
                    // instead.
                    if (oDBManager.GetFieldValue("COST_CODE_MASTER", "COST_CODE_LEVEL", ref iLevel, oExact) != ReturnCode.Failure)
                    {
                        iMaxLevel = Convert.ToInt32(iLevel);
                        iMaxLevel += 1;
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_CODE, 39), "", -1, -1, "", 1, null, direction: MessageType.ERROR, format: ReturnCode.Failure);
                        return iRetVal;
                    }
                }
                else
                {
                    // Codes without a parent start at level 0.
                    iMaxLevel = 0;
                }

                // Allows levels 0 through 9; a parent at level 9 would give level 10, which is
                // rejected with message 40.
                if (iMaxLevel > 9)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_CODE, 40), "", -1, -1, "", 1, null, direction: MessageType.ERROR, format: ReturnCode.Failure);
                    return iRetVal;
                }

                iRetVal = ReturnCode.Success;
            }
            catch (Exception oException)
            {
                // The exception text is passed into Baton message 1, and iRetVal stays Failure.
                moExceptionList = new List<string>();
                moExceptionList.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Baton, 1, moExceptionList), "", -1, -1, "", 1, null, direction: MessageType.ERROR, format: ReturnCode.Failure);
            }
            finally
            {
                // The finally block also runs on every early return, so the exit diagnosis is
                // always recorded.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                moExceptionList = null;
                oExact = null;

            }
            return iRetVal;
        }
        /// <summary>
        /// Inserts the cost code only after validation; on success it writes the new id back to
        /// oCreateCostCode.COST_CODE_ID and logs the operation.
        /// </summary>
        public ReturnCode CreateCostCode(CostCodeMaster oCreateCostCode)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode iRetVal = ReturnCode.Failure;
            CDBManager oDBManager = null;
            CTools oTools = null;
            DataSet oDs = null;
            DataSet oExact = null;
            List<string> moExceptionList = null;
            List<string> moSqlList = null;
            DataSet oQueryDs = null;
            string sSqlStr = string.Empty;
            int iNextId = -1;
            int iLevel = -1;
            short iLevelShort = -1;
            int iSlNo = -1;
            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                if (oCreateCostCode is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_CODE, 2), "", -1, -1, "", 1, null, direction: MessageType.ERROR, format: ReturnCode.Failure);
                    return iRetVal;
                }
                // Validation repeats the null check along with permission, uniqueness, parent and
                // depth checks; its messages are already in moBaton, so this method only returns
                // Failure.
                if (ValidateCreateCostCode(oCreateCostCode) == ReturnCode.Failure)
                {
                    return iRetVal;
                }
                CCost o = new CCost(ref moBaton);
                // The id is fetched only after validation has passed and becomes COST_CODE_ID in
                // the insert.
                iNextId = o.GetNextId(Cost.Identifiers.COST_CODE_ID);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                if (oCreateCostCode.COST_CODE_PARENT_ID is object && oCreateCostCode.COST_CODE_PARENT_ID > 0)
                {
                    oExact = new DataSet();
                    CSQLManager.MakeParm(ref oExact, "COST_CODE_ID", DBManager.DataTypes.INT32, oCreateCostCode.COST_CODE_PARENT_ID.ToString(), DBManager.DBOperators.IS_EQUAL_TO);
                    // Recomputes the level the same way validation does, as the parent's level
                    // plus one.
                    if (oDBManager.GetFieldValue("COST_CODE_MASTER", "COST_CODE_LEVEL", ref iLevelShort, oExact) != ReturnCode.Failure)
                    {
                        iLevel = Convert.ToInt32(iLevelShort);
                        iLevel += 1;
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_CODE, 39), "", -1, -1, "", 1, null, direction: MessageType.ERROR, format: ReturnCode.Failure);
                        return iRetVal;
                    }
                    moSqlList = new List<string>();
                    moSqlList.Add(oCreateCostCode.COST_CODE_PARENT_ID.ToString());
                    // Query 100 is built with the parent id, and the SL_NO of its first row, plus
                    // one, becomes the new serial number.
                    sSqlStr = CSQLManager.GetSQL(Modules.COST_CODE, 100, moSqlList);
                    oQueryDs = new DataSet();
                    oQueryDs = oDBManager.GetData(sSqlStr);
                    // A missing DataSet, no tables or no rows all count as failure and add message
                    // 39.
                    if (oQueryDs is null || oQueryDs.Tables.Count < 1 || oQueryDs.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_CODE, 39), "", -1, -1, "", 1, null, direction: MessageType.ERROR, format: ReturnCode.Failure);
                        return iRetVal;
                    }
                    // The TryParse result is discarded, so an empty or non-numeric SL_NO leaves
                    // iSlNo at 0, and the increment below makes it 1; a value of 5 gives 6.
                    _ = int.TryParse(oQueryDs.Tables[0].Rows[0]["SL_NO"].ToString(), out iSlNo);
                    iSlNo += 1;
                }
                else
                {
                    iLevel = 0;
                    // Top-level codes take their serial number from query 101, which has no
                    // parameters, and use the same first-row SL_NO plus one rule.
                    sSqlStr = CSQLManager.GetSQL(Modules.COST_CODE, 101);
                    oQueryDs = new DataSet();
                    oQueryDs = oDBManager.GetData(sSqlStr);
                    if (oQueryDs is null || oQueryDs.Tables.Count < 1 || oQueryDs.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COST_CODE, 39), "", -1, -1, "", 1, null, direction: MessageType.ERROR, format: ReturnCode.Failure);
                        return iRetVal;
                    }
                    _ = int.TryParse(oQueryDs.Tables[0].Rows[0]["SL_NO"].ToString(), out iSlNo);
                    iSlNo += 1;
                }
                // oDs collects column and value pairs from which the insert statement is built.
                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "COST_CODE_ID", DBManager.DataTypes.INT32, iNextId.ToString(), DBManager.DBOperators.IS_EQUAL_TO);
                CSQLManager.MakeParm(ref oDs, "COST_CODE", DBManager.DataTypes.STRING, oCreateCostCode.COST_CODE.ToString(), DBManager.DBOperators.IS_EQUAL_TO);
                CSQLManager.MakeParm(ref oDs, "COST_CODE_DESCRIPTION", DBManager.DataTypes.STRING, oCreateCostCode.COST_CODE_DESCRIPTION.ToString(), DBManager.DBOperators.IS_EQUAL_TO);
                // COST_CODE_PARENT_ID is added only when there is a parent, so top-level rows
                // leave that column out of the insert.
                if (oCreateCostCode.COST_CODE_PARENT_ID is object && oCreateCostCode.COST_CODE_PARENT_ID > 0)
                {
                    CSQLManager.MakeParm(ref oDs, "COST_CODE_PARENT_ID", DBManager.DataTypes.INT32, oCreateCostCode.COST_CODE_PARENT_ID.ToString(), DBManager.DBOperators.IS_EQUAL_TO);
                }
                CSQLManager.MakeParm(ref oDs, "COST_CODE_LEVEL", DBManager.DataTypes.INT32, iLevel.ToString(), DBManager.DBOperators.IS_EQUAL_TO);
                CSQLManager.MakeParm(ref oDs, "SL_NO", DBManager.DataTypes.INT32, iSlNo.ToString(), DBManager.DBOperators.IS_EQUAL_TO);
                CSQLManager.MakeParm(ref oDs, "CREATED_USER_ID", DBManager.DataTypes.INT32, moBaton.iUserId.ToString(), DBManager.DBOperators.IS_EQUAL_TO);
                // On creation, the created and last-edited fields get the same user id and the
                // same date-accuracy timestamp.
                CSQLManager.MakeParm(ref oDs, "CREATED_ON", DBManager.DataTypes.DATE, oTools.GetDate(TimeAccuracy.DATE, false), DBManager.DBOperators.IS_EQUAL_TO);
                CSQLManager.MakeParm(ref oDs, "LAST_EDITED_USER_ID", DBManager.DataTypes.INT32, moBaton.iUserId.ToString(), DBManager.DBOperators.IS_EQUAL_TO);
                CSQLManager.MakeParm(ref oDs, "LAST_EDITED_ON", DBManager.DataTypes.DATE, oTools.GetDate(TimeAccuracy.DATE, false), DBManager.DBOperators.IS_EQUAL_TO);
                moSqlList = new List<string>();
                // GetSQL builds a single statement from the table name and the parameter set, and
                // it is the only entry in the list passed to ExecuteSQL.
                moSqlList.Add(CSQLManager.GetSQL("COST_CODE_MASTER", oDs));
                // Success requires ExecuteSQL to return Success; otherwise iRetVal stays Failure
                // and no message is added here.
                if (moSqlList.Count > 0 && oDBManager.ExecuteSQL(moSqlList) is ReturnCode.Success)
                {
                    iRetVal = ReturnCode.Success;
                    // The caller's object gets its id, and the creation is logged, only after the
                    // insert has succeeded.
                    oCreateCostCode.COST_CODE_ID = iNextId;
                    LogOperation(Operations.CREATED, 84, iNextId, "Cost code " + oCreateCostCode.COST_CODE + " has been created");
                }
            }
            catch (Exception oException)
            {
                // The exception text becomes Baton message 1, leaving iRetVal at Failure even if
                // the failure happened after the insert.
                moExceptionList = new List<string>();
                moExceptionList.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Baton, 1, moExceptionList), "", -1, -1, "", 1, null, direction: MessageType.ERROR, format: ReturnCode.Failure);
            }
            finally
            {
                // Records the exit diagnosis on every path, including the early returns above.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                oDs = null;
                moExceptionList = null;
                moSqlList = null;
                oQueryDs = null;
            }
            return iRetVal;
        }
    }
}
