/*
 * Fills scheduling times from working calendars. A calendar ID is found for the login and order,
 * trying a project-level calendar first and falling back to the login's own calendar. Calendar
 * rows are then queried for one day or for a span of days and copied into the caller's DataSet,
 * and the order's start and end dates override the day bounds on the days they fall.
 * CalculateStartandEndtime completes one row's START_TIME or END_TIME from a duration.
 * GetSchemaCalendarDetailsOfTheDays builds the INPUT_MAIN table, which
 * ValidateDataCalendarDetailsOfTheDays checks and GetCalendarDetailsOfTheDays fills in place. Most
 * methods report errors on moBaton.Messages and return a CEnumerator.ReturnCode, and every method
 * brackets its work with diagnosis Start and End calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region Supporting Methods

        /// <summary>
        /// Function to Calculate Start and End Date of the Order
        /// </summary>
        private CEnumerator.ReturnCode CalculateStartandEndtime(DataSet oDsInput)
        {
            // Completes START_TIME and END_TIME on the first INPUT_MAIN row of oDsInput in place,
            // reading DURATION as a number of hours; later rows are not read. Returns SUCCESS also
            // when nothing needed filling, and FAIL when validation rejects the input or any step
            // throws.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> slstPara = null;
            DataSet oDs = null;
            List<string> slstCondition = null;
            List<string> slstPara1 = null;
            // iCalendarID must start at 0 because GetCalendar writes it through ref; a value still
            // at 0 afterwards sends the code to the CURRENT_DATE fallback.
            int iOrderID = 0, iCalendarID = 0;
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode eRet = CEnumerator.ReturnCode.FAIL;
            DateTime dtStart, dtEnd;
            double dDuration = 0;
            // bFlag records that the calendar query supplied a start time; while it stays false
            // the CURRENT_DATE fallback runs.
            bool bFlag = false;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Any validation result other than SUCCESS returns FAIL, since eRet still holds
                // its initial value.
                if (ValidateaDataCalculateStartandEndtime(oDsInput) != CEnumerator.ReturnCode.SUCCESS)
                {
                    return eRet;
                }

                if ((oDsInput != null) && (oDsInput.Tables.Count > 0) && (oDsInput.Tables["INPUT_MAIN"].Rows.Count > 0))
                {
                    // When both times are already present nothing is changed and SUCCESS is still
                    // returned; the remaining cases are both empty, start only, and end only.
                    if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"].ToString().Length == 0)
                       || (oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"].ToString().Length == 0))
                    {
                        if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"].ToString().Length == 0)
                            && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"].ToString().Length == 0))
                        {
                            // An unparsable ORDER_ID leaves iOrderID at 0; GetCalendar handles
                            // non-positive IDs itself.
                            int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                            GetCalendar(moBaton.msLoginName.ToString(), iOrderID, ref iCalendarID);

                            if (iCalendarID > 0)
                            {
                                // An unparsable CURRENT_DATE leaves dtStart at DateTime.MinValue,
                                // and that value is sent to the query. The date is formatted with
                                // the invariant culture, so the SQL text does not depend on the
                                // server locale.
                                DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CURRENT_DATE"].ToString(), out dtStart);

                                slstCondition = new List<string>();
                                slstPara1 = new List<string>();
                                slstPara1.Add(iCalendarID.ToString());
                                slstPara1.Add(dtStart.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                                slstCondition.Add(CSQLManager.GetSQL(CEnumerator.Modules.BZL, (int)CEnumerator.SQLs.BZL_GET_CALENDAR_STARTTIME, slstPara1));

                                oDs = new DataSet();
                                oDs = oDBMgr.GetData(slstCondition, false);

                                // A result row counts only if its START_TIME is non-empty;
                                // otherwise bFlag stays false and the fallback below takes over.
                                if ((oDs != null) && (oDs.Tables.Count > 0) && (oDs.Tables[0].Rows.Count > 0)
                                    && (oDs.Tables[0].Rows[0]["START_TIME"].ToString().Length > 0))
                                {
                                    // Convert.ToDateTime throws on a value it cannot read, which
                                    // ends in the catch with FAIL. The re-parse on the next line
                                    // gives dtStart the same moment for the end-time arithmetic.
                                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"] = Convert.ToDateTime(oDs.Tables[0].Rows[0]["START_TIME"].ToString());

                                    DateTime.TryParse(oDs.Tables[0].Rows[0]["START_TIME"].ToString(), out dtStart);

                                    double.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"].ToString(), out dDuration);

                                    // DURATION takes priority over the calendar's END_TIME: a
                                    // calendar start of 08:00 with DURATION 9.5 gives an end of
                                    // 17:30, whatever END_TIME the calendar row holds. The
                                    // calendar END_TIME is copied only when DURATION is zero,
                                    // negative or unparsable, and if that value is empty too,
                                    // END_TIME stays empty.
                                    if (dDuration > 0)
                                    {
                                        dtEnd = dtStart.AddHours(dDuration);
                                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"] = dtEnd;
                                    }
                                    else if (oDs.Tables[0].Rows[0]["END_TIME"].ToString().Length > 0)
                                    {
                                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"] = Convert.ToDateTime(oDs.Tables[0].Rows[0]["END_TIME"].ToString());
                                    }
                                    bFlag = true;
                                }
                            }

                            // Runs when no calendar was found or the calendar had no start for
                            // that day. The start is CURRENT_DATE cut to midnight, so a
                            // CURRENT_DATE at 14:20 with DURATION 8 gives 00:00 to 08:00. An
                            // unparsable DURATION becomes 0, which makes END_TIME equal
                            // START_TIME. If CURRENT_DATE is empty too, both times stay empty.
                            if ((bFlag == false) && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["CURRENT_DATE"].ToString().Length > 0))
                            {
                                DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["CURRENT_DATE"].ToString(), out dtStart);
                                double.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"].ToString(), out dDuration);

                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"] = dtStart.Date;
                                dtEnd = dtStart.Date.AddHours(dDuration);
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"] = dtEnd;
                            }
                        }
                        else
                        {
                            // Only the start is known, so the end is the start plus DURATION
                            // hours: 09:00 plus 2.5 gives 11:30. Without a usable DURATION the end
                            // equals the start.
                            if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"].ToString().Length > 0)
                           && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"].ToString().Length == 0))
                            {
                                DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"].ToString(), out dtStart);
                                double.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"].ToString(), out dDuration);

                                dtEnd = dtStart.AddHours(dDuration);
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"] = dtEnd;
                            }
                            // Only the end is known, so the start is worked backwards: an end of
                            // 18:00 with DURATION 3 gives 15:00. Here dtStart holds the parsed
                            // END_TIME and dtEnd the computed start. The branch above fills
                            // END_TIME, so this test cannot also match after it.
                            if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"].ToString().Length == 0)
                          && (oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"].ToString().Length > 0))
                            {
                                DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_TIME"].ToString(), out dtStart);
                                double.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"].ToString(), out dDuration);

                                dtEnd = dtStart.AddHours((-1) * dDuration);

                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_TIME"] = dtEnd;
                            }
                        }

                    }
                }

                eRet = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception Ex)
            {
                // Exceptions become an EXCEPTION_OCCURED message carrying the exception text on
                // moBaton.Messages instead of being rethrown, so callers see only FAIL.
                slstPara = new List<string>();
                slstPara.Add(Ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BZL, (int)CEnumerator.Messages.EXCEPTION_OCCURED, slstPara), "",-1,-1,"",  1, null, CEnumerator.MessageType.Error);

                eRet = CEnumerator.ReturnCode.FAIL;
            }
            finally
            {
                // The finally block runs on every exit, including the early return after
                // validation, so each Start diagnosis gets a matching End.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;

                slstPara = null;
                oDBMgr = null;

                slstPara1 = null;
                slstCondition = null;
                oDs = null;
            }

            return eRet;
        }


        /// <summary>
        /// Function to Get Calender Details of the given day
        /// </summary>
        /// <param name="dCurDate">Current Date</param>
        /// <param name="iOrderID">Order ID</param>
        public CEnumerator.ReturnCode GetCalendarDetailsOfTheDay(DateTime dCurDate, int iOrderID, ref DataSet oDsCalendarDetails)
        {
            // Reads the calendar record for dCurDate into oDsCalendarDetails; the caller's
            // reference is replaced by the query result whether or not rows come back. When
            // iOrderID is positive, the order's START_DATE and END_DATE also replace the day
            // bounds if they fall on dCurDate. An empty result returns FAIL with an
            // EXCEED_CALENDAR_RANGE message.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> slstParas;
            List<string> slstConditions = null;
            List<string> slstPara = null;
            int iCalendarID = 0;
            string sFilter = string.Empty, sCondition2 = string.Empty;
            DateTime dStartDate, dEndDate;
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode eRet = CEnumerator.ReturnCode.FAIL;
            DataSet oDs = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // GetCalendar's return code is not checked; only iCalendarID decides which query
                // runs below.
                GetCalendar(moBaton.msLoginName.ToString(), iOrderID, ref iCalendarID);

                if (iOrderID > 0)
                {
                    oDs = new DataSet();
                    sFilter = string.Empty;
                    slstParas = new List<string>();
                    slstParas.Add(iOrderID.ToString());
                    sCondition2 = string.Format("START_DATE,END_DATE");
                    // FilterFields receives the order query and the column list
                    // START_DATE,END_DATE, and only those two columns of the first row are read
                    // later.
                    sFilter = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PM, (int)CEnumerator.SQLs.PM_GET_ORDER, slstParas), sCondition2);
                    oDs = oDBMgr.GetData(sFilter, false);

                    // A positive order ID with no matching order stops with an order-fetch error
                    // before any calendar query runs. When iOrderID is zero or negative, oDs stays
                    // null and is never read.
                    if ((oDs == null) || (oDs.Tables.Count < 1) || (oDs.Tables[0].Rows.Count < 1))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PM, (int)CEnumerator.Messages.GET_IN_PM_WS_GET_ORDER_FAILED), "",-1,-1,"",  1, null, CEnumerator.MessageType.Error);
                        eRet = CEnumerator.ReturnCode.FAIL;
                        return eRet;
                    }
                }
                // Without a calendar ID the date-only query runs; with one, the calendar ID is
                // passed as the first parameter. Both format the date as yyyy/MM/dd with the
                // invariant culture.
                if (iCalendarID <= 0)
                {
                    slstConditions = new List<string>();
                    slstParas = new List<string>();
                    slstParas.Add(dCurDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                    slstConditions.Add(CSQLManager.GetSQL(CEnumerator.Modules.BZL, (int)CEnumerator.SQLs.BZL_GET_CALENDAR_DETAIL_OF_THE_DAY, slstParas));
                }
                else
                {
                    slstConditions = new List<string>();
                    slstParas = new List<string>();
                    slstParas.Add(iCalendarID.ToString());
                    slstParas.Add(dCurDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                    slstConditions.Add(CSQLManager.GetSQL(CEnumerator.Modules.BZL, (int)CEnumerator.SQLs.BZL_GET_CALENDAR_DETAILS_ON_THE_DAY, slstParas));
                }

                oDsCalendarDetails = new DataSet();
                oDsCalendarDetails = oDBMgr.GetData(slstConditions, false);

                // Only the first row of the first result table is adjusted below.
                if ((oDsCalendarDetails != null) && (oDsCalendarDetails.Tables.Count > 0) && (oDsCalendarDetails.Tables[0].Rows.Count > 0))
                {
                    if (iOrderID > 0)
                    {
                        if (oDs.Tables[0].Rows[0]["START_DATE"].ToString().Length > 0)
                        {
                            DateTime.TryParse(oDs.Tables[0].Rows[0]["START_DATE"].ToString(), out dStartDate);

                            // The dates are compared by their yyyy/MM/dd text, so the time of day
                            // is ignored. An order starting at 10:30 on dCurDate puts that 10:30
                            // value into DAY_START_TIME, while an order starting on another day,
                            // or an unparsable START_DATE read as MinValue, leaves the calendar
                            // value.
                            if (dStartDate.ToString("yyyy/MM/dd").Equals(dCurDate.ToString("yyyy/MM/dd")))
                            {
                                oDsCalendarDetails.Tables[0].Rows[0]["DAY_START_TIME"] = oDs.Tables[0].Rows[0]["START_DATE"];
                            }
                        }
                        if (oDs.Tables[0].Rows[0]["END_DATE"].ToString().Length > 0)
                        {
                            DateTime.TryParse(oDs.Tables[0].Rows[0]["END_DATE"].ToString(), out dEndDate);

                            // The same rule applies to the end: DAY_END_TIME takes the order's
                            // END_DATE only when that date is dCurDate.
                            if (dEndDate.ToString("yyyy/MM/dd").Equals(dCurDate.ToString("yyyy/MM/dd")))
                            {
                                oDsCalendarDetails.Tables[0].Rows[0]["DAY_END_TIME"] = oDs.Tables[0].Rows[0]["END_DATE"];
                            }
                        }
                    }

                    eRet = CEnumerator.ReturnCode.SUCCESS;
                }

                else
                {
                    // A calendar with no row for the date is reported as the date lying outside
                    // the calendar's range.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BZL, (int)CEnumerator.Messages.EXCEED_CALENDAR_RANGE), "",-1,-1,"",  1, null, CEnumerator.MessageType.Error);
                    eRet = CEnumerator.ReturnCode.FAIL;
                }
            }
            catch (Exception Ex)
            {
                slstParas = new List<string>();
                slstParas.Add(Ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BZL, (int)CEnumerator.Messages.EXCEPTION_OCCURED, slstParas), "",-1,-1,"",  1, null, CEnumerator.MessageType.Error);

                eRet = CEnumerator.ReturnCode.FAIL;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null; ;
                slstParas = null;
                oDBMgr = null;
                slstPara = null;
                slstConditions = null;
                oDs = null;
            }

            return eRet;
        }

        /// <summary>
        /// Schema to Get Calendar Details of the dates
        /// </summary>
        public DataSet GetSchemaCalendarDetailsOfTheDays()
        {
            // Builds the empty input DataSet that GetCalendarDetailsOfTheDays works on: one
            // INPUT_MAIN table with an integer PROCESS_ID and a date INPUT_DATE. There is no catch
            // here, so an exception reaches the caller after the finally block logs the End
            // diagnosis.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDs = null;
            DataTable oDTable = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                CTools oTools = new CTools(ref moBaton);

                oDTable = new DataTable();
                oDs = new DataSet();

                oDTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.DbInteger);
                oTools.AddInputDataColumn(ref oDTable, "INPUT_DATE", CEnumerator.DBManager.DataTypes.DbDate);

                oDs.Tables.Add(oDTable);

                // The composite primary key makes the table reject a second row with the same
                // PROCESS_ID and INPUT_DATE, so dates added under one process ID must be distinct.
                oDs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[2] { oDs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"],oDs.Tables["INPUT_MAIN"].Columns["INPUT_DATE"]};
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null; ;
                oDTable = null;
            }

            return oDs;
        }

        /// <summary>
        /// Function to validate Calendar Details of the given dates
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataCalendarDetailsOfTheDays(DataSet oDsInput)
        {
            // Returns SUCCESS only when ValidateInputDataTable accepts INPUT_MAIN. It returns FAIL
            // for a null DataSet, a DataSet with no tables, a rejected table or an exception.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eRet = CEnumerator.ReturnCode.FAIL;
            string sTableName = string.Empty, sMandatoryFields = string.Empty, sKeys = string.Empty;
            List<CMessage> oInputMessages = null;
            List<string> slstParas = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                if (oDsInput != null)
                {
                    oInputMessages = new List<CMessage>();

                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BZL, (int)CEnumerator.Messages.VALIDATE_IN_TABLES_COUNT_0), "",-1,-1,"",  1, null, CEnumerator.MessageType.Error);
                        return eRet;
                    }
                    CTools oTool = new CTools(ref moBaton);

                    // PROCESS_ID and INPUT_DATE are both mandatory and together form the key,
                    // matching the primary key set by GetSchemaCalendarDetailsOfTheDays.
                    sTableName = "INPUT_MAIN";
                    sMandatoryFields = "PROCESS_ID,INPUT_DATE";
                    sKeys = "PROCESS_ID,INPUT_DATE";

                    if (oTool.ValidateInputDataTable(CEnumerator.Modules.BZL, ref oInputMessages, ref oDsInput, sTableName, sMandatoryFields, sKeys))
                        eRet = CEnumerator.ReturnCode.SUCCESS;



                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BZL, (int)CEnumerator.Messages.VALIDATE_IN_DATASET_NULL), "",-1,-1,"",  1, null, CEnumerator.MessageType.Error);
                }
            }
            catch (Exception Ex)
            {
                slstParas = new List<string>();
                slstParas.Add(Ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BZL, (int)CEnumerator.Messages.EXCEPTION_OCCURED, slstParas), "",-1,-1,"",  1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                // Messages collected by ValidateInputDataTable are moved to moBaton.Messages here,
                // so they are kept on every exit path, including a throw. On the no-tables return
                // the list is still empty, so nothing is added.
                if (oInputMessages != null)
                {
                    if (oInputMessages.Count > 0)
                    {
                        moBaton.Messages.AddRange(oInputMessages);
                    }
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;

                oInputMessages = null;
                slstParas = null;
            }
            return eRet;
        }

        /// <summary>
        /// Function to Get Calendar Details of the given dates
        /// </summary>
        public CEnumerator.ReturnCode GetCalendarDetailsOfTheDays(DataSet oDsInput, int iOrderID)
        {

            // Fills START_TIME, END_TIME, DAY_START_TIME and DAY_END_TIME on every input row in
            // place. A single calendar query covers the earliest through the latest input date, so
            // there is no query per row.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> slstPara = null;
            List<string> slstConditions = null;
            int iCalendarID = 0;
            string sFilter = string.Empty, sCondition2 = string.Empty;
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CEnumerator.ReturnCode eRet = CEnumerator.ReturnCode.FAIL;
            DataSet oDs = null;
            DataRow oRow;
            DataRow[] oRows;
            // The spans mark midnight, one second past midnight and 23:59:59. They are added to
            // parsed dates to build the Select windows and default bounds below.
            TimeSpan oStartSpan = TimeSpan.Parse("00:00:00.000");
            TimeSpan oOneSecondSpan = TimeSpan.Parse("00:00:01.000");
            TimeSpan oEndSpan = TimeSpan.Parse("23:59:59.000");
            DataSet oDsCalendar = null;
            DataSet oDsClone = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Only FAIL stops the method here; the validator returns nothing other than
                // SUCCESS or FAIL.
                if (ValidateDataCalendarDetailsOfTheDays(oDsInput) == CEnumerator.ReturnCode.FAIL)
                    return eRet;

                // Unlike GetCalendarDetailsOfTheDay, the range query below is sent with
                // iCalendarID even when it is still 0.
                GetCalendar(moBaton.msLoginName.ToString(), iOrderID, ref iCalendarID);

                if (iOrderID > 0)
                {
                    oDs = new DataSet();
                    sFilter = string.Empty;
                    slstPara = new List<string>();
                    slstPara.Add(iOrderID.ToString());
                    sCondition2 = string.Format("START_DATE,END_DATE");
                    sFilter = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.PM, (int)CEnumerator.SQLs.PM_GET_ORDER, slstPara), sCondition2);
                    oDs = oDBMgr.GetData(sFilter, false);

                    if ((oDs == null) || (oDs.Tables.Count < 1) || (oDs.Tables[0].Rows.Count < 1))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PM, (int)CEnumerator.Messages.GET_IN_PM_WS_GET_ORDER_FAILED), "",-1,-1,"",  1, null, CEnumerator.MessageType.Error);
                        eRet = CEnumerator.ReturnCode.FAIL;
                        return eRet;
                    }
                }

                // Work on a copy, so rows can be replaced by distinct dates without changing the
                // caller's table. From here on Tables[0] is read, while validation checked
                // INPUT_MAIN by name, so INPUT_MAIN must be the first table.
                oDsClone = oDsInput.Copy();

                // Field<DateTime> throws on a null INPUT_DATE, which would end in the catch.
                // Taking .Date and then Distinct merges rows on the same day: rows at 09:00 and
                // 15:00 on one day plus a row on a later day give two dates.
                List<DateTime> uniqueDates = oDsClone.Tables[0]
                                                    .AsEnumerable()
                                                    .Select(row => row.Field<DateTime>("INPUT_DATE").Date)
                                                    .Distinct()
                                                    .ToList();

                // An input table with no rows gives no dates and returns NO_DATA_FOUND without
                // querying the calendar.
                if (uniqueDates == null || uniqueDates.Count == 0)
                {
                    eRet = CEnumerator.ReturnCode.NO_DATA_FOUND;
                    return eRet;
                }


                // Each distinct date becomes one row under PROCESS_ID 1. The dates are distinct,
                // so the composite primary key is not violated.
                oDsClone.Tables[0].Rows.Clear();
                for (int i = 0; i < uniqueDates.Count; i++)
                {
                    oRow = oDsClone.Tables[0].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["INPUT_DATE"] = uniqueDates[i].Date;

                    oDsClone.Tables[0].Rows.Add(oRow);

                }

                // Min and max set the span of the one range query: input days 3 and 5 of a month
                // give a query from day 3 to day 5, which also returns day 4.
                DateTime overallMinDate = oDsClone.Tables[0].AsEnumerable()
                                     .Min(r => r.Field<DateTime>("INPUT_DATE"));

                DateTime overallMaxDate = oDsClone.Tables[0].AsEnumerable()
                                                 .Max(r => r.Field<DateTime>("INPUT_DATE"));
          

                slstConditions = new List<string>();
                slstPara = new List<string>();
                slstPara.Add(iCalendarID.ToString());
                slstPara.Add(overallMinDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                slstPara.Add(overallMaxDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                slstConditions.Add(CSQLManager.GetSQL(CEnumerator.Modules.BZL, (int)CEnumerator.SQLs.BZL_GET_CALENDAR_DETAILS_ON_THE_DAYS, slstPara));

                oDsCalendar = new DataSet();
                oDsCalendar = oDBMgr.GetData(slstConditions, false);

                // A missing result table is a failure, but an empty table is not; every row then
                // takes the default bounds below.
                if ((oDsCalendar == null) || (oDsCalendar.Tables.Count <= 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BZL, (int)CEnumerator.Messages.FETCH_FROM_PRCHV_CALENDAR_DETAIL_FAILED), "",-1,-1,"",  1, null, CEnumerator.MessageType.Error);
                    eRet = CEnumerator.ReturnCode.FAIL;
                    return eRet;
                }

                oDsClone = null;

                // Missing output columns are added as DateTime, so an input built only from the
                // schema method can take the assignments below.
                if (!oDsInput.Tables[0].Columns.Contains("START_TIME"))
                {
                    oDsInput.Tables[0].Columns.Add("START_TIME", typeof(DateTime));
                }

                if (!oDsInput.Tables[0].Columns.Contains("END_TIME"))
                {
                    oDsInput.Tables[0].Columns.Add("END_TIME", typeof(DateTime));
                }

                if (!oDsInput.Tables[0].Columns.Contains("DAY_START_TIME"))
                {
                    oDsInput.Tables[0].Columns.Add("DAY_START_TIME", typeof(DateTime));
                }
                if (!oDsInput.Tables[0].Columns.Contains("DAY_END_TIME"))
                {
                    oDsInput.Tables[0].Columns.Add("DAY_END_TIME", typeof(DateTime));
                }

                for (int iRow = 0; iRow < oDsInput.Tables[0].Rows.Count; iRow++)
                {
                    // The window runs from the parsed INPUT_DATE to that value plus 23:59:59,
                    // which covers the whole day when INPUT_DATE is at midnight. The DateTime
                    // values are joined into the filter text by string concatenation.
                    oRows = oDsCalendar.Tables[0].Select("CALENDAR_DATE > ='" + Convert.ToDateTime(oDsInput.Tables[0].Rows[iRow]["INPUT_DATE"].ToString()).Add(oStartSpan) + "' AND CALENDAR_DATE < = '" + Convert.ToDateTime(oDsInput.Tables[0].Rows[iRow]["INPUT_DATE"].ToString()).Add(oEndSpan) + "'");

                    // When calendar rows match, all four times come from the first row Select
                    // returns. With no match, the day bounds default to INPUT_DATE plus one second
                    // through INPUT_DATE plus 23:59:59 (00:00:01 to 23:59:59 for a midnight date),
                    // and START_TIME and END_TIME keep their values, which are null for newly
                    // added columns.
                    if ((oRows != null) && (oRows.Length > 0))
                    {
                        oDsInput.Tables[0].Rows[iRow]["START_TIME"] = oRows[0]["START_TIME"];
                        oDsInput.Tables[0].Rows[iRow]["END_TIME"] = oRows[0]["END_TIME"];

                        oDsInput.Tables[0].Rows[iRow]["DAY_START_TIME"] = oRows[0]["DAY_START_TIME"];
                        oDsInput.Tables[0].Rows[iRow]["DAY_END_TIME"] = oRows[0]["DAY_END_TIME"];
                    }
                    else
                    {
                        // COUNT = 0
                        oDsInput.Tables[0].Rows[iRow]["DAY_START_TIME"] = Convert.ToDateTime(oDsInput.Tables[0].Rows[iRow]["INPUT_DATE"].ToString()).Add(oOneSecondSpan);
                        oDsInput.Tables[0].Rows[iRow]["DAY_END_TIME"] = Convert.ToDateTime(oDsInput.Tables[0].Rows[iRow]["INPUT_DATE"].ToString()).Add(oEndSpan);
                    }
                }

                // The order overrides run after every row is filled. oDs is non-null here because
                // a positive iOrderID either fetched the order or returned early.
                if ((oDsInput.Tables[0].Rows.Count > 0) && (iOrderID > 0))
                {
                    if (oDs.Tables[0].Rows[0]["START_DATE"].ToString().Length > 0)
                    {
                        // Rows whose DAY_START_TIME lies from START_DATE through START_DATE plus
                        // 23:59:59 take START_DATE itself. For example, with START_DATE at 10:30,
                        // a day start of 12:00 on that day falls in the window and becomes 10:30.
                        oRows = oDsInput.Tables[0].Select("DAY_START_TIME > ='" + Convert.ToDateTime(oDs.Tables[0].Rows[0]["START_DATE"].ToString()).Add(oStartSpan) + "' AND DAY_START_TIME < = '" + Convert.ToDateTime(oDs.Tables[0].Rows[0]["START_DATE"].ToString()).Add(oEndSpan) + "'");
                        if ((oRows != null) && (oRows.Length > 0))
                        {
                            for (int iRow = 0; iRow < oRows.Length; iRow++)
                            {
                                oRows[iRow]["DAY_START_TIME"] = oDs.Tables[0].Rows[0]["START_DATE"];
                            }
                        }
                    }
                    if (oDs.Tables[0].Rows[0]["END_DATE"].ToString().Length > 0)
                    {
                        // The same window rule applies to DAY_END_TIME against END_DATE: matching
                        // rows take END_DATE exactly.
                        oRows = oDsInput.Tables[0].Select("DAY_END_TIME > ='" + Convert.ToDateTime(oDs.Tables[0].Rows[0]["END_DATE"].ToString()).Add(oStartSpan) + "' AND DAY_END_TIME < = '" + Convert.ToDateTime(oDs.Tables[0].Rows[0]["END_DATE"].ToString()).Add(oEndSpan) + "'");
                        if ((oRows != null) && (oRows.Length > 0))
                        {
                            for (int iRow = 0; iRow < oRows.Length; iRow++)
                            {
                                oRows[iRow]["DAY_END_TIME"] = oDs.Tables[0].Rows[0]["END_DATE"];
                            }
                        }
                    }
                }

                eRet = CEnumerator.ReturnCode.SUCCESS;
            }

            catch (Exception Ex)
            {
                slstPara = new List<string>();
                slstPara.Add(Ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BZL, (int)CEnumerator.Messages.EXCEPTION_OCCURED, slstPara), "",-1,-1,"",  1, null, CEnumerator.MessageType.Error);

                eRet = CEnumerator.ReturnCode.FAIL;
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                slstPara = null;
                oDBMgr = null;
                slstConditions = null;

                oDs = null;
                oDsCalendar = null;
            }
            return eRet;
        }


        /// <summary>
        /// Function to get Calender Id of Logged user
        /// </summary>
        public CEnumerator.ReturnCode GetCalendar(string sLoginName, int iProjectID, ref int iCalendarID)
        {
            // Finds the calendar ID for a login, preferring the calendar tied to the login and
            // project over the login's general calendar. SUCCESS is returned even when neither is
            // found. iCalendarID then keeps the value passed in, which is 0 for every caller here,
            // or becomes 0 after an unparsable CALENDAR_ID.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.FAIL;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            List<string> slstCondition, slstPara;
            string sFilter = string.Empty, sCondition2 = string.Empty;
            List<string> slstConditions = null;
            DataSet oDs = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // An empty login is rejected before any query, with the same message used for a
                // null input DataSet. A null login throws instead and ends in the catch.
                if (sLoginName.Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BZL, (int)CEnumerator.Messages.VALIDATE_IN_DATASET_NULL), "",-1,-1,"",  1, null, CEnumerator.MessageType.Error);
                    eReturnCode = CEnumerator.ReturnCode.FAIL;
                    return eReturnCode;
                }
                // Non-positive project IDs are sent to the query as -999999 rather than as given.
                if (iProjectID <= 0)
                {
                    iProjectID = -999999;

                }
                // Both queries go to GetData in one list, and table 0 is read as the project-level
                // result and table 1 as the login-level result, so the order of the two Add calls
                // matters.
                slstConditions = new List<string>();

                slstPara = new List<string>();
                slstPara.Add(sLoginName.ToString());
                slstPara.Add(iProjectID.ToString());
                slstConditions.Add(CSQLManager.GetSQL(CEnumerator.Modules.BZL, (int)CEnumerator.SQLs.BZL_GET_USER_PROJECT_CALENDAR, slstPara));

                slstPara = new List<string>();
                slstPara.Add(sLoginName.ToString());
                slstConditions.Add(CSQLManager.GetSQL(CEnumerator.Modules.BZL, (int)CEnumerator.SQLs.BZL_GET_USER_CALENDAR, slstPara));


                oDs = new DataSet();
                oDs = oDBMgr.GetData(slstConditions, false);

                if ((oDs != null) && (oDs.Tables.Count > 0) && (oDs.Tables[0].Rows.Count > 0))
                {
                    int.TryParse(oDs.Tables[0].Rows[0]["CALENDAR_ID"].ToString(), out iCalendarID);
                }

                // Table 1 is used only when table 0 gave no positive ID: a project calendar 7 wins
                // over a user calendar 3, and with no project row the result is 3.
                if ((iCalendarID <= 0) && (oDs != null) && (oDs.Tables.Count > 1) && (oDs.Tables[1].Rows.Count > 0))
                {
                    int.TryParse(oDs.Tables[1].Rows[0]["CALENDAR_ID"].ToString(), out iCalendarID);
                }

                eReturnCode = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception Ex)
            {
                eReturnCode = CEnumerator.ReturnCode.FAIL;
                slstCondition = new List<string>();
                slstCondition.Add(Ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BZL, (int)CEnumerator.Messages.EXCEPTION_OCCURED, slstCondition), "",-1,-1,"",  1, null, CEnumerator.MessageType.Error);
            }
            finally
            {
                

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiag = null;
                oDBMgr = null;
                slstCondition = null;
                slstPara = null;
                slstConditions = null;
                oDs = null;

            }
            return eReturnCode;
        }

        #endregion

    }
}
