/*
 * Checks one request to add, update or remove resource bookings on an order and returns Success
 * only when every rule passes, otherwise ErrorExists. The order comes from the INPUT_MAIN row or,
 * when that has no order id, from the booking named in the update or remove table. The order's
 * booking mode, booking level and date window are loaded once and then shared by the add, update
 * and remove sections. Those sections run in that order, and each reads only the first row of its
 * own table. A rule failure appends a message to moBaton.Messages and returns at once, and a
 * thrown exception is caught and reported as a message instead of being propagated.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Web.Services;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator;
using Wrench_MessageBank;
using System.Data.OleDb;
using System.Security;
using System.Security.Policy;
using Wrench_DataContract;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// The result depends only on nRetVal, which stays ErrorExists on every early return and in
        /// the catch path. The three booking sections are not exclusive, so one call can validate
        /// an add, an update and a remove in sequence, and it stops at the first failure.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateManageResourceLoading(DataSet oDsInput)
        {
            // The diagnostics object is created before the try so the exit call in the finally
            // block always has an instance, even when construction of the database manager inside
            // the try fails.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CSecurity oSecurity = new CSecurity(ref moBaton);
            // Starts as ErrorExists so that every early return and the catch path report failure
            // without setting it; only the assignment just before the catch changes it to Success.
            CEnumerator.ReturnCode nRetVal = CEnumerator.ReturnCode.ErrorExists;
            List<string> sUserMessage = null;
            List<string> sMessageArguments = null;
            DataSet oDs = null;
            DataSet oDs1 = null;
            // The -1 defaults mark values not yet read. int.TryParse writes 0 on failure, so after
            // a failed parse these hold 0, not -1, and the positivity tests below treat both the
            // same way.
            int nOrderID = -1;
            int nBookingID = -1;
            int nResourceMode = -1;
            int nTimeBookingLevel = -1;
            // nActualDuration is read only from the stored booking in the update section; a value
            // above zero locks the planned dates and budget.
            decimal nActualDuration = 0;
            decimal nBudget = 0;
            // nBudget1 keeps the stored budget unchanged, so the update section can tell whether
            // the request alters it; nBudget is overwritten by the requested value.
            decimal nBudget1 = 0;
            // No initializer is needed because DateTime.TryParse assigns it through its out
            // parameter, and the only path that skips that call returns straight away.
            DateTime dOrderStart;
            // DateTime.MinValue serves as the "no date" marker throughout. DateTime.TryParse also
            // yields MinValue when parsing fails, so unparseable text is treated exactly like an
            // absent date.
            DateTime dOrderEnd = DateTime.MinValue;
            DateTime dBookStart = DateTime.MinValue;
            // The variables ending in 1 for plan start and finish hold the stored booking's
            // original dates in the update section, kept apart from the merged values so that
            // changes can be detected when actuals exist.
            DateTime dBookStart1 = DateTime.MinValue;
            DateTime dBookFinish = DateTime.MinValue;
            DateTime dBookFinish1 = DateTime.MinValue;
            DateTime dForecastStart1 = DateTime.MinValue;
            DateTime dForecastFinish1 = DateTime.MinValue;
            // Holds the distribution date. The update section resets it first so that a value from
            // the add section cannot influence the month-end rule.
            DateTime dForecastDate = DateTime.MinValue;
            string sDisciplineCode = string.Empty;
            string sResourceId = string.Empty;
            int nActivityId = -1;
            int nMonthEnd = -1;
            int nWeek = -1;
            int nDistInterval = -1;
            // These flags record that the update row sent a date column as empty text, which is a
            // request to clear that date. This is different from DBNull, which leaves the stored
            // date as it is.
            bool isStartSet = false;
            bool isFinishSet = false;
            bool isFSStartSet = false;
            bool isFSFinishSet = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);

                // Only INPUT_MAIN is checked by name. The add, update and remove tables are later
                // read by name without a Contains test, so the input must carry all three even
                // when they are empty.
                if (oDsInput == null
                        || oDsInput.Tables.Count < 4
                        || !oDsInput.Tables.Contains("INPUT_MAIN")
                        || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // The throw happens inside the try, so the catch block below turns it into a
                    // moBaton message and the method returns ErrorExists rather than raising it to
                    // the caller.
                    throw new NucleusException(CMsgManager.GetMessage(Modules.Wrench, 2));
                }

                // A separate field-level validation runs first. No message is added here on
                // failure, and the method returns ErrorExists at once.
                if (ValidateDataManageResourceLoading(oDsInput) == CEnumerator.ReturnCode.ErrorExists)
                {
                    return nRetVal;
                }

                // A missing, empty or non-numeric ORDER_ID parses to 0. The test below treats that
                // the same as any id that is not positive.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out nOrderID);

                // Get Order ID from the booking
                if (nOrderID <= 0)
                {
                    // An add request gives no existing booking to take the order from, so it is
                    // rejected when the order id is missing.
                    if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows.Count > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 2));
                        return nRetVal;
                    }

                    // When both tables have rows, the update table is preferred; the remove table
                    // is read only if the update table is empty.
                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows.Count > 0)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out nBookingID);
                    }
                    else if (oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows.Count > 0)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out nBookingID);
                    }
                    // This is reached with 0 or -1 when neither table supplied a usable booking
                    // id. In that case the request names no order at all and is rejected.
                    if (nBookingID > 0)
                    {
                        oDs1 = new DataSet();
                        sMessageArguments = new List<string>();
                        sMessageArguments.Add(nBookingID.ToString());
                        // This looks up the stored booking only to learn its order. If no row
                        // comes back, nOrderID stays at or below zero and the order lookup that
                        // follows runs with that value.
                        oDs1 = oDBManager.GetData(CSQLManager.GetSQL(Modules.Wrench, (int)Wrench.ManageResourceLoading.GetResourceBookingDetailsByRawIDFilter, sMessageArguments));
                        if (oDs1 != null && oDs1.Tables.Count > 0 && oDs1.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDs1.Tables[0].Rows[0]["ORDER_ID"].ToString(), out nOrderID);
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 2));
                        return nRetVal;
                    }
                }

                oDs1 = new DataSet();
                sMessageArguments = new List<string>();
                sMessageArguments.Add(nOrderID.ToString());
                // FilterFields narrows the order query to the four columns read below. Any
                // additional column read from this row would also have to be listed here.
                oDs1 = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Wrench, (int)Wrench.ManageResourceLoading.GetOrderByIDFilter, sMessageArguments), "TIME_BOOKING_MODE,START_DATE,END_DATE,TIME_BOOKING_LEVEL"));
                if (oDs1 != null && oDs1.Tables.Count > 0 && oDs1.Tables[0].Rows.Count > 0)
                {
                    // Unparseable mode or level values become 0. They then match none of the mode
                    // branches below, so the resource and duration checks tied to those modes are
                    // skipped.
                    int.TryParse(oDs1.Tables[0].Rows[0]["TIME_BOOKING_MODE"].ToString(), out nResourceMode);
                    int.TryParse(oDs1.Tables[0].Rows[0]["TIME_BOOKING_LEVEL"].ToString(), out nTimeBookingLevel);
                    // If START_DATE cannot be parsed, dOrderStart becomes MinValue, and no later
                    // "earlier than the order start" comparison can fail.
                    DateTime.TryParse(oDs1.Tables[0].Rows[0]["START_DATE"].ToString(), out dOrderStart);
                    // An empty END_DATE leaves dOrderEnd at MinValue, meaning the order has no end
                    // limit. Every end-date comparison below first tests for MinValue for this
                    // reason.
                    if (oDs1.Tables[0].Rows[0]["END_DATE"].ToString().Trim().Length > 0)
                    {
                        DateTime.TryParse(oDs1.Tables[0].Rows[0]["END_DATE"].ToString(), out dOrderEnd);
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 154));
                    return nRetVal;
                }
                // Orders booked at the PKG level are rejected before the security check, so no
                // access test is made for them.
                if (nTimeBookingLevel == (int)CEnumerator.Project.ResourceLevel.PKG)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 169));
                    return nRetVal;
                }

                // Security
                if (oSecurity.CheckSecurity(CEnumerator.Objects.Project, nOrderID, CEnumerator.Project.Security.TimeBooking, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                {
                    return nRetVal;
                }

                // The add section validates only row 0 of the add table. Any further rows are not
                // examined.
                if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows.Count > 0)
                {
                    // Only the group and resource modes check that the resource exists; any other
                    // mode value skips this check.
                    if (nResourceMode == (int)CEnumerator.Project.TimeBookingMode.By_Group) // Validate Group Avaibility
                    {
                        oDs = new DataSet();
                        // MakeParm fills oDs with a single equality filter on GROUP_CODE, and
                        // GetRowCount applies it to USER_GROUP_MSTR. A count of 0 means the group
                        // code is unknown.
                        CSQLManager.MakeParm(ref oDs, "GROUP_CODE", DBManager.DataTypes.String_Type, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["RESOURCE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        if (oDBManager.GetRowCount("USER_GROUP_MSTR", "GROUP_CODE", oDs) == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 135));
                            return nRetVal; // Invalid Resource
                        }
                    }
                    else if (nResourceMode == (int)CEnumerator.Project.TimeBookingMode.By_Resource) // Validate login name Avaibility
                    {
                        oDs = new DataSet();
                        // The login name is passed with the NString type, while the group code
                        // above uses String.
                        CSQLManager.MakeParm(ref oDs, "LOGIN_NAME", DBManager.DataTypes.NString_Type, oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["RESOURCE_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                        // Counts ORDER_RESOURCES rows that match the login name only; no order id
                        // is part of this filter.
                        if (oDBManager.GetRowCount("ORDER_RESOURCES", "LOGIN_NAME", oDs) == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 136));
                            return nRetVal; // Invalid Resource
                        }
                    }

                    // DBNull and blank text both mean no start date was given, which leaves
                    // dBookStart at MinValue.
                    if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString().Trim().Length > 0)
                    {
                        DateTime.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString(), out dBookStart);

                        // The comparison is inclusive, so a booking that starts exactly at the
                        // order start is accepted.
                        if (dBookStart < dOrderStart)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 44));
                            return nRetVal; // Booking start is earlier than project time booking start
                        }
                    }

                    if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString().Trim().Length > 0)
                    {
                        DateTime.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString(), out dBookFinish);
                        // When no start was given, dBookStart is MinValue and this test cannot
                        // fail. The rule that both dates must be given together is enforced just
                        // below.
                        if (dBookStart > dBookFinish)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 42));
                            return nRetVal; // Planned Start Date is later than Planned Finish Date
                        }

                        // Example: with an order end of day 30, a finish on day 31 is rejected.
                        // With no order end, every finish passes this check.
                        if (dOrderEnd != DateTime.MinValue && dBookFinish > dOrderEnd)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 46));
                            return nRetVal; // Booking finish is more that project time booking ending
                        }
                    }

                    // The start and finish must both be present or both absent. A start with a
                    // blank finish leaves dBookFinish at MinValue and is rejected here, while two
                    // blanks pass.
                    if (dBookStart == DateTime.MinValue && dBookFinish != DateTime.MinValue
                           || dBookStart != DateTime.MinValue && dBookFinish == DateTime.MinValue)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 675));
                        return nRetVal; // Both Booking Start and Booking Finish is mandatory
                    }

                    if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString().Trim().Length > 0)
                    {
                        // Forecast dates use the same MinValue marker. Blank or unparseable text
                        // leaves them unset.
                        DateTime.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString(), out dForecastStart1);
                    }

                    if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString().Trim().Length > 0)
                    {
                        DateTime.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), out dForecastFinish1);
                    }

                    // The same rule as for the booking dates: the forecast start and finish must
                    // be given together or not at all.
                    if (dForecastStart1 == DateTime.MinValue && dForecastFinish1 != DateTime.MinValue
                           || dForecastStart1 != DateTime.MinValue && dForecastFinish1 == DateTime.MinValue)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 675));
                        return nRetVal; // Both Forecast Start and Forecast Finish is mandatory
                    }

                    // Forecast dates are checked only against the order window and against each
                    // other, never against the booking's planned dates.
                    if (dForecastStart1 != DateTime.MinValue && dForecastStart1 < dOrderStart)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 43));
                        return nRetVal; // Forecast start is earlier than project time booking start
                    }

                    if (dForecastStart1 != DateTime.MinValue && dForecastFinish1 != DateTime.MinValue && dForecastStart1 > dForecastFinish1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 38));
                        return nRetVal; // Resource Forecast Start Date is later than Resource Forecast Finish Date
                    }

                    if (dForecastFinish1 != DateTime.MinValue && dOrderEnd != DateTime.MinValue && dForecastFinish1 > dOrderEnd)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 45));
                        return nRetVal; // Forecast finish is more that project time booking ending
                    }

                    // A blank ACTIVITY_ID gives 0, and a DBNull discipline gives an empty string
                    // through ToString. Both values skip their lookups below. nBudget is parsed
                    // here but not used again in this section.
                    int.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"].ToString(), out nActivityId);
                    sDisciplineCode = oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString();
                    decimal.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), out nBudget);

                    // A positive activity id must match an activity master record. Zero or a
                    // negative value means no activity, and nothing is looked up.
                    if (nActivityId > 0)
                    {
                        oDs = new DataSet();
                        sMessageArguments = new List<string>();
                        sMessageArguments.Add(nActivityId.ToString());
                        oDs = oDBManager.GetData(CSQLManager.GetSQL(Modules.Activity, (int)Activity.GetActivityMSTRByRawIDFilter, sMessageArguments));
                        if (oDs == null || oDs.Tables.Count <= 0 || oDs.Tables[0].Rows.Count <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 161));
                            return nRetVal; // Invalid activity
                        }
                    }

                    // A non-empty discipline code must exist. An empty code is accepted without a
                    // lookup.
                    if (sDisciplineCode.Length > 0)
                    {
                        oDs = new DataSet();
                        sMessageArguments = new List<string>();
                        sMessageArguments.Add(sDisciplineCode);
                        oDs = oDBManager.GetData(CSQLManager.GetSQL(Modules.Activity, (int)Activity.GetDisciplineByDisciplineCodeFilter, sMessageArguments));
                        if (oDs == null || oDs.Tables.Count <= 0 || oDs.Tables[0].Rows.Count <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 162));
                            return nRetVal; // Invalid Discipline
                        }
                    }

                    // The distribution date is checked only when both booking dates are set, and
                    // the range is inclusive. Example: with a start on day 1 and a finish on day
                    // 10, a distribution date of day 10 passes and day 11 is rejected.
                    if (oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"].ToString().Trim().Length > 0
                        && dBookStart != DateTime.MinValue && dBookFinish != DateTime.MinValue
                    )
                    {
                        DateTime.TryParse(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"].ToString(), out dForecastDate);
                        if (dForecastDate < dBookStart || dForecastDate > dBookFinish)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 151));
                            return nRetVal; // Distribution Date, outside booking start and booking finish
                        }
                    }

                    // With both booking dates set, the clash check also includes the date range.
                    // Without them, the four-value query below is used instead.
                    if (dBookStart != DateTime.MinValue && dBookFinish != DateTime.MinValue
                    )
                    {
                        oDs = new DataSet();
                        sMessageArguments = new List<string>();
                        sMessageArguments.Add(nOrderID.ToString());
                        sMessageArguments.Add(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["RESOURCE_ID"].ToString());
                        sMessageArguments.Add(nActivityId.ToString());
                        sMessageArguments.Add(sDisciplineCode);
                        // The dates are formatted with the invariant culture in one fixed pattern,
                        // so the SQL text does not depend on the server's regional settings.
                        sMessageArguments.Add(dBookStart.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                        sMessageArguments.Add(dBookFinish.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                        // The update section passes its own booking id in this last position. A
                        // new booking has no id yet, so 0 is passed here.
                        sMessageArguments.Add("0");
                        oDs = oDBManager.GetData(CSQLManager.GetSQL(Modules.Wrench, (int)Wrench.ManageResourceLoading.GetResourceBookingCountForFiveParamBtwnDateFilter, sMessageArguments));
                        // Any returned row is treated as a clash with an existing booking, and the
                        // add is rejected.
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 676));
                            return nRetVal; // Revert Forecast Activity Type, Forecast Schedule Discipline Code, Forecast Resource Code, Forecast Booking Start Date, Forecast Booking Finish Date
                        }
                    }
                    else
                    {
                        oDs = new DataSet();
                        sMessageArguments = new List<string>();
                        sMessageArguments.Add(nOrderID.ToString());
                        sMessageArguments.Add(oDsInput.Tables["INPUT_ADD_RESOURCE_BOOKING"].Rows[0]["RESOURCE_ID"].ToString());
                        sMessageArguments.Add(nActivityId.ToString());
                        sMessageArguments.Add(sDisciplineCode);
                        sMessageArguments.Add("0");
                        // This is the same clash test without dates, on order, resource, activity
                        // and discipline, again with 0 in the booking-id position.
                        oDs = oDBManager.GetData(CSQLManager.GetSQL(Modules.Wrench, (int)Wrench.ManageResourceLoading.GetResourceBookingCountForFourParamExFilter, sMessageArguments));
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 677));
                            return nRetVal; // Revert Forecast Activity Type, Forecast Schedule Discipline Code, Forecast Resource Code
                        }
                    }
                }

                // The update section starts from the stored booking and then overlays whatever the
                // update row supplies, so every later rule applies to the merged result.
                if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows.Count > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out nBookingID);

                    oDs = new DataSet();
                    sMessageArguments = new List<string>();
                    sMessageArguments.Add(nBookingID.ToString());
                    // The stored booking must exist; if it does not, the update is rejected.
                    oDs = oDBManager.GetData(CSQLManager.GetSQL(Modules.Wrench, (int)Wrench.ManageResourceLoading.GetResourceBookingDetailsByRawIDFilter, sMessageArguments));
                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        decimal.TryParse(oDs.Tables[0].Rows[0]["ACTUAL_DURATION"].ToString(), out nActualDuration);
                        // nBudget and nBudget1 both start from the stored budget. Only nBudget is
                        // later replaced by the requested value, so comparing the two shows
                        // whether the budget changes.
                        decimal.TryParse(oDs.Tables[0].Rows[0]["BUDGETED_DURATION"].ToString(), out nBudget);
                        decimal.TryParse(oDs.Tables[0].Rows[0]["BUDGETED_DURATION"].ToString(), out nBudget1);

                        if (oDs.Tables[0].Rows[0]["PLAN_START_DATE"].ToString().Trim().Length > 0)
                        {
                            // dBookStart becomes the working start and may be overwritten by the
                            // request; dBookStart1 keeps the stored start for the actuals lock
                            // below.
                            DateTime.TryParse(oDs.Tables[0].Rows[0]["PLAN_START_DATE"].ToString(), out dBookStart);
                            DateTime.TryParse(oDs.Tables[0].Rows[0]["PLAN_START_DATE"].ToString(), out dBookStart1);
                        }
                        if (oDs.Tables[0].Rows[0]["PLAN_START_DATE"].ToString().Trim().Length > 0)
                        {
                            DateTime.TryParse(oDs.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString(), out dBookFinish);
                            // dBookFinish1 keeps the stored finish in the same way, for the
                            // actuals lock below.
                            DateTime.TryParse(oDs.Tables[0].Rows[0]["PLAN_FINISH_DATE"].ToString(), out dBookFinish1);
                        }

                        if (oDs.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString().Trim().Length > 0)
                        {
                            DateTime.TryParse(oDs.Tables[0].Rows[0]["FORECAST_START_DATE"].ToString(), out dForecastStart1);
                        }
                        if (oDs.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString().Trim().Length > 0)
                        {
                            DateTime.TryParse(oDs.Tables[0].Rows[0]["FORECAST_FINISH_DATE"].ToString(), out dForecastFinish1);
                        }

                        // The activity, discipline and resource start from their stored values.
                        // RESOURCE_ID is never read from the update row, so the duration and clash
                        // checks always use the stored resource.
                        int.TryParse(oDs.Tables[0].Rows[0]["ACTIVITY_ID"].ToString(), out nActivityId);
                        sDisciplineCode = oDs.Tables[0].Rows[0]["DISCIPLINE_CODE"].ToString();
                        sResourceId = oDs.Tables[0].Rows[0]["RESOURCE_ID"].ToString();
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 2));
                        return nRetVal;
                    }

                    // Three states are possible: DBNull keeps the stored start, empty text asks to
                    // clear it, and a date replaces it and must not fall before the order start.
                    // Clearing only sets the flag; dBookStart keeps the stored value.
                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"] != DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString().Trim().Length == 0)
                        {
                            isStartSet = true;
                        }
                        else if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString().Trim().Length > 0)
                        {
                            // The order-start check covers only a newly supplied start; a stored
                            // start is not checked again.
                            DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString(), out dBookStart);

                            if (dBookStart < dOrderStart)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 44));
                                return nRetVal; // Booking start is earlier than project time booking start
                            }
                        }
                    }

                    // The finish column follows the same three states as the start column. A newly
                    // supplied finish must not pass the order end when the order has one.
                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"] != DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString().Trim().Length == 0)
                        {
                            isFinishSet = true;
                        }
                        else if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString().Trim().Length > 0)
                        {
                            DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString(), out dBookFinish);
                            if (dOrderEnd != DateTime.MinValue && dBookFinish > dOrderEnd)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 46));
                                return nRetVal; // Booking finish is more that project time booking ending
                            }
                        }
                    }

                    // Clearing one planned date requires clearing the other. Example: a blank
                    // start together with a DBNull finish sets only isStartSet, and the request is
                    // rejected.
                    if ((isStartSet == true && isFinishSet == false) || (isStartSet == false && isFinishSet != false))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 675));
                        return nRetVal; // Both Booking Start and Booking Finish is mandatory
                    }

                    // This compares the merged values. Example: a stored start of day 5 and finish
                    // of day 20, with a request that changes only the finish to day 3, gives 5 > 3
                    // and is rejected.
                    if (dBookStart > dBookFinish)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 42));
                        return nRetVal; // Planned Start Date is later than Planned Finish Date
                    }

                    // Forecast columns follow the same keep, clear or replace states as the
                    // planned dates, with a new start bounded by the order start.
                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"] != DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString().Trim().Length == 0)
                        {
                            isFSStartSet = true;
                        }
                        else if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString().Trim().Length > 0)
                        {
                            DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_START_DATE"].ToString(), out dForecastStart1);
                            if (dForecastStart1 < dOrderStart)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 43));
                                return nRetVal; // Forecast start is earlier than project time booking start
                            }
                        }
                    }

                    // A newly supplied forecast finish must not pass the order end. Empty text
                    // sets the clear flag that is checked together with the forecast start just
                    // below.
                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"] != DBNull.Value)
                    {
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString().Trim().Length == 0)
                        {
                            isFSFinishSet = true;
                        }
                        else if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString().Trim().Length > 0)
                        {
                            DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["FORECAST_FINISH_DATE"].ToString(), out dForecastFinish1);
                            if (dOrderEnd != DateTime.MinValue && dForecastFinish1 > dOrderEnd)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 45));
                                return nRetVal; // Forecast finish is more that project time booking ending
                            }
                        }
                    }

                    if ((isFSStartSet == true && isFSFinishSet == false) || (isFSStartSet == false && isFSFinishSet != false))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 675));
                        return nRetVal; // Both Forecast Start and Forecast Finish is mandatory
                    }

                    // The forecast start and finish are compared only when both are known after
                    // merging. A stored forecast can therefore be checked against a newly supplied
                    // one.
                    if (dForecastStart1 != DateTime.MinValue && dForecastFinish1 != DateTime.MinValue && dForecastStart1 > dForecastFinish1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 38));
                        return nRetVal; // Resource Forecast Start Date is later than Resource Forecast Finish Date
                    }

                    // Activity
                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"] != DBNull.Value)
                    {
                        // A DBNull activity keeps the stored id and is not looked up again. A
                        // value that does not parse gives 0, which skips the lookup.
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["ACTIVITY_ID"].ToString(), out nActivityId);
                        if (nActivityId > 0)
                        {
                            oDs = new DataSet();
                            sMessageArguments = new List<string>();
                            sMessageArguments.Add(nActivityId.ToString());
                            oDs = oDBManager.GetData(CSQLManager.GetSQL(Modules.Activity, (int)Activity.GetActivityMSTRByRawIDFilter, sMessageArguments));
                            if (oDs == null || oDs.Tables.Count <= 0 || oDs.Tables[0].Rows.Count <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 161));
                                return nRetVal; // Invalid activity
                            }
                        }
                    }

                    // Discipline
                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"] != DBNull.Value)
                    {
                        // A non-null discipline replaces the stored one and is looked up only when
                        // it is not empty. An empty string replaces the stored code without any
                        // check.
                        sDisciplineCode = oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISCIPLINE_CODE"].ToString();
                        if (sDisciplineCode.Length > 0)
                        {
                            oDs = new DataSet();
                            sMessageArguments = new List<string>();
                            sMessageArguments.Add(sDisciplineCode);
                            oDs = oDBManager.GetData(CSQLManager.GetSQL(Modules.Activity, (int)Activity.GetDisciplineByDisciplineCodeFilter, sMessageArguments));
                            if (oDs == null || oDs.Tables.Count <= 0 || oDs.Tables[0].Rows.Count <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 162));
                                return nRetVal; // Invalid Discipline
                            }
                        }
                    }

                    // The duration check runs only when the requested budget differs from the
                    // stored one. Example: a stored budget of 8 with a request of 8.0 compares as
                    // equal, because decimal equality is by value, so nothing is checked.
                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"] != DBNull.Value)
                    {
                        decimal.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString(), out nBudget);
                        if (nBudget != nBudget1)
                        {
                            if (nResourceMode == (int)CEnumerator.Project.TimeBookingMode.By_Group)
                            {
                                // The new budget is passed together with the booking id and the
                                // stored resource, so the duration can be checked for this order
                                // and resource in the order's booking mode.
                                if (ValidateResourceBookingDuration(nOrderID, CEnumerator.Project.TimeBookingMode.By_Group, sResourceId, nBudget, nBookingID) == CEnumerator.ReturnCode.ErrorExists)
                                {
                                    return nRetVal;
                                }
                            }
                            else if (nResourceMode == (int)CEnumerator.Project.TimeBookingMode.By_Resource)
                            {
                                if (ValidateResourceBookingDuration(nOrderID, CEnumerator.Project.TimeBookingMode.By_Resource, sResourceId, nBudget, nBookingID) == CEnumerator.ReturnCode.ErrorExists)
                                {
                                    return nRetVal;
                                }
                            }
                        }
                    }

                    // Check Start/Finish
                    if (nActualDuration > 0)
                    {
                        // When actuals exist, the planned start, finish and budget must match
                        // their stored originals. Convert.ToDateTime and decimal.Parse throw on
                        // text they cannot read, and that exception is reported through the catch
                        // block as a general error message.
                        if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString().Length > 0 && !Convert.ToDateTime(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString()).Equals(dBookStart1)
                            || (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString().Length > 0 && !Convert.ToDateTime(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString()).Equals(dBookFinish1))
                            || (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"] != DBNull.Value && !decimal.Parse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["BUDGETED_DURATION"].ToString()).Equals(nBudget1)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 153));
                            return nRetVal; // Actual Manpower Log exist, Planned Start Date, Planned Finish Date, Planned Duration cannot be modified.
                        }
                    }

                    // When actuals exist and the stored booking has a start date, a request that
                    // clears either planned date is also rejected.
                    if (nActualDuration > 0 && dBookStart1 != DateTime.MinValue)
                    {
                        if ((oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_START_DATE"].ToString().Length == 0)
                            || (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["PLAN_FINISH_DATE"].ToString().Length == 0))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 153));
                            return nRetVal;
                        }

                    }

                    //Distribution Date
                    dForecastDate = DateTime.MinValue;
                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"] != DBNull.Value && oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"].ToString().Trim().Length > 0)
                    {
                        // The distribution date is checked against the merged start and finish,
                        // and the check is inclusive at both ends. It is skipped when the merged
                        // start is unset.
                        DateTime.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_DATE"].ToString(), out dForecastDate);
                        if (dBookStart != DateTime.MinValue)
                        {
                            if (dForecastDate < dBookStart || dForecastDate > dBookFinish)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 151));
                                return nRetVal; // Distribution Date, outside booking start and booking finish
                            }
                        }
                    }

                    // Duplicate booking
                    if (dBookStart != DateTime.MinValue && dBookFinish != DateTime.MinValue)
                    {
                        // This is the same clash query used by the add section, but it carries
                        // this booking's own id in the last position instead of 0.
                        oDs = new DataSet();
                        sMessageArguments = new List<string>();
                        sMessageArguments.Add(nOrderID.ToString());
                        sMessageArguments.Add(sResourceId);
                        sMessageArguments.Add(nActivityId.ToString());
                        sMessageArguments.Add(sDisciplineCode);
                        sMessageArguments.Add(dBookStart.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                        sMessageArguments.Add(dBookFinish.ToString("yyyy/MM/dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
                        sMessageArguments.Add(nBookingID.ToString());
                        // The stored resource and the merged activity, discipline and dates are
                        // used here, so a change of activity or discipline can create a clash that
                        // this check reports.
                        oDs = oDBManager.GetData(CSQLManager.GetSQL(Modules.Wrench, (int)Wrench.ManageResourceLoading.GetResourceBookingCountForFiveParamBtwnDateFilter, sMessageArguments));
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 676));
                            return nRetVal; // Revert Forecast Activity Type, Forecast Schedule Discipline Code, Forecast Resource Code, Forecast Booking Start Date, Forecast Booking Finish Date
                        }
                    }
                    else
                    {
                        oDs = new DataSet();
                        sMessageArguments = new List<string>();
                        sMessageArguments.Add(nOrderID.ToString());
                        sMessageArguments.Add(sResourceId);
                        sMessageArguments.Add(nActivityId.ToString());
                        sMessageArguments.Add(sDisciplineCode);
                        sMessageArguments.Add(nBookingID.ToString());
                        oDs = oDBManager.GetData(CSQLManager.GetSQL(Modules.Wrench, (int)Wrench.ManageResourceLoading.GetResourceBookingCountForFourParamExFilter, sMessageArguments));
                        if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PMView, 677));
                            return nRetVal; // Forecast Activity Type, Forecast Schedule Discipline Code, Forecast Resource Code
                        }
                    }

                    // Do Month End
                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["MONTH_END"] != DBNull.Value)
                    {
                        // MONTH_END, WEEK and DISTRIBUTION_INTERVAL stay at -1 when DBNull and
                        // become 0 when their text does not parse.
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["MONTH_END"].ToString(), out nMonthEnd);
                    }

                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["WEEK"] != DBNull.Value)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["WEEK"].ToString(), out nWeek);
                    }

                    if (oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"] != DBNull.Value)
                    {
                        int.TryParse(oDsInput.Tables["INPUT_UPDATE_RESOURCE_BOOKING"].Rows[0]["DISTRIBUTION_INTERVAL"].ToString(), out nDistInterval);
                    }

                    // Only the uniform and month-end intervals are checked; any other interval
                    // value accepts any week. Under uniform distribution WEEK must lie between 0
                    // and 6 inclusive, so a missing WEEK, which stays -1, is rejected.
                    if (nDistInterval == (int)CEnumerator.Schedule.DistributionInterval.Uniformly)
                    {
                        if (nWeek < 0 || nWeek > 6)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 177));
                            return nRetVal; // Invalid Distribution Setting
                        }
                    }
                    else if (nDistInterval == (int)CEnumerator.Schedule.DistributionInterval.SpecifyMonthEnds)
                    {
                        // With month-end distribution, a WEEK outside 0 to 6 is accepted only if
                        // MONTH_END is 1 or a distribution date was given. Only the update row's
                        // own distribution date counts here.
                        if (nWeek < 0 || nWeek > 6)
                        {
                            // Example: with WEEK 7, MONTH_END 1 is accepted, and MONTH_END 0 is
                            // accepted only if a distribution date was given.
                            if (nMonthEnd != 1 && dForecastDate == DateTime.MinValue)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 178));
                                return nRetVal; // Invalid Distribution Setting
                            }
                        }
                    }
                }

                // The remove section validates only row 0. The booking must exist so that its
                // resource can be read.
                if (oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows.Count > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_REMOVE_RESOURCE_BOOKING"].Rows[0]["BOOKING_ID"].ToString(), out nBookingID);
                    oDs = new DataSet();
                    sMessageArguments = new List<string>();
                    sMessageArguments.Add(nBookingID.ToString());
                    oDs = oDBManager.GetData(CSQLManager.GetSQL(Modules.Wrench, (int)Wrench.ManageResourceLoading.GetResourceBookingDetailsByRawIDFilter, sMessageArguments));
                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        sResourceId = oDs.Tables[0].Rows[0]["RESOURCE_ID"].ToString();
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 2));
                        return nRetVal;
                    }

                    if (nResourceMode == (int)CEnumerator.Project.TimeBookingMode.By_Group)
                    {
                        // A duration of 0 is passed for the booking being removed, which asks the
                        // duration check to judge the order and resource as if this booking
                        // carried no budget.
                        if (ValidateResourceBookingDuration(nOrderID, CEnumerator.Project.TimeBookingMode.By_Group, sResourceId, 0, nBookingID) == CEnumerator.ReturnCode.ErrorExists)
                        {
                            return nRetVal;
                        }
                    }
                    else if (nResourceMode == (int)CEnumerator.Project.TimeBookingMode.By_Resource)
                    {
                        if (ValidateResourceBookingDuration(nOrderID, CEnumerator.Project.TimeBookingMode.By_Resource, sResourceId, 0, nBookingID) == CEnumerator.ReturnCode.ErrorExists)
                        {
                            return nRetVal;
                        }
                    }

                }

                // This is reached only after every section present in the input has passed.
                nRetVal = CEnumerator.ReturnCode.Success;

            }
            catch (Exception ex)
            {
                // The exception text is passed as the argument of the general error message, and
                // nRetVal stays ErrorExists.
                sUserMessage = new List<string>();
                sUserMessage.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Wrench, 1, sUserMessage));
            }
            finally
            {
                // The finally block runs on every return, including the early ones, so the exit
                // diagnosis always pairs with the entry logged at the start.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oSecurity = null;
                oDs1 = null;
                oDs = null;
                sMessageArguments = null;
                oDBManager = null;
                sUserMessage = null;
            }

            // This returns ErrorExists unless the success assignment was reached inside the try.
            return nRetVal;
        }
    }
}
