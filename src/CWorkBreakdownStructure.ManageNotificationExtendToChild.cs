/*
 * Pushes notification changes made on one task out to the tasks that lookup queries return for it,
 * which the code handles as children. When INPUT_MAIN's EXTEND_TO_CHILD is 1, task-level and
 * rule-level add and update rows are crossed with each returned task, merged with the alerts
 * already stored, split per task into fresh input datasets and passed one at a time to
 * ManageNotification; otherwise the caller's dataset goes to ManageNotification unchanged. The
 * inheritance method fans out to InheritNotificationsFromTaskGenealogy the same way. Per-task
 * outcomes fold into Success, Warning or Failure, with errors recorded in moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns Success when every nested ManageNotification call succeeds, Warning when some
        /// succeed and some fail, and Failure when none succeed, when no nested call is made, or
        /// when an exception occurs. Example: three target tasks where only the second call fails
        /// set both flags, so the result is Warning. The caller's dataset must hold INPUT_MAIN, and
        /// it needs a PROCESS_DETAILS table whenever a nested dataset comes back with one.
        /// </summary>
        public CEnumerator.ReturnCode ManageNotificationExtendToChild(ref DataSet odsInputData)
        {
            #region Declarations
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDBManager;
            DataSet odsInputDataSecurity = null;
            DataSet odsDs = null;
            DataSet odsTaskRuleDs = null;
            DataTable odtInputTaskNotificationDetails = null;
            DataTable odtInputTaskRuleNotificationDetails = null;
            DataTable odtInputTaskRuleNotificationDetailsTemp = null;
            DataTable odtTaskDt = null;
            DataTable odtRuleDt = null;
            // This variable is reused: the task block builds one table, and the rule block
            // replaces it with a new table that also carries RULE_ID.
            DataTable odtMergedNotifications = null;
            DataColumn odcNewColumn = null;
            DataRow[] odrRows = null;
            DataRow odrNewRow = null;
            int miProcessId = -1;
            int miTaskRuleTaskId = -1;
            int miExtendToChild = -1;

            // The two flags record whether any nested call succeeded and whether any failed;
            // together they choose the return code at the end.
            Boolean bSuccessResult = false;
            Boolean bFailureResult = false;

            List<string> oParamsList = null;
            string sSQL = string.Empty;

            #endregion

            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                #region Get Data

                //Validate Dataset
                if (odsInputData == null || odsInputData.Tables.Count == 0
                    || odsInputData.Tables[0].Rows.Count == 0)
                {
                    // Empty or missing input is reported with message 2 of the PROJECTPLAN module
                    // and ends the call before any database work.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTPLAN, 2));
                    return CEnumerator.ReturnCode.Failure;
                }

                // Only the first INPUT_MAIN row is read. int.TryParse writes 0 to its out value
                // when the text is blank or not a number, so the -1 starting values become 0 and
                // an unparsable EXTEND_TO_CHILD takes the pass-through branch. If INPUT_MAIN is
                // absent, the name indexer returns null and the resulting exception is caught,
                // giving Failure.
                int.TryParse(odsInputData.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out miTaskRuleTaskId);
                int.TryParse(odsInputData.Tables["INPUT_MAIN"].Rows[0]["EXTEND_TO_CHILD"].ToString(), out miExtendToChild);
                int.TryParse(odsInputData.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out miProcessId);

                oDBManager = new CDBManager(ref moBaton);

                // Value 1 fans the changes out per target task; any other value hands the whole
                // input to ManageNotification once.
                if (miExtendToChild == 1)
                {
                    // DataTableCollection's name indexer returns null for an absent table, so both
                    // the null test and the row count are needed. The task-level block runs when
                    // either adds or updates are present.
                    if ((odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"] != null && odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].Rows.Count > 0) ||
                         (odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"] != null && odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].Rows.Count > 0))
                    {
                        #region Add/Update Task Notification

                        oParamsList = new List<string>();
                        oParamsList.Add(miTaskRuleTaskId.ToString());
                        // Query 263 is keyed only by the source task id; each row it returns
                        // supplies a TASK_ID that the input alerts are copied onto. With no rows
                        // the whole task-level block is skipped and no nested call is made for it.
                        sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECTPLAN, 263, oParamsList);
                        odsDs = oDBManager.GetData(sSQL);

                        if (odsDs != null && odsDs.Tables.Count > 0 && odsDs.Tables[0].Rows.Count > 0)
                        {
                            // The merged table holds one row per target task and input alert, in
                            // the column order that Rows.Add below relies on.
                            odtMergedNotifications = new DataTable();
                            odtMergedNotifications.Columns.Add("PROCESS_ID", typeof(int));
                            odtMergedNotifications.Columns.Add("TASK_ID", typeof(int));
                            odtMergedNotifications.Columns.Add("LOGIN_NAME", typeof(string));
                            odtMergedNotifications.Columns.Add("NOTIFICATION_EVENT_TYPE", typeof(int));
                            odtMergedNotifications.Columns.Add("ON_EVENT", typeof(int));
                            // Timing offsets are decimal while ON_EVENT and ON_DELAY_EVENT are
                            // int, so input values must convert to these types when the crossed
                            // rows are added.
                            odtMergedNotifications.Columns.Add("BEFORE_EVENT", typeof(decimal));
                            odtMergedNotifications.Columns.Add("AFTER_EVENT", typeof(decimal));
                            odtMergedNotifications.Columns.Add("ON_DELAY_EVENT", typeof(int));
                            odtMergedNotifications.Columns.Add("ROW_STATUS", typeof(string));
                            odtMergedNotifications.AcceptChanges();

                            // Get Child Task Notifications

                            oParamsList = new List<string>();
                            oParamsList.Add(miTaskRuleTaskId.ToString());
                            // Query 264 is also keyed by the source task id; its first table is
                            // merged into the crossed rows by task, login and event type, so it
                            // must return those three columns.
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECTPLAN, 264, oParamsList);
                            odsTaskRuleDs = oDBManager.GetData(sSQL);

                            // Check in the dataset(s) for additions

                            if (odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"] != null && odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].Rows.Count > 0)
                            {
                                odtInputTaskNotificationDetails = new DataTable();
                                // Copy keeps the caller's add table unchanged when the ROW_STATUS
                                // column is added below.
                                odtInputTaskNotificationDetails = odsInputData.Tables["INPUT_ADD_TASK_NOTIFICATION"].Copy();


                                if (!odtInputTaskNotificationDetails.Columns.Contains("ROW_STATUS"))
                                {
                                    odcNewColumn = new DataColumn();
                                    odcNewColumn = new DataColumn("ROW_STATUS", typeof(string));
                                    // Adding a column with a DefaultValue fills rows already in
                                    // the table with it, so every copied add row is marked 'A'. If
                                    // the input already had a ROW_STATUS column, its values are
                                    // kept as given.
                                    odcNewColumn.DefaultValue = "A";
                                    odtInputTaskNotificationDetails.Columns.Add(odcNewColumn);
                                }
                            }

                            // Check in the dataset(s) for updates
                            if (odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"] != null && odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].Rows.Count > 0)
                            {
                                // Update rows are appended after the add rows with status 'U'.
                                // When there were no add rows, the details table is still null,
                                // and the helper builds it from the update table's schema.
                                odtInputTaskNotificationDetails = AppendNotificationUpdateRows(odtInputTaskNotificationDetails, odsInputData.Tables["INPUT_UPDATE_TASK_NOTIFICATION"], "WBS_TASK_NOTIFICATION", "LOGIN_NAME", "NOTIFICATION_EVENT_TYPE");
                            }

                            // Tie to child

                            if (odtMergedNotifications != null)
                            {
                                // Crosses every returned task with every input alert: 2 tasks and
                                // 3 alerts give 6 rows. Only TASK_ID comes from the task row;
                                // everything else, including ROW_STATUS, comes from the input
                                // alert.
                                foreach (DataRow odrChild in odsDs.Tables[0].AsEnumerable())
                                {
                                    foreach (DataRow odrParent in odtInputTaskNotificationDetails.AsEnumerable())
                                    {
                                        odtMergedNotifications.Rows.Add(odrParent["PROCESS_ID"],
                                                                        odrChild["TASK_ID"],
                                                                        odrParent["LOGIN_NAME"],
                                                                        odrParent["NOTIFICATION_EVENT_TYPE"],
                                                                        odrParent["ON_EVENT"],
                                                                        odrParent["BEFORE_EVENT"],
                                                                        odrParent["AFTER_EVENT"],
                                                                        odrParent["ON_DELAY_EVENT"],
                                                                        odrParent["ROW_STATUS"]);
                                    }
                                }
                            }

                            // The key is set after the rows are in place, and DataTable throws
                            // when the key columns already hold duplicates. Two input alerts that
                            // share login and event type therefore raise an exception for the same
                            // task, which the catch turns into Failure. Merge needs keys on both
                            // tables to pair rows.
                            odtMergedNotifications.PrimaryKey = new DataColumn[] {
                                                                                        odtMergedNotifications.Columns["TASK_ID"],
                                                                                        odtMergedNotifications.Columns["LOGIN_NAME"],
                                                                                        odtMergedNotifications.Columns["NOTIFICATION_EVENT_TYPE"]};

                            DataSet odsMergedNotifications = new DataSet();
                            odsMergedNotifications.Tables.Add(odtMergedNotifications);

                            odsTaskRuleDs.Tables[0].PrimaryKey = new DataColumn[] {
                                                                                        odsTaskRuleDs.Tables[0].Columns["TASK_ID"],
                                                                                        odsTaskRuleDs.Tables[0].Columns["LOGIN_NAME"],
                                                                                        odsTaskRuleDs.Tables[0].Columns["NOTIFICATION_EVENT_TYPE"]};
                            // Merge pairs rows by the shared key. For each pair, the stored row's
                            // values overwrite those in the crossed row, and stored columns the
                            // crossed table lacks are added to it. This is where the
                            // NOTIFICATION_ID read for update rows comes from. Stored rows with no
                            // matching input alert are appended as new rows.
                            odsMergedNotifications.Tables[0].Merge(odsTaskRuleDs.Tables[0]);

                            DataTable odtAddTaskDetailLoad = new DataTable();

                            // The filter keeps rows that have a PROCESS_ID, which the crossed rows
                            // carry from the input alerts. Stored rows appended without a match
                            // have one only if query 264 returns that column.
                            odsMergedNotifications.Tables[0].DefaultView.RowFilter = "PROCESS_ID IS NOT NULL";
                            odtAddTaskDetailLoad = odsMergedNotifications.Tables[0].DefaultView.ToTable();
                            // Distinct TASK_ID values: each target task gets its own nested call,
                            // so 6 crossed rows over 2 tasks give 2 calls.
                            odtTaskDt = odtAddTaskDetailLoad.DefaultView.ToTable(true, new string[] { "TASK_ID" });

                            for (int iTaskIndex = 0; iTaskIndex < odtTaskDt.Rows.Count; iTaskIndex++)
                            {
                                // A fresh schema dataset per task keeps the previous task's rows
                                // out of the next call. It must contain INPUT_MAIN and the two
                                // task notification tables filled below.
                                odsInputDataSecurity = GetSchemaManageNotification();

                                // The column is added only when the schema lacks it; each nested
                                // call then receives SKIP_EDIT_SECURITY = 1 in its single
                                // INPUT_MAIN row.
                                if (!odsInputDataSecurity.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                                {
                                    odcNewColumn = new DataColumn();
                                    odcNewColumn = new DataColumn("SKIP_EDIT_SECURITY", typeof(int));
                                    odsInputDataSecurity.Tables["INPUT_MAIN"].Columns.Add(odcNewColumn);
                                }

                                odrNewRow = odsInputDataSecurity.Tables["INPUT_MAIN"].NewRow();
                                // PROCESS_ID comes from the caller's INPUT_MAIN, not from the
                                // alert rows, so every nested dataset uses the same process.
                                odrNewRow["PROCESS_ID"] = miProcessId;
                                odrNewRow["TASK_ID"] = odtTaskDt.Rows[iTaskIndex]["TASK_ID"];
                                odrNewRow["SKIP_EDIT_SECURITY"] = 1;
                                odsInputDataSecurity.Tables["INPUT_MAIN"].Rows.Add(odrNewRow);

                                // Add
                                odrRows = odtAddTaskDetailLoad.Select("TASK_ID = " + odtTaskDt.Rows[iTaskIndex]["TASK_ID"].ToString() + "AND ROW_STATUS = 'A'");

                                // Rows marked 'A' for this task become nested add rows, carrying
                                // login and event type as their keys.
                                if (odrRows.Length != 0)
                                {
                                    for (int i = 0; i < odrRows.Length; i++)
                                    {
                                        odrNewRow = odsInputDataSecurity.Tables["INPUT_ADD_TASK_NOTIFICATION"].NewRow();
                                        odrNewRow["PROCESS_ID"] = miProcessId;
                                        odrNewRow["LOGIN_NAME"] = odrRows[i]["LOGIN_NAME"];
                                        odrNewRow["NOTIFICATION_EVENT_TYPE"] = odrRows[i]["NOTIFICATION_EVENT_TYPE"];
                                        // ToString of DBNull is empty, so null timing values are
                                        // skipped and the new row keeps whatever default its
                                        // schema column has.
                                        if (odrRows[i]["ON_EVENT"].ToString().Length > 0)
                                        {
                                            odrNewRow["ON_EVENT"] = odrRows[i]["ON_EVENT"];
                                        }
                                        if (odrRows[i]["BEFORE_EVENT"].ToString().Length > 0)
                                        {
                                            odrNewRow["BEFORE_EVENT"] = odrRows[i]["BEFORE_EVENT"];
                                        }
                                        if (odrRows[i]["AFTER_EVENT"].ToString().Length > 0)
                                        {
                                            odrNewRow["AFTER_EVENT"] = odrRows[i]["AFTER_EVENT"];
                                        }
                                        if (odrRows[i]["ON_DELAY_EVENT"].ToString().Length > 0)
                                        {
                                            odrNewRow["ON_DELAY_EVENT"] = odrRows[i]["ON_DELAY_EVENT"];
                                        }
                                        odsInputDataSecurity.Tables["INPUT_ADD_TASK_NOTIFICATION"].Rows.Add(odrNewRow);
                                    }
                                }
                                // Update
                                odrRows = odtAddTaskDetailLoad.Select("TASK_ID = " + odtTaskDt.Rows[iTaskIndex]["TASK_ID"].ToString() + "AND ROW_STATUS = 'U'");

                                // Rows marked 'U' become nested update rows. These name the stored
                                // alert by the NOTIFICATION_ID that the merge brought in, not by
                                // login and event type.
                                if (odrRows.Length != 0)
                                {
                                    for (int i = 0; i < odrRows.Length; i++)
                                    {
                                        odrNewRow = odsInputDataSecurity.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].NewRow();
                                        odrNewRow["PROCESS_ID"] = miProcessId;
                                        // If the merge added no NOTIFICATION_ID column, this read
                                        // throws and the catch returns Failure. If the column
                                        // exists but this row had no stored match, the value is
                                        // null.
                                        odrNewRow["NOTIFICATION_ID"] = odrRows[i]["NOTIFICATION_ID"];
                                        if (odrRows[i]["ON_EVENT"].ToString().Length > 0)
                                        {
                                            odrNewRow["ON_EVENT"] = odrRows[i]["ON_EVENT"];
                                        }
                                        if (odrRows[i]["BEFORE_EVENT"].ToString().Length > 0)
                                        {
                                            odrNewRow["BEFORE_EVENT"] = odrRows[i]["BEFORE_EVENT"];
                                        }
                                        if (odrRows[i]["AFTER_EVENT"].ToString().Length > 0)
                                        {
                                            odrNewRow["AFTER_EVENT"] = odrRows[i]["AFTER_EVENT"];
                                        }
                                        if (odrRows[i]["ON_DELAY_EVENT"].ToString().Length > 0)
                                        {
                                            odrNewRow["ON_DELAY_EVENT"] = odrRows[i]["ON_DELAY_EVENT"];
                                        }
                                        odsInputDataSecurity.Tables["INPUT_UPDATE_TASK_NOTIFICATION"].Rows.Add(odrNewRow);
                                    }
                                }

                                // Any result other than Failure, Warning included, counts as a
                                // success here.
                                if (ManageNotification(ref odsInputDataSecurity) == CEnumerator.ReturnCode.Failure)
                                {
                                    bFailureResult = true;
                                }
                                else
                                {
                                    bSuccessResult = true;
                                }
                                if (odsInputDataSecurity.Tables.Contains("PROCESS_DETAILS") && odsInputDataSecurity.Tables.Contains("PROCESS_DETAILS"))
                                {
                                    // Nested PROCESS_DETAILS rows are merged into the caller's
                                    // table of that name, which must exist. Otherwise the null
                                    // reference is caught after earlier nested calls have already
                                    // run, and the method returns Failure.
                                    odsInputData.Tables["PROCESS_DETAILS"].Merge(odsInputDataSecurity.Tables["PROCESS_DETAILS"]);
                                }
                            }
                        }

                        #endregion
                    }

                    // The rule block runs independently of the task block, so one call can process
                    // both, and its flags accumulate across them.
                    if ((odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"] != null && odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].Rows.Count > 0) ||
                         (odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"] != null && odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].Rows.Count > 0))
                    {
                        #region Task Rule Notifications

                        if (odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"] != null && odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].Rows.Count > 0)
                        {
                            odtInputTaskRuleNotificationDetails = new DataTable();
                            // As with task alerts, the copy is marked 'A' through the column
                            // default and the caller's table is left as is.
                            odtInputTaskRuleNotificationDetails = odsInputData.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].Copy();


                            if (!odtInputTaskRuleNotificationDetails.Columns.Contains("ROW_STATUS"))
                            {
                                odcNewColumn = new DataColumn();
                                odcNewColumn = new DataColumn("ROW_STATUS", typeof(string));
                                odcNewColumn.DefaultValue = "A";
                                odtInputTaskRuleNotificationDetails.Columns.Add(odcNewColumn);
                            }
                        }

                        if (odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"] != null && odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].Rows.Count > 0)
                        {
                            // RULE_ID joins the keys read from the stored rule alert, so update
                            // rows can be grouped by rule below just like add rows.
                            odtInputTaskRuleNotificationDetails = AppendNotificationUpdateRows(odtInputTaskRuleNotificationDetails, odsInputData.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"], "WBS_TASK_RULE_NOTIFICATION", "LOGIN_NAME", "NOTIFICATION_EVENT_TYPE", "RULE_ID");
                        }

                        // Unlike the task block, this table is built once and reused for every
                        // rule, being cleared per rule; its RULE_ID column lets the key include
                        // the rule.
                        odtMergedNotifications = new DataTable();
                        odtMergedNotifications.Columns.Add("PROCESS_ID", typeof(int));
                        odtMergedNotifications.Columns.Add("TASK_ID", typeof(int));
                        odtMergedNotifications.Columns.Add("RULE_ID", typeof(int));
                        odtMergedNotifications.Columns.Add("LOGIN_NAME", typeof(string));
                        odtMergedNotifications.Columns.Add("NOTIFICATION_EVENT_TYPE", typeof(int));
                        odtMergedNotifications.Columns.Add("ON_EVENT", typeof(int));
                        odtMergedNotifications.Columns.Add("BEFORE_EVENT", typeof(decimal));
                        odtMergedNotifications.Columns.Add("AFTER_EVENT", typeof(decimal));
                        odtMergedNotifications.Columns.Add("ON_DELAY_EVENT", typeof(int));
                        odtMergedNotifications.Columns.Add("ROW_STATUS", typeof(string));
                        odtMergedNotifications.AcceptChanges();

                        odtRuleDt = new DataTable();
                        // Distinct rule ids from the added and updated rule alerts. Each rule fetches its own
                        // child tasks and stored alerts.
                        odtRuleDt = odtInputTaskRuleNotificationDetails.DefaultView.ToTable(true, new string[] { "RULE_ID" });

                        for (int iRuleIndex = 0; iRuleIndex < odtRuleDt.Rows.Count; iRuleIndex++)
                        {
                            oParamsList = new List<string>();
                            oParamsList.Add(miTaskRuleTaskId.ToString());
                            oParamsList.Add(odtRuleDt.Rows[iRuleIndex]["RULE_ID"].ToString());
                            // Query 265 takes the source task id and the rule id, and its rows
                            // supply the target TASK_ID values for this rule. A rule with no rows
                            // is skipped and sets no flag.
                            sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECTPLAN, 265, oParamsList);
                            odsDs = oDBManager.GetData(sSQL);

                            if (odsDs != null && odsDs.Tables.Count > 0 && odsDs.Tables[0].Rows.Count > 0)
                            {
                                odtInputTaskRuleNotificationDetails.DefaultView.ToTable().Clear();
                                odtInputTaskRuleNotificationDetailsTemp = new DataTable();
                                // The row filter narrows the details to the current rule for the
                                // copy taken next. It is then cleared so the view is unfiltered
                                // for the next rule.
                                odtInputTaskRuleNotificationDetails.DefaultView.RowFilter = "RULE_ID =" + odtRuleDt.Rows[iRuleIndex]["RULE_ID"].ToString();
                                odtInputTaskRuleNotificationDetailsTemp = odtInputTaskRuleNotificationDetails.DefaultView.ToTable();
                                odtInputTaskRuleNotificationDetails.DefaultView.RowFilter = null;

                                // Clearing removes the previous rule's rows. A primary key set in
                                // an earlier pass stays on the table, so a duplicate task, login,
                                // event type and rule among the rows added below throws at once.
                                odtMergedNotifications.Rows.Clear();

                                if (odtMergedNotifications != null)
                                {
                                    foreach (var odrChild in odsDs.Tables[0].AsEnumerable())
                                    {
                                        foreach (var odrParent in odtInputTaskRuleNotificationDetailsTemp.AsEnumerable())
                                        {
                                            // Same cross product as the task block, with RULE_ID
                                            // copied from the input alert: 4 tasks and 2 alerts of
                                            // this rule give 8 rows.
                                            odtMergedNotifications.Rows.Add(
                                                odrParent["PROCESS_ID"],
                                                odrChild["TASK_ID"],
                                                odrParent["RULE_ID"],
                                                odrParent["LOGIN_NAME"],
                                                odrParent["NOTIFICATION_EVENT_TYPE"],
                                                odrParent["ON_EVENT"],
                                                odrParent["BEFORE_EVENT"],
                                                odrParent["AFTER_EVENT"],
                                                odrParent["ON_DELAY_EVENT"],
                                                odrParent["ROW_STATUS"]
                                            );
                                        }
                                    }
                                }


                                oParamsList = new List<string>();
                                oParamsList.Add(miTaskRuleTaskId.ToString());
                                oParamsList.Add(odtRuleDt.Rows[iRuleIndex]["RULE_ID"].ToString());
                                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECTPLAN, 266, oParamsList);
                                // Query 266 takes the same two parameters and supplies the stored
                                // alerts that the merge below pairs with the crossed rows by task,
                                // login, event type and rule.
                                odsTaskRuleDs = oDBManager.GetData(sSQL);

                                odtMergedNotifications.PrimaryKey = new DataColumn[] {
                                                                                            odtMergedNotifications.Columns["TASK_ID"],
                                                                                            odtMergedNotifications.Columns["LOGIN_NAME"],
                                                                                            odtMergedNotifications.Columns["NOTIFICATION_EVENT_TYPE"],
                                                                                            odtMergedNotifications.Columns["RULE_ID"]};

                                DataSet odsUpdateTaskDetailLoad = new DataSet();
                                // A DataTable can belong to only one DataSet. From the second rule
                                // on, the reused table still sits in the previous pass's DataSet,
                                // and adding it to the new one without removing it first would
                                // throw.
                                if (odtMergedNotifications.DataSet != null)
                                {
                                    odtMergedNotifications.DataSet.Tables.Remove(odtMergedNotifications);
                                }
                                odsUpdateTaskDetailLoad.Tables.Add(odtMergedNotifications);

                                odsTaskRuleDs.Tables[0].PrimaryKey = new DataColumn[] {
                                                                                            odsTaskRuleDs.Tables[0].Columns["TASK_ID"],
                                                                                            odsTaskRuleDs.Tables[0].Columns["LOGIN_NAME"],
                                                                                            odsTaskRuleDs.Tables[0].Columns["NOTIFICATION_EVENT_TYPE"],
                                                                                            odsTaskRuleDs.Tables[0].Columns["RULE_ID"]};
                                // As in the task block, matched stored values overwrite the
                                // crossed ones and bring in NOTIFICATION_ID. Unmatched stored rows
                                // are appended and then dropped by the PROCESS_ID filter unless
                                // they carry one.
                                odsUpdateTaskDetailLoad.Tables[0].Merge(odsTaskRuleDs.Tables[0]);

                                DataTable odtAddTaskDetailLoad = new DataTable();

                                odsUpdateTaskDetailLoad.Tables[0].DefaultView.RowFilter = "PROCESS_ID IS NOT NULL";
                                odtAddTaskDetailLoad = odsUpdateTaskDetailLoad.Tables[0].DefaultView.ToTable();
                                // Distinct target tasks for this rule; each gets one nested call,
                                // so the number of calls is the task count summed over all rules.
                                odtTaskDt = odtAddTaskDetailLoad.DefaultView.ToTable(true, new string[] { "TASK_ID" });

                                for (int iTaskIndex = 0; iTaskIndex < odtTaskDt.Rows.Count; iTaskIndex++)
                                {
                                    // A fresh schema per task and rule keeps earlier rows out; it
                                    // must contain the two rule notification tables filled below.
                                    odsInputDataSecurity = GetSchemaManageNotification();
                                    if (!odsInputDataSecurity.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                                    {
                                        odcNewColumn = new DataColumn();
                                        odcNewColumn = new DataColumn("SKIP_EDIT_SECURITY", typeof(int));
                                        odsInputDataSecurity.Tables["INPUT_MAIN"].Columns.Add(odcNewColumn);
                                    }
                                    odrNewRow = odsInputDataSecurity.Tables["INPUT_MAIN"].NewRow();
                                    odrNewRow["PROCESS_ID"] = miProcessId;
                                    odrNewRow["TASK_ID"] = odtTaskDt.Rows[iTaskIndex]["TASK_ID"];
                                    odrNewRow["SKIP_EDIT_SECURITY"] = 1;
                                    odsInputDataSecurity.Tables["INPUT_MAIN"].Rows.Add(odrNewRow);

                                    // Add
                                    odrRows = odtAddTaskDetailLoad.Select("TASK_ID = " + odtTaskDt.Rows[iTaskIndex]["TASK_ID"].ToString() +
                                                                " AND RULE_ID = " + odtRuleDt.Rows[iRuleIndex]["RULE_ID"].ToString() +
                                                                " AND ROW_STATUS = 'A'");

                                    if (odrRows.Length != 0)
                                    {
                                        for (int i = 0; i < odrRows.Length; i++)
                                        {
                                            odrNewRow = odsInputDataSecurity.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].NewRow();
                                            odrNewRow["PROCESS_ID"] = miProcessId;
                                            odrNewRow["RULE_ID"] = odrRows[i]["RULE_ID"];
                                            odrNewRow["LOGIN_NAME"] = odrRows[i]["LOGIN_NAME"];
                                            odrNewRow["NOTIFICATION_EVENT_TYPE"] = odrRows[i]["NOTIFICATION_EVENT_TYPE"];
                                            if (odrRows[i]["ON_EVENT"].ToString().Length > 0)
                                            {
                                                odrNewRow["ON_EVENT"] = odrRows[i]["ON_EVENT"];
                                            }
                                            if (odrRows[i]["BEFORE_EVENT"].ToString().Length > 0)
                                            {
                                                odrNewRow["BEFORE_EVENT"] = odrRows[i]["BEFORE_EVENT"];
                                            }
                                            if (odrRows[i]["AFTER_EVENT"].ToString().Length > 0)
                                            {
                                                odrNewRow["AFTER_EVENT"] = odrRows[i]["AFTER_EVENT"];
                                            }
                                            if (odrRows[i]["ON_DELAY_EVENT"].ToString().Length > 0)
                                            {
                                                odrNewRow["ON_DELAY_EVENT"] = odrRows[i]["ON_DELAY_EVENT"];
                                            }
                                            odsInputDataSecurity.Tables["INPUT_ADD_TASK_RULE_NOTIFICATION"].Rows.Add(odrNewRow);
                                        }
                                    }
                                    // Update
                                    odrRows = odtAddTaskDetailLoad.Select("TASK_ID = " + odtTaskDt.Rows[iTaskIndex]["TASK_ID"].ToString() +
                                                                " AND RULE_ID = " + odtRuleDt.Rows[iRuleIndex]["RULE_ID"].ToString() +
                                                                " AND ROW_STATUS = 'U'");

                                    if (odrRows.Length != 0)
                                    {
                                        for (int i = 0; i < odrRows.Length; i++)
                                        {
                                            odrNewRow = odsInputDataSecurity.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].NewRow();
                                            odrNewRow["PROCESS_ID"] = miProcessId;
                                            odrNewRow["NOTIFICATION_ID"] = odrRows[i]["NOTIFICATION_ID"];
                                            if (odrRows[i]["ON_EVENT"].ToString().Length > 0)
                                            {
                                                odrNewRow["ON_EVENT"] = odrRows[i]["ON_EVENT"];
                                            }
                                            if (odrRows[i]["BEFORE_EVENT"].ToString().Length > 0)
                                            {
                                                odrNewRow["BEFORE_EVENT"] = odrRows[i]["BEFORE_EVENT"];
                                            }
                                            if (odrRows[i]["AFTER_EVENT"].ToString().Length > 0)
                                            {
                                                odrNewRow["AFTER_EVENT"] = odrRows[i]["AFTER_EVENT"];
                                            }
                                            if (odrRows[i]["ON_DELAY_EVENT"].ToString().Length > 0)
                                            {
                                                odrNewRow["ON_DELAY_EVENT"] = odrRows[i]["ON_DELAY_EVENT"];
                                            }
                                            odsInputDataSecurity.Tables["INPUT_UPDATE_TASK_RULE_NOTIFICATION"].Rows.Add(odrNewRow);
                                        }
                                    }
                                    // As in the task block, Warning counts as success; flags from
                                    // all rules and tasks accumulate into one result.
                                    if (ManageNotification(ref odsInputDataSecurity) == CEnumerator.ReturnCode.Failure)
                                    {
                                        bFailureResult = true;
                                    }
                                    else
                                    {
                                        bSuccessResult = true;
                                    }
                                    if (odsInputDataSecurity.Tables.Contains("PROCESS_DETAILS") && odsInputDataSecurity.Tables.Contains("PROCESS_DETAILS"))
                                    {
                                        odsInputData.Tables["PROCESS_DETAILS"].Merge(odsInputDataSecurity.Tables["PROCESS_DETAILS"]);
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                }
                else
                {
                    // Pass-through: the caller's dataset goes to ManageNotification as is. Any
                    // result other than Failure sets only the success flag, so a nested Warning
                    // becomes Success at the end.
                    if (ManageNotification(ref odsInputData) == CEnumerator.ReturnCode.Failure)
                    {
                        bFailureResult = true;
                    }
                    else
                    {
                        bSuccessResult = true;
                    }
                }
                #endregion

                // Both flags set give Warning, only failure gives Failure, and only success gives
                // Success. Neither flag set, for example when no target tasks or no rule with rows
                // were found, falls to Failure.
                if (bFailureResult == true && bSuccessResult == true)
                {
                    return CEnumerator.ReturnCode.Warning;
                }
                else if (bSuccessResult == false && bFailureResult == true)
                {
                    return CEnumerator.ReturnCode.Failure;
                }
                else if (bSuccessResult == true && bFailureResult == false)
                {
                    return CEnumerator.ReturnCode.Success;
                }
                else
                {
                    return CEnumerator.ReturnCode.Failure;
                }
            }
            catch (System.Exception excep)
            {
                // The exception message is recorded and control leaves the try; after the finally
                // block the method returns Failure at the end.
                moBaton.Messages.Add(excep.Message);
            }
            finally
            {
                // The diagnostics end marker runs on every exit, including the early validation
                // return.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = new CDiagnostics(ref moBaton);
                oDBManager = null;

                odsDs = null;
                odsInputDataSecurity = null;
                odsTaskRuleDs = null;

                odtInputTaskNotificationDetails = null;
                odtInputTaskRuleNotificationDetails = null;
                odtInputTaskRuleNotificationDetailsTemp = null;
                odtTaskDt = null;
                odtRuleDt = null;
                odtMergedNotifications = null;

                odcNewColumn = null;

                odrRows = null;
                odrNewRow = null;
            }

            // Reached only after an exception was caught, since every path through the try
            // returns.
            return CEnumerator.ReturnCode.Failure;
        }

        /// <summary>
        /// Appends the update rows to the alert details, marking each with ROW_STATUS "U". An update row names the task's own
        /// alert by NOTIFICATION_ID; the key columns that find the child tasks' alerts (login, event type, rule) are read from it.
        /// </summary>
        private DataTable AppendNotificationUpdateRows(DataTable odtDetails, DataTable odtUpdates, string sTable, params string[] sKeys)
        {
            CDBManager oDBManager = new CDBManager(ref moBaton);
            DataSet odsParms = null;
            string sValue = string.Empty;
            // With no add rows the caller passes null, and the details table starts as an empty
            // clone of the update table's schema.
            if (odtDetails == null)
            {
                odtDetails = odtUpdates.Clone();
            }
            // Key columns and ROW_STATUS are added as strings only when missing, so a table copied
            // from add input keeps its own column types.
            foreach (string sColumn in sKeys.Concat(new[] { "ROW_STATUS" }).Where(s => !odtDetails.Columns.Contains(s)).ToList())
            {
                odtDetails.Columns.Add(sColumn, typeof(string));
            }
            foreach (DataRow odrUpdate in odtUpdates.Rows)
            {
                // ImportRow copies values for the columns both tables share. The imported row is
                // then the last row, which the lines below address by index.
                odtDetails.ImportRow(odrUpdate);
                odsParms = null;
                // One equality parameter on NOTIFICATION_ID is built per update row and reused for
                // each key lookup.
                CSQLManager.MakeParm(ref odsParms, "NOTIFICATION_ID", CEnumerator.DBManager.DataTypes.INT32, odrUpdate["NOTIFICATION_ID"].ToString(), CEnumerator.DBManager.DBOperators.Equals);
                foreach (string sKey in sKeys)
                {
                    sValue = string.Empty;
                    // Each key is read from the row in the named table whose NOTIFICATION_ID
                    // matches. sValue is reset first, and an empty value is written as DBNull
                    // rather than an empty string.
                    oDBManager.GetFieldValue(sTable, sKey, ref sValue, odsParms);
                    odtDetails.Rows[odtDetails.Rows.Count - 1][sKey] = sValue.Length > 0 ? (object)sValue : DBNull.Value;
                }
                // The 'U' status overrides any imported or defaulted value, such as the 'A'
                // default added to the task add copy.
                odtDetails.Rows[odtDetails.Rows.Count - 1]["ROW_STATUS"] = "U";
            }
            return odtDetails;
        }

        /// <summary>
        /// Builds the input schema for the inheritance method: one INPUT_MAIN table with
        /// PROCESS_ID, TASK_ID and EXTEND_TO_CHILD declared through AddInputDataColumn, keyed on
        /// PROCESS_ID so a second row with the same process id is rejected. There is no catch, so
        /// errors reach the caller after the diagnostics end marker.
        /// </summary>
        public DataSet GetSchemaInheritNotificationsFromTaskGenealogyeExtendToChild()
        {
            #region "Declarations"

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet ods = new DataSet();
            DataTable odtInputMain = null;

            #endregion

            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                //Populate TaskID and ProcessId
                CTools oTools = new CTools(ref moBaton);

                #region INPUT_MAIN

                odtInputMain = new DataTable();
                odtInputMain.TableName = "INPUT_MAIN";

                oTools.AddInputDataColumn(ref odtInputMain, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, true, true);
                oTools.AddInputDataColumn(ref odtInputMain, "TASK_ID", CEnumerator.DBManager.DataTypes.Int, false, false);
                oTools.AddInputDataColumn(ref odtInputMain, "EXTEND_TO_CHILD", CEnumerator.DBManager.DataTypes.Int, true, false);

                ods.Tables.Add(odtInputMain);

                #endregion
                ods.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { ods.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                odtInputMain = null;
            }
            return ods;

        }

        /// <summary>
        /// Runs InheritNotificationsFromTaskGenealogy either once on the caller's dataset or, when
        /// EXTEND_TO_CHILD is 1, once per task returned by query 263, passing iProjectResourceOnly
        /// through unchanged. Only Success counts as success here, so a nested Warning sets the
        /// failure flag, unlike the ManageNotification checks. Example: two tasks returning Success
        /// and Warning give Warning overall.
        /// </summary>
        public CEnumerator.ReturnCode InheritNotificationsFromTaskGenealogyExtendToChild(ref DataSet oDsInputData, int iProjectResourceOnly)
        {
            #region Declarations
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CDBManager oDBManager;
            // Stays Failure; it is returned when no flag combination matches or an exception was
            // caught.
            CEnumerator.ReturnCode oReturnCode = CEnumerator.ReturnCode.Failure;

            DataSet odsData = null;
            DataSet odsNotificationDs = null;
            DataColumn odcNewColumn = null;
            DataRow odrNewRow;

            int iTaskId = -1;
            int iProcessId = -1;
            int iExtendToChild = -1;

            List<string> oParamsList = null;
            string sSQL = string.Empty;

            Boolean bSuccessResult = false;
            Boolean bFailureResult = false;
            #endregion

            try
            {

                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                #region Get Data

                //Validate Dataset
                if (oDsInputData == null || oDsInputData.Tables.Count < 1 || oDsInputData.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // This check reads INPUT_MAIN by name; a missing table makes the indexer
                    // return null, and the exception is caught, returning Failure.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PROJECTPLAN, 2));
                    return CEnumerator.ReturnCode.Failure;
                }

                oDBManager = new CDBManager(ref moBaton);

                #region Populate Parameters

                // As above, TryParse turns blank or invalid text into 0, so only an
                // EXTEND_TO_CHILD of exactly 1 triggers the fan-out.
                int.TryParse(oDsInputData.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId);
                int.TryParse(oDsInputData.Tables["INPUT_MAIN"].Rows[0]["EXTEND_TO_CHILD"].ToString(), out iExtendToChild);
                int.TryParse(oDsInputData.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);

                #endregion



                if (iExtendToChild == 1)
                {
                    oParamsList = new List<string>();
                    oParamsList.Add(iTaskId.ToString());

                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.PROJECTPLAN, 263, oParamsList);
                    // Same query 263 as the task block; with no rows no nested call is made, and
                    // the method returns Failure.
                    odsData = oDBManager.GetData(sSQL);

                    if (odsData != null && odsData.Tables.Count > 0 && odsData.Tables[0].Rows.Count > 0)
                    {
                        for (int iChildTaskIndex = 0; iChildTaskIndex < odsData.Tables[0].Rows.Count; iChildTaskIndex++)
                        {
                            // A fresh schema per task gives each nested call a single INPUT_MAIN
                            // row; SKIP_EDIT_SECURITY is added when the schema lacks it and is set
                            // to 1 below.
                            odsNotificationDs = GetSchemaInheritNotificationsFromTaskGenealogy();

                            if (!odsNotificationDs.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_SECURITY"))
                            {
                                odcNewColumn = new DataColumn();
                                odcNewColumn = new DataColumn("SKIP_EDIT_SECURITY", typeof(int));
                                odsNotificationDs.Tables["INPUT_MAIN"].Columns.Add(odcNewColumn);
                            }

                            //Populate Parameters
                            odrNewRow = odsNotificationDs.Tables["INPUT_MAIN"].NewRow();
                            odrNewRow["PROCESS_ID"] = iProcessId;
                            // PROCESS_ID comes from the caller and TASK_ID from the returned row;
                            // unlike the manage method, no alert rows are copied here.
                            odrNewRow["TASK_ID"] = odsData.Tables[0].Rows[iChildTaskIndex]["TASK_ID"];
                            odrNewRow["SKIP_EDIT_SECURITY"] = 1;
                            odsNotificationDs.Tables["INPUT_MAIN"].Rows.Add(odrNewRow);

                            if (InheritNotificationsFromTaskGenealogy(ref odsNotificationDs, iProjectResourceOnly) == CEnumerator.ReturnCode.Success)
                            {
                                bSuccessResult = true;
                            }
                            else
                            {
                                bFailureResult = true;
                            }
                            if (odsNotificationDs.Tables.Contains("PROCESS_DETAILS") && odsNotificationDs.Tables.Contains("PROCESS_DETAILS"))
                            {
                                // Nested PROCESS_DETAILS rows are merged into the caller's table
                                // of that name, which must then exist.
                                oDsInputData.Tables["PROCESS_DETAILS"].Merge(odsNotificationDs.Tables["PROCESS_DETAILS"]);
                            }
                        }
                    }
                }
                else if (InheritNotificationsFromTaskGenealogy(ref oDsInputData, iProjectResourceOnly) == CEnumerator.ReturnCode.Success)
                {
                    // Pass-through: here too only Success sets the success flag.
                    bSuccessResult = true;
                }
                else
                {
                    bFailureResult = true;
                }
                #endregion

                // Same mapping as the manage method; with neither flag set, control falls through
                // to return oReturnCode, which is Failure.
                if (bFailureResult == true && bSuccessResult == true)
                {
                    return CEnumerator.ReturnCode.Warning;
                }
                else if (bSuccessResult == false && bFailureResult == true)
                {
                    return CEnumerator.ReturnCode.Failure;
                }
                else if (bSuccessResult == true && bFailureResult == false)
                {
                    return CEnumerator.ReturnCode.Success;
                }
            }
            catch (System.Exception excep)
            {
                moBaton.Messages.Add(excep.Message);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oDBManager = null;

                oParamsList = null;

                odsData = null;
                odsNotificationDs = null;
                odrNewRow = null;

                odcNewColumn = null;
            }

            return oReturnCode;
        }
    }
}
