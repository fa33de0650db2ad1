/*
 * Serves meeting and minute data to an external guest, identified by
 * moBaton.sGuestAuthenticationId, and applies minute changes made by that guest. Each public
 * method first checks the guest against the meeting's MEETING_EXT_USERS rows; the two
 * meeting-level methods also allow a second lookup for INTERNAL meetings that have an order.
 * Failures are recorded as messages on moBaton instead of being thrown. The read methods collect
 * named SQL strings in a dictionary and run them together through CDBManager.GetData. The write
 * method dispatches each minute by its operation id and, only when no handler failed, passes the
 * minutes to the mail routines that fill the caller's mail dataset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using SQLM = Wrench_SQLBank.CSQLManager;
using MsgM = Wrench_MessageBank;
using Shared = Wrench_Shared;
using enumShared = Wrench_Shared.CEnumerator;
using Wrench_DataContract;
using Wrench_DataContract.Meeting;
using Wrench_DataContract.Utilities;
using Wrench_Utilities;

namespace PelvaNix
{
  // Hold information on meetings, including type of meeting, meeting status, meeting location and pax information.
  public partial class CMeeting
  {
    #region methods of CMeeting

    // Get the important information in Meeting table such as Meeting Date and Time, Meeting Title Meeting IDetc
    // Get the more details of Meeting by storing them in CMeetingDetailsRow class.
   
    public DataResponse GetMeetingDetailsForExternalResource(GetMeetingDeatils getMeeting)
    {
      // Returns the selected parts of one meeting for the guest. The response stays empty when the
      // id is invalid or the guest check fails, and these errors go to moBaton.Messages with
      // ProcessStatus set to ERROR.
      CDiagnostics oDiag = new CDiagnostics(ref moBaton);
      CDBManager dbm = null;
      DataResponse dataResponse = new DataResponse();
      List<string> asArgv = null;
      // asArgv1 carries the arguments for the access lookups, and asArgv carries the arguments for
      // the detail queries.
      List<string> asArgv1 = null;

      try
      {
        oDiag.WrenchDiagnosis(enumShared.DiagnosisTrigger.POINT_IN);
        dbm = new CDBManager(ref moBaton);
        // Ids below 1 are rejected before any database work: message 2 is logged and the empty
        // response is returned.
        if (getMeeting.MEETING_ID < 1)
        {
          moBaton.Messages.Add(MsgM.CMsgManager.GetMessage(enumShared.Modules.MEETING, 2)).ProcessId = -1;
          moBaton.Messages.ProcessStatus = (int)enumShared.ReturnCode.ERROR;
          return dataResponse;
        }

        // An absent or empty property list means the caller wants every part. A non-empty list
        // selects parts by their GetMeetingPropertyType values.
        bool isNullProperty = false; 
        if (getMeeting.meetingProperty == null || getMeeting.meetingProperty.Count < 1)
          isNullProperty = true;

        DataSet meetingFlagSheet = new DataSet();

        asArgv1 = new List<string>();
        asArgv1.Add(getMeeting.MEETING_ID.ToString());
        // Query 2 returns the meeting row whose ORDER_ID and MEETING_ACCESS_TYPE drive the guest
        // check below.
        meetingFlagSheet = dbm.GetData(SQLM.GetSQL(enumShared.Modules.MEETING, 2, asArgv1));

        string summaryNo = string.Empty;
        int orderId = -1;
        bool isInvalidExternalAccess = false;

        if (meetingFlagSheet != null && meetingFlagSheet.Tables.Count > 0 && meetingFlagSheet.Tables[0].Rows.Count > 0)
        {
          // A missing or non-numeric ORDER_ID leaves orderId at 0, because TryParse writes 0 on
          // failure, and 0 then fails the orderId > 0 test further down.
          Int32.TryParse(meetingFlagSheet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out orderId);
          DataSet authenticateData = new DataSet();
          // The filter pairs the meeting id with the guest's authentication id, so the lookup
          // below finds only the guest's own row for this meeting.
          SQLM.MakeParm(ref authenticateData, "MEETING_ID", enumShared.DBManager.DataTypes.INT, getMeeting.MEETING_ID.ToString(), enumShared.DBManager.DBOperators.EQUAL);
          SQLM.MakeParm(ref authenticateData, "EXTERNAL_EMAIL_ID", enumShared.DBManager.DataTypes.STRING, moBaton.sGuestAuthenticationId, enumShared.DBManager.DBOperators.EQUAL);
          // The column text is compared with the integer value of each AccessType name, formatted
          // as a string, so the column matches only when it holds that number as text.
          if (meetingFlagSheet.Tables[0].Rows[0]["MEETING_ACCESS_TYPE"].ToString().Equals(((int)Enum.Parse(typeof(enumShared.Meeting.AccessType), "EXTERNAL")).ToString())
               || meetingFlagSheet.Tables[0].Rows[0]["MEETING_ACCESS_TYPE"].ToString().Equals(((int)Enum.Parse(typeof(enumShared.Meeting.AccessType), "INTERNAL")).ToString()))
          {
            // This flag is set for EXTERNAL and INTERNAL meetings and makes the property list
            // filter the steps below. For other access types, parts load only when no list is
            // given.
            isInvalidExternalAccess = true;
            // A result other than SUCCESSFUL means the guest has no MEETING_EXT_USERS row for this
            // meeting.
            if (dbm.GetFieldValue<string>("MEETING_EXT_USERS", "EXTERNAL_EMAIL_ID", ref summaryNo,authenticateData) != enumShared.ReturnCode.SUCCESSFUL)
            {
              // An INTERNAL meeting with an order gives the guest a second chance: query 97, keyed
              // by meeting id and guest id, must return a row. This test still reads the first
              // meetingFlagSheet, before it is replaced.
              if (string.IsNullOrEmpty(summaryNo) && meetingFlagSheet.Tables[0].Rows[0]["MEETING_ACCESS_TYPE"].ToString().Equals(((int)Enum.Parse(typeof(enumShared.Meeting.AccessType), "INTERNAL")).ToString()) && orderId > 0)
              {
                asArgv1 = new List<string>();
                asArgv1.Add(getMeeting.MEETING_ID.ToString());
                asArgv1.Add(moBaton.sGuestAuthenticationId);
                // meetingFlagSheet is reused for this result. The meeting row's values have
                // already been read, so they are not needed after this point.
                meetingFlagSheet = dbm.GetData(SQLM.GetSQL(enumShared.Modules.MEETING, 97, asArgv1));
                if (meetingFlagSheet == null || meetingFlagSheet.Tables.Count < 1 || meetingFlagSheet.Tables[0].Rows.Count < 1)
                {
                  // Message 177 marks a guest who failed both the list lookup and query 97.
                  moBaton.Messages.Add(MsgM.CMsgManager.GetMessage(enumShared.Modules.MEETING, 177)).ProcessId = -1;
                  moBaton.Messages.ProcessStatus = (int)enumShared.ReturnCode.ERROR;
                  return dataResponse;
                }
              }
              else
              {
                // Any other unlisted guest, including one on an EXTERNAL meeting, gets message 92
                // and an empty response.
                moBaton.Messages.Add(MsgM.CMsgManager.GetMessage(enumShared.Modules.MEETING, 92)).ProcessId = -1;
                moBaton.Messages.ProcessStatus = (int)enumShared.ReturnCode.ERROR;
                return dataResponse;
              }
            }

          }
          else if (dbm.GetFieldValue<string>("MEETING_EXT_USERS", "EXTERNAL_EMAIL_ID", ref summaryNo, authenticateData) != enumShared.ReturnCode.SUCCESSFUL)
          {
            // For any other access type the guest must still have a MEETING_EXT_USERS row, and
            // there is no fallback query.
            moBaton.Messages.Add(MsgM.CMsgManager.GetMessage(enumShared.Modules.MEETING, 92)).ProcessId = -1;
            moBaton.Messages.ProcessStatus = (int)enumShared.ReturnCode.ERROR;
            return dataResponse;
          }
        }

        // Each step adds a keyed SQL string, and all of them run in one call afterwards. Example:
        // for an EXTERNAL meeting whose list holds only GetMeetingAgenda, only MEETING_AGENDA is
        // added. With no list, all nine entries are added.
        Dictionary<string, string> sqlDict = new Dictionary<string, string>();
        //Step 1: Get Meeting Details

        if ((isInvalidExternalAccess && !isNullProperty) ? getMeeting.meetingProperty.Contains((int)Enum.Parse(typeof(enumShared.Meeting.GetMeetingPropertyType), "GetMeetingDetails")) : isNullProperty)
        {
          asArgv = new List<string>();
          asArgv.Add(getMeeting.MEETING_ID.ToString());
          // Each of these queries takes the meeting id as its only argument. The number picks the
          // entry from the SQL bank.
          sqlDict.Add("MEETING_DETAILS", SQLM.GetSQL(enumShared.Modules.MEETING, 16, asArgv));
        }

        //Step 2: Get Meeting Deliverables
        if ((isInvalidExternalAccess && !isNullProperty) ? getMeeting.meetingProperty.Contains((int)Enum.Parse(typeof(enumShared.Meeting.GetMeetingPropertyType), "GetMeetingDeliverables")) : isNullProperty)
        {
          asArgv = new List<string>();
          asArgv.Add(getMeeting.MEETING_ID.ToString());
          sqlDict.Add("MEETING_DELIVARABLES", SQLM.GetSQL(enumShared.Modules.MEETING, 17, asArgv));
        }

        //Step 3: Get list of Attachments 
        if ((isInvalidExternalAccess && !isNullProperty) ? getMeeting.meetingProperty.Contains((int)Enum.Parse(typeof(enumShared.Meeting.GetMeetingPropertyType), "GetMeetingAttachments")) : isNullProperty)
        {
          asArgv = new List<string>();
          asArgv.Add(getMeeting.MEETING_ID.ToString());
          sqlDict.Add("MEETING_ATTACHMENTS", SQLM.GetSQL(enumShared.Modules.MEETING, 18, asArgv));
        }

        //Step 4: Get list of Participants 
        if ((isInvalidExternalAccess && !isNullProperty) ? getMeeting.meetingProperty.Contains((int)Enum.Parse(typeof(enumShared.Meeting.GetMeetingPropertyType), "GetMeetingUsers")) : isNullProperty)
        {
          asArgv = new List<string>();
          asArgv.Add(getMeeting.MEETING_ID.ToString());
          sqlDict.Add("MEETING_USERS", SQLM.GetSQL(enumShared.Modules.MEETING, 19, asArgv));
        }

        //Step 5: Get all actionees
        if ((isInvalidExternalAccess && !isNullProperty) ? getMeeting.meetingProperty.Contains((int)Enum.Parse(typeof(enumShared.Meeting.GetMeetingPropertyType), "GetMinutesActionIee")) : isNullProperty)
        {
          asArgv = new List<string>();
          asArgv.Add(getMeeting.MEETING_ID.ToString());
          sqlDict.Add("MINUTES_ACTIONIEE", SQLM.GetSQL(enumShared.Modules.MEETING, 20, asArgv));
        }

        //Step 6: Get all non invitee
        if ((isInvalidExternalAccess && !isNullProperty) ? getMeeting.meetingProperty.Contains((int)Enum.Parse(typeof(enumShared.Meeting.GetMeetingPropertyType), "GetMinutesNonInvitee")) : isNullProperty)
        {
          asArgv = new List<string>();
          asArgv.Add(getMeeting.MEETING_ID.ToString());
          sqlDict.Add("MINUTES_NON_INVITEE", SQLM.GetSQL(enumShared.Modules.MEETING, 21, asArgv));
        }

        //Step 7: Get list of External Users
        if ((isInvalidExternalAccess && !isNullProperty) ? getMeeting.meetingProperty.Contains((int)Enum.Parse(typeof(enumShared.Meeting.GetMeetingPropertyType), "GetMeetingExternalUsers")) : isNullProperty)
        {
          asArgv = new List<string>();
          asArgv.Add(getMeeting.MEETING_ID.ToString());
          sqlDict.Add("MEETING_EXT_USERS", SQLM.GetSQL(enumShared.Modules.MEETING, 55, asArgv));
        }

        //Step 8: Get Meeting Agenda

        if ((isInvalidExternalAccess && !isNullProperty) ? getMeeting.meetingProperty.Contains((int)Enum.Parse(typeof(enumShared.Meeting.GetMeetingPropertyType), "GetMeetingAgenda")) : isNullProperty)
        {
          asArgv = new List<string>();
          asArgv.Add(getMeeting.MEETING_ID.ToString());
          sqlDict.Add("MEETING_AGENDA", SQLM.GetSQL(enumShared.Modules.MEETING, 58, asArgv));
        }

        //Step 9: Get Escalation minutesdetails

        if ((isInvalidExternalAccess && !isNullProperty) ? getMeeting.meetingProperty.Contains((int)Enum.Parse(typeof(enumShared.Meeting.GetMeetingPropertyType), "GetMinutesEscalation")) : isNullProperty)
        {
          asArgv = new List<string>();
          asArgv.Add(getMeeting.MEETING_ID.ToString());
          sqlDict.Add("MINUTES_ESCALATION", SQLM.GetSQL(enumShared.Modules.MEETING, 64, asArgv));
        }
        // All collected queries run in one call, and the result replaces the empty response.
        dataResponse = dbm.GetData(sqlDict);
        //Step 10: Get Minutes details (Minute details, Minute attachment)
        if (!isNullProperty ? (getMeeting.meetingProperty.Contains((int)Enum.Parse(typeof(enumShared.Meeting.GetMeetingPropertyType), "GetMinutesDetails")) || getMeeting.meetingProperty.Contains((int)Enum.Parse(typeof(enumShared.Meeting.GetMeetingPropertyType), "GetMinutesAttachments"))) : isNullProperty)
        {
          // Minutes are fetched when no list is given, or when the list asks for minute details or
          // minute attachments. Unlike steps 1 to 9, this test does not depend on the access type.
          DataResponse minuteDetails = null;
          // The minute parts are returned through the ref argument, looked up by the meeting id
          // and the guest's id.
          GetMinutesDetailsForExternalResource(Convert.ToInt32(getMeeting.MEETING_ID), moBaton.sGuestAuthenticationId, ref minuteDetails);
          //Append minutedetails
          if (isNullProperty)
          {
            // With no property list, every minute entry is copied unless its key is already
            // present, so meeting-level results win on a name clash.
            for (int i = 0; i < minuteDetails.DataList.Count; i++)
            {
              KeyValuePair<string, List<List<Wrench_DataContract.Utilities.BaseDataType>>> addMinuteDetail = minuteDetails.DataList.ElementAt(i);
              if (!dataResponse.DataList.Keys.Contains(addMinuteDetail.Key))
              {
                dataResponse.DataList.Add(addMinuteDetail.Key, addMinuteDetail.Value);
              }
            }
          }
          else
          {
            if (getMeeting.meetingProperty.Contains((int)Enum.Parse(typeof(enumShared.Meeting.GetMeetingPropertyType), "GetMinutesDetails")))
            {
              // Only the requested key is taken from the minute results, and it is added under the
              // same name.
              var minuteDetail = minuteDetails.DataList.Where(c => { var kvp = c; return kvp.Key == "MINUTES_DETAILS"; }).FirstOrDefault();
              dataResponse.DataList.Add(minuteDetail.Key, minuteDetail.Value);
            }

            if (getMeeting.meetingProperty.Contains((int)Enum.Parse(typeof(enumShared.Meeting.GetMeetingPropertyType), "GetMinutesAttachments")))
            {
              var minuteAttachment = minuteDetails.DataList.Where(c => { var kvp = c; return kvp.Key == "MINUTES_ATTACHMENTS"; }).FirstOrDefault();
              dataResponse.DataList.Add(minuteAttachment.Key, minuteAttachment.Value);
            }
          }
        }
        // The success status is set only after all parts are gathered. The earlier returns leave
        // ERROR in place.
        moBaton.Messages.ProcessStatus = (int)enumShared.ReturnCode.SUCCESSFUL;
      }
      catch (Exception oException)
      {
        // Exceptions are reported as message 1 with the exception text, and whatever dataResponse
        // held at that point is still returned.
        asArgv = new List<string>();
        asArgv.Add(oException.Message);
        moBaton.Messages.Add(MsgM.CMsgManager.GetMessage(enumShared.Modules.MEETING, 1, asArgv)).ProcessId = -1;
        moBaton.Messages.ProcessStatus = (int)enumShared.ReturnCode.ERROR;
      }
      finally
      {
        // Runs on every exit, including the early returns, so each POINT_IN is matched by a
        // POINT_OUT.
        oDiag.WrenchDiagnosis(enumShared.DiagnosisTrigger.POINT_OUT); oDiag = null;
        dbm = null;
        asArgv = null;
        asArgv1 = null;
      }
      return dataResponse;
    }

    //<summary>
    // Manage Minute for external resource
    //</summary>
    public enumShared.ReturnCode ManageMinuteForExternalResource(Minutes minutes, ref DataSet oDsMeetingMails)
    {
      // Applies a guest's changes to the minutes of one meeting and queues mails for them in
      // oDsMeetingMails. The guest check mirrors GetMeetingDetailsForExternalResource, but a
      // missing meeting row is also rejected here with message 92.
      CDiagnostics oDiag = new CDiagnostics(ref moBaton);
      // eReturn starts as ERROR, so every early return reports failure without having to set it.
      enumShared.ReturnCode eReturn = enumShared.ReturnCode.ERROR;
      enumShared.Meeting.Operations eOperation = enumShared.Meeting.Operations.UNKNOWN;
      
      int iOptID = 0;
      // canProcess records whether any minute handler returned ERROR. A single failure suppresses
      // all mails.
      bool canProcess = true;
      DataSet meetingFlagSheet = null;
      List<string> asArgv = null;
      DataSet external_parameter = null;
      CDBManager dbm = null;
      int orderId = -1;
      string summaryNo = string.Empty;
      try
      {
        oDiag.WrenchDiagnosis(enumShared.DiagnosisTrigger.POINT_IN);

        if (minutes.minutes != null)
            {
            dbm = new CDBManager(ref moBaton);
            meetingFlagSheet = new DataSet();
            asArgv = new List<string>();
            asArgv.Add(minutes.MEETING_ID.ToString());
            meetingFlagSheet = dbm.GetData(SQLM.GetSQL(enumShared.Modules.MEETING, 2, asArgv));

            if (meetingFlagSheet != null && meetingFlagSheet.Tables.Count > 0 && meetingFlagSheet.Tables[0].Rows.Count > 0)
            {
                // orderId drops to 0 when ORDER_ID is not numeric, which rules out the query 97
                // fallback.
                Int32.TryParse(meetingFlagSheet.Tables[0].Rows[0]["ORDER_ID"].ToString(), out orderId);
                external_parameter = new DataSet();
                SQLM.MakeParm(ref external_parameter, "MEETING_ID", enumShared.DBManager.DataTypes.INT, minutes.MEETING_ID.ToString(), enumShared.DBManager.DBOperators.EQUAL);
                SQLM.MakeParm(ref external_parameter, "EXTERNAL_EMAIL_ID", enumShared.DBManager.DataTypes.STRING, moBaton.sGuestAuthenticationId, enumShared.DBManager.DBOperators.EQUAL);
                if (meetingFlagSheet.Tables[0].Rows[0]["MEETING_ACCESS_TYPE"].ToString().Equals(((int)Enum.Parse(typeof(enumShared.Meeting.AccessType), "EXTERNAL")).ToString())
                     || meetingFlagSheet.Tables[0].Rows[0]["MEETING_ACCESS_TYPE"].ToString().Equals(((int)Enum.Parse(typeof(enumShared.Meeting.AccessType), "INTERNAL")).ToString()))
                {
                    // The guest must have a MEETING_EXT_USERS row for this meeting unless the
                    // INTERNAL fallback below accepts them.
                    if (dbm.GetFieldValue<string>("MEETING_EXT_USERS", "EXTERNAL_EMAIL_ID", ref summaryNo,external_parameter) != enumShared.ReturnCode.SUCCESSFUL)
                    {
                        if (string.IsNullOrEmpty(summaryNo) && meetingFlagSheet.Tables[0].Rows[0]["MEETING_ACCESS_TYPE"].ToString().Equals(((int)Enum.Parse(typeof(enumShared.Meeting.AccessType), "INTERNAL")).ToString()) && orderId > 0)
                        {
                            asArgv = new List<string>();
                            asArgv.Add(minutes.MEETING_ID.ToString());
                            asArgv.Add(moBaton.sGuestAuthenticationId);
                            // Query 97 takes the meeting id and the guest id. An empty result
                            // rejects the guest with message 177.
                            meetingFlagSheet = dbm.GetData(SQLM.GetSQL(enumShared.Modules.MEETING, 97, asArgv));
                            if (meetingFlagSheet == null || meetingFlagSheet.Tables.Count < 1 || meetingFlagSheet.Tables[0].Rows.Count < 1)
                            {
                                moBaton.Messages.Add(MsgM.CMsgManager.GetMessage(enumShared.Modules.MEETING, 177)).ProcessId = -1;
                                moBaton.Messages.ProcessStatus = (int)enumShared.ReturnCode.ERROR;
                                return eReturn;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(MsgM.CMsgManager.GetMessage(enumShared.Modules.MEETING, 92)).ProcessId = -1;
                            moBaton.Messages.ProcessStatus = (int)enumShared.ReturnCode.ERROR;
                            return eReturn;
                        }
                    }
                }
                else if (dbm.GetFieldValue<string>("MEETING_EXT_USERS", "EXTERNAL_EMAIL_ID", ref summaryNo, external_parameter) != enumShared.ReturnCode.SUCCESSFUL)
                {
                    moBaton.Messages.Add(MsgM.CMsgManager.GetMessage(enumShared.Modules.MEETING, 92)).ProcessId = -1;
                    moBaton.Messages.ProcessStatus = (int)enumShared.ReturnCode.ERROR;
                    return eReturn;
                }
            }
            else
            {
                moBaton.Messages.Add(MsgM.CMsgManager.GetMessage(enumShared.Modules.MEETING, 92)).ProcessId = -1;
                moBaton.Messages.ProcessStatus = (int)enumShared.ReturnCode.ERROR;
                return eReturn;
            }
            // Minutes are processed in list order, and each minute's header OPERATION_ID chooses
            // its handler.
            for (int i = 0; i < minutes.minutes.Count; i++)
            {
                Minute minutesData = minutes.minutes[i];
                iOptID = (int)minutesData.MinuteHeader.OPERATION_ID;

                // Enum.TryParse accepts any integer text, even one with no named member. Such a
                // value matches no case below, so that minute is skipped. A failed parse stops the
                // loop with message 2, and minutes already handled stay applied.
                if (!Enum.TryParse(iOptID.ToString(), out eOperation))
                {
                    // Inform who called it.
                    moBaton.Messages.Add(MsgM.CMsgManager.GetMessage(enumShared.Modules.MEETING, 2));
                    return eReturn;
                }

                // Only these five operations have handlers. Any other value, named or not, does
                // nothing and raises no error.
                switch (eOperation)
                {

                    case enumShared.Meeting.Operations.COMPLETE_MINUTE:
                        {
                            // A failing minute clears canProcess, but the loop still handles the
                            // remaining minutes.
                            if ((int)CompleteMinute(minutesData) == (int)enumShared.ReturnCode.ERROR)
                                canProcess = false;
                            break;
                        }


                    case enumShared.Meeting.Operations.MANAGE_MINUTES_ATTACHMENT:
                        {

                            if ((int)ManageMinutesAttachment(minutesData) == (int)enumShared.ReturnCode.ERROR)
                                canProcess = false;
                            break;
                        }

                    case enumShared.Meeting.Operations.HOLD_MINUTES:
                        {
                            if ((int)HoldMinute(minutesData) == (int)enumShared.ReturnCode.ERROR)
                                canProcess = false;
                            break;
                        }

                    case enumShared.Meeting.Operations.RESUME_MINUTES:
                        {
                            if ((int)ResumeMinute(minutesData) == (int)enumShared.ReturnCode.ERROR)
                                canProcess = false;
                            break;

                        }
                    case enumShared.Meeting.Operations.MINUTES_COMMENT:
                        {
                            if ((int)CommentingMinutes(minutesData) == (int)enumShared.ReturnCode.ERROR)
                                canProcess = false;
                            break;
                        }
                }
            }

        }

        // Mails are built only when every handled minute succeeded.
        if (canProcess)
            {
                eReturn = enumShared.ReturnCode.SUCCESSFUL;
                // The minutes are wrapped in a Meeting so that CollectMailDetails can take them.
                Wrench_DataContract.Meeting.Meeting meeting = new Wrench_DataContract.Meeting.Meeting()
                {
                    minutes = minutes.minutes
                };
                CollectMailDetails(meeting);
                //send mail
                if (meeting.meetingMails != null)
                {
                    // Each entry in meetingMails goes to GetMeetingMail, which appends rows to
                    // oDsMeetingMails and continues the process ids from the highest one already
                    // there. Its return code is not used, so eReturn stays SUCCESSFUL.
                    for (int i = 0; i < meeting.meetingMails.Count; i++)
                    {
                        GetMeetingMail(meeting.meetingMails[i], ref oDsMeetingMails);
                    }
                }
            }
      }
      catch (Exception oException)
      {
        // Only the raw exception text is added. If the exception came from the mail step, eReturn
        // is already SUCCESSFUL and is returned that way.
        moBaton.Messages.Add(oException.Message);
      }
      finally
      {
        // Runs on every exit, including the early returns.
        oDiag.WrenchDiagnosis(enumShared.DiagnosisTrigger.POINT_OUT); oDiag = null;
      }
      return eReturn;
    }

    /// <summary>
    /// Returns one minute's details, actionees, non-invitees, attachments and comments for a guest
    /// who belongs to that minute's meeting. A rejected request or guest returns null with a
    /// message on moBaton, and ProcessStatus is not set here.
    /// </summary>
    public DataResponse GetMinuteDetailsForExternalResource(GetMinute oGetMinute)
    {
      CDiagnostics oDiag = new CDiagnostics(ref moBaton);
      CDBManager dbm = null;
      List<string> asArgv = null;
      List<string> asArgv1 = null;
      Dictionary<string, string> sqlDict = null;
      DataResponse dataResponse = null;

      //setting the exception handling
      try
      {
        oDiag.WrenchDiagnosis(enumShared.DiagnosisTrigger.POINT_IN);
        dbm = new CDBManager(ref moBaton);

        // A null request is rejected before any query runs, and the result is null.
        if (oGetMinute == null)
        {
          moBaton.Messages.Add(MsgM.CMsgManager.GetMessage(enumShared.Modules.MEETING, 2)).ProcessId = -1;
          return dataResponse;
        }

        // The guest must be an external user of the minute's meeting, as GetMeetingDetailsForExternalResource checks.
        int meetingId = -1;
        string summaryNo = string.Empty;
        DataSet authenticateData = new DataSet();
        SQLM.MakeParm(ref authenticateData, "MINUTES_ID", enumShared.DBManager.DataTypes.INT, oGetMinute.MINUTES_ID.ToString(), enumShared.DBManager.DBOperators.EQUAL);
        // The minute's meeting id is read first. Its return code is ignored, so an unknown minute
        // leaves meetingId at -1, and the guest check below then runs against that id.
        dbm.GetFieldValue<int>("MEETING_MINUTES", "MEETING_ID", ref meetingId, authenticateData);
        authenticateData = new DataSet();
        SQLM.MakeParm(ref authenticateData, "MEETING_ID", enumShared.DBManager.DataTypes.INT, meetingId.ToString(), enumShared.DBManager.DBOperators.EQUAL);
        SQLM.MakeParm(ref authenticateData, "EXTERNAL_EMAIL_ID", enumShared.DBManager.DataTypes.STRING, moBaton.sGuestAuthenticationId, enumShared.DBManager.DBOperators.EQUAL);
        // There is no INTERNAL fallback here: the guest must have a MEETING_EXT_USERS row for the
        // meeting.
        if (dbm.GetFieldValue<string>("MEETING_EXT_USERS", "EXTERNAL_EMAIL_ID", ref summaryNo, authenticateData) != enumShared.ReturnCode.SUCCESSFUL)
        {
          moBaton.Messages.Add(MsgM.CMsgManager.GetMessage(enumShared.Modules.MEETING, 92)).ProcessId = -1;
          return dataResponse;
        }

        // Step 1: Get minutes for the selected Meeting and Minutes ID

        sqlDict = new Dictionary<string, string>();
        // Each query takes only the minute id, and a fresh argument list is built for each one.
        asArgv1 = new List<string>();
        asArgv1.Add(oGetMinute.MINUTES_ID.ToString());

        sqlDict.Add("MINUTES_DETAILS", SQLM.GetSQL(enumShared.Modules.MEETING, 8, asArgv1));
        asArgv1 = new List<string>();
        asArgv1.Add(oGetMinute.MINUTES_ID.ToString());


        sqlDict.Add("MINUTES_ACTIONIEE", SQLM.GetSQL(enumShared.Modules.MEETING, 93, asArgv1));
        asArgv1 = new List<string>();
        asArgv1.Add(oGetMinute.MINUTES_ID.ToString());

        sqlDict.Add("MINUTES_NON_INVITEE", SQLM.GetSQL(enumShared.Modules.MEETING, 37, asArgv1));
        asArgv1 = new List<string>();
        asArgv1.Add(oGetMinute.MINUTES_ID.ToString());

        sqlDict.Add("MINUTES_ATTACHMENTS", SQLM.GetSQL(enumShared.Modules.MEETING, 38, asArgv1));
        asArgv1 = new List<string>();
        asArgv1.Add(oGetMinute.MINUTES_ID.ToString());

        sqlDict.Add("MINUTES_COMMENTS", SQLM.GetSQL(enumShared.Modules.MEETING, 68, asArgv1));
        dataResponse = new DataResponse();
        // All five queries run in one call. The dictionary keys label each query's part of the
        // response.
        dataResponse = dbm.GetData(sqlDict);
      }

      // Start processing the exceptions.
      catch (Exception oException)
      {
        // Exceptions become message 1 with the exception text.
        asArgv = new List<string>();
        // If gets any system error, add it to the error message collection.
        asArgv.Add(oException.Message);
        moBaton.Messages.Add(MsgM.CMsgManager.GetMessage(enumShared.Modules.MEETING, 1, asArgv)).ProcessId = -1;
      }
      // clean up objects
      finally
      {
        oDiag.WrenchDiagnosis(enumShared.DiagnosisTrigger.POINT_OUT); oDiag = null;
        dbm = null;
        asArgv = null;
        asArgv1 = null;
      }
      return dataResponse;
    }

    #endregion
    #region Whether the person is guest or not
    /// <summary>
    /// True only when the user's login matches the session login, ignoring case, and the user is
    /// the CHAIR. This overload accepts no other user type.
    /// </summary>
    private bool IsGuest(MeetingUser x)
    {
      if (
        x.LOGIN_NAME.ToLower() == moBaton.msLoginName.ToLower() &&
        x.USER_TYPE == (int)enumShared.Meeting.MeetingUserType.CHAIR)
        return true;
      else
        return false;
    }

    /// <summary>
    /// The row form also accepts PRESENT and ABSENT users. LOGIN_NAME is compared ignoring case,
    /// and USER_TYPE must be readable as an int for Field&lt;int&gt;.
    /// </summary>
    private bool IsGuest(DataRow row)
    {
      if (row.Field<string>("LOGIN_NAME").ToLower() == moBaton.msLoginName.ToLower() &&
        (row.Field<int>("USER_TYPE") == (int)enumShared.Meeting.MeetingUserType.CHAIR
          || row.Field<int>("USER_TYPE") == (int)enumShared.Meeting.MeetingUserType.PRESENT
          || row.Field<int>("USER_TYPE") == (int)enumShared.Meeting.MeetingUserType.ABSENT)
        )
        return true;
      else
        return false;
    }

    /// <summary>
    /// Applies the same test as IsGuest(DataRow): the login must match, and the type must be CHAIR,
    /// PRESENT or ABSENT.
    /// </summary>
    private bool IsGuest1(DataRow row)
    {
      if (row.Field<string>("LOGIN_NAME").ToLower() == moBaton.msLoginName.ToLower() &&
        (row.Field<int>("USER_TYPE") == (int)enumShared.Meeting.MeetingUserType.CHAIR
          || row.Field<int>("USER_TYPE") == (int)enumShared.Meeting.MeetingUserType.PRESENT
          || row.Field<int>("USER_TYPE") == (int)enumShared.Meeting.MeetingUserType.ABSENT)
        )
        return true;
      else
        return false;
    }

    /// <summary>
    /// Like IsGuest(DataRow), but ABSENT users are left out, so only the chair and those present
    /// pass. For example, a matching login with USER_TYPE ABSENT returns false.
    /// </summary>
    private bool IsGuestCanEdit(DataRow row)
    {
      if (row.Field<string>("LOGIN_NAME").ToLower() == moBaton.msLoginName.ToLower() &&
        (row.Field<int>("USER_TYPE") == (int)enumShared.Meeting.MeetingUserType.CHAIR
          || row.Field<int>("USER_TYPE") == (int)enumShared.Meeting.MeetingUserType.PRESENT))
        return true;
      else
        return false;
    }
    #endregion
  }
}
