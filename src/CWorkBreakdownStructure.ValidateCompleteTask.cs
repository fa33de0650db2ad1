/*
 * Decides whether a task may be completed and returns Success only when every check passes; each
 * rejection adds an error to moBaton.Messages and jumps to the error label. The method first
 * checks the input and the caller's edit rights, which a SKIP_EDIT_SECURITY flag can bypass. It
 * then loads the task row and rejects summary tasks that lack editable actuals, closed tasks,
 * document tasks with no linked object, and tasks with unreleased WIP objects. When the task's
 * workflow team has an active run, it runs the workflow TakeAction validation and copies any
 * PROCESS_DETAILS back into roDsInput. Checklist status, released-object and mandatory custom
 * property checks come last.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region "Validation"

        public CEnumerator.ReturnCode ValidateCompleteTask(DataSet roDsInput)
        {
            
            CDiagnostics Diag = new CDiagnostics(ref moBaton); 

            CDBManager DBManager;
            CSecurity Security;
            CWorkflow Workflow;
            // RetVal starts as Error and becomes Success only at the end of the checks, so any
            // path that skips them returns Error.
            CEnumerator.ReturnCode RetVal = CEnumerator.ReturnCode.Error;
            List<string> Args = null;
            DataSet dsTask = null;
            DataSet dsWIPObject = null;
            DataSet Parms = null;
            DataSet dsWFInput = null;
            DataSet dsWFSecurityDetails = null;
            DataRow drNewRow = null;

            // Int32.TryParse writes 0 into its out argument when parsing fails, so after a failed
            // parse these -1 defaults read as 0, not -1.
            int liProcessId = -1;
            int liIsDocumentTask = -1;
            int liSecWFTeamId = -1;
            int liRunId = -1;
            int liRoutingId = -1;
            int liRoutingSubId = -1;
            int liTaskStatus = -1;
            int liTaskId = -1;
            int liChecklistId = -1;
            int liChecklistStatus = -1;
            int liNeedReleasedObjects = -1;
            int liEditActual = -1;
            int liTaskRevNo = -1;

            bool lbSkipEditSecurity = false;

            try
            {
                // Paired with the Exit trace in the finally block, which runs on every way out of
                // the try, gotos included.
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // The null and row checks below run after this call, so roDsInput is handed to
                // ValidateDataCompleteTask before it has been checked here.
                if (ValidateDataCompleteTask(roDsInput) != CEnumerator.ReturnCode.Success)
                {
                    goto error;
                }

                // Short-circuit evaluation keeps the later tests from touching a null dataset or
                // an empty INPUT_MAIN. A TASK_ID that is missing, non-numeric, zero or negative
                // gets message 2.
                if (roDsInput == null || roDsInput.Tables.Count < 1 || roDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !Int32.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out liTaskId) || liTaskId <= 0 )
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 2), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                    goto error;
                }
                // These parses ignore failure, so a blank NEED_RELEASED_OBJECT or PROCESS_ID
                // becomes 0. A missing column throws instead, and the catch block reports it.
                Int32.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["NEED_RELEASED_OBJECT"].ToString(), out liNeedReleasedObjects);
                Int32.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out liProcessId);

                Workflow = new CWorkflow(ref moBaton);

                // The column is optional, and only the exact string "1" turns the bypass on;
                // "true" or " 1" leave security checks in place.
                if (roDsInput.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY") && roDsInput.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_SECURITY"].ToString().Equals("1"))
                {
                    lbSkipEditSecurity = true;
                }

                // Access is refused only when the user is neither an active workflow user on the
                // task nor holds Edit permission. This branch adds no message of its own.
                if (!lbSkipEditSecurity)
                {
                    Security = new CSecurity(ref moBaton);
                    dsWFSecurityDetails = new DataSet();
                    //---------------------------------------------------------------
                    // Active Workflow condition
                    //---------------------------------------------------------------
                    if (!Workflow.IsActiveUser(liTaskId, CEnumerator.Objects.Task, moBaton.msLoginName, ref dsWFSecurityDetails) &&
                         Security.CheckSecurity<CEnumerator.Task.Security
                        >(CEnumerator.Objects.Task, liTaskId, CEnumerator.Task.Security.Edit, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                    {
                        goto error;
                    }
                }
                DBManager = new CDBManager(ref moBaton);
                Args = new List<string>();
                Args.Add(liTaskId.ToString());
                // The column list given to FilterFields names the fields read from the first task
                // row below.
                dsTask = DBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure,(int)CEnumerator.WorkBreakdownStructure.GetTasksbyId, Args),
                                       "TASK_ID, WF_TEAM_ID, IS_DOCUMENTTASK, STATUS, CHECKLIST_ID, IS_SUMMARY,TASK_REVNO,EDIT_ACTUAL"));
                // When no task row comes back, every check is skipped and control reaches
                // out_function with RetVal still Error, with no message added.
                if (dsTask != null && dsTask.Tables.Count > 0 && dsTask.Tables[0].Rows.Count>0)
                {
                    Int32.TryParse(dsTask.Tables[0].Rows[0]["IS_DOCUMENTTASK"].ToString(), out liIsDocumentTask);
                    Int32.TryParse(dsTask.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out liSecWFTeamId);
                    Int32.TryParse(dsTask.Tables[0].Rows[0]["STATUS"].ToString(), out liTaskStatus);
                    Int32.TryParse(dsTask.Tables[0].Rows[0]["CHECKLIST_ID"].ToString(), out liChecklistId);
                    Int32.TryParse(dsTask.Tables[0].Rows[0]["TASK_REVNO"].ToString(), out liTaskRevNo);
                    Int32.TryParse(dsTask.Tables[0].Rows[0]["EDIT_ACTUAL"].ToString(), out liEditActual);
                    //---------------------------------------------------------------
                    // For Summary Task
                    //---------------------------------------------------------------
                    if (Int32.Parse(dsTask.Tables[0].Rows[0]["IS_SUMMARY"].ToString()) == 1 && liEditActual != 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 186), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        goto error;
                    }
                    if (liTaskStatus == (int)CEnumerator.Task.TaskStatus.Closed)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 181), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        goto error;
                    }
                    // A document task needs at least one WBS_OBJECTS row for this task with
                    // LINK_TYPE 0; a count of zero or less gives message 179.
                    if (liIsDocumentTask == 1)
                    {
                        Parms = new DataSet();
                        //--------------------------------
                        // Need to check Child Task Pending
                        //--------------------------------

                        CSQLManager.MakeParm(ref Parms, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, liTaskId.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref Parms, "LINK_TYPE", CEnumerator.DBManager.DataTypes.Int, "0", CEnumerator.DBManager.DBOperators.EqualsTo);
                        if (DBManager.GetRowCount("WBS_OBJECTS", "OBJECT_ID", Parms) <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 179), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                            goto error;
                        }
                    }
                    Args = new List<string>();
                    Args.Add(liTaskId.ToString());
                    dsWIPObject = DBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WorkBreakdownStructure.GetWIPObjects, Args),
                                       "OBJECT_ID, OBJECT_TYPE, WF_TEAM_ID, STATUS"));
                    if (dsWIPObject != null && dsWIPObject.Tables.Count > 0 && dsWIPObject.Tables[0].Rows.Count > 0)
                    {
                        // The Select filter is built from the enum's integer value, for example
                        // "STATUS = 2" if UnReleased were 2. Any matching row blocks completion.
                        if (dsWIPObject.Tables[0].Select("STATUS = " + ((int)CEnumerator.WIPObject.WIPStatus.UnReleased).ToString()).Length > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 180), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                            goto error;
                        }
                    }
                    //-----------------------------------------------
                    // Checking with Task
                    //-----------------------------------------------
                    if (liSecWFTeamId > 0)
                    {
                        Parms = new DataSet();
                        CSQLManager.MakeParm(ref Parms, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Int, liTaskId.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref Parms, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Text, CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Task, CEnumerator.Modules.Workflow), CEnumerator.DBManager.DBOperators.EqualsTo);
                        CSQLManager.MakeParm(ref Parms, "STATUS", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.Task.TaskStatus.Active).ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                        if (DBManager.GetRowCount("WF_RUN", "WF_TEAM_ID", Parms) > 0)
                        {
                            Args = new List<string>();
                            Args.Add(liTaskId.ToString());
                            Args.Add(CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Task, CEnumerator.Modules.Workflow));
                            Args.Add(moBaton.msLoginName);
                            // This replaces any details IsActiveUser filled in earlier. Only the
                            // first returned row supplies the run and routing ids.
                            dsWFSecurityDetails = DBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (int)CEnumerator.Workflow.PerformWFFunctions.WfSecurityDetailsForObject, Args),
                                       "RUN_ID, ROUTING_ID, ROUTING_SUB_ID"));
                            if (dsWFSecurityDetails != null && dsWFSecurityDetails.Tables.Count > 0 && dsWFSecurityDetails.Tables[0].Rows.Count > 0)
                            {
                                Int32.TryParse(dsWFSecurityDetails.Tables[0].Rows[0]["RUN_ID"].ToString(), out liRunId);
                                Int32.TryParse(dsWFSecurityDetails.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out liRoutingId);
                                Int32.TryParse(dsWFSecurityDetails.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out liRoutingSubId);
                                dsWFInput = new DataSet();
                                // The TakeAction schema is fetched fresh so that the INPUT_MAIN
                                // row built below has the columns ValidateWFOperations expects.
                                if (Workflow.GetInputSchema(CEnumerator.Workflow.Operations.TakeAction, ref dsWFInput) == CEnumerator.ReturnCode.Error)
                                {
                                    goto error;
                                }
                                drNewRow = dsWFInput.Tables["INPUT_MAIN"].NewRow();
                                drNewRow["PROCESS_ID"] = liProcessId;
                                drNewRow["RUN_ID"] = liRunId;
                                drNewRow["ROUTING_ID"] = liRoutingId;
                                drNewRow["ROUTING_SUB_ID"] = liRoutingSubId;
                                drNewRow["ROUTING_COMMENTS"] = "Send for action.";
                                dsWFInput.Tables["INPUT_MAIN"].Rows.Add(drNewRow);
                                // The column may be absent from the schema. Adding it after the
                                // row exists gives that row DBNull, which the next line overwrites
                                // with 1 on the first row.
                                if (!dsWFInput.Tables["INPUT_MAIN"].Columns.Contains("AUTO_CLOSE_CHECKLIST"))
                                {
                                    dsWFInput.Tables["INPUT_MAIN"].Columns.Add("AUTO_CLOSE_CHECKLIST", typeof(Int32));
                                }
                                dsWFInput.Tables["INPUT_MAIN"].Rows[0]["AUTO_CLOSE_CHECKLIST"] = 1;
                                // The result is kept in a variable rather than tested at once, so
                                // that PROCESS_DETAILS is copied back to the caller even when
                                // validation fails.
                                CEnumerator.ReturnCode WFRetVal = Workflow.ValidateWFOperations(CEnumerator.Workflow.Operations.TakeAction, ref dsWFInput);
                                if (dsWFInput.Tables.Contains("PROCESS_DETAILS"))
                                {
                                    if (!roDsInput.Tables.Contains("PROCESS_DETAILS"))
                                    {
                                        // Copy is needed because a DataTable already owned by
                                        // dsWFInput cannot be added to a second DataSet. When the
                                        // caller already has the table, Merge adds the rows to it
                                        // instead.
                                        roDsInput.Tables.Add(dsWFInput.Tables["PROCESS_DETAILS"].Copy());
                                    }
                                    else
                                    {
                                        roDsInput.Tables["PROCESS_DETAILS"].Merge(dsWFInput.Tables["PROCESS_DETAILS"]);
                                    }
                                }
                                if (WFRetVal == CEnumerator.ReturnCode.Error)
                                {
                                    goto error;
                                }
                            }
                            else
                            {
                                // The task has an active run, but no routing details came back for
                                // this login, so the user has no workflow step to act on.
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 183), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                                goto error;
                            }
                        }
                    }
                    //-----------------------------------------------------------------------
                    // Checking with Checklist
                    //-----------------------------------------------------------------------
                    if (liChecklistId > 0)
                    {
                        Parms = new DataSet();
                        CSQLManager.MakeParm(ref Parms, "CHKL_TRN_ID", CEnumerator.DBManager.DataTypes.Int, liChecklistId.ToString(), CEnumerator.DBManager.DBOperators.EqualsTo);
                        // If reading the checklist header STATUS does not return Success, the task
                        // is rejected with no message added here.
                        if (DBManager.GetFieldValue("CHKL_TRN_HDR", "STATUS", ref liChecklistStatus, Parms) != CEnumerator.ReturnCode.Success)
                        {
                            goto error;
                        }
                        // A status of 0 blocks completion with message 184. Any other value
                        // passes.
                        if (liChecklistStatus == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 184), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                            goto error;
                        }
                    }
                    //-----------------------------------------------------------------------
                    // Checking with WIP Objects
                    //-----------------------------------------------------------------------
                    if (liNeedReleasedObjects == 1)
                    {
                        // This runs only when the caller sent NEED_RELEASED_OBJECT = 1. It reuses
                        // dsWIPObject for a count query, and a WIP_OBJECTS_COUNT above 0 gives
                        // message 185. Int32.Parse throws on a blank count, and the catch block
                        // handles it.
                        Args = new List<string>();
                        Args.Add(liTaskId.ToString());
                        dsWIPObject = DBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.WorkBreakdownStructure.GetWIPObjectsForTask, Args));
                        if (dsWIPObject != null && dsWIPObject.Tables.Count > 0 && dsWIPObject.Tables[0].Rows.Count > 0 && Int32.Parse(dsWIPObject.Tables[0].Rows[0]["WIP_OBJECTS_COUNT"].ToString()) > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 185), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                            goto error;
                        }
                    }
                    //----------------------------------------------------------------------
                    // Checking with any mandatory custom properties are there before completing the task
                    CCustomProperties customProperties = new CCustomProperties(ref moBaton);
                    // The check uses the task's revision number from TASK_REVNO. Any result other
                    // than Success is reported with the common custom-property message.
                    if (customProperties.CheckMandatoryCustomProperties(liTaskId, liTaskRevNo, CEnumerator.Objects.Task, -1) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, (int)CEnumerator.Common.CustomProperties.CheckMandatoryValuesForCustPropFailed), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                        RetVal = CEnumerator.ReturnCode.Error;
                        goto error;
                    }
                    // Only reached after every check above has passed.
                    RetVal = CEnumerator.ReturnCode.Success;
                }
                // Jumping out of the try runs the finally block first, then returns RetVal.
                goto out_function;
            }
            catch (Exception Ex)
            {
                // Any exception is caught here, such as a missing column, a failed Int32.Parse or
                // a database error. Its text is passed as the argument to message 1, and the
                // method returns Error.
                Args = new List<string>();
                Args.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WorkBreakdownStructure, 1, Args), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
                goto error;
            }
            finally
            {
                // Runs on every exit, including the gotos from the try and the catch, so the Exit
                // trace always follows the Entry trace.
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit); 

                Diag = null;
                DBManager = null;
                Args = null;
                dsTask = null;
                Security = null;
                Workflow = null;
                dsWFSecurityDetails = null;
                Parms = null;
            }
        // Returns Error whatever RetVal holds, so a failed check can never return Success.
        error:
            return CEnumerator.ReturnCode.Error;
        // Reached only through the goto after the try, so RetVal is Success after all checks pass,
        // or Error when the task row was not found.
        out_function:
            return RetVal;
        }
        #endregion
    }
}
