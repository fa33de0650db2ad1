/*
 * Handles three workflow-run changes. It delegates routed items, flushes a run, and updates single
 * columns of routing and resource records. Delegation turns each input row into a stage-resource
 * change set and passes it to WFOperations in one call. Flushing saves the old routing details,
 * then runs a fixed batch of run-scoped SQL statements and starts checklist processing in the
 * background. Updating details builds one UPDATE statement per recognised column and runs them
 * together through CDBManager.ExecuteSQL. All three share moBaton for messages, bracket their work
 * with diagnosis Start/End calls, and turn any exception into a Failed message on the baton.
 */
#region USING DIRECTIVES

using System;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Schema;
using Microsoft.CSharp;
using Newtonsoft.Json;

using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_MessageBank;
using PelvaNix;
using Wrench_FileManager;
using Wrench_DataContract;

using Microsoft.Identity.Client;

#endregion

namespace PelvaNix
{
    public partial class CWorkflow
    {
        /// <summary>
        /// For each INPUT_MAIN row, looks up the routing's target stage, batch delegation id,
        /// SENT_TO login and route sub type. It adds one INPUT_MAIN row and several resource rows
        /// to a dataset shaped by GetSchemaModifyStageResources. The resource rows are the SENT_TO
        /// login marked Add, plus every caller INPUT_RESOURCES row with the same PROCESS_ID. The
        /// whole set is then sent to WFOperations as RUN_MODIFYSTAGERESOURCE.
        /// </summary>
        private CEnumerator.ReturnCode ProcessDelegation(DataSet oDsData)
        {
            // Only the result of WFOperations can change this, so any path that skips that call
            // reports Failed.
            CEnumerator.ReturnCode iDelegationStatus = CEnumerator.ReturnCode.Failed;

            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            List<string> result = null;
            CDBManager DBMgr = new CDBManager(ref moBaton);

            DataSet oDsInputMain = null;
            DataRow drNewRow = null;
            DataRow[] drResourceArray = null;
            int iSendToStage = -1;
            int iBatchDelegationID = -1;
            int iRouteSubType = -1;
            string sSentTo = string.Empty;
            List<Wrench_DataContract.ShortMessage.ShortMessage> oShMsgs = new List<Wrench_DataContract.ShortMessage.ShortMessage>();
            List<string> detailedMessage = null;

            DataSet oDs = null;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                DBMgr = new CDBManager(ref moBaton);

                // The check reads Tables[0], while the loop below reads the table named
                // INPUT_MAIN. The thrown exception is caught below and reported as a baton
                // message.
                if (oDsData == null || oDsData.Tables.Count <= 0 || oDsData.Tables[0].Rows.Count <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2, null, 1));
                }

                oDsInputMain = new DataSet();
                // Supplies the INPUT_MAIN and INPUT_RESOURCES tables that are filled below; the
                // DataSet created on the line before is replaced.
                oDsInputMain = GetSchemaModifyStageResources();

                // The column is added only when the schema lacks it, so the caller's
                // SKIP_REASSIGN_SECURITY value can be copied across further down.
                if (!oDsInputMain.Tables["INPUT_MAIN"].Columns.Contains("SKIP_REASSIGN_SECURITY"))
                    oDsInputMain.Tables["INPUT_MAIN"].Columns.Add("SKIP_REASSIGN_SECURITY", typeof(int));

                for (int i = 0; i < oDsData.Tables["INPUT_MAIN"].Rows.Count; i++)
                {
                    drNewRow = oDsInputMain.Tables["INPUT_MAIN"].NewRow();

                    //Fill Input Main Table
                    drNewRow["PROCESS_ID"] = oDsData.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"];
                    drNewRow["RUN_ID"] = oDsData.Tables["INPUT_MAIN"].Rows[i]["RUN_ID"];

                    //Get Send to Stage ID and Batch Delegation ID
                    result = new List<string>();
                    // Positional parameters for WORKFLOW SQL 5, in this order: RUN_ID, ROUTING_ID,
                    // ROUTING_SUB_ID.
                    result.Add(oDsData.Tables["INPUT_MAIN"].Rows[i]["RUN_ID"].ToString());
                    result.Add(oDsData.Tables["INPUT_MAIN"].Rows[i]["ROUTING_ID"].ToString());
                    result.Add(oDsData.Tables["INPUT_MAIN"].Rows[i]["ROUTING_SUB_ID"].ToString());
                    // Reset for every row so that, when the lookup returns nothing, values from
                    // the previous row are not reused: the stage and batch id become -1 and
                    // SENT_TO becomes empty.
                    iSendToStage = -1;
                    iBatchDelegationID = -1;
                    sSentTo = string.Empty;
                    iRouteSubType = -1;

                    oDs = new DataSet();
                    // FilterFields narrows the result to the four named columns, and only the
                    // first returned row is read.
                    oDs = DBMgr.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 5, result), "SENT_TO_STAGE_ID,BATCH_DELEGATION_ID,SENT_TO,ROUTE_SUB_TYPE"), false);
                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        // int.TryParse writes 0 when it fails, so a DBNull or non-numeric value
                        // turns the -1 defaults into 0 rather than leaving them.
                        int.TryParse(oDs.Tables[0].Rows[0]["SENT_TO_STAGE_ID"].ToString(), out iSendToStage);
                        int.TryParse(oDs.Tables[0].Rows[0]["BATCH_DELEGATION_ID"].ToString(), out iBatchDelegationID);
                        sSentTo = oDs.Tables[0].Rows[0]["SENT_TO"].ToString();
                        int.TryParse(oDs.Tables[0].Rows[0]["ROUTE_SUB_TYPE"].ToString(), out iRouteSubType);
                    }

                    drNewRow["STAGE_ID"] = iSendToStage;
                    // DBNull.ToString() is empty, so both a null and a blank comment fall back to
                    // the text "Delegation".
                    if (oDsData.Tables["INPUT_MAIN"].Rows[i]["ROUTING_COMMENTS"].ToString().Length > 0)
                        drNewRow["ROUTING_COMMENTS"] = oDsData.Tables["INPUT_MAIN"].Rows[i]["ROUTING_COMMENTS"];
                    else
                        drNewRow["ROUTING_COMMENTS"] = "Delegation";
                    drNewRow["REASSIGN_TYPE"] = oDsData.Tables["INPUT_MAIN"].Rows[i]["REASSIGN_TYPE"];
                    // Copied only when the caller's table has the column and a non-empty value;
                    // otherwise the new row keeps DBNull.
                    if (oDsData.Tables["INPUT_MAIN"].Columns.Contains("SKIP_REASSIGN_SECURITY") && oDsData.Tables["INPUT_MAIN"].Rows[i]["SKIP_REASSIGN_SECURITY"].ToString().Length > 0)
                        drNewRow["SKIP_REASSIGN_SECURITY"] = oDsData.Tables["INPUT_MAIN"].Rows[i]["SKIP_REASSIGN_SECURITY"];

                    oDsInputMain.Tables["INPUT_MAIN"].Rows.Add(drNewRow);

                    //Fill Input Resources Table
                    drNewRow = oDsInputMain.Tables["INPUT_RESOURCES"].NewRow();
                    drNewRow["PROCESS_ID"] = oDsData.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"];
                    drNewRow["LOGIN_NAME"] = sSentTo;
                    drNewRow["RESOURCE_TYPE"] = iRouteSubType;
                    drNewRow["ROUTING_SUB_ID"] = oDsData.Tables["INPUT_MAIN"].Rows[i]["ROUTING_SUB_ID"];
                    drNewRow["ADD_UPDATE_DELETE_REOPEN"] = (int)CEnumerator.AddUpdateDeleteReOpen.Add;
                    // A positive looked-up id wins; otherwise the ROUTING_SUB_ID stands in. For
                    // example, a lookup giving 0 with ROUTING_SUB_ID 42 stores 42.
                    if (iBatchDelegationID > 0)
                    {
                        drNewRow["BATCH_DELEGATION_ID"] = iBatchDelegationID;
                    }
                    else
                    {
                        drNewRow["BATCH_DELEGATION_ID"] = oDsData.Tables["INPUT_MAIN"].Rows[i]["ROUTING_SUB_ID"];
                    }
                    oDsInputMain.Tables["INPUT_RESOURCES"].Rows.Add(drNewRow);

                    //Fetch all resources
                    drResourceArray = oDsData.Tables["INPUT_RESOURCES"].Select("PROCESS_ID = " + oDsData.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"]);
                    if (drResourceArray != null && drResourceArray.Length > 0)
                    {
                        for (int j = 0; j < drResourceArray.Length; j++)
                        {
                            drNewRow = oDsInputMain.Tables["INPUT_RESOURCES"].NewRow();
                            drNewRow["PROCESS_ID"] = oDsData.Tables["INPUT_MAIN"].Rows[i]["PROCESS_ID"];
                            drNewRow["LOGIN_NAME"] = drResourceArray[j]["LOGIN_NAME"];
                            drNewRow["RESOURCE_TYPE"] = iRouteSubType;
                            // These caller-supplied resources are marked Undefined rather than
                            // Add. They carry the same resource type and batch id as the SENT_TO
                            // row, but no ROUTING_SUB_ID.
                            drNewRow["ADD_UPDATE_DELETE_REOPEN"] = (int)(CEnumerator.AddUpdateDeleteReOpen.Undefined);
                            if (iBatchDelegationID > 0)
                            {
                                drNewRow["BATCH_DELEGATION_ID"] = iBatchDelegationID;
                            }
                            else
                            {
                                drNewRow["BATCH_DELEGATION_ID"] = oDsData.Tables["INPUT_MAIN"].Rows[i]["ROUTING_SUB_ID"];
                            }
                            oDsInputMain.Tables["INPUT_RESOURCES"].Rows.Add(drNewRow);
                        }
                    }
                }
                // WFOperations runs once, after all rows are built, on the whole dataset.
                // Returning from inside try still runs the finally block.
                if (oDsInputMain.Tables["INPUT_RESOURCES"].Rows.Count > 0)
                    if ((iDelegationStatus = WFOperations(CEnumerator.Workflow.Operations.RUN_MODIFYSTAGERESOURCE, ref oDsInputMain, oShMsgs)) == CEnumerator.ReturnCode.Failed)
                        return iDelegationStatus;
            }
            catch (Exception ex)
            {
                detailedMessage = new List<string>();
                detailedMessage.Add(ex.Message);
                // Wraps the exception text in WORKFLOW message 1 on the shared baton, so callers
                // see the failure as a message and not as an exception.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 1, detailedMessage, (int)CEnumerator.MessageImportance.Low), "", -1, -1, "",
                                        (int)CEnumerator.MessageImportance.Low, null, CEnumerator.MessageType.Failed, null, CEnumerator.ReturnCode.Failed, null);
                iDelegationStatus = CEnumerator.ReturnCode.Failed;
            }
            finally
            {
                // Runs on every exit, including the early return above, so each Start diagnosis
                // gets a matching End.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                detailedMessage = null;
                oDsData = null;
                moDiag = null;
            }
            return iDelegationStatus;
        }
        
        /// <summary>
        /// Flushes a run in three steps. It checks the run id, then requires SaveOldRoutingDetails
        /// to succeed, then runs eight WORKFLOW statements parameterised only by the run id. After
        /// the statements succeed it starts checklist processing for the run's object on a
        /// background task and returns Success without waiting for it.
        /// </summary>
        private CEnumerator.ReturnCode ProcessFlushWF(int iRunId)
        {

            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode iStatus = CEnumerator.ReturnCode.Failed;
            List<string> oResult = null;
            CChecklist oChecklist = new CChecklist(ref moBaton);

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Run ids of 0 or below are rejected with WORKFLOW message 2, before anything is
                // saved or executed.
                if (iRunId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2, null, (int)CEnumerator.MessageImportance.Low), "", -1, -1, "", (int)CEnumerator.MessageImportance.Low, null, CEnumerator.MessageType.Failed, null, CEnumerator.ReturnCode.Failed, null);
                    return iStatus;
                }

                // The old routing details are saved first; if that fails the method returns
                // Failed, and none of the statements below are executed.
                if (SaveOldRoutingDetails(iRunId) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 72, null, (int)CEnumerator.MessageImportance.Low), "", -1, -1, "", (int)CEnumerator.MessageImportance.Low, null, CEnumerator.MessageType.Failed, null, CEnumerator.ReturnCode.Failed, null);
                    return iStatus;
                }

                List<string> arrSql = new List<string>();
                List<string> sInputParams = new List<string>();
                // A single parameter, the run id, feeds all eight statements, and their order in
                // the list is the order passed to ExecuteSQL.
                sInputParams.Add(iRunId.ToString());
                arrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 2031, sInputParams));
                arrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 2013, sInputParams));
                arrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 2014, sInputParams));
                arrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 2015, sInputParams));
                arrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 2016, sInputParams));
                arrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 2017, sInputParams));
                arrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 2021, sInputParams));
                arrSql.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 2022, sInputParams));

                DataTable oDtWFRunDetails = new DataTable();
                // Run details are read before the batch runs, so OBJECT_ID and OBJECT_TYPE are
                // taken from the run's state before the flush.
                oDtWFRunDetails = GetWFRunDetails(iRunId);

                // The list always holds eight entries at this point, so the branch is always
                // taken.
                if (arrSql != null && arrSql.Count > 0)
                {
                    // A failed batch is reported with SETUP message 26, not a WORKFLOW message.
                    if (oDBMgr.ExecuteSQL(arrSql) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SETUP, 26, null, (int)CEnumerator.MessageImportance.Low), "", -1, -1, "", (int)CEnumerator.MessageImportance.Low, null, CEnumerator.MessageType.Failed, null, CEnumerator.ReturnCode.Failed, null);
                        iStatus = CEnumerator.ReturnCode.Failed;
                    }
                    else
                    {
                        //Update Checklist Item Table for Auto Flush Items with Status
                        try
                        {
                            int iObjectId = -1;


                            // When no run details were found, no checklist work is started, but
                            // the flush still returns Success.
                            if (oDtWFRunDetails != null && oDtWFRunDetails.Rows.Count > 0)
                            {
                                int.TryParse(oDtWFRunDetails.Rows[0]["OBJECT_ID"].ToString(), out iObjectId);

                                // An OBJECT_TYPE of exactly "DOC" selects the DOCUMENTS checklist
                                // type; any other value, including empty, selects PROCESSES.
                                if (oDtWFRunDetails.Rows[0]["OBJECT_TYPE"].ToString() == "DOC")
                                {
                                    CUtility oUtility = new CUtility(ref moBaton);
                                    // The background checklist gets the baton returned by
                                    // CopyBaton rather than moBaton, because the task can keep
                                    // running after this method returns.
                                    CBaton oBaton = oUtility.CopyBaton(moBaton);

                                    oChecklist = new CChecklist(ref oBaton);
                                    // The task is not awaited. Exceptions thrown inside it are not
                                    // seen by the surrounding catch, which only covers starting
                                    // it.
                                    Task.Factory.StartNew(() =>
                                    {

                                        oChecklist.ProcessCheckList(iObjectId, (int)CEnumerator.Checklist_Type.DOCUMENTS, true, null);

                                    });
                                }
                                else
                                {
                                    CUtility oUtility = new CUtility(ref moBaton);
                                    CBaton oBaton = oUtility.CopyBaton(moBaton);

                                    oChecklist = new CChecklist(ref oBaton);
                                    Task.Factory.StartNew(() =>
                                    {
                                        oChecklist.ProcessCheckList(iObjectId, (int)CEnumerator.Checklist_Type.PROCESSES, true, null);

                                    });
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                        // Success depends only on the SQL batch; a failure while reading run
                        // details or starting the checklist is swallowed above.
                        iStatus = CEnumerator.ReturnCode.Success;
                    }

                }
            }
            catch (Exception e)
            {
                oResult = new List<string>();
                oResult.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 1, oResult, (int)CEnumerator.MessageImportance.Low), "", -1, -1, "",
                                       (int)CEnumerator.MessageImportance.Low, null, CEnumerator.MessageType.Failed, null, CEnumerator.ReturnCode.Failed, null);

                iStatus = CEnumerator.ReturnCode.Failed;
            }
            finally
            {
                // Ends the diagnosis on every path, including both early returns inside try.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oResult = null;
                moDiag = null;
                oDBMgr = null;
            }


            return iStatus;
        }

        
        /// <summary>
        /// Collects UPDATE statements from two tables and runs them together. Each
        /// INPUT_ROUTING_DETAILS row and INPUT_RESOURCE_DETAILS row names one column and its new
        /// VALUE, and a switch picks the parameter type for that column. All statements go to a
        /// single ExecuteSQL call. If no row produces a statement, the status stays Failed.
        /// </summary>
        private CEnumerator.ReturnCode ProcessUpdateRoutingDetails(DataSet oDsInput)
        {

            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CEnumerator.ReturnCode iStatus = CEnumerator.ReturnCode.Failed;
            DataSet oDsSql = null;
            List<string> oResult = null;
            List<string> sSqlList = null;
            List<string> sInputParams = null;
            DataSet oDs = null;

            string sSql = string.Empty;
            string sColumnName = string.Empty;
            string sLoginName = string.Empty;
            int iRunId = -1;
            int iRoutingId = -1;
            int iRoutingSubId = -1;
            int iStageId = -1;
            int iStageStatus = -1;
            bool bSendingToStage = false;
            int iStageWFStatus = -1;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oDBMgr = new CDBManager(ref moBaton);
                sSqlList = new List<string>();
                // INPUT_MAIN must exist and have rows, but only the RUN_ID of its first row is
                // used, by both sections below.
                if (oDsInput == null || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0)
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 2, null, (int)CEnumerator.MessageImportance.Low));

                //Update Routing Details
                if (oDsInput.Tables.Contains("INPUT_ROUTING_DETAILS") && oDsInput.Tables["INPUT_ROUTING_DETAILS"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_ROUTING_DETAILS"].Rows.Count; i++)
                    {
                        // The run id is taken from INPUT_MAIN row 0 on every pass, so every
                        // routing detail row updates the same run.
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iRunId);
                        int.TryParse(oDsInput.Tables["INPUT_ROUTING_DETAILS"].Rows[i]["ROUTING_ID"].ToString(), out iRoutingId);
                        int.TryParse(oDsInput.Tables["INPUT_ROUTING_DETAILS"].Rows[i]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);

                        sColumnName = oDsInput.Tables["INPUT_ROUTING_DETAILS"].Rows[i]["COLUMN_NAME"].ToString();

                        oDs = null;
                        // Unlisted column names match no case and leave oDs null, so those rows
                        // are skipped without any message.
                        switch (oDsInput.Tables["INPUT_ROUTING_DETAILS"].Rows[i]["COLUMN_NAME"].ToString())
                        {
                            case "USER_PERCENT_DESC":
                                // A DBNull VALUE becomes a parameter with a null value, so the
                                // column can be set to null rather than the row being skipped.
                                if (oDsInput.Tables["INPUT_ROUTING_DETAILS"].Rows[i]["VALUE"] == DBNull.Value)
                                    CSQLManager.MakeParm(ref oDs, sColumnName, CEnumerator.DBManager.DataTypes.Integer, null, CEnumerator.DBManager.DBOperators.Equal);
                                else
                                    CSQLManager.MakeParm(ref oDs, sColumnName, CEnumerator.DBManager.DataTypes.Integer, oDsInput.Tables["INPUT_ROUTING_DETAILS"].Rows[i]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                break;
                            case "IS_READ":
                            // These four columns are all passed as strings, whatever their stored
                            // type.
                            case "PERCENT_USER_COMPLETED":
                            case "STATUS":
                            case "ALERT_STATUS":
                                if (oDsInput.Tables["INPUT_ROUTING_DETAILS"].Rows[i]["VALUE"] == DBNull.Value)
                                {
                                    CSQLManager.MakeParm(ref oDs, sColumnName, CEnumerator.DBManager.DataTypes.String, null, CEnumerator.DBManager.DBOperators.Equal);
                                    iStageWFStatus = -1;
                                }
                                else
                                {
                                    CSQLManager.MakeParm(ref oDs, sColumnName, CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_ROUTING_DETAILS"].Rows[i]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                    if (sColumnName == "STATUS")
                                    {
                                        if (oDsInput.Tables["INPUT_ROUTING_DETAILS"].Rows[i]["VALUE"] != DBNull.Value)
                                            int.TryParse(oDsInput.Tables["INPUT_ROUTING_DETAILS"].Rows[i]["VALUE"].ToString(), out iStageWFStatus);
                                    }
                                    else
                                        iStageWFStatus = -1;
                                }
                                break;
                            // CHECK_OUT_DURATION is passed as Decimal and is the only column sent
                            // to statement 1018 below.
                            case "CHECK_OUT_DURATION":
                                if (oDsInput.Tables["INPUT_ROUTING_DETAILS"].Rows[i]["VALUE"] == DBNull.Value)
                                    CSQLManager.MakeParm(ref oDs, sColumnName, CEnumerator.DBManager.DataTypes.Decimal, null, CEnumerator.DBManager.DBOperators.Equal);
                                else
                                    CSQLManager.MakeParm(ref oDs, sColumnName, CEnumerator.DBManager.DataTypes.Decimal, oDsInput.Tables["INPUT_ROUTING_DETAILS"].Rows[i]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                break;
                        }

                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            // Turns the single parameter row into a SET clause, applying the
                            // client time zone held on the baton.
                            sSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);

                            // Parameter order for statements 1004 and 1018: the SET clause, then
                            // run id, routing id and routing sub id.
                            sInputParams = new List<string>();
                            sInputParams.Add(sSql);
                            sInputParams.Add(iRunId.ToString());
                            sInputParams.Add(iRoutingId.ToString());
                            sInputParams.Add(iRoutingSubId.ToString());

                            if (oDsInput.Tables["INPUT_ROUTING_DETAILS"].Rows[i]["COLUMN_NAME"].ToString() == "CHECK_OUT_DURATION")
                                sSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 1018, sInputParams));
                            else
                                sSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 1004, sInputParams));
                        }
                    }
                }

                //Update Resource Details
                if (oDsInput.Tables.Contains("INPUT_RESOURCE_DETAILS") && oDsInput.Tables["INPUT_RESOURCE_DETAILS"].Rows.Count > 0)
                {
                    // The stage id comes from the first resource-detail row only, so every
                    // resource row updates that one stage of the run.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out iRunId);
                    int.TryParse(oDsInput.Tables["INPUT_RESOURCE_DETAILS"].Rows[0]["STAGE_ID"].ToString(), out iStageId);

                    sInputParams = new List<string>();
                    sInputParams.Add(iRunId.ToString());
                    sInputParams.Add(iStageId.ToString());

                    // WORKFLOW SQL 53 reads the stage's status. If it returns nothing, the method
                    // reports message 84 and returns Failed, and any routing statements collected
                    // above are never executed.
                    oDs = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 53, sInputParams), false);
                    if (oDs == null || oDs.Tables.Count <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 84, null, (int)CEnumerator.MessageImportance.Low), "", -1, -1, "",
                                                (int)CEnumerator.MessageImportance.Low, null, CEnumerator.MessageType.Failed, null, CEnumerator.ReturnCode.Failed, null);
                        return iStatus;
                    }
                    // When the stage is in SENT_TO status, its ROUTING_ID replaces the
                    // routing-section value and turns on a second statement for each resource row.
                    if (oDs.Tables[0].Rows.Count > 0 && int.TryParse(oDs.Tables[0].Rows[0]["STAGE_STATUS"].ToString(), out iStageStatus) && iStageStatus == (int)CEnumerator.StageStatus.SENT_TO)
                    {
                        int.TryParse(oDs.Tables[0].Rows[0]["ROUTING_ID"].ToString(), out iRoutingId);
                        bSendingToStage = true;
                    }

                    for (int i = 0; i < oDsInput.Tables["INPUT_RESOURCE_DETAILS"].Rows.Count; i++)
                    {
                        sLoginName = oDsInput.Tables["INPUT_RESOURCE_DETAILS"].Rows[i]["LOGIN_NAME"].ToString();
                        sColumnName = oDsInput.Tables["INPUT_RESOURCE_DETAILS"].Rows[i]["COLUMN_NAME"].ToString();

                        oDsSql = null;
                        // SEQUENCE is passed as a string and PLAN_DATE as a DateTime; other column
                        // names produce no statement.
                        switch (oDsInput.Tables["INPUT_RESOURCE_DETAILS"].Rows[i]["COLUMN_NAME"].ToString())
                        {
                            case "SEQUENCE":
                                if (oDsInput.Tables["INPUT_RESOURCE_DETAILS"].Rows[i]["VALUE"] == DBNull.Value)
                                    CSQLManager.MakeParm(ref oDsSql, sColumnName, CEnumerator.DBManager.DataTypes.String, null, CEnumerator.DBManager.DBOperators.Equal);
                                else
                                    CSQLManager.MakeParm(ref oDsSql, sColumnName, CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_RESOURCE_DETAILS"].Rows[i]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                break;
                            case "PLAN_DATE":
                                if (oDsInput.Tables["INPUT_RESOURCE_DETAILS"].Rows[i]["VALUE"] == DBNull.Value)
                                    CSQLManager.MakeParm(ref oDsSql, sColumnName, CEnumerator.DBManager.DataTypes.DateTime, null, CEnumerator.DBManager.DBOperators.Equal);
                                else
                                    CSQLManager.MakeParm(ref oDsSql, sColumnName, CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_RESOURCE_DETAILS"].Rows[i]["VALUE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                break;
                        }

                        if (oDsSql != null && oDsSql.Tables.Count > 0 && oDsSql.Tables[0].Rows.Count > 0)
                        {
                            sSql = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsSql);

                            sInputParams = new List<string>();
                            sInputParams.Add(sSql);
                            sInputParams.Add(iRunId.ToString());
                            sInputParams.Add(iStageId.ToString());
                            // The login is placed inside SQL text, so single quotes are doubled;
                            // for example O'Neil becomes O''Neil.
                            sInputParams.Add(sLoginName.Replace("'", "''"));
                            // Statement 1015 updates the resource on the stage identified by run
                            // id, stage id and login name.
                            sSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 1015, sInputParams));
                        }

                        // For a stage in SENT_TO status, statement 1016 applies the same SET
                        // clause to the routing's ASSIGNED_TO, Unread entry for this login.
                        if (bSendingToStage && oDsSql != null && oDsSql.Tables.Count > 0 && oDsSql.Tables[0].Rows.Count > 0)
                        {
                            sInputParams = new List<string>();
                            sInputParams.Add(sSql);
                            sInputParams.Add(iRunId.ToString());
                            sInputParams.Add(iRoutingId.ToString());
                            sInputParams.Add(sLoginName.Replace("'", "''"));
                            sInputParams.Add(((int)CEnumerator.RadarTaskEmailledTo.ASSIGNED_TO).ToString());
                            sInputParams.Add(((int)CEnumerator.ReadStatus.Unread).ToString());
                            sSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKFLOW, 1016, sInputParams));
                        }
                    }
                }

                // An empty list leaves the status Failed with no message. For example, input whose
                // rows all name unrecognised columns returns Failed.
                if (sSqlList.Count > 0)
                    iStatus = oDBMgr.ExecuteSQL(sSqlList);
            }
            catch (Exception e)
            {
                oResult = new List<string>();
                oResult.Add(e.Message);
                // The exception text goes into WORKFLOW message 1 on the baton, so the caller
                // receives Failed instead of an exception.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKFLOW, 1, oResult, (int)CEnumerator.MessageImportance.Low), "", -1, -1, "",
                                       (int)CEnumerator.MessageImportance.Low, null, CEnumerator.MessageType.Failed, null, CEnumerator.ReturnCode.Failed, null);

                iStatus = CEnumerator.ReturnCode.Failed;
            }
            finally
            {
                // Runs on every exit, including the early return after the stage lookup, so the
                // diagnosis always ends.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oResult = null;
                oDBMgr = null;
                oDsInput = null;
                oDs = null;
                oDsSql = null;
                sSqlList = null;
                sInputParams = null;
                moDiag = null;
            }
            return iStatus;
        }
    }
}
