/*
 * Builds input schemas for approving, rejecting and deleting a timesheet, and carries out the
 * approve and reject actions. Each GetSchema method returns a DataSet holding one INPUT_MAIN table
 * keyed on PROCESS_ID. Approve and Reject read the first row of that table. Approve decides
 * between Approved and PendingSupervisorApproval from the timesheet's order settings and an
 * optional override right. It then updates the timesheet row, and on full approval also updates
 * the linked task's actual duration and writes an audit log. Reject writes the rejected status and
 * queues a mail to users found for the timesheet. Both open a database transaction just before the
 * update and commit or roll it back in their finally block, according to the final return code.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_DataContract.Mail;

namespace PelvaNix
{
    /// <summary>
    /// This class manages the Approval and Rejection of the Timesheet.
    /// </summary>
    public partial class CTimeSheet
    {
        // The below function returns the DataSet Schema which is used to input data required to call the Approve method.
        /// <summary>
        /// A function which returns a DataSet Schema-input used to Approve given Timesheet.
        /// </summary>
        /// <returns></returns>
        public DataSet GetSchemaApprove()
        {
            CDiagnostics Diag = default(CDiagnostics);
            Diag = new CDiagnostics(ref moBaton);
            DataSet oDsInput = new DataSet();

            DataTable oDtInputMain = null;

            try
            {
                // The FunctionBegin trace is written inside try and the FunctionEnd trace in
                // finally, so the end trace is still emitted if building the schema throws.
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionBegin);

                CTools oTools = new CTools(ref moBaton);

                oDtInputMain = new DataTable();
                oDtInputMain.TableName = "INPUT_MAIN";

                // PROCESS_ID becomes the primary key below, so each row in INPUT_MAIN needs a
                // distinct PROCESS_ID; Approve and Reject read only Rows[0].
                oTools.AddInputDataColumn(ref oDtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER, true, true);
                oTools.AddInputDataColumn(ref oDtInputMain, "TL_ID", CEnumerator.DBManager.DataTypes.NUMBER, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "REMARKS", CEnumerator.DBManager.DataTypes.VARCHAR, true, false);
                // Approve parses this column as an int and treats only the value 1 as a request to
                // bypass the order's approval level; blank or non-numeric text parses to 0.
                oTools.AddInputDataColumn(ref oDtInputMain, "OVERRIDE_APPROVAL_HEIRARCHY", CEnumerator.DBManager.DataTypes.NUMBER, true, false);

                oDsInput.Tables.Add(oDtInputMain);
                // The key is set after the table is added, looking the table up by name in the
                // DataSet.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEnd);

                Diag = null;

                oDtInputMain = null;

            }

            return oDsInput;
        }
        /// <summary>
        /// A function which returns a DataSet Schema-input used to Reject given Timesheet.
        /// </summary>
        /// <returns></returns>
        public DataSet GetSchemaReject()
        {
            CDiagnostics Diag = default(CDiagnostics);
            Diag = new CDiagnostics(ref moBaton);
            DataSet oDsInput = new DataSet();

            DataTable oDtInputMain = null;

            try
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionBegin);

                CTools oTools = new CTools(ref moBaton);

                oDtInputMain = new DataTable();
                oDtInputMain.TableName = "INPUT_MAIN";

                // Same layout as the approve schema but without OVERRIDE_APPROVAL_HEIRARCHY, since
                // Reject has no override path.
                oTools.AddInputDataColumn(ref oDtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER, true, true);
                oTools.AddInputDataColumn(ref oDtInputMain, "TL_ID", CEnumerator.DBManager.DataTypes.NUMBER, false, false);
                oTools.AddInputDataColumn(ref oDtInputMain, "REMARKS", CEnumerator.DBManager.DataTypes.VARCHAR, true, false);

                oDsInput.Tables.Add(oDtInputMain);
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEnd);

                Diag = null;

                oDtInputMain = null;

            }

            return oDsInput;
        }
        // The below functions are used to Authorize and Reject the timesheet records respectivley.
        /// <summary>
        /// A function which Approves the Timesheet Record
        /// </summary>
        /// <param name="oDsInput">A DataSet containing  data to approve the Given Timesheet</param>
        /// <returns>CEnumerator.ReturnCode</returns>
        /// <remarks></remarks>
        public CEnumerator.ReturnCode Approve(DataSet oDsInput)
        {
            // Used only on full approval, to push the timesheet's duration into the linked task as
            // its actual duration.
            CWorkBreakdownStructure Task = new CWorkBreakdownStructure(ref moBaton);
            CDiagnostics Diag = default(CDiagnostics);
            Diag = new CDiagnostics(ref moBaton);

            CDBManager oDbManager = new CDBManager(ref moBaton);
            // RetVal starts as GS_NOK, so every early return before the final assignment reports
            // failure, and the finally block rolls back any transaction already begun.
            CEnumerator.ReturnCode RetVal = CEnumerator.ReturnCode.GS_NOK;

            DataSet oDsTemp = default(DataSet);
            DataRow oDrTemp = default(DataRow);
            DataSet oDsTask = default(DataSet);
            CTools oTools = default(CTools);


            System.String sSQL = string.Empty;
            System.String sCondition = string.Empty;

            List<string> SQLParameters = null;
            List<string> Parameter = null;
            int iTL_ID = -1;
            int iTaskID = -1;
            decimal dDuration = default(decimal);
            DataSet oDsHeader = default(DataSet);
            DataSet oDsApproveOld = default(DataSet);
            DataSet oDsOrderSetting = default(DataSet);
            List<string> AuditDescription = default(List<string>);
            string sAudDesc = string.Empty;
            // Holds the result of beginning the transaction; the finally block commits or rolls
            // back only when this equals GS_OK.
            CEnumerator.ReturnCode Ret_Tran = default(CEnumerator.ReturnCode);
            int iStatus = -1;
            DataSet oDsEmployee = null;
            int iOrder = -1;
            int iApprovalLevel = 0;
            DataSet oDsApproves = null;
            bool bOverrideAllowed = false;
            DataSet oDsSupervisors = null;
            int iOverride = 0;
            try
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionBegin);

                oTools = new CTools(ref moBaton);

                // With no input tables nothing is read or written and no transaction is opened;
                // TIMESHEET message 2 is queued and GS_NOK returned.
                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    //Add Message
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, 2, null, 1),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.CustomMessageWithoutNotification, null, CEnumerator.ReturnCode.GS_NOK);
                    //--------------
                    return RetVal;
                }

                //Check if both Timesheet ID and User name exists
                if ((int)ValidateApprove(oDsInput) == (int)CEnumerator.ReturnCode.GS_NOK) { return RetVal; }

                // Overriding the Timesheet Approval Hierarchy
                // Validating the Security for the Overriding
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("OVERRIDE_APPROVAL_HEIRARCHY"))
                {
                    // The column check lets callers omit OVERRIDE_APPROVAL_HEIRARCHY; when it is
                    // absent iOverride stays 0 and the normal hierarchy applies.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["OVERRIDE_APPROVAL_HEIRARCHY"].ToString(), out iOverride);
                }
                if (iOverride == 1)
                {
                    CSecurity oSecurity = new CSecurity(ref moBaton);
                    // The override is honoured only when the login holds the
                    // AuthorizeOverrideHeirarchy right on Timesheet objects; bOverrideAllowed then
                    // skips the order approval-level check entirely.
                    if (oSecurity.CheckSecurity(CEnumerator.Objects.Timesheet, (int)CEnumerator.Objects.Timesheet, CEnumerator.TimeSheet.Security.AuthorizeOverrideHeirarchy, moBaton.msLoginName, false) == CEnumerator.SecurityAccess.Allow)
                    {
                        bOverrideAllowed = true;
                    }
                    else
                    {
                        // On a denied override the approval is not aborted: the last entry in
                        // moBaton.Messages is dropped and processing continues along the normal
                        // hierarchy with bOverrideAllowed false.
                        moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);//Removing message
                    }
                }
                //------------------------------------------
                
                // checking approver level for submitted Timesheet
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString(), out iTL_ID);
                // TL_ID that fails to parse becomes 0; the lookup below then finds no row and the
                // method stops with COMMON message 26 before any write.
                SQLParameters = new List<string>();
                oDsEmployee = new DataSet();
                SQLParameters.Add(iTL_ID.ToString());
                // Statement 1 is narrowed to LOGIN_NAME, STATUS, ORDER_ID and TL_DATE; only
                // ORDER_ID is used from the result.
                sCondition = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, 1, SQLParameters),
                                                           "LOGIN_NAME,STATUS,ORDER_ID,TL_DATE");
                oDsEmployee = oDbManager.GetData(sCondition, false);

                if (oDsEmployee == null || oDsEmployee.Tables.Count < 1 || oDsEmployee.Tables[0].Rows.Count < 1)
                {
                    //Add Message
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26, null, 1),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.CustomMessageWithoutNotification, null, CEnumerator.ReturnCode.GS_NOK);
                    //--------------
                    return RetVal;
                }

                // A null or non-numeric ORDER_ID parses to 0, which skips the approval-level check
                // and leads straight to Approved.
                int.TryParse(oDsEmployee.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrder);
                // Approved is the default outcome; only the branches below can lower it to
                // PendingSupervisorApproval.
                iStatus = (int)CEnumerator.TimeSheet.Status.Approved;
                // Example: ORDER_ID 0, or an allowed override, goes straight to Approved; ORDER_ID
                // 42 with no override reads the approval level for order 42.
                if (iOrder > 0 && !bOverrideAllowed)
                {
                    oDsOrderSetting = new DataSet();
                    CSQLManager.MakeParm(ref oDsOrderSetting, "ORDER_ID", CEnumerator.DBManager.DataTypes.NUMBER, iOrder.ToString());
                    // TIMESHEET_APPROVAL_LEVEL is read from ORDER_SETTINGS for this ORDER_ID; the
                    // values 0 and 1 keep Approved, while any other level, such as 2, leads to the
                    // extra checks.
                    oDbManager.GetFieldValue("ORDER_SETTINGS", "TIMESHEET_APPROVAL_LEVEL", ref iApprovalLevel, oDsOrderSetting);
                    if (iApprovalLevel != 0 && iApprovalLevel != 1)
                    {
                        SQLParameters = new List<string>();
                        SQLParameters.Add(iTL_ID.ToString());
                        sCondition = CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, 134, SQLParameters);
                        oDsSupervisors = new DataSet();
                        // Whether statement 134 for this TL_ID returns rows selects the follow-up
                        // query: statement 133 when it does, statement 135 when it does not; both
                        // take the TL_ID and the current login.
                        oDsSupervisors = oDbManager.GetData(sCondition, false);
                        if (oDsSupervisors != null && oDsSupervisors.Tables.Count > 0 && oDsSupervisors.Tables[0].Rows.Count > 0)
                        {
                            SQLParameters = new List<string>();
                            SQLParameters.Add(iTL_ID.ToString());
                            SQLParameters.Add(moBaton.msLoginName);
                            sCondition = CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, 133, SQLParameters);
                            oDsApproves = new DataSet();
                            oDsApproves = oDbManager.GetData(sCondition, false);
                            // Only a result with a table and zero rows lowers the status; a null
                            // result or one without tables leaves it Approved. Example: level 2,
                            // statement 134 has rows, statement 133 returns an empty table for
                            // this login, so the status becomes PendingSupervisorApproval.
                            if (oDsApproves != null && oDsApproves.Tables.Count > 0 && oDsApproves.Tables[0].Rows.Count == 0)
                            {
                                iStatus = (int)CEnumerator.TimeSheet.Status.PendingSupervisorApproval;
                            }
                        }
                        else
                        {
                            SQLParameters = new List<string>();
                            SQLParameters.Add(iTL_ID.ToString());
                            SQLParameters.Add(moBaton.msLoginName);
                            sCondition = CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, 135, SQLParameters);
                            oDsApproves = new DataSet();
                            oDsApproves = oDbManager.GetData(sCondition, false);
                            // Same rule as the other branch, applied to the result of statement
                            // 135.
                            if (oDsApproves != null && oDsApproves.Tables.Count > 0 && oDsApproves.Tables[0].Rows.Count == 0)
                            {
                                iStatus = (int)CEnumerator.TimeSheet.Status.PendingSupervisorApproval;
                            }
                        }
                    }
                }
                //--------------------------------------------
                // Approving the timesheet
                SQLParameters = new List<string>();
                // oDsTemp collects column/value pairs through MakeParm, which GetSetStatement then
                // turns into the SET text for statement 1002.
                oDsTemp = new DataSet();
                // Full approval stamps remarks, approver and approval time and clears both
                // rejection fields, so a previously rejected timesheet no longer carries
                // REJECTED_BY or REJECTED_ON.
                if (iStatus == (int)CEnumerator.TimeSheet.Status.Approved)
                {
                    CSQLManager.MakeParm(ref oDsTemp, "APPROVER_REMARKS", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString());
                    CSQLManager.MakeParm(ref oDsTemp, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.TimeSheet.Status.Approved).ToString());
                    CSQLManager.MakeParm(ref oDsTemp, "APPROVED_BY", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName.ToString());
                    CSQLManager.MakeParm(ref oDsTemp, "APPROVED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Second, true));
                    CSQLManager.MakeParm(ref oDsTemp, "REJECTED_BY", CEnumerator.DBManager.DataTypes.VARCHAR, null);
                    CSQLManager.MakeParm(ref oDsTemp, "REJECTED_ON", CEnumerator.DBManager.DataTypes.DATETIME, null);
                }
                else if (iStatus == (int)CEnumerator.TimeSheet.Status.PendingSupervisorApproval)
                {
                    // The pending path changes STATUS alone, leaving remarks and approver fields
                    // as they were; the caller's REMARKS go only into the log below.
                    CSQLManager.MakeParm(ref oDsTemp, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.TimeSheet.Status.PendingSupervisorApproval).ToString());
                }
                // sAudDesc temporarily carries the SET text here; it is reassigned to the audit
                // description further down.
                sAudDesc = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsTemp);
                SQLParameters.Add(sAudDesc);
                SQLParameters.Add(iTL_ID.ToString());
                sCondition = CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, 1002, SQLParameters);
                //-------------------------
                if (sCondition.Length > 0)
                {
                    SQLParameters = new List<string>();
                    oDsApproveOld = new DataSet();
                    
                    SQLParameters.Add(iTL_ID.ToString());
                    // STATUS is captured before the update so ManageLog can compare the old value
                    // with the new one read after the update.
                    oDsApproveOld = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, 1, SQLParameters), "STATUS"), false);

                    //Start Txn
                    Ret_Tran = oDbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                    // A failed Begin returns GS_NOK at once; Ret_Tran is not GS_OK, so the finally
                    // block neither commits nor rolls back.
                    if (Ret_Tran == CEnumerator.ReturnCode.GS_NOK) { return CEnumerator.ReturnCode.GS_NOK; }
                    //--------------
                    if (oDbManager.ExecuteSQL(sCondition) != CEnumerator.ReturnCode.GS_OK)
                    {
                        //Add Message
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26, null, 1),
                                "", -1, -1, "", 1, null, CEnumerator.MessageType.CustomMessageWithoutNotification, null, CEnumerator.ReturnCode.GS_NOK);
                        //-----------------
                        return RetVal;
                    }

                    // Moving the work  break down structure element in the updated status
                    if (iStatus == (int)CEnumerator.TimeSheet.Status.Approved)
                    {
                        SQLParameters = new List<string>();
                        oDsHeader = new DataSet();
                        SQLParameters.Add(iTL_ID.ToString());
                        // STATUS is read again after the update, inside the open transaction,
                        // giving ManageLog the new value to set against oDsApproveOld.
                        oDsHeader = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, 1, SQLParameters),"STATUS"), false);

                        SQLParameters = new List<string>();
                        oDsTemp = new DataSet();

                        SQLParameters.Add(iTL_ID.ToString());
                        // Statement 46 for this TL_ID supplies TASK_ID and DURATION; only the
                        // first returned row is used.
                        oDsTemp = oDbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, 46, SQLParameters), false);

                        if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                        {
                            oDsTask = new DataSet();
                            // The task input schema for UpdateDetails is extended with
                            // SKIP_EDIT_SECURITY, set to 1 on the row below; both tables' rows are
                            // linked through PROCESS_ID 1.
                            Task.GetInputSchemaManageTask(CEnumerator.Task.Operations.UpdateDetails, ref oDsTask);
                            oDsTask.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));

                            // A TASK_ID that fails to parse leaves 0, so no rows are added and
                            // ManageTask is not called; a DURATION that fails to parse leaves 0,
                            // which would be written as the actual duration.
                            int.TryParse(oDsTemp.Tables[0].Rows[0]["TASK_ID"].ToString(), out iTaskID);
                            decimal.TryParse(oDsTemp.Tables[0].Rows[0]["DURATION"].ToString(), out dDuration);

                            if (iTaskID > 0)
                            {
                                // Example: TASK_ID 57 and DURATION 7.5 give an INPUT_MAIN row (1,
                                // 57, SKIP_EDIT_SECURITY 1) and an INPUT_TASK_DETAILS row (1,
                                // ACTUAL_DURATION 7.5).
                                oDrTemp = oDsTask.Tables["INPUT_MAIN"].NewRow();
                                oDrTemp["PROCESS_ID"] = 1;
                                oDrTemp["TASK_ID"] = iTaskID;
                                oDrTemp["SKIP_EDIT_SECURITY"] = 1;
                                oDsTask.Tables["INPUT_MAIN"].Rows.Add(oDrTemp);

                                oDrTemp = oDsTask.Tables["INPUT_TASK_DETAILS"].NewRow();
                                oDrTemp["PROCESS_ID"] = 1;
                                oDrTemp["ACTUAL_DURATION"] = dDuration;
                                oDsTask.Tables["INPUT_TASK_DETAILS"].Rows.Add(oDrTemp);
                            }

                            if (oDsTask != null && oDsTask.Tables.Count > 0 && oDsTask.Tables["INPUT_MAIN"].Rows.Count > 0)
                            {
                                // A task update failure queues WORK_BREAKDOWN_STRUCTURE message
                                // 319 and returns GS_BREAK; because that is not GS_OK, the finally
                                // block rolls back the timesheet update too.
                                RetVal = Task.ManageTask(ref oDsTask, CEnumerator.Task.Operations.UpdateDetails);
                                if (RetVal != CEnumerator.ReturnCode.GS_OK)
                                {
                                    //Add Message
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, 319, null, 1),
                                            "", -1, -1, "", 1, null, CEnumerator.MessageType.CustomMessageWithoutNotification, null, CEnumerator.ReturnCode.GS_NOK);
                                    //--------------
                                    RetVal = CEnumerator.ReturnCode.GS_BREAK;
                                    return RetVal;
                                }

                            }
                        }
                    }

                    //-----------------------------------

                    if (iStatus == (int)CEnumerator.TimeSheet.Status.Approved)
                    {
                        // ManageLog receives the new and old STATUS snapshots, and the text logged
                        // is whatever moBaton.AuditChange holds afterwards, joined with single
                        // spaces. A LogOperation failure returns GS_NOK, which causes a rollback.
                        ManageLog(oDsHeader, oDsApproveOld);
                        AuditDescription = moBaton.AuditChange;
                        sAudDesc = string.Join(" ", AuditDescription);
                        if (LogOperation(CEnumerator.TimeSheet.Status.Approved, iTL_ID, sAudDesc) != CEnumerator.ReturnCode.GS_OK) { RetVal = CEnumerator.ReturnCode.GS_NOK; return RetVal; }
                    }
                    else if(iStatus == (int)CEnumerator.TimeSheet.Status.PendingSupervisorApproval)
                    {
                        // The pending path logs the caller's REMARKS instead of an audit diff. On
                        // failure RetVal is still GS_NOK here, since it is only set by the task
                        // update on the approved path, so the update is rolled back.
                        if (LogOperation(CEnumerator.TimeSheet.Status.PendingSupervisorApproval, iTL_ID, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString()) != CEnumerator.ReturnCode.GS_OK) { return RetVal; }
                    }
                }

                RetVal = CEnumerator.ReturnCode.GS_OK;
            }
            catch (Exception Ex)
            {
                // The exception text is passed as the argument of TIMESHEET message 1, and the
                // exception is not rethrown; the caller learns of the failure only through the
                // return code and the queued message.
                AuditDescription = new List<string>();
                AuditDescription.Add(Ex.Message);
                //Add Message
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, 1, AuditDescription, 1),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.CustomMessageWithoutNotification, null, CEnumerator.ReturnCode.GS_NOK);
                //--------------
            }
            finally
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEnd);

                // Commit or rollback is chosen in finally so that early returns inside try also
                // pass through here. The reset to GS_NOK on a failed commit reaches the caller
                // because the success path returns after this block, not from inside try.
                if (RetVal == CEnumerator.ReturnCode.GS_OK)
                {
                    if (Ret_Tran == CEnumerator.ReturnCode.GS_OK)
                    {
                        Ret_Tran = default(CEnumerator.ReturnCode);
                        if (oDbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.GS_OK)
                        {
                            oTools.TransactionErrorLogger("Method Name : Approve TimeSheet" + "\t" + " Transaction Commit Failed");
                            RetVal = CEnumerator.ReturnCode.GS_NOK;
                        }
                    }
                }
                else
                {
                    // Rollback runs for every non-OK result once a transaction was begun,
                    // including GS_BREAK from the task update; a rollback failure is written
                    // through TransactionErrorLogger.
                    if (Ret_Tran == CEnumerator.ReturnCode.GS_OK)
                    {
                        Ret_Tran = default(CEnumerator.ReturnCode);
                        if (oDbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.GS_OK)
                        {
                            oTools.TransactionErrorLogger("Method Name : Approve TimeSheet" + "\t" + " Transaction Rollback Failed");
                            RetVal = CEnumerator.ReturnCode.GS_NOK;
                        }
                    }
                }
                //------------

                Diag = null;
                oDbManager = null;

                SQLParameters = null;
                Parameter = null;

                oDsTemp = null;
                oTools = null;
                oDsTask = null;

                oDsApproveOld = null;
                oDsHeader = null;
                oDrTemp = null;
                oDsSupervisors = null;
                Task = null;
            }
            return RetVal;
        }
        /// <summary>
        /// A function which Rejects the given Timesheet
        /// </summary>
        /// <param name="oDsInput">A DataSet having data to reject the given Timesheet</param>
        /// <returns>CEnumerator.ReturnCode</returns>
        /// <remarks></remarks>
        public CEnumerator.ReturnCode Reject(DataSet oDsInput)
        {
            // Mirrors Approve's structure, but Reject has no approval-level branching, and its
            // notification mail is built inside the same open transaction.
            CDiagnostics Diag = default(CDiagnostics);
            Diag = new CDiagnostics(ref moBaton);

            CDBManager oDbManager = new CDBManager(ref moBaton);
            CTools oTools = null;
            CMail oCMail = null;
            CEnumerator.ReturnCode RetVal = CEnumerator.ReturnCode.GS_NOK;

            DataSet oDsTemp = default(DataSet);
            DataSet oDsMail = default(DataSet);
            DataSet oDsOldDetails = null;

            System.String sSQL = string.Empty;
            System.String sCondition = string.Empty;
            System.String sAudDesc = string.Empty;
            System.String ModuleName = string.Empty;

            List<string> SQLParameters = null;
            List<string> AuditDescription = null;
            List<string> Parameter = null;
            int iTlID = -1;
            CWorkBreakdownStructure objTask = new CWorkBreakdownStructure(ref moBaton);
            CEnumerator.ReturnCode Ret_Tran = default(CEnumerator.ReturnCode);
            int iSubmissionMode = 0;
            MailList oMailMaster = null;
            MailRequest oMailRequest = null;
            // Used as the PROCESS_ID of the single MailList entry placed in the mail request.
            int mailEventId = 1;
            try
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionBegin);

                oTools = new CTools(ref moBaton);
                CUtility oUtility = new CUtility(ref moBaton);

                if (oDsInput == null || oDsInput.Tables.Count < 1)
                {
                    //Add Message
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, 2, null, 1),
                            "", -1, -1, "", 1, null, CEnumerator.MessageType.CustomMessageWithoutNotification, null, CEnumerator.ReturnCode.GS_NOK);
                    //--------------
                    return RetVal;
                }

                //Check if both Timesheet ID and User name exists
                if ((int)ValidateReject(oDsInput) == (int)CEnumerator.ReturnCode.GS_NOK) { return RetVal; }

                // TL_ID that fails to parse becomes 0, and the update below then targets TL_ID 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString(), out iTlID);
                SQLParameters = new List<string>();
                oDsTemp = new DataSet();
                //Update the Timesheet
                CSQLManager.MakeParm(ref oDsTemp, "APPROVER_REMARKS", CEnumerator.DBManager.DataTypes.VARCHAR, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString()); ;
                CSQLManager.MakeParm(ref oDsTemp, "STATUS", CEnumerator.DBManager.DataTypes.NUMBER, ((int)CEnumerator.TimeSheet.Status.Rejected).ToString());
                CSQLManager.MakeParm(ref oDsTemp, "REJECTED_BY", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName.ToString());
                CSQLManager.MakeParm(ref oDsTemp, "REJECTED_ON", CEnumerator.DBManager.DataTypes.DATETIME, oTools.GetDate(CEnumerator.TimeAccuracy.Second, false));
                oDbManager.GetFieldValue("CONFIG_TIMESHEET", "SUBMISSION_MODE", ref iSubmissionMode, null);
                sAudDesc = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsTemp);
                SQLParameters.Add(sAudDesc);
                SQLParameters.Add(iTlID.ToString());
                // Statement 1002 is the same update used by Approve, fed with the rejection SET
                // text and this TL_ID.
                sCondition = CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, 1002, SQLParameters);
                //-------------------------
                if (sCondition.Length > 0)
                {
                    //Start Txn
                    Ret_Tran = oDbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin);
                    // Same transaction handling as Approve: a failed Begin returns without
                    // rollback, and a failed update returns GS_NOK and is rolled back in finally.
                    if (Ret_Tran == CEnumerator.ReturnCode.GS_NOK) { return CEnumerator.ReturnCode.GS_NOK; }
                    //--------------
                    if (oDbManager.ExecuteSQL(sCondition) != CEnumerator.ReturnCode.GS_OK)
                    {
                        //Add Message
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, 26, null, 1),
                                "", -1, -1, "", 1, null, CEnumerator.MessageType.CustomMessageWithoutNotification, null, CEnumerator.ReturnCode.GS_NOK);
                        //-----------------
                        return RetVal;
                    }

                    // The caller's REMARKS are logged against the Rejected status; a logging
                    // failure returns GS_NOK and rolls back the update.
                    if (LogOperation(CEnumerator.TimeSheet.Status.Rejected, iTlID, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString()) != CEnumerator.ReturnCode.GS_OK) { return RetVal; }

                }

                //----------

                oCMail = new CMail(ref moBaton);
                

                oDsMail = new DataSet();

                SQLParameters = new List<string>();
                SQLParameters = new List<string>();
                Parameter = new List<string>();

                SQLParameters.Add(iTlID.ToString());
               

                // Statement 31 for this TL_ID supplies the rows whose USER_ID values become mail
                // recipients; the list-taking GetData overload is used here.
                Parameter.Add(CSQLManager.GetSQL(CEnumerator.Modules.TIMESHEET, 31, SQLParameters));

                oDsOldDetails = new DataSet();
                oDsOldDetails = oDbManager.GetData(Parameter, false);
                //Populate the Valid Mail Internal User Dataset using Supervisor Details
                oMailRequest = new MailRequest();
                oMailRequest.mailList = new List<MailList>();
                Dictionary<string, List<string>> Params = new Dictionary<string, List<string>>();
                oMailMaster = new MailList();
                oMailMaster.PROCESS_ID = mailEventId;
                // The header ties the mail to this timesheet by OBJECT_ID and marks it as a
                // TIMESHEET, MISCELLANEOUS, Normal, REQUEST mail; ADDITIONAL_INFORMATION is an
                // empty dictionary.
                oMailMaster.mailHeader = new MailHeader()
                {
                    OBJECT_ID = new List<int>() { iTlID },
                    OPERATION_ID = (int)CEnumerator.Mail.OperationKeys.TIMESHEET,
                    SUB_OPERATION_ID = (int)CEnumerator.Mail.SubOperationKeys.MISCELLANEOUS,
                    EXT_MAIL_TYPE = (int)CEnumerator.Mail.ExtendedMailType.Normal,
                    CONTENT_TYPE = (int)CEnumerator.Mail.ContentType.REQUEST,
                    ADDITIONAL_INFORMATION = Params
                };
                oMailMaster.mailInternalUsers = new List<MailInternalUser>();
               
                //Add the supervisor in the list
                for (int iCount = 0; iCount < oDsOldDetails.Tables[0].Rows.Count; iCount++)
                {
                    if (oDsOldDetails.Tables[0].Rows[iCount]["USER_ID"] != DBNull.Value
                        && oDsOldDetails.Tables[0].Rows[iCount]["USER_ID"].ToString().Length > 0)
                    {
                        oMailMaster.mailInternalUsers.Add(new MailInternalUser()
                        {
                            USER_ID = Convert.ToInt32(oDsOldDetails.Tables[0].Rows[iCount]["USER_ID"]),
                            MAIL_MODE = (int)CEnumerator.Mail.MailMode.General
                        });
                    }
                }
                // The request carries exactly one MailList entry, even when no recipients were
                // found.
                oMailRequest.mailList.Add(oMailMaster);
                

                oDsMail = new DataSet();
                // The mail is queued only when FrameMailStructure returns GS_OK and yields at
                // least one row. If framing or queuing fails, the rejection is still committed and
                // GS_OK returned.
                if (oCMail.FrameMailStructure(oMailRequest, ref oDsMail) == CEnumerator.ReturnCode.GS_OK &&
                    oDsMail != null && oDsMail.Tables.Count > 0 && oDsMail.Tables[0].Rows.Count > 0)
                {
                    // Any result other than GS_NOK counts as success here.
                    if (oCMail.MailOperations(CEnumerator.Mail.Operations.ManageMailDetails, ref oDsMail, true) != CEnumerator.ReturnCode.GS_NOK)
                    {
                        // The queued mail's MAIL_ID is copied from the first INPUT_MAIN row of
                        // oDsMail into the caller's own input row 0, adding the column when
                        // absent, so the caller can read it after the call.
                        if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID"))
                        {
                            oDsInput.Tables["INPUT_MAIN"].Columns.Add("MAIL_ID");
                            if (oDsMail.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID"))
                            {
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"] = oDsMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                            }
                        }
                        else
                        {
                            if (oDsMail.Tables["INPUT_MAIN"].Columns.Contains("MAIL_ID"))
                            {
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"] = oDsMail.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"].ToString();
                            }
                        }
                        // AcceptChanges marks the caller's INPUT_MAIN rows as unchanged after the
                        // MAIL_ID write.
                        oDsInput.Tables["INPUT_MAIN"].AcceptChanges();
                    }
                }

                // GS_OK is reached after the mail step, whether or not a mail was queued.
                RetVal = CEnumerator.ReturnCode.GS_OK;
            }
            catch (Exception Ex)
            {
                AuditDescription = new List<string>();
                AuditDescription.Add(Ex.Message);
                //Add Message
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, 1, AuditDescription, 1),
                        "", -1, -1, "", 1, null, CEnumerator.MessageType.CustomMessageWithoutNotification, null, CEnumerator.ReturnCode.GS_NOK);
                //--------------
            }
            finally
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEnd);

                // Same commit-or-rollback rule as Approve; a commit failure becomes GS_NOK and
                // reaches the caller, because this path returns after the finally block.
                if (RetVal == CEnumerator.ReturnCode.GS_OK)
                {
                    if (Ret_Tran == CEnumerator.ReturnCode.GS_OK)
                    {
                        Ret_Tran = default(CEnumerator.ReturnCode);
                        if (oDbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.GS_OK)
                        {
                            oTools.TransactionErrorLogger("Method Name : Reject TimeSheet" + "\t" + " Transaction Commit Failed");
                            RetVal = CEnumerator.ReturnCode.GS_NOK;
                        }
                    }
                }
                else
                {
                    if (Ret_Tran == CEnumerator.ReturnCode.GS_OK)
                    {
                        Ret_Tran = default(CEnumerator.ReturnCode);
                        if (oDbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.GS_OK)
                        {
                            oTools.TransactionErrorLogger("Method Name : Reject TimeSheet" + "\t" + " Transaction Rollback Failed");
                            RetVal = CEnumerator.ReturnCode.GS_NOK;
                        }
                    }
                }
                //------------

                Diag = null;
                oDbManager = null;

                SQLParameters = null;
                AuditDescription = null;
                Parameter = null;

                oTools = null;
                oDsTemp = null;
                oCMail = null;
                oDsMail = null;
                oDsOldDetails = null;
            }
            return RetVal;
        }

        /// <summary>
        /// Builds the smallest of the three input schemas, holding only the PROCESS_ID key and the
        /// TL_ID of the timesheet.
        /// </summary>
        public DataSet GetSchemaDeleteTimeSheet()
        {
            CDiagnostics Diag = default(CDiagnostics);
            Diag = new CDiagnostics(ref moBaton);
            DataSet oDsInput = new DataSet();

            DataTable oDtInputMain = null;

            try
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionBegin);

                CTools oTools = new CTools(ref moBaton);

                oDtInputMain = new DataTable();
                oDtInputMain.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref oDtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.NUMBER, true, true);
                oTools.AddInputDataColumn(ref oDtInputMain, "TL_ID", CEnumerator.DBManager.DataTypes.NUMBER, false, false);

                oDsInput.Tables.Add(oDtInputMain);
                // As in the other schemas, PROCESS_ID is the primary key, so rows in INPUT_MAIN
                // need distinct PROCESS_ID values.
                oDsInput.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInput.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                Diag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FunctionEnd);

                Diag = null;

                oDtInputMain = null;

            }

            return oDsInput;
        }
    }
}
