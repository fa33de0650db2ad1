/*
 * Validates one time-log entry, held in row 0 of the INPUT_MAIN table, and returns Success only
 * when every check passes; otherwise it returns Failed. Company and timesheet settings are read
 * first. The entry is then checked in a fixed sequence: holiday status, acting and target users,
 * activity, discipline, sub-activity, role and task, project membership and links, document
 * revision, project dates, booking flag, duration, role mapping, and the old and future date
 * windows, followed by calendar, booking, booking-code, locking and overtime rules handed to other
 * methods. Most checks add a message to moBaton.Messages and clear a shared bValid flag without
 * stopping, so the caller receives every failure at once. Only a missing input table, a failed
 * time-zone conversion, a holiday rejection, missing project booking details or an exception ends
 * the run early. The caller's input row is also changed: a REQUEST_ID column is added when absent
 * and may be filled from an approved overtime request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CTimeSheet
    {
        /// <summary>
        /// This function is used to validate the details of Time Sheet Entry.
        /// This function will returns Success only when the Time Sheet details are in valid state.
        /// otherwise returns Failed.
        /// If the function fails, messages will be added to Market Baton.
        /// </summary>
        /// <param name="oDsInput">the Time Sheet Details in dataset</param>
        /// <returns>ReturnCode</returns>
        public CEnumerator.ReturnCode ValidateTimeSheet(DataSet oDsInput, bool bAdminUser = false, int iOpeartionId = -1)
        {
            // Diagnostics open on entry and close in the finally block, so the Exit trace is
            // written even when the method returns early from inside the try.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

            // The result starts as Failed and becomes Success only in the last step of the try
            // block, and only while bValid is still true, so every early return and every caught
            // exception yields Failed.
            CEnumerator.ReturnCode oRetCode = CEnumerator.ReturnCode.Failed;

            CDBManager oDBManager = null;
            CUtility oUtilities = null;
            DataSet oDsParm = null;
            DataSet oDsParm1 = null;
            List<string> oLstParm = null;
            List<string> oLstParm1 = null;
            List<string> oLstSubParm = null;
            string strSQL = string.Empty;
            // iProjectId is filled from the ACTIVITY_ID column, not from ORDER_ID, and is the
            // activity identifier used by all the activity checks below; the project itself is
            // carried in iOrderId.
            int iProjectId = -1;
            int iSubActivityId = -1;
            // Shared failure flag. A check that finds a problem adds its own message and sets this
            // to false, and the later checks still run, so one call reports several problems
            // together.
            bool bValid = true;
            List<string> oLstMessages = null;
            DataSet oDs = null;
            DataSet oDsTemp = null;
            DataSet oDsLogin = null;
            DataSet oDsProjDates = null;
            DataSet oDsWBSCount = null;
            DataSet oDsBooking = null;
            DataSet _docStream = null;
            // iGenoKey is parsed from TASK_ID and iTaskGenoKey from TASK_GENO_KEY. Keep the two
            // apart when editing the task checks, because the WBS queries match TASK_ID against
            // iGenoKey and GENO_KEY against iTaskGenoKey.
            int iGenoKey = 0;
            int iSystemId = 0;
            int iOrderId = 0;
            int iOrderIdofTask = 0;
            int iTaskGenoKey = 0;
            int iOrderIdofGeno = 0;
            int iGroupCode = -1;
            int iIsRoleMandatory = -1;
            int iIntRevNo = -1;
            int iIdocId = 0;
            bool bDocInDel = false;
            int iOrderId1 = 0;
            int iIsTaskNeeded = -1;
            // _iOrderId receives the COUNT from the activity-to-project query rather than an order
            // id; a value below 1 means the activity is not linked to the project.
            int _iOrderId = -1;
            decimal dDuration = decimal.Zero;
            DateTime dtTimelogdate = default(DateTime);
            DateTime _ProjStartDate;
            DateTime _ProjEndDate;
            int iTimeLogCount = 0;
            int iBookingCodeID = -1;
            int _value = 0;
            int iStatus = 0;
            string CommonFun = string.Empty;
            int CommasCount = 0;
            CTools oTools = null;
            DataSet oDsDurationCheck = null;
            CProjects _obizProject = null;
            string strDisplnCode = string.Empty;
            // Created before the try block; it is used only inside the overtime approval check, to
            // compute the client UTC offset passed to the total-overtime query.
            CUtility oTimeZoneUtility = new CUtility(ref moBaton);

            try
            {
                //variables
                int _iBlockOldTimeLogDays = -1;
                int _iBlockFutureTimeLogDays = -1;
                int _iProjMand = -1;
                int _iDisallowHolTimelog = -1;
                int _iDisallowHolOTTimelog = -1;
                int _iCalId = -1;
                int _iHolStatus = -1;
                int _iHolidayCnt = 0;
                int _iDocId = 0;
                int _iTimeZoneIntId = -1;
                int _iUserId = -1;
                int _iOvertimeForExstTimelog = 0;
                int _iAllowUserChangeDisplCode = 0;
                int iBookingMode = -1;
                bool bDisplnExists = false;
                string _strLogin = string.Empty;
                DateTime TZdt = DateTime.MinValue;
                oTools = new CTools(ref moBaton);
                // Guard: with no INPUT_MAIN table, or an empty one, a generic timesheet message is
                // added and Failed is returned before any database work. Everything below reads
                // only row 0 of INPUT_MAIN, so extra rows are ignored.
                if (oDsInput == null || oDsInput.Tables.Count < 1
                    || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET, 2), string.Empty,
                        -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                    return oRetCode;
                }
                // Beyond the guard, row 0 is read without column checks for LOGIN_NAME,
                // ACTIVITY_ID, DISCIPLINE_CODE, SUB_ACTIVITY_ID, TASK_ID, ORDER_ID, TASK_GENO_KEY,
                // SYSTEM_ID, GROUP_CODE, DOC_INT_REV_NO, IDOC_ID, TL_DATE and DURATION. If any of
                // these is absent, the DataRow indexer throws and the catch block turns that into
                // an EXCEPTION_OCCURED message and Failed.
                oDBManager = new CDBManager(ref moBaton);
                oDsParm = new DataSet();
                _obizProject = new CProjects(ref moBaton);
                #region GET COMPANY SETTINGS
                oLstParm1 = new List<string>();
                // Reads five company-wide switches in one query, with FilterFields limiting the
                // result to the listed columns. When no row comes back the -1 defaults stay; a
                // value that fails to parse becomes 0, because int.TryParse writes 0 on failure.
                // Either way the checks that test these values for 1 or for a positive number do
                // not fire.
                oLstParm1.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MD_TIMESHEET,
                (int)CEnumerator.Timesheet.GET_COMPANY_SETTINGS), "IS_PROJECT_MANDATORY,BLOCK_OLD_TIMELOG_DAYS,DISALLOW_NORMAL_HOLIDAY_TIMELOG,"
                + "DISALLOW_OVERTIME_HOLIDAY_TIMELOG,ALLOW_USR_CHANGE_DISPL"));
                oDs = oDBManager.GetData(oLstParm1, false);

                if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                {
                    int.TryParse(oDs.Tables[0].Rows[0]["BLOCK_OLD_TIMELOG_DAYS"].ToString(), out _iBlockOldTimeLogDays);
                    int.TryParse(oDs.Tables[0].Rows[0]["IS_PROJECT_MANDATORY"].ToString(), out _iProjMand);
                    int.TryParse(oDs.Tables[0].Rows[0]["DISALLOW_NORMAL_HOLIDAY_TIMELOG"].ToString(), out _iDisallowHolTimelog);
                    int.TryParse(oDs.Tables[0].Rows[0]["DISALLOW_OVERTIME_HOLIDAY_TIMELOG"].ToString(), out _iDisallowHolOTTimelog);
                    int.TryParse(oDs.Tables[0].Rows[0]["ALLOW_USR_CHANGE_DISPL"].ToString(), out _iAllowUserChangeDisplCode);
                }
                #endregion
                #region REQUEST ID IS ADDED - FOR SETTING DEFAULT VALUE
                // Adds REQUEST_ID to the caller's own INPUT_MAIN table when it is missing, so the
                // overtime branch has a column to write an approved request id into; the new cell
                // starts as DBNull and stays so unless that branch fills it.
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("REQUEST_ID"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("REQUEST_ID", typeof(int));
                }
                #endregion

                #region OVERTIME
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_OVERTIME"))
                {
                    // _iOvertimeForExstTimelog is 1 for an overtime entry and 0 otherwise,
                    // including a blank or non-numeric value, since TryParse writes 0. It chooses
                    // which holiday rule applies just below, and whether normal or overtime
                    // calendar-hour validation runs at the end.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_OVERTIME"].ToString(), out _iOvertimeForExstTimelog);
                }
                #endregion

                int iTLId = 0;
                // iTLId is 0 when the TL_ID column is missing, empty or non-numeric; the
                // other-user permission check below runs only in that case. A positive value is
                // also passed to later queries and validators as the existing log id.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TL_ID"))
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString(), out iTLId);
                }

                #region TIME ZONE

                // Resolves the internal time-zone id from the TIME_ZONE_MASTER row whose
                // TIME_ZONE_ID equals the supplied text.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TIME_ZONE_ID") &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_ZONE_ID"].ToString().Length > 0)
                {
                    oDsParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsParm, "TIME_ZONE_ID",
                        CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_ZONE_ID"].ToString(),
                        CEnumerator.DBManager.DBOperators.EqualTo);
                    oDBManager.GetFieldValue("TIME_ZONE_MASTER", "TIME_ZONE_INT_ID", ref _iTimeZoneIntId, oDsParm);
                }
                // For an existing log, the zone stored on TSHT_TIME_LOGS wins over the one just
                // resolved from the input, because this lookup runs second into the same variable.
                // The holiday, calendar-hour and project-locking checks all use the resulting
                // _iTimeZoneIntId.
                if (iTLId > 0)
                {
                    oDsParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsParm, "TL_ID",
                        CEnumerator.DBManager.DataTypes.Number, iTLId.ToString(),
                        CEnumerator.DBManager.DBOperators.EqualTo);
                    oDBManager.GetFieldValue("TSHT_TIME_LOGS", "TIME_ZONE", ref _iTimeZoneIntId, oDsParm);
                }


                #endregion

                #region VALIDATING MAX OLD TIME LOG DAYS
                // && binds tighter than ||, so this reads as (normal holiday block on and entry
                // not overtime) or (overtime holiday block on and entry is overtime). Example:
                // DISALLOW_NORMAL_HOLIDAY_TIMELOG 1, DISALLOW_OVERTIME_HOLIDAY_TIMELOG 0 and
                // IS_OVERTIME 1 give false || false, so an overtime entry on a holiday is not
                // checked here.
                if (_iDisallowHolTimelog == 1 && _iOvertimeForExstTimelog == 0
                    || (_iDisallowHolOTTimelog == 1 && _iOvertimeForExstTimelog == 1))
                {
                    // If TL_DATE does not parse, dtTimelogdate becomes DateTime.MinValue, and that
                    // is the value handed to the time-zone conversion below.
                    DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_DATE"].ToString(), out dtTimelogdate);
                    //getting calender id - starts
                    oLstParm1 = new List<string>();
                    oLstSubParm = new List<string>();
                    strSQL = string.Empty;
                    oDsTemp = new DataSet();
                    // The calendar is looked up for the signed-in user from moBaton, not for the
                    // LOGIN_NAME in the input, even when the entry is logged for another person.
                    oLstSubParm.Add(moBaton.msLoginName.ToString());
                    strSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MD_USERRESOURCES,
                        (int)CEnumerator.UserDefMessages.GET_USER_CALENDAR, oLstSubParm), "CALENDAR_ID");
                    oDsTemp = oDBManager.GetData(strSQL, false);
                    if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsTemp.Tables[0].Rows[0]["CALENDAR_ID"].ToString(), out _iCalId);
                    }
                    // With no user calendar, or a CALENDAR_ID that is not positive, the
                    // system-wide calendar from SYS_CONFIG is used. The _iCalId found here is
                    // reused by the holiday counts of the old and future date windows; when this
                    // whole block is skipped, it is still -1 there.
                    if (_iCalId < 1)
                    {
                        oDBManager.GetFieldValue("SYS_CONFIG", "CALENDAR_ID", ref _iCalId, null);
                    }
                    #region" getting day as holiday"
                    // The log date is shifted into the entry's time zone before the holiday
                    // lookup. A failed conversion, or a default date as its result, ends the whole
                    // validation at once with Failed; this line adds no message of its own.
                    if (GetClientDate(dtTimelogdate, ref TZdt, _iTimeZoneIntId) != CEnumerator.ReturnCode.Success || TZdt == default(DateTime))
                    {
                        return oRetCode;
                    }
                    oLstParm1 = new List<string>();
                    oLstSubParm = new List<string>();
                    oDsTemp = new DataSet();
                    oLstSubParm.Add(_iCalId.ToString());
                    // The date is formatted with the invariant culture as yyyy/MM/dd, so the SQL
                    // text does not depend on the server's culture settings.
                    oLstSubParm.Add(TZdt.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                    oLstParm1.Add(CSQLManager.GetSQL(CEnumerator.Modules.MD_TIMESHEET,
                        (int)CEnumerator.Timesheet.CHECK_HOLIDAY_STATUS, oLstSubParm));
                    oDsTemp = oDBManager.GetData(oLstParm1, false);
                    if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                    {
                        // DAY_STATUS 0 marks the day as a holiday in the chosen calendar. The
                        // message names the overtime rule when the entry is overtime and that rule
                        // is on, and the normal rule otherwise; the method then returns Failed
                        // without running any later check. With no result row the day is accepted.
                        int.TryParse(oDsTemp.Tables[0].Rows[0]["DAY_STATUS"].ToString(), out _iHolStatus);
                        if (_iHolStatus == 0)
                        {
                            if (_iDisallowHolOTTimelog == 1 && _iOvertimeForExstTimelog == 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                             (int)CEnumerator.UserDefMessages.DISALLOW_HOL_OT_TIMELOG), string.Empty,
                              -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                             (int)CEnumerator.UserDefMessages.DISALLOW_HOL_TIMELOG), string.Empty,
                              -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                            }
                            return oRetCode;
                        }
                    }
                    #endregion
                }
                #endregion

                #region VALIDATING LOGIN NAME

                // Runs only when the entry names a login other than the signed-in user, compared
                // case-insensitively through ToUpper. The named user must exist in USER_MSTR. If
                // it does, the name is appended to CommonFun for the combined resource check
                // below; if not, an invalid-user message is added and only the signed-in user goes
                // into that check.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"] != DBNull.Value &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString().Length > 0 &&
                    !oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString().ToUpper().Equals(moBaton.msLoginName.ToUpper()))
                {
                    oDsParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsParm, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString(),
                        CEnumerator.DBManager.DBOperators.EqualTo);
                    if (oDBManager.GetRowCount("USER_MSTR", "USER_ID", oDsParm) > 0)
                    {
                        // CommonFun gets a leading comma and the login wrapped in the same marker
                        // that surrounds the signed-in login below, and CommasCount records that
                        // one extra name was added.
                        CommonFun = ",*_NCS_SINGLE_QUOTES_*" + oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString() + "*_NCS_SINGLE_QUOTES_*";
                        CommasCount = 1;
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                            (int)CEnumerator.UserDefMessages.V_INVALID_USER), string.Empty,
                            -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                        bValid = false;
                    }
                }
                oLstParm = new List<string>();

                // The name list starts with the signed-in login, so CommasCount ends at 1 when the
                // user logs for themself, or at 2 when a valid second user was appended. Example:
                // logging for an existing colleague sends two names, and the query's COUNT must
                // equal 2; if the query counts only one of them, COUNT is 1 and an invalid-user
                // message follows.
                oLstParm.Add("N*_NCS_SINGLE_QUOTES_*" + moBaton.msLoginName.ToString() + "*_NCS_SINGLE_QUOTES_*" + CommonFun);
                CommasCount = CommasCount + 1;

                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.MD_USERRESOURCES,
                    (int)CEnumerator.Timesheet.V_GET_USER_RESOURCES, oLstParm);

                oDsLogin = new DataSet();
                oDsLogin = oDBManager.GetData(strSQL, false);
                if (oDsLogin != null && oDsLogin.Tables.Count > 0 && oDsLogin.Tables[0].Rows.Count > 0)
                {
                    // When the query returns no row this comparison is skipped. iTimeLogCount
                    // holds the COUNT returned for the listed names.
                    int.TryParse(oDsLogin.Tables[0].Rows[0]["COUNT"].ToString(), out iTimeLogCount);
                    if (iTimeLogCount != CommasCount)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                            (int)CEnumerator.UserDefMessages.V_INVALID_USER), string.Empty,
                            -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                        bValid = false;
                    }
                }
                #endregion

                #region VALIDATING ACTIVITY

                // ACTIVITY_ID is required. An empty or non-numeric value parses to 0 and gets the
                // missing-activity message, while a positive id must exist in
                // TSHT_ACTIVITY_MASTER.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"].ToString(),
                    out iProjectId);
                if (iProjectId > 0)
                {
                    oDsParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsParm, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Number,
                        iProjectId.ToString(),
                        CEnumerator.DBManager.DBOperators.EqualTo);
                    if (oDBManager.GetRowCount("TSHT_ACTIVITY_MASTER", "ACTIVITY_DESCRIPTION",
                        oDsParm) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                            (int)CEnumerator.UserDefMessages.INVALID_ACTIVITY), string.Empty,
                            -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                        bValid = false;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                        (int)CEnumerator.UserDefMessages.V_ACTIVITY), string.Empty, -1, -1,
                        string.Empty, (int)CEnumerator.DescriptionType.Actual);
                    bValid = false;
                }
                #endregion

                #region VALIDATING DISCIPLINE_CODE

                // DISCIPLINE_CODE is required. bDisplnExists is set only when the code exists in
                // DISCIPLINE_MSTR. It gates the later discipline-in-project check and the overtime
                // approval check, so an unknown code skips both rather than adding more messages.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"].ToString().Length > 0)
                {
                    oDsParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsParm, "DISPLN_CODE",
                        CEnumerator.DBManager.DataTypes.Text,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"].ToString(),
                        CEnumerator.DBManager.DBOperators.EqualTo);
                    if (oDBManager.GetRowCount("DISCIPLINE_MSTR", "DISPLN_CODE",
                        oDsParm) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                            (int)CEnumerator.UserDefMessages.INVALID_DISCIPLINECODE), string.Empty,
                            -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                        bValid = false;
                    }
                    else
                    {
                        bDisplnExists = true;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                        (int)CEnumerator.UserDefMessages.V_DISCIPLINECODE), string.Empty, -1, -1,
                        string.Empty, (int)CEnumerator.DescriptionType.Actual);
                    bValid = false;
                }
                #endregion

                #region VALIDATING SUB ACTIVITY

                // The sub-activity is optional. When a positive one is given,
                // TSHT_ACTIVITY_DETAILS must hold it together with the activity parsed above, so a
                // sub-activity that belongs to another activity fails.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString(),
                    out iSubActivityId);
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString().Length > 0 &&
                    iSubActivityId > 0)
                {
                    oDsParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsParm, "SUB_ACTIVITY_ID",
                        CEnumerator.DBManager.DataTypes.Number,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"].ToString(),
                        CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDsParm, "ACTIVITY_ID",
                        CEnumerator.DBManager.DataTypes.Number, iProjectId.ToString(),
                        CEnumerator.DBManager.DBOperators.EqualTo);
                    if (oDBManager.GetRowCount("TSHT_ACTIVITY_DETAILS",
                        "SUB_ACTIVITY_DESCRIPTION", oDsParm) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                            (int)CEnumerator.UserDefMessages.INVALID_SUBACTIVITY), string.Empty,
                            -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                        bValid = false;
                    }
                }
                #endregion

                #region ids collection

                // Empty or non-numeric ids become 0 through TryParse, and the later tests treat 0
                // as not supplied because they look for values above 0; a GROUP_CODE below 1
                // counts as missing for the mandatory-role rule.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(),
                    out iGenoKey);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(),
                    out iOrderId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_GENO_KEY"].ToString(),
                    out iTaskGenoKey);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"].ToString(),
                    out iSystemId);
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"].ToString(),
                    out iGroupCode);
                #endregion

                #region VALIDATING ROLE AND TASK

                // Project rules: ROLE_MANDATORY_FOR_TIMESHEET = 1 on the order demands a
                // GROUP_CODE, and BLOCK_TIMESHEET_WITHOUT_TASK = 1 in ORDER_SETTINGS demands a
                // TASK_ID. A fresh parameter set is built before each lookup, so conditions added
                // for one table are not carried into the next.
                if (iOrderId > 0)
                {
                    oDsParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsParm, "ORDER_ID",
                        CEnumerator.DBManager.DataTypes.Number, iOrderId.ToString(),
                        CEnumerator.DBManager.DBOperators.EqualTo);
                    oDBManager.GetFieldValue("ORDER_MASTER", "ROLE_MANDATORY_FOR_TIMESHEET",
                        ref iIsRoleMandatory, oDsParm);
                    if (iIsRoleMandatory == 1 && iGroupCode < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                            (int)CEnumerator.UserDefMessages.V_ROLECODE), string.Empty,
                            -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                        bValid = false;
                    }
                    oDsParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsParm, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number,
                        iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    oDBManager.GetFieldValue("ORDER_SETTINGS", "BLOCK_TIMESHEET_WITHOUT_TASK", ref iIsTaskNeeded,
                        oDsParm);
                    if (iIsTaskNeeded == 1 && iGenoKey < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                            (int)CEnumerator.UserDefMessages.TASKNEEDED), string.Empty,
                            -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                        bValid = false;
                    }
                }

                #endregion

                #region VALIDATING USER

                // Permission to log for another user. It is skipped for admin callers and when
                // LOGIN_NAME is DBNull. TL_ID is read again here, and the check applies only when
                // it is 0 and the login differs from the signed-in user.
                if ((oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"] != DBNull.Value) && !(bAdminUser))
                {
                    iTLId = 0;
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TL_ID"))
                    {
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString(), out iTLId);
                    }
                    if (iTLId == 0 && !oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString().ToUpper().Equals(moBaton.msLoginName.ToUpper()))
                    {
                        oDsParm = new DataSet();

                        // A project is required to log for someone else. With one,
                        // CAN_MANAGE_OTHERS_TIMELOG must be 1 on the TSHT_APPROVAL_SETTINGS row
                        // that matches the order, the signed-in user as APPROVER and the target
                        // login in USERS; any other value gives the insufficient-permissions
                        // message.
                        if (iOrderId > 0)
                        {
                            CSQLManager.MakeParm(ref oDsParm, "ORDER_ID",
                                CEnumerator.DBManager.DataTypes.Number, iOrderId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref oDsParm, "APPROVER",
                                CEnumerator.DBManager.DataTypes.Text, moBaton.msLoginName,
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref oDsParm, "USERS",
                                CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);

                            byte bIsApproved = 0;
                            oDBManager.GetFieldValue("TSHT_APPROVAL_SETTINGS", "CAN_MANAGE_OTHERS_TIMELOG",
                                ref bIsApproved, oDsParm);
                            if (bIsApproved != 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                            (int)CEnumerator.UserDefMessages.V_INSUFFICIENT_PERMISSIONS), string.Empty, -1,
                                            -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                                bValid = false;
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                (int)CEnumerator.UserDefMessages.V_PROJECT_REQUIRED_FOR_OTHER_USER), string.Empty, -1,
                                -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                            bValid = false;
                        }
                    }
                }

                #endregion

                // The company setting IS_PROJECT_MANDATORY = 1 makes ORDER_ID compulsory for every
                // entry, independent of the activity and task checks above.
                if (_iProjMand == 1 && iOrderId <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                        (int)CEnumerator.UserDefMessages.MANDATORY_PROJECT), string.Empty, -1,
                        -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                    bValid = false;
                }

                #region VALIDATING PROJECT AND DOC

                // All project-bound checks sit under this branch. When no project is given, the
                // else branch further down only checks that the task genealogy key and the system
                // id exist on their own.
                if (iOrderId > 0)
                {
                    oDsParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsParm, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(),
                        CEnumerator.DBManager.DBOperators.EqualTo);
                    // The ORDER_ID must exist in ORDER_MASTER. When it does not, the activity,
                    // resource, task and system checks in the else part are skipped, but the
                    // discipline and overtime checks after that part still run for this order id.
                    if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDsParm) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                            (int)CEnumerator.UserDefMessages.INVALID_PROJECT), string.Empty,
                            -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                        bValid = false;
                    }
                    else
                    {
                        // CHECK_ACTIVITY_PROJECT is filled with the order id and then the activity
                        // id, in that order. Its COUNT lands in _iOrderId, which keeps its -1
                        // start when no row returns, so both an empty result and a zero count
                        // report the activity as not belonging to the project.
                        if (iProjectId > 0)
                        {
                            oDsParm1 = new DataSet();
                            strSQL = string.Empty;
                            oLstSubParm = new List<string>();

                            oLstSubParm.Add(iOrderId.ToString());
                            oLstSubParm.Add(iProjectId.ToString());
                            strSQL = CSQLManager.GetSQL(CEnumerator.Modules.MD_TIMESHEET,
                                (int)CEnumerator.Timesheet.CHECK_ACTIVITY_PROJECT, oLstSubParm);

                            oDsParm1 = oDBManager.GetData(strSQL, false);
                            if (oDsParm1 != null && oDsParm1.Tables.Count > 0 && oDsParm1.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDsParm1.Tables[0].Rows[0]["COUNT"].ToString(), out _iOrderId);
                            }
                            if (_iOrderId < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                    (int)CEnumerator.UserDefMessages.INVALID_ACTIVITY_FOR_PROJECT), string.Empty,
                                    -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                                bValid = false;
                            }
                        }

                        // The order limits logging to its resources when exactly one ORDER_MASTER
                        // row has RESTRICT_TIMELOG_FOR_PROJ_RES = 1. In that case the logging user
                        // (LOGIN_NAME, or the signed-in user when it is DBNull) must appear in
                        // ORDER_RESOURCES for the order with ALLOW_TIMELOG = 1.
                        oDsParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsParm, "RESTRICT_TIMELOG_FOR_PROJ_RES",
                            CEnumerator.DBManager.DataTypes.Number, "1",
                            CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsParm, "ORDER_ID",
                            CEnumerator.DBManager.DataTypes.Number, iOrderId.ToString(),
                            CEnumerator.DBManager.DBOperators.EqualTo);
                        if (oDBManager.GetRowCount("ORDER_MASTER", "ORDER_ID", oDsParm) == 1)
                        {
                            oDsParm = new DataSet();
                            CSQLManager.MakeParm(ref oDsParm, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number,
                                iOrderId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"] != DBNull.Value)
                            {
                                CSQLManager.MakeParm(ref oDsParm, "LOGIN_NAME",
                                CEnumerator.DBManager.DataTypes.Text,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            }
                            else
                            {
                                CSQLManager.MakeParm(ref oDsParm, "LOGIN_NAME",
                                CEnumerator.DBManager.DataTypes.Text,
                                moBaton.msLoginName,
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            }
                            CSQLManager.MakeParm(ref oDsParm, "ALLOW_TIMELOG",
                                CEnumerator.DBManager.DataTypes.Number, "1",
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDBManager.GetRowCount("ORDER_RESOURCES", "ORDER_ID", oDsParm) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                    (int)CEnumerator.UserDefMessages.INVALID_LOGIN), string.Empty,
                                    -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                                bValid = false;
                            }
                        }

                        // Task checks for a project entry: the TASK_ID must exist in WBS_DETAILS,
                        // belong to this order, pass the task duration limit, and sit on the same
                        // row as any TASK_GENO_KEY and SYSTEM_ID given. Each failed condition adds
                        // its own message, so several task messages can appear together.
                        if (iGenoKey > 0)
                        {
                            oDsParm = new DataSet();
                            CSQLManager.MakeParm(ref oDsParm, "TASK_ID", CEnumerator.DBManager.DataTypes.Number,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", oDsParm) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                    (int)CEnumerator.UserDefMessages.INVALID_TASK), string.Empty,
                                    -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                                bValid = false;
                            }

                            #region checking with project
                            // GET_WBS_DETAILS returns the task's own ORDER_ID, and a different
                            // value gives the task-project mismatch. When no row comes back this
                            // comparison is skipped, and the existence check above reports the
                            // task instead.
                            oLstParm = new List<string>();
                            oLstParm.Add(iGenoKey.ToString());
                            strSQL = CSQLManager.GetSQL(CEnumerator.Modules.MD_WBS, (int)CEnumerator.WBS.GET_WBS_DETAILS, oLstParm);

                            oDs = new DataSet();
                            oDs = oDBManager.GetData(strSQL, false);
                            if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDs.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderIdofTask);
                                if (iOrderIdofTask != iOrderId)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                    (int)CEnumerator.UserDefMessages.TASK_PROJECT_MISMATCH), string.Empty,
                                    -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                                    bValid = false;
                                }
                            }
                            #endregion

                            // The duration query receives the task id, the entry's duration and
                            // the TL_ID, in that order; a DURATION that does not parse is sent as
                            // 0.
                            if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TL_ID"))
                            {
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString(), out iTLId);
                            }
                            decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"].ToString(), out dDuration);
                            //checking task with max and min duration
                            oLstParm = new List<string>();
                            oLstParm.Add(iGenoKey.ToString());
                            oLstParm.Add(dDuration.ToString());
                            oLstParm.Add(iTLId.ToString());
                            strSQL = CSQLManager.GetSQL(CEnumerator.Modules.MD_TIMESHEET,
                                (int)CEnumerator.Timesheet.TASK_DURATION_VALIDATE, oLstParm);

                            oDsDurationCheck = new DataSet();
                            oDsDurationCheck = oDBManager.GetData(strSQL, false);
                            if (oDsDurationCheck != null && oDsDurationCheck.Tables.Count > 0 && oDsDurationCheck.Tables[0].Rows.Count > 0)
                            {
                                // IS_VALID "0" rejects the entry. The message is formatted with
                                // TASK_NAME and MAX_ALLOWED_DURATION from the same row, and it is
                                // the only message in this method whose Code is set explicitly,
                                // from GetErrorCode for the same message id.
                                if (oDsDurationCheck.Tables[0].Rows[0]["IS_VALID"].ToString().Equals("0"))
                                {
                                    oLstMessages = new List<string>();
                                    oLstMessages.Add(oDsDurationCheck.Tables[0].Rows[0]["TASK_NAME"].ToString());
                                    oLstMessages.Add(oDsDurationCheck.Tables[0].Rows[0]["MAX_ALLOWED_DURATION"].ToString());
                                    CMessage _msg = new CMessage(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                        (int)CEnumerator.UserDefMessages.TASK_TOTALDURATION_VALIDATE, oLstMessages));
                                    _msg.Code = CMsgManager.GetErrorCode(CEnumerator.Modules.MD_TIMESHEET,
                                        (int)CEnumerator.UserDefMessages.TASK_TOTALDURATION_VALIDATE);
                                    moBaton.Messages.Add(_msg, string.Empty,
                                   -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                                    bValid = false;
                                }
                            }
                            // A supplied TASK_GENO_KEY must be on the same WBS_DETAILS row as the
                            // task, and a supplied SYSTEM_ID likewise; each is checked only when
                            // it is positive.
                            if (iTaskGenoKey > 0)
                            {
                                oDsParm = new DataSet();
                                CSQLManager.MakeParm(ref oDsParm, "TASK_ID", CEnumerator.DBManager.DataTypes.Number,
                                    iGenoKey.ToString(),
                                    CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDsParm, "GENO_KEY", CEnumerator.DBManager.DataTypes.Number,
                                    iTaskGenoKey.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                if (oDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", oDsParm) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                        (int)CEnumerator.UserDefMessages.INVALID_TASK_ACTIVITY), string.Empty,
                                        -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                                    bValid = false;
                                }
                            }
                            if (iSystemId > 0)
                            {
                                oDsParm = new DataSet();
                                CSQLManager.MakeParm(ref oDsParm, "TASK_ID", CEnumerator.DBManager.DataTypes.Number,
                                    iGenoKey.ToString(),
                                    CEnumerator.DBManager.DBOperators.EqualTo);
                                CSQLManager.MakeParm(ref oDsParm, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.Number,
                                    iSystemId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                                if (oDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", oDsParm) < 1)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                        (int)CEnumerator.UserDefMessages.INVALID_TASK_SYSTEM), string.Empty,
                                        -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                                    bValid = false;
                                }
                            }
                        }
                        else if (iTaskGenoKey > 0)
                        {
                            // With no task but a genealogy key, CHECK_GENO_KEY_FOR_PROJECT (order
                            // id, then key) must report a non-zero CNT. The count is stored in
                            // iOrderIdofGeno; an empty result leaves it 0, which is also reported
                            // as a project mismatch.
                            oLstParm = new List<string>();
                            oLstParm.Add(iOrderId.ToString());
                            oLstParm.Add(iTaskGenoKey.ToString());
                            strSQL = CSQLManager.GetSQL(CEnumerator.Modules.MD_WBS,
                                (int)CEnumerator.WBS.CHECK_GENO_KEY_FOR_PROJECT, oLstParm);

                            oDs = new DataSet();
                            oDs = oDBManager.GetData(strSQL, false);
                            if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                            {
                                int.TryParse(oDs.Tables[0].Rows[0]["CNT"].ToString(), out iOrderIdofGeno);
                            }
                            if (iOrderIdofGeno == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                    (int)CEnumerator.UserDefMessages.GENO_KEY_PROJECT_MISMATCH), string.Empty,
                                    -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                                bValid = false;
                            }
                        }

                        #region checking with project
                        // A supplied system id must be linked to the order in ORDER_SYSTEM through
                        // ORD_SYS_ID; this runs whether or not a task was given.
                        if (iSystemId > 0)
                        {
                            oDsParm = new DataSet();
                            CSQLManager.MakeParm(ref oDsParm, "ORDER_ID",
                                CEnumerator.DBManager.DataTypes.Number, iOrderId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            CSQLManager.MakeParm(ref oDsParm, "ORD_SYS_ID",
                                CEnumerator.DBManager.DataTypes.Number, iSystemId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oDBManager.GetRowCount("ORDER_SYSTEM", "ORDER_ID",
                                oDsParm) < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                    (int)CEnumerator.UserDefMessages.SYS_ID_PROJNAME_NOT_MATCH), string.Empty,
                                    -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                                bValid = false;
                            }
                        }
                        #endregion
                    }

                    #region discipline "checking with project"
                    // Runs for any positive order id, including one that failed the ORDER_MASTER
                    // check, but only when the discipline code itself exists. An empty result
                    // means the discipline is not allowed on this project, and the order id and
                    // code are passed as the message arguments.
                    if (bDisplnExists)
                    {
                        oLstParm = new List<string>();
                        oLstParm.Add(iOrderId.ToString());
                        oLstParm.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"].ToString());
                        strSQL = CSQLManager.GetSQL(CEnumerator.Modules.MD_TIMESHEET,
                            (int)CEnumerator.Timesheet.CHECK_DISCIPLINE_VALUE_PROJ,
                            oLstParm);

                        oDs = new DataSet();
                        oDs = oDBManager.GetData(strSQL, false);
                        if (!(oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                (int)CEnumerator.UserDefMessages.DISCIPLINE_VALUE_NOT_IN_PROJECT,
                                oLstParm), string.Empty, -1, -1, string.Empty,
                                (int)CEnumerator.DescriptionType.Actual);
                            bValid = false;

                        }

                    }
                    #endregion

                    #region OVERTIME
                    // Overtime approval applies only to project entries. When IS_OVERTIME is 1,
                    // and ORDER_MASTER has IS_APPROVAL_REQURIED_FOR_OVERTIME = 1 and the
                    // discipline is known, the hours must be covered by an approved overtime
                    // amount returned by the total-overtime query.
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_OVERTIME") &&
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_OVERTIME"].ToString().Length > 0)
                    {
                        int _iIsApproveReq = 0;
                        int _iActivityId = 0;
                        int _iTaskId = 0;
                        DataSet _dsReviewer = new DataSet();
                        decimal _dTryingDuration = 0;
                        decimal _dApprovedDuration = 0;

                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_OVERTIME"].ToString(), out _iOvertimeForExstTimelog);
                        if (_iOvertimeForExstTimelog == 1)
                        {
                            oDsParm = new DataSet();
                            CSQLManager.MakeParm(ref oDsParm, "ORDER_ID",
                                CEnumerator.DBManager.DataTypes.Number, iOrderId.ToString(),
                                CEnumerator.DBManager.DBOperators.EqualTo);
                            oDBManager.GetFieldValue("ORDER_MASTER", "IS_APPROVAL_REQURIED_FOR_OVERTIME",
                                ref _iIsApproveReq, oDsParm);
                            if (_iIsApproveReq == 1 && bDisplnExists)
                            {
                                string _strOrder = string.Empty;
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"].ToString(), out _iActivityId);
                                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out _iTaskId);
                                DateTime _dt;
                                DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_DATE"].ToString(), out _dt);
                                _dsReviewer = new DataSet();

                                oLstParm = new List<string>();
                                oLstParm.Add(_iTaskId.ToString());
                                //getting parent ids
                                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.MD_TIMESHEET, (int)CEnumerator.Timesheet.GET_PARENTID, oLstParm);

                                _dsReviewer = oDBManager.GetData(strSQL, false);
                                if (_dsReviewer != null && _dsReviewer.Tables.Count > 0 && _dsReviewer.Tables[0].Rows.Count > 0)
                                {
                                    // Collects the distinct non-null PARENT_ID values returned for
                                    // the task into a comma list for the total-overtime query.
                                    // Example: rows 4, 7, null, 4 give "4,7". No rows, or only
                                    // nulls, give an empty string, which is replaced by "0" below
                                    // so the query still receives a value.
                                    _strOrder = string.Join(",", _dsReviewer.Tables[0].AsEnumerable().Where(x => x.Field<int?>("PARENT_ID").HasValue)
                                        .Select(x => x.Field<int>("PARENT_ID")).Distinct().ToList());
                                }
                                if (_strOrder.Length == 0)
                                {
                                    _strOrder = "0";
                                }

                                _dsReviewer = new DataSet();
                                //getting reviewers
                                decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"].ToString(), out dDuration);
                                oLstParm = new List<string>();
                                oLstParm.Add(dDuration.ToString());
                                oLstParm.Add(iOrderId.ToString());
                                oLstParm.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"].ToString());
                                oLstParm.Add(_dt.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                                oLstParm.Add(moBaton.iUserId.ToString());
                                oLstParm.Add(_iActivityId.ToString());
                                oLstParm.Add(_iTaskId.ToString());
                                oLstParm.Add(iTLId.ToString());
                                oLstParm.Add(_strOrder);
                                oLstParm.Add(oTimeZoneUtility.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));
                                strSQL = CSQLManager.GetSQL(CEnumerator.Modules.MD_TIMESHEET,
                                    (int)CEnumerator.Timesheet.GET_TOTALOVERTIME_FORTIMELOG, oLstParm);

                                _dsReviewer = oDBManager.GetData(strSQL, false);
                                if (_dsReviewer != null && _dsReviewer.Tables.Count > 0 && _dsReviewer.Tables[0].Rows.Count > 0)
                                {
                                    // A blank TRYING_DURATION, a blank APPROVED_DURATION, or an
                                    // approved value of exactly "0" all give the limit-reached
                                    // message; otherwise the attempted total is compared with the
                                    // approved total.
                                    if (_dsReviewer.Tables[0].Rows[0]["TRYING_DURATION"].ToString().Length == 0
                                        || _dsReviewer.Tables[0].Rows[0]["APPROVED_DURATION"].ToString().Length == 0
                                        || (_dsReviewer.Tables[0].Rows[0]["APPROVED_DURATION"].ToString().Length > 0
                                         && _dsReviewer.Tables[0].Rows[0]["APPROVED_DURATION"].ToString() == "0"))
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                        (int)CEnumerator.UserDefMessages.OVERTIME_LIMIT_REACHED), string.Empty,
                                        -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                                        bValid = false;
                                    }
                                    else
                                    {
                                        decimal.TryParse(_dsReviewer.Tables[0].Rows[0]["APPROVED_DURATION"].ToString(), out _dApprovedDuration);
                                        decimal.TryParse(_dsReviewer.Tables[0].Rows[0]["TRYING_DURATION"].ToString(), out _dTryingDuration);
                                        // Example: APPROVED_DURATION 4 and TRYING_DURATION 5 give
                                        // limit exceeded, while 4 and 4 pass, because only a
                                        // strictly larger attempt fails.
                                        if (_dTryingDuration > _dApprovedDuration)
                                        {
                                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                            (int)CEnumerator.UserDefMessages.OVERTIME_LIMIT_EXCEED), string.Empty,
                                            -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                                            bValid = false;
                                        }
                                        else
                                        {
                                            // When the attempt fits, the approved request id is
                                            // written into the caller's input row as a string,
                                            // which is what the REQUEST_ID column added at the
                                            // start is for; a DBNull request id leaves the cell
                                            // unchanged.
                                            if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("REQUEST_ID") &&
                                                _dsReviewer.Tables[0].Rows[0]["REQUEST_ID"] != DBNull.Value)
                                            {
                                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["REQUEST_ID"] = _dsReviewer.Tables[0].Rows[0]["REQUEST_ID"].ToString();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A query that returns no row at all is handled the same way
                                    // as an unapproved request.
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                         (int)CEnumerator.UserDefMessages.OVERTIME_LIMIT_REACHED), string.Empty,
                                         -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                                    bValid = false;
                                }
                            }
                        }
                    }
                    #endregion
                }
                else
                {
                    // Without a project, a genealogy key must exist in GENEALOGY with OBJECT = 1,
                    // and a system id must exist as a GROUP_ID in PART_GROUP_MSTR; neither is tied
                    // to a project here.
                    if (iTaskGenoKey > 0)
                    {
                        oDsParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsParm, "GENO_KEY", CEnumerator.DBManager.DataTypes.Number,
                            iTaskGenoKey.ToString(),
                            CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsParm, "OBJECT", CEnumerator.DBManager.DataTypes.Number,
                            "1", CEnumerator.DBManager.DBOperators.EqualTo);
                        if (oDBManager.GetRowCount("GENEALOGY", "GENO_KEY", oDsParm) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                (int)CEnumerator.UserDefMessages.INVALID_TASK_GENO_KEY), string.Empty,
                                -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                            bValid = false;
                        }
                    }
                    if (iSystemId > 0)
                    {
                        oDsParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsParm, "GROUP_ID", CEnumerator.DBManager.DataTypes.Number,
                            iSystemId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        if (oDBManager.GetRowCount("PART_GROUP_MSTR", "GROUP_ID", oDsParm) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                (int)CEnumerator.UserDefMessages.INVALID_SYSTEM), string.Empty,
                                -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                            bValid = false;
                        }
                    }
                }
                #endregion

                // bDocInDel marks that the document was not found among current documents, which
                // suppresses the revision-link check further down.
                bDocInDel = false;
                #region ValidatingDocLogStart
                // iIntRevNo stays -1 unless DOC_INT_REV_NO is non-empty, so revision 0 counts as a
                // real revision. A revision given without a document is rejected: DOC_INT_REV_NO
                // "0" with an empty IDOC_ID gives REV_NEEDS_DOC_NO.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"].ToString().Length > 0)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"].ToString(), out iIntRevNo);
                }
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out iIdocId);
                if (iIdocId == 0 && iIntRevNo >= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                        (int)CEnumerator.UserDefMessages.REV_NEEDS_DOC_NO), string.Empty,
                        -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                    bValid = false;
                }

                // For a given document, its ORDER_ID is read into iOrderId1, and when the entry
                // also names a project the two must match. iOrderId1 is used again below to find
                // the project dates when the entry has no ORDER_ID of its own.
                if (iIdocId > 0)
                {
                    oLstParm = new List<string>();
                    oLstParm.Add(iIdocId.ToString());
                    _docStream = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.MD_DOCUMENT,
                        (int)CEnumerator.Doc.GET_DOC_INFO_DETAILS, oLstParm), false);
                    if (_docStream != null && _docStream.Tables.Count > 0 && _docStream.Tables[0].Rows.Count > 0)
                    {
                        // Document is valid
                        int.TryParse(_docStream.Tables[0].Rows[0]["ORDER_ID"].ToString(), out iOrderId1);
                        if (iOrderId > 0 && iOrderId != iOrderId1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                (int)CEnumerator.UserDefMessages.REVERROR_DIFFERENT_PROJECT), string.Empty,
                                -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                            bValid = false;
                        }
                    }
                    else
                    {
                        // A document not found among current documents is looked up in
                        // DOC_INFO_DEL. If it is absent there, an invalid-document message is
                        // added; if it is present, the already-deleted message is added. Both fail
                        // the entry.
                        bDocInDel = true;
                        oDsParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsParm, "IDOC_ID",
                            CEnumerator.DBManager.DataTypes.Number, iIdocId.ToString(),
                            CEnumerator.DBManager.DBOperators.EqualTo);
                        if (oDBManager.GetRowCount("DOC_INFO_DEL", "IDOC_ID", oDsParm) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                               (int)CEnumerator.UserDefMessages.REVERROR_INVALID_DOC), string.Empty,
                               -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                            bValid = false;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_DOCUMENT,
                                 (int)CEnumerator.Doc.DEL_DOCREV_ALREADY), string.Empty,
                                 -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                            bValid = false;
                        }
                    }
                    // Only for a current document with a revision: DOC_TASK_LINK_REV (document id,
                    // then revision) must return a non-zero CNT, and no result row is treated the
                    // same as zero.
                    if (iIntRevNo >= 0 && !bDocInDel)
                    {
                        oLstParm = new List<string>();
                        oLstParm.Add(iIdocId.ToString());
                        oLstParm.Add(iIntRevNo.ToString());
                        strSQL = CSQLManager.GetSQL(CEnumerator.Modules.MD_DOCUMENT,
                            (int)CEnumerator.Doc.DOC_TASK_LINK_REV, oLstParm);
                        oDsWBSCount = new DataSet();
                        oDsWBSCount = oDBManager.GetData(strSQL, false);
                        if (oDsWBSCount != null && oDsWBSCount.Tables.Count > 0 &&
                            oDsWBSCount.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDsWBSCount.Tables[0].Rows[0]["CNT"].ToString(), out _iDocId);
                        }
                        if (_iDocId == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                (int)CEnumerator.UserDefMessages.REVERROR_INVALID_DRLCOMBO), string.Empty,
                                -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                            bValid = false;
                        }
                    }
                }
                #endregion#
                #region VALIDATING DATES
                // Project dates come from the entry's project, or from the document's project when
                // the entry has none. The log date must fall between START_DATE and END_DATE,
                // compared by date part only.
                if (iOrderId > 0 || iOrderId1 > 0)
                {
                    oLstParm = new List<string>();
                    if (iOrderId > 0)
                    {
                        oLstParm.Add(iOrderId.ToString());
                    }
                    else
                    {
                        oLstParm.Add(iOrderId1.ToString());
                    }
                    strSQL = CSQLManager.GetSQL(CEnumerator.Modules.MD_PROJECT, (int)CEnumerator.Project.GET_PROJECT,
                        oLstParm);

                    oDsProjDates = new DataSet();
                    oDsProjDates = oDBManager.GetData(strSQL, false);
                    if (oDsProjDates != null && oDsProjDates.Tables.Count > 0 && oDsProjDates.Tables[0].Rows.Count > 0)
                    {
                        DateTime.TryParse(oDsProjDates.Tables[0].Rows[0]["START_DATE"].ToString(), out _ProjStartDate);
                        DateTime.TryParse(oDsProjDates.Tables[0].Rows[0]["END_DATE"].ToString(), out _ProjEndDate);
                        DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_DATE"].ToString(), out dtTimelogdate);

                        // An empty or unparsable START_DATE becomes MinValue and passes, and an
                        // END_DATE that parses to MinValue is treated as open-ended. Example: a
                        // project that ends on day 31 rejects a log dated the following day with
                        // the end-date message. With no project row, neither bound is checked.
                        if (_ProjStartDate.Date <= dtTimelogdate.Date)
                        {
                            if (!(_ProjEndDate == DateTime.MinValue))
                            {
                                if (_ProjEndDate.Date < dtTimelogdate.Date)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                        (int)CEnumerator.UserDefMessages.ENDDATE_GREATERTHAN_TODAY), string.Empty,
                                        -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                                    bValid = false;
                                }
                            }
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                (int)CEnumerator.UserDefMessages.STARTDATE_GREATERTHAN_TODAY), string.Empty,
                                -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                            bValid = false;
                        }
                    }
                }
                #endregion

                // TL_DATE and DURATION are parsed again so the remaining checks use them whichever
                // branches ran above; unparsable values become MinValue and 0.
                DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_DATE"].ToString(), out dtTimelogdate);
                decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["DURATION"].ToString(), out dDuration);

                #region VALIDATING BOOKING

                // _value is the booking flag. It comes from IS_BOOKING when that column holds a
                // value. Otherwise, for operation id 1, it is derived as 0 for today or earlier
                // and 1 for a future date; for any other operation id it stays 0.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_BOOKING") &&
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_BOOKING"] != DBNull.Value)
                {
                    int.TryParse(Convert.ToString(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_BOOKING"]), out _value);
                }
                else if (iOpeartionId == 1)
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["STATUS"].ToString(), out iStatus);

                    if (dtTimelogdate.Date <= DateTime.Now.Date)
                        _value = 0;
                    else
                        _value = 1;
                }
                // The flag must agree with the log date measured against the server's current
                // date. A future date requires 1, a past date requires 0, and today accepts
                // either. Example: a log dated tomorrow with IS_BOOKING 0 fails with
                // INVALID_BOOKING_TLEXISTS.
                if ((dtTimelogdate.Date > DateTime.Now.Date) && (_value == 0))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                        (int)CEnumerator.UserDefMessages.INVALID_BOOKING_TLEXISTS), string.Empty,
                        -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                    bValid = false;
                }
                if ((dtTimelogdate.Date < DateTime.Now.Date) && (_value == 1))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                        (int)CEnumerator.UserDefMessages.INVALID_BOOKING_TL), string.Empty,
                        -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                    bValid = false;
                }
                #endregion

                #region VALIDATING DURATION
                // A duration above 24 fails, and the log date, formatted DD_MM_YY, is passed as
                // the message argument.
                if (dDuration > 24)
                {
                    oLstMessages = new List<string>();
                    oLstMessages.Add(oTools.FormatDate(dtTimelogdate.ToString(), CEnumerator.Utilities.CustomDateFormat.DD_MM_YY));
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                        (int)CEnumerator.UserDefMessages.DURATIONCANNT_BE_GREATERTHAN_24H, oLstMessages),
                        string.Empty, -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                    bValid = false;
                }
                // A zero or negative duration fails. When a TL_ID column is present the update
                // variant of the message is used, otherwise the plain one; the choice depends on
                // the column being present, not on TL_ID holding a value.
                if (dDuration <= decimal.Zero)
                {
                    oLstParm = new List<string>();
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TL_ID"))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                       (int)CEnumerator.UserDefMessages.INVALID_DURATION_UPDATE), string.Empty, -1, -1,
                       string.Empty, (int)CEnumerator.DescriptionType.Actual);
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                       (int)CEnumerator.UserDefMessages.INVALID_DURATION), string.Empty, -1, -1,
                       string.Empty, (int)CEnumerator.DescriptionType.Actual);
                    }
                    bValid = false;
                }
                else
                {
                    // The fractional digits are read as a decimal fraction and divided by 0.6, and
                    // a result of 1 or more fails. Examples: 7.45 gives 0.45 / 0.6 = 0.75 and
                    // passes, 7.75 gives 1.25 and fails, and 7.6 gives exactly 1 and fails. The
                    // split uses '.', so a culture that prints another decimal separator yields
                    // one part and skips this check.
                    string[] arrString = dDuration.ToString().Split('.');
                    if (arrString.Length > 1)
                    {
                        if (arrString[1] != null)
                        {
                            //Availability check has to be done as we round it off in database procedure
                            if (Convert.ToDouble(("0." + arrString[1])) / 0.6 >= 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                    (int)CEnumerator.UserDefMessages.AVAILABILITY_CHECK_PASSED),
                                    string.Empty, -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                                bValid = false;
                            }
                        }
                    }
                }
                #endregion
                #region validating role and task - contd (validating role)

                // A positive GROUP_CODE must exist in USER_GROUP_MSTR. On a project entry, the
                // logging user (LOGIN_NAME, or the signed-in user when it is DBNull) must also be
                // mapped to that group for the order in ORDER_RES_GROUP.
                if (iGroupCode > 0)
                {
                    oDsParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsParm, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Number,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"].ToString(),
                        CEnumerator.DBManager.DBOperators.EqualTo);
                    if (oDBManager.GetRowCount("USER_GROUP_MSTR", "GROUP_CODE", oDsParm) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                            (int)CEnumerator.UserDefMessages.INVALID_ROLECODE), string.Empty,
                            -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                        bValid = false;
                    }
                    if (iOrderId > 0)
                    {
                        oDsParm = new DataSet();
                        CSQLManager.MakeParm(ref oDsParm, "USER_GROUP_ID", CEnumerator.DBManager.DataTypes.Number,
                            iGroupCode.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsParm, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number,
                            iOrderId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"] != DBNull.Value)
                        {
                            CSQLManager.MakeParm(ref oDsParm, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text,
                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString(),
                            CEnumerator.DBManager.DBOperators.EqualTo);
                        }
                        else
                        {
                            CSQLManager.MakeParm(ref oDsParm, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text,
                            moBaton.msLoginName, CEnumerator.DBManager.DBOperators.EqualTo);
                        }
                        if (oDBManager.GetRowCount("ORDER_RES_GROUP", "LOGIN_NAME", oDsParm) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                                (int)CEnumerator.UserDefMessages.ROLE_NOTMAPPED_USER_FOR_PROJ), string.Empty,
                                -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                            bValid = false;
                        }
                    }
                }
                #endregion
                #region VALIDATING TIMELOG
                // Old-log window: dt is today's date at midnight, obtained by formatting and
                // re-parsing the current time. The cutoff is today minus BLOCK_OLD_TIMELOG_DAYS,
                // pushed back further by the holiday count for that span when normal holiday
                // logging is blocked.
                if (_iBlockOldTimeLogDays > 0)
                {
                    DateTime dt = default(DateTime);
                    DateTime dtExpdate = default(DateTime);
                    DateTime.TryParse(
                        DateTime.Now.ToString("yyyy/MM/dd"), out dt);
                    if (_iDisallowHolTimelog == 1)
                    {
                        //Getting calender
                        oLstParm = new List<string>();
                        // The holiday count query receives the calendar id, the window negated,
                        // and 0; _iCalId is -1 here when the earlier holiday block did not run.
                        oLstParm.Add(_iCalId.ToString());
                        oLstParm.Add((-_iBlockOldTimeLogDays).ToString());
                        oLstParm.Add("0");
                        strSQL = CSQLManager.GetSQL(CEnumerator.Modules.MD_TIMESHEET,
                            (int)CEnumerator.Timesheet.GET_HOLIDAY_COUNT_OLDTIMELOG, oLstParm);
                        oDsTemp = new DataSet();
                        oDsTemp = oDBManager.GetData(strSQL, false);
                        if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDsTemp.Tables[0].Rows[0]["CNT"].ToString(), out _iHolidayCnt);
                        }
                    }
                    dtExpdate = dt.AddDays(-_iBlockOldTimeLogDays);
                    if ((_iHolidayCnt) > 0)
                    {
                        dtExpdate = dtExpdate.AddDays(-_iHolidayCnt);
                    }
                    // Example: a 5-day window with 2 holidays puts the cutoff 7 days before today.
                    // A log 8 days back fails, and one exactly 7 days back passes, because only a
                    // date strictly earlier than the cutoff is rejected. The message shows the
                    // configured day count, not the holiday-adjusted one.
                    if (dtTimelogdate < dtExpdate)
                    {
                        oLstMessages = new List<string>();
                        oLstMessages.Add(_iBlockOldTimeLogDays.ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                            (int)CEnumerator.UserDefMessages.INVALID_TIMELOGDATE, oLstMessages),
                        string.Empty, -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                        bValid = false;
                    }
                }
                #endregion

                #region VALIDATING FUTURE TIMELOG
                // Resets the holiday count so the old-log result does not carry over. The future
                // window is read from CONFIG_TIMESHEET with no filter.
                _iBlockFutureTimeLogDays = -1;
                _iHolidayCnt = 0;
                oDBManager.GetFieldValue("CONFIG_TIMESHEET", "BLOCK_FUTURE_TIMELOG_DAYS", ref _iBlockFutureTimeLogDays, null);
                if (_iBlockFutureTimeLogDays > 0)
                {
                    DateTime dt = default(DateTime);
                    DateTime dtExpdate = default(DateTime);
                    DateTime dtTimeLog = default(DateTime);
                    DateTime.TryParse(
                        DateTime.Now.ToString("yyyy/MM/dd"), out dt);
                    // The log date is cut to its date part through a format-and-parse round trip,
                    // so the comparison with the limit is by date only.
                    DateTime.TryParse(
                        Convert.ToDateTime(dtTimelogdate.ToString()).ToString("yyyy/MM/dd"),
                        out dtTimeLog);
                    if (_iDisallowHolTimelog == 1)
                    {
                        //Getting calender
                        oLstParm = new List<string>();
                        oLstParm.Add(_iCalId.ToString());
                        oLstParm.Add("0");
                        oLstParm.Add(_iBlockFutureTimeLogDays.ToString());
                        strSQL = CSQLManager.GetSQL(CEnumerator.Modules.MD_TIMESHEET,
                            (int)CEnumerator.Timesheet.GET_HOLIDAY_COUNT_OLDTIMELOG, oLstParm);

                        oDsTemp = new DataSet();
                        oDsTemp = oDBManager.GetData(strSQL, false);
                        if (oDsTemp != null && oDsTemp.Tables.Count > 0 && oDsTemp.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDsTemp.Tables[0].Rows[0]["CNT"].ToString(), out _iHolidayCnt);
                        }
                    }
                    // The same holiday query is called with the calendar, 0 and the window, the
                    // mirror of the old-log call. Example: a 3-day window with 1 holiday allows
                    // dates up to today plus 4, so a date 5 days ahead fails.
                    dtExpdate = dt.AddDays(_iBlockFutureTimeLogDays + _iHolidayCnt);
                    if (dtTimeLog > dtExpdate)
                    {
                        oLstMessages = new List<string>();
                        oLstMessages.Add(_iBlockFutureTimeLogDays.ToString());
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                            (int)CEnumerator.UserDefMessages.INVALID_FUTURE_TIMELOGDATE, oLstMessages), string.Empty,
                            -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                        bValid = false;
                    }
                }
                #endregion
                #region VlAIDATING PT WITH ACTIVITY
                oUtilities = new CUtility(ref moBaton);
                // Activity time-span check through CUtility. It runs only with an activity and a
                // non-zero duration, passing the activity, discipline, log date, duration, 0 and
                // the re-read TL_ID. A Failed result clears bValid, and this method adds no
                // message for it.
                if (iProjectId > 0 && dDuration != decimal.Zero)
                {
                    iTLId = 0;
                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TL_ID"))
                    {
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString(), out iTLId);
                    }
                    if (oUtilities.CheckTimeSpanforActvity(
                        iProjectId, oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"].ToString(),
                        dtTimelogdate, dDuration, 0, iTLId) == CEnumerator.ReturnCode.Failed)
                    {
                        bValid = false;
                    }
                }
                #endregion
                // IS_OVERTIME is read from the input again, and it picks between the normal and
                // the overtime calendar-hour checks below.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_OVERTIME"))
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_OVERTIME"].ToString(), out _iOvertimeForExstTimelog);
                }
                #region ValidatingUserwithBookingCode

                // The user id for the calendar checks is the target login's USER_ID, or the
                // signed-in user's id when LOGIN_NAME is DBNull.
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"] != DBNull.Value)
                {
                    oDsParm = new DataSet();
                    CSQLManager.MakeParm(ref oDsParm, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.Text,
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString(),
                        CEnumerator.DBManager.DBOperators.EqualTo);
                    oDBManager.GetFieldValue("USER_MSTR", "USER_ID", ref _iUserId, oDsParm);
                }
                else
                {
                    _iUserId = moBaton.iUserId;
                }
                iTLId = 0;
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TL_ID"))
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString(), out iTLId);
                }
                // Normal entries are checked against the user's calendar hours, while overtime
                // entries skip this and are checked against overtime hours at the end. Both checks
                // receive the operation id, the existing log id and the time zone resolved at the
                // start.
                if (_iOvertimeForExstTimelog == 0 && (int)ValidateTimeLogBasedOnCalendarHrs(dDuration, _iUserId, dtTimelogdate, iOpeartionId, iTLId, _iTimeZoneIntId) == (int)CEnumerator.ReturnCode.Failed)
                {
                    bValid = false;
                }
                // Booking limits apply to non-overtime project entries with a duration.
                // TIME_BOOKING_MODE 1 validates against the user, 0 against the role (GROUP_CODE
                // as text), and any other mode skips the check; the target login is passed in both
                // cases.
                if (dDuration != decimal.Zero && iOrderId > 0 && _iOvertimeForExstTimelog == 0)
                {
                    oDsBooking = new DataSet();
                    _strLogin = string.Empty;
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"] != DBNull.Value)
                    {
                        _strLogin = oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString();
                    }
                    else
                    {
                        _strLogin = moBaton.msLoginName;
                    }
                    oLstParm = new List<string>();
                    oLstParm.Add(iOrderId.ToString());
                    oDsBooking = oDBManager.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.MD_PROJECT,
                        (int)CEnumerator.Project.GET_PROJECT, oLstParm), "TIME_BOOKING_MODE,TIME_BOOKING_LEVEL"), false);
                    if (oDsBooking != null && oDsBooking.Tables.Count > 0 && oDsBooking.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDsBooking.Tables[0].Rows[0]["TIME_BOOKING_MODE"].ToString(), out iBookingMode);
                        if (iBookingMode == 1)
                        {
                            if (ValidateBasedOnBooking(iOrderId, CEnumerator.Project.TimeBookingMode.User, _strLogin, iTLId, 0, dDuration,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"].ToString(), iGenoKey, iProjectId,
                                dtTimelogdate, _strLogin) != CEnumerator.ReturnCode.Success)
                            {
                                bValid = false;
                            }
                        }
                        else if (iBookingMode == 0 && ValidateBasedOnBooking(iOrderId, CEnumerator.Project.TimeBookingMode.Role, iGroupCode.ToString(), iTLId, 0, dDuration,
                                oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"].ToString(), iGenoKey, iProjectId,
                                dtTimelogdate, _strLogin) != CEnumerator.ReturnCode.Success)
                        {
                            bValid = false;
                        }
                    }
                    else
                    {
                        // Without project booking details the method stops here with Failed,
                        // skipping the time-zone, booking-code, locking and overtime checks that
                        // follow.
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_PROJECT,
                            (int)CEnumerator.UserDefMessages.PROJECT_DETAILS_NOT_FOUND), string.Empty,
                            -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
                        return oRetCode;
                    }
                }
                // A supplied TIME_ZONE_ID must also be accepted by CUtility.IsValidTimeZone; this
                // line adds no message of its own.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("TIME_ZONE_ID") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_ZONE_ID"].ToString().Length > 0)
                {
                    if (!(oUtilities.IsValidTimeZone(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_ZONE_ID"].ToString())))
                    {
                        bValid = false;
                    }
                }
                _strLogin = string.Empty;
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"] != DBNull.Value)
                {
                    _strLogin = oDsInput.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"].ToString();
                }
                else
                {
                    _strLogin = moBaton.msLoginName;
                }
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"] != null &&
          oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"].ToString().Length > 0)
                {
                    strDisplnCode = oDsInput.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"].ToString();
                }
                // The booking code is validated against the project, activity, discipline and
                // role, even when some of them are 0 or empty; a blank BOOKING_CODE_ID parses to
                // 0.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_CODE_ID"].ToString(), out iBookingCodeID);
                if ((int)_obizProject.IsBookingCodeValid(iOrderId, iProjectId, strDisplnCode, iGroupCode, iBookingCodeID) == (int)CEnumerator.ReturnCode.Failed)
                {
                    bValid = false;
                }
                // Project locking is checked only for project entries, using the log date and the
                // resolved time zone.
                if (iOrderId > 0 && (int)ValidateTimeLogBasedProjectLocking(dtTimelogdate, iOrderId, _iTimeZoneIntId) == (int)CEnumerator.ReturnCode.Failed)
                {
                    bValid = false;
                }
                // Overtime entries are checked against the calendar's overtime hours instead of
                // the normal hours.
                if (_iOvertimeForExstTimelog == 1 && (int)ValidateBasedOnCalendarOverTimeHrs(dDuration, _iUserId, dtTimelogdate, iOpeartionId, iTLId, _iTimeZoneIntId) == (int)CEnumerator.ReturnCode.Failed)
                {
                    bValid = false;
                }
                #endregion

                // Success only when no check above cleared bValid.
                if (bValid)
                {
                    oRetCode = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception oException)
            {
                // Any exception, including one thrown by a missing input column, is reported as
                // EXCEPTION_OCCURED with the exception text, and the result stays Failed.
                oLstMessages = new List<string>();
                oLstMessages.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MD_TIMESHEET,
                    (int)CEnumerator.UserDefMessages.EXCEPTION_OCCURED, oLstMessages),
                    string.Empty, -1, -1, string.Empty, (int)CEnumerator.DescriptionType.Actual);
            }
            finally
            {
                // Runs on every exit path, including the early returns, and closes the diagnostics
                // opened on entry; the remaining lines only drop local references.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oDsParm = null;
                oLstMessages = null;
                oLstSubParm = null;
                oLstParm = null;
                strSQL = string.Empty;
                oDsLogin = null;
                oDs = null;
                oDsParm1 = null;
                oDsWBSCount = null;
                oDsProjDates = null;
                _docStream = null;
                oTools = null;
                oDsTemp = null;
                oDsBooking = null;
                oDsDurationCheck = null;
            }
            return oRetCode;
        }
    }
}
