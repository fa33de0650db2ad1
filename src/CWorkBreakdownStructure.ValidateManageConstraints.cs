/*
 * Two private checks for a request that creates, removes or resolves forecast constraints,
 * described by an INPUT_MAIN table. ValidateDataManageConstraints checks the table's shape and
 * that every row names a task or a WBS. ValidateManageConstraints reads the first row's action and
 * target, checks edit rights, and for a WBS records per-task failures in a process-details table
 * that it merges back into the input DataSet. Both report problems through moBaton.Messages and
 * return Successful only when every check passes, and FailedPassBack otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.Linq;
using System.Web;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Business Methods

        #region Private Methods

        /// <summary>
        /// Validates the data manage constraints.
        /// </summary>
        /// <param name="oDsInput">The o ds input.</param>
        /// <returns></returns>
        private ReturnCode ValidateDataManageConstraints(DataSet oDsInput)
        {
            // The diagnostics object is entered here and exited in the finally block, so the exit
            // runs even on an early failure or an exception.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // The result starts as failed and is switched to Successful only at the end, so any
            // path that skips that step reports failure.
            ReturnCode oReturnValue = ReturnCode.FailedPassBack;
            List<string> oParamList = null;
            List<CMessage> oValidationMessageList = null;
            string sFields = string.Empty;
            string sPrimaryFields = string.Empty;

            bool bProceed = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Enter);

                if (oDsInput != null)
                {
                    // Validation messages are collected in this local list and copied to the baton
                    // in the finally block, so they are kept even if a later step throws.
                    oValidationMessageList = new List<CMessage>();

                    // An empty DataSet only adds a message here and does not return, so execution
                    // still goes on to the table check below.
                    if (oDsInput.Tables.Count < 1)
                    {
                        oValidationMessageList.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, 24));
                    }

                    //Validate that the proper tables exist, all columns are present as expected, and all required fields are present and correct data types.                    
                    CTools oTools = new CTools(ref moBaton);

                    // These are the columns INPUT_MAIN is expected to carry; the second list is
                    // the subset passed to the validator as primary fields.
                    sFields = "PROCESS_ID,WBS_ID,TASK_ID,ACTION,IS_FORECAST_START_CONSTRAINT,IS_FORECAST_FINISH_CONSTRAINT";
                    sPrimaryFields = "PROCESS_ID,ACTION";


                    // The validator receives the message list by reference and may append to it;
                    // its boolean result decides whether the row check below runs.
                    bProceed = oTools.ValidateInputDataTable(CEnumerator.Modules.BL, ref oValidationMessageList, ref oDsInput, "INPUT_MAIN", sFields, sPrimaryFields, null);
                    if (bProceed)
                    {
                        // Rows with neither a task nor a group are rejected. A DBNull value
                        // is treated as an empty string, so null or empty values in both
                        // columns are caught by this filter.
                        if (oDsInput.Tables["INPUT_MAIN"].Select("LEN(ISNULL(CONVERT(TASK_ID,'System.String'),''))=0 AND LEN(ISNULL(CONVERT(WBS_ID,'System.String'),''))=0").Length > 0)
                        {
                            // One message is added however many rows lack both a task and a WBS.
                            oValidationMessageList.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKPLANNER, 252));
                            bProceed = false;
                        }
                    }
                    // Reached with true only when both the table check and the row check passed.
                    if (bProceed)
                    {
                        oReturnValue = ReturnCode.Successful;
                    }
                }
                else
                {
                    // A null DataSet is reported straight to the baton rather than through the
                    // local list.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, 2));
                }
            }
            catch (Exception oEx)
            {
                // The exception text is passed as the parameter of message 1, and the result stays
                // FailedPassBack.
                oParamList = new List<string>();
                oParamList.Add(oEx.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, 1, oParamList));
            }
            finally
            {
                if (oValidationMessageList != null && oValidationMessageList.Count > 0)
                {
                    moBaton.Messages.AddRange(oValidationMessageList);
                }

                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Exit);

                oDiagnostics = null;
                oValidationMessageList = null;
                oParamList = null;
            }

            return oReturnValue;
        }

        /// <summary>
        /// Validates the manage constraints.
        /// </summary>
        /// <param name="oDsInput">The o ds input.</param>
        /// <returns></returns>
        private ReturnCode ValidateManageConstraints(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            ReturnCode oReturnValue = ReturnCode.FailedPassBack;
            List<string> oParamList = null;
            CDBManager oDBManager = null;
            DataSet oDsSQLInput = null;
            DataTable oDataTable = null;
            CTools oCTools = null;
            CSecurity oCSecurity = null;
            // These -1 defaults do not survive parsing, because int.TryParse sets its out value to
            // 0 on failure; an empty TASK_ID therefore leaves nTaskID at 0, which lets the WBS
            // branch run.
            int nTaskID = -1;
            int nWBSID = -1;
            int nAction = -1;
            List<string> loSQLParams = null;
            List<string> loParamValue = null;
            string sProcessType = string.Empty;
            bool bProceed = true;
            bool bIsAllConstraints = false;

            try
            {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Enter);

                // Returning inside the try still runs the finally block, so the diagnostics exit
                // is still recorded.
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, 2));
                    return oReturnValue;
                }

                oDBManager = new CDBManager(ref moBaton);
                oCTools = new CTools(ref moBaton);
                oCSecurity = new CSecurity(ref moBaton);

                if (oDsInput.Tables.Contains("INPUT_MAIN") && oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0)
                {
                    // Only row 0 is read. Actions 0, 1 and 2 name the process; any other value
                    // leaves sProcessType empty. A non-numeric ACTION parses to 0 and is treated
                    // as "Create Constraints".
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTION"].ToString(), out nAction);
                    if (nAction == 0)
                    {
                        sProcessType = "Create Constraints";
                    }
                    else if (nAction == 1)
                    {
                        sProcessType = "Remove Constraints";
                    }
                    else if (nAction == 2)
                    {
                        sProcessType = "Resolve Constraints";
                    }

                    // The task branch runs only for a positive TASK_ID.
                    if (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out nTaskID) && nTaskID > 0)
                    {
                        // For a create request, both constraint flags set to 0 is rejected with
                        // message 149. int.Parse throws on a non-numeric or DBNull flag (DBNull
                        // gives ""), and that exception is handled by the catch block.
                        if (nAction == 0 && int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_FORECAST_START_CONSTRAINT"].ToString()) == 0
                                && int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_FORECAST_FINISH_CONSTRAINT"].ToString()) == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, 149));
                            bProceed = false;
                        }

                        // A denied edit check stops success, but no message is added in this
                        // method itself.
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.Task, nTaskID, CEnumerator.Task.Security.Edit, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                        {
                            bProceed = false;
                        }
                    }
                    // The WBS branch runs only when no positive task was given, so a row with both
                    // IDs is handled as a task.
                    if (int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_ID"].ToString(), out nWBSID) && nWBSID > 0 && nTaskID <= 0)
                    {
                        loSQLParams = new List<string>();
                        loParamValue = new List<string>();
                        loParamValue.Add(nWBSID.ToString());


                        // Query 45 is built with the WBS ID and cut down to the TASK_ID and
                        // TASK_NAME columns that the loop below reads.
                        loSQLParams.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BL, 45, loParamValue), "TASK_ID,TASK_NAME"));

                        oDsSQLInput = oDBManager.GetData(loSQLParams, false);
                        // A missing result adds WORKPLANNER message 26 and returns at once with
                        // the failed result.
                        if (oDsSQLInput == null || oDsSQLInput.Tables.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKPLANNER, 26));
                            return oReturnValue;
                        }

                        // A create request with both flags at 0 marks every task of the WBS as
                        // failing in the loop below.
                        if (nAction == 0 && int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_FORECAST_START_CONSTRAINT"].ToString()) == 0
                                && int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_FORECAST_FINISH_CONSTRAINT"].ToString()) == 0)
                        {
                            bIsAllConstraints = true;
                        }
                        // The empty table is replaced straight away by the process-details layout
                        // from CreateTableProcessDetails.
                        oDataTable = new DataTable();
                        oDataTable = oCTools.CreateTableProcessDetails();
                        // Each task in the WBS is checked on its own, so one WBS can add several
                        // failure rows, for example one for the flags and one for security on the
                        // same task.
                        for (int i = 0; i < oDsSQLInput.Tables[0].Rows.Count; i++)
                        {
                            if (bIsAllConstraints)
                            {
                                oCTools.FillProcessDetails(oDataTable, int.Parse(oDsSQLInput.Tables[0].Rows[i]["TASK_ID"].ToString())
                                    , sProcessType, CEnumerator.Objects.Task
                                    , int.Parse(oDsSQLInput.Tables[0].Rows[i]["TASK_ID"].ToString())
                                    , oDsSQLInput.Tables[0].Rows[i]["TASK_NAME"].ToString()
                                    , CEnumerator.ReturnCode.FailedPassBack
                                    , (string)CMsgManager.GetMessage(CEnumerator.Modules.BL, 149), -1, CEnumerator.ErrorType.Error);
                                bProceed = false;
                            }
                            // On a denied check the row's message is taken from the most recent
                            // entry in moBaton.Messages.
                            if (oCSecurity.CheckSecurity(CEnumerator.Objects.Task, int.Parse(oDsSQLInput.Tables[0].Rows[i]["TASK_ID"].ToString())
                                 , CEnumerator.Task.Security.Edit, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                            {
                                oCTools.FillProcessDetails(oDataTable, int.Parse(oDsSQLInput.Tables[0].Rows[i]["TASK_ID"].ToString())
                                    , sProcessType, CEnumerator.Objects.Task
                                    , int.Parse(oDsSQLInput.Tables[0].Rows[i]["TASK_ID"].ToString())
                                    , oDsSQLInput.Tables[0].Rows[i]["TASK_NAME"].ToString()
                                    , CEnumerator.ReturnCode.FailedPassBack, moBaton.Messages[moBaton.Messages.Count - 1], -1, CEnumerator.ErrorType.Error);
                                bProceed = false;
                            }
                        }
                        // Failure rows are merged into the caller's DataSet, so the per-task
                        // details come back with the input.
                        if (oDataTable != null && oDataTable.Rows.Count > 0)
                        {
                            oDsInput.Merge(oDataTable);                            
                        }                        
                    }
                }

                // bProceed starts true here, so success means no check above set it to false.
                if (bProceed)
                {
                    oReturnValue = ReturnCode.Successful;
                }
            }
            catch (Exception oEx)
            {
                // The exception message becomes the parameter of message 1, and the result stays
                // FailedPassBack.
                oParamList = new List<string>();
                oParamList.Add(oEx.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BL, 1, oParamList));
            }
            finally
            {

                // Runs on every path, including the early returns above.
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);

                oDiag = null;
                oDBManager = null;
                oDsSQLInput = null;
                oDataTable = null;
                loParamValue = null;
                loSQLParams = null;
                oCSecurity = null;
                oParamList = null;
                oCTools = null;
            }

            return oReturnValue;
        }

        #endregion
        #endregion
    }
}
