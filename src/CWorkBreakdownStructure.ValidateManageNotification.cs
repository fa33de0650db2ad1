/*
 * Validates a request to add or update task notifications and task rule notifications for one work
 * breakdown structure task, returning IsValid only when every check passes and WarningReturn
 * otherwise. It reads the task and process IDs from the first INPUT_MAIN row, confirms the task
 * exists in WBS_DETAILS, looks up its WBS ID for an edit-security check unless SKIP_EDIT_SECURITY
 * is "1", and rejects summary tasks; each of these stops at its first failure. It then checks the
 * four input tables in turn for repeated rows, unrecognised event types, unknown contacts, rules
 * or notification IDs, and notifications that already exist, building SQL through CSQLManager and
 * running it through CDBManager. Most failures in that stage clear a flag instead of returning,
 * each adding a message to moBaton and a row to PROCESS_DETAILS, so the caller can see several
 * problems from one call.
 */
using static Wrench_Shared.CEnumerator.WorkBreakdownStructure;
using Wrench_Utilities;
using Wrench_MessageBank;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_SQLBank;
using PelvaNix;
using Wrench_Shared;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.WorkOrder;
using WSShared = Wrench_Shared.CEnumerator.WorkBreakdownStructure;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        private CEnumerator.ReturnCode ValidateManageNotification(ref DataSet odsInputData)
        {
            // Diagnostics are bracketed with StartMethod here and EndMethod in the finally block,
            // so the end marker is written on every exit path, including early returns and caught
            // exceptions.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager;
            // Starts as WarningReturn so every early return and the exception path report failure;
            // only the final lbValid check can change it to IsValid.
            CEnumerator.ReturnCode lnRC = CEnumerator.ReturnCode.WarningReturn;
            CTools oCTools = null;
            DataSet oDS = null;
            DataTable odtProcessDetails = null;
            string lsSQLQuery = string.Empty;
            string lsConcatenatedRuleConditions = string.Empty;
            string lsConcatenatedLoginName = string.Empty;
            string lsConcatenatedRuleIDs = string.Empty;
            List<string> loSQLQueries = null; List<string> loArgList = null;
            List<string> loArgs = null;
            // These -1 defaults are overwritten by TryParse or GetFieldValue before use; a failed
            // TryParse sets the value to 0, not -1.
            int llTaskID = -1;
            int llProcessID = -1;
            int llRecordCount = 0;
            int llWbsId = -1;
            int llIsSummary = -1;
            DataSet oParm = null;
            string lsComment = string.Empty;
            string lsConcatenatedNotificationIDs = string.Empty;
            string lsConcatenatedConditions = string.Empty;
            // Cleared by any failed check in the four notification sections; those checks keep
            // running after a failure so each one can add its own message and PROCESS_DETAILS row.
            bool lbValid = true;
            bool lbSkipEditSecurity = false;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.StartMethod);

                // A missing INPUT_MAIN table makes the indexer return null and the Rows access
                // throw, which lands in the catch block and still returns WarningReturn.
                if (odsInputData == null || odsInputData.Tables.Count < 1 || odsInputData.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.INPUTDATASETMISSING));
                    return lnRC;
                }

                // Field-level checks on the input are done by ValidateDataManageNotification
                // first; when it reports anything but IsValid, this method returns without adding
                // a message of its own.
                if (ValidateDataManageNotification(odsInputData) != CEnumerator.ReturnCode.IsValid)
                {
                    return lnRC;
                }

                oCTools = new CTools(ref moBaton);
                // Every later failure path writes into PROCESS_DETAILS, so the table is created
                // and added when the caller did not supply one; an existing table is reused and
                // its rows kept.
                if (!odsInputData.Tables.Contains("PROCESS_DETAILS"))
                {
                    odtProcessDetails = new DataTable();
                    odtProcessDetails.TableName = "PROCESS_DETAILS";
                    odtProcessDetails = oCTools.CreateTableProcessDetails();
                    odsInputData.Tables.Add(odtProcessDetails);
                }
                oCDBManager = new CDBManager(ref moBaton);
                // Only the first INPUT_MAIN row is read. If TASK_ID is not a number, for example
                // "abc", TryParse leaves llTaskID at 0 and the lookups below run against task 0.
                int.TryParse(odsInputData.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out llTaskID);
                int.TryParse(odsInputData.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out llProcessID);
                // This label is passed to every FillProcessDetails call below, so all rows this
                // method adds share it.
                lsComment = "WBS Task Notification";

                // The row count confirms the task is present in WBS_DETAILS before any field is
                // read from it; a count of zero or less is reported as an invalid WBS ID.
                CSQLManager.MakeParm(ref oParm, "TASK_ID", DataTypes.LongInteger, llTaskID.ToString(), DBOperators.Equal_To);
                llRecordCount = oCDBManager.GetRowCount("WBS_DETAILS", "TASK_ID", oParm);
                if (llRecordCount <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.WBS_IDS_INVALID));
                    // Each failure records the process ID, the task as the object, the text of the
                    // message just added (the last entry in moBaton.Messages) and an error code,
                    // with a NotApplicable return code and Error type.
                    oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.TASK_ID_INVALID), CEnumerator.ErrorType.Error);
                    return lnRC;
                }

                // A new parameter set is built so this lookup does not start from the one used for
                // the row count; the same pattern is repeated before the IS_SUMMARY lookup.
                oParm = new DataSet();
                CSQLManager.MakeParm(ref oParm, "TASK_ID", DataTypes.LongInteger, llTaskID.ToString(), DBOperators.Equal_To);
                // The WBS ID is needed because edit rights are checked on the work breakdown
                // structure, not on the task; a result of -1 from GetFieldValue is treated as a
                // failed read.
                if ((int)oCDBManager.GetFieldValue<int>("WBS_DETAILS", "WBS_ID", ref llWbsId, oParm) == -1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.GETDATAFAILED));
                    oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.GETDATAFAILED), CEnumerator.ErrorType.Error);
                    return lnRC;
                }

                // The column is optional and only the exact string "1" turns the security check
                // off; values such as "true" or "Y" leave it on.
                if (odsInputData.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY") && odsInputData.Tables["INPUT_MAIN"].Rows[0]["SKIP_EDIT_SECURITY"].ToString().Equals("1"))
                {
                    lbSkipEditSecurity = true;
                }

                // Anything other than ReadWrite access for the logged-in user on this WBS stops
                // validation; when lbSkipEditSecurity is true the && skips creating CSecurity at
                // all.
                if (!lbSkipEditSecurity && new CSecurity(ref moBaton).CheckSecurity<CEnumerator.WorkBreakdownStructure.Security>(CEnumerator.Objects.WorkBreakdownStructure,
                                                                                                                                            llWbsId,
                                                                                                                                            CEnumerator.WorkBreakdownStructure.Security.Edit,
                                                                                                                                            moBaton.msLoginName,
                                                                                                                                            false) != CEnumerator.SecurityAccess.ReadWrite)
                {
                    // No message is added on this path, so the row takes its text from whatever
                    // message is last in moBaton.Messages and uses -1 as the error code.
                    oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1, CEnumerator.ErrorType.Error);
                    return lnRC;
                }

                oParm = new DataSet();
                CSQLManager.MakeParm(ref oParm, "TASK_ID", DataTypes.LongInteger, llTaskID.ToString(), DBOperators.Equal_To);
                // IS_SUMMARY is read from the same WBS_DETAILS row by TASK_ID to decide whether
                // notifications may be attached to this task.
                if ((int)oCDBManager.GetFieldValue<int>("WBS_DETAILS", "IS_SUMMARY", ref llIsSummary, oParm) == -1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.GETDATAFAILED));
                    oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.GETDATAFAILED), CEnumerator.ErrorType.Error);
                    return lnRC;
                }

                // A value of exactly 1 marks a summary (parent) task and is rejected; any other
                // value read, such as 0, lets validation go on.
                if (llIsSummary == 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.PARENT_TASK_NOTIFICATION_INVALID));
                    oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.PARENT_TASK_NOTIFICATION_INVALID), CEnumerator.ErrorType.Error);
                    return lnRC;
                }

                // This table and the three below are looked up by name; if one is absent the
                // indexer returns null, the Rows access throws, and the catch block reports it.
                if (odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].Rows.Count > 0)
                {
                    // Distinct login names for the contacts lookup, each prefixed with N and
                    // wrapped in the quote token; rows whose LOGIN_NAME is an empty string are
                    // left out.
                    string[] loLoginNames = odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].AsEnumerable()
                                   .Where(row => row.Field<string>("LOGIN_NAME") != string.Empty)
                                   .Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*").Distinct() // N for handling NVarChar() alphanumeric input text
                                   .ToArray();
                    // Joined with commas, e.g. names ann and bob give two wrapped entries
                    // separated by one comma, passed as the single argument of the contacts query.
                    lsConcatenatedLoginName = string.Join(",", loLoginNames);

                    // The inner join keeps only rows whose NOTIFICATION_EVENT_TYPE equals a
                    // defined NotificationEventType value, so a row with a value outside the enum
                    // drops out and the count below falls short of the row count.
                    var missingTypes = odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].AsEnumerable()
                     .Join(Enum.GetValues(typeof(CEnumerator.WorkBreakdownStructure.NotificationEventType)).Cast<CEnumerator.WorkBreakdownStructure.NotificationEventType>(), row => row.Field<CEnumerator.WorkBreakdownStructure.NotificationEventType>("NOTIFICATION_EVENT_TYPE"), t => t, (row, t) => row);
                    List<string> tmpReals = missingTypes.AsEnumerable().Select(r => r["NOTIFICATION_EVENT_TYPE"].ToString()).ToList();
                    // One bracketed condition per distinct login name and event type pair, again
                    // skipping empty login names, for the query that looks for notifications
                    // already on the task.
                    string[] newCVersion = odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].AsEnumerable().Where(row => row.Field<string>("LOGIN_NAME") != string.Empty)
                                          .Select(row => "(" + "LOGIN_NAME = " + "*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*" + " AND NOTIFICATION_EVENT_TYPE = " + row.Field<int>("NOTIFICATION_EVENT_TYPE") + ")")
                                          .Distinct().ToArray();
                    // The separator has no spaces, so two pairs become "(LOGIN_NAME = ... AND
                    // NOTIFICATION_EVENT_TYPE = 1)OR(LOGIN_NAME = ... AND NOTIFICATION_EVENT_TYPE
                    // = 2)"; the brackets keep the terms apart.
                    lsConcatenatedConditions = string.Join<string>("OR", newCVersion);

                    loSQLQueries = new List<string>();
                    loArgList = new List<string>();
                    loArgList.Add(lsConcatenatedLoginName);
                    // Query order matters: results are read back by position, so Tables[0] must
                    // answer this contacts query and Tables[1] the existing-notification query
                    // added next.
                    lsSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.Interface, (int)CEnumerator.Interface.CSQL.GET_CONTACTS_BY_IDS, loArgList);
                    loSQLQueries.Add(lsSQLQuery);

                    loArgList = new List<string>();
                    loArgList.Add(llTaskID.ToString());
                    loArgList.Add(lsConcatenatedConditions);

                    // Arguments are the task ID first and the joined conditions second, in the
                    // order the GET_TASK_NOTIFICATION SQL expects them.
                    lsSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CSQL.GET_TASK_NOTIFICATION_BY_TASK_ID_AND_LOGIN_NAMES_AND_OPTION_IDS, loArgList);
                    loSQLQueries.Add(lsSQLQuery);

                    oDS = new DataSet();
                    // Both queries go to the database in one GetData call; the checks below read a
                    // COUNT column from the first row of each result table.
                    oDS = oCDBManager.GetData(loSQLQueries, false);

                    // Fewer distinct conditions than input rows means a repeated login and event
                    // type pair, e.g. three rows where two share ann and type 1 give 2 against 3.
                    // Rows with an empty login name are not in newCVersion either, so they also
                    // trip this check.
                    if (newCVersion.Length != odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.NOTIFICATION_LOGIN_NAME_OPTION_ID_COMBINATION_NOT_UNIQUE));
                        oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.NOTIFICATION_LOGIN_NAME_OPTION_ID_COMBINATION_NOT_UNIQUE), CEnumerator.ErrorType.Error);
                        lbValid = false;
                    }

                    // tmpReals holds one entry per row that survived the enum join, so any row
                    // with an undefined event type makes this count smaller than the row count.
                    if (tmpReals.Count != odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.DUPLICATE_NOTIFICATION_ENTRY));
                        oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.DUPLICATE_ENTRY), CEnumerator.ErrorType.Error);
                        lbValid = false;
                    }

                    // When GetData returns null or no tables, the contact and
                    // existing-notification checks are skipped and add no failures.
                    if (oDS != null && oDS.Tables.Count > 0)
                    {
                        if (oDS.Tables[0].Rows.Count > 0)
                        {
                            // The contacts query is compared with the number of distinct names,
                            // e.g. ann, bob, ann give 2 names; a COUNT of 1 means one name has no
                            // matching contact.
                            int.TryParse(oDS.Tables[0].Rows[0]["COUNT"].ToString(), out llRecordCount);
                            if (loLoginNames.Length != llRecordCount)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Interface, (int)CEnumerator.Interface.CMsg.CONTACT_NOT_FOUND));
                                oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.Interface, (int)CEnumerator.Interface.CMsg.CONTACT_NOT_FOUND), CEnumerator.ErrorType.Error);
                                lbValid = false;
                            }
                        }

                        if (oDS.Tables[1].Rows.Count > 0)
                        {
                            // Any existing notification matching one of the login and event type
                            // pairs on this task is a conflict, so a COUNT above 0 fails.
                            int.TryParse(oDS.Tables[1].Rows[0]["COUNT"].ToString(), out llRecordCount);
                            if (llRecordCount > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.OVERALL_RECORDS_FOUND));
                                oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.NOTIFICATION_EXIST), CEnumerator.ErrorType.Error);
                                lbValid = false;
                            }
                        }
                    }
                }
                // Update rows are identified only by NOTIFICATION_ID; the IDs must be unique
                // within the request and all present in the database.
                if (odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].Rows.Count > 0)
                {
                    var result = odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].AsEnumerable()
                                 .Select(row => row.Field<int>("NOTIFICATION_ID")).Distinct().ToArray();
                    // The distinct IDs, e.g. 5, 7 and 9, are joined as "5,7,9" for the lookup
                    // query.
                    lsConcatenatedNotificationIDs = string.Join<int>(",", result);

                    loSQLQueries = new List<string>();
                    loArgList = new List<string>();
                    loArgList.Add(lsConcatenatedNotificationIDs);
                    lsSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CSQL.GET_TASK_NOTIFICATIONS_BY_NOTIFICATION_IDS, loArgList);
                    loSQLQueries.Add(lsSQLQuery);

                    oDS = new DataSet();
                    oDS = oCDBManager.GetData(loSQLQueries, false);


                    // A repeated ID shrinks the distinct array, e.g. rows with IDs 5, 5 and 7 give
                    // 2 against 3 rows.
                    if (result.Length != odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.NOTIFICATION_ID_IS_NOTUNIQUE));
                        oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.NOTIFICATION_ID_IS_NOTUNIQUE), CEnumerator.ErrorType.Error);
                        lbValid = false;
                    }

                    // If the lookup returns nothing usable, the found-count check is skipped and
                    // adds no failure.
                    if (oDS != null && oDS.Tables.Count > 0 
                        && oDS.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDS.Tables[0].Rows[0]["COUNT"].ToString(), out llRecordCount);
                        // The database COUNT must equal the number of distinct IDs sent; e.g.
                        // three IDs with a COUNT of 2 means one notification was not found.
                        if (result.Length != llRecordCount)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.NOT_ALL_TASK_NOTIFICATIONS_FOUND));
                            oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.RECORDS_NOT_FOUND), CEnumerator.ErrorType.Error);
                            lbValid = false;
                        }
                    }
                }

                //Rule Notification:

                // to Add:
                if (odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].Rows.Count > 0)
                {
                    int llNotificationCount = -1;
                    // The anonymous type compares by value on all three fields, so Distinct
                    // removes rows that repeat the same login name, rule ID and event type; the
                    // TryParse only turns that count back into an int.
                    int.TryParse((odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].AsEnumerable()
                                       .Select(row => new {
                                           Row1 = row.Field<string>("LOGIN_NAME"),
                                           Row2 = row.Field<int>("RULE_ID"),
                                           Row3 = row.Field<int>("NOTIFICATION_EVENT_TYPE")
                                       }).Distinct().ToList().Count()).ToString(), out llNotificationCount);

                    // Unlike the other checks in these sections, a repeated login, rule and event
                    // type combination returns straight away, so no rule-notification query runs
                    // and later sections are not checked.
                    if (llNotificationCount != odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.NOTIFICATION_LOGIN_NAME_OPTION_ID_COMBINATION_NOT_UNIQUE));
                        oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.NOTIFICATION_LOGIN_NAME_OPTION_ID_COMBINATION_NOT_UNIQUE), CEnumerator.ErrorType.Error);
                        return lnRC;
                    }

                    // Built the same way as the task notification list: distinct, non-empty login
                    // names wrapped for the contacts query.
                    string[] loLoginNames = odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].AsEnumerable()
                                   .Where(row => row.Field<string>("LOGIN_NAME") != string.Empty)
                                   .Select(row => "N*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*").Distinct() // N for handling NVarChar() alphanumeric input text
                                   .ToArray();
                    lsConcatenatedLoginName = string.Join(",", loLoginNames);

                    // Distinct rule IDs, e.g. rows with rules 4, 4 and 6 give "4,6", compared
                    // later with the number of matching rules found.
                    string[] loRuleIDs = odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].AsEnumerable()
                                   .Select(row => row.Field<int>("RULE_ID").ToString())
                                   .Distinct()
                                   .ToArray();
                    lsConcatenatedRuleIDs = string.Join(",", loRuleIDs);

                    // Same enum join as for task notifications: only rows with a defined
                    // NotificationEventType survive, so an undefined type shows up as a shortfall
                    // in tmpReals.
                    var missingTypes = odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].AsEnumerable()
                     .Join(Enum.GetValues(typeof(CEnumerator.WorkBreakdownStructure.NotificationEventType)).Cast<CEnumerator.WorkBreakdownStructure.NotificationEventType>(), row => row.Field<CEnumerator.WorkBreakdownStructure.NotificationEventType>("NOTIFICATION_EVENT_TYPE"), t => t, (row, t) => row);
                    List<string> tmpReals = missingTypes.AsEnumerable().Select(r => r["NOTIFICATION_EVENT_TYPE"].ToString()).ToList();

                    // Each condition here also includes RULE_ID, so the existing-entry query
                    // matches on login name, event type and rule together.
                    string[] newCVersion = odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].AsEnumerable().Where(row => row.Field<string>("LOGIN_NAME") != string.Empty)
                                          .Select(row => "(" + "LOGIN_NAME = " + "*_NCS_SINGLE_QUOTES_*" + row.Field<string>("LOGIN_NAME") + "*_NCS_SINGLE_QUOTES_*" + " AND NOTIFICATION_EVENT_TYPE = " + row.Field<int>("NOTIFICATION_EVENT_TYPE") + " AND RULE_ID = " + row.Field<int>("RULE_ID") + ")")
                                          .Distinct().ToArray();
                    lsConcatenatedRuleConditions = string.Join<string>("OR", newCVersion);

                    // Three queries are sent in this order and read back as Tables[0] contacts,
                    // Tables[1] rules and Tables[2] existing rule notifications; reordering them
                    // would mismatch the checks below.
                    loSQLQueries = new List<string>();
                    loArgList = new List<string>();
                    loArgList.Add(lsConcatenatedLoginName);
                    loSQLQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Interface, (int)CEnumerator.Interface.CSQL.GET_CONTACTS_BY_IDS, loArgList));

                    loArgList = new List<string>();
                    loArgList.Add(llTaskID.ToString());
                    loArgList.Add(lsConcatenatedRuleIDs);
                    // The rule lookup gets the task ID and the comma-joined rule IDs, in that
                    // order.
                    loSQLQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CSQL.GET_RULE_BY_RULE_ID_AND_LOGIN_NAME_AND_OPTION_ID, loArgList));

                    loArgList = new List<string>();
                    loArgList.Add(llTaskID.ToString());
                    loArgList.Add(lsConcatenatedRuleConditions);
                    loSQLQueries.Add(CSQLManager.GetSQL(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CSQL.GET_TASK_RULE_NOTIFICATION_BY_TASK_RULE_ID_AND_LOGIN_NAMES_AND_OPTION_IDS, loArgList));

                    oDS = new DataSet();
                    oDS = oCDBManager.GetData(loSQLQueries, false);

                    if (tmpReals.Count != odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.DUPLICATE_NOTIFICATION_ENTRY));
                        oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.DUPLICATE_ENTRY), CEnumerator.ErrorType.Error);
                        lbValid = false;
                    }

                    if (oDS != null && oDS.Tables.Count > 0)
                    {
                        // Each table access here is guarded by a table count, so a result set with
                        // fewer tables only skips the checks for the missing ones.
                        if (oDS.Tables.Count > 0 && oDS.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDS.Tables[0].Rows[0]["COUNT"].ToString(), out llRecordCount);
                            // Same contact test as above: the distinct login name count must equal
                            // the contacts found.
                            if (loLoginNames.Length != llRecordCount)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Interface, (int)CEnumerator.Interface.CMsg.CONTACT_NOT_FOUND));
                                oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.Interface, (int)CEnumerator.Interface.CMsg.CONTACT_NOT_FOUND), CEnumerator.ErrorType.Error);
                                lbValid = false;
                            }
                        }

                        if (oDS.Tables.Count > 1 && oDS.Tables[1].Rows.Count > 0)
                        {
                            int.TryParse(oDS.Tables[1].Rows[0]["COUNT"].ToString(), out llRecordCount);
                            // The number of rules found for this task must equal the number of
                            // distinct rule IDs; e.g. rules 4 and 6 with a COUNT of 1 means one
                            // rule is not linked, reported as an orphan entry.
                            if (llRecordCount != loRuleIDs.Length)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.ORPHAN_RULE_NOTIFICATION_ENTRY));
                                oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.ORPHAN_RULE_NOTIFICATION_ENTRY), CEnumerator.ErrorType.Error);
                                lbValid = false;
                            }
                        }

                        if (oDS.Tables.Count > 2 && oDS.Tables[2].Rows.Count > 0)
                        {
                            int.TryParse(oDS.Tables[2].Rows[0]["COUNT"].ToString(), out llRecordCount);
                            // Any existing rule notification matching a login, event type and rule
                            // combination on this task is a conflict.
                            if (llRecordCount > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.RULE_NOTIFICATION_EXIST));
                                oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.RULE_NOTIFICATION_EXIST), CEnumerator.ErrorType.Error);
                                lbValid = false;
                            }
                        }
                    }
                }

                //for updation:
                if (odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].Rows.Count > 0)
                {
                    // Rule notification updates follow the task notification update checks:
                    // distinct NOTIFICATION_IDs must match the row count and the number found.
                    var result = odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].AsEnumerable()
                                 .Select(row => row.Field<int>("NOTIFICATION_ID")).Distinct().ToArray();
                    lsConcatenatedNotificationIDs = string.Join<int>(",", result);

                    loSQLQueries = new List<string>();
                    loArgList = new List<string>();
                    loArgList.Add(lsConcatenatedNotificationIDs);
                    lsSQLQuery = CSQLManager.GetSQL(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CSQL.GET_TASK_RULE_NOTIFICATIONS_BY_NOTIFICATION_IDS, loArgList);
                    loSQLQueries.Add(lsSQLQuery);

                    oDS = new DataSet();
                    oDS = oCDBManager.GetData(loSQLQueries, false);


                    // A repeated ID, e.g. 8, 8 and 12, gives 2 distinct IDs against 3 rows.
                    if (result.Length != odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.NOTIFICATION_ID_IS_NOTUNIQUE));
                        oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.NOTIFICATION_ID_IS_NOTUNIQUE), CEnumerator.ErrorType.Error);
                        lbValid = false;
                    }

                    if (oDS != null && oDS.Tables.Count > 0
                        && oDS.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDS.Tables[0].Rows[0]["COUNT"].ToString(), out llRecordCount);
                        // A COUNT smaller than the distinct IDs sent means at least one rule
                        // notification ID does not exist.
                        if (result.Length != llRecordCount)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.NOT_ALL_TASK_NOTIFICATIONS_FOUND));
                            oCTools.FillProcessDetails(odsInputData.Tables["PROCESS_DETAILS"], llProcessID, lsComment, CEnumerator.Objects.Task, llTaskID, "", CEnumerator.ReturnCode.NotApplicable, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), CMsgManager.GetErrorCode(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.RECORDS_NOT_FOUND), CEnumerator.ErrorType.Error);
                            lbValid = false;
                        }
                    }
                }

                // Reached only when no check above cleared the flag; with all four input tables
                // empty, the result is IsValid after the task-level checks.
                if (lbValid)
                {
                    lnRC = CEnumerator.ReturnCode.IsValid;
                }
            }
            catch (Exception exc)
            {
                // The exception text is added as a message, but no PROCESS_DETAILS row is written,
                // and lnRC keeps its earlier value, which stays WarningReturn unless the exception
                // came after it was set.
                loArgs = new List<string>();
                loArgs.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Logic, (int)CEnumerator.BizLogic.CMsg.EXCEPTION, loArgs));
            }
            finally
            {
                // Runs on every exit, including the early returns, so the EndMethod diagnosis
                // always pairs with the StartMethod call.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.EndMethod);
                oDiag = null;
                oCDBManager = null;
                loArgList = null;
                loArgs = null;
                loSQLQueries = null;
                oDS = null;
                oParm = null;
            }
            return lnRC;
        }
    }
}
