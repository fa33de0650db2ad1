/*
 * Spreads an amount over a run of dates between a start and an end date along a beta curve. It
 * also supplies date helpers, a check of property values against operators and data types, a
 * builder of SQL condition text for document and task rules, and a formatter for column
 * expressions. BetaDistribution moves a date cursor through the range by week or by month, using
 * GetNextWeekdate, GetMonthEnd, GetLastWeekDateofMonth and GetMonthDay to place each step. For
 * each step it asks CFileManager.BetaDistribution for the curve value at the days elapsed since
 * the start, and writes a row of serial number, percentage, value and date into a DataTable
 * returned through a ref parameter. Problems are reported by adding messages to moBaton.Messages
 * and returning a ReturnCode. IsValidPropertyValue, CustomRuleMaking and FieldFormatter do not
 * call into the distribution code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wrench_Shared;
using Wrench_MessageBank;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_FileManager;
using Microsoft.Exchange.WebServices.Data;
using System.Linq;

namespace PelvaNix
{
    public partial class CUtility
    {
        /// <summary>
        /// This method computes  beta distribution
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode BetaDistribution(double dAlpha, double dBeta, DateTime dStartDate, DateTime dEndDate, CEnumerator.Task.BetaDistibutionType eBetaType, CEnumerator.Task.BetaTimeInterval eBetaInterval, CEnumerator.Task.BetaDistributionCriteria eBetaDistributionCriteria, int iDayOfWeek, DateTime dDistributionDate, decimal dValueTobeDistributed, decimal dValueTobeAdded, ref DataTable oDtBetaValues, int iDay = -1)
        {

            // The result starts as FAILED and becomes SUCCESS only after the loop finishes, so
            // every early return and every caught exception reports failure.
            CEnumerator.ReturnCode eBetaDistribution = CEnumerator.ReturnCode.FAILED;
            // The ENTRY call inside the try is paired with the EXIT call in the finally block, so
            // the exit is logged on early returns as well.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Total calendar days from the start date to the end date. The loop ends when
            // dBeforeDays reaches this value.
            double dIntervalInDays = 0.0;
            // Days elapsed from the start date to the current step. This is the position passed to
            // the beta calculation.
            double dBeforeDays = 0.0;
            double dValue = 0.0;
            // Filled by oFileManager.BetaDistribution for the current step. It is multiplied by
            // 100 for the percentage and by the amount for the value.
            double dBeta1 = 0.0;
            decimal dPercentage = 0;
            decimal dRowPercentage = 0;
            decimal dRowValue = 0;
            decimal dValue1 = 0;
            // dValueBefore and dPercentageBefore hold the previous step's full value and
            // percentage. The INCREMENTAL type subtracts them to get each row's share.
            decimal dValueBefore = 0;
            decimal dPercentageBefore = 0;
            // Counts the rows written so far. It supplies SL_NO and tells INCREMENTAL whether a
            // previous row exists.
            int siNoBefore = 0;
            DataRow oDataRow = null;
            // to find no. of days between two dates
            var dCurrentDate = new DateTime();
            var dNextDate = new DateTime();
            // A new table replaces whatever the caller passed in, so the caller always gets back
            // only this call's rows, even when the method fails partway.
            oDtBetaValues = new DataTable();
            oDtBetaValues.Columns.Add("SL_NO", typeof(int));
            oDtBetaValues.Columns.Add("PERCENTAGE", typeof(decimal));
            oDtBetaValues.Columns.Add("VALUE", typeof(decimal));
            oDtBetaValues.Columns.Add("DATE", typeof(DateTime));
            // Provides the beta calculation that is called once for each step that adds a row.
            CFileManager oFileManager = new CFileManager(ref moBaton);
            // True only on the first pass of the loop. Several criteria use it to place the first
            // date differently from later steps.
            bool bIsFirstIteration = true;
            string sErrorMessage = string.Empty;
            List<string> oErrorMessage = null;

            // Sunday is used when iDayOfWeek is negative.
            DayOfWeek dayOfWeek = DayOfWeek.Sunday;

            // Identified exception
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ENTRY);

                // Alpha or beta below 1, or an amount that is zero or negative, is rejected with a
                // message before any date work is done.
                if (dAlpha < 1 || dBeta < 1 || dValueTobeDistributed <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FILEMANAGER, 2));
                    return eBetaDistribution;
                }
                // Both dates are cut to their calendar day by formatting as yyyy/MM/dd and parsing
                // back. If start and end fall on the same day there is no span to spread over, so
                // the method returns with a message.
                if (Convert.ToDateTime(dEndDate.ToString("yyyy/MM/dd")).Equals(Convert.ToDateTime(dStartDate.ToString("yyyy/MM/dd"))))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FILEMANAGER, 137));
                    return eBetaDistribution;
                }
                // Weekly steps can't be placed by a distribution date or at month end, so those
                // two criteria are refused for the WEEK interval.
                if (eBetaInterval == CEnumerator.Task.BetaTimeInterval.WEEK)
                {
                    if (eBetaDistributionCriteria == CEnumerator.Task.BetaDistributionCriteria.DISTRIBUTION_DATE || eBetaDistributionCriteria == CEnumerator.Task.BetaDistributionCriteria.MONTH_END)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FILEMANAGER, 136));
                        return eBetaDistribution;
                    }
                }

                // 0 to 6 maps to Sunday through Saturday in the DayOfWeek enum. A negative value
                // leaves the Sunday default.
                if (iDayOfWeek >= 0)
                {
                    dayOfWeek = (DayOfWeek)iDayOfWeek;
                }

                // Total number of days between start date & end date
                double.TryParse((Convert.ToDateTime(dEndDate.ToString("yyyy/MM/dd")) - Convert.ToDateTime(dStartDate.ToString("yyyy/MM/dd"))).TotalDays.ToString(), out dIntervalInDays);

                // The cursor begins at the start date, including any time of day it carries.
                dCurrentDate = dStartDate;
                // The loop stops only when dBeforeDays equals dIntervalInDays. The branch that
                // handles the cursor reaching or passing the end date sets them equal, so that
                // branch ends the loop after one last row.
                while (dIntervalInDays != dBeforeDays)
                {
                    // For weekly steps, the first pass with LAST_DATE jumps to the chosen weekday
                    // on or after the start. Every other pass, and every pass under any other
                    // criterion, adds seven days to the cursor.
                    if (eBetaInterval == CEnumerator.Task.BetaTimeInterval.WEEK)
                    {
                        // Example: a start on a Wednesday with Friday chosen lands two days later.
                        // The following steps then fall on each later Friday.
                        if (bIsFirstIteration && eBetaDistributionCriteria == CEnumerator.Task.BetaDistributionCriteria.LAST_DATE)
                        {
                            //Get 1st day of week after or equal to start date
                            dCurrentDate = GetNextWeekdate(dStartDate, dayOfWeek);
                        }
                        else
                        {
                            dCurrentDate = dCurrentDate.AddDays(7);
                        }
                    }
                    else if (eBetaInterval == CEnumerator.Task.BetaTimeInterval.MONTH)
                    {
                        // The first monthly pass with DISTRIBUTION_DATE uses the given date as it
                        // is and keeps its day number in iDay. Later passes reach the final else
                        // branch, which adds a month and rebuilds the date on that day.
                        if (bIsFirstIteration && eBetaDistributionCriteria == CEnumerator.Task.BetaDistributionCriteria.DISTRIBUTION_DATE)
                        {
                            //  Get distribution date as it is
                            dCurrentDate = dDistributionDate;
                            iDay = dDistributionDate.Day;
                        }
                        else if (eBetaDistributionCriteria == CEnumerator.Task.BetaDistributionCriteria.MONTH_END)
                        {
                            // On the first pass the start date itself is moved to its month end.
                            // On later passes the cursor moves a month forward first and is then
                            // moved to that month's end.
                            if (!bIsFirstIteration)
                            {
                                dCurrentDate = dCurrentDate.AddMonths(1);
                            }
                            // Setting the month end again on every pass stops drift after short
                            // months. A 28th reached from a 31st moves a month to the 28th, and is
                            // then moved out to that month's last day.
                            dCurrentDate = GetMonthEnd(dCurrentDate);
                        }
                        else if (eBetaDistributionCriteria == CEnumerator.Task.BetaDistributionCriteria.LAST_DATE)
                        {
                            // Each pass takes the last chosen weekday of the cursor's month. Later
                            // passes move a month first, so the steps fall one month apart.
                            if (!bIsFirstIteration)
                            {
                                dCurrentDate = dCurrentDate.AddMonths(1);
                            }
                            dCurrentDate = GetLastWeekDateofMonth(dCurrentDate, dayOfWeek);

                            // If that month's last chosen weekday is before the start date, the
                            // next month's last chosen weekday is used instead. Example: with a
                            // start on the 30th and the last Friday on the 26th, the step moves to
                            // next month.
                            if (dCurrentDate < dStartDate)
                            {
                                dCurrentDate = dCurrentDate.AddMonths(1);
                                dCurrentDate = GetLastWeekDateofMonth(dCurrentDate, dayOfWeek);
                            }

                        }
                        else if (eBetaDistributionCriteria == CEnumerator.Task.BetaDistributionCriteria.FIXED_DAY)
                        {
                            // On the first pass, an iDay below 1 takes the start date's day
                            // number. Later passes only move the cursor a month forward.
                            if(!bIsFirstIteration)
                            {
                                dCurrentDate = dCurrentDate.AddMonths(1);
                            }
                            else if (iDay < 1)
                            {
                                iDay = dStartDate.Day;
                            }
                            // GetMonthDay reapplies iDay on every pass, so a day clamped in a
                            // short month returns to the full day afterwards. Example: with iDay
                            // 31, a 30-day month gives the 30th, and the following month gives the
                            // 31st again.
                            dCurrentDate = GetMonthDay(dCurrentDate, iDay);

                            // If the fixed day in the start month is before the start date, the
                            // fixed day of the next month is used instead.
                            if (dCurrentDate < dStartDate)
                            {
                                dCurrentDate = dCurrentDate.AddMonths(1);
                                dCurrentDate = GetMonthDay(dCurrentDate, iDay);
                            }
                        }
                        else
                        {
                            // Handles any other criterion, and DISTRIBUTION_DATE after the first
                            // pass: the cursor moves a month forward and is rebuilt on day iDay.
                            // If the rebuilt text does not parse as a date, the cursor keeps the
                            // month-added value.
                            dCurrentDate = dCurrentDate.AddMonths(1);
                            try
                            {
                                dCurrentDate = Convert.ToDateTime(dCurrentDate.Year + @"/" + dCurrentDate.Month + @"/" + iDay);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    // To get next date based on end date
                    if (dCurrentDate < dEndDate)
                    {                 
                        // While the cursor is before the end date, its distance from the start
                        // becomes the curve position. The row is dated with the cursor itself.
                        double.TryParse((dCurrentDate - dStartDate).TotalDays.ToString(), out dBeforeDays);
                        // Getting next start date based quarter/month time interval
                        dNextDate = dCurrentDate;
                    }
                    else if (dCurrentDate >= dEndDate)  // If incremented date is reached (or) crossed the end date then we need to consider remaining days 
                    {
                        // Once the cursor reaches or passes the end date, the position is forced
                        // to the full interval, so this step takes the curve's value at the end
                        // and the loop stops.
                        dBeforeDays = dIntervalInDays;
                        // The row date keeps the cursor's value as it was before the clamp below,
                        // so the last row can be dated past the end date.
                        dNextDate = dCurrentDate;      // To set next start date to current date so that it will be picked within previous end date.
                        // The cursor is clamped to the end date's calendar day. It is used as the
                        // row date only when dNextDate holds DateTime.MinValue.
                        dCurrentDate = dEndDate.Date;           // To consider given end date as end interval for time remaining between current and end date
                    }

                    // A step that is zero days from the start adds no row; this happens when the
                    // first pass lands on the start date itself. The loop still continues to the
                    // next step.
                    if (dBeforeDays > 0)
                    {
                        // Calling  Beta Distribution :   if input value for next  start date is not stable it will be iterated over loop
                        if (oFileManager.BetaDistribution(dBeforeDays, dAlpha, dBeta, 0, dIntervalInDays, ref dBeta1, ref sErrorMessage) == -1)
                        {
                            // The call returns -1 when it fails. Its message is passed on and
                            // FAILED is returned, and rows already added stay in the table.
                            moBaton.Messages.Add(sErrorMessage);
                            return eBetaDistribution;
                        }

                        // Example: a curve value of 0.25 gives 25 as the percentage, and with an
                        // amount of 1000 gives 250 as the value.
                        dValue = dBeta1 * 100;

                        try
                        {
                            // The double is converted to decimal through its string form. Text
                            // that decimal.Parse can't read, such as an exponent form or NaN,
                            // gives 0.
                            dPercentage = decimal.Parse(dValue.ToString());
                        }
                        catch
                        {
                            dPercentage = 0;
                        }
                        // The decimal amount goes through its string form to a double, so that it
                        // can be multiplied by the curve value.
                        dValue = dBeta1 * double.Parse(dValueTobeDistributed.ToString());

                        try
                        {
                            dValue1 = decimal.Parse(dValue.ToString());
                        }
                        catch
                        {
                            dValue1 = 0;
                        }

                        // INCREMENTAL rows after the first one hold only the change since the
                        // previous step. Example: values of 250 and then 600 give a row value of
                        // 350. The first row, and every row of the other types, keeps the full
                        // value.
                        if (eBetaType == CEnumerator.Task.BetaDistibutionType.INCREMENTAL && siNoBefore != 0)
                        {
                            dRowValue = dValue1 - dValueBefore;
                            dRowPercentage = dPercentage - dPercentageBefore;
                        }
                        else
                        {
                            dRowValue = dValue1;
                            dRowPercentage = dPercentage;
                        }
                        // PLUS adds the fixed extra amount to each row's value. The percentage is
                        // not changed.
                        if (eBetaType == CEnumerator.Task.BetaDistibutionType.PLUS)
                        {
                            dRowValue = dRowValue + dValueTobeAdded;
                        }


                        // The full values are stored, not the row differences, so the next
                        // INCREMENTAL subtraction works against the running total.
                        dValueBefore = dValue1;
                        dPercentageBefore = dPercentage;
                        // SL_NO therefore starts at 1 and rises by one for each row added.
                        siNoBefore += 1;

                        // Each row holds a serial number, a percentage, a value and a date, which
                        // match the four columns defined above.
                        oDataRow = oDtBetaValues.NewRow();
                        oDataRow["SL_NO"] = siNoBefore;
                        try
                        {
                            oDataRow["PERCENTAGE"] = dRowPercentage;
                        }
                        catch
                        {
                            oDataRow["PERCENTAGE"] = 0;
                        }
                        try
                        {
                            oDataRow["VALUE"] = dRowValue;
                        }
                        catch
                        {
                            oDataRow["VALUE"] = 0;
                        }
                        // Both branches that compare the cursor with the end date set dNextDate.
                        // The last row is therefore dated with the stepped date, not with the
                        // clamped end date.
                        if (dNextDate != DateTime.MinValue)
                        {
                            oDataRow["DATE"] = dNextDate;
                        }
                        else
                        {
                            oDataRow["DATE"] = dCurrentDate;
                        }
                        oDtBetaValues.Rows.Add(oDataRow);
                    }

                    // From here on, each criterion uses its later-step movement rule.
                    bIsFirstIteration = false;
                }

                // This line is reached only after the loop ends normally.
                eBetaDistribution = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception ee)
            {
                // The exception text becomes a parameter of message 1 of the FILEMANAGER module
                // and is added to moBaton.Messages. The result stays FAILED.
                oErrorMessage = new System.Collections.Generic.List<string>();
                oErrorMessage.Add(ee.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FILEMANAGER, 1, oErrorMessage));
            }
            finally
            {
                // Runs on every exit from the try block, including the validation returns, so the
                // EXIT entry always follows the ENTRY entry.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EXIT);
                oDiag = null;
                oErrorMessage = null;
                oFileManager = null;
            }
            return eBetaDistribution;
        }
        /// <summary>
        /// Returns the last day of the given date's month at midnight, built from text and parsed.
        /// Example: February of a leap year gives the 29th.
        /// </summary>
        public DateTime GetMonthEnd(DateTime dDate)
        {
            return Convert.ToDateTime(dDate.Year + @"/" + dDate.Month + @"/" + System.DateTime.DaysInMonth(dDate.Year, dDate.Month));
        }

        /// <summary>
        /// The result is built from text and parsed, so it carries no time of day.
        /// </summary>
        public DateTime GetMonthDay(DateTime dDate, int iDay)
        {
            // The day is placed into the given month. A day larger than that month's length is
            // moved back to the month's last day.
            return Convert.ToDateTime(dDate.Year + @"/" + dDate.Month + @"/" + Math.Min(iDay, System.DateTime.DaysInMonth(dDate.Year, dDate.Month)).ToString());
        }
        /// <summary>
        /// Returns the first date on or after dDate that falls on the given weekday. If dDate
        /// already falls on that weekday, it is returned unchanged.
        /// </summary>
        public DateTime GetNextWeekdate(DateTime dDate, DayOfWeek day)
        {
            // Adding 7 before the modulo keeps the difference from going negative. Example: from
            // Wednesday (3) to Friday (5) gives 2, and from Wednesday to Monday (1) gives
            // (1-3+7)%7 = 5.
            int diff = (day - dDate.DayOfWeek + 7) % 7;
            return dDate.AddDays(diff);
        }

        /// <summary>
        /// Returns the last date of dDate's month that falls on the given weekday, at midnight.
        /// </summary>
        public DateTime GetLastWeekDateofMonth(DateTime dDate, DayOfWeek Week)
        {

            var daysInMonth = DateTime.DaysInMonth(dDate.Year, dDate.Month);
            DateTime lastSpecificDay = dDate;
            // The scan runs back from the month's last day, so the first match is the latest one.
            // Every month has at least 28 days and so contains every weekday, and the fallback to
            // dDate is never returned.
            for (var day = daysInMonth; day > 0; day--)
            {
                var date = new DateTime(dDate.Year, dDate.Month, day);
                if (date.DayOfWeek == Week)
                {
                    lastSpecificDay = date;
                    break;
                }
            }

            return lastSpecificDay;
        }

        /// <summary>
        /// This will validate based on the datatypes if invalid val
        /// </summary>
        /// <param name="sPropertyValue">Property Value for Validation</param>
        /// <param name="iDataType">DataType for validation</param>
        /// <param name="iOperator">1--equalto</param>
        /// <param name="bPropertyValueResult">The PropertyValue is either valid or Invalid</param><param name="bOperatorResult"></param>
        /// <remarks></remarks>
        private void IsValidPropertyValue(string sPropertyValue, int iDataType, int iOperator, ref bool bPropertyValueResult, ref bool bOperatorResult)
        {
            // Reports problems only by setting the two ref flags to false and never sets them to
            // true. The caller must set both to true before the call for the results to mean
            // anything.
            int iInteger = -1;
            DateTime dDate = DateTime.Now;
            decimal dDecimalVal = 0;
            string[] sArrOfStr = null;
            // For every operator except EXISTS and NOT_EXISTS, a null or empty value marks the
            // value invalid. The checks below still run afterwards.
            switch (iOperator)
            {
                case (int)CEnumerator.Utilities.Operator.EXISTS:
                    break;
                case (int)CEnumerator.Utilities.Operator.NOT_EXISTS:
                    break;
                default:
                    if (string.IsNullOrEmpty(sPropertyValue))
                    {
                        bPropertyValueResult = false;
                    }
                    break;
            }

            // 0-Integer,1-String,2-Number,3-Datetime

            if (iDataType == (int)CEnumerator.PersonalFolder.PropertyType.INTEGER)
            {
                // For integers, EXISTS, NOT_EXISTS and EXCLUDE skip the single-value parse.
                // INCLUDE also skips it and is checked as a list further down.
                switch (iOperator)
                {
                    case (int)CEnumerator.Utilities.Operator.EXISTS:
                        break;
                    case (int)CEnumerator.Utilities.Operator.NOT_EXISTS:
                        break;
                    case (int)CEnumerator.Utilities.Operator.EXCLUDE:
                        break;
                    default:
                        {
                            if (iOperator != (int)CEnumerator.Utilities.Operator.INCLUDE)
                            {
                                // A value that does not parse as an int marks the value invalid
                                // and returns at once. Any operator outside the accepted list
                                // marks the operator invalid and also returns at once.
                                if (int.TryParse(sPropertyValue, out iInteger))
                                {
                                    switch (iOperator)
                                    {
                                        case (int)CEnumerator.Utilities.Operator.EQUALS:
                                        case (int)CEnumerator.Utilities.Operator.LIKE:
                                        case (int)CEnumerator.Utilities.Operator.NOT_LIKE:
                                        case (int)CEnumerator.Utilities.Operator.ENDS_WITH:
                                        case (int)CEnumerator.Utilities.Operator.GREATER_THAN:
                                        case (int)CEnumerator.Utilities.Operator.LESS_THAN:
                                        case (int)CEnumerator.Utilities.Operator.EXISTS:
                                        case (int)CEnumerator.Utilities.Operator.NOT_EXISTS:
                                        case (int)CEnumerator.Utilities.Operator.GREATER_THAN_OR_EQUALS:
                                        case (int)CEnumerator.Utilities.Operator.LESS_THAN_OR_EQUALS:
                                        case (int)CEnumerator.Utilities.Operator.NOT_EQUALS:
                                        case (int)CEnumerator.Utilities.Operator.EXCLUDE:
                                        case (int)CEnumerator.Utilities.Operator.INCLUDE:
                                        case (int)CEnumerator.Utilities.Operator.STARTS_WITH:
                                            break;
                                        default:
                                            {
                                                bOperatorResult = false;
                                                return;
                                            }
                                    }
                                }
                                else
                                {
                                    bPropertyValueResult = false;
                                    return;
                                }
                            }

                            break;
                        }
                }

                // INCLUDE and EXCLUDE take a comma-separated list, and every item must parse as an
                // int. Example: "1,2,x" and "1,,2" are both marked invalid, while "1, 2" passes
                // because int.TryParse accepts surrounding spaces.
                if (iOperator == (int)CEnumerator.Utilities.Operator.EXCLUDE || iOperator == (int)CEnumerator.Utilities.Operator.INCLUDE)
                {
                    sArrOfStr = sPropertyValue.Split(',').ToArray();
                    if (sArrOfStr != null && sArrOfStr.Length > 0 && sArrOfStr.Any(x => !int.TryParse(x, out iInteger)))
                    {
                        bPropertyValueResult = false;
                    }

                }
            }
            else if (iDataType == (int)CEnumerator.PersonalFolder.PropertyType.DATETIME)
            {
                // For dates, the <<Current Date>> placeholder is not parsed as a date. Only the
                // operator is checked for it, and a real date must also parse.
                switch (iOperator)
                {
                    case (int)CEnumerator.Utilities.Operator.EXISTS:
                        break;
                    case (int)CEnumerator.Utilities.Operator.NOT_EXISTS:
                        break;
                    default:
                        {
                            if (sPropertyValue.Contains("<<Current Date>>") == false)
                            {
                                if (DateTime.TryParse(sPropertyValue, out dDate))
                                {
                                    switch (iOperator)
                                    {
                                        case (int)CEnumerator.Utilities.Operator.EQUALS:
                                        case (int)CEnumerator.Utilities.Operator.GREATER_THAN:
                                        case (int)CEnumerator.Utilities.Operator.LESS_THAN:
                                        case (int)CEnumerator.Utilities.Operator.GREATER_THAN_OR_EQUALS:
                                        case (int)CEnumerator.Utilities.Operator.LESS_THAN_OR_EQUALS:
                                        case (int)CEnumerator.Utilities.Operator.EXISTS:
                                        case (int)CEnumerator.Utilities.Operator.NOT_EXISTS:
                                            break;
                                        // The comparison operators and NOT_EQUALS are accepted for
                                        // dates, and every other operator is marked invalid.
                                        // Unlike the integer branch, nothing here returns early.
                                        default:
                                            {
                                                if (iOperator != (int)CEnumerator.Utilities.Operator.NOT_EQUALS)
                                                {
                                                    bOperatorResult = false;
                                                }

                                                break;
                                            }
                                    }
                                }
                                else
                                {
                                    // An unparseable date marks the value invalid, but the
                                    // operator is not checked in this case.
                                    bPropertyValueResult = false;
                                }
                            }
                            else
                            {
                                switch (iOperator)
                                {
                                    case (int)CEnumerator.Utilities.Operator.EQUALS:
                                    case (int)CEnumerator.Utilities.Operator.GREATER_THAN:
                                    case (int)CEnumerator.Utilities.Operator.LESS_THAN:
                                    case (int)CEnumerator.Utilities.Operator.GREATER_THAN_OR_EQUALS:
                                    case (int)CEnumerator.Utilities.Operator.LESS_THAN_OR_EQUALS:
                                    case (int)CEnumerator.Utilities.Operator.EXISTS:
                                    case (int)CEnumerator.Utilities.Operator.NOT_EXISTS:
                                        break;
                                    default:
                                        {
                                            if (iOperator != (int)CEnumerator.Utilities.Operator.NOT_EQUALS)
                                            {
                                                bOperatorResult = false;
                                            }

                                            break;
                                        }
                                }
                            }

                            break;
                        }
                }
            }

            else if (iDataType == (int)CEnumerator.PersonalFolder.PropertyType.DOUBLE)
            {
                switch (iOperator)
                {
                    case (int)CEnumerator.Utilities.Operator.EXISTS:
                        break;
                    case (int)CEnumerator.Utilities.Operator.NOT_EXISTS:
                        break;
                    default:
                        {
                            // For numbers, an empty value skips this branch because the check at
                            // the top has already flagged it. A non-empty value must parse as a
                            // decimal.
                            if (!string.IsNullOrEmpty(sPropertyValue))
                            {
                                if (decimal.TryParse(sPropertyValue, out dDecimalVal))
                                {
                                    switch (iOperator)
                                    {
                                        case (int)CEnumerator.Utilities.Operator.EQUALS:
                                        case (int)CEnumerator.Utilities.Operator.LIKE:
                                        case (int)CEnumerator.Utilities.Operator.NOT_LIKE:
                                        case (int)CEnumerator.Utilities.Operator.ENDS_WITH:
                                        case (int)CEnumerator.Utilities.Operator.GREATER_THAN:
                                        case (int)CEnumerator.Utilities.Operator.LESS_THAN:
                                        case (int)CEnumerator.Utilities.Operator.EXISTS:
                                        case (int)CEnumerator.Utilities.Operator.NOT_EXISTS:
                                        case (int)CEnumerator.Utilities.Operator.GREATER_THAN_OR_EQUALS:
                                        case (int)CEnumerator.Utilities.Operator.LESS_THAN_OR_EQUALS:
                                        case (int)CEnumerator.Utilities.Operator.NOT_EQUALS:
                                        case (int)CEnumerator.Utilities.Operator.EXCLUDE:
                                            break;
                                        default:
                                            {
                                                // In addition to the listed operators, INCLUDE and
                                                // STARTS_WITH are accepted for numbers. Any other
                                                // operator is marked invalid.
                                                if (iOperator != (int)CEnumerator.Utilities.Operator.INCLUDE && iOperator != (int)CEnumerator.Utilities.Operator.STARTS_WITH)
                                                {
                                                    bOperatorResult = false;
                                                }

                                                break;
                                            }
                                    }
                                }
                                else
                                {
                                    bPropertyValueResult = false;
                                }
                            }

                            break;
                        }
                }
            }

            else if (iDataType == (int)CEnumerator.PersonalFolder.PropertyType.STRING)
            {
                // For strings, no format check is made. Only null is refused here, and an empty
                // string is flagged by the check at the top.
                switch (iOperator)
                {
                    case (int)CEnumerator.Utilities.Operator.EXISTS:
                    case (int)CEnumerator.Utilities.Operator.NOT_EXISTS:
                        break;
                    default:
                        {
                            if (sPropertyValue != null)
                            {
                                switch (iOperator)
                                {
                                    case (int)CEnumerator.Utilities.Operator.EQUALS:
                                    case (int)CEnumerator.Utilities.Operator.LIKE:
                                    case (int)CEnumerator.Utilities.Operator.NOT_LIKE:
                                    case (int)CEnumerator.Utilities.Operator.ENDS_WITH:
                                    case (int)CEnumerator.Utilities.Operator.EXISTS:
                                    case (int)CEnumerator.Utilities.Operator.NOT_EXISTS:
                                    case (int)CEnumerator.Utilities.Operator.NOT_EQUALS:
                                    case (int)CEnumerator.Utilities.Operator.EXCLUDE:
                                        break;
                                    default:
                                        {
                                            // Ordering comparisons such as GREATER_THAN fall
                                            // through to this branch and are marked invalid for
                                            // strings. INCLUDE and STARTS_WITH are accepted.
                                            if (iOperator != (int)CEnumerator.Utilities.Operator.INCLUDE && iOperator != (int)CEnumerator.Utilities.Operator.STARTS_WITH)
                                            {
                                                bOperatorResult = false;
                                            }

                                            break;
                                        }
                                }
                            }
                            else
                            {
                                bPropertyValueResult = false;
                            }

                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Returns a SQL condition fragment for a few fixed combinations of object, field name and
        /// operator. It returns an empty string for any combination it does not handle, and for
        /// task lookups that return no rows.
        /// </summary>
        public string CustomRuleMaking(CEnumerator.Objects eObjects, string sFieldName, string sPropertyValue, CEnumerator.Utilities.Operator eOperator, CEnumerator.PersonalFolder.PropertyType ePropertyType, string sPropertyKeyValue = "")
        {
            string sRuleCondition = "";
            DataSet oDs = null;
            List<string> oParameter = null;
            // Used only by the task branches to look up the task level and WBS code for a key
            // value.
            var oDbManager = new CDBManager(ref moBaton);
            int iTaskLevel = -1;
            string sWBSCode = string.Empty;
            // Each single quote is doubled so that the value can be placed inside the
            // single-quoted SQL literals built below.
            string sSafePropertyValue = sPropertyValue == null ? null : sPropertyValue.Replace("'", "''");

            switch (eObjects)
            {
                // For documents, only the check-out status and the recipient and user list fields
                // produce text. STARTS_WITH and ENDS_WITH produce nothing.
                case CEnumerator.Objects.DOCUMENT:
                    switch (eOperator)
                    {
                        case CEnumerator.Utilities.Operator.STARTS_WITH:
                            break;
                        case CEnumerator.Utilities.Operator.ENDS_WITH:
                            break;
                        case CEnumerator.Utilities.Operator.EQUALS:
                            // A value of "1" means checked out, that is COUT_BY is neither null
                            // nor empty. Any other value gives the not-checked-out condition.
                            if (sFieldName.Equals("FI.CHECK_OUT_STATUS"))
                            {
                                if (sPropertyValue.Equals("1"))
                                {
                                    sRuleCondition = "(FILE_INDEX.COUT_BY " + " is not null AND FILE_INDEX.COUT_BY" + "<>'')";
                                }
                                else
                                {
                                    sRuleCondition = "(FILE_INDEX.COUT_BY " + " is null OR FILE_INDEX.COUT_BY" + "=''" + ")";
                                }
                            }

                            break;
                        // EXISTS on check-out status gives the same checked-out condition as
                        // EQUALS "1".
                        case CEnumerator.Utilities.Operator.EXISTS:
                            if (sFieldName.Equals("FI.CHECK_OUT_STATUS"))
                            {
                                sRuleCondition = "(FILE_INDEX.COUT_BY " + " is not null AND FILE_INDEX.COUT_BY" + "<>'')";
                            }

                            break;
                        // NOT_EQUALS "0" means checked out. Any other value gives the
                        // not-checked-out condition, which mirrors the EQUALS case.
                        case CEnumerator.Utilities.Operator.NOT_EQUALS:
                            if (sFieldName.Equals("FI.CHECK_OUT_STATUS"))
                            {
                                if (sPropertyValue.Equals("0"))
                                {
                                    sRuleCondition = "(FILE_INDEX.COUT_BY " + " IS NOT NULL AND FILE_INDEX.COUT_BY " + "<> ''" + ")";
                                }
                                else
                                {
                                    sRuleCondition = "(FILE_INDEX.COUT_BY " + " IS NULL OR FILE_INDEX.COUT_BY " + "= ''" + ")";
                                }
                            }

                            break;
                        // NOT_EXISTS on check-out status gives the not-checked-out condition.
                        case CEnumerator.Utilities.Operator.NOT_EXISTS:
                            if (sFieldName.Equals("FI.CHECK_OUT_STATUS"))
                            {
                                sRuleCondition = "(FILE_INDEX.COUT_BY " + " IS NULL OR FILE_INDEX.COUT_BY " + "= ''" + ")";
                            }

                            break;
                        // Each list column has its semicolons turned into commas and is wrapped in
                        // commas, so the pattern '%,name,%' matches a whole entry and not part of
                        // one. Example: ",a,bc," matches '%,bc,%' but not '%,b,%'.
                        case CEnumerator.Utilities.Operator.LIKE:
                            if (sFieldName.Equals("DOC_CORRESPONDENCE.RECIPIENTS_CC"))
                            {
                                // For <<LOGGED IN USER>>, the tag token is written in place of a
                                // user, both on its own and as the argument of DBO.FNGETUSERNAME.
                                if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                {
                                    sRuleCondition = @" ( ',' +REPLACE(DOC_CORRESPONDENCE.MAIL_CC,';',',') + ',' Like  '%,'+" + "'_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'+(DBO.FNGETUSERNAME('_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'))+',%'" + @"
                                             Or ',' + REPLACE(DOC_CORRESPONDENCE.RECIPIENTS_CC,';',',') + ',' Like  '%,' +(DBO.FNGETUSERNAME('_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'))+',%' )";
                                }
                                else
                                {
                                    // The MAIL_CC column is matched against the value followed
                                    // directly by FNGETUSERNAME of the value. RECIPIENTS_CC is
                                    // matched against the FNGETUSERNAME result alone, and a match
                                    // on either column is enough.
                                    sRuleCondition = @" ( ',' +REPLACE(DOC_CORRESPONDENCE.MAIL_CC,';',',') + ',' Like  '%," + sSafePropertyValue + @"'+(DBO.FNGETUSERNAME('" + sSafePropertyValue + @"'))+',%'
                                             Or ',' + REPLACE(DOC_CORRESPONDENCE.RECIPIENTS_CC,';',',') + ',' Like  '%,'+ (DBO.FNGETUSERNAME('" + sSafePropertyValue + @"'))+',%' )";
                                }

                            }
                            else if (sFieldName.Equals("DOC_CORRESPONDENCE.RECIPIENTS_TO"))
                            {
                                if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                {
                                    sRuleCondition = @"  ( ',' +REPLACE(DOC_CORRESPONDENCE.MAIL_TO,';',',') + ',' Like  '%,'+" + "'_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'+(DBO.FNGETUSERNAME('_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'))+',%'" + @"
                                             Or ',' + REPLACE(DOC_CORRESPONDENCE.RECIPIENTS_TO,';',',') + ',' Like  '%,' +(DBO.FNGETUSERNAME('_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'))+',%' )";
                                }
                                else
                                {
                                    sRuleCondition = @" (  ',' +REPLACE(DOC_CORRESPONDENCE.MAIL_TO,';',',') + ',' Like  '%," + sSafePropertyValue + @"'+(DBO.FNGETUSERNAME('" + sSafePropertyValue + @"'))+',%'
                                             Or ',' + REPLACE(DOC_CORRESPONDENCE.RECIPIENTS_TO,';',',') + ',' Like  '%,'+ (DBO.FNGETUSERNAME('" + sSafePropertyValue + @"'))+',%' )";
                                }
                            }

                            else if (sFieldName.Equals("WFRSS.USERS_TO"))
                            {
                                // WFRSS.USERS_TO is matched through FNGETUSERNAME only for the
                                // logged-in token. Any other value is matched as written.
                                if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                {
                                    sRuleCondition = @"  (  ',' + REPLACE(WFRSS.USERS_TO,';',',') + ',' Like  '%,' +(DBO.FNGETUSERNAME('_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'))+',%' )";
                                }
                                else
                                {
                                    sRuleCondition = @" (  ',' + REPLACE(WFRSS.USERS_TO,';',',') + ',' Like  '%," + sSafePropertyValue + ",%' )";

                                }
                            }
                            break;

                        // The same patterns are built with not Like. The two column tests are
                        // still joined with Or, so a row matches when either column lacks the
                        // entry.
                        case CEnumerator.Utilities.Operator.NOT_LIKE:

                            if (sFieldName.Equals("DOC_CORRESPONDENCE.RECIPIENTS_CC"))
                            {
                                if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                {
                                    sRuleCondition = @" ( ',' +REPLACE(DOC_CORRESPONDENCE.MAIL_CC,';',',') + ',' not Like  '%,'+" + "'_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'+(DBO.FNGETUSERNAME('_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'))+',%'" + @"
                                             Or ',' + REPLACE(DOC_CORRESPONDENCE.RECIPIENTS_CC,';',',') + ',' not Like  '%,' +(DBO.FNGETUSERNAME('_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'))+',%' )";
                                }
                                else
                                {
                                    sRuleCondition = @" ( ',' +REPLACE(DOC_CORRESPONDENCE.MAIL_CC,';',',') + ',' not Like  '%," + sSafePropertyValue + @"'+(DBO.FNGETUSERNAME('" + sSafePropertyValue + @"'))+',%'
                                             Or ',' + REPLACE(DOC_CORRESPONDENCE.RECIPIENTS_CC,';',',') + ',' not Like  '%,'+ (DBO.FNGETUSERNAME('" + sSafePropertyValue + @"'))+',%' )";
                                }

                            }
                            else if (sFieldName.Equals("DOC_CORRESPONDENCE.RECIPIENTS_TO"))
                            {
                                if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                {
                                    sRuleCondition = @" ( ',' +REPLACE(DOC_CORRESPONDENCE.MAIL_TO,';',',') + ',' not Like  '%,'+" + "'_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'+(DBO.FNGETUSERNAME('_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'))+',%'" + @"
                                             Or ',' + REPLACE(DOC_CORRESPONDENCE.RECIPIENTS_TO,';',',') + ',' not Like  '%,' +(DBO.FNGETUSERNAME('_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'))+',%' )";
                                }
                                else
                                {
                                    sRuleCondition = @" ( ',' +REPLACE(DOC_CORRESPONDENCE.MAIL_TO,';',',') + ',' not Like  '%," + sSafePropertyValue + @"'+(DBO.FNGETUSERNAME('" + sSafePropertyValue + @"'))+',%'
                                             Or ',' + REPLACE(DOC_CORRESPONDENCE.RECIPIENTS_TO,';',',') + ',' not Like  '%,'+ (DBO.FNGETUSERNAME('" + sSafePropertyValue + @"'))+',%' )";
                                }
                            }

                            else if (sFieldName.Equals("WFRSS.USERS_TO"))
                            {
                                if (sPropertyValue.Equals("<<LOGGED IN USER>>"))
                                {
                                    sRuleCondition = @" (  ',' + REPLACE(WFRSS.USERS_TO,';',',') + ',' not Like  '%,' +(DBO.FNGETUSERNAME('_#WRENCH_TAG_START#_CurrentUser_#WRENCH_TAG_END#_'))+',%' )";
                                }
                                else
                                {
                                    sRuleCondition = @" ( ',' + REPLACE(WFRSS.USERS_TO,';',',') + ',' not Like  '%," + sSafePropertyValue + ",%' )";

                                }
                            }
                            break;
                    }

                    break;
                // For tasks, only the WD.WBS_CODE field is handled. All operators except
                // NOT_EXISTS need a non-empty key value for the database lookup.
                case CEnumerator.Objects.TASK:
                    switch (eOperator)
                    {
                        case CEnumerator.Utilities.Operator.EQUALS:
                            if (sFieldName.Equals("WD.WBS_CODE") && !string.IsNullOrEmpty(sPropertyKeyValue))
                            {
                                oParameter = new List<string>();
                                oParameter.Add(sPropertyKeyValue);
                                oDs = new DataSet();
                                // Runs query 4 of the BIZCALENDER module with the key value,
                                // limited to the TASK_LEVEL and WBS_CODE columns. Only the first
                                // row returned is used.
                                oDs = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZCALENDER, 4, oParameter), "TASK_LEVEL,WBS_CODE"), false);

                                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                                {
                                    // If TASK_LEVEL does not parse, int.TryParse sets iTaskLevel
                                    // to 0, so the column becomes LEVEL_CODE_0.
                                    int.TryParse(oDs.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iTaskLevel);
                                    sWBSCode = oDs.Tables[0].Rows[0]["WBS_CODE"].ToString();
                                    // Example: a level of 2 and a code of A.1 give WD.LEVEL_CODE_2
                                    // = 'A.1'.
                                    sRuleCondition = "WD.LEVEL_CODE_" + iTaskLevel + " = '" + sWBSCode.Replace("'", "''") + "'";
                                }
                            }

                            break;
                        case CEnumerator.Utilities.Operator.NOT_EQUALS:
                            if (sFieldName.Equals("WD.WBS_CODE") && !string.IsNullOrEmpty(sPropertyKeyValue))
                            {
                                oParameter = new List<string>();
                                oParameter.Add(sPropertyKeyValue);
                                oDs = new DataSet();
                                oDs = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZCALENDER, 4, oParameter), "TASK_LEVEL,WBS_CODE"), false);

                                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                                {
                                    int.TryParse(oDs.Tables[0].Rows[0]["TASK_LEVEL"].ToString(), out iTaskLevel);
                                    sWBSCode = oDs.Tables[0].Rows[0]["WBS_CODE"].ToString();
                                    // ISNULL turns a null level column into an empty string, so
                                    // rows with no code at that level count as different.
                                    sRuleCondition = " ISNULL(WD.LEVEL_CODE_" + iTaskLevel + " ,'') != '" + sWBSCode.Replace("'", "''") + "'";
                                }
                            }

                            break;
                        case CEnumerator.Utilities.Operator.INCLUDE:
                            if (sFieldName.Equals("WD.WBS_CODE") && !string.IsNullOrEmpty(sPropertyKeyValue))
                            {
                                oParameter = new List<string>();
                                oParameter.Add(sPropertyKeyValue);
                                oDs = new DataSet();
                                // Query 353 can return several rows, and each one adds an equality
                                // test joined by OR.
                                oDs = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZCALENDER, 353, oParameter), "TASK_LEVEL,WBS_CODE"), false);

                                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                                {
                                    for (int i = 0; i < oDs.Tables[0].Rows.Count; i++)
                                    {
                                        int.TryParse(oDs.Tables[0].Rows[i]["TASK_LEVEL"].ToString(), out iTaskLevel);
                                        sWBSCode = oDs.Tables[0].Rows[i]["WBS_CODE"].ToString();
                                        sRuleCondition = sRuleCondition + " WD.LEVEL_CODE_" + iTaskLevel + " = '" + sWBSCode.Replace("'", "''") + "' OR";
                                    }

                                    // Removing the last two characters drops the trailing "OR".
                                    // Example: two rows give ( WD.LEVEL_CODE_1 = 'A' OR
                                    // WD.LEVEL_CODE_2 = 'A.1' ).
                                    sRuleCondition = "(" + sRuleCondition.Substring(0, sRuleCondition.Length - 2) + ")";
                                }
                            }

                            break;
                        case CEnumerator.Utilities.Operator.EXCLUDE:
                            if (sFieldName.Equals("WD.WBS_CODE") && !string.IsNullOrEmpty(sPropertyKeyValue))
                            {
                                oParameter = new List<string>();
                                oParameter.Add(sPropertyKeyValue);
                                oDs = new DataSet();
                                oDs = oDbManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.BIZCALENDER, 353, oParameter), "TASK_LEVEL,WBS_CODE"), false);

                                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                                {
                                    for (int i = 0; i < oDs.Tables[0].Rows.Count; i++)
                                    {
                                        int.TryParse(oDs.Tables[0].Rows[i]["TASK_LEVEL"].ToString(), out iTaskLevel);
                                        sWBSCode = oDs.Tables[0].Rows[i]["WBS_CODE"].ToString();
                                        // Each row adds a not-equal test, with ISNULL applied,
                                        // joined by AND, so a task is excluded if it matches any
                                        // of the returned codes.
                                        sRuleCondition = sRuleCondition + " ISNULL(WD.LEVEL_CODE_" + iTaskLevel + ",'')  != '" + sWBSCode.Replace("'", "''") + "' AND";
                                    }

                                    // Removing three characters drops the trailing "AND" before
                                    // the text is wrapped in parentheses.
                                    sRuleCondition = "(" + sRuleCondition.Substring(0, sRuleCondition.Length - 3) + ")";
                                }
                            }

                            break;
                        // NOT_EXISTS needs no lookup. It tests WBS_CODE directly for null or
                        // empty.
                        case CEnumerator.Utilities.Operator.NOT_EXISTS:
                            if (sFieldName.Equals("WD.WBS_CODE"))
                            {
                                sRuleCondition = " ( WD.WBS_CODE " + " IS NULL OR WD.WBS_CODE " + "= ''" + "  ) ";
                            }

                            break;
                    }

                    break;
            }

            // An empty string means no condition was built. This covers unhandled objects, fields
            // or operators, as well as lookups that returned no rows.
            return sRuleCondition;
        }

        /// <summary>
        /// Returns the column expression to use in SQL for a data type. Only DATETIME changes the
        /// name, and every other type returns it unchanged.
        /// </summary>
        private string FieldFormatter(CEnumerator.DBManager.DataTypes oDataType, string sFieldName, int iDateStyle = -1)
        {
            string sFieldResult = string.Empty;
            switch (oDataType)
            {
                case CEnumerator.DBManager.DataTypes.STRING:     //String
                    sFieldResult = sFieldName;
                    break;
                case CEnumerator.DBManager.DataTypes.DATETIME:      //Date

                    // SQL Server style 126 is ISO 8601. Cut to 10 characters, it leaves the date
                    // as yyyy-mm-dd.
                    if (iDateStyle == 126)
                    {
                        sFieldResult = "CONVERT(NVARCHAR(10)," + sFieldName + ",126) ";
                    }
                    else
                    {
                        // Any other iDateStyle, including the default -1, uses style 111, which is
                        // yyyy/mm/dd. The trailing space stays in the returned text.
                        sFieldResult = "CONVERT(NVARCHAR(10)," + sFieldName + ",111) ";
                    }
                    break;
                case CEnumerator.DBManager.DataTypes.INTEGER:    //Integer
                    sFieldResult = sFieldName;
                    break;
                case CEnumerator.DBManager.DataTypes.TEXT:   //Varchar or nvarchar(can be used as memo)
                    sFieldResult = sFieldName;
                    break;
                case CEnumerator.DBManager.DataTypes.BOOLEAN:    //Boolean
                    sFieldResult = sFieldName;
                    break;
                case CEnumerator.DBManager.DataTypes.UNIQUE_IDENTIFIER:  //GUID
                    sFieldResult = sFieldName;
                    break;
                case CEnumerator.DBManager.DataTypes.DECIMAL:   //decimal
                    sFieldResult = sFieldName;
                    break;
                default:
                    sFieldResult = sFieldName;
                    break;
            }

            return sFieldResult;
        }
    }

}
