/*
 * Checks a requested update to an existing timesheet entry before it is saved.
 * ValidateUpdateTimesheet loads the stored row for the requested TL_ID and overlays each changed
 * input value onto it. Input fields that are unchanged are blanked, so the request ends up holding
 * only the differences and the loaded copy holds the full proposed record. It then validates that
 * merged record, checks the caller's rights, the entry's status and the day's 24 hour limit, and
 * checks custom properties. Problems are collected as messages on moBaton, and Success is returned
 * only when no check failed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Configuration;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    /// <summary>
    /// Business logic for TimeSheet objects and timesheet activities
    /// </summary>
    public partial class CTimeSheet
    {
        /// <summary>
        /// Returns Success or Failed, with failure details left in moBaton.Messages. oDsInput must
        /// carry an INPUT_MAIN table whose first row holds TL_ID, and it is rewritten in place:
        /// fields equal to the stored values become DBNull, and AcceptChanges is applied to it.
        /// </summary>
        private CEnumerator.ReturnCode ValidateUpdateTimesheet(DataSet oDsInput)
        {
            CDiagnostics oDia = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode nRC = CEnumerator.ReturnCode.Failed;
            CDBManager oDB = null;
            CCustomProperties oCustomProperties = null;
            CUtility oUtil = null;
            DataSet oDsTempTS = null;//stores the existing values
            DataSet oDsCPType = null;
            List<string> lsParms = null;
            DataSet oDsLov = null;
            DataRow[] oDrSelected = null;
            DataRow oDrTmp = null;
            DataSet oDsCheckTs = null;
            DataSet oDsTempTSDate = new DataSet();
            DataSet oDsDuration = null;

            string sSql = string.Empty;
            string sWho = string.Empty;
            string sField = string.Empty;

            // Stays -1 when TL_ID is missing or not an integer, and -1 is then what the id-based
            // lookups below receive.
            int nId = -1;
            int nValue = -1;

            // Cleared by any failed check after the merge; later checks keep running so several
            // messages can be reported together, and the outcome is decided once at the end.
            bool bRet = true;
            // Set when the caller passes the admin approval check; such callers skip the creator,
            // owner and status rules that apply to everyone else.
            bool bAuthorTsOrAdmin = false;
            DateTime dtTemp;
           // Zone for the daily limit check; replaced by the request's or the stored TIME_ZONE_ID
           // when one is present.
           TimeZoneInfo tiTimeZone = TimeZoneInfo.Local;
            DataSet oDsZone = null;
            int nStatus = -1;
            int nGenoKey = -1;
            decimal nTemp = 0;
            CTools oTool = new CTools(ref moBaton);
            try
            {
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                oUtil = new CUtility(ref moBaton);
                // A missing or non-integer TL_ID only adds message 2 and does not stop execution;
                // nId stays -1 for the steps that follow.
                if (oDsInput == null || oDsInput.Tables.Count < 1
                        || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                        || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString(), out nId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeManagement,
                                    2, null),
                                    "");//timesheet id missing
                }

                // The field-level and group checks run before any database read, and either one
                // failing ends the method with Failed. The group check receives oDsInput by
                // reference, so it may replace or change the request.
                if (ValidateDataUpdateTimesheet(oDsInput) == CEnumerator.ReturnCode.Failed)
                {
                    return nRC;
                }

                if (CheckGroupOperationPossible(ref oDsInput) == CEnumerator.ReturnCode.Failed)
                {
                    return nRC;
                }
                lsParms = new List<string>();
                lsParms.Add(nId.ToString());

                // Time management query 1, parameterised by the timesheet id, loads the stored
                // entry; no row at all adds message 85 and returns Failed.
                sSql = CSQLManager.GetSQL(CEnumerator.Modules.TimeManagement,
                                    1, lsParms);//get time information

                oDB = new CDBManager(ref moBaton);
                oDsTempTS = new DataSet();
                oDsTempTS = oDB.GetData(sSql,false);

                if (oDsTempTS == null || oDsTempTS.Tables.Count < 1
                        || oDsTempTS.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeManagement,
                                    85, null),
                                    "");
                    return nRC;
                }

                // Renamed to INPUT_MAIN, which is the table name the merge loop and the later
                // checks read from.
                oDsTempTS.Tables[0].TableName = "INPUT_MAIN";

                // IS_BOOKING is added as an empty int column when the stored query lacks it, so
                // the merge below treats it as an integer field taken from the request.
                if (!oDsTempTS.Tables["INPUT_MAIN"].Columns.Contains("IS_BOOKING"))
                {
                    oDsTempTS.Tables["INPUT_MAIN"].Columns.Add("IS_BOOKING", typeof(int));
                }
               
                // Merges the request into the stored row one column at a time, driven by the
                // stored columns. Each such column must also exist in the request row, otherwise
                // the DataRow indexer throws and the catch block reports message 1. Afterwards
                // oDsTempTS holds the full proposed record and oDsInput holds only the changed
                // fields.
                for (int nI = 0; nI < oDsTempTS.Tables["INPUT_MAIN"].Columns.Count; nI++)
                {
                    sField = oDsTempTS.Tables["INPUT_MAIN"].Columns[nI].ColumnName;

                    // Keys, ownership, workflow and computed fields are never taken from the
                    // request, so the stored values for them stay in the merged row.
                    if (sField == "TL_ID" || sField == "PROCESS_ID"
                        || sField == "LOGIN_NAME" || sField == "STATUS"
                        || sField == "APPROVED_BY"  || sField == "APPROVED_ON" || sField == "DURATION_BOOKED"
                            || sField == "TIME_ZONE_DISPLAY_NAME")
                    {
                        continue;
                    }
                    else if (oDsTempTS.Tables["INPUT_MAIN"].Columns[sField].DataType == typeof(DateTime))
                    {
                        // Date columns: a null input or a value equal to the stored one counts as
                        // unchanged and is blanked in the request. A parsable value replaces the
                        // stored one, and anything else adds message 20 naming the field.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0][sField] == DBNull.Value
                            || object.Equals(oDsTempTS.Tables["INPUT_MAIN"].Rows[0][sField], oDsInput.Tables["INPUT_MAIN"].Rows[0][sField]))
                        {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0][sField] = DBNull.Value;
                        }
                        else if (!DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][sField].ToString(),
                                            out dtTemp))
                        {
                            lsParms = new List<string>();
                            lsParms.Add(sField);
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeManagement,
                                            20, lsParms),
                                            "");//invalid date
                            bRet = false;
                        }
                        else
                        {
                            oDsTempTS.Tables["INPUT_MAIN"].Rows[0][sField] = dtTemp;
                        }

                    }
                    else if (oDsTempTS.Tables["INPUT_MAIN"].Columns[sField].DataType == typeof(short)
                                    || oDsTempTS.Tables["INPUT_MAIN"].Columns[sField].DataType == typeof(int)
                                    || oDsTempTS.Tables["INPUT_MAIN"].Columns[sField].DataType == typeof(long))
                    {
                        // Example with a stored ORDER_ID of 5: an input of DBNull or a boxed int 5
                        // blanks the request and keeps 5, while "7" writes 7 to the merged row. A
                        // string "5" is not object.Equal to int 5, so it is parsed and written
                        // back as 5, which gives the same result.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0][sField] == DBNull.Value
                           || object.Equals(oDsTempTS.Tables["INPUT_MAIN"].Rows[0][sField], oDsInput.Tables["INPUT_MAIN"].Rows[0][sField]))
                        {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0][sField] = DBNull.Value;
                            // Unlike other fields, an unchanged or null SUB_ACTIVITY_ID is also
                            // cleared in the merged row. The merged record therefore carries a sub
                            // activity only when the request supplies a different parsable value.
                            if (sField == "SUB_ACTIVITY_ID")
                            {
                                oDsTempTS.Tables["INPUT_MAIN"].Rows[0][sField] = DBNull.Value;
                            }
                        }
                        else if (!int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][sField].ToString(),
                                           out nValue))
                        {
                            // For these optional reference fields an unparsable value clears the
                            // field: for example, ORDER_ID "abc" leaves DBNull in the merged row.
                            // For any other integer field the same input adds message 20 and fails
                            // the check.
                            if (sField == "BOOKING_CODE_ID" || sField == "TASK_GENO_KEY" ||
                                sField == "SYSTEM_ID" || sField == "DOC_INT_REV_NO" || sField == "ORDER_ID" ||
                                sField == "TASK_ID" || sField == "IDOC_ID" || sField == "SUB_ACTIVITY_ID" || sField == "COMPLETION_PERCENT")
                            {
                                oDsTempTS.Tables["INPUT_MAIN"].Rows[0][sField] = DBNull.Value;
                            }
                            else
                            {
                                lsParms = new List<string>();
                                lsParms.Add(sField);
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeManagement,
                                                20, lsParms),
                                                "");//invalid int
                                bRet = false;
                            }
                        }
                        else
                        {
                            oDsTempTS.Tables["INPUT_MAIN"].Rows[0][sField] = nValue;
                        }

                    }
                    else if (oDsTempTS.Tables["INPUT_MAIN"].Columns[sField].DataType == typeof(string))
                    {
                        // Strings are copied exactly as given. An empty string is not equal to a
                        // stored DBNull, so it counts as a change and replaces the null.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0][sField] == DBNull.Value
                            || object.Equals(oDsTempTS.Tables["INPUT_MAIN"].Rows[0][sField], oDsInput.Tables["INPUT_MAIN"].Rows[0][sField]))
                        {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0][sField] = DBNull.Value;
                        }
                        else
                        {
                            oDsTempTS.Tables["INPUT_MAIN"].Rows[0][sField] = oDsInput.Tables["INPUT_MAIN"].Rows[0][sField];
                        }


                    }
                    else if (oDsTempTS.Tables["INPUT_MAIN"].Columns[sField].DataType == typeof(decimal))
                    {
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0][sField] == DBNull.Value
                           || object.Equals(oDsTempTS.Tables["INPUT_MAIN"].Rows[0][sField], oDsInput.Tables["INPUT_MAIN"].Rows[0][sField]))
                        {
                            oDsInput.Tables["INPUT_MAIN"].Rows[0][sField] = DBNull.Value;
                        }
                        else
                        {
                            // The parse result is not checked, so an unparsable value leaves nTemp
                            // at 0 and the merged row gets 0 for that field.
                            decimal.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0][sField].ToString(),
                                                out nTemp);
                            oDsTempTS.Tables["INPUT_MAIN"].Rows[0][sField] = nTemp;
                        }
                    }
                }

                // Both datasets are marked unchanged after the merge, so their row states no
                // longer show the edits made in the loop.
                oDsTempTS.AcceptChanges();
                oDsInput.AcceptChanges();

                CSecurity oSec = new CSecurity(ref moBaton);
                // Checks the admin approval right on the TimeSheet object for the current login.
                if (oSec.CheckSecurity<CEnumerator.TimeSheet.Security>(CEnumerator.Objects.TimeSheet,
                                (int)CEnumerator.TimeSheet.Security.Timesheet,
                                CEnumerator.TimeSheet.Security.Timesheet_AdminApproval,
                                moBaton.msLoginName,
                                false) == CEnumerator.SecurityAccess.Granted)
                {
                    bAuthorTsOrAdmin = true;
                }
                else
                {
                    // When access is not granted, the newest entry in moBaton.Messages is removed,
                    // so this check leaves no message of its own; the creator and owner checks
                    // below decide instead.
                    moBaton.Messages.Remove(moBaton.Messages[moBaton.Messages.Count - 1]);
                }

                if (!bAuthorTsOrAdmin)
                {
                    // A non-admin must be linked to the entry. The first count looks for a
                    // TSHT_TIME_LOGS row with this TL_ID whose CREATED_BY equals the caller's
                    // login.
                    oDsTempTSDate = new DataSet();
                    CSQLManager.MakeParm(ref oDsTempTSDate,
                                        "TL_ID",
                                        CEnumerator.DBManager.DataTypes.Int,
                                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString(),
                                        CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDsTempTSDate,
                                        "CREATED_BY",
                                        CEnumerator.DBManager.DataTypes.String,
                                        moBaton.msLoginName.ToString(),
                                        CEnumerator.DBManager.DBOperators.EqualTo);
                    if (oDB.GetRowCount("TSHT_TIME_LOGS", "TL_DATE", oDsTempTSDate) < 1)
                    {
                        // Failing that, an entry whose LOGIN_NAME is the caller also qualifies.
                        // Only when both counts are zero is message 33 added.
                        oDsTempTSDate = new DataSet();
                        CSQLManager.MakeParm(ref oDsTempTSDate,
                                            "TL_ID",
                                            CEnumerator.DBManager.DataTypes.Int,
                                            oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString(),
                                            CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDsTempTSDate,
                                            "LOGIN_NAME",
                                            CEnumerator.DBManager.DataTypes.String,
                                            moBaton.msLoginName.ToString(),
                                            CEnumerator.DBManager.DBOperators.EqualTo);

                        if (oDB.GetRowCount("TSHT_TIME_LOGS", "TL_DATE", oDsTempTSDate) < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeManagement,
                                            33, null),
                                            "");//Not Authorised
                            bRet = false;
                        }
                    }
                }

                // Merge errors and authorisation errors stop processing here, before the merged
                // record is validated.
                if (!bRet)
                {
                    return nRC;
                }

                // TL_ID is in the merge skip list, so when the stored query does not return it,
                // the value is copied from the request into the merged row.
                if (!oDsTempTS.Tables["INPUT_MAIN"].Columns.Contains("TL_ID"))
                {
                    oDsTempTS.Tables["INPUT_MAIN"].Columns.Add("TL_ID", typeof(int));
                    oDsTempTS.Tables["INPUT_MAIN"].Rows[0]["TL_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"];
                }

                // The merged record, made of the stored values overlaid with the changes, is
                // validated as a whole. A failure only clears bRet, so the remaining checks still
                // report their messages.
                if (ValidateTimeSheet(oDsTempTS, false) == CEnumerator.ReturnCode.Failed)
                {
                    bRet = false;
                }

                if (!bAuthorTsOrAdmin)
                {
                    // Non-admins may change only entries in Rejected, Recorded or
                    // Rejected_Resubmit status. A STATUS that does not parse sets nStatus to 0.
                    int.TryParse(oDsTempTS.Tables[0].Rows[0]["STATUS"].ToString(),
                                    out nStatus);
                    if (nStatus != (int)CEnumerator.TimeSheet.TimeSheetStatus.Rejected
                        && nStatus != (int)(CEnumerator.TimeSheet.TimeSheetStatus.Recorded)
                        && nStatus != (int)(CEnumerator.TimeSheet.TimeSheetStatus.Rejected_Resubmit))
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeManagement,
                                            35, null),
                                            "");//Wrong status for change
                        bRet = false;
                    }

                    // For Rejected_Resubmit, time management query 33, run with the TL_ID and
                    // status, returns a SENT_TO login; sSql is reused to hold that login.
                    if (nStatus == (int)(CEnumerator.TimeSheet.TimeSheetStatus.Rejected_Resubmit))
                    {
                        sSql = string.Empty;
                        DataSet oDsTimezoneName = new DataSet();
                        lsParms = new List<string>();
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString().Length > 0)
                        {
                            lsParms.Add(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TL_ID"].ToString());
                            lsParms.Add(nStatus.ToString());

                            sSql = CSQLManager.GetSQL(CEnumerator.Modules.TimeManagement,
                                                33, lsParms);//get time information

                            oDsTimezoneName = oDB.GetData(sSql,false);

                            if (oDsTimezoneName != null && oDsTimezoneName.Tables.Count > 0
                            && oDsTimezoneName.Tables[0].Rows.Count > 0)
                            {
                                sSql = oDsTimezoneName.Tables[0].Rows[0]["SENT_TO"].ToString();
                                // The caller is refused with message 108, which names the SENT_TO
                                // login, only when three things hold: they are not that login,
                                // they are not the entry's owner, and SENT_TO has more than one
                                // character. Both comparisons ignore case by using ToUpper.
                                if (sSql.ToUpper() != moBaton.msLoginName.ToUpper() && oDsTempTS.Tables[0].Rows[0]["LOGIN_NAME"].ToString().ToUpper() != moBaton.msLoginName.ToUpper() && sSql.Length > 1)
                              {
                                    lsParms = new List<string>();
                                    lsParms.Add(sSql);
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeManagement,
                                        108, lsParms),
                                        "");//You are not the N Manager for this employee
                                    bRet = false;
                                }                                   
                            }
                        }
                    }
                }

                // Status is read again for every caller, admins included, because the daily limit
                // below applies whatever the caller's role.
                int.TryParse(oDsTempTS.Tables[0].Rows[0]["STATUS"].ToString(), out nStatus);

                // The daily total is checked only for entries that are Saved, Submitted or
                // Approved and have a non-empty DURATION.
                if (nStatus == (int)CEnumerator.TimeSheet.TimeSheetStatus.Saved
                    || nStatus == (int)CEnumerator.TimeSheet.TimeSheetStatus.Submitted
                    || nStatus == (int)CEnumerator.TimeSheet.TimeSheetStatus.Approved)
                {
                    if (oDsTempTS.Tables[0].Rows[0]["DURATION"].ToString().Length > 0)
                    {
                        lsParms = new List<string>();
                        lsParms.Add(nId.ToString());
                        lsParms.Add(moBaton.msLoginName.ToString());
                        // Query 55 takes the id, the login and the client's UTC offset. The
                        // TL_DATE it returns, when there is one, is used in place of the merged
                        // row's date.
                        lsParms.Add(oUtil.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));

                        sSql = CSQLManager.GetSQL(CEnumerator.Modules.TimeManagement,
                                            55, lsParms);//get time information

                        oDsDuration = new DataSet();
                        oDsDuration = oDB.GetData(sSql,false);

                        // Query 58 receives the entry owner's login rather than the caller's, so
                        // an admin editing someone else's entry checks that person's day.
                        sWho = oDsTempTS.Tables[0].Rows[0]["LOGIN_NAME"].ToString();

                        lsParms = new List<string>();
                        lsParms.Add(sWho.ToString());

                        if (oDsDuration != null && oDsDuration.Tables.Count > 0
                            && oDsDuration.Tables[0].Rows.Count > 0)
                        {

                            DateTime.TryParse(oDsDuration.Tables[0].Rows[0]["TL_DATE"].ToString(),
                                              out dtTemp);
                        }
                        else
                        {//take the timesheet date
                            DateTime.TryParse(oDsTempTS.Tables[0].Rows[0]["TL_DATE"].ToString(),
                                                out dtTemp);
                        }
                        // The date is sent as yyyy/MM/dd in the invariant culture. If TL_DATE did
                        // not parse, dtTemp is DateTime.MinValue and 0001/01/01 is sent.
                        lsParms.Add(dtTemp.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
                        lsParms.Add(nId.ToString());
                        lsParms.Add(oDsTempTS.Tables[0].Rows[0]["DURATION"].ToString());
                        // The zone is chosen in this order: the request's TIME_ZONE_ID, then the
                        // one from query 55, then the client's zone. An id unknown to the system
                        // makes FindSystemTimeZoneById throw, which ends in the catch block with
                        // message 1.
                        if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_ZONE_ID"].ToString().Length>0) {

                           tiTimeZone = TimeZoneInfo.FindSystemTimeZoneById(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TIME_ZONE_ID"].ToString());
                           lsParms.Add(oUtil.GetUTCOffsetValue(tiTimeZone.Id.ToString()));
                        }
                           else if(oDsDuration != null && oDsDuration.Tables.Count > 0
                                && oDsDuration.Tables[0].Rows.Count > 0
                                && oDsDuration.Tables[0].Rows[0]["TIME_ZONE_ID"].ToString().Length > 0)
                        {
                            tiTimeZone = TimeZoneInfo.FindSystemTimeZoneById(oDsDuration.Tables[0].Rows[0]["TIME_ZONE_ID"].ToString());
                            lsParms.Add(oUtil.GetUTCOffsetValue(tiTimeZone.Id.ToString()));
                        }
                        else
                        {
                            lsParms.Add(oUtil.GetUTCOffsetValue(moBaton.clientTimeZone.Id.ToString()));
                        }



                       // Query 58 receives the owner login, the date, the id, the duration and the
                       // UTC offset, in that order.
                       sSql = CSQLManager.GetSQL(CEnumerator.Modules.TimeManagement,
                                        58, lsParms);//get time information

                        oDsZone=new DataSet();
                        oDsZone = oDB.GetData(sSql,false);

                        // A returned DURATION above 24, for example 25.5, adds message 29 with the
                        // formatted date, while exactly 24 passes. A non-numeric DURATION makes
                        // decimal.Parse throw and lands in the catch block.
                        if (oDsZone != null && oDsZone.Tables.Count > 0
                                && oDsZone.Tables[0].Rows.Count > 0
                                && oDsZone.Tables[0].Rows[0]["DURATION"].ToString().Length>0
                                && decimal.Parse(oDsZone.Tables[0].Rows[0]["DURATION"].ToString())>24)
                        {
                            lsParms = new List<string>();
                           
                            lsParms.Add(oTool.FormatDate(dtTemp.ToString(),CEnumerator.Utilities.CustomDateFormat.Max_DateTime));
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeManagement,
                                        29, lsParms),
                                        "");//Time has gone over 24 hours for the day
                            bRet = false;
                        }                        
                    }
                }

                // When the request carries custom property rows, those rows are validated.
                // Otherwise the entry is checked for mandatory properties it already has.
                if (oDsInput.Tables.Contains("TIME_SHEET_CUSTOM_PROPERTY")
                                        && oDsInput.Tables["TIME_SHEET_CUSTOM_PROPERTY"].Rows.Count > 0)
                {
                    //with CP
                    if (oCustomProperties == null)
                    {
                        oCustomProperties = new CCustomProperties(ref moBaton);
                    }

                    oDsCPType = oCustomProperties.GetSchemaSaveCustomProperties();

                    oDrSelected = null;
                    // Only rows for this timesheet, with object type TimeSheet and OBJECT_ID nId,
                    // are validated. If no rows match, no custom property check runs at all.
                    oDrSelected = oDsInput.Tables["TIME_SHEET_CUSTOM_PROPERTY"].Select("OBJECT_TYPE = " + (int)CEnumerator.Objects.TimeSheet
                                                                        + " AND OBJECT_ID = " + nId);

                    if (oDrSelected != null && oDrSelected.Length > 0)
                    {
                        oDsLov = new DataSet();
                        // Merging the selected rows into an empty dataset copies them, together
                        // with their schema, into Tables[0].
                        oDsLov.Merge(oDrSelected);

                        oDrTmp = null;
                        // The schema dataset from GetSchemaSaveCustomProperties gets one
                        // INPUT_MAIN header row and one INPUT_PROPERTIES row per property, and all
                        // of them use PROCESS_ID 1.
                        oDrTmp = oDsCPType.Tables["INPUT_MAIN"].NewRow();
                        oDrTmp["PROCESS_ID"] = 1;
                        oDrTmp["OBJECT_ID"] = nId;
                        oDrTmp["OBJECT_TYPE"] = (int)CEnumerator.Objects.TimeSheet;
                        oDsCPType.Tables["INPUT_MAIN"].Rows.Add(oDrTmp);

                        for (int nI = 0; nI < oDsLov.Tables[0].Rows.Count; nI++)
                        {
                            oDrTmp = null;
                            oDrTmp = oDsCPType.Tables["INPUT_PROPERTIES"].NewRow();
                            oDrTmp["PROCESS_ID"] = 1;
                            oDrTmp["CHAR_FIELD"] = oDsLov.Tables[0].Rows[nI]["CHAR_FIELD"];
                            oDrTmp["CHAR_VALUE"] = oDsLov.Tables[0].Rows[nI]["CHAR_VALUE"];
                            oDrTmp["LOV_ID"] = oDsLov.Tables[0].Rows[nI]["LOV_ID"];
                            oDsCPType.Tables["INPUT_PROPERTIES"].Rows.Add(oDrTmp);
                        }

                        oDsCPType.AcceptChanges();

                        // Any result other than Success clears bRet; the other checks are not
                        // affected.
                        if (oCustomProperties.ValidateSaveCustomProperties(ref oDsCPType)
                                    != CEnumerator.ReturnCode.Success)
                        {
                            bRet = false;
                        }
                    }
                }
                else
                {
                    //without cp but check mandatory custom property
                    oDB = new CDBManager(ref moBaton);
                    // The GENEALOGY row for the TimeSheet object at LEVEL_NUMBER -1 supplies the
                    // GENO_KEY used by the property lookup and the mandatory check.
                    oDsCheckTs = new DataSet();
                    CSQLManager.MakeParm(ref oDsCheckTs,
                                            "OBJECT",
                                            CEnumerator.DBManager.DataTypes.String,
                                            ((int)CEnumerator.Objects.TimeSheet).ToString(),
                                            CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref oDsCheckTs,
                                            "LEVEL_NUMBER",
                                            CEnumerator.DBManager.DataTypes.Int,
                                            "-1",
                                            CEnumerator.DBManager.DBOperators.EqualTo);
                    oDB.GetFieldValue("GENEALOGY", "GENO_KEY", ref nGenoKey, oDsCheckTs);

                    lsParms = new List<string>();
                    lsParms.Add(((int)CEnumerator.Objects.TimeSheet).ToString());
                    lsParms.Add(nGenoKey.ToString());
                    // Custom properties query 14 is cut down to FIELD_NAME and CHAR_NAME and run
                    // for that object type and key. The mandatory check runs only if it returns
                    // rows, and a failed check adds message 80.
                    sSql = CSQLManager.GetSQL(CEnumerator.Modules.CustomProperties,
                                        14, lsParms);
                    sSql = CSQLManager.FilterFields(sSql, "FIELD_NAME,CHAR_NAME");

                    oDsLov = new DataSet();
                    oDsLov = oDB.GetData(sSql,false);

                    if (oDsLov != null && oDsLov.Tables.Count > 0
                        && oDsLov.Tables[0].Rows.Count > 0)
                    {
                        if (oCustomProperties == null)
                        {
                            oCustomProperties = new CCustomProperties(ref moBaton);
                        }

                        if (oCustomProperties.CheckMandatoryCustomProperties(nId,
                                                        0,
                                                        CEnumerator.Objects.TimeSheet,
                                                        nGenoKey) != CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.CustomProperties,
                                            80, null),
                                        "");//mandatory custom property is missing
                            bRet = false;
                        }
                    }
                }

                // Success is returned only when no check cleared bRet; early returns and
                // exceptions leave nRC as Failed.
                if (bRet)
                {
                    nRC = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing request column, an unknown time zone or a
                // non-numeric DURATION, is reported as message 1 with the exception text, and nRC
                // stays Failed.
                lsParms = new List<string>();
                lsParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TimeManagement,
                                1,
                                lsParms), "");//Error while update Timesheet
            }
            finally
            {
                //purge
                oDia.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                // The End diagnosis trigger just above also runs on the early returns inside the
                // try block; the assignments here only release references.
                oDia = null;
                oDB = null;
                oDsTempTS = null;
                lsParms = null;
                oDsLov = null;
                oDsCPType = null;
                oDsCheckTs = null;
                oDrSelected = null;
                oDrTmp = null;
                oDsDuration = null;
                oCustomProperties = null;
                oDsTempTSDate = null;
                oTool = null;
                oUtil = null;
            }
            return nRC;
        }
    }
}
