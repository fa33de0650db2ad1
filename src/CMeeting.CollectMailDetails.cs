/*
 * Turns a saved meeting's pending operation into mail descriptors appended to the meeting's own
 * meetingMails list. CollectMailDetails reads the meeting's stored STATUS and parses the header's
 * OPERATION_ID. Depending on the operation it splits invitees into one mail per operation, bundles
 * minutes into per-minute or grouped mails, or, on reschedule, builds one mail per person listing
 * every minute they must update or acknowledge. Database reads go through CDBManager and
 * CSQLManager, and diagnostics and error messages go through the shared moBaton. The method
 * reports Success or Failed instead of throwing. QuoteLoginNameLiteral wraps each login name
 * before the names are joined into one query parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.XPath;
using Wrench_DataContract.Meeting;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;


using CEnumerator = Wrench_Shared.CEnumerator;
namespace PelvaNix
{
    public partial class CMeeting
    {
        /// <summary>
        /// Wraps a login name between copies of a fixed marker string, with an N prefix, for use as
        /// one item of the comma-joined organiser list built during a reschedule. A null name is
        /// treated as empty, so the result is the prefix followed by two markers.
        /// </summary>
        private static string QuoteLoginNameLiteral(string sLoginName)
        {
            const string sQuote = "*_ZENDAVO_SINGLE_QUOTES_*";
            // Every apostrophe first becomes one marker, and then every marker in the text is
            // doubled. An apostrophe therefore ends up as two consecutive markers, and any marker
            // already present in the input is doubled too. For example o'neil becomes o, marker,
            // marker, neil.
            string sEscaped = (sLoginName ?? string.Empty).Replace("'", sQuote).Replace(sQuote, sQuote + sQuote);
            // The escaped text is framed by one marker on each side, after the literal N, so the
            // join at the Reschedule organiser step sees one self-contained item per name.
            return $@"N{sQuote}{sEscaped}{sQuote}";
        }

        /// <summary>
        /// Builds the mail list for the given meeting and mutates oMeeting in place: it appends to
        /// meetingMails and may remove duplicate users, external users, actionees and non-invitees
        /// from the caller's lists. It returns Success only when the whole try block finishes. A
        /// failed status read, a null meeting or header, or any exception gives Failed, and any
        /// mails added before that point stay in the caller's list.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode CollectMailDetails(Wrench_DataContract.Meeting.Meeting oMeeting)
        {
            // Starts as Failed so that every early return and the catch path report failure. Only
            // the last statement of the try block switches it to Success.
            CEnumerator.ReturnCode nReturn = CEnumerator.ReturnCode.Failed;
            // Both operation values stay zero until Enum.TryParse fills them. TryParse also sets
            // zero when the text does not parse.
            CEnumerator.Meeting.Operations intRecordOps = 0;
            CEnumerator.Meeting.Operations intMinutesRecordOps = 0;            
            MeetingMail oMailObj = null;
            CDiagnostics objDiag = new CDiagnostics(ref moBaton);
            CDBManager objUtility = null;
            List<string> lstTemp = null;
            // The -1 initial values are overwritten by GetFieldValue before they are compared. A
            // failed read returns before the value is used.
            int nRecordStatus = -1;
            int nMinutesRecordStatus = -1;
            DataSet dsTemp = null;
            // Used as the PROCESS_ID of every per-person minutes mail built in the Reschedule
            // case. Nothing in the method changes it, so all those mails carry 1.
            int nProcessId = 1;
            // Filled only in the Reschedule branch when a RescheduleNotify user of type 0 exists,
            // under the key Organizers. Otherwise it reaches the Remark mail header as an empty
            // dictionary.
            Dictionary<string, List<string>> oAdditionalInformation = new Dictionary<string, List<string>>();
            List<string> lstParam = null;
            List<string> lstSQL = null;
            DataSet dsSQLResult = null;
            DataRow[] dr;
            List<MeetingUser> oMUserList = new List<MeetingUser>();
            List<MeetingUser> oDelMUserList = new List<MeetingUser>();
            List<string> lstOrganiser = new List<string>();
            // Both maps are keyed by login or actionee name, and each value maps a minute id to
            // the user type recorded for that person. Forward collects UpdateMOM entries and
            // Creation collects Acknowledge entries. They are filled only in the Reschedule case
            // and turned into one mail per key at the end of that case.
            Dictionary<string, Dictionary<int, int>> privateInboxMinutesForward = new Dictionary<string, Dictionary<int, int>>();
            Dictionary<string, Dictionary<int, int>> privateInboxMinutesCreation = new Dictionary<string, Dictionary<int, int>>();

            MeetingMailHeader oMMailHeader = new MeetingMailHeader();
            // Collects the ids of minutes whose operation is ForcePause in the Create case, so
            // that all of them share a single mail instead of one mail each.
            List<int> lstMeetingMinuteCreation = new List<int>();
            try
            {
                // Opens the diagnostic span for this call. The finally block closes it, and that
                // also happens on the early returns inside the try because finally always runs.
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                objUtility = new CDBManager(ref moBaton);
                #region checking whether mail ALREADY sent
                // Without a meeting and header there is nothing to key the status lookup on, so
                // the else branch returns Failed without touching any list.
                if (oMeeting != null && oMeeting.meetingHeader != null)
                {
                    dsTemp = new DataSet();
                    // Builds a one-parameter filter DataSet of MEETING_ID equal to the header id.
                    // GetFieldValue uses it to read STATUS into nRecordStatus.
                    CSQLManager.MakeParm(ref dsTemp, "MEETING_ID", CEnumerator.DBManager.DataTypes.String, oMeeting.meetingHeader.MEETING_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                    // A failed read aborts with Failed before anything is appended. Create and
                    // Reschedule later branch on this status value.
                    if (objUtility.GetFieldValue("MEETING_HEADER", "STATUS", ref nRecordStatus, dsTemp) != CEnumerator.ReturnCode.Success)
                    {
                        //sql error
                        return nReturn;
                    }

                    // Guarantees a list to append to. Existing mails are kept and new ones are
                    // added after them.
                    if (oMeeting.meetingMails == null) { oMeeting.meetingMails = new List<MeetingMail>(); }
                    //for calendar rsvp and rsvp request scenario, need to create extra email objects as there would be mixed recipient types
                    System.Enum.TryParse<CEnumerator.Meeting.Operations>(oMeeting.meetingHeader.OPERATION_ID.ToString(), out intRecordOps);

                    // Only Create, Reschedule and the five notification-style operations add
                    // mails. Every other operation leaves meetingMails unchanged.
                    switch (intRecordOps)
                    {
                        // Invitee mails are built only when the stored header status is 1. The
                        // minutes handling further down runs for any status.
                        case CEnumerator.Meeting.Operations.Create:
                            //IF REMARK WAS PUT IN DURING RESCHEDULE, CREATE SEPERATE MAIL
                            if (nRecordStatus == 1)
                            {
                                // The && operators bind tighter than ||, so this reads as users
                                // non-empty OR external users non-empty. Either list alone is
                                // enough to enter.
                                if (oMeeting.meetingUsers != null && oMeeting.meetingUsers.Count > 0 || 
                                    oMeeting.meetingExternalUsers != null && oMeeting.meetingExternalUsers.Count > 0)
                                {
                                    if (oMeeting.meetingUsers != null)
                                    {
                                        // A mismatch between the list count and the group count
                                        // means some LOGIN_NAME and USER_TYPE pair appears more
                                        // than once. For example, entries u1 and u2 for login A
                                        // with type 0, plus B with type 1, give 3 entries but 2
                                        // groups.
                                        if (oMeeting.meetingUsers.Count != oMeeting.meetingUsers.GroupBy(x => new { x.LOGIN_NAME, x.USER_TYPE }).Count())
                                        {
                                            //record is duplicated with same operation ID. need to identify which to remove, introduce below objects because oUser is forever locked once passing into the foreach loop.
                                            foreach (var oUser in oMeeting.meetingUsers.GroupBy(x => new { x.LOGIN_NAME, x.USER_TYPE }).Distinct())
                                            {
                                                // Only groups with more than one member trigger a
                                                // removal. Each group is checked against the live
                                                // list, so a group is skipped once its duplicates
                                                // are gone.
                                                if (oMeeting.meetingUsers.Where(x => (x.LOGIN_NAME == oUser.Key.LOGIN_NAME && x.USER_TYPE == oUser.Key.USER_TYPE)).Count() > 1)
                                                {
                                                    // Removes every entry of the pair except the group's
                                                    // first element, compared by reference. In the
                                                    // example u2 is removed and u1 and B stay, so the
                                                    // first occurrence in list order survives. GroupBy
                                                    // builds its groups when the loop starts, so
                                                    // removing from the list here does not disturb the
                                                    // enumeration.
                                                    oMeeting.meetingUsers.RemoveAll(x => (x.LOGIN_NAME == oUser.Key.LOGIN_NAME && x.USER_TYPE == oUser.Key.USER_TYPE) && !object.ReferenceEquals(x, oUser.First()));
                                                }
                                            }
                                        }
                                    }
                                    if (oMeeting.meetingExternalUsers != null)
                                    {
                                        // Same de-duplication for external users, keyed on
                                        // EXTERNAL_EMAIL_ID and USER_TYPE instead of login name.
                                        if (oMeeting.meetingExternalUsers.Count != oMeeting.meetingExternalUsers.GroupBy(x => new { x.EXTERNAL_EMAIL_ID, x.USER_TYPE }).Count())
                                        {
                                            //record is duplicated with same operation ID. need to identify which to remove, introduce below objects because oUser is forever locked once passing into the foreach loop.
                                            foreach (var oUser in oMeeting.meetingExternalUsers.GroupBy(x => new { x.EXTERNAL_EMAIL_ID, x.USER_TYPE }).Distinct())
                                            {
                                                if (oMeeting.meetingExternalUsers.Where(x => (x.EXTERNAL_EMAIL_ID == oUser.Key.EXTERNAL_EMAIL_ID && x.USER_TYPE == oUser.Key.USER_TYPE)).Count() > 1)
                                                {
                                                    oMeeting.meetingExternalUsers.RemoveAll(x => (x.EXTERNAL_EMAIL_ID == oUser.Key.EXTERNAL_EMAIL_ID && x.USER_TYPE == oUser.Key.USER_TYPE) && !object.ReferenceEquals(x, oUser.First()));
                                                }
                                            }
                                        }
                                    }
                                    if (oMeeting.meetingUsers != null || oMeeting.meetingExternalUsers != null)
                                    {
                                        // First mail: recipients are the invitees whose own
                                        // OPERATION_ID is CreateMsg, from both the internal and
                                        // external lists. The mail takes the meeting's PROCESS_ID.
                                        oMailObj = new MeetingMail();

                                        oMailObj.PROCESS_ID = oMeeting.PROCESS_ID;
                                        oMailObj.meetingMailHeader = new MeetingMailHeader()
                                        {
                                            OPERATION_ID = (int)CEnumerator.Meeting.Operations.CreateMsg,
                                            MEETING_ID = oMeeting.meetingHeader.MEETING_ID
                                        };

                                        if (oMeeting.meetingUsers != null)
                                        {
                                            // The recipient list stays null when no user carries
                                            // CreateMsg. The emptiness test below relies on that
                                            // null.
                                            if (oMeeting.meetingUsers.Exists(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.CreateMsg))
                                            {
                                                oMailObj.meetingMailUsers = new List<MeetingUser>();
                                                oMailObj.meetingMailUsers.AddRange(oMeeting.meetingUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.CreateMsg));
                                            }
                                        }

                                        if (oMeeting.meetingExternalUsers != null)
                                        {
                                            if (oMeeting.meetingExternalUsers.Exists(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.CreateMsg))
                                            {
                                                oMailObj.meetingMailExternalUsers = new List<MeetingExternalUser>();
                                                oMailObj.meetingMailExternalUsers.AddRange(oMeeting.meetingExternalUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.CreateMsg));
                                            }
                                        }

                                        // The mail is appended only if at least one internal or
                                        // external recipient was found. An operation with no
                                        // matching invitees produces no mail.
                                        if ((oMailObj.meetingMailUsers != null && oMailObj.meetingMailUsers.Count > 0) ||
                                            (oMailObj.meetingMailExternalUsers != null && oMailObj.meetingMailExternalUsers.Count > 0))
                                        {
                                            oMeeting.meetingMails.Add(oMailObj);
                                        }
                                    }
                                    if (oMeeting.meetingUsers != null || oMeeting.meetingExternalUsers != null)
                                    {
                                        // Second mail: same shape, but it collects invitees whose
                                        // OPERATION_ID is Remark. A meeting can therefore yield
                                        // zero, one or two invitee mails here.
                                        oMailObj = new MeetingMail();

                                        oMailObj.PROCESS_ID = oMeeting.PROCESS_ID;
                                        oMailObj.meetingMailHeader = new MeetingMailHeader()
                                        {
                                            OPERATION_ID = (int)CEnumerator.Meeting.Operations.Remark,
                                            MEETING_ID = oMeeting.meetingHeader.MEETING_ID
                                        };

                                        if (oMeeting.meetingUsers != null)
                                        {
                                            if (oMeeting.meetingUsers.Exists(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.Remark))
                                            {
                                                oMailObj.meetingMailUsers = new List<MeetingUser>();
                                                oMailObj.meetingMailUsers.AddRange(oMeeting.meetingUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.Remark));
                                            }
                                        }

                                        if (oMeeting.meetingExternalUsers != null)
                                        {
                                            if (oMeeting.meetingExternalUsers.Exists(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.Remark))
                                            {
                                                oMailObj.meetingMailExternalUsers = new List<MeetingExternalUser>();
                                                oMailObj.meetingMailExternalUsers.AddRange(oMeeting.meetingExternalUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.Remark));
                                            }
                                        }

                                        if ((oMailObj.meetingMailUsers != null && oMailObj.meetingMailUsers.Count > 0) ||
                                            (oMailObj.meetingMailExternalUsers != null && oMailObj.meetingMailExternalUsers.Count > 0))
                                        {
                                            oMeeting.meetingMails.Add(oMailObj);
                                        }
                                    }
                                }
                            }
                            // Minutes are examined whether or not the invitee block above ran.
                            // Each minute needs its own status read.
                            if (oMeeting.minutes != null && oMeeting.minutes.Count > 0)
                            {
                                for (int nCtrMinute = 0; nCtrMinute < oMeeting.minutes.Count; nCtrMinute++)
                                {
                                    dsTemp = new DataSet();
                                    // The filter is rebuilt for each minute, keyed on that
                                    // minute's MINUTES_ID, before reading STATUS from
                                    // MEETING_MINUTES.
                                    CSQLManager.MakeParm(ref dsTemp, "MINUTES_ID", CEnumerator.DBManager.DataTypes.String, oMeeting.minutes[nCtrMinute].MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                    // A failed read for any minute returns Failed immediately.
                                    // Mails already appended for earlier minutes or invitees
                                    // remain in oMeeting.meetingMails.
                                    if (objUtility.GetFieldValue("MEETING_MINUTES", "STATUS", ref nMinutesRecordStatus, dsTemp) != CEnumerator.ReturnCode.Success)
                                    {
                                        //sql error
                                        return nReturn;
                                    }

                                    // Parsed the same way as the header operation. An unparsable
                                    // value becomes zero and falls through every test below.
                                    System.Enum.TryParse<CEnumerator.Meeting.Operations>(oMeeting.minutes[nCtrMinute].MinuteHeader.OPERATION_ID.ToString(), out intMinutesRecordOps);
                                    // forwardmom and NotCompletebtnclicked always qualify.
                                    // CreateMOM qualifies only when the stored minute status is 8
                                    // or 2, so a CreateMOM minute with any other status gets no
                                    // mail.
                                    if (intMinutesRecordOps == CEnumerator.Meeting.Operations.forwardmom ||
                                        intMinutesRecordOps == CEnumerator.Meeting.Operations.NotCompletebtnclicked ||
                                        (intMinutesRecordOps == CEnumerator.Meeting.Operations.CreateMOM && (nMinutesRecordStatus == 8 || nMinutesRecordStatus == 2)))
                                    {
                                        oMailObj = new MeetingMail();
                                        // Each qualifying minute gets its own mail, whose
                                        // PROCESS_ID is that minute's id, and whose MINUTE_ID list
                                        // holds exactly that one id.
                                        oMailObj.PROCESS_ID = oMeeting.minutes[nCtrMinute].MinuteHeader.MINUTES_ID;

                                        oMailObj.meetingMailHeader = new MeetingMailHeader()
                                        {
                                            OPERATION_ID = (int)intMinutesRecordOps,
                                            MEETING_ID = oMeeting.meetingHeader.MEETING_ID,
                                            MINUTE_ID = new List<int>() { (int)oMeeting.minutes[nCtrMinute].MinuteHeader.MINUTES_ID }
                                        };

                                        oMeeting.meetingMails.Add(oMailObj);
                                    }
                                    else if (intMinutesRecordOps == CEnumerator.Meeting.Operations.ForcePause)
                                    {
                                        // ForcePause minutes are only gathered here. Their shared
                                        // mail is created after the loop.
                                        lstMeetingMinuteCreation.Add((int)oMeeting.minutes[nCtrMinute].MinuteHeader.MINUTES_ID);
                                    }
                                }
                                
                                    // One mail covers every ForcePause minute. It is skipped
                                    // entirely when none were found.
                                    if (lstMeetingMinuteCreation != null && lstMeetingMinuteCreation.Count > 0)
                                    {
                                        oMailObj = new MeetingMail();
                                        // PROCESS_ID is the total number of minutes on the meeting
                                        // plus 10, counting all minutes and not just the
                                        // ForcePause ones. With 3 minutes, of which 2 are
                                        // ForcePause, it is 13.
                                        oMailObj.PROCESS_ID = oMeeting.minutes.Count + 10;
                                        oMailObj.meetingMailHeader = new MeetingMailHeader()
                                        {
                                            OPERATION_ID = (int)CEnumerator.Meeting.Operations.ForcePause,
                                            MEETING_ID = oMeeting.meetingHeader.MEETING_ID,
                                            MINUTE_ID = lstMeetingMinuteCreation
                                        };
                                        oMeeting.meetingMails.Add(oMailObj);
                                    }
                                
                            }
                            break;
                        // These five operations share one path: a single mail whose header carries
                        // the record's own operation and the meeting id. It has no recipient lists
                        // and is added without any status check.
                        case CEnumerator.Meeting.Operations.ReqLoadUpload:
                        case CEnumerator.Meeting.Operations.Upload:
                        case CEnumerator.Meeting.Operations.ReqLoadGeneration:
                        case CEnumerator.Meeting.Operations.NotifyCalendarRsvp:
                        case CEnumerator.Meeting.Operations.NotifyCalendarRsvpRequest:
                            oMailObj = new MeetingMail();

                            oMailObj.PROCESS_ID = oMeeting.PROCESS_ID;
                            oMailObj.meetingMailHeader = new MeetingMailHeader()
                            {
                                OPERATION_ID = (int)intRecordOps,
                                MEETING_ID = oMeeting.meetingHeader.MEETING_ID
                            };

                            // Added unconditionally, so repeated calls for the same operation
                            // append a further mail each time.
                            oMeeting.meetingMails.Add(oMailObj);

                            break;
                        // Invitee mails are built for any stored header status other than 0.
                        // Minutes are handled afterwards regardless of status.
                        case CEnumerator.Meeting.Operations.Reschedule:
                            //change the assign to existing to behave the same way as reschedule
                            if (nRecordStatus != 0)
                            {
                                // Same precedence as in Create: entered when either the internal
                                // or the external list is non-empty.
                                if (oMeeting.meetingUsers != null && oMeeting.meetingUsers.Count > 0 || 
                                    oMeeting.meetingExternalUsers != null && oMeeting.meetingExternalUsers.Count > 0)
                                {
                                    if (oMeeting.meetingUsers != null)
                                    {
                                        // De-duplicates internal users by LOGIN_NAME and
                                        // USER_TYPE, keeping the first occurrence by reference,
                                        // exactly as in the Create case.
                                        if (oMeeting.meetingUsers.Count != oMeeting.meetingUsers.GroupBy(x => new { x.LOGIN_NAME, x.USER_TYPE }).Count())
                                        {
                                            //record is duplicated with same operation ID. need to identify which to remove, introduce below objects because oUser is forever locked once passing into the foreach loop.
                                            foreach (var oUser in oMeeting.meetingUsers.GroupBy(x => new { x.LOGIN_NAME, x.USER_TYPE }).Distinct())
                                            {
                                                if (oMeeting.meetingUsers.Where(x => (x.LOGIN_NAME == oUser.Key.LOGIN_NAME && x.USER_TYPE == oUser.Key.USER_TYPE)).Count() > 1)
                                                {
                                                    oMeeting.meetingUsers.RemoveAll(x => (x.LOGIN_NAME == oUser.Key.LOGIN_NAME && x.USER_TYPE == oUser.Key.USER_TYPE) && !object.ReferenceEquals(x, oUser.First()));
                                                }
                                            }
                                        }
                                    }
                                    if (oMeeting.meetingExternalUsers != null)
                                    {
                                        // De-duplicates external users by EXTERNAL_EMAIL_ID and
                                        // USER_TYPE, keeping the first occurrence.
                                        if (oMeeting.meetingExternalUsers.Count != oMeeting.meetingExternalUsers.GroupBy(x => new { x.EXTERNAL_EMAIL_ID, x.USER_TYPE }).Count())
                                        {
                                            //record is duplicated with same operation ID. need to identify which to remove, introduce below objects because oUser is forever locked once passing into the foreach loop.
                                            foreach (var oUser in oMeeting.meetingExternalUsers.GroupBy(x => new { x.EXTERNAL_EMAIL_ID, x.USER_TYPE }).Distinct())
                                            {
                                                if (oMeeting.meetingExternalUsers.Where(x => (x.EXTERNAL_EMAIL_ID == oUser.Key.EXTERNAL_EMAIL_ID && x.USER_TYPE == oUser.Key.USER_TYPE)).Count() > 1)
                                                {
                                                    oMeeting.meetingExternalUsers.RemoveAll(x => (x.EXTERNAL_EMAIL_ID == oUser.Key.EXTERNAL_EMAIL_ID && x.USER_TYPE == oUser.Key.USER_TYPE) && !object.ReferenceEquals(x, oUser.First()));
                                                }
                                            }
                                        }
                                    }
                                    if (oMeeting.meetingUsers != null || oMeeting.meetingExternalUsers != null)
                                    {
                                        // CreateMsg mail for invitees whose OPERATION_ID is
                                        // CreateMsg, built and filtered exactly as in the Create
                                        // case.
                                        oMailObj = new MeetingMail();

                                        oMailObj.PROCESS_ID = oMeeting.PROCESS_ID;
                                        oMailObj.meetingMailHeader = new MeetingMailHeader()
                                        {
                                            OPERATION_ID = (int)CEnumerator.Meeting.Operations.CreateMsg,
                                            MEETING_ID = oMeeting.meetingHeader.MEETING_ID
                                        };

                                        if (oMeeting.meetingUsers != null)
                                        {
                                            if (oMeeting.meetingUsers.Exists(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.CreateMsg))
                                            {
                                                oMailObj.meetingMailUsers = new List<MeetingUser>();
                                                oMailObj.meetingMailUsers.AddRange(oMeeting.meetingUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.CreateMsg));
                                            }
                                        }

                                        if (oMeeting.meetingExternalUsers != null)
                                        {
                                            if (oMeeting.meetingExternalUsers.Exists(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.CreateMsg))
                                            {
                                                oMailObj.meetingMailExternalUsers = new List<MeetingExternalUser>();
                                                oMailObj.meetingMailExternalUsers.AddRange(oMeeting.meetingExternalUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.CreateMsg));
                                            }
                                        }

                                        if ((oMailObj.meetingMailUsers != null && oMailObj.meetingMailUsers.Count > 0) ||
                                            (oMailObj.meetingMailExternalUsers != null && oMailObj.meetingMailExternalUsers.Count > 0))
                                        {
                                            oMeeting.meetingMails.Add(oMailObj);
                                        }
                                    }
                                    if (oMeeting.meetingUsers != null || oMeeting.meetingExternalUsers != null)
                                    {
                                        // Remark mail. Unlike the Create version, its header can
                                        // carry an Organizers list when someone is to be told of
                                        // the reschedule.
                                        oMailObj = new MeetingMail();

                                        oMailObj.PROCESS_ID = oMeeting.PROCESS_ID;

                                        //notification of reschedule to all other users
                                        if (oMeeting.meetingUsers != null && oMeeting.meetingUsers.Exists(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.RescheduleNotify && x.USER_TYPE == 0))
                                        {
                                            // The previous-users query is run only when at least
                                            // one internal user of type 0 carries
                                            // RescheduleNotify. Its single parameter is the
                                            // meeting id.
                                            lstParam = new List<string>();
                                            lstParam.Add(oMeeting.meetingHeader.MEETING_ID.ToString());

                                            dsTemp = new DataSet();
                                            lstSQL = new List<string>();
                                            // The SQL text comes from the Meeting module's
                                            // GetPreviousScheduledMeetingUsers entry, narrowed to
                                            // the LOGIN_NAME, USER_TYPE, CREATED_BY and STATUS
                                            // columns.
                                            lstSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Meeting, (int)CEnumerator.MeetingAction.GetPreviousScheduledMeetingUsers, lstParam), "LOGIN_NAME,USER_TYPE,CREATED_BY,STATUS"));

                                            dsTemp = objUtility.GetData(lstSQL);

                                            // RescheduleNotify users are appended only when the
                                            // previous-users result has at least one row. With no
                                            // earlier rows, the organiser list is built from an
                                            // empty or absent table.
                                            if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                                            {
                                                // Takes every RescheduleNotify user, of any
                                                // USER_TYPE, even though entry into this block
                                                // required one of type 0.
                                                oMUserList = oMeeting.meetingUsers.Where(y => y.OPERATION_ID == (int)CEnumerator.Meeting.Operations.RescheduleNotify).ToList();//only send to people that are meeting invitees

                                                if (oMUserList != null)
                                                {
                                                    for (int i = 0; i < oMUserList.Count; i++)
                                                    {
                                                        dsSQLResult = new DataSet();
                                                        // Each pass copies the current table, adds one row
                                                        // with the user's LOGIN_NAME and USER_TYPE, commits
                                                        // it, and copies it back into dsTemp. With 2 earlier
                                                        // rows and 3 notify users, dsTemp ends with 5 rows.
                                                        // CREATED_BY and STATUS are left unset in the added
                                                        // rows.
                                                        dsSQLResult = dsTemp.Copy();
                                                        DataRow row = dsSQLResult.Tables[0].NewRow();
                                                        row["LOGIN_NAME"] = oMUserList[i].LOGIN_NAME.ToString();
                                                        row["USER_TYPE"] = oMUserList[i].USER_TYPE.ToString();
                                                        dsSQLResult.Tables[0].Rows.Add(row);
                                                        dsSQLResult.AcceptChanges();
                                                        dsTemp = new DataSet();
                                                        dsTemp = dsSQLResult.Copy();
                                                    }
                                                }
                                            }
                                            //remove users(including external users) that we dun need to send notifications to but will remain as meeting invitees
                                            oDelMUserList = oMeeting.meetingUsers.Where(y => y.OPERATION_ID == (int)CEnumerator.Meeting.Operations.RescheduleNotifyNoTouch).ToList();

                                            // Users marked RescheduleNotifyNoTouch are taken from
                                            // meetingUsers only and removed from the working
                                            // table. They get no notification but remain invitees.
                                            if (oDelMUserList != null)
                                            {
                                                for (int i = 0; i < oDelMUserList.Count(); i++)
                                                {
                                                    // Builds a DataTable.Select filter on LOGIN_NAME and
                                                    // USER_TYPE. Apostrophes in the name are doubled so
                                                    // that the value stays inside its quoted literal in
                                                    // the filter expression. A null name matches the
                                                    // empty string.
                                                    dr = dsTemp.Tables[0].Select("LOGIN_NAME='" + (oDelMUserList[i].LOGIN_NAME ?? string.Empty).Replace("'", "''") + "'" + " AND USER_TYPE=" + oDelMUserList[i].USER_TYPE);
                                                    if (dr != null)
                                                    {
                                                        for (int j = 0; j < dr.Length; j++)
                                                        {
                                                            // Every matching row is removed, including
                                                            // duplicates from both the earlier query and the
                                                            // appended rows. The commit afterwards makes the
                                                            // removals final.
                                                            dsTemp.Tables[0].Rows.Remove(dr[j]);
                                                        }
                                                        dsTemp.Tables[0].AcceptChanges();
                                                    }
                                                }
                                            }

                                            lstOrganiser = new List<string>();

                                            // Keeps rows whose USER_TYPE equals
                                            // MeetingUserType.user and turns each login into a
                                            // wrapped literal through QuoteLoginNameLiteral. These
                                            // become the candidate organisers.
                                            lstOrganiser = dsTemp.Tables[0].AsEnumerable().Where(row => row.Field<int>("USER_TYPE") == (int)CEnumerator.MeetingUserType.user)
                                                .Select(row => QuoteLoginNameLiteral(row.Field<string>("LOGIN_NAME"))).ToList();

                                            if (lstOrganiser.Count > 0)
                                            {
                                                lstParam = new List<string>();
                                                // All wrapped logins are joined with commas into one
                                                // string, passed as the single parameter of the
                                                // user-management lookup.
                                                lstParam.Add(string.Join(",", lstOrganiser));

                                                dsTemp = new DataSet();
                                                lstSQL = new List<string>();
                                                // Looks up organisation info for those logins
                                                // through GetMultipleUsersOrganisationInfo, keeping
                                                // only the USER_NAME column.
                                                lstSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.UserManagement, (int)CEnumerator.UserMaintenanceOperation.GetMultipleUsersOrganisationInfo, lstParam), "USER_NAME"));

                                                dsTemp = objUtility.GetData(lstSQL);

                                                // The list is replaced by the returned USER_NAME
                                                // values only when the lookup returns rows.
                                                // Otherwise lstOrganiser keeps the wrapped login
                                                // literals.
                                                if (dsTemp != null && dsTemp.Tables.Count > 0 && dsTemp.Tables[0].Rows.Count > 0)
                                                {
                                                    //removed the delegates from the equation
                                                    lstOrganiser = new List<string>();
                                                    lstOrganiser = dsTemp.Tables[0].AsEnumerable().Select(row => row.Field<string>(CEnumerator.Data.USER_NAME.ToString())).ToList();

                                                }

                                            }
                                            // Stored under the key Organizers in the dictionary
                                            // that becomes this Remark mail's
                                            // AdditionalInformation.
                                            oAdditionalInformation.Add("Organizers", lstOrganiser);
                                        }
                                        // The header is set whether or not the notify block ran,
                                        // so AdditionalInformation is either empty or holds just
                                        // Organizers.
                                        oMailObj.meetingMailHeader = new MeetingMailHeader()
                                        {
                                            OPERATION_ID = (int)CEnumerator.Meeting.Operations.Remark,
                                            MEETING_ID = oMeeting.meetingHeader.MEETING_ID,
                                            AdditionalInformation = oAdditionalInformation
                                        };

                                        if (oMeeting.meetingUsers != null)
                                        {
                                            // Recipients are the Remark invitees, internal and
                                            // external. The mail is dropped below if there are
                                            // none.
                                            if (oMeeting.meetingUsers.Exists(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.Remark))
                                            {
                                                oMailObj.meetingMailUsers = new List<MeetingUser>();
                                                oMailObj.meetingMailUsers.AddRange(oMeeting.meetingUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.Remark));
                                            }
                                        }

                                        if (oMeeting.meetingExternalUsers != null)
                                        {
                                            if (oMeeting.meetingExternalUsers.Exists(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.Remark))
                                            {
                                                oMailObj.meetingMailExternalUsers = new List<MeetingExternalUser>();
                                                oMailObj.meetingMailExternalUsers.AddRange(oMeeting.meetingExternalUsers.Where(x => x.OPERATION_ID == (int)CEnumerator.Meeting.Operations.Remark));
                                            }
                                        }

                                        if ((oMailObj.meetingMailUsers != null && oMailObj.meetingMailUsers.Count > 0) ||
                                            (oMailObj.meetingMailExternalUsers != null && oMailObj.meetingMailExternalUsers.Count > 0))
                                        {
                                            oMeeting.meetingMails.Add(oMailObj);
                                        }
                                    }
                                }
                            }

                            //MINUTES WAS DONE IN ANOTHER BLOCK AS THE CODE RUNS FOREACH LOOP SO THERE WOULD BE MANY MAIL OBJECTS WHEN EXCHANGE MAILBOX PROCESSES.
                            //WITH COLLECTION BEING SAVED IN THE MAIL OBJECT, THE EXCHANGE MAILBOX WILL PROCESS ALL THE RECORDS IN ONE GO USING FOR LOOP (OR LINQ TO OBJECT)
                            if (oMeeting.minutes != null && oMeeting.minutes.Count > 0)
                            {
                                // Reschedule minutes feed the per-person dictionaries, so each
                                // person gets one mail covering all their minutes instead of one
                                // mail per minute.
                                for (int nCtrMinute = 0; nCtrMinute < oMeeting.minutes.Count; nCtrMinute++)
                                {
                                    dsTemp = new DataSet();
                                    CSQLManager.MakeParm(ref dsTemp, "MINUTES_ID", CEnumerator.DBManager.DataTypes.String, oMeeting.minutes[nCtrMinute].MinuteHeader.MINUTES_ID.ToString(), CEnumerator.DBManager.DBOperators.Equal);

                                    // As in Create, a failed status read for any minute returns
                                    // Failed, and mails already appended remain.
                                    if (objUtility.GetFieldValue("MEETING_MINUTES", "STATUS", ref nMinutesRecordStatus, dsTemp) != CEnumerator.ReturnCode.Success)
                                    {
                                        //sql error
                                        return nReturn;
                                    }

                                    // Only minutes whose stored status is none of Inactive, Draft,
                                    // Active or Paused are processed. All other minutes are
                                    // skipped silently.
                                    if (nMinutesRecordStatus != (int)CEnumerator.DBRecordStatus.Inactive && nMinutesRecordStatus != (int)CEnumerator.DBRecordStatus.Draft &&
                                        nMinutesRecordStatus != (int)CEnumerator.DBRecordStatus.Active && nMinutesRecordStatus != (int)CEnumerator.DBRecordStatus.Paused)
                                    {
                                        // Same precedence pattern: entered when either actionees
                                        // or non-invitees exist.
                                        if (oMeeting.minutes[nCtrMinute].MinuteActionee != null && oMeeting.minutes[nCtrMinute].MinuteActionee.Count > 0 ||
                                            oMeeting.minutes[nCtrMinute].MinuteNonInvitee != null && oMeeting.minutes[nCtrMinute].MinuteNonInvitee.Count > 0)
                                        {
                                            if (oMeeting.minutes[nCtrMinute].MinuteActionee != null)
                                            {
                                                // Actionees are de-duplicated on ACTIONEE alone,
                                                // keeping the first entry by reference, so one
                                                // person appears at most once per minute.
                                                if (oMeeting.minutes[nCtrMinute].MinuteActionee.Count != oMeeting.minutes[nCtrMinute].MinuteActionee.GroupBy(x => new { x.ACTIONEE }).Count())
                                                {
                                                    //record is duplicated with same operation ID. need to identify which to remove, introduce below objects because oUser is forever locked once passing into the foreach loop.
                                                    foreach (var oUser in oMeeting.minutes[nCtrMinute].MinuteActionee.GroupBy(x => new { x.ACTIONEE }).Distinct())
                                                    {
                                                        if (oMeeting.minutes[nCtrMinute].MinuteActionee.Where(x => (x.ACTIONEE == oUser.Key.ACTIONEE)).Count() > 1)
                                                        {
                                                            oMeeting.minutes[nCtrMinute].MinuteActionee.RemoveAll(x => (x.ACTIONEE == oUser.Key.ACTIONEE) && !object.ReferenceEquals(x, oUser.First()));
                                                        }
                                                    }
                                                }
                                            }

                                            if (oMeeting.minutes[nCtrMinute].MinuteNonInvitee != null)
                                            {
                                                // Non-invitees are de-duplicated on LOGIN_NAME
                                                // alone, keeping the first entry.
                                                if (oMeeting.minutes[nCtrMinute].MinuteNonInvitee.Count != oMeeting.minutes[nCtrMinute].MinuteNonInvitee.GroupBy(x => new { x.LOGIN_NAME }).Count())
                                                {
                                                    //record is duplicated with same operation ID. need to identify which to remove, introduce below objects because oUser is forever locked once passing into the foreach loop.
                                                    foreach (var oUser in oMeeting.minutes[nCtrMinute].MinuteNonInvitee.GroupBy(x => new { x.LOGIN_NAME }).Distinct())
                                                    {
                                                        if (oMeeting.minutes[nCtrMinute].MinuteNonInvitee.Where(x => (x.LOGIN_NAME == oUser.Key.LOGIN_NAME)).Count() > 1)
                                                        {
                                                            oMeeting.minutes[nCtrMinute].MinuteNonInvitee.RemoveAll(x => (x.LOGIN_NAME == oUser.Key.LOGIN_NAME) && !object.ReferenceEquals(x, oUser.First()));
                                                        }
                                                    }
                                                }
                                            }

                                            //NEED TO CREATE A GROUP FOR INVITEE SUCH THAT ALL PROCESS ID CAN BE COLLECTED AS EMAIL SET IS HARD-CODED ACCORDING TO SQL COLLECT ACTION. COLLECTION EMAILS PER USER

                                            #region collection of emails for actionee after minutes updated.

                                            //this block applies to all minutes records regardless of ACTIONEE type. will include invitee in the second for loop thereafter.
                                            if (oMeeting.minutes[nCtrMinute].MinuteActionee != null && oMeeting.minutes[nCtrMinute].MinuteActionee.Count > 0)
                                            {
                                                // Actionees with UpdateMOM go to the Forward map and
                                                // those with Acknowledge go to the Creation map,
                                                // each tagged with MeetingUserType.protagonist. Any
                                                // other operation is ignored.
                                                for (int nCtr = 0; nCtr < oMeeting.minutes[nCtrMinute].MinuteActionee.Count; nCtr++)
                                                {
                                                    if (oMeeting.minutes[nCtrMinute].MinuteActionee[nCtr].OPERATION_ID == (int)CEnumerator.Meeting.Operations.UpdateMOM)
                                                    {
                                                        // The first two branches do the same thing, creating
                                                        // a new entry for a person not yet in the map. The
                                                        // third adds this minute to the person's existing
                                                        // inner map.
                                                        if (privateInboxMinutesForward.Count == 0)
                                                        {
                                                            Dictionary<int, int> pvInboxMinuteUpdate = new Dictionary<int, int>();
                                                            pvInboxMinuteUpdate.Add((int)oMeeting.minutes[nCtrMinute].MinuteHeader.MINUTES_ID, (int)CEnumerator.MeetingUserType.protagonist);
                                                            privateInboxMinutesForward.Add(oMeeting.minutes[nCtrMinute].MinuteActionee[nCtr].ACTIONEE, pvInboxMinuteUpdate);
                                                        }
                                                        else
                                                        if (!privateInboxMinutesForward.Keys.Contains(oMeeting.minutes[nCtrMinute].MinuteActionee[nCtr].ACTIONEE))
                                                        {
                                                            Dictionary<int, int> pvInboxMinuteUpdate = new Dictionary<int, int>();
                                                            pvInboxMinuteUpdate.Add((int)oMeeting.minutes[nCtrMinute].MinuteHeader.MINUTES_ID, (int)CEnumerator.MeetingUserType.protagonist);
                                                            privateInboxMinutesForward.Add(oMeeting.minutes[nCtrMinute].MinuteActionee[nCtr].ACTIONEE, pvInboxMinuteUpdate);
                                                        }
                                                        else
                                                        {
                                                            Dictionary<int, int> pvInboxMinuteUpdate = new Dictionary<int, int>();
                                                            pvInboxMinuteUpdate = privateInboxMinutesForward[oMeeting.minutes[nCtrMinute].MinuteActionee[nCtr].ACTIONEE];
                                                            // Dictionary.Add throws if the person already has
                                                            // this minute id. That can happen when the same name
                                                            // is both an actionee and a non-invitee with the
                                                            // same operation on one minute. The catch then turns
                                                            // it into a Failed return.
                                                            pvInboxMinuteUpdate.Add((int)oMeeting.minutes[nCtrMinute].MinuteHeader.MINUTES_ID, (int)CEnumerator.MeetingUserType.protagonist);
                                                            privateInboxMinutesForward[oMeeting.minutes[nCtrMinute].MinuteActionee[nCtr].ACTIONEE] = pvInboxMinuteUpdate;
                                                        }
                                                    }
                                                    else
                                                        if (oMeeting.minutes[nCtrMinute].MinuteActionee[nCtr].OPERATION_ID == (int)CEnumerator.Meeting.Operations.Acknowledge)
                                                    {
                                                        if (privateInboxMinutesCreation.Count == 0)
                                                        {
                                                            Dictionary<int, int> pvInboxMinuteUpdate = new Dictionary<int, int>();
                                                            pvInboxMinuteUpdate.Add((int)oMeeting.minutes[nCtrMinute].MinuteHeader.MINUTES_ID, (int)CEnumerator.MeetingUserType.protagonist);
                                                            privateInboxMinutesCreation.Add(oMeeting.minutes[nCtrMinute].MinuteActionee[nCtr].ACTIONEE, pvInboxMinuteUpdate);
                                                        }
                                                        else
                                                        if (!privateInboxMinutesCreation.Keys.Contains(oMeeting.minutes[nCtrMinute].MinuteActionee[nCtr].ACTIONEE))
                                                        {
                                                            Dictionary<int, int> pvInboxMinuteUpdate = new Dictionary<int, int>();
                                                            pvInboxMinuteUpdate.Add((int)oMeeting.minutes[nCtrMinute].MinuteHeader.MINUTES_ID, (int)CEnumerator.MeetingUserType.protagonist);
                                                            privateInboxMinutesCreation.Add(oMeeting.minutes[nCtrMinute].MinuteActionee[nCtr].ACTIONEE, pvInboxMinuteUpdate);
                                                        }
                                                        else
                                                        {
                                                            Dictionary<int, int> pvInboxMinuteUpdate = new Dictionary<int, int>();
                                                            pvInboxMinuteUpdate = privateInboxMinutesCreation[oMeeting.minutes[nCtrMinute].MinuteActionee[nCtr].ACTIONEE];
                                                            pvInboxMinuteUpdate.Add((int)oMeeting.minutes[nCtrMinute].MinuteHeader.MINUTES_ID, (int)CEnumerator.MeetingUserType.protagonist);
                                                            privateInboxMinutesCreation[oMeeting.minutes[nCtrMinute].MinuteActionee[nCtr].ACTIONEE] = pvInboxMinuteUpdate;
                                                        }
                                                    }
                                                }

                                            }

                                            // Non-invitees follow the same routing by
                                            // OPERATION_ID, but keyed by LOGIN_NAME and tagged
                                            // with MeetingUserType.creator instead of protagonist.
                                            if (oMeeting.minutes[nCtrMinute].MinuteNonInvitee != null && oMeeting.minutes[nCtrMinute].MinuteNonInvitee.Count > 0)
                                            {
                                                for (int nCtr = 0; nCtr < oMeeting.minutes[nCtrMinute].MinuteNonInvitee.Count; nCtr++)
                                                {
                                                    if (oMeeting.minutes[nCtrMinute].MinuteNonInvitee[nCtr].OPERATION_ID == (int)CEnumerator.Meeting.Operations.UpdateMOM)
                                                    {
                                                        if (privateInboxMinutesForward.Count == 0)
                                                        {
                                                            Dictionary<int, int> pvInboxMinuteUpdate = new Dictionary<int, int>();
                                                            pvInboxMinuteUpdate.Add((int)oMeeting.minutes[nCtrMinute].MinuteHeader.MINUTES_ID, (int)CEnumerator.MeetingUserType.creator);
                                                            privateInboxMinutesForward.Add(oMeeting.minutes[nCtrMinute].MinuteNonInvitee[nCtr].LOGIN_NAME, pvInboxMinuteUpdate);
                                                        }
                                                        else
                                                        if (!privateInboxMinutesForward.Keys.Contains(oMeeting.minutes[nCtrMinute].MinuteNonInvitee[nCtr].LOGIN_NAME))
                                                        {
                                                            Dictionary<int, int> pvInboxMinuteUpdate = new Dictionary<int, int>();
                                                            pvInboxMinuteUpdate.Add((int)oMeeting.minutes[nCtrMinute].MinuteHeader.MINUTES_ID, (int)CEnumerator.MeetingUserType.creator);
                                                            privateInboxMinutesForward.Add(oMeeting.minutes[nCtrMinute].MinuteNonInvitee[nCtr].LOGIN_NAME, pvInboxMinuteUpdate);
                                                        }
                                                        else
                                                        {
                                                            Dictionary<int, int> pvInboxMinuteUpdate = new Dictionary<int, int>();
                                                            pvInboxMinuteUpdate = privateInboxMinutesForward[oMeeting.minutes[nCtrMinute].MinuteNonInvitee[nCtr].LOGIN_NAME];
                                                            // Same duplicate rule as for actionees: a second
                                                            // entry for this person and minute throws, and the
                                                            // catch handles it.
                                                            pvInboxMinuteUpdate.Add((int)oMeeting.minutes[nCtrMinute].MinuteHeader.MINUTES_ID, (int)CEnumerator.MeetingUserType.creator);
                                                            privateInboxMinutesForward[oMeeting.minutes[nCtrMinute].MinuteNonInvitee[nCtr].LOGIN_NAME] = pvInboxMinuteUpdate;
                                                        }
                                                    }
                                                    else
                                                        if (oMeeting.minutes[nCtrMinute].MinuteNonInvitee[nCtr].OPERATION_ID == (int)CEnumerator.Meeting.Operations.Acknowledge)
                                                    {
                                                        if (privateInboxMinutesCreation.Count == 0)
                                                        {
                                                            Dictionary<int, int> pvInboxMinuteUpdate = new Dictionary<int, int>();
                                                            pvInboxMinuteUpdate.Add((int)oMeeting.minutes[nCtrMinute].MinuteHeader.MINUTES_ID, (int)CEnumerator.MeetingUserType.creator);
                                                            privateInboxMinutesCreation.Add(oMeeting.minutes[nCtrMinute].MinuteNonInvitee[nCtr].LOGIN_NAME, pvInboxMinuteUpdate);
                                                        }
                                                        else
                                                        if (!privateInboxMinutesCreation.Keys.Contains(oMeeting.minutes[nCtrMinute].MinuteNonInvitee[nCtr].LOGIN_NAME))
                                                        {
                                                            Dictionary<int, int> pvInboxMinuteUpdate = new Dictionary<int, int>();
                                                            pvInboxMinuteUpdate.Add((int)oMeeting.minutes[nCtrMinute].MinuteHeader.MINUTES_ID, (int)CEnumerator.MeetingUserType.creator);
                                                            privateInboxMinutesCreation.Add(oMeeting.minutes[nCtrMinute].MinuteNonInvitee[nCtr].LOGIN_NAME, pvInboxMinuteUpdate);
                                                        }
                                                        else
                                                        {
                                                            Dictionary<int, int> pvInboxMinuteUpdate = new Dictionary<int, int>();
                                                            pvInboxMinuteUpdate = privateInboxMinutesCreation[oMeeting.minutes[nCtrMinute].MinuteNonInvitee[nCtr].LOGIN_NAME];
                                                            pvInboxMinuteUpdate.Add((int)oMeeting.minutes[nCtrMinute].MinuteHeader.MINUTES_ID, (int)CEnumerator.MeetingUserType.creator);
                                                            privateInboxMinutesCreation[oMeeting.minutes[nCtrMinute].MinuteNonInvitee[nCtr].LOGIN_NAME] = pvInboxMinuteUpdate;
                                                        }
                                                    }
                                                }

                                            }
                                            #endregion
                                        }
                                    }
                                }
                            }

                            // One UpdateMOMMsg mail per person in the Forward map. The map is only
                            // filled in the Reschedule case, so elsewhere this loop adds nothing.
                            foreach (KeyValuePair<string, Dictionary<int, int>> pvInbox in privateInboxMinutesForward)
                            {
                                oMailObj = new MeetingMail();
                                // nProcessId is never changed, so every per-person mail carries
                                // PROCESS_ID 1.
                                oMailObj.PROCESS_ID = nProcessId;

                                oMMailHeader = new MeetingMailHeader();
                                oMMailHeader.OPERATION_ID = (int)CEnumerator.Meeting.Operations.UpdateMOMMsg;
                                oMMailHeader.MEETING_ID = oMeeting.meetingHeader.MEETING_ID;
                                oMMailHeader.MINUTE_ID = new List<int>();

                                oMailObj.meetingMailUsers = new List<MeetingUser>();

                                // One MINUTE_ID entry and one recipient row per minute, all with
                                // the same login. If userA has minutes 5 and 7 as protagonist, the
                                // mail has MINUTE_ID 5 and 7 and two MeetingUser rows for userA
                                // with the protagonist type.
                                foreach (KeyValuePair<int, int> pvInboxMinutes in pvInbox.Value)
                                {
                                    oMMailHeader.MINUTE_ID.Add(pvInboxMinutes.Key);
                                    oMailObj.meetingMailUsers.Add(new MeetingUser()
                                    {
                                        OPERATION_ID = (int)CEnumerator.Meeting.Operations.UpdateMOMMsg,
                                        LOGIN_NAME = pvInbox.Key,
                                        USER_TYPE = pvInboxMinutes.Value
                                    });
                                }
                                oMailObj.meetingMailHeader = oMMailHeader;
                                oMeeting.meetingMails.Add(oMailObj);
                            }

                            // One AcknowledgeMsg mail per person in the Creation map, built like
                            // the Forward mails.
                            foreach (KeyValuePair<string, Dictionary<int, int>> pvInbox in privateInboxMinutesCreation)
                            {
                                oMailObj = new MeetingMail();
                                oMailObj.PROCESS_ID = nProcessId;

                                oMMailHeader = new MeetingMailHeader();
                                oMMailHeader.OPERATION_ID = (int)CEnumerator.Meeting.Operations.AcknowledgeMsg;
                                oMMailHeader.MEETING_ID = oMeeting.meetingHeader.MEETING_ID;
                                oMMailHeader.MINUTE_ID = new List<int>();
                                // A fresh dictionary per mail. It maps each minute id, as text, to
                                // a one-item list holding the user type recorded for that minute.
                                oMMailHeader.AdditionalInformation = new Dictionary<string, List<string>>();

                                oMailObj.meetingMailUsers = new List<MeetingUser>();

                                // Minute ids are unique within a person's inner map, so the
                                // AdditionalInformation keys added in this loop never collide.
                                foreach (KeyValuePair<int, int> pvInboxMinutes in pvInbox.Value)
                                {
                                    oMMailHeader.MINUTE_ID.Add(pvInboxMinutes.Key);
                                    oMailObj.meetingMailUsers.Add(new MeetingUser()
                                    {
                                        OPERATION_ID = (int)CEnumerator.Meeting.Operations.AcknowledgeMsg,
                                        LOGIN_NAME = pvInbox.Key,
                                        USER_TYPE = pvInboxMinutes.Value
                                    });
                                    //append process ids in string format
                                    oMMailHeader.AdditionalInformation.Add(pvInboxMinutes.Key.ToString(), new List<string>() { pvInboxMinutes.Value.ToString() });
                                }

                                oMailObj.meetingMailHeader = oMMailHeader;
                                oMeeting.meetingMails.Add(oMailObj);
                            }
                            // Every mail for Reschedule is now appended: invitee mails first, then
                            // Forward mails, then Creation mails.
                            break;
                    }

                }
                else
                {
                    // A null meeting or header returns Failed with no message added to moBaton.
                    return nReturn;
                }
                #endregion

                // Reached only after the switch completes, including for operations that matched
                // no case.
                nReturn = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Any exception, including a duplicate-key Add in the minutes maps, is reported as
                // a Meeting METADATA error message carrying the exception text. The method then
                // returns Failed.
                lstTemp = new List<string>();
                lstTemp.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Meeting, (int)CEnumerator.BizMessageCode.METADATA, lstTemp, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Runs on every exit, including the early returns, so each Start diagnostic is
                // paired with an End.
                objDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                objDiag = null;
                objUtility = null;
                lstTemp = null;
                oMailObj = null;
                dsTemp = null;
            }
            return nReturn;
        }
    }
}
