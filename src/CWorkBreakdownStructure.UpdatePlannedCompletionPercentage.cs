/*
 * Rolls progress figures up the task tree for one WBS item, with one private method each for
 * planned, early and late completion. All three follow the same path. Each checks the id and runs
 * a fixed series of update statements keyed by that id: six for planned and early, five for late.
 * It then reads the item's CALC_PROGRESS_BASED_ON flag and TASK_LEVEL, and runs one statement per
 * level from deep to shallow, picking a manual or formula variant by the flag. SQL text comes from
 * CSQLManager.GetSQL by enum key and runs through a CDBManager built on the shared moBaton, whose
 * Messages list records each failure. Exceptions raised inside the try blocks are caught and
 * turned into a Failed return instead of reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

using Wrench_MessageBank;
using Wrench_SQLBank;

using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CGlobals;
using static Wrench_Shared.CEnumerator;
using Newtonsoft.Json;
using Wrench_FileManager;
using System.Runtime.CompilerServices;
using Wrench_DataContract;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Update the Planned completion percentage based on its child tasks.
        /// </summary>
        /// <param name="iWBSId">WBS ID of the Task which should be updated</param>
        /// <returns>Error code about the function's success or failure</returns>
        private CEnumerator.ReturnCode UpdatePlannedCompletionPercentage(int iWBSId)
        {
            // Built before the try so the finally block can pair its Exit trigger with the Entry
            // call below, even when the method leaves through one of its early returns.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oSQLDBManager;
            // Starts as Failed so the invalid-id return and the catch path both report failure
            // without setting it; it becomes Successful only after the level loop finishes.
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Failed;

            string strSQL = string.Empty;
            List<string> arrParams = null;
            List<string> arrParams1 = null;
            DataSet dsData1 = null;
            // Stays -1 unless the level query returns a row, which keeps the loop from running.
            int iTaskLevel = -1;
            // Stays -1 when the flag query returns no row; only the values 1 and 0 choose a
            // statement variant in the loop.
            int iProgressBasedOn = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Ids of 0 or below are rejected before any database work, and the message goes to
                // moBaton.Messages instead of an exception.
                if (iWBSId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_MSG.INVALID_TASK_ID), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return enReturn;
                }

                // A single CDBManager, sharing the object's moBaton, serves every statement and
                // query in this method.
                oSQLDBManager = new CDBManager(ref this.moBaton);

                strSQL = string.Empty;
                arrParams = new List<string>();
                // arrParams holds only the id as text, and the same one-element list is handed to
                // GetSQL for all six statements below.
                arrParams.Add(iWBSId.ToString());
                strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_WBSGANTT_PLAN_TEMP_TABLE, arrParams);

                // Each statement runs on its own. A failure stops the sequence at that step and
                // returns Failed, and this method does not undo statements that already ran. Every
                // step logs the same message key, so the message alone does not tell which step
                // failed.
                if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                // The six keys run in this fixed order, and the level loop further down runs only
                // after all of them succeed.
                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_WBSGANTT_PLAN_BASELINE_TEMP_TABLE, arrParams);

                if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_WBSPLANBYWBS, arrParams);

                if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_WBSPLANBASELINEINFORMATIONBYWBS, arrParams);

                if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_WBSPLANTASKINFORMATIONBYWBS, arrParams);

                if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_WBSPLANINFORMATIONBYWBS, arrParams);

                if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                strSQL = string.Empty;
                arrParams1 = new List<string>();
                arrParams1.Add(iWBSId.ToString());
                // The flag comes from the GET_WBSGANTT_BY_WBS_ID query, with FilterFields given
                // the one column read below. The level query further down uses the similarly named
                // GET_WBSGANTT_BY_WBSID key instead.
                strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.GET_WBSGANTT_BY_WBS_ID, arrParams1);
                strSQL = CSQLManager.FilterFields(strSQL, "CALC_PROGRESS_BASED_ON");

                DataSet objDSTSplitCount1 = new DataSet();
                objDSTSplitCount1 = oSQLDBManager.GetData(strSQL);

                // A null, table-less or empty result is not an error here; iProgressBasedOn just
                // keeps -1. When the value is present but does not parse, Int32.TryParse writes 0,
                // which selects the formula variant in the loop.
                if (objDSTSplitCount1 != null && objDSTSplitCount1.Tables.Count > 0 && objDSTSplitCount1.Tables[0].Rows.Count > 0)
                {
                    Int32.TryParse(objDSTSplitCount1.Tables[0].Rows[0]["CALC_PROGRESS_BASED_ON"].ToString(), out iProgressBasedOn);

                }

                strSQL = string.Empty;
                arrParams1 = new List<string>();
                arrParams1.Add(iWBSId.ToString());
                strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.GET_WBSGANTT_BY_WBSID, arrParams1);
                dsData1 = new DataSet();
                dsData1 = oSQLDBManager.GetData(strSQL);

                // Unlike the flag query, a null result or one with no tables fails the method. A
                // table with no rows does not: the loop is skipped and the method still returns
                // Successful.
                if (dsData1 == null || dsData1.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                if (dsData1.Tables[0].Rows.Count > 0)
                {
                    // The level is stepped down once before looping. TASK_LEVEL 3 becomes 2, so
                    // statements run for levels 2, 1 and 0, three in all. TASK_LEVEL 0 becomes -1
                    // and none run, as does an unparsable value, which TryParse turns into 0.
                    Int32.TryParse(dsData1.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iTaskLevel);
                    iTaskLevel--;

                    // Levels run in descending order, so the statement for each level executes
                    // after the one for the level numbered just above it.
                    for (; iTaskLevel > -1; iTaskLevel--)
                    {
                        strSQL = string.Empty;
                        arrParams = new List<string>();

                        // Each loop statement gets three values in this order: the literal "1",
                        // the current level, then the id. A fresh list is built per pass so the
                        // level value is never stale.
                        arrParams.Add("1");
                        arrParams.Add(iTaskLevel.ToString());
                        arrParams.Add(iWBSId.ToString());

                        // Flag 1 picks the manual-progress statement and flag 0 the formula
                        // statement, both with the same three parameters.
                        if (iProgressBasedOn == 1)
                        {
                            strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_PROGRESS_BASED_ON_MANUAL, arrParams);
                        }
                        else if (iProgressBasedOn == 0)
                        {
                            strSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_PROGRESS_BASED_ON_FORMULA, arrParams);
                        }

                        // A failure at any level returns at once, so the remaining shallower
                        // levels are left as they were.
                        if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                            return ReturnCode.Failed;
                        }
                    }
                }

                // Reached only when every statement succeeded, or when an empty level result
                // skipped the loop.
                enReturn = ReturnCode.Successful;
            }
            catch (Exception excException)
            {
                // The exception text becomes the message detail, and enReturn is still Failed, so
                // the caller sees a plain failure code.
                List<string> arrExceptionDetails = new List<string>();
                arrExceptionDetails.Add(excException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_TASK,
                    (int)CEnumerator.BIZLOGIC_TASK_MSG.EXCEPTION_OCCURED, arrExceptionDetails), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
            }
            finally
            {
                // Runs on every exit, including returns from inside the try, so each Entry trace
                // gets a matching Exit.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oSQLDBManager = null;
                strSQL = null;
                arrParams1 = null;
                dsData1 = null;
            }
            // Only the success path and the catch path reach this line; the early returns inside
            // the try have already set the result.
            return enReturn;
        }

        /// <summary>
        /// Update the Early Completion Percentage based on its child tasks.
        /// </summary>
        /// <param name="iWBSId">WBS ID of the Task which should be updated</param>
        /// <returns>Error code about the function's success or failure</returns>
        private CEnumerator.ReturnCode UpdateEarlyCompletionPercentage(int iWBSId)
        {
            // Same flow as the planned method, but the six setup statements and the per-level
            // statements use the COMPLETE and TASK_TARGET keys.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oSQLDBManager;
            // Failed by default, so an invalid id or a caught exception needs no extra assignment.
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Failed;

            string strSQL = string.Empty;
            List<string> arrParams = null;
            List<string> arrParams1 = null;
            DataSet dsData1 = null;
            int iTaskLevel = -1;
            int iProgressBasedOn = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Rejects ids of 0 or below and logs INVALID_TASK_ID before any SQL is built.
                if (iWBSId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_MSG.INVALID_TASK_ID), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return enReturn;
                }

                oSQLDBManager = new CDBManager(ref this.moBaton);

                strSQL = string.Empty;
                arrParams = new List<string>();
                // One parameter, the id, shared by all six setup statements; the list is replaced
                // only inside the level loop.
                arrParams.Add(iWBSId.ToString());
                strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_WBSGANTT_COMPLETE_TEMP_TABLE, arrParams);

                // Any setup failure returns Failed, and later setup statements and the level loop
                // do not run.
                if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_WBSGANTT_COMPLETE_BASELINE_TEMP_TABLE, arrParams);

                if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                // The two temp-table keys above run before the by-WBS keys from here on; a failure
                // anywhere in the chain leaves earlier results as written.
                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_WBSCOMPLETEBYWBS, arrParams);

                if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_WBSCOMPLETEBASELINEINFORMATIONBYWBS, arrParams);

                if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_WBSCOMPLETETASKINFORMATIONBYWBS, arrParams);

                if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_WBSCOMPLETEINFORMATIONBYWBS, arrParams);

                if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                strSQL = string.Empty;
                arrParams1 = new List<string>();
                arrParams1.Add(iWBSId.ToString());
                // Reads only the CALC_PROGRESS_BASED_ON column through FilterFields; a missing row
                // leaves the flag at -1 without failing.
                strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.GET_WBSGANTT_BY_WBS_ID, arrParams1);
                strSQL = CSQLManager.FilterFields(strSQL, "CALC_PROGRESS_BASED_ON");

                DataSet objDSTSplitCount1 = new DataSet();
                objDSTSplitCount1 = oSQLDBManager.GetData(strSQL);

                if (objDSTSplitCount1 != null && objDSTSplitCount1.Tables.Count > 0 && objDSTSplitCount1.Tables[0].Rows.Count > 0)
                {
                    // An unparsable value yields 0 through TryParse and so the formula variant.
                    Int32.TryParse(objDSTSplitCount1.Tables[0].Rows[0]["CALC_PROGRESS_BASED_ON"].ToString(), out iProgressBasedOn);

                }

                strSQL = string.Empty;
                arrParams1 = new List<string>();
                arrParams1.Add(iWBSId.ToString());
                strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.GET_WBSGANTT_BY_WBSID, arrParams1);
                dsData1 = new DataSet();
                // The level query must return at least one table, or the method fails below.
                dsData1 = oSQLDBManager.GetData(strSQL);

                if (dsData1 == null || dsData1.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                // An empty table skips the loop and still counts as success.
                if (dsData1.Tables[0].Rows.Count > 0)
                {
                    // As in the planned method, the level is reduced by one first: TASK_LEVEL 2
                    // gives passes for levels 1 and 0, and TASK_LEVEL 0 gives no pass.
                    Int32.TryParse(dsData1.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iTaskLevel);
                    iTaskLevel--;

                    // Descending levels, so each level's target statement runs after the level
                    // numbered above it.
                    for (; iTaskLevel > -1; iTaskLevel--)
                    {
                        strSQL = string.Empty;
                        arrParams = new List<string>();

                        // Parameter order is "1", level, id, matching the planned method's loop.
                        arrParams.Add("1");
                        arrParams.Add(iTaskLevel.ToString());
                        arrParams.Add(iWBSId.ToString());

                        // Flag 1 selects UPDATE_TASK_TARGET_PROGRESS_BASED_ON_MANUAL and flag 0
                        // the formula key.
                        if (iProgressBasedOn == 1)
                        {
                            strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_TASK_TARGET_PROGRESS_BASED_ON_MANUAL, arrParams);
                        }
                        else if (iProgressBasedOn == 0)
                        {
                            strSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_TASK_TARGET_PROGRESS_BASED_ON_FORMULA, arrParams);
                        }

                        // Stops at the first level whose statement fails, without touching the
                        // remaining levels.
                        if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                            return ReturnCode.Failed;
                        }
                    }
                }

                // Set only after every setup statement and every loop pass succeeded.
                enReturn = ReturnCode.Successful;
            }
            catch (Exception excException)
            {
                // Wraps the exception message as the single detail of EXCEPTION_OCCURED; the
                // return value stays Failed.
                List<string> arrExceptionDetails = new List<string>();
                arrExceptionDetails.Add(excException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_TASK,
                    (int)CEnumerator.BIZLOGIC_TASK_MSG.EXCEPTION_OCCURED, arrExceptionDetails), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
            }
            finally
            {
                // Records Exit on every path, balancing the Entry recorded at the top of the try.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oSQLDBManager = null;
                strSQL = null;
                arrParams1 = null;
                dsData1 = null;
            }
            return enReturn;
        }

        /// <summary>
        /// Update the Late Completion Percentage based on its child tasks.
        /// </summary>
        /// <param name="iWBSId">WBS ID of the Task which should be updated</param>
        /// <returns>Error code about the function's success or failure</returns>
        private CEnumerator.ReturnCode UpdateLateCompletionPercentage(int iWBSId)
        {
            // Same flow again, with five setup statements keyed on USED and USAGE and per-level
            // statements keyed on TASK_ACTUAL. The level loop here starts at TASK_LEVEL itself.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oSQLDBManager;
            // Stays Failed unless the whole sequence completes.
            CEnumerator.ReturnCode enReturn = CEnumerator.ReturnCode.Failed;

            string strSQL = string.Empty;
            List<string> arrParams = null;
            List<string> arrParams1 = null;
            DataSet dsData1 = null;
            int iTaskLevel = -1;
            int iProgressBasedOn = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Ids below 1 end the method with INVALID_TASK_ID before a CDBManager is created.
                if (iWBSId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_MSG.INVALID_TASK_ID), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return enReturn;
                }

                oSQLDBManager = new CDBManager(ref this.moBaton);

                strSQL = string.Empty;
                arrParams = new List<string>();
                // The id is the only parameter for the five setup statements.
                arrParams.Add(iWBSId.ToString());
                strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_WBSGANTT_USED_TEMP_TABLE, arrParams);

                // Each setup statement must succeed before the next runs; the first failure
                // returns Failed.
                if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_WBSGANTT_USAGE_TEMP_TABLE, arrParams);

                if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_WBSUSEDBYWBS, arrParams);

                if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }
                // The fourth setup statement, UPDATE_WBSUSED_FORUSE_BY_WBS, runs after
                // UPDATE_WBSUSEDBYWBS and before UPDATE_WBSUSEDINFORMATIONBYWBS.
                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_WBSUSED_FORUSE_BY_WBS, arrParams);

                if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_WBSUSEDINFORMATIONBYWBS, arrParams);

                if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                strSQL = string.Empty;
                arrParams1 = new List<string>();
                arrParams1.Add(iWBSId.ToString());
                // Same flag lookup as in the other two methods, with the same -1 default when no
                // row comes back.
                strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.GET_WBSGANTT_BY_WBS_ID, arrParams1);
                strSQL = CSQLManager.FilterFields(strSQL, "CALC_PROGRESS_BASED_ON");

                DataSet objDSTSplitCount1 = new DataSet();
                objDSTSplitCount1 = oSQLDBManager.GetData(strSQL);

                if (objDSTSplitCount1 != null && objDSTSplitCount1.Tables.Count > 0 && objDSTSplitCount1.Tables[0].Rows.Count > 0)
                {
                    // A value that does not parse is stored as 0 and so chooses the formula
                    // statement.
                    Int32.TryParse(objDSTSplitCount1.Tables[0].Rows[0]["CALC_PROGRESS_BASED_ON"].ToString(), out iProgressBasedOn);

                }

                strSQL = string.Empty;
                arrParams1 = new List<string>();
                arrParams1.Add(iWBSId.ToString());
                strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.GET_WBSGANTT_BY_WBSID, arrParams1);
                dsData1 = new DataSet();
                dsData1 = oSQLDBManager.GetData(strSQL);

                // A null result or one with no tables is treated as a failure; an empty table is
                // not.
                if (dsData1 == null || dsData1.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                    return ReturnCode.Failed;
                }

                if (dsData1.Tables[0].Rows.Count > 0)
                {
                    // No decrement follows here, so the loop includes TASK_LEVEL itself.
                    // TASK_LEVEL 3 gives passes for 3, 2, 1 and 0, four statements. TASK_LEVEL 0,
                    // or an unparsable value, gives one pass at level 0.
                    Int32.TryParse(dsData1.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iTaskLevel);

                    // Descending order again, ending with level 0.
                    for (; iTaskLevel > -1; iTaskLevel--)
                    {
                        strSQL = string.Empty;
                        arrParams = new List<string>();

                        // Parameters are the literal "1", the current level and the id, in that
                        // order.
                        arrParams.Add("1");
                        arrParams.Add(iTaskLevel.ToString());
                        arrParams.Add(iWBSId.ToString());

                        // Flag 1 chooses UPDATE_TASK_ACTUAL_PROGRESS_BASED_ON_MANUAL and flag 0
                        // the formula key.
                        if (iProgressBasedOn == 1)
                        {
                            strSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_TASK_ACTUAL_PROGRESS_BASED_ON_MANUAL, arrParams);
                        }
                        else if (iProgressBasedOn == 0)
                        {
                            strSQL = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC_TASK, (int)CEnumerator.BIZLOGIC_TASK_SQL.UPDATE_TASK_ACTUAL_PROGRESS_BASED_ON_FORMULA, arrParams);
                        }

                        // A failing pass returns Failed at once, leaving lower-numbered levels not
                        // yet run unchanged.
                        if (oSQLDBManager.ExecuteSQL(strSQL) != CEnumerator.ReturnCode.Successful)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GLOVERBOOKS, (int)CEnumerator.GLOVER_BOOKS.CREATE_DATABASE), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
                            return ReturnCode.Failed;
                        }
                    }
                }

                // Reached after all five setup statements and every loop pass succeeded.
                enReturn = ReturnCode.Successful;
            }
            catch (Exception excException)
            {
                // The caught exception's message is logged under EXCEPTION_OCCURED, and enReturn
                // remains Failed.
                List<string> arrExceptionDetails = new List<string>();
                arrExceptionDetails.Add(excException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC_TASK,
                    (int)CEnumerator.BIZLOGIC_TASK_MSG.EXCEPTION_OCCURED, arrExceptionDetails), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.CapturedException, null, ReturnCode.Failed);
            }
            finally
            {
                // Records the Exit trigger on every path, including the early returns above.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oSQLDBManager = null;
                strSQL = null;
                // This method also clears arrParams, which the loop replaced on each pass.
                arrParams = null;
                arrParams1 = null;
                dsData1 = null;
            }
            // Returns Successful only from the completed path; the catch leaves Failed in place.
            return enReturn;
        }
    }
}
