/*
 * Tests of CTimeSheet time logs and time requests, and of the project booking codes and timesheet
 * approvers they depend on, all run against the one shared database. Each test starts with Open,
 * which opens a session for a login id of its own and builds the business object on that session's
 * baton. The TimeLog and TimeRequest helpers fill the object's GetSchema… DataSets, the test calls
 * the operation, and then it checks three things: the ReturnCode, the baton's messages (through
 * Errors), and the stored rows (through Scalar and Query). Rows are inserted with unique suffixes
 * or ON CONFLICT DO NOTHING so that a rerun does not collide with the rows of an earlier run.
 * Settings that other tests also read, such as CONFIG_TIMESHEET flags, ADMIN's calendar and
 * ADMIN's SECURITY_RIGHTS rows, are changed only inside try/finally blocks that put them back, or
 * are revoked before use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Master;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using static PelvaNix.Tests.TestSession;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Time logs and time requests, on the business class a host creates after ManageLogin.</summary>
    public class TimeSheetTests
    {

        /// <summary>
        /// Builds a fresh baton and logs it in with the token that TestSession.Open makes for
        /// iLoginId. The CTimeSheet is created only after ManageLogin succeeds, so it works with a
        /// logged-in session. The baton is handed out because the CTimeSheet holds it by ref, and
        /// the messages of every later call appear in oBaton.Messages.
        /// </summary>
        private static CTimeSheet Open(int iLoginId, out CBaton oBaton)
        {
            oBaton = new CBaton();
            bool bIdle = false;
            // A failed login fails the test here, before any time-sheet call, so later failures
            // cannot come from an unopened session.
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            return new CTimeSheet(ref oBaton);
        }

        /// <summary>
        /// Joins the text of every message on the baton with " | ". The result is used both as the
        /// failure text of an assertion and as the haystack for Assert.Contains, which passes when
        /// the expected text is a substring of any one message.
        /// </summary>
        private static string Errors(CBaton oBaton)
        {
            return string.Join(" | ", oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>An activity and a discipline of their own, and a time log row of today on them.</summary>
        private static DataSet TimeLog(CTimeSheet oTimeSheet, string sRemarks, string sDuration, out int iActivityId)
        {
            // "D" plus the first 8 hex digits of a new Guid, for example "D3f2a9b1c". This one
            // code names both the discipline and the activity description, so logs of different
            // runs never share them.
            string sCode = "D" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // RETURNING makes the insert yield a row, so Scalar (which reads the first column of
            // the first row through GetData) can hand back the new ACTIVITY_ID.
            iActivityId = Convert.ToInt32(Scalar("INSERT INTO TSHT_ACTIVITY_MASTER (ACTIVITY_DESCRIPTION) VALUES ({0}) RETURNING ACTIVITY_ID", "Design " + sCode));
            // The discipline is stored under sCode, so the log's DISCIPLINE_CODE below refers to a
            // discipline that exists. The discipline is named 'Civil' literally in the SQL.
            Scalar("INSERT INTO DISCIPLINE_MSTR (DISCPLINE_CODE, DISCPLINE_DESCRIPTION) VALUES ({0}, 'Civil') RETURNING DISCPLINE_ID", sCode);
            // The schema comes from the business object, so the INPUT_MAIN columns filled below
            // are the ones CreateTimeSheet reads.
            DataSet oInput = oTimeSheet.GetSchemaCreateTimeSheet();
            DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1;
            // Today's date keeps the log clear of the future-date rule. Tests that need another
            // day overwrite TL_DATE afterwards.
            oRow["TL_DATE"] = DateTime.Today;
            // Takes "UTC" when the host lists it, because OrderBy puts the key 0 first. Otherwise
            // it takes the first id in the system order, because OrderBy is stable; for example, a
            // list without "UTC" yields its first entry.
            oRow["TIME_ZONE_ID"] = TimeZoneInfo.GetSystemTimeZones().Select(z => z.Id).OrderBy(s => s == "UTC" ? 0 : 1).First();
            oRow["ACTIVITY_ID"] = iActivityId;
            oRow["DISCIPLINE_CODE"] = sCode;
            // The duration is passed as text, for example "2.30"; the details read it back as the
            // decimal 2.30.
            oRow["DURATION"] = sDuration;
            oRow["REMARKS"] = sRemarks;
            // IS_BOOKING 0 marks a plain time log rather than a booking, which is the case the
            // future-date refusal applies to.
            oRow["IS_BOOKING"] = 0;
            oRow["IS_OVERTIME"] = 0;
            // TL_ID is left unset. After a successful CreateTimeSheet, the tests read the new id
            // back from this same row.
            oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
            return oInput;
        }

        /// <summary>
        /// The login id 80340 is reused as the order id and in the project number, so this test's
        /// rows stay apart from the others.
        /// </summary>
        [Fact]
        public void TimeLogOnAProjectTakesADisciplineOfTheProjectOnly()
        {
            // MD_TIMESHEET #2: a discipline no user holds on the project (ORDER_RES_DISCIPLINE) is refused.
            CBaton oBaton;
            CTimeSheet oTimeSheet = Open(80340, out oBaton);
            DataSet oInput = TimeLog(oTimeSheet, "Project log", "1.00", out int iActivityId);
            // The rows inserted next refer to order 80340, the number passed here.
            PlanningTests.PutProject(80340, "P80340");
            // Linking the activity to the order leaves the discipline as the only unmet rule, so
            // the refusal below can only come from that check.
            Scalar("INSERT INTO ORDER_TIMELOG_ACTIVITY (ORDER_ID, ACTIVITY_ID) VALUES (80340, {0}) RETURNING ORDER_ID", iActivityId.ToString());
            oInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] = 80340;
            // Refused because ORDER_RES_DISCIPLINE has no row that gives ADMIN this discipline on
            // order 80340.
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.CreateTimeSheet(oInput));
            Assert.Contains("The discipline is not one of the disciplines of the project.", Errors(oBaton));
            // The discipline code is read back from the input row, so ADMIN now holds exactly the
            // discipline the log names.
            Scalar("INSERT INTO ORDER_RES_DISCIPLINE (ORDER_ID, LOGIN_NAME, DISCIPLINE_CODE) VALUES (80340, 'ADMIN', {0}) RETURNING ORDER_ID", oInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"].ToString());
            // Clearing the messages keeps the earlier refusal out of the failure text of the
            // retry.
            oBaton.Messages.Clear();
            // The same input is sent again unchanged; only the new discipline row differs, so its
            // success shows that row satisfied the check.
            Assert.True(oTimeSheet.CreateTimeSheet(oInput) == ReturnCode.Success, Errors(oBaton));
        }

        /// <summary>
        /// A project that locks its timesheets weekly (CreateProject) takes a log of today and refuses one dated before the day the
        /// lock last fell on (TIMESHEET #6@CTimeSheet.GetClientDate), until the user's log of today is submitted (a locked timesheet after that day, #5).
        /// </summary>
        [Fact]
        public void TimeLogOnALockedProjectBeforeTheLastLockDayIsRefused()
        {
            // Login 80361 gives this test its own session and project node.
            CTimeSheet oTimeSheet = Open(80361, out CBaton oBaton);
            DataSet oInput = TimeLog(oTimeSheet, Unique("Locked"), "1", out int iActivityId);
            // The lock day is three days back, so it lies between the earlier-dated log and today.
            DateTime dtLock = DateTime.Today.AddDays(-3);
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(80361, oBaton), Unique("P61"), r =>
            {
                // The lambda edits the project's create row before CreatedProject stores it.
                r["ENABLE_TIMESHEET_LOCKING"] = 1;
                r["LOCKING_INTERVAL_TYPE"] = (int)CEnumerator.Project.LockingIntervelType.Weekly;
                // DayOfWeek runs from Sunday = 0 to Saturday = 6, so the value is 1 to 7. For
                // example, a lock day on a Wednesday (3) gives 4, so the weekly lock falls on
                // dtLock's weekday.
                r["LOCKING_INTERVAL_VALUE"] = (int)dtLock.DayOfWeek + 1;
            });
            CProjects oProjects = new CProjects(ref oBaton);
            // The activity the log uses is added to the project's timesheet activities through
            // UpdateProject.
            DataSet oSetUp = ProjectTests.ProjectInput(oProjects.GetSchemaUpdateProject((int)CEnumerator.CopyProjectUpdateType.TimesheetActivities), iOrderId, "ADD_TIMESHEET_ACTIVITY", iActivityId);
            Assert.True(oProjects.UpdateProject(oSetUp) == ReturnCode.Success, Errors(oBaton));
            oSetUp = ProjectTests.ProjectInput(oProjects.GetSchemaUpdateProject((int)CEnumerator.CopyProjectUpdateType.Disciplines), iOrderId);
            // Gives ADMIN the log's discipline on the project, for the same discipline rule as the
            // previous test.
            oSetUp.Tables["ADD_USER_DISCIPLINE"].Rows.Add(1, "ADMIN", oInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"]);
            Assert.True(oProjects.UpdateProject(oSetUp) == ReturnCode.Success, Errors(oBaton));
            oInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] = iOrderId;
            // The copy is taken before the create, because CreateTimeSheet writes TL_ID back into
            // oInput. oOld therefore still describes a new log.
            DataSet oOld = oInput.Copy();
            Assert.True(oTimeSheet.CreateTimeSheet(oInput) == ReturnCode.Success, Errors(oBaton));
            // The copy is dated the day before the lock day.
            oOld.Tables["INPUT_MAIN"].Rows[0]["TL_DATE"] = dtLock.AddDays(-1);
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.CreateTimeSheet(oOld));
            // The message carries the lock day's day of month as two digits; for example, a lock
            // on the 7th gives "before 07".
            Assert.Contains("Time cannot be logged on the project before " + dtLock.ToString("dd"), Errors(oBaton));
            // Makes ADMIN his own timesheet approver. ON CONFLICT DO NOTHING lets reruns pass, and
            // Scalar then just returns null.
            Scalar("INSERT INTO TSHT_APROVERS_MST (APPROVER_USER_ID, USER_ID) SELECT USER_ID, USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN' ON CONFLICT DO NOTHING RETURNING USER_ID");
            DataSet oSubmit = oTimeSheet.GetSchemaSubmitTimeSheet();
            // SUBMIT_DTL names the TL_ID that the create wrote back into today's log. The remarks
            // are "Locked".
            oSubmit.Tables["INPUT_MAIN"].Rows.Add(1);
            oSubmit.Tables["SUBMIT_DTL"].Rows.Add(1, oInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"], "Locked");
            Assert.True(oTimeSheet.SubmitTimeSheet(oSubmit) == ReturnCode.Success, Errors(oBaton));
            // After today's log is submitted, the same earlier-dated copy that was refused above
            // is accepted.
            Assert.True(oTimeSheet.CreateTimeSheet(oOld) == ReturnCode.Success, Errors(oBaton));
            // The project now has both logs: today's and the earlier-dated one.
            Assert.Equal(2, oTimeSheet.GetTimeSheetDetails("ADMIN", 0, "ORDER_ID = " + iOrderId).Tables[0].Rows.Count);
        }

        [Fact]
        public void TimeLogIsCreatedSavedAndReadBackInTheDetails()
        {
            CBaton oBaton;
            // Login 9760 is used by this test only.
            CTimeSheet oTimeSheet = Open(9760, out oBaton);
            // Unique remarks let the details filter and the later LIKE find only this run's logs.
            string sRemarks = "Drawing review " + Guid.NewGuid().ToString("N").Substring(0, 8);
            int iActivityId;
            DataSet oInput = TimeLog(oTimeSheet, sRemarks, "2.30", out iActivityId);
            Assert.True(oTimeSheet.CreateTimeSheet(oInput) == ReturnCode.Success, Errors(oBaton));
            // CreateTimeSheet put the new id into the input row, so the stored log can be read
            // without searching for it.
            int iTimeLogId = Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"]);
            // A newly created log is stored with the Saved status under the session's login name.
            Assert.Equal((int)CEnumerator.TimeSheet.Status.Saved, Convert.ToInt32(Scalar("SELECT STATUS FROM TSHT_TIME_LOGS WHERE TL_ID = {0} AND LOGIN_NAME = 'ADMIN'", iTimeLogId.ToString())));
            // The create records exactly one operation row for the new log.
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM TSHT_TIME_LOG_OPERATIONS WHERE TL_ID = {0}", iTimeLogId.ToString())));

            // The filter text is given as a condition on TL_ID, so exactly one row is expected.
            DataSet oDetails = oTimeSheet.GetTimeSheetDetails("ADMIN", 0, "TL_ID = " + iTimeLogId);
            DataRow oRead = Assert.Single(oDetails.Tables[0].Rows.Cast<DataRow>());
            Assert.Equal(sRemarks, oRead["REMARKS"]);
            // The text "2.30" comes back as the decimal 2.30, so the duration is stored as it was
            // given.
            Assert.Equal(2.30m, Convert.ToDecimal(oRead["DURATION"]));
            Assert.Equal(iActivityId, Convert.ToInt32(oRead["ACTIVITY_ID"]));

            // BulkImport saves each row of its schema as a time log; an empty import is refused with its message.
            DataSet oBulk = oTimeSheet.GetSchemaBulkOperation();
            // Two rows with PROCESS_ID 1 and 2, so the import should add two logs.
            foreach (int iProcess in new[] { 1, 2 })
            {
                DataRow oRow = oBulk.Tables["INPUT_MAIN"].NewRow();
                // Copies the fields of the log created above, which already passed every check.
                foreach (string sColumn in new[] { "TL_DATE", "TIME_ZONE_ID", "ACTIVITY_ID", "DISCIPLINE_CODE", "DURATION", "IS_BOOKING", "IS_OVERTIME" })
                {
                    oRow[sColumn] = oInput.Tables["INPUT_MAIN"].Rows[0][sColumn];
                }
                oRow["PROCESS_ID"] = iProcess;
                // The remarks end in " bulk 1" and " bulk 2", so the LIKE below matches these two
                // rows only.
                oRow["REMARKS"] = sRemarks + " bulk " + iProcess;
                oBulk.Tables["INPUT_MAIN"].Rows.Add(oRow);
            }
            // BulkImport is checked against ReturnCode.Successful, a different member from the
            // Success that the other calls return.
            Assert.True(oTimeSheet.BulkImport(oBulk) == ReturnCode.Successful, Errors(oBaton));
            // The remarks are hex and spaces only, so pasting them into the LIKE text needs no
            // quoting.
            Assert.Equal(2, oTimeSheet.GetTimeSheetDetails("ADMIN", 0, "REMARKS LIKE '" + sRemarks + " bulk %'").Tables[0].Rows.Count);
            // Clear removes the rows but keeps the columns, so the schema is still valid while
            // holding no logs.
            oBulk.Tables["INPUT_MAIN"].Clear();
            // An import with no rows is refused and posts the message asserted next.
            Assert.NotEqual(ReturnCode.Successful, oTimeSheet.BulkImport(oBulk));
            Assert.Contains(oBaton.Messages, m => m.Message == "The time logs to import are missing.");
        }

        [Fact]
        public void TimeLogOfMoreThanADayIsRefusedAndNotSaved()
        {
            CBaton oBaton;
            // Login 9761 is used by this test only.
            CTimeSheet oTimeSheet = Open(9761, out oBaton);
            string sRemarks = "Too long " + Guid.NewGuid().ToString("N").Substring(0, 8);
            int iActivityId;
            // "25" is over the 24 hours a single log may hold.
            DataSet oInput = TimeLog(oTimeSheet, sRemarks, "25", out iActivityId);
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.CreateTimeSheet(oInput));
            Assert.Contains("cannot be more than 24 hours", Errors(oBaton));
            // A time log (not a booking) on a future date is refused too.
            oInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"] = "2";
            oInput.Tables["INPUT_MAIN"].Rows[0]["TL_DATE"] = DateTime.Today.AddDays(3);
            // The duration now passes, so the refusal comes from the date being three days ahead.
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.CreateTimeSheet(oInput));
            Assert.Contains("Time cannot be logged on a future date: only a booking can be made for it.", Errors(oBaton));
            // Neither refused create left a row behind under these remarks.
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM TSHT_TIME_LOGS WHERE REMARKS = {0}", sRemarks)));
            // A create without time logs is refused with its message (QMS 2@CTimeSheet.CreateTimeSheet, which had no text).
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.CreateTimeSheet(oTimeSheet.GetSchemaCreateTimeSheet()));
            Assert.Contains("The time logs to create are missing.", Errors(oBaton));
        }
        [Fact]
        public void TimeLogOverTheCalendarHoursOfItsDayIsRefusedWhenTheyAreEnforced()
        {
            CBaton oBaton;
            // Login 71341 is also used as the calendar id, so this test's calendar does not clash
            // with other rows.
            CTimeSheet oTimeSheet = Open(71341, out oBaton);
            // A fixed past day that no other test logs on, so the sum below counts this test's
            // logs only.
            DateTime dtDay = new DateTime(2021, 3, 9);
            // Keeps ADMIN's calendar for the finally block. It may be DBNull, which
            // Convert.ToString turns into "" and NULLIF turns back into NULL.
            object oCalendar = Scalar("SELECT CALENDAR_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN'");
            // A calendar of 8 hours a day and 40 a week.
            Query("INSERT INTO CALENDAR_MASTER (CALENDAR_ID, CALENDAR_NAME, HOURS_DAY, HOURS_WEEK, WEEK_STARTS_ON) VALUES (71341, 'Office 71341', 8, 40, 2) ON CONFLICT DO NOTHING RETURNING CALENDAR_ID");
            // Points ADMIN at the new calendar, so his logs are measured against its 8 hours a
            // day.
            Query("UPDATE USER_MSTR SET CALENDAR_ID = 71341 WHERE LOGIN_NAME = 'ADMIN' RETURNING CALENDAR_ID");
            // Enforcement is a setting in the shared database, so it is switched on only inside
            // the try and switched off in finally.
            Query("UPDATE CONFIG_TIMESHEET SET RESTRICT_TL_MORE_THAN_CALENDER_HRS = 1 RETURNING 1");
            try
            {
                // A day of 8 calendar hours takes 5 and 3 hours of logs (TIMELOG #1); one more hour is refused.
                foreach (string sDuration in new[] { "5", "3", "1" })
                {
                    // Each log gets its own activity and discipline, so the only rule left to fail
                    // is the calendar hours.
                    DataSet oInput = TimeLog(oTimeSheet, "Calendar 71341 " + sDuration, sDuration, out int _);
                    oInput.Tables["INPUT_MAIN"].Rows[0]["TL_DATE"] = dtDay;
                    // Success is expected exactly when the duration is not "1", so the first two
                    // must pass and the third must fail.
                    Assert.True((oTimeSheet.CreateTimeSheet(oInput) == ReturnCode.Success) == (sDuration != "1"), Errors(oBaton));
                }
                Assert.Contains("The time logged on this day would be over its 8.00 calendar hours.", Errors(oBaton));
                // The sum is 8, so the refused hour was not stored.
                Assert.Equal(8m, Convert.ToDecimal(Scalar("SELECT SUM(DURATION) FROM TSHT_TIME_LOGS WHERE REMARKS LIKE 'Calendar 71341 %'")));
            }
            finally
            {
                // Turns enforcement off again whether the assertions passed or not.
                Query("UPDATE CONFIG_TIMESHEET SET RESTRICT_TL_MORE_THAN_CALENDER_HRS = 0 RETURNING 1");
                // Puts back the calendar saved above, or NULL when ADMIN had none.
                Query("UPDATE USER_MSTR SET CALENDAR_ID = NULLIF({0}, '')::int WHERE LOGIN_NAME = 'ADMIN' RETURNING 1", Convert.ToString(oCalendar));
            }
        }

            /// <summary>A manual time request of the administrator over two hours of this morning, on an activity and an origin of its own.</summary>
        private static int miRemoteOffice;

        /// <summary>The origin of the time requests, made once by ManageOrigin.</summary>
        private static int RemoteOffice()
        {
            // Zero stands for "not made yet". The field is static, so every time request in the
            // class shares one origin.
            if (miRemoteOffice == 0)
            {
                // Its own session (login 59062) supplies the token the gateway call needs. The
                // space that Unique inserts is removed, giving a code such as "R1a2b3c4d".
                OriginMasterRequest oOrigin = new OriginMasterRequest { Token = TestSession.Open(59062), originMaster = new List<OriginMaster> { new OriginMaster { PROCESS_ID = 1, OPERATION_ID = 1, ORIGIN_TYPE = 0, ORIGIN_CODE = Unique("R").Replace(" ", ""), ORIGIN_NAME = "Remote office" } } };
                // The id of the new origin is read from the first entry of the response's
                // ObjectInfo.
                miRemoteOffice = new GateWay.CMaster().ManageOrigin(oOrigin).ObjectInfo[0].ObjectId;
            }
            return miRemoteOffice;
        }

        private static DataSet TimeRequest(CTimeSheet oTimeSheet, DateTime dtStart, decimal dHours, out string sUserId)
        {
            // USER_ID is kept as text, because the schema row and the later queries take it that
            // way.
            sUserId = Scalar("SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN'").ToString();
            // Each request gets a new 'Site visit' activity, so it is not tied to another test's
            // project setup.
            string sActivityId = Scalar("INSERT INTO TSHT_ACTIVITY_MASTER (ACTIVITY_DESCRIPTION) VALUES ('Site visit') RETURNING ACTIVITY_ID").ToString();
            string sOriginId = RemoteOffice().ToString();
            DataSet oInput = oTimeSheet.GetSchemaCreateTimeRequest();
            DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = "1";
            // Manual is the request type these tests create.
            oRow["REQUEST_TYPE"] = ((int)CEnumerator.TRLAttributeType.Manual).ToString();
            oRow["USER_ID"] = sUserId;
            oRow["ACTIVITY_ID"] = sActivityId;
            oRow["ORIGIN_ID"] = sOriginId;
            oRow["START_TIME"] = dtStart;
            // AddHours takes a double, so the decimal is cast. For example, a start of 07:23:41
            // with 2 hours gives an end of 09:23:41.
            oRow["END_TIME"] = dtStart.AddHours((double)dHours);
            // DURATION repeats the span between START_TIME and END_TIME.
            oRow["DURATION"] = dHours;
            oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
            return oInput;
        }

        [Fact]
        public void TimeLogIsSubmittedToItsApproverOnceAndThenDeletedByItsOwner()
        {
            CBaton oBaton;
            // Login 16010 is used by this test only.
            CTimeSheet oTimeSheet = Open(16010, out oBaton);
            // ADMIN approves his own logs, so a submission has an approver.
            Scalar("INSERT INTO TSHT_APROVERS_MST (APPROVER_USER_ID, USER_ID) SELECT USER_ID, USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN' ON CONFLICT DO NOTHING RETURNING USER_ID");
            int[] aiTimeLogIds = new int[2];
            for (int i = 0; i < 2; i++)
            {
                // Each loop makes a log with its own remarks, activity and discipline.
                DataSet oLog = TimeLog(oTimeSheet, Unique("Submit"), "1.15", out int iActivityId);
                Assert.True(oTimeSheet.CreateTimeSheet(oLog) == ReturnCode.Success, Errors(oBaton));
                // The ids come from the rows CreateTimeSheet filled in.
                aiTimeLogIds[i] = Convert.ToInt32(oLog.Tables["INPUT_MAIN"].Rows[0]["TL_ID"]);
            }
            DataSet oSubmit = oTimeSheet.GetSchemaSubmitTimeSheet();
            oSubmit.Tables["INPUT_MAIN"].Rows.Add(1);
            // Only the first log is submitted; the second stays Saved for the resubmit refusal
            // below.
            oSubmit.Tables["SUBMIT_DTL"].Rows.Add(1, aiTimeLogIds[0], "For approval");
            Assert.True(oTimeSheet.SubmitTimeSheet(oSubmit) == ReturnCode.Success, Errors(oBaton));
            // The first log's status is now Submitted.
            Assert.Equal((int)CEnumerator.TimeSheet.Status.Submitted, Convert.ToInt32(Scalar("SELECT STATUS FROM TSHT_TIME_LOGS WHERE TL_ID = {0}", aiTimeLogIds[0].ToString())));
            // The same SUBMIT_DTL again names a log that is already submitted.
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.SubmitTimeSheet(oSubmit));
            Assert.Contains("The time log is already submitted.", Errors(oBaton));

            // The submitted log is resubmitted with new remarks; the log still saved (a Draft) is refused.
            Scalar("UPDATE CONFIG_TIMESHEET SET ALLOW_EDITING_SUBMITTED_TIMELOGS = 1 RETURNING ALLOW_EDITING_SUBMITTED_TIMELOGS");
            string sRemarks = Unique("Resubmitted");
            DataSet oReSubmit = oTimeSheet.GetSchemaReSubmitTimeSheet();
            oReSubmit.Tables["INPUT_MAIN"].Rows.Add(1);
            // The stored row supplies the activity and discipline, so only the duration and
            // remarks change.
            DataRow oLogRow = Query("SELECT * FROM TSHT_TIME_LOGS WHERE TL_ID = {0}", aiTimeLogIds[0].ToString()).Rows[0];
            DataRow oReRow = oReSubmit.Tables["RESUBMIT_DTL"].NewRow();
            oReRow["PROCESS_ID"] = 1;
            oReRow["TL_ID"] = aiTimeLogIds[0];
            oReRow["TL_DATE"] = DateTime.Today.ToString("yyyy-MM-dd");
            oReRow["ACTIVITY_ID"] = oLogRow["ACTIVITY_ID"].ToString();
            oReRow["DISCIPLINE_CODE"] = oLogRow["DISCIPLINE_CODE"].ToString();
            oReRow["DURATION"] = "1.45";
            oReRow["REMARKS"] = sRemarks;
            // The same time zone choice as TimeLog: "UTC" when listed, otherwise the first zone.
            oReRow["TIME_ZONE_ID"] = TimeZoneInfo.GetSystemTimeZones().Select(z => z.Id).OrderBy(s => s == "UTC" ? 0 : 1).First();
            oReRow["IS_BOOKING"] = "0";
            oReRow["IS_OVERTIME"] = "0";
            oReSubmit.Tables["RESUBMIT_DTL"].Rows.Add(oReRow);
            // Resubmits the first log with a duration of 1.45 and new remarks.
            Assert.True(oTimeSheet.ReSubmitTimeSheet(oReSubmit) == ReturnCode.Success, Errors(oBaton));
            DataRow oRead = Assert.Single(oTimeSheet.GetTimeSheetDetails("ADMIN", 0, "TL_ID = " + aiTimeLogIds[0]).Tables[0].Rows.Cast<DataRow>());
            Assert.Equal(sRemarks, oRead["REMARKS"]);
            // The status after the resubmit is still Submitted.
            Assert.Equal((int)CEnumerator.TimeSheet.Status.Submitted, Convert.ToInt32(oRead["STATUS"]));
            // The approver (ADMIN) gets the timesheet approval mail (operation 138, its seeded default text), saved on a
            // background task in the mail box.
            object oSubject = null;
            // The mail is written on a background task, so the query is retried up to 40 times,
            // 250 ms apart: about ten seconds at most. The Sleep sits in the loop step, so it runs
            // only after a miss.
            for (int iTry = 0; iTry < 40 && oSubject == null; iTry++, System.Threading.Thread.Sleep(250))
                oSubject = Scalar("SELECT B.SUBJECT FROM MAIL_BOX B JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = B.MAIL_ID WHERE upper(R.MAIL_TO) = 'ADMIN' AND B.OPERATION_ID = 138 AND B.OBJECT_ID = {0}", aiTimeLogIds[0].ToString());
            Assert.Equal("Time logs resubmitted for your approval", oSubject);
            // ... as its To recipient (MAIL_MODE 0), as ReSubmitTimeSheet names it (Mail.MailTypes.TO).
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT R.MAIL_MODE FROM MAIL_BOX B JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = B.MAIL_ID WHERE upper(R.MAIL_TO) = 'ADMIN' AND B.OPERATION_ID = 138 AND B.OBJECT_ID = {0}", aiTimeLogIds[0].ToString())));
            // The same RESUBMIT_DTL row now points at the second log, which was never submitted.
            oReRow["TL_ID"] = aiTimeLogIds[1];
            // Refused because the second log is still Saved.
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.ReSubmitTimeSheet(oReSubmit));
            Assert.Contains("Only submitted or rejected time logs can be resubmitted", Errors(oBaton));

            DataSet oDelete = oTimeSheet.GetSchemaDeleteTimeSheet();
            // INPUT_MAIN takes the process id and the TL_ID to delete.
            oDelete.Tables["INPUT_MAIN"].Rows.Add(1, aiTimeLogIds[0]);
            Assert.True(oTimeSheet.DeleteTimeSheet(oDelete) == ReturnCode.Success, Errors(oBaton));
            // The deleted log is gone from the details, while the second log below is untouched.
            Assert.Empty(oTimeSheet.GetTimeSheetDetails("ADMIN", 0, "TL_ID = " + aiTimeLogIds[0]).Tables[0].Rows);
            Assert.Single(oTimeSheet.GetTimeSheetDetails("ADMIN", 0, "TL_ID = " + aiTimeLogIds[1]).Tables[0].Rows);
            // The deleted log is no more to approve.
            DataSet oApprove = oTimeSheet.GetSchemaApprove();
            // The row holds the process, the TL_ID, the remarks and a final 0.
            oApprove.Tables["INPUT_MAIN"].Rows.Add(1, aiTimeLogIds[0], "Approved", 0);
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.Approve(oApprove));
            // The approval is refused because the deleted log no longer exists.
            Assert.Contains("The time log was not found.", Errors(oBaton));
        }

        [Fact]
        public void TimeLogSubmittedIsApprovedOnceAndAnotherRejectedByItsApprover()
        {
            CBaton oBaton;
            // Login 70010 is used by this test only.
            CTimeSheet oTimeSheet = Open(70010, out oBaton);
            // ADMIN approves his own logs, as in the submit test.
            Scalar("INSERT INTO TSHT_APROVERS_MST (APPROVER_USER_ID, USER_ID) SELECT USER_ID, USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN' ON CONFLICT DO NOTHING RETURNING USER_ID");
            int[] aiTimeLogIds = new int[2];
            // One submission carries both logs, as SUBMIT_DTL rows with process ids 1 and 2.
            DataSet oSubmit = oTimeSheet.GetSchemaSubmitTimeSheet();
            oSubmit.Tables["INPUT_MAIN"].Rows.Add(1);
            for (int i = 0; i < 2; i++)
            {
                DataSet oLog = TimeLog(oTimeSheet, Unique("Approve"), "0.45", out int iActivityId);
                Assert.True(oTimeSheet.CreateTimeSheet(oLog) == ReturnCode.Success, Errors(oBaton));
                aiTimeLogIds[i] = Convert.ToInt32(oLog.Tables["INPUT_MAIN"].Rows[0]["TL_ID"]);
                oSubmit.Tables["SUBMIT_DTL"].Rows.Add(i + 1, aiTimeLogIds[i], "For approval");
            }
            Assert.True(oTimeSheet.SubmitTimeSheet(oSubmit) == ReturnCode.Success, Errors(oBaton));
            // The approver's right (ApproveOwnRights: the timesheet's Approve right), refused until granted.
            Scalar("DELETE FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {0} AND LOGIN_NAME = 'ADMIN' RETURNING RELATED_ID", ((int)CEnumerator.Objects.TIMESHEET).ToString());
            DataSet oApprove = oTimeSheet.GetSchemaApprove();
            oApprove.Tables["INPUT_MAIN"].Rows.Add(1, aiTimeLogIds[0], "Approved", 0);
            // Without the Approve right, approving is refused.
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.Approve(oApprove));
            // Grants the Approve right on TIMESHEET through ManageSecurity at master level.
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.TIMESHEET, "ADMIN", (int)CEnumerator.Masters.Security.Approve);
            // A new CMessages drops the refusal, so the failure text shows only new errors.
            oBaton.Messages = new CMessages();
            Assert.True(oTimeSheet.Approve(oApprove) == ReturnCode.Success, Errors(oBaton));
            DataSet oReject = oTimeSheet.GetSchemaReject();
            // The second submitted log is rejected with the reason "Wrong activity".
            oReject.Tables["INPUT_MAIN"].Rows.Add(1, aiTimeLogIds[1], "Wrong activity");
            Assert.True(oTimeSheet.Reject(oReject) == ReturnCode.Success, Errors(oBaton));
            Assert.Equal((int)CEnumerator.TimeSheet.Status.Approved, Convert.ToInt32(Assert.Single(oTimeSheet.GetTimeSheetDetails("ADMIN", 0, "TL_ID = " + aiTimeLogIds[0]).Tables[0].Rows.Cast<DataRow>())["STATUS"]));
            // APPROVED_BY on the first log and REJECTED_BY on the second both hold the session's
            // login name.
            Assert.Equal("ADMIN", Scalar("SELECT APPROVED_BY FROM TSHT_TIME_LOGS WHERE TL_ID = {0}", aiTimeLogIds[0].ToString()));
            Assert.Equal("ADMIN", Scalar("SELECT REJECTED_BY FROM TSHT_TIME_LOGS WHERE TL_ID = {0}", aiTimeLogIds[1].ToString()));
            // A second approval is refused, because the log is no longer submitted.
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.Approve(oApprove));
            Assert.Contains("Only a submitted time log can be approved.", Errors(oBaton));
        }

        [Fact]
        public void BookingCodesAreAddedUpdatedAndLinkedToADisciplineOfTheProject()
        {
            // Login 59061 is also the order id used by every booking-code call here.
            CTimeSheet oTimeSheet = Open(59061, out CBaton oBaton);
            PlanningTests.PutProject(59061, "P59061");
            // Gives ADMIN the project Update right on genealogy node 1 before the project calls.
            GrantOnNode(oBaton, 1, "ADMIN", (int)CEnumerator.Project.Security.Update);
            CProjects oProjects = new CProjects(ref oBaton);
            DataSet oCodes = oProjects.GetSchemaManageTimeSheetBookingCode();
            oCodes.Tables["INPUT_MAIN"].Rows.Add(1, 59061);
            // Each ADD_BOOKING_CODE row holds the process, the code, the description and the
            // status 1.
            oCodes.Tables["ADD_BOOKING_CODE"].Rows.Add(1, "BC-A", "Design", 1);
            oCodes.Tables["ADD_BOOKING_CODE"].Rows.Add(1, "BC-B", "Site", 1);
            Assert.True(oProjects.ManageTimeSheetBookingCode(oCodes) == ReturnCode.Success, Errors(oBaton));
            // Sorting by code puts BC-A first, so aiCodes[0] is BC-A and aiCodes[1] is BC-B.
            int[] aiCodes = Query("SELECT BOOKING_CODE_ID FROM ORDER_TIMELOG_BOOKINGCODE WHERE ORDER_ID = 59061 ORDER BY BOOKING_CODE").Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])).ToArray();
            Assert.Equal(2, aiCodes.Length);
            DataSet oUpdate = oProjects.GetSchemaManageTimeSheetBookingCode();
            oUpdate.Tables["INPUT_MAIN"].Rows.Add(1, 59061);
            // Changes all three fields of BC-A: its code, its description and its status (to 2).
            oUpdate.Tables["UPDATE_BOOKING_CODE"].Rows.Add(1, aiCodes[0], "BC-A1", "Design office", 2);
            Assert.True(oProjects.ManageTimeSheetBookingCode(oUpdate) == ReturnCode.Success, Errors(oBaton));
            DataSet oRead = null;
            Assert.True(oProjects.GetBookingCodeDetails(59061, aiCodes[0], ref oRead) == ReturnCode.Success, Errors(oBaton));
            // Skip(2) drops the first two columns of the BOOKINGCODE row; the rest join to "BC-A1
            // Design office 2".
            Assert.Equal("BC-A1 Design office 2", string.Join(" ", oRead.Tables["BOOKINGCODE"].Rows[0].ItemArray.Skip(2)));
            // A change of the description alone keeps the code and the status.
            DataSet oDesc = oProjects.GetSchemaManageTimeSheetBookingCode();
            oDesc.Tables["INPUT_MAIN"].Rows.Add(1, 59061);
            // DBNull for the code and the status leaves them as stored; only the description
            // changes.
            oDesc.Tables["UPDATE_BOOKING_CODE"].Rows.Add(1, aiCodes[0], DBNull.Value, "Office", DBNull.Value);
            Assert.True(oProjects.ManageTimeSheetBookingCode(oDesc) == ReturnCode.Success, Errors(oBaton));
            Assert.True(oProjects.GetBookingCodeDetails(59061, aiCodes[0], ref oRead) == ReturnCode.Success, Errors(oBaton));
            Assert.Equal("BC-A1 Office 2", string.Join(" ", oRead.Tables["BOOKINGCODE"].Rows[0].ItemArray.Skip(2)));
            // A code the project has already is refused.
            oUpdate.Tables["UPDATE_BOOKING_CODE"].Rows[0]["BOOKING_CODE"] = "BC-B";
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageTimeSheetBookingCode(oUpdate));
            // A code already used in the project is refused.
            Assert.Contains("A booking code given already exists in the project.", Errors(oBaton));

            // The origin is made through the gateway with this test's own baton token.
            OriginMasterRequest oOrigin = new OriginMasterRequest { Token = oBaton.msToken, originMaster = new List<OriginMaster> { new OriginMaster { PROCESS_ID = 1, OPERATION_ID = 1, ORIGIN_TYPE = 0, ORIGIN_CODE = Unique("O").Replace(" ", ""), ORIGIN_NAME = "Office 59061" } } };
            int iOrigin = new GateWay.CMaster().ManageOrigin(oOrigin).ObjectInfo[0].ObjectId;
            DataSet oLink = oProjects.GetSchemaManageTimeSheetBookingCodeLink();
            oLink.Tables["INPUT_MAIN"].Rows.Add(1, 59061);
            // The origin id plus 1000 is an id the test expects to match no origin, so the link is
            // refused.
            oLink.Tables["BOOKINGCODE_DISCIPLINE_LINK"].Rows.Add(1, aiCodes[0], iOrigin + 1000);
            oBaton.Messages = new CMessages();
            Assert.NotEqual(ReturnCode.Success, oProjects.ManageTimeSheetBookingCodeLink(oLink));
            Assert.Contains("A discipline (origin) given does not exist.", Errors(oBaton));
            // The refused row is pointed at the real origin, and a second link for BC-B is added.
            oLink.Tables["BOOKINGCODE_DISCIPLINE_LINK"].Rows[0]["ORIGIN_ID"] = iOrigin;
            oLink.Tables["BOOKINGCODE_DISCIPLINE_LINK"].Rows.Add(1, aiCodes[1], iOrigin);
            Assert.True(oProjects.ManageTimeSheetBookingCodeLink(oLink) == ReturnCode.Success, Errors(oBaton));
            Assert.True(oProjects.GetBookingCodeLinkDetails(59061, aiCodes[0], ref oRead) == ReturnCode.Success, Errors(oBaton));
            // BC-A has exactly one linked origin, read back by its name.
            Assert.Equal("Office 59061", Assert.Single(oRead.Tables["BOOKINGCODE_DISCIPLINE"].Rows.Cast<DataRow>())["ORIGIN_NAME"]);
        }

        [Fact]
        public void TimeRequestIsCreatedOpenAndListedForItsUser()
        {
            CBaton oBaton;
            // Login 9770 is used by this test only.
            CTimeSheet oTimeSheet = Open(9770, out oBaton);
            // The start is 07:00 plus a random minute and second, each from 1 to 58 (the upper
            // bound of Next is exclusive), so runs seldom start at the same time.
            DateTime dtStart = DateTime.Today.AddHours(7).AddMinutes(new Random().Next(1, 59)).AddSeconds(new Random().Next(1, 59));
            string sUserId;
            DataSet oInput = TimeRequest(oTimeSheet, dtStart, 2m, out sUserId);
            Assert.True(oTimeSheet.CreateTimeRequest(oInput) == ReturnCode.Success, Errors(oBaton));
            // STATUS = 1 finds the open request. The timestamp text uses the same seconds
            // precision as dtStart.
            object oRequestId = Scalar("SELECT REQUEST_ID FROM TSHT_REQUEST WHERE USER_ID = {0} AND START_TIME = {1}::timestamp AND STATUS = 1", sUserId, dtStart.ToString("yyyy-MM-dd HH:mm:ss"));
            Assert.NotNull(oRequestId);

            DataSet oDetails = oTimeSheet.GetTimeRequestDetails(Convert.ToInt32(sUserId), 0, "");
            // Picks this request out of all of ADMIN's requests by its REQUEST_ID.
            DataRow oRead = Assert.Single(oDetails.Tables[0].Rows.Cast<DataRow>().Where(r => Convert.ToInt32(r["REQUEST_ID"]) == Convert.ToInt32(oRequestId)));
            Assert.Equal(2m, Convert.ToDecimal(oRead["DURATION"]));
            // The origin name is the one that RemoteOffice created.
            Assert.Equal("Remote office", oRead["ORIGIN_NAME"]);

            // On a project its user is a resource of, a task of another project (WBS #125) and an activity the project does not
            // take (BIZLOGIC #27) are refused.
            Scalar("INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO) VALUES (74240, 'P74240'), (74241, 'P74241') ON CONFLICT DO NOTHING RETURNING ORDER_ID");
            // Makes ADMIN a resource of order 74240.
            Scalar("INSERT INTO ORDER_RESOURCES (ORDER_ID, LOGIN_NAME) VALUES (74240, 'ADMIN') RETURNING ORDER_ID");
            Scalar("INSERT INTO WBS_DETAILS (TASK_ID, WBS_ID, TASK_NAME, ORDER_ID) VALUES (74240, 74240, 'Survey', 74241) ON CONFLICT DO NOTHING RETURNING TASK_ID");
            // A second request three hours later, so it does not fall on the first one's time.
            oInput = TimeRequest(oTimeSheet, dtStart.AddHours(3), 1m, out sUserId);
            oInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] = 74240;
            oInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"] = 74240;
            oBaton.Messages.Clear();
            // One call reports both the task refusal and the activity refusal.
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.CreateTimeRequest(oInput));
            Assert.Contains("The task (or parent task) of the time request is not in its project.", Errors(oBaton));
            Assert.Contains("The activity of the time request is not in its project.", Errors(oBaton));
        }

        [Fact]
        public void TimeRequestWithRemarksIsSubmittedAndApproved()
        {
            CBaton oBaton;
            // Login 61400 is used by this test only.
            CTimeSheet oTimeSheet = Open(61400, out oBaton);
            // With no approver of its user's, a request's submission is refused and the request stays open (1).
            Query("DELETE FROM TSHT_APROVERS_MST WHERE USER_ID = (SELECT USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN') RETURNING USER_ID");
            Query("DELETE FROM TSHT_APPROVAL_SETTINGS WHERE USERS = 'ADMIN' RETURNING ORDER_ID");
            // The start is 21:00 plus up to 2999 seconds, apart from the other tests' hours.
            DateTime dtAlone = DateTime.Today.AddHours(21).AddSeconds(new Random().Next(1, 3000));
            Assert.True(oTimeSheet.CreateTimeRequest(TimeRequest(oTimeSheet, dtAlone, 1m, out string sAloneUser)) == ReturnCode.Success, Errors(oBaton));
            string sAloneId = Scalar("SELECT REQUEST_ID FROM TSHT_REQUEST WHERE USER_ID = {0} AND START_TIME = {1}::timestamp", sAloneUser, dtAlone.ToString("yyyy-MM-dd HH:mm:ss")).ToString();
            DataSet oAlone = oTimeSheet.GetSchemaSubmitTimeRequest();
            oAlone.Tables["INPUT_MAIN"].Rows.Add(1);
            oAlone.Tables["SUBMIT_DTL"].Rows.Add(1, int.Parse(sAloneId), "Please approve");
            // The submit method is named submitTimeRequest, in lower camel case.
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.submitTimeRequest(oAlone));
            Assert.Contains("No approver is set for the user of the time request.", Errors(oBaton));
            // The status is still 1, so the refused submission changed nothing.
            Assert.Equal("1", Scalar("SELECT STATUS FROM TSHT_REQUEST WHERE REQUEST_ID = {0}", sAloneId).ToString());
            // ADMIN becomes his own approver again for the request below.
            Scalar("INSERT INTO TSHT_APROVERS_MST (APPROVER_USER_ID, USER_ID) SELECT USER_ID, USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN' ON CONFLICT DO NOTHING RETURNING USER_ID");
            // The start is 13:00 plus up to 2999 seconds, apart from the other tests' hours.
            DateTime dtStart = DateTime.Today.AddHours(13).AddSeconds(new Random().Next(1, 3000));
            string sUserId;
            DataSet oInput = TimeRequest(oTimeSheet, dtStart, 1.5m, out sUserId);
            // The remarks are set before the create, and the details read them back after the
            // submit.
            oInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"] = "Please come at 7";
            Assert.True(oTimeSheet.CreateTimeRequest(oInput) == ReturnCode.Success, Errors(oBaton));
            int iRequestId = Convert.ToInt32(Scalar("SELECT REQUEST_ID FROM TSHT_REQUEST WHERE USER_ID = {0} AND START_TIME = {1}::timestamp", sUserId, dtStart.ToString("yyyy-MM-dd HH:mm:ss")));
            DataSet oSubmit = oTimeSheet.GetSchemaSubmitTimeRequest();
            oSubmit.Tables["INPUT_MAIN"].Rows.Add(1);
            oSubmit.Tables["SUBMIT_DTL"].Rows.Add(1, iRequestId, "Please approve");
            // The run is started on object type 98, the time request, on team 1 (ValidateAssign's time-request case) and sent on to
            // its approver at stage 2 (RESOURCE_TYPE 2, the stage owner); the request is submitted (2) and its run waits at the approver.
            Assert.True(oTimeSheet.submitTimeRequest(oSubmit) == ReturnCode.Success, Errors(oBaton));
            // The active stage row sent to stage 2 names ADMIN, the approver the run now waits at.
            Assert.Equal("ADMIN", Scalar("SELECT LOGIN_NAME FROM WF_RUN_STAGES WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TRQ' AND SENT_TO_STAGE_ID = 2 AND IS_ACTIVE = 1", iRequestId.ToString()));
            DataRow oRead = Assert.Single(oTimeSheet.GetTimeRequestDetails(Convert.ToInt32(sUserId), 0, "").Tables[0].Rows.Cast<DataRow>().Where(r => Convert.ToInt32(r["REQUEST_ID"]) == iRequestId));
            // The status is now 2, which means submitted.
            Assert.Equal(2, Convert.ToInt32(oRead["STATUS"]));
            Assert.Equal("Please come at 7", oRead["REMARKS"]);
            Assert.Equal(1.5m, Convert.ToDecimal(oRead["DURATION"]));
            // Approved by its approver: reviewed (ProcessRequest), its run completed (WFApproval) and the request approved (4).
            DataSet oApprove = oTimeSheet.GetSchemaApproveTimeRequest();
            oApprove.Tables["INPUT_MAIN"].Rows.Add(1);
            // The approval row holds only the process id and the request id.
            DataRow oRow = oApprove.Tables["APPROVE_DTL"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["REQUEST_ID"] = iRequestId;
            oApprove.Tables["APPROVE_DTL"].Rows.Add(oRow);
            Assert.True(oTimeSheet.ApproveTimeRequest(oApprove) == ReturnCode.Success, Errors(oBaton));
            oRead = Assert.Single(oTimeSheet.GetTimeRequestDetails(Convert.ToInt32(sUserId), 0, "").Tables[0].Rows.Cast<DataRow>().Where(r => Convert.ToInt32(r["REQUEST_ID"]) == iRequestId));
            Assert.Equal((int)CEnumerator.TRLRequestStatus.Approved, Convert.ToInt32(oRead["STATUS"]));
            // The workflow run of the request ends with status "4".
            Assert.Equal("4", Scalar("SELECT STATUS FROM WF_RUN WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TRQ'", iRequestId.ToString()).ToString());
            // An approved request is not rejected (TIMESHEET 135).
            DataSet oReject = oTimeSheet.GetSchemaRejectTimeRequest();
            oReject.Tables["INPUT_MAIN"].Rows.Add(1);
            oReject.Tables["REJECT_DTL"].Rows.Add(1, iRequestId, "Too late");
            // A rejection after the approval is refused.
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.RejectTimeRequest(oReject));
            Assert.Contains("A time request that is approved, pending", Errors(oBaton));
        }

        [Fact]
        public void TimeRequestEndingBeforeItStartsIsRefused()
        {
            CBaton oBaton;
            // Login 9771 is used by this test only.
            CTimeSheet oTimeSheet = Open(9771, out oBaton);
            DateTime dtStart = DateTime.Today.AddHours(9).AddSeconds(new Random().Next(1, 3000));
            string sUserId;
            DataSet oInput = TimeRequest(oTimeSheet, dtStart, 1m, out sUserId);
            // The end is an hour before the start.
            oInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"] = dtStart.AddHours(-1);
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.CreateTimeRequest(oInput));
            Assert.Contains("The start time cannot be after the end time.", Errors(oBaton));
            // Nothing is stored at this start time.
            Assert.Null(Scalar("SELECT REQUEST_ID FROM TSHT_REQUEST WHERE USER_ID = {0} AND START_TIME = {1}::timestamp", sUserId, dtStart.ToString("yyyy-MM-dd HH:mm:ss")));

            // A task or a parent task that does not exist is refused with its message.
            oInput = TimeRequest(oTimeSheet, dtStart, 1m, out sUserId);
            // Task and parent task ids that the test expects to be absent.
            oInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"] = 977101;
            oInput.Tables["INPUT_MAIN"].Rows[0]["PARENT_TASK_ID"] = 977102;
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.CreateTimeRequest(oInput));
            // Both missing tasks are reported by the same call.
            Assert.Contains("The task of the time request does not exist", Errors(oBaton));
            Assert.Contains("The parent task of the time request does not exist.", Errors(oBaton));
            // Again nothing is stored at this start time.
            Assert.Null(Scalar("SELECT REQUEST_ID FROM TSHT_REQUEST WHERE USER_ID = {0} AND START_TIME = {1}::timestamp", sUserId, dtStart.ToString("yyyy-MM-dd HH:mm:ss")));
        }
        [Fact]
        public void TimeRequestOnAProjectIsReviewedByItsProjectApproverAndAnotherRejected()
        {
            CBaton oBaton;
            // Login 67040 is used by this test only.
            CTimeSheet oTimeSheet = Open(67040, out oBaton);
            DateTime dtStart = DateTime.Today.AddHours(15).AddSeconds(new Random().Next(1, 3000));
            string sUserId;
            DataSet oInput = TimeRequest(oTimeSheet, dtStart, 1m, out sUserId);
            DataRow oMain = oInput.Tables["INPUT_MAIN"].Rows[0];
            // The project is put under order 67040, and the setup calls below refer to that order.
            oMain["ORDER_ID"] = PlanningTests.PutProject(67040, "P67040");
            oMain["REMARKS"] = "On site 67040";
            // An origin that none of the project's booking codes is linked to is refused (BIZLOGIC #83).
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.CreateTimeRequest(oInput));
            Assert.Contains("The origin of the time request is not one of its project.", Errors(oBaton));
            // The project takes the activity, a booking code linked to the origin and the activity, and ADMIN as approver of his time.
            GrantOnNode(oBaton, 1, "ADMIN", (int)CEnumerator.Project.Security.Update);
            CProjects oProjects = new CProjects(ref oBaton);
            // Adds the request's activity to the project's timesheet activities.
            DataSet oSetUp = oProjects.GetSchemaManageTimesheetActivity();
            oSetUp.Tables["INPUT_MAIN"].Rows.Add(1, 67040);
            oSetUp.Tables["ADD_TIMESHEET_ACTIVITY"].Rows.Add(1, oMain["ACTIVITY_ID"]);
            Assert.True(oProjects.ManageTimesheetActivity(oSetUp) == ReturnCode.Success, Errors(oBaton));
            oSetUp = oProjects.GetSchemaManageTimeSheetBookingCode();
            oSetUp.Tables["INPUT_MAIN"].Rows.Add(1, 67040);
            // Adds one booking code, BC-67040, to the project.
            oSetUp.Tables["ADD_BOOKING_CODE"].Rows.Add(1, "BC-67040", "Site", 1);
            Assert.True(oProjects.ManageTimeSheetBookingCode(oSetUp) == ReturnCode.Success, Errors(oBaton));
            // The project has only this one code, so its id is read without a filter on the code.
            object oCode = Scalar("SELECT BOOKING_CODE_ID FROM ORDER_TIMELOG_BOOKINGCODE WHERE ORDER_ID = 67040");
            oSetUp = oProjects.GetSchemaManageTimeSheetBookingCodeLink();
            oSetUp.Tables["INPUT_MAIN"].Rows.Add(1, 67040);
            // Links the code both to the origin and to the origin with the activity.
            oSetUp.Tables["BOOKINGCODE_DISCIPLINE_LINK"].Rows.Add(1, oCode, oMain["ORIGIN_ID"]);
            oSetUp.Tables["BOOKINGCODE_ACTIVITY_LINK"].Rows.Add(1, oCode, oMain["ORIGIN_ID"], oMain["ACTIVITY_ID"]);
            Assert.True(oProjects.ManageTimeSheetBookingCodeLink(oSetUp) == ReturnCode.Success, Errors(oBaton));
            oSetUp = oProjects.GetSchemaManageTimesheetUsers();
            oSetUp.Tables["INPUT_MAIN"].Rows.Add(1, 67040);
            // Adds a timesheet user row naming ADMIN on the project.
            oSetUp.Tables["ADD_TIMESHEET_USERS"].Rows.Add(1, "ADMIN", "ADMIN", 0);
            Assert.True(oProjects.ManageTimesheetUsers(oSetUp) == ReturnCode.Success, Errors(oBaton));
            // Two requests on the project, each submitted (2) to the project's approver by its entry.
            int[] aiRequests = new int[2];
            for (int i = 0; i < 2; i++)
            {
                // The times are start to start+1 for i = 0 and start+2 to start+3 for i = 1, so
                // the two requests do not overlap.
                oMain["START_TIME"] = dtStart.AddHours(2 * i);
                oMain["END_TIME"] = dtStart.AddHours(2 * i + 1);
                // A new CMessages each round keeps the earlier refusal out of the failure text.
                oBaton.Messages = new CMessages();
                // The same input is reused; only the start and end times change.
                Assert.True(oTimeSheet.CreateTimeRequest(oInput) == ReturnCode.Success, Errors(oBaton));
                aiRequests[i] = Convert.ToInt32(Scalar("SELECT REQUEST_ID FROM TSHT_REQUEST WHERE USER_ID = {0} AND START_TIME = {1}::timestamp", sUserId, dtStart.AddHours(2 * i).ToString("yyyy-MM-dd HH:mm:ss")));
                DataSet oSubmit = oTimeSheet.GetSchemaSubmitTimeRequest();
                oSubmit.Tables["INPUT_MAIN"].Rows.Add(1);
                oSubmit.Tables["SUBMIT_DTL"].Rows.Add(1, aiRequests[i], "Please approve");
                Assert.True(oTimeSheet.submitTimeRequest(oSubmit) == ReturnCode.Success, Errors(oBaton));
            }
            DataSet oReview = oTimeSheet.GetSchemaReviewTimeRequest();
            oReview.Tables["INPUT_MAIN"].Rows.Add(1);
            // REVIEW_DTL names the first request with the remark "Looks right".
            oReview.Tables["REVIEW_DTL"].Rows.Add(1, aiRequests[0], "Looks right");
            // Reviewed by its project's approver: its run is sent on (ProcessRequest) and the request is approved by its reviewer.
            Assert.True(oTimeSheet.ReviewTimeRequest(oReview) == ReturnCode.Success, Errors(oBaton));
            DataSet oReject = oTimeSheet.GetSchemaRejectTimeRequest();
            oReject.Tables["INPUT_MAIN"].Rows.Add(1);
            // REJECT_DTL names the second request with the reason "Not this day".
            oReject.Tables["REJECT_DTL"].Rows.Add(1, aiRequests[1], "Not this day");
            Assert.True(oTimeSheet.RejectTimeRequest(oReject) == ReturnCode.Success, Errors(oBaton));
            // The two requests are sorted by REQUEST_ID, so the reviewed one is compared first.
            DataRow[] aoRead = oTimeSheet.GetTimeRequestDetails(Convert.ToInt32(sUserId), 0, "").Tables[0].Rows.Cast<DataRow>()
                .Where(r => aiRequests.Contains(Convert.ToInt32(r["REQUEST_ID"]))).OrderBy(r => Convert.ToInt32(r["REQUEST_ID"])).ToArray();
            // The first is expected to be approved and the second rejected.
            Assert.Equal(new[] { (int)CEnumerator.WRTimeStatus.Approved, (int)CEnumerator.TRLRequestStatus.Rejected }, aoRead.Select(r => Convert.ToInt32(r["STATUS"])));
            // The remarks and the order id join to "On site 67040 67040" for both requests.
            Assert.All(aoRead, r => Assert.Equal("On site 67040 67040", r["REMARKS"] + " " + r["ORDER_ID"]));
            oBaton.Messages = new CMessages();
            // An empty DataSet has no tables at all.
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.ReviewTimeRequest(new DataSet()));
            // Equal rather than Contains: this message must be the only one posted.
            Assert.Equal("The time requests to review are missing.", Errors(oBaton));
        }

        [Fact]
        public void TimeRequestSubmittedIsRejectedOnceAndThenRefused()
        {
            CBaton oBaton;
            // Login 67220 is used by this test only.
            CTimeSheet oTimeSheet = Open(67220, out oBaton);
            // ADMIN becomes his own approver, so the submission can go through.
            Scalar("INSERT INTO TSHT_APROVERS_MST (APPROVER_USER_ID, USER_ID) SELECT USER_ID, USER_ID FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN' ON CONFLICT DO NOTHING RETURNING USER_ID");
            // The start is 17:00 plus up to 2999 seconds, apart from the other tests' hours.
            DateTime dtStart = DateTime.Today.AddHours(17).AddSeconds(new Random().Next(1, 3000));
            string sUserId;
            Assert.True(oTimeSheet.CreateTimeRequest(TimeRequest(oTimeSheet, dtStart, 1m, out sUserId)) == ReturnCode.Success, Errors(oBaton));
            string sRequestId = Scalar("SELECT REQUEST_ID FROM TSHT_REQUEST WHERE USER_ID = {0} AND START_TIME = {1}::timestamp", sUserId, dtStart.ToString("yyyy-MM-dd HH:mm:ss")).ToString();
            DataSet oSubmit = oTimeSheet.GetSchemaSubmitTimeRequest();
            oSubmit.Tables["INPUT_MAIN"].Rows.Add(1);
            oSubmit.Tables["SUBMIT_DTL"].Rows.Add(1, int.Parse(sRequestId), "Please approve");
            // The request is submitted and waits at its approver.
            Assert.True(oTimeSheet.submitTimeRequest(oSubmit) == ReturnCode.Success, Errors(oBaton));
            DataSet oReject = oTimeSheet.GetSchemaRejectTimeRequest();
            oReject.Tables["INPUT_MAIN"].Rows.Add(1);
            oReject.Tables["REJECT_DTL"].Rows.Add(1, int.Parse(sRequestId), "Not this week");
            // Rejected at its approver's stage 2: its run goes back over the link 2->1 to its requester, and the request is rejected (3).
            Assert.True(oTimeSheet.RejectTimeRequest(oReject) == ReturnCode.Success, Errors(oBaton));
            DataRow oRead = Assert.Single(oTimeSheet.GetTimeRequestDetails(Convert.ToInt32(sUserId), 0, "").Tables[0].Rows.Cast<DataRow>().Where(r => r["REQUEST_ID"].ToString() == sRequestId));
            Assert.Equal((int)CEnumerator.TRLRequestStatus.Rejected, Convert.ToInt32(oRead["STATUS"]));
            // After the rejection, the active stage row is the one sent back to stage 1, for
            // ADMIN.
            Assert.Equal("ADMIN", Scalar("SELECT LOGIN_NAME FROM WF_RUN_STAGES WHERE OBJECT_ID = {0} AND OBJECT_TYPE = 'TRQ' AND SENT_TO_STAGE_ID = 1 AND IS_ACTIVE = 1", sRequestId));
            // A second rejection finds the request back at its requester's stage, with no link on to a reject stage: refused, still rejected.
            oBaton.Messages = new CMessages();
            // The second rejection is refused.
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.RejectTimeRequest(oReject));
            // The request's status is still 3.
            Assert.Equal("3", Scalar("SELECT STATUS FROM TSHT_REQUEST WHERE REQUEST_ID = {0}", sRequestId).ToString());
            oBaton.Messages = new CMessages();
            // An empty DataSet for the rejection is refused with its own message.
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.RejectTimeRequest(new DataSet()));
            Assert.Equal("The time requests to reject are missing.", Errors(oBaton));
            // An approval that names the request twice is refused before anything is read.
            oBaton.Messages = new CMessages();
            DataSet oApprove = oTimeSheet.GetSchemaApproveTimeRequest();
            oApprove.Tables["INPUT_MAIN"].Rows.Add(1);
            foreach (int iProcess in new[] { 1, 2 })
            {
                DataRow oRow = oApprove.Tables["APPROVE_DTL"].NewRow();
                oRow["PROCESS_ID"] = iProcess;
                // Both rows name the same request, with process ids 1 and 2.
                oRow["REQUEST_ID"] = int.Parse(sRequestId);
                oApprove.Tables["APPROVE_DTL"].Rows.Add(oRow);
            }
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.ApproveTimeRequest(oApprove));
            // Equal shows that only this message was posted, so nothing else was read.
            Assert.Equal("A time request is given more than once.", Errors(oBaton));
        }

        [Fact]
        public void TimeLogAddedToAGroupIsRefusedWhenItDiffersFromTheGroupsLogs()
        {
            // Login 72141 is also used as the group id.
            CTimeSheet oTimeSheet = Open(72141, out CBaton oBaton);
            DataSet oFirst = TimeLog(oTimeSheet, "Grouped " + Unique("G"), "2", out int iActivityId);
            // The first log of group 72141 is created.
            oFirst.Tables["INPUT_MAIN"].Rows[0]["GROUP_ID"] = 72141;
            Assert.True(oTimeSheet.CreateTimeSheet(oFirst) == ReturnCode.Success, Errors(oBaton));
            DataSet oSame = oFirst.Copy();
            // The copy still carries the TL_ID the create wrote back. Removing that column makes
            // the copy create a new log.
            oSame.Tables["INPUT_MAIN"].Columns.Remove("TL_ID");
            // The day changes to yesterday; the activity, discipline and duration stay the same.
            oSame.Tables["INPUT_MAIN"].Rows[0]["TL_DATE"] = DateTime.Today.AddDays(-1);
            // A log that matches the group's logs in everything but the day is accepted.
            Assert.True(oTimeSheet.CreateTimeSheet(oSame) == ReturnCode.Success, Errors(oBaton));
            // TimeLog makes a new activity and discipline, so this log differs from the group's
            // logs.
            DataSet oOther = TimeLog(oTimeSheet, "Other " + Unique("G"), "2", out iActivityId);
            oOther.Tables["INPUT_MAIN"].Rows[0]["GROUP_ID"] = 72141;
            Assert.NotEqual(ReturnCode.Success, oTimeSheet.CreateTimeSheet(oOther));
            Assert.Contains("differs from the time logs of its group", Errors(oBaton));
            // Group 72141 holds only the two accepted logs.
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM TSHT_TIME_LOGS WHERE GROUP_ID = 72141")));
        }

        [Fact]
        public void TimeSheetApproversAreManagedOnceTheMasterEditRightIsGranted()
        {
            CBaton oBaton;
            // The CTimeSheet that Open returns is not kept; only the logged-in baton is needed.
            Open(67221, out oBaton);
            // Two users with unique login names: one approver and one user whose time he approves.
            int iApprover = Convert.ToInt32(Scalar("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) VALUES ({0}, 'Approver 67221') RETURNING USER_ID", Unique("TSAPP")));
            int iUser = Convert.ToInt32(Scalar("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME) VALUES ({0}, 'Logger 67221') RETURNING USER_ID", Unique("TSUSR")));
            // One approver header with one user row, whose OPERATION_ID is 0.
            TimeSheetApprovers oApprovers = new TimeSheetApprovers { PROCESS_ID = 1, oTimeSheetApproverHeader = new OTimeSheetApproverHeader { APPROVER_USER_ID = iApprover },
                oTimeSheetApproverUsers = new List<OTimeSheetApproverUser> { new OTimeSheetApproverUser { OPERATION_ID = 0, USER_ID = iUser } } };
            // CheckSecurity(TimeSheetApprover, 70, Masters.Security.Modify) reads the right CAN_EDIT on the object type Masters,
            // which other tests grant ADMIN: it is taken away first.
            RevokeMasters();
            // Refused because ADMIN's Masters rights were just revoked.
            Assert.NotEqual(ReturnCode.Success, new CMaster(ref oBaton).ManageTimeSheetApprovers(oApprovers));
            Assert.Contains("right to edit", Errors(oBaton));
            CSecurity oSecurity = new CSecurity(ref oBaton);
            DataSet oGrant = oSecurity.GetSchemaManageMasterSecurity();
            // The rights are granted on the object type Masters.
            oGrant.Tables["INPUT_MAIN"].Rows.Add("1", ((int)CEnumerator.Objects.Masters).ToString());
            oGrant.Tables["INPUT_USERS"].Rows.Add("1", "ADMIN");
            // Grants the Modify and Fetch rights, each as a detail row with VALUE "1".
            foreach (CEnumerator.Masters.Security eRight in new[] { CEnumerator.Masters.Security.Modify, CEnumerator.Masters.Security.Fetch })
            {
                DataRow oRight = oGrant.Tables["INPUT_SECURITY_DETAILS"].NewRow();
                oRight["PROCESS_ID"] = "1";
                oRight["SECURITY_ID"] = ((int)eRight).ToString();
                oRight["VALUE"] = "1";
                oGrant.Tables["INPUT_SECURITY_DETAILS"].Rows.Add(oRight);
            }
            // From here on the rights are granted, so the finally block revokes them even when an
            // assertion fails.
            try
            {
                oBaton.Messages = new CMessages();
                Assert.True(oSecurity.ManageMasterSecurity(oGrant) == ReturnCode.Success, Errors(oBaton));
                Assert.True(new CMaster(ref oBaton).ManageTimeSheetApprovers(oApprovers) == ReturnCode.Success, Errors(oBaton));
                // An empty request lists all approvers; exactly one row must hold the new pair.
                DataResponse oList = new CMaster(ref oBaton).GetTimeSheetApprovers(new DataRequest());
                Assert.True(oList.DataList.ContainsKey("TimeSheetApprovers"), Errors(oBaton));
                Assert.Single(oList.DataList["TimeSheetApprovers"], r => Convert.ToInt32(r.First(f => f.FieldName == "USER_ID").Value) == iUser
                    && Convert.ToInt32(r.First(f => f.FieldName == "APPROVER_USER_ID").Value) == iApprover);
                DataRequest oByApprover = new DataRequest();
                // The user list is filtered by the approver's USER_ID.
                oByApprover.objectProperties.Add(new ObjectProperty { PROPERTY = "APPROVER_USER_ID", PROPERTY_VALUE = iApprover.ToString() });
                DataResponse oUsers = new CMaster(ref oBaton).GetTimeSheetApproverUserList(oByApprover);
                Assert.True(oUsers.DataList.ContainsKey("TimeSheetApproversUserList"), Errors(oBaton));
                // The approver has only the one new user.
                Assert.Equal(new[] { iUser }, oUsers.DataList["TimeSheetApproversUserList"].Select(r => Convert.ToInt32((object)r.First(f => f.FieldName == "USER_ID").Value)).ToArray());
                // The same pair again: the user has an approver already, refused with the check's message.
                Assert.NotEqual(ReturnCode.Success, new CMaster(ref oBaton).ManageTimeSheetApprovers(oApprovers));
                Assert.Contains("These users already have a timesheet approver: Logger 67221", Errors(oBaton));
            }
            finally
            {
                RevokeMasters();
            }
        }

        private static void RevokeMasters()
        {
            // Deletes ADMIN's rows for the Masters object. It is called both before the test and
            // in its finally block, so grants from other tests do not affect this test and its own
            // grant does not outlast it.
            Scalar("DELETE FROM SECURITY_RIGHTS WHERE SECURITY_LEVEL = 9 AND RELATED_ID = {0} AND LOGIN_NAME = 'ADMIN' RETURNING RELATED_ID", ((int)CEnumerator.Objects.Masters).ToString());
        }
    }
}
