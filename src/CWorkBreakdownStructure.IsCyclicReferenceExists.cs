/*
 * Validates a request to indent or outdent a task in a work breakdown structure, and holds the
 * helpers it uses. ValidateChangeTaskLevel reads the task id and flags from INPUT_MAIN, loads the
 * task row and the WBS settings, and checks security and the WBS lock. It then tests the
 * task-state rules and records each failure both as a row in PROCESS_DETAILS and in one summary
 * message. For an indent it calls IsCyclicReferenceExists, which grows a table of task ids through
 * CollectLinkedTasks and IsTaskCollected and then looks for an id shared with a second query's
 * rows. UpdateWBSLastAccess writes the login name and current time against a task or a WBS, and
 * messages and the login name travel through the shared moBaton field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_FileManager;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using Wrench_Radar;
using System.Web;
using Microsoft.Exchange.WebServices.Data;
using System.DirectoryServices;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {

        /// <summary>
        /// Returns Success only when no rule failed; every other path leaves Failure. Bad input, a
        /// missing task row, a failed query, the security check, the lock check and an outdent of a
        /// non-summary task each return at once. The remaining task-state rules are all tested so
        /// that every broken rule is reported together. Expects INPUT_MAIN with TASK_ID,
        /// CHECK_IN_REQUIRED, INDENT_OUTDENT and PROCESS_ID, plus a PROCESS_DETAILS table that
        /// receives the per-rule entries.
        /// </summary>
        private CEnumerator.ReturnCode ValidateChangeTaskLevel(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);

            CDBManager oDBManager;
            CSecurity oSec;
            CTools oTools;
            CEnumerator.ReturnCode eRetCode = CEnumerator.ReturnCode.Failure;
            DataSet oDsWBSTasks = null;
            DataSet oDsTemp = null;
            DataSet oDsTempData = null;
            DataSet oDsReferenceParms = null;
            List<string> lstMsgParms = null;
            List<string> lstReferStatus = null;
            bool bIsValid = true;
            string sMessage = string.Empty;
            string sProcessDesc = string.Empty;
            string sLockedUserName = string.Empty;
            string sTaskName = string.Empty;
            string sLockedUser = string.Empty;
            int iTaskId = -1;
            int iParentTaskId = -1;
            int iSLNo = -1;
            int iTeamId = -1;
            int iStatus = -1;
            int iPackageBasedProgress = 0;
            int iIsSummary = 0;
            int iWBSId = -1;
            int iIsLocked = -1;
            int iCheckInReq = -1;
            int iIsDefinedTask = -1;
            int iObjectId = -1;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterProc);
                // The tests short-circuit in order, so Rows[0] is read only once the table exists
                // and has a row. A TASK_ID that does not parse as an integer also ends here with
                // message 2.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") ||
                    oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 2, null, 1), iFailureReasonType: CEnumerator.MessageType.Others,
                        eFinalReturnCode: CEnumerator.ReturnCode.Failure);
                    return eRetCode;
                }

                // If the value does not parse, TryParse leaves iCheckInReq at 0, and the lock rule
                // below then treats check-in as not required.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CHECK_IN_REQUIRED"].ToString(), out iCheckInReq);
                oDBManager = new CDBManager(ref moBaton);
                oSec = new CSecurity(ref moBaton);
                oTools = new CTools(ref moBaton);
                // Unlike the other input fields, INDENT_OUTDENT is read with int.Parse, so a
                // non-numeric value throws and ends in the catch block with message 1. A value of
                // 1 means outdent and anything else means indent; the same test is repeated
                // further down to choose which rules apply.
                if (int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["INDENT_OUTDENT"].ToString()) == 1)
                {
                    sProcessDesc = "Outdent task";
                }
                else
                {
                    sProcessDesc = "Indent task";
                }

                lstMsgParms = new List<string>();
                lstMsgParms.Add(iTaskId.ToString());
                // Query 4 loads the task's own row, keeping only the listed columns. A null result
                // or a result with no table is reported as a data-access failure (26), while an
                // empty table means the task was not found (499).
                oDsWBSTasks = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WHRPWRBKSTRC, 4, lstMsgParms),
                    "PARENT_ID,SLNO,TASK_LEVEL,WBS_ID,WF_TEAM_ID,STATUS,TASK_NAME,IS_SUMMARY"), false);
                if (oDsWBSTasks == null || oDsWBSTasks.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DBMANAGER, 26, null, 1), iFailureReasonType: CEnumerator.MessageType.Others,
                        eFinalReturnCode: CEnumerator.ReturnCode.Failure);
                    return eRetCode;
                }

                if (oDsWBSTasks.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 499, null, 1), iFailureReasonType: CEnumerator.MessageType.Others,
                        eFinalReturnCode: CEnumerator.ReturnCode.Failure);
                    bIsValid = false;
                    return eRetCode;
                }

                // TryParse leaves 0 for a null or non-numeric column, so a task with no parent
                // gets iParentTaskId 0, and the later "< 1" and "> 0" tests read that as no
                // parent.
                int.TryParse(oDsWBSTasks.Tables[0].Rows[0]["WBS_ID"].ToString(), out iWBSId);
                int.TryParse(oDsWBSTasks.Tables[0].Rows[0]["PARENT_ID"].ToString(), out iParentTaskId);
                int.TryParse(oDsWBSTasks.Tables[0].Rows[0]["SLNO"].ToString(), out iSLNo);
                int.TryParse(oDsWBSTasks.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out iTeamId);
                int.TryParse(oDsWBSTasks.Tables[0].Rows[0]["STATUS"].ToString(), out iStatus);
                sTaskName = oDsWBSTasks.Tables[0].Rows[0]["TASK_NAME"].ToString();
                int.TryParse(oDsWBSTasks.Tables[0].Rows[0]["IS_SUMMARY"].ToString(), out iIsSummary);
                oDsReferenceParms = new DataSet();
                lstMsgParms = new List<string>();
                lstMsgParms.Add(iWBSId.ToString());
                // Query 1 reads WBS-level settings for iWBSId. An empty result is accepted: the
                // package-based flag stays 0, the lock flag stays -1 and the locked user stays
                // empty, so neither the lock rule nor rule 254 can trip.
                oDsReferenceParms = oDBManager.GetData(
                    CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WHRPWRBKSTRC, 1, lstMsgParms),
                    "ORDER_ID,IS_PACKAGE_BASED_PROGRESS,IS_LOCKED,LOCKED_BY"),
                    false);
                if (oDsReferenceParms == null || oDsReferenceParms.Tables.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DBMANAGER, 26, null, 1), iFailureReasonType: CEnumerator.MessageType.Others,
                        eFinalReturnCode: CEnumerator.ReturnCode.Failure);
                    return eRetCode;
                }

                if (oDsReferenceParms.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDsReferenceParms.Tables[0].Rows[0]["IS_PACKAGE_BASED_PROGRESS"].ToString(), out iPackageBasedProgress);
                    int.TryParse(oDsReferenceParms.Tables[0].Rows[0]["IS_LOCKED"].ToString(), out iIsLocked);
                    sLockedUser = oDsReferenceParms.Tables[0].Rows[0]["LOCKED_BY"].ToString();
                }

                // Any access result other than CanRead stops validation. The failure text is not
                // built here; it is the last entry already on moBaton.Messages, and it is copied
                // into PROCESS_DETAILS.
                if (oSec.CheckSecurity<CEnumerator.WorkBreakdownStructure.Security>(
                    CEnumerator.Objects.PROJECTWORKBREAKDOWNSTRUCTURE,
                    iWBSId,
                    CEnumerator.WorkBreakdownStructure.Security.CanCreate,
                    moBaton.msLoginName,false) != CEnumerator.SecurityAccess.CanRead)
                {
                    sMessage = moBaton.Messages[moBaton.Messages.Count -1].ToString();
                    oTools.FillProcessDetails(
                        oDsInput.Tables["PROCESS_DETAILS"],
                        int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString()), //PROCESS_ID 
                        sProcessDesc,
                        CEnumerator.Objects.WBSTASK,
                        iTaskId,
                        sTaskName,
                        CEnumerator.ReturnCode.Failure,
                        sMessage,
                        -1,
                        CEnumerator.ErrorType.Error);
                    bIsValid = false;
                    return eRetCode;
                }
                // With check-in required, only a lock held by another login blocks; the stored
                // login is upper-cased and compared with moBaton.msLoginName as is. Without
                // check-in, any lock blocks, even the caller's own. In both cases the holder's
                // USER_NAME is looked up in USER_MSTR for the message (629 or 630).
                if (iIsLocked == 1)
                {
                    if (iCheckInReq == 1)
                    {
                        if (sLockedUser.ToUpper() != moBaton.msLoginName)
                        {
                            oDsTemp = null;
                            // oDsTemp is cleared first so the filter holds only this LOGIN_NAME
                            // condition.
                            CSQLManager.MakeParm(ref oDsTemp, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, sLockedUser, CEnumerator.DBManager.DBOperators.Equals);
                            oDBManager.GetFieldValue("USER_MSTR", "USER_NAME", ref sLockedUserName, oDsTemp);
                            lstMsgParms = new List<string>();
                            lstMsgParms.Add(sLockedUserName);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 629, lstMsgParms, 1), iFailureReasonType: CEnumerator.MessageType.Others,
                             eFinalReturnCode: CEnumerator.ReturnCode.Failure);
                            return eRetCode;
                        }
                    }
                    else
                    {
                        oDsTemp = null;
                        CSQLManager.MakeParm(ref oDsTemp, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, sLockedUser, CEnumerator.DBManager.DBOperators.Equals);
                        oDBManager.GetFieldValue("USER_MSTR", "USER_NAME", ref sLockedUserName, oDsTemp);
                        lstMsgParms = new List<string>();
                        lstMsgParms.Add(sLockedUserName);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 630, lstMsgParms, 1), iFailureReasonType: CEnumerator.MessageType.Others,
                      eFinalReturnCode: CEnumerator.ReturnCode.Failure);
                        return eRetCode;
                    }
                }

                // From here on, most failures are gathered rather than returned. Each one adds its
                // text to lstReferStatus, writes a Failure row for this task to PROCESS_DETAILS
                // and clears bIsValid, so the caller sees every broken rule at once.
                lstReferStatus = new List<string>();
                // A task that already has a team, or has any status other than Unassigned, fails
                // here with message 136 or 137 respectively.
                if (iTeamId > 0)
                {
                    sMessage = CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 136, null, 1);
                    lstReferStatus.Add(sMessage);
                    oTools.FillProcessDetails(
                        oDsInput.Tables["PROCESS_DETAILS"],
                        int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString()), //PROCESS_ID 
                        sProcessDesc,
                        CEnumerator.Objects.WBSTASK,
                        iTaskId,
                        sTaskName,
                        CEnumerator.ReturnCode.Failure,
                        sMessage,
                        -1,
                        CEnumerator.ErrorType.Error);
                    bIsValid = false;
                }

                if (iStatus != (int)CEnumerator.Task.Status.Unassigned)
                {
                    sMessage = CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 137, null, 1);
                    lstReferStatus.Add(sMessage);
                    oTools.FillProcessDetails(
                        oDsInput.Tables["PROCESS_DETAILS"],
                        int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString()), //PROCESS_ID 
                        sProcessDesc,
                        CEnumerator.Objects.WBSTASK,
                        iTaskId,
                        sTaskName,
                        CEnumerator.ReturnCode.Failure,
                        sMessage,
                        -1,
                        CEnumerator.ErrorType.Error);
                    bIsValid = false;
                }

                if (int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["INDENT_OUTDENT"].ToString()) == 1)
                {
                    // Outdenting a task whose IS_SUMMARY is 0 returns at once with message 350.
                    // Entries already gathered for 136 or 137 stay in PROCESS_DETAILS but are not
                    // folded into summary message 144.
                    if (iIsSummary == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 350, null, 1), iFailureReasonType: CEnumerator.MessageType.Others,
                            eFinalReturnCode: CEnumerator.ReturnCode.Failure);
                        return eRetCode;
                    }

                    // A task whose parent id parsed to 0 or less has no parent, so outdenting it
                    // fails with message 138.
                    if (iParentTaskId < 1)
                    {
                        sMessage = CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 138, null, 1);
                        lstReferStatus.Add(sMessage);
                        oTools.FillProcessDetails(
                            oDsInput.Tables["PROCESS_DETAILS"],
                            int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString()), //PROCESS_ID 
                            sProcessDesc,
                            CEnumerator.Objects.WBSTASK,
                            iTaskId,
                            sTaskName,
                            CEnumerator.ReturnCode.Failure,
                            sMessage,
                            -1,
                            CEnumerator.ErrorType.Error);
                        bIsValid = false;
                    }
                }
                else
                {
                    // This is the indent path. Rule 254 adds its message straight to moBaton, not
                    // to lstReferStatus or PROCESS_DETAILS, so it appears as its own message
                    // beside the summary.
                    if (iParentTaskId > 0 && iPackageBasedProgress == 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 254, forParams: null, subId: 1), iFailureReasonType: CEnumerator.MessageType.Others, eFinalReturnCode: CEnumerator.ReturnCode.Failure);
                        bIsValid = false;
                    }

                    // Query 84 takes the task's parent id, serial number and WBS id, and the rules
                    // below test the first row it returns. These rules check that row's team,
                    // summary flag, document flag, links and rule sets. An empty or missing result
                    // fails with message 138.
                    lstMsgParms = new List<string>();
                    lstMsgParms.Add(iParentTaskId.ToString());
                    lstMsgParms.Add(iSLNo.ToString());
                    lstMsgParms.Add(iWBSId.ToString());
                    oDsTempData = oDBManager.GetData(
                        CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WHRPWRBKSTRC, 84, lstMsgParms),
                            "TASK_ID,PARENT_ID,SLNO,STATUS,IS_DOCUMENTTASK, WF_TEAM_ID,IS_SUMMARY,CONTRIBUTION_TO_PROJECT"),
                        false);
                    if (oDsTempData == null || oDsTempData.Tables.Count < 1 || oDsTempData.Tables[0].Rows.Count < 1)
                    {
                        sMessage = CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 138, null, 1);
                        lstReferStatus.Add(sMessage);
                        oTools.FillProcessDetails(
                            oDsInput.Tables["PROCESS_DETAILS"],
                            int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString()), //PROCESS_ID 
                            sProcessDesc,
                            CEnumerator.Objects.WBSTASK,
                            iTaskId,
                            sTaskName,
                            CEnumerator.ReturnCode.Failure,
                            sMessage,
                            -1,
                            CEnumerator.ErrorType.Error);
                        bIsValid = false;
                    }
                    else
                    {
                        int.TryParse(oDsTempData.Tables[0].Rows[0]["WF_TEAM_ID"].ToString(), out iTeamId);
                        int.TryParse(oDsTempData.Tables[0].Rows[0]["STATUS"].ToString(), out iStatus);
                        int.TryParse(oDsTempData.Tables[0].Rows[0]["IS_SUMMARY"].ToString(), out iIsSummary);
                        int.TryParse(oDsTempData.Tables[0].Rows[0]["IS_DOCUMENTTASK"].ToString(), out iIsDefinedTask);
                        // The target row must have no team; a WF_TEAM_ID above 0 fails with
                        // message 139.
                        if (iTeamId > 0)
                        {
                            sMessage = CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 139, null, 1);
                            lstReferStatus.Add(sMessage);
                            oTools.FillProcessDetails(
                                oDsInput.Tables["PROCESS_DETAILS"],
                                int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString()), //PROCESS_ID 
                                sProcessDesc,
                                CEnumerator.Objects.WBSTASK,
                                iTaskId,
                                sTaskName,
                                CEnumerator.ReturnCode.Failure,
                                sMessage,
                                -1,
                                CEnumerator.ErrorType.Error);
                            bIsValid = false;
                        }

                        // The target row must be a summary task; an IS_SUMMARY of 0 fails with
                        // message 140.
                        if (iIsSummary == 0)
                        {
                            sMessage = CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 140, null, 1);
                            lstReferStatus.Add(sMessage);
                            oTools.FillProcessDetails(
                                oDsInput.Tables["PROCESS_DETAILS"],
                                int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString()), //PROCESS_ID 
                                sProcessDesc,
                                CEnumerator.Objects.WBSTASK,
                                iTaskId,
                                sTaskName,
                                CEnumerator.ReturnCode.Failure,
                                sMessage,
                                -1,
                                CEnumerator.ErrorType.Error);
                            bIsValid = false;
                        }

                        // A target row with IS_DOCUMENTTASK above 0 fails with message 141. Only
                        // otherwise are WBS_OBJECTS rows counted for TASK_ID iParentTaskId with
                        // the FEEDBACK link type, and any such row fails with message 142.
                        if (iIsDefinedTask > 0)
                        {
                            sMessage = CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 141, null, 1);
                            lstReferStatus.Add(sMessage);
                            oTools.FillProcessDetails(
                                oDsInput.Tables["PROCESS_DETAILS"],
                                int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString()), //PROCESS_ID 
                                sProcessDesc,
                                CEnumerator.Objects.WBSTASK,
                                iTaskId,
                                sTaskName,
                                CEnumerator.ReturnCode.Failure,
                                sMessage,
                                -1,
                                CEnumerator.ErrorType.Error);
                            bIsValid = false;
                        }
                        else
                        {
                            oDsTemp = new DataSet();
                            CSQLManager.MakeParm(ref oDsTemp, "TASK_ID", CEnumerator.DBManager.DataTypes.Number, iParentTaskId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            CSQLManager.MakeParm(ref oDsTemp, "LINK_TYPE", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.Task.WBSLinkType.FEEDBACK).ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            if (oDBManager.GetRowCount("WBS_OBJECTS", "OBJECT_ID", oDsTemp) > 0)
                            {
                                sMessage = CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 142, null, 1);
                                lstReferStatus.Add(sMessage);
                                oTools.FillProcessDetails(
                                    oDsInput.Tables["PROCESS_DETAILS"],
                                    int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString()), //PROCESS_ID 
                                    sProcessDesc,
                                    CEnumerator.Objects.WBSTASK,
                                    iTaskId,
                                    sTaskName,
                                    CEnumerator.ReturnCode.Failure,
                                    sMessage,
                                    -1,
                                    CEnumerator.ErrorType.Error);
                                bIsValid = false;
                            }
                        }

                        // Validation part for cyclic dependencies
                        // ------------------------------------
                        int.TryParse(oDsTempData.Tables[0].Rows[0]["TASK_ID"].ToString(), out iObjectId);
                        // The target row's TASK_ID is passed first and the moved task second. If
                        // that TASK_ID did not parse, TryParse has set iObjectId to 0, and both
                        // this check and the rule-set count below use 0.
                        if (IsCyclicReferenceExists(iObjectId, iTaskId, CEnumerator.Objects.WBSTASK))
                        {
                            sMessage = CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 187, null, 1);
                            lstReferStatus.Add(sMessage);
                            oTools.FillProcessDetails(
                                oDsInput.Tables["PROCESS_DETAILS"],
                                int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString()), //PROCESS_ID 
                                sProcessDesc,
                                CEnumerator.Objects.WBSTASK,
                                iTaskId,
                                sTaskName,
                                CEnumerator.ReturnCode.Failure,
                                sMessage,
                                -1,
                                CEnumerator.ErrorType.Error);
                            bIsValid = false;
                        }
                        // ------------------------------------
                        oDsTemp = null;
                        oDsTemp = new DataSet();
                        CSQLManager.MakeParm(ref oDsTemp, "TASK_ID", CEnumerator.DBManager.DataTypes.Number, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // Any WBS_TASK_RULE_SET row for the target task fails with message 177.
                        // This check runs whatever the cycle result was.
                        if (oDBManager.GetRowCount("WBS_TASK_RULE_SET", "RULE_SET_ID", oDsTemp) > 0)
                        {
                            sMessage = CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 177, null, 1);
                            lstReferStatus.Add(sMessage);
                            oTools.FillProcessDetails(
                                oDsInput.Tables["PROCESS_DETAILS"],
                                int.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString()), //PROCESS_ID 
                                sProcessDesc,
                                CEnumerator.Objects.WBSTASK,
                                iTaskId,
                                sTaskName,
                                CEnumerator.ReturnCode.Failure,
                                sMessage,
                                -1,
                                CEnumerator.ErrorType.Error);
                            bIsValid = false;
                        }
                    }
                }

                // The gathered texts become the single parameter of message 144, joined by a line
                // break plus five spaces. For example, failures A and B give "A\r\n     B".
                if (lstReferStatus != null && lstReferStatus.Count > 0)
                {
                    lstMsgParms = new List<string>();
                    lstMsgParms.Add(string.Join("\r\n     ", lstReferStatus));
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 144, lstMsgParms, 1), iFailureReasonType: CEnumerator.MessageType.Others,
                         eFinalReturnCode: CEnumerator.ReturnCode.Failure);
                }

                // Every addition to lstReferStatus also clears bIsValid, so a non-empty summary
                // always means Failure. Rule 254 clears bIsValid without adding to the list.
                if (bIsValid)
                {
                    eRetCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as one from int.Parse on INDENT_OUTDENT or PROCESS_ID,
                // becomes message 1 carrying ex.Message. The method then returns Failure, because
                // eRetCode is set to Success only as the last step of the try block.
                lstMsgParms = new List<string>();
                lstMsgParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 1, lstMsgParms, 1), iFailureReasonType: CEnumerator.MessageType.Others,
                        eFinalReturnCode: CEnumerator.ReturnCode.Failure);
            }
            finally
            {
                // The finally block also runs on each early return, so every entry diagnosis is
                // paired with an exit diagnosis.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitProc);
                oDiagnostics = null;
                oDBManager = null;
                oSec = null;
                oDsWBSTasks = null;
                oDsTempData = null;
                lstReferStatus = null;
                oDsTemp = null;
                lstMsgParms = null;
                oTools = null;
                oDsReferenceParms = null;
            }

            return eRetCode;
        }

        /// <summary>
        /// Records the caller's login name and the current time, at minute accuracy, against one
        /// task (query 1067) or one WBS (query 1141). Any other object type builds no SQL, so
        /// nothing runs. There is no catch block here, so the NucleusException thrown for an id
        /// below 1 reaches the caller after the finally block has run.
        /// </summary>
        private void UpdateWBSLastAccess(CEnumerator.Objects oObjectType, int iObjectId)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager;
            CTools oTools;
            List<string> lstMsgParms;
            List<string> lstSqls = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterProc);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                lstSqls = new List<string>();
                if (iObjectId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WHRPWRBKSTRC, 2, null, 1));
                }

                if (oObjectType == CEnumerator.Objects.WBSTASK)
                {
                    lstMsgParms = new List<string>();
                    lstMsgParms.Add(moBaton.msLoginName);
                    lstMsgParms.Add(oTools.GetDate(CEnumerator.TimeAccuracy.Minute, false));
                    lstMsgParms.Add(iObjectId.ToString());
                    lstSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.WHRPWRBKSTRC, 1067, lstMsgParms));
                }
                else if (oObjectType == CEnumerator.Objects.PROJECTWORKBREAKDOWNSTRUCTURE)
                {
                    lstMsgParms = new List<string>();
                    lstMsgParms.Add(moBaton.msLoginName);
                    lstMsgParms.Add(oTools.GetDate(CEnumerator.TimeAccuracy.Minute, false));
                    lstMsgParms.Add(iObjectId.ToString());
                    lstSqls.Add(CSQLManager.GetSQL(CEnumerator.Modules.WHRPWRBKSTRC, 1141, lstMsgParms));
                }

                // ExecuteSQL runs only when a statement was built. On a non-Success result,
                // data-access message 26 is added; the method returns nothing, so callers learn of
                // the failure only through moBaton.
                if (lstSqls.Count > 0 && oDBManager.ExecuteSQL(lstSqls) != CEnumerator.ReturnCode.Success)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DBMANAGER, 26, null, 1), iFailureReasonType: CEnumerator.MessageType.Others,
                                             eFinalReturnCode: CEnumerator.ReturnCode.Failure);
                    return;
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitProc);
                oDiagnostics = null;
                oDBManager = null;
                oTools = null;
                lstMsgParms = null;
                lstSqls = null;
            }
        }

        /// <summary>
        /// Query 102 runs for iTaskId and query 103 for iObjectId. The second result is then grown
        /// with every task reachable over DEPENDS links, and the method returns true as soon as any
        /// TASK_ID appears in both sets. Object types other than WBSTASK always give false. bExists
        /// starts true and is cleared only after a full comparison finds no match, so a null query
        /// 102 result, or one with no table, also yields true.
        /// </summary>
        public bool IsCyclicReferenceExists(int iTaskId, int iObjectId, CEnumerator.Objects eObjectType)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsParentTasks, oDsLinkedTasks;
            DataRow[] oRows;
            List<string> lstMsgParms = null;
            bool bExists = true;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterProc);
                if (eObjectType != CEnumerator.Objects.WBSTASK)
                { return false; }
                lstMsgParms = new List<string>();
                lstMsgParms.Add(iTaskId.ToString());
                oDsParentTasks = new DataSet();
                CDBManager oDBManager = new CDBManager(ref moBaton);
                oDsParentTasks = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WHRPWRBKSTRC, 102, lstMsgParms), false);

                lstMsgParms = new List<string>();
                lstMsgParms.Add(iObjectId.ToString());
                oDsLinkedTasks = new DataSet();
                // oDsLinkedTasks doubles as the collection table: CollectLinkedTasks appends rows
                // to its first table through the ref parameter.
                oDsLinkedTasks = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WHRPWRBKSTRC, 103, lstMsgParms), false);
                if (oDsLinkedTasks != null && oDsLinkedTasks.Tables.Count > 0 && oDsLinkedTasks.Tables[0].Rows.Count > 0)
                {
                    // Only rows that have a LINKED_TASK_ID are expanded, and each expansion starts
                    // from that row's TASK_ID. oRows is fixed before the loop, so rows appended by
                    // CollectLinkedTasks are not iterated here; CollectLinkedTasks walks them
                    // through its own recursion.
                    oRows = oDsLinkedTasks.Tables[0].Select("LINKED_TASK_ID IS NOT NULL");
                    if (oRows != null && oRows.Length > 0)
                    {
                        for (int j = 0; j < oRows.Length; j++)
                        {

                            CollectLinkedTasks(int.Parse(oRows[j]["TASK_ID"].ToString()), ref oDsLinkedTasks);
                        }
                    }
                }

                // For example, suppose query 102 gives TASK_IDs 5 and 9, and query 103 gives 12
                // with a LINKED_TASK_ID. If task 12 has a DEPENDS link to OBJECT_ID 9, the table
                // grows to 12 and 9, and the pair 9 = 9 returns true.
                if (oDsParentTasks != null && oDsParentTasks.Tables.Count > 0)
                {
                    for (int i = 0; i < oDsParentTasks.Tables[0].Rows.Count; i++)
                    {
                        // Every pair is compared, so the cost is the row count of query 102 times
                        // the row count of the grown table.
                        for (int k = 0; k < oDsLinkedTasks.Tables[0].Rows.Count; k++)
                        {

                            if (int.Parse(oDsParentTasks.Tables[0].Rows[i]["TASK_ID"].ToString()) == int.Parse(oDsLinkedTasks.Tables[0].Rows[k]["TASK_ID"].ToString()))
                            {
                                return bExists;
                            }
                        }
                    }
                    // This line is reached only when no pair matched, which is the only way
                    // bExists becomes false.
                    bExists = false;
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitProc);
                oDiagnostics = null;
                lstMsgParms = null;
                oDsParentTasks = null;
                oDsLinkedTasks = null;
            }
            return bExists;
        }

        /// <summary>
        /// This method does a depth-first walk over DEPENDS links from iTaskId. For each OBJECT_ID
        /// found, it adds a row to oDsLinkedTasks.Tables[0] that carries only TASK_ID, and then
        /// recurses into it. A task already present in the table is skipped, so each task is added
        /// and walked at most once.
        /// </summary>
        private void CollectLinkedTasks(int iTaskId, ref DataSet oDsLinkedTasks)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> lstMsgParms = null;
            DataSet oDsTasks;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EnterProc);
                CDBManager oDBManager = new CDBManager(ref moBaton);
                lstMsgParms = new List<string>();
                lstMsgParms.Add(iTaskId.ToString());
                // Query 104 takes the task id and the DEPENDS link type, and only OBJECT_ID is
                // kept from its rows.
                lstMsgParms.Add(((int)CEnumerator.Task.WBSLinkType.DEPENDS).ToString());
                oDsTasks = new DataSet();
                oDsTasks = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WHRPWRBKSTRC, 104, lstMsgParms),"OBJECT_ID"), false);
                if (oDsTasks != null && oDsTasks.Tables.Count > 0 && oDsTasks.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsTasks.Tables[0].Rows.Count; i++)
                    {
                        // The lookup covers the whole shared table, including the rows that came
                        // from query 103, so a task already listed is neither added nor walked
                        // again. This is what ends the recursion on a loop of links: starting from
                        // 3 with links 3 to 4 and 4 to 3, task 4 is added and walked, and its link
                        // back to 3 is skipped.
                        if (IsTaskCollected(int.Parse(oDsTasks.Tables[0].Rows[i]["OBJECT_ID"].ToString()), oDsLinkedTasks.Tables[0]))
                        {
                            continue;
                        }

                        // The row is added before the recursive call, so a deeper walk that loops
                        // back finds it already collected. Recursion depth grows with the longest
                        // chain of newly found tasks.
                        DataRow row = oDsLinkedTasks.Tables[0].NewRow();
                        row["TASK_ID"] = oDsTasks.Tables[0].Rows[i]["OBJECT_ID"];
                        oDsLinkedTasks.Tables[0].Rows.Add(row);
                        CollectLinkedTasks(int.Parse(oDsTasks.Tables[0].Rows[i]["OBJECT_ID"].ToString()), ref oDsLinkedTasks);
                    }
                }
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitProc);
                oDiagnostics = null;
                lstMsgParms = null;
                oDsTasks = null;
            }
        }

        /// <summary>
        /// Scans every row of the table in turn. A row whose TASK_ID is null or non-numeric fails
        /// TryParse and is passed over. Because each new OBJECT_ID is checked against all rows,
        /// collecting n tasks costs on the order of n squared comparisons.
        /// </summary>
        private bool IsTaskCollected(int iTaskId, DataTable oTable)
        {
            int iRowTaskId;
            foreach (DataRow oRow in oTable.Rows)
            {
                if (int.TryParse(oRow["TASK_ID"].ToString(), out iRowTaskId) && iRowTaskId == iTaskId)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
