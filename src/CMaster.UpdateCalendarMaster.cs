/*
 * Builds one batch of SQL statements for a calendar and runs it with a single ExecuteSQL call. The
 * batch updates the calendar header, writes weekday session statements for each year in the
 * calendar's range, recomputes holiday status over that range, and applies holiday inserts, edits
 * and deletes. Before anything is queued, UpdateCalendarMaster validates the input and reads the
 * stored calendar name. It also reads the stored first day of week when the request leaves it out.
 * Stored holiday dates are looked up while the batch is still being built, so those reads see the
 * rows as they were before this update. The shared moBaton carries the error messages and the
 * client time zone used for every SET clause, and the update is logged only when the batch
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Globalization;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using Wrench_Utilities;
using Wrench_Shared;

namespace PelvaNix
{
   public partial class CMaster
    {
        #region UpdateCalendarMaster
        /// <summary>
        /// Returns Success only when the whole batch ran. A null input, failed validation or no
        /// usable first weekday returns Exception with nothing written, and so does a request that
        /// queues no statements. The first weekday must be known before the week and holiday
        /// statements are built, because statements 3001, 1058 and 1059 all take it as a parameter.
        /// </summary>
        public CEnumerator.ReturnCode UpdateCalendarMaster(Wrench_DataContract.Master.CalendarMaster oCalendarMaster)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // Starts as Exception, so every return before ExecuteSQL reports Exception; the value
            // changes only once the batch is executed.
            CEnumerator.ReturnCode enmReturnCode = CEnumerator.ReturnCode.Exception;
            CDBManager oDBManager = new CDBManager(ref moBaton);
            CUtility oUtility = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet moDataSet = null;
            List<string> masValues = null;
            // Collects every statement in build order. ExecuteSQL receives them all at the end, so
            // nothing reaches the database while this method is still reading stored values.
            List<string> masQry = new List<string>();
            List<string> lstParams = null;
            List<Wrench_DataContract.Master.CalendarMasterWeekDetails> weekDays = new List<Wrench_DataContract.Master.CalendarMasterWeekDetails>();
            // Both stay -1 until set. intFirstDayOfWeek is rejected below 1 when it is read from
            // the table, and that check catches the -1 default.
            int intCalID = -1;
            int intFirstDayOfWeek = -1;
            DateTime from, to, current;
            // Holds a placeholder only; holiday is overwritten by each DATE lookup and is used
            // only when that lookup succeeds.
            DateTime holiday = DateTime.Now;
            string qry = string.Empty, calName = string.Empty, sqlHeader = string.Empty;
            string strWeeks = string.Empty;
          
            #region Try
            try
            {
                // Paired with the End trigger in finally, which also runs on the early returns
                // below.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // A null calendar is reported to moBaton.Messages as an error and returns
                // Exception before any lookup.
                if (oCalendarMaster == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 2, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Exception, null);
                    return enmReturnCode;
                }

                //validate the object
                else if (ValidateUpdateCalendarMaster(oCalendarMaster) != CEnumerator.ReturnCode.Success)
                {
                    // Validation adds its own messages; any result other than Success ends the
                    // method with Exception.
                    return enmReturnCode;
                }


                else
                {

                    // The header and its calendar id must be present; a null one throws here, and
                    // the catch block turns that into an error message with Exception returned.
                    intCalID = (int)oCalendarMaster.calendarMasterHeader.CALENDAR_ID;


                    //Get the Calendar name
                    moDataSet = new DataSet();
                    // The stored name is read before any statement is queued, so the closing log
                    // entry names the calendar as it was before this update, even when
                    // CALENDAR_NAME is changed here.
                    CSQLManager.MakeParm(ref moDataSet, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.INTEGER, intCalID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    oDBManager.GetFieldValue("CALENDAR_MASTER", "CALENDAR_NAME", ref calName, moDataSet);



                    //header
                    #region Calendar Header
                    moDataSet = new DataSet();
                    // Each header field becomes a SET parameter only when supplied, and an omitted
                    // field keeps its stored value. WEEK_STARTS_ON is sent as a string, while
                    // WEEK_TYPE goes as an integer and the hour totals as decimals.
                    if(oCalendarMaster.calendarMasterHeader.CALENDAR_NAME != null)
                        CSQLManager.MakeParm(ref moDataSet, "CALENDAR_NAME", CEnumerator.DBManager.DataTypes.STRING, oCalendarMaster.calendarMasterHeader.CALENDAR_NAME.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    if (oCalendarMaster.calendarMasterHeader.WEEK_STARTS_ON.HasValue)
                        CSQLManager.MakeParm(ref moDataSet, "WEEK_STARTS_ON", CEnumerator.DBManager.DataTypes.STRING, oCalendarMaster.calendarMasterHeader.WEEK_STARTS_ON.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    if (oCalendarMaster.calendarMasterHeader.HOURS_DAY != null)
                        CSQLManager.MakeParm(ref moDataSet, "HOURS_DAY", CEnumerator.DBManager.DataTypes.DECIMAL, oCalendarMaster.calendarMasterHeader.HOURS_DAY.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    if (oCalendarMaster.calendarMasterHeader.HOURS_WEEK != null)
                        CSQLManager.MakeParm(ref moDataSet, "HOURS_WEEK", CEnumerator.DBManager.DataTypes.DECIMAL, oCalendarMaster.calendarMasterHeader.HOURS_WEEK.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    if (oCalendarMaster.calendarMasterHeader.HOURS_MONTH != null)
                        CSQLManager.MakeParm(ref moDataSet, "HOURS_MONTH", CEnumerator.DBManager.DataTypes.DECIMAL, oCalendarMaster.calendarMasterHeader.HOURS_MONTH.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    if (oCalendarMaster.calendarMasterHeader.WEEK_TYPE != null)
                        CSQLManager.MakeParm(ref moDataSet, "WEEK_TYPE", CEnumerator.DBManager.DataTypes.INTEGER, oCalendarMaster.calendarMasterHeader.WEEK_TYPE.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                    // Statement 1021 is queued only if at least one header field was supplied; it
                    // takes the SET clause first and the calendar id second.
                    if (moDataSet != null && moDataSet.Tables.Count > 0 && moDataSet.Tables[0].Rows.Count > 0)
                    {
                        masValues = new List<string>();
                        masValues.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataSet));
                        masValues.Add(intCalID.ToString());

                        masQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 1021, masValues));
                    }

                    #endregion
                   
                    // The first day of week comes from the request when given; otherwise it is
                    // read from the stored row.
                    if (oCalendarMaster.calendarMasterHeader.WEEK_STARTS_ON.HasValue)
                    {
                        intFirstDayOfWeek = (int)oCalendarMaster.calendarMasterHeader.WEEK_STARTS_ON;
                        
                    }
                    else
                    {
                        moDataSet = new DataSet();
                        CSQLManager.MakeParm(ref moDataSet, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.INTEGER, ((int)oCalendarMaster.calendarMasterHeader.CALENDAR_ID).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                        // A failed read, or a stored value below 1, stops the method with message
                        // 415 and Exception. No statement has run at this point, so nothing is
                        // written.
                        if (oDBManager.GetFieldValue("CALENDAR_MASTER", "WEEK_STARTS_ON", ref intFirstDayOfWeek, moDataSet) != CEnumerator.ReturnCode.Success || intFirstDayOfWeek<1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 415, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Exception, null);
                            return enmReturnCode;
                        }
                    }


                    #region WEEK

                    // The weekday statements, the year-wide reset 3001 and the update 1058 are
                    // queued only when week details are supplied. Without week details the holiday
                    // block below still runs.
                    if (oCalendarMaster.calendarMasterWeekDetails != null && oCalendarMaster.calendarMasterWeekDetails.Count() > 0)
                    {
                        // Both ends of the range must be set, or the cast throws. They are widened
                        // to the first day of the first year and the last day of the last year.
                        from = (DateTime)oCalendarMaster.calendarMasterHeader.CALENDAR_YEAR_FROM;
                        to = (DateTime)oCalendarMaster.calendarMasterHeader.CALENDAR_YEAR_TO;
                        from = new DateTime(from.Year, 1, 1);
                        to = new DateTime(to.Year, 12, 31);

                        // The loop makes one pass per year, and current is always the first of
                        // January. For a from year Y and a to year Y+1, current takes Y and then
                        // Y+1; the next step passes the last day of Y+1, so there are two passes.
                        for (current = from; current <= to; current = current.AddYears(1))
                        {
                            // WD runs from the integer value of SUNDAY through 7, and each value
                            // is matched against WEEK_ID in the supplied details.
                            for (int WD = (int)CEnumerator.Calendar.Weekdays.SUNDAY; WD < 8; WD++)
                            {
                                //'Week headers
                                weekDays = oCalendarMaster.calendarMasterWeekDetails.Where(x => x.WEEK_ID == WD).ToList();

                                // Only the first detail with a given WEEK_ID is used, so
                                // duplicates are ignored. A weekday with no detail gets no
                                // statement for that year.
                                if (weekDays.Count > 0)
                                {
                                    moDataSet = new DataSet();
                                    // DAY_STATUS and WEEK_NAME are always set. WEEK_NAME stores
                                    // the Weekdays enum name for WEEK_ID, so renaming an enum
                                    // member changes what is written.
                                    CSQLManager.MakeParm(ref moDataSet, "DAY_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, weekDays[0].DAY_STATUS.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                    CSQLManager.MakeParm(ref moDataSet, "WEEK_NAME", CEnumerator.DBManager.DataTypes.STRING, ((CEnumerator.Calendar.Weekdays)weekDays[0].WEEK_ID).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                                    // A session is written only when its FROM is present, and its
                                    // TO is handled inside the same check. A MinValue time is sent
                                    // as an empty DATETIME value. Otherwise the date part is the
                                    // current year's first of January in en-US yyyy/MMM/dd form
                                    // and the time part is the session's HH:mm:ss. For a 09:30
                                    // start that gives the year followed by /Jan/01 09:30:00,
                                    // which is parsed back with Convert.ToDateTime and passed as
                                    // its string.
                                    if (weekDays[0].SESSION1_FROM != null)
                                    {
                                        if (weekDays[0].SESSION1_FROM.ToString().Length > 0)
                                        {
                                            if (weekDays[0].SESSION1_FROM == DateTime.MinValue)
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION1_FROM", CEnumerator.DBManager.DataTypes.DATETIME, "", CEnumerator.DBManager.DBOperators.EQUALTO);
                                            else
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION1_FROM", CEnumerator.DBManager.DataTypes.DATETIME, Convert.ToDateTime(current.ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US"))+' '+ Convert.ToDateTime(weekDays[0].SESSION1_FROM).ToString("HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"))).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                                            if (weekDays[0].SESSION1_TO == DateTime.MinValue)
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION1_TO", CEnumerator.DBManager.DataTypes.DATETIME, "", CEnumerator.DBManager.DBOperators.EQUALTO);
                                            else
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION1_TO", CEnumerator.DBManager.DataTypes.DATETIME, Convert.ToDateTime(current.ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")) + ' ' + Convert.ToDateTime(weekDays[0].SESSION1_TO).ToString("HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"))).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                        }
                                    }
                                    // Sessions 2 to 5 follow the same rules as session 1, each
                                    // guarded by its own FROM value.
                                    if (weekDays[0].SESSION2_FROM != null)
                                    {
                                        if (weekDays[0].SESSION2_FROM.ToString().Length > 0)
                                        {
                                            if (weekDays[0].SESSION2_FROM == DateTime.MinValue)
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION2_FROM", CEnumerator.DBManager.DataTypes.DATETIME, "", CEnumerator.DBManager.DBOperators.EQUALTO);
                                            else
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION2_FROM", CEnumerator.DBManager.DataTypes.DATETIME, Convert.ToDateTime(current.ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")) + ' ' + Convert.ToDateTime(weekDays[0].SESSION2_FROM).ToString("HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"))).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                                            if (weekDays[0].SESSION2_TO == DateTime.MinValue)
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION2_TO", CEnumerator.DBManager.DataTypes.DATETIME, "", CEnumerator.DBManager.DBOperators.EQUALTO);
                                            else
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION2_TO", CEnumerator.DBManager.DataTypes.DATETIME, Convert.ToDateTime(current.ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")) + ' ' + Convert.ToDateTime(weekDays[0].SESSION2_TO).ToString("HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"))).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                                        }
                                    }
                                    if (weekDays[0].SESSION3_FROM != null)
                                    {
                                        if (weekDays[0].SESSION3_FROM.ToString().Length > 0)
                                        {
                                            if (weekDays[0].SESSION3_FROM == DateTime.MinValue)
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION3_FROM", CEnumerator.DBManager.DataTypes.DATETIME, "", CEnumerator.DBManager.DBOperators.EQUALTO);
                                            else
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION3_FROM", CEnumerator.DBManager.DataTypes.DATETIME, Convert.ToDateTime(current.ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")) + ' ' + Convert.ToDateTime(weekDays[0].SESSION3_FROM).ToString("HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"))).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                                            if (weekDays[0].SESSION3_TO == DateTime.MinValue)
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION3_TO", CEnumerator.DBManager.DataTypes.DATETIME, "", CEnumerator.DBManager.DBOperators.EQUALTO);
                                            else
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION3_TO", CEnumerator.DBManager.DataTypes.DATETIME, Convert.ToDateTime(current.ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")) + ' ' + Convert.ToDateTime(weekDays[0].SESSION3_TO).ToString("HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"))).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                        }
                                    }
                                    if (weekDays[0].SESSION4_FROM != null)
                                    {
                                        if (weekDays[0].SESSION4_FROM.ToString().Length > 0)
                                        {
                                            if (weekDays[0].SESSION4_FROM == DateTime.MinValue)
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION4_FROM", CEnumerator.DBManager.DataTypes.DATETIME, "", CEnumerator.DBManager.DBOperators.EQUALTO);
                                            else
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION4_FROM", CEnumerator.DBManager.DataTypes.DATETIME, Convert.ToDateTime(current.ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")) + ' ' + Convert.ToDateTime(weekDays[0].SESSION4_FROM).ToString("HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"))).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                                            if (weekDays[0].SESSION4_TO == DateTime.MinValue)
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION4_TO", CEnumerator.DBManager.DataTypes.DATETIME, "", CEnumerator.DBManager.DBOperators.EQUALTO);
                                            else
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION4_TO", CEnumerator.DBManager.DataTypes.DATETIME, Convert.ToDateTime(current.ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")) + ' ' + Convert.ToDateTime(weekDays[0].SESSION4_TO).ToString("HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"))).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                        }
                                    }
                                    if (weekDays[0].SESSION5_FROM != null)
                                    {
                                        if (weekDays[0].SESSION5_FROM.ToString().Length > 0)
                                        {
                                            if (weekDays[0].SESSION5_FROM == DateTime.MinValue)
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION5_FROM", CEnumerator.DBManager.DataTypes.DATETIME, "", CEnumerator.DBManager.DBOperators.EQUALTO);
                                            else
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION5_FROM", CEnumerator.DBManager.DataTypes.DATETIME, Convert.ToDateTime(current.ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")) + ' ' + Convert.ToDateTime(weekDays[0].SESSION5_FROM).ToString("HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"))).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                                            if (weekDays[0].SESSION5_TO == DateTime.MinValue)
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION5_TO", CEnumerator.DBManager.DataTypes.DATETIME, "", CEnumerator.DBManager.DBOperators.EQUALTO);
                                            else
                                                CSQLManager.MakeParm(ref moDataSet, "SESSION5_TO", CEnumerator.DBManager.DataTypes.DATETIME, Convert.ToDateTime(current.ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")) + ' ' + Convert.ToDateTime(weekDays[0].SESSION5_TO).ToString("HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"))).ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                        }
                                    }


                                    // The SET clause is taken before the key fields are added. As
                                    // a result, CALENDAR_ID, WEEK_ID and WEEK_YEAR appear only in
                                    // the WEEK_CALENDAR statement built from the same parameter
                                    // set, not in the SET list. Moving the three MakeParm calls
                                    // above GetSetStatement would put the keys into the SET
                                    // clause.
                                    if (moDataSet != null && moDataSet.Tables.Count > 0 && moDataSet.Tables[0].Rows.Count > 0)
                                    {
                                        sqlHeader = CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataSet);
                                        CSQLManager.MakeParm(ref moDataSet, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.INTEGER, intCalID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                        CSQLManager.MakeParm(ref moDataSet, "WEEK_ID", CEnumerator.DBManager.DataTypes.INTEGER, weekDays[0].WEEK_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                        CSQLManager.MakeParm(ref moDataSet, "WEEK_YEAR", CEnumerator.DBManager.DataTypes.INTEGER, current.Year.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                        // Single quotes in the generated WEEK_CALENDAR statement
                                        // are replaced by the marker text before the statement is
                                        // passed as a parameter of statement 3010.
                                        strWeeks = CSQLManager.GetSQL("WEEK_CALENDAR", moDataSet).Replace("'", "*_NCS_SINGLE_QUOTES_*");

                                        //Perform update
                                        masValues = new List<string>();
                                        qry = string.Empty;

                                        // Statement 3010 takes, in order, the calendar id, the
                                        // weekday id, the year, the SET clause and the
                                        // WEEK_CALENDAR statement.
                                        masValues.Add(intCalID.ToString());
                                        masValues.Add(weekDays[0].WEEK_ID.ToString());
                                        masValues.Add(current.Year.ToString());
                                        masValues.Add(sqlHeader);
                                        masValues.Add(strWeeks);
                                        qry = CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 3010, masValues);
                                        masQry.Add(qry);
                                    }
                                }
                            }
                        }

                        //Reset all the holidays for this calendar!!
                        lstParams = new List<string>();
                        // The year range in yyyy/MMM/dd form, the first day of week and the
                        // calendar id go to statement 3001, and again in the same order to
                        // statement 1058. 3001 sits before 1058 in the batch, and both come after
                        // every 3010 statement.
                        lstParams.Add(from.ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                        lstParams.Add(to.ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                        lstParams.Add(intFirstDayOfWeek.ToString());
                        lstParams.Add(intCalID.ToString());
                        masQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 3001, lstParams));

                        //update all relevant holidays.
                        lstParams = new List<string>();
                        lstParams.Add(from.ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                        lstParams.Add(to.ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                        lstParams.Add(intFirstDayOfWeek.ToString());
                        lstParams.Add(intCalID.ToString());
                        masQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 1058, lstParams));
                    }


                    #endregion

                    #region Holidays

                    // Holiday entries are handled in list order by OPERATION_ID: 0 inserts, 1
                    // edits, 2 deletes, and any other value is skipped.
                    if (oCalendarMaster.calendarHolidayDetails != null)
                    {


                        if (oCalendarMaster.calendarHolidayDetails.Count > 0)
                        {
                            for (int i = 0; i < oCalendarMaster.calendarHolidayDetails.Count; i++)
                            {
                                //new
                                if (oCalendarMaster.calendarHolidayDetails[i].OPERATION_ID == 0)
                                {

                                    lstParams = new List<string>();
                                    // A new id is taken from GetNextId for each inserted holiday
                                    // while the batch is being built. Statement 3002 receives the
                                    // id, the calendar id, the date in yyyy/MMM/dd form and the
                                    // description passed through CompileSQL.
                                    lstParams.Add(GetNextId(CEnumerator.Masters.Identifiers.HOLIDAY_CALENDER, 1).ToString());
                                    lstParams.Add(intCalID.ToString());
                                    lstParams.Add(((DateTime)oCalendarMaster.calendarHolidayDetails[i].HOLIDAY_DATE).ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                                    lstParams.Add(oTools.CompileSQL(oCalendarMaster.calendarHolidayDetails[i].DESCRIPTION));

                                    masQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 3002, lstParams));

                                    moDataSet = new DataSet();
                                    // The new holiday date is then marked DAY_STATUS No through
                                    // statement 1060; the "d" format writes the enum's numeric
                                    // value.
                                    CSQLManager.MakeParm(ref moDataSet, "DAY_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, CEnumerator.YesNo.No.ToString("d"), CEnumerator.DBManager.DBOperators.EQUALTO);

                                    lstParams = new List<string>();
                                    lstParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataSet));
                                    lstParams.Add(intCalID.ToString());
                                    lstParams.Add(((DateTime)oCalendarMaster.calendarHolidayDetails[i].HOLIDAY_DATE).ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")));

                                    masQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 1060, lstParams));
                                }
                                else if (oCalendarMaster.calendarHolidayDetails[i].OPERATION_ID == 1)
                                {
                                    //update
                                    moDataSet = new DataSet();
                                    // An edit needs HOLIDAY_DATE and DESCRIPTION. A null
                                    // DESCRIPTION throws at ToString and a null date throws at the
                                    // cast, and both end in the catch block. Statement 1059 gets
                                    // the SET clause, the holiday id, the new date and the first
                                    // day of week.
                                    CSQLManager.MakeParm(ref moDataSet, "DATE", CEnumerator.DBManager.DataTypes.DATETIME, oCalendarMaster.calendarHolidayDetails[i].HOLIDAY_DATE.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                    CSQLManager.MakeParm(ref moDataSet, "DESCRIPTION", CEnumerator.DBManager.DataTypes.STRING, oCalendarMaster.calendarHolidayDetails[i].DESCRIPTION.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                                    lstParams = new List<string>();
                                    lstParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataSet));
                                    lstParams.Add(oCalendarMaster.calendarHolidayDetails[i].HOLIDAY_ID.ToString());
                                    lstParams.Add(((DateTime)oCalendarMaster.calendarHolidayDetails[i].HOLIDAY_DATE).ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                                    lstParams.Add(intFirstDayOfWeek.ToString());

                                    masQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 1059, lstParams));

                                    moDataSet = new DataSet();
                                    // The edited date is marked DAY_STATUS No in the same way as
                                    // an inserted one.
                                    CSQLManager.MakeParm(ref moDataSet, "DAY_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, CEnumerator.YesNo.No.ToString("d"), CEnumerator.DBManager.DBOperators.EQUALTO);

                                    lstParams = new List<string>();
                                    lstParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataSet));
                                    lstParams.Add(intCalID.ToString());
                                    lstParams.Add(((DateTime)oCalendarMaster.calendarHolidayDetails[i].HOLIDAY_DATE).ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                                    masQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 1060, lstParams));

                                    //Update WEEK_CALENDAR so the previous holiday date is a working day
                                    moDataSet = new DataSet();
                                    CSQLManager.MakeParm(ref moDataSet, "HOLIDAY_ID", CEnumerator.DBManager.DataTypes.INTEGER, oCalendarMaster.calendarHolidayDetails[i].HOLIDAY_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);
                                    // This read runs while statement 1059 is still only queued, so
                                    // it returns the stored date from before the edit. If that old
                                    // date differs from the new one, the old date is set back to
                                    // DAY_STATUS Yes. If the read fails or the dates match,
                                    // nothing more is queued.
                                    if (oDBManager.GetFieldValue("HOLIDAY_CALENDER", "DATE", ref holiday, moDataSet) == CEnumerator.ReturnCode.Success && holiday.Date != ((DateTime)oCalendarMaster.calendarHolidayDetails[i].HOLIDAY_DATE).Date)
                                    {
                                        moDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref moDataSet, "DAY_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, CEnumerator.YesNo.Yes.ToString("d"), CEnumerator.DBManager.DBOperators.EQUALTO);

                                        lstParams = new List<string>();
                                        lstParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataSet));
                                        lstParams.Add(intCalID.ToString());
                                        lstParams.Add(holiday.ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")));
                                        masQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 1060, lstParams));
                                    }
                                }
                                //delete
                                else if (oCalendarMaster.calendarHolidayDetails[i].OPERATION_ID == 2)
                                {
                                    // Statement 2129 takes the calendar id first and the holiday
                                    // id second.
                                    lstParams = new List<string>();
                                    lstParams.Add(intCalID.ToString());
                                    lstParams.Add(oCalendarMaster.calendarHolidayDetails[i].HOLIDAY_ID.ToString());


                                    masQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 2129, lstParams));

                                    //Update WEEK_CALENDAR to be a working day
                                    moDataSet = new DataSet();
                                    CSQLManager.MakeParm(ref moDataSet, "HOLIDAY_ID", CEnumerator.DBManager.DataTypes.INTEGER, oCalendarMaster.calendarHolidayDetails[i].HOLIDAY_ID.ToString(), CEnumerator.DBManager.DBOperators.EQUALTO);

                                    // The holiday row still exists when this read runs, because
                                    // 2129 is only queued, so its stored date is found and set to
                                    // DAY_STATUS Yes. If the read fails, the delete stays queued
                                    // but no day status changes.
                                    if (oDBManager.GetFieldValue("HOLIDAY_CALENDER", "DATE", ref holiday, moDataSet) == CEnumerator.ReturnCode.Success)
                                    {
                                        moDataSet = new DataSet();
                                        CSQLManager.MakeParm(ref moDataSet, "DAY_STATUS", CEnumerator.DBManager.DataTypes.INTEGER, CEnumerator.YesNo.Yes.ToString("d"), CEnumerator.DBManager.DBOperators.EQUALTO);

                                        lstParams = new List<string>();
                                        lstParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDataSet));
                                        lstParams.Add(intCalID.ToString());
                                        lstParams.Add(holiday.ToString("yyyy/MMM/dd", CultureInfo.CreateSpecificCulture("en-US")));

                                        masQry.Add(CSQLManager.GetSQL(CEnumerator.Modules.MASTER, 1060, lstParams));

                                    }
                                }
                            }
                        }

                    }
                    #endregion

                    // When nothing was queued, ExecuteSQL is not called and enmReturnCode stays
                    // Exception. A request with no header fields, no week details and no holiday
                    // entries therefore returns Exception without logging.
                    if (masQry.Count > 0)
                    {
                        enmReturnCode = (CEnumerator.ReturnCode)oDBManager.ExecuteSQL(masQry);
                    }

                    if (enmReturnCode == CEnumerator.ReturnCode.Success)
                    {
                        // Logging happens only after the batch succeeds, and it uses the name read
                        // before the update.
                        LogOperation(CEnumerator.Masters.Operations.UPDATE, 78, intCalID, "Calendar Master "+calName+" has been updated");

                        enmReturnCode = CEnumerator.ReturnCode.Success;
                    }

                }


            }
            #endregion
            #region Catch
            catch (Exception ex)
            {

                // The exception is reported as a message and is not rethrown. enmReturnCode keeps
                // its last value: Exception if the throw came before ExecuteSQL, but the batch
                // result if it came afterwards, for example from LogOperation. In that case a
                // committed update may still return Success.
                lstParams = new List<string>();
                lstParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MASTER, 1, lstParams, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Exception, null);
                

            }
            #endregion
            #region Finally
            finally
            {
                // The End trigger runs on every path out of the try block, including the early
                // returns.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiag = null;
                oDBManager = null;
                moDataSet = null;
                masValues = null;
                masQry = null;
                oTools = null;
                weekDays = null;
            }
            #endregion

            return enmReturnCode;
        }
        #endregion
    }
}
