/*
 * Decides whether a requested snag status change may go ahead. It reads the snag's stored status,
 * approver, order id, target date and creation date from the database, then checks the requested
 * status against the stored one in a switch that works as a transition table. Permission checks in
 * that switch count rows in SNAG_CLOSURE_USERS and SNAG_RESOLVE_USERS for the current user. A
 * broken transition rule adds an error to moBaton.Messages and returns Failure at once. The field
 * checks after the switch only clear a shared flag, so every such problem is reported in one pass
 * before the result is decided.
 */
using System;
using System.Collections.Generic;
using System.Data;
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
        /// Returns Success only if validation is skipped or every check passes; otherwise Failure.
        /// The reasons reach the caller only through moBaton.Messages, never as the return value.
        /// </summary>
        public CEnumerator.ReturnCode ValidateProcessSnag(SnagProcessLog oSnagProcess)
        {
            // Starts as Failure so that each early return reports failure without setting the
            // result again.
            CEnumerator.ReturnCode nReturn = CEnumerator.ReturnCode.Failure;
            // Diagnostics started here are closed in the finally block, so the EndTime call runs
            // on every exit path, including the early returns.
            var oDiagnosis = new CDiagnostics(ref moBaton);
            CDBManager oDBAccess = null;
            List<string> sMsgParams = null;
            var oUtilities = new CUtility(ref moBaton);
            DataSet oDataSet = null;
            DataSet oParamDataSet = null;
            List<string> aParamValues = null;
            // These -1 and MinValue defaults do not survive a failed parse, because TryParse
            // writes 0 (or DateTime.MinValue) to its out variable when parsing fails.
            int nSnagOrderId = -1;
            int nApprover = -1;
            DateTime dtTargetDate = DateTime.MinValue;
            // Collects failures from the checks after the switch, so those checks report every
            // problem instead of stopping at the first one.
            bool bSuccess = true;
            // Set to false when the target date or either user list is missing for an Open
            // request; it makes message 71 appear once, however many of those three tests failed.
            bool bSSEUsers = true;
            int nPrevStatus = -1;
            int nSelStatus = -1;
            string nPrevStatusName = string.Empty;
            // Set to true only for Open or InQA moving to Resolved or Closed; it turns off the
            // checks that forbid rectification data.
            bool bSkipPreview = false;
            string nSelStatusName = string.Empty;
            DateTime dtCreatedOn = DateTime.MinValue;
            try
            {
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartTime);
                oDBAccess = new CDBManager(ref moBaton);
                var oTools = new CTools(ref moBaton);
                // Runs before any header field is read, so a null request fails with message 2 and
                // no database access.
                if (oSnagProcess == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 2), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.Error);

                    return nReturn;
                }

                // A header with SKIP_VALIDATION equal to 1 bypasses every rule and returns Success
                // before the snag is loaded.
                if (oSnagProcess.snagProcessHeader.SKIP_VALIDATION != null && oSnagProcess.snagProcessHeader.SKIP_VALIDATION == 1)
                {
                    nReturn = CEnumerator.ReturnCode.Success;
                    return nReturn;
                }

                // The SNAG_ID is the only value substituted into SNAGSHEET query 7.
                aParamValues = new List<string>();
                aParamValues.Add(oSnagProcess.snagProcessHeader.SNAG_ID.Value.ToString());

                oDataSet = new DataSet();
                // FilterFields limits the query to the five columns read from the first row below.
                oDataSet = oDBAccess.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.SNAGSHEET, 7, aParamValues),
                    "SNAG_STATUS,TARGET_DATE,APPROVER,ORDER_ID,CREATED_ON"), false);


                // A missing or empty result means the snag could not be found; message 3 is added
                // and the method fails.
                if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 3), "", -1, -1, "", 1,
                        null, CEnumerator.MessageType.Error);
                    return nReturn;
                }

                // If SNAG_STATUS is empty or not numeric, nPrevStatus becomes 0. That value
                // matches no case in the switch, so the method goes straight to the common checks
                // after it.
                int.TryParse(oDataSet.Tables[0].Rows[0]["SNAG_STATUS"].ToString(), out nPrevStatus);
                // An unreadable approver becomes 0. The approver comparisons then only match a
                // user id of 0, and an Open request fails the approver test further down.
                int.TryParse(oDataSet.Tables[0].Rows[0]["APPROVER"].ToString(), out nApprover);
                // The requested status comes from the request header. The previous status always
                // comes from the database row, never from the caller.
                nSelStatus = oSnagProcess.snagProcessHeader.SNAG_STATUS.Value;
                int.TryParse(oDataSet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out nSnagOrderId);
                // An empty or invalid TARGET_DATE leaves dtTargetDate at MinValue, which the Open
                // check below treats as no target date.
                DateTime.TryParse(oDataSet.Tables[0].Rows[0]["TARGET_DATE"].ToString(), out dtTargetDate);
                // An unreadable CREATED_ON leaves MinValue, so the earlier-than-created test on
                // the finish date can never fail.
                DateTime.TryParse(oDataSet.Tables[0].Rows[0]["CREATED_ON"].ToString(), out dtCreatedOn);

                // Each case either returns Failure or breaks. A stored status not listed here
                // skips straight to the checks after the switch.
                switch (nPrevStatus)
                {
                    // From New, only Open or Due may be chosen, and only by the snag's approver;
                    // any other target gets message 63.
                    case (int)CEnumerator.SnagStatus.New: // 1
                        {
                            if ((nSelStatus == (int)CEnumerator.SnagStatus.Open) ||
                                (nSelStatus == (int)CEnumerator.SnagStatus.Due)) // 2 or 6
                            {
                                // The approver is compared with the logged-in user id held in
                                // moBaton.iUserId; a mismatch gives message 64.
                                if (nApprover != moBaton.iUserId)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 64), "", -1, -1, "", 1, null,
                                                        CEnumerator.MessageType.Error);
                                    return nReturn;
                                }
                            }
                            else
                            {
                                // Message 63 is built from two parameters, the display names of
                                // the stored and the requested status, both taken from
                                // GetStatusMessage.
                                sMsgParams = new List<string>();
                                sMsgParams.Add(GetStatusMessage(nPrevStatus));
                                sMsgParams.Add(GetStatusMessage(nSelStatus));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 63, sMsgParams), "", -1, -1, "", 1, null,
                                    CEnumerator.MessageType.Error);
                                return nReturn;
                            }
                            break;
                        }
                    // From Open, going back to New or staying Open is rejected. Due needs the
                    // approver, and Closed, Resolved and InQA need entries in the user tables. A
                    // requested value not tested here passes this case.
                    case (int)CEnumerator.SnagStatus.Open: //2
                        {
                            if (nSelStatus == (int)CEnumerator.SnagStatus.New) //1
                            {
                                sMsgParams = new List<string>();
                                sMsgParams.Add(GetStatusMessage(nPrevStatus));
                                sMsgParams.Add(GetStatusMessage(nSelStatus));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 63, sMsgParams), "", -1, -1, "", 1,
                                    null, CEnumerator.MessageType.Error);
                                return nReturn;
                            }
                            else if (nSelStatus == (int)CEnumerator.SnagStatus.Due) //6
                            {
                                if (nApprover != moBaton.iUserId)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 65), "", -1, -1, "", 1,
                                        null, CEnumerator.MessageType.Error);
                                    return nReturn;
                                }
                            }
                            else if (nSelStatus == (int)CEnumerator.SnagStatus.Closed) //5
                            {
                                // GetRowCount counts rows of SNAG_CLOSURE_USERS that match both
                                // SNAG_ID and USER_ID, so this checks that the current user is a
                                // closure user of this snag.
                                oParamDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oParamDataSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.Number,
                                    oSnagProcess.snagProcessHeader.SNAG_ID.Value.ToString());
                                CSQLManager.MakeParm(ref oParamDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Number,
                                    moBaton.iUserId.ToString());
                                if (oDBAccess.GetRowCount("SNAG_CLOSURE_USERS", "SNAG_ID", oParamDataSet) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 66), "", -1, -1,
                                        "", 1, null, CEnumerator.MessageType.Error);
                                    return nReturn;
                                }

                                // A fresh DataSet is built for each query so that parameters from
                                // the previous query are not carried over. If the current user has
                                // not yet closed (no IS_CLOSED 1 row), closing is allowed.
                                oParamDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oParamDataSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.Number,
                                    oSnagProcess.snagProcessHeader.SNAG_ID.Value.ToString());
                                CSQLManager.MakeParm(ref oParamDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Number,
                                    moBaton.iUserId.ToString());
                                CSQLManager.MakeParm(ref oParamDataSet, "IS_CLOSED", CEnumerator.DBManager.DataTypes.Number, "1");
                                if (oDBAccess.GetRowCount("SNAG_CLOSURE_USERS", "SNAG_ID", oParamDataSet) <= 0)
                                    break;

                                // USER_ID is left out here, so this counts every closure user of
                                // the snag who has not closed. For example, if this user has
                                // closed but another closure user still has IS_CLOSED 0, the count
                                // is 1 and message 20 is returned; if all have closed, the count
                                // is 0 and the request passes.
                                oParamDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oParamDataSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.Number,
                                    oSnagProcess.snagProcessHeader.SNAG_ID.Value.ToString());
                                CSQLManager.MakeParm(ref oParamDataSet, "IS_CLOSED", CEnumerator.DBManager.DataTypes.Number, "0");
                                if (oDBAccess.GetRowCount("SNAG_CLOSURE_USERS", "SNAG_ID", oParamDataSet) <= 0)
                                    break;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 20), "", -1, -1, "", 1,
                                    null, CEnumerator.MessageType.Error);
                                return nReturn;
                            }
                            else if (nSelStatus == (int)CEnumerator.SnagStatus.Resolved) //4
                            {

                                // Resolving from Open is allowed for a resolve user of this snag,
                                // or failing that for a closure user; otherwise message 67 is
                                // added.
                                oParamDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oParamDataSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.Number,
                                   oSnagProcess.snagProcessHeader.SNAG_ID.Value.ToString());
                                CSQLManager.MakeParm(ref oParamDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Number,
                                   moBaton.iUserId.ToString());
                                if (oDBAccess.GetRowCount("SNAG_RESOLVE_USERS", "SNAG_ID", oParamDataSet) >= 1)
                                    break;
                                oParamDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oParamDataSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.Number,
                                    oSnagProcess.snagProcessHeader.SNAG_ID.Value.ToString());
                                CSQLManager.MakeParm(ref oParamDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Number,
                                    moBaton.iUserId.ToString());
                                if (oDBAccess.GetRowCount("SNAG_CLOSURE_USERS", "SNAG_ID", oParamDataSet) >= 1)
                                    break;

                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 67), "", -1, -1, "", 1,
                                    null, CEnumerator.MessageType.Error);
                                return nReturn;
                            }
                            else if (nSelStatus == (int)CEnumerator.SnagStatus.Open) //2
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 108), "", -1, -1, "", 1,
                                    null, CEnumerator.MessageType.Error);
                                return nReturn;
                            }
                            else if (nSelStatus == (int)CEnumerator.SnagStatus.InQA) // 3
                            {
                                // This query has no USER_ID, so any closure user who has already
                                // closed the snag blocks moving it to InQA (message 117).
                                oParamDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oParamDataSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.Number,
                                   oSnagProcess.snagProcessHeader.SNAG_ID.Value.ToString());
                                CSQLManager.MakeParm(ref oParamDataSet, "IS_CLOSED", CEnumerator.DBManager.DataTypes.Number, "1");
                                if (oDBAccess.GetRowCount("SNAG_CLOSURE_USERS", "SNAG_ID", oParamDataSet) > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 117), "", -1, -1,
                                        "", 1, null, CEnumerator.MessageType.Error);
                                    return nReturn;
                                }

                                // After that, the current user must also be a resolve user of the
                                // snag, or message 67 is added.
                                oParamDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oParamDataSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.Number,
                                      oSnagProcess.snagProcessHeader.SNAG_ID.Value.ToString());
                                CSQLManager.MakeParm(ref oParamDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Number,
                                   moBaton.iUserId.ToString());
                                if (oDBAccess.GetRowCount("SNAG_RESOLVE_USERS", "SNAG_ID", oParamDataSet) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 67), "", -1, -1, "", 1,
                                        null, CEnumerator.MessageType.Error);
                                    return nReturn;
                                }


                            }

                            break;
                        }
                    // From Resolved, Closed and Open need the current user to be a closure user. A
                    // failure gives message 66 for Closed and 68 for Open.
                    case (int)CEnumerator.SnagStatus.Resolved: //4
                        {
                            if (nSelStatus == (int)CEnumerator.SnagStatus.Closed ||
                                nSelStatus == (int)CEnumerator.SnagStatus.Open)
                            {
                                oParamDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oParamDataSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.Number,
                                    oSnagProcess.snagProcessHeader.SNAG_ID.Value.ToString());
                                CSQLManager.MakeParm(ref oParamDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Number,
                                    moBaton.iUserId.ToString());
                                if (oDBAccess.GetRowCount("SNAG_CLOSURE_USERS", "SNAG_ID", oParamDataSet) < 1)
                                {
                                    if (nSelStatus == (int)CEnumerator.SnagStatus.Closed)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 66), "", -1, -1, "", 1,
                                                             null, CEnumerator.MessageType.Error);
                                        return nReturn;
                                    }
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 68), "", -1, -1, "", 1,
                                                         null, CEnumerator.MessageType.Error);
                                    return nReturn;
                                }

                                // Open is accepted once the closure-user check passes; only Closed
                                // goes on to the check below.
                                if (nSelStatus != (int)CEnumerator.SnagStatus.Closed) break;
                                oParamDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oParamDataSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.Number,
                                    oSnagProcess.snagProcessHeader.SNAG_ID.Value.ToString());
                                CSQLManager.MakeParm(ref oParamDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Number,
                                    moBaton.iUserId.ToString());
                                // If the current user already has an IS_CLOSED 1 row for this
                                // snag, a second close is refused with message 20.
                                CSQLManager.MakeParm(ref oParamDataSet, "IS_CLOSED", CEnumerator.DBManager.DataTypes.Number, "1");
                                if (oDBAccess.GetRowCount("SNAG_CLOSURE_USERS", "SNAG_ID", oParamDataSet) <= 0)
                                    break;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 20), "", -1, -1, "", 1,
                                                         null, CEnumerator.MessageType.Error);
                                return nReturn;
                            }

                            // From Resolved to InQA, only a resolve user of this snag may move it.
                            if (nSelStatus == (int)CEnumerator.SnagStatus.InQA)
                            {
                                oParamDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oParamDataSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.Number,
                                    oSnagProcess.snagProcessHeader.SNAG_ID.Value.ToString());
                                CSQLManager.MakeParm(ref oParamDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Number,
                                    moBaton.iUserId.ToString());
                                if (oDBAccess.GetRowCount("SNAG_RESOLVE_USERS", "SNAG_ID", oParamDataSet) >= 1)
                                    break;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 67), "", -1, -1, "", 1,
                                                     null, CEnumerator.MessageType.Error);
                                return nReturn;
                            }

                            // Any other target from Resolved, including New, Due and Resolved
                            // itself, falls through to message 63.
                            sMsgParams = new List<string>();
                            sMsgParams.Add(GetStatusMessage(nPrevStatus));
                            sMsgParams.Add(GetStatusMessage(nSelStatus));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 63, sMsgParams), "", -1, -1, "", 1, null,
                                                CEnumerator.MessageType.Error);
                            return nReturn;
                        }
                    case (int)CEnumerator.SnagStatus.InQA: //3
                        {
                            // From InQA, only Resolved or Open may be chosen. Both need the
                            // current user to be a resolve user of the snag.
                            if (nSelStatus != (int)CEnumerator.SnagStatus.Resolved &&
                                nSelStatus != (int)CEnumerator.SnagStatus.Open)
                            {
                                sMsgParams = new List<string>();
                                sMsgParams.Add(GetStatusMessage(nPrevStatus));
                                sMsgParams.Add(GetStatusMessage(nSelStatus));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 63, sMsgParams), "", -1, -1, "", 1, null,
                                                    CEnumerator.MessageType.Error);
                                return nReturn;
                            }

                            oParamDataSet = new DataSet();
                            CSQLManager.MakeParm(ref oParamDataSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.Number,
                                oSnagProcess.snagProcessHeader.SNAG_ID.Value.ToString());
                            CSQLManager.MakeParm(ref oParamDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Number,
                                moBaton.iUserId.ToString());
                            if (oDBAccess.GetRowCount("SNAG_RESOLVE_USERS", "SNAG_ID", oParamDataSet) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 67), "", -1, -1, "", 1,
                                                     null, CEnumerator.MessageType.Error);
                                return nReturn;
                            }
                            break;
                        }
                    case (int)CEnumerator.SnagStatus.Closed: //5
                        {
                            // A closed snag may move to Open or Resolved only if the current user
                            // is a closure user; otherwise message 68 is added.
                            if (nSelStatus == (int)CEnumerator.SnagStatus.Open ||
                                nSelStatus == (int)CEnumerator.SnagStatus.Resolved)
                            {
                                oParamDataSet = new DataSet();
                                CSQLManager.MakeParm(ref oParamDataSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.Number,
                                    oSnagProcess.snagProcessHeader.SNAG_ID.Value.ToString());
                                CSQLManager.MakeParm(ref oParamDataSet, "USER_ID", CEnumerator.DBManager.DataTypes.Number,
                                    moBaton.iUserId.ToString());
                                if (oDBAccess.GetRowCount("SNAG_CLOSURE_USERS", "SNAG_ID", oParamDataSet) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 68), "", -1, -1, "", 1,
                                                         null, CEnumerator.MessageType.Error);
                                    return nReturn;
                                }
                            }
                            else if (nSelStatus == (int)CEnumerator.SnagStatus.Closed)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 20), "", -1, -1, "",
                                    1, null, CEnumerator.MessageType.Error);
                                return nReturn;
                            }
                            else
                            {
                                sMsgParams = new List<string>();
                                sMsgParams.Add(GetStatusMessage(nPrevStatus));
                                sMsgParams.Add(GetStatusMessage(nSelStatus));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 63, sMsgParams), "", -1, -1, "", 1, null,
                                                    CEnumerator.MessageType.Error);
                                return nReturn;
                            }
                            break;
                        }
                    case (int)CEnumerator.SnagStatus.Due: // 6
                        {
                            // From Due, only Open is allowed, and only for the approver; a
                            // mismatch gives message 68.
                            if (nSelStatus == (int)CEnumerator.SnagStatus.Open)
                            {
                                if (nApprover != moBaton.iUserId)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 68), "", -1, -1, "", 1,
                                        null, CEnumerator.MessageType.Error);
                                    return nReturn;
                                }
                            }
                            else
                            {
                                sMsgParams = new List<string>();
                                sMsgParams.Add(GetStatusMessage(nPrevStatus));
                                sMsgParams.Add(GetStatusMessage(nSelStatus));
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 63, sMsgParams), "", -1, -1, "", 1,
                                    null, CEnumerator.MessageType.Error);
                                return nReturn;
                            }

                            break;
                        }
                }

                // Every Open request needs an approver id of at least 1, a target date, and at
                // least one closure user and one resolve user for the snag. These checks run
                // whatever the previous status was.
                if (nSelStatus == (int)CEnumerator.SnagStatus.Open)
                {
                    if (nApprover < 1)
                    {
                        // A missing approver has its own message, 69, unlike the other three
                        // tests, which share message 71.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 69), "", -1, -1, "", 1,
                            null, CEnumerator.MessageType.Error);
                        bSuccess = false;
                    }

                    if (dtTargetDate == DateTime.MinValue)
                    {
                        bSSEUsers = false;
                        bSuccess = false;
                    }


                    oParamDataSet = new DataSet();
                    // Only SNAG_ID is passed here, so any closure user at all satisfies this test,
                    // not just the current user.
                    CSQLManager.MakeParm(ref oParamDataSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.Number,
                       oSnagProcess.snagProcessHeader.SNAG_ID.Value.ToString());
                    if (oDBAccess.GetRowCount("SNAG_CLOSURE_USERS", "SNAG_ID", oParamDataSet) < 1)
                    {
                        bSSEUsers = false;
                        bSuccess = false;
                    }

                    oParamDataSet = new DataSet();
                    CSQLManager.MakeParm(ref oParamDataSet, "SNAG_ID", CEnumerator.DBManager.DataTypes.Number,
                      oSnagProcess.snagProcessHeader.SNAG_ID.Value.ToString());
                    if (oDBAccess.GetRowCount("SNAG_RESOLVE_USERS", "SNAG_ID", oParamDataSet) < 1)
                    {
                        bSSEUsers = false;
                        bSuccess = false;
                    }


                    if (!bSSEUsers)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 71), "", -1, -1, "", 1,
                        null, CEnumerator.MessageType.Error);

                    }

                }

                // For a close, a supplied finish date must fall between the creation day and
                // today, both included. For example, a snag created on day 10 and finished on day
                // 9 gets message 133, and a finish date after today gets message 130.
                if (nSelStatus == (int)CEnumerator.SnagStatus.Closed)
                {
                    
                    // A null or MinValue finish date skips both date checks, so closing without a
                    // finish date passes here.
                    if (oSnagProcess.snagProcessHeader.ACTUAL_FINISH_DATE != null && oSnagProcess.snagProcessHeader.ACTUAL_FINISH_DATE.Value != DateTime.MinValue)
                    {

                        // Only the date parts are compared, so a finish time earlier on the
                        // creation day still passes.
                        if (oSnagProcess.snagProcessHeader.ACTUAL_FINISH_DATE.Value.Date < dtCreatedOn.Date)
                        {

                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 133), "", -1, -1, "", 1,
                                null, CEnumerator.MessageType.Error);
                            bSuccess = false;
                        }
                        else if (oSnagProcess.snagProcessHeader.ACTUAL_FINISH_DATE.Value.Date > DateTime.Today.Date)
                        {

                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 130), "", -1, -1, "", 1,
                                null, CEnumerator.MessageType.Error);
                            bSuccess = false;
                        }

                    }



                }


                // Only the moves from Open or InQA to Resolved or Closed may carry rectification
                // data. Every other move, including those from a stored status that could not be
                // read, is checked below.
                if (nPrevStatus == (int)CEnumerator.SnagStatus.Open || nPrevStatus == (int)CEnumerator.SnagStatus.InQA)
                {

                    if (nSelStatus == (int)CEnumerator.SnagStatus.Resolved || nSelStatus == (int)CEnumerator.SnagStatus.Closed)
                    {
                        bSkipPreview = true;
                    }
                }

                if (!bSkipPreview)
                {
                    // Outside those moves, sending a rectification status fails with message 74.
                    if (oSnagProcess.snagProcessHeader.RECTIFICATION_STATUS != null)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 74), "", -1, -1, "", 1,
                            null, CEnumerator.MessageType.Error);
                        bSuccess = false;
                    }

                    // Remarks are rejected only when non-empty, so an empty string passes.
                    if (!String.IsNullOrEmpty(oSnagProcess.snagProcessHeader.RECTIFICATION_REMARKS))
                    {

                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 75), "", -1, -1, "", 1,
                            null, CEnumerator.MessageType.Error);
                        bSuccess = false;
                    }
                }

                // Images are allowed only when the target is Closed or Resolved; a null or empty
                // image list passes for any target.
                if (nSelStatus != (int)CEnumerator.SnagStatus.Closed && nSelStatus != (int)CEnumerator.SnagStatus.Resolved && oSnagProcess.snagProcessImages != null && oSnagProcess.snagProcessImages.Count >0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 76), "", -1, -1, "", 1,
                        null, CEnumerator.MessageType.Error);
                    bSuccess = false;
                }

                // Reached only when no early return happened, so Success here reflects only the
                // flag set by the checks after the switch.
                if (bSuccess)
                    nReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                // Any exception is turned into message 1 with the exception text as its parameter,
                // and the method returns the Failure set at the start.
                sMsgParams = new List<string>();
                sMsgParams.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.SNAGSHEET, 1, sMsgParams), "", -1, -1, "", 1,
                    null, CEnumerator.MessageType.Error);
            }

            finally
            {
                // Runs after every return inside the try, including the skip-validation success,
                // so each call records both a start and an end time.
                oDiagnosis.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndTime);
                oDiagnosis = null;
                oDBAccess = null;
                sMsgParams = null;
                aParamValues = null;
                oDataSet = null;
                oParamDataSet = null;
            }

            // Reached only after the catch block or after the full set of checks.
            return nReturn;
        }
    }
}
