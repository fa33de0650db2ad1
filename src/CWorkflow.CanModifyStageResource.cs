/*
 * Checks whether a requested change to a workflow run's stage resources can go ahead, and reads
 * stage routing data for a run. CanModifyStageResource loads the stage's routing rows and two
 * login lists into one in-memory DataSet. It then walks the request's ADD, REOPEN, UPDATE and
 * DELETE rows in that order, applying each change to that copy so later passes see what earlier
 * ones did. Each pass after ADD runs only while the flags set by the passes before it are still
 * true. Failures go to moBaton as messages and end in a success flag and return code; the two
 * helpers below throw NucleusException instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// Biz layer class for Workflow
    /// </summary>
    public partial class CWorkflow
    {
        #region Methods
        #region OwnAPI
        /// <summary>
        /// This method will check whether stage resource approval is complete or partial etc.
        /// </summary>
        /// <param name="dsDataReassign"> Refers to Workflow Reassign DataSet</param>
        /// <param name="rbIsSuccess">  is Success</param>
        /// <returns>ReturnCode</returns>
        private CEnumerator.ReturnCode CanModifyStageResource(DataSet dsDataReassign, ref bool rbIsSuccess)
        {
            // The request comes in two tables: INPUT_MAIN gives RUN_ID and STAGE_ID in its first
            // row, and INPUT_RESOURCES holds one row per change, with its kind in
            // ADD_UPDATE_DELETE_REOPEN. Every pass reads and edits only oDSStageEmailMatch in
            // memory and never saves it here. rbIsSuccess is set after the finally block, so it is
            // assigned even when an exception was caught.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB;

            DataRow oDR = null;
            DataRow[] oDRArr = null;
            DataRow[] oDRArrGroups = null;
            DataRow[] oDRArrResources = null;
            DataRow[] oDRArrComplete = null;
            DataSet oDSStageEmailMatch = null;
            DataTable oDTUniqueSubIDInput = null;
            DataTable oDTValidInputs = null;


            DataTable odvAction1 = null;
            DataSet oDSParams = null;


            // These five flags start true and make up the result. A pass clears one of them on its
            // first failure and stops its loop. lbValidInput is not part of the result; it only
            // ends the outer ADD loop once an inner row has failed.
            bool lbOneUserWithReassign = true;
            bool lbNoSameResource = true;
            bool lbConfirmResourceType = true;
            bool lbFlexibleWorkflow = true;
            bool lbNoReopensJustAdd = true;
            bool lbValidInput = false;


            List<string> oSubs = null;
            List<string> oParams = null;
            List<string> sqlList = null;

            string lsGroupToBePartialCompleted = null;


            // A value of -1 means the lookup has not produced anything.
            // liStageStatusCompleteOrPartial becomes 1 only when a positive ROUTING_ID is found,
            // and later passes take their stricter branches only in that case.
            int liRoutingID = -1;
            int liApprovalofStage = -1;
            int liStageID = -1;
            // Next free ROUTING_SUB_ID for rows added to table 0. It stays 0 when table 0 comes
            // back empty, so the first added row then gets 0.
            int liMaxRoutingSubID = 0;
            int liRunID = 0;
            int liStageStatusCompleteOrPartial = 0;
            int liTeamId = -1;
            int liRoutingSubId = 0;
            int liResType = -1;
            int liResUserCount = 0;
            int liRoutingHistoryStatus = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);

                // The request must have a non-empty INPUT_MAIN table whose first row has RUN_ID
                // and STAGE_ID that parse as integers, with STAGE_ID above zero. If INPUT_MAIN is
                // absent, the table lookup returns null and the exception goes to the catch block.
                // Any other failed condition goes to the else branch, which clears every flag.
                if (dsDataReassign != null && dsDataReassign.Tables.Count > 0
                    && dsDataReassign.Tables["INPUT_MAIN"].Rows.Count > 0
                    && int.TryParse(dsDataReassign.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString(), out liRunID)
                    && int.TryParse(dsDataReassign.Tables["INPUT_MAIN"].Rows[0]["STAGE_ID"].ToString(), out liStageID)
                    && liStageID > 0)
                {
                    // The SQL parameters are RUN_ID as its raw text and the parsed stage id. All
                    // three queries take the same list.
                    oParams = new List<string>();
                    oParams.Add(dsDataReassign.Tables["INPUT_MAIN"].Rows[0]["RUN_ID"].ToString());
                    oParams.Add(liStageID.ToString());


                    sqlList = new List<string>();
                    // GetData returns the three results as Tables[0], [1] and [2] in this order.
                    // Table 0 holds routing rows keyed by ROUTING_SUB_ID and SENT_TO. The code
                    // below searches table 1 for Groups logins and table 2 for DomainAccounts
                    // logins by LOGIN_NAME.
                    sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowSQLs.GetResourcesRoutingHistory, oParams));
                    sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowSQLs.GetAllStageRes, oParams));
                    sqlList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowSQLs.GetStageMailsSent, oParams));


                    oDB = new CDBManager(ref moBaton);
                    oDSStageEmailMatch = oDB.GetData(sqlList, false);

                    if (oDSStageEmailMatch != null && oDSStageEmailMatch.Tables[0].Rows.Count > 0)
                    {
                        // Example: when the largest ROUTING_SUB_ID in table 0 is 4, new rows get
                        // 5, then 6, and so on, because every insert below uses
                        // liMaxRoutingSubID++.
                        liMaxRoutingSubID = Convert.ToInt32(oDSStageEmailMatch.Tables[0].Compute("MAX(ROUTING_SUB_ID)", "")) + 1;
                    }

                    oDSParams = new DataSet();
                    // This filter finds the stage-status row for this run and stage with STATUS 0.
                    // Its ROUTING_ID is read next.
                    CSQLManager.MakeParm(ref oDSParams, "RUN_ID", CEnumerator.DBManager.DataTypes.TINYINT, liRunID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDSParams, "STAGE_ID", CEnumerator.DBManager.DataTypes.TINYINT, liStageID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                    CSQLManager.MakeParm(ref oDSParams, "STATUS", CEnumerator.DBManager.DataTypes.TINYINT, 0.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                    oDB = new CDBManager(ref moBaton);
                    // A positive ROUTING_ID switches the method into complete-or-partial mode,
                    // which enables the routing-row checks in the REOPEN, UPDATE and DELETE
                    // passes. The same oDB object is reused for every later GetFieldValue call.
                    oDB.GetFieldValue("WF_RUN_STAGE_STATUS", "ROUTING_ID", ref liRoutingID, oDSParams);

                    if (liRoutingID > 0)
                    {
                        liStageStatusCompleteOrPartial = 1;
                    }

                    if (liStageStatusCompleteOrPartial == 1)
                    {
                        oDSParams = new DataSet();
                        CSQLManager.MakeParm(ref oDSParams, "RUN_ID", CEnumerator.DBManager.DataTypes.TINYINT, liRunID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDSParams, "STAGE_ID", CEnumerator.DBManager.DataTypes.TINYINT, liStageID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref oDSParams, "STATUS", CEnumerator.DBManager.DataTypes.TINYINT, 0.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // APPROVAL_OF_STAGE is read only in complete-or-partial mode and otherwise
                        // stays -1. The UPDATE pass refuses to continue when it equals 1.
                        oDB.GetFieldValue("WF_RUN_STAGE_STATUS", "APPROVAL_OF_STAGE", ref liApprovalofStage, oDSParams);

                    }

                    // The ADD pass takes only rows that name an existing ROUTING_SUB_ID above
                    // zero. ADD rows without one are not handled by any pass here.
                    dsDataReassign.Tables["INPUT_RESOURCES"].DefaultView.RowFilter = "ADD_UPDATE_DELETE_REOPEN=" + Convert.ToInt32(CEnumerator.Workflow.ModifyStageResource.ADD).ToString() +
     "AND ROUTING_SUB_ID > 0";

                    oDTUniqueSubIDInput = dsDataReassign.Tables["INPUT_RESOURCES"].DefaultView.ToTable();

                    if (oDTUniqueSubIDInput != null && oDTUniqueSubIDInput.Rows.Count > 0)
                    {

                        // This gives one row per distinct ROUTING_SUB_ID, so the input rows are
                        // handled in groups, one group per routing slot.
                        odvAction1 = oDTUniqueSubIDInput.DefaultView.ToTable(true, "ROUTING_SUB_ID");

                        for (int i = 0; i < odvAction1.Rows.Count; i++)
                        {
                            // Set after a failure in the inner loop. It stops the remaining groups
                            // from being processed after the inner break.
                            if (lbValidInput)
                            {
                                break;
                            }

                            // This collects every ADD input for this slot. The position of a row
                            // in the group matters below, because the first row (Inp 0) replaces
                            // the existing recipient and each later row adds a new one.
                            oDRArrResources = oDTUniqueSubIDInput.Select("ROUTING_SUB_ID=" + odvAction1.Rows[i]["ROUTING_SUB_ID"].ToString());

                            if (oDRArrResources != null && oDRArrResources.Length > 0)
                            {
                                // If the Select finds nothing, oDTValidInputs keeps the group from
                                // the previous iteration.
                                oDTValidInputs = oDRArrResources.CopyToDataTable();
                            }

                            for (int Inp = 0; Inp < oDTValidInputs.Rows.Count; Inp++)
                            {
                                // When RESOURCE_TYPE does not parse, TryParse sets liResType to 0,
                                // which matches none of the three type branches below.
                                int.TryParse(oDTValidInputs.Rows[Inp]["RESOURCE_TYPE"].ToString(), out liResType);

                                // An input is refused when table 0 already has an enabled row of
                                // the same type sent to the same login with a status other than
                                // YetToComplete. That person is already on the stage, so the else
                                // branch reports the duplicate.
                                if (oDSStageEmailMatch.Tables[0].Select("ISNULL(USERDISABLED,0) = 0 AND ROUTE_SUB_TYPE =" + oDTValidInputs.Rows[Inp]["RESOURCE_TYPE"].ToString() +
                                    " AND SENT_TO='" + oDTValidInputs.Rows[Inp]["LOGIN_NAME"].ToString().Replace("'", "''") + "'" + "AND STATUS <> " + (int)CEnumerator.WorkflowStatus.YetToComplete).Length == 0)
                                {
                                    // These are the still-open rows (STATUS 0) of the slot being
                                    // changed. Their first row is either renamed or used as a
                                    // template for a new row.
                                    oDRArr = oDSStageEmailMatch.Tables[0].Select("ISNULL(USERDISABLED,0) = 0 AND ROUTING_SUB_ID=" + oDTValidInputs.Rows[Inp]["ROUTING_SUB_ID"].ToString()
                                         + "AND STATUS=0");

                                    // hack of problem in table view where it shows two records for one resource and they also have same name

                                    if (liResType == (int)CEnumerator.Workflow.ResourceType.Groups)
                                    {
                                        // For a group input, count its login in table 1; for a
                                        // domain-account input, count it in table 2. A non-zero
                                        // count means the login is already listed and is refused.
                                        liResUserCount = oDSStageEmailMatch.Tables[1].Select("LOGIN_NAME='" + oDTValidInputs.Rows[Inp]["LOGIN_NAME"].ToString().Replace("'", "''") + "'").Length;
                                    }
                                    else if (liResType == (int)CEnumerator.Workflow.ResourceType.DomainAccounts)
                                    {
                                        liResUserCount = oDSStageEmailMatch.Tables[2].Select("LOGIN_NAME='" + oDTValidInputs.Rows[Inp]["LOGIN_NAME"].ToString().Replace("'", "''") + "'").Length;
                                    }
                                    else if (liResType == (int)CEnumerator.Workflow.ResourceType.Routing)
                                    {
                                        // Routing-type resources are not checked against a login
                                        // list. For any other type, liResUserCount is not reset
                                        // and keeps the previous row's value.
                                        liResUserCount = 0;
                                    }
                                    if (liResUserCount == 0)
                                    {
                                        if (liResType == (int)CEnumerator.Workflow.ResourceType.Groups)
                                        {
                                            // This finds the table 1 or table 2 entry of the
                                            // recipient who is being replaced, matched by the open
                                            // row's SENT_TO. When there is no open row, the search
                                            // uses an empty name. For routing-type inputs,
                                            // oDRArrGroups keeps its previous value.
                                            oDRArrGroups =
                                            oDSStageEmailMatch.Tables[1].Select("LOGIN_NAME='" + (oDRArr != null && oDRArr.Length > 0 ? oDRArr[0]["SENT_TO"].ToString().Replace("'", "''") : "") + "'");
                                        }
                                        else if (liResType == (int)CEnumerator.Workflow.ResourceType.DomainAccounts)
                                        {
                                            oDRArrGroups = oDSStageEmailMatch.Tables[2].Select("LOGIN_NAME='" + (oDRArr != null && oDRArr.Length > 0 ? oDRArr[0]["SENT_TO"].ToString().Replace("'", "''") : "") + "'");
                                        }
                                        // Only the first input of a slot takes over the existing
                                        // open row. Example: slot 3 is open and sent to X, and the
                                        // inputs are A then B. A overwrites SENT_TO on X's row,
                                        // and X's list entry is renamed to A.
                                        if (oDRArr.Length > 0 && Inp < 1)
                                        {
                                            oDRArr[0]["SENT_TO"] = oDTValidInputs.Rows[Inp]["LOGIN_NAME"].ToString();
                                            if (oDRArrGroups != null && oDRArrGroups.Length > 0)
                                            {
                                                oDRArrGroups[0]["LOGIN_NAME"] = oDTValidInputs.Rows[Inp]["LOGIN_NAME"].ToString();
                                            }
                                            oDSStageEmailMatch.AcceptChanges();
                                            continue;
                                        }
                                        else if (oDRArr.Length == 0)
                                        {
                                            // With no open row in the slot there is nothing to
                                            // replace and no template to copy, so the input is
                                            // skipped without an error.
                                            continue;
                                        }

                                        //ADD SUB RESOURCE

                                        oDR = oDSStageEmailMatch.Tables[0].NewRow();
                                        // Later inputs for the same slot become new rows. They
                                        // copy RUN_ID, GUIDED_UNGUIDED, STATUS, SENT_BY,
                                        // STAGE_TYPE and SEQUENCE from the slot's open row and get
                                        // the next free ROUTING_SUB_ID. Continuing the example, B
                                        // gets sub id 5 if the maximum was 4.
                                        oDR["SENT_TO"] = oDTValidInputs.Rows[Inp]["LOGIN_NAME"].ToString();
                                        oDR["ROUTING_SUB_ID"] = liMaxRoutingSubID++;
                                        oDR["RUN_ID"] = oDRArr[0]["RUN_ID"];
                                        oDR["ROUTE_SUB_TYPE"] = oDTValidInputs.Rows[Inp]["RESOURCE_TYPE"].ToString();
                                        oDR["GUIDED_UNGUIDED"] = oDRArr[0]["GUIDED_UNGUIDED"];
                                        oDR["STATUS"] = oDRArr[0]["STATUS"];
                                        oDR["SENT_BY"] = oDRArr[0]["SENT_BY"];
                                        oDR["STAGE_TYPE"] = oDRArr[0]["STAGE_TYPE"];
                                        oDR["SEQUENCE"] = oDRArr[0]["SEQUENCE"];
                                        oDSStageEmailMatch.Tables[0].Rows.Add(oDR);
                                        oDSStageEmailMatch.AcceptChanges();
                                        continue;
                                    }
                                    else
                                    {
                                        // The login is already in the group or domain list for
                                        // this stage. This clears lbNoSameResource, which skips
                                        // every later pass.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.Validation_User_Assigned_Only_Once_Approve_Reassign_Add_User_To_Groups, null, 1),
                                        String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);
                                        lbNoSameResource = false;
                                        lbValidInput = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    // The login already holds a non-pending row of this type on
                                    // the stage. This is the same error and the same effect as the
                                    // list duplicate above.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.Validation_User_Assigned_Only_Once_Approve_Reassign_Add_User_To_Groups, null, 1),
                                    String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);
                                    lbNoSameResource = false;
                                    lbValidInput = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (lbNoSameResource)
                    {
                        // The REOPEN pass runs only if no ADD input was refused. It adds logins to
                        // the stage's lists and, in complete-or-partial mode, also adds routing
                        // rows for them.
                        dsDataReassign.Tables["INPUT_RESOURCES"].DefaultView.RowFilter = "ADD_UPDATE_DELETE_REOPEN="
                        + Convert.ToInt32(CEnumerator.Workflow.ModifyStageResource.REOPEN).ToString();

                        oDTUniqueSubIDInput = dsDataReassign.Tables["INPUT_RESOURCES"].DefaultView.ToTable();

                        if (oDTUniqueSubIDInput != null && oDTUniqueSubIDInput.Rows.Count > 0)
                        {
                            for (int i = 0; i < oDTUniqueSubIDInput.Rows.Count; i++)
                            {
                                // A REOPEN row with a null LOGIN_NAME fails the whole pass with
                                // the empty-login message.
                                if (oDTUniqueSubIDInput.Rows[i]["LOGIN_NAME"] != DBNull.Value)
                                {
                                    if (Convert.ToInt32(oDTUniqueSubIDInput.Rows[i]["RESOURCE_TYPE"]) == Convert.ToInt32(CEnumerator.Workflow.ResourceType.Groups))
                                    {
                                        // A group login may appear in table 1 only once. A new one
                                        // is appended with this run and stage; an existing one
                                        // fails the pass.
                                        if (oDSStageEmailMatch.Tables[1].Select("LOGIN_NAME='" + oDTUniqueSubIDInput.Rows[i]["LOGIN_NAME"].ToString().Replace("'", "''") + "'").Length == 0)
                                        {
                                            oDR = oDSStageEmailMatch.Tables[1].NewRow();

                                            oDR["LOGIN_NAME"] = oDTUniqueSubIDInput.Rows[i]["LOGIN_NAME"].ToString();
                                            oDR["RUN_ID"] = liRunID;
                                            oDR["STAGE_ID"] = liStageID;

                                            oDSStageEmailMatch.Tables[1].Rows.Add(oDR);
                                            oDSStageEmailMatch.AcceptChanges();
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.Validation_User_Assigned_Only_Once_Approve_Reassign_Add_User_To_Groups, null, 1),
                                              String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);
                                            lbConfirmResourceType = false;
                                            break;
                                        }
                                    }
                                    if (Convert.ToInt32(oDTUniqueSubIDInput.Rows[i]["RESOURCE_TYPE"]) == Convert.ToInt32(CEnumerator.Workflow.ResourceType.DomainAccounts))
                                    {
                                        // This is the same check on table 2 for domain accounts. A
                                        // type that is neither Groups nor DomainAccounts skips
                                        // both list checks.
                                        if (oDSStageEmailMatch.Tables[2].Select("LOGIN_NAME='" + oDTUniqueSubIDInput.Rows[i]["LOGIN_NAME"].ToString().Replace("'", "''") + "'").Length == 0)
                                        {
                                            oDR = oDSStageEmailMatch.Tables[2].NewRow();

                                            oDR["LOGIN_NAME"] = oDTUniqueSubIDInput.Rows[i]["LOGIN_NAME"].ToString();
                                            oDR["RUN_ID"] = liRunID;
                                            oDR["STAGE_ID"] = liStageID;

                                            oDSStageEmailMatch.Tables[2].Rows.Add(oDR);
                                            oDSStageEmailMatch.AcceptChanges();
                                        }
                                        else
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.Validation_User_Assigned_Only_Once_Approve_Reassign_Add_User_To_Groups, null, 1),
                                              String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);
                                            lbConfirmResourceType = false;
                                            break;
                                        }
                                    }
                                    // When the stage is not complete or partial, adding the login
                                    // to its list is all that REOPEN does.
                                    if (liStageStatusCompleteOrPartial != 1)
                                    {
                                        continue;
                                    }


                                    //Actual ADD

                                    if (oDSStageEmailMatch.Tables[0].Select("ISNULL(USERDISABLED,0) = 0 AND ROUTE_SUB_TYPE=" + Convert.ToInt32(oDTUniqueSubIDInput.Rows[i]["RESOURCE_TYPE"]) +
                                        " AND SENT_TO='" + oDTUniqueSubIDInput.Rows[i]["LOGIN_NAME"].ToString().Replace("'", "''") + "'" + " AND ROUTING_ID =" + liRoutingID + " AND STATUS <> " + (int)CEnumerator.WorkflowStatus.YetToComplete).Length == 0)
                                    {
                                        // The new row is open (STATUS 0) and takes the next free
                                        // ROUTING_SUB_ID. Unlike ADD rows, it has no sender,
                                        // sequence or stage type copied into it.
                                        oDR = oDSStageEmailMatch.Tables[0].NewRow();
                                        oDR["SENT_TO"] = oDTUniqueSubIDInput.Rows[i]["LOGIN_NAME"].ToString();
                                        oDR["ROUTING_SUB_ID"] = liMaxRoutingSubID++;
                                        oDR["RUN_ID"] = liRunID;
                                        oDR["ROUTE_SUB_TYPE"] = Convert.ToInt32(oDTUniqueSubIDInput.Rows[i]["RESOURCE_TYPE"]);
                                        oDR["STATUS"] = 0;
                                        oDSStageEmailMatch.Tables[0].Rows.Add(oDR);
                                        oDSStageEmailMatch.AcceptChanges();
                                        continue;
                                    }
                                    else
                                    {
                                        // The login already has a non-pending row under this
                                        // routing, so it cannot be added again.
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.Validation_User_Already_Got_To_Complete, null, 1),
                                         String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);
                                        lbConfirmResourceType = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.Validation_User_LoginName_Is_Empty, null, 1),
                                            String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);
                                    lbConfirmResourceType = false;
                                    break;
                                }
                            }
                        }
                    }

                    if (lbNoSameResource && lbConfirmResourceType)
                    {
                        // The UPDATE pass runs only after ADD and REOPEN have both passed. Each
                        // row must point at an existing non-open routing row of the same type.
                        dsDataReassign.Tables["INPUT_RESOURCES"].DefaultView.RowFilter = "ADD_UPDATE_DELETE_REOPEN="
                        + Convert.ToInt32(CEnumerator.Workflow.ModifyStageResource.UPDATE).ToString();

                        oDTUniqueSubIDInput = dsDataReassign.Tables["INPUT_RESOURCES"].DefaultView.ToTable();

                        if (oDTUniqueSubIDInput != null && oDTUniqueSubIDInput.Rows.Count > 0)
                        {
                            for (int i = 0; i < oDTUniqueSubIDInput.Rows.Count; i++)
                            {
                                liRoutingSubId = 0;
                                // A ROUTING_SUB_ID that does not parse becomes 0 and is searched
                                // for as such.
                                int.TryParse(oDTUniqueSubIDInput.Rows[i]["ROUTING_SUB_ID"].ToString(), out liRoutingSubId);
                                oDRArr = null;

                                if (liStageStatusCompleteOrPartial == 1)
                                {
                                    oDRArr = oDSStageEmailMatch.Tables[0].Select("ISNULL(USERDISABLED,0) = 0 AND ROUTING_SUB_ID=" + liRoutingSubId + " AND ROUTE_SUB_TYPE="
                                        + oDTUniqueSubIDInput.Rows[i]["RESOURCE_TYPE"].ToString() + "AND STATUS<>0");

                                }
                                // When the stage is not complete or partial, oDRArr stays empty
                                // and the target is reported as missing.
                                if (oDRArr != null && oDRArr.Length > 0)
                                {
                                    // The matched row is set back to open (STATUS 0) in the
                                    // in-memory copy. This happens before the approval check
                                    // below, which can still fail the pass.
                                    oDRArr[0]["STATUS"] = 0;
                                    oDSStageEmailMatch.Tables[0].AcceptChanges();
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.Validation_User_To_Be_Updated_Not_Exists, null, 1),
                                                String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);
                                    lbNoReopensJustAdd = false;
                                    break;
                                }

                                // Updating is refused once the stage has final approval. The
                                // failure sets lbNoReopensJustAdd, which gates the DELETE
                                // pass and is part of the returned result.
                                if (liApprovalofStage == 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.Validation_User_To_Be_Updated_When_Stage_Complete, null, 1),
                                                String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);
                                    lbNoReopensJustAdd = false;
                                    break;
                                }

                            }
                        }
                    }


                    if (lbNoReopensJustAdd && lbNoSameResource && lbConfirmResourceType)
                    {
                        // The DELETE pass handles only group-type DELETE rows. It runs only if
                        // ADD, REOPEN and UPDATE all passed.
                        dsDataReassign.Tables["INPUT_RESOURCES"].DefaultView.RowFilter = "ADD_UPDATE_DELETE_REOPEN=" + Convert.ToInt32(CEnumerator.Workflow.ModifyStageResource.DELETE) +
                        " AND RESOURCE_TYPE = " + Convert.ToInt32(CEnumerator.Workflow.ResourceType.Groups);

                        oDTUniqueSubIDInput = dsDataReassign.Tables["INPUT_RESOURCES"].DefaultView.ToTable();

                        if (oDTUniqueSubIDInput != null && oDTUniqueSubIDInput.Rows.Count > 0)
                        {
                            for (int i = 0; i < oDTUniqueSubIDInput.Rows.Count; i++)
                            {
                                liRoutingSubId = 0;
                                int.TryParse(oDTUniqueSubIDInput.Rows[i]["ROUTING_SUB_ID"].ToString(), out liRoutingSubId);

                                // Reset for each row, so that only this row's lookup decides
                                // the removal below.
                                liRoutingHistoryStatus = 0;
                                oDRArr = null;

                                if (liStageStatusCompleteOrPartial == 1)
                                {
                                    oDSParams = new DataSet();
                                    // These parameters select the routing-history STATUS for this
                                    // group login under the current routing and run. The lookup is
                                    // made only in complete-or-partial mode.
                                    CSQLManager.MakeParm(ref oDSParams, "SENT_TO", CEnumerator.DBManager.DataTypes.VARCHAR, oDTUniqueSubIDInput.Rows[i]["LOGIN_NAME"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    CSQLManager.MakeParm(ref oDSParams, "ROUTING_ID", CEnumerator.DBManager.DataTypes.TINYINT, liRoutingID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    CSQLManager.MakeParm(ref oDSParams, "RUN_ID", CEnumerator.DBManager.DataTypes.TINYINT, liRunID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    CSQLManager.MakeParm(ref oDSParams, "ROUTE_SUB_TYPE", CEnumerator.DBManager.DataTypes.TINYINT, ((int)CEnumerator.Workflow.ResourceType.Groups).ToString(),
                                        CEnumerator.DBManager.DBOperators.Equals);

                                    oDB.GetFieldValue("WF_RUN_ROUTING_HISTORY", "STATUS", ref liRoutingHistoryStatus, oDSParams);

                                    if (liRoutingHistoryStatus == 0)
                                    {
                                        // A slot whose rows are Reopened or Completed while
                                        // STAGE_STATUS is 0 has already been worked on. It cannot
                                        // be removed, so the pass fails.
                                        oDRArrComplete = oDSStageEmailMatch.Tables[0].Select("ROUTING_SUB_ID=" + liRoutingSubId + " AND ROUTE_SUB_TYPE=" +
                                        oDTUniqueSubIDInput.Rows[i]["RESOURCE_TYPE"].ToString() + " AND (STATUS = " + (int)CEnumerator.WorkflowStatus.Reopened +
                                        " OR STATUS = " + (int)CEnumerator.WorkflowStatus.Completed + ") AND STAGE_STATUS = 0 ");

                                        if (oDRArrComplete != null && oDRArrComplete.Length > 0)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.Validation_User_To_Removed_Validation_Done,
                                              null, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);
                                            lbFlexibleWorkflow = false;
                                            break;
                                        }

                                        // These are all rows of the slot and type, whatever their
                                        // status. Finding none fails the pass with the not-exists
                                        // message.
                                        oDRArr = oDSStageEmailMatch.Tables[0].Select("ROUTING_SUB_ID=" + liRoutingSubId + " AND ROUTE_SUB_TYPE=" +
                                        oDTUniqueSubIDInput.Rows[i]["RESOURCE_TYPE"].ToString());

                                        if (oDRArr == null || oDRArr.Length == 0)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.Validation_User_To_be_Removed_Not_Exists,
                                               null, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);
                                            lbFlexibleWorkflow = false;
                                            break;
                                        }
                                    }
                                }
                                if (oDRArr != null && oDRArr.Length > 0 && liRoutingHistoryStatus == 0)
                                {
                                    // Removal needs more than one enabled open group row on the
                                    // stage. Example: with two open group rows, oDRArr[0] is
                                    // removed. With one, and a single matching row, the pass fails
                                    // because the last group would be removed. With one open row
                                    // and several matches, nothing happens.
                                    if (oDSStageEmailMatch.Tables[0].Select("ISNULL(USERDISABLED,0) = 0 AND ROUTE_SUB_TYPE=" + Convert.ToInt32(CEnumerator.Workflow.ResourceType.Groups)
                                        + "AND STATUS=0").Length > 1)
                                    {
                                        oDSStageEmailMatch.Tables[0].Rows.Remove(oDRArr[0]);
                                        oDSStageEmailMatch.AcceptChanges();
                                    }
                                    else if (oDRArr.Length == 1)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.Validation_User_To_Removed_Only_One_In_Stage,
                                              null, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);
                                        lbFlexibleWorkflow = false;
                                        break;
                                    }
                                }
                                // The login's entry in table 1 is removed in every case that gets
                                // this far, including when the stage is not complete or partial
                                // and no routing row was touched.
                                oDRArrGroups = oDSStageEmailMatch.Tables[1].Select("LOGIN_NAME ='" + oDTUniqueSubIDInput.Rows[i]["LOGIN_NAME"].ToString().Replace("'", "''") + "'");

                                if (oDRArrGroups != null && oDRArrGroups.Length > 0)
                                {
                                    oDSStageEmailMatch.Tables[1].Rows.Remove(oDRArrGroups[0]);
                                    oDSStageEmailMatch.AcceptChanges();
                                }
                            }
                        }
                        // The team of the run is looked up even when no DELETE rows were given. A
                        // return value of -1 from GetFieldValue is treated as a failed lookup.
                        oDSParams = null;
                        CSQLManager.MakeParm(ref oDSParams, "RUN_ID", CEnumerator.DBManager.DataTypes.TINYINT, liRunID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        if ((int)oDB.GetFieldValue("WF_RUN", "WF_TEAM_ID", ref liTeamId, oDSParams) == -1)
                        {
                            oSubs = new List<string>();
                            oSubs.Add("Workflow");
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.Misc_OperationFailed,
                                              oSubs, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);
                            lbOneUserWithReassign = false;
                        }


                        // These checks run even when the team lookup failed, using whatever
                        // liTeamId holds. A Flexible workflow whose stage is Reopened cannot keep
                        // more than one group in table 1 after the changes above, so the request
                        // is refused.
                        if (GetWorkflowType(liTeamId) == CEnumerator.Workflow.WorkflowType.Flexible
                            && GetTeamStageProperty(CEnumerator.Workflow.StageProperty.StageStatus, liTeamId, liStageID) == (int)CEnumerator.Workflow.StageStatus.Reopened
                            && oDSStageEmailMatch.Tables[1].Rows.Count > 1)
                        {
                            oDSParams = new DataSet();
                            CSQLManager.MakeParm(ref oDSParams, "WF_TEAM_ID", CEnumerator.DBManager.DataTypes.TINYINT, liTeamId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oDSParams, "STAGE_ID", CEnumerator.DBManager.DataTypes.TINYINT, liStageID.ToString(), CEnumerator.DBManager.DBOperators.Equals);

                            // The stage name is read only to fill in the message below. If the
                            // read fails, the message is still added with whatever
                            // lsGroupToBePartialCompleted then holds.
                            if ((int)oDB.GetFieldValue("WF_TEAM_STAGE_DET", "STAGE_NAME", ref lsGroupToBePartialCompleted, oDSParams) == -1)
                            {
                                oSubs = new List<string>();
                                oSubs.Add("Workflow");
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.Misc_OperationFailed,
                                      oSubs, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);
                                lbOneUserWithReassign = false;
                            }

                            oSubs = new List<string>();
                            oSubs.Add(lsGroupToBePartialCompleted);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.Stage_Status_Type_Flexible_Cannot_Removed_Resource,
                                             oSubs, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);

                            lbOneUserWithReassign = false;
                        }
                    }
                }
                else
                {

                    // Unusable INPUT_MAIN data gives a single generic error and clears every flag,
                    // so the result is Error.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.MSG_WorkflowManagementLogicErrorOccurred, null, 1),
                     String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);

                    lbNoReopensJustAdd = false;
                    lbNoSameResource = false;
                    lbOneUserWithReassign = false;

                    lbConfirmResourceType = false;
                    lbFlexibleWorkflow = false;


                }
            }
            catch (Exception oEx)
            {

                // Any exception becomes an error message holding its text, and the check
                // fails.
                lbConfirmResourceType = false;
                oSubs = new List<string>();
                oSubs.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.Misc_OperationFailedWithError,
                    oSubs, 1), String.Empty, -1, -1, String.Empty, 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Undefined, null);

            }
            finally
            {
                // FINISH is logged on every path, including after a caught exception.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINISH);
                oDB = null;
                oDTUniqueSubIDInput = null;
                oDRArrGroups = null;
                oDSParams = null;
                odvAction1 = null;
                oDRArrResources = null;
                oDSStageEmailMatch = null;
                oDR = null;
                oDRArr = null;
                oDiag = null;
                oDB = null;
                sqlList = null;

                oParams = null;
                lsGroupToBePartialCompleted = null;
                oDTValidInputs = null;
                oDR = null;
                oSubs = null;
                oDRArr = null;
                oDRArrComplete = null;
                oDRArrGroups = null;
            }
            // Non-short-circuit AND, so every flag is evaluated. All five must be true for
            // Success.
            rbIsSuccess = lbConfirmResourceType & lbNoSameResource & lbOneUserWithReassign & lbFlexibleWorkflow & lbNoReopensJustAdd;
            if (!rbIsSuccess)
            {
                // Error means at least one message was added to moBaton by a failed check or by
                // the catch block.
                return CEnumerator.ReturnCode.Error;
            }
            return CEnumerator.ReturnCode.Success;
        }


        private bool IsValidTargetStage(DataTable oDtInputStages, Int32 iRunId, Int32 iRouting_Id)
        {
            // Returns false when the stage behind the given run and routing is among the stage ids
            // in oDtInputStages, and true otherwise. It throws NucleusException for non-positive
            // ids or an empty table. There is no catch, so exceptions reach the caller after
            // FINISH is logged.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            int liStageID = -1;
            int liForloop = -1;
            bool lbStageValidation = true;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);


                if (iRunId > 0 && iRouting_Id > 0 && oDtInputStages != null && oDtInputStages.Rows.Count > 0)
                {
                    // This is the stage that the given routing belongs to. Each input row is
                    // compared with it.
                    liStageID = GetStageId(iRunId, iRouting_Id);

                    for (int i = 0; i < oDtInputStages.Rows.Count; i++)
                    {
                        // Rows are checked in order. A STAGE_ID that does not parse throws, unless
                        // a match has already returned false.
                        if (!int.TryParse(oDtInputStages.Rows[i]["STAGE_ID"].ToString(), out liForloop))
                        {
                            throw new NucleusException(CMsgManager.GetMessage(
                                        CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.MSG_WorkflowManagementLogicErrorOccurred));
                        }
                        // Example: the routing is on stage 2 and the inputs are 1 and 2. The
                        // second row matches and the method returns false.
                        if (liStageID == liForloop)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    // A zero or negative run or routing id, or a null or empty table, is treated
                    // as a logic error and not as a false result.
                    throw new NucleusException(CMsgManager.GetMessage(
                                 CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.MSG_WorkflowManagementLogicErrorOccurred));
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINISH);
                oDiag = null;
            }
            return lbStageValidation;
        }
        /// <summary>
        /// Gets the routing history stg res.
        /// </summary>
        /// <param name="iRunId">The i run id.</param>
        /// <param name="iRoutingId">The i routing id.</param>
        /// <returns>Data Row</returns>
        private DataTable GetRoutingHistoryStageRes(Int32 iRunId, Int32 iRoutingId)
        {
            // Returns the first table of the GetRoutingHistoryStageRes query for one run and
            // routing. The result is never null or empty, because those cases throw.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDS = null;
            List<string> oMsgSubs = null;
            List<string> oParams = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.START);
                // Get Resource of All routing sub_id
                if (iRunId > 0 && iRoutingId > 0)
                {
                    oParams = new List<string>();
                    oParams.Add(iRunId.ToString());
                    oParams.Add(iRoutingId.ToString());
                    CDBManager oDB = new CDBManager(ref moBaton);
                    // The query takes two parameters, run id then routing id, in that order.
                    oDS = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowSQLs.GetRoutingHistoryStageRes, oParams), false);
                    if (oDS == null || oDS.Tables.Count <= 0 || oDS.Tables[0].Rows.Count == 0)
                    {
                        // No result, no tables or no rows all become the routing-info-not-found
                        // error. Its substitution list is always null here.
                        throw new NucleusException(CMsgManager.GetMessage(
                                    CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.Validation_Send_Stage_routing_Info_Not_Found, oMsgSubs, 1));
                    }
                }
                else
                {
                    throw new NucleusException(CMsgManager.GetMessage(
                                CEnumerator.Modules.Workflow, (int)CEnumerator.WorkflowException.MSG_WorkflowManagementLogicErrorOccurred));
                }
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.FINISH);

                oParams = null;
                oDiag = null;
                oMsgSubs = null;
            }
            // This line is reached only when the query returned at least one row, because every
            // other path throws before it.
            return oDS.Tables[0];
        }




        #endregion OwnAPI  
        #endregion Methods
    }
}
