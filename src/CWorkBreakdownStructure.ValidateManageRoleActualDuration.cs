/*
 * Validates a request to add and update per-role actual durations on a work breakdown task. It
 * returns ValidationSuccess only when every check passes, and Err otherwise, with the reasons
 * added to moBaton.Messages. After input-shape and View-permission checks, it looks up the task's
 * order and that order's start and end dates and reads system settings once. It then walks the
 * INPUT_ADD_ROLE_ACTUAL_DURATION rows and then the INPUT_UPDATE_ROLE_ACTUAL_DURATION rows. Gate
 * failures, a failed lookup batch, a blank update field or an exception jump straight to EndFunc.
 * Per-row rule failures only clear oValid, so every row is still checked and its messages
 * collected.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract;

namespace PelvaNix
{

    public partial class CWorkBreakdownStructure
    {
        #region Validation function    
        /// <summary>
        /// Main function to validate manage role duration
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageRoleActualDuration(DataSet oDsInput)
        {
            // oDiag brackets the method: StartMethod is logged at the top of the try and EndMethod
            // in the finally, which runs on every exit path including the gotos.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // oResult starts as Err and is changed only after both loops complete, so every goto
            // EndFunc taken earlier reports failure.
            CEnumerator.ReturnCode oResult = CEnumerator.ReturnCode.Err;
            CDBManager oDBManager = null;
            DataSet oDS = null;
            DataSet oDS2 = null;
            // When START_DATE is empty, oProjectStart stays DateTime.MinValue while blStartDate
            // remains true, so the lower-bound comparison below can never fail.
            DateTime oProjectStart = new DateTime();
            DateTime oProjectEnd = new DateTime();
            DateTime oActualDate = new DateTime();
            List<string> oParam = null;
            List<string> oParam2 = null;
            List<string> oParam3 = null;

            int iOrderId = -1;
            int iTaskId = -1;
            int iCount = -1;
            // oValid accumulates the outcome of the per-row checks; a failed check sets it false
            // but lets the loops continue, so every problem row can contribute its message.
            bool oValid = true;
            // These flags record whether the project dates parsed; blEndDate is also false when
            // END_DATE is empty, which switches the range check to lower-bound only.
            bool blStartDate = true;
            bool blEndDate = true;
            bool blActualDate = true;
            DataSet odsDatemand = null;
            DateTime odtActualDate = new DateTime();
            int iblockoldtimelog = -1;
            int iActivitId = -1;
            int iGroupId = -1;
            int iBookingCodeId = -1;
            string sBookingCode = string.Empty;
            int iDuration = -1;
            int iDisallownormalholiday = -1;
            int iDisallowovertimeholiday = -1;
            // iCalendarID is loaded from SYS_CONFIG the first time a holiday check runs and then
            // reused for later rows in both loops, as long as it is at least 1.
            int iCalendarID = -1;
            string sSQL = string.Empty;
            List<string> oSQLParameter = null;
            DataSet oDsCalender = null;
            int iCheckIfHoliday = -1;
            int iMandatoryProject = -1;
            CProjects oProjects = new CProjects(ref moBaton);
            DataSet dsTaskActual = new DataSet();
            DataRow[] drowsTask = null;
            decimal decActualDuration = 0;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);
                oDBManager = new CDBManager(ref moBaton);



                // The request must carry at least three tables, one of them INPUT_MAIN with at
                // least one row; only the first INPUT_MAIN row is read afterwards.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || oDsInput.Tables.Contains("INPUT_MAIN") == false || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 2, null), "", -1, -1, "",
                        (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                    goto EndFunc;
                }

                // Any result other than ValidationSuccess from the field-level check ends the
                // method with Err; no extra message is added here in that case.
                if (ValidateDataManageRoleActualDuration(oDsInput) != CEnumerator.ReturnCode.ValidationSuccess)
                    goto EndFunc;

                // A non-numeric TASK_ID leaves iTaskId at 0, because TryParse writes 0 on failure,
                // and that 0 then goes to the security check and every later query.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId);

                //Security check
                CSecurity objSecurity = new CSecurity(ref moBaton);
                // Only View permission on the task is required; on denial the method exits with
                // Err without adding a message of its own.
                if (objSecurity.CheckSecurity(CEnumerator.Objects.Task, iTaskId, CEnumerator.Task.Security.View,
                    moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Granted)
                {
                    goto EndFunc;
                }

                //Get the values
                oDBManager = new CDBManager(ref moBaton);
                oDS2 = new DataSet();
                oParam2 = new List<string>();
                oParam2.Add(iTaskId.ToString());
                // The task's ORDER_ID comes from the first returned row; if no row comes back,
                // iOrderId stays -1 and that value is still used for the date lookup and the
                // booking checks.
                oDS2 = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CProject, 267, oParam2), "ORDER_ID"));
                if (oDS2 != null && oDS2.Tables.Count > 0 && oDS2.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDS2.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                }

                oDS = new DataSet();
                oParam3 = new List<string>();
                oParam3.Add(iOrderId.ToString());
                // The order's START_DATE and END_DATE are fetched here; a missing row is fatal
                // (message 11), since the per-row date range checks need these bounds.
                oDS = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CWBSActFixed, 1, oParam3), "START_DATE,END_DATE"));

                if (oDS == null || oDS.Tables.Count <= 0 || oDS.Tables[0].Rows.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 11, null), "", -1, -1, "",
                        (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                    goto EndFunc;

                }

                //Project Start Date
                if (oDS.Tables[0].Rows[0]["START_DATE"].ToString().Length > 0)
                {
                    // An unparseable start date switches off both range-check branches below,
                    // because each of them requires blStartDate.
                    if (DateTime.TryParse(oDS.Tables[0].Rows[0]["START_DATE"].ToString(), out oProjectStart) == false)
                    {
                        blStartDate = false;
                    }
                }

                //Project End Date
                if (oDS.Tables[0].Rows[0]["END_DATE"].ToString().Length > 0)
                {
                    if (DateTime.TryParse(oDS.Tables[0].Rows[0]["END_DATE"].ToString(), out oProjectEnd) == false)
                    {
                        blEndDate = false;
                    }
                }
                else
                {
                    // An empty END_DATE is handled the same way as an unparseable one: only the
                    // lower bound is then enforced on actual dates.
                    blEndDate = false;
                }

                // Check If Block Old Timelog Is Enable And Get Timelog Days
                odsDatemand = new DataSet();
                oDsCalender = new DataSet();
                oParam = new List<string>();
                // The system configuration row is read once for both loops; if no row comes back,
                // every flag stays -1 and the holiday check below is skipped.
                oParam.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.CSysConfig, 13), "IS_PROJECT_MANDATORY,BLOCK_OLD_TIMELOG_DAYS,DISALLOW_OVERTIME_HOLIDAY_TIMELOG,DISALLOW_NORMAL_HOLIDAY_TIMELOG"));
                odsDatemand = oDBManager.GetData(oParam);
                if (odsDatemand != null && odsDatemand.Tables.Count > 0 && odsDatemand.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(odsDatemand.Tables[0].Rows[0]["BLOCK_OLD_TIMELOG_DAYS"].ToString(), out iblockoldtimelog);
                    int.TryParse(odsDatemand.Tables[0].Rows[0]["IS_PROJECT_MANDATORY"].ToString(), out iMandatoryProject);
                    int.TryParse(odsDatemand.Tables[0].Rows[0]["DISALLOW_NORMAL_HOLIDAY_TIMELOG"].ToString(), out iDisallownormalholiday);
                    int.TryParse(odsDatemand.Tables[0].Rows[0]["DISALLOW_OVERTIME_HOLIDAY_TIMELOG"].ToString(), out iDisallowovertimeholiday);
                }
                //Validate Add New Role duration
                if (oDsInput.Tables.Contains("INPUT_ADD_ROLE_ACTUAL_DURATION") && oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows.Count > 0)
                {
                    // Each new row is checked on its own, with values read straight from the input
                    // table; a failure in one row does not stop the next.
                    for (int i = 0; i < oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows.Count; i++)
                    {
                        //check if discipline code and activity id valid
                        oParam = new List<string>();
                        oParam2 = new List<string>();
                        oParam2.Add(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[i]["GROUP_ID"].ToString());
                        // Three lookups are batched into one GetData call, and the checks below
                        // rely on the table order: index 0 is the group query (it exposes COUNT),
                        // index 1 the activity query and index 2 the discipline query.
                        oParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.CWorkBreakdownStructure, 54, oParam2));
                        oParam2 = new List<string>();
                        oParam2.Add(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString());
                        oParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.CWorkBreakdownStructure, 88, oParam2));
                        oParam2 = new List<string>();
                        oParam2.Add(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString());
                        oParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.CWorkBreakdownStructure, 89, oParam2));

                        oDS = new DataSet();
                        oDS = oDBManager.GetData(oParam);
                        // Only a null result or one with no tables aborts; empty tables are
                        // reported by the per-table checks further down instead.
                        if (oDS == null || oDS.Tables.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 154, null), "", -1, -1, "",
                                (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                            goto EndFunc;
                        }

                        blActualDate = true;
                        // blActualDate is reset for each row; a failed parse leaves oActualDate at
                        // DateTime.MinValue and skips the range check, but that value still
                        // reaches the resource and booking checks below.
                        if (DateTime.TryParse(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString(), out oActualDate) == false)
                        {
                            blActualDate = false;
                        }

                        //Validation if actual date is holiday
                        if (iDisallownormalholiday == 1)
                        {
                            // Holiday blocking applies only when the flag is exactly 1, so the -1
                            // default skips it. The date is parsed again into a separate variable,
                            // and a failed parse makes it DateTime.MinValue, which is then the day
                            // looked up.
                            DateTime.TryParse(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString(), out odtActualDate);

                            oParam3 = new List<string>();
                            sSQL = string.Empty;


                            // The calendar ID is read once and then cached; if the stored value is
                            // below 1, it is read again on the next row that needs it.
                            if (iCalendarID < 1)
                                oDBManager.GetFieldValue("SYS_CONFIG", "CALENDAR_ID", ref iCalendarID);

                            oParam3 = new List<string>();
                            oDsCalender = new DataSet();
                            oParam3.Add(iCalendarID.ToString());
                            // InvariantCulture makes the parameter a four-digit year, month and
                            // day separated by slashes, whatever the server's culture is.
                            oParam3.Add(odtActualDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));

                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CSysConfig, 47, oParam3);
                            oDsCalender = oDBManager.GetData(sSQL);

                            if (oDsCalender != null && oDsCalender.Tables.Count > 0 && oDsCalender.Tables[0].Rows.Count > 0)
                            {
                                // Only DAY_STATUS 0 counts as a holiday, and a date with no
                                // calendar row passes. This message is added for each matching
                                // row, without the Contains test used for the other errors.
                                int.TryParse(oDsCalender.Tables[0].Rows[0]["DAY_STATUS"].ToString(), out iCheckIfHoliday);

                                // 0 = ~ Holiday
                                if (iCheckIfHoliday == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CSysConfig, 119, null), "", -1, -1, "",
                                        (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                                    oValid = false;

                                }
                            }
                        }

                        // The range check is inclusive at both ends: an actual date equal to the
                        // project start or end passes, while one day before the start fails. The
                        // Contains test keeps message 155 from being added again for later rows in
                        // either loop.
                        if (blStartDate && blEndDate && blActualDate)
                        {
                            if (oActualDate < oProjectStart || oActualDate > oProjectEnd)
                            {
                                //Show error if the Actual date outside the project range
                                if (moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 155, null)) == false)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 155, null), "", -1, -1, "",
                                        (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                                    oValid = false;
                                }

                            }
                        }
                        else if (blStartDate && !blEndDate && blActualDate)
                        {
                            // With no usable end date only the lower bound applies, so an actual
                            // date far beyond the planned finish still passes here.
                            if (oActualDate < oProjectStart)
                            {
                                if (moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 155, null)) == false)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 155, null), "", -1, -1, "",
                                        (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                                    oValid = false;
                                }
                            }
                        }

                        // Table 0 is the group lookup; a COUNT below 1, or a non-numeric value
                        // that parses to 0, reports the group as not found with message 175.
                        if (oDS != null && oDS.Tables.Count > 0)
                        {
                            int.TryParse(oDS.Tables[0].Rows[0]["COUNT"].ToString(), out iCount);
                            if (iCount < 1)
                            {
                                if (moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 175, null)) == false)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 175, null), "", -1, -1, "",
                                        (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                                    oValid = false;
                                }
                            }
                        }

                        // An empty table 1 means the activity lookup matched nothing (message
                        // 161); if the table is missing entirely, nothing is reported.
                        if (oDS != null && oDS.Tables.Count > 1 && oDS.Tables[1].Rows.Count < 1)
                        {
                            if (moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 161, null)) == false)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 161, null), "", -1, -1, "",
                                    (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                                oValid = false;
                            }
                        }

                        // An empty table 2 means the discipline code lookup matched nothing, which
                        // is reported as message 162.
                        if (oDS != null && oDS.Tables.Count > 2 && oDS.Tables[2].Rows.Count < 1)
                        {
                            if (moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 162, null)) == false)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 162, null), "", -1, -1, "",
                                    (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                                oValid = false;
                            }
                        }

                        // These IDs feed the booking-code, resource and timesheet checks;
                        // unparseable values become 0 and are passed on as 0.
                        int.TryParse(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString(), out iActivitId);
                        int.TryParse(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[i]["GROUP_ID"].ToString(), out iGroupId);
                        int.TryParse(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[i]["BOOKING_CODE_ID"].ToString(), out iBookingCodeId);
                        if (oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"] != null)
                        {
                            sBookingCode = oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString();
                        }

                        //Validate booking code
                        if (oProjects.IsBookingCodeValid(iOrderId, iActivitId, sBookingCode, iGroupId, iBookingCodeId) == CEnumerator.ReturnCode.Err)
                        {
                            // CProjects judges the booking code against the order, activity, code,
                            // group and booking code ID; an Err only clears oValid, so the later
                            // checks still run.
                            oValid = false;
                        }

                        //Validate group resource avaliability
                        if (IsResourceBookingAvailable(CEnumerator.Project.TimeBookingMode.Specific, iGroupId.ToString(), oActualDate, iOrderId, iActivitId, sBookingCode, iGroupId, iTaskId) == CEnumerator.ReturnCode.Err)
                        {
                            // Resource availability is checked in Specific booking mode, with the
                            // group ID passed both as the resource string and as the group number.
                            oValid = false;
                        }
                        // A missing or non-numeric ACTUAL_DURATION parses to 0 and is validated as
                        // a duration of 0.
                        decimal.TryParse(oDsInput.Tables["INPUT_ADD_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"].ToString(), out decActualDuration);
                        // For a new row, ValidateBasedOnBooking gets 0 as its fourth and fifth
                        // arguments; the update loop passes the existing record's ID as the fifth
                        // instead.
                        CTimeSheet objTimesheet = new CTimeSheet(ref moBaton);

                        //validate based on task booking
                        if (objTimesheet.ValidateBasedOnBooking(iOrderId, CEnumerator.Project.TimeBookingMode.Specific, iGroupId.ToString(), 0, 0, decActualDuration,
                            sBookingCode, iTaskId, iActivitId, oActualDate, moBaton.msLoginName) == CEnumerator.ReturnCode.Err)
                        {
                            oValid = false;
                        }
                    }
                }

                //Validate update role duration
                if (oDsInput.Tables.Contains("INPUT_UPDATE_ROLE_ACTUAL_DURATION") && oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows.Count > 0)
                {
                    // The task's stored actual records are loaded once before the loop, so each
                    // update row can fall back to stored values for activity, discipline, group
                    // and booking code ID.
                    oParam = new List<string>();
                    oParam2 = new List<string>();
                    oParam2.Add(iTaskId.ToString());
                    oParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.CProject, 386, oParam2));

                    dsTaskActual = new DataSet();
                    dsTaskActual = oDBManager.GetData(oParam);
                    for (int i = 0; i < oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows.Count; i++)
                    {
                        // iDuration carries the row's WBS_TASK_GROUP_ACTUAL_ID, not a duration.
                        // iGroupId is reset to -1 because the update row's own GROUP_ID is never
                        // read; the group can only come from the stored record.
                        iDuration = 0;
                        iGroupId = -1;
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["WBS_TASK_GROUP_ACTUAL_ID"].ToString(), out iDuration);

                        // Blank-field rule: DBNull passes here and later falls back to the stored
                        // value, but an empty string is fatal. For example, ACTIVITY_ID as DBNull
                        // continues, while ACTIVITY_ID as an empty string exits at once with
                        // message 156.
                        if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 156, null), "", -1, -1, "",
                            (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                            goto EndFunc;
                        }

                        //discipline can be null at all time
                        if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 157, null), "", -1, -1, "",
                            (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                            goto EndFunc;
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 159, null), "", -1, -1, "",
                            (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                            goto EndFunc;
                        }

                        if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"].ToString().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 158, null), "", -1, -1, "",
                            (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                            goto EndFunc;
                        }

                        //Check if discipline code and activity id valid
                        oParam = new List<string>();
                        // Only the activity and discipline lookups are batched here, so table 0 is
                        // the activity result and table 1 the discipline result, one position
                        // earlier than in the add loop.
                        oParam2 = new List<string>();
                        oParam2.Add(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString());
                        oParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.CWorkBreakdownStructure, 88, oParam2));
                        oParam3 = new List<string>();
                        oParam3.Add(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString());
                        oParam.Add(CSQLManager.GetSQL(CEnumerator.Modules.CWorkBreakdownStructure, 89, oParam3));

                        oDS = new DataSet();
                        oDS = oDBManager.GetData(oParam);

                        if (oDS == null || oDS.Tables.Count < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 154, null), "", -1, -1, "",
                                (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                            goto EndFunc;
                        }

                        blActualDate = true;
                        if (DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString(), out oActualDate) == false)
                        {
                            blActualDate = false;
                        }

                        // The same holiday rule as for new rows applies, using the same cached
                        // calendar ID.
                        if (iDisallownormalholiday == 1)
                        {
                            DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DATE"].ToString(), out odtActualDate);

                            oParam3 = new List<string>();
                            sSQL = string.Empty;


                            if (iCalendarID < 1)
                                oDBManager.GetFieldValue("SYS_CONFIG", "CALENDAR_ID", ref iCalendarID);

                            oParam3 = new List<string>();
                            oDsCalender = new DataSet();
                            oParam3.Add(iCalendarID.ToString());
                            oParam3.Add(odtActualDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));

                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.CSysConfig, 47, oParam3);
                            oDsCalender = oDBManager.GetData(sSQL);

                            if (oDsCalender != null && oDsCalender.Tables.Count > 0 && oDsCalender.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDsCalender.Tables[0].Rows[0]["DAY_STATUS"].ToString(), out iCheckIfHoliday);

                                // 0 = ~ Holiday
                                if (iCheckIfHoliday == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CSysConfig, 119, null), "", -1, -1, "",
                                        (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                                    oValid = false;

                                }
                            }
                        }

                        // This is the same inclusive range logic as the add loop, and message 155
                        // is shared between the two loops, so it is reported once even if rows in
                        // both fail.
                        if (blStartDate && blEndDate && blActualDate)
                        {
                            if (oActualDate < oProjectStart || oActualDate > oProjectEnd)
                            {
                                if (moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 155, null)) == false)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 155, null), "", -1, -1, "",
                                        (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                                    oValid = false;
                                }
                            }
                        }
                        else if (blStartDate && !blEndDate && blActualDate)
                        {
                            if (oActualDate < oProjectStart)
                            {
                                if (moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 155, null)) == false)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 155, null), "", -1, -1, "",
                                        (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                                    oValid = false;
                                }
                            }
                        }

                        // Here table 0 is the activity lookup, so an empty result maps to message
                        // 161, as table 1 did for new rows; update rows get no group COUNT check.
                        if (oDS != null && oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count < 1)
                        {
                            if (moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 161, null)) == false)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 161, null), "", -1, -1, "",
                                    (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                                oValid = false;
                            }
                        }

                        if (oDS != null && oDS.Tables.Count > 1 && oDS.Tables[1].Rows.Count < 1)
                        {
                            if (moBaton.Messages.Contains(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 162, null)) == false)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CWBSActFixed, 162, null), "", -1, -1, "",
                                    (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                                oValid = false;
                            }
                        }

                        // Booking code ID and activity are read from the input first; a failed
                        // parse gives 0, which the stored-record fallback below treats as missing
                        // for the booking code ID.
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["BOOKING_CODE_ID"].ToString(), out iBookingCodeId);
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString(), out iActivitId);


                        //get actual table from db
                        if (dsTaskActual.Tables.Count > 0)
                        {
                            // The stored record is matched on WBS_TASK_GROUP_ACTUAL_ID; when none
                            // matches, the row keeps its input values and iGroupId stays -1 for
                            // the checks below.
                            drowsTask = dsTaskActual.Tables[0].Select("WBS_TASK_GROUP_ACTUAL_ID=" + oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["WBS_TASK_GROUP_ACTUAL_ID"]);
                            if (drowsTask != null && drowsTask.Length > 0)
                            {
                                // DBNull.ToString() returns an empty string, so a DBNull activity
                                // or discipline in the input takes the stored record's value here.
                                if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString().Length == 0)
                                {
                                    int.TryParse(drowsTask[0]["ACTIVITY_ID"].ToString(), out iActivitId);
                                }
                                else
                                {
                                    int.TryParse(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTIVITY_ID"].ToString(), out iActivitId);
                                }
                                if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString().Length == 0)
                                {
                                    sBookingCode = drowsTask[0]["DISCIPLINE_CODE"].ToString();
                                }
                                else
                                {
                                    sBookingCode = oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString();
                                }
                                // The group always comes from the stored record, because iGroupId
                                // was reset to -1 at the top of the row; the booking code ID comes
                                // from it only when the input gave none or 0.
                                if (iGroupId < 1)
                                {
                                    int.TryParse(drowsTask[0]["GROUP_ID"].ToString(), out iGroupId);
                                }
                                if (iBookingCodeId < 1)
                                {
                                    int.TryParse(drowsTask[0]["BOOKING_CODE_ID"].ToString(), out iBookingCodeId);
                                }
                            }
                        }

                        // A non-empty input discipline code always takes precedence, including
                        // when no stored record matched.
                        if (oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString().Length > 0)
                        {
                            sBookingCode = oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["DISCIPLINE_CODE"].ToString();
                        }
                        //Validate booking code
                        if (oProjects.IsBookingCodeValid(iOrderId, iActivitId, sBookingCode, iGroupId, iBookingCodeId) == CEnumerator.ReturnCode.Err)
                        {
                            oValid = false;
                        }


                        //Validate group resource availability
                        if (IsResourceBookingAvailable(CEnumerator.Project.TimeBookingMode.Specific, iGroupId.ToString(), oActualDate, iOrderId, iActivitId, sBookingCode, iGroupId, iTaskId) == CEnumerator.ReturnCode.Err)
                        {
                            oValid = false;
                        }
                        // A DBNull ACTUAL_DURATION parses to 0; an empty-string duration has
                        // already exited earlier with message 158.
                        decimal.TryParse(oDsInput.Tables["INPUT_UPDATE_ROLE_ACTUAL_DURATION"].Rows[i]["ACTUAL_DURATION"].ToString(), out decActualDuration);

                        CTimeSheet objTimesheet = new CTimeSheet(ref moBaton);
                        // Unlike the add loop, the fifth argument here is the existing record's
                        // WBS_TASK_GROUP_ACTUAL_ID (held in iDuration) rather than 0.
                        if (objTimesheet.ValidateBasedOnBooking(iOrderId, CEnumerator.Project.TimeBookingMode.Specific, iGroupId.ToString(), 0, iDuration, decActualDuration,
                        sBookingCode, iTaskId, iActivitId, oActualDate, moBaton.msLoginName) == CEnumerator.ReturnCode.Err)
                        {
                            oValid = false;
                        }



                    }
                }

                // Success requires that no per-row check failed; early exits never reach this
                // point, so they keep Err.
                if (oValid)
                {
                    oResult = CEnumerator.ReturnCode.ValidationSuccess;
                }

            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of a CBaton message; oResult keeps its
                // Err value.
                List<string> oParamMessage = new List<string>();
                oParamMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CBaton, 1, oParamMessage), "", -1, -1, "",
                    (int)CEnumerator.ProgressStatus.InProgress, null, CEnumerator.MessageType.Information, null, CEnumerator.ReturnCode.Err, null);
                goto EndFunc;
            }
            finally
            {
                // The finally block runs on every path, including each goto EndFunc from inside
                // the try or catch, so EndMethod is logged before the method returns.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                oDBManager = null;
                oParam = null;
                oParam2 = null;
                oParam3 = null;
                oSQLParameter = null;
                oDS = null;
                odsDatemand = null;
                oDsCalender = null;
                dsTaskActual = null;

            }
        // All exits meet here; the label sits outside the try/finally, so each goto leaves the
        // protected region and runs the finally first.
        EndFunc:
            return oResult;
        }
        #endregion
    }
}
