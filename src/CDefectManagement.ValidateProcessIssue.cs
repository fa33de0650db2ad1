/*
 * Decides whether an issue may move from its stored status to the status in an IssueProcessLog,
 * returning Success or Failed and adding messages to moBaton.Messages. It loads the issue's
 * current status, approver, target date, order and creation date in one query. Two switches then
 * test the move: the first, keyed on the current status, limits the legal targets and checks the
 * caller against the closure and resolve user tables, and the second, keyed on the target, adds
 * role checks from the other side. Once the move passes, it checks workflow completeness, the
 * finish date on closing, and whether rectification fields and images are allowed. Any transition
 * or role failure returns at once, while the later checks collect every failure before deciding.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_DataContract.DefectManagement;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;


namespace PelvaNix
{
    public partial class CDefectManagement
    {

        /// <summary>
        /// Past the skip check, issueProcessHeader, ISSUE_ID and ISSUE_STATUS must be set. Reading
        /// .Value on a null nullable throws InvalidOperationException, which the catch turns into
        /// an ERR_BL_GENERAL message and a Failed result.
        /// </summary>
        public CEnumerator.ReturnCode ValidateProcessIssue(IssueProcessLog oIssueProcess)
        {
            // Failed is the default result. Apart from the skip-validation exit, only the bSuccess
            // test at the end changes it to Success.
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.Failed;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            string stSQL = string.Empty;
            List<string> lststrParam = null;
            CUtility oUtility = new CUtility(ref moBaton);
            // Filled from the TARGET_DATE column. DateTime.TryParse leaves DateTime.MinValue when
            // the text does not parse, so MinValue here means the issue has no target date.
            DateTime dtApprovalDate = DateTime.MinValue;

            DataSet oDS = null;
            DataSet ods_Issue = null;
            List<string> lstParam = null;
            int orderId = -1;
            // int.TryParse writes 0 when it fails, so an empty APPROVER column ends up as 0, not
            // -1. That 0 fails the approverId < 1 check further down and never matches a positive
            // user id.
            int approverId = -1;
            // bcreateHist controls whether rectification status and remarks may be supplied.
            // bSuccess is the overall outcome. bValidateAllSucces covers only the workflow block,
            // so that block adds one summary message however many of its checks fail.
            bool bcreateHist = false;
            bool bSuccess = true;
            bool bValidateAllSucces = true;
            int issueStatus = -1;
            int newIssueStatus = -1;
            string strTransHist = string.Empty;
            DateTime dtCreateDate = DateTime.MinValue;

            try
            {
                // Opens the Entry diagnosis that the finally block pairs with Exit on every way
                // out of the method.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry, "", "", false, "");
                oDBMgr = new CDBManager(ref moBaton);
                CTools otools = new CTools(ref moBaton);
                if (oIssueProcess == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_BL_ISSUE_PROCESS_CANOT_BE_BLANK));
                    return ReturnCode;
                }

                //If skipvalidation flag is 1, then send return code as success
                if (oIssueProcess.issueProcessHeader.SKIP_VALIDATION != null && oIssueProcess.issueProcessHeader.SKIP_VALIDATION == 1)
                {
                    // This exit comes before the issue is loaded, so none of the checks below run
                    // for this request, including the caller role checks.
                    ReturnCode = CEnumerator.ReturnCode.Success;
                    return ReturnCode;
                }


                //GET ISSUE-ORDER ID, APPROVER, CREATE DATE, CURRENT STATUS

                lstParam = new List<string>();
                // The issue id is the only parameter of the lookup query. FilterFields limits the
                // result to the five columns read below, and the DataSet created on the next line
                // is replaced by the one GetData returns.
                lstParam.Add(oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString());
                ods_Issue = new DataSet();
                ods_Issue = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.DefectManagement, CSQLManager.enumDefectMgmt.SQL_DEFECTMGMT_GET_ISSUE_DETAILS_FOR_BYID, lstParam), "ISSUE_STATUS,TARGET_DATE,APPROVER,ORDER_ID,CREATED_ON"), false);

                // A null result, no tables or no rows all mean the issue id matched nothing, and
                // validation stops here.
                if (ods_Issue == null || ods_Issue.Tables.Count < 1 || ods_Issue.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_BL_ISSUE_INVALID_ILLEGAL));
                    return ReturnCode;
                }
                // As with the approver, a status that does not parse becomes 0, which overwrites
                // the -1 default before the switches compare it.
                int.TryParse(ods_Issue.Tables[0].Rows[0]["ISSUE_STATUS"].ToString(), out issueStatus);
                int.TryParse(ods_Issue.Tables[0].Rows[0]["APPROVER"].ToString(), out approverId);
                // The requested status is taken from the request, while the current status comes
                // from the database, so a client cannot choose the starting point of the
                // transition.
                newIssueStatus = oIssueProcess.issueProcessHeader.ISSUE_STATUS.Value;
                int.TryParse(ods_Issue.Tables[0].Rows[0]["ORDER_ID"].ToString(), out orderId);
                DateTime.TryParse(ods_Issue.Tables[0].Rows[0]["TARGET_DATE"].ToString(), out dtApprovalDate);
                DateTime.TryParse(ods_Issue.Tables[0].Rows[0]["CREATED_ON"].ToString(), out dtCreateDate);

                // Legal moves in this switch are OPEN to PENDING_FOR_APPROVAL or REJECTED,
                // PENDING_FOR_APPROVAL to APPROVED or REJECTED, APPROVED to CLOSED, IN_PROGRESS or
                // REOPENED, CLOSED to IN_PROGRESS or REOPENED, IN_PROGRESS to CLOSED or REOPENED,
                // and REOPENED to CLOSED or IN_PROGRESS. For example, OPEN to APPROVED stops at
                // the OPEN case with the detailed transition message.
                switch (issueStatus)
                {
                    case (int)CEnumerator.enumIssueStatus.OPEN:
                        if (!(newIssueStatus == (int)CEnumerator.enumIssueStatus.PENDING_FOR_APPROVAL || newIssueStatus == (int)CEnumerator.enumIssueStatus.REJECTED))
                        {
                            lstParam = new List<string>();
                            // The message takes the display text of both statuses, current first
                            // and requested second. The other cases build the same pair.
                            lstParam.Add(GetStatusMessage(issueStatus));
                            lstParam.Add(GetStatusMessage(newIssueStatus));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_ILLEGAL_STATUS_TRANSITION_DETAILED, lstParam));
                            return ReturnCode;
                        }
                        break;


                    case (int)CEnumerator.enumIssueStatus.PENDING_FOR_APPROVAL:
                        if (!(newIssueStatus == (int)CEnumerator.enumIssueStatus.APPROVED || newIssueStatus == (int)CEnumerator.enumIssueStatus.REJECTED))
                        {
                            lstParam = new List<string>();
                            lstParam.Add(GetStatusMessage(issueStatus));
                            lstParam.Add(GetStatusMessage(newIssueStatus));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_ILLEGAL_STATUS_TRANSITION_DETAILED, lstParam));
                            return ReturnCode;
                        }
                        else if (newIssueStatus == (int)CEnumerator.enumIssueStatus.APPROVED)
                        {
                            // Approval is limited to the approver stored on the issue. The stored
                            // id is compared with the logged-in user's id, so an issue with no
                            // approver (approverId 0) cannot be approved by any user with a
                            // positive id.
                            if (approverId != moBaton.iUserId)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_YOU_ARE_NOT_ALLOWED_SELECT_THIS_STATUS));
                                return ReturnCode;
                            }
                        }
                        break;


                    case (int)CEnumerator.enumIssueStatus.APPROVED:
                        if (!(newIssueStatus == (int)CEnumerator.enumIssueStatus.CLOSED || newIssueStatus == (int)CEnumerator.enumIssueStatus.IN_PROGRESS || newIssueStatus == (int)CEnumerator.enumIssueStatus.REOPENED))
                        {
                            lstParam = new List<string>();
                            lstParam.Add(GetStatusMessage(issueStatus));
                            lstParam.Add(GetStatusMessage(newIssueStatus));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_ILLEGAL_STATUS_TRANSITION_DETAILED, lstParam));
                            return ReturnCode;
                        }

                        //really 'closed' status
                        //validate the user is the issue closure user
                       else if (newIssueStatus == (int)CEnumerator.enumIssueStatus.CLOSED)
                        {
                            // First closure gate: the caller must appear in ISSUE_CLOSURE_USERS
                            // for this issue at all.
                            oDS = new DataSet();
                            otools.MakeParm(ref oDS, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            otools.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDBMgr.GetRowCount("ISSUE_CLOSURE_USERS", "ISSUE_ID", oDS) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_NOT_AUTH_TO_ADD_CLOSURE));
                                return ReturnCode;
                            }
                            else
                            {
                                // Second gate: the caller's own closure row must already have
                                // IS_CLOSED = 1. A listed closure user who has not closed their
                                // part gets the same not-authorised message as someone who is not
                                // listed.
                                oDS = new DataSet();
                                otools.MakeParm(ref oDS, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                                otools.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                                otools.MakeParm(ref oDS, "IS_CLOSED", CEnumerator.DBManager.DataTypes.Int, "1", CEnumerator.DBManager.DBOperators.EqualTo);
                                if (oDBMgr.GetRowCount("ISSUE_CLOSURE_USERS", "ISSUE_ID", oDS) > 0)
                                {
                                    // Third gate: this count covers every closure user on the
                                    // issue, not only the caller. For example, with closure users
                                    // A (IS_CLOSED 1) and B (IS_CLOSED 0), A's attempt counts one
                                    // open row and is refused. Once B's row is also 1 the count is
                                    // 0 and A may close.
                                    oDS = new DataSet();
                                    otools.MakeParm(ref oDS, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString(),
                                   CEnumerator.DBManager.DBOperators.EqualTo);
                                    otools.MakeParm(ref oDS, "IS_CLOSED", CEnumerator.DBManager.DataTypes.Int, "0", CEnumerator.DBManager.DBOperators.EqualTo);
                                    if (oDBMgr.GetRowCount("ISSUE_CLOSURE_USERS", "ISSUE_ID", oDS) > 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_NOT_YOU_CLOSURE_USER));
                                        return ReturnCode;
                                    }
                                }
                                else
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_NOT_AUTH_TO_ADD_CLOSURE));
                                    return ReturnCode;
                                }
                            }

                        }

                        //validate the user is resolution user for In-Progress and Reopened
                        else if(newIssueStatus == (int)CEnumerator.enumIssueStatus.IN_PROGRESS || newIssueStatus == (int)CEnumerator.enumIssueStatus.REOPENED)
                        {
                            // Moving an approved issue to IN_PROGRESS or REOPENED is open to a
                            // resolve user. The closure user table is queried only as a fallback
                            // when the caller is not a resolve user.
                            oDS = new DataSet();
                            otools.MakeParm(ref oDS, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            otools.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDBMgr.GetRowCount("ISSUE_RESOLVE_USERS", "ISSUE_ID", oDS) < 1)
                            {
                                oDS = new DataSet();
                                otools.MakeParm(ref oDS, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                                otools.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                                if (oDBMgr.GetRowCount("ISSUE_CLOSURE_USERS", "ISSUE_ID", oDS) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_NOT_AUTH_TO_ADD_RESOLUTION));
                                    return ReturnCode;
                                }
                            }
                        }

                        break;


                    // A closed issue can only go to IN_PROGRESS (resolve user) or REOPENED
                    // (closure user). Every other target falls to the else branch and is reported
                    // as an illegal transition.
                    case (int)CEnumerator.enumIssueStatus.CLOSED:
                        //validate the user is resolution user for In-Progress
                        if (newIssueStatus == (int)CEnumerator.enumIssueStatus.IN_PROGRESS)
                        {
                            oDS = new DataSet();
                            otools.MakeParm(ref oDS, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            otools.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDBMgr.GetRowCount("ISSUE_RESOLVE_USERS", "ISSUE_ID", oDS) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_NOT_AUTH_TO_ADD_RESOLUTION));
                                return ReturnCode;
                            }
                        }

                        //validate the user is closure user for Reopened
                        else if (newIssueStatus == (int)CEnumerator.enumIssueStatus.REOPENED)
                        {
                            oDS = new DataSet();
                            otools.MakeParm(ref oDS, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            otools.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDBMgr.GetRowCount("ISSUE_CLOSURE_USERS", "ISSUE_ID", oDS) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_NOT_AUTH_TO_ADD_CLOSURE));
                                return ReturnCode;
                            }
                        }
                        else
                        {
                            lstParam = new List<string>();
                            lstParam.Add(GetStatusMessage(issueStatus));
                            lstParam.Add(GetStatusMessage(newIssueStatus));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_ILLEGAL_STATUS_TRANSITION_DETAILED, lstParam));
                            return ReturnCode;
                        }
                        break;


                    // IN_PROGRESS to CLOSED needs no user check in this switch. The CLOSED case of
                    // the second switch then requires the caller to be a resolve user.
                    case (int)CEnumerator.enumIssueStatus.IN_PROGRESS:
                        if (!((newIssueStatus == (int)CEnumerator.enumIssueStatus.CLOSED) || newIssueStatus == (int)CEnumerator.enumIssueStatus.REOPENED))
                        {
                            lstParam = new List<string>();
                            lstParam.Add(GetStatusMessage(issueStatus));
                            lstParam.Add(GetStatusMessage(newIssueStatus));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_ILLEGAL_STATUS_TRANSITION_DETAILED, lstParam));
                            return ReturnCode;
                        }
                        
                        //validate the user is resolution user for Reopened
                        if (newIssueStatus == (int)CEnumerator.enumIssueStatus.REOPENED)
                        {
                            // Reopening from IN_PROGRESS needs a resolve user here. The REOPENED
                            // case of the second switch also requires a closure user, so the
                            // caller must be in both tables.
                            oDS = new DataSet();
                            otools.MakeParm(ref oDS, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            otools.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDBMgr.GetRowCount("ISSUE_RESOLVE_USERS", "ISSUE_ID", oDS) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_NOT_AUTH_TO_ADD_RESOLUTION));
                                return ReturnCode;
                            }
                        }
                        break;

                    case (int)CEnumerator.enumIssueStatus.REOPENED:
                        if (!(newIssueStatus == (int)CEnumerator.enumIssueStatus.CLOSED || newIssueStatus == (int)CEnumerator.enumIssueStatus.IN_PROGRESS))
                        {
                            lstParam = new List<string>();
                            lstParam.Add(GetStatusMessage(issueStatus));
                            lstParam.Add(GetStatusMessage(newIssueStatus));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_ILLEGAL_STATUS_TRANSITION_DETAILED, lstParam));
                            return ReturnCode;
                        }

                        //validate the user is closure user for Closed
                        if (newIssueStatus == (int)CEnumerator.enumIssueStatus.CLOSED)
                        {
                            // Closing a reopened issue is open to a closure user, with the resolve
                            // user table as a fallback. The second switch then asks for a resolve
                            // user as well, so a closure user who is not also a resolve user is
                            // still refused there.
                            oDS = new DataSet();
                            otools.MakeParm(ref oDS, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            otools.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDBMgr.GetRowCount("ISSUE_CLOSURE_USERS", "ISSUE_ID", oDS) < 1)
                            {
                                oDS = new DataSet();
                                otools.MakeParm(ref oDS, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                                otools.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                                if (oDBMgr.GetRowCount("ISSUE_RESOLVE_USERS", "ISSUE_ID", oDS) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_NOT_AUTH_TO_ADD_CLOSURE));
                                    return ReturnCode;
                                }
                            }
                        }
                        else if (newIssueStatus == (int)CEnumerator.enumIssueStatus.IN_PROGRESS)
                        {
                            oDS = new DataSet();
                            otools.MakeParm(ref oDS, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            otools.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDBMgr.GetRowCount("ISSUE_RESOLVE_USERS", "ISSUE_ID", oDS) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_NOT_AUTH_TO_ADD_RESOLUTION));
                                return ReturnCode;
                            }
                        }
                        break;


                    // Stored statuses without a case, such as REJECTED or a status that did not
                    // parse, pass this switch with no limit on the target. The second switch and
                    // the later checks still apply to them.
                    default:
                        break;
                }


                // This switch looks at the target status and can repeat a role check from the
                // first switch from the other side. A move must pass both switches.
                switch (newIssueStatus)
                {
                    // After the first switch, this case can only be reached from OPEN or from a
                    // status that switch does not list. In both cases the caller must be the
                    // stored approver, so moving OPEN to PENDING_FOR_APPROVAL is for the approver
                    // only.
                    case (int)CEnumerator.enumIssueStatus.PENDING_FOR_APPROVAL:
                        //validate the user is the approver
                        if (!(issueStatus == (int)CEnumerator.enumIssueStatus.IN_PROGRESS || issueStatus == (int)CEnumerator.enumIssueStatus.CLOSED))
                        {
                            if (approverId != moBaton.iUserId)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_NOT_AUTH_TO_ADD_RESOLUTION));
                                return ReturnCode;
                            }
                        }
                        break;

                    case (int)CEnumerator.enumIssueStatus.APPROVED:
                        // A move from PENDING_FOR_APPROVAL was already limited to the approver
                        // above. A move from any other source that reaches here needs a resolve
                        // user instead.
                        if (!(issueStatus == (int)CEnumerator.enumIssueStatus.PENDING_FOR_APPROVAL))
                        {
                            oDS = new DataSet();
                            otools.MakeParm(ref oDS, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            otools.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDBMgr.GetRowCount("ISSUE_RESOLVE_USERS", "ISSUE_ID", oDS) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_NOT_AUTH_TO_ADD_APPROVAL));
                                return ReturnCode;
                            }
                        }
                        break;

                    case (int)CEnumerator.enumIssueStatus.IN_PROGRESS:
                        // From REOPENED or CLOSED, this adds a closure-user requirement to the
                        // resolve-user check the first switch made. For example, CLOSED to
                        // IN_PROGRESS needs the caller in both ISSUE_RESOLVE_USERS and
                        // ISSUE_CLOSURE_USERS.
                        if (issueStatus == (int)CEnumerator.enumIssueStatus.REOPENED || issueStatus == (int)CEnumerator.enumIssueStatus.CLOSED)
                        {
                            oDS = new DataSet();
                            otools.MakeParm(ref oDS, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            otools.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDBMgr.GetRowCount("ISSUE_CLOSURE_USERS", "ISSUE_ID", oDS) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_NOT_AUTH_TO_ADD_RESOLUTION));
                                return ReturnCode;
                            }
                        }
                        break;

                    case (int)CEnumerator.enumIssueStatus.CLOSED:
                        // For these sources, closing also needs a resolve user. For example,
                        // APPROVED to CLOSED needs a closure user with IS_CLOSED = 1, no open
                        // closure rows on the issue, and the caller listed as a resolve user.
                        if (issueStatus == (int)CEnumerator.enumIssueStatus.REOPENED || issueStatus == (int)CEnumerator.enumIssueStatus.APPROVED || issueStatus == (int)CEnumerator.enumIssueStatus.PENDING_FOR_APPROVAL ||
                            issueStatus == (int)CEnumerator.enumIssueStatus.CLOSED || issueStatus == (int)CEnumerator.enumIssueStatus.IN_PROGRESS)
                        {
                            oDS = new DataSet();
                            otools.MakeParm(ref oDS, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            otools.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDBMgr.GetRowCount("ISSUE_RESOLVE_USERS", "ISSUE_ID", oDS) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_NOT_AUTH_TO_ADD_CLOSURE_FINAL_CLOSURE));
                                return ReturnCode;
                            }

                        }
                        break;
                    case (int)CEnumerator.enumIssueStatus.REOPENED:
                        // From IN_PROGRESS or CLOSED, reopening needs a closure user. IN_PROGRESS
                        // to REOPENED therefore needs the caller in both tables, because the first
                        // switch asked for a resolve user.
                        if (issueStatus == (int)CEnumerator.enumIssueStatus.IN_PROGRESS || issueStatus == (int)CEnumerator.enumIssueStatus.CLOSED)
                        {
                            oDS = new DataSet();
                            otools.MakeParm(ref oDS, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            otools.MakeParm(ref oDS, "USER_ID", CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDBMgr.GetRowCount("ISSUE_CLOSURE_USERS", "ISSUE_ID", oDS) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_NOT_AUTH_TO_ADD_CLOSURE));
                                return ReturnCode;
                            }
                        }
                        break;
                    case (int)CEnumerator.enumIssueStatus.REJECTED:
                        // An open issue or one pending approval may be rejected (as checked above); any other move to Rejected is refused.
                        if (!(issueStatus == (int)CEnumerator.enumIssueStatus.OPEN || issueStatus == (int)CEnumerator.enumIssueStatus.PENDING_FOR_APPROVAL))
                        {
                            lstParam = new List<string>();
                            lstParam.Add(GetStatusMessage(issueStatus));
                            lstParam.Add(GetStatusMessage(newIssueStatus));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_ILLEGAL_STATUS_TRANSITION_DETAILED, lstParam));
                            return ReturnCode;
                        }
                        break;
                    default:
                        break;
                }



                //Validate workflow after status transition is valid
                if (newIssueStatus != (int)CEnumerator.enumIssueStatus.APPROVED)
                {
                    // Every target except APPROVED, REJECTED included, needs an approver on the
                    // issue. This check, like the three below, does not return. A missing approver
                    // adds its own message and also triggers the summary message further down.
                    if (approverId < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_ISSUE_WITHOUT_APPROVER_STATUS_IS_NOT_ALLOWED));
                        bSuccess = false;
                        bValidateAllSucces = false;
                    }

                    // No target date fails the workflow check. No message is added here; the
                    // summary message below covers it.
                    if (dtApprovalDate == DateTime.MinValue)
                    {
                        bcreateHist = false;
                        bSuccess = false;
                        bValidateAllSucces = false;
                    }

                    oDS = new DataSet();
                    otools.MakeParm(ref oDS, "ISSUE_ID", CEnumerator.DBManager.DataTypes.Int, oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString(),
                         CEnumerator.DBManager.DBOperators.EqualTo);
                    // The issue needs at least one closure user. This count filters only on the
                    // issue, not on the caller.
                    if (oDBMgr.GetRowCount("ISSUE_CLOSURE_USERS", "ISSUE_ID", oDS) < 1)
                    {
                        bcreateHist = false;
                        bSuccess = false;
                        bValidateAllSucces = false;
                    }

                    oDS = new DataSet();
                    otools.MakeParm(ref oDS, "Issue_ID", CEnumerator.DBManager.DataTypes.Int, oIssueProcess.issueProcessHeader.ISSUE_ID.Value.ToString(),
                         CEnumerator.DBManager.DBOperators.EqualTo);
                    // The issue also needs at least one resolve user. With an approver and target
                    // date present but no closure users, only the summary message is added.
                    if (oDBMgr.GetRowCount("Issue_RESOLVE_USERS", "Issue_ID", oDS) < 1)
                    {
                        bcreateHist = false;
                        bSuccess = false;
                        bValidateAllSucces = false;
                    }

                    // One message covers any mix of missing target date, closure users and resolve
                    // users, in addition to the approver message above.
                    if (!bValidateAllSucces)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_ISSUE_WITHOUT_APPROVAL_DATE_ETC_STATUS_IS_NOT_ALLOWED));
                    }

                }

                // Rectification fields become allowed only when an APPROVED or REJECTED issue
                // moves to CLOSED or IN_PROGRESS. This runs after the workflow block, and that
                // block only ever sets the flag to false, which is already its starting value.
                if (issueStatus == (int)CEnumerator.enumIssueStatus.APPROVED || issueStatus == (int)CEnumerator.enumIssueStatus.REJECTED)
                {
                    if (newIssueStatus == (int)CEnumerator.enumIssueStatus.CLOSED || newIssueStatus == (int)CEnumerator.enumIssueStatus.IN_PROGRESS)
                    {
                        bcreateHist = true;
                    }
                }

                if (newIssueStatus == (int)CEnumerator.enumIssueStatus.CLOSED)
                {
                    // A null or MinValue finish date skips both date checks. Otherwise the date
                    // must lie between the creation date and today, inclusive, compared by
                    // calendar date only. For example, an issue created on a Tuesday and finished
                    // on the Monday before fails the first check. A creation date that did not
                    // parse is MinValue, so the first check cannot fail.
                    if (oIssueProcess.issueProcessHeader.ACTUAL_FINISH_DATE != null && oIssueProcess.issueProcessHeader.ACTUAL_FINISH_DATE != DateTime.MinValue)
                    {
                        if (oIssueProcess.issueProcessHeader.ACTUAL_FINISH_DATE.Value.Date < dtCreateDate.Date)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_ACTUAL_FINISH_DATE_GR8_THAN_CREATED_ON));
                            bSuccess = false;
                        }
                        else if(oIssueProcess.issueProcessHeader.ACTUAL_FINISH_DATE.Value.Date > DateTime.Today.Date)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_ACTUAL_FINISH_DATE_LESS_THAN_TODAY));
                            bSuccess = false;
                        }
                    }
                }

                // Outside the moves allowed above, a supplied rectification status and non-empty
                // remarks each add their own message. Both can be reported in one call.
                if (!bcreateHist)
                {
                    if (oIssueProcess.issueProcessHeader.RECTIFICATION_STATUS != null)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_RECTIFICATION_STATUS_NOT_ALLOWED_SELECT_ISSUE_FOR_STATUS));
                        bSuccess = false;
                    }

                    if (!string.IsNullOrEmpty(oIssueProcess.issueProcessHeader.RECTIFICATION_REMARKS))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_RECTIFICATION_REMARKS_NOT_ALLOWED_SELECT_ISSUE_FOR_STATUS));
                        bSuccess = false;
                    }
                }

                // Images are accepted only when the target is CLOSED or REOPENED. Any non-empty
                // image list with another target fails.
                if (newIssueStatus != (int)CEnumerator.enumIssueStatus.CLOSED && newIssueStatus != (int)CEnumerator.enumIssueStatus.REOPENED)
                {
                    if (oIssueProcess.issueProcessImages != null && oIssueProcess.issueProcessImages.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.MSG_IMAGES_ARE_NOT_ALLOWED_SELECT_ISSUE_FOR_STATUS));
                        bSuccess = false;
                    }
                }


                // Success needs every collected check to have passed. Messages from all the failed
                // checks are left in moBaton.Messages for the caller.
                if (bSuccess)
                {
                    ReturnCode = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception exp)
            {
                // The exception text is the only parameter of the general error message.
                // ReturnCode keeps Failed, and execution continues to the final return.
                lstParam = new List<string>();
                lstParam.Add(exp.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DefectManagement, (int)CMsgManager.enumDefectMgmt.ERR_BL_GENERAL, lstParam));
            }
            finally
            {
                // Because this is a finally block, it runs on every early return and on the
                // exception path, so the Entry diagnosis is always matched by Exit.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit, "", "", false, "");
                oDiag = null;
                oDBMgr = null;
                lstParam = null;
                lststrParam = null;
                ods_Issue = null;
                oDS = null;
            }
            // This line is reached only after the catch or after the last check in the try block.
            // Every early exit returns from inside the try with the Failed value.
            return ReturnCode;
        }
    }
}
