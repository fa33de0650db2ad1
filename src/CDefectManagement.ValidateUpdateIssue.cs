/*
 * Checks a requested update to an existing defect issue before it is saved, and returns Success
 * only when every check passes. It first loads the stored issue's status, creator, approver and
 * order. From these, the order's ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE setting, closure-user
 * membership and a security check, it decides whether the current user may edit the issue. It then
 * checks header fields against master tables, checks the resolve, closure and notification user
 * lists, documents and related tasks by their operation codes, and finally checks custom
 * properties. Most failures add a server-error message to moBaton.Messages and clear boNoError, so
 * later checks still run and several reasons reach the caller together; the gravest ones return
 * Failure at once.
 */
#region Namepaces

using System;
using System.Linq;
using System.Data;
using System.Linq.Expressions;
using System.Collections.Generic;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_DataContract.DefectManagement;
using Wrench_DataContract.Utilities;

using Wrench_SQLBank;

using Wrench_MessageBank;

using Newtonsoft.Json;
using System.Data.SqlClient;
using Wrench_FileManager;
#endregion

namespace PelvaNix
{
    public partial class CDefectManagement
    {
        #region 

        /// <summary>
        /// Returns Failure whenever any check fails, and the reasons are left in moBaton.Messages
        /// for the caller. The input must carry an issueHeader whose ISSUE_ID has a value. Reading
        /// .Value on a null ISSUE_ID throws, and the catch block turns that into a generic error
        /// message.
        /// </summary>
        public CEnumerator.ReturnCode ValidateUpdateIssue(IssueList oIssueList)
        {
            #region Local Variables
            // Starts as Failure so that every early return reports failure without setting it
            // again. Only the final boNoError test switches it to Success.
            CEnumerator.ReturnCode retVal = CEnumerator.ReturnCode.Failure;
            // The diagnostics object shares the baton. It is given the Business trigger on entry,
            // and the finally block gives it the Exit trigger on every way out.
            CDiagnostics diaLog = new CDiagnostics(ref this.moBaton);
            CDBManager dbManager = null;
            DataSet oResult = null;
            List<string> paramValues = null;
            List<string> errors = null;
            CUtility utility = new CUtility(ref this.moBaton);
            DataSet modulesetting = null;
            // Collects soft failures. A check that sets this to false lets validation go on, so
            // one call can report several problems instead of stopping at the first.
            bool boNoError = true;

            // Holds the stored ISSUE_STATUS once it is parsed further down. All later status rules
            // compare against this value, not against anything sent in the request.
            int iStatus = -1;
            int count1 = -1;
            int opCount = -1;
            // Reused as the comma-separated id list passed to the set-based validation queries for
            // users, documents and tasks.
            string alldocids = string.Empty;
            string sQry = string.Empty;
            // The stored issue's order. It is the fallback wherever the request header leaves
            // ORDER_ID without a value.
            int iOrderId = -1;
            int approverId = -1;
            // Receives ORDER_SETTINGS.ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE for the issue's order.
            // Only the value 1 is treated as the setting being on; any other value, including the
            // initial -1, is treated as off.
            int allowReassign = -1;
            DataSet oIssueDetails = null;
            string taskids = string.Empty;
            List<SQL> allSQL = null;
            // Holds the CNT returned by the milestone task queries. It is compared with the number
            // of task ids sent, to tell whether every id matched.
            int currtaskcnt = -1;
            CCustomProperties _objCCustomProperty = null;
            DataSet ds_CustomProperties = new DataSet();
            DataRow dr_Properties = null;
            // Receives the GENO_KEY passed to the mandatory custom property check when the request
            // carries no custom properties.
            int genotype = -1;
            #endregion

            try
            {
                #region Validation

                diaLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Business);
                // One database manager serves most lookups. Several blocks below replace it with a
                // fresh instance just before their set-based query.
                dbManager = new CDBManager(ref this.moBaton);

                CTools oTools = new CTools(ref this.moBaton);

                #region issueinfo validatetions
                
                // A null request cannot be checked at all, so it returns Failure before any member
                // of the list is read.
                if(oIssueList == null)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.Base.Input_Cannot_Be_Blank, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                    return retVal;
                }

                paramValues = new List<string>();
                // The issue id is the only parameter of the ValidateIssue query that loads the
                // stored issue.
                paramValues.Add(oIssueList.issueHeader.ISSUE_ID.Value.ToString());
                oResult = new DataSet();

                // FilterFields narrows the result to the four columns read below: status, creator,
                // approver and order.
                oResult = dbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.ValidateIssue, paramValues), "ISSUE_STATUS,CREATED_BY,APPROVER,ORDER_ID"),false);
                // No row means no stored issue with this id. Nothing else can be checked, so it
                // returns Failure at once.
                if (oResult == null || oResult.Tables.Count < 1 || oResult.Tables[0].Rows.Count < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.IssueDoesNotExists, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                    return retVal;
                }
                iStatus = -1;              
                // int.TryParse writes 0 when the text does not parse. A DBNull ORDER_ID, whose
                // ToString is empty, therefore gives iOrderId = 0 instead of keeping -1.
                int.TryParse(oResult.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                // Parsed the same way, so an empty stored APPROVER becomes 0. The comparison with
                // moBaton.iUserId below then only succeeds for a user whose id is 0.
                int.TryParse(oResult.Tables[0].Rows[0]["APPROVER"].ToString(),out approverId); // user id

                modulesetting = new DataSet();
                // The order setting is read for the stored order id, not for any ORDER_ID sent in
                // the header.
                CSQLManager.MakeParm(ref modulesetting, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                dbManager.GetFieldValue("ORDER_SETTINGS", "ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE", ref allowReassign, modulesetting);

                // Edit permission gate. The stored approver skips this whole gate. Any other user
                // who is listed in ISSUE_CLOSURE_USERS for this issue also passes, because the
                // inner checks only run when that lookup finds no row.
                if (approverId != moBaton.iUserId)
                {
                    modulesetting = new DataSet();
                    CSQLManager.MakeParm(ref modulesetting, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueList.issueHeader.ISSUE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref modulesetting, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (dbManager.GetRowCount("ISSUE_CLOSURE_USERS", "ISSUE_ID", modulesetting) < 1)
                    {
                        // For a user who is neither approver nor closure user: with reassignment
                        // off and the issue not Active, the edit is refused softly. Example:
                        // allowReassign = -1 and a Resolved issue leads to NotATaskClosureUser.
                        // With reassignment on, or an Active issue, control moves to the creator
                        // test instead.
                        if (allowReassign!=1 && Convert.ToInt32(oResult.Tables[0].Rows[0]["ISSUE_STATUS"]) != (int)CEnumerator.DefectManagement.IssueStatus.Active)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.NotATaskClosureUser, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                            boNoError = false;
                        }
                        else if (Convert.ToInt32(oResult.Tables[0].Rows[0]["CREATED_BY"]) != moBaton.iUserId)
                        {
                            CSecurity oSecurity = new CSecurity(ref this.moBaton);
                            if (oSecurity.CheckSecurity(CEnumerator.Objects.DEFECT, oIssueList.issueHeader.ISSUE_ID.Value, CEnumerator.IssueList.Security.Edit, this.moBaton.msLoginName) != CEnumerator.SecurityAccess.Granted)
                            {
                                return retVal;
                            }
                        }
                    }
                }

                // The status is parsed from the same stored row read by the permission gate. The
                // Closed, Active, Resolved and Referred rules below all test this one value.
                int.TryParse(oResult.Tables[0].Rows[0]["ISSUE_STATUS"].ToString(), out iStatus);
                // A closed issue may be edited only by its closure users, and that edit may not
                // touch the resolve or closure user lists. Each of these three rules returns
                // Failure at once instead of collecting further messages.
                if (iStatus == (int)CEnumerator.DefectManagement.IssueStatus.Closed)
                {
                    modulesetting = new DataSet();
                    CSQLManager.MakeParm(ref modulesetting, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueList.issueHeader.ISSUE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref modulesetting, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (dbManager.GetRowCount("ISSUE_CLOSURE_USERS", "ISSUE_ID", modulesetting) < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.EditClosedDefect, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        return retVal;
                    }
                    // Any entry in issueResolveUsers, whatever its operation code, is enough to
                    // refuse changes to a closed issue.
                    if(oIssueList.issueResolveUsers!=null && oIssueList.issueResolveUsers.Count>0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.EditClosedDefectNoResolveUsers, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        return retVal;
                    }
                    if(oIssueList.issueClosureUsers!=null && oIssueList.issueClosureUsers.Count>0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.EditClosedDefectNoClosureUsers, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        return retVal;
                    }
                }

                // Only an exact empty string is reported here; a null description does not equal
                // string.Empty and passes this comparison.
                if (oIssueList.issueHeader.ISSUE_DESCRIPTION==string.Empty)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.NoIssueDescription, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                    boNoError = false;
                }

                // The reference number must be unique within the order, leaving out this issue
                // itself through the NotEqualTo test on ISSUE_ID. The order comes from the header
                // when it is given, otherwise from the stored order. A match returns Failure
                // immediately.
                if (!string.IsNullOrEmpty(oIssueList.issueHeader.ISSUE_REF_NO))
                {
                    modulesetting = new DataSet();
                    CSQLManager.MakeParm(ref modulesetting, "ISSUE_REF_NO", CEnumerator.DBManager.DataTypes.String, oIssueList.issueHeader.ISSUE_REF_NO, CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref modulesetting, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int,oIssueList.issueHeader.ISSUE_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.NotEqualTo);
                    // Example: the header has no ORDER_ID and the stored order is 12. Uniqueness
                    // is then checked among other issues of order 12.
                    CSQLManager.MakeParm(ref modulesetting, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, oIssueList.issueHeader.ORDER_ID.HasValue ? oIssueList.issueHeader.ORDER_ID.Value.ToString() : iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (dbManager.GetRowCount("ISSUE_HDR","ISSUE_REF_NO", modulesetting) > 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.DuplicateDefectRefNo, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        return retVal;
                    }

                }

                // Both null and int.MinValue mean "not supplied" for this field, and a supplied id
                // is looked up. The category must exist in DEFECT_CATEGORY_MASTER with DEFECT_TYPE
                // equal to the CATEGORY master type.
                if (oIssueList.issueHeader.DEFECT_CATEGORY_ID != null && oIssueList.issueHeader.DEFECT_CATEGORY_ID != int.MinValue)
                {
                    modulesetting = new DataSet();
                    CSQLManager.MakeParm(ref modulesetting, "DEFECT_CATEGORY_ID", CEnumerator.DBManager.DataTypes.Int, oIssueList.issueHeader.DEFECT_CATEGORY_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref modulesetting, "DEFECT_TYPE", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.DefectManagement.MasterType.CATEGORY).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (dbManager.GetRowCount("DEFECT_CATEGORY_MASTER", "DEFECT_CATEGORY_ID", modulesetting) < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.InvalidDefectCategoryId, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        boNoError = false;
                    }
                }

                // Unlike the neighbouring fields, ORIGIN_ID is tested only for null, so an
                // int.MinValue here is looked up in ORIGIN like any other id.
                if (oIssueList.issueHeader.ORIGIN_ID != null)
                {                    
                    modulesetting = new DataSet();
                    CSQLManager.MakeParm(ref modulesetting, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.Int, oIssueList.issueHeader.ORIGIN_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (dbManager.GetRowCount("ORIGIN", "ORIGIN_ID", modulesetting) < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.InvalidOriginID, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        boNoError = false;
                    }
                }

                // The work area must belong to the effective order: the header's ORDER_ID when it
                // has a value, otherwise the stored one.
                if (oIssueList.issueHeader.ORD_AREA_ID != null)
                {
                    modulesetting = new DataSet();
                    CSQLManager.MakeParm(ref modulesetting, "ORD_AREA_ID", CEnumerator.DBManager.DataTypes.Int, oIssueList.issueHeader.ORD_AREA_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref modulesetting, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int, oIssueList.issueHeader.ORDER_ID.HasValue ? oIssueList.issueHeader.ORDER_ID.Value.ToString() : iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (dbManager.GetRowCount("ORDER_AREA", "ORD_AREA_ID", modulesetting) < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.InvalidWorkArea, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        boNoError = false;
                    }
                }

                // A supplied approver must pass IsValidUser. Whether an approver may be assigned
                // at all in the current status is checked separately further down.
                if (oIssueList.issueHeader.APPROVER != null && oIssueList.issueHeader.APPROVER != int.MinValue)
                {
                    if (!utility.IsValidUser(oIssueList.issueHeader.APPROVER.Value))
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.InvalidApproverSpecified, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        boNoError = false;
                    }
                }

                if (oIssueList.issueHeader.SPECIALISATION_ID != null && oIssueList.issueHeader.SPECIALISATION_ID != int.MinValue)
                {
                    modulesetting = new DataSet();
                    CSQLManager.MakeParm(ref modulesetting, "SPECIALISATION_ID", CEnumerator.DBManager.DataTypes.Int, oIssueList.issueHeader.SPECIALISATION_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (dbManager.GetRowCount("SPECIALISATION_MASTER", "SPECIALISATION_ID", modulesetting) < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.InvalidSpecialisationId, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        boNoError = false;
                    }
                }

                // VENDOR_ID is looked up in the ORIGIN table against its ORIGIN_ID column, the
                // same table used for ORIGIN_ID above.
                if (oIssueList.issueHeader.VENDOR_ID != null && oIssueList.issueHeader.VENDOR_ID != int.MinValue)
                {
                    modulesetting = new DataSet();
                    CSQLManager.MakeParm(ref modulesetting, "ORIGIN_ID", CEnumerator.DBManager.DataTypes.Int, oIssueList.issueHeader.VENDOR_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (dbManager.GetRowCount("ORIGIN", "ORIGIN_ID", modulesetting) < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.InvalidVendorId, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        boNoError = false;
                    }
                }

                // The BOQ item must exist in BOQ_ITEM_DTL with BOQ_ITEM_TYPE equal to the BOQ_ITEM
                // master type.
                if (oIssueList.issueHeader.BOQ_ITEM_ID != null && oIssueList.issueHeader.BOQ_ITEM_ID != int.MinValue)
                {
                    modulesetting = new DataSet();
                    CSQLManager.MakeParm(ref modulesetting, "BOQ_ITEM_ID", CEnumerator.DBManager.DataTypes.Int, oIssueList.issueHeader.BOQ_ITEM_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref modulesetting, "BOQ_ITEM_TYPE", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.DefectManagement.MasterType.BOQ_ITEM).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (dbManager.GetRowCount("BOQ_ITEM_DTL", "BOQ_ITEM_ID", modulesetting) < 1)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.InvalidBOQItemId, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        boNoError = false;
                    }
                }

                // The parent task is checked by the milestone ValidateActivityId query, given the
                // effective order, the task id and the flag "1". A returned CNT below 1 rejects
                // it. If the query returns no row at all, nothing is reported.
                if (oIssueList.issueHeader.PARENT_TASK_ID != null && oIssueList.issueHeader.PARENT_TASK_ID != int.MinValue)
                {
                    paramValues = new List<string>();
                    paramValues.Add(oIssueList.issueHeader.ORDER_ID.HasValue ? oIssueList.issueHeader.ORDER_ID.Value.ToString() : iOrderId.ToString());
                    paramValues.Add(oIssueList.issueHeader.PARENT_TASK_ID.ToString());
                    paramValues.Add("1");
                    modulesetting = new DataSet();
                    modulesetting = dbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MILESTONE, CEnumerator.Milestone.ValidateActivityId, paramValues), false);
                    if (modulesetting != null && modulesetting.Tables.Count > 0 && modulesetting.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(modulesetting.Tables[0].Rows[0]["CNT"].ToString(), out opCount);
                        if (opCount < 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.InvalidParentTaskId, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                            boNoError = false;
                        }
                    }
                    // Reset so the later resolve and closure user counts start from the same -1
                    // baseline.
                    opCount = -1;

                }

                if (oIssueList.issueHeader.COMPLIANCE_DURATION_TYPE!=null)
                {
                    // The nullable value is cast to int and tested against the defined members of
                    // ComplianceDurationType. Any number that is not one of those members is
                    // rejected.
                    if (!Enum.IsDefined(typeof(CEnumerator.DefectManagement.ComplianceDurationType), (int)oIssueList.issueHeader.COMPLIANCE_DURATION_TYPE.Value))
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.InvalidComplianceDurationType, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        boNoError = false;
                    }
                }
                
                // Every issue that is not Active gets extra rules here. No approver may be
                // assigned, the target date is checked, and adding resolve or closure users must
                // not leave the issue with only the newly added ones.
                if (iStatus != (int)CEnumerator.DefectManagement.IssueStatus.Active)
                {

                    if (oIssueList.issueHeader.APPROVER != null && oIssueList.issueHeader.APPROVER != int.MinValue)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.CannotAssignApprover, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        boNoError = false;
                    }

                    if (oIssueList.issueHeader.TARGET_DATE != null)
                    {
                        // This runs only when TARGET_DATE is non-null, so in practice only
                        // DateTime.MinValue counts as a missing target date here.
                        if (oIssueList.issueHeader.TARGET_DATE == DateTime.MinValue || oIssueList.issueHeader.TARGET_DATE == null)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.MandatoryTargetDate, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                            boNoError = false;
                        }
                    }
                    if (oIssueList.issueResolveUsers != null && oIssueList.issueResolveUsers.Count > 0)
                    {
                        count1 = -1;
                        opCount = -1;
                        // Counts the resolve-user rows marked INSERT in this request. The
                        // stored-row comparison below only runs when there is at least one insert.
                        count1 = oIssueList.issueResolveUsers.Count(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.INSERT);
                        if (count1 > 0)
                        {
                            opCount = oIssueList.issueResolveUsers.Count(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE);

                            modulesetting = new DataSet();
                            CSQLManager.MakeParm(ref modulesetting, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueList.issueHeader.ISSUE_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            // Rejects when the issue's stored resolve-user row count is no more
                            // than the number being inserted and nothing is deleted. Example: 2
                            // stored rows, 2 inserts and 0 deletes gives 2 <= 2, which is
                            // rejected. The same request against 3 stored rows passes.
                            if (dbManager.GetRowCount("ISSUE_RESOLVE_USERS", "ISSUE_ID", modulesetting) <= count1 && opCount < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.NoTaskResolveUsersSpecified, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                                boNoError = false;
                            }
                        }

                    }

                    if (oIssueList.issueClosureUsers != null && oIssueList.issueClosureUsers.Count > 0)
                    {
                        count1 = -1;
                        opCount = -1;
                        // The closure-user lists follow the same rule as the resolve users, using
                        // the INSERT_APPROVER and DELETE_APPROVER operation codes.
                        count1 = oIssueList.issueClosureUsers.Count(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.INSERT_APPROVER);
                        if (count1 > 0)
                        {
                            opCount = oIssueList.issueClosureUsers.Count(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_APPROVER);

                            modulesetting = new DataSet();
                            CSQLManager.MakeParm(ref modulesetting, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueList.issueHeader.ISSUE_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            if (dbManager.GetRowCount("ISSUE_CLOSURE_USERS", "ISSUE_ID", modulesetting) <= count1 && opCount < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.NoTaskClosureUsersSpecified, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                                boNoError = false;
                            }
                            else if(opCount<1)
                            {
                                alldocids = string.Empty;
                                // USER_ID is nullable. string.Join writes a null as an empty item,
                                // so ids 5, null and 7 become "5,,7".
                                alldocids = string.Join(",", oIssueList.issueClosureUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.INSERT_APPROVER).Select(x => x.USER_ID).ToList());

                                if (alldocids.Length > 0)
                                {
                                    // A fresh database manager is created for this set-based
                                    // query. The same pattern repeats in each deletion check
                                    // below.
                                    dbManager = new CDBManager(ref this.moBaton);
                                    CTools oproperty = new CTools(ref this.moBaton);
                                    oResult = new DataSet();
                                    paramValues = new List<string>();
                                    paramValues.Add(alldocids);
                                    paramValues.Add(oIssueList.issueHeader.ISSUE_ID.ToString());
                                    sQry = CSQLManager.GetSQL(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.ValidateUsers, paramValues);
                                    allSQL = new List<SQL>();
                                    allSQL.Add(new SQL() { Query = sQry });
                                    oResult = new DataSet();
                                    oResult = dbManager.GetData(allSQL, false);
                                    if (oResult != null && oResult.Tables.Count > 0 && oResult.Tables[0].Rows.Count > 0 && !oResult.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.InvalidTaskClosureUsers, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                                        boNoError = false;
                                    }
                                }
                            }
                        }

                    }
                }

                // These checks run in every issue status whenever resolve users are sent, not only
                // in the non-Active branch above.
                if (oIssueList.issueResolveUsers != null && oIssueList.issueResolveUsers.Count > 0)
                {
                    // True when the current user is already a stored resolve user of this issue.
                    Boolean bo_wfMember = false;
                    modulesetting = new DataSet();
                    CSQLManager.MakeParm(ref modulesetting, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueList.issueHeader.ISSUE_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref modulesetting, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (dbManager.GetRowCount("ISSUE_RESOLVE_USERS", "ISSUE_ID", modulesetting) > 0)
                        bo_wfMember = true;

                    // True when the current user is a stored closure user of this issue.
                    Boolean bo_isApprover = false;
                    modulesetting = new DataSet();
                    CSQLManager.MakeParm(ref modulesetting, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueList.issueHeader.ISSUE_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref modulesetting, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (dbManager.GetRowCount("ISSUE_CLOSURE_USERS", "ISSUE_ID", modulesetting) > 0)
                        bo_isApprover = true;

                    // For a Resolved or Referred issue, a user who is not the stored approver must
                    // be involved in closure. Normally being a resolve user or a closure user is
                    // enough. With reassignment on (allowReassign == 1), only being a resolve user
                    // counts. Example: a closure user who is not a resolve user passes with the
                    // setting off and is refused with it on.
                    if (iStatus == (int)CEnumerator.DefectManagement.IssueStatus.Resolved || iStatus == (int)CEnumerator.DefectManagement.IssueStatus.Referred)
                    {
                        if (approverId != moBaton.iUserId && bo_wfMember == false && bo_isApprover == false)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.NotInvolvedInClosure, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                            boNoError = false;
                        }
                        else if (allowReassign==1 && bo_wfMember == false && approverId != moBaton.iUserId)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.NotInvolvedInClosure, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                            boNoError = false;
                        }
                    }


                    // Every non-null USER_ID must pass IsValidUser. A failure only clears
                    // boNoError and adds no message at this point.
                    for (int userCounter = 0; userCounter < oIssueList.issueResolveUsers.Count; userCounter++)
                    {
                        if (oIssueList.issueResolveUsers[userCounter].USER_ID != null)
                        {
                            if (!utility.IsValidUser(oIssueList.issueResolveUsers[userCounter].USER_ID.Value))
                            {
                                boNoError = false;
                            }
                        }
                    }

                    // Detects a user deleted twice by comparing the number of DELETE rows with the
                    // number of distinct ids among them. Example: deletes for users 4 and 4 give 2
                    // against 1, so the request is rejected.
                    if (oIssueList.issueResolveUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE).Count() != oIssueList.issueResolveUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE).Select(x => x.USER_ID).Distinct().Count())
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.DuplicateResolvedUsers, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        boNoError = false;
                    }

                    if (oIssueList.issueResolveUsers.Any(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE))
                    {
                        // Net deletions are the deleted ids minus any id inserted again in the
                        // same request, so a delete-and-insert pair cancels out. Except also drops
                        // repeated ids.
                        IEnumerable<int?> deletedIds = oIssueList.issueResolveUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE).Select(x => x.USER_ID).ToList()
                                                       .Except(oIssueList.issueResolveUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.INSERT).Select(x => x.USER_ID).ToList());
                        // At most one net resolve-user deletion is allowed per request. Example:
                        // deleting 3 and 5 while inserting 5 leaves {3}, which passes. Deleting 3
                        // and 5 with no inserts leaves two ids and is rejected.
                        if (deletedIds.Count() > 1)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.MultipleTaskResolveUsersToDelete, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                            boNoError = false;
                        }
                        else
                        {
                            // The single remaining id, if any, goes to the
                            // DeleteTaskResolveUserValidation query with the issue id. A COUNT
                            // other than "0" refuses the deletion. An empty list skips the query.
                            alldocids = string.Empty;
                            alldocids = string.Join(",", deletedIds);
                            if (alldocids.Length > 0)
                            {
                                dbManager = new CDBManager(ref this.moBaton);
                                CTools oproperty = new CTools(ref this.moBaton);
                                oResult = new DataSet();
                                paramValues = new List<string>();
                                paramValues.Add(alldocids);
                                paramValues.Add(oIssueList.issueHeader.ISSUE_ID.ToString());
                                sQry = CSQLManager.GetSQL(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.DeleteTaskResolveUserValidation, paramValues);
                                allSQL = new List<SQL>();
                                allSQL.Add(new SQL() { Query = sQry });
                                oResult = new DataSet();
                                oResult = dbManager.GetData(allSQL, false);
                                if (oResult != null && oResult.Tables.Count > 0 && oResult.Tables[0].Rows.Count > 0 && !oResult.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.DuplicateResolvedUsers, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                                    boNoError = false;
                                }
                            }
                        }
                    }
                }

                // Notification users get the same user, duplicate and net-deletion checks as
                // resolve users, using DELETE_NOTIFICATION and ADD_NOTIFICATION. There is no limit
                // on how many may be deleted.
                if (oIssueList.issueNotificationUsers != null && oIssueList.issueNotificationUsers.Count > 0)
                {
                    for (int userCounter = 0; userCounter < oIssueList.issueNotificationUsers.Count; userCounter++)
                    {
                        if (oIssueList.issueNotificationUsers[userCounter].USER_ID != null)
                        {
                            if (!utility.IsValidUser(oIssueList.issueNotificationUsers[userCounter].USER_ID.Value))
                            {
                                boNoError = false;
                            }
                        }
                    }

                    if (oIssueList.issueNotificationUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_NOTIFICATION).Count() != oIssueList.issueNotificationUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_NOTIFICATION).Select(x => x.USER_ID).Distinct().Count())
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.DuplicateNotificationUsers, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        boNoError = false;
                    }

                    if (oIssueList.issueNotificationUsers.Any(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_NOTIFICATION))
                    {
                        alldocids = string.Empty;
                        // Net notification deletions exclude ids re-added in the same request. The
                        // remaining list is checked as one set by DeleteNotificationValidation.
                        alldocids = string.Join(",", oIssueList.issueNotificationUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_NOTIFICATION).Select(x => x.USER_ID).ToList()
                                                .Except(oIssueList.issueNotificationUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.ADD_NOTIFICATION).Select(x => x.USER_ID).ToList()).ToArray());
                        if (alldocids.Length > 0)
                        {
                            dbManager = new CDBManager(ref this.moBaton);
                            CTools oproperty = new CTools(ref this.moBaton);
                            oResult = new DataSet();
                            paramValues = new List<string>();
                            paramValues.Add(alldocids);
                            paramValues.Add(oIssueList.issueHeader.ISSUE_ID.ToString());
                            sQry = CSQLManager.GetSQL(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.DeleteNotificationValidation, paramValues);
                            allSQL = new List<SQL>();
                            allSQL.Add(new SQL() { Query = sQry });
                            oResult = new DataSet();
                            oResult = dbManager.GetData(allSQL, false);
                            if (oResult != null && oResult.Tables.Count > 0 && oResult.Tables[0].Rows.Count > 0 && !oResult.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.CannotDeleteNotification, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                                boNoError = false;
                            }
                        }
                    }
                }

                // Closure users get the same duplicate and net-deletion checks using
                // DELETE_APPROVER and INSERT_APPROVER. A refused deletion is reported as
                // DuplicateClosureUsers.
                if (oIssueList.issueClosureUsers != null && oIssueList.issueClosureUsers.Count > 0)
                {
                    for (int userCounter = 0; userCounter < oIssueList.issueClosureUsers.Count; userCounter++)
                    {
                        if (oIssueList.issueClosureUsers[userCounter].USER_ID != null)
                        {
                            if (!utility.IsValidUser(oIssueList.issueClosureUsers[userCounter].USER_ID.Value))
                            {
                                boNoError = false;
                            }
                        }
                    }

                    if (oIssueList.issueClosureUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_APPROVER).Count() != oIssueList.issueClosureUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_APPROVER).Select(x => x.USER_ID).Distinct().Count())
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.DuplicateClosureUsers, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        boNoError = false;
                    }

                    if (oIssueList.issueClosureUsers.Any(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_APPROVER))
                    {
                        alldocids = string.Empty;
                        alldocids = string.Join(",", oIssueList.issueClosureUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_APPROVER).Select(x => x.USER_ID).ToList()
                                                .Except(oIssueList.issueClosureUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.INSERT_APPROVER).Select(x => x.USER_ID).ToList()).ToArray());
                        if (alldocids.Length > 0)
                        {
                            dbManager = new CDBManager(ref this.moBaton);
                            CTools oproperty = new CTools(ref this.moBaton);
                            oResult = new DataSet();
                            paramValues = new List<string>();
                            paramValues.Add(alldocids);
                            paramValues.Add(oIssueList.issueHeader.ISSUE_ID.ToString());
                            sQry = CSQLManager.GetSQL(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.DeleteClosureValidation, paramValues);
                            allSQL = new List<SQL>();
                            allSQL.Add(new SQL() { Query = sQry });
                            oResult = new DataSet();
                            oResult = dbManager.GetData(allSQL, false);
                            if (oResult != null && oResult.Tables.Count > 0 && oResult.Tables[0].Rows.Count > 0 && !oResult.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.DuplicateClosureUsers, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                                boNoError = false;
                            }
                        }
                    }
                }

                if (oIssueList.issueDocuments != null && oIssueList.issueDocuments.Count > 0)
                {
                    // Each referenced document must still exist in DOC_INFO. The loop breaks at
                    // the first missing one, so at most one DocumentNoLongerExists message is
                    // added.
                    for (int docCounter = 0; docCounter < oIssueList.issueDocuments.Count; docCounter++)
                    {
                        if (oIssueList.issueDocuments[docCounter].IDOC_ID != null)
                        {
                            modulesetting = new DataSet();
                            CSQLManager.MakeParm(ref modulesetting, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, oIssueList.issueDocuments[docCounter].IDOC_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            if (dbManager.GetRowCount("DOC_INFO", "IDOC_ID", modulesetting) < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.DocumentNoLongerExists, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                                boNoError = false;
                                break;

                            }
                        }
                    }

                    // Duplicate document deletions are found by the count-against-distinct test
                    // used for the user lists.
                    if (oIssueList.issueDocuments.Count(z => z.OPERATION_ID == (int)CEnumerator.DefectManagement.DocOperationType.DELETE) != oIssueList.issueDocuments.Where(z => z.OPERATION_ID == (int)CEnumerator.DefectManagement.DocOperationType.DELETE).Select(z => z.IDOC_ID).Distinct().Count())
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.DuplicateDocuments, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        boNoError = false;
                    }
                    if (oIssueList.issueDocuments.Count(z => z.OPERATION_ID == (int)CEnumerator.DefectManagement.DocOperationType.DELETE) > 0)

                    {
                        alldocids = string.Empty;
                        // Documents deleted and added again in the same request are left out. The
                        // rest are checked together by DeleteDocumentValidation.
                        alldocids = string.Join(",", oIssueList.issueDocuments.Where(z => z.OPERATION_ID == (int)CEnumerator.DefectManagement.DocOperationType.DELETE).Select(z => z.IDOC_ID).ToList()
                                                .Except(oIssueList.issueDocuments.Where(z => z.OPERATION_ID == (int)CEnumerator.DefectManagement.DocOperationType.ADD).Select(z => z.IDOC_ID).ToList()).ToArray());

                        if (alldocids.Length > 0)
                        {
                            dbManager = new CDBManager(ref this.moBaton);
                            CTools oproperty = new CTools(ref this.moBaton);
                            oResult = new DataSet();
                            paramValues = new List<string>();
                            paramValues.Add(alldocids);
                            paramValues.Add(oIssueList.issueHeader.ISSUE_ID.ToString());
                            sQry = CSQLManager.GetSQL(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.DeleteDocumentValidation, paramValues);
                            allSQL = new List<SQL>();
                            allSQL.Add(new SQL() { Query = sQry });
                            oResult = new DataSet();
                            oResult = dbManager.GetData(allSQL, false);
                            if (oResult != null && oResult.Tables.Count > 0 && oResult.Tables[0].Rows.Count > 0 && !oResult.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.DuplicateDocuments, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                                boNoError = false;
                            }
                        }
                    }
                    
                }

                if (oIssueList.issueTasks != null && oIssueList.issueTasks.Count > 0)
                {
                    // Deleted related tasks are checked as one set. With a parent task,
                    // ValidateOtherActivityId is given the parent and the ids. Without one,
                    // ValidateActivityId is given the effective order, the ids and the flag "0".
                    // The returned CNT must equal the number of delete entries.
                    if (oIssueList.issueTasks.Where(a => a.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_RELATED_TASK).Count() > 0)
                    {
                        if (oIssueList.issueHeader.PARENT_TASK_ID != null && oIssueList.issueHeader.PARENT_TASK_ID != int.MinValue)
                        {
                            paramValues = new List<string>();
                            paramValues.Add(oIssueList.issueHeader.PARENT_TASK_ID.ToString());
                            paramValues.Add(string.Join(",", oIssueList.issueTasks.Where(a => a.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_RELATED_TASK).Select(a => a.TASK_ID).ToList()));
                            modulesetting = new DataSet();
                            modulesetting = dbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MILESTONE, CEnumerator.Milestone.ValidateOtherActivityId, paramValues), false);
                            if (modulesetting != null && modulesetting.Tables.Count > 0 && modulesetting.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(modulesetting.Tables[0].Rows[0]["CNT"].ToString(), out currtaskcnt);
                                // An equal count is accepted. Example: three delete entries with
                                // CNT 2 means one id did not match, which gives InvalidTaskId.
                                if (currtaskcnt == oIssueList.issueTasks.Where(a => a.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_RELATED_TASK).ToList().Count)
                                {

                                }
                                else
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.InvalidTaskId, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                                    boNoError = false;
                                }
                            }

                        }
                        else
                        {
                            paramValues = new List<string>();
                            paramValues.Add(oIssueList.issueHeader.ORDER_ID.HasValue ? oIssueList.issueHeader.ORDER_ID.Value.ToString() : iOrderId.ToString());
                            paramValues.Add(string.Join(",", oIssueList.issueTasks.Where(a => a.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_RELATED_TASK).Select(a => a.TASK_ID).ToList()));
                            paramValues.Add("0");
                            modulesetting = new DataSet();
                            modulesetting = dbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MILESTONE, CEnumerator.Milestone.ValidateActivityId, paramValues), false);
                            if (modulesetting != null && modulesetting.Tables.Count > 0 && modulesetting.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(modulesetting.Tables[0].Rows[0]["CNT"].ToString(), out currtaskcnt);
                                // The same count test applies without a parent task, and a
                                // mismatch gives InvalidNonExecutionTaskId.
                                if (currtaskcnt == oIssueList.issueTasks.Where(a => a.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_RELATED_TASK).ToList().Count)
                                {

                                }
                                else
                                {
                                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.InvalidNonExecutionTaskId, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                                    boNoError = false;
                                }
                            }
                        }
                    }
                    
                    // Each task with an id must exist in WBS_DETAILS with IS_SUMMARY = 0. The loop
                    // stops at the first failure, so only one TaskNoLongerExists message is added.
                    for (int taskCounter = 0; taskCounter < oIssueList.issueTasks.Count; taskCounter++)
                    {
                        if(oIssueList.issueTasks[taskCounter].TASK_ID!=null)
                        {
                            modulesetting = new DataSet();
                            CSQLManager.MakeParm(ref modulesetting, "IS_SUMMARY", CEnumerator.DBManager.DataTypes.Int, "0", CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref modulesetting, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, oIssueList.issueTasks[taskCounter].TASK_ID.Value.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                            if (dbManager.GetRowCount("WBS_DETAILS", "TASK_ID", modulesetting) < 1)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.TaskNoLongerExists, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                                boNoError = false;
                                break;
                            }
                            
                        }
                    }

                    // Related tasks deleted more than once in one request are rejected by the
                    // count-against-distinct test.
                    if (oIssueList.issueTasks.Count(a =>a.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_RELATED_TASK) != oIssueList.issueTasks.Where(a => a.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_RELATED_TASK).Select(a => a.TASK_ID).Distinct().Count())
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.DuplicateRelatedTasks, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        boNoError = false;
                    }
                    if (oIssueList.issueTasks.Count(a =>a.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_RELATED_TASK) > 0)

                    {
                        alldocids = string.Empty;
                        // Net task deletions exclude tasks inserted again in the same request.
                        // Here the query string goes straight to GetData instead of being wrapped
                        // in a SQL list.
                        alldocids = string.Join(",", oIssueList.issueTasks.Where(a => a.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.DELETE_RELATED_TASK).Select(a => a.TASK_ID).ToList()
                                                .Except(oIssueList.issueTasks.Where(a => a.OPERATION_ID == (int)CEnumerator.DefectManagement.IssueOperationType.INSERT_RELATED_TASK).Select(a => a.TASK_ID).ToList()).ToArray());

                        if (alldocids.Length > 0)
                        {
                            dbManager = new CDBManager(ref this.moBaton);
                            CTools oproperty = new CTools(ref this.moBaton);                           
                            paramValues = new List<string>();
                            paramValues.Add(alldocids);
                            paramValues.Add(oIssueList.issueHeader.ISSUE_ID.ToString());
                            sQry = CSQLManager.GetSQL(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.DeleteTaskValidation, paramValues);
                            oResult = new DataSet();
                            oResult = dbManager.GetData(sQry, false);
                            if (oResult != null && oResult.Tables.Count > 0 && oResult.Tables[0].Rows.Count > 0 && !oResult.Tables[0].Rows[0]["COUNT"].ToString().Equals("0"))
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.DuplicateRelatedTasks, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                                boNoError = false;
                            }

                        }
                    }

                }
                else
                {
                    // check the issue's existing related tasks against the parent task
                    if (oIssueList.issueHeader.PARENT_TASK_ID != null && oIssueList.issueHeader.PARENT_TASK_ID != int.MinValue)
                    {
                        // With no task list in the request but a parent task set, every task
                        // already related to the issue must fall under that parent. The empty
                        // second parameter is passed as it stands to GetTasksForIssue.
                        taskids = string.Empty;
                        sQry = string.Empty;
                        paramValues = new List<string>();
                        paramValues.Add(oIssueList.issueHeader.ISSUE_ID.ToString());
                        paramValues.Add(string.Empty);
                        sQry = CSQLManager.GetSQL(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.GetTasksForIssue, paramValues);
                        oIssueDetails = dbManager.GetData(sQry,false);
                        if (oIssueDetails != null && oIssueDetails.Tables.Count > 0 && oIssueDetails.Tables[0].Rows.Count > 0)
                        {
                            // The stored task ids are joined, for example "11,14,20", and sent
                            // with the parent to ValidateOtherActivityId.
                            taskids = string.Join(",", oIssueDetails.Tables[0].AsEnumerable().Select(r => r.Field<int>("TASK_ID")));
                            if (!string.IsNullOrEmpty(taskids))
                            {
                                paramValues = new List<string>();
                                paramValues.Add(oIssueList.issueHeader.PARENT_TASK_ID.ToString());
                                paramValues.Add(taskids);
                                modulesetting = new DataSet();
                                modulesetting = dbManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MILESTONE, CEnumerator.Milestone.ValidateOtherActivityId, paramValues), false);
                                if (modulesetting != null && modulesetting.Tables.Count > 0 && modulesetting.Tables[0].Rows.Count > 0)
                                {
                                    int.TryParse(modulesetting.Tables[0].Rows[0]["CNT"].ToString(), out currtaskcnt);
                                    // CNT must equal the number of stored task rows. Example: 3
                                    // stored tasks with CNT 2 means one is not under the parent,
                                    // which gives InvalidTaskId.
                                    if (currtaskcnt != oIssueDetails.Tables[0].Rows.Count)
                                    {
                                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.DefectManagement.InvalidTaskId, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                                        boNoError = false;
                                    }
                                } 
                            }
                        }                        
                    }
                }

                // When custom properties are sent, they are loaded into the save schema and
                // checked through ValidateSaveCustomProperties. The schema must have at least two
                // tables, because INPUT_MAIN and INPUT_PROPERTIES are both filled below.
                if (oIssueList.customProperty != null && oIssueList.customProperty.Count > 0)
                {
                    _objCCustomProperty = new CCustomProperties(ref this.moBaton);
                    ds_CustomProperties = new DataSet();
                    ds_CustomProperties = _objCCustomProperty.GetSchemaSaveCustomProperties();
                    if (ds_CustomProperties == null || ds_CustomProperties.Tables.Count < 2)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROBLEM_BANK, CEnumerator.Base.Nothing, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        return retVal;
                    }
                    dr_Properties = null;
                    // One main row identifies the object: the process, the issue id, the DEFECT
                    // object type and revision 0. PROCESS_ID.Value throws when the request has no
                    // process id, and the catch block reports it.
                    dr_Properties = ds_CustomProperties.Tables["INPUT_MAIN"].NewRow();
                    dr_Properties["PROCESS_ID"] = oIssueList.PROCESS_ID.Value;
                    dr_Properties["OBJECT_ID"] = oIssueList.issueHeader.ISSUE_ID.Value;
                    dr_Properties["OBJECT_TYPE"] = (int)CEnumerator.Objects.DEFECT;
                    dr_Properties["OBJECT_REV_NO"] = 0;
                    ds_CustomProperties.Tables["INPUT_MAIN"].Rows.Add(dr_Properties);

                    for (int counter = 0; counter < oIssueList.customProperty.Count; counter++)
                    {
                        // One INPUT_PROPERTIES row is added per property sent, tagged with the
                        // same process id as the main row.
                        dr_Properties = ds_CustomProperties.Tables["INPUT_PROPERTIES"].NewRow();
                        dr_Properties["PROCESS_ID"] = oIssueList.PROCESS_ID;
                        dr_Properties["CHAR_FIELD"] = oIssueList.customProperty[counter].CHAR_FIELD;
                        dr_Properties["CHAR_VALUE"] = oIssueList.customProperty[counter].CHAR_VALUE;
                        // A null LOV_ID is not written, so that column keeps the row's default
                        // value.
                        if (oIssueList.customProperty[counter].LOV_ID != null)
                        {
                            dr_Properties["LOV_ID"] = oIssueList.customProperty[counter].LOV_ID;
                        }
                        ds_CustomProperties.Tables["INPUT_PROPERTIES"].Rows.Add(dr_Properties);
                    }
                    // AcceptChanges marks all the added rows as Unchanged before the schema is
                    // handed to the validator.
                    ds_CustomProperties.AcceptChanges();

                    // A Failure from the custom property validator ends the method at once, and no
                    // message is added here.
                    if (_objCCustomProperty.ValidateSaveCustomProperties(ref ds_CustomProperties) == CEnumerator.ReturnCode.Failure)
                    {
                        return retVal;
                    }
                }
                else
                {
                    // With no custom properties in the request, the ones already stored must still
                    // cover every mandatory property. The GENO_KEY used for this is read from
                    // GENEALOGY for the DEFECT object at LEVEL_NUMBER -1.
                    _objCCustomProperty = new CCustomProperties(ref this.moBaton);
                    modulesetting = new DataSet();
                    CSQLManager.MakeParm(ref modulesetting, "OBJECT", CEnumerator.DBManager.DataTypes.Int, ((int)CEnumerator.Objects.DEFECT).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref modulesetting, "LEVEL_NUMBER", CEnumerator.DBManager.DataTypes.Int, "-1", CEnumerator.DBManager.DBOperators.EqualTo);
                    dbManager.GetFieldValue("GENEALOGY", "GENO_KEY", ref genotype, modulesetting);
                    // Checked at revision 0, matching the revision used when properties are sent.
                    // Any result other than Success returns Failure with
                    // MandatoryCustomPropertiesNotSaved.
                    if (_objCCustomProperty.CheckMandatoryCustomProperties(oIssueList.issueHeader.ISSUE_ID.Value, 0, CEnumerator.Objects.DEFECT, genotype) != CEnumerator.ReturnCode.Success)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CUSTOM_PROPERTIES, CEnumerator.CustomProperties.MandatoryCustomPropertiesNotSaved, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
                        return retVal;
                    }
                }

                #endregion
                #endregion
                // Reached only when no early return fired, so the result hangs on the soft
                // failures collected along the way.
                if (boNoError)
                {
                    retVal = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception Ex)
            {
                // The exception text goes into the generic error message, and retVal stays
                // Failure.
                errors = new List<string>();
                errors.Add(Ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DEFECTS, CEnumerator.Base.Error, errors, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.ServerError);
            }
            finally
            {
                // Runs after every return inside the try block as well as after the catch, so the
                // Exit trigger is always paired with the Business trigger on entry.
                diaLog.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                diaLog = null;
                dbManager = null;
                errors = null;
                utility = null;
                paramValues = null;
                modulesetting = null;
                oResult = null;
            }
            // Reached after the catch block, or after normal completion with Success or Failure
            // decided by boNoError.
            return retVal;
        }
        #endregion
    }
}
