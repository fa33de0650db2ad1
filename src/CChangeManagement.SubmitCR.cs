/*
 * Submits a change request: inside one database transaction it marks the request as submitted and
 * starts a workflow run for it with the given resources; when a starting stage is given, it also
 * runs that stage at once. Data flows from the SubmitCR contract into a SQL SET statement, then
 * into a workflow input DataSet, and the values the workflow writes back feed the stage run and
 * the mail list. The finally block commits the transaction only when every step reached the end,
 * and rolls it back otherwise. Mail is prepared as a deferred action on a copied baton and is
 * started on a background task only after a successful commit. A workflow warning turns a
 * successful result into a warning.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_DataContract;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_Radar;

namespace PelvaNix
{
    public partial class CChangeManagement
    {
        public CEnumerator.ReturnCode SubmitCR(Wrench_DataContract.ChangeManagement.SubmitCR oSubmitCR)
        {
            // Starts as an error so that any early return or exception leaves it failed, which
            // makes the finally block roll back.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.ErrorInExecution;
            // Tracks whether a transaction is open: only a successful Start leaves this at
            // ExecutedSuccessfullyWithResult, and only then does the finally block commit or roll
            // back. It is reset before that call so the work is not repeated.
            CEnumerator.ReturnCode eDBReturnCode = CEnumerator.ReturnCode.DefaultErrorCode;
            CEnumerator.ReturnCode eWFReturnCode = CEnumerator.ReturnCode.ErrorInExecution;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CWorkflow oCWorkflow = null;
            CDBManager oDbMgr = null;
            List<string> loDetails = null;

            List<string> loSQL = null;
            DataSet oDsDBP = null;
            DataSet oDsWFInp = null;
            DataRow oWFInputRow;
            DataRow[] loSelectedResources;

            DataSet oDS = null;
            DataSet oParamSet = null;
            int RUN_ID = -1;
            int ROUTING_ID = -1;
            int ROUTING_SUB_ID = -1;
            string sLogin = string.Empty;
            string sSQL = string.Empty;
            // Set when the assign step returns a warning or the starting-stage run does not
            // succeed; it turns a committed success into WarningInExecution at the end.
            bool isEMail_Failed_WF = false;
            CUtility oUtiltiy = new CUtility(ref moBaton);
            CTools oTools = null;
            CMail oCMail = new CMail(ref moBaton);
            int nProcessId = -1;
            DataSet oDsMailSchema = new DataSet();
            DataRow dr;
            // Holds the mail send until after the finally block, so no mail goes out for a
            // submission that was rolled back.
            Action oPendingMail = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.NewBegining);
                oDbMgr = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                // No transaction is open yet, so this return and the validation failure below need
                // no rollback.
                if (oSubmitCR == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGEMGMT, 2), type: CEnumerator.MessageType.Error);
                    return eReturnCode;
                }

                // Only ErrorInExecution from validation stops the submission; any other code lets
                // it continue.
                if (ValidateSubmitCR(oSubmitCR) == CEnumerator.ReturnCode.ErrorInExecution)
                {
                    return eReturnCode;
                }


                loSQL = new List<string>();

                oDsDBP = new DataSet();

                // Sets STATUS to 1, SUBMITTED_ON to the current time truncated to the minute, and
                // SUBMITTED_BY to the calling user; GetSetStatement renders these parameters as a
                // SET clause for the client's time zone.
                CSQLManager.MakeParm(ref oDsDBP, "STATUS", CEnumerator.DBManager.DataTypes.INT, 1.ToString());
                CSQLManager.MakeParm(ref oDsDBP, "SUBMITTED_ON", CEnumerator.DBManager.DataTypes.DATE, oTools.GetDate(CEnumerator.TimeAccuracy.TOMINUTE));
                CSQLManager.MakeParm(ref oDsDBP, "SUBMITTED_BY", CEnumerator.DBManager.DataTypes.INT, moBaton.iUserId.ToString());
                sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsDBP);

                // The SET clause and the CR_ID are filled, in that order, into template 1011 of
                // the change-management SQL bank.
                loDetails = new List<string>();
                loDetails.Add(sSQL);
                loDetails.Add(oSubmitCR.CR_ID.ToString());

                loSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CHANGEMGMT, 1011, loDetails));

                // The transaction opens only after the SQL is built; if Start fails the method
                // returns at once, and the finally block sees no open transaction.
                eDBReturnCode = oDbMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);

                if (eDBReturnCode == CEnumerator.ReturnCode.ErrorInExecution)
                {
                    return CEnumerator.ReturnCode.ErrorInExecution;
                }

                if (loSQL.Count > 0)
                {
                    // Any result other than ExecutedSuccessfullyWithResult aborts, and the finally
                    // block then rolls back the status update.
                    if (oDbMgr.ExecuteSQL(loSQL) != CEnumerator.ReturnCode.ExecutedSuccessfullyWithResult)
                    {
                        return eReturnCode;
                    }
                }

                oCWorkflow = new CWorkflow(ref moBaton);

                oDsWFInp = new DataSet();



                // The RUN_ASSIGN schema supplies the INPUT_MAIN and INPUT_RESOURCES tables filled
                // below.
                if (oCWorkflow.GetInputSchema(CEnumerator.Workflow.Operations.RUN_ASSIGN, ref oDsWFInp) != CEnumerator.ReturnCode.ExecutedSuccessfullyWithResult)
                {
                    return eReturnCode;
                }

                // One INPUT_MAIN row describes the run; OBJECT_TYPE is fixed at 3 and the routing
                // comment is fixed text, while the workflow id, next-stage task, CC user, approval
                // and mail flag come from submitWFDetails.
                oWFInputRow = oDsWFInp.Tables["INPUT_MAIN"].NewRow();
                oWFInputRow["PROCESS_ID"] = oSubmitCR.PROCESS_ID;
                oWFInputRow["OBJECT_ID"] = oSubmitCR.CR_ID;
                oWFInputRow["WF_ID"] = oSubmitCR.submitWFDetails.WF_ID;
                oWFInputRow["OBJECT_TYPE"] = 3;
                oWFInputRow["ROUTING_COMMENTS"] = "Workflow started.";
                oWFInputRow["TASK_FOR_NEXT_STAGE"] = oSubmitCR.submitWFDetails.TASK_FOR_NEXT_STAGE;
                oWFInputRow["TASK_FOR_NEXT_STAGE_CC_USER"] = oSubmitCR.submitWFDetails.TASK_FOR_NEXT_STAGE_CC_USER;
                oWFInputRow["APPROVAL_OF_STAGE"] = oSubmitCR.submitWFDetails.APPROVAL_OF_STAGE;
                oWFInputRow["MAIL_REQUIRED"] = oSubmitCR.submitWFDetails.MAIL_REQUIRED;
                oDsWFInp.Tables["INPUT_MAIN"].Rows.Add(oWFInputRow);
                oDsWFInp.AcceptChanges();




                oDS = new DataSet();

                // Each resource's USER_ID is turned into a LOGIN_NAME through USER_MSTR. A single
                // unknown user aborts and rolls back the whole submission. An empty resource list
                // adds no rows, but the workflow is still called.
                for (int i = 0; i < oSubmitCR.submitWFResources.Count; i++)
                {
                    oDS = new DataSet();

                    CSQLManager.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.INT, oSubmitCR.submitWFResources[i].USER_ID.ToString());
                    if (oDbMgr.GetFieldValue("USER_MSTR", "LOGIN_NAME", ref sLogin, oDS) != CEnumerator.ReturnCode.ExecutedSuccessfullyWithResult)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.USER_MGMT, 237), type: CEnumerator.MessageType.Error);
                        return eReturnCode;
                    }

                    oWFInputRow = oDsWFInp.Tables["INPUT_RESOURCES"].NewRow();
                    oWFInputRow["PROCESS_ID"] = oSubmitCR.PROCESS_ID;
                    oWFInputRow["LOGIN_NAME"] = sLogin;
                    oWFInputRow["STAGE_ID"] = oSubmitCR.submitWFResources[i].STAGE_ID;
                    oWFInputRow["RESOURCE_TYPE"] = oSubmitCR.submitWFResources[i].RESOURCE_TYPE;
                    // The optional fields are copied only when set, so unset ones keep the
                    // column's default in the schema row.
                    if (oSubmitCR.submitWFResources[i].SEQUENCE != null)
                    {
                        oWFInputRow["SEQUENCE"] = oSubmitCR.submitWFResources[i].SEQUENCE;
                    }
                    if (oSubmitCR.submitWFResources[i].PLAN_DATE != null)
                    {
                        oWFInputRow["PLAN_DATE"] = oSubmitCR.submitWFResources[i].PLAN_DATE;
                    }
                    if (oSubmitCR.submitWFResources[i].LOCK_SEQUENCE != null)
                    {
                        oWFInputRow["LOCK_SEQUENCE"] = oSubmitCR.submitWFResources[i].LOCK_SEQUENCE;
                    }
                    if (oSubmitCR.submitWFResources[i].EXTERNAL_OPERATION_ID != null)
                    {
                        oWFInputRow["EXTERNAL_OPERATION_ID"] = oSubmitCR.submitWFResources[i].EXTERNAL_OPERATION_ID;
                    }
                    oDsWFInp.Tables["INPUT_RESOURCES"].Rows.Add(oWFInputRow);
                    oDsWFInp.AcceptChanges();
                }
                // The DataSet is passed by ref; the code below reads RUN_ID, ROUTING_ID and
                // MAIL_IDS back from its INPUT_MAIN row.
                eWFReturnCode = oCWorkflow.WFProcess(CEnumerator.Workflow.Operations.RUN_ASSIGN, ref oDsWFInp, true);

                // An error or the enum's zero value aborts and rolls back; a warning lets the
                // submission continue but marks the final result as a warning.
                if (eWFReturnCode == CEnumerator.ReturnCode.ErrorInExecution || eWFReturnCode == 0)
                {
                    return eReturnCode;
                }
                else if (eWFReturnCode == CEnumerator.ReturnCode.WarningInExecution)
                {
                    isEMail_Failed_WF = true;
                }
                // This mail branch runs only when no starting stage is given; with a starting
                // stage, the recipients come from the stage run below instead. At most one branch
                // can set oPendingMail.
                if (eWFReturnCode == CEnumerator.ReturnCode.ExecutedSuccessfullyWithResult)
                {
                    if (oSubmitCR.submitWFDetails.STARTING_STAGE_ID == null && oDsWFInp.Tables["INPUT_MAIN"].Columns.Contains("MAIL_IDS"))
                    {
                        string sMailIDs = oDsWFInp.Tables["INPUT_MAIN"].Rows[0]["MAIL_IDS"].ToString();

                        if (!string.IsNullOrEmpty(sMailIDs))
                        {
                            oCMail.GetInputSchema(CEnumerator.Mail.Operations.MainOperation, ref oDsMailSchema);

                            nProcessId = 1;
                            List<string> oList = new List<string>();
                            // The comma-separated ids become one mail row each, with empty entries
                            // dropped. For example, "12,,15" gives rows with PROCESS_ID 1 and 2,
                            // for ids 12 and 15.
                            oList = sMailIDs.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                            for (int i = 0; i < oList.Count; i++)
                            {
                                dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                dr["PROCESS_ID"] = nProcessId;
                                dr["MAIL_ID"] = oList[i];
                                dr["EXT_MAIL_TYPE"] = 1.ToString();
                                dr["SEND_RECEIVE"] = 0;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);
                                nProcessId++;
                            }
                            // The mail sender gets its own copy of the baton, so the background
                            // task does not share moBaton with this call.
                            CBaton oCopy = oUtiltiy.CopyBaton(moBaton);
                            CMail oMailThread = new CMail(ref oCopy);
                            // The lambda captures the filled mail DataSet; it is only stored here
                            // and started after the transaction commits.
                            oPendingMail = () =>
                            {
                                oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.MainOperation, ref oDsMailSchema, true, true);
                            };
                        }
                    }
                }
                // A starting stage means the run is advanced at once. If RUN_ID or ROUTING_ID
                // cannot be parsed, TryParse leaves the value at 0, not -1.
                if (oSubmitCR.submitWFDetails.STARTING_STAGE_ID != null)
                {
                    int.TryParse(oDsWFInp.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out RUN_ID);
                    int.TryParse(oDsWFInp.Tables["INPUT_MAIN"].Rows[0]["ROUTING_ID"].ToString(), out ROUTING_ID);


                    oDS = new DataSet();
                    CSQLManager.MakeParm(ref oDS, "RUN_ID", CEnumerator.DBManager.DataTypes.INT, RUN_ID.ToString());
                    CSQLManager.MakeParm(ref oDS, "ROUTING_ID", CEnumerator.DBManager.DataTypes.INT, ROUTING_ID.ToString());
                    CSQLManager.MakeParm(ref oDS, "SENT_TO", CEnumerator.DBManager.DataTypes.VARCHAR, moBaton.msLoginName);

                    // ROUTING_SUB_ID is looked up in the routing history by run, routing and the
                    // current user's login; if none is found, the submission is rolled back.
                    if (oDbMgr.GetFieldValue("WF_RUN_ROUTING_HISTORY", "ROUTING_SUB_ID", ref ROUTING_SUB_ID, oDS) != CEnumerator.ReturnCode.ExecutedSuccessfullyWithResult)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 66), type: CEnumerator.MessageType.Error);
                        return eReturnCode;
                    }

                    // The RUN input pairs one INPUT_MAIN row with one INPUT_STAGES row through
                    // PROCESS_ID 1; the return code of GetInputSchema is not checked.
                    oParamSet = new DataSet();
                    oCWorkflow.GetInputSchema(CEnumerator.Workflow.Operations.RUN, ref oParamSet);
                    oWFInputRow = oParamSet.Tables["INPUT_MAIN"].NewRow();
                    oWFInputRow["PROCESS_ID"] = 1;
                    oWFInputRow["RUN_ID"] = RUN_ID;
                    oWFInputRow["ROUTING_ID"] = ROUTING_ID;
                    oWFInputRow["ROUTING_SUB_ID"] = ROUTING_SUB_ID;
                    oParamSet.Tables["INPUT_MAIN"].Rows.Add(oWFInputRow);

                    oWFInputRow = oParamSet.Tables["INPUT_STAGES"].NewRow();
                    oWFInputRow["PROCESS_ID"] = 1;
                    oWFInputRow["STAGE_ID"] = oSubmitCR.submitWFDetails.STARTING_STAGE_ID.Value;
                    oWFInputRow["ROUTING_COMMENTS"] = "Submit";
                    oParamSet.Tables["INPUT_STAGES"].Rows.Add(oWFInputRow);
                    // The starting stage's resources are taken from the assign step's resource
                    // table. For example, STARTING_STAGE_ID 4 gives the filter "STAGE_ID = 4".
                    // ImportRow copies each matching row into the RUN input.
                    loSelectedResources = oDsWFInp.Tables["INPUT_RESOURCES"].Select("STAGE_ID = " + oSubmitCR.submitWFDetails.STARTING_STAGE_ID.ToString());

                    for (int i = 0; i < loSelectedResources.Count(); i++)
                    {
                        oParamSet.Tables["INPUT_RESOURCES"].ImportRow(loSelectedResources[i]);
                    }
                    eWFReturnCode = oCWorkflow.WFProcess(CEnumerator.Workflow.Operations.RUN, ref oParamSet, true);

                    // A failed stage run does not abort: the submission still commits, and the
                    // result becomes a warning.
                    if (eWFReturnCode != CEnumerator.ReturnCode.ExecutedSuccessfullyWithResult)
                    {
                        isEMail_Failed_WF = true;
                    }
                    // Mail is queued only when the stage run succeeded and returned a MAIL_IDS
                    // column with at least one id; rows are numbered from 1 as in the first
                    // branch.
                    if (eWFReturnCode == CEnumerator.ReturnCode.ExecutedSuccessfullyWithResult && oParamSet.Tables["INPUT_MAIN"].Columns.Contains("MAIL_IDS"))
                    {
                        string sMailIDs = oParamSet.Tables["INPUT_MAIN"].Rows[0]["MAIL_IDS"].ToString();

                        if (!string.IsNullOrEmpty(sMailIDs))
                        {
                            oCMail.GetInputSchema(CEnumerator.Mail.Operations.MainOperation, ref oDsMailSchema);

                            nProcessId = 1;
                            List<string> oList = new List<string>();
                            oList = sMailIDs.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                            for (int i = 0; i < oList.Count; i++)
                            {
                                dr = oDsMailSchema.Tables["INPUT_MAIN"].NewRow();
                                dr["PROCESS_ID"] = nProcessId;
                                dr["MAIL_ID"] = oList[i];
                                dr["EXT_MAIL_TYPE"] = 1.ToString();
                                dr["SEND_RECEIVE"] = 0;
                                oDsMailSchema.Tables["INPUT_MAIN"].Rows.Add(dr);
                                nProcessId++;
                            }
                            CBaton oCopy = oUtiltiy.CopyBaton(moBaton);
                            CMail oMailThread = new CMail(ref oCopy);
                            oPendingMail = () =>
                            {
                                oMailThread.MailOperationsBulk(CEnumerator.Mail.Operations.MainOperation, ref oDsMailSchema, true, true);
                            };
                        }
                    }
                }
                // Success is reached only here, so every earlier return or exception leads to a
                // rollback in the finally block.
                eReturnCode = CEnumerator.ReturnCode.ExecutedSuccessfullyWithResult;

            }
            catch (Exception ex)
            {
                // The exception text is placed into change-management message 1; eReturnCode stays
                // an error, so the finally block rolls back.
                loDetails = new List<string>();
                loDetails.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHANGEMGMT, 1, loDetails), type: CEnumerator.MessageType.Error);
            }
            finally
            {
                // Commits only when the method succeeded and a transaction is open; if the commit
                // fails, the failure is logged and the result becomes an error.
                if (eReturnCode == CEnumerator.ReturnCode.ExecutedSuccessfullyWithResult)
                {
                    if (eDBReturnCode == CEnumerator.ReturnCode.ExecutedSuccessfullyWithResult)
                    {
                        eDBReturnCode = CEnumerator.ReturnCode.DefaultErrorCode;
                        if (oDbMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.ExecutedSuccessfullyWithResult)
                        {
                            oTools.TransactionErrorLogger("Method Name : " + nameof(SubmitCR) + "\t" + " Transaction Commit Failed");
                            eReturnCode = CEnumerator.ReturnCode.ErrorInExecution;
                        }
                    }
                }
                else
                {
                    // Any failure path lands here, and an open transaction is rolled back; a
                    // failed rollback is logged.
                    eReturnCode = CEnumerator.ReturnCode.ErrorInExecution;
                    if (eDBReturnCode == CEnumerator.ReturnCode.ExecutedSuccessfullyWithResult)
                    {
                        eDBReturnCode = CEnumerator.ReturnCode.DefaultErrorCode;
                        if (oDbMgr.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.ExecutedSuccessfullyWithResult)
                        {
                            oTools.TransactionErrorLogger("Method Name : " + nameof(SubmitCR) + "\t" + " Transaction Rollback Failed");
                            eReturnCode = CEnumerator.ReturnCode.ErrorInExecution;
                        }
                    }
                }
                // Diagnostics end is recorded on every path, including early returns.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDbMgr = null;
                oCWorkflow = null;
                loSQL = null;
                oTools = null;
                oDsDBP = null;
                oDsWFInp = null;
                oWFInputRow = null;
                loDetails = null;
            }

            // The mail task is started only after the commit and is not awaited, so mail errors do
            // not reach this method's return code.
            if (eReturnCode == CEnumerator.ReturnCode.ExecutedSuccessfullyWithResult && oPendingMail != null)
            {
                Task.Factory.StartNew(oPendingMail);
            }
            // A warning from the workflow steps is reported only when the submission itself
            // committed.
            if (eReturnCode == CEnumerator.ReturnCode.ExecutedSuccessfullyWithResult && isEMail_Failed_WF == true)
            {
                eReturnCode = CEnumerator.ReturnCode.WarningInExecution;
            }
            return eReturnCode;
        }
    }
}
