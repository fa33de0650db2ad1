/*
 * Gathers what is needed to route a workflow item and to start a workflow, by running SQL through
 * CDBManager and resolving mail templates with CUtility.MessageInterpreter. CollectInfoForRouting
 * reads the routing row, then the stages to route to, then a mail subject, body and recipients for
 * each stage. It packs all of this into the caller's DataSet as WF_DETAILS, STAGE_DETAILS,
 * RESOURCE_DETAILS and MAIL_DETAILS tables. CollectInfoForWFStarting picks the mail for a
 * workflow's start stage, preferring object-level settings over team-level ones, and returns the
 * interpreted subject and body through ref strings. Both methods catch exceptions from their main
 * body and report them on moBaton.Messages with a FAILURE code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using System.ComponentModel.DataAnnotations;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_DataContract.Mail;

namespace PelvaNix
{
    public partial class CWorkflow
    {

        /// <summary>
        /// Fills oDsRoutingDetails for one routing id and returns SUCCESS only after every step has
        /// run. Tables are added by position: the routing row goes in table 0, stage rows in table
        /// 1, recipient rows in table 2, and MAIL_DETAILS is added last. They are named only at the
        /// end. A non-zero iTransId adds two CURA queries that decide whether transaction
        /// recipients must be found. If none are found and the category is not Expense, the method
        /// returns FAILURE early. In that case oDsRoutingDetails keeps whatever tables were filled
        /// up to that point.
        /// </summary>
        public CEnumerator.ReturnCode CollectInfoForRouting(int iRoutingId, ref DataSet oDsRoutingDetails, int iTransId = 0)
        {
            // FAILURE is the default and is replaced only at the very end, so an empty routing
            // query returns FAILURE without adding any message to moBaton.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            List<string> oSqlList = new List<string>();
            DataSet oDs;
            CDBManager odbManager = null;
            int iWfTeamId = -1;
            int iStartStageId = -1;
            int iRunId = -1;
            int iObjectId = -1;
            int iRoutingSubId = -1;
            string sObjectType = string.Empty;
            // One-element array because MessageInterpreter takes the texts by ref as an array and
            // writes the resolved text back into the same slot.
            string[] sCompleteMessages = new string[1];
            int iObjectTypeId = -1;
            string sSubject = string.Empty;
            string sMessage = string.Empty;

            CTools oTools = new CTools(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            List<string> oSQL = null;
            string sSQL = string.Empty;
            bool bIsTransRecipient = false;
            int iStageIdTrans = -1;
            // Both stay -1 when the CURA or stage results have no row; -1 is then used in the
            // UNION query and in the Expense comparison.
            int iTransCategory = -1;

            MailHeader oMailHeader = null;

            CMail oMail = null;
            int iCount = 0;
            // Collects one SUBJECT/MESSAGE/STAGE_ID row per routed stage and becomes the
            // MAIL_DETAILS table when it has rows.
            DataTable dtSubMessages = null;                        
            try
            {
                
                oSqlList = new List<string>();

                oSQL = new List<string>();
                // The routing lookup is parameterised by routing id and the current login name, in
                // that order, as the query bank template expects.
                oSQL.Add(iRoutingId.ToString());
                oSQL.Add(moBaton.msLoginName);

                oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WF, 127, oSQL));

                oDs = new DataSet();
                odbManager = new CDBManager(ref moBaton);
                // Every later step depends on this first result; an empty or null set skips
                // everything and leaves oDsRoutingDetails as the caller passed it.
                oDs = odbManager.GetData(oSqlList, false);



                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    // The incoming DataSet is replaced here, so any tables the caller put in it
                    // are dropped once the routing row is found.
                    oDsRoutingDetails = new DataSet(); //dsRoutingDetails will be In and OUT for this function
                    oDsRoutingDetails.Merge(oDs.Tables[0]);    //merge the routing details into dsRoutingDetails

                    int.TryParse(oDs.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out iWfTeamId);                                            //get the input values for the other queries
                    int.TryParse(oDs.Tables[0].Rows[0]["STAGE_ID"].ToString(), out iStartStageId);
                    int.TryParse(oDs.Tables[0].Rows[0]["RUN_ID"].ToString(), out iRunId);
                    int.TryParse(oDs.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out iObjectId);
                    int.TryParse(oDs.Tables[0].Rows[0]["ROUTING_SUB_ID"].ToString(), out iRoutingSubId);
                    sObjectType = oDs.Tables[0].Rows[0]["OBJECT_TYPE"].ToString();

                    // Turns the OBJECT_TYPE text into the numeric object type id that the mail
                    // queries, the interpreter rows and the Course, ClassTask and Curriculum
                    // checks compare against.
                    iObjectTypeId = oUtility.GetNucleusObjectAgainstClientObject(-1, sObjectType);


                    oSqlList = new List<string>();

                    // Team id 1 looks up its stages by run id and routing id. Every other value,
                    // including -1 from a failed parse, looks them up by team id and start stage.
                    if (iWfTeamId == 1)
                    {
                        oSQL = new List<string>();
                        oSQL.Add(iRunId.ToString());
                        oSQL.Add(iRoutingId.ToString());

                        oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WF, 128, oSQL));
                    }
                    else
                    {
                        oSQL = new List<string>();
                        oSQL.Add(iWfTeamId.ToString());
                        oSQL.Add(iStartStageId.ToString());

                        oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WF, 129, oSQL));
                    }

                    DataSet dsStageData = new DataSet();
                    // Both CURA queries take only the transaction id, and their results follow the
                    // stage query. The code reads them by position as tables 1 and 2 of
                    // dsStageData.
                    if (iTransId != 0)
                    {
                        oSQL = new List<string>();
                        oSQL.Add(iTransId.ToString());
                        oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CURA, 70, oSQL));
                        oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.CURA, 71, oSQL));
                    }

                    dsStageData = odbManager.GetData(oSqlList, false);

                    if (dsStageData != null && dsStageData.Tables.Count > 0)
                    {
                        if (iTransId != 0)
                        {
                            // The recipient flag comes from the first CURA result when it has a
                            // row; the second result is consulted only when the first is empty.
                            if (dsStageData.Tables[1].Rows.Count > 0)
                            {
                                if (dsStageData.Tables[1].Rows[0]["ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE"].ToString() == "1")
                                {
                                    bIsTransRecipient = true;
                                }
                            }
                            else
                            {
                                if (dsStageData.Tables[2].Rows.Count > 0 && dsStageData.Tables[2].Rows[0]["ASSIGN_TRANS_RECIPIENTS_TO_WF_STAGE"].ToString() == "1")
                                {
                                    bIsTransRecipient = true;
                                }
                            }

                            // The transaction category is always read from the second CURA result,
                            // whichever result supplied the recipient flag.
                            if(dsStageData.Tables[2].Rows.Count > 0)
                            {
                                int.TryParse(dsStageData.Tables[2].Rows[0]["TRANS_CATEGORY"].ToString(), out iTransCategory);
                            }
                        }

                        if (dsStageData.Tables[0].Rows.Count > 0)
                        {                            
                            // Only the first stage row's id is kept; it feeds the team-1
                            // transaction recipient query further down.
                            int.TryParse(dsStageData.Tables[0].Rows[0]["STAGE_ID"].ToString(), out iStageIdTrans);
                        }
                    }

                    // Adds an empty table at index 1; Merge then gives it the stage columns and
                    // rows.
                    oDsRoutingDetails.Tables.Add();
                    oDsRoutingDetails.Tables[1].Merge(dsStageData.Tables[0]); //merge the stage data into dsRoutingDetails

                    // Team 1 with no stage rows gets one synthetic stage so later consumers still
                    // find a stage. It points away from the start stage: start stage 1 gives
                    // STAGE_ID 2, and any other start stage, say 3, gives STAGE_ID 1. The NewRow
                    // call relies on the merge above having created the STAGE_ID,
                    // APPROVAL_OF_PARALLEL_STAGES, STAGE_TYPE and LINK_TYPE columns.
                    if (iWfTeamId == 1 && oDsRoutingDetails.Tables[1].Rows.Count == 0)
                    {
                        var oRow = oDsRoutingDetails.Tables[1].NewRow();

                        if (iStartStageId == 1)
                        {
                            oRow["STAGE_ID"] = 2;
                        }
                        else
                        {
                            oRow["STAGE_ID"] = 1;
                        }

                        oRow["APPROVAL_OF_PARALLEL_STAGES"] = 0;
                        oRow["STAGE_TYPE"] = 4;
                        oRow["LINK_TYPE"] = 0;

                        oDsRoutingDetails.Tables[1].Rows.Add(oRow);
                    }

                    // Adds the empty table at index 2 that receives recipient rows; the merges
                    // below check Tables.Count > 2 to reach it.
                    oDsRoutingDetails.Tables.Add();

                    iCount = 0;
                    dtSubMessages = new DataTable();
                    dtSubMessages.TableName = "MAIL_DETAILS";
                    dtSubMessages.Columns.Add("SUBJECT", typeof(string));
                    dtSubMessages.Columns.Add("MESSAGE", typeof(string));
                    dtSubMessages.Columns.Add("STAGE_ID", typeof(int));

                    // The loop walks dsStageData, not STAGE_DETAILS, so a synthetic team-1 stage
                    // is never visited. The body runs only for team ids above 1; otherwise the
                    // loop adds nothing.
                    for (int i = 0; i < dsStageData.Tables[0].Rows.Count; i++)
                    {
                        sSQL = string.Empty;

                        // Subject and message are reset for each stage so text from a previous
                        // stage never carries into this one.
                        if (iWfTeamId > 1)
                        {
                            sSubject = string.Empty;
                            sMessage = string.Empty;
                            oSqlList = new List<string>();

                            oSQL = new List<string>();
                            oSQL.Add(iWfTeamId.ToString());
                            oSQL.Add(iStartStageId.ToString());
                            oSQL.Add(iObjectTypeId.ToString());
                            oSQL.Add(dsStageData.Tables[0].Rows[i]["STAGE_ID"].ToString());

                            // Looks up the team's mail template for the move from the start stage
                            // to this destination stage, filtered by object type.
                            oSqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.WF, 130, oSQL));

                            DataSet oRouteDataMailSet = new DataSet();
                            var oDBManager = new CDBManager(ref moBaton);
                            oRouteDataMailSet = oDBManager.GetData(oSqlList, false);

                            // A template row wins over the default mail. If its SUBJECT or MESSAGE
                            // is empty, that part stays empty because the default mail is not
                            // consulted.
                            if (oRouteDataMailSet != null && oRouteDataMailSet.Tables.Count > 0 && oRouteDataMailSet.Tables[0].Rows.Count > 0)
                            {
                                sSubject = oRouteDataMailSet.Tables[0].Rows[0]["SUBJECT"].ToString();
                                sMessage = oRouteDataMailSet.Tables[0].Rows[0]["MESSAGE"].ToString();

                                if (sSubject != string.Empty)
                                {
                                    sCompleteMessages = new string[1];
                                    sCompleteMessages[0] = sSubject;

                                    // A fresh interpreter schema set is built for each call, so
                                    // each interpretation sees exactly one template row and one
                                    // object row describing this start-to-destination move.
                                    DataSet oDsSpecialMessageData = oUtility.GetSchemaMessageInterpreter();

                                    var oRow = oDsSpecialMessageData.Tables[0].NewRow();
                                    oRow["PROCESS_ID"] = 1;
                                    oRow["OBJECT_TYPE"] = iObjectTypeId;
                                    oRow["WF_TEAM_ID"] = iWfTeamId;
                                    oRow["SOURCE_STAGE_ID"] = iStartStageId;
                                    oRow["DESTINATION_STAGE_ID"] = dsStageData.Tables[0].Rows[i]["STAGE_ID"];
                                    // RESPONSE is -1 here, while CollectInfoForWFStarting passes
                                    // the caller's response.
                                    oRow["RESPONSE"] = -1;
                                    oDsSpecialMessageData.Tables[0].Rows.Add(oRow);

                                    oRow = oDsSpecialMessageData.Tables[1].NewRow();
                                    oRow["PROCESS_ID"] = 1;
                                    oRow["OBJECT_ID"] = iObjectId;
                                    oRow["ROUTING_ID"] = iRoutingId;
                                    oRow["ROUTING_SUB_ID"] = iRoutingSubId;
                                    oDsSpecialMessageData.Tables[1].Rows.Add(oRow);
                                    
                                    // Accepts the added rows so the interpreter receives them as
                                    // unchanged rather than added.
                                    oDsSpecialMessageData.AcceptChanges();

                                    oUtility.MessageInterpreter(ref sCompleteMessages, ref oDsSpecialMessageData, null);
                                    sSubject = sCompleteMessages[0];

                                    // Caps the interpreted subject: a 300-character subject keeps
                                    // its first 250 characters plus "...", giving 253.
                                    if (sSubject.Length > 250)
                                    {
                                        sSubject = sSubject.Substring(0, 250) + "...";
                                    }
                                }

                                // The body goes through the same interpreter setup as the subject,
                                // with no length cap.
                                if (sMessage != string.Empty)
                                {
                                    sCompleteMessages = new string[1];
                                    sCompleteMessages[0] = sMessage;

                                    DataSet oDsSpecialMessageData = oUtility.GetSchemaMessageInterpreter();

                                    var oRow = oDsSpecialMessageData.Tables[0].NewRow();
                                    oRow["PROCESS_ID"] = 1;
                                    oRow["OBJECT_TYPE"] = iObjectTypeId;
                                    oRow["WF_TEAM_ID"] = iWfTeamId;
                                    oRow["SOURCE_STAGE_ID"] = iStartStageId;
                                    oRow["DESTINATION_STAGE_ID"] = dsStageData.Tables[0].Rows[i]["STAGE_ID"];
                                    oRow["RESPONSE"] = -1;
                                    oDsSpecialMessageData.Tables[0].Rows.Add(oRow);

                                    oRow = oDsSpecialMessageData.Tables[1].NewRow();
                                    oRow["PROCESS_ID"] = 1;
                                    oRow["OBJECT_ID"] = iObjectId;
                                    oRow["ROUTING_ID"] = iRoutingId;
                                    oRow["ROUTING_SUB_ID"] = iRoutingSubId;
                                    oDsSpecialMessageData.Tables[1].Rows.Add(oRow);

                                    oDsSpecialMessageData.AcceptChanges();

                                    oUtility.MessageInterpreter(ref sCompleteMessages, ref oDsSpecialMessageData, null);
                                    sMessage = sCompleteMessages[0];
                                }
                            }
                            else
                            {
                                // Only course, class task and curriculum have a default mail. For
                                // any other object type, sSubject and sMessage stay empty for this
                                // stage.
                                oMail = new CMail(ref moBaton);

                                if (iObjectTypeId == (int)CEnumerator.Objects.Course)
                                {
                                    oMailHeader = new MailHeader();
                                    oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                                    oMailHeader.OBJECT_TYPE = iObjectTypeId;
                                    oMailHeader.OPERATION_ID = (iWfTeamId == 1) ? (int)CEnumerator.Operations.WorkFlow : (int)CEnumerator.Operations.Curriculum;
                                    oMailHeader.SUB_OPERATION_ID = (iWfTeamId == 1) ? (int)CEnumerator.SubOperations.WFCourseApprovalMail : (int)CEnumerator.SubOperations.StageReleaseMail;

                                    if (iWfTeamId == 1)
                                    {
                                        if (iStartStageId == 1 || iStartStageId == 2)
                                        {
                                            oMailHeader.SUB_OPERATION_ID = (int)CEnumerator.SubOperations.WFCourseApprovalMail;
                                        }
                                        else
                                        {
                                            oMailHeader.SUB_OPERATION_ID = (int)CEnumerator.SubOperations.WFRerouteToStage;
                                        }
                                    }

                                    oMailHeader.CONTENT_TYPE = (int)CEnumerator.MailContent.HTML;
                                    oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                    oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeId.ToString() });
                                    oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { dsStageData.Tables[0].Rows[i]["STAGE_ID"].ToString() });

                                    // GetDefaultMail writes the subject and body back through the
                                    // ref parameters; these default texts do not pass through
                                    // MessageInterpreter in this method.
                                    oMail.GetDefaultMail(oMailHeader, ref sSubject, ref sMessage);
                                }
                                else if (iObjectTypeId == (int)CEnumerator.Objects.ClassTask)
                                {
                                    oMailHeader = new MailHeader();
                                    oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                                    oMailHeader.OBJECT_TYPE = iObjectTypeId;
                                    oMailHeader.OPERATION_ID = (iWfTeamId == 1) ? (int)CEnumerator.Operations.WorkFlow : (int)CEnumerator.Operations.Curriculum;
                                    oMailHeader.SUB_OPERATION_ID = (iWfTeamId == 1) ? (int)CEnumerator.SubOperations.WFClassTaskApprovalMail : (int)CEnumerator.SubOperations.StageReleaseClassTaskMail;

                                    if (iWfTeamId == 1)
                                    {
                                        if (iStartStageId == 1 || iStartStageId == 2)
                                        {
                                            oMailHeader.SUB_OPERATION_ID = (int)CEnumerator.SubOperations.WFClassTaskApprovalMail;
                                        }
                                        else
                                        {
                                            oMailHeader.SUB_OPERATION_ID = (int)CEnumerator.SubOperations.WFClassTaskRerouteToStage;
                                        }
                                    }

                                    oMailHeader.CONTENT_TYPE = (int)CEnumerator.MailContent.HTML;
                                    oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                    oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeId.ToString() });
                                    oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { dsStageData.Tables[0].Rows[i]["STAGE_ID"].ToString() });

                                    oMail.GetDefaultMail(oMailHeader, ref sSubject, ref sMessage);
                                }
                                else if (iObjectTypeId == (int)CEnumerator.Objects.Curriculum)
                                {
                                    oMailHeader = new MailHeader();
                                    oMailHeader.OBJECT_ID = new List<int>() { iRoutingId };
                                    oMailHeader.OBJECT_TYPE = iObjectTypeId;
                                    oMailHeader.OPERATION_ID = (iWfTeamId == 1) ? (int)CEnumerator.Operations.WorkFlow : (int)CEnumerator.Operations.Curriculum;
                                    oMailHeader.SUB_OPERATION_ID = (iWfTeamId == 1) ? (int)CEnumerator.SubOperations.WFCurriculumApprovalMail : (int)CEnumerator.SubOperations.StageReleaseCurriculumMail;
                                    oMailHeader.CONTENT_TYPE = (int)CEnumerator.MailContent.HTML;
                                    oMailHeader.ADDITIONAL_INFORMATION = new Dictionary<string, List<string>>();
                                    oMailHeader.ADDITIONAL_INFORMATION.Add("OBJECT_TYPE", new List<string>() { iObjectTypeId.ToString() });
                                    oMailHeader.ADDITIONAL_INFORMATION.Add("DESTINATION_STAGE_ID", new List<string>() { dsStageData.Tables[0].Rows[i]["STAGE_ID"].ToString() });

                                    oMail.GetDefaultMail(oMailHeader, ref sSubject, ref sMessage);
                                }
                            }


                            oSqlList = new List<string>();

                            // With a transaction whose recipients are assigned to stages, the
                            // recipient query also takes the transaction id; otherwise it uses
                            // only run id and stage. Both embed the subject and body after passing
                            // them through CompileSQL.
                            if (iTransId != 0 && bIsTransRecipient != false)
                            {
                                oSQL = new List<string>();
                                oSQL.Add(oTools.CompileSQL(sSubject));
                                oSQL.Add(oTools.CompileSQL(sMessage));                                
                                oSQL.Add(iTransId.ToString());                                
                                oSQL.Add(iRunId.ToString());
                                oSQL.Add(dsStageData.Tables[0].Rows[i]["STAGE_ID"].ToString());

                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WF, 133, oSQL);
                            }
                            else
                            {
                                oSQL = new List<string>();
                                oSQL.Add(oTools.CompileSQL(sSubject));
                                oSQL.Add(oTools.CompileSQL(sMessage));                                
                                oSQL.Add(iRunId.ToString());                                
                                oSQL.Add(dsStageData.Tables[0].Rows[i]["STAGE_ID"].ToString());
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WF, 131, oSQL);
                            }

                            oSqlList.Add(sSQL);

                            DataSet odsRecipientTable = new DataSet();
                            odbManager = new CDBManager(ref moBaton);
                            // A new CDBManager is created for each stage's recipient query and is
                            // assigned to odbManager, which the finally block clears.
                            odsRecipientTable = odbManager.GetData(oSqlList, false);

                            // Recipient rows from every stage accumulate in table 2, because Merge
                            // appends to what earlier iterations added.
                            if (odsRecipientTable != null && odsRecipientTable.Tables.Count > 0 && odsRecipientTable.Tables[0].Rows.Count > 0)
                            {
                                if (oDsRoutingDetails.Tables.Count > 2)
                                {
                                    oDsRoutingDetails.Tables[2].Merge(odsRecipientTable.Tables[0]);
                                }
                            }
                            else
                            {
                                // No recipients is an error only for a transaction that requires
                                // stage recipients and is not an Expense. Any other case carries
                                // on with the next stage.
                                if (iTransId != 0)
                                {
                                    if(bIsTransRecipient)
                                    {
                                        if(iTransCategory != (int)CEnumerator.TransCategory.Expense)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WF, 128, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.FAILURE, null);
                                            return eReturnCode;
                                        }                                        
                                    }
                                }
                            }

                            if (oDsRoutingDetails != null && dtSubMessages != null)
                            {
                                // iCount matches the index of the row just added, because rows are
                                // added to dtSubMessages only here.
                                dtSubMessages.Rows.Add();
                                dtSubMessages.Rows[iCount]["SUBJECT"] = sSubject;
                                dtSubMessages.Rows[iCount]["MESSAGE"] = sMessage;
                                // STAGE_ID is converted with Convert.ToInt32; a non-numeric value
                                // throws, and the catch block turns that into FAILURE.
                                dtSubMessages.Rows[iCount]["STAGE_ID"] = Convert.ToInt32(dsStageData.Tables[0].Rows[i]["STAGE_ID"].ToString());
                                iCount++;
                            }
                        }
                    }

                    // Team 1 gets its recipients in one query after the loop instead of per stage,
                    // using run id and routing id.
                    if (iWfTeamId == 1)
                    {
                        sSQL = string.Empty;

                        oSqlList = new List<string>();

                        oSQL = new List<string>();
                        oSQL.Add(iRunId.ToString());
                        oSQL.Add(iRoutingId.ToString());

                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WF, 132, oSQL);

                        if (iTransId != 0)
                        {
                                if (bIsTransRecipient)
                                {
                                    oSQL = new List<string>();
                                    oSQL.Add(iTransId.ToString());
                                    oSQL.Add(iStageIdTrans.ToString());

                                    // Transaction recipients for the first stage are appended with
                                    // UNION, so both query-bank templates must return matching
                                    // column lists.
                                    sSQL += " UNION " + CSQLManager.GetSQL(CEnumerator.Modules.WF, 135, oSQL);
                                }
                        }

                        oSqlList.Add(sSQL);

                        DataSet oRouteMailData = new DataSet();
                        var oDBManager = new CDBManager(ref moBaton);
                        oRouteMailData = oDBManager.GetData(oSqlList, false);

                        if (oRouteMailData != null && oRouteMailData.Tables.Count > 0 && oRouteMailData.Tables[0].Rows.Count > 0)
                        {
                            if (oDsRoutingDetails.Tables.Count > 2)
                            {
                                // Team-1 recipients merge into the same table 2 that the per-stage
                                // loop fills for other teams.
                                oDsRoutingDetails.Tables[2].Merge(oRouteMailData.Tables[0]);
                            }
                        }
                        else
                        {
                            // Mirrors the per-stage check: a missing recipient list fails only for
                            // a non-Expense transaction that requires stage recipients, but it
                            // uses a different message number.
                            if (iTransId != 0)
                            {
                                if (bIsTransRecipient)
                                {
                                    if (iTransCategory != (int)CEnumerator.TransCategory.Expense)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WF, 129, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.FAILURE, null);
                                        return eReturnCode;
                                    }
                                }
                            }
                        }
                    }

                    // Tables are named by position only after all merges, so earlier code must
                    // keep the routing, stage and recipient order fixed.
                    if (oDsRoutingDetails != null && oDsRoutingDetails.Tables.Count > 0)
                    {
                        oDsRoutingDetails.Tables[0].TableName = "WF_DETAILS";
                    }

                    if (oDsRoutingDetails != null && oDsRoutingDetails.Tables.Count > 1)
                    {
                        oDsRoutingDetails.Tables[1].TableName = "STAGE_DETAILS";
                    }
                    if (oDsRoutingDetails != null && oDsRoutingDetails.Tables.Count > 2)
                    {
                        oDsRoutingDetails.Tables[2].TableName = "RESOURCE_DETAILS";
                    }

                    if (oDsRoutingDetails != null)
                    {
                        // Stage mails become MAIL_DETAILS with a STAGE_ID column. Otherwise a
                        // single fallback row holds the last subject and message, with no STAGE_ID
                        // column. That happens for team 1, or for any team with no stage rows, and
                        // both values are then empty.
                        if (dtSubMessages != null && dtSubMessages.Rows.Count > 0)
                        {
                            oDsRoutingDetails.Tables.Add(dtSubMessages);
                        }
                        else
                        {
                            oDsRoutingDetails.Tables.Add("MAIL_DETAILS");
                            oDsRoutingDetails.Tables["MAIL_DETAILS"].Columns.Add("SUBJECT", typeof(string));
                            oDsRoutingDetails.Tables["MAIL_DETAILS"].Columns.Add("MESSAGE", typeof(string));
                            oDsRoutingDetails.Tables["MAIL_DETAILS"].Rows.Add();
                            oDsRoutingDetails.Tables["MAIL_DETAILS"].Rows[0]["SUBJECT"] = sSubject;
                            oDsRoutingDetails.Tables["MAIL_DETAILS"].Rows[0]["MESSAGE"] = sMessage;
                        }
                    }

                    eReturnCode = CEnumerator.ReturnCode.SUCCESS;
                }
            }
            catch (Exception objException)
            {
                // Only the exception message is kept, and the method returns FAILURE with whatever
                // oDsRoutingDetails held at the time.
                moBaton.Messages.Add(objException.Message);
                eReturnCode = CEnumerator.ReturnCode.FAILURE;
            }
            finally
            {
                oDs = null;
                odbManager = null;
            }

            return eReturnCode;
        }
            

        /// <summary>
        /// Produces the mail for entering a workflow's start stage, looking only at mappings whose
        /// source stage is -1. Object-level settings for this object id fill both fields first, and
        /// the team-level mapping fills only whichever field is still empty. Because the checks
        /// test the incoming ref values, a non-empty subject or message passed in is kept unless
        /// object-level settings overwrite it. Each non-empty result is then interpreted, the
        /// message before the subject.
        /// </summary>
        public CEnumerator.ReturnCode CollectInfoForWFStarting(int iWFTeamID, int iStartStageID, int iResponse, int iObjectType, int iObjectID, ref string sSubject, ref string sMessage)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAILURE;
            List<string> oSqlList = new List<string>();
            string sObjectType = string.Empty;
            var odsResult = new DataSet();
            var odsTemplateDetails = new DataSet();
            DataRow oRow = null;
            string[] sArrayMessageText = new string[1];

            CUtility oUtility = new CUtility(ref moBaton);

            try
            {

                // The object-level table is filtered by the textual object type code, while the
                // team-level table uses the numeric object type.
                sObjectType = CSQLManager.GetObjectTypeCode((CEnumerator.Objects)iObjectType, CEnumerator.Modules.WF);

                // Queries are added in order, so table 0 of the result holds the team mapping and
                // table 1 the object-level settings.
                oSqlList.Add(@"SELECT SUBJECT, MESSAGE, SOURCE_STAGE_ID, DESTINATION_STAGE_ID, RESPONSE,
                            WF_TEAM_ID FROM  WF_TEAM_MAIL_MAPPING_DTLS WHERE WF_TEAM_ID = " + iWFTeamID + " AND SOURCE_STAGE_ID = -1 AND  " +
                            " DESTINATION_STAGE_ID= " + iStartStageID + " and RESPONSE=" + iResponse + " AND OBJECT_TYPE=" + iObjectType + "");

                oSqlList.Add(@"SELECT MAIL_SUBJECT, MAIL_CONTENT, SOURCE_STAGE_ID, DESTINATION_STAGE_ID,
                            RESPONSE,REMINDER_DATE  FROM  WF_OBJECT_CONFIG_MAIL WHERE  SOURCE_STAGE_ID = -1
                            AND  DESTINATION_STAGE_ID= " + iStartStageID + " and RESPONSE=" + iResponse + " and OBJECT_ID=" + iObjectID + @" 
                            AND OBJECT_TYPE='" + sObjectType + "'");

                CDBManager oDBManager = new CDBManager(ref moBaton);
                odsResult = oDBManager.GetData(oSqlList, false);

                if (odsResult != null && odsResult.Tables.Count > 0)
                {
                    // Object-level subject and content overwrite both ref strings together when a
                    // row exists, even if one of them is empty.
                    if (odsResult.Tables.Count > 1 && odsResult.Tables[1].Rows.Count > 0)
                    {
                        sSubject = odsResult.Tables[1].Rows[0]["MAIL_SUBJECT"].ToString();
                        sMessage = odsResult.Tables[1].Rows[0]["MAIL_CONTENT"].ToString();
                    }

                    // Each field falls back to the team mapping separately; an object row with an
                    // empty MAIL_SUBJECT still takes SUBJECT from the team row.
                    if (sSubject.Length == 0 && odsResult.Tables[0].Rows.Count > 0)
                    {
                        sSubject = odsResult.Tables[0].Rows[0]["SUBJECT"].ToString();
                    }
                    if (sMessage.Length == 0 && odsResult.Tables[0].Rows.Count > 0)
                    {
                        sMessage = odsResult.Tables[0].Rows[0]["MESSAGE"].ToString();
                    }
                }

                // Interpret the message here so that all the variables in it are resolved.

                if (sMessage.Length > 0)
                {
                    sArrayMessageText = new string[1];
                    sArrayMessageText[0] = sMessage;

                    // The interpreter rows use source stage -1, the caller's response and routing
                    // ids of 0, since no routing row is involved here.
                    odsTemplateDetails = oUtility.GetSchemaMessageInterpreter();

                    oRow = odsTemplateDetails.Tables[0].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["OBJECT_TYPE"] = iObjectType;
                    oRow["WF_TEAM_ID"] = iWFTeamID;
                    oRow["SOURCE_STAGE_ID"] = -1;
                    oRow["DESTINATION_STAGE_ID"] = iStartStageID;
                    oRow["RESPONSE"] = iResponse;
                    odsTemplateDetails.Tables[0].Rows.Add(oRow);

                    oRow = odsTemplateDetails.Tables[1].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["OBJECT_ID"] = iObjectID;
                    oRow["ROUTING_ID"] = 0;
                    oRow["ROUTING_SUB_ID"] = 0;
                    odsTemplateDetails.Tables[1].Rows.Add(oRow);

                    odsTemplateDetails.AcceptChanges();

                    // The resolved text comes back in the array slot, replacing the template in
                    // sMessage.
                    oUtility.MessageInterpreter(ref sArrayMessageText, ref odsTemplateDetails, null);
                    sMessage = sArrayMessageText[0];
                }

                // Interpret the subject the same way as the message, so that all variables are resolved.

                if (sSubject.Length > 0)
                {
                    // The subject gets its own fresh schema set instead of reusing the one built
                    // for the message.
                    sArrayMessageText = new string[1];
                    sArrayMessageText[0] = sSubject;

                    odsTemplateDetails = oUtility.GetSchemaMessageInterpreter();

                    oRow = odsTemplateDetails.Tables[0].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["OBJECT_TYPE"] = iObjectType;
                    oRow["WF_TEAM_ID"] = iWFTeamID;
                    oRow["SOURCE_STAGE_ID"] = -1;
                    oRow["DESTINATION_STAGE_ID"] = iStartStageID;
                    oRow["RESPONSE"] = iResponse;
                    odsTemplateDetails.Tables[0].Rows.Add(oRow);

                    oRow = odsTemplateDetails.Tables[1].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["OBJECT_ID"] = iObjectID;
                    oRow["ROUTING_ID"] = 0;
                    oRow["ROUTING_SUB_ID"] = 0;
                    odsTemplateDetails.Tables[1].Rows.Add(oRow);

                    odsTemplateDetails.AcceptChanges();

                    oUtility.MessageInterpreter(ref sArrayMessageText, ref odsTemplateDetails, null);
                    sSubject = sArrayMessageText[0];
                }

                // SUCCESS is returned even when both strings end up empty because no mapping row
                // matched.
                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception objException)
            {
                // Any failure in the queries or the interpreter leaves sSubject and sMessage as
                // they were at that point and reports only the exception message.
                moBaton.Messages.Add(objException.Message);
                eReturnCode = CEnumerator.ReturnCode.FAILURE;
            }
            finally
            {
                oSqlList = null;
                odsResult = null;
            }
            return eReturnCode;
        }
    }
}
