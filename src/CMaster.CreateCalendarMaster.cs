/*
 * Creates a new calendar master record by copying chosen settings from an existing source
 * calendar. CreateCalendarMaster checks the input, calls ValidateCreateCalendarMaster, takes a new
 * id from GetNextId and reads the source calendar's row. It then builds a list of SQL statements:
 * the new CALENDAR_MASTER row and, depending on copy flags, statements that copy holidays and
 * working time from the source id to the new id. ExecuteSQL runs that list. Both methods share
 * moBaton, passed by ref to every helper, and report each failure by adding a message to
 * moBaton.Messages and returning Unsuccess.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CMaster
    {
        //---------------------------
        // CREATE CALENDAR MASTER
        //---------------------------
        public CEnumerator.ReturnCode CreateCalendarMaster(Wrench_DataContract.Master.CalendarMaster oCalendarMaster)
        {
            //--------------------------------------------------------------------
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.Unsuccess;
            // Every exit path returns iRetCode, which starts as Unsuccess and becomes Success only
            // once ExecuteSQL reports it.
            const CEnumerator.Objects iObject = CEnumerator.Objects.Master;
            int iProcessId = 78; // Create Calendar Master
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager DBManager = new CDBManager(ref moBaton);
            CUtility oUtil = new CUtility(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            DataSet oDSTemp = null;
            DataSet oNextIdDS = null;
            List<string> oParameters = null;
            List<string> sSQLList = null;
            List<string> sParms = null;
            List<Wrench_DataContract.Master.CalendarMasterWeekDetails> oCalendarMasterWeekDetailsList = new List<Wrench_DataContract.Master.CalendarMasterWeekDetails>();
            int iNewID = -1;
            DateTime tTimestamp = DateTime.Now;
            DateTime? tRefDate = DateTime.Now;
            string sSQL = string.Empty;
            //--------------------------------------------------------------------

            try
            {
                // The try wraps all work, so the Leave diagnosis in finally pairs with this Enter
                // even on the early returns below.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Checked here so that no id is generated and no query runs for a null request.
                if (oCalendarMaster == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 2, null, 1), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unsuccess);
                    return iRetCode;
                }

                // Check validation
                if (ValidateCreateCalendarMaster(oCalendarMaster) == CEnumerator.ReturnCode.Unsuccess) return iRetCode;

                // Generate New ID
                iNewID = GetNextId(CEnumerator.Masters.Identifiers.CalendarId, 1);

                // Get Data from copy from calendar
                sParms = new List<string>();
                // Statement 130 of the Master module is filled with the source calendar id. Its
                // first row supplies the hours and week-start values when those are copied.
                sParms.Add(oCalendarMaster.calendarMasterHeader.CREATE_FROM_CALENDAR_ID.Value.ToString());
                oDSTemp = DBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Master, 130, sParms));

                // A missing or empty result stops creation with message 415, even though
                // validation already found the id by row count.
                if (oDSTemp == null || oDSTemp.Tables.Count == 0 || oDSTemp.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 415, null, 1), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unsuccess);
                    return iRetCode;
                }

                // Create DataSet
                oNextIdDS = new DataSet();
                // oNextIdDS holds one parameter row per column of the new header row, all using
                // EqualTo. CSQLManager.GetSQL turns these rows into the statement below.
                CSQLManager.MakeParm(ref oNextIdDS, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.DBInteger, iNewID.ToString(),
                    CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref oNextIdDS, "CALENDAR_NAME", CEnumerator.DBManager.DataTypes.DBString, oCalendarMaster.calendarMasterHeader.CALENDAR_NAME.ToString(),
                    CEnumerator.DBManager.DBOperators.EqualTo);

                // Only a flag value of exactly 1 copies the source hours. Null, 0 or any other
                // value falls through to the fixed defaults. For example, a flag of 2 gives
                // HOURS_DAY 8, HOURS_WEEK 40 and HOURS_MONTH 200.
                if (oCalendarMaster.calendarMasterHeader.COPY_WORKINGTIME_FROM_CALENDAR_ID != null && oCalendarMaster.calendarMasterHeader.COPY_WORKINGTIME_FROM_CALENDAR_ID == 1)
                {
                    // The source values are passed as strings taken from the first row of the
                    // statement 130 result.
                    CSQLManager.MakeParm(ref oNextIdDS, "HOURS_DAY", CEnumerator.DBManager.DataTypes.DBDecimal, oDSTemp.Tables[0].Rows[0]["HOURS_DAY"].ToString(),
                        CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oNextIdDS, "HOURS_WEEK", CEnumerator.DBManager.DataTypes.DBDecimal, oDSTemp.Tables[0].Rows[0]["HOURS_WEEK"].ToString(),
                        CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oNextIdDS, "HOURS_MONTH", CEnumerator.DBManager.DataTypes.DBDecimal, oDSTemp.Tables[0].Rows[0]["HOURS_MONTH"].ToString(),
                        CEnumerator.DBManager.DBOperators.EqualTo);
                }
                else
                {
                    CSQLManager.MakeParm(ref oNextIdDS, "HOURS_DAY", CEnumerator.DBManager.DataTypes.DBDecimal, "8",
                    CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oNextIdDS, "HOURS_WEEK", CEnumerator.DBManager.DataTypes.DBDecimal, "40",
                        CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oNextIdDS, "HOURS_MONTH", CEnumerator.DBManager.DataTypes.DBDecimal, "200",
                        CEnumerator.DBManager.DBOperators.EqualTo);
                }

                // The same exactly-1 rule applies: a flag of 1 copies the source WEEK_STARTS_ON,
                // and anything else writes 2.
                if (oCalendarMaster.calendarMasterHeader.COPY_WEEKSTARTS_FROM_CALENDAR_ID != null && oCalendarMaster.calendarMasterHeader.COPY_WEEKSTARTS_FROM_CALENDAR_ID == 1)
                {
                    CSQLManager.MakeParm(ref oNextIdDS, "WEEK_STARTS_ON", CEnumerator.DBManager.DataTypes.DBInteger, oDSTemp.Tables[0].Rows[0]["WEEK_STARTS_ON"].ToString(),
                        CEnumerator.DBManager.DBOperators.EqualTo);
                }
                else
                {
                    CSQLManager.MakeParm(ref oNextIdDS, "WEEK_STARTS_ON", CEnumerator.DBManager.DataTypes.DBInteger, "2",
                        CEnumerator.DBManager.DBOperators.EqualTo);
                }

                // WEEK_TYPE is stored as 1 only when the request holds 1. Null or any other
                // number, such as 3, is stored as 0.
                if (oCalendarMaster.calendarMasterHeader.WEEK_TYPE != null && oCalendarMaster.calendarMasterHeader.WEEK_TYPE == 1)
                {
                    CSQLManager.MakeParm(ref oNextIdDS, "WEEK_TYPE", CEnumerator.DBManager.DataTypes.DBInteger, "1",
                        CEnumerator.DBManager.DBOperators.EqualTo);
                }
                else
                {
                    CSQLManager.MakeParm(ref oNextIdDS, "WEEK_TYPE", CEnumerator.DBManager.DataTypes.DBInteger, "0",
                        CEnumerator.DBManager.DBOperators.EqualTo);
                }

                // Build SQL
                sSQLList = new List<string>();
                // The header statement is added first, ahead of the holiday and working-time
                // statements, so it is the first entry handed to ExecuteSQL.
                sSQLList.Add(CSQLManager.GetSQL("CALENDAR_MASTER", oNextIdDS));

                // Prepare Parms
                sParms = new List<string>();
                // This fresh list replaces the one used for statement 130. Statements 3007, 3008
                // and 3009 all take the same two parameters in this order: the source calendar id,
                // then the new id.
                sParms.Add(oCalendarMaster.calendarMasterHeader.CREATE_FROM_CALENDAR_ID.Value.ToString());
                sParms.Add(iNewID.ToString());

                // Holidays are copied by two statements, 3007 then 3008, and only when the holiday
                // flag is exactly 1.
                if (oCalendarMaster.calendarMasterHeader.COPY_HOLIDAY_FROM_CALENDAR_ID != null && oCalendarMaster.calendarMasterHeader.COPY_HOLIDAY_FROM_CALENDAR_ID == 1)
                {
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 3007, sParms));
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 3008, sParms));
                }

                // The working-time flag controls both the copied header hours above and this extra
                // statement 3009.
                if (oCalendarMaster.calendarMasterHeader.COPY_WORKINGTIME_FROM_CALENDAR_ID != null && oCalendarMaster.calendarMasterHeader.COPY_WORKINGTIME_FROM_CALENDAR_ID == 1)
                {
                    sSQLList.Add(CSQLManager.GetSQL(CEnumerator.Modules.Master, 3009, sParms));
                }

                if(sSQLList.Count > 0)
                {
                    // All collected statements go to ExecuteSQL in one call, and its return code
                    // becomes the method's result.
                    iRetCode = DBManager.ExecuteSQL(sSQLList);
                }

                if(iRetCode == CEnumerator.ReturnCode.Success)
                {
                    // The new id is written back into the caller's header object, so the caller
                    // can read it after a successful call.
                    oCalendarMaster.calendarMasterHeader.CALENDAR_ID = iNewID;
                    // The log entry uses operation type Create and process 78, the same value as
                    // iProcessId. The calendar name goes into the log text.
                    LogOperation(CEnumerator.Masters.Operations.Operation_Create, 78, iNewID, "Calendar Master " + oCalendarMaster.calendarMasterHeader.CALENDAR_NAME + " has been created");
                    iRetCode = CEnumerator.ReturnCode.Success;
                }
            }

            catch (Exception ex)
            {
                // Any exception is reported as message 1, with the exception text as its only
                // parameter. iRetCode keeps whatever value it held when the exception was thrown.
                oParameters = new List<string>();
                oParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, oParameters, 1), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unsuccess);
            }

            finally
            {
                // The finally block runs on every path, including the early returns inside try, so
                // the Leave diagnosis is always recorded.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
                oDiag = null;
                DBManager = null;
                oNextIdDS = null;
                oParameters = null;
                sSQLList = null;
                sParms = null;
            }
            return iRetCode;
        }

        //---------------------------
        // VALIDATE CREATE CALENDAR MASTER
        //---------------------------
        private CEnumerator.ReturnCode ValidateCreateCalendarMaster(Wrench_DataContract.Master.CalendarMaster oCalendarMaster)
        {
            //--------------------------------------------------------------------
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.Unsuccess;
            // Validates a create request in four stages: required fields, security, header
            // presence, then calendar name and source calendar. The first three stages return at
            // once. The last stage collects its failures in bIsSuccess.
            const CEnumerator.Objects iObject = CEnumerator.Objects.Master;
            int iProcessId = 78; // Create Calendar Master
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager DBManager = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CSecurity oSecurity = new CSecurity(ref moBaton);
            DataSet oDSTemp = new DataSet();
            DataSet oDS = new DataSet();
            DataSet oProcessDS = new DataSet();
            DataSet oExceptionDS = new DataSet();
            DataSet oPairDS = new DataSet();
            List<string> oParameters = null;
            List<CMessage> oRequireFields = new List<CMessage>();
            string sDigitValidation = string.Empty;
            bool bIsSuccess = true;
            //--------------------------------------------------------------------

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Require field package
                if (oTools.ValidateInputData<Wrench_DataContract.Master.CalendarMaster>(oCalendarMaster, ref oRequireFields) == false)
                {
                    if (oRequireFields != null && oRequireFields.Count > 0)
                    {
                        moBaton.Messages.AddRange(oRequireFields);
                    }
                    return iRetCode;
                }

                // Check security
                CSecurity oCSecurity = new CSecurity(ref moBaton);
                // The SEC_CREATECALENDAR right is checked for the current login name under process
                // 78. Any result other than Authorized returns Unsuccess, and this method adds no
                // message of its own.
                if (oCSecurity.CheckSecurity<CEnumerator.Masters.Security>(CEnumerator.Objects.Master, 78, CEnumerator.Masters.Security.SEC_CREATECALENDAR, moBaton.msLoginName, false) != CEnumerator.SecurityAccess.Authorized)
                {
                    return iRetCode;
                }

                // This null check comes after ValidateInputData and the security check, so those
                // two run even when the request or its header is null.
                if (oCalendarMaster == null || oCalendarMaster.calendarMasterHeader == null)
                {
                    bIsSuccess = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 2, null, 1), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unsuccess);
                    return iRetCode;
                }

                // A null, empty or whitespace-only name adds message 334. Execution then
                // continues, so a missing source calendar can also be reported in the same call.
                if (oCalendarMaster.calendarMasterHeader.CALENDAR_NAME == null || oCalendarMaster.calendarMasterHeader.CALENDAR_NAME.Trim().Length == 0)
                {
                    bIsSuccess = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 334, null, 1), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unsuccess);
                }

                // Check that the source calendar exists
                oDS = new DataSet();
                // GetValueOrDefault turns a null id into 0, so building the parameter cannot
                // throw. A null id therefore becomes the parameter value "0".
                CSQLManager.MakeParm(ref oDS, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.DBInteger, oCalendarMaster.calendarMasterHeader.CREATE_FROM_CALENDAR_ID.GetValueOrDefault().ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                // Short-circuit order matters: a null id or an id below 1 fails before GetRowCount
                // runs, so no count query is issued. For example, an id of 0 fails on the second
                // test, while an id of 5 with no matching CALENDAR_MASTER row fails on the row
                // count. Both cases lead to message 159.
                if (oCalendarMaster.calendarMasterHeader.CREATE_FROM_CALENDAR_ID != null && oCalendarMaster.calendarMasterHeader.CREATE_FROM_CALENDAR_ID >= 1 && DBManager.GetRowCount("CALENDAR_MASTER", "CALENDAR_ID", oDS) != 0)
                {

                }
                else
                {
                    bIsSuccess = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 159, null, 1), "", -1, -1, "", 1, null,
                        CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unsuccess);
                }

                // Success is returned only when neither the name check nor the source-calendar
                // check cleared bIsSuccess.
                if (bIsSuccess)
                    iRetCode = CEnumerator.ReturnCode.Success;
            }

            catch (Exception ex)
            {
                // Exceptions are turned into message 1 carrying the exception text, and the method
                // then returns Unsuccess.
                oParameters = new List<string>();
                oParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Master, 1, oParameters, 1), "", -1, -1, "", 1, null,
                    CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Unsuccess);
            }

            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Leave);
                oDiag = null;
                DBManager = null;
                oTools = null;
                oParameters = null;
                oRequireFields = null;
                oDS = null;
            }
            return iRetCode;
        }
    }
}
