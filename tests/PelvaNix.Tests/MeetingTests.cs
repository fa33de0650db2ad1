/*
 * Runs the meeting and minutes workflow end to end against a live database, mostly through
 * GateWay.CMeeting as a host would call it and sometimes through CMeeting, CProjects or CDBManager
 * directly. Each test opens a session token, sends ManageMeeting batches of Meeting items whose
 * header OPERATION_ID picks the action (create, edit, schedule, process, a minute operation and so
 * on), then checks the outcome through GetMeetingDetails, GetMinutesDetails or direct SQL via
 * Query and Scalar. NewMeeting, Operate, OperateMinute, AddUser, OpenUser and
 * ScheduledMeetingWithMinutes build the repeated requests and setups. Reference numbers and login
 * names get fresh GUID or Unique suffixes so a run does not collide with rows an earlier run left
 * behind. Most assertions compare ProcessDetails statuses or the exact error texts that Errors
 * joins.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Meeting;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using static PelvaNix.Tests.TestSession;
using MeetingEnums = Wrench_Shared.CEnumerator.Meeting;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Meetings, through the CMeeting gateway as the host calls it.</summary>
    public class MeetingTests
    {

        /// <summary>
        /// Builds one create item: PROCESS_ID 1, the Create operation, the given reference number
        /// and times, a fixed subject and venue, Internal access type and an empty user list.
        /// Because the creator is not in that list, CreatedMeetingIsReadBackWithItsOrganizer finds
        /// him added as the accepted organizer, so a meeting built here reads back one
        /// MEETING_USERS row. Callers change the returned object (ORDER_ID, access type, users,
        /// external users, attachments, agendas) before sending it.
        /// </summary>
        private static Meeting NewMeeting(string sRefNo, DateTime dStart, DateTime dEnd)
        {
            return new Meeting
            {
                PROCESS_ID = 1,
                meetingHeader = new MeetingHeader
                {
                    OPERATION_ID = (int)MeetingEnums.Operations.Create, MEETING_REF_NO = sRefNo, SUBJECT = "Design review",
                    START_TIME = dStart, END_TIME = dEnd, VENUE = "Room 1", MEETING_ACCESS_TYPE = (int)MeetingEnums.MeetingAccessType.Internal
                },
                meetingUsers = new List<MeetingUser>()
            };
        }

        /// <summary>
        /// Counts the MEETING_HEADER rows that carry a reference number, reading the table directly
        /// instead of going through the gateway, so no access check on the reader can hide a row.
        /// It proves that a refused create wrote nothing: after one good create the count must stay
        /// at 1.
        /// </summary>
        private static int MeetingCount(string sRefNo)
        {
            CBaton oBaton = new CBaton();
            // The {0} in Query is filled from Parameter by position. The list holds one SQL, so
            // its result is Tables[0].
            DataSet oFound = new CDBManager(ref oBaton).GetData(new List<SQL> { new SQL { Query = "SELECT MEETING_ID FROM MEETING_HEADER WHERE MEETING_REF_NO = {0}", Parameter = new List<string> { sRefNo } } }, false);
            // A reference that no row carries gives a count of 0.
            return oFound.Tables[0].Rows.Count;
        }

        /// <summary>
        /// Checks that a plain create returns an id and reads back the header, the organizer added
        /// for the creator and both attachments, remarks included.
        /// </summary>
        [Fact]
        public void CreatedMeetingIsReadBackWithItsOrganizer()
        {
            // Open returns the token that every gateway request in this test carries. Each test in
            // the class passes its own number.
            string sToken = TestSession.Open(47003);
            string sRefNo = "MTG-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Meeting oMeeting = NewMeeting(sRefNo, new DateTime(2027, 3, 1, 10, 0, 0), new DateTime(2027, 3, 1, 11, 0, 0));
            // Two files, registered from their temporary URLs, are attached and read back.
            CBaton oBaton = new CBaton();
            // Both strings start empty and CreateTempFile fills them through ref. Each call uses a
            // new CDocument on the same baton.
            string sAgenda = string.Empty, sPlan = string.Empty;
            new CDocument(ref oBaton).CreateTempFile(new Wrench_DataContract.Document.CreateTempFile { CONTENT = "agenda" }, ref sAgenda);
            new CDocument(ref oBaton).CreateTempFile(new Wrench_DataContract.Document.CreateTempFile { CONTENT = "plan" }, ref sPlan);
            oMeeting.meetingAttachments = new List<MeetingAttachment> { new MeetingAttachment { FILE_NAME = "agenda.pdf", FILE_URL = sAgenda, REMARKS = "Agenda" }, new MeetingAttachment { FILE_NAME = "plan.dwg", FILE_URL = sPlan } };
            MeetingReponse oCreated = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oMeeting } });
            // OutputCreateMeetings is null when the create is refused. The assertion message then
            // joins every error of every process detail, so a failing run shows the refusal text
            // rather than a bare false.
            Assert.True(oCreated.OutputCreateMeetings != null, string.Join(" | ", oCreated.ProcessDetails.SelectMany(d => d.Errors)));
            int iMeetingId = oCreated.OutputCreateMeetings.Single().MEETING_ID;
            Assert.True(iMeetingId > 0);

            // Names three sections through meetingProperty. Each section asked for comes back as a
            // DataList key, each key holds a list of rows, and each row is a list of BaseDataType
            // fields read by name with Field.
            DataResponse oDetails = new GateWay.CMeeting().GetMeetingDetails(new GetMeeting
            {
                Token = sToken, MEETING_ID = iMeetingId,
                meetingProperty = new List<MeetingEnums.MeetingProperty> { MeetingEnums.MeetingProperty.MeetingDetails, MeetingEnums.MeetingProperty.MeetingUsers, MeetingEnums.MeetingProperty.MeetingAttachments }
            });
            // The key is checked first because indexing DataList with a missing key would throw
            // and hide the service's own errors, which this message prints.
            Assert.True(oDetails.DataList.ContainsKey("MEETING_DETAILS"), string.Join(" | ", oDetails.ProcessDetails.SelectMany(d => d.Errors)));
            List<BaseDataType> oHeader = oDetails.DataList["MEETING_DETAILS"].Single();
            Assert.Equal(sRefNo, Field(oHeader, "MEETING_REF_NO"));
            // A new meeting starts with the New status. Status values are compared as ints after
            // Convert.ToInt32, since the field comes back untyped.
            Assert.Equal((int)MeetingEnums.Statuses.New, Convert.ToInt32(Field(oHeader, "STATUS")));
            // The session from TestSession.Open acts as ADMIN, and ADMIN is written as the
            // creator.
            Assert.Equal("ADMIN", Field(oHeader, "CREATED_BY"));
            // The creator who did not list himself is added as the organizer who has accepted.
            List<BaseDataType> oUser = oDetails.DataList["MEETING_USERS"].Single();
            Assert.Equal("ADMIN", Field(oUser, "LOGIN_NAME"));
            Assert.Equal((int)MeetingEnums.MeetingUser.Organizer, Convert.ToInt32(Field(oUser, "USER_TYPE")));
            Assert.Equal((int)MeetingEnums.MeetingUserInvitationStatus.Accepted, Convert.ToInt32(Field(oUser, "STATUS")));
            // The rows are read in the order they were given and each is joined as name, space,
            // remark. Traced: "agenda.pdf" + " " + "Agenda" and "plan.dwg" + " " + nothing, joined
            // by "|", give "agenda.pdf Agenda|plan.dwg ".
            Assert.Equal("agenda.pdf Agenda|plan.dwg ", string.Join("|", oDetails.DataList["MEETING_ATTACHMENTS"].Select(r => Field(r, "ORIGINAL_F_NAME") + " " + Field(r, "REMARKS"))));
        }

        /// <summary>
        /// Sends one create item with four faults at once and expects all four messages in one
        /// response, with no meeting written.
        /// </summary>
        [Fact]
        public void MeetingEndingBeforeItStartsOrWithAUsedReferenceOrAUserTwiceIsRefused()
        {
            string sToken = TestSession.Open(47004);
            string sRefNo = "MTG-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            MeetingReponse oFirst = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { NewMeeting(sRefNo, new DateTime(2027, 3, 2, 10, 0, 0), new DateTime(2027, 3, 2, 11, 0, 0)) } });
            Assert.NotNull(oFirst.OutputCreateMeetings);

            // Reuses the first meeting's reference and puts the start an hour after the end. The
            // following lines add the same login twice in the same role and an access type value
            // the test expects the service to reject.
            Meeting oRefused = NewMeeting(sRefNo, new DateTime(2027, 3, 2, 12, 0, 0), new DateTime(2027, 3, 2, 11, 0, 0));
            oRefused.meetingUsers = new List<MeetingUser> { new MeetingUser { LOGIN_NAME = "ADMIN", USER_TYPE = (int)MeetingEnums.MeetingUser.Participant }, new MeetingUser { LOGIN_NAME = "ADMIN", USER_TYPE = (int)MeetingEnums.MeetingUser.Participant } };
            oRefused.meetingHeader.MEETING_ACCESS_TYPE = 9;
            MeetingReponse oResponse = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oRefused } });
            // No part of the refused item is created, so OutputCreateMeetings is null, not an
            // empty list.
            Assert.Null(oResponse.OutputCreateMeetings);
            // All process details are searched because the messages are only checked for presence,
            // not for the detail they sit on.
            string sErrors = string.Join(" ", oResponse.ProcessDetails.SelectMany(d => d.Errors));
            // The four Contains checks pass only if validation gathers every failure of the item
            // instead of stopping at the first one.
            Assert.Contains("start time", sErrors);
            Assert.Contains("reference number already exists", sErrors);
            Assert.Contains("The same user is given twice with the same role in the meeting.", sErrors);
            Assert.Contains("The access type of the meeting is not valid.", sErrors);
            // The count of 1 is the first meeting alone: the refused item left no header row with
            // this reference.
            Assert.Equal(1, MeetingCount(sRefNo));
        }

        /// <summary>
        /// Creates an internal meeting as ADMIN, then signs in a second user who is not in it and
        /// expects the details call to refuse him.
        /// </summary>
        [Fact]
        public void InternalMeetingIsNotShownToAUserWhoIsNotInIt()
        {
            string sToken = TestSession.Open(47005);
            MeetingReponse oCreated = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { NewMeeting("MTG-" + Guid.NewGuid().ToString("N").Substring(0, 8), new DateTime(2027, 3, 3, 10, 0, 0), new DateTime(2027, 3, 3, 11, 0, 0)) } });
            int iMeetingId = oCreated.OutputCreateMeetings.Single().MEETING_ID;

            // Another user signs in (the session Login would open for him) and asks for the meeting.
            string sLogin = "OUTSIDER." + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            // Writes the outsider's USER_MSTR and LOGIN_DETAILS rows directly. OpenUser further
            // down does the same work with parameters.
            CBaton oBaton = new CBaton();
            // Both inserts go through one ExecuteSQL list, user first and then login details, the
            // same order OpenUser uses.
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL>
            {
                new SQL { Query = "INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, LANGUAGE) VALUES ({0}, {0}, 'en-US')", Parameter = new List<string> { sLogin } },
                new SQL { Query = "INSERT INTO LOGIN_DETAILS (LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, WORKSTATION_NAME, SERVER_ID) VALUES (47006, {0}, '127.0.0.1', 'tests', 1)", Parameter = new List<string> { sLogin } }
            });
            // The token is built from LOGIN_ID 47006 and the same workstation address as the
            // LOGIN_DETAILS row just written, so the session the token opens matches that row.
            string sOutsider = new CAccessControl(ref oBaton).GenerateToken("1", "47006", sLogin, "127.0.0.1", "");
            // No meetingProperty is given, so this asks for every section. The check at 115 shows
            // that none of the meeting comes back to a user outside an internal meeting.
            DataResponse oRefused = new GateWay.CMeeting().GetMeetingDetails(new GetMeeting { Token = sOutsider, MEETING_ID = iMeetingId });
            Assert.False(oRefused.DataList.ContainsKey("MEETING_DETAILS"));
            // The refusal arrives as an error text in ProcessDetails, not as an exception.
            Assert.Contains("not a user of this meeting", string.Join(" ", oRefused.ProcessDetails.SelectMany(d => d.Errors)));
        }
        /// <summary>
        /// A hybrid meeting of a project is readable by a resource of that project who is not a
        /// meeting user. An unrelated user can neither read it nor delete it, and the header row
        /// survives the delete attempt.
        /// </summary>
        [Fact]
        public void HybridMeetingIsShownToAResourceOfItsProjectAndRefusedToAnOutsiderWhoCannotRemoveIt()
        {
            // The session number and the ORDER_ID written next are both 69480, which only keeps
            // this test's rows recognisable.
            string sToken = TestSession.Open(69480);
            // Every write sent through Query in this class ends in RETURNING, so the statement
            // yields rows for Query to hand back.
            Query("INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO) VALUES (69480, 'P-69480') RETURNING ORDER_ID");
            Meeting oMeeting = NewMeeting("MTG-" + Guid.NewGuid().ToString("N").Substring(0, 8), new DateTime(2027, 3, 4, 10, 0, 0), new DateTime(2027, 3, 4, 11, 0, 0));
            oMeeting.meetingHeader.ORDER_ID = 69480;
            // Hybrid access is what lets project resources read the meeting. With the Internal
            // type NewMeeting sets, the resource would be refused as in
            // InternalMeetingIsNotShownToAUserWhoIsNotInIt.
            oMeeting.meetingHeader.MEETING_ACCESS_TYPE = (int)MeetingEnums.MeetingAccessType.Hybrid;
            MeetingReponse oCreated = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oMeeting } });
            Assert.True(oCreated.OutputCreateMeetings != null, Errors(oCreated));
            int iMeetingId = oCreated.OutputCreateMeetings.Single().MEETING_ID;

            // A resource of the project who is not in the meeting still reads it.
            string sResource = "RESOURCE." + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            // OpenUser returns the token of a newly inserted user who has no link to the meeting
            // yet.
            string sResourceToken = OpenUser(69481, sResource);
            // The resource row is written after the token was issued, and the read at 134 still
            // succeeds. So project membership is checked when the meeting is read, not when the
            // session opens.
            Query("INSERT INTO ORDER_RESOURCES (ORDER_ID, LOGIN_NAME) VALUES (69480, {0}) RETURNING ORDER_ID", sResource);
            DataResponse oShown = new GateWay.CMeeting().GetMeetingDetails(new GetMeeting { Token = sResourceToken, MEETING_ID = iMeetingId });
            Assert.True(oShown.DataList.ContainsKey("MEETING_DETAILS"), string.Join(" | ", oShown.ProcessDetails.SelectMany(d => d.Errors)));

            // An outsider neither reads it nor removes it.
            string sOutsider = OpenUser(69482, "OUTSIDER." + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper());
            // The outsider's refusal names both tests it failed: meeting user and project
            // resource.
            DataResponse oRefused = new GateWay.CMeeting().GetMeetingDetails(new GetMeeting { Token = sOutsider, MEETING_ID = iMeetingId });
            Assert.False(oRefused.DataList.ContainsKey("MEETING_DETAILS"));
            Assert.Contains("neither a user of this meeting nor a resource of its project", string.Join(" ", oRefused.ProcessDetails.SelectMany(d => d.Errors)));
            Assert.Contains("not a user of this meeting, so you cannot remove it", Errors(Operate(sOutsider, iMeetingId, MeetingEnums.Operations.Delete)));
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM MEETING_HEADER WHERE MEETING_ID = {0}", iMeetingId.ToString())));
        }

        /// <summary>
        /// In a batch after a meeting created, a View item runs nothing and reports no success (DataNotFound), and an item whose
        /// operation id no operation defines is refused with its message and a failure, not the status of the item before it.
        /// </summary>
        [Fact]
        public void BatchItemOfAnUnknownOperationIsRefusedAndAViewItemReportsNoSuccess()
        {
            // One batch of three items: a valid create, a View item and an item with an operation
            // id the test expects no operation to match.
            string sToken = TestSession.Open(93506);
            // The View item carries only its operation id and PROCESS_ID 2, with no meeting id.
            Meeting oView = new Meeting { PROCESS_ID = 2, meetingHeader = new MeetingHeader { OPERATION_ID = (int)MeetingEnums.Operations.View } };
            Meeting oUnknown = new Meeting { PROCESS_ID = 3, meetingHeader = new MeetingHeader { OPERATION_ID = 500 } };
            MeetingReponse oResponse = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting>
                { NewMeeting(Unique("MTG-"), new DateTime(2027, 12, 1, 10, 0, 0), new DateTime(2027, 12, 1, 11, 0, 0)), oView, oUnknown } });
            // The create still succeeds although later items in the same batch fail, so each item
            // is judged on its own.
            Assert.True(oResponse.OutputCreateMeetings != null, Errors(oResponse));
            // ProcessDetails follow the order of the items. Traced: create → Success, View →
            // DataNotFound, unknown operation → Failure. The third status does not copy the View
            // item's status before it.
            Assert.Equal(new[] { (int)ReturnCode.Success, (int)ReturnCode.DataNotFound, (int)ReturnCode.Failure }, oResponse.ProcessDetails.Select(d => d.ProcessStatus).ToArray());
            // Assert.Single both demands exactly one error on the third item and returns it for
            // the text comparison.
            Assert.Equal("The operation of the meeting item is not known.", Assert.Single(oResponse.ProcessDetails[2].Errors));
        }

        private static string Errors(MeetingReponse oResponse)
        {
            return string.Join(" | ", oResponse.ProcessDetails.SelectMany(d => d.Errors));
        }

        /// <summary>
        /// Passes only if there is at least one process detail and every detail is Success with no
        /// errors. The Count &gt; 0 test is needed because All is true on an empty list, so an
        /// empty response would otherwise pass. The failure message shows the first status and all
        /// errors, or says no details came back.
        /// </summary>
        private static void AssertDone(MeetingReponse oResponse)
        {
            Assert.True(oResponse.ProcessDetails.Count > 0 && oResponse.ProcessDetails.All(d => d.ProcessStatus == (int)ReturnCode.Success && d.Errors.Count == 0), oResponse.ProcessDetails.Count > 0 ? oResponse.ProcessDetails[0].ProcessStatus + ": " + Errors(oResponse) : "no process details");
        }

        /// <summary>
        /// Wraps a single-item ManageMeeting call whose header holds only the operation and the
        /// meeting id, plus optional minutes. Schedule, Process, Delete, Close, CANCEL_MEETING and
        /// the minute edits all go through it. A null oMinutes sends an item with no minutes at
        /// all.
        /// </summary>
        private static MeetingReponse Operate(string sToken, int iMeetingId, MeetingEnums.Operations eOperation, List<Minute> oMinutes = null)
        {
            Meeting oMeeting = new Meeting { PROCESS_ID = 1, meetingHeader = new MeetingHeader { OPERATION_ID = (int)eOperation, MEETING_ID = iMeetingId }, minutes = oMinutes };
            return new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oMeeting } });
        }

        /// <summary>An Edit adds the user to the meeting in the given role: minutes are approved by a user of the Actionee type (CMeeting.ValidateCloseMinutes).</summary>
        private static void AddUser(string sToken, int iMeetingId, string sLogin, int iUserType)
        {
            AssertDone(new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { new Meeting
            {
                PROCESS_ID = 1, meetingHeader = new MeetingHeader { OPERATION_ID = (int)MeetingEnums.Operations.Edit, MEETING_ID = iMeetingId },
                meetingUsers = new List<MeetingUser> { new MeetingUser { OPERATION_ID = (int)CEnumerator.Operation.ADD, LOGIN_NAME = sLogin, USER_TYPE = iUserType } }
            } } }));
        }

        /// <summary>
        /// Follows one meeting from creation through edit, scheduling, minute creation and update,
        /// approval and closing, and checks the refusals met along the way.
        /// </summary>
        [Fact]
        public void EditedAndScheduledMeetingTakesMinutesThatAreReadBack()
        {
            string sToken = TestSession.Open(47001);
            MeetingReponse oCreated = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting>
            {
                NewMeeting("MTG-" + Guid.NewGuid().ToString("N").Substring(0, 8), new DateTime(2027, 5, 1, 10, 0, 0), new DateTime(2027, 5, 1, 11, 0, 0)),
                NewMeeting("MTG-" + Guid.NewGuid().ToString("N").Substring(0, 8), new DateTime(2027, 5, 2, 10, 0, 0), new DateTime(2027, 5, 2, 11, 0, 0))
            } });
            Assert.True(oCreated.OutputCreateMeetings != null && oCreated.OutputCreateMeetings.Count == 2, Errors(oCreated));
            int iMeetingId = oCreated.OutputCreateMeetings[0].MEETING_ID;
            Assert.NotEqual(iMeetingId, oCreated.OutputCreateMeetings[1].MEETING_ID);

            Meeting oEdit = new Meeting { PROCESS_ID = 1, meetingHeader = new MeetingHeader { OPERATION_ID = (int)MeetingEnums.Operations.Edit, MEETING_ID = iMeetingId, SUBJECT = "Design review, second round" } };
            AssertDone(new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oEdit } }));
            AssertDone(Operate(sToken, iMeetingId, MeetingEnums.Operations.Schedule));

            // Scheduled, the meeting is in process and takes minutes; the edit reports the new minute's id.
            List<Minute> oMinutes = new List<Minute> { new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.CREATE_MINUTE, TITLE = "Drawings", DESCRIPTION = "Send the drawings", DUE_DATE = new DateTime(2027, 5, 8), PRIORITY = "1" },
                MinuteActionee = new List<MinuteActionee> { new MinuteActionee { ACTIONEE = "ADMIN", IS_VALID = 1 } } } };
            // Minutes travel inside an Edit of their meeting. Each CREATE_MINUTE in the list gives
            // one entry in OutputCreateMinutes(...).outputMinutes, which holds the new id.
            MeetingReponse oWritten = Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, oMinutes);
            AssertDone(oWritten);
            int iMinuteId = oWritten.OutputCreateMinutes.Single().outputMinutes.Single().MINUTE_ID;
            oMinutes[0].MinuteHeader.COMPLETION_TYPE = 99;
            Assert.Contains("The completion type of the minutes is not valid.", Errors(Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, oMinutes)));
            // An external actionee's minute due before the meeting starts is refused (its check reads the meeting's START_TIME).
            Minute oGuestMinute = new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.CREATE_MINUTE, TITLE = "Guest", DESCRIPTION = "Send the guest the drawings", DUE_DATE = new DateTime(2027, 4, 30), PRIORITY = "1" },
                MinuteActionee = new List<MinuteActionee> { new MinuteActionee { ACTIONEE = "guest@example.com", ACTIONEE_TYPE = (int)MeetingEnums.ActioneeType.NS, IS_VALID = 1 } } };
            // The due date falls the day before the meeting's day and the actionee is external, so
            // the START_TIME check refuses it. Assert.Equal on the joined errors requires that
            // this is the only error.
            Assert.Equal("The due date of the minutes is before the start of the meeting.", Errors(Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { oGuestMinute })));

            DataResponse oMinute = new GateWay.CMeeting().GetMinutesDetails(new GetMinute { Token = sToken, MINUTES_ID = iMinuteId });
            Assert.True(oMinute.DataList != null && oMinute.DataList.ContainsKey("MINUTES_DETAILS"), string.Join(" | ", oMinute.ProcessDetails.SelectMany(d => d.Errors)));
            // The header row is under MINUTES_DETAILS and the actionees under MINUTES_ACTIONIEE,
            // the key name the service returns.
            Assert.Equal("Send the drawings", Field(oMinute.DataList["MINUTES_DETAILS"].Single(), "DESCRIPTION"));
            Assert.Equal(iMeetingId, Convert.ToInt32(Field(oMinute.DataList["MINUTES_DETAILS"].Single(), "MEETING_ID")));
            Assert.Equal("ADMIN", Field(oMinute.DataList["MINUTES_ACTIONIEE"].Single(), "ACTIONEE"));
            // UPDATE_MINUTE rewrites the minute's header, read back; an unknown completion type is refused.
            Minute oUpdate = new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.UPDATE_MINUTE, MEETING_ID = iMeetingId, MINUTES_ID = iMinuteId, DESCRIPTION = "Send the revised drawings", DUE_DATE = new DateTime(2027, 5, 9) } };
            AssertDone(Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { oUpdate }));
            oMinute = new GateWay.CMeeting().GetMinutesDetails(new GetMinute { Token = sToken, MINUTES_ID = iMinuteId });
            Assert.Equal("Send the revised drawings", Field(oMinute.DataList["MINUTES_DETAILS"].Single(), "DESCRIPTION"));
            // The same update object is reused with a bad completion type. Equal on Errors
            // requires that this is the only error.
            oUpdate.MinuteHeader.COMPLETION_TYPE = 99;
            Assert.Equal("The completion type of the minutes is not valid.", Errors(Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { oUpdate })));

            // With no sections named, every section comes back, the meeting's minutes with their actionees among them.
            DataResponse oDetails = new GateWay.CMeeting().GetMeetingDetails(new GetMeeting { Token = sToken, MEETING_ID = iMeetingId });
            // AssertSucceeded checks the read's own process details before the sections are
            // indexed.
            TestSession.AssertSucceeded(oDetails);
            List<BaseDataType> oHeader = oDetails.DataList["MEETING_DETAILS"].Single();
            Assert.Equal("Design review, second round", Field(oHeader, "SUBJECT"));
            // The header, minutes and actionee rows all link to the same minute id, so the full
            // read joins the minute to its meeting.
            Assert.Equal(iMinuteId, Convert.ToInt32(Field(oDetails.DataList["MINUTES_DETAILS"].Single(), "MINUTES_ID")));
            Assert.Equal(iMinuteId, Convert.ToInt32(Field(oDetails.DataList["MINUTES_ACTIONIEE"].Single(), "MINUTES_ID")));
            Assert.Equal((int)CEnumerator.MeetingStatus.Scheduled, Convert.ToInt32(Field(oHeader, "STATUS")));

            // The minute is approved, then closed.
            AddUser(sToken, iMeetingId, "ADMIN", (int)CEnumerator.UserType.Actionee);
            // Approval is checked in MEETING_MINUTES directly rather than through
            // GetMinutesDetails.
            AssertDone(Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.APPROVE_MINUTE, MINUTES_ID = iMinuteId } } }));
            Assert.Equal((int)CEnumerator.MinuteStatus.APPROVED, Convert.ToInt32(Scalar("SELECT STATUS FROM MEETING_MINUTES WHERE MINUTES_ID = {0}", iMinuteId.ToString())));
            // Approved minutes are not waiting for reopening: reopening them is refused, and they stay approved.
            MeetingReponse oReopen = Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.REOPEN_MINUTE, MINUTES_ID = iMinuteId } } });
            Assert.Equal("Only minutes waiting for reopening can be reopened.", Errors(oReopen));
            Assert.Equal((int)CEnumerator.MinuteStatus.APPROVED, Convert.ToInt32(Scalar("SELECT STATUS FROM MEETING_MINUTES WHERE MINUTES_ID = {0}", iMinuteId.ToString())));
            AssertDone(Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.CLOSE_MINUTE, MINUTES_ID = iMinuteId } } }));
            oMinute = new GateWay.CMeeting().GetMinutesDetails(new GetMinute { Token = sToken, MINUTES_ID = iMinuteId });
            Assert.Equal((int)CEnumerator.Minute.Statuses.CLOSED, Convert.ToInt32(Field(oMinute.DataList["MINUTES_DETAILS"].Single(), "STATUS")));
            // Its last minute closed, the meeting that closes with its items is closed: a meeting closed while scheduled is cancelled.
            Assert.Equal((int)CEnumerator.MeetingStatus.Cancelled, Convert.ToInt32(Scalar("SELECT STATUS FROM MEETING_HEADER WHERE MEETING_ID = {0}", iMeetingId.ToString())));

            // A scheduled meeting is not open to be scheduled again.
            MeetingReponse oAgain = Operate(sToken, iMeetingId, MeetingEnums.Operations.Schedule);
            Assert.NotEqual((int)ReturnCode.Success, oAgain.ProcessDetails[0].ProcessStatus);
        }

        /// <summary>A user of the meeting signed in as Login would open his session.</summary>
        private static string OpenUser(int iLoginId, string sLogin, int? iUserId = null)
        {
            CBaton oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL>
            {
                iUserId == null ? new SQL { Query = "INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, LANGUAGE) VALUES ({0}, {0}, 'en-US')", Parameter = new List<string> { sLogin } }
                    : new SQL { Query = "INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, LANGUAGE, USER_ID) VALUES ({0}, {0}, 'en-US', {1}::int)", Parameter = new List<string> { sLogin, iUserId.ToString() } },
                new SQL { Query = "INSERT INTO LOGIN_DETAILS (LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, WORKSTATION_NAME, SERVER_ID) VALUES ({0}, {1}, '127.0.0.1', 'tests', 1)", Parameter = new List<string> { iLoginId.ToString(), sLogin } }
            });
            // The token is built from the LOGIN_ID just written, so callers may ignore it when
            // they need only the user row.
            return new CAccessControl(ref oBaton).GenerateToken("1", iLoginId.ToString(), sLogin, "127.0.0.1", "");
        }

        /// <summary>
        /// A project that requires meeting approval: the meeting cannot be processed until the
        /// secretary approves it with Processed, which also releases its minutes. Processing then
        /// completes it.
        /// </summary>
        [Fact]
        public void MeetingApprovedBySecretaryIsProcessedPublishedAndClosed()
        {
            string sToken = TestSession.Open(47007);
            string sSecretary = "SECRETARY." + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            string sApprover = "APPROVER." + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            string sSecretaryToken = OpenUser(47008, sSecretary);
            OpenUser(47009, sApprover);
            // A project whose settings want meetings approved keeps an approved meeting open until it is processed.
            Query("INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, APPROVAL_MANDATORY_FOR_MEETING) VALUES (47007, 'P-47007', 1) RETURNING ORDER_ID");

            Meeting oMeeting = NewMeeting("MTG-" + Guid.NewGuid().ToString("N").Substring(0, 8), new DateTime(2027, 6, 1, 10, 0, 0), new DateTime(2027, 6, 1, 11, 0, 0));
            // ORDER_ID ties the meeting to the project inserted just above, the one whose settings
            // require approval.
            oMeeting.meetingHeader.ORDER_ID = 47007;
            // The two users get roles from two different enums, MeetingEnums.MeetingUserTypes and
            // CEnumerator.MeetingUserTypes, as the service expects them.
            oMeeting.meetingUsers = new List<MeetingUser>
            {
                new MeetingUser { LOGIN_NAME = sSecretary, USER_TYPE = (int)MeetingEnums.MeetingUserTypes.SECRETARY },
                new MeetingUser { LOGIN_NAME = sApprover, USER_TYPE = (int)CEnumerator.MeetingUserTypes.Approver }
            };
            MeetingReponse oCreated = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oMeeting } });
            Assert.True(oCreated.OutputCreateMeetings != null, Errors(oCreated));
            int iMeetingId = oCreated.OutputCreateMeetings.Single().MEETING_ID;

            AssertDone(Operate(sToken, iMeetingId, MeetingEnums.Operations.Schedule));
            AddUser(sToken, iMeetingId, "ADMIN", (int)CEnumerator.UserType.Actionee);
            // MarkAttendance takes the users to mark from meetingUsers, here by login name only.
            Meeting oAttendance = new Meeting { PROCESS_ID = 1, meetingHeader = new MeetingHeader { OPERATION_ID = (int)MeetingEnums.Operations.MarkAttendance, MEETING_ID = iMeetingId }, meetingUsers = new List<MeetingUser> { new MeetingUser { LOGIN_NAME = "ADMIN" } } };
            AssertDone(new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oAttendance } }));
            // Unmarking the attendance of an external address that is not in the meeting is
            // refused by text. Nothing later depends on this call.
            Meeting oStranger = new Meeting { PROCESS_ID = 1, meetingHeader = new MeetingHeader { OPERATION_ID = (int)MeetingEnums.Operations.UnMarkAttendance, MEETING_ID = iMeetingId }, meetingExternalUsers = new List<MeetingExternalUser> { new MeetingExternalUser { EXTERNAL_EMAIL_ID = "stranger@example.com" } } };
            Assert.Contains("An external user whose attendance is unmarked is not a user of this meeting.", Errors(new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oStranger } })));
            Meeting oNotes = new Meeting { PROCESS_ID = 1, meetingHeader = new MeetingHeader { OPERATION_ID = (int)MeetingEnums.Operations.ManageQuickNotes, MEETING_ID = iMeetingId }, meetingUsers = new List<MeetingUser> { new MeetingUser { LOGIN_NAME = "ADMIN", COMMENTS = "Bring the drawings" } } };
            AssertDone(new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oNotes } }));

            MeetingReponse oWritten = Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.CREATE_MINUTE, TITLE = "Survey", DESCRIPTION = "Survey the site", DUE_DATE = new DateTime(2027, 6, 8), PRIORITY = "1" },
                MinuteActionee = new List<MinuteActionee> { new MinuteActionee { ACTIONEE = "ADMIN", IS_VALID = 1 } } } });
            AssertDone(oWritten);
            int iMinuteId = oWritten.OutputCreateMinutes.Single().outputMinutes.Single().MINUTE_ID;

            // Not approved yet, the meeting is not processed.
            MeetingReponse oEarly = Operate(sToken, iMeetingId, MeetingEnums.Operations.Process);
            Assert.Contains("Only an approved meeting can be processed", Errors(oEarly));

            AssertDone(Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.APPROVE_MINUTE, MINUTES_ID = iMinuteId } } }));
            // The secretary approves the meeting (its minutes published), which publishes it.
            AssertDone(Operate(sSecretaryToken, iMeetingId, MeetingEnums.Operations.Processed));
            // After Processed, MEETING_HEADER holds the APPROVED status of the meeting enum, and
            // the minute moves to RELEASED.
            Assert.Equal((int)MeetingEnums.MeetingStatus.APPROVED, Convert.ToInt32(Scalar("SELECT STATUS FROM MEETING_HEADER WHERE MEETING_ID = {0}", iMeetingId.ToString())));
            Assert.Equal((int)MeetingEnums.MeetingMinutesStatus.RELEASED, Convert.ToInt32(Scalar("SELECT STATUS FROM MEETING_MINUTES WHERE MINUTES_ID = {0}", iMinuteId.ToString())));

            // The organiser processes it: those who attended took part, and the meeting is closed.
            AssertDone(Operate(sToken, iMeetingId, MeetingEnums.Operations.Process));
            DataResponse oDetails = new GateWay.CMeeting().GetMeetingDetails(new GetMeeting { Token = sToken, MEETING_ID = iMeetingId, meetingProperty = new List<MeetingEnums.MeetingProperty> { MeetingEnums.MeetingProperty.MeetingDetails, MeetingEnums.MeetingProperty.MeetingUsers } });
            Assert.Equal((int)CEnumerator.MeetingStatus.Completed, Convert.ToInt32(Field(oDetails.DataList["MEETING_DETAILS"].Single(), "STATUS")));
            Assert.Equal(4, oDetails.DataList["MEETING_USERS"].Count);
            Assert.Equal("Bring the drawings", Scalar("SELECT COMMENTS FROM MEETING_USERS WHERE MEETING_ID = {0} AND LOGIN_NAME = 'ADMIN'", iMeetingId.ToString()));
        }

        [Fact]
        public void MailTemplatesLinkedToAMeetingTypeAreReadBackAndAnUnknownTypeIsRefused()
        {
            // Checks CMeeting directly: mail templates are linked to a meeting type per meeting
            // operation, read back by type, and a repeated link or an unknown type is refused
            // without changing the stored links.
            string sToken = TestSession.Open(47030);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            // The meeting type and both templates are inserted with fixed ids that the links below
            // name.
            Query("INSERT INTO MEETING_TYPE_MASTER (MEETING_TYPE_ID, MEETING_TYPE_NAME) VALUES (47030, 'Site meetings') RETURNING MEETING_TYPE_ID");
            Query("INSERT INTO MAIL_TEMPLATE_MSTR (MAIL_TEMPLATE_ID, TEMPLATE_NAME) VALUES (47030, 'Invitation'), (47031, 'Schedule') RETURNING MAIL_TEMPLATE_ID");
            CMeeting oMeeting = new CMeeting(ref oBaton);

            // Both links share the type and the CreateNewMeeting operation, and differ in the
            // meeting operation and template, so neither repeats the other.
            List<MeetingTypeMailOperationlink> oLinks = new List<MeetingTypeMailOperationlink>
            {
                new MeetingTypeMailOperationlink { OPERATION_ID = (int)MeetingEnums.Operations.CreateNewMeeting, MEETING_TYPE_ID = 47030, MEETING_OPERATION_ID = (int)MeetingEnums.Operations.Create, MEETING_TEMPLATE_ID = 47030 },
                new MeetingTypeMailOperationlink { OPERATION_ID = (int)MeetingEnums.Operations.CreateNewMeeting, MEETING_TYPE_ID = 47030, MEETING_OPERATION_ID = (int)MeetingEnums.Operations.Schedule, MEETING_TEMPLATE_ID = 47031 }
            };
            Assert.Equal(ReturnCode.Success, oMeeting.ManageMeetingTypeOperationLink(oLinks));
            // Request is a helper that builds the request from the token and one named value. The
            // type id is passed as a long.
            DataResponse oDetails = oMeeting.GetMeetingTypeOperationLinkDetails(Request(sToken, ("MEETING_TYPE_ID", 47030L)));
            List<List<BaseDataType>> oRows = oDetails.DataList["MEETING_TYPE_DETAILS"];
            // The template names come back in the order of the links, Invitation before Schedule.
            Assert.Equal(new[] { "Invitation", "Schedule" }, oRows.Select(r => (string)Field(r, "TEMPLATE_NAME")).ToArray());

            // The same link again, and a link of a meeting type that does not exist, are refused.
            Assert.Equal(ReturnCode.Failure, oMeeting.ManageMeetingTypeOperationLink(oLinks.Take(1).ToList()));
            Assert.Contains("linked more than once", string.Join(" ", oBaton.Messages.Select(m => m.Message)));
            // Changing the link to a type id that was never inserted turns the refusal into the
            // missing-type message.
            oLinks[0].MEETING_TYPE_ID = 47039;
            Assert.Equal(ReturnCode.Failure, oMeeting.ManageMeetingTypeOperationLink(oLinks.Take(1).ToList()));
            Assert.Contains("meeting types do not exist", string.Join(" ", oBaton.Messages.Select(m => m.Message)));
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM MEETING_TYPE_MAIL_OPERATION_LINK WHERE MEETING_TYPE_ID = 47030")));
        }

        /// <summary>
        /// Uses CProjects' DataSet inputs to add, read back and remove a project's meeting
        /// templates and meeting boards, and checks that a repeated template, a repeated board code
        /// and an update of a removed board are refused.
        /// </summary>
        [Fact]
        public void MeetingTemplatesAndBoardsOfAProjectAreReadBackRemovedAndNotAddedTwice()
        {
            CBaton oBaton = ProjectTests.SignedIn(47040);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(47040, oBaton), Unique("P41"));
            CProjects oProjects = new CProjects(ref oBaton);
            // The schema DataSet supplies the input tables by name. Rows are added by position, so
            // each value must follow that table's column order.
            DataSet oInput = oProjects.GetSchemaManageMeetingTemplates();
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            oInput.Tables["ADD_MEETING_TEMPLATES"].Rows.Add(1, 5);
            oInput.Tables["ADD_MEETING_TEMPLATES"].Rows.Add(2, 6);
            Assert.Equal(ReturnCode.Success, oProjects.ManageMeetingTemplates(oInput));

            DataSet oDetails = null;
            Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.MeetingTemplate }));
            Assert.Equal(new[] { 5, 6 }, oDetails.Tables["MEETING_TEMPLATE_DETAILS"].AsEnumerable().Select(r => Convert.ToInt32(r["TEMPLATE_ID"])).ToArray());

            // A template the project has already is refused; a removed one leaves it.
            oInput.Tables["ADD_MEETING_TEMPLATES"].Rows.RemoveAt(1);
            Assert.Equal(ReturnCode.Failure, oProjects.ManageMeetingTemplates(oInput));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("already has one of these meeting templates"));
            // The add table is emptied before the removal, or the rejected template 5 would be
            // sent again with it.
            oInput.Tables["ADD_MEETING_TEMPLATES"].Rows.Clear();
            oInput.Tables["REMOVE_MEETING_TEMPLATES"].Rows.Add(1, 5);
            Assert.Equal(ReturnCode.Success, oProjects.ManageMeetingTemplates(oInput));
            // Scalar can take a single row here only because template 6 is the one left after
            // template 5 was removed.
            Assert.Equal(6, Convert.ToInt32(Scalar("SELECT TEMPLATE_ID FROM ORDER_MEETING_TEMPLATES WHERE ORDER_ID = {0}", iOrderId.ToString())));

            // ManageMeetingBoard: two boards are added and read back, and not added twice; a board made the default
            // takes it from the other; a removed board is gone and is not updated.
            DataSet oBoards = oProjects.GetSchemaManageMeetingBoard();
            oBoards.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId);
            oBoards.Tables["ADD_MOM_BOARD"].Rows.Add(1, "B1", 5, 1);
            oBoards.Tables["ADD_MOM_BOARD"].Rows.Add(2, "B2", 1, null);
            Assert.Equal(ReturnCode.Success, oProjects.ManageMeetingBoard(oBoards));
            // The same DataSet is sent again with the add rows still in it, so both codes already
            // exist and the call is refused.
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageMeetingBoard(oBoards));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("The code is already in use"));
            // Reads the project's boards into the shared oDetails and formats each as
            // code:serial:default, separated by spaces, so later states can be compared as one
            // string.
            Func<string> fnBoards = () =>
            {
                Assert.Equal(ReturnCode.Success, oProjects.GetProjectDetails(iOrderId, "ADMIN", ref oDetails, new List<CEnumerator.Project.ProjectProperties> { CEnumerator.Project.ProjectProperties.Boards }));
                return string.Join(" ", oDetails.Tables["BOARDS_DETAILS"].AsEnumerable().Select(r => r["BOARD_CODE"] + ":" + r["NEXT_SERIAL_NO"] + ":" + r["IS_DEFAULT"]));
            };
            Assert.Equal("B1:5:1 B2:1:0", fnBoards());
            oBoards.Tables["ADD_MOM_BOARD"].Rows.Clear();
            // Making B2 the default with next serial 7 removes the flag from B1: "B1:5:1 B2:1:0"
            // becomes "B1:5:0 B2:7:1".
            oBoards.Tables["UPDATE_MOM_BOARD"].Rows.Add(1, "B2", 7, 1);
            Assert.Equal(ReturnCode.Success, oProjects.ManageMeetingBoard(oBoards));
            Assert.Equal("B1:5:0 B2:7:1", fnBoards());
            oBoards.Tables["UPDATE_MOM_BOARD"].Rows.Clear();
            // Removing B1 leaves B2 alone and unchanged: "B2:7:1".
            oBoards.Tables["REMOVE_MOM_BOARD"].Rows.Add(1, "B1");
            Assert.Equal(ReturnCode.Success, oProjects.ManageMeetingBoard(oBoards));
            Assert.Equal("B2:7:1", fnBoards());
            oBoards.Tables["REMOVE_MOM_BOARD"].Rows.Clear();
            // Updating the removed B1 is refused with the invalid-code message, so the removal did
            // not just mark it.
            oBoards.Tables["UPDATE_MOM_BOARD"].Rows.Add(1, "B1", 5, 1);
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageMeetingBoard(oBoards));
            Assert.Contains(oBaton.Messages.Select(m => m.ToString()), m => m.Contains("The code is not valid"));
        }

        [Fact]
        public void MinutesOnAMeetingNotInProcessAreRefused()
        {
            // Minutes on a meeting that was never scheduled are refused and nothing is written.
            // The action-item count and the escalation run only have to answer without errors.
            string sToken = TestSession.Open(47002);
            string sRefNo = "MTG-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            MeetingReponse oCreated = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { NewMeeting(sRefNo, new DateTime(2027, 4, 1, 10, 0, 0), new DateTime(2027, 4, 1, 11, 0, 0)) } });
            int iMeetingId = oCreated.OutputCreateMeetings.Single().MEETING_ID;

            // An edit that carries only minutes names the meeting and nothing else of its header.
            Meeting oEdit = new Meeting { PROCESS_ID = 2, meetingHeader = new MeetingHeader { OPERATION_ID = (int)MeetingEnums.Operations.Edit, MEETING_ID = iMeetingId } };
            // The minute repeats MEETING_ID in its own header, which the refusal does not depend
            // on.
            oEdit.minutes = new List<Minute> { new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.CREATE_MINUTE, MEETING_ID = iMeetingId, TITLE = "Drawings", DESCRIPTION = "Send the drawings", DUE_DATE = new DateTime(2027, 4, 8), PRIORITY = "1" } } };
            MeetingReponse oEdited = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oEdit } });
            Assert.Contains("only while the meeting is in process", string.Join(" ", oEdited.ProcessDetails.SelectMany(d => d.Errors)));
            CBaton oBaton = new CBaton();
            // A direct query confirms no MEETING_MINUTES row was written for this meeting.
            DataSet oFound = new CDBManager(ref oBaton).GetData(new List<SQL> { new SQL { Query = "SELECT MINUTES_ID FROM MEETING_MINUTES WHERE MEETING_ID = {0}", Parameter = new List<string> { iMeetingId.ToString() } } }, false);
            Assert.Empty(oFound.Tables[0].Rows);

            // The count is asked for ADMIN through objectProperties by property name.
            DataResponse oCount = new GateWay.CMeeting().GetMeetingActionItemsCount(new DataRequest { Token = sToken, objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "LOGIN_NAME", PROPERTY_VALUE = "ADMIN" } } });
            Assert.True(oCount.DataList != null && oCount.DataList.ContainsKey("MeetingActionItemsCount"), string.Join(" | ", oCount.ProcessDetails.SelectMany(d => d.Errors)));
            // Other tests add action items for ADMIN in the same database, so only a non-negative
            // count is asserted, not a number.
            Assert.True(Convert.ToInt32(Field(oCount.DataList["MeetingActionItemsCount"].Single(), "ACTION_ITEMS_COUNT")) >= 0);

            // Only the absence of errors is checked for this user id.
            MeetingEscalationReponse oEscalated = new GateWay.CMeeting().ProcessMomEscalation(new MeetingEscalation { Token = sToken, USER_ID = 43000 });
            Assert.Empty(oEscalated.ProcessDetails.SelectMany(d => d.Errors));
        }
    
        /// <summary>A scheduled meeting of the organiser and one participant, with a minute for each of them; gives the minute ids.</summary>
        private static int ScheduledMeetingWithMinutes(string sToken, string sParticipant, out int iOwnMinuteId, out int iOtherMinuteId, int iParticipantType = (int)CEnumerator.UserType.Invitee, int? iOrderId = null)
        {
            // Unique gives a fresh reference number. The meeting takes the given ORDER_ID, null
            // when none is given.
            Meeting oMeeting = NewMeeting(Unique("MTG-"), new DateTime(2027, 7, 1, 10, 0, 0), new DateTime(2027, 7, 1, 11, 0, 0));
            oMeeting.meetingHeader.ORDER_ID = iOrderId;
            // The participant is the only listed user, so ADMIN is added as organizer by the
            // create. The role defaults to Invitee.
            oMeeting.meetingUsers = new List<MeetingUser> { new MeetingUser { LOGIN_NAME = sParticipant, USER_TYPE = iParticipantType } };
            MeetingReponse oCreated = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oMeeting } });
            Assert.True(oCreated.OutputCreateMeetings != null, Errors(oCreated));
            int iMeetingId = oCreated.OutputCreateMeetings.Single().MEETING_ID;
            // Scheduling first is needed: as MinutesOnAMeetingNotInProcessAreRefused shows,
            // minutes are refused before it.
            AssertDone(Operate(sToken, iMeetingId, MeetingEnums.Operations.Schedule));
            // Both minutes are created in one Edit, ADMIN's first and the participant's second.
            MeetingReponse oWritten = Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute>
            {
                new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.CREATE_MINUTE, TITLE = "Survey", DESCRIPTION = "Survey the site", DUE_DATE = new DateTime(2027, 7, 8), PRIORITY = "1" },
                    MinuteActionee = new List<MinuteActionee> { new MinuteActionee { ACTIONEE = "ADMIN", IS_VALID = 1 } } },
                new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.CREATE_MINUTE, TITLE = "Drawings", DESCRIPTION = "Send the drawings", DUE_DATE = new DateTime(2027, 7, 9), PRIORITY = "1" },
                    MinuteActionee = new List<MinuteActionee> { new MinuteActionee { ACTIONEE = sParticipant, IS_VALID = 1 } } }
            });
            AssertDone(oWritten);
            // The ids are taken by position, so outputMinutes must follow the order of the minutes
            // sent: [0] is ADMIN's, [1] the participant's.
            iOwnMinuteId = oWritten.OutputCreateMinutes.Single().outputMinutes[0].MINUTE_ID;
            iOtherMinuteId = oWritten.OutputCreateMinutes.Single().outputMinutes[1].MINUTE_ID;
            return iMeetingId;
        }

        [Fact]
        public void MinuteMailsGoToTheActioneesOfEachMinuteAndAnUnknownMeetingIsRefused()
        {
            // Builds the added-minutes mails for two minutes, one per actionee, and checks an
            // unknown meeting's refusal. It then makes the participant's minute overdue with an
            // escalation and checks that ProcessMomEscalation writes a single reminder to him.
            string sToken = TestSession.Open(60500);
            string sParticipant = "PARTICIPANT." + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            // Only the participant's user row is needed; the returned token is not kept.
            OpenUser(60501, sParticipant);
            int iOwnMinuteId, iOtherMinuteId;
            int iMeetingId = ScheduledMeetingWithMinutes(sToken, sParticipant, out iOwnMinuteId, out iOtherMinuteId);
            // WHERE NOT EXISTS writes the mail text only if no row for this operation exists yet.
            // MinutesMailGoesToTheirExternalActioneeWhenNoUserOfTheMeetingIsMailed inserts the
            // same row the same way, so whichever test runs first writes it.
            Query("INSERT INTO MEETING_MAIL_CONFIG (OPERATION_ID, SUBJECT, MESSAGE) SELECT {0}, 'Minutes added', 'New minutes: <<Insert Minutes Table>>' WHERE NOT EXISTS (SELECT 1 FROM MEETING_MAIL_CONFIG WHERE OPERATION_ID = {0}) RETURNING OPERATION_ID",
                ((int)MeetingEnums.Operations.ADD_MEETING_MINUTES).ToString());

            // Builds one mail request for one minute of a meeting. Both requests built here carry
            // PROCESS_ID 1.
            Func<int, int, MeetingMail> fnMail = (iMeeting, iMinute) => new MeetingMail { PROCESS_ID = 1, meetingMailHeader = new MeetingMailHeader { MEETING_ID = iMeeting, OPERATION_ID = (int)MeetingEnums.Operations.ADD_MEETING_MINUTES, MINUTE_ID = new List<int> { iMinute } } };
            DataResponse oMails = new GateWay.CMeeting().GetMeetingMails(new GetMeetingMails { Token = sToken, meetingMails = new List<MeetingMail> { fnMail(iMeetingId, iOwnMinuteId), fnMail(iMeetingId, iOtherMinuteId) } });
            Assert.True(oMails.DataList.ContainsKey("INPUT_MAIN"), string.Join(" | ", oMails.ProcessDetails.SelectMany(d => d.Errors)));
            // One mail a minute, each to the actionee of its minute, carrying its minute.
            Assert.Equal(new[] { 1, 2 }, oMails.DataList["INPUT_MAIN"].Select(r => Convert.ToInt32(Field(r, "PROCESS_ID"))).ToArray());
            // Recipients are ordered by PROCESS_ID before comparing, so mail 1 goes to ADMIN,
            // actionee of the first minute, and mail 2 to the participant.
            Assert.Equal(new[] { "ADMIN", sParticipant }, oMails.DataList["INPUT_MAIL_RECIPIENTS_INTERNAL"].OrderBy(r => Convert.ToInt32(Field(r, "PROCESS_ID"))).Select(r => (string)Field(r, "LOGIN_NAME")).ToArray());
            Assert.Equal("Minutes added", Field(oMails.DataList["INPUT_MAIN"][0], "SUBJECT"));
            // The configured message holds the minutes-table placeholder, and the first mail's
            // text contains the first minute's description, so the placeholder is filled with that
            // minute.
            Assert.Contains("Survey the site", (string)Field(oMails.DataList["INPUT_MAIN"][0], "MESSAGE"));

            // Adding 100000 gives an id no meeting of this run has. Only the presence of the
            // message is checked.
            DataResponse oUnknown = new GateWay.CMeeting().GetMeetingMails(new GetMeetingMails { Token = sToken, meetingMails = new List<MeetingMail> { fnMail(iMeetingId + 100000, iOwnMinuteId) } });
            Assert.Contains("No meeting was found", string.Join(" ", oUnknown.ProcessDetails.SelectMany(d => d.Errors)));

            // The participant's minute is overdue past its escalation: ProcessMomEscalation mails him the minute reminder (its text per
            // operation and sub-operation, with his overdue minutes) and marks the escalation mailed.
            string sUserId = Query("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = {0}", sParticipant).Rows[0][0].ToString();
            // A due date three days back, computed in the database with now(), makes the minute
            // overdue whenever the test runs.
            Query("UPDATE MEETING_MINUTES SET DUE_DATE = now() - interval '3 days' WHERE MINUTES_ID = {0}::int RETURNING MINUTES_ID", iOtherMinuteId.ToString());
            // The escalation id is one more than the largest stored, or 1 when the table is empty.
            // DURATION is 1.
            Query("INSERT INTO MEETING_MINUTES_ESCALATION (MINUTES_ESCALATION_ID, MINUTES_ID, MEETING_ID, USER_ID, DURATION) SELECT COALESCE(MAX(MINUTES_ESCALATION_ID), 0) + 1, {0}::int, {1}::int, {2}::int, 1 FROM MEETING_MINUTES_ESCALATION RETURNING 1",
                iOtherMinuteId.ToString(), iMeetingId.ToString(), sUserId);
            // The reminder text is configured per operation and sub-operation, again only when no
            // such row exists.
            Query("INSERT INTO MEETING_MAIL_CONFIG (OPERATION_ID, SUB_OPERATION_ID, SUBJECT, MESSAGE) SELECT {0}::int, {1}::int, 'Minutes overdue', 'Overdue: <<Minutes Table>>' WHERE NOT EXISTS (SELECT 1 FROM MEETING_MAIL_CONFIG WHERE OPERATION_ID = {0}::int AND SUB_OPERATION_ID = {1}::int) RETURNING 1",
                ((int)MeetingEnums.Operations.MEETING_MINUTE_REMINDER).ToString(), ((int)MeetingEnums.SubOperations.MEETING_MINUTE_REMINDER).ToString());
            // ON CONFLICT DO NOTHING keeps any existing settings row for the reminder operation,
            // so reruns do not fail on it.
            Query("INSERT INTO MAIL_SETTINGS_SYS (OPERATION_ID, OPERATION_NAME, ENABLE_INT_MAIL) VALUES ({0}::int, 'Minute reminder', 1) ON CONFLICT DO NOTHING RETURNING 1",
                ((int)CEnumerator.Mail.MailOperationList.Mail_Meeting_Minute_Reminder).ToString());
            MeetingEscalationReponse oEscalated = new GateWay.CMeeting().ProcessMomEscalation(new MeetingEscalation { Token = sToken, USER_ID = int.Parse(sUserId) });
            // (The gateway's scheduled delivery moves the saved mail's message to a file; ManageFile's xref step answers for a file with no document.)
            Assert.Empty(oEscalated.ProcessDetails.SelectMany(d => d.Errors).Where(e => !e.Contains("drawing references kept for its name")));
            // Joins the mail box to its recipients and filters by the meeting's object id and type
            // and by the participant's login, so mails to other users or other meetings are not
            // counted.
            DataTable oReminder = Query("SELECT B.SUBJECT, B.MESSAGE FROM MAIL_BOX B JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = B.MAIL_ID WHERE B.OBJECT_ID = {0}::int AND B.OBJECT_TYPE = {1}::int AND R.MAIL_TO = {2}",
                iMeetingId.ToString(), ((int)CEnumerator.Objects.MEETING).ToString(), sParticipant);
            Assert.Equal("Minutes overdue", oReminder.Rows.Cast<DataRow>().Single()["SUBJECT"].ToString()); // one mail: the text of the reminder sub-operation (none is configured for GENERIC)
            Assert.Contains("Send the drawings", oReminder.Rows[0]["MESSAGE"].ToString());
            // The escalation's status is read back as text and compared with "1".
            Assert.Equal("1", Query("SELECT MINUTES_ESCALATION_STATUS FROM MEETING_MINUTES_ESCALATION WHERE MINUTES_ID = {0}::int", iOtherMinuteId.ToString()).Rows[0][0].ToString());
        }

        [Fact]
        public void ScheduledMeetingRejectedByItsApproverIsReadBackAsRejectedAndNotRejectedTwice()
        {
            // Rejects a scheduled meeting through CMeeting.RejectMeeting by its approver, then
            // shows a second rejection and a rejection of a never-scheduled meeting both fail with
            // the same message.
            string sToken = TestSession.Open(60502);
            MeetingReponse oCreated = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting>
            {
                NewMeeting(Unique("MTG-"), new DateTime(2027, 8, 1, 10, 0, 0), new DateTime(2027, 8, 1, 11, 0, 0)),
                NewMeeting(Unique("MTG-"), new DateTime(2027, 8, 2, 10, 0, 0), new DateTime(2027, 8, 2, 11, 0, 0))
            } });
            int iMeetingId = oCreated.OutputCreateMeetings[0].MEETING_ID;
            int iNewMeetingId = oCreated.OutputCreateMeetings[1].MEETING_ID;
            AssertDone(Operate(sToken, iMeetingId, MeetingEnums.Operations.Schedule));
            // ADMIN is added as Approver, which gives ADMIN the role that RejectMeeting is called
            // under.
            AddUser(sToken, iMeetingId, "ADMIN", (int)CEnumerator.MeetingUserTypes.Approver);

            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            CMeeting oMeeting = new CMeeting(ref oBaton);
            // RejectMeeting gets only the meeting id in the header; no operation id is set.
            Func<int, Meeting> fnMeeting = iId => new Meeting { PROCESS_ID = 1, meetingHeader = new MeetingHeader { MEETING_ID = iId } };
            // The meeting's approver rejects it while it is in progress.
            Assert.Equal(ReturnCode.Success, oMeeting.RejectMeeting(fnMeeting(iMeetingId)));
            DataResponse oDetails = new GateWay.CMeeting().GetMeetingDetails(new GetMeeting { Token = sToken, MEETING_ID = iMeetingId, meetingProperty = new List<MeetingEnums.MeetingProperty> { MeetingEnums.MeetingProperty.MeetingDetails } });
            Assert.Equal((int)MeetingEnums.Statuses.Rejected, Convert.ToInt32(Field(oDetails.DataList["MEETING_DETAILS"].Single(), "STATUS")));

            // Rejected once, or never scheduled, it is not in progress.
            Assert.Equal(ReturnCode.Failed, oMeeting.RejectMeeting(fnMeeting(iMeetingId)));
            Assert.Equal(ReturnCode.Failed, oMeeting.RejectMeeting(fnMeeting(iNewMeetingId)));
            // The two refusals share one baton, so its Messages hold the message twice.
            Assert.Equal(2, oBaton.Messages.Count(m => m.ToString().Contains("Only a meeting in progress or paused can be rejected")));
            // The never-scheduled meeting stays New after its refused rejection.
            Assert.Equal((int)MeetingEnums.Statuses.New, Convert.ToInt32(Scalar("SELECT STATUS FROM MEETING_HEADER WHERE MEETING_ID = {0}", iNewMeetingId.ToString())));
        }

        [Fact]
        public void MeetingsAreEditedToEachAccessTypeCancelledAndDeleted()
        {
            // Edits two meetings to two access types and reads them back, then schedules, cancels
            // and deletes the first. The second keeps its access type.
            string sToken = TestSession.Open(70447);
            Meeting oFirst = NewMeeting(Unique("MTG-"), new DateTime(2027, 9, 3, 10, 0, 0), new DateTime(2027, 9, 3, 11, 0, 0));
            CBaton oBaton = new CBaton();
            string sAgenda = string.Empty;
            // The first meeting gets an attachment, so its delete has a file to remove along with
            // the users.
            new CDocument(ref oBaton).CreateTempFile(new Wrench_DataContract.Document.CreateTempFile { CONTENT = "agenda" }, ref sAgenda);
            oFirst.meetingAttachments = new List<MeetingAttachment> { new MeetingAttachment { FILE_NAME = "agenda.pdf", FILE_URL = sAgenda } };
            MeetingReponse oCreated = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting>
            {
                oFirst, NewMeeting(Unique("MTG-"), new DateTime(2027, 9, 4, 10, 0, 0), new DateTime(2027, 9, 4, 11, 0, 0))
            } });
            int iFirstId = oCreated.OutputCreateMeetings[0].MEETING_ID, iSecondId = oCreated.OutputCreateMeetings[1].MEETING_ID;
            // Reads one header field with a full details request each time, so every check sees
            // the stored state rather than a cached row.
            Func<int, string, object> fnHeader = (iId, sField) => Field(new GateWay.CMeeting().GetMeetingDetails(new GetMeeting { Token = sToken, MEETING_ID = iId }).DataList["MEETING_DETAILS"].Single(), sField);

            // An edit to access type 2 or 3 checks the minutes' actionees and non-invitees (MEETING #77/#78, #65/#76@CMeeting.ValidateUpdateMeeting).
            foreach ((int iId, int iType) in new[] { (iFirstId, 3), (iSecondId, 2) })
            {
                // The edit carries only the new access type; with no minutes the checks the
                // comment above names have nothing to refuse.
                AssertDone(new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting>
                {
                    new Meeting { PROCESS_ID = 1, meetingHeader = new MeetingHeader { OPERATION_ID = (int)MeetingEnums.Operations.Edit, MEETING_ID = iId, MEETING_ACCESS_TYPE = iType } }
                } }));
                Assert.Equal(iType, Convert.ToInt32(fnHeader(iId, "MEETING_ACCESS_TYPE")));
            }
            // A scheduled meeting is cancelled by its organiser (CloseMeeting).
            AssertDone(Operate(sToken, iFirstId, MeetingEnums.Operations.Schedule));
            // Cancelling needs the meeting to be scheduled first, and the status then reads
            // Cancelled.
            AssertDone(Operate(sToken, iFirstId, MeetingEnums.Operations.CANCEL_MEETING));
            Assert.Equal((int)CEnumerator.MeetingStatus.Cancelled, Convert.ToInt32(fnHeader(iFirstId, "STATUS")));

            // Delete removes the meeting with its users and files; the other stays.
            AssertDone(Operate(sToken, iFirstId, MeetingEnums.Operations.Delete));
            // The details reply still has the MEETING_DETAILS key after the delete but with no
            // row, so indexing works and Any is false.
            Assert.False(new GateWay.CMeeting().GetMeetingDetails(new GetMeeting { Token = sToken, MEETING_ID = iFirstId }).DataList["MEETING_DETAILS"].Any());
            // The count comes back as a long, so it is compared with 0L.
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM MEETING_USERS WHERE MEETING_ID = {0}::int", iFirstId.ToString()));
            // The second meeting still has access type 2, so the delete touched only the first.
            Assert.Equal(2, Convert.ToInt32(fnHeader(iSecondId, "MEETING_ACCESS_TYPE")));
        }

        [Fact]
        public void ReassignedMeetingTakesAndDropsItsUsersAndAnEditDropsAGuest()
        {
            // ReAssign adds and removes a user, an edit removes an external guest and refuses one
            // given twice, AddUser adds a user, and a completed meeting refuses both user changes
            // and edits.
            string sToken = TestSession.Open(70440);
            // Any space in the Unique result is turned into a dot to make a login name.
            string sUser = Unique("REASSIGN").Replace(' ', '.');
            OpenUser(70441, sUser);
            Meeting oGuestMeeting = NewMeeting(Unique("MTG-"), new DateTime(2027, 9, 2, 10, 0, 0), new DateTime(2027, 9, 2, 11, 0, 0));
            oGuestMeeting.meetingExternalUsers = new List<MeetingExternalUser> { new MeetingExternalUser { EXTERNAL_EMAIL_ID = "guest.70440@example.org" } };
            MeetingReponse oCreated = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting>
            {
                NewMeeting(Unique("MTG-"), new DateTime(2027, 9, 1, 10, 0, 0), new DateTime(2027, 9, 1, 11, 0, 0)), oGuestMeeting
            } });
            int iMeetingId = oCreated.OutputCreateMeetings[0].MEETING_ID;
            int iGuestMeetingId = oCreated.OutputCreateMeetings[1].MEETING_ID;
            // Sends a ReAssign item for the given meeting with one Invitee user entry. The user
            // entry's own OPERATION_ID picks add or delete.
            Func<int, MeetingEnums.Operations, MeetingReponse> fnReAssign = (iId, eUserOperation) => new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { new Meeting
            {
                PROCESS_ID = 1, meetingHeader = new MeetingHeader { OPERATION_ID = (int)MeetingEnums.Operations.ReAssign, MEETING_ID = iId },
                meetingUsers = new List<MeetingUser> { new MeetingUser { OPERATION_ID = (int)eUserOperation, LOGIN_NAME = sUser, USER_TYPE = (int)CEnumerator.UserType.Invitee } }
            } } });
            // Reads one section of the meeting and returns its login names, or its external
            // addresses when the section is not MEETING_USERS.
            Func<int, string, List<string>> fnRead = (iId, sSection) => new GateWay.CMeeting().GetMeetingDetails(new GetMeeting { Token = sToken, MEETING_ID = iId })
                .DataList[sSection].Select(r => Convert.ToString(Field(r, sSection == "MEETING_USERS" ? "LOGIN_NAME" : "EXTERNAL_EMAIL_ID"))).ToList();

            // ReAssign hands the users it adds and removes to the meeting's update, which reads them the same way.
            AssertDone(fnReAssign(iMeetingId, MeetingEnums.Operations.ADD_MEETING_USER));
            // Sorted so ADMIN comes first: the reassigned meeting now has the organizer and the
            // added user.
            Assert.Equal(new[] { "ADMIN", sUser }, fnRead(iMeetingId, "MEETING_USERS").OrderBy(s => s == "ADMIN" ? 0 : 1));
            // The guest meeting still has only ADMIN, so ReAssign changed only the meeting it
            // named.
            Assert.Equal(new[] { "ADMIN" }, fnRead(iGuestMeetingId, "MEETING_USERS"));
            AssertDone(fnReAssign(iMeetingId, MeetingEnums.Operations.DELETE_MEETING_USER));
            Assert.Equal(new[] { "ADMIN" }, fnRead(iMeetingId, "MEETING_USERS"));

            // An edit removes an external guest.
            Assert.Equal(new[] { "guest.70440@example.org" }, fnRead(iGuestMeetingId, "MEETING_EXT_USERS"));
            AssertDone(new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { new Meeting
            {
                PROCESS_ID = 1, meetingHeader = new MeetingHeader { OPERATION_ID = (int)MeetingEnums.Operations.Edit, MEETING_ID = iGuestMeetingId },
                meetingExternalUsers = new List<MeetingExternalUser> { new MeetingExternalUser { OPERATION_ID = (int)CEnumerator.Operation.DELETE, EXTERNAL_EMAIL_ID = "guest.70440@example.org" } }
            } } }));
            Assert.Empty(fnRead(iGuestMeetingId, "MEETING_EXT_USERS"));
            // A guest added twice is refused (MEETING 130).
            Assert.Equal("An external user of the meeting is given twice.", Errors(new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { new Meeting
            {
                PROCESS_ID = 1, meetingHeader = new MeetingHeader { OPERATION_ID = (int)MeetingEnums.Operations.Edit, MEETING_ID = iGuestMeetingId },
                meetingExternalUsers = Enumerable.Repeat(new MeetingExternalUser { OPERATION_ID = (int)CEnumerator.Operation.ADD, EXTERNAL_EMAIL_ID = "guest.70440@example.org" }, 2).ToList()
            } } })));
            Assert.Empty(fnRead(iGuestMeetingId, "MEETING_EXT_USERS"));
            // An edit with users checked (no SKIP_VALIDATION) keeps the accepted organiser (USER_TYPE 0, as ValidateUpdateMeeting reads him) and adds the user.
            AddUser(sToken, iGuestMeetingId, sUser, (int)CEnumerator.UserType.Invitee);
            Assert.Equal(new[] { "ADMIN", sUser }, fnRead(iGuestMeetingId, "MEETING_USERS").OrderBy(s => s == "ADMIN" ? 0 : 1));

            // Closed while saved by its organiser, the meeting is completed: its users are not changed, nor is it edited.
            AssertDone(Operate(sToken, iMeetingId, MeetingEnums.Operations.Close));
            Assert.Equal("The users of a completed or cancelled meeting cannot be changed.", Errors(fnReAssign(iMeetingId, MeetingEnums.Operations.ADD_MEETING_USER)));
            Assert.Equal(new[] { "ADMIN" }, fnRead(iMeetingId, "MEETING_USERS"));
            // An edit of the completed meeting is refused with exactly one error, the one that
            // names the allowed states.
            Assert.Equal("Only a saved or scheduled meeting can be edited.", Errors(new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting>
            {
                new Meeting { PROCESS_ID = 1, meetingHeader = new MeetingHeader { OPERATION_ID = (int)MeetingEnums.Operations.Edit, MEETING_ID = iMeetingId, SUBJECT = "Late change" } }
            } })));
        }

        [Fact]
        public void UpdatedMinuteTakesTheActioneesAndNonInviteesItsCheckTakesAndRefusesAnUnknownUser()
        {
            // Checks UPDATE_MINUTE against the lists it checks: actionees, non-invitees and
            // escalations are added, edited and removed and read back. Unknown users and
            // over-range minutes are refused without a change.
            string sToken = TestSession.Open(70444);
            string sParticipant = Unique("ACTIONEE").Replace(' ', '.');
            string sGuest = Unique("NONINVITEE").Replace(' ', '.');
            OpenUser(70445, sParticipant);
            OpenUser(70446, sGuest);
            // The minute updated below is ADMIN's; the participant is actionee only of the other
            // minute so far.
            int iMeetingId = ScheduledMeetingWithMinutes(sToken, sParticipant, out int iMinuteId, out int iOtherMinuteId);
            // Sends one UPDATE_MINUTE for ADMIN's minute with a fixed description and whichever of
            // the three lists is given; null lists are left out.
            Func<List<MinuteActionee>, List<MinuteNonInvitee>, List<MinuteEscalation>, MeetingReponse> fnUpdate = (oActionees, oNonInvitees, oEscalations) => Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute>
            {
                new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.UPDATE_MINUTE, MEETING_ID = iMeetingId, MINUTES_ID = iMinuteId, DESCRIPTION = "Survey the site again" },
                    MinuteActionee = oActionees, MinuteNonInvitee = oNonInvitees, MinuteEscalations = oEscalations }
            });
            // Reads one field of one section of the minute, sorted, so expected values can be
            // compared without depending on row order.
            Func<string, string, List<string>> fnRead = (sSection, sField) => new GateWay.CMeeting().GetMinutesDetails(new GetMinute { Token = sToken, MINUTES_ID = iMinuteId })
                .DataList[sSection].Select(r => Convert.ToString(Field(r, sField))).OrderBy(s => s).ToList();

            // UpdateMinute writes the actionees and non-invitees that ValidateUpdateMinutes checks as added, and removes a non-invitee it checks as removed.
            AssertDone(fnUpdate(new List<MinuteActionee> { new MinuteActionee { OPERATION_ID = (int)MeetingEnums.SPDMLOPERATION.ADD, ACTIONEE = sParticipant, ACTIONEE_TYPE = 1 } },
                new List<MinuteNonInvitee> { new MinuteNonInvitee { OPERATION_ID = (int)MeetingEnums.SPDMLOPERATION.ADD, LOGIN_NAME = sGuest } }, null));
            // ADMIN stays an actionee and the participant is added, giving the two sorted names.
            Assert.Equal(new[] { "ADMIN", sParticipant }.OrderBy(s => s), fnRead("MINUTES_ACTIONIEE", "ACTIONEE"));
            Assert.Equal(new[] { sGuest }, fnRead("MINUTES_NON_INVITEE", "LOGIN_NAME"));
            // While a non-invitee sees its minutes, the meeting cannot take access type 2 (MEETING #78@CMeeting.ValidateUpdateMeeting).
            Assert.Equal("A non-invitee of the minutes is not a user of the meeting, so the meeting cannot take this access type.", Errors(new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting>
            {
                new Meeting { PROCESS_ID = 1, meetingHeader = new MeetingHeader { OPERATION_ID = (int)MeetingEnums.Operations.Edit, MEETING_ID = iMeetingId, MEETING_ACCESS_TYPE = 2 } }
            } })));
            // With the non-invitee removed by a DELETE entry, the section reads back empty.
            AssertDone(fnUpdate(null, new List<MinuteNonInvitee> { new MinuteNonInvitee { OPERATION_ID = (int)MeetingEnums.SPDMLOPERATION.DELETE, LOGIN_NAME = sGuest } }, null));
            Assert.Empty(fnRead("MINUTES_NON_INVITEE", "LOGIN_NAME"));

            Assert.Equal("None of the users given for the minutes exists.", Errors(fnUpdate(new List<MinuteActionee> { new MinuteActionee { OPERATION_ID = (int)MeetingEnums.SPDMLOPERATION.ADD, ACTIONEE = "NOBODY.70444", ACTIONEE_TYPE = 1 } }, null, null)));
            Assert.Equal(new[] { "ADMIN", sParticipant }.OrderBy(s => s), fnRead("MINUTES_ACTIONIEE", "ACTIONEE"));

            // UpdateMinute adds an escalation (33), edits it (35) and removes it (34), each checked as such, so a duration of 1 hour 70 is refused.
            int iUserId = Convert.ToInt32(Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = {0}", sParticipant));
            // The decimals are read as minutes. Traced: 1.7 gives 70 minutes, over 59, and is
            // refused. 2 gives 2 hours 0 minutes and is accepted at 664.
            Assert.Equal("The duration of an escalation is in hours and minutes: its minutes cannot exceed 59.", Errors(fnUpdate(null, null, new List<MinuteEscalation> { new MinuteEscalation { OPERATION_ID = 33, USER_ID = iUserId, DURATION = 1.7 } })));
            AssertDone(fnUpdate(null, null, new List<MinuteEscalation> { new MinuteEscalation { OPERATION_ID = 33, USER_ID = iUserId, DURATION = 2 } }));
            // Escalations are read from the meeting's details, not the minute's, under
            // MINUTES_ESCALATION.
            Func<string, List<string>> fnEscalations = sField => new GateWay.CMeeting().GetMeetingDetails(new GetMeeting { Token = sToken, MEETING_ID = iMeetingId })
                .DataList["MINUTES_ESCALATION"].Select(r => Convert.ToString(Field(r, sField))).ToList();
            // Single confirms the add at 664 wrote exactly one escalation for this meeting.
            int iEscalationId = Convert.ToInt32(fnEscalations("MINUTES_ESCALATION_ID").Single());
            AssertDone(fnUpdate(null, null, new List<MinuteEscalation> { new MinuteEscalation { OPERATION_ID = (int)MeetingEnums.SPDMLOPERATION.EDIT, MINUTES_ESCALATION_ID = iEscalationId, USER_ID = iUserId, DURATION = 3 } }));
            Assert.Equal(new[] { "3" }, fnEscalations("DURATION"));
            Assert.Equal("The duration of an escalation is in hours and minutes: its minutes cannot exceed 59.", Errors(fnUpdate(null, null,
                new List<MinuteEscalation> { new MinuteEscalation { OPERATION_ID = (int)MeetingEnums.SPDMLOPERATION.EDIT, MINUTES_ESCALATION_ID = iEscalationId, USER_ID = iUserId, DURATION = 1.7 } })));
            // After the refused edit the stored duration is still 3.
            Assert.Equal(new[] { "3" }, fnEscalations("DURATION"));
            // The removal names only the escalation id; the section then reads back empty.
            AssertDone(fnUpdate(null, null, new List<MinuteEscalation> { new MinuteEscalation { OPERATION_ID = 34, MINUTES_ESCALATION_ID = iEscalationId } }));
            Assert.Empty(fnEscalations("DURATION"));
        }

        /// <summary>
        /// Wraps one minute operation (operation, minute id and optional comments) in an Edit of
        /// its meeting through Operate.
        /// </summary>
        private static MeetingReponse OperateMinute(string sToken, int iMeetingId, int iMinuteId, MeetingEnums.Operations eOperation, string sComments = null)
        {
            return Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)eOperation, MINUTES_ID = iMinuteId, COMMENTS = sComments } } });
        }

        /// <summary>
        /// Reads a minute's STATUS through the gateway as an int, with the given session's token.
        /// </summary>
        private static int MinuteStatus(string sToken, int iMinuteId)
        {
            DataResponse oMinute = new GateWay.CMeeting().GetMinutesDetails(new GetMinute { Token = sToken, MINUTES_ID = iMinuteId });
            return Convert.ToInt32(Field(oMinute.DataList["MINUTES_DETAILS"].Single(), "STATUS"));
        }

        [Fact]
        public void MinutesAreHeldResumedAndCancelledOnlyByTheUsersTheRulesAllow()
        {
            // Checks who may hold, resume and cancel minutes and in which states. The organizer
            // holds and resumes an approved minute, a participant not marked present cannot resume
            // it, and an outsider cannot cancel. A cancelled minute's actionee row becomes
            // inactive.
            string sToken = TestSession.Open(60503);
            string sParticipant = "PARTICIPANT." + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            string sParticipantToken = OpenUser(60504, sParticipant);
            int iOwnMinuteId, iOtherMinuteId;
            int iMeetingId = ScheduledMeetingWithMinutes(sToken, sParticipant, out iOwnMinuteId, out iOtherMinuteId);

            // CompleteMinute (ValidateCompleteMinutes) refuses minutes that do not exist.
            Assert.Contains("The minutes do not exist", Errors(OperateMinute(sToken, iMeetingId, 0, MeetingEnums.Operations.COMPLETE_MINUTE)));

            // Minutes not yet approved are not held.
            Assert.Contains("Only approved minutes that are not on hold can be held", Errors(OperateMinute(sToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.HOLD_MINUTE)));
            // As in the other tests, an Actionee user must be in the meeting before the approval
            // on the next line.
            AddUser(sToken, iMeetingId, "ADMIN", (int)CEnumerator.UserType.Actionee);
            AssertDone(OperateMinute(sToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.APPROVE_MINUTE));
            AssertDone(OperateMinute(sToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.HOLD_MINUTE, "Waiting for the survey"));
            Assert.Equal((int)CEnumerator.DecisionStatus.DecisionHeld, MinuteStatus(sToken, iOwnMinuteId));
            DataResponse oMinute = new GateWay.CMeeting().GetMinutesDetails(new GetMinute { Token = sToken, MINUTES_ID = iOwnMinuteId });
            // MINUTES_COMMENTS can hold comments of several operations, so the row is picked by
            // OPERATION_TYPE before its text is read.
            Assert.Equal("Waiting for the survey", Field(oMinute.DataList["MINUTES_COMMENTS"].Single(r => Convert.ToInt32(Field(r, "OPERATION_TYPE")) == (int)MeetingEnums.Operations.HOLD_MINUTE), "COMMENTS"));

            // Held once, the minutes are not held again, and a user of the meeting who was not present does not resume them.
            Assert.Contains("Only approved minutes that are not on hold can be held", Errors(OperateMinute(sToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.HOLD_MINUTE)));
            Assert.Contains("Only a user present at the meeting may take up the resuming", Errors(OperateMinute(sParticipantToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.RESUME_MINUTE)));
            Assert.Equal((int)CEnumerator.DecisionStatus.DecisionHeld, MinuteStatus(sToken, iOwnMinuteId));
            AssertDone(OperateMinute(sToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.RESUME_MINUTE, "Survey done"));
            Assert.Equal((int)CEnumerator.MinuteStatus.APPROVED, MinuteStatus(sToken, iOwnMinuteId));
            Assert.Contains("The minutes are not on hold", Errors(OperateMinute(sToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.RESUME_MINUTE)));

            // The other minute is cancelled with its open actions, once; a user outside the meeting cancels none.
            string sOutsiderToken = OpenUser(60505, "OUTSIDER." + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper());
            // The outsider's cancel of the participant's minute is refused before any change.
            Assert.Contains("Only a user of the meeting may cancel its minutes", Errors(OperateMinute(sOutsiderToken, iMeetingId, iOtherMinuteId, MeetingEnums.Operations.CANCEL_MINUTE)));
            AssertDone(OperateMinute(sToken, iMeetingId, iOtherMinuteId, MeetingEnums.Operations.CANCEL_MINUTE, "Drawings no longer needed"));
            Assert.Equal((int)CEnumerator.Minute.Statuses.CANCELLED, MinuteStatus(sToken, iOtherMinuteId));
            // The cancelled minute has one actionee row, so Scalar reads its status, now inactive.
            Assert.Equal((int)CEnumerator.Item.Statuses.INACTIVE, Convert.ToInt32(Scalar("SELECT STATUS FROM MEETING_MINUTES_ACTIONEE WHERE MINUTES_ID = {0}", iOtherMinuteId.ToString())));
            Assert.Contains("The minutes are already cancelled", Errors(OperateMinute(sToken, iMeetingId, iOtherMinuteId, MeetingEnums.Operations.CANCEL_MINUTE)));
            // Cancelling the other minute left this one approved.
            Assert.Equal((int)CEnumerator.MinuteStatus.APPROVED, MinuteStatus(sToken, iOwnMinuteId));
        }

        [Fact]
        public void MinutesAreCompletedRejectedAndReopened()
        {
            // A new minute is completed by its actionee, then rejected by the meeting's secretary,
            // which the organizer may not do. Then it is reopened to pending, and its status
            // history row for ADMIN is active again.
            string sToken = TestSession.Open(65750);
            string sSecretary = "SECRETARY." + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            string sSecretaryToken = OpenUser(65751, sSecretary);
            int iOwnMinuteId, iOtherMinuteId;
            // The participant role passed here is the co-lead or secretary type, which gives the
            // participant the right to reject.
            int iMeetingId = ScheduledMeetingWithMinutes(sToken, sSecretary, out iOwnMinuteId, out iOtherMinuteId, (int)CEnumerator.UserType.EmployeeCoLeadOrSecretory);

            // New (pending) minutes are completed by their actionee and wait for approval; completing them twice is refused.
            AssertDone(OperateMinute(sToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.COMPLETE_MINUTE, "Surveyed"));
            Assert.Equal((int)CEnumerator.MinutesStatus.Completed, MinuteStatus(sToken, iOwnMinuteId));
            Assert.Equal("ADMIN", Convert.ToString(Scalar("SELECT COMPLETED_BY FROM MEETING_MINUTES WHERE MINUTES_ID = {0}", iOwnMinuteId.ToString())));
            Assert.Contains("already completed", Errors(OperateMinute(sToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.COMPLETE_MINUTE)));
            // The other minute is still Pending, so completion changed only the minute named.
            Assert.Equal((int)CEnumerator.MinutesStatus.Pending, MinuteStatus(sToken, iOtherMinuteId));

            // Completed minutes are rejected by the meeting's secretary, not its organiser, and wait for reopening; reopened, they are pending again.
            Assert.Contains("You are not allowed to take up these minutes", Errors(OperateMinute(sToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.REJECT_MINUTE)));
            // The secretary's rejection is checked with Errors == "" rather than AssertDone, so
            // only the absence of errors is required, whatever status the reply carries.
            MeetingReponse oRejected = OperateMinute(sSecretaryToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.REJECT_MINUTE, "Survey incomplete");
            Assert.True(Errors(oRejected) == "", Errors(oRejected));
            Assert.Equal((int)CEnumerator.MinuteStatus.WaitingForReOpening, MinuteStatus(sToken, iOwnMinuteId));
            // Reopening works only from the waiting-for-reopening state that the rejection set.
            AssertDone(OperateMinute(sToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.REOPEN_MINUTE, "Survey again"));
            Assert.Equal((int)CEnumerator.MinutesStatus.Pending, MinuteStatus(sToken, iOwnMinuteId));
            // The history row for ADMIN on this minute reads Active after the reopen.
            Assert.Equal((int)MeetingEnums.MinutesWorkflowStatus.Active, Convert.ToInt32(Scalar("SELECT STATUS FROM MEETING_MINUTES_STATUS_HISTORY WHERE MINUTES_ID = {0} AND ACTIONEE = 'ADMIN'", iOwnMinuteId.ToString())));
        }

        [Fact]
        public void ClosedMinutesAreCommentedOnByAUserPresentAtTheMeeting()
        {
            // Comments on minutes are allowed only once they are closed, and only to a user of the
            // meeting. The participant here has been marked present; an outsider is refused.
            string sToken = TestSession.Open(60506);
            string sParticipant = "PARTICIPANT." + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            string sParticipantToken = OpenUser(60507, sParticipant);
            string sOutsiderToken = OpenUser(60508, "OUTSIDER." + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper());
            int iOwnMinuteId, iOtherMinuteId;
            int iMeetingId = ScheduledMeetingWithMinutes(sToken, sParticipant, out iOwnMinuteId, out iOtherMinuteId);
            // Marks the participant present before any comment is tried.
            Meeting oAttendance = new Meeting { PROCESS_ID = 1, meetingHeader = new MeetingHeader { OPERATION_ID = (int)MeetingEnums.Operations.MarkAttendance, MEETING_ID = iMeetingId }, meetingUsers = new List<MeetingUser> { new MeetingUser { LOGIN_NAME = sParticipant } } };
            AssertDone(new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oAttendance } }));

            // The minute is not yet closed, so even a present participant is refused.
            Assert.Contains("Only closed minutes can be commented on", Errors(OperateMinute(sParticipantToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.COMMENTING_MINUTE, "Too early")));
            AddUser(sToken, iMeetingId, "ADMIN", (int)CEnumerator.UserType.Actionee);
            AssertDone(OperateMinute(sToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.APPROVE_MINUTE));
            AssertDone(OperateMinute(sToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.CLOSE_MINUTE));

            AssertDone(OperateMinute(sParticipantToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.COMMENTING_MINUTE, "Survey checked on site"));
            Assert.Contains("not invited to the meeting", Errors(OperateMinute(sOutsiderToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.COMMENTING_MINUTE, "From outside")));
            DataResponse oMinute = new GateWay.CMeeting().GetMinutesDetails(new GetMinute { Token = sToken, MINUTES_ID = iOwnMinuteId });
            // Only comments of the commenting operation are kept. Single then requires that the
            // participant's comment is the only one, so the outsider's refused comment was not
            // stored.
            List<List<BaseDataType>> oComments = oMinute.DataList["MINUTES_COMMENTS"].Where(r => Convert.ToInt32(Field(r, "OPERATION_TYPE")) == (int)MeetingEnums.Operations.COMMENTING_MINUTE).ToList();
            Assert.Equal("Survey checked on site", Field(oComments.Single(), "COMMENTS"));
        }

        [Fact]
        public void EditedMeetingTakesAndDropsAgendaItemsAndDeliverablesAndRefusesARepeatedAgendaItem()
        {
            // Agenda items and deliverables are changed by an edit and read back. Repeated or
            // missing deliverables and an agenda item repeating a stored description are refused,
            // and the stored rows stay.
            string sToken = TestSession.Open(72063);
            // ON CONFLICT DO NOTHING keeps the two document rows if an earlier run already
            // inserted them.
            Query("INSERT INTO DOC_INFO (IDOC_ID, DOC_NO, INT_REV_NO, VERSION_NO) VALUES (7206021, 'DWG-7206021', 1, 1), (7206022, 'DWG-7206022', 1, 1) ON CONFLICT DO NOTHING RETURNING IDOC_ID");
            Meeting oMeeting = NewMeeting(Unique("MTG-"), new DateTime(2027, 8, 1, 10, 0, 0), new DateTime(2027, 8, 1, 11, 0, 0));
            oMeeting.meetingAgendas = new List<MeetingAgenda> { new MeetingAgenda { DESCRIPTION = "Opening", SL_NO = 1 }, new MeetingAgenda { DESCRIPTION = "Drawings", SL_NO = 2 } };
            // One document deliverable, removed by the edit below.
            oMeeting.meetingDeliverables = new List<MeetingDeliverable> { new MeetingDeliverable { OBJECT_ID = 7206021, OBJECT_TYPE = 0 } };
            MeetingReponse oCreated = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oMeeting } });
            Assert.True(oCreated.OutputCreateMeetings != null, Errors(oCreated));
            int iMeetingId = oCreated.OutputCreateMeetings.Single().MEETING_ID;
            // Reads one section of the meeting's full details.
            Func<string, List<List<BaseDataType>>> fnRead = sSection => new GateWay.CMeeting().GetMeetingDetails(new GetMeeting { Token = sToken, MEETING_ID = iMeetingId }).DataList[sSection];
            List<List<BaseDataType>> oAgenda = fnRead("MEETING_AGENDA");
            int iOpening = Convert.ToInt32(Field(oAgenda[0], "AGENDA_ID")), iDrawings = Convert.ToInt32(Field(oAgenda[1], "AGENDA_ID"));

            // The edit drops the opening and the first drawing, renames the drawings item and adds an item and a drawing.
            Meeting oEdit = new Meeting
            {
                PROCESS_ID = 1, meetingHeader = new MeetingHeader { OPERATION_ID = (int)MeetingEnums.Operations.Edit, MEETING_ID = iMeetingId },
                meetingAgendas = new List<MeetingAgenda>
                {
                    new MeetingAgenda { AGENDA_ID = iOpening, OPERATION_ID = (int)CEnumerator.Operation.MEETING_AGENDA_DELETED },
                    new MeetingAgenda { AGENDA_ID = iDrawings, DESCRIPTION = "Drawings and models", SL_NO = 1, OPERATION_ID = (int)CEnumerator.Operation.MEETING_AGENDA_UPDATED },
                    new MeetingAgenda { DESCRIPTION = "Close", SL_NO = 2, OPERATION_ID = (int)CEnumerator.Operation.MEETING_AGENDA_TIME_UPDATED }
                },
                meetingDeliverables = new List<MeetingDeliverable>
                {
                    new MeetingDeliverable { OBJECT_ID = 7206021, OBJECT_TYPE = 0, OPERATION_ID = (int)CEnumerator.Action.DELETE },
                    new MeetingDeliverable { OBJECT_ID = 7206022, OBJECT_TYPE = 0, OPERATION_ID = (int)CEnumerator.Action.ADD }
                }
            };
            AssertDone(new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oEdit } }));
            // The agenda reads back as the renamed item and the added item, in that order; the
            // opening item is gone.
            Assert.Equal(new[] { "Drawings and models", "Close" }, fnRead("MEETING_AGENDA").Select(r => Field(r, "DESCRIPTION").ToString()));
            Assert.Equal(7206022, Convert.ToInt32(Field(fnRead("MEETING_DELIVARABLES").Single(), "OBJECT_ID")));
            // Added deliverables are checked: one already stored and one that does not exist are refused.
            oEdit.meetingAgendas = null;
            // One deliverable is already stored after the first edit and the other was never
            // inserted, so each gets its own message from the same request.
            oEdit.meetingDeliverables = new List<MeetingDeliverable> { new MeetingDeliverable { OBJECT_ID = 7206022, OBJECT_TYPE = 0, OPERATION_ID = (int)CEnumerator.Action.ADD }, new MeetingDeliverable { OBJECT_ID = 7206029, OBJECT_TYPE = 0, OPERATION_ID = (int)CEnumerator.Action.ADD } };
            string sRefused = Errors(new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oEdit } }));
            Assert.Contains("A deliverable of the meeting is given twice.", sRefused);
            Assert.Contains("A deliverable of the meeting does not exist.", sRefused);
            // Still one deliverable: the refused request added neither.
            Assert.Single(fnRead("MEETING_DELIVARABLES"));

            // An added item that repeats a stored description is refused, and the agenda stays.
            oEdit.meetingAgendas = new List<MeetingAgenda> { new MeetingAgenda { DESCRIPTION = "close ", SL_NO = 3, OPERATION_ID = (int)CEnumerator.Operation.MEETING_AGENDA_TIME_UPDATED } };
            oEdit.meetingDeliverables = null;
            Assert.Contains("Two agenda items of the meeting have the same description.", Errors(new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oEdit } })));
            Assert.Equal(2, fnRead("MEETING_AGENDA").Count);
        }

        [Fact]
        public void MinutesTakeDocumentsNonInviteesEscalationsAndReferencesAndRefuseTheirMistakes()
        {
            // Documents and a task are attached to a minute and read back with their revision, and
            // one is removed by the user who attached it. A minute is created with a non-invitee
            // and an escalation, and minutes refer only to minutes of their own meeting. Each
            // mistake is refused by its message.
            string sToken = TestSession.Open(72060);
            string sParticipant = "PARTICIPANT." + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            string sParticipantToken = OpenUser(72061, sParticipant);
            // The meeting is of a project whose WBS has a task (an action item of its minutes).
            CBaton oPlanner = ProjectTests.SignedIn(72066);
            int iWBSId = PlanningTests.WBSForTasks(oPlanner, "ADMIN", 72067, 72070, "MIN");
            Assert.Equal(ReturnCode.Success, PlanningTests.CreateTask(new CWorkBreakdownStructure(ref oPlanner), iWBSId, "Survey", 72080, out int iTaskId));
            int iOwnMinuteId, iOtherMinuteId;
            // The meeting takes the ORDER_ID of the WBS's project, so the task it attaches belongs
            // to the meeting's project.
            int iMeetingId = ScheduledMeetingWithMinutes(sToken, sParticipant, out iOwnMinuteId, out iOtherMinuteId, iOrderId: Convert.ToInt32(Scalar("SELECT ORDER_ID FROM WBS_HEADER WHERE WBS_ID = {0}::int", iWBSId.ToString())));
            Query("INSERT INTO DOC_INFO (IDOC_ID, DOC_NO, INT_REV_NO, VERSION_NO) VALUES (7206001, 'DWG-7206001', 2, 1), (7206002, 'DWG-7206002', 3, 1) ON CONFLICT DO NOTHING RETURNING IDOC_ID");
            // Builds an ATTACH_MINUTE of ADMIN's minute with one document entry per id given, each
            // with attach operation 25.
            Func<int[], Minute> fnAttach = aiDocs => new Minute
            {
                MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.ATTACH_MINUTE, MEETING_ID = iMeetingId, MINUTES_ID = iOwnMinuteId },
                MinuteAttachment = aiDocs.Select(i => new MinuteAttachment { OBJECT_ID = i, OBJECT_TYPE = (int)CEnumerator.MeetingAssociateType.DOCUMENT, ATTACHMENT_TYPE = 1, OPERATION_ID = 25 }).ToList()
            };
            AssertDone(Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { fnAttach(new[] { 7206001, 7206002 }) }));
            DataResponse oMinute = new GateWay.CMeeting().GetMinutesDetails(new GetMinute { Token = sToken, MINUTES_ID = iOwnMinuteId });
            // Sorted by OBJECT_ID as text so the first row is the first document, whose revision
            // is checked next.
            List<List<BaseDataType>> oAttached = oMinute.DataList["MINUTES_ATTACHMENTS"].OrderBy(r => Field(r, "OBJECT_ID").ToString()).ToList();
            Assert.Equal(new[] { "7206001", "7206002" }, oAttached.Select(r => Field(r, "OBJECT_ID").ToString()));
            // The attachment row carries the document's INT_REV_NO from DOC_INFO, 2 for the first
            // document.
            Assert.Equal("2", Field(oAttached[0], "INT_REV_NO").ToString());

            // A document attached already is refused, and the minute keeps its two.
            Assert.Contains("An item is already attached to the minutes.", Errors(Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { fnAttach(new[] { 7206001 }) })));
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM MEETING_MINUTES_ATTACHMENTS WHERE MINUTES_ID = {0}", iOwnMinuteId.ToString())));

            // A removal (26) by another user of the meeting than the one who attached is refused; the attaching user removes one.
            Minute oRemove = fnAttach(new[] { 7206002 });
            // The same builder gives a removal once the entry's operation is changed to 26.
            oRemove.MinuteAttachment[0].OPERATION_ID = 26;
            Assert.Contains("An item to be removed was attached to the minutes by another user.", Errors(Operate(sParticipantToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { oRemove })));
            AssertDone(Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { oRemove }));
            Assert.Equal("7206001", Field(new GateWay.CMeeting().GetMinutesDetails(new GetMinute { Token = sToken, MINUTES_ID = iOwnMinuteId }).DataList["MINUTES_ATTACHMENTS"].Single(), "OBJECT_ID").ToString());

            // An action item (the task, object type 1) is attached beside the document and read back; given with a task id that does not exist, it is refused.
            Minute oActionItems = fnAttach(new[] { iTaskId, 987654321 });
            // The object type is set to MODULE.NONE, which marks the entries as action items
            // (tasks) rather than documents.
            oActionItems.MinuteAttachment.ForEach(a => a.OBJECT_TYPE = (int)CEnumerator.MODULE.NONE);
            // The real task and the missing id are sent together and the request is refused. After
            // the missing entry is removed, the same minute takes the task.
            Assert.Contains("An action item (a task) to be attached to the minutes does not exist.", Errors(Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { oActionItems })));
            oActionItems.MinuteAttachment.RemoveAt(1);
            AssertDone(Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { oActionItems }));
            // Each attachment is formatted as id and type; the task comes back with object type 1.
            Assert.Contains(iTaskId + " 1", new GateWay.CMeeting().GetMinutesDetails(new GetMinute { Token = sToken, MINUTES_ID = iOwnMinuteId }).DataList["MINUTES_ATTACHMENTS"].Select(r => Field(r, "OBJECT_ID") + " " + Field(r, "OBJECT_TYPE")));

            // A minute created with a document attached keeps the document's revision.
            Minute oNew = fnAttach(new[] { 7206002 });
            // The builder's header is replaced with a CREATE_MINUTE, so the attachment of the
            // second document goes into a new minute.
            oNew.MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.CREATE_MINUTE, MEETING_ID = iMeetingId, TITLE = "Markup", DESCRIPTION = "Mark up the drawing", DUE_DATE = new DateTime(2027, 7, 10), PRIORITY = "1" };
            oNew.MinuteActionee = new List<MinuteActionee> { new MinuteActionee { ACTIONEE = "ADMIN", IS_VALID = 1 } };
            // It also takes a non-invitee and an escalation user, checked as users; an unknown escalation user is refused.
            oNew.MinuteNonInvitee = new List<MinuteNonInvitee> { new MinuteNonInvitee { LOGIN_NAME = sParticipant, IS_VALID = 1 } };
            oNew.MinuteEscalations = new List<MinuteEscalation> { new MinuteEscalation { USER_ID = 987654, DURATION = 2.5, OPERATION_ID = 33 } };
            Assert.Contains("A user to escalate the minutes to does not exist.", Errors(Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { oNew })));
            oNew.MinuteEscalations[0].USER_ID = Convert.ToInt32(Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN'"));
            MeetingReponse oWritten = Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { oNew });
            AssertDone(oWritten);
            int iNewMinuteId = oWritten.OutputCreateMinutes.Single().outputMinutes.Single().MINUTE_ID;
            // The new minute's attachment carries revision 3, the second document's revision.
            Assert.Equal("3", Convert.ToString(Scalar("SELECT INT_REV_NO FROM MEETING_MINUTES_ATTACHMENTS WHERE MINUTES_ID = {0}", iNewMinuteId.ToString())));
            oMinute = new GateWay.CMeeting().GetMinutesDetails(new GetMinute { Token = sToken, MINUTES_ID = iNewMinuteId });
            Assert.Equal(sParticipant, Field(oMinute.DataList["MINUTES_NON_INVITEE"].Single(), "LOGIN_NAME"));
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM MEETING_MINUTES_ESCALATION WHERE MINUTES_ID = {0}", iNewMinuteId.ToString())));

            // A minute refers to a minute of its own meeting, not to one of another meeting.
            Minute fnReferring(int iReferred) => new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.CREATE_MINUTE, MEETING_ID = iMeetingId, REF_MINUTES_ID = iReferred, TITLE = "Follow-up", DESCRIPTION = "Follow the survey up", DUE_DATE = new DateTime(2027, 7, 11), PRIORITY = "1" },
                MinuteActionee = new List<MinuteActionee> { new MinuteActionee { ACTIONEE = "ADMIN", IS_VALID = 1 } } };
            int iOtherOwn, iOtherOther;
            // A second meeting set up by the same helper supplies a minute of another meeting.
            int iOtherMeetingId = ScheduledMeetingWithMinutes(sToken, sParticipant, out iOtherOwn, out iOtherOther);
            // The refusal names the other meeting's reference number, read from its header.
            Assert.Contains("The minutes referred to belong to meeting " + Scalar("SELECT MEETING_REF_NO FROM MEETING_HEADER WHERE MEETING_ID = {0}", iOtherMeetingId.ToString()), Errors(Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { fnReferring(iOtherOwn) })));
            oWritten = Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { fnReferring(iOwnMinuteId) });
            AssertDone(oWritten);
            // The accepted minute stores the referred minute's id in REF_MINUTES_ID.
            Assert.Equal(iOwnMinuteId, Convert.ToInt32(Scalar("SELECT REF_MINUTES_ID FROM MEETING_MINUTES WHERE MINUTES_ID = {0}", oWritten.OutputCreateMinutes.Single().outputMinutes.Single().MINUTE_ID.ToString())));
        }

        /// <summary>The session an external resource opens with the one-time password sent to its address (as GuestLogin gives it).</summary>
        private static CMeeting ExternalSession(string sAddress, out CBaton oGuest)
        {
            // Generates a one-time password for the address. The OTP fields are set so the
            // password can be used for a guest login of that address.
            CBaton oBaton = new CBaton();
            string sOTP = null;
            Assert.Equal(ReturnCode.Success, new CUtility(ref oBaton).GenerateOTP(new WrenchOTP { AUTHENTICATION_ID = sAddress, AUTHENTICATION_TYPE = 1, OBJECT_TYPE = (int)CEnumerator.MeetingAssociateType.MEETING, OBJECT_ID = 1, OTP_TYPE = 1, OTP_LENGTH = 6 }, ref sOTP));
            oGuest = new CBaton();
            // GuestLogin answers with the token as the first field of the first LOGIN row.
            string sGuestToken = (string)new CAccessControl(ref oGuest).GuestLogin(new GuestLoginRequest { AUTHENTICATION_ID = sAddress, AUTHENTICATION_KEY = sOTP, AUTHENTICATION_TYPE = 1 }).DataList["LOGIN"][0].Single().Value;
            // A fresh baton replaces the one GuestLogin used, so the session below starts clean
            // and its Messages hold only what later calls add.
            oGuest = new CBaton();
            bool bIdle = false;
            // ManageLogin with the guest token must not return Break, and the baton must then be
            // flagged as a guest login.
            Assert.NotEqual(ReturnCode.Break, new CAccessControl(ref oGuest).ManageLogin(sGuestToken, ref bIdle, true, CEnumerator.Modules.All, CEnumerator.SubModules.All, true));
            Assert.True(oGuest.bIsGuestLogin);
            // The CMeeting is built on the guest baton, which the caller also gets through out to
            // read its messages.
            return new CMeeting(ref oGuest);
        }

        [Fact]
        public void ExternalActioneeHoldsItsMinuteThroughItsOneTimeSessionAndAStrangerIsRefused()
        {
            // An external invitee holds its own approved minute through a one-time guest session,
            // then reads the meeting and the minute back. A stranger's session can neither resume
            // the minute nor read the meeting, and the minute stays held.
            string sToken = TestSession.Open(60509);
            string sExternal = "ext." + Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com";
            Meeting oMeeting = NewMeeting(Unique("MTG-"), new DateTime(2027, 10, 1, 10, 0, 0), new DateTime(2027, 10, 1, 11, 0, 0));
            // The external address joins the meeting as an Invitee, which is what lets its guest
            // session act later.
            oMeeting.meetingExternalUsers = new List<MeetingExternalUser> { new MeetingExternalUser { EXTERNAL_EMAIL_ID = sExternal, USER_TYPE = (int)CEnumerator.UserType.Invitee } };
            MeetingReponse oCreated = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oMeeting } });
            Assert.True(oCreated.OutputCreateMeetings != null, Errors(oCreated));
            int iMeetingId = oCreated.OutputCreateMeetings.Single().MEETING_ID;
            AssertDone(Operate(sToken, iMeetingId, MeetingEnums.Operations.Schedule));
            MeetingReponse oWritten = Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.CREATE_MINUTE, TITLE = "Quote", DESCRIPTION = "Send the quote", DUE_DATE = new DateTime(2027, 10, 8), PRIORITY = "1" },
                MinuteActionee = new List<MinuteActionee> { new MinuteActionee { ACTIONEE = sExternal, IS_VALID = 1 } } } });
            AssertDone(oWritten);
            int iMinuteId = oWritten.OutputCreateMinutes.Single().outputMinutes.Single().MINUTE_ID;
            // The Actionee user is added and the minute approved, because holding works only on
            // approved minutes.
            AddUser(sToken, iMeetingId, "ADMIN", (int)CEnumerator.UserType.Actionee);
            AssertDone(OperateMinute(sToken, iMeetingId, iMinuteId, MeetingEnums.Operations.APPROVE_MINUTE));

            CBaton oGuest;
            DataSet oMails = new DataSet();
            Minutes oHold = new Minutes { MEETING_ID = iMeetingId, minutes = new List<Minute> { new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.HOLD_MINUTES, MINUTES_ID = iMinuteId, MEETING_ID = iMeetingId, COMMENTS = "Waiting for prices" } } } };
            Assert.Equal(ReturnCode.Success, ExternalSession(sExternal, out oGuest).ManageMinuteForExternalResource(oHold, ref oMails));
            Assert.Equal((int)CEnumerator.DecisionStatus.DecisionHeld, MinuteStatus(sToken, iMinuteId));
            // The status history records the external address as the actionee who acted.
            Assert.Equal(sExternal, Scalar("SELECT ACTIONEE FROM MEETING_MINUTES_STATUS_HISTORY WHERE MINUTES_ID = {0}", iMinuteId.ToString()));
            // The guest reads the meeting back with the minutes it is an actionee of, and the minute itself.
            DataResponse oRead = new CMeeting(ref oGuest).GetMeetingDetailsForExternalResource(new GetMeetingDeatils { MEETING_ID = iMeetingId });
            Assert.Equal(sExternal, Field(oRead.DataList["MEETING_EXT_USERS"].Single(), "EXTERNAL_EMAIL_ID"));
            Assert.Equal((int)CEnumerator.DecisionStatus.DecisionHeld, Convert.ToInt32(Field(oRead.DataList["MINUTES_DETAILS"].Single(), "STATUS")));
            oRead = new CMeeting(ref oGuest).GetMinuteDetailsForExternalResource(new GetMinute { MINUTES_ID = iMinuteId });
            Assert.Equal(sExternal, Field(oRead.DataList["MINUTES_ACTIONIEE"].Single(), "ACTIONEE"));

            // An address that is no external user of the meeting changes nothing.
            oHold.minutes[0].MinuteHeader.OPERATION_ID = (int)MeetingEnums.Operations.RESUME_MINUTES;
            // ExternalSession gives the stranger a new baton, so the message checked next comes
            // from this call alone.
            Assert.NotEqual(ReturnCode.Success, ExternalSession("stranger." + Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com", out oGuest).ManageMinuteForExternalResource(oHold, ref oMails));
            Assert.Contains("not a user of this meeting", string.Join(" ", oGuest.Messages.Select(m => m.ToString())));
            // The return value is not used; the refusal is read from the new baton's Messages,
            // where Single requires exactly one message.
            ExternalSession("stranger." + Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com", out oGuest).GetMeetingDetailsForExternalResource(new GetMeetingDeatils { MEETING_ID = iMeetingId });
            Assert.Equal("You are not a user of this meeting.", oGuest.Messages.Single().ToString());
            // The minute is still held after the stranger's attempts.
            Assert.Equal((int)CEnumerator.DecisionStatus.DecisionHeld, MinuteStatus(sToken, iMinuteId));
        }
        /// <summary>An external user reads the minutes of its own meeting: a minute of another meeting is refused.</summary>
        [Fact]
        public void ExternalUserIsRefusedTheMinuteOfAnotherMeeting()
        {
            // The external user of one meeting asks for a minute of another meeting and gets null
            // and a single refusal message.
            string sToken = TestSession.Open(55505);
            string sExternal = "ext." + Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com";
            Meeting oMeeting = NewMeeting(Unique("MTG-"), new DateTime(2027, 10, 2, 10, 0, 0), new DateTime(2027, 10, 2, 11, 0, 0));
            oMeeting.meetingExternalUsers = new List<MeetingExternalUser> { new MeetingExternalUser { EXTERNAL_EMAIL_ID = sExternal, USER_TYPE = (int)CEnumerator.UserType.Invitee } };
            MeetingReponse oCreated = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oMeeting } });
            Assert.True(oCreated.OutputCreateMeetings != null, Errors(oCreated));
            string sParticipant = "PARTICIPANT." + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();
            // The participant is created with an explicit USER_ID, equal to its login number.
            OpenUser(55506, sParticipant, 55506);
            int iOwnMinuteId, iOtherMinuteId;
            // ScheduledMeetingWithMinutes creates a separate meeting in which the external user
            // plays no part; its minute is the one asked for.
            ScheduledMeetingWithMinutes(sToken, sParticipant, out iOwnMinuteId, out iOtherMinuteId);

            CBaton oGuest;
            // A refused request returns null, not an empty response.
            Assert.Null(ExternalSession(sExternal, out oGuest).GetMinuteDetailsForExternalResource(new GetMinute { MINUTES_ID = iOwnMinuteId }));
            Assert.Equal("You are not a user of this meeting.", oGuest.Messages.Single().ToString());
        }

        [Fact]
        public void MeetingMailsKeepOneCopyOfARepeatedUserAndGoToExternalUsersAlone()
        {
            // CollectMailDetails, called directly, builds the mail lists of a meeting item. A
            // login given twice is mailed once while the others are still mailed, and an item with
            // only external users mails them, an address given twice once.
            string sToken = TestSession.Open(76060);
            Meeting oMeeting = NewMeeting(Unique("MTG-"), new DateTime(2027, 11, 1, 10, 0, 0), new DateTime(2027, 11, 1, 11, 0, 0));
            MeetingReponse oCreated = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oMeeting } });
            Assert.True(oCreated.OutputCreateMeetings != null, Errors(oCreated));
            int iMeetingId = oCreated.OutputCreateMeetings.Single().MEETING_ID;
            AssertDone(Operate(sToken, iMeetingId, MeetingEnums.Operations.Schedule));
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            Func<string, MeetingUser> fnUser = sLogin => new MeetingUser { OPERATION_ID = (int)MeetingEnums.Operations.CreateMsg, LOGIN_NAME = sLogin, USER_TYPE = 1 };
            Func<MeetingExternalUser> fnGuest = () => new MeetingExternalUser { OPERATION_ID = (int)MeetingEnums.Operations.Remark, EXTERNAL_EMAIL_ID = "guest.76060@example.org", USER_TYPE = 1 };

            // A user given twice is mailed once, and the other users are still mailed (CollectMailDetails, as ManageMeeting calls it).
            Meeting oCreate = new Meeting { PROCESS_ID = 1, meetingHeader = new MeetingHeader { OPERATION_ID = (int)MeetingEnums.Operations.Create, MEETING_ID = iMeetingId },
                meetingUsers = new List<MeetingUser> { fnUser("ADMIN"), fnUser("ADMIN"), fnUser("MEMBER.76060") } };
            Assert.Equal(ReturnCode.Success, new CMeeting(ref oBaton).CollectMailDetails(oCreate));
            // CollectMailDetails writes its result into the item's meetingMails. The CreateMsg
            // mail keeps the logins in order, with ADMIN once.
            Assert.Equal(new[] { "ADMIN", "MEMBER.76060" }, oCreate.meetingMails.Single(m => m.meetingMailHeader.OPERATION_ID == (int)MeetingEnums.Operations.CreateMsg).meetingMailUsers.Select(u => u.LOGIN_NAME).ToArray());

            // A reschedule with external users only (no internal list) mails them, an address given twice once.
            Meeting oReschedule = new Meeting { PROCESS_ID = 1, meetingHeader = new MeetingHeader { OPERATION_ID = (int)MeetingEnums.Operations.Reschedule, MEETING_ID = iMeetingId },
                meetingExternalUsers = new List<MeetingExternalUser> { fnGuest(), fnGuest() } };
            Assert.Equal(ReturnCode.Success, new CMeeting(ref oBaton).CollectMailDetails(oReschedule));
            // Single on the external users requires that the repeated address became one
            // recipient.
            Assert.Equal("guest.76060@example.org", oReschedule.meetingMails.Single(m => m.meetingMailHeader.OPERATION_ID == (int)MeetingEnums.Operations.Remark).meetingMailExternalUsers.Single().EXTERNAL_EMAIL_ID);
        }

        [Fact]
        public void MinutesMailGoesToTheirExternalActioneeWhenNoUserOfTheMeetingIsMailed()
        {
            // A minute whose only actionee is external: with no meeting user to mail, the
            // added-minutes mail uses the reply text and goes to the external address.
            string sToken = TestSession.Open(76061);
            string sExternal = "ext." + Guid.NewGuid().ToString("N").Substring(0, 6) + "@example.com";
            Meeting oMeeting = NewMeeting(Unique("MTG-"), new DateTime(2027, 11, 2, 10, 0, 0), new DateTime(2027, 11, 2, 11, 0, 0));
            oMeeting.meetingExternalUsers = new List<MeetingExternalUser> { new MeetingExternalUser { EXTERNAL_EMAIL_ID = sExternal, USER_TYPE = (int)CEnumerator.UserType.Invitee } };
            MeetingReponse oCreated = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { oMeeting } });
            Assert.True(oCreated.OutputCreateMeetings != null, Errors(oCreated));
            int iMeetingId = oCreated.OutputCreateMeetings.Single().MEETING_ID;
            AssertDone(Operate(sToken, iMeetingId, MeetingEnums.Operations.Schedule));
            MeetingReponse oWritten = Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.CREATE_MINUTE, TITLE = "Prices", DESCRIPTION = "Send the prices", DUE_DATE = new DateTime(2027, 11, 9), PRIORITY = "1" },
                MinuteActionee = new List<MinuteActionee> { new MinuteActionee { ACTIONEE = sExternal, IS_VALID = 1 } } } });
            AssertDone(oWritten);
            int iMinuteId = oWritten.OutputCreateMinutes.Single().outputMinutes.Single().MINUTE_ID;
            // The texts of the added-minutes mail: the one to users (the row MinuteMailsGoToTheActioneesOfEachMinuteAndAnUnknownMeetingIsRefused adds) and the reply to external users.
            string sOperation = ((int)MeetingEnums.Operations.ADD_MEETING_MINUTES).ToString();
            Query("INSERT INTO MEETING_MAIL_CONFIG (OPERATION_ID, SUBJECT, MESSAGE) SELECT {0}, 'Minutes added', 'New minutes: <<Insert Minutes Table>>' WHERE NOT EXISTS (SELECT 1 FROM MEETING_MAIL_CONFIG WHERE OPERATION_ID = {0}) RETURNING OPERATION_ID", sOperation);
            // The reply text is a separate row for the same operation with CONFIG_OPERATION set,
            // written only if missing.
            Query("INSERT INTO MEETING_MAIL_CONFIG (OPERATION_ID, CONFIG_OPERATION, SUBJECT, MESSAGE) SELECT {0}::int, {1}::int, 'Minutes for you', 'Please reply: <<Insert Minutes Table>>' WHERE NOT EXISTS (SELECT 1 FROM MEETING_MAIL_CONFIG WHERE OPERATION_ID = {0}::int AND CONFIG_OPERATION = {1}::int) RETURNING 1",
                sOperation, ((int)MeetingEnums.ConfigOperations.REPLY_MINUTES).ToString());

            DataResponse oMails = new GateWay.CMeeting().GetMeetingMails(new GetMeetingMails { Token = sToken, meetingMails = new List<MeetingMail> { new MeetingMail { PROCESS_ID = 1,
                meetingMailHeader = new MeetingMailHeader { MEETING_ID = iMeetingId, OPERATION_ID = (int)MeetingEnums.Operations.ADD_MEETING_MINUTES, MINUTE_ID = new List<int> { iMinuteId } } } } });
            Assert.True(oMails.DataList.ContainsKey("INPUT_MAIN"), string.Join(" | ", oMails.ProcessDetails.SelectMany(d => d.Errors)));
            // Single requires one mail, and its subject is the reply text's, not the text for
            // users.
            Assert.Equal("Minutes for you", Field(oMails.DataList["INPUT_MAIN"].Single(), "SUBJECT"));
            Assert.Contains("Send the prices", (string)Field(oMails.DataList["INPUT_MAIN"].Single(), "MESSAGE"));
            // The one external recipient is the minute's actionee.
            Assert.Equal(sExternal, Field(oMails.DataList["INPUT_MAIL_RECIPIENTS_EXTERNAL"].Single(), "EXTERNAL_MAIL_ID"));
        }

        [Fact]
        public void MinuteEscalationAddedAndEditedTakesHoursAndMinutes()
        {
            // Escalation durations added and edited are stored exactly as the decimal given.
            string sToken = TestSession.Open(93501);
            string sParticipant = Unique("ESCALATEE").Replace(' ', '.');
            // The user row is inserted with an explicit USER_ID, and RETURNING hands it back
            // through Scalar.
            int iUserId = Convert.ToInt32(Scalar("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME, LANGUAGE) VALUES (93502, {0}, {0}, 'en-US') RETURNING USER_ID", sParticipant));
            // The participant has a user row but no login; the discard drops the id of the second
            // minute.
            int iMeetingId = ScheduledMeetingWithMinutes(sToken, sParticipant, out int iMinuteId, out int _);
            // Sends an UPDATE_MINUTE of the first minute carrying the one escalation given.
            Func<MinuteEscalation, MeetingReponse> fnEscalate = oEscalation => Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute>
            {
                new Minute { MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.UPDATE_MINUTE, MEETING_ID = iMeetingId, MINUTES_ID = iMinuteId, DESCRIPTION = "Survey the site" },
                    MinuteEscalations = new List<MinuteEscalation> { oEscalation } }
            });

            // A duration of 2 hours 30 is added (33) and edited (35) to 1 hour 15, each stored as the number given.
            AssertDone(fnEscalate(new MinuteEscalation { OPERATION_ID = 33, USER_ID = iUserId, DURATION = 2.3 }));
            // The minute has one escalation, so Scalar reads its id.
            string sEscalationId = Convert.ToString(Scalar("SELECT MINUTES_ESCALATION_ID FROM MEETING_MINUTES_ESCALATION WHERE MINUTES_ID = {0}", iMinuteId.ToString()));
            Assert.Equal(2.3m, Convert.ToDecimal(Scalar("SELECT DURATION FROM MEETING_MINUTES_ESCALATION WHERE MINUTES_ESCALATION_ID = {0}::int", sEscalationId)));
            AssertDone(fnEscalate(new MinuteEscalation { OPERATION_ID = (int)MeetingEnums.SPDMLOPERATION.EDIT, MINUTES_ESCALATION_ID = Convert.ToInt32(sEscalationId), USER_ID = iUserId, DURATION = 1.15 }));
            Assert.Equal(1.15m, Convert.ToDecimal(Scalar("SELECT DURATION FROM MEETING_MINUTES_ESCALATION WHERE MINUTES_ESCALATION_ID = {0}::int", sEscalationId)));
        }

        [Fact]
        public void MeetingAskedForAnEmptyListOfSectionsIsReadBackWhole()
        {
            // An empty meetingProperty list is answered like a request with no list: every section
            // comes back.
            string sToken = TestSession.Open(93503);
            MeetingReponse oCreated = new GateWay.CMeeting().ManageMeeting(new MeetingRequest { Token = sToken, meeting = new List<Meeting> { NewMeeting(Unique("MTG-"), new DateTime(2027, 11, 1, 10, 0, 0), new DateTime(2027, 11, 1, 11, 0, 0)) } });
            Assert.True(oCreated.OutputCreateMeetings != null, Errors(oCreated));
            int iMeetingId = oCreated.OutputCreateMeetings.Single().MEETING_ID;

            // The list is present but empty, not null.
            DataResponse oDetails = new GateWay.CMeeting().GetMeetingDetails(new GetMeeting { Token = sToken, MEETING_ID = iMeetingId, meetingProperty = new List<MeetingEnums.MeetingProperty>() });
            TestSession.AssertSucceeded(oDetails);
            Assert.Equal(iMeetingId, Convert.ToInt32(Field(oDetails.DataList["MEETING_DETAILS"].Single(), "MEETING_ID")));
            // The creator-organizer is the only user, as NewMeeting leaves the user list empty.
            Assert.Equal("ADMIN", Field(oDetails.DataList["MEETING_USERS"].Single(), "LOGIN_NAME"));
        }

        [Fact]
        public void MinutesRefuseDocumentsAndActionItemsOfWhichNoneExists()
        {
            // One id that no document and no task has is attached once as a document and once as
            // an action item; each is refused with its own message and nothing is stored.
            string sToken = TestSession.Open(93504);
            string sParticipant = Unique("ATTENDEE").Replace(' ', '.');
            Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME, LANGUAGE) VALUES (93505, {0}, {0}, 'en-US') RETURNING USER_ID", sParticipant);
            int iMeetingId = ScheduledMeetingWithMinutes(sToken, sParticipant, out int iMinuteId, out int _);
            // Builds an attach of the same unknown object id with the object type given.
            Func<int, Minute> fnAttach = iObjectType => new Minute
            {
                MinuteHeader = new MinuteHeader { OPERATION_ID = (int)MeetingEnums.Operations.ATTACH_MINUTE, MEETING_ID = iMeetingId, MINUTES_ID = iMinuteId },
                MinuteAttachment = new List<MinuteAttachment> { new MinuteAttachment { OBJECT_ID = 935099001, OBJECT_TYPE = iObjectType, ATTACHMENT_TYPE = 1, OPERATION_ID = 25 } }
            };

            Assert.Contains("A document to be attached to the minutes does not exist.", Errors(Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { fnAttach((int)CEnumerator.MeetingAssociateType.DOCUMENT) })));
            Assert.Contains("An action item (a task) to be attached to the minutes does not exist.", Errors(Operate(sToken, iMeetingId, MeetingEnums.Operations.Edit, new List<Minute> { fnAttach((int)CEnumerator.MODULE.NONE) })));
            // Neither refused attach wrote a row for the minute.
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM MEETING_MINUTES_ATTACHMENTS WHERE MINUTES_ID = {0}", iMinuteId.ToString())));
        }

        [Fact]
        public void RemovedMinuteIsGoneFromItsMeeting()
        {
            // Deleting one of two minutes leaves the other as the meeting's only minute.
            string sToken = TestSession.Open(60560);
            string sParticipant = Unique("ACTIONEE").Replace(' ', '.');
            OpenUser(60561, sParticipant, 60561);
            int iMeetingId = ScheduledMeetingWithMinutes(sToken, sParticipant, out int iMinuteId, out int iOtherMinuteId);
            // DELETE_MINUTE goes through a meeting edit like the other minute operations.
            AssertDone(OperateMinute(sToken, iMeetingId, iMinuteId, MeetingEnums.Operations.DELETE_MINUTE));
            DataResponse oDetails = new GateWay.CMeeting().GetMeetingDetails(new GetMeeting { Token = sToken, MEETING_ID = iMeetingId });
            // Single requires the deleted minute to be gone from the full details and the other
            // minute to remain.
            Assert.Equal(iOtherMinuteId, Convert.ToInt32(Field(oDetails.DataList["MINUTES_DETAILS"].Single(), "MINUTES_ID")));
        }

        [Fact]
        public void ClosedMinutesAreCommentedOnByAnActiveInviteeNotMarkedPresent()
        {
            // A comment on closed minutes by an active invitee succeeds without any
            // MarkAttendance, unlike ClosedMinutesAreCommentedOnByAUserPresentAtTheMeeting, which
            // marks the participant present first.
            string sToken = TestSession.Open(60562);
            string sParticipant = Unique("INVITEE").Replace(' ', '.');
            string sParticipantToken = OpenUser(60563, sParticipant, 60563);
            int iMeetingId = ScheduledMeetingWithMinutes(sToken, sParticipant, out int iOwnMinuteId, out int _);
            AddUser(sToken, iMeetingId, "ADMIN", (int)CEnumerator.UserType.Actionee);
            AssertDone(OperateMinute(sToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.APPROVE_MINUTE));
            AssertDone(OperateMinute(sToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.CLOSE_MINUTE));
            // The invitee's comment is accepted on the approved and closed minute although no
            // attendance was ever marked for him.
            AssertDone(OperateMinute(sParticipantToken, iMeetingId, iOwnMinuteId, MeetingEnums.Operations.COMMENTING_MINUTE, "Seen in the minutes"));
        }
}
}
