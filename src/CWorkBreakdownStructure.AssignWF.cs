/*
 * Checks and applies the assignment of a workflow team to a task, and checks the input for adding
 * task resources. AssignWF requires an INPUT_MAIN row and then calls ValidateDataAssignWF and
 * ValidateAssignWF. Only when both return Success does it build a SET clause and run an update
 * keyed by TASK_ID. Each method starts from Failure, reports problems as messages on
 * moBaton.Messages, and switches to Success only at its end. Exceptions are caught and added as
 * Task message 1 carrying the exception text, and diagnostics are started on entry and ended in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

using Wrench_Shared;
namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region "Assign"
        /// <summary>
        /// Validate data to assign task for workflow
        /// </summary>
        /// <param name="oDsInput">Validate data to assign task for workflow</param>
        /// <returns>Enumrator ReturnCode</returns>
        /// <remarks></remarks>
        private CEnumerator.ReturnCode ValidateAssignWF(DataSet oDsInput)
        {
            // The DiagnosticsStart call below is paired with DiagnosticsEnd in finally, so the end
            // is logged on early returns and on exceptions as well.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB;
            CWorkflow oCWF;
            CEnumerator.ReturnCode oResult = CEnumerator.ReturnCode.Failure;
            DataSet oDs = null;
            DataSet oDsResult = null;
            string sSql = null;
            List<string> oParams = null;
            List<string> oParamExists = null;
            bool bResult = true;
            int iTASK_ID = -1;
            int iSTATUS = -1;
            int iWF_TEAM_ID = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosticsStart);

                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 2));
                    return oResult;
                }
                // int.TryParse leaves iTASK_ID at 0 when TASK_ID is empty or not numeric, so that
                // 0 is what the security check and the task query receive.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTASK_ID);
                //Check security
                CSecurity mySecurity = new CSecurity(ref moBaton);
                oDB = new CDBManager(ref moBaton);
                oCWF = new CWorkflow(ref moBaton);
                // Lacking FullControl only clears bResult and adds no message here; checking
                // continues, so the later checks can still add their own messages before Failure
                // is returned.
                if(mySecurity.CheckSecurity<CEnumerator.Task.Security>(CEnumerator.Objects.Task, iTASK_ID, CEnumerator.Task.Security.FullControl, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow){
                    bResult = false;
                }
                //Get  Data using (SQLBank)
                List<string> SqlParams = new List<string>();
                SqlParams.Add(iTASK_ID.ToString());
                // The statement from GetSQL(Task, 4) is built for this task id and narrowed to the
                // three columns read below.
                string SqlFilter = "STATUS,IS_SUMMARY,IS_DOCUMENTTASK";
                sSql = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Task, 4, SqlParams),SqlFilter);

                oDs = oDB.GetData(sSql);
                // A missing result set is reported as LogBook message 26 and stops validation at
                // once, unlike the rule checks further down.
                if (oDs == null || oDs.Tables.Count < 1)
                { //Not Found in list
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LogBook, 26));
                    return oResult;
                }
                // No row means the task does not exist, reported as Task message 1 with "task" as
                // its parameter.
                if (oDs.Tables[0].Rows.Count < 1)
                {
                    oParams = new List<string>();
                    oParams.Add("task");
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 1, oParams));
                    return oResult;
                }
                // Only STATUS 0 or 1 passes; for example a stored 2 adds message 492. An empty or
                // non-numeric STATUS parses to 0 and passes.
                int.TryParse(oDs.Tables[0].Rows[0]["STATUS"].ToString(), out iSTATUS);
                if (iSTATUS != 0 && iSTATUS != 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 492));
                    bResult = false;
                }
                // The length test runs first, and the && short-circuits, so an empty IS_SUMMARY
                // never reaches int.Parse and counts as not a summary task; only a value of 1
                // rejects the task with message 493.
                if (oDs.Tables[0].Rows[0]["IS_SUMMARY"].ToString().Length > 0 && int.Parse(oDs.Tables[0].Rows[0]["IS_SUMMARY"].ToString()) == 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 493));
                    bResult = false;
                }

                // A task that already has a workflow, directly or indirectly, is rejected with
                // message 86.
                if (oCWF.HasDirectOrIndirectWF(iTASK_ID, CEnumerator.Objects.Task))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 86));
                    bResult = false;
                }

                // The team check applies only when IS_DOCUMENTTASK is empty or 0; document tasks
                // skip it.
                if (oDs.Tables[0].Rows[0]["IS_DOCUMENTTASK"].ToString().Length == 0 || int.Parse(oDs.Tables[0].Rows[0]["IS_DOCUMENTTASK"].ToString()) == 0)
                {
                    // An empty or non-numeric WF_TEAM_ID parses to 0 and, like 0 itself, skips the
                    // team check.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_TEAM_ID"].ToString(), out iWF_TEAM_ID);
                    //If WF_TEAM_ID = 0 then now WF is existed team
                    if (iWF_TEAM_ID > 0)
                    {
                        //Validate WF team
                        oDB = new CDBManager(ref moBaton);
                        oDsResult = null;
                        oParams = new List<string>();
                        // WF query 58 gets the values 2 and 3 as its parameters; the requested
                        // team is rejected with message 192 when its id appears among the returned
                        // rows.
                        oParams.Add(2.ToString());
                        oParams.Add(3.ToString());
                        oDsResult = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WF, 58, oParams));
                        // The DataTable.Select filter is built from the parsed integer, so its
                        // text is always a plain number.
                        if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0 && oDsResult.Tables[0].Select("WF_TEAM_ID = " + iWF_TEAM_ID).Length != 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 192));
                            bResult = false;
                        }
                    }
                }
                // bResult is still true only if no check above cleared it.
                if (bResult == true)
                {
                    oResult = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including int.Parse on malformed column text, lands here and
                // leaves oResult at Failure.
                oParams = new List<string>();
                oParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 1, oParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosticsEnd);
                oDiag = null;
                oDB = null;
                oCWF = null;
                oDs = null;
                oParams = null;
                oParamExists = null;
            }
            return oResult;
        }

        /// <summary>
        /// Assign task for workflow
        /// </summary>
        /// <param name="oDsInput">Input data</param>
        /// <returns>Enmu  ReturnCode</returns>
        /// <remarks></remarks>
        private CEnumerator.ReturnCode AssignWF(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB;
            CEnumerator.ReturnCode oResult = CEnumerator.ReturnCode.Failure;
            DataSet oDsPara = null;
            List<string> oParams = null;
            string sSql = null;
            List<string> sStatements = null;
            string sSetStatement = string.Empty;
            int iTASK_ID = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosticsStart);

                // Unlike ValidateAssignWF, this guard also requires at least one INPUT_MAIN row
                // before anything reads Rows[0].
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 2));
                    return oResult;
                }

                oDB = new CDBManager(ref moBaton);
                // Field-level validation runs first and the business rules second; either one
                // failing ends the call with Failure, and each has already added its own messages.
                if (ValidateDataAssignWF(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return oResult;
                }
                if (ValidateAssignWF(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return oResult;
                }

                // Parsed here again because the validators keep their own copies of the task id.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTASK_ID);

                //Prepare parameter
                CSQLManager.MakeParm(ref oDsPara, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.Numeric, oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_TEAM_ID"].ToString(), CEnumerator.DBManager.DBOperators.OperEqual);

                // STATUS_UPDATE_METHOD becomes 1 only when WF_TEAM_ID is above 1; for example "5"
                // gives 1, while "1", "0" or empty give 0. Non-numeric text makes int.Parse throw,
                // and the catch below handles it.
                if (oDsInput.Tables[0].Rows[0]["WF_TEAM_ID"].ToString() != string.Empty && int.Parse(oDsInput.Tables[0].Rows[0]["WF_TEAM_ID"].ToString()) > 1)
                {
                    CSQLManager.MakeParm(ref oDsPara, "STATUS_UPDATE_METHOD", CEnumerator.DBManager.DataTypes.Numeric, "1", CEnumerator.DBManager.DBOperators.OperEqual);
                }
                else
                {
                    CSQLManager.MakeParm(ref oDsPara, "STATUS_UPDATE_METHOD", CEnumerator.DBManager.DataTypes.Numeric, "0", CEnumerator.DBManager.DBOperators.OperEqual);
                }
                // The SET clause is built from the WF_TEAM_ID and STATUS_UPDATE_METHOD parameters
                // collected in oDsPara, using the client time zone.
                sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsPara);

                // Task SQL 1003 takes its arguments in order: the SET clause first, then the task
                // id.
                sStatements = new List<string>();
                sStatements.Add(sSetStatement);
                sStatements.Add(iTASK_ID.ToString());
                sSql = CSQLManager.GetSQL(CEnumerator.Modules.Task, 1003, sStatements);
                // A failed update is reported as LogBook message 26, and Failure is returned.
                if (oDB.ExecuteSQL(sSql) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.LogBook, 26));
                    return oResult;
                }

                oResult = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                oParams = new List<string>();
                oParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 1, oParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosticsEnd);
                oDiag = null;
                oDB = null;
                oDsPara = null;
                sStatements = null;
                oParams = null;
            }
            return oResult;
        }
        #endregion

        #region "Add Task Resource"
        /// <summary>
        /// Validate data to add task resource
        /// </summary>
        /// <param name="oDsInput">Dataset data are validated</param>
        /// <returns>Enumrator ReturnCode</returns>
        /// <remarks></remarks>
        private CEnumerator.ReturnCode ValidateDataAddTaskResource(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools;
            CEnumerator.ReturnCode oResult = CEnumerator.ReturnCode.Failure;
            List<string> oParams = null;
            List<CMessage> oMsgValidation = null;
            string sTableName = string.Empty;
            string sFields = string.Empty;
            string sFieldsKeys = string.Empty;
            bool bRequestValid = false;
            bool bNotificationValid = false;
            bool bResult = false;
            bool bTaskAccessResources = false;
            bool bTaskResources = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosticsStart);

                // A null input skips every check and is reported directly as Task message 2.
                if (oDsInput != null)
                {
                    oMsgValidation = new List<CMessage>();
                    // Fewer than two tables queues message 24, but validation still continues so
                    // that other problems are collected too.
                    if (oDsInput.Tables.Count < 2)
                    {
                        oMsgValidation.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 24));
                    }
                    oTools = new CTools(ref moBaton);
                    sTableName = "INPUT_MAIN";
                    sFields = "PROCESS_ID,TASK_ID";
                    sFieldsKeys = "PROCESS_ID,TASK_ID";
                    // INPUT_MAIN must supply PROCESS_ID and TASK_ID, both as required fields and
                    // as keys; messages go into oMsgValidation, not straight to the baton.
                    bResult = oTools.ValidateInputDataTable(CEnumerator.Modules.Task, ref oMsgValidation, ref oDsInput, sTableName, sFields, sFieldsKeys);

                    // The access-resource table is optional. Keys are passed only when it has
                    // rows, so an empty table is checked for its fields alone.
                    if (oDsInput.Tables.Contains("INPUT_TASK_ACCESS_RESOURCES_CREATE"))
                    {
                        bTaskAccessResources = true;
                        sFieldsKeys = string.Empty;
                        if (oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Rows.Count > 0)
                        {
                            sFieldsKeys = "PROCESS_ID,LOGIN_NAME";
                        }
                        sTableName = "INPUT_TASK_ACCESS_RESOURCES_CREATE";
                        sFields = "PROCESS_ID,LOGIN_NAME";

                        bRequestValid = oTools.ValidateInputDataTable(CEnumerator.Modules.Task, ref oMsgValidation, ref oDsInput, sTableName, sFields, sFieldsKeys);
                    }
                    else
                    {
                        // An absent access table counts as valid for the final result.
                        bRequestValid = true;
                        bTaskAccessResources = false;
                    }
                    if (oDsInput.Tables.Contains("INPUT_TASK_RESOURCES_CREATE"))
                    {
                        bTaskResources = true;
                        sFieldsKeys = string.Empty;
                        sTableName = "INPUT_TASK_RESOURCES_CREATE";
                        // Task resources also require DURATION, while the keys stay PROCESS_ID and
                        // LOGIN_NAME, again only when rows exist.
                        sFields = "PROCESS_ID,LOGIN_NAME,DURATION";
                        if (oDsInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows.Count > 0)
                        {
                            sFieldsKeys = "PROCESS_ID,LOGIN_NAME";
                        }
                        bNotificationValid = oTools.ValidateInputDataTable(CEnumerator.Modules.Task, ref oMsgValidation, ref oDsInput, sTableName, sFields, sFieldsKeys);
                    }
                    else
                    {
                        // An absent resource table likewise counts as valid.
                        bNotificationValid = true;
                    }

                    // At least one of the two resource tables must be present; with neither,
                    // message 24 goes straight to the baton and Failure is returned. finally still
                    // appends whatever was collected in oMsgValidation, so message 24 can appear
                    // twice.
                    if (!(bTaskAccessResources || bTaskResources))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 24));
                        return oResult;
                    }

                    // Success requires INPUT_MAIN and both optional tables to pass; a table that
                    // was absent contributes true.
                    if (bResult && bRequestValid && bNotificationValid)
                    {
                        oResult = CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 2));
                    return oResult;
                }
            }
            catch (Exception ex)
            {
                oParams = new List<string>();
                oParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Task, 1, oParams));
            }
            finally
            {
                // If Any message occurs after validating, add messages into messagebank
                // If message occurs, function will return result is Failure.
                if (oMsgValidation != null && oMsgValidation.Count > 0)
                {
                    moBaton.Messages.AddRange(oMsgValidation);
                }
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DiagnosticsEnd);
                oDiag = null;
                oTools = null;
                oMsgValidation = null;
                oParams = null;
            }
            return oResult;
        }
        #endregion
    }
}
