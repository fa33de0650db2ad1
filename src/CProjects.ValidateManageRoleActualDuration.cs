/*
 * Validates a request that adds or updates actual durations logged against roles on a project
 * order. Each failed rule adds an error message to moBaton.Messages, and the method returns
 * Success only when every rule passes. The input must carry an INPUT_MAIN row with the ORDER_ID.
 * Once the order exists and write access is confirmed, the order's dates, its stored actuals and
 * the system timelog settings are loaded once. Rows of INPUT_ADD_ROLE_ACTUAL_DURATION, then
 * INPUT_UPDATE_ROLE_ACTUAL_DURATION, are checked against those shared values with per-row lookups
 * and booking and timesheet checks. Most failures only clear a shared flag so later rows are still
 * checked, while missing lookup data or empty update fields end the method at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.DirectoryServices;
using System.Security.Cryptography;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Reports problems through moBaton.Messages and the return code rather than by throwing.
        /// Any exception raised inside is caught and turned into a general error message, and the
        /// result stays Failure.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageRoleActualDuration(DataSet oDsInput)
        {
            // The diagnostics object is started below and stopped in the finally block, so the
            // stop also runs on every early return.
            CDiagnostics CD = new CDiagnostics(ref moBaton);
            // Starts as Failure and is switched to Success only after both loops finish with
            // lblnValid still true. Each early return therefore reports Failure without changing
            // it.
            CEnumerator.ReturnCode LenReturnCode = CEnumerator.ReturnCode.Failure;
            CUtility oCUtility = null;
            CDBManager oCDBManager = null;
            DataSet oDsGeneral = null;
            DataSet oDsValidationData = null;
            DataSet oDsParm = null;
            DateTime ldStartDate = default(DateTime);
            DateTime ldEndDate = default(DateTime);
            DateTime ldActualDate = default(DateTime);
            DataRow[] arrDrGroupActual = null;

            List<string> lstErrorDetails = null;

            List<string> lstQuery = null;
            List<string> lstParams = null;
            string strBooking = string.Empty;
            // Group, activity, booking code and duration values are shared by both loops rather
            // than declared per row. Each row's booking checks use whatever these hold at that
            // point.
            int lnGroupId = -1;
            int lnResourceGroupId = -1;
            decimal ldeActualDuration = 0;
            int lnActivityId = 0;
            int lnOrderGroupActualId = 0;
            // Collects the outcome of every check that does not stop the run. It is only ever set
            // to false, so once one check fails the result is fixed at Failure while the remaining
            // rows are still checked and reported.
            bool lblnValid = true;
            // These flags start true. The start and end flags are set once from the order's dates,
            // while the actual-date flag is reset for each row; together they choose which date
            // range check applies.
            bool lblnStartdate = true;
            bool lblnEnddate = true;
            bool lblnActualdate = true;
            DataSet oDsBlockTimelog = null;
            int lnBlockOldTimelogDays = -1;
            int lnOrderID = -1;
            int lnIsProMandatory = -1;
            int lnDisallowNormalHolidaytimeLog = -1;
            // Loaded from SYS_CONFIG only when a holiday check first needs it and kept for later
            // rows. The lookup is skipped once it holds 1 or more.
            int lnCalendarId = -1;
            string lChkField = string.Empty;
            List<string> arrStrCalendarID = null;
            DataSet oDsCalendarDetailInfo = null;
            int lnDayStatus = -1;
            int lnDisallowOverTimeHolidaytimeLog = -1;
            int lnBookingCodeId = -1;

            try
            {
                CD.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                oCDBManager = new CDBManager(ref moBaton);

                //input data validations
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") 
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // Reached when the input is null, has fewer than three tables, or lacks an
                    // INPUT_MAIN table with at least one row. Nothing else is validated in that
                    // case.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 2, null),
                                            "", -1, -1, "", CEnumerator.MessageType.Error,
                                            null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return LenReturnCode;
                }
                // Any result other than Success ends validation here, and this method adds no
                // message of its own for it.
                if (ValidateDataManageRoleActualDuration(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return LenReturnCode;
                }

                //Validate OrderID

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out lnOrderID);
                // If ORDER_ID does not parse, TryParse sets lnOrderID to 0 rather than leaving -1.
                // The row count check below then treats it as an unknown order unless ORDER_MASTER
                // holds an ORDER_ID of 0.
                CSQLManager.MakeParm(ref oDsParm, "ORDER_ID", CEnumerator.DBManager.DataTypes.Int,
                                   lnOrderID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // Message 11 is raised when no ORDER_MASTER row matches. The same message is
                // reused below when the order's own data cannot be read.
                if (oCDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDsParm) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 11, null),
                                                "", -1, -1, "", CEnumerator.MessageType.Error,
                                                null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return LenReturnCode;
                }

                CSecurity oCSecurity = new CSecurity(ref moBaton);
                // Write access to this project order is required for the current login. A refusal
                // returns Failure without adding a message here.
                if (oCSecurity.CheckSecurity<CEnumerator.Project.Security>(CEnumerator.Objects.Project, lnOrderID, CEnumerator.Project.Security.WriteAccess, moBaton.msLoginName) != CEnumerator.SecurityAccess.Success)
                {
                    return LenReturnCode;
                }

                oCDBManager = new CDBManager(ref moBaton);
                oDsGeneral = new DataSet();
                lstParams = new List<string>();
                // Both queries below take the order id as their only parameter, so one parameter
                // list serves them.
                lstParams.Add(lnOrderID.ToString());

                lstQuery = new List<string>();
                // Order matters: the first query, reduced to START_DATE and END_DATE, becomes
                // table 0 of oDsGeneral. Query 251 becomes table 1, which the update loop searches
                // for stored actuals by ORDER_GROUP_ACTUAL_ID.
                lstQuery.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Projects, 1, lstParams), "START_DATE,END_DATE"));
                lstQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Projects, 251, lstParams));
                oDsGeneral = oCDBManager.GetData(lstQuery);

                // An empty result or an empty date table means the order's data cannot be read,
                // and the method stops with message 11.
                if (oDsGeneral == null || oDsGeneral.Tables.Count <= 0 || oDsGeneral.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 11, null),
                                                             "", -1, -1, "", CEnumerator.MessageType.Error,
                                                             null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return LenReturnCode;
                }
                // An empty START_DATE leaves lblnStartdate true with ldStartDate at
                // DateTime.MinValue, so the lower-bound comparisons never fail. A non-empty value
                // that cannot be parsed sets the flag false and disables both range checks below.
                if (oDsGeneral.Tables[0].Rows[0]["START_DATE"].ToString().Length > 0 && !DateTime.TryParse(oDsGeneral.Tables[0].Rows[0]["START_DATE"].ToString(), out ldStartDate))
                {
                    lblnStartdate = false;
                }

                // Unlike the start date, an END_DATE that is empty or unparsable both set
                // lblnEnddate false. The range check then falls back to testing only the lower
                // bound.
                if (oDsGeneral.Tables[0].Rows[0]["END_DATE"].ToString().Length > 0)
                {
                    if (!DateTime.TryParse(oDsGeneral.Tables[0].Rows[0]["END_DATE"].ToString(), out ldEndDate))
                    {
                        lblnEnddate = false;
                    }
                }
                else
                {
                    lblnEnddate = false;
                }
                oCUtility = new CUtility(ref moBaton);
                oDsValidationData = new DataSet();
                oDsParm = new DataSet();
                oDsCalendarDetailInfo = new DataSet();

                lstQuery = new List<string>();
                // Reads the four system timelog settings in one query. If no settings row comes
                // back, all four keep their initial -1, so the holiday check, which needs the
                // value 1, stays off.
                lstQuery.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Admin, 13), "IS_PROJECT_MANDATORY,BLOCK_OLD_TIMELOG_DAYS,DISALLOW_NORMAL_HOLIDAY_TIMELOG,DISALLOW_OVERTIME_HOLIDAY_TIMELOG"));
                oDsBlockTimelog = oCDBManager.GetData(lstQuery);

                if (oDsBlockTimelog != null && oDsBlockTimelog.Tables.Count > 0 && oDsBlockTimelog.Tables[0].Rows.Count > 0)
                {
                    // Each setting is parsed on its own; a value that cannot be parsed becomes 0
                    // rather than keeping -1.
                    int.TryParse(oDsBlockTimelog.Tables[0].Rows[0]["BLOCK_OLD_TIMELOG_DAYS"].ToString(), out lnBlockOldTimelogDays);
                    int.TryParse(oDsBlockTimelog.Tables[0].Rows[0]["IS_PROJECT_MANDATORY"].ToString(), out lnIsProMandatory);
                    int.TryParse(oDsBlockTimelog.Tables[0].Rows[0]["DISALLOW_NORMAL_HOLIDAY_TIMELOG"].ToString(), out lnDisallowNormalHolidaytimeLog);
                    int.TryParse(oDsBlockTimelog.Tables[0].Rows[0]["DISALLOW_OVERTIME_HOLIDAY_TIMELOG"].ToString(), out lnDisallowOverTimeHolidaytimeLog);
                }

                // The add rows are checked first. A missing or empty add table simply skips this
                // loop.
                if (oDsInput.Tables.Contains("INPUT_ADD_ROLE_ACTUAL_DURATION") &&
                    oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows.Count > 0)
                {
                    // Each add row triggers three lookups whose results arrive as tables 0, 1 and
                    // 2 in query order. Table 0 comes from Resource query 54 with GROUP_ID, table
                    // 1 from query 88 with ACTIVITY_ID, and table 2 from query 89 with
                    // DISCIPLINE_CODE.
                    for (int lnRowIndex = 0; lnRowIndex < oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows.Count; lnRowIndex++)
                    {
                        lstQuery = new List<string>();
                        lstParams = new List<string>();
                        lstParams.Add(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[lnRowIndex]["GROUP_ID"].ToString());
                        lstQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Resource, 54, lstParams));

                        lstParams = new List<string>();
                        lstParams.Add(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[lnRowIndex]["ACTIVITY_ID"].ToString());
                        lstQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Resource, 88, lstParams));
                        lstParams = new List<string>();
                        lstParams.Add(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[lnRowIndex]["DISCIPLINE_CODE"].ToString());
                        lstQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Resource, 89, lstParams));

                        oDsValidationData = new DataSet();
                        oDsValidationData = oCDBManager.GetData(lstQuery);

                        // With no result tables at all the row cannot be checked. Message 154 is
                        // raised and the method returns at once, so later add rows and all update
                        // rows go unchecked.
                        if (oDsValidationData == null || oDsValidationData.Tables.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 154, null),
                                                  "", -1, -1, "", CEnumerator.MessageType.Error,
                                                  null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            return LenReturnCode;
                        }

                        // Reset for every row so a parse failure on an earlier row does not carry
                        // over. When parsing fails, TryParse sets ldActualDate to
                        // DateTime.MinValue.
                        lblnActualdate = true;
                        if (!DateTime.TryParse(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[lnRowIndex]["ACTUAL_DATE"].ToString(), out ldActualDate))
                        {
                            lblnActualdate = false;
                        }
                        // The holiday check runs only when DISALLOW_NORMAL_HOLIDAY_TIMELOG is
                        // exactly 1.
                        if (lnDisallowNormalHolidaytimeLog == 1)
                        {
                            // Parses the date again into a local; a failed parse gives
                            // DateTime.MinValue, which the check below skips.
                            DateTime.TryParse(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[lnRowIndex]["ACTUAL_DATE"].ToString(), out DateTime ldFromInputDate);
                            arrStrCalendarID = new List<string>();
                            lChkField = string.Empty;

                            // Fetched once per call at most. The condition is true only until the
                            // system calendar id has been read as 1 or more.
                            if (lnCalendarId < 1)
                                oCDBManager.GetFieldValue("SYS_CONFIG", "CALENDAR_ID", ref lnCalendarId);

                            if (ldFromInputDate != DateTime.MinValue)
                            {
                                arrStrCalendarID = new List<string>();
                                oDsCalendarDetailInfo = new DataSet();
                                arrStrCalendarID.Add(lnCalendarId.ToString());
                                // The date is passed to calendar query 47 as a fixed yyyy/MM/dd
                                // string with the invariant culture, so the text does not depend
                                // on the server's regional settings.
                                arrStrCalendarID.Add(ldFromInputDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                                lChkField = CSQLManager.GetSQL(CEnumerator.Modules.Admin, 47, arrStrCalendarID);
                                oDsCalendarDetailInfo = oCDBManager.GetData(lChkField);

                                if (oDsCalendarDetailInfo != null && oDsCalendarDetailInfo.Tables.Count > 0 && oDsCalendarDetailInfo.Tables[0].Rows.Count > 0)
                                {
                                    int.TryParse(oDsCalendarDetailInfo.Tables[0].Rows[0]["DAY_STATUS"].ToString(), out lnDayStatus);

                                    // A DAY_STATUS of 0 for the actual date raises Admin message
                                    // 119. This message is not checked for duplicates, so each row
                                    // that hits it adds another copy.
                                    if (lnDayStatus == 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Admin, 119, null),
                                                                        "", -1, -1, "", CEnumerator.MessageType.Error,
                                                                        null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                                        lblnValid = false;
                                    }
                                }
                            }
                        }
                        // Compares date parts only, so a time logged today passes and one dated
                        // tomorrow fails. Message 437 is added once however many rows fail; an
                        // unparsed date is MinValue and never trips this.
                        if (ldActualDate.Date > DateTime.Today.Date && !moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 437, null)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 437, null),
                                                    "", -1, -1, "", CEnumerator.MessageType.Error,
                                                    null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            lblnValid = false;
                        }
                        // Both range checks need a usable actual date, and an unparsable one skips
                        // them. With usable start and end dates the actual date must lie within
                        // them inclusive: one day before the start or one day after the end raises
                        // message 155.
                        if (lblnStartdate && lblnEnddate && lblnActualdate)
                        {
                            if ((ldActualDate < ldStartDate || ldActualDate > ldEndDate) && !moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 155, null)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 155, null),
                                                        "", -1, -1, "", CEnumerator.MessageType.Error,
                                                        null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                                lblnValid = false;
                            }
                        }
                        else if (lblnStartdate && !lblnEnddate && lblnActualdate && ldActualDate < ldStartDate)
                        {
                            // Reached only when the start date is usable, the end date is empty or
                            // unparsable, and the actual date falls before the start. Any later
                            // actual date passes because there is no upper bound.
                            if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 155, null)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 155, null),
                                                          "", -1, -1, "", CEnumerator.MessageType.Error,
                                                          null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                                lblnValid = false;
                            }
                        }
                        if (oDsValidationData != null && oDsValidationData.Tables.Count > 0)
                        {
                            // Reads COUNT from the first row of the group lookup. A value below 1,
                            // or text that does not parse and so becomes 0, raises message 175.
                            int.TryParse(oDsValidationData.Tables[0].Rows[0]["COUNT"].ToString(), out lnResourceGroupId);
                            if (lnResourceGroupId < 1 && !moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 175, null)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 175, null),
                                                        "", -1, -1, "", CEnumerator.MessageType.Error,
                                                        null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                                lblnValid = false;                                
                            }
                        }
                        // An activity lookup that returns a table with no rows raises message 161.
                        // The Tables.Count guard skips the test when fewer tables came back.
                        if (oDsValidationData != null && oDsValidationData.Tables.Count > 1 && oDsValidationData.Tables[1].Rows.Count < 1 && !moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 161, null)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 161, null),
                                                    "", -1, -1, "", CEnumerator.MessageType.Error,
                                                    null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            lblnValid = false; 
                        }
                        // A discipline lookup that returns a table with no rows raises message
                        // 162.
                        if (oDsValidationData != null && oDsValidationData.Tables.Count > 2 && oDsValidationData.Tables[2].Rows.Count < 1 && !moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 162, null)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 162, null),
                                                    "", -1, -1, "", CEnumerator.MessageType.Error,
                                                    null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            lblnValid = false; 
                        }

                        // The time span check needs a real date, so it is skipped when the actual
                        // date did not parse.
                        if (lblnActualdate)
                        {
                            // An unparsable duration becomes 0, and that 0 is also what the
                            // booking checks below receive.
                            decimal.TryParse(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[lnRowIndex]["ACTUAL_DURATION"].ToString(), out ldeActualDuration);
                            int.TryParse(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[lnRowIndex]["ACTIVITY_ID"].ToString(), out lnActivityId);
                            // The fixed arguments 2 and 0 are passed unchanged. In the update loop
                            // the existing actual's id takes the place of the final 0. A result of
                            // -1 marks failure and leaves any message to the called method.
                            if ((int)oCUtility.CheckTimeSpanforActvity(lnActivityId,
                                       oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[lnRowIndex]["DISCIPLINE_CODE"].ToString(), ldActualDate, ldeActualDuration, 2, 0) == -1)
                            {
                                lblnValid = false;                           
                            }
                        }
                        // Parsed again here, independent of the date check above, because the
                        // booking checks run for every row. Values that fail to parse become 0.
                        int.TryParse(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[lnRowIndex]["ACTIVITY_ID"].ToString(), out lnActivityId);
                        int.TryParse(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[lnRowIndex]["GROUP_ID"].ToString(), out lnGroupId);
                        int.TryParse(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[lnRowIndex]["BOOKING_CODE_ID"].ToString(), out lnBookingCodeId);

                        // The indexer returns DBNull rather than null for an empty cell, and
                        // DBNull converts to an empty string. strBooking therefore receives an
                        // empty string in that case.
                        if (oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[lnRowIndex]["DISCIPLINE_CODE"] != null)
                        {
                            strBooking = oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[lnRowIndex]["DISCIPLINE_CODE"].ToString();
                        }

                        // Checks the booking code against the order, activity, discipline and
                        // group. A -1 result clears lblnValid, but the loop goes on.
                        if ((int)IsBookingCodeValid(lnOrderID, lnActivityId, strBooking, lnGroupId, lnBookingCodeId) == -1)
                        {
                            lblnValid = false;                            
                        }

                        // Checks resource booking in Date mode for this group and actual date. The
                        // group id is passed both as text and as a number.
                        if ((int)IsResourceBookingAvailable(CEnumerator.Project.TimeBookingMode.Date, lnGroupId.ToString(), ldActualDate, lnOrderID, lnActivityId, strBooking, lnGroupId, 0) == -1)
                        {
                            lblnValid = false;
                        }
                        CTimeSheet oCTimeSheet = new CTimeSheet(ref moBaton);
                        // A new timesheet helper is built per row. For new rows the
                        // existing-actual argument is 0.
                        if ((int)oCTimeSheet.ValidateBasedOnBooking(lnOrderID, CEnumerator.Project.TimeBookingMode.Date, lnGroupId.ToString(), 0, 0, ldeActualDuration, strBooking, 0, lnActivityId, ldActualDate, moBaton.msLoginName) == -1)
                        {
                            lblnValid = false;
                        }
                    }
                }

                // Update rows are checked after all add rows. A DBNull field in an update row
                // means it is left unchanged and falls back to the stored actual below.
                if (oDsInput.Tables.Contains("INPUT_UPDATE_ROLE_ACTUAL_DURATION") &&
                    oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows.Count; i++)
                    {
                        // A field present but empty, rather than DBNull, is rejected. The first
                        // such field in the order activity, discipline, date, duration stops the
                        // whole method with message 156, 157, 159 or 158 respectively.
                        if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString().Length == 0)
                        {
                            if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 156, null)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 156, null),
                                                        "", -1, -1, "", CEnumerator.MessageType.Error,
                                                        null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            }
                            // Unlike most checks, this returns immediately, so no later rows are
                            // examined.
                            return LenReturnCode;
                        }
                        else if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString().Length == 0)
                        {
                            if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 157, null)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 157, null),
                                                                 "", -1, -1, "", CEnumerator.MessageType.Error,
                                                                 null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            }
                            return LenReturnCode;
                        }
                        else if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString().Length == 0)
                        {
                            if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 159, null)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 159, null),
                                                                 "", -1, -1, "", CEnumerator.MessageType.Error,
                                                                 null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            }
                            return LenReturnCode;
                        }
                        else if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"].ToString().Length == 0)
                        {
                            if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 158, null)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 158, null),
                                                                 "", -1, -1, "", CEnumerator.MessageType.Error,
                                                                 null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            }
                            return LenReturnCode;
                        }                        
                        // Both are reset per row. lnGroupId is never read from the update input,
                        // so resetting it to -1 makes the stored row's GROUP_ID apply below.
                        lnOrderGroupActualId = 0;
                        lnGroupId = -1;
                        // The same ORDER_GROUP_ACTUAL_ID also feeds query 211, whose table 0 takes
                        // the place of the add loop's group lookup.
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ORDER_GROUP_ACTUAL_ID"].ToString(), out lnOrderGroupActualId);
                        lstQuery = new List<string>();
                        lstParams = new List<string>();
                        lstParams.Add(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ORDER_GROUP_ACTUAL_ID"].ToString());
                        // Tables 0, 1 and 2 again follow query order: the existing actual, then
                        // the activity, then the discipline.
                        lstQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Projects, 211, lstParams));
                        lstParams = new List<string>();
                        lstParams.Add(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString());
                        lstQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Resource, 88, lstParams));
                        lstParams = new List<string>();
                        lstParams.Add(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString());
                        lstQuery.Add(CSQLManager.GetSQL(CEnumerator.Modules.Resource, 89, lstParams));

                        oDsValidationData = new DataSet();
                        oDsValidationData = oCDBManager.GetData(lstQuery);

                        // As in the add loop, no result tables means message 154 and an immediate
                        // return.
                        if (oDsValidationData == null || oDsValidationData.Tables.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 154, null),
                                                    "", -1, -1, "", CEnumerator.MessageType.Error,
                                                    null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            return LenReturnCode;
                        }

                        // A DBNull date fails this parse, so the range and future-date checks
                        // below are skipped for that row. They test only a date supplied in the
                        // input.
                        lblnActualdate = true;
                        if (!DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString(), out ldActualDate))
                        {
                            lblnActualdate = false;
                        }

                        // The holiday check works as in the add loop, using the same cached
                        // calendar id.
                        if (lnDisallowNormalHolidaytimeLog == 1)
                        {
                            DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString(), out DateTime ldFromInputDate);
                            arrStrCalendarID = new List<string>();
                            lChkField = string.Empty;

                            if (lnCalendarId < 1)
                                oCDBManager.GetFieldValue("SYS_CONFIG", "CALENDAR_ID", ref lnCalendarId);

                            if (ldFromInputDate != DateTime.MinValue)
                            {
                                arrStrCalendarID = new List<string>();
                                oDsCalendarDetailInfo = new DataSet();
                                arrStrCalendarID.Add(lnCalendarId.ToString());
                                arrStrCalendarID.Add(ldFromInputDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                                lChkField = CSQLManager.GetSQL(CEnumerator.Modules.Admin, 47, arrStrCalendarID);
                                oDsCalendarDetailInfo = oCDBManager.GetData(lChkField);

                                if (oDsCalendarDetailInfo != null && oDsCalendarDetailInfo.Tables.Count > 0 && oDsCalendarDetailInfo.Tables[0].Rows.Count > 0)
                                {
                                    int.TryParse(oDsCalendarDetailInfo.Tables[0].Rows[0]["DAY_STATUS"].ToString(), out lnDayStatus);

                                    if (lnDayStatus == 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Admin, 119, null),
                                                                        "", -1, -1, "", CEnumerator.MessageType.Error,
                                                                        null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                                        lblnValid = false;
                                    }
                                }
                            }
                        }                        
                        // Same future-date rule as for add rows, sharing the single message 437.
                        if (ldActualDate.Date > DateTime.Today.Date && !moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 437, null)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 437, null),
                                                    "", -1, -1, "", CEnumerator.MessageType.Error,
                                                    null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            lblnValid = false;
                        }
                        // Same range rule as for add rows, applied to the input date only.
                        if (lblnStartdate && lblnEnddate && lblnActualdate)
                        {
                            if ((ldActualDate < ldStartDate || ldActualDate > ldEndDate) && !moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 155, null)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 155, null),
                                                        "", -1, -1, "", CEnumerator.MessageType.Error,
                                                        null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                                lblnValid = false;
                            }
                        }
                        else if (lblnStartdate && !lblnEnddate && lblnActualdate && ldActualDate < ldStartDate)
                        {
                            if (!moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 155, null)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 155, null),
                                                          "", -1, -1, "", CEnumerator.MessageType.Error,
                                                          null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                                lblnValid = false;
                            }
                        }
                        
                        if (oDsValidationData != null && oDsValidationData.Tables.Count > 0)
                        {
                            // Here a COUNT below 1 from the existing-actual lookup raises message
                            // 165.
                            int.TryParse(oDsValidationData.Tables[0].Rows[0]["COUNT"].ToString(), out lnResourceGroupId);
                            if (lnResourceGroupId < 1 && !moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 165, null)))
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 165, null),
                                                        "", -1, -1, "", CEnumerator.MessageType.Error,
                                                        null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                                lblnValid = false;                                
                            }
                        }
                        // The activity and discipline lookups are judged exactly as in the add
                        // loop, with messages 161 and 162.
                        if (oDsValidationData != null && oDsValidationData.Tables.Count > 1 && oDsValidationData.Tables[1].Rows.Count < 1 && !moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 161, null)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 161, null),
                                                    "", -1, -1, "", CEnumerator.MessageType.Error,
                                                    null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            lblnValid = false; 
                        }
                        if (oDsValidationData != null && oDsValidationData.Tables.Count > 2 && oDsValidationData.Tables[2].Rows.Count < 1 && !moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 162, null)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Projects, 162, null),
                                                    "", -1, -1, "", CEnumerator.MessageType.Error,
                                                    null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            lblnValid = false; 
                        }

                        // A booking code id that is missing, DBNull or unparsable becomes 0. The
                        // stored row then supplies it.
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["BOOKING_CODE_ID"].ToString(), out lnBookingCodeId);
                        // Stored values are used only when query 251 returned a second table and
                        // it holds a row for this ORDER_GROUP_ACTUAL_ID. Otherwise the values from
                        // earlier steps are used.
                        if (oDsGeneral.Tables.Count > 1)
                        {
                            // The id from the input row is written straight into the
                            // DataTable.Select filter, so it matches the stored actual by numeric
                            // equality.
                            arrDrGroupActual = oDsGeneral.Tables[1].Select("ORDER_GROUP_ACTUAL_ID="
                                + oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ORDER_GROUP_ACTUAL_ID"]);
                            if (arrDrGroupActual != null && arrDrGroupActual.Length != 0)
                            {
                                // After the empty-field checks above, an empty string here can
                                // only come from DBNull. An omitted field takes the stored value,
                                // and a supplied one wins.
                                if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString().Length == 0)
                                {
                                    int.TryParse(arrDrGroupActual[0]["ACTIVITY_ID"].ToString(), out lnActivityId);
                                }
                                else
                                {
                                    int.TryParse(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString(), out lnActivityId);
                                }
                                // The discipline code falls back to the stored row in the same
                                // way.
                                if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString().Length == 0)
                                {
                                    strBooking = arrDrGroupActual[0]["DISCIPLINE_CODE"].ToString();
                                }
                                else
                                {
                                    strBooking = oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString();
                                }

                                // An omitted duration takes the stored one, so the time span check
                                // works with the value that would result after the update.
                                if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"].ToString().Length == 0)
                                {
                                    decimal.TryParse(arrDrGroupActual[0]["ACTUAL_DURATION"].ToString(), out ldeActualDuration);
                                }
                                else
                                {
                                    decimal.TryParse(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"].ToString(), out ldeActualDuration);
                                }
                                // An omitted actual date takes the stored date for the time span
                                // check and the booking checks below.
                                if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString().Length == 0)
                                {
                                    DateTime.TryParse(arrDrGroupActual[0]["ACTUAL_DATE"].ToString(), out ldActualDate);
                                }
                                else
                                {
                                    DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString(), out ldActualDate);
                                }
                                // Always true here because of the reset above, so the stored
                                // GROUP_ID is always used.
                                if (lnGroupId < 1)
                                {
                                    int.TryParse(arrDrGroupActual[0]["GROUP_ID"].ToString(), out lnGroupId);
                                }
                                // The stored booking code id is used when the input gave none,
                                // such as 0 from a failed parse.
                                if (lnBookingCodeId < 1)
                                {
                                    int.TryParse(arrDrGroupActual[0]["BOOKING_CODE_ID"].ToString(), out lnBookingCodeId);
                                }

                                int.TryParse(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ORDER_GROUP_ACTUAL_ID"].ToString(), out lnOrderGroupActualId);
                                // Passes the existing actual's id so the time span check can tell
                                // this row apart from the entry being updated.
                                if ((int)oCUtility.CheckTimeSpanforActvity(lnActivityId, strBooking, ldActualDate, ldeActualDuration, 2, lnOrderGroupActualId) == -1)
                                {
                                    lblnValid = false;
                                }
                            }
                        }
                        // A non-DBNull discipline code replaces strBooking; for DBNull the stored
                        // code chosen above is kept.
                        if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"] != DBNull.Value)
                        {
                            strBooking = oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString();
                        }
                        
                        // The booking code, resource availability and timesheet checks run for
                        // every update row, even when no stored row was found.
                        if ((int)IsBookingCodeValid(lnOrderID, lnActivityId, strBooking, lnGroupId, lnBookingCodeId) == -1)
                        {
                            lblnValid = false;
                        }

                        if ((int)IsResourceBookingAvailable(CEnumerator.Project.TimeBookingMode.Date, lnGroupId.ToString(), ldActualDate, lnOrderID, lnActivityId, strBooking, lnGroupId, 0) == -1)
                        {
                            lblnValid = false;
                        }
                        CTimeSheet oCTimeSheet = new CTimeSheet(ref moBaton);
                        // Unlike the add loop, the id of the actual being updated is passed so the
                        // timesheet check can recognise it.
                        if ((int)oCTimeSheet.ValidateBasedOnBooking(lnOrderID, CEnumerator.Project.TimeBookingMode.Date, lnGroupId.ToString(), 0, lnOrderGroupActualId, ldeActualDuration, strBooking, 0, lnActivityId, ldActualDate, moBaton.msLoginName) == -1)
                        {
                            lblnValid = false;
                        }
                    }
                }
                // Reached only when no check returned early. Success is set only if none of the
                // accumulated checks cleared lblnValid.
                if (lblnValid)
                {
                    LenReturnCode = CEnumerator.ReturnCode.Success;
                }

            }

            catch (Exception exc)
            {
                // Any exception leaves the result at Failure. Its message text is wrapped as the
                // single detail of general message 1.
                lstErrorDetails = new List<string>();
                lstErrorDetails.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.GeneralMessages, 1, lstErrorDetails), "", -1, -1, "",
                                        CEnumerator.MessageType.Error, null, CEnumerator.MessageType.Error,
                                        null, CEnumerator.ReturnCode.Failure, null);
            }

            finally
            {

                // Runs on success, failure, early return and exception alike, stopping the
                // diagnostics started at the beginning before references are released.
                CD.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Stop);
                CD = null;
                oCDBManager = null;
                lstErrorDetails = null;                
                lstQuery = null;
                lstParams = null;
                oCUtility = null;
                oDsBlockTimelog = null;
                arrStrCalendarID = null;
                oDsCalendarDetailInfo = null;
            }
            // Returns Failure unless the flag check above set Success.
            return LenReturnCode;
        }
    }
}
