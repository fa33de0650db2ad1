/*
 * Exercises the master-data endpoints end to end. Each test opens a session token and sends
 * requests through GateWay.CMaster, or calls CMaster, CUtility and CAccessControl directly on a
 * signed-in CBaton. It then checks the ProcessResponse or DataResponse against rows read straight
 * from the database with Scalar and Query. Ids made by a create are taken from the request object,
 * which receives them, or from ObjectInfo, and are fed into later reads, updates and removals, so
 * the steps inside a test depend on each other and must run in order. Rights are granted partway
 * through with MasterSetupTests.Grant or GrantOnMasterItem before edits and removals that need
 * them.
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
using TypeMasters = Wrench_DataContract.Master.TypeMasters;

namespace PelvaNix.Tests
{
    /// <summary>The masters, through the CMaster gateway as the host calls it.</summary>
    public class MasterTests
    {

        #region Calendars

        /// <summary>
        /// Walks one calendar through create, read, due-date use, update and removal; the steps
        /// share iCalendarId and oCalendar, so every later assertion depends on the earlier steps
        /// having succeeded.
        /// </summary>
        [Fact]
        public void CalendarCreatedFromTheStandardCalendarIsReadBackAndGivesDueDates()
        {
            // The returned token is what each gateway request in this test carries; the argument
            // is a number of this test's own, distinct from the numbers used by the other tests.
            string sToken = TestSession.Open(9300);
            string sName = Unique("Calendar");
            // PROCESS_ID tags the item so the response can be matched to it; all four source ids
            // point at calendar 1, so the new calendar takes its holidays, working times and week
            // start from that calendar.
            CalendarMaster oCalendar = new CalendarMaster
            {
                PROCESS_ID = 1,
                calendarMasterHeader = new CalendarMasterHeader
                {
                    CALENDAR_NAME = sName, CREATE_FROM_CALENDAR_ID = 1,
                    COPY_HOLIDAY_FROM_CALENDAR_ID = 1, COPY_WORKINGTIME_FROM_CALENDAR_ID = 1, COPY_WEEKSTARTS_FROM_CALENDAR_ID = 1
                }
            };
            // The gateway writes the new CALENDAR_ID back into the header of oCalendar, which is
            // why the id is read from the request object and not from oCreated.
            ProcessResponse oCreated = new GateWay.CMaster().CreateCalendarMaster(new CalendarMasterRequest { Token = sToken, calendarMaster = new List<CalendarMaster> { oCalendar } });
            AssertSucceeded(oCreated);
            // .Value throws if the create left CALENDAR_ID null, so a create that reports success
            // without returning an id still fails the test here.
            int iCalendarId = oCalendar.calendarMasterHeader.CALENDAR_ID.Value;

            // Request builds a DataRequest from the token and name/value pairs; the details come
            // back as named lists, CALENDAR_MASTER with the header row and WEEK_CALENDAR with the
            // week days.
            DataResponse oDetails = new GateWay.CMaster().GetCalendarMasterDetails(Request(sToken, ("CALENDAR_ID", iCalendarId)));
            AssertSucceeded(oDetails);
            Assert.Equal(sName, Field(oDetails.DataList["CALENDAR_MASTER"][0], "CALENDAR_NAME").ToString());
            // A non-empty WEEK_CALENDAR shows that the copy from calendar 1 produced week rows as
            // well as a header.
            Assert.NotEmpty(oDetails.DataList["WEEK_CALENDAR"]);
            // The list is read without a filter, so the new calendar is looked for by name among
            // all calendars instead of by position.
            DataResponse oList = new GateWay.CMaster().GetCalendarMasterList(Request(sToken));
            Assert.Contains(oList.DataList["CALENDAR_MASTER_LIST"], r => Field(r, "CALENDAR_NAME").ToString() == sName);

            // The copy works Monday to Friday; with Monday 2027-01-04 made a holiday of the new calendar only, three working
            // days from Friday 2027-01-01 on the calendar of the user end on Wednesday.
            Scalar("UPDATE CALENDAR_DETAILS SET DAY_STATUS = 0 WHERE CALENDAR_ID = {0} AND CALENDAR_DATE = date '2027-01-04' RETURNING CALENDAR_ID", iCalendarId.ToString());
            // Any space in the Unique value becomes a dot, so the login has no spaces; the same
            // login is then put in each due-date row below.
            string sLogin = Unique("CAL").Replace(' ', '.');
            // The user is inserted straight into USER_MSTR with the new calendar, because the due
            // date of a row is worked out on the calendar of the login that row names.
            Scalar("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, CALENDAR_ID) VALUES ({0}, {0}, {1}) RETURNING USER_ID", sLogin, iCalendarId.ToString());
            // CUtility is called without the gateway, so a CBaton is signed in with the same token
            // first; its Messages later hold the refusal checked below.
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            // The login result is asserted so that a later due-date failure cannot come from a
            // baton that never signed in.
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            CUtility oUtility = new CUtility(ref oBaton);
            // GetSchemaDueDate gives an empty table whose columns the rows below fill by position:
            // a row number, the start day, a decimal count of working days, a zero and the login.
            DataSet oDue = oUtility.GetSchemaDueDate();
            // Traced: the starting Friday counts as the first working day; Saturday, Sunday and
            // the holiday Monday are skipped; Tuesday is the second day and Wednesday the third,
            // so three days end on Wednesday.
            oDue.Tables[0].Rows.Add(1, new DateTime(2027, 1, 1), 3m, 0, sLogin);
            // Each row is worked out on its own: with two days the same trace stops at Tuesday,
            // one day before the first row, still past the weekend and the holiday.
            oDue.Tables[0].Rows.Add(2, new DateTime(2027, 1, 1), 2m, 0, sLogin);
            // GetDueDate fills DUE_DATE in place in the DataSet passed by ref, so the results are
            // read from the same rows that were added.
            Assert.Equal(ReturnCode.Success, oUtility.GetDueDate(ref oDue));
            // Convert.ToDateTime reads the DUE_DATE cell, typed as object in the DataTable; these
            // are the Wednesday and Tuesday of the trace above.
            Assert.Equal(new DateTime(2027, 1, 6), Convert.ToDateTime(oDue.Tables[0].Rows[0]["DUE_DATE"]));
            Assert.Equal(new DateTime(2027, 1, 5), Convert.ToDateTime(oDue.Tables[0].Rows[1]["DUE_DATE"]));
            // A user that does not exist has no calendar: refused with its message (SECURITY 237@CUtility.ValidateGetDueDate had no text).
            DataSet oNobody = oUtility.GetSchemaDueDate();
            // A fresh table from GetSchemaDueDate keeps the failing row apart from the two rows
            // already worked out, and a Unique login matches no user in USER_MSTR.
            oNobody.Tables[0].Rows.Add(1, new DateTime(2027, 1, 1), 3m, 0, Unique("NOBODY").Replace(' ', '.'));
            // Only the return code and the message left on the baton are checked; nothing is
            // asserted about DUE_DATE of the refused row.
            Assert.NotEqual(ReturnCode.Success, oUtility.GetDueDate(ref oNobody));
            // The message is added to the same baton used since the login, so Contains searches
            // every message gathered so far, not just the last one.
            Assert.Contains(oBaton.Messages, m => m.Message == "The calendar of the user could not be read: the user does not exist.");

            // The week is changed to start on Monday with Mondays off in 2027: WEEK_CALENDAR names the day and the header keeps
            // its first day; a week type the timesheets do not know is refused.
            oCalendar.calendarMasterHeader = new CalendarMasterHeader { CALENDAR_ID = iCalendarId, CALENDAR_NAME = sName + " 2", WEEK_STARTS_ON = 2, WEEK_TYPE = 5,
                CALENDAR_YEAR_FROM = new DateTime(2027, 1, 1), CALENDAR_YEAR_TO = new DateTime(2027, 12, 31) };
            // Week ids 1 and 2 get DAY_STATUS 0, and ids 3 to 7 work one session from 8 to 15
            // o'clock; the read-back below names id 2 MONDAY, so Monday is one of the two days
            // off.
            oCalendar.calendarMasterWeekDetails = Enumerable.Range(1, 7).Select(d => d < 3 ? new CalendarMasterWeekDetails { WEEK_ID = d, DAY_STATUS = 0 }
                : new CalendarMasterWeekDetails { WEEK_ID = d, DAY_STATUS = 1, SESSION1_FROM = new DateTime(2027, 1, 1, 8, 0, 0), SESSION1_TO = new DateTime(2027, 1, 1, 15, 0, 0) }).ToList();
            // oUpdate wraps the same oCalendar object, so setting WEEK_TYPE on its header below
            // changes the request that is sent again.
            CalendarMasterRequest oUpdate = new CalendarMasterRequest { Token = sToken, calendarMaster = new List<CalendarMaster> { oCalendar } };
            // Create and Delete on the masters are granted before the update and the removal are
            // tried, so their refusals below come from the data checks.
            MasterSetupTests.Grant(sToken, CEnumerator.Objects.Masters, CEnumerator.Masters.Security.Create, CEnumerator.Masters.Security.Delete);
            // ProcessDetails[0] carries the refusal for WEEK_TYPE 5; the same request is retried
            // below after WEEK_TYPE is set to 1.
            Assert.Contains("The week type of the calendar is not valid.", new GateWay.CMaster().UpdateCalendarMaster(oUpdate).ProcessDetails[0].Errors);
            oCalendar.calendarMasterHeader.WEEK_TYPE = 1;
            // The retry must pass; its header also renames the calendar to sName plus " 2", which
            // is looked for in the list at the end of the test.
            AssertSucceeded(new GateWay.CMaster().UpdateCalendarMaster(oUpdate));
            oDetails = new GateWay.CMaster().GetCalendarMasterDetails(Request(sToken, ("CALENDAR_ID", iCalendarId)));
            // WEEK_STARTS_ON is kept on the header row with the value sent in the update.
            Assert.Equal(2, Convert.ToInt32(Field(oDetails.DataList["CALENDAR_MASTER"][0], "WEEK_STARTS_ON")));
            // WEEK_CALENDAR holds rows per year and week id; Single fails if the update left no
            // row, or more than one, for week id 2 in 2027.
            List<BaseDataType> oMonday = oDetails.DataList["WEEK_CALENDAR"].Single(r => Convert.ToInt32(Field(r, "WEEK_YEAR")) == 2027 && Convert.ToInt32(Field(r, "WEEK_ID")) == 2);
            Assert.Equal("MONDAY", Field(oMonday, "WEEK_NAME").ToString());
            // DAY_STATUS 0 here comes from the week detail with WEEK_ID 2 sent in the update.
            Assert.Equal(0, Convert.ToInt32(Field(oMonday, "DAY_STATUS")));

            // A calendar a user works on is kept; a second one, not in use, is removed.
            Assert.Contains("The calendar is used by users or projects and cannot be removed.", new GateWay.CMaster().RemoveCalendarMaster(oUpdate).ProcessDetails[0].Errors);
            // The first calendar is refused for removal because the user inserted earlier names
            // it; the second calendar is copied from the first with no COPY_* ids set, has no
            // users, and can be removed.
            CalendarMaster oSecond = new CalendarMaster { PROCESS_ID = 1, calendarMasterHeader = new CalendarMasterHeader { CALENDAR_NAME = Unique("Calendar"), CREATE_FROM_CALENDAR_ID = iCalendarId } };
            AssertSucceeded(new GateWay.CMaster().CreateCalendarMaster(new CalendarMasterRequest { Token = sToken, calendarMaster = new List<CalendarMaster> { oSecond } }));
            // The removal request reuses oSecond, whose CALENDAR_ID was written in by the create
            // on the line before.
            AssertSucceeded(new GateWay.CMaster().RemoveCalendarMaster(new CalendarMasterRequest { Token = sToken, calendarMaster = new List<CalendarMaster> { oSecond } }));
            // The names are read once from the full list to check both outcomes: the renamed first
            // calendar stays and the second is gone.
            List<string> oNames = new GateWay.CMaster().GetCalendarMasterList(Request(sToken)).DataList["CALENDAR_MASTER_LIST"].Select(r => Field(r, "CALENDAR_NAME").ToString()).ToList();
            Assert.Contains(sName + " 2", oNames);
            Assert.DoesNotContain(oSecond.calendarMasterHeader.CALENDAR_NAME, oNames);
        }

        /// <summary>A holiday moved to another day leaves its old day a working day again (UpdateCalendarMaster).</summary>
        [Fact]
        public void HolidayMovedToAnotherDayGivesItsOldDayBack()
        {
            // The calendar is created from calendar 1 with its holidays; only the day statuses in
            // CALENDAR_DETAILS are checked, read straight from the table.
            string sToken = TestSession.Open(9302);
            string sName = Unique("Calendar");
            // Only the holiday source is given; working time and week start source ids are left
            // unset here.
            CalendarMaster oCalendar = new CalendarMaster { PROCESS_ID = 1, calendarMasterHeader = new CalendarMasterHeader { CALENDAR_NAME = sName, CREATE_FROM_CALENDAR_ID = 1, COPY_HOLIDAY_FROM_CALENDAR_ID = 1 } };
            AssertSucceeded(new GateWay.CMaster().CreateCalendarMaster(new CalendarMasterRequest { Token = sToken, calendarMaster = new List<CalendarMaster> { oCalendar } }));
            string sCalendarId = oCalendar.calendarMasterHeader.CALENDAR_ID.Value.ToString();
            MasterSetupTests.Grant(sToken, CEnumerator.Objects.Masters, CEnumerator.Masters.Security.Create, CEnumerator.Masters.Security.Delete);
            // DayStatus reads the stored status of one day; the id and the day are passed as
            // strings and cast in SQL with ::int and ::date.
            Func<string, int> DayStatus = sDay => Convert.ToInt32(Scalar("SELECT DAY_STATUS FROM CALENDAR_DETAILS WHERE CALENDAR_ID = {0}::int AND CALENDAR_DATE = {1}::date", sCalendarId, sDay));
            // Before any holiday is added the test day is a working day (1), so a later 0 can only
            // come from the holiday written by this test.
            Assert.Equal(1, DayStatus("2027-01-05"));

            // The new header carries only the id, the name and a year range covering the test
            // days.
            oCalendar.calendarMasterHeader = new CalendarMasterHeader { CALENDAR_ID = oCalendar.calendarMasterHeader.CALENDAR_ID, CALENDAR_NAME = sName,
                CALENDAR_YEAR_FROM = new DateTime(2027, 1, 1), CALENDAR_YEAR_TO = new DateTime(2027, 12, 31) };
            // OPERATION_ID 0 adds the holiday; HOLIDAY_ID is left out because the holiday has no
            // id until it is stored.
            oCalendar.calendarHolidayDetails = new List<CalendarHolidayDetail> { new CalendarHolidayDetail { OPERATION_ID = 0, HOLIDAY_DATE = new DateTime(2027, 1, 5), DESCRIPTION = "Founders day" } };
            AssertSucceeded(new GateWay.CMaster().UpdateCalendarMaster(new CalendarMasterRequest { Token = sToken, calendarMaster = new List<CalendarMaster> { oCalendar } }));
            // The added holiday turns its day to status 0 in CALENDAR_DETAILS.
            Assert.Equal(0, DayStatus("2027-01-05"));
            // OPERATION_ID 1 with the stored HOLIDAY_ID moves that holiday to the next day; the id
            // is looked up in HOLIDAY_CALENDER by the old day, so the existing row is the one
            // changed.
            oCalendar.calendarHolidayDetails = new List<CalendarHolidayDetail> { new CalendarHolidayDetail { OPERATION_ID = 1, HOLIDAY_DATE = new DateTime(2027, 1, 6), DESCRIPTION = "Founders day",
                HOLIDAY_ID = Convert.ToInt32(Scalar("SELECT HOLIDAY_ID FROM HOLIDAY_CALENDER WHERE CALENDAR_ID = {0}::int AND DATE::date = date '2027-01-05'", sCalendarId)) } };
            AssertSucceeded(new GateWay.CMaster().UpdateCalendarMaster(new CalendarMasterRequest { Token = sToken, calendarMaster = new List<CalendarMaster> { oCalendar } }));
            // Both checks are needed: the new day is off, and the old day is back to 1, which
            // would fail if the move only marked the new day.
            Assert.Equal(0, DayStatus("2027-01-06"));
            Assert.Equal(1, DayStatus("2027-01-05"));
        }

        /// <summary>
        /// Both validation errors must be reported together, which shows the checks run on after
        /// the first failure.
        /// </summary>
        [Fact]
        public void CalendarWithNoNameOrAnUnknownSourceCalendarIsRefusedWithBothReasons()
        {
            string sToken = TestSession.Open(9301);
            // A name of one space and a source id with no calendar are sent in the same request.
            CalendarMaster oCalendar = new CalendarMaster { PROCESS_ID = 1, calendarMasterHeader = new CalendarMasterHeader { CALENDAR_NAME = " ", CREATE_FROM_CALENDAR_ID = 987654 } };
            // The count taken before and compared after the call shows that the refused create
            // inserted nothing.
            long iBefore = Convert.ToInt64(Scalar("SELECT COUNT(*) FROM CALENDAR_MASTER"));
            ProcessResponse oRefused = new GateWay.CMaster().CreateCalendarMaster(new CalendarMasterRequest { Token = sToken, calendarMaster = new List<CalendarMaster> { oCalendar } });
            // ProcessStatus is compared with ReturnCode.Failure cast to int, the form the typed
            // masters use to report a refusal.
            Assert.Equal((int)ReturnCode.Failure, oRefused.ProcessDetails[0].ProcessStatus);
            string sErrors = string.Join(" ", oRefused.ProcessDetails[0].Errors);
            Assert.Contains("Enter the name of the calendar", sErrors);
            Assert.Contains("calendar to create the new calendar from does not exist", sErrors);
            // On refusal no CALENDAR_ID is written back into the header.
            Assert.Null(oCalendar.calendarMasterHeader.CALENDAR_ID);
            Assert.Equal(iBefore, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM CALENDAR_MASTER")));
        }

        #endregion

        #region Cost codes

        /// <summary>
        /// Wraps one cost code in a CostCodeMasterRequest; the created COST_CODE_ID is written back
        /// into the object passed, and the tests use it as the parent of the next code.
        /// </summary>
        private static ProcessResponse CreateCostCode(string sToken, CostCodeMaster oCostCode)
        {
            return new GateWay.CMaster().CreateCostCode(new CostCodeMasterRequest { Token = sToken, costCodeMasters = new List<CostCodeMaster> { oCostCode } });
        }

        /// <summary>
        /// A root and one child are created, and the list filtered to the root's code prefix then
        /// holds exactly those two codes.
        /// </summary>
        [Fact]
        public void CostCodeUnderAParentIsCreatedOneLevelDownAndListed()
        {
            string sToken = TestSession.Open(9310);
            string sRoot = Unique("CC");
            // The root has no COST_CODE_PARENT_ID, so it is a top cost code.
            CostCodeMaster oRoot = new CostCodeMaster { PROCESS_ID = 1, COST_CODE = sRoot, COST_CODE_DESCRIPTION = "Civil works" };
            AssertSucceeded(CreateCostCode(sToken, oRoot));
            // The child takes the root's COST_CODE_ID, written in by the first create, as
            // COST_CODE_PARENT_ID.
            CostCodeMaster oChild = new CostCodeMaster { PROCESS_ID = 2, COST_CODE = sRoot + ".1", COST_CODE_DESCRIPTION = "Earthworks", COST_CODE_PARENT_ID = oRoot.COST_CODE_ID };
            ProcessResponse oCreated = CreateCostCode(sToken, oChild);
            AssertSucceeded(oCreated);
            // The ObjectId in the response equals the id written into oChild, so either source
            // gives the new code's id.
            Assert.Equal(oChild.COST_CODE_ID, oCreated.ObjectInfo[0].ObjectId);

            // FILTER_CONDITION is SQL text: a LIKE on the unique root code as a prefix keeps the
            // list to the root and its child.
            DataResponse oList = new GateWay.CMaster().GetCostCodeList(Request(sToken, ("FILTER_CONDITION", "COST_CODE LIKE '" + sRoot + "%'")));
            Assert.Equal(2, oList.DataList["COST_CODE_DETAILS"].Count);
            // Index 1 is taken as the child, so this line relies on the list putting the root
            // first.
            List<BaseDataType> oChildRow = oList.DataList["COST_CODE_DETAILS"][1];
            Assert.Equal(sRoot + ".1", Field(oChildRow, "COST_CODE").ToString());
            Assert.Equal(oRoot.COST_CODE_ID, Convert.ToInt32(Field(oChildRow, "COST_CODE_PARENT_ID")));
            // The root is level 0, so the child one level down is level 1; the ten-level test
            // below follows the same count.
            Assert.Equal(1, Convert.ToInt32(Field(oChildRow, "COST_CODE_LEVEL")));
        }

        [Fact]
        public void CostCodeIsRefusedWhenItsCodeExistsOrItsParentDoesNot()
        {
            string sToken = TestSession.Open(9311);
            string sCode = Unique("CC");
            // The first code must exist for the second create with the same code to hit the
            // duplicate check.
            AssertSucceeded(CreateCostCode(sToken, new CostCodeMaster { PROCESS_ID = 1, COST_CODE = sCode, COST_CODE_DESCRIPTION = "First" }));

            // PROCESS_ID differs per request, but each request holds one item, so
            // ProcessDetails[0] is always the refused one.
            ProcessResponse oDuplicate = CreateCostCode(sToken, new CostCodeMaster { PROCESS_ID = 2, COST_CODE = sCode, COST_CODE_DESCRIPTION = "Second" });
            Assert.Equal((int)ReturnCode.Failure, oDuplicate.ProcessDetails[0].ProcessStatus);
            Assert.Contains("already exists", string.Join(" ", oDuplicate.ProcessDetails[0].Errors));

            // 987654 is used as a parent id with no cost code behind it, so the parent check
            // refuses the code.
            ProcessResponse oOrphan = CreateCostCode(sToken, new CostCodeMaster { PROCESS_ID = 3, COST_CODE = Unique("CC"), COST_CODE_DESCRIPTION = "Orphan", COST_CODE_PARENT_ID = 987654 });
            Assert.Equal((int)ReturnCode.Failure, oOrphan.ProcessDetails[0].ProcessStatus);
            Assert.Contains("parent cost code does not exist", string.Join(" ", oOrphan.ProcessDetails[0].Errors));
            // The count of 1 shows that the duplicate was not written beside the first code.
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM COST_CODE_MASTER WHERE COST_CODE = {0}", sCode)));
        }

        /// <summary>
        /// Ten codes are chained, each the parent of the next, starting with no parent; their
        /// levels run from 0 to 9.
        /// </summary>
        [Fact]
        public void CostCodeTreeStopsAtTenLevels()
        {
            string sToken = TestSession.Open(9312);
            string sCode = Unique("CT");
            int? iParentId = null;
            // The loop starts with iParentId null, so the first code is a root at level 0.
            for (int iLevel = 0; iLevel < 10; iLevel++)
            {
                CostCodeMaster oLevel = new CostCodeMaster { PROCESS_ID = 1, COST_CODE = sCode + "." + iLevel, COST_CODE_DESCRIPTION = "Level " + iLevel, COST_CODE_PARENT_ID = iParentId };
                AssertSucceeded(CreateCostCode(sToken, oLevel));
                // The id of the code just created becomes the parent of the next one.
                iParentId = oLevel.COST_CODE_ID;
            }
            // An eleventh code under the level-9 code would be level 10 and is refused.
            ProcessResponse oTooDeep = CreateCostCode(sToken, new CostCodeMaster { PROCESS_ID = 1, COST_CODE = sCode + ".10", COST_CODE_DESCRIPTION = "Level 10", COST_CODE_PARENT_ID = iParentId });
            Assert.Equal((int)ReturnCode.Failure, oTooDeep.ProcessDetails[0].ProcessStatus);
            Assert.Contains("at most ten levels", string.Join(" ", oTooDeep.ProcessDetails[0].Errors));
            // A maximum level of 9 shows the refused code was not stored; the LIKE pattern matches
            // only the suffixed codes of this chain.
            Assert.Equal(9, Convert.ToInt32(Scalar("SELECT max(COST_CODE_LEVEL) FROM COST_CODE_MASTER WHERE COST_CODE LIKE {0}", sCode + ".%")));
        }

        /// <summary>A cost code is updated, linked with project types for itself and its children (read back by GetCostCodeOrderTypeLinkList), and removed child first.</summary>
        [Fact]
        public void CostCodeIsUpdatedLinkedWithProjectTypesAndRemoved()
        {
            // The sessions opened here and on the ProjectTests.SignedIn call further down use two
            // different numbers.
            string sToken = TestSession.Open(18010);
            string sCode = Unique("CL");
            CostCodeMaster oParent = new CostCodeMaster { PROCESS_ID = 1, COST_CODE = sCode, COST_CODE_DESCRIPTION = "Structure" };
            AssertSucceeded(CreateCostCode(sToken, oParent));
            CostCodeMaster oChild = new CostCodeMaster { PROCESS_ID = 1, COST_CODE = sCode + ".1", COST_CODE_DESCRIPTION = "Piles", COST_CODE_PARENT_ID = oParent.COST_CODE_ID };
            AssertSucceeded(CreateCostCode(sToken, oChild));
            // The update carries only COST_CODE_ID and the new description; the read-back shows
            // the description changed and the parent link kept.
            AssertSucceeded(new GateWay.CMaster().UpdateCostCode(new CostCodeMasterRequest { Token = sToken, costCodeMasters = new List<CostCodeMaster> { new CostCodeMaster { PROCESS_ID = 1, COST_CODE_ID = oChild.COST_CODE_ID, COST_CODE_DESCRIPTION = "Bored piles" } } }));
            DataResponse oDetails = new GateWay.CMaster().GetCostCodeDetails(Request(sToken, ("COST_CODE_ID", oChild.COST_CODE_ID)));
            Assert.Equal("Bored piles", Field(oDetails.DataList["COST_CODE_DETAILS"].Single(), "COST_CODE_DESCRIPTION").ToString());
            // COST_CODE_PARENT in the details is the parent's code, not its id.
            Assert.Equal(sCode, Field(oDetails.DataList["COST_CODE_DETAILS"].Single(), "COST_CODE_PARENT").ToString());

            // A project type is made in another session and its id is used as the ORDER_TYPE_ID of
            // the link.
            int iType = ProjectTests.ProjectType(ProjectTests.SignedIn(18011), Unique("Type"));
            // APPLY_TO_CHILDS 1 extends the link from the parent to its child, and OPERATION_ID 0
            // adds the type.
            CostCodeOrderTypeLinkRequest oLink = new CostCodeOrderTypeLinkRequest { Token = sToken, costCodeOrderTypeLink = new List<CostCodeOrderTypeLink> { new CostCodeOrderTypeLink { PROCESS_ID = 1, COST_CODE_ID = oParent.COST_CODE_ID, APPLY_TO_CHILDS = 1, costCodeOrderTypes = new List<CostCodeOrderType> { new CostCodeOrderType { ORDER_TYPE_ID = iType, OPERATION_ID = 0 } } } } };
            AssertSucceeded(new GateWay.CMaster().ManageCostCodeOrderTypeLink(oLink));
            DataResponse oLinked = new GateWay.CMaster().GetCostCodeOrderTypeLinkList(Request(sToken, ("ORDER_TYPE_ID", (long)iType)));
            // The link list for the type holds both codes, parent first, so the child got the link
            // without being named in the request.
            Assert.Equal(new[] { sCode, sCode + ".1" }, oLinked.DataList["COST_CODE_ORDER_TYPE_LINK"].Select(r => Field(r, "COST_CODE").ToString()));
            // Sending the same link request again is refused because the type is already linked.
            ProcessResponse oTwice = new GateWay.CMaster().ManageCostCodeOrderTypeLink(oLink);
            Assert.Contains("is linked with the cost code already", string.Join(" ", oTwice.ProcessDetails[0].Errors));
            // A link without its PROCESS_ID ends in the gateway's catch, which answers with its message (module ProcMaster; it threw out of the gateway).
            oLink.costCodeOrderTypeLink[0].PROCESS_ID = null;
            Assert.Contains("The request failed: ", string.Join(" ", new GateWay.CMaster().ManageCostCodeOrderTypeLink(oLink).ProcessDetails.SelectMany(d => d.Errors)));

            // The parent cannot be removed while its child exists.
            ProcessResponse oRefused = new GateWay.CMaster().RemoveCostCode(new CostCodeMasterRequest { Token = sToken, costCodeMasters = new List<CostCodeMaster> { new CostCodeMaster { PROCESS_ID = 1, COST_CODE_ID = oParent.COST_CODE_ID } } });
            Assert.Contains("has cost codes under it", string.Join(" ", oRefused.ProcessDetails[0].Errors));
            // The child is removed first, which the parent's refusal above requires.
            AssertSucceeded(new GateWay.CMaster().RemoveCostCode(new CostCodeMasterRequest { Token = sToken, costCodeMasters = new List<CostCodeMaster> { new CostCodeMaster { PROCESS_ID = 1, COST_CODE_ID = oChild.COST_CODE_ID } } }));
            // Two link rows existed before; after the child's removal one is left for the type,
            // the parent's, so the child's link was removed with it.
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM COST_CODE_ORDER_TYPE_LINK WHERE ORDER_TYPE_ID = {0}", iType.ToString())));
        }

        #endregion

        #region The generic master engine (the sheet-size master, 20)

        /// <summary>
        /// Builds an add request for master 20; InputMasterData takes a list of rows, each a
        /// dictionary keyed by column name, with PROCESS_ID marking the row.
        /// </summary>
        private static MasterDataResponse AddSheetSize(string sToken, string sSize)
        {
            MasterDataRequest oRequest = new MasterDataRequest { Token = sToken, MasterId = 20, Operation = (int)CEnumerator.Masters.Operations.Add };
            oRequest.InputMasterData.Add(new List<Dictionary<string, object>> { new Dictionary<string, object> { { "PROCESS_ID", 1 }, { "SHEET_SIZE", sSize }, { "DESCRIPTION", "Drawing sheet" } } });
            return new GateWay.CMaster().ManageMaster(oRequest);
        }

        /// <summary>
        /// The added record is found in the engine's list by its key, and its CREATED_BY shows a
        /// value the row never sent.
        /// </summary>
        [Fact]
        public void MasterRecordAddedThroughTheEngineIsListedWithItsDefaults()
        {
            string sToken = TestSession.Open(9320);
            string sSize = Unique("A0");
            MasterDataResponse oAdded = AddSheetSize(sToken, sSize);
            // A written row is reported as OwnerSuccess, not Success; the joined errors are the
            // assertion's message, so a failure shows its reason.
            Assert.True(oAdded.ProcessDetails[0].ProcessStatus == (int)CEnumerator.ProcessStatus.OwnerSuccess, string.Join(" | ", oAdded.ProcessDetails.SelectMany(d => d.Errors)));
            // The new record's key is the ObjectId; in the list it is the SHT_SIZE column.
            int iKey = oAdded.ObjectInfo[0].ObjectId;

            DataRequest oRequest = Request(sToken, ("MASTER_ID", 20));
            oRequest.sortByProperties = new List<string> { "SHT_SIZE" };
            DataResponse oList = new GateWay.CMaster().GetMasterList(oRequest);
            Assert.Equal((int)CEnumerator.ProcessStatus.Success, oList.ProcessDetails[0].ProcessStatus);
            // The list answers under the table name DOC_SIZE_MSTR, and SHT_SIZE matches the
            // ObjectId from the add.
            List<BaseDataType> oRow = oList.DataList["DOC_SIZE_MSTR"].Single(r => Convert.ToInt32(Field(r, "SHT_SIZE")) == iKey);
            Assert.Equal(sSize, Field(oRow, "SHEET_SIZE").ToString());
            // CREATED_BY was not in the row sent; the engine fills it, here with ADMIN.
            Assert.Equal("ADMIN", Field(oRow, "CREATED_BY").ToString());
        }

        /// <summary>
        /// The second add with the same SHEET_SIZE is refused and leaves one row; a request with a
        /// bad token is refused too.
        /// </summary>
        [Fact]
        public void MasterRecordWithATakenUniqueValueIsRefusedAndNotInserted()
        {
            string sToken = TestSession.Open(9321);
            string sSize = Unique("A1");
            // The first add's result is not checked; the assertions are about the second add with
            // the same value.
            AddSheetSize(sToken, sSize);
            MasterDataResponse oAgain = AddSheetSize(sToken, sSize);
            // A duplicate unique value gives ProcessStatus Error, not the Failure code the typed
            // masters use.
            Assert.Equal((int)CEnumerator.ProcessStatus.Error, oAgain.ProcessDetails[0].ProcessStatus);
            Assert.Contains("Sheet size already exists in Sheet sizes", string.Join(" ", oAgain.ProcessDetails[0].Errors));
            // Exactly one row with the value shows the refused add wrote nothing.
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM DOC_SIZE_MSTR WHERE SHEET_SIZE = {0}", sSize)));
            // A bad token is refused with its reason in the response (ManageMaster's finally had no ExitHandler).
            MasterDataResponse oNoLogin = new GateWay.CMaster().ManageMaster(new MasterDataRequest { Token = "not-a-token", MasterId = 20, Operation = 1 });
            // Assert.Single requires exactly one process detail, with Failure as its status and a
            // reason in its errors.
            Assert.Equal((int)ReturnCode.Failure, Assert.Single(oNoLogin.ProcessDetails).ProcessStatus);
            Assert.NotEmpty(oNoLogin.ProcessDetails[0].Errors);
        }

        /// <summary>The engine's list takes a filter and a sort together (GetMasterList); its details are refused without the record's id (GetMasterDetails).</summary>
        [Fact]
        public void MasterListIsFilteredAndSortedAndDetailsWithoutARecordAreRefused()
        {
            string sToken = TestSession.Open(9322);
            // Operation 1 adds the row; it has no DESCRIPTION, unlike the rows AddSheetSize sends.
            int iBare = ChangeSheetSize(sToken, 1, new Dictionary<string, object> { { "PROCESS_ID", 1 }, { "SHEET_SIZE", Unique("A4") } }).ObjectInfo[0].ObjectId;
            // iDescribed has a DESCRIPTION, so the blank filter must leave it out.
            int iDescribed = AddSheetSize(sToken, Unique("A5")).ObjectInfo[0].ObjectId;
            // Sheet sizes with no description, by their id (a blank test on a column compared as a number is IS NULL alone).
            DataRequest oRequest = Request(sToken, ("MASTER_ID", 20));
            oRequest.sortByProperties = new List<string> { "SHT_SIZE" };
            oRequest.filterCriteria = new List<FilterCriteria> { new FilterCriteria { PROPERTY = "DESCRIPTION", OPERATOR = (int)CEnumerator.Utilities.Operator.HasBeenBlank, DATA_TYPE = (int)CEnumerator.DBManager.DataTypes.INTEGER } };
            // The filter and the sort travel in the same DataRequest and are applied by one
            // GetMasterList call.
            DataResponse oList = new GateWay.CMaster().GetMasterList(oRequest);
            Assert.True(oList.ProcessDetails[0].ProcessStatus == (int)CEnumerator.ProcessStatus.Success, string.Join(" | ", oList.ProcessDetails.SelectMany(d => d.Errors)));
            // The ids are kept in list order so both the filter and the sort can be checked from
            // one list.
            List<int> oIds = oList.DataList["DOC_SIZE_MSTR"].Select(r => Convert.ToInt32(Field(r, "SHT_SIZE"))).ToList();
            Assert.Contains(iBare, oIds);
            Assert.DoesNotContain(iDescribed, oIds);
            // Comparing the list with its own ascending sort shows the SHT_SIZE sort was applied.
            Assert.Equal(oIds.OrderBy(i => i), oIds);
            // Only MASTER_ID is given, with no OBJECT_ID, so the details call is refused.
            DataResponse oNoRecord = new GateWay.CMaster().GetMasterDetails(Request(sToken, ("MASTER_ID", 20L)));
            Assert.Contains("The master id or the object id is missing.", oNoRecord.ProcessDetails.SelectMany(d => d.Errors));
        }

        /// <summary>
        /// Same as AddSheetSize but with the operation and the whole row given by the caller; it is
        /// used for add (1), update (2) and removal (3).
        /// </summary>
        private static MasterDataResponse ChangeSheetSize(string sToken, int iOperation, Dictionary<string, object> oRow)
        {
            MasterDataRequest oRequest = new MasterDataRequest { Token = sToken, MasterId = 20, Operation = iOperation };
            oRequest.InputMasterData.Add(new List<Dictionary<string, object>> { oRow });
            return new GateWay.CMaster().ManageMaster(oRequest);
        }

        /// <summary>The engine updates and removes a record (MasterDataRequest: 2 update, 3 delete), read back by GetMasterData and GetMasterDetails.</summary>
        [Fact]
        public void MasterRecordIsUpdatedAndRemovedThroughTheEngine()
        {
            string sToken = TestSession.Open(18000);
            string sFirst = Unique("A2"), sSecond = Unique("A3");
            // The first record is updated and then removed; the second is the target of the
            // refused updates and must keep its value.
            int iFirst = AddSheetSize(sToken, sFirst).ObjectInfo[0].ObjectId;
            int iSecond = AddSheetSize(sToken, sSecond).ObjectInfo[0].ObjectId;

            // An update names its record by the key column SHT_SIZE inside the row.
            MasterDataResponse oUpdated = ChangeSheetSize(sToken, 2, new Dictionary<string, object> { { "PROCESS_ID", 1 }, { "SHT_SIZE", iFirst }, { "SHEET_SIZE", sFirst + "b" }, { "DESCRIPTION", "Changed" } });
            Assert.True(oUpdated.ProcessDetails[0].ProcessStatus == (int)CEnumerator.ProcessStatus.OwnerSuccess, string.Join(" | ", oUpdated.ProcessDetails.SelectMany(d => d.Errors)));
            // GetMasterData reads one record by ObjectId; its rows come back under DOC_SIZE_MSTR.
            DataResponse oData = new GateWay.CMaster().GetMasterData(new GetMasterDataRequest { Token = sToken, MasterId = 20, ObjectId = iFirst });
            List<BaseDataType> oRow = oData.DataList["DOC_SIZE_MSTR"].Single();
            Assert.Equal(sFirst + "b", Field(oRow, "SHEET_SIZE").ToString());
            Assert.Equal("Changed", Field(oRow, "DESCRIPTION").ToString());

            // Giving the second record the first one's new value is refused by the same unique
            // check as on add.
            MasterDataResponse oTaken = ChangeSheetSize(sToken, 2, new Dictionary<string, object> { { "PROCESS_ID", 1 }, { "SHT_SIZE", iSecond }, { "SHEET_SIZE", sFirst + "b" } });
            Assert.Contains("Sheet size already exists in Sheet sizes", string.Join(" ", oTaken.ProcessDetails[0].Errors));
            // A blank mandatory field is refused by ValidateDataUpdateMaster; the record keeps its value (read back below).
            MasterDataResponse oBlank = ChangeSheetSize(sToken, 2, new Dictionary<string, object> { { "PROCESS_ID", 1 }, { "SHT_SIZE", iSecond }, { "SHEET_SIZE", "" } });
            // NotEqual to OwnerSuccess is enough here; which failure status the engine sets is not
            // pinned.
            Assert.NotEqual((int)CEnumerator.ProcessStatus.OwnerSuccess, oBlank.ProcessDetails[0].ProcessStatus);
            Assert.Contains("Sheet size may not be left empty.", oBlank.ProcessDetails[0].Errors);

            // A removal naming no record is refused by ValidateDataRemoveMaster.
            MasterDataResponse oNoKey = ChangeSheetSize(sToken, 3, new Dictionary<string, object> { { "PROCESS_ID", 1 }, { "SHT_SIZE", "" } });
            Assert.NotEqual((int)CEnumerator.ProcessStatus.OwnerSuccess, oNoKey.ProcessDetails[0].ProcessStatus);
            Assert.Contains("Sheet size id must be given to remove the record.", oNoKey.ProcessDetails[0].Errors);
            // The removal's response is not checked; the empty read on the next line shows the
            // record is gone.
            ChangeSheetSize(sToken, 3, new Dictionary<string, object> { { "PROCESS_ID", 1 }, { "SHT_SIZE", iFirst } });
            Assert.Empty(new GateWay.CMaster().GetMasterData(new GetMasterDataRequest { Token = sToken, MasterId = 20, ObjectId = iFirst }).DataList["DOC_SIZE_MSTR"]);
            // GetMasterDetails takes MASTER_ID and OBJECT_ID as longs; the second record still has
            // its first SHEET_SIZE, so none of the refused updates changed it.
            DataResponse oDetails = new GateWay.CMaster().GetMasterDetails(Request(sToken, ("MASTER_ID", 20L), ("OBJECT_ID", (long)iSecond)));
            Assert.Equal(sSecond, Field(oDetails.DataList["DOC_SIZE_MSTR"].Single(), "SHEET_SIZE").ToString());
        }

        /// <summary>An activity master's update removes a sub-activity with none added (CMaster.UpdateActivityMaster), and the details read with no section list give all sections (CMaster.GetActivityMasterDetails).</summary>
        [Fact]
        public void ActivityUpdateRemovesASubActivityWithNoneAdded()
        {
            // The test calls CMaster directly on a signed-in baton, so refusals are read from
            // oBaton.Messages rather than from a response.
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            // The login result is not asserted in this test.
            new CAccessControl(ref oBaton).ManageLogin(Open(18090), ref bIdle);
            CMaster oMaster = new CMaster(ref oBaton);
            ActivityMasters oActivity = new ActivityMasters
            {
                activityMasterHeader = new ActivityMasterHeader { ACTIVITY_CODE = Unique("ACT"), ACTIVITY_DESCRIPTION = "Survey" },
                subActivityDetails = new List<SubActivityDetails> { new SubActivityDetails { SUB_ACTIVITY_DESCRIPTION = "Levels" }, new SubActivityDetails { SUB_ACTIVITY_DESCRIPTION = "Setting out" } }
            };
            // CreateActivityMaster writes ACTIVITY_ID into the header, which the next line reads.
            Assert.True(oMaster.CreateActivityMaster(oActivity) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            int iActivityId = oActivity.activityMasterHeader.ACTIVITY_ID.Value;
            // The Levels sub-activity's id is looked up by its description so the update can name
            // it.
            int iLevels = Convert.ToInt32(Scalar("SELECT SUB_ACTIVITY_ID FROM TSHT_ACTIVITY_DETAILS WHERE ACTIVITY_ID = {0} AND SUB_ACTIVITY_DESCRIPTION = 'Levels'", iActivityId.ToString()));

            // Only Levels is sent, with OPERATION_ID 2 and no other sub-activity; after the update
            // only Setting out is left, so OPERATION_ID 2 removes the row it names.
            oActivity.subActivityDetails = new List<SubActivityDetails> { new SubActivityDetails { SUB_ACTIVITY_ID = iLevels, SUB_ACTIVITY_DESCRIPTION = "Levels", OPERATION_ID = 2 } };
            Assert.True(oMaster.UpdateActivityMaster(oActivity) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            DataResponse oDetails = new DataResponse();
            // An empty token is passed because the call runs on the baton already signed in; no
            // section list is given, yet ACTIVITY_DETAILS is filled.
            oMaster.GetActivityMasterDetails(Request("", ("ACTIVITY_ID", iActivityId)), ref oDetails);
            Assert.Equal("Setting out", Field(oDetails.DataList["ACTIVITY_DETAILS"].Single(), "SUB_ACTIVITY_DESCRIPTION").ToString());
        }

        /// <summary>A unit of measure (master 56) is removed unless a task names its code (CommonMaster #280).</summary>
        [Fact]
        public void UnitOfMeasureNamedByATaskIsNotRemoved()
        {
            // Master 56 goes through the same generic engine as master 20; Unit sends one row with
            // the operation given.
            string sToken = TestSession.Open(81020);
            Func<int, Dictionary<string, object>, MasterDataResponse> Unit = (iOperation, oRow) =>
            {
                MasterDataRequest oRequest = new MasterDataRequest { Token = sToken, MasterId = 56, Operation = iOperation };
                oRequest.InputMasterData.Add(new List<Dictionary<string, object>> { oRow });
                return new GateWay.CMaster().ManageMaster(oRequest);
            };
            string sUsed = Unique("KG");
            // Two units are added, one to be named by a task and one not; ObjectInfo.Single gives
            // each new unit's id.
            int[] aiUnits = new[] { sUsed, Unique("MT") }.Select(s => Unit(1, new Dictionary<string, object> { { "PROCESS_ID", 1 }, { "UOM_CODE", s }, { "UOM", "Unit " + s } }).ObjectInfo.Single().ObjectId).ToArray();
            // The task row names the unit by its UOM_CODE, not its id, and that reference is what
            // blocks the removal; 81020 is reused as the task and WBS ids.
            Query("INSERT INTO WBS_DETAILS (TASK_ID, WBS_ID, TASK_NAME, UOM) VALUES (81020, 81020, 'Weigh', {0}) RETURNING TASK_ID", sUsed);
            // Remove returns the errors of the first process detail, which stay empty when the
            // removal goes through.
            Func<int, List<string>> Remove = iUnit => Unit(3, new Dictionary<string, object> { { "PROCESS_ID", 1 }, { "UOM_ID", iUnit } }).ProcessDetails[0].Errors;
            Assert.Contains("The unit of measure is used by a task: it cannot be removed.", Remove(aiUnits[0]));
            // An empty error list for the unused unit marks its removal as done.
            Assert.Empty(Remove(aiUnits[1]));
            // Rows counts what GetMasterData returns for a unit: 1 while it exists, 0 once
            // removed.
            Func<int, int> Rows = iUnit => new GateWay.CMaster().GetMasterData(new GetMasterDataRequest { Token = sToken, MasterId = 56, ObjectId = iUnit }).DataList["UOM_MSTR"].Count;
            Assert.Equal(1, Rows(aiUnits[0]));
            Assert.Equal(0, Rows(aiUnits[1]));
            // Removing the same unit again is refused because it no longer exists.
            Assert.Contains("UOM does not exist.", Remove(aiUnits[1]));
        }

        /// <summary>The typed lookups kept as trees (defect categories here): a child takes its parent's type and path, a bulk import links children to the serial number of their parent.</summary>
        [Fact]
        public void DefectCategoryTreeIsCreatedImportedAndListedWithItsPath()
        {
            string sToken = TestSession.Open(18001);
            string sCode = Unique("DC");
            // DEFECT_TYPE 1 is set on top categories; the imported child below has none and is
            // still listed under type 1.
            DefectCategory oTop = new DefectCategory { PROCESS_ID = 1, CATEGORY_CODE = sCode, CATEGORY_DESCRIPTION = "Finishes", DEFECT_TYPE = 1 };
            AssertSucceeded(new GateWay.CMaster().CreateDefectCategory(new DefectCategoryRequest { Token = sToken, defectCategories = new List<DefectCategory> { oTop } }));
            // In a bulk import PARENT_CATEGORY_ID names the SL_NO of another row in the same
            // request, not a stored id; here the child points to serial 1.
            ProcessResponse oImported = new GateWay.CMaster().BulkImportDefectCategory(new DefectCategoryRequest
            {
                Token = sToken,
                defectCategories = new List<DefectCategory>
                {
                    new DefectCategory { PROCESS_ID = 1, SL_NO = 1, CATEGORY_CODE = sCode + ".B", CATEGORY_DESCRIPTION = "Bulk top", DEFECT_TYPE = 1 },
                    new DefectCategory { PROCESS_ID = 2, SL_NO = 2, PARENT_CATEGORY_ID = 1, CATEGORY_CODE = sCode + ".B1", CATEGORY_DESCRIPTION = "Paint" }
                }
            });
            // ObjectInfo has one entry per row, and entry 0 is the serial-1 row, used as the
            // parent id below.
            Assert.Equal(2, oImported.ObjectInfo.Count);

            // Listed by DEFECT_TYPE 1, the child appears though it was sent without a type.
            DataResponse oList = new GateWay.CMaster().GetDefectCategoryList(Request(sToken, ("DEFECT_TYPE", 1)));
            List<BaseDataType> oChild = oList.DataList["DEFECT_CATEGORY_LIST"].Single(r => Field(r, "CATEGORY_CODE").ToString() == sCode + ".B1");
            Assert.Equal(oImported.ObjectInfo[0].ObjectId, Convert.ToInt32(Field(oChild, "PARENT_CATEGORY_ID")));
            // The child sits at level 1, and LEVEL_CODE_0 on the next line holds the code of its
            // level-0 ancestor, the tree path.
            Assert.Equal(1, Convert.ToInt32(Field(oChild, "CATEGORY_LEVEL")));
            Assert.Equal(sCode + ".B", Field(oChild, "LEVEL_CODE_0").ToString());

            // A top category whose code already exists is refused.
            ProcessResponse oAgain = new GateWay.CMaster().CreateDefectCategory(new DefectCategoryRequest { Token = sToken, defectCategories = new List<DefectCategory> { new DefectCategory { PROCESS_ID = 1, CATEGORY_CODE = sCode, CATEGORY_DESCRIPTION = "Again", DEFECT_TYPE = 1 } } });
            Assert.Contains("A defect category with this code already exists", string.Join(" ", oAgain.ProcessDetails[0].Errors));
            // The imported parent cannot be removed while its child exists.
            ProcessResponse oParent = new GateWay.CMaster().RemoveDefectCategory(new DefectCategoryRequest { Token = sToken, defectCategories = new List<DefectCategory> { new DefectCategory { PROCESS_ID = 1, DEFECT_CATEGORY_ID = oImported.ObjectInfo[0].ObjectId } } });
            Assert.Contains("has categories under it", string.Join(" ", oParent.ProcessDetails[0].Errors));
        }

        /// <summary>A bulk import links a child listed before its parent (a lower serial number) to that parent, and rows without serial number stay top categories (CMaster.ManageVendorManagementTemplate.cs).</summary>
        [Fact]
        public void DefectCategoryImportLinksAChildListedBeforeItsParent()
        {
            // The parent's number is different from the other tests' so the sessions stay apart.
            string sToken = TestSession.Open(8844);
            string sCode = Unique("DI");
            // The child comes first with PARENT_CATEGORY_ID 2, the serial of the row after it; the
            // link still resolves, so parents are matched across the whole request, not only among
            // rows already written.
            ProcessResponse oImported = new GateWay.CMaster().BulkImportDefectCategory(new DefectCategoryRequest
            {
                Token = sToken,
                defectCategories = new List<DefectCategory>
                {
                    new DefectCategory { PROCESS_ID = 1, SL_NO = 1, PARENT_CATEGORY_ID = 2, CATEGORY_CODE = sCode + ".1", CATEGORY_DESCRIPTION = "Paint" },
                    new DefectCategory { PROCESS_ID = 2, SL_NO = 2, CATEGORY_CODE = sCode, CATEGORY_DESCRIPTION = "Finishes", DEFECT_TYPE = 1 },
                    new DefectCategory { PROCESS_ID = 3, CATEGORY_CODE = sCode + "X", CATEGORY_DESCRIPTION = "Joinery", DEFECT_TYPE = 1 },
                    new DefectCategory { PROCESS_ID = 4, CATEGORY_CODE = sCode + "Y", CATEGORY_DESCRIPTION = "Glazing", DEFECT_TYPE = 1 }
                }
            });
            // Four rows give four ObjectInfo entries, including the two rows without SL_NO.
            Assert.Equal(4, oImported.ObjectInfo.Count);
            DataResponse oList = new GateWay.CMaster().GetDefectCategoryList(Request(sToken, ("DEFECT_TYPE", 1)));
            List<BaseDataType> oChild = oList.DataList["DEFECT_CATEGORY_LIST"].Single(r => Field(r, "CATEGORY_CODE").ToString() == sCode + ".1");
            // The parent's id is found by ProcessId 2, so this check does not depend on the order
            // of ObjectInfo.
            Assert.Equal(oImported.ObjectInfo.Single(o => o.ProcessId == 2).ObjectId, Convert.ToInt32(Field(oChild, "PARENT_CATEGORY_ID")));
            // Codes without a dot are the three top rows here; each must have an empty
            // PARENT_CATEGORY_ID, so the rows without serial number were linked to nothing.
            Assert.All(oList.DataList["DEFECT_CATEGORY_LIST"].Where(r => Field(r, "CATEGORY_CODE").ToString().StartsWith(sCode) && !Field(r, "CATEGORY_CODE").ToString().Contains(".")), r => Assert.Equal("", Convert.ToString(Field(r, "PARENT_CATEGORY_ID"))));
        }

        /// <summary>A user who may only read the risk categories cannot add one; given the add right, the user can (CMaster.CreateRiskCategory.cs).</summary>
        [Fact]
        public void RiskCategoryIsAddedOnlyWithTheAddRight()
        {
            // Two sessions: an admin who grants rights, and a user who only has the rights granted
            // here.
            CBaton oAdmin = ProjectTests.SignedIn(8845);
            string sUser;
            // SignedInAs hands back the new user's login through sUser, which the grants then
            // name.
            CBaton oUser = SecurityTests.SignedInAs(8846, out sUser, 8846);
            // Read alone is granted on item 108, so the add below is refused.
            GrantOnMasterItem(oAdmin, 108, sUser, (int)CEnumerator.Masters.Security.Read);
            Func<string, ProcessResponse> Create = sCode => new GateWay.CMaster().CreateRiskCategory(new RiskCategoryMasterRequest { Token = oUser.msToken, riskCategoryMaster = new List<RiskCategoryMaster> { new RiskCategoryMaster { PROCESS_ID = 1, RISK_CATEGORY_CODE = sCode, RISK_CATEGORY_DESC = "Weather" } } });
            // Spaces are removed from the code; the same code is looked for in the table after the
            // refusal.
            string sReadOnly = Unique("RK").Replace(" ", "");
            Assert.Contains("You have not been given the right to add on this master.", Create(sReadOnly).ProcessDetails[0].Errors);
            // No row with the code shows the refusal wrote nothing.
            Assert.Empty(Query("SELECT 1 FROM RISK_CATEGORY_MASTER WHERE RISK_CATEGORY_CODE = {0}", sReadOnly).Rows);
            // With Create granted on the same item the add goes through; a new code is used so the
            // earlier one plays no part.
            GrantOnMasterItem(oAdmin, 108, sUser, (int)CEnumerator.Masters.Security.Create);
            AssertSucceeded(Create(Unique("RK").Replace(" ", "")));
        }

        /// <summary>A risk consequence is changed by a user given the edit right on the masters and refused to one without it (CMaster.CreateRiskConsequence.cs).</summary>
        [Fact]
        public void RiskConsequenceIsChangedOnlyWithTheEditRight()
        {
            CBaton oAdmin = ProjectTests.SignedIn(8847);
            string sUser;
            CBaton oUser = SecurityTests.SignedInAs(8848, out sUser, 8848);
            // The admin creates the consequence so the user's edit has a row to act on.
            ProcessResponse oCreated = new GateWay.CMaster().CreateRiskConsequence(new RiskConsequenceMasterRequest { Token = oAdmin.msToken, riskConsequenceMaster = new List<RiskConsequenceMaster> { new RiskConsequenceMaster { PROCESS_ID = 1, RISK_CONSEQUENCE_CODE = Unique("RC").Replace(" ", ""), RISK_CONSEQUENCE_DESC = "Delay", RISK_CONSEQUENCE_TYPE = 1, IS_LEAF_LEVEL = 1, SL_NO = 1 } } });
            AssertSucceeded(oCreated);
            int iId = oCreated.ObjectInfo[0].ObjectId;
            // Change sends only the id and a new description, under the user's token.
            Func<string, ProcessResponse> Change = sDesc => new GateWay.CMaster().UpdateRiskConsequence(new RiskConsequenceMasterRequest { Token = oUser.msToken, riskConsequenceMaster = new List<RiskConsequenceMaster> { new RiskConsequenceMaster { PROCESS_ID = 1, RISK_CONSEQUENCE_ID = iId, RISK_CONSEQUENCE_DESC = sDesc } } });
            Assert.Contains("You have not been given the right to edit on masters objects.", Change("Refused").ProcessDetails[0].Errors);
            // Edit is granted on the masters object as a whole, not on item 108 as for the risk
            // categories.
            GrantOnMasterItem(oAdmin, (int)CEnumerator.Objects.Masters, sUser, (int)CEnumerator.Masters.Security.Edit);
            AssertSucceeded(Change("Late delivery"));
            // The stored description is read back to show the edit reached the table.
            Assert.Equal("Late delivery", Scalar("SELECT RISK_CONSEQUENCE_DESC FROM RISK_CONSEQUENCE_MASTER WHERE RISK_CONSEQUENCE_ID = {0}::int", iId.ToString()));
        }

        /// <summary>Removing a risk consequence that does not exist is refused; one that exists is removed.</summary>
        [Fact]
        public void RiskConsequenceIsRemovedAndAnUnknownOneIsRefused()
        {
            CBaton oBaton = ProjectTests.SignedIn(72320);
            string sToken = oBaton.msToken;
            // Delete on the masters is granted to ADMIN before any removal is tried.
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.Masters, "ADMIN", (int)CEnumerator.Masters.Security.Delete);
            // The row is inserted directly with id 72320, and 72321 beside it is used as an id
            // with no row.
            int iId = Convert.ToInt32(Scalar("INSERT INTO RISK_CONSEQUENCE_MASTER (RISK_CONSEQUENCE_ID, RISK_CONSEQUENCE_CODE) VALUES (72320, {0}) RETURNING RISK_CONSEQUENCE_ID", Unique("RC")));
            Func<int, ProcessResponse> fRemove = i => new GateWay.CMaster().RemoveRiskConsequence(new RiskConsequenceMasterRequest { Token = sToken, riskConsequenceMaster = new List<RiskConsequenceMaster> { new RiskConsequenceMaster { PROCESS_ID = 1, RISK_CONSEQUENCE_ID = i } } });
            // Removal of the id with no row is refused; it is only checked as not Success.
            Assert.NotEqual((int)ReturnCode.Success, fRemove(72321).ProcessDetails[0].ProcessStatus);
            AssertSucceeded(fRemove(iId));
            // No row left with the id confirms the removal.
            Assert.Empty(Query("SELECT 1 FROM RISK_CONSEQUENCE_MASTER WHERE RISK_CONSEQUENCE_ID = 72320").Rows);
        }

        /// <summary>An external origin (ORIGIN_TYPE 1) takes an active user of its own as its default user, and that user's e-mail (GetOriginDetails); a user of no origin is refused.</summary>
        [Fact]
        public void ExternalOriginTakesAnActiveUserOfItsOwnAsDefaultUser()
        {
            string sToken = TestSession.Open(71060);
            Func<OriginMaster, ProcessResponse> Manage = o => new GateWay.CMaster().ManageOrigin(new OriginMasterRequest { Token = sToken, originMaster = new List<OriginMaster> { o } });
            // OPERATION_ID 1 adds the origin and ORIGIN_TYPE 1 makes it external.
            ProcessResponse oAdded = Manage(new OriginMaster { PROCESS_ID = 1, OPERATION_ID = 1, ORIGIN_TYPE = 1, ORIGIN_CODE = Unique("V").Replace(" ", ""), ORIGIN_NAME = Unique("Vendor") });
            AssertSucceeded(oAdded);
            int iOrigin = oAdded.ObjectInfo[0].ObjectId;
            // A user with a fixed id and an external e-mail is inserted straight into USER_MSTR as
            // a member of the new origin.
            Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME, ORIGIN_ID, EXT_MAIL_ID) VALUES (71061, {0}, {0}, {1}::int, 'vendor@example.org') RETURNING USER_ID", Unique("V"), iOrigin.ToString());
            // Defaulted builds an update (OPERATION_ID 2) that sets only the default user.
            Func<int, OriginMaster> Defaulted = iUser => new OriginMaster { PROCESS_ID = 1, OPERATION_ID = 2, ORIGIN_ID = iOrigin, ORIGIN_TYPE = 1, ORIGIN_NAME = "Vendor", DEFAULT_USER_ID = iUser };

            // User 1 is not a member of the new origin, so the update is refused with exactly one
            // error.
            Assert.Equal("The default user of the origin is not an active user of the origin.", Assert.Single(Manage(Defaulted(1)).ProcessDetails[0].Errors));
            AssertSucceeded(Manage(Defaulted(71061)));
            List<BaseDataType> oOrigin = Assert.Single(new GateWay.CMaster().GetOriginDetails(Request(sToken, ("ORIGIN_ID", iOrigin))).DataList["ORIGIN"]);
            // The default user id and the e-mail are joined into one string to check both in one
            // assertion; the e-mail comes from the user's EXT_MAIL_ID.
            Assert.Equal("71061 vendor@example.org", Field(oOrigin, "DEFAULT_USER_ID") + " " + Field(oOrigin, "EMAIL"));
        }

        /// <summary>An internal origin (type 0, refused while OriginType did not define it) keeps its specialisation (one the master lacks refused, Master #254) and the exchange details of an enrolled system, and an update changes them (eFinance #3) and its code (Master #92).</summary>
        [Fact]
        public void InternalOriginKeepsItsSpecialisationAndXchangeDetails()
        {
            // CStandIns.EnsureStarted runs before the web API call made through CWebAPIManager
            // below.
            PelvaNix.StandIns.CStandIns.EnsureStarted();
            CBaton oBaton = ProjectTests.SignedIn(77640);
            // System 77640 is enrolled first, so the origin can name it as its SYSTEM_ID below.
            AssertSucceeded(new CWebAPIManager(ref oBaton).Post<Wrench_DataContract.WrenchXchange.XchangeEnrollmentRequest, ProcessResponse>("Enrollment/EnrollWrenchXchange", new Wrench_DataContract.WrenchXchange.XchangeEnrollmentRequest
            {
                xchangeEnrollment = new List<Wrench_DataContract.WrenchXchange.XchangeEnrollment> { new Wrench_DataContract.WrenchXchange.XchangeEnrollment { partitionKey = "s1", rowKey = "77640", organisationName = "Unit 77640", status = 1 } }
            }));
            Func<OriginMaster, ProcessResponse> Manage = o => new GateWay.CMaster().ManageOrigin(new OriginMasterRequest { Token = oBaton.msToken, originMaster = new List<OriginMaster> { o } });
            // ON CONFLICT DO NOTHING keeps the insert from failing when the specialisation row
            // already exists.
            Query("INSERT INTO SPECIALISATION_MASTER (SPECIALISATION_ID, SPECIALISATION_NAME) VALUES (77640, 'Civil') ON CONFLICT DO NOTHING RETURNING SPECIALISATION_ID");
            // New builds an internal origin (type 0) with one specialisation link and exchange
            // details, both marked as added (OPERATION_ID 1).
            Func<int, OriginMaster> New = iSpecialisation => new OriginMaster { PROCESS_ID = 1, OPERATION_ID = 1, ORIGIN_TYPE = 0, ORIGIN_CODE = Unique("I").Replace(" ", ""), ORIGIN_NAME = Unique("Unit"),
                originSpecialistaionLink = new List<Wrench_DataContract.VendorManagement.OriginSpecialistaionLink> { new Wrench_DataContract.VendorManagement.OriginSpecialistaionLink { OPERATION_ID = 1, SPECIALISATION_ID = iSpecialisation } },
                originWrenchXchangeDetails = new OriginWrenchXchangeDetails { OPERATION_ID = 1, SYSTEM_ID = "77640", STATUS = "1", SERVER_URL = "http://localhost/a" } };
            // 77641 has no row in SPECIALISATION_MASTER, so the add is refused with this message.
            Assert.Contains("A specialisation linked to the origin has been discontinued.", Manage(New(77641)).ProcessDetails[0].Errors);
            ProcessResponse oAdded = Manage(New(77640));
            AssertSucceeded(oAdded);
            int iOrigin = oAdded.ObjectInfo[0].ObjectId;
            string sCode = Unique("J").Replace(" ", "");
            // The update sends a new code and exchange details with OPERATION_ID 2, STATUS 2 and a
            // second URL, and no specialisation list.
            AssertSucceeded(Manage(new OriginMaster { PROCESS_ID = 1, OPERATION_ID = 2, ORIGIN_ID = iOrigin, ORIGIN_TYPE = 0, ORIGIN_NAME = "Unit", ORIGIN_CODE = sCode,
                originWrenchXchangeDetails = new OriginWrenchXchangeDetails { OPERATION_ID = 2, SYSTEM_ID = "77640", STATUS = "2", SERVER_URL = "http://localhost/b" } }));
            List<BaseDataType> oOrigin = Assert.Single(new GateWay.CMaster().GetOriginDetails(Request(oBaton.msToken, ("ORIGIN_ID", iOrigin))).DataList["ORIGIN"]);
            // Code, status and URL are joined to check that all three took the update's values.
            Assert.Equal(sCode + " 2 http://localhost/b", Field(oOrigin, "ORIGIN_CODE") + " " + Field(oOrigin, "STATUS") + " " + Field(oOrigin, "SERVER_URL"));
            // The specialisation link made on the add is still there after an update that did not
            // send it.
            Assert.Equal("77640", Scalar("SELECT SPECIALISATION_ID FROM ORIGIN_SPECIALISATION_LINK WHERE ORIGIN_ID = {0}::int", iOrigin.ToString()).ToString());
        }

        #endregion

        #region Object types

        /// <summary>
        /// Every type made here has AGING_DAYS as the string "5", which reads back as the number 5.
        /// </summary>
        private static ProcessResponse CreateType(string sToken, string sCode, int iCategory)
        {
            // PROCESS_ID 1 and a single type per request, so ProcessDetails[0] and ObjectInfo[0]
            // refer to this type.
            TypeMasters oType = new TypeMasters { PROCESS_ID = 1, TypeMasterHeader = new TypeMasterHeader { TYPE_CODE = sCode, TYPE_DESC = "Shop drawing", CATEGORY = iCategory, AGING_DAYS = "5" } };
            return new GateWay.CMaster().CreateTypeMaster(new TypeMasterRequest { Token = sToken, typeMasters = new List<TypeMasters> { oType } });
        }

        [Fact]
        public void TypeCreatedIsReadBackWithItsDetails()
        {
            string sToken = TestSession.Open(9330);
            string sCode = Unique("SD");
            ProcessResponse oCreated = CreateType(sToken, sCode, 1);
            AssertSucceeded(oCreated);
            // TYPE_ID is read from ObjectInfo, not from the request object.
            long iTypeId = oCreated.ObjectInfo[0].ObjectId;

            DataResponse oDetails = new GateWay.CMaster().GetTypeMasterDetails(Request(sToken, ("TYPE_ID", iTypeId)));
            AssertSucceeded(oDetails);
            List<BaseDataType> oRow = oDetails.DataList["TYPE_MASTER"].Single();
            Assert.Equal(sCode, Field(oRow, "TYPE_CODE").ToString());
            Assert.Equal(5, Convert.ToInt32(Field(oRow, "AGING_DAYS")));
            Assert.Equal("ADMIN", Field(oRow, "LAST_EDITED_BY").ToString());
            // A type made without mail templates has an empty TYPE_MAIL_TEMP_DTLS list, and the
            // key is still present.
            Assert.Empty(oDetails.DataList["TYPE_MAIL_TEMP_DTLS"]);

            // A mail template marked new (OPERATION_ID 0, what the checks take as new) is written with the type.
            TypeMasters oMailed = new TypeMasters { PROCESS_ID = 1, TypeMasterHeader = new TypeMasterHeader { TYPE_CODE = Unique("SD"), TYPE_DESC = "Mailed", CATEGORY = 0 },
                TypeMasterMailTemplates = new List<TypeMasterMailTemplate> { new TypeMasterMailTemplate { OPERATION_ID = 0, TYPE_OPERATION_ID = 3, MAIL_TEMPLATE_ID = 5 } } };
            ProcessResponse oMailedCreated = new GateWay.CMaster().CreateTypeMaster(new TypeMasterRequest { Token = sToken, typeMasters = new List<TypeMasters> { oMailed } });
            AssertSucceeded(oMailedCreated);
            oDetails = new GateWay.CMaster().GetTypeMasterDetails(Request(sToken, ("TYPE_ID", (long)oMailedCreated.ObjectInfo[0].ObjectId)));
            // The template row reads back with OPERATION_ID holding the type operation 3 and
            // MAIL_TMPL_ID the template 5.
            Assert.Equal("3 5", Field(oDetails.DataList["TYPE_MAIL_TEMP_DTLS"].Single(), "OPERATION_ID") + " " + Field(oDetails.DataList["TYPE_MAIL_TEMP_DTLS"].Single(), "MAIL_TMPL_ID"));
            // and so is one added by the update (the masters' Edit right).
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            // GrantOnMasterItem needs a signed-in baton, so the same token is logged in on a new
            // one.
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.Masters, "ADMIN", (int)CEnumerator.Masters.Security.Read, (int)CEnumerator.Masters.Security.Edit);
            // The update names the created type by id and changes the template's TYPE_OPERATION_ID
            // to 6 while OPERATION_ID stays 0.
            oMailed.TypeMasterHeader.TYPE_ID = oMailedCreated.ObjectInfo[0].ObjectId;
            oMailed.TypeMasterMailTemplates[0].TYPE_OPERATION_ID = 6;
            AssertSucceeded(new GateWay.CMaster().UpdateTypeMaster(new TypeMasterRequest { Token = sToken, typeMasters = new List<TypeMasters> { oMailed } }));
            // string_agg orders the operation ids and gives "3,6": the update added a second
            // template row and kept the first.
            Assert.Equal("3,6", Scalar("SELECT string_agg(OPERATION_ID || '', ',' ORDER BY OPERATION_ID) FROM TYPE_MAIL_TEMP_DTLS WHERE TYPE_ID = {0}::int", oMailed.TypeMasterHeader.TYPE_ID.ToString()));
        }

        [Fact]
        public void TypeIsRefusedForATakenCodeInItsCategoryOrAnUnknownCategory()
        {
            string sToken = TestSession.Open(9331);
            string sCode = Unique("SD");
            // The same code is refused within category 1 and accepted in category 2 two lines
            // down, so codes are unique per category.
            AssertSucceeded(CreateType(sToken, sCode, 1));
            ProcessResponse oAgain = CreateType(sToken, sCode, 1);
            Assert.Equal((int)ReturnCode.Failure, oAgain.ProcessDetails[0].ProcessStatus);
            Assert.Contains("already exists in the category", string.Join(" ", oAgain.ProcessDetails[0].Errors));
            // This second row with the code is what the count at the end expects beside the first.
            AssertSucceeded(CreateType(sToken, sCode, 2));

            // Category 7 is refused as not valid.
            ProcessResponse oBadCategory = CreateType(sToken, Unique("SD"), 7);
            Assert.Contains("category of the type is not valid", string.Join(" ", oBadCategory.ProcessDetails[0].Errors));
            // TEMPLATE_ID 67362 is used as a template id with no transmittal template behind it.
            TypeMasters oCover = new TypeMasters { PROCESS_ID = 1, TypeMasterHeader = new TypeMasterHeader { TYPE_CODE = Unique("SD"), TYPE_DESC = "Cover", CATEGORY = 1, AGING_DAYS = "5", TEMPLATE_ID = 67362 } };
            Assert.Contains("The transmittal template does not exist.", new GateWay.CMaster().CreateTypeMaster(new TypeMasterRequest { Token = sToken, typeMasters = new List<TypeMasters> { oCover } }).ProcessDetails[0].Errors);
            // Two rows with the code, in categories 1 and 2; the refused creates added nothing.
            Assert.Equal(2L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM TYPE_MSTR WHERE TYPE_CODE = {0}", sCode)));
        }

        /// <summary>A type is not changed to name a distribution list that does not exist (ValidateUpdateTypeMaster).</summary>
        [Fact]
        public void TypeUpdateIsRefusedForADistributionListThatDoesNotExist()
        {
            string sToken = TestSession.Open(9332);
            string sCode = Unique("SD");
            ProcessResponse oCreated = CreateType(sToken, sCode, 1);
            AssertSucceeded(oCreated);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.Masters, "ADMIN", (int)CEnumerator.Masters.Security.Read, (int)CEnumerator.Masters.Security.Edit);
            // DIST_LIST_ID 987653 is used as a list id with no distribution list; the rest of the
            // header repeats the created values.
            TypeMasters oType = new TypeMasters { PROCESS_ID = 1, TypeMasterHeader = new TypeMasterHeader { TYPE_ID = oCreated.ObjectInfo[0].ObjectId, TYPE_CODE = sCode, TYPE_DESC = "Shop drawing", CATEGORY = 1, AGING_DAYS = "5", DIST_LIST_ID = 987653 } };
            ProcessResponse oRefused = new GateWay.CMaster().UpdateTypeMaster(new TypeMasterRequest { Token = sToken, typeMasters = new List<TypeMasters> { oType } });
            Assert.Contains("The distribution list of the type does not exist.", oRefused.ProcessDetails[0].Errors);
            // DIST_LIST_ID is still null (DBNull) in the table, so nothing from the refused update
            // was stored.
            Assert.Equal(DBNull.Value, Scalar("SELECT DIST_LIST_ID FROM TYPE_MSTR WHERE TYPE_ID = {0}::int", oCreated.ObjectInfo[0].ObjectId.ToString()));
        }

        /// <summary>
        /// Adds a template whose details fill cells A1, A2 and so on in the order of the property
        /// ids given, each with the next SL_NO; properties 1 and 3 give A1 for 1 and A2 for 3, and
        /// none gives a template with no details.
        /// </summary>
        private static ProcessResponse ManageTemplate(string sToken, string sName, params int[] aiProperties)
        {
            int iAdd = (int)CEnumerator.OperationType.Add;
            // SAVE_WITHOUT_PHYSICALFILE 1 lets the template be added without a file; REMARKS
            // repeats the name.
            TemplateMaster oTemplate = new TemplateMaster { PROCESS_ID = 1,
                templateHeader = new TemplateHeader { OPERATION_ID = iAdd, TEMPLATE_NAME = sName, TEMPLATE_CATEGORY_ID = 1, OBJECT_TYPE = 5, SAVE_WITHOUT_PHYSICALFILE = 1, REMARKS = sName },
                templateDetails = aiProperties.Select((p, i) => new TemplateDetail { OPERATION_ID = iAdd, PROPERTY_ID = p, PROPERTY_TYPE = 1, CONTAINER = "header", LOCATION = "A" + (i + 1), SL_NO = i + 1 }).ToList() };
            return new GateWay.CMaster().ManageTemplateMaster(new TemplateMasterRequest { Token = sToken, templateMaster = new List<TemplateMaster> { oTemplate } });
        }

        [Fact]
        public void TemplatesAreListedAndReadWithTheirFieldsAndANameIsTakenOnce()
        {
            string sToken = TestSession.Open(20120);
            string sFirst = Unique("Cover"), sSecond = Unique("Cover");
            AssertSucceeded(ManageTemplate(sToken, sFirst, 1, 3));
            AssertSucceeded(ManageTemplate(sToken, sSecond));
            Assert.Contains("A template with this name exists already.", ManageTemplate(sToken, sFirst).ProcessDetails[0].Errors);

            // The list is filtered by TEMPLATE_CATEGORY_ID 1, the category ManageTemplate uses.
            DataResponse oList = new GateWay.CMaster().GetTemplateMasterList(Request(sToken, ("TEMPLATE_CATEGORY_ID", 1)));
            AssertSucceeded(oList);
            List<string> oNames = oList.DataList["TemplateMasterList"].Select(r => Field(r, "TEMPLATE_NAME").ToString()).ToList();
            Assert.Contains(sFirst, oNames);
            Assert.Contains(sSecond, oNames);
            // The template id is read from TEMPLATE_HEADER by its unique name.
            int iFirst = Convert.ToInt32(Scalar("SELECT TEMPLATE_ID FROM TEMPLATE_HEADER WHERE TEMPLATE_NAME = {0}", sFirst));
            DataResponse oDetails = new GateWay.CMaster().GetTemplateMasterDetails(Request(sToken, ("TEMPLATE_ID", iFirst)));
            Assert.Equal(sFirst, Field(oDetails.DataList["TEMPLATE_HEADER"].Single(), "TEMPLATE_NAME").ToString());
            // The details come back in slot order, A1 then A2, one per property sent.
            Assert.Equal(new[] { "A1", "A2" }, oDetails.DataList["TEMPLATE_DETAILS"].Select(r => Field(r, "LOCATION").ToString()));

            // Template-object links: the template is linked with the root genealogy node, read back by its links, and an unknown template is refused.
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle);
            // Template-object links go through CUtility on a baton signed in with the same token.
            CUtility oUtility = new CUtility(ref oBaton);
            // OPERATION_ID 0 adds the link between the template and object 1 of object type 10.
            Assert.Equal(ReturnCode.Success, oUtility.ManageTemplateObjectLink(new Wrench_DataContract.Genealogy.TemplateObjectLink { PROCESS_ID = 1, TEMPLATE_ID = iFirst, OBJECT_TYPE = 10, OBJECT_ID = 1, OPERATION_ID = 0 }));
            DataResponse oLinks = oUtility.GetTemplateObjectLinks(Request(sToken, ("TEMPLATE_ID", iFirst), ("OBJECT_TYPE", 10)));
            Assert.Equal("1", Field(oLinks.DataList["TEMPLATE_OBJECT_LINKS"].Single(), "OBJECT_ID").ToString());
            // The unknown template id is refused and the reason is left on the baton, checked on
            // the next line.
            Assert.NotEqual(ReturnCode.Success, oUtility.ManageTemplateObjectLink(new Wrench_DataContract.Genealogy.TemplateObjectLink { PROCESS_ID = 1, TEMPLATE_ID = 987654, OBJECT_TYPE = 10, OBJECT_ID = 1, OPERATION_ID = 0 }));
            Assert.Contains(oBaton.Messages, m => m.Message == "The template does not exist.");
        }

        [Fact]
        public void TemplateEditedKeepsItsDesktopConnectorAndRemovedLeavesNoMappingSettings()
        {
            string sToken = TestSession.Open(93203);
            string sName = Unique("Sheet");
            // The detail carries a more-info record with IS_MANDATORY set, stored in
            // TEMPLATE_DETAIL_MORE_INFO.
            TemplateMaster oTemplate = new TemplateMaster { PROCESS_ID = 1,
                templateHeader = new TemplateHeader { OPERATION_ID = (int)CEnumerator.OperationType.Add, TEMPLATE_NAME = sName, TEMPLATE_CATEGORY_ID = 1, OBJECT_TYPE = 5, SAVE_WITHOUT_PHYSICALFILE = 1, USE_DESKTOP_CONNECTOR = 0 },
                templateDetails = new List<TemplateDetail> { new TemplateDetail { OPERATION_ID = (int)CEnumerator.OperationType.Add, PROPERTY_ID = 1, PROPERTY_TYPE = 1, CONTAINER = "header", LOCATION = "A1", SL_NO = 1,
                    templateMoreInfo = new TemplateMoreInfo { IS_MANDATORY = "1" } } } };
            TemplateMasterRequest oRequest = new TemplateMasterRequest { Token = sToken, templateMaster = new List<TemplateMaster> { oTemplate } };
            AssertSucceeded(new GateWay.CMaster().ManageTemplateMaster(oRequest));
            // The template and detail ids are read from the tables by name, and the more-info row
            // under the detail is counted: one.
            int iTemplate = Convert.ToInt32(Scalar("SELECT TEMPLATE_ID FROM TEMPLATE_HEADER WHERE TEMPLATE_NAME = {0}", sName));
            string sDetail = Scalar("SELECT TEMPLATE_DETAILS_ID FROM TEMPLATE_DETAILS WHERE TEMPLATE_ID = {0}::int", iTemplate.ToString()).ToString();
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM TEMPLATE_DETAIL_MORE_INFO WHERE TEMPLATE_DETAILS_ID = {0}::int", sDetail)));

            // The edit writes the desktop connector where the add wrote it, and the list reads it back.
            oTemplate.templateHeader = new TemplateHeader { OPERATION_ID = (int)CEnumerator.OperationType.Edit, TEMPLATE_ID = iTemplate, TEMPLATE_CATEGORY_ID = 1, SAVE_WITHOUT_PHYSICALFILE = 1, USE_DESKTOP_CONNECTOR = 1 };
            // Details are set to null so the edit sends the header only; oRequest still holds
            // oTemplate, so the same request carries the edited header.
            oTemplate.templateDetails = null;
            AssertSucceeded(new GateWay.CMaster().ManageTemplateMaster(oRequest));
            DataResponse oList = new GateWay.CMaster().GetTemplateMasterList(Request(sToken, ("TEMPLATE_CATEGORY_ID", 1)));
            // The list is read back to show USE_DESKTOP_CONNECTOR went from 0 to 1.
            Assert.Equal(1, Convert.ToInt32(Field(oList.DataList["TemplateMasterList"].Single(r => Field(r, "TEMPLATE_NAME").ToString() == sName), "USE_DESKTOP_CONNECTOR")));

            // Removed, the template takes the settings of its mappings with it.
            oTemplate.templateHeader = new TemplateHeader { OPERATION_ID = (int)CEnumerator.OperationType.Delete, TEMPLATE_ID = iTemplate, TEMPLATE_CATEGORY_ID = 1 };
            // The removal header carries only the id and the category.
            AssertSucceeded(new GateWay.CMaster().ManageTemplateMaster(oRequest));
            // A null result means no header row with the id was found.
            Assert.Null(Scalar("SELECT TEMPLATE_ID FROM TEMPLATE_HEADER WHERE TEMPLATE_ID = {0}::int", iTemplate.ToString()));
            // The count of more-info rows for the old detail id falls to 0, so the removal took
            // them too.
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM TEMPLATE_DETAIL_MORE_INFO WHERE TEMPLATE_DETAILS_ID = {0}::int", sDetail)));
        }

        [Fact]
        public void VendorTemplateWhoseFileCannotBeReadIsRefusedWithTheReadError()
        {
            // A vendor-management template with an xlsx file name and URL is sent under a session
            // opened inline.
            TemplateMaster oTemplate = new TemplateMaster { PROCESS_ID = 1, templateHeader = new TemplateHeader { OPERATION_ID = (int)CEnumerator.OperationType.Add, TEMPLATE_NAME = Unique("Sheet"),
                TEMPLATE_CATEGORY_ID = (int)CEnumerator.TemplateCategory.VendorManagement, OBJECT_TYPE = 5, TEMPLATE_FILE_TYPE = "xlsx", TEMPLATE_FILE_NAME = "Vendor.xlsx", TEMPLATE_FILE_URL = "Vendor.xlsx" } };
            ProcessResponse oRefused = new GateWay.CMaster().ManageTemplateMaster(new TemplateMasterRequest { Token = TestSession.Open(86403), templateMaster = new List<TemplateMaster> { oTemplate } });
            // Distinct folds repeated copies of the read error, so this is the only distinct error
            // reported.
            Assert.Equal(new[] { "The file manager does not support reading .xlsx files on this installation." }, oRefused.ProcessDetails[0].Errors.Distinct());
        }

        #endregion

        /// <summary>A row after the first whose start date lies past the days of its calendar gets no due date, and GetDueDate says it failed.</summary>
        [Fact]
        public void DueDatePastTheDaysOfTheCalendarIsNotReportedAsFound()
        {
            string sToken = TestSession.Open(9303);
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle));
            CUtility oUtility = new CUtility(ref oBaton);
            DataSet oDue = oUtility.GetSchemaDueDate();
            // The first row is one the calendar can answer; the second starts far past the days of
            // the calendar, so the call as a whole must not report success.
            oDue.Tables[0].Rows.Add(1, new DateTime(2030, 1, 7), 3m, 0, "ADMIN");
            oDue.Tables[0].Rows.Add(2, new DateTime(2040, 1, 9), 3m, 0, "ADMIN");
            // Only the overall return code is checked; DUE_DATE of neither row is asserted.
            Assert.NotEqual(ReturnCode.Success, oUtility.GetDueDate(ref oDue));
        }
    }
}
