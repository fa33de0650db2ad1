/*
 * Carries out three operations on tasks and WBS records, each bracketed by diagnostics entry and
 * exit calls and reporting problems by appending messages to moBaton rather than throwing.
 * ManageConstraints turns an ACTION code into SQL bank statements that set, remove or resolve
 * forecast constraints on either one task or a whole WBS, runs them, and logs the change against
 * the object's current revision number. StartWorkFlow settles which workflow team a task uses,
 * changing the task through UpdateTask when a different team is requested, then starts the
 * workflow through CWorkflow and logs it. ReopenWBS puts a WBS back into the started status inside
 * a database transaction that is committed only after the update, the revision lookup and the log
 * entry have gone through. On their main path all three record the access through
 * UpdateWBSLastAccess.
 */
#region USING DIRECTIVES
using System;
using System.Data;
using System.Collections.Generic;
using Microsoft.Exchange.WebServices.Data;
using System.Web;
using Wrench_Shared;
using Wrench_Utilities;
using System.Linq;
using System.Diagnostics.Eventing.Reader;
using Newtonsoft.Json;
using System.Runtime.Remoting.Messaging;
#endregion

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// this method is used to manage the constraints
        /// </summary>
        /// <param name="oDsInput">
        /// Dataset containing the constraint action for a task or a WBS
        /// </param>
        /// <returns>
        /// ReturnCode
        /// </returns>
        ///

        #region MANAGE CONSTRAINTS
        public Wrench_Shared.CEnumerator.ReturnCode ManageConstraints(DataSet oDsInput)
        {
            CDiagnostics mODiagnostics = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = null;

            List<string> moStmtList = null;
            List<string> moParams = null;
            string sMessage = string.Empty;

            // Starts as DV_EXCEPTION so that every early return below, including failed
            // validation, reports the exception code; only the last step of the try block turns it
            // into DV_SUCCESS.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.DV_EXCEPTION;
            int iTaskId = -1;
            int iType = -1;
            int outTaskVersionNo = -1;
            int iWBSId = -1;
            int iWBSVersionNo = -1;

            DataSet oDsOutput = null;

            // At most one of these becomes true per call, because a single ACTION value is read
            // and the task and WBS branches exclude each other; together they pick the log
            // message.
            bool isSet = false, isRemove = false, isResolve = false;
            try
            {
                mODiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NAVIGATIONIN);

                // A null or table-less input is refused with message 2 before any table is looked
                // up by name.
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 2));
                    return eRetVal;
                }

                // Both validators must return DV_SUCCESS; any other code ends the call with
                // DV_EXCEPTION before a single statement is built.
                if (ValidateDataManageConstraints(oDsInput) != CEnumerator.ReturnCode.DV_SUCCESS)
                    return eRetVal;

                if (ValidateManageConstraints(oDsInput) != CEnumerator.ReturnCode.DV_SUCCESS)
                    return eRetVal;//Validation

                moStmtList = new List<string>();

                moDBManager = new CDBManager(ref moBaton);

                // The task branch runs only for a positive TASK_ID. A blank or non-numeric TASK_ID
                // makes TryParse leave iTaskId at 0, which is what lets the WBS branch below take
                // over.
                if (oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0 && int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId) && (iTaskId > 0))
                {
                    // A blank or non-numeric ACTION parses to 0 and is handled as Set; codes other
                    // than 0, 1 and 2 add no statement.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTION"].ToString(), out iType);

                    if (iType == 0)//Set 
                    {
                        // The empty-string test keeps int.Parse away from blank flags, while a
                        // non-numeric flag still throws and lands in the catch block. With both
                        // flags at 1, statements 1034 and 1035 are both queued and later executed
                        // in one call.
                        if (((oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_FORECAST_START_CONSTRAINT"].ToString())).Length > 0 && (int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_FORECAST_START_CONSTRAINT"].ToString()) == 1))
                        {
                            moParams = new List<string>();
                            moParams.Add(moBaton.msLoginName);
                            moParams.Add(iTaskId.ToString());
                            moStmtList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 1034, moParams));
                            isSet = true;
                        }
                        if (((oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_FORECAST_FINISH_CONSTRAINT"].ToString())).Length > 0 && (int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_FORECAST_FINISH_CONSTRAINT"].ToString()) == 1))
                        {
                            moParams = new List<string>();
                            moParams.Add(moBaton.msLoginName);
                            moParams.Add(iTaskId.ToString());
                            moStmtList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 1035, moParams));
                            isSet = true;
                        }
                    }

                    if (iType == 1)//Remove
                    {
                        // Remove passes only the task id, while Set and Resolve also pass the
                        // login name.
                        moParams = new List<string>();
                        moParams.Add(iTaskId.ToString());
                        moStmtList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 1036, moParams));
                        isRemove = true;
                    }
                    if (iType == 2)//Resolve
                    {
                        moParams = new List<string>();
                        moParams.Add(moBaton.msLoginName);
                        moParams.Add(iTaskId.ToString());
                        moStmtList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 1037, moParams));
                        isResolve = true;
                    }
                }

                // The WBS branch applies only when no task was chosen, so a row carrying both ids
                // never builds both statement sets. Example: TASK_ID blank and WBS_ID 42 give
                // iTaskId 0 and iWBSId 42, so statements 1040 to 1043 target WBS 42.
                if (oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0 && int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WBS_ID"].ToString(), out iWBSId) && (iWBSId > 0) && iTaskId <= 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTION"].ToString(), out iType);

                    if (iType == 0)//Set
                    {
                        if (((oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_FORECAST_START_CONSTRAINT"].ToString())).Length > 0 && (int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_FORECAST_START_CONSTRAINT"].ToString()) == 1))
                        {
                            moParams = new List<string>();
                            moParams.Add(moBaton.msLoginName);
                            moParams.Add(iWBSId.ToString());
                            moStmtList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 1040, moParams));
                            isSet = true;
                        }
                        if (((oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_FORECAST_FINISH_CONSTRAINT"].ToString())).Length > 0 && (int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_FORECAST_FINISH_CONSTRAINT"].ToString()) == 1))
                        {
                            moParams = new List<string>();
                            moParams.Add(moBaton.msLoginName);
                            moParams.Add(iWBSId.ToString());
                            moStmtList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 1041, moParams));
                            isSet = true;
                        }
                    }

                    if (iType == 1)//Remove
                    {
                        moParams = new List<string>();
                        moParams.Add(iWBSId.ToString());
                        moStmtList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 1042, moParams));
                        isRemove = true;
                    }

                    if (iType == 2)//Resolve
                    {
                        moParams = new List<string>();
                        moParams.Add(moBaton.msLoginName);
                        moParams.Add(iWBSId.ToString());
                        moStmtList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 1043, moParams));
                        isResolve = true;
                    }
                }

                // Checked in Set, Remove, Resolve order; when no flag is set, as for an unknown
                // ACTION, sMessage stays empty.
                if (isSet)
                {
                    sMessage = "Constraint Created";
                }
                else if (isRemove)
                {
                    sMessage = "Constraint Removed";
                }
                else if (isResolve)
                {
                    sMessage = "Constraint Resolved";
                }

                // With no statements queued, for instance Set with both flags at 0, nothing is
                // executed or logged, yet last access is still updated and the call returns
                // DV_SUCCESS.
                if (moStmtList.Count > 0)
                {
                    // The whole list is handed to ExecuteSQL in one call; any result other than
                    // DV_SUCCESS adds system message 26 and returns DV_EXCEPTION.
                    if (moDBManager.ExecuteSQL(moStmtList) != CEnumerator.ReturnCode.DV_SUCCESS)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 26));
                        return eRetVal;
                    }
                    else
                    {
                        // After a successful write, the task's current revision number is read so
                        // the log entry records the version it applies to.
                        if (iTaskId > 0)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDsOutput, "TASK_ID", CEnumerator.DBManager.DataTypes.CHAR, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            // Only DV_FAILURE aborts here; the entry is written only when the
                            // lookup produced a value of 0 or more, since -1 is the value held
                            // before the lookup.
                            if (moDBManager.GetFieldValue("WBS_DETAILS", "TASK_REVNO", ref outTaskVersionNo, oDsOutput) == CEnumerator.ReturnCode.DV_FAILURE)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 515));
                                return eRetVal;
                            }
                            if (outTaskVersionNo >= 0)
                            {
                                LogOperation(CEnumerator.LogOperations.UPDATE, CEnumerator.Objects.TASK, iTaskId, outTaskVersionNo, sMessage);
                            }
                        }


                        // The same iTaskId <= 0 guard as the WBS branch above, so the WBS log
                        // entry follows only WBS statements.
                        if (iWBSId > 0 && iTaskId <= 0)
                        {
                            oDsOutput = new DataSet();
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDsOutput, "WBS_ID", CEnumerator.DBManager.DataTypes.CHAR, iWBSId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                            if (moDBManager.GetFieldValue("WBS_HEADER", "WBS_REVNO", ref iWBSVersionNo, oDsOutput) == CEnumerator.ReturnCode.DV_FAILURE)
                            {
                                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 558));
                                return eRetVal;
                            }

                            if (iWBSVersionNo >= 0)
                            {
                                LogOperation(CEnumerator.LogOperations.UPDATE, CEnumerator.Objects.WBS, iWBSId, iWBSVersionNo, sMessage);
                            }
                        }

                    }
                }

                // Runs whether or not any statements were executed.
                if (iTaskId > 0)
                {
                    UpdateWBSLastAccess(CEnumerator.Objects.TASK, iTaskId);
                }
                else
                {
                    UpdateWBSLastAccess(CEnumerator.Objects.WBS, iWBSId);
                } 

                eRetVal = CEnumerator.ReturnCode.DV_SUCCESS;
            }
            catch (Exception exc)
            {
                // Any exception, including int.Parse on a non-numeric flag, becomes message 1
                // carrying the exception text, and the method returns the DV_EXCEPTION it started
                // with.
                moParams = new List<string>();
                moParams.Add(exc.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 1, moParams));
            }
            finally
            {
                // Runs on every exit, the early returns included, so diagnostics entry and exit
                // always stay paired.
                mODiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NAVIGATIONOUT);

                mODiagnostics = null;
                moDBManager = null;
                oDsOutput = null;
                moParams = null;
                moStmtList = null;
                moParams = null;
            }
            return eRetVal;
        }
        #endregion

        #region START WORKFLOW
        /// <summary>
        /// this method would give schema for start work flow
        /// </summary>
        /// <returns>
        /// DataSet
        /// </returns>
        ///
        public DataSet GetSchemaStartWorkFlow()
        {
            // The schema comes from CWorkflow.GetInputSchema for the INSERT operation, the same
            // operation StartWorkFlow passes to WFProcess; there is no catch, so exceptions reach
            // the caller after the exit diagnosis has run.
            CDiagnostics mODiagnostics = new CDiagnostics(ref moBaton);
            CWorkflow moWorkflow = new CWorkflow(ref moBaton);

            DataSet oDS = null;

            try
            {
                mODiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NAVIGATIONIN);

                moWorkflow.GetInputSchema(CEnumerator.Workflow.Operations.INSERT, ref oDS);
            }
            finally
            {
                mODiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NAVIGATIONOUT);

                mODiagnostics = null;
                moWorkflow = null;
            }
            return oDS;
        }

        /// <summary>
        /// this method is used to initiate wf process.
        /// </summary>
        /// <param name="oDsInput">
        /// Dataset containing the data for be inserted tables.
        /// </param>
        /// <returns>
        /// ReturnCode
        /// </returns>
        ///
        public CEnumerator.ReturnCode StartWorkFlow(DataSet oDsInput)
        {
            CDiagnostics mODiagnostics = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = new CDBManager(ref moBaton);
            CWorkflow moWorkflow = new CWorkflow(ref moBaton);
            // Starts as DV_EXCEPTION so that every early return reports the exception code.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.DV_EXCEPTION;
            CTools moTools = new CTools(ref moBaton);
            CSecurity mosecurity = new CSecurity(ref moBaton);
            DataSet oDS = null;
            DataSet oInnerDS = null;
            DataRow oRow = null;
            List<string> aMessages = null;
            string _WfTeamName = string.Empty;
            int iTaskId = -1;
            int iWfId = -1;
            int iTeamId = -1;
            int iVersionNo = -1;
            Boolean bSecCheck = true;

            try
            {
                mODiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NAVIGATIONIN);

                // OBJECT_ID in the first INPUT_MAIN row is the task id; a missing table, an empty
                // table or a non-numeric id is refused before validation.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ID"].ToString(), out iTaskId) == false)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 2));
                    return eRetVal;
                }

                // In Parm Validation
                if (ValidateDataStartWorkFlow(oDsInput) != CEnumerator.ReturnCode.DV_SUCCESS)
                {
                    return eRetVal;
                }

                if (ValidateStartWorkflow(oDsInput) != CEnumerator.ReturnCode.DV_SUCCESS)
                {
                    return eRetVal;
                }


                // A blank or non-numeric WF_ID becomes 0, which the check below treats as a
                // request to keep the task's current team.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_ID"].ToString(), out iWfId);

                oDS = new DataSet();
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDS, "TASK_ID", CEnumerator.DBManager.DataTypes.CHAR, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // iTeamId is the team currently stored on the task; only DV_FAILURE from the
                // lookup aborts.
                if (moDBManager.GetFieldValue("WBS_DETAILS", "WF_TEAM_ID", ref iTeamId, oDS) == CEnumerator.ReturnCode.DV_FAILURE)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 559));
                    return eRetVal;
                }

                // No team requested, or the same team as already stored, means the task needs no
                // update. Example: WF_ID blank and task team 7 give iWfId 7, written back into the
                // input so WFProcess receives it; a task team of 0 returns message 161 instead.
                if ((iWfId < 1) || (iWfId == iTeamId))
                {
                    iWfId = iTeamId;
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["WF_ID"] = iWfId;
                    // AcceptChanges marks the edited input row as unchanged before the dataset is
                    // handed on.
                    oDsInput.AcceptChanges();
                    if (iWfId == 0)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 161, aMessages, 1));
                        return eRetVal;
                    }
                }
                else
                {
                    // A different team was requested, so the task's WF_TEAM_ID is changed first
                    // through UpdateTask, built on that method's own input schema.
                    oInnerDS = GetSchemaUpdateTask();

                    // Pull the update task schema and then update the task WF_TEAM_ID
                    if ((oInnerDS != null) && (oInnerDS.Tables.Count > 0))
                    {
                        // The column is added when the schema lacks it, so the value of 1 set
                        // below always has a place in the row.
                        if (!oInnerDS.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                        {
                            oInnerDS.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
                        }

                        // Both rows carry the request's PROCESS_ID; INPUT_MAIN names the task and
                        // INPUT_TASK_DETAILS holds only the new team id.
                        oRow = oInnerDS.Tables["INPUT_MAIN"].NewRow();
                        oRow["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                        oRow["TASK_ID"] = iTaskId;
                        oRow["SKIP_EDIT_SECURITY"] = 1;
                        oInnerDS.Tables["INPUT_MAIN"].Rows.Add(oRow);

                        oRow = oInnerDS.Tables["INPUT_TASK_DETAILS"].NewRow();
                        oRow["PROCESS_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString();
                        oRow["WF_TEAM_ID"] = iWfId;
                        oInnerDS.Tables["INPUT_TASK_DETAILS"].Rows.Add(oRow);

                        oInnerDS.AcceptChanges();

                        // If the task was not updated, WFProcess is not called.
                        // UpdateTask refuses with Exception, never DV_FAILURE (its callers in .104/.32 stop on anything but success).
                        if (UpdateTask(ref oInnerDS) == CEnumerator.ReturnCode.DV_EXCEPTION)
                        {
                            return eRetVal;
                        }

                    }
                    else
                    {
                        // A null or table-less update schema stops the call with message 514
                        // before any workflow is started.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 514));
                        return eRetVal;
                    }

                }

                
                // WFProcess receives the input by reference, including any WF_ID written back
                // above.
                eRetVal = moWorkflow.WFProcess(CEnumerator.Workflow.Operations.INSERT, ref oDsInput, false);
                // A non-success result is first mapped to DV_FAILURE and then, through bSecCheck,
                // to DV_EXCEPTION, so a workflow that did not start always returns DV_EXCEPTION.
                if (eRetVal != CEnumerator.ReturnCode.DV_SUCCESS)
                {
                    bSecCheck = false;
                    eRetVal = CEnumerator.ReturnCode.DV_FAILURE;
                }
                else
                {
                    bSecCheck = true;
                }

                if (bSecCheck == false)
                {
                    eRetVal = CEnumerator.ReturnCode.DV_EXCEPTION;
                }
                else
                {
                    eRetVal = CEnumerator.ReturnCode.DV_SUCCESS;

                    // On success, the task's current revision number is read so that the "Workflow
                    // started." entry is logged against it.
                    oDS = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDS, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.CHAR, iWfId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    moDBManager.GetFieldValue("WF_TEAM_MST", "WF_TEAM_NAME", ref _WfTeamName, oDS);

                    string messageWorkflowStart = "Workflow started. ";

                    oDS = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDS, "TASK_ID", CEnumerator.DBManager.DataTypes.CHAR, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                    moDBManager.GetFieldValue("WBS_DETAILS", "TASK_REVNO", ref iVersionNo, oDS);
                    LogOperation(CEnumerator.LogOperations.UPDATE, CEnumerator.Objects.TASK, iTaskId, iVersionNo, messageWorkflowStart);

                }

                // Runs whether or not WFProcess succeeded, because only the validation and lookup
                // failures above return early.
                UpdateWBSLastAccess(CEnumerator.Objects.TASK, iTaskId);
            }
            catch (Exception exc)
            {
                // An exception becomes message 1 carrying the exception text.
                aMessages = new List<string>();
                aMessages.Add(exc.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 1, aMessages));
            }
            finally
            {
                mODiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NAVIGATIONOUT);

                mODiagnostics = null;
                moWorkflow = null;
                moDBManager = null;
                oDS = null;
                oInnerDS = null;
                oRow = null;
                aMessages = null;
            }
            return eRetVal;
        }

        #endregion


        //this method is used to change the WBS status to started
        public CEnumerator.ReturnCode ReopenWBS(int iWBSId)
        {
            CDiagnostics mODiagnostics = new CDiagnostics(ref moBaton);
            CDBManager moDBManager = new CDBManager(ref moBaton);
            Wrench_Utilities.CTools moTools = new Wrench_Utilities.CTools(ref moBaton);

            // eTransactionPending starts as DV_FAILURE and is DV_SUCCESS only while a transaction
            // begun here is open; the finally block rolls back only in that state, so returns made
            // before BEGIN never roll back.
            CEnumerator.ReturnCode eRetVal = CEnumerator.ReturnCode.DV_EXCEPTION;
            CEnumerator.ReturnCode eTransactionPending = CEnumerator.ReturnCode.DV_FAILURE;

            DataSet oDsOutput = null;
            DataSet oDsInput = null;
            string sDate = string.Empty;

            List<string> moParams = null;
            List<string> moStmtList = null;

            int iWbsVersion = -1;

            try
            {
                mODiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NAVIGATIONIN);

                // Ids below 1 are refused with message 2.
                if (iWBSId < 1)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 2));
                    return eRetVal;
                }

                // Only DV_FAILURE from the validator stops the call; any other code lets it
                // continue.
                if (ValidateReopenWBS(iWBSId) == CEnumerator.ReturnCode.DV_FAILURE)
                {
                    return eRetVal;
                }

                // From here on, every database change runs inside this transaction.
                eTransactionPending = moDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.BEGIN);
                if (eTransactionPending == CEnumerator.ReturnCode.DV_FAILURE)
                {
                    return eRetVal;
                }

                moDBManager = new CDBManager(ref moBaton);

                //Update the Last_Update Date
                moStmtList = new List<string>();
                oDsOutput = new DataSet();
                oDsInput = new DataSet();

                // oDsOutput holds the WBS_ID condition used later for the revision lookup, while
                // oDsInput collects the columns to set.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsOutput, "WBS_ID", CEnumerator.DBManager.DataTypes.CHAR, iWBSId.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);

                // The STARTED status is stored as its numeric enum value, converted to a string.
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsInput, "STATUS", CEnumerator.DBManager.DataTypes.CHAR, (Convert.ToInt16(CEnumerator.WorkBreakdownStructure_Status.STARTED)).ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsInput, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.SHORTTEXT, moBaton.msLoginName.ToString(), CEnumerator.DBManager.DBOperators.EQUALS);
                Wrench_SQLBank.CSQLManager.MakeParm(ref oDsInput, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.DATE, moTools.GetDate(CEnumerator.TimeAccuracy.DAY, true, CEnumerator.Utilities.CustomDateFormat.None), CEnumerator.DBManager.DBOperators.EQUALS);

                // GetSetStatement turns the three column values into the set clause, taking the
                // client time zone into account for the date; statement 1001 receives that clause
                // together with the WBS id.
                sDate = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsInput);

                //Update the status to start
                moParams = new List<string>();
                moParams.Add(sDate);
                moParams.Add(iWBSId.ToString());
                moStmtList.Add(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 1001, moParams));

                UpdateWBSLastAccess(CEnumerator.Objects.WBS, iWBSId);

                // Returning DV_FAILURE here, while the transaction is open, makes the finally
                // block roll back.
                if (moDBManager.ExecuteSQL(moStmtList) == CEnumerator.ReturnCode.DV_FAILURE)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.SYSTEM, 26));
                    eRetVal = CEnumerator.ReturnCode.DV_FAILURE;
                    return eRetVal;
                }
                // Success is set before the revision lookup so that a failed lookup, which resets
                // it to DV_FAILURE, still rolls back the status change.
                eRetVal = CEnumerator.ReturnCode.DV_SUCCESS;

                if (moDBManager.GetFieldValue("WBS_HEADER", "WBS_REVNO", ref iWbsVersion, oDsOutput) != CEnumerator.ReturnCode.DV_SUCCESS)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 558));
                    eRetVal = CEnumerator.ReturnCode.DV_FAILURE;
                    return eRetVal;
                }

                // The REOPEN entry is logged inside the transaction, against the revision number
                // just read.
                LogOperation(CEnumerator.LogOperations.REOPEN, CEnumerator.Objects.WBS, iWBSId, iWbsVersion, "WBS reopened.");

                //saved changes 
                if (eTransactionPending == CEnumerator.ReturnCode.DV_SUCCESS)
                {
                    // The pending flag is cleared before COMMIT so that the finally block never
                    // tries a rollback after a commit attempt, whether or not it succeeds. A
                    // failed commit is written to the transaction error log and returns
                    // DV_FAILURE.
                    eTransactionPending = CEnumerator.ReturnCode.DV_FAILURE;
                    //commit
                    if (moDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.COMMIT) != CEnumerator.ReturnCode.DV_SUCCESS)
                    {
                        moTools.TransactionErrorLogger("Method Name : WBSReopen" + "\t" + " Transaction Commit Failed", null);
                        return CEnumerator.ReturnCode.DV_FAILURE;
                    }
                }
            }
            catch (Exception exc)
            {
                List<string> aMessages = new List<string>();
                aMessages.Add(exc.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 1, aMessages));

                // Setting DV_FAILURE here is what triggers the rollback in the finally block when
                // the transaction is still open.
                eRetVal = CEnumerator.ReturnCode.DV_FAILURE;
            }
            finally
            {

                // Rollback happens only when the call failed and a transaction is still pending; a
                // failed rollback is written to the transaction error log, and the result stays
                // DV_FAILURE.
                if (eRetVal == CEnumerator.ReturnCode.DV_FAILURE && eTransactionPending == CEnumerator.ReturnCode.DV_SUCCESS)
                {
                    eTransactionPending = CEnumerator.ReturnCode.DV_FAILURE;
                    //rollback
                    if (moDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.ROLLBACK) != CEnumerator.ReturnCode.DV_SUCCESS)
                    {
                        moTools.TransactionErrorLogger("Method Name : WBSReopen" + "\t" + " Transaction Rollback Failed", null);
                        eRetVal = CEnumerator.ReturnCode.DV_FAILURE;
                    }
                }

                mODiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NAVIGATIONOUT);

                mODiagnostics = null;
                oDsInput = null;
                moDBManager = null;
                oDsOutput = null;
                moParams = null;
                moStmtList = null;
            }
            return eRetVal;
        }
    }
}
