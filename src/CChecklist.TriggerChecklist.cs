/*
 * Brings the stored checklist triggers of one document or task in line with the checklist rules
 * assigned to it. It first loads the assigned rules and the trigger header and item rows that
 * already exist for the object. It also checks that the object exists and reads its revision
 * number. For each rule on the Create event, the rule text is run against the object to find
 * routing ids, and for each routing it picks the checklist items and skips routings already
 * covered at the same workflow stage. It then queues new trigger headers and item rows per user,
 * copying earlier item results and attachments where the rule recurs only while active. Every
 * existing row that one of these passes still justifies is flagged IS_VALID, and the unflagged
 * headers, reminders and item rows are deleted at the end, unless some rule text failed to run.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.DirectoryServices;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

using Wrench_DataContract.Checklist;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_FileManager;
using PelvaNix;
using Wrench_MessageBank;
using static Wrench_Shared.CEnumerator.CheckList;
using static Wrench_Shared.CEnumerator.DBManager;

namespace PelvaNix
{
    public partial class CChecklist
    { 
        /// <summary>
        /// Returns Success only when every query, copy and batch completes; any failure adds a
        /// message to moBaton.Messages (or relies on the called method to do so) and returns
        /// Failure at once, leaving earlier executed batches in place. Expects OBJECT_ID and
        /// OBJECT_TYPE on the header to carry values; a missing value throws on .Value and ends up
        /// in the outer catch as the generic checklist message.
        /// </summary>
        public CEnumerator.ReturnCode TriggerChecklist(ChecklistTransactionHeader oChkListTriggerHeader)
        {
            // Starts as Failure so that every early return and the catch path report failure; only
            // the last step of the try block sets Success.
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBM = null;
            CTools oTool = null;
            DataSet odsTriggerHeader = null;
            DataSet odsTriggerHeaderMail = null;
            DataSet odsTriggerHeaderExistance = null;
            DataSet odsTriggerDetailExistance = null;
            DataSet odsCecklistRoutingId = null;
            DataSet odsDetail = null;
            DataSet odsRuleDetails = null;
            DataSet odsCheckWFIsActive = null;
            string sSQL = string.Empty;
            List<string> lstParameter = null;
            List<string> sParam = null;
            List<string> lstParam = null;
            List<SQL> oSQLCollection = null;
            // Current routing id taken from the rule result; it is also written as
            // TRIGGER_OBJECT_ID on new headers and passed to ManageTriggerUser.
            int iRoutingId = -1;
            // Workflow stage of the current routing, read from WF_RUN_STAGE_STATUS; it stays -1
            // unless an earlier trigger on a different routing is found for the rule.
            int iCheckTriggerStaus = -1;
            int iCheckWFStatus = -1;
            // Set when another routing at the same stage already holds this checklist under the
            // ANY_TIME recurring type, so no headers or items are queued for the current routing.
            bool blSkipItems = false;
            // Set when running any rule text throws; it blocks the final delete batch, because
            // triggers of an unevaluated rule were never flagged IS_VALID and would otherwise be
            // removed.
            bool blRuleNotChecked = false;
            // Earlier trigger id and item id copied from a matching participant row; both must be
            // positive before that item's attachments are copied onto the new trigger.
            int iChkListAssignHDRId = -1;
            int iCheckListTriggerObjId = -1;
            // Trigger header id for the current user and routing, either found in
            // CHECKLIST_TRIGGER_HDR or newly issued by GetNextId.
            int iChkListTriggerObjid = -1;
            int iChkListTriggerObjId = -1;
            int iTriggerObjectType = -1;
            // Revision number of the document or task, stored as OBJECT_REV_NO on new headers; for
            // object types other than IDOC and TASK no lookup runs and it stays -1.
            int iParam1 = -1;
            DataRow[] _ValidTrigger = null;
            DataSet odsRouting = null;
            DataSet odsRoutingParticipants = null;
            List<int> lstRoutingIds = null;
            // Maps each newly created trigger id to its user id so ManageTriggerUser can be called
            // after the insert batch has run.
            Dictionary<int, int> oUserTriggerList = null;
            ChecklistTriggerAttachment oTriggerAttachment = null;
            ChecklistTransaction oChecklistTransaction = null;
            try
            {
                // Entry diagnosis; the matching Exit call sits in the finally block, so it runs on
                // every return path.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                oDBM = new CDBManager(ref moBaton);

                // A null header adds checklist message 2 and returns Failure before any database
                // work.
                if(oChkListTriggerHeader is null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 2), "");
                    return iRetCode;
                }

                oSQLCollection = new List<SQL>();

                #region Get CheckList Trigger Records

                // Parameters are object id then object type, in the order the CHECKLIST_RECORDS
                // query expects; each result row is one rule assignment with RULE_ID,
                // CHECKLIST_ASSIGN_ID, CHECKLIST_ID, OBJECT_TYPE, VALIDATE_EVENT, RULE_TEXT and
                // RECURRING_TYPE.
                lstParam = new List<string>();
                lstParam.Add(oChkListTriggerHeader.OBJECT_ID.Value.ToString());
                lstParam.Add(oChkListTriggerHeader.OBJECT_TYPE.Value.ToString());

                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.CheckList.Queries.CHECKLIST_RECORDS);

                odsTriggerHeader = new DataSet();
                oSQLCollection.Add(new SQL() { Query = sSQL, Parameter = lstParam });
                odsTriggerHeader = oDBM.GetData(oSQLCollection, false);

                #endregion

                #region check if routing is participant for checklist trigger Rules

                // A fresh collection is needed because the previous one still holds the
                // CHECKLIST_RECORDS query, and GetData runs every SQL in the list.
                oSQLCollection = new List<SQL>();
                lstParam = new List<string>();
                lstParam.Add(oChkListTriggerHeader.OBJECT_ID.Value.ToString());
                lstParam.Add(oChkListTriggerHeader.OBJECT_TYPE.Value.ToString());
                // Both following queries take the object id, the object type and the literal 1 as
                // their third parameter.
                lstParam.Add(1.ToString());
                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.CheckList.Queries.CHECKLIST_RULE_RECORDS);
                oSQLCollection.Add(new SQL() { Query = sSQL, Parameter = lstParam });

                lstParam = new List<string>();
                lstParam.Add(oChkListTriggerHeader.OBJECT_ID.Value.ToString());
                lstParam.Add(oChkListTriggerHeader.OBJECT_TYPE.Value.ToString());
                lstParam.Add(1.ToString());
                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.CheckList.Queries.ACTIVE_CHECKLIST_RECORDS);
                oSQLCollection.Add(new SQL() { Query = sSQL, Parameter = lstParam });

                odsTriggerHeaderMail = new DataSet();
                // Both queries go in one call, and the code reads their results as Tables[0] for
                // existing trigger headers (matched on assign id, event, routing and user) and
                // Tables[1] for existing trigger items (matched on trigger id and item id).
                odsTriggerHeaderMail = oDBM.GetData(oSQLCollection, false);

                // IS_VALID is the flag for the final sweep; a newly added column holds DBNull,
                // whose ToString is empty and never equals "1", so every row counts as stale until
                // a later match sets it to 1.
                if (!odsTriggerHeaderMail.Tables[0].Columns.Contains("IS_VALID"))
                {
                    odsTriggerHeaderMail.Tables[0].Columns.Add("IS_VALID", typeof(System.Int32));
                }
                if (!odsTriggerHeaderMail.Tables[1].Columns.Contains("IS_VALID"))
                {
                    odsTriggerHeaderMail.Tables[1].Columns.Add("IS_VALID", typeof(System.Int32));
                }

                #endregion

                // Only IDOC and TASK objects get an existence check; a missing record adds the
                // module's own not-found message and returns Failure before any trigger is
                // touched.
                if (oChkListTriggerHeader.OBJECT_TYPE.Value == (int)CEnumerator.TxnObjectTypes.IDOC)
                {
                    #region Existance Check Doc

                    odsTriggerHeaderExistance = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerHeaderExistance, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, oChkListTriggerHeader.OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // Reads the document's INT_REV_NO into iParam1 so new trigger headers record
                    // which revision they were created against.
                    if (
                       oDBM.GetFieldValue<int>("DOC_INFO WITH(NOLOCK)", "INT_REV_NO", ref iParam1, odsTriggerHeaderExistance)
                       == CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DOCM, 258), "");
                        return iRetCode;
                    }

                    #endregion
                }
                else if (oChkListTriggerHeader.OBJECT_TYPE.Value == (int)CEnumerator.TxnObjectTypes.TASK)
                {
                    #region Existance Check WBS
                    odsTriggerHeaderExistance = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerHeaderExistance, "TASK_ID", CEnumerator.DBManager.DataTypes.Number, oChkListTriggerHeader.OBJECT_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    // Same check for a task, reading TASK_REVNO from WBS_DETAILS into iParam1.
                    if (
                        oDBM.GetFieldValue<int>("WBS_DETAILS WITH(NOLOCK)", "TASK_REVNO", ref iParam1, odsTriggerHeaderExistance)
                        == CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 515), "");
                        return iRetCode;
                    }
                    #endregion
                }

                // Supplies the TRIGGERED_ON timestamp for new headers.
                oTool = new CTools(ref moBaton);

                #region Validate and trigger 
                
                //IF need to Validate
                if (odsTriggerHeader is not null && odsTriggerHeader.Tables.Count > 0 && odsTriggerHeader.Tables[0].Rows.Count > 0)
                {
                    //Validate the Object against the Rules
                    for (int iRow = 0; iRow < odsTriggerHeader.Tables[0].Rows.Count; iRow++)
                    {
                        // Per-rule state is reset here so values from the previous rule row cannot
                        // leak into this one; lstRoutingIds in particular starts empty, so a rule
                        // that matches nothing queues no work.
                        iRoutingId = -1;
                        iChkListTriggerObjid = -1;
                        iCheckListTriggerObjId = -1;
                        iCheckTriggerStaus = -1;
                        iCheckWFStatus = -1;
                        blSkipItems = false;
                        lstRoutingIds = new List<int>();

                        // OBJECT_TYPE 0 rows are run with the IDOC item query and TASK rows with
                        // the WBS query; only rules on the Create event with non-blank RULE_TEXT
                        // are evaluated, so routing ids are collected only for Create rules.
                        if (int.Parse(odsTriggerHeader.Tables[0].Rows[iRow]["OBJECT_TYPE"].ToString()) == 0)
                        {
                            if (int.Parse(odsTriggerHeader.Tables[0].Rows[iRow]["VALIDATE_EVENT"].ToString()) == (int)CEnumerator.MessageEvent.Create
                                && odsTriggerHeader.Tables[0].Rows[iRow]["RULE_TEXT"].ToString().Trim().Length > 0)
                            {
                                #region Query To verify if it should trigger, Create event
                                lstParam = new List<string>();
                                lstParam.Add(oChkListTriggerHeader.OBJECT_ID.Value.ToString());
                                // The rule text is wrapped as " AND ( rule )" and its single
                                // quotes are swapped for a placeholder token before GetSQL builds
                                // the query from the parameter list.
                                lstParam.Add(" AND " + "( " + odsTriggerHeader.Tables[0].Rows[iRow]["RULE_TEXT"].ToString().Replace("'", "*_NCS_SINGLE_QUOTES_*") + " )");

                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.CheckList.Queries.WF_ITEMS_CREATE_ON_IDOC, lstParam);
                                odsDetail = new DataSet();
                                try
                                {
                                    // Rule text comes from stored data and may not run; the catch
                                    // flags blRuleNotChecked and moves to the next rule row rather
                                    // than failing the whole call.
                                    odsDetail = oDBM.GetData(sSQL, true);
                                }
                                catch (System.Exception Ex)
                                {
                                    blRuleNotChecked = true;
                                    continue;
                                }

                                if (odsDetail != null && odsDetail.Tables.Count > 0 && odsDetail.Tables[0].Rows.Count > 0)
                                {
                                    for (int iRouting = 0; iRouting < odsDetail.Tables[0].Rows.Count; iRouting++)
                                    {
                                        // Each row of the rule result contributes one ROUTING_ID;
                                        // duplicates are kept and would be processed twice.
                                        lstRoutingIds.Add(Convert.ToInt32(odsDetail.Tables[0].Rows[iRouting]["ROUTING_ID"].ToString()));
                                    }
                                }
                                // The fixed value 12 is written as TRIGGER_OBJECT_TYPE on new
                                // headers and passed to ManageTriggerUser; both evaluated branches
                                // set it identically.
                                iTriggerObjectType = 12;

                                #endregion
                            }
                        }
                        else if (int.Parse(odsTriggerHeader.Tables[0].Rows[iRow]["OBJECT_TYPE"].ToString()) == (int)CEnumerator.TxnObjectTypes.TASK
                            && int.Parse(odsTriggerHeader.Tables[0].Rows[iRow]["VALIDATE_EVENT"].ToString()) == (int)CEnumerator.MessageEvent.Create
                            && odsTriggerHeader.Tables[0].Rows[iRow]["RULE_TEXT"].ToString().Trim().Length > 0)
                        {
                            #region Query To verify if it should trigger, Create event
                            lstParam = new List<string>();
                            lstParam.Add(oChkListTriggerHeader.OBJECT_ID.Value.ToString());
                            lstParam.Add(" AND " + "( " + odsTriggerHeader.Tables[0].Rows[iRow]["RULE_TEXT"].ToString().Replace("'", "*_NCS_SINGLE_QUOTES_*") + " )");
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.CheckList.Queries.WF_ITEMS_CREATE_ON_WBS, lstParam);

                            odsDetail = new DataSet();
                            try
                            {
                                odsDetail = oDBM.GetData(sSQL, true);
                            }
                            catch (System.Exception Ex)
                            {
                                blRuleNotChecked = true;
                                continue;
                            }

                            if (odsDetail != null && odsDetail.Tables.Count > 0 && odsDetail.Tables[0].Rows.Count > 0)
                            {
                                for (int iRouting = 0; iRouting < odsDetail.Tables[0].Rows.Count; iRouting++)
                                {
                                    lstRoutingIds.Add(Convert.ToInt32(odsDetail.Tables[0].Rows[iRouting]["ROUTING_ID"].ToString()));
                                }
                            }
                            iTriggerObjectType = 12;
                            #endregion
                        }

                        // Everything below runs once per routing id matched by the rule;
                        // blSkipItems is reset per routing so one skipped routing does not
                        // suppress the next.
                        for (int iSiteRow = 0; iSiteRow < lstRoutingIds.Count; iSiteRow++)
                        {
                            iRoutingId = lstRoutingIds[iSiteRow];
                            blSkipItems = false;

                            //Create trigger detail if the rule applies
                            lstParam = new List<string>();
                            // The (int) casts unbox the column values and require RULE_ID to be an
                            // Int32 column, otherwise InvalidCastException reaches the outer
                            // catch.
                            lstParam.Add(((int)odsTriggerHeader.Tables[0].Rows[iRow]["RULE_ID"]).ToString());
                            lstParam.Add(odsTriggerHeader.Tables[0].Rows[iRow]["CHECKLIST_ASSIGN_ID"].ToString());

                            //Check if item(checklist and manual) not exist in routing trigger. else get items except manual
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.CheckList.Queries.CHECK_DTL_LIST_ITEM);

                            odsCecklistRoutingId = new DataSet();
                            oSQLCollection = new List<SQL>();
                            oSQLCollection.Add(new SQL() { Query = sSQL, Parameter = lstParam });

                            // An empty result moves to the item list built from
                            // CHECKLIST_ASSIGN_ID and CHECKLIST_ID; a non-empty result keeps these
                            // rows and adds the manual items to them.
                            odsCecklistRoutingId = oDBM.GetData(oSQLCollection, false);

                            if (odsCecklistRoutingId is null ||
                                odsCecklistRoutingId.Tables.Count < 1 || odsCecklistRoutingId.Tables[0].Rows.Count < 1)
                            {
                                lstParam = new List<string>();
                                lstParam.Add(odsTriggerHeader.Tables[0].Rows[iRow]["CHECKLIST_ASSIGN_ID"].ToString());
                                lstParam.Add(odsTriggerHeader.Tables[0].Rows[iRow]["CHECKLIST_ID"].ToString());

                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.CheckList.Queries.GET_DIS_NON_CHECK_LST_ITEM);
                                oSQLCollection = new List<SQL>();
                                odsCecklistRoutingId = new DataSet();
                                oSQLCollection.Add(new SQL() { Query = sSQL, Parameter = lstParam });
                                odsCecklistRoutingId = oDBM.GetData(oSQLCollection, true);
                            }
                            else
                            {
                                lstParam = new List<string>();
                                lstParam.Add(odsTriggerHeader.Tables[0].Rows[iRow]["CHECKLIST_ASSIGN_ID"].ToString());
                                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.CheckList.Queries.GET_MNUAL_LIST_ITEM);
                                oSQLCollection = new List<SQL>();
                                odsDetail = new DataSet();
                                oSQLCollection.Add(new SQL() { Query = sSQL, Parameter = lstParam });
                                odsDetail = oDBM.GetData(oSQLCollection, false);
                                if (odsDetail is not null && odsDetail.Tables.Count > 0 && odsDetail.Tables[0].Rows.Count > 0)
                                {
                                    // DataSet.Merge matches tables by name, and only Tables[0] of
                                    // odsCecklistRoutingId is read further down, so the manual
                                    // rows join the item list only when the table names agree.
                                    odsCecklistRoutingId.Merge(odsDetail.Tables[0]);
                                }
                            }

                            // With no items there is nothing to trigger, so the routing is skipped
                            // without creating a header.
                            if (odsCecklistRoutingId is not null && odsCecklistRoutingId.Tables.Count >= 1 && odsCecklistRoutingId.Tables[0].Rows.Count >= 1)
                            {
                                //Check if any record is existing for this rule in template have a corresponding records in the trigger table.
                                lstParam = new List<string>();
                                lstParam.Add(odsTriggerHeader.Tables[0].Rows[iRow]["CHECKLIST_ASSIGN_ID"].ToString());
                                lstParam.Add(((int)odsTriggerHeader.Tables[0].Rows[iRow]["VALIDATE_EVENT"]).ToString());
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.CheckList.Queries.CHECK_TRIGGERED);
                                oSQLCollection = new List<SQL>();
                                odsCheckWFIsActive = new DataSet();
                                oSQLCollection.Add(new SQL() { Query = sSQL, Parameter = lstParam });
                                // Returns the triggers already made for this assignment and event;
                                // each TRIGGER_OBJECT_ID is the routing id that trigger was
                                // created on.
                                odsCheckWFIsActive = oDBM.GetData(oSQLCollection, true);

                                if (odsCheckWFIsActive is not null && odsCheckWFIsActive.Tables.Count > 0 && odsCheckWFIsActive.Tables[0].Rows.Count > 0)
                                {
                                    for (int iRoutingRow = 0; iRoutingRow < odsCheckWFIsActive.Tables[0].Rows.Count; iRoutingRow++)
                                    {
                                        {
                                            int.TryParse(odsCheckWFIsActive.Tables[0].Rows[iRoutingRow]["TRIGGER_OBJECT_ID"].ToString(), out iCheckListTriggerObjId);

                                            // Only triggers on a different routing are compared;
                                            // the Create test always passes here, because routing
                                            // ids are collected only for Create rules.
                                            if (
                                                    (iRoutingId != iCheckListTriggerObjId) &&
                                                    ((int)odsTriggerHeader.Tables[0].Rows[iRow]["VALIDATE_EVENT"] == (int)CEnumerator.MessageEvent.Create)
                                              )
                                            {
                                                //Check if trigger wf instance status is active or not. 

                                                odsTriggerHeaderExistance = new DataSet();
                                                // Reads the current stage of the routing being
                                                // processed; a failed lookup adds Workflow message 3
                                                // and returns Failure.
                                                Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerHeaderExistance, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Number, iRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                                if (
                                                    oDBM.GetFieldValue<int>("WF_RUN_STAGE_STATUS WITH(NOLOCK)", "STAGE_ID", ref iCheckTriggerStaus, odsTriggerHeaderExistance)
                                                    == CEnumerator.ReturnCode.Failure)
                                                {
                                                    lstParameter = new List<string>();
                                                    lstParameter.Add("Workflow");
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 3, lstParameter), "");
                                                    return iRetCode;
                                                }

                                                odsTriggerHeaderExistance = new DataSet();
                                                // Reads the current stage of the routing that
                                                // already holds a trigger for this checklist, with
                                                // the same failure handling.
                                                Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerHeaderExistance, "ROUTING_ID", CEnumerator.DBManager.DataTypes.Number, iCheckListTriggerObjId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                                if (
                                                    oDBM.GetFieldValue<int>("WF_RUN_STAGE_STATUS WITH(NOLOCK)", "STAGE_ID", ref iCheckWFStatus, odsTriggerHeaderExistance)
                                                    == CEnumerator.ReturnCode.Failure)
                                                {
                                                    lstParameter = new List<string>();
                                                    lstParameter.Add("Workflow");
                                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workflow, 3, lstParameter), "");
                                                    return iRetCode;
                                                }

                                                // Example: the current routing and the earlier
                                                // routing are both at stage 4. Under ANY_TIME the
                                                // items are skipped for the current routing; any
                                                // other recurring type still triggers, and the loop
                                                // stops at the first equal stage either way.
                                                if (iCheckWFStatus == iCheckTriggerStaus)
                                                {
                                                    if (int.Parse(odsTriggerHeader.Tables[0].Rows[iRow]["RECURRING_TYPE"].ToString()) == (int)CEnumerator.TriggerRecurringType.ANY_TIME)
                                                    {
                                                        blSkipItems = true;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                if (!blSkipItems)
                                {

                                    // The trigger users are loaded only for Create rules, which
                                    // are the only rules that reach this point.
                                    if ((int)odsTriggerHeader.Tables[0].Rows[iRow]["VALIDATE_EVENT"] == (int)CEnumerator.MessageEvent.Create)
                                    {
                                        lstParam = new List<string>();
                                        lstParam.Add(iRoutingId.ToString());
                                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.CheckList.Queries.GET_TRIGGER_USER);
                                        oSQLCollection = new List<SQL>();
                                        odsRuleDetails = new DataSet();
                                        oSQLCollection.Add(new SQL() { Query = sSQL, Parameter = lstParam });
                                        odsRuleDetails = oDBM.GetData(oSQLCollection, false);
                                    }

                                    // Each user row yields one trigger header per user on this
                                    // routing; sParam collects the insert statements for the
                                    // routing and oUserTriggerList the new headers.
                                    if (odsRuleDetails is not null && odsRuleDetails.Tables.Count > 0 && odsRuleDetails.Tables[0].Rows.Count > 0)
                                    {
                                        sParam = new List<string>();
                                        oUserTriggerList = new Dictionary<int, int>();
                                        for (int iRoutingRow = 0; iRoutingRow < odsRuleDetails.Tables[0].Rows.Count; iRoutingRow++)
                                        {
                                            iChkListTriggerObjid = 0;

                                            // Flags the existing header for this assignment,
                                            // event, routing and user as still valid so the final
                                            // sweep keeps it; ISNULL maps a header without a user
                                            // to user id 0.
                                            _ValidTrigger = odsTriggerHeaderMail.Tables[0].Select("CHECKLIST_ASSIGN_ID = " + ((int)odsTriggerHeader.Tables[0].Rows[iRow]["CHECKLIST_ASSIGN_ID"])
                                                                                          + " AND VALIDATE_EVENT = " + ((int)odsTriggerHeader.Tables[0].Rows[iRow]["VALIDATE_EVENT"])
                                                                                          + " AND TRIGGER_OBJECT_ID = "
                                                                                                        + ((int)odsRuleDetails.Tables[0].Rows[iRoutingRow]["TRIGGER_OBJECT_ID"])
                                                                                          + " AND ISNULL( TRIGGERED_USER_ID,0) = "
                                                                                                + ((int)odsRuleDetails.Tables[0].Rows[iRoutingRow]["USER_ID"]));
                                            if (_ValidTrigger is not null && _ValidTrigger.Length > 0)
                                            {
                                                for (int j = 0; j < _ValidTrigger.Length; j++)
                                                {
                                                    _ValidTrigger[j]["IS_VALID"] = 1;
                                                }
                                            }

                                            // Provisional value only; the CHECKLIST_TRIGGER_HDR
                                            // lookup below overwrites it with the existing trigger
                                            // id, or 0 when the lookup fails.
                                            int.TryParse(odsRuleDetails.Tables[0].Rows[iRoutingRow]["TRIGGER_OBJECT_ID"].ToString(), out iChkListTriggerObjid);

                                            // For ONLY_IN_ACTIVE rules, the user's earlier item
                                            // results on this routing at the current stage are
                                            // fetched, so that new items can take over their
                                            // status, remarks, result and attachments.
                                            if ((int.Parse(odsTriggerHeader.Tables[0].Rows[iRow]["RECURRING_TYPE"].ToString()) == (int)CEnumerator.TriggerRecurringType.ONLY_IN_ACTIVE
                                                && int.Parse(odsTriggerHeader.Tables[0].Rows[iRow]["VALIDATE_EVENT"].ToString()) == (int)CEnumerator.MessageEvent.Create))
                                            {
                                                lstParam = new List<string>();
                                                lstParam.Add(iRoutingId.ToString());
                                                lstParam.Add(iCheckTriggerStaus.ToString());
                                                lstParam.Add(((int)odsRuleDetails.Tables[0].Rows[iRoutingRow]["USER_ID"]).ToString());

                                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.CheckList.Queries.CHK_CUR_USER_TRIGGER);

                                                odsRoutingParticipants = new DataSet();
                                                oSQLCollection = new List<SQL>();
                                                oSQLCollection.Add(new SQL() { Query = sSQL, Parameter = lstParam });
                                                odsRoutingParticipants = oDBM.GetData(oSQLCollection, false);
                                            }

                                            //Check if same CheckList is already triggered for the same Object
                                            odsTriggerHeaderExistance = new DataSet();
                                            // Looks for a trigger header already made for the same
                                            // assignment, user and routing, so reruns reuse it
                                            // instead of creating a second header.
                                            Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerHeaderExistance, "CHECKLIST_ASSIGN_ID", CEnumerator.DBManager.DataTypes.Number, odsTriggerHeader.Tables[0].Rows[iRow]["CHECKLIST_ASSIGN_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            // A USER_ID of 0 matches headers stored with no user,
                                            // which is how new headers are written when the user
                                            // id is not positive.
                                            Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerHeaderExistance, "ISNULL( TRIGGERED_USER_ID,0)", CEnumerator.DBManager.DataTypes.Number, odsRuleDetails.Tables[0].Rows[iRoutingRow]["USER_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                            Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerHeaderExistance, "TRIGGER_OBJECT_ID", CEnumerator.DBManager.DataTypes.Number, iRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                            if (
                                                oDBM.GetFieldValue<int>("CHECKLIST_TRIGGER_HDR", "CHECKLIST_TRIGGER_ID", ref iChkListTriggerObjid, odsTriggerHeaderExistance)
                                                == CEnumerator.ReturnCode.Failure)
                                            {
                                                // Not triggered yet on this routing for this user: a new trigger is made below.
                                                iChkListTriggerObjid = 0;
                                            }

                                            // Only a missing header gets a new id and an insert;
                                            // an existing header keeps its id, and its items are
                                            // still checked below so missing ones are added.
                                            if (iChkListTriggerObjid < 1)
                                            {
                                                // The id is taken up front so that detail rows,
                                                // attachments and oUserTriggerList can refer to it
                                                // before the insert batch runs.
                                                iChkListTriggerObjid = GetNextId(CEnumerator.Checklist.Identifiers.check_list_tigger, 1);
                                                odsTriggerHeaderExistance = new DataSet();
                                                Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerHeaderExistance, "CHECKLIST_TRIGGER_ID", CEnumerator.DBManager.DataTypes.Number, iChkListTriggerObjid.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                                Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerHeaderExistance, "CHECKLIST_ASSIGN_ID", CEnumerator.DBManager.DataTypes.Number, odsTriggerHeader.Tables[0].Rows[iRow]["CHECKLIST_ASSIGN_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                                //Row exists with no check_status means not executed.

                                                Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerHeaderExistance, "CHECKLIST_STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.ChecklistExecutionStatus.ChecklistNotExecuted).ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                                // Example: a document with INT_REV_NO 3 produces
                                                // OBJECT_REV_NO 3; for object types without an
                                                // existence check the value written is -1.
                                                Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerHeaderExistance, "OBJECT_REV_NO", CEnumerator.DBManager.DataTypes.Number, iParam1.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                                // TRIGGERED_USER_ID is written only for a positive
                                                // user id; otherwise the column is left out, which
                                                // pairs with the ISNULL(...,0) match used in the
                                                // lookup.
                                                if (odsRuleDetails.Tables[0].Rows[iRoutingRow]["USER_ID"] != DBNull.Value &&
                                                    odsRuleDetails.Tables[0].Rows[iRoutingRow]["USER_ID"].ToString().Length > 0 &&
                                                  ((Convert.ToInt32(odsRuleDetails.Tables[0].Rows[iRoutingRow]["USER_ID"])) > 0))
                                                {
                                                    Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerHeaderExistance, "TRIGGERED_USER_ID", CEnumerator.DBManager.DataTypes.Number, odsRuleDetails.Tables[0].Rows[iRoutingRow]["USER_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                                }

                                                Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerHeaderExistance, "TRIGGERED_ON", CEnumerator.DBManager.DataTypes.Date, oTool.GetDate(CEnumerator.TimeAccuracy.Datetime, false).ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                                // Every recurring type other than ANY_TIME marks the
                                                // header with RECURRING_ENTRY 1; ANY_TIME headers
                                                // leave the column out.
                                                if (int.Parse(odsTriggerHeader.Tables[0].Rows[iRow]["RECURRING_TYPE"].ToString()) != (int)CEnumerator.TriggerRecurringType.ANY_TIME)
                                                {
                                                    Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerHeaderExistance, "RECURRING_ENTRY", CEnumerator.DBManager.DataTypes.Number, "1", CEnumerator.DBManager.DBOperators.Equal);
                                                }

                                                Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerHeaderExistance, "TRIGGER_OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Number, iTriggerObjectType.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                                Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerHeaderExistance, "TRIGGER_OBJECT_ID", CEnumerator.DBManager.DataTypes.Number, iRoutingId.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                                Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerHeaderExistance, "VALIDATE_EVENT", CEnumerator.DBManager.DataTypes.Number, ((int)odsTriggerHeader.Tables[0].Rows[iRow]["VALIDATE_EVENT"]).ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                                // The header statement is queued rather than run, so
                                                // it executes in the same batch as the item rows of
                                                // this routing.
                                                sParam.Add(Wrench_SQLBank.CSQLManager.GetSQL("CHECKLIST_TRIGGER_HDR", odsTriggerHeaderExistance));

                                                // Dictionary.Add throws on a repeated trigger id;
                                                // the outer catch would then report it as a general
                                                // checklist error.
                                                oUserTriggerList.Add(iChkListTriggerObjid, Convert.ToInt32(odsRuleDetails.Tables[0].Rows[iRoutingRow]["USER_ID"]));
                                            }

                                            if (odsCecklistRoutingId != null && odsCecklistRoutingId.Tables.Count > 0 && odsCecklistRoutingId.Tables[0].Rows.Count > 0)
                                            {
                                                // A new transaction object is built per user, so
                                                // attachments collected for one user's trigger are
                                                // never sent with another user's.
                                                oChecklistTransaction = new ChecklistTransaction();
                                                oChecklistTransaction.checklistTransactionHeader = new ChecklistTransactionHeader();
                                                oChecklistTransaction.checklistTriggerAttachments = new List<ChecklistTriggerAttachment>();

                                                oChecklistTransaction.checklistTransactionHeader.CHECKLIST_TRIGGER_ID = iChkListTriggerObjid;
                                                oChecklistTransaction.checklistTransactionHeader.OPERATION_ID = (int)CEnumerator.DMS_CL_TRANSACTION_OPERATION.Global;

                                                for (int iCheckListItemRow = 0; iCheckListItemRow < odsCecklistRoutingId.Tables[0].Rows.Count; iCheckListItemRow++)
                                                {
                                                    iChkListAssignHDRId = -1;
                                                    iChkListTriggerObjId = -1;

                                                    // Flags the existing item row of this trigger and
                                                    // item as valid so the final sweep keeps it.
                                                    _ValidTrigger = odsTriggerHeaderMail.Tables[1].Select("CHECKLIST_TRIGGER_ID =" + iChkListTriggerObjid + " AND CHECKLIST_ITEM_ID = " + odsCecklistRoutingId.Tables[0].Rows[iCheckListItemRow]["CHECKLIST_ITEM_ID"]);

                                                    if (_ValidTrigger is not null && _ValidTrigger.Length > 0)
                                                    {
                                                        for (int j = 0; j < _ValidTrigger.Length; j++)
                                                        {
                                                            _ValidTrigger[j]["IS_VALID"] = 1;
                                                        }
                                                    }
                                                    //Addign the checklist items to the new routing

                                                    #region Check for if duplicate trigger is there then also dont trigger items

                                                    odsTriggerDetailExistance = new DataSet();
                                                    Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerDetailExistance, "CHECKLIST_TRIGGER_ID",
                                                        CEnumerator.DBManager.DataTypes.Number, iChkListTriggerObjid.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                                    Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerDetailExistance, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.Number,
                                                        odsCecklistRoutingId.Tables[0].Rows[iCheckListItemRow]["CHECKLIST_ITEM_ID"].ToString(),
                                                        CEnumerator.DBManager.DBOperators.Equal);

                                                    #endregion

                                                    // Items already present on the trigger are not
                                                    // inserted again, and their attachments are not
                                                    // copied, since the ids used for copying are set
                                                    // only inside this block.
                                                    if (oDBM.GetRowCount("CHECKLIST_TRIGGER_DTL", "CHECKLIST_ITEM_ID", odsTriggerDetailExistance) < 1)
                                                    {
                                                        #region Insert trigger Item details

                                                        odsTriggerDetailExistance = new DataSet();

                                                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerDetailExistance, "CHECKLIST_TRIGGER_ID",
                                                             CEnumerator.DBManager.DataTypes.Number, iChkListTriggerObjid.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerDetailExistance, "CHECKLIST_ITEM_ID", CEnumerator.DBManager.DataTypes.Number,
                                                            odsCecklistRoutingId.Tables[0].Rows[iCheckListItemRow]["CHECKLIST_ITEM_ID"].ToString(),
                                                            CEnumerator.DBManager.DBOperators.Equal);

                                                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerDetailExistance, "PARENT_ITEM_ID", CEnumerator.DBManager.DataTypes.Number,
                                                            odsCecklistRoutingId.Tables[0].Rows[iCheckListItemRow]["PARENT_ITEM_ID"].ToString(),
                                                            CEnumerator.DBManager.DBOperators.Equal);

                                                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerDetailExistance, "IS_ACTIVE", CEnumerator.DBManager.DataTypes.Number,
                                                            "1", CEnumerator.DBManager.DBOperators.Equal);

                                                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerDetailExistance, "MANUAL_ITEM_DESCRIPTION", CEnumerator.DBManager.DataTypes.String,
                                                            odsCecklistRoutingId.Tables[0].Rows[iCheckListItemRow]["MANUAL_ITEM_DESCRIPTION"].ToString(),
                                                            CEnumerator.DBManager.DBOperators.Equal);

                                                        //RuleId for mapping document and items
                                                        Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerDetailExistance, "RULE_ID", CEnumerator.DBManager.DataTypes.Number,
                                                        odsTriggerHeader.Tables[0].Rows[iRow]["RULE_ID"].ToString(),
                                                        CEnumerator.DBManager.DBOperators.Equal);


                                                        //if Recurring entry only
                                                        if (int.Parse(odsTriggerHeader.Tables[0].Rows[iRow]["RECURRING_TYPE"].ToString()) == (int)CEnumerator.TriggerRecurringType.ONLY_IN_ACTIVE
                                                            && odsRoutingParticipants.Tables[0].Rows.Count > 0)
                                                        {
                                                            //copy the previous row's info to record
                                                            DataRow[] _Selected = odsRoutingParticipants.Tables[0].Select("CHECKLIST_ITEM_ID = " + odsCecklistRoutingId.Tables[0].Rows[iCheckListItemRow]["CHECKLIST_ITEM_ID"].ToString());
                                                            if (_Selected is not null && _Selected.Length > 0)
                                                            {

                                                                Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerDetailExistance, "ITEM_STATUS", CEnumerator.DBManager.DataTypes.Number, _Selected[0]["ITEM_STATUS"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                                                Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerDetailExistance, "ITEM_REMARKS", CEnumerator.DBManager.DataTypes.String, _Selected[0]["ITEM_REMARKS"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                                                Wrench_SQLBank.CSQLManager.MakeParm(ref odsTriggerDetailExistance, "CHECK_RESULT", CEnumerator.DBManager.DataTypes.Number, _Selected[0]["CHECK_RESULT"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                                                int.TryParse(_Selected[0]["CHECKLIST_TRIGGER_ID"].ToString(), out iChkListAssignHDRId);
                                                                int.TryParse(_Selected[0]["CHECKLIST_ITEM_ID"].ToString(), out iChkListTriggerObjId);
                                                            }
                                                        }

                                                        sParam.Add(Wrench_SQLBank.CSQLManager.GetSQL("CHECKLIST_TRIGGER_DTL", odsTriggerDetailExistance));

                                                        #endregion
                                                    }

                                                    #region  move the attachments to the trigger items
                                                    // Both ids are reset to -1 for each item, so
                                                    // attachments are copied only when a participant row
                                                    // matched this item.
                                                    if (iChkListAssignHDRId > 0 && iChkListTriggerObjId > 0)
                                                    {
                                                        lstParam = new List<string>();

                                                        lstParam.Add(iChkListAssignHDRId.ToString());
                                                        lstParam.Add(iChkListTriggerObjId.ToString());

                                                        //check if original document is there or not
                                                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.CheckList.Queries.GET_CHECKLIST_ITEM_DOCUMENT);
                                                        oSQLCollection = new List<SQL>();
                                                        odsRouting = new DataSet();
                                                        oSQLCollection.Add(new SQL() { Query = sSQL, Parameter = lstParam });
                                                        // Lists the files attached to the earlier trigger's
                                                        // item; each one is copied into a new file rather
                                                        // than shared.
                                                        odsRouting = oDBM.GetData(oSQLCollection, false);

                                                        if (odsRouting is not null && odsRouting.Tables.Count > 0 && odsRouting.Tables[0].Rows.Count > 0)
                                                        {
                                                            //Create new version of the original document
                                                            for (int iDoc = 0; iDoc < odsRouting.Tables[0].Rows.Count; iDoc++)
                                                            {
                                                                int iFileId = -1, iFileId2 = -1;

                                                                CDocument oDoc = new CDocument(ref moBaton);

                                                                int.TryParse(odsRouting.Tables[0].Rows[iDoc]["FILE_ID"].ToString(), out iFileId);

                                                                // A failed copy returns Failure immediately, before
                                                                // this routing's queued header and item statements
                                                                // have run.
                                                                if (oDoc.CopyVaultToVault(iFileId,
                                                                    moBaton.iServerId,
                                                                    ref iFileId2,
                                                                    CEnumerator.Document.DocumentType.CHECKLIST_ATTACHMENT, "", true, CEnumerator.Document.FileOperation.Copy)
                                                                    == CEnumerator.ReturnCode.Failure)
                                                                {
                                                                    iRetCode = CEnumerator.ReturnCode.Failure;
                                                                    return iRetCode;
                                                                }

                                                                // Records the copied file against the new trigger
                                                                // and item; these records are saved together after
                                                                // the item loop.
                                                                oTriggerAttachment = new ChecklistTriggerAttachment();
                                                                oTriggerAttachment.OPERATION_ID = (int)CEnumerator.DMS_CL_TRANSACTION_OPERATION.ChecklistTriggerAttachment;
                                                                oTriggerAttachment.CHECKLIST_TRIGGER_ID = iChkListTriggerObjid;
                                                                oTriggerAttachment.CHECKLIST_ITEM_ID = (int)odsCecklistRoutingId.Tables[0].Rows[iCheckListItemRow]["CHECKLIST_ITEM_ID"];
                                                                oTriggerAttachment.FILE_ID = iFileId2;

                                                                oChecklistTransaction.checklistTriggerAttachments.Add(oTriggerAttachment);
                                                            }
                                                        }
                                                    }
                                                    #endregion
                                                }
                                                if (oChecklistTransaction is not null && oChecklistTransaction.checklistTriggerAttachments is not null && oChecklistTransaction.checklistTriggerAttachments.Count > 0)
                                                {
                                                    // Attachment records are saved before ExecuteSQL
                                                    // runs the queued header and item statements for
                                                    // this routing.
                                                    if (AddChecklistTriggerAttachment(oChecklistTransaction) == CEnumerator.ReturnCode.Failure)
                                                    {
                                                        return iRetCode;
                                                    }
                                                }
                                            }
                                        }
                                        // Runs this routing's header and item statements as one
                                        // batch after all its users are processed; an empty list
                                        // means every header and item already existed.
                                        if (oDBM.ExecuteSQL(sParam) == CEnumerator.ReturnCode.Failure)
                                        {
                                            return iRetCode;
                                        }
                                        // ManageTriggerUser is called only for headers created in
                                        // this pass, with the routing id, the trigger object type
                                        // and the user id; the first failure stops the method.
                                        foreach (var kvp in oUserTriggerList)
                                        {
                                            if (ManageTriggerUser(kvp.Key, iRoutingId, iTriggerObjectType, kvp.Value) == CEnumerator.ReturnCode.Failure)
                                            {
                                                return iRetCode;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
                #endregion
                #region Handle remainder dates triggers   

                // The sweep runs after every rule is processed, so a row kept by any rule
                // survives; its deletes are gathered into one collection and executed once.
                oSQLCollection = new List<SQL>();

                if (odsTriggerHeaderMail != null && odsTriggerHeaderMail.Tables.Count > 1 && odsTriggerHeaderMail.Tables[1].Rows.Count > 0)
                {
                    for (int iRow = 0; iRow < odsTriggerHeaderMail.Tables[1].Rows.Count; iRow++)
                    {
                        // Item rows that no rule matched in this pass are deleted by trigger id
                        // and item id.
                        if (!odsTriggerHeaderMail.Tables[1].Rows[iRow]["IS_VALID"].ToString().Equals("1"))
                        {
                            lstParam = new List<string>();
                            lstParam.Add(odsTriggerHeaderMail.Tables[1].Rows[iRow]["CHECKLIST_TRIGGER_ID"].ToString());
                            lstParam.Add(odsTriggerHeaderMail.Tables[1].Rows[iRow]["CHECKLIST_ITEM_ID"].ToString());
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.CheckList.Queries.DELETE_CHL_TRIGGER_DTL);
                            oSQLCollection.Add(new SQL() { Query = sSQL, Parameter = lstParam });
                        }
                    }
                }
                if (odsTriggerHeaderMail != null && odsTriggerHeaderMail.Tables.Count > 0 && odsTriggerHeaderMail.Tables[0].Rows.Count > 0)
                {
                    for (int iRow = 0; iRow < odsTriggerHeaderMail.Tables[0].Rows.Count; iRow++)
                    {
                        // For each header that no rule matched, its reminder rows are queued ahead
                        // of the header itself, so they are deleted first in the batch.
                        if (!odsTriggerHeaderMail.Tables[0].Rows[iRow]["IS_VALID"].ToString().Equals("1"))
                        {
                            lstParam = new List<string>();
                            lstParam.Add(odsTriggerHeaderMail.Tables[0].Rows[iRow]["CHECKLIST_TRIGGER_ID"].ToString());

                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.CheckList.Queries.DELETE_CHL_TRIGGER_REMINDER);
                            oSQLCollection.Add(new SQL() { Query = sSQL, Parameter = lstParam });

                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CHECKLIST, (int)CEnumerator.CheckList.Queries.DELETE_CHL_TRIGGER_HDR);
                            oSQLCollection.Add(new SQL() { Query = sSQL, Parameter = lstParam });
                        }
                    }
                }
                // The sweep is skipped entirely if any rule text failed to run, since a skipped
                // rule never flagged its triggers and they would look stale.
                if (!blRuleNotChecked && oSQLCollection != null && oSQLCollection.Count > 0)
                {
                    if (oDBM.ExecuteSQL(oSQLCollection) == CEnumerator.ReturnCode.Failure)
                    {
                        return iRetCode;
                    }
                }
                #endregion   

                // Success is reached only after the evaluation loop and the sweep both finish
                // without an early return.
                iRetCode = CEnumerator.ReturnCode.Success;
            }
            catch (System.Exception Ex)
            {
                // Any exception, including failed casts or parses of column values, becomes
                // checklist message 1 carrying the exception text, and the method returns the
                // initial Failure.
                sParam = new List<string>();
                sParam.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CHECKLIST, 1, sParam), "");
            }
            finally
            {
                // The Exit diagnosis runs on every path; the references are then cleared.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                oDiag = null;
                oDBM = null;
                oTool = null;
                odsTriggerHeader = null;
                odsTriggerHeaderMail = null;
                odsTriggerHeaderExistance = null;
                odsTriggerDetailExistance = null;
                odsCecklistRoutingId = null;
                odsDetail = null;
                odsRuleDetails = null;
                odsCheckWFIsActive = null;
                odsRoutingParticipants = null;
                _ValidTrigger = null;
                sParam = null;
                lstParameter = null;
                lstParam = null;
                oSQLCollection = null;
            }
            return iRetCode;
        }
    }
}
