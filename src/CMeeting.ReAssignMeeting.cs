/*
 * Re-assigns a meeting and routes its minutes to per-operation handlers, as part of the CMeeting
 * class, with errors reported through the shared moBaton message list. ReAssignMeeting opens a
 * database transaction and reads the meeting's stored access type. It then either sends the whole
 * request through UpdateMeeting once, or splits it into up to three UpdateMeeting calls in a fixed
 * order: users to add (including people named in minutes), then the minutes, then users to delete.
 * The finally block commits the transaction only when that sequence ended OK, and rolls it back
 * otherwise. ManageMinute walks the request's minutes, stamps each with the meeting id and calls
 * the handler for its operation code, returning OK only if no handler reported Failed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_DataContract.Meeting;

using Wrench_MessageBank;

using Wrench_SQLBank;

using Wrench_Utilities;

using Wrench_Shared;

namespace PelvaNix
{
    public partial class CMeeting
    {
        #region Public Methods

        /// <summary>
        /// Use to Re-assign Meeting.
        /// </summary>
        public CEnumerator.ReturnCode ReAssignMeeting(Meeting oReAssignMeeting)
        {
            #region Local Variables
            // eReturnCode holds the outcome of starting the transaction and decides in the finally
            // block whether there is anything to commit or roll back. eFunctionReturnValue starts
            // at FailedGeneral and becomes OK only on a successful path, so an early return or an
            // exception after the transaction has started ends in a rollback unless OK was already
            // set.
            CEnumerator.ReturnCode eReturnCode = default(CEnumerator.ReturnCode);
            CEnumerator.ReturnCode eFunctionReturnValue = CEnumerator.ReturnCode.FailedGeneral;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = default(CDBManager);
            DataSet oDS = new DataSet();
            CTools oCTools = default(CTools);
            List<string> liParameter = new List<string>();
            byte iAccessType = 0;
            List<string> liGeneratedMeetingUserSQL = new List<string>();
            List<MinuteActionee> liAddMinutesActioniee = new List<MinuteActionee>();
            List<MinuteNonInvitee> liAddMinutesMinuteNonInvitee = new List<MinuteNonInvitee>();
            // oReAssignMinutesMeeting is rebuilt for each partial request sent to UpdateMeeting,
            // each time with the caller's header.
            Meeting oReAssignMinutesMeeting = new Meeting();
            // Collects invitees derived from minute actionees and non-invitees. Every entry is an
            // ADD_MEETING_USER invitee and both insertion checks test exactly those fields plus
            // the login, so it holds at most one entry per login name.
            List<MeetingUser> liMinutesUser = new List<MeetingUser>();
            List<string> liMemetingUserDetailsData = default(List<string>);
            DataSet oDsMeetingUserDetails = default(DataSet);
            DataRow[] drMemberUserDetails;
            List<MeetingUser> liDelMeetingUser = new List<MeetingUser>();
            List<MeetingUser> liAddMeetingUser = new List<MeetingUser>();
            // Gathers request entries that add an invitee already present in the projected
            // membership table; they are removed from the caller's meetingUsers list at the end of
            // the split path.
            List<MeetingUser> liUpdateMeetingUser = new List<MeetingUser>();
            #endregion Local Variables
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnter);

                #region Instances
                oDBManager = new CDBManager(ref moBaton);
                oCTools = new CTools(ref moBaton);
                #endregion Instances

                #region Validation

                // A null request is rejected before any transaction is started, so the finally
                // block has nothing to end and the method returns FailedGeneral with message 2 of
                // the MEETING module.
                if (oReAssignMeeting == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 2));
                    return eFunctionReturnValue;
                }

                #endregion Validation

                #region Set Transaction
                // Only a start result of OK lets the finally block commit or roll back; a Failed
                // start returns at once.
                eReturnCode = oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Start);

                if (eReturnCode == CEnumerator.ReturnCode.Failed)
                {
                    return CEnumerator.ReturnCode.Failed;
                }

                #endregion

                #region Attributes

                oDS = new DataSet();
                // Filter MEETING_ID equal to the header's id, used only by the access type lookup
                // below.
                CSQLManager.MakeParm(ref oDS, "MEETING_ID", CEnumerator.DBManager.DataTypes.INTEGER, oReAssignMeeting.meetingHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                #endregion Attributes

                #region Get Meeting Access Type
                // Any result other than WithData, including a missing meeting row, returns
                // FailedGeneral; the transaction is already open, so the finally block rolls it
                // back.
                if (oDBManager.GetFieldValue("MEETING_HEADER", "MEETING_ACCESS_TYPE", ref iAccessType, oDS) != CEnumerator.ReturnCode.WithData)
                {
                    return eFunctionReturnValue;
                }

                #endregion

                #region Check
                // The header and every minute header are flagged with SKIP_VALIDATION = 1 on the
                // caller's own objects, so every UpdateMeeting call below receives the flag
                // whichever branch is taken.
                oReAssignMeeting.meetingHeader.SKIP_VALIDATION = 1;
                if (oReAssignMeeting.minutes != null && oReAssignMeeting.minutes.Count() > 0)
                {
                    for (int i = 0; i < oReAssignMeeting.minutes.Count(); i++)
                    {
                        oReAssignMeeting.minutes[i].MinuteHeader.SKIP_VALIDATION = 1;
                    }
                }
                #endregion

                liGeneratedMeetingUserSQL = new List<string>();
                #region Meeting Users
                // Access type F sends the complete request in one UpdateMeeting call under
                // UPDATE_ACTIVE_MEETING, and that result alone decides commit or rollback; the
                // header is then left with RE_ASSIGN_MEETING as its operation id.
                if (iAccessType == Convert.ToInt32(CEnumerator.MeetingAccessType.F))
                {
                    oReAssignMeeting.meetingHeader.OPERATION_ID = (int)CEnumerator.Meeting.Operations.UPDATE_ACTIVE_MEETING;
                    eFunctionReturnValue = UpdateMeeting(oReAssignMeeting);
                    oReAssignMeeting.meetingHeader.OPERATION_ID = (int)CEnumerator.Meeting.Operations.RE_ASSIGN_MEETING;
                }
                else
                {
                    // For other access types the first partial request starts with the caller's
                    // header and users. When there are no minutes it is sent as is, with adds and
                    // deletes together, and the method's result is OK as soon as that single call
                    // succeeds.
                    liMinutesUser = new List<MeetingUser>();
                    oReAssignMinutesMeeting = new Meeting();
                    oReAssignMinutesMeeting.meetingHeader = oReAssignMeeting.meetingHeader;
                    oReAssignMinutesMeeting.meetingUsers = oReAssignMeeting.meetingUsers;


                    if (oReAssignMeeting.minutes != null && oReAssignMeeting.minutes.Count() > 0)
                    {
                        for (int i = 0; i < oReAssignMeeting.minutes.Count(); i++)
                        {
                            // For each minute, actionees whose operation is ADD_MEETING_USER
                            // become ACTIVE invitee entries keyed by the actionee's string form;
                            // an actionee already collected from an earlier minute is skipped.
                            if (oReAssignMeeting.minutes[i].MinuteActionee != null && oReAssignMeeting.minutes[i].MinuteActionee.Count > 0)
                            {
                                liAddMinutesActioniee = new List<MinuteActionee>();
                                liAddMinutesActioniee = oReAssignMeeting.minutes[i].MinuteActionee.Where(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.ADD_MEETING_USER).ToList();
                                for (int j = 0; j < liAddMinutesActioniee.Count; j++)
                            {
                                if (!liMinutesUser.Exists(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.ADD_MEETING_USER && x.LOGIN_NAME == liAddMinutesActioniee[j].ACTIONEE.ToString() && x.USER_TYPE == (int)CEnumerator.Meeting.UserType.INVITEE))
                                {
                                    liMinutesUser.Add(new MeetingUser()
                                    {
                                        OPERATION_ID = liAddMinutesActioniee[j].OPERATION_ID,
                                        LOGIN_NAME = liAddMinutesActioniee[j].ACTIONEE.ToString(),
                                        USER_TYPE = (int)CEnumerator.Meeting.UserType.INVITEE,
                                        STATUS = (int)CEnumerator.Meeting.MeetingUserStatus.ACTIVE
                                    });
                                }
                                }
                            }
                            // Non-invitees marked ADD_MEETING_USER become invitee entries through
                            // the same duplicate check, so a person who is both an actionee and a
                            // non-invitee appears once. Example: actionee "a1" on minute 1 and
                            // non-invitee "a1" on minute 2 yield a single "a1" entry.
                            if (oReAssignMeeting.minutes[i].MinuteNonInvitee != null && oReAssignMeeting.minutes[i].MinuteNonInvitee.Count > 0)
                            {
                                liAddMinutesMinuteNonInvitee = new List<MinuteNonInvitee>();
                                liAddMinutesMinuteNonInvitee = oReAssignMeeting.minutes[i].MinuteNonInvitee.Where(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.ADD_MEETING_USER).ToList();
                                for (int j = 0; j < liAddMinutesMinuteNonInvitee.Count; j++)
                                {
                                    if (!liMinutesUser.Exists(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.ADD_MEETING_USER && x.LOGIN_NAME == liAddMinutesMinuteNonInvitee[j].LOGIN_NAME.ToString() && x.USER_TYPE == (int)CEnumerator.Meeting.UserType.INVITEE))
                                    {
                                        liMinutesUser.Add(new MeetingUser()
                                        {
                                            OPERATION_ID = liAddMinutesMinuteNonInvitee[j].OPERATION_ID,
                                            LOGIN_NAME = liAddMinutesMinuteNonInvitee[j].LOGIN_NAME.ToString(),
                                            USER_TYPE = (int)CEnumerator.Meeting.UserType.INVITEE,
                                            STATUS = (int)CEnumerator.Meeting.MeetingUserStatus.ACTIVE
                                        });
                                    }
                                }
                            }
                        }
                        // Loads the meeting's current users, trimmed to LOGIN_NAME, USER_TYPE,
                        // CREATED_BY and STATUS, with the meeting id as the only SQL argument.
                        liMemetingUserDetailsData = new List<string>();
                        liMemetingUserDetailsData.Add(oReAssignMeeting.meetingHeader.MEETING_ID.ToString());
                        oDsMeetingUserDetails = new DataSet();

                        liGeneratedMeetingUserSQL = new List<string>();
                        liGeneratedMeetingUserSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MEETING, CEnumerator.Meeting.SQLCodes.X_MEETING_USER.GetHashCode(), liMemetingUserDetailsData), "LOGIN_NAME,USER_TYPE,CREATED_BY,STATUS"));
                        oDsMeetingUserDetails = oDBManager.GetData(liGeneratedMeetingUserSQL);

                        // When both stored users and requested users exist, the loaded table is
                        // turned into the membership as it will be after this request: deleted
                        // users are removed and added users are appended. Otherwise the table
                        // keeps the stored rows as read.
                        if (oDsMeetingUserDetails != null
                            && oDsMeetingUserDetails.Tables.Count > 0
                            && oDsMeetingUserDetails.Tables[0].Rows.Count > 0
                            && oReAssignMeeting.meetingUsers != null && oReAssignMeeting.meetingUsers.Count > 0)
                        {
                            liDelMeetingUser = new List<MeetingUser>();
                            liDelMeetingUser = oReAssignMeeting.meetingUsers.Where(y => y.OPERATION_ID == (int)CEnumerator.Meeting.Operations.DELETE_MEETING_USER).ToList();
                            for (int i = 0; i < liDelMeetingUser.Count(); i++)
                            {
                                // Rows match on both login name and user type; single quotes in
                                // the login are doubled so the DataTable filter expression stays
                                // well formed, e.g. ab'c becomes LOGIN_NAME='ab''c' AND
                                // USER_TYPE=2.
                                drMemberUserDetails = oDsMeetingUserDetails.Tables[0].Select("LOGIN_NAME='" + liDelMeetingUser[i].LOGIN_NAME?.Replace("'", "''") + "'" + " AND USER_TYPE=" + liDelMeetingUser[i].USER_TYPE);
                                if (drMemberUserDetails != null)
                                {
                                    for (int j = 0; j < drMemberUserDetails.Length; j++)
                                    {
                                        oDsMeetingUserDetails.Tables[0].Rows.Remove(drMemberUserDetails[j]);
                                    }
                                    // AcceptChanges settles the removals in the in-memory table
                                    // only; nothing here writes to the database.
                                    oDsMeetingUserDetails.Tables[0].AcceptChanges();
                                }

                            }

                            liAddMeetingUser = new List<MeetingUser>();
                            liAddMeetingUser = oReAssignMeeting.meetingUsers.Where(y => y.OPERATION_ID == (int)CEnumerator.Meeting.Operations.ADD_MEETING_USER).ToList();
                            if (liAddMeetingUser != null)
                            {
                                for (int i = 0; i < liAddMeetingUser.Count; i++)
                                {
                                    // Appended rows carry only login name and user type;
                                    // CREATED_BY and STATUS are not set, and the loop below reads
                                    // only LOGIN_NAME.
                                    DataRow dr = oDsMeetingUserDetails.Tables[0].NewRow();
                                    dr["LOGIN_NAME"] = liAddMeetingUser[i].LOGIN_NAME.ToString();
                                    dr["USER_TYPE"] = liAddMeetingUser[i].USER_TYPE.ToString();
                                    oDsMeetingUserDetails.Tables[0].Rows.Add(dr);
                                }
                                oDsMeetingUserDetails.AcceptChanges();
                            }

                        }
                        #region CheckedMeetingUsers

                        // For each row of the projected membership, a minute-derived entry with
                        // the same login is dropped so it is not submitted twice. Example: the
                        // request adds invitee u1 and a minute actionee u1 was collected; the
                        // table now has a u1 row, so liMinutesUser loses u1 and only the request's
                        // own u1 entry is sent.
                        for (int i = 0; i < oDsMeetingUserDetails.Tables[0].Rows.Count; i++)
                        {
                            if (liMinutesUser.Exists(x => x.LOGIN_NAME == oDsMeetingUserDetails.Tables[0].Rows[i]["LOGIN_NAME"].ToString()))
                            {
                                liMinutesUser.Remove(liMinutesUser.SingleOrDefault(x => x.LOGIN_NAME == oDsMeetingUserDetails.Tables[0].Rows[i]["LOGIN_NAME"].ToString()));
                            }
                            // Records each request entry that adds an invitee whose login is in
                            // the table. When the table was extended above, this covers every
                            // requested invitee add, since its own appended row matches it. Two
                            // matching request entries for one login make SingleOrDefault throw,
                            // which ends in the catch and a rollback.
                            if (oReAssignMeeting.meetingUsers != null && oReAssignMeeting.meetingUsers.Exists(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.ADD_MEETING_USER && x.USER_TYPE == (int)CEnumerator.Meeting.UserType.INVITEE
                                && x.LOGIN_NAME == oDsMeetingUserDetails.Tables[0].Rows[i]["LOGIN_NAME"].ToString()))
                            {
                                liUpdateMeetingUser.Add(oReAssignMeeting.meetingUsers.SingleOrDefault(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.ADD_MEETING_USER && x.USER_TYPE == (int)CEnumerator.Meeting.UserType.INVITEE
                                && x.LOGIN_NAME == oDsMeetingUserDetails.Tables[0].Rows[i]["LOGIN_NAME"].ToString()));
                            }

                        }

                        #endregion

                        // The first partial request now carries only the requested
                        // ADD_MEETING_USER entries plus the remaining minute-derived invitees;
                        // requested deletes are held back for the last call.
                        oReAssignMinutesMeeting.meetingUsers = new List<MeetingUser>();
                        if (oReAssignMeeting.meetingUsers != null && oReAssignMeeting.meetingUsers.Count > 0)
                        {
                            oReAssignMinutesMeeting.meetingUsers.AddRange(oReAssignMeeting.meetingUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.ADD_MEETING_USER).ToList());
                        }

                        if (liMinutesUser.Count > 0)
                        {
                            oReAssignMinutesMeeting.meetingUsers.AddRange(liMinutesUser);
                        }
                    }

                    // Only an OK result continues; any other result leaves FailedGeneral, so the
                    // finally block rolls back.
                    if (UpdateMeeting(oReAssignMinutesMeeting) == CEnumerator.ReturnCode.OK)
                    {
                        #region Minutes
                        if (oReAssignMeeting.minutes != null && oReAssignMeeting.minutes.Count() > 0)
                        {
                            // The second partial request holds the header and minutes without
                            // users, and is sent only after the added users were saved.
                            oReAssignMinutesMeeting = new Meeting();
                            oReAssignMinutesMeeting.meetingHeader = oReAssignMeeting.meetingHeader;
                            oReAssignMinutesMeeting.minutes = oReAssignMeeting.minutes;

                            if (UpdateMeeting(oReAssignMinutesMeeting) == CEnumerator.ReturnCode.OK)
                            {
                                // The third partial request holds only the requested
                                // DELETE_MEETING_USER entries; when there are none, no call is
                                // made and the result is set to OK directly.
                                oReAssignMinutesMeeting = new Meeting();
                                oReAssignMinutesMeeting.meetingHeader = oReAssignMeeting.meetingHeader;
                                oReAssignMinutesMeeting.meetingUsers = new List<MeetingUser>();
                                if (oReAssignMeeting.meetingUsers != null && oReAssignMeeting.meetingUsers.Count > 0)
                                {
                                    oReAssignMinutesMeeting.meetingUsers.AddRange(oReAssignMeeting.meetingUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.DELETE_MEETING_USER).ToList());

                                    if (oReAssignMinutesMeeting.meetingUsers.Count > 0)
                                    {
                                        eFunctionReturnValue = UpdateMeeting(oReAssignMinutesMeeting);
                                    }
                                    else
                                    {
                                        eFunctionReturnValue = CEnumerator.ReturnCode.OK;
                                    }
                                    // The recorded invitee adds are removed from the caller's
                                    // meetingUsers list after the calls, so this changes only the
                                    // object the caller holds, not what was already sent.
                                    if (liUpdateMeetingUser != null && liUpdateMeetingUser.Count > 0)
                                    {
                                        for (int j = 0; j < liUpdateMeetingUser.Count; j++)
                                        {
                                            oReAssignMeeting.meetingUsers.Remove(liUpdateMeetingUser[j]);
                                        }
                                    }
                                }
                                else
                                {
                                    // With a null or empty meetingUsers list there is nothing to
                                    // delete, so the successful minutes call is enough.
                                    eFunctionReturnValue = CEnumerator.ReturnCode.OK;
                                }
                            }
                        }
                        else
                        {
                            // Without minutes, the single call above already carried the caller's
                            // full user list, so its success is the result.
                            eFunctionReturnValue = CEnumerator.ReturnCode.OK;
                        }
                        #endregion Minutes
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The exception is reported as message 1 of the MEETING module with its text as
                // parameter. eFunctionReturnValue keeps its value, normally FailedGeneral, which
                // leads to a rollback below.
                liParameter = new List<string>();
                liParameter.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 1, liParameter));
            }
            finally
            {
                #region Transaction Ending
                // Commits only when the work ended OK and the transaction start returned OK; a
                // failed commit turns the result into Failed and writes a line to the transaction
                // error log.
                if (eFunctionReturnValue == CEnumerator.ReturnCode.OK)
                {
                    if (eReturnCode == CEnumerator.ReturnCode.OK)
                    {
                        eReturnCode = default(CEnumerator.ReturnCode);
                        if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Commit) != CEnumerator.ReturnCode.OK)
                        {
                            oCTools.TransactionErrorLogger("Method Name : ApproveMeeting" + "\t" + " Transaction Commit Failed");
                            eFunctionReturnValue = CEnumerator.ReturnCode.Failed;
                        }
                    }
                }
                else if (eReturnCode == CEnumerator.ReturnCode.OK)
                {
                    // Rollback path, taken when the work did not end OK but the start returned OK;
                    // a failed rollback also yields Failed and a log line.
                    eReturnCode = default(CEnumerator.ReturnCode);
                    if (oDBManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.OK)
                    {
                        oCTools.TransactionErrorLogger("Method Name : ApproveMeeting" + "\t" + " Transaction Rollback Failed");
                        eFunctionReturnValue = CEnumerator.ReturnCode.Failed;
                    }
                }
                #endregion Transaction Ending

                // Exit diagnosis runs on every path, including the early returns, because it sits
                // in finally.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiagnostics = null;
                oDBManager = null;
                liGeneratedMeetingUserSQL = null;
                liParameter = null;
                oDS = null;
                oCTools = null;
            }

            // For the early returns inside try, the returned value is fixed before finally runs,
            // so a failed commit or rollback changes the returned result only on paths that reach
            // this line.
            return eFunctionReturnValue;
        }

        /// <summary>
        /// Dispatches each minute of the request to the handler for its operation code, in list
        /// order; a failing minute does not stop the loop. The method returns OK only when no
        /// handler returned Failed, and it opens no transaction of its own.
        /// </summary>
        public CEnumerator.ReturnCode ManageMinute(Meeting meetingRequest)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eFunctionReturnValue = CEnumerator.ReturnCode.FailedGeneral;
            CEnumerator.Meeting.Operations eOperationId = 0;
            int iOperId;
            int i;
            bool bFuncStatus = true;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEnter);
                // A null minutes list means there is nothing to do, and the result is OK.
                if (meetingRequest.minutes != null)
                {
                    for (i = 0; i < meetingRequest.minutes.Count; i++)
                    {
                        // Each minute header is stamped with the meeting's id before its handler
                        // runs, overwriting any id the caller set.
                        meetingRequest.minutes[i].MinuteHeader.MEETING_ID = meetingRequest.meetingHeader.MEETING_ID;
                        // OPERATION_ID is nullable; a minute without one makes Value throw, which
                        // ends in the catch with FailedGeneral.
                        iOperId = meetingRequest.minutes[i].MinuteHeader.OPERATION_ID.Value;

                        // The integer is parsed back into the Operations enum through its string
                        // form; Enum.TryParse accepts numeric strings even when no member has that
                        // value, and such a value matches no case below. On a failed parse,
                        // minutes handled earlier keep their handlers' effects and the method
                        // returns FailedGeneral with message 2.
                        if (!Enum.TryParse(iOperId.ToString(), out eOperationId))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MEETING, 2));
                            return eFunctionReturnValue;
                        }

                        // Meeting-level operation codes are accepted here and need no work on the
                        // minute.
                        switch (eOperationId)
                        {
                            case CEnumerator.Meeting.Operations.CREATE_MEETING:
                            case CEnumerator.Meeting.Operations.UPDATE_ACTIVE_MEETING:
                            case CEnumerator.Meeting.Operations.ADD_MEETING_INVITEE:
                            case CEnumerator.Meeting.Operations.REMOVE_MEETING_INVITEE:
                            case CEnumerator.Meeting.Operations.ADD_MEETING_NON_INVITEE:
                            case CEnumerator.Meeting.Operations.REMOVE_MEETING_NON_INVITEE:
                            case CEnumerator.Meeting.Operations.ATTACH:
                            case CEnumerator.Meeting.Operations.ADD_MEETING_USER:
                            case CEnumerator.Meeting.Operations.DELETE_MEETING_USER:
                            case CEnumerator.Meeting.Operations.RE_ASSIGN_MEETING:
                                break;
                            // Each minute operation calls its own handler; only an exact Failed
                            // result clears bFuncStatus, so a handler returning another non-OK
                            // code still lets the method return OK.
                            case CEnumerator.Meeting.Operations.CREATE_MINUTE:
                                if (CreateMinute(meetingRequest.minutes[i]) == CEnumerator.ReturnCode.Failed)
                                {
                                    bFuncStatus = false;
                                }

                                break;
                            case CEnumerator.Meeting.Operations.UPDATE_MINUTE:
                                if (UpdateMinute(meetingRequest.minutes[i]) == CEnumerator.ReturnCode.Failed)
                                {
                                    bFuncStatus = false;
                                }
                                break;
                            case CEnumerator.Meeting.Operations.DELETE_MINUTE:
                                if (RemoveMinute(meetingRequest.minutes[i]) == CEnumerator.ReturnCode.Failed)
                                {
                                    bFuncStatus = false;
                                }
                                break;
                            case CEnumerator.Meeting.Operations.COMPLETE_MINUTE:
                                if (CompleteMinute(meetingRequest.minutes[i]) == CEnumerator.ReturnCode.Failed)
                                {
                                    bFuncStatus = false;
                                }
                                break;
                            case CEnumerator.Meeting.Operations.REOPEN_MINUTE:
                                if (ReOpenMinute(meetingRequest.minutes[i]) == CEnumerator.ReturnCode.Failed)
                                {
                                    bFuncStatus = false;
                                }
                                break;
                            case CEnumerator.Meeting.Operations.CLOSE_MINUTE:
                                if (CloseMinute(meetingRequest.minutes[i]) == CEnumerator.ReturnCode.Failed)
                                {
                                    bFuncStatus = false;
                                }
                                break;
                            case CEnumerator.Meeting.Operations.CANCEL_MINUTE:
                                if (CancelMinute(meetingRequest.minutes[i]) == CEnumerator.ReturnCode.Failed)
                                {
                                    bFuncStatus = false;
                                }
                                break;
                            case CEnumerator.Meeting.Operations.APPROVE_MINUTE:
                                if (ApproveMinute(meetingRequest.minutes[i]) == CEnumerator.ReturnCode.Failed)
                                {
                                    bFuncStatus = false;
                                }
                                break;
                            case CEnumerator.Meeting.Operations.REJECT_MINUTE:
                                if (RejectMinute(meetingRequest.minutes[i]) == CEnumerator.ReturnCode.Failed)
                                {
                                    bFuncStatus = false;
                                }
                                break;
                            case CEnumerator.Meeting.Operations.ATTACH_MINUTE:
                                if (ManageMinutesAttachment(meetingRequest.minutes[i]) == CEnumerator.ReturnCode.Failed)
                                {
                                    bFuncStatus = false;
                                }
                                break;
                            case CEnumerator.Meeting.Operations.HOLD_MINUTE:
                                if (HoldMinute(meetingRequest.minutes[i]) == CEnumerator.ReturnCode.Failed)
                                {
                                    bFuncStatus = false;
                                }
                                break;
                            case CEnumerator.Meeting.Operations.RESUME_MINUTE:
                                if (ResumeMinute(meetingRequest.minutes[i]) == CEnumerator.ReturnCode.Failed)
                                {
                                    bFuncStatus = false;
                                }
                                break;
                            case CEnumerator.Meeting.Operations.COMMENTING_MINUTE:
                                if (CommentingMinutes(meetingRequest.minutes[i]) == CEnumerator.ReturnCode.Failed)
                                {
                                    bFuncStatus = false;
                                }
                                break;
                        }
                    }
                }

                if (bFuncStatus)
                {
                    eFunctionReturnValue = CEnumerator.ReturnCode.OK;
                }

            }
            catch (Exception ex)
            {
                // Here the raw exception text is added to the messages instead of a module
                // message, and the result stays FailedGeneral.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiagnostics = null;

            }
            return eFunctionReturnValue;
        }
        #endregion Public Methods
    }
}
