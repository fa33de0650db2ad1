/*
 * Checks due-date input against a working calendar, and builds and checks the input tables for
 * creating a view. ValidateGetDueDate reads a start date, duration, order and login from the first
 * input row. It resolves a calendar ID by falling back from the order to the user to the system
 * configuration, then reports Success only if SQL template 70 returns a row.
 * CalculateStartDateandDuration compares a requested duration with the DURATION that SQL template
 * 71 returns for the start day and, if that is short, carries the remainder into the next day
 * through its ref parameters. Each method logs entry and exit through CDiagnostics, and the three
 * that catch exceptions turn them into messages on moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace PelvaNix
{
    public partial class CUtility
    {
        #region Public Methods
        /// <summary>
        /// See <see cref="CUtility"/> class summary/description.
        /// <para>
        /// This method validates dunue date data.
        /// </para>
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateGetDueDate(DataSet oDsSchemaDueDate, Boolean bForward)
        {
            // Resolves a calendar and confirms that the calendar query returns at least one row
            // for the given start date and direction. bForward picks the operator pair and the
            // sort order passed to that query. Only the ReturnCode leaves the method: the fetched
            // rows are not kept, and every failure is reported as a message on moBaton.
            Wrench_Utilities.CDiagnostics oUDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            // Starts as Failure, so every early return and the catch block report Failure without
            // setting it again.
            Wrench_Shared.CEnumerator.ReturnCode oUReturn = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            DataSet oDs = null;
            DataSet oDsCalendar = null;
            Wrench_Utilities.CDBManager oUdbManager = null;
            List<string> oSqlparams = null;
            List<string> oVariables = null;
            Boolean bIsValid = true;
            // -1 means no calendar has been found yet; the user and system lookups below run only
            // while the ID is still zero or negative.
            int iCalendarId = -1;
            DateTime dgetDate = DateTime.Now;
            decimal dDuration = 0;
            int iOrderID = 0;
            string sSecurityid = string.Empty;

            try
            {
                oUDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);

                // Stops at once if ValidateDataDueDate reports Failure; the finally block still
                // logs the exit.
                if (this.ValidateDataDueDate(oDsSchemaDueDate) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                {
                    return oUReturn;
                }

                // Only the first row is read. A failed parse leaves each out value at its default:
                // DateTime.MinValue for the start date and 0 for the duration and order ID. For
                // example, an empty ORDER_ID skips the order lookup below.
                DateTime.TryParse(oDsSchemaDueDate.Tables[0].Rows[0]["START_DATE"].ToString(), out dgetDate);
                decimal.TryParse(oDsSchemaDueDate.Tables[0].Rows[0]["DURATION"].ToString(), out dDuration);
                int.TryParse(oDsSchemaDueDate.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderID);
                sSecurityid = oDsSchemaDueDate.Tables[0].Rows[0]["LOGIN_NAME"].ToString();

                // A missing or unparsable START_DATE is not a hard stop. It marks the input
                // invalid, but the calendar lookups and the query still run, and the result stays
                // Failure.
                if (dgetDate == DateTime.MinValue)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 61));
                    bIsValid = false;
                }

                oUdbManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // Calendar resolution falls back in a fixed order: the order's CALENDAR_ID from
                // ORDER_MASTER, then the user's from USER_MSTR, then the value from SYS_CONFIG.
                // For example, with ORDER_ID 0 and a non-empty LOGIN_NAME whose user row yields 0,
                // the SYS_CONFIG value is used.
                if (iOrderID > 0)
                {
                    oDsCalendar = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsCalendar, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, iOrderID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    // A Failure from the lookup ends the method with its own message. A success
                    // that leaves the ID at zero or below falls through to the next source.
                    if (oUdbManager.GetFieldValue("ORDER_MASTER", "CALENDAR_ID", ref iCalendarId, oDsCalendar) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.ORDER, 154));
                        return oUReturn;
                    }
                }

                // Skipped when LOGIN_NAME is empty, since there is then no login to filter
                // USER_MSTR by.
                if (iCalendarId <= 0 && sSecurityid.Length>0)
                {
                    oDsCalendar = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsCalendar, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, sSecurityid, Wrench_Shared.CEnumerator.DBManager.DBOperators.EQUAL);
                    if (oUdbManager.GetFieldValue("USER_MSTR", "CALENDAR_ID", ref iCalendarId, oDsCalendar) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.SECURITY, 237));
                        return oUReturn;
                    }
                }
                if (iCalendarId <= 0)
                {
                    oDsCalendar = new DataSet();
                    // Passes no parameter set, so SYS_CONFIG is read without any filter.
                    if (oUdbManager.GetFieldValue("SYS_CONFIG", "CALENDAR_ID", ref iCalendarId, null) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 218));
                        return oUReturn;
                    }
                }

                // If every source leaves the ID at zero or below, the input is marked invalid, yet
                // the query below still runs with that ID.
                if (iCalendarId <= 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 60));
                    bIsValid = false;
                }
                
                if (!bIsValid)
                {
                    oUReturn = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                }

                // The list carries no names, so the SQL template can tell its values apart only by
                // position: start date, calendar ID, two comparison operators, sort direction and
                // duration. Forward and backward fill the same slots, with the operators swapped
                // and the sort reversed.
                oSqlparams = new List<string>();
                if (bForward)
                {
                    // The invariant culture keeps the '/' separator literal, so the date string is
                    // the same whatever the server culture.
                    oSqlparams.Add(Convert.ToDateTime(dgetDate).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                    oSqlparams.Add(iCalendarId.ToString());
                    oSqlparams.Add("<=");
                    oSqlparams.Add(">=");
                    oSqlparams.Add("ASC");
                    oSqlparams.Add(dDuration.ToString());
                }
                else
                {
                    oSqlparams.Add(Convert.ToDateTime(dgetDate).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                    oSqlparams.Add(iCalendarId.ToString());
                    oSqlparams.Add(">=");
                    oSqlparams.Add("<=");
                    oSqlparams.Add("DESC");
                    oSqlparams.Add(dDuration.ToString());
                }

                oDs = new DataSet();
                // Template 70 of the SECURITY bank; only whether it returns a row matters here.
                oDs = oUdbManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.SECURITY, 70, oSqlparams));
                // A null result, no tables or an empty first table all mark the input invalid and
                // add the same message as an unresolved calendar ID.
                if (oDs == null || oDs.Tables.Count == 0 || oDs.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 60));
                    bIsValid = false;
                }

                // Success is set only here, so any invalid flag raised earlier, from the date, the
                // calendar or the query, keeps the result at Failure.
                if (bIsValid)
                {
                    oUReturn = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oEx)
            {
                // An exception becomes a message carrying its text, and the return code stays
                // Failure.
                oVariables = new List<string>();
                oVariables.Add(oEx.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 1, oVariables));
            }
            finally
            {
                // Runs on every exit path, including the early returns, so each Entry log gets a
                // matching Exit.
                oUDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oUDiag = null;
                oSqlparams = null;
                oVariables = null;
            }

            return oUReturn;
        }

        /// <summary>
        /// See <see cref="CUtility"/> class summary/description.
        /// <para>
        /// This method Calculate Startdate and Duration.
        /// </para>
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode CalculateStartDateandDuration(ref DateTime dStartDate, ref decimal dDuration, int iCalanderID)
        {
            // Checks how much of the requested duration fits on the start day and, if not all of
            // it does, moves the remainder to the next day through the ref parameters. For
            // example, a duration of 10 against a day duration of 6 leaves dDuration at 4 and
            // dStartDate one day later at the same time of day. With a day duration of 10 or more,
            // both stay as they were.
            Wrench_Utilities.CDiagnostics oUDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode oUReturn = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            DataSet oDs = null;
            List<string> oSqlparams = null;
            List<string> oVariables = null;
            decimal dCalDuration = 0;

            try
            {
                oUDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);

                TimeSpan oTs = dStartDate.TimeOfDay;
                // A start exactly at midnight, a non-positive duration or a non-positive calendar
                // ID returns Fail without touching either ref value. Fail is a separate code from
                // the Failure returned when an exception is caught.
                if (oTs.TotalSeconds == 0 || dDuration <=0 || iCalanderID <=0)
                {
                    oUReturn = Wrench_Shared.CEnumerator.ReturnCode.Fail;
                    return oUReturn;
                }

                oSqlparams = new List<string>();
                Wrench_Utilities.CDBManager oUdbManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // Template 71 receives the full timestamp, the calendar ID and the bare date, by
                // position and in the invariant culture so the separators do not vary.
                oSqlparams.Add(Convert.ToDateTime(dStartDate).ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                oSqlparams.Add(iCalanderID.ToString());
                oSqlparams.Add(Convert.ToDateTime(dStartDate).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));

                oDs = new DataSet();
                oDs = oUdbManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.SECURITY, 71, oSqlparams));
                // With no row, or with an unparsable DURATION, dCalDuration stays 0. That is below
                // any accepted duration, so the whole duration moves to the next day; for example,
                // 8 stays 8 and the date advances by one day.
                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    decimal.TryParse(oDs.Tables[0].Rows[0]["DURATION"].ToString(), out dCalDuration);
                }

                // The test is strictly less than, so a day duration equal to the request counts as
                // fitting and leaves both values unchanged.
                if (dCalDuration < dDuration)
                {
                    dDuration = dDuration - dCalDuration;
                    dStartDate = dStartDate.AddDays(1);
                }

                // The return code does not say whether the date moved; only the ref values show
                // that.
                oUReturn = Wrench_Shared.CEnumerator.ReturnCode.Success;
            }
            catch (Exception oEx)
            {
                oVariables = new List<string>();
                oVariables.Add(oEx.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 1, oVariables));
            }
            finally
            {
                oUDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oUDiag = null;
            }

            return oUReturn;
        }

        /// <summary>
        /// See <see cref="CUtility"/> class summary/description.
        /// <para>
        /// This method returns input schema that can be used to Create view.
        /// </para>
        /// </summary>
        public DataSet GetSchemaCreateView()
        {
            // Builds an empty input DataSet with three tables: INPUT_MAIN, keyed on PROCESS_ID,
            // then INPUT_CRITERIA_ADD and INPUT_CRITERIA_ADD_KEYVALUE. There is no catch block, so
            // an exception from CTools reaches the caller after the finally block logs the exit.
            Wrench_Utilities.CDiagnostics oUDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            DataTable odt = null;
            DataSet odsSchema = null;

            try
            {
                oUDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                Wrench_Utilities.CTools oUTools = new Wrench_Utilities.CTools(ref moBaton);

                odt = new DataTable();
                odsSchema = new DataSet();

                // These column names must stay in step with sColumnsMain in
                // ValidateDataCreateView, which checks INPUT_MAIN against the same list.
                odt.TableName = "INPUT_MAIN";
                oUTools.AddInputDataColumn(ref odt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true, true);
                oUTools.AddInputDataColumn(ref odt, "VIEW_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true);
                oUTools.AddInputDataColumn(ref odt, "FILE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
                oUTools.AddInputDataColumn(ref odt, "ACCESSIBILITY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
                oUTools.AddInputDataColumn(ref odt, "MODULE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
                oUTools.AddInputDataColumn(ref odt, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
                oUTools.AddInputDataColumn(ref odt, "VIEW_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
                oUTools.AddInputDataColumn(ref odt, "IS_MODULE_DEFAULT", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
                oUTools.AddInputDataColumn(ref odt, "USAGE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
                oUTools.AddInputDataColumn(ref odt, "OBJECT_SUB_CATEGORY", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
                odsSchema.Tables.Add(odt);

                odt = new DataTable();
                odt.TableName = "INPUT_CRITERIA_ADD";
                // No key or DataRelation is set on this table or the next, so nothing in the
                // schema ties their PROCESS_ID values to INPUT_MAIN.
                oUTools.AddInputDataColumn(ref odt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT);
                oUTools.AddInputDataColumn(ref odt, "PROPERTY_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
                oUTools.AddInputDataColumn(ref odt, "OPERATOR", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
                oUTools.AddInputDataColumn(ref odt, "PROPERTY_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true);
                oUTools.AddInputDataColumn(ref odt, "PROPERTY_KEY_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true);
                oUTools.AddInputDataColumn(ref odt, "CONDITION1", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true);
                oUTools.AddInputDataColumn(ref odt, "CONDITION2", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true);
                oUTools.AddInputDataColumn(ref odt, "CONDITION3", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true);
                oUTools.AddInputDataColumn(ref odt, "PROPERTY_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
                oUTools.AddInputDataColumn(ref odt, "SL_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
                oUTools.AddInputDataColumn(ref odt, "RANGE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
                odsSchema.Tables.Add(odt);

                odt = new DataTable();
                odt.TableName = "INPUT_CRITERIA_ADD_KEYVALUE";
                oUTools.AddInputDataColumn(ref odt, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT);
                oUTools.AddInputDataColumn(ref odt, "PROPERTY_KEY_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.VARCHAR, true);
                oUTools.AddInputDataColumn(ref odt, "SL_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.INT, true);
                odsSchema.Tables.Add(odt);

                // With PROCESS_ID as the primary key, the DataTable rejects a row that repeats an
                // existing PROCESS_ID by throwing ConstraintException. It rejects a row with a
                // null PROCESS_ID by throwing NoNullAllowedException.
                odsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oUDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oUDiag = null;
                odt = null;
            }

            return odsSchema;
        }

        /// <summary>
        /// See <see cref="CUtility"/> class summary/description.
        /// <para>
        /// This method validates create view data.
        /// </para>
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateDataCreateView(DataSet oDsInput)
        {
            // Validates only INPUT_MAIN, through CTools.ValidateInputDataTable, and returns
            // Success only when that call returns true. A null DataSet adds a message and returns
            // Failure.
            Wrench_Utilities.CDiagnostics oUDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode oUReturn = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            String sTableMain = string.Empty;
            String sColumnsMain = string.Empty;
            String sReqdColMain = string.Empty;
            List<Wrench_Shared.CMessage> omessageCopy = null;
            List<string> oVariables = null;

            try
            {
                oUDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);

                if (oDsInput != null)
                {
                    // Messages from the table check collect here and are copied onto moBaton in
                    // the finally block, so they reach the caller even if an exception follows.
                    omessageCopy = new List<Wrench_Shared.CMessage>();

                    // An empty DataSet only adds a message here; the INPUT_MAIN check still runs
                    // and decides the result.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 36));
                    }

                    /* Validate the DataTable-'INPUT_MAIN'*/
                    Wrench_Utilities.CTools oUTools = new Wrench_Utilities.CTools(ref moBaton);
                    sTableMain = "INPUT_MAIN";
                    // Every schema column of INPUT_MAIN is listed. FILE_ID, IS_MODULE_DEFAULT,
                    // USAGE and OBJECT_SUB_CATEGORY are left out of the required list in
                    // sReqdColMain.
                    sColumnsMain = "PROCESS_ID,VIEW_NAME,FILE_ID,ACCESSIBILITY,MODULE,OBJECT_TYPE,VIEW_TYPE,IS_MODULE_DEFAULT,USAGE,OBJECT_SUB_CATEGORY";
                    sReqdColMain = "PROCESS_ID,VIEW_NAME,ACCESSIBILITY,MODULE,OBJECT_TYPE,VIEW_TYPE";
                    if (oUTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, ref omessageCopy, ref oDsInput, sTableMain, sColumnsMain, sReqdColMain))
                    {
                        oUReturn = Wrench_Shared.CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 2));
                }
            }
            catch (Exception oEx)
            {
                oVariables = new List<string>();
                oVariables.Add(oEx.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.BIZ_LOGIC, 1, oVariables));
            }
            finally
            {
                // The list stays null when the input DataSet was null, so this guard skips the
                // copy in that case.
                if (omessageCopy != null)
                {
                    if (omessageCopy.Count > 0)
                    {
                        moBaton.Messages.AddRange(omessageCopy);
                    }
                }

                oUDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oUDiag = null;
                omessageCopy = null;
                oVariables = null;
            }

            return oUReturn;
        }
        #endregion Public Methods
    }
}
