/*
 * Holds three timesheet operations that share the moBaton context for messages, the login name and
 * the client time zone. ManageLog compares the status in a new and an old timesheet row and writes
 * an audit entry when it changed. CanSubmitTimeSheet reads the calendar and the global locking
 * settings, works out the previous week or month for the timesheet date, and blocks submission
 * when that earlier period has no logged time. GetAdministerTimeLogs checks admin rights, then
 * builds the administer list SQL from a template, user-defined fields, a WBS caption and a caller
 * filter. Each method logs diagnostics on entry and exit. The first two report failures through
 * moBaton.Messages, while the third lets exceptions reach its caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;

namespace PelvaNix
{
    public partial class CTimeSheet
    {
        #region "** METHODS **"

        /// <summary>
        /// method to add audit on timesheet status change
        /// </summary>
        /// <param name="oDsInput">input timesheet dataset</param>
        /// <param name="oDsOldData">original timesheet dataset</param>
        public void ManageLog(DataSet oDsInput, DataSet oDsOldData)
        {
            // Locals are declared before the try so the finally block can reach them and clear
            // them on every exit path.
            CTools oCtools = null;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            List<string> oErrors = null;
            string sColumnName = string.Empty;
            string sCurNewVersion = string.Empty;
            string sCurOldVersion = string.Empty;
            string sTable = string.Empty;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oCtools = new CTools(ref moBaton);
                CDBManager oDBManager = new CDBManager(ref moBaton);
                // Both datasets need at least one table. Only the first table is used, and only
                // its first row, so an empty row collection raises an exception that the catch
                // turns into a METHOD_FAILED message.
                if (oDsInput == null || oDsInput.Tables.Count <= 0 || oDsOldData == null || oDsOldData.Tables.Count <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TSHEET, (Int32)CEnumerator.TSHEET.FIELDS_NOT_INITIALISED));
                    return;
                }
                // Walks every column of the new data, but only the STATUS column can lead to an
                // audit. At most one audit row is written per call.
                for (Int32 iCex = 0; iCex < oDsInput.Tables[0].Columns.Count; iCex++)
                {
                    sColumnName = oDsInput.Tables[0].Columns[iCex].ColumnName;
                    // A column is considered only when the old data has it too and the new value
                    // is not DBNull. A column missing from either side is skipped.
                    if (oDsOldData.Tables[0].Columns.Contains(sColumnName) && oDsInput.Tables[0].Rows[0][sColumnName] != DBNull.Value)
                    {
                        // Enum.Parse accepts either a member name or a numeric string, and
                        // ToString gives back the name. For example, "2" becomes that member's
                        // name, so the audit stores names rather than codes. A STATUS value that
                        // is missing or cannot be parsed throws and lands in the catch.
                        sCurNewVersion = ((CEnumerator.TimeSheet.Status)Enum.Parse(typeof(CEnumerator.TimeSheet.Status), oDsInput.Tables[0].Rows[0]["STATUS"].ToString())).ToString();
                        sCurOldVersion = ((CEnumerator.TimeSheet.Status)Enum.Parse(typeof(CEnumerator.TimeSheet.Status), oDsOldData.Tables[0].Rows[0]["STATUS"].ToString())).ToString();
                        sTable = "TSHT_TIME_LOGS";
                        // Both versions come from the STATUS column on every pass. They differ
                        // only when the status really changed, whatever column the loop is on.
                        if (sCurOldVersion != sCurNewVersion)
                        {
                            // Restricts the audit to the STATUS column so that one change is not
                            // logged once for every matching column.
                            if (sColumnName == "STATUS" && sTable != string.Empty && sColumnName != string.Empty)
                            {
                                oCtools.AuditChange(sTable, sColumnName, sCurOldVersion, sCurNewVersion, "");
                            }
                            sTable = string.Empty;
                        }
                    }
                }
                return;
            }
            catch (Exception err)
            {
                // The exception text is wrapped in a list because GetMessage takes its
                // substitution values as a collection. The error goes into the message bag, and
                // nothing is rethrown.
                oErrors = new List<string>();
                oErrors.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TSHEETOBJ, (Int32)CEnumerator.TSHEETOBJ.METHOD_FAILED, oErrors));
                return;
            }
            finally
            {
                // Runs on every exit, including the early return for missing input, so each Entry
                // diagnosis gets its matching Exit.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oCtools = null;
                sColumnName = null;
                sCurNewVersion = null;
                sCurOldVersion = null;
                sTable = null;
                oErrors = null;
                oDsOldData = null;
            }
        }

        /// <summary>
        /// method to check whether timesheet can be submitted i.e. timesheet date has effect lock date that's why cant be submitted
        /// </summary>
        /// <param name="dtTimeSheetDate"></param>
        /// <param name="bCanSubmit"></param>
        /// <returns></returns>
        public CEnumerator.ReturnCode CanSubmitTimeSheet(DateTime dtTimeSheetDate, ref bool bCanSubmit)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as Failed. Every lock-blocking branch returns this value unchanged, so
            // callers see Failed both for a real error and for a blocked submission, and they must
            // read bCanSubmit to tell them apart.
            CEnumerator.ReturnCode iRetVal = CEnumerator.ReturnCode.Failed;
            CDBManager oDBManager;
            CUtility oCUtility = null;
            List<string> colParams;
            List<string> colSQLS;
            List<string> oErrors;
            DataSet dsParm;
            DataSet dRSCal;
            // -1 marks "not found". A value that stays -1 after the lookups either skips a check
            // or is passed on to a query as is.
            int iCalID = -1;
            int iSubMode = -1;
            DateTime? dtLockEffectFrom = null;
            DateTime dtLockEffectFrom1;
            DateTime dtTimeSheetDatewoTime;
            int iWeekYear = -1, iWeekMonth = -1, iMonth = -1, iMaxWeekMonth = -1, iWeekType = -1;
            int iLockSub = 0, iSubmissionMode = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Submission is allowed by default. Only an explicit block or a failed calendar
                // lookup sets it to false, so an exception caught later leaves it true.
                bCanSubmit = true;
                // Removes the time of day by formatting only the date part and parsing it back.
                // Comparisons and query parameters therefore use midnight of the timesheet day.
                DateTime.TryParse(dtTimeSheetDate.ToString("yyyy/MM/dd"), out dtTimeSheetDatewoTime);

                //check for submission mode
                oDBManager = new CDBManager(ref moBaton);
                oCUtility = new CUtility(ref moBaton);
                dsParm = new DataSet();
                CSQLManager.MakeParm(ref dsParm, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.String, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.Equal);
                // Uses the user's own calendar first. A failed lookup stops the check with a
                // common error and blocks submission.
                if (oDBManager.GetFieldValue<Int32>("USER_MSTR", "CALENDAR_ID", ref iCalID, dsParm) == CEnumerator.ReturnCode.Failed)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (Int32)CEnumerator.COMMON.COMMON_OP_FAILED_ERROR));
                    bCanSubmit = false;
                    return iRetVal;
                }
                // When the user has no calendar of their own, falls back to the system-wide
                // calendar. That call's return code is not checked, so iCalID may stay at or below
                // zero.
                if (iCalID <= 0)
                {
                    oDBManager.GetFieldValue<Int32>("SYS_CONFIG", "CALENDAR_ID", ref iCalID);
                }
                colSQLS = new List<string>();
                // Reads only the three global settings needed here from the global-values query.
                colSQLS.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.TSHEET, (Int32)CEnumerator.TSHEET.SCR_GLOBAL_VAL), "ENABLE_SUBMISSION_LOCKING,LOCK_EFFECT_FROM,SUBMISSION_MODE"));
                dRSCal = oDBManager.GetData(colSQLS);
                if (dRSCal != null && dRSCal.Tables.Count > 0 && dRSCal.Tables[0].Rows.Count > 0)
                {
                    Int32.TryParse(dRSCal.Tables[0].Rows[0]["ENABLE_SUBMISSION_LOCKING"].ToString(), out iLockSub);
                    Int32.TryParse(dRSCal.Tables[0].Rows[0]["SUBMISSION_MODE"].ToString(), out iSubmissionMode);
                    // Locking counts as on only when the flag equals 1. Any other value gives mode
                    // 0, which means no locking.
                    if (iLockSub == 1)
                    {
                        // Modes 1, 2 and 3 are copied across. Any other SUBMISSION_MODE with
                        // locking on leaves iSubMode at -1. Mode -1 passes the early-return test
                        // below but matches no branch, so it ends in Successful.
                        if (iSubmissionMode == 1)
                        {
                            iSubMode = 1;
                        }
                        else if (iSubmissionMode == 2)
                        {
                            iSubMode = 2;
                        }
                        else if (iSubmissionMode == 3)
                        {
                            iSubMode = 3;
                        }
                    }
                    else
                    {
                        iSubMode = 0;
                    }
                    // The lock date is set only when the column has text. If the text cannot be
                    // parsed, TryParse gives DateTime.MinValue and that becomes the lock date.
                    if (dRSCal.Tables[0].Rows[0]["LOCK_EFFECT_FROM"].ToString().Length > 0)
                    {
                        DateTime.TryParse(dRSCal.Tables[0].Rows[0]["LOCK_EFFECT_FROM"].ToString(), out dtLockEffectFrom1);
                        dtLockEffectFrom = dtLockEffectFrom1;
                    }
                }
                //if locking disabled, directly return.
                if (iCalID <= 0 || (dtLockEffectFrom != null && dtTimeSheetDatewoTime <= dtLockEffectFrom) || iSubMode == 0)
                {
                    bCanSubmit = true;
                    return CEnumerator.ReturnCode.Successful;
                }
                else
                {
                    colParams = new List<string>();
                    colSQLS = new List<string>();
                    colParams.Add(iCalID.ToString());
                    colParams.Add(dtTimeSheetDatewoTime.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                    // Gets the week-of-year, week-of-month and month numbers for the timesheet
                    // date in this calendar. If no row comes back, they stay -1.
                    colSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TSHEET, (int)CEnumerator.TSHEET.SCR_GET_WEEK_DETAILS, colParams));
                    dRSCal = oDBManager.GetData(colSQLS);
                    if (dRSCal != null && dRSCal.Tables.Count > 0 && dRSCal.Tables[0].Rows.Count > 0)
                    {
                        Int32.TryParse(dRSCal.Tables[0].Rows[0]["WEEK_YEAR"].ToString(), out iWeekYear);
                        Int32.TryParse(dRSCal.Tables[0].Rows[0]["WEEK_MONTH"].ToString(), out iWeekMonth);
                        Int32.TryParse(dRSCal.Tables[0].Rows[0]["MONTH"].ToString(), out iMonth);
                    }
                    // Mode 1 checks the preceding week only. The literal "1" is the first template
                    // parameter, and it is followed by the login, the calendar, the date and the
                    // client's UTC offset.
                    if (iSubMode == 1)
                    {
                        colParams = new List<string>();
                        colSQLS = new List<string>();
                        colParams.Add("1");
                        colParams.Add(moBaton.msLoginName);
                        colParams.Add(iCalID.ToString());
                        colParams.Add(dtTimeSheetDatewoTime.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        colParams.Add(oCUtility.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));
                        colSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TSHEET, (Int32)CEnumerator.TSHEET.SCR_CHECK_LOCK_SQL, colParams));
                        dRSCal = oDBManager.GetData(colSQLS);
                        if (dRSCal != null && dRSCal.Tables.Count > 0 && dRSCal.Tables[0].Rows.Count > 0)
                        {
                            //check timesheet is there or not
                            if (dRSCal.Tables[0].Rows[0]["TL_DATE"].ToString().Length == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TSHEET, (Int32)CEnumerator.TSHEET.PREV_WEEK_TS_MUST));
                                bCanSubmit = false;
                                return iRetVal;
                            }
                        }
                    }
                    else if (iSubMode == 2)
                    {
                        //get week type
                        dsParm = new DataSet();
                        CSQLManager.MakeParm(ref dsParm, "CALENDAR_ID", CEnumerator.DBManager.DataTypes.Int, iCalID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                        if (oDBManager.GetFieldValue<Int32>("CALENDAR_MASTER", "WEEK_TYPE", ref iWeekType, dsParm) == CEnumerator.ReturnCode.Failed)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, (Int32)CEnumerator.COMMON.COMMON_OP_FAILED_ERROR));
                            bCanSubmit = false;
                            return iRetVal;
                        }

                        // Week type 1 numbers weeks within a month. Week 1 has to look back to the
                        // last week of the previous month.
                        if (iWeekType == 1)
                        {
                            if (iWeekMonth == 1)
                            {
                                colParams = new List<string>();
                                colSQLS = new List<string>();
                                // Wraps January back to December of the previous year. For
                                // example, month 1 of 2021 gives month 12 and year 2020, and month
                                // 5 of 2021 gives month 4 and year 2021.
                                colParams.Add((iMonth == 1 ? 12 : iMonth - 1).ToString());
                                colParams.Add((iMonth == 1 ? dtTimeSheetDatewoTime.Year - 1 : dtTimeSheetDatewoTime.Year).ToString());
                                colParams.Add(iCalID.ToString());
                                colSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TSHEET, (Int32)CEnumerator.TSHEET.SCR_GET_MAX_WEEK, colParams));
                                dRSCal = oDBManager.GetData(colSQLS);
                                if (dRSCal != null && dRSCal.Tables.Count > 0 && dRSCal.Tables[0].Rows.Count > 0)
                                {
                                    // The highest week number in the previous month, used as the
                                    // week to check. If no row is returned, it stays -1 and -1 is
                                    // passed on.
                                    Int32.TryParse(dRSCal.Tables[0].Rows[0]["MAX_WEEK_MONTH"].ToString(), out iMaxWeekMonth);
                                }

                                colParams = new List<string>();
                                colSQLS = new List<string>();
                                colParams.Add(moBaton.msLoginName);
                                colParams.Add(iCalID.ToString());
                                colParams.Add(dtTimeSheetDatewoTime.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                                colParams.Add(iMaxWeekMonth.ToString());
                                colParams.Add((iMonth == 1 ? 12 : iMonth - 1).ToString());
                                colParams.Add(oCUtility.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));
                                colSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TSHEET, (Int32)CEnumerator.TSHEET.SCR_CHECK_LOCK_WEEK_MONTH, colParams));
                                dRSCal = oDBManager.GetData(colSQLS);
                                if (dRSCal != null && dRSCal.Tables.Count > 0 && dRSCal.Tables[0].Rows.Count > 0)
                                {
                                    // Select matches every returned row with a null TL_DATE, so
                                    // any single unlogged row blocks submission.
                                    if (dRSCal.Tables[0].Select("TL_DATE IS NULL").Length > 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TSHEET, (Int32)CEnumerator.TSHEET.PREV_WEEK_YEAR_TS_MUST));
                                        bCanSubmit = false;
                                        return iRetVal;
                                    }
                                }
                            }
                            else
                            {
                                colParams = new List<string>();
                                colSQLS = new List<string>();
                                colParams.Add(moBaton.msLoginName);
                                colParams.Add(iCalID.ToString());
                                colParams.Add(dtTimeSheetDatewoTime.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                                // Within a month, the previous week is simply one less. For
                                // example, week 3 checks week 2 of the same month.
                                colParams.Add((iWeekMonth - 1).ToString());
                                colParams.Add(iMonth.ToString());
                                colParams.Add(oCUtility.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));
                                colSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TSHEET, (Int32)CEnumerator.TSHEET.SCR_CHECK_LOCK_WEEK_MONTH, colParams));
                                dRSCal = oDBManager.GetData(colSQLS);
                                if (dRSCal != null && dRSCal.Tables.Count > 0 && dRSCal.Tables[0].Rows.Count > 0)
                                {
                                    if (dRSCal.Tables[0].Select("TL_DATE IS NULL").Length > 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TSHEET, (Int32)CEnumerator.TSHEET.PREV_WEEK_YEAR_TS_MUST));
                                        bCanSubmit = false;
                                        return iRetVal;
                                    }
                                }
                            }
                        }
                        else if (iWeekType == 0)
                        {
                            colParams = new List<string>();
                            colSQLS = new List<string>();
                            colParams.Add(moBaton.msLoginName);
                            colParams.Add(iCalID.ToString());
                            colParams.Add(dtTimeSheetDatewoTime.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                            colParams.Add((iWeekYear - 1).ToString());
                            colParams.Add(oCUtility.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));
                            colSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TSHEET, (Int32)CEnumerator.TSHEET.SCR_CHECK_LOCK_WEEK_YEAR, colParams));
                            dRSCal = oDBManager.GetData(colSQLS);
                            if (dRSCal != null && dRSCal.Tables.Count > 0 && dRSCal.Tables[0].Rows.Count > 0)
                            {
                                if (dRSCal.Tables[0].Select("TL_DATE IS NULL").Length > 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TSHEET, (Int32)CEnumerator.TSHEET.PREV_WEEK_YEAR_TS_MUST));
                                    bCanSubmit = false;
                                    return iRetVal;
                                }
                            }
                        }
                    }
                    else if (iSubMode == 3)
                    {
                        colParams = new List<string>();
                        colSQLS = new List<string>();
                        colParams.Add(moBaton.msLoginName);
                        colParams.Add(iCalID.ToString());
                        colParams.Add(dtTimeSheetDatewoTime.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        colParams.Add((iMonth == 1 ? 12 : iMonth - 1).ToString());
                        colParams.Add(oCUtility.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));
                        colSQLS.Add(CSQLManager.GetSQL(CEnumerator.Modules.TSHEET, (Int32)CEnumerator.TSHEET.SCR_CHECK_LOCK_MONTH, colParams));
                        dRSCal = oDBManager.GetData(colSQLS);
                        if (dRSCal != null && dRSCal.Tables.Count > 0 && dRSCal.Tables[0].Rows.Count > 0)
                        {
                            if (dRSCal.Tables[0].Select("TL_DATE IS NULL").Length > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TSHEET, (Int32)CEnumerator.TSHEET.PREV_MONTH_TS_MUST));
                                bCanSubmit = false;
                                return iRetVal;
                            }
                        }
                    }
                }
                // Reached when no branch found an unlogged period, or when the mode matched no
                // branch. bCanSubmit is still true.
                return CEnumerator.ReturnCode.Successful;
            }
            catch (Exception err)
            {
                // Any exception, such as a missing column or a null time zone on moBaton, becomes
                // a METHOD_FAILED message plus the Failed return code.
                oErrors = new List<string>();
                oErrors.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TSHEET, (Int32)CEnumerator.TSHEET.METHOD_FAILED, oErrors));
                iRetVal = CEnumerator.ReturnCode.Failed;
                return iRetVal;
            }
            finally
            {
                // Runs on every return path above, so the Exit diagnosis is logged even after an
                // early block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                dsParm = null;
                oErrors = null;
                colSQLS = null;
                colParams = null;
                oCUtility = null;
            }
        }

        /// <summary>
        /// method to get timesheet logs (for timesheet administer)
        /// </summary>
        /// <param name="sFilterCondition"></param>
        /// <param name="sUserGroupCondition"></param>
        /// <returns></returns>
        public DataSet GetAdministerTimeLogs(string sFilterCondition, string sUserGroupCondition)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            List<string> colSQLS = null;
            string sSQL = string.Empty;
            string sUdfSQL = string.Empty;
            string sFields = string.Empty;
            DataSet dRSUDF = new DataSet();
            DataSet dRSMasterDef = null;
            int iCalId = 0;
            string sWbsViewCaption = string.Empty;
            int iWbsLevelDisplayStyle = 0;
            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new CDBManager(ref moBaton);
                CTools oCTools = new CTools(ref moBaton);
                CSecurity oCSecurity = new CSecurity(ref moBaton);
                // Only users with the AdminTimeSheet right go further. Others get a bare
                // exception, and since there is no catch it reaches the caller after the finally
                // block has run.
                if (oCSecurity.CheckSecurity<CEnumerator.TimeSheet.Security>(CEnumerator.Objects.TSHEET, (int)CEnumerator.TSHEET.SCR_ADMINISTER_TIMESHEET, CEnumerator.TimeSheet.Security.AdminTimeSheet, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                {
                    throw new Exception();
                }
                // The administer list always uses the system calendar, not the user's own.
                oDBManager.GetFieldValue<Int32>("SYS_CONFIG", "CALENDAR_ID", ref iCalId, null);

                //get udf columns and captions
                dRSMasterDef = null;
                dRSMasterDef = new DataSet();
                colSQLS = new List<string>();
                colSQLS.Add(((int)CEnumerator.Objects.TSHEET).ToString());
                // Gets the comma-separated list of user-defined timesheet fields.
                sUdfSQL = CSQLManager.GetSQL(CEnumerator.Modules.UDF, (Int32)CEnumerator.UDF.GET_FIELDS_LIST, colSQLS);
                dRSMasterDef = oDBManager.GetData(sUdfSQL);
                if (dRSMasterDef != null && dRSMasterDef.Tables.Count > 0 && dRSMasterDef.Tables[0].Rows.Count > 0 && dRSMasterDef.Tables[0].Rows[0]["FIELDS_LIST"].ToString().Length > 0)
                {
                    // The leading " , " lets the list follow an existing column list in the SQL.
                    // When there are no user-defined fields, sFields stays empty and nothing extra
                    // is selected.
                    sFields = sFields + " , " + dRSMasterDef.Tables[0].Rows[0]["FIELDS_LIST"].ToString();
                }
                //get wbs view caption for all user
                oDBManager.GetFieldValue<Int32>("CONFIG_WBS", "WBS_LEVEL_DISPLAY_STYLE", ref iWbsLevelDisplayStyle);
                colSQLS = new List<string>();
                colSQLS.Add("WBS_DETAILS.");
                // The WBS display style chooses the caption template. An unknown style falls back
                // to all levels, the same as AllLevels. "WBS_DETAILS." is passed as the template
                // argument in both cases.
                switch (iWbsLevelDisplayStyle)
                {
                    case (int)CEnumerator.WbsLevelDisplayStyles.AllLevels:
                        sWbsViewCaption = CSQLManager.GetSQL(CEnumerator.Modules.WBS, (Int32)CEnumerator.WBS.WBS_VIEW_CAPTION_ALL_LEVELS, colSQLS);
                        break;
                    case (int)CEnumerator.WbsLevelDisplayStyles.LevelWise:
                        sWbsViewCaption = CSQLManager.GetSQL(CEnumerator.Modules.WBS, (Int32)CEnumerator.WBS.WBS_VIEW_CAPTION_LEVEL_WISE, colSQLS);
                        break;
                    default:
                        sWbsViewCaption = CSQLManager.GetSQL(CEnumerator.Modules.WBS, (Int32)CEnumerator.WBS.WBS_VIEW_CAPTION_ALL_LEVELS, colSQLS);
                        break;
                }
                dRSUDF = new DataSet();
                sSQL = string.Empty;
                colSQLS = new List<string>();
                colSQLS.Add(iCalId.ToString());
                // sUserGroupCondition must not be null, because Length is read here. A non-empty
                // condition picks the group template, which takes the condition as its second
                // parameter and moves the later parameters along by one.
                if (sUserGroupCondition.Length > 0)
                {
                    colSQLS.Add(sUserGroupCondition.ToString());
                    colSQLS.Add(sFields);
                    colSQLS.Add(moBaton.msLoginName.ToString());
                    // Single quotes in the caption are swapped for a placeholder token before the
                    // caption is passed as a template parameter.
                    colSQLS.Add(sWbsViewCaption.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.TSHEET, (Int32)CEnumerator.TSHEET.ADMIN_TS_LIST_USERGRP_CNDN, colSQLS);
                }
                else
                {
                    colSQLS.Add(sFields);
                    colSQLS.Add(moBaton.msLoginName.ToString());
                    colSQLS.Add(sWbsViewCaption.Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.TSHEET, (Int32)CEnumerator.TSHEET.ADMIN_TS_LIST, colSQLS);
                }
                // Puts "AND " in front of a filter that lacks it, checked without regard to case
                // after trimming. For example, "STATUS = 2" becomes "AND STATUS = 2", while "and
                // X=1" is left as it is. sFilterCondition must not be null.
                if (sFilterCondition.Trim().Length > 0 && !sFilterCondition.Trim().ToUpper().StartsWith("AND"))
                {
                    sFilterCondition = "AND " + sFilterCondition;
                }
                if (sFilterCondition.Trim().Length > 0)
                {
                    // The filter is added directly after the template SQL, so the template must
                    // end in a WHERE clause that the filter can extend.
                    sSQL = sSQL + sFilterCondition;
                }
                // Newest dates come first, and rows on the same date are ordered by descending log
                // id.
                sSQL = sSQL + " ORDER BY TL_DATE DESC,TL_ID DESC ";
                dRSUDF = oDBManager.GetData(sSQL);
                return dRSUDF;
            }
            finally
            {
                // With no catch in this method, the finally block is what guarantees the Exit
                // diagnosis when the security check or a query throws.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                sSQL = null;
                dRSMasterDef = null;
                colSQLS = null;
                colSQLS = null;
            }
        }

        #endregion
    }
}
