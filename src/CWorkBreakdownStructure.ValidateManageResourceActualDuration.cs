/*
 * Validates added and updated actual-duration bookings for resources on one task. After the
 * input-shape, field and task VIEW-security checks, it resolves the task's order, loads that
 * project's start and end dates and role-mandatory flag, and reads system timelog settings. Each
 * added row gets lookup queries plus holiday, project-window, booking-code, availability and
 * timesheet checks. Updated rows get similar checks, but blank fields are filled from the stored
 * resource-actual record. Failures add moBaton messages and clear one shared flag, a few return at
 * once, and gcSuccess needs the flag intact.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.Project;



namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Every early return, the catch block and any cleared bIsDatesOK leave rc at gcFailed.
        /// Reasons go into moBaton; some messages are guarded with Contains and some are added once
        /// per failing row.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageResourceActualDuration(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.gcFailed;
            CDBManager oDb = null;
            DataSet oDS = null;
            DataSet oDSSys = null;
            // These stay at DateTime.MinValue when the project dates are empty. An empty
            // START_DATE keeps bIsStartDateOk true, so the lower bound becomes MinValue and never
            // rejects a booking.
            DateTime dtProjectStartDate = default(DateTime);
            DateTime dtProjectEndDate = default(DateTime);
            DateTime dtBookingDate = default(DateTime);
            List<string> asParms = null;
            List<string> asSQL = null;
            // Stays -1 when the task's parent-project query returns no row. That -1 is then passed
            // as the order to the project-details query and to every booking check.
            int orderId = -1;
            int miTaskId = -1;
            int recordCount = -1;
            bool bIsStartDateOk = true;
            bool bIsEndDateOk = true;
            bool bIsBookingDateOk = true;
            bool bIsDatesOK = true;
            DataSet oDSCalendar = null;
            DataSet oDSResdtls = null;
            DateTime dtProneDate;
            // The system settings start at -1 and are compared only with 1. A missing SYS_CONFIG
            // row therefore behaves as if every restriction were off.
            int miBlockOldTimelogDays = -1;
            int miIsProjectMandatory = -1;
            int miIsHolidayRestricted = -1;
            int miIsOverTimeHolidayRestricted = -1;
            int miRoleMandatoryForTimesheet = -1;
            int miDayStatus = -1;
            string msLoginName = string.Empty;
            string msSql = string.Empty;
            int miActivityId = -1;
            string msDisciplineCode = string.Empty;
            int miGroupId = -1;
            int miBookingCodeId = -1;
            CProjects oProject = new CProjects(ref moBaton);
            DataRow[] oChildReorderRow;
            DataSet oDsRecord = new DataSet();
            decimal mdTimelogActualDuration = 0;
            int miManageResourceActual = 0;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.STARTED);
                oDb = new CDBManager(ref moBaton);
                // Only INPUT_MAIN is required by name here. The add and update tables are tested
                // with Contains where they are used, so a request may carry either one, both or
                // neither.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.PARAMETERS_ARE_EMPTY), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                    return rc;
                }
                // Field-level checks come first. Anything other than gcSuccess returns gcFailed,
                // and this method adds no message.
                if (ValidateDataManageResourceActualDuration(oDsInput) != CEnumerator.ReturnCode.gcSuccess)
                    return rc;
                // A non-numeric TASK_ID becomes 0, because int.TryParse writes 0 on failure. That
                // 0 is what the security check and every later query receive.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out miTaskId);
                CSecurity oSecurity = new CSecurity(ref moBaton);
                // Only VIEW access on the task is required here. Anything other than Allow returns
                // gcFailed, and this method adds no message.
                if (oSecurity.CheckSecurity(CEnumerator.Objects.TASK, miTaskId, CEnumerator.Task.Security.VIEW, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Allow)
                    return rc;
                oDb = new CDBManager(ref moBaton);
                oDSSys = new DataSet();
                asParms = new List<string>();
                asParms.Add(miTaskId.ToString());
                // FilterFields narrows the parent-projects query to ORDER_ID, and only the first
                // returned row is used.
                oDSSys = oDb.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)CSQLBank.WBS.WBS_TASK_PARENT_PROJECTS, asParms), "ORDER_ID"), false);
                if (oDSSys != null && oDSSys.Tables.Count > 0 && oDSSys.Tables[0].Rows.Count > 0) 
                {
                    int.TryParse(oDSSys.Tables[0].Rows[0]["ORDER_ID"].ToString(), out orderId);
                }
                oDS = new DataSet();
                asParms = new List<string>();
                asParms.Add(orderId.ToString());
                oDS = oDb.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ORDERS, (int)CSQLBank.Order.PROJECT_DETAILS, asParms), "START_DATE,END_DATE,ROLE_MANDATORY_FOR_TIMESHEET"), false);
                // Without a project row there are no dates or role flag to check against, so the
                // method stops with PROJECT_DETAILS_MISSING.
                if (oDS == null || oDS.Tables.Count <= 0 || oDS.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.PROJECT_DETAILS_MISSING), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                    return rc;
                }
                // The start date has three outcomes. Empty leaves MinValue with the flag true;
                // parseable sets the date; unparseable clears bIsStartDateOk, which turns off the
                // window checks further down.
                if (oDS.Tables[0].Rows[0]["START_DATE"].ToString().Length > 0)
                {
                    if (DateTime.TryParse(oDS.Tables[0].Rows[0]["START_DATE"].ToString(), out dtProjectStartDate) == false)
                    {
                        bIsStartDateOk = false;
                    }
                }
                // An empty or unparseable end date clears bIsEndDateOk. That selects the
                // start-only check instead of the full window.
                if (oDS.Tables[0].Rows[0]["END_DATE"].ToString().Length > 0)
                {
                    if (DateTime.TryParse(oDS.Tables[0].Rows[0]["END_DATE"].ToString(), out dtProjectEndDate) == false)
                    {
                        bIsEndDateOk = false;
                    }
                }
                else
                {
                    bIsEndDateOk = false;
                }
                // A value of 1 makes GROUP_ID mandatory on each added row. A missing or
                // non-numeric value leaves it off.
                int.TryParse(oDS.Tables[0].Rows[0]["ROLE_MANDATORY_FOR_TIMESHEET"].ToString(), out miRoleMandatoryForTimesheet);
                oDSResdtls = new DataSet();
                oDSSys = new DataSet();
                oDSCalendar = new DataSet();

                asSQL = new List<string>();
                // Fetches only the four listed SYS_CONFIG columns; the first returned row supplies
                // the settings.
                asSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.SYSTEM, (int)CSQLBank.System.SYS_CONFIG), "IS_PROJECT_MANDATORY,BLOCK_OLD_TIMELOG_DAYS,DISALLOW_OVERTIME_HOLIDAY_TIMELOG,DISALLOW_NORMAL_HOLIDAY_TIMELOG"));
                oDSSys = oDb.GetData(asSQL, false);
                if (oDSSys != null && oDSSys.Tables.Count > 0 && oDSSys.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDSSys.Tables[0].Rows[0]["BLOCK_OLD_TIMELOG_DAYS"].ToString(), out miBlockOldTimelogDays);
                    int.TryParse(oDSSys.Tables[0].Rows[0]["IS_PROJECT_MANDATORY"].ToString(), out miIsProjectMandatory);
                    int.TryParse(oDSSys.Tables[0].Rows[0]["DISALLOW_NORMAL_HOLIDAY_TIMELOG"].ToString(), out miIsHolidayRestricted);
                    int.TryParse(oDSSys.Tables[0].Rows[0]["DISALLOW_OVERTIME_HOLIDAY_TIMELOG"].ToString(), out miIsOverTimeHolidayRestricted);
                }
                

                if (oDsInput.Tables.Contains("INPUT_ADD_RESOURCE_ACTUAL_DURATION") == true && oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows.Count > 0)
                {
                    // Each added row is checked in full. Apart from an empty result set, failures
                    // only clear bIsDatesOK and the loop goes on, so one call can report problems
                    // from many rows.
                    for (int iRow = 0; iRow < oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows.Count; ++iRow)
                    {
                        // Batches three queries for every row, in this order: ROLE_LIST for the
                        // login, ACTIVITY_DETAILS and DISCIPLINE_CODE_RESULTANT. GROUP_DETAILS is
                        // added fourth only when GROUP_ID is non-empty. The checks below read the
                        // result tables by these positions.
                        asSQL = new List<string>();
                        asParms = new List<string>();
                        asParms.Add("N*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["LOGIN_NAME"].ToString() + "*_NCS_SINGLE_QUOTES_*");
                        asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.ROLE, (int)CSQLBank.Role.ROLE_LIST, asParms));
                        asParms = new List<string>();
                        asParms.Add(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTIVITY_ID"].ToString());
                        asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERIC, (int)CSQLBank.Generic.ACTIVITY_DETAILS, asParms));
                        asParms = new List<string>();
                        asParms.Add(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["DISCIPLINE_CODE"].ToString());
                        asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.DISCIPLINE, (int)CSQLBank.Discipline.DISCIPLINE_CODE_RESULTANT, asParms));
                        if(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["GROUP_ID"].ToString().Length > 0)
                        {
                            asParms = new List<string>();
                            asParms.Add(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["GROUP_ID"].ToString());
                            asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERIC, (int)CSQLBank.Generic.GROUP_DETAILS, asParms));
                        }
                        oDSSys = new DataSet();
                        oDSSys = oDb.GetData(asSQL, false);
                        // No result tables at all means the lookups could not run. The method
                        // returns WBS_REQUIREDLIST_MISSING at once, and later rows are not
                        // checked.
                        if (oDSSys == null || oDSSys.Tables.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.WBS_REQUIREDLIST_MISSING), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                            return rc;
                        }
                        // A failed parse clears bIsBookingDateOk and leaves dtBookingDate at
                        // MinValue. That value is still passed to the availability and timesheet
                        // checks below.
                        if (DateTime.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTUAL_DATE"].ToString(), out dtBookingDate) == false)
                        {
                            bIsBookingDateOk = false;
                        }

                        // Runs only when DISALLOW_NORMAL_HOLIDAY_TIMELOG is 1. It finds the
                        // booking user's calendar, falls back to the system calendar, and rejects
                        // the row when that calendar marks the date as a holiday.
                        if (miIsHolidayRestricted == 1)
                        {
                            DateTime.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTUAL_DATE"].ToString(), out dtProneDate);
                            int msCalendarId = -1;

                            asSQL = new List<string>();
                            asParms = new List<string>();
                            msLoginName = string.Empty;
                            oDSCalendar = new DataSet();
                            asParms.Add(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["LOGIN_NAME"].ToString());
                            // Here msLoginName holds SQL text, not a login name. The query is
                            // narrowed to CALENDAR_ID for the row's login.
                            msLoginName = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.PERSONNEL, (int)CSQLBank.Personnel.LOGIN_EVENTS, asParms), "CALENDAR_ID");
                            oDSCalendar = oDb.GetData(msLoginName, false);
                            if (oDSCalendar != null && oDSCalendar.Tables.Count > 0 && oDSCalendar.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDSCalendar.Tables[0].Rows[0]["CALENDAR_ID"].ToString(), out msCalendarId);
                            }

                            // A user with no calendar row, or with an ID below 1, uses the
                            // CALENDAR_ID from SYS_CONFIG.
                            if (msCalendarId < 1)
                                oDb.GetFieldValue("SYS_CONFIG", "CALENDAR_ID", ref msCalendarId, null);

                            asSQL = new List<string>();
                            asParms = new List<string>();
                            oDSCalendar = new DataSet();
                            asParms.Add(msCalendarId.ToString());
                            // The date is written as year/month/day with slashes in the invariant
                            // culture, so the query text does not depend on the server's regional
                            // settings.
                            asParms.Add(dtProneDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                            msSql = string.Empty;
                            msSql = CSQLManager.GetSQL(CEnumerator.Modules.CALENDAR, (int)CSQLBank.Calendar.DAYS_CALENDAR, asParms);
                            oDSCalendar = oDb.GetData(msSql, false);
                            if (oDSCalendar != null && oDSCalendar.Tables.Count > 0 && oDSCalendar.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDSCalendar.Tables[0].Rows[0]["DAY_STATUS"].ToString(), out miDayStatus);
                                // This message has no Contains guard, so two holiday rows add it
                                // twice.
                                if (miDayStatus == (int)Calendar.Status.HOLIDAY)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CALENDAR, (int)CMsgManager.Messages.USER_NOT_ALLOWED_TO_UPDATE_HOLIDAY), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                                    bIsDatesOK = false;
                                }
                            }
                            
                        }

                        // The flags decide which window applies. If all three are good, both
                        // bounds are checked; a missing or bad end date checks only the start
                        // bound; a bad start or booking date skips the test. Example: with the end
                        // date empty, a booking one day before the start fails and any later
                        // booking passes.
                        if (bIsStartDateOk && bIsEndDateOk && bIsBookingDateOk)
                        {
                            if(dtBookingDate < dtProjectStartDate || dtBookingDate > dtProjectEndDate)
                            {
                                // The message is added only if moBaton does not already hold it,
                                // but bIsDatesOK is cleared for every row outside the window.
                                if(moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.INVALID_BOOKING_DATE)) == false)
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.INVALID_BOOKING_DATE), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                                bIsDatesOK = false;
                            }
                        }
                        else if (bIsStartDateOk && !bIsEndDateOk && bIsBookingDateOk)
                        {
                            // Here the flag is cleared only in the same step as adding a message
                            // that is not already present.
                            if (dtBookingDate < dtProjectStartDate && moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.INVALID_BOOKING_DATE)) == false)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.INVALID_BOOKING_DATE), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                                bIsDatesOK = false;
                            }
                        }

                        // The first table comes from the ROLE_LIST query. A COUNT below 1,
                        // including an unparseable one that TryParse turns into 0, reports
                        // ACITIVITY_INVALID.
                        if (oDSSys != null && oDSSys.Tables.Count > 0)
                        {
                            int.TryParse(oDSSys.Tables[0].Rows[0]["COUNT"].ToString(), out recordCount);
                            if (recordCount < 1)
                            {
                                if (moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.GENERIC, (int)CMsgManager.Messages.ACITIVITY_INVALID)) == false)
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GENERIC, (int)CMsgManager.Messages.ACITIVITY_INVALID), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                                bIsDatesOK = false;
                            }
                        }
                        // The second table is the ACTIVITY_DETAILS result. An empty result reports
                        // ROLE_DISCIPLINE_RESOURCE.
                        if (oDSSys != null && oDSSys.Tables.Count > 1)
                        {
                            if(oDSSys.Tables[1].Rows.Count < 1)
                            {
                                if (moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.ROLE_DISCIPLINE_RESOURCE)) == false)
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.ROLE_DISCIPLINE_RESOURCE), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                                bIsDatesOK = false;
                            }
                        }
                        // The third table is the DISCIPLINE_CODE_RESULTANT result. An empty result
                        // reports DISCPLINE_INVALID.
                        if (oDSSys != null && oDSSys.Tables.Count > 2)
                        {
                            if (oDSSys.Tables[2].Rows.Count < 1)
                            {
                                if (moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.DISCPLINE_INVALID)) == false)
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.DISCPLINE_INVALID), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                                bIsDatesOK = false;
                            }
                        }
                        // A fourth table exists only when GROUP_DETAILS was queried for a
                        // non-empty GROUP_ID, so rows without a group skip this test.
                        if (oDSSys != null && oDSSys.Tables.Count > 3)
                        {
                            int.TryParse(oDSSys.Tables[3].Rows[0]["COUNT"].ToString(), out recordCount);
                            if (recordCount < 1)
                            {
                                if (moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.GROUP_INVALID)) == false)
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.GROUP_INVALID), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                                bIsDatesOK = false;
                            }
                        }

                        // When the project makes roles mandatory, an empty GROUP_ID is rejected
                        // with SELECT_OVERTIME_RECORD from the timesheet messages. This message
                        // has no Contains guard and repeats per row.
                        if (miRoleMandatoryForTimesheet == 1)
                        {
                            if (oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["GROUP_ID"].ToString().Length == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TIMESHEET, (int)CMsgManager.Messages.SELECT_OVERTIME_RECORD), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                                bIsDatesOK = false;
                            }
                        }

                        // Empty or non-numeric IDs become 0 through TryParse. A row without a
                        // group therefore passes miGroupId 0 to the booking checks.
                        int.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTIVITY_ID"].ToString(), out miActivityId);
                        int.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["GROUP_ID"].ToString(), out miGroupId);
                        int.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["BOOKING_CODE_ID"].ToString(), out miBookingCodeId);
                        // The DataRow indexer returns DBNull, not null, for a missing value. This
                        // branch therefore runs for every row, and a DBNull code becomes an empty
                        // string through ToString.
                        if (oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["DISCIPLINE_CODE"] != null)
                        {
                            msDisciplineCode = oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["DISCIPLINE_CODE"].ToString();
                        }
                        // An unparseable duration becomes 0 before it reaches the timesheet check.
                        decimal.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTUAL_DURATION"].ToString(), out mdTimelogActualDuration);
                        // The booking-code, availability and timesheet checks are handed to other
                        // classes. Here each one only clears bIsDatesOK; none adds a message in
                        // this method.
                        if (oProject.IsBookingCodeValid(orderId, miActivityId, msDisciplineCode, miGroupId, miBookingCodeId) == ReturnCode.gcFailed)
                        {
                            bIsDatesOK = false;
                        }

                        //Validate timewise
                        if (IsResourceBookingAvailable(TimeBookingMode.SUMMARY, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["LOGIN_NAME"].ToString(), dtBookingDate, orderId, miActivityId,
                                                   msDisciplineCode, miGroupId, miTaskId) == ReturnCode.gcFailed) 
                        {
                            bIsDatesOK = false;
                        }

                        // For added rows the fourth and fifth arguments are both 0. The update
                        // branch passes the record ID in the fifth position instead.
                        CTimeSheet oTimeSheet = new CTimeSheet(ref moBaton);
                        if (oTimeSheet.ValidateBasedOnBooking(orderId, TimeBookingMode.SUMMARY, oDsInput.Tables["INPUT_ADD_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["LOGIN_NAME"].ToString(),
                        0, 0, mdTimelogActualDuration, msDisciplineCode, miTaskId, miActivityId, dtBookingDate, moBaton.msLoginName) == ReturnCode.gcFailed)
                            bIsDatesOK = false;

                    }
                }
                // Loads the task's stored resource-actual rows once, before the loop. They are
                // used to fill the fields an update row leaves blank.
                if (oDsInput.Tables.Contains("INPUT_UPDATE_RESOURCE_ACTUAL_DURATION") == true && oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows.Count > 0)
                {
                    asSQL = new List<string>();
                    asParms = new List<string>();
                    asParms.Add(miTaskId.ToString());
                    asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WBS, (int)CSQLBank.WBS.WBS_TASK_RESOURCE_LIST_FOR_EXPORT, asParms));
                    oDsRecord = new DataSet();
                    oDsRecord = oDb.GetData(asSQL, false);
                    for (int iRow = 0; iRow < oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows.Count; ++iRow)
                    {
                        // Reset for each row; TryParse also writes 0 for a blank or non-numeric
                        // ID.
                        miManageResourceActual = 0;
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["WBS_TASK_RESOURCE_ACTUAL_ID"].ToString(), out miManageResourceActual);
                        // Each of these four fields accepts DBNull, meaning not supplied, but an
                        // empty string causes an immediate return that also skips all remaining
                        // rows. Example: ACTIVITY_ID as DBNull passes and is later filled from the
                        // stored record. ACTIVITY_ID as an empty string returns
                        // WBS_RESOURCE_ACTIVITY_CANNOT_BE_EMPTY.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTIVITY_ID"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTIVITY_ID"].ToString().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.WBS_RESOURCE_ACTIVITY_CANNOT_BE_EMPTY), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                            return rc;
                        }
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["DISCIPLINE_CODE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["DISCIPLINE_CODE"].ToString().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.WBS_RESOURCE_DISCIPLINE_CANNOT_BE_EMPTY), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                            return rc;
                        }
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTUAL_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTUAL_DATE"].ToString().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.WBS_RESOURCE_ACTUAL_DATE_CANNOT_BE_EMPTY), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                            return rc;
                        }
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTUAL_DURATION"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTUAL_DURATION"].ToString().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.WBS_RESOURCE_ACTUAL_DURATION_CANNOT_BE_EMPTY), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                            return rc;
                        }
                        // Only activity and discipline are looked up for updates, so the result
                        // positions shift: Tables[0] holds the activity result and Tables[1] the
                        // discipline result. A DBNull field is sent as an empty parameter.
                        asSQL = new List<string>();
                        asParms = new List<string>();
                        asParms.Add(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTIVITY_ID"].ToString());
                        asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.GENERIC, (int)CSQLBank.Generic.ACTIVITY_DETAILS, asParms));
                        asParms = new List<string>();
                        asParms.Add(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["DISCIPLINE_CODE"].ToString());
                        asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.DISCIPLINE, (int)CSQLBank.Discipline.DISCIPLINE_CODE_RESULTANT, asParms)); 
                        oDSSys = new DataSet();
                        oDSSys = oDb.GetData(asSQL, false);
                        if (oDSSys == null || oDSSys.Tables.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.WBS_REQUIREDLIST_MISSING), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                            return rc;
                        }
                        if (DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTUAL_DATE"].ToString(), out dtBookingDate) == false)
                        {
                            bIsBookingDateOk = false;
                        }


                        if (miIsHolidayRestricted == 1)
                        {
                            // Same holiday check as for added rows, except the login comes from
                            // the stored WBS_TASK_RESOURCE_ACTUAL record with the row's ID, not
                            // from the input.
                            DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTUAL_DATE"].ToString(), out dtProneDate);
                            int msCalendarId = -1;

                            //Get login name
                            asSQL = new List<string>();
                            asParms = new List<string>();
                            oDSResdtls = new DataSet();
                            msLoginName = string.Empty;
                            Wrench_SQLBank.CSQLManager.MakeParm(ref oDSResdtls, "WBS_TASK_RESOURCE_ACTUAL_ID", DBManager.DataTypes.ANSISTRING, oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["WBS_TASK_RESOURCE_ACTUAL_ID"].ToString(), DBManager.DBOperators.EQUAL_NO);
                            oDb.GetFieldValue("WBS_TASK_RESOURCE_ACTUAL", "LOGIN_NAME", ref msLoginName, oDSResdtls);
                            msSql = string.Empty;
                            oDSCalendar = new DataSet();
                            asParms.Add(msLoginName);
                            msSql = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.PERSONNEL, (int)CSQLBank.Personnel.LOGIN_EVENTS, asParms), "CALENDAR_ID");
                            oDSCalendar = oDb.GetData(msSql, false);
                            if (oDSCalendar != null && oDSCalendar.Tables.Count > 0 && oDSCalendar.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDSCalendar.Tables[0].Rows[0]["CALENDAR_ID"].ToString(), out msCalendarId);
                            }

                            if (msCalendarId < 1)
                                oDb.GetFieldValue("SYS_CONFIG", "CALENDAR_ID", ref msCalendarId, null);

                            asSQL = new List<string>();
                            asParms = new List<string>();
                            oDSCalendar = new DataSet();
                            asParms.Add(msCalendarId.ToString());
                            asParms.Add(dtProneDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                            msSql = string.Empty;
                            msSql = CSQLManager.GetSQL(CEnumerator.Modules.CALENDAR, (int)CSQLBank.Calendar.DAYS_CALENDAR, asParms);
                            oDSCalendar = oDb.GetData(msSql, false);
                            if (oDSCalendar != null && oDSCalendar.Tables.Count > 0 && oDSCalendar.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDSCalendar.Tables[0].Rows[0]["DAY_STATUS"].ToString(), out miDayStatus);
                                if (miDayStatus == (int)Calendar.Status.HOLIDAY)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CALENDAR, (int)CMsgManager.Messages.USER_NOT_ALLOWED_TO_UPDATE_HOLIDAY), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                                    bIsDatesOK = false;
                                }
                            }
                        }

                        // Same window logic as for added rows. It uses the flags and project dates
                        // set before the loops.
                        if (bIsStartDateOk && bIsEndDateOk && bIsBookingDateOk)
                        {
                            if(dtBookingDate < dtProjectStartDate || dtBookingDate > dtProjectEndDate)
                            {
                                if (moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.INVALID_BOOKING_DATE)) == false)
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.INVALID_BOOKING_DATE), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                                bIsDatesOK = false;
                            }
                        }
                        else if (bIsStartDateOk && !bIsEndDateOk && bIsBookingDateOk)
                        {
                            if (dtBookingDate < dtProjectStartDate && moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.INVALID_BOOKING_DATE)) == false)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.INVALID_BOOKING_DATE), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                                bIsDatesOK = false;
                            }
                        }


                        // An empty activity result reports ROLE_DISCIPLINE_RESOURCE, as in the add
                        // branch.
                        if (oDSSys != null && oDSSys.Tables.Count > 0)
                        {
                            if(oDSSys.Tables[0].Rows.Count < 1)
                            {
                                if (moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.ROLE_DISCIPLINE_RESOURCE)) == false)
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.ROLE_DISCIPLINE_RESOURCE), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                                bIsDatesOK = false;
                            }
                        }
                        // An empty discipline result reports DISCPLINE_INVALID.
                        if (oDSSys != null && oDSSys.Tables.Count > 1)
                        {
                            if (oDSSys.Tables[1].Rows.Count < 1)
                            {
                                if (moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.DISCPLINE_INVALID)) == false)
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.APPLICATIONSERVER, (int)CMsgManager.Messages.DISCPLINE_INVALID), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                                bIsDatesOK = false;
                            }
                        }

                        // The input values are read first. They are then replaced from the stored
                        // record where the input is blank or below 1.
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["BOOKING_CODE_ID"].ToString(), out miBookingCodeId);
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTIVITY_ID"].ToString(), out miActivityId);
                        // Reset to -1 for each row. The update input's GROUP_ID is never read, so
                        // when a stored record matches, the group comes from that record; with no
                        // match it stays -1.
                        miGroupId = -1;
                        if (oDsRecord.Tables.Count > 0)
                        {
                            // Finds the preloaded stored row with the same
                            // WBS_TASK_RESOURCE_ACTUAL_ID. The first match supplies the fallback
                            // values.
                            oChildReorderRow = oDsRecord.Tables[0].Select("WBS_TASK_RESOURCE_ACTUAL_ID=" + oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["WBS_TASK_RESOURCE_ACTUAL_ID"]);
                            if (oChildReorderRow != null && oChildReorderRow.Length > 0)
                            {
                                // A blank input activity takes the stored one. Example: a DBNull
                                // ACTIVITY_ID uses the stored record's activity instead of the 0
                                // that TryParse produced above.
                                if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTIVITY_ID"].ToString().Length == 0)
                                {
                                    int.TryParse(oChildReorderRow[0]["ACTIVITY_ID"].ToString(), out miActivityId);
                                }
                                else
                                {
                                    int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTIVITY_ID"].ToString(), out miActivityId);
                                }

                                if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["DISCIPLINE_CODE"].ToString().Length == 0)
                                {
                                    msDisciplineCode = oChildReorderRow[0]["DISCIPLINE_CODE"].ToString();
                                }
                                else
                                {
                                    msDisciplineCode = oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["DISCIPLINE_CODE"].ToString();
                                }
                                if (miGroupId < 1)
                                {
                                    int.TryParse(oChildReorderRow[0]["GROUP_ID"].ToString(), out miGroupId);
                                }
                                // A missing, zero or non-numeric booking code falls back to the
                                // stored one.
                                if (miBookingCodeId < 1)
                                {
                                    int.TryParse(oChildReorderRow[0]["BOOKING_CODE_ID"].ToString(), out miBookingCodeId);
                                }
                            }
                        }

                        // A non-DBNull discipline cell overrides the choice above. Empty strings
                        // were rejected earlier, so this can only be a non-empty input code, which
                        // is what the branch above already picked.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["DISCIPLINE_CODE"] != DBNull.Value)
                        {
                            msDisciplineCode = oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["DISCIPLINE_CODE"].ToString();
                        }

                        // Checks booking-code validity with the merged activity, discipline, group
                        // and booking code, not only the values in the input row.
                        if (oProject.IsBookingCodeValid(orderId, miActivityId, msDisciplineCode, miGroupId, miBookingCodeId) == ReturnCode.gcFailed)
                        {
                            bIsDatesOK = false;
                        }

                        msLoginName = string.Empty;
                        oDSResdtls = new DataSet();
                        // The booking user is read from the stored record, not from the input, and
                        // is used for the availability and timesheet checks. The caller's own
                        // login is passed last to ValidateBasedOnBooking.
                        Wrench_SQLBank.CSQLManager.MakeParm(ref oDSResdtls, "WBS_TASK_RESOURCE_ACTUAL_ID", DBManager.DataTypes.ANSISTRING, oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["WBS_TASK_RESOURCE_ACTUAL_ID"].ToString(), DBManager.DBOperators.EQUAL_NO);
                        oDb.GetFieldValue("WBS_TASK_RESOURCE_ACTUAL", "LOGIN_NAME", ref msLoginName, oDSResdtls);
                        //Validate timewise
                        if (IsResourceBookingAvailable(TimeBookingMode.SUMMARY, msLoginName, dtBookingDate, orderId, miActivityId,
                                                   msDisciplineCode, miGroupId, miTaskId) == ReturnCode.gcFailed)
                        {
                            bIsDatesOK = false;
                        }

                        decimal.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_ACTUAL_DURATION"].Rows[iRow]["ACTUAL_DURATION"].ToString(), out mdTimelogActualDuration);
                        CTimeSheet oTimeSheet = new CTimeSheet(ref moBaton);
                        // Passes the record ID in the fifth position, where added rows pass 0.
                        if (oTimeSheet.ValidateBasedOnBooking(orderId, TimeBookingMode.SUMMARY, msLoginName,
                            0, miManageResourceActual, mdTimelogActualDuration, msDisciplineCode, miTaskId, miActivityId, dtBookingDate, moBaton.msLoginName) == ReturnCode.gcFailed)
                            bIsDatesOK = false;
                    }
                }
                // gcSuccess only when the flag survives every row of both loops.
                if (bIsDatesOK == true)
                    rc = CEnumerator.ReturnCode.gcSuccess;

            }
            catch (Exception ex)
            {
                // Any exception, including a missing column in an input or result row, becomes
                // GENERAL_EXCEPTION_MESSAGE with the exception text, and rc stays gcFailed.
                asParms = new List<string>();
                asParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHSERVICE, (int)CMsgManager.Messages.GENERAL_EXCEPTION_MESSAGE, asParms, 1), string.Empty, -1, -1, string.Empty, (int)CEnumerator.MessageSeverity.ERROR, null, CEnumerator.MessageType.SYSTEM, null, CEnumerator.ReturnCode.gcFailed, null);
                
            }
            finally
            {
                // Runs on every exit, including the early returns inside try, so each logged
                // STARTED is matched by COMPLETED.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.COMPLETED);
                oDiag = null;
                oDb = null;
                asParms = null;
                asSQL = null;
                oDS = null;
                oDSResdtls = null;
                oDSCalendar = null;
                oDSSys = null;
            }
            return rc;
        }
    }
}
