/*
 * Assembles the details of one work breakdown structure into a single DataSet of named tables, and
 * also offers a lighter entry point that returns only the task list. GetWBSDetails handles the
 * requested sections in a fixed order: header, tasks, users, then notifications. Each section
 * calls a helper, renames that helper's first table and copies it into the ref output. An empty
 * helper result records a message in moBaton and returns Failure. For tasks, the method may run
 * the task query a second time, restricted to task ids derived from the first result, depending on
 * an original-task condition in the filter's INPUT_MAIN table. Both methods force a fixed set of
 * columns into the requested field list, and they report exceptions as messages rather than
 * throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_DataContract;
using System.Data;
using System.Data.SqlClient;
using Wrench_SQLBank;
using Wrench_MessageBank;
using System.Web;


namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Fills roDsWBSDetails with HEADER, TASKS (plus TASK_COUNT when present), WBS_USERS and
        /// the two notification tables, each only when its property or All is in eWBSProperties. A
        /// section that fails leaves the tables added before it in the output. The caller's
        /// oDsWBSFilter can be changed in place by the original-task handling.
        /// </summary>
        public CEnumerator.ReturnCode GetWBSDetails(List<CEnumerator.WorkBreakdownStructure.WBSProperties> eWBSProperties, int iWBSId, DataSet oDsWBSFilter, string[] sFieldList, bool bResourceDetailRequired, ref DataSet roDsWBSDetails, DataSet oDsCriteria, int iRowCount = 0, int iPageNumber = 0, bool bAllowDirtyReads = false)
        {
            // Stays Failure on every early return and in the catch; only the last step of the try
            // sets Success.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;
            CEnumerator.ReturnCode eGetTasListReturnCode = CEnumerator.ReturnCode.NoRowsReturned;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CDBManager oDBManager = new CDBManager(ref moBaton);

            List<string> asErrorParams = null;

            List<string> asFieldList;
            DataSet oDsWBSDetails = null;
            //GetTaskList Filter 
            string[] sFilterReqdColumn = null;
            string sSQL = string.Empty;
            List<string> asSQLParams = new List<string>();
            // Starts as an empty DataSet, so the rows check after the original-task block fails
            // when no lookup query ran.
            DataSet ldsSelect = new DataSet();
            string sTaskIDs = string.Empty;
            DataRow ldr = null;
            DataRow[] ldrSelect = null;
            // Stays -1 when INPUT_MAIN has no original-task condition row, which matches neither
            // handled value and so skips the re-query.
            int iCondition = -1;
            DataTable ldt = null;
            string sTaskOriginalTemp = string.Empty;
            // Cleared only when both original-task checks report a count of 1; the caller's filter
            // is then restored instead of narrowing the list by id.
            bool bOriginalTaskFilter = true;
            DataTable ldtInputMain = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                // Replaced on entry, so tables are never appended to a DataSet the caller passed
                // in.
                roDsWBSDetails = new DataSet();

                if (eWBSProperties.Contains(CEnumerator.WorkBreakdownStructure.WBSProperties.All) || eWBSProperties.Contains(CEnumerator.WorkBreakdownStructure.WBSProperties.Header))
                {
                    oDsWBSDetails = GetWBSHeaderDetails(iWBSId);

                    // Unlike the other sections, the header also fails when its first table has no
                    // rows.
                    if (oDsWBSDetails == null || oDsWBSDetails.Tables.Count == 0 || oDsWBSDetails.Tables[0].Rows.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.QueryBank.SQLManager_7.NoGetWBSHeaderDetailsSP, null));
                        return eReturnCode;
                    }
                    oDsWBSDetails.Tables[0].TableName = "HEADER";
                    roDsWBSDetails.Tables.Add(oDsWBSDetails.Tables[0].Copy());
                }

                if (eWBSProperties.Contains(CEnumerator.WorkBreakdownStructure.WBSProperties.All) || eWBSProperties.Contains(CEnumerator.WorkBreakdownStructure.WBSProperties.TasksList))
                {
                    // These columns are always added to the task query, whatever the caller
                    // requested.
                    sFilterReqdColumn = ("SLNO,TASK_ID,TASK_REVNO,WBS_ID,ORDER_ID,PARENT_ID,IS_CHECKEDOUT,GENO_KEY,DOC_GENO_KEY,PART_GENO_KEY,HAS_DOCUMENT,IS_DOCUMENTTASK," +
                        "STATUS,FORECAST_START_DATE,NEXT_MAND_DATE,CONSTRAINT_FINISH,CONSTRAINT_START,FORECAST_FINISH_DATE,ACT_FINISH_DATE,CAN_VIEW,IS_SUMMARY,TASK_LEVEL," +
                        "CANT_VIEW_ALL_CHILD,WF_TEAM_ID,ROW_STATUS,CAN_EDIT,SYSTEM_ID,AREACODE_ID,RULE_SET_ID,HAS_LINKED_TASK,WEIGHTAGE,REF_OBJECT_TYPE,REF_OBJECT_ID," +
                        "EXT_LINK_TYPE,EXT_LINK_ID,PLANNING_MODE,PLAN_FINISH_DATE,PROGRESS_VALUE_TYPE,BOQ_ITEM_ID").Split(",".ToCharArray());

                    asFieldList = new List<string>();
                    // A null sFieldList yields just the required columns; any duplicates in the
                    // caller's list are kept as given.
                    if (sFieldList != null)
                    {
                        asFieldList.AddRange(sFieldList);
                    }

                    for (int iInnerLoop = 0; iInnerLoop < sFilterReqdColumn.Length; iInnerLoop++)
                    {
                        // List.Contains is case-sensitive, so a caller's "task_id" does not stop
                        // "TASK_ID" from being appended as well.
                        if (!asFieldList.Contains(sFilterReqdColumn[iInnerLoop]))
                        {
                            asFieldList.Add(sFilterReqdColumn[iInnerLoop]);
                        }
                    }

                    if (asFieldList == null || asFieldList.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.QueryBank.SQLManager_7.NoTaskDetails, null));
                        return eReturnCode;
                    }
                    if (bResourceDetailRequired && !asFieldList.Contains("SENT_TO"))
                    {
                        asFieldList.Add("SENT_TO");
                    }
                    // First query, using the caller's filter, criteria and paging values as
                    // passed.
                    oDsWBSDetails = GetTaskList(iWBSId, asFieldList, bResourceDetailRequired, oDsWBSFilter, oDsCriteria, iRowCount, iPageNumber, bAllowDirtyReads);

                    if (oDsWBSDetails == null || oDsWBSDetails.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.QueryBank.SQLManager_7.NoGetTaskListSSP, null));
                        return eReturnCode;
                    }

                    // The original-task handling runs only when a filter with INPUT_MAIN rows is
                    // given; otherwise this first result is the one returned.
                    if (oDsWBSFilter != null && oDsWBSFilter.Tables.Count > 0 && oDsWBSFilter.Tables["INPUT_MAIN"].Rows.Count > 0)
                    {
                        ldrSelect = null;
                        ldrSelect = oDsWBSFilter.Tables["INPUT_MAIN"].Select("CONDITION =" + (int)CEnumerator.Condition.OriginalTaskFilter);
                        if (ldrSelect != null && ldrSelect.Length > 0)
                        {
                            // Only the first matching row counts, and int.TryParse writes 0 into
                            // iCondition when VALUE does not parse.
                            int.TryParse(ldrSelect[0]["VALUE"].ToString(), out iCondition);
                        }
                        if (iCondition == (int)CEnumerator.OriginalTaskFilter.All ||
                            iCondition == (int)CEnumerator.OriginalTaskFilter.OnlyOriginal)
                        {
                            // Field<int> throws on a null TASK_ID, which ends in the catch with
                            // Failure. Example: rows with ids 5, 5 and 9 give "5,5,9".
                            sTaskIDs = string.Join(",", oDsWBSDetails.Tables[0].AsEnumerable().Select(r => r.Field<int>("TASK_ID")));
                            if (sTaskIDs.Length > 0)
                            {
                                // ToTable(true, ...) keeps only distinct ids, so 5, 5, 9 becomes
                                // two rows, 5 and 9.
                                ldt = new DataView(oDsWBSDetails.Tables[0]).ToTable(true, "TASK_ID");
                                if (ldt != null && ldt.Rows.Count > 0)
                                {
                                    // Hands the distinct ids to ExecuteSQL under the name
                                    // #TASK_LIST1; the SELECT text below reads them back as the
                                    // parameter of the later original-task queries.
                                    eGetTasListReturnCode = oDBManager.ExecuteSQL(ldt, "#TASK_LIST1");
                                    if (eGetTasListReturnCode != CEnumerator.ReturnCode.Success)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.Common, (int)CEnumerator.CommonQueryBank.GetTaskListSP, null));
                                        return eReturnCode;
                                    }
                                    sTaskOriginalTemp = "SELECT TASK_ID  FROM #TASK_LIST1";
                                }
                                // Keeps a copy of the caller's conditions, then empties INPUT_MAIN
                                // in the caller's own DataSet so the re-query filters by task ids
                                // alone. The rows come back only in the branch that merges
                                // ldtInputMain.
                                ldtInputMain = oDsWBSFilter.Tables["INPUT_MAIN"].Copy();
                                oDsWBSFilter.Tables["INPUT_MAIN"].Rows.Clear();
                                if (iCondition == (int)CEnumerator.OriginalTaskFilter.OnlyOriginal)
                                {
                                    //Check if the given taskid is an original task,no return 1 (or) 0
                                    asSQLParams = new List<string>();
                                    ldsSelect = new DataSet();
                                    asSQLParams.Add(sTaskOriginalTemp);

                                    // The first check counts against the ids held in #TASK_LIST1.
                                    // Only a CNT of exactly 1 leads on to the per-WBS check; a
                                    // missing row or any other count leaves bOriginalTaskFilter
                                    // true.
                                    sSQL = CSQLManager.GetSQL((int)CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.QueryBank.SQLManager_7.NoGetOriginalTaskWBS, asSQLParams);
                                    ldsSelect = oDBManager.GetData(sSQL, bAllowDirtyReads);

                                    if (ldsSelect != null && ldsSelect.Tables.Count > 0 && ldsSelect.Tables[0].Rows.Count > 0)
                                    {
                                        if (int.Parse(ldsSelect.Tables[0].Rows[0]["CNT"].ToString()) == 1)
                                        {
                                            asSQLParams = new List<string>();
                                            ldsSelect = new DataSet();
                                            asSQLParams.Add(iWBSId.ToString());
                                            // The second check is keyed by the WBS id. A CNT of 1
                                            // here turns off the id narrowing for OnlyOriginal.
                                            sSQL = CSQLManager.GetSQL((int)CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.QueryBank.SQLManager_7.MP_ORIGINAL_TASKID, asSQLParams);
                                            ldsSelect = oDBManager.GetData(sSQL, bAllowDirtyReads);

                                            if (ldsSelect != null && ldsSelect.Tables.Count > 0 && ldsSelect.Tables[0].Rows.Count > 0)
                                            {
                                                if (int.Parse(ldsSelect.Tables[0].Rows[0]["CNT"].ToString()) == 1)
                                                {
                                                    bOriginalTaskFilter = false;
                                                }
                                            }
                                        }
                                    }
                                }
                                // A fresh empty DataSet, so when OnlyOriginal has
                                // bOriginalTaskFilter false, no query runs and the rows check
                                // below fails.
                                asSQLParams = new List<string>();
                                ldsSelect = new DataSet();
                                asSQLParams.Add(sTaskOriginalTemp);
                                if (iCondition == (int)CEnumerator.OriginalTaskFilter.All)
                                {
                                    // All uses GetOriginalTaskidList and OnlyOriginal uses
                                    // GetOriginalTaskList; both are given the #TASK_LIST1 select
                                    // as their parameter.
                                    sSQL = CSQLManager.GetSQL((int)CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.QueryBank.SQLManager_7.GetOriginalTaskidList, asSQLParams);
                                    ldsSelect = oDBManager.GetData(sSQL, bAllowDirtyReads);
                                }
                                else if (iCondition == (int)CEnumerator.OriginalTaskFilter.OnlyOriginal && bOriginalTaskFilter)
                                {
                                    sSQL = CSQLManager.GetSQL((int)CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.QueryBank.SQLManager_7.GetOriginalTaskList, asSQLParams);
                                    ldsSelect = oDBManager.GetData(sSQL, bAllowDirtyReads);
                                }
                            }
                            // When the lookup returns rows, their ids replace the caller's
                            // conditions. When it returns none while bOriginalTaskFilter is true,
                            // the first result stays and INPUT_MAIN is left empty.
                            if (ldsSelect != null && ldsSelect.Tables.Count > 0 && ldsSelect.Tables[0].Rows.Count > 0)
                            {
                                sTaskIDs = string.Join(",", ldsSelect.Tables[0].AsEnumerable().Select(r => r.Field<int>("TASK_ID")));
                                if (sTaskIDs.Length > 0)
                                {

                                    ldr = oDsWBSFilter.Tables["INPUT_MAIN"].NewRow();
                                    ldr["CONDITION"] = (int)CEnumerator.Condition.TaskIdsFilter;
                                    // Example: lookup ids 5 and 7 give a VALUE of "5,7".
                                    ldr["VALUE"] = sTaskIDs;
                                    oDsWBSFilter.Tables["INPUT_MAIN"].Rows.Add(ldr);
                                    oDsWBSFilter.AcceptChanges();

                                    // Second query: criteria are passed as null so only the id
                                    // list narrows it, and the paging values are reused.
                                    oDsWBSDetails = GetTaskList(iWBSId, asFieldList, bResourceDetailRequired, oDsWBSFilter, null, iRowCount, iPageNumber, bAllowDirtyReads);
                                }
                            }
                            else if (!bOriginalTaskFilter)
                            {
                                // Restores the caller's INPUT_MAIN rows and criteria, so this
                                // returns the task list with the caller's conditions.
                                oDsWBSFilter.Tables["INPUT_MAIN"].Merge(ldtInputMain);
                                oDsWBSFilter.AcceptChanges();
                                oDsWBSDetails = GetTaskList(iWBSId, asFieldList, bResourceDetailRequired, oDsWBSFilter, oDsCriteria, iRowCount, iPageNumber, bAllowDirtyReads);

                            }
                        }
                    }
                    // Whichever query ran last supplies TASKS; a second table, when present,
                    // becomes TASK_COUNT.
                    oDsWBSDetails.Tables[0].TableName = "TASKS";
                    roDsWBSDetails.Tables.Add(oDsWBSDetails.Tables[0].Copy());
                    if (oDsWBSDetails.Tables.Count > 1)
                    {
                        oDsWBSDetails.Tables[1].TableName = "TASK_COUNT";
                        roDsWBSDetails.Tables.Add(oDsWBSDetails.Tables[1].Copy());
                    }
                }

                if (eWBSProperties.Contains(CEnumerator.WorkBreakdownStructure.WBSProperties.All) || eWBSProperties.Contains(CEnumerator.WorkBreakdownStructure.WBSProperties.UsersList))
                {

                    oDsWBSDetails = GetWBSUsers(iWBSId, bAllowDirtyReads);

                    // An empty users table still passes; only a missing DataSet or one with no
                    // tables fails.
                    if (oDsWBSDetails == null || oDsWBSDetails.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.QueryBank.SQLManager_7.NoGetWBSUsersDetailsSP, null));
                        return eReturnCode;
                    }
                    oDsWBSDetails.Tables[0].TableName = "WBS_USERS";
                    roDsWBSDetails.Tables.Add(oDsWBSDetails.Tables[0].Copy());
                }

                if (eWBSProperties.Contains(CEnumerator.WorkBreakdownStructure.WBSProperties.All) || eWBSProperties.Contains(CEnumerator.WorkBreakdownStructure.WBSProperties.Notification))
                {
                    oDsWBSDetails = GetWBSNotificationContents(iWBSId);

                    if (oDsWBSDetails == null || oDsWBSDetails.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.QueryBank.SQLManager_7.NoGetWBSNotificationContentsSP, null));
                        return eReturnCode;
                    }
                    oDsWBSDetails.Tables[0].TableName = "WBS_NOTIFICATION_EVENTS_MSTR";
                    roDsWBSDetails.Tables.Add(oDsWBSDetails.Tables[0].Copy());

                    // The second table is read without a count check. If it is absent, the index
                    // error is caught and Failure is returned, with the earlier tables already in
                    // the output.
                    oDsWBSDetails.Tables[1].TableName = "WBS_NOTIFICATION_CONTENTS";
                    roDsWBSDetails.Tables.Add(oDsWBSDetails.Tables[1].Copy());
                }

                // Runs only when every selected section succeeded, because the early returns skip
                // it.
                UpdateWBSLastAccess(CEnumerator.Objects.WORK_BREAKDOWN_STRUCTURE, iWBSId);

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                // Any exception, from the helpers or from the filter handling, becomes an
                // ApplicationException message carrying ex.Message; the method never rethrows.
                asErrorParams = new List<string>();
                asErrorParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.QueryBank.SQLManager_7.ApplicationException, asErrorParams));
            }
            finally
            {
                // Runs on every exit, early returns included, so each Enter diagnosis is paired
                // with an Exit.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                asFieldList = null;
                oDsWBSDetails = null;
                oDiag = null;

                asErrorParams = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Returns only TASKS and, when present, TASK_COUNT, with no original-task handling. It
        /// passes null criteria and 0 for both row count and page number to the query overload. It
        /// follows the same Failure-plus-message contract as GetWBSDetails.
        /// </summary>
        public CEnumerator.ReturnCode GetTaskList(int iWBSId, DataSet oDsWBSFilter, string[] sFieldList, bool bResourceDetailRequired, ref DataSet roDsWBSDetails, bool bAllowDirtyReads = false)
        {
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Failure;

            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            List<string> asErrorParams = null;

            List<string> asFieldList;
            DataSet oDsWBSDetails = null;

            //GetTaskList Filter 
            string[] sFilterReqdColumn = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);

                roDsWBSDetails = new DataSet();

                // This required list is shorter than the one GetWBSDetails uses: it omits
                // WEIGHTAGE, REF_OBJECT_TYPE, REF_OBJECT_ID, EXT_LINK_TYPE, EXT_LINK_ID,
                // PLANNING_MODE, PLAN_FINISH_DATE, PROGRESS_VALUE_TYPE and BOQ_ITEM_ID.
                sFilterReqdColumn = ("SLNO,TASK_ID,TASK_REVNO,ORDER_ID,WBS_ID,PARENT_ID,IS_CHECKEDOUT,GENO_KEY,DOC_GENO_KEY,PART_GENO_KEY,HAS_DOCUMENT,IS_DOCUMENTTASK," +
                    "STATUS,FORECAST_START_DATE,NEXT_MAND_DATE,CONSTRAINT_FINISH,CONSTRAINT_START,FORECAST_FINISH_DATE,ACT_FINISH_DATE,CAN_VIEW,IS_SUMMARY,TASK_LEVEL,CANT_VIEW_ALL_CHILD,WF_TEAM_ID,ROW_STATUS,CAN_EDIT" + 
                    ",SYSTEM_ID,AREACODE_ID,RULE_SET_ID,HAS_LINKED_TASK").Split(",".ToCharArray());

                asFieldList = new List<string>();
                if (sFieldList != null)
                {
                    asFieldList.AddRange(sFieldList);
                }
                
                for (int iInnerLoop = 0; iInnerLoop < sFilterReqdColumn.Length; iInnerLoop++)
                {
                    if (!asFieldList.Contains(sFilterReqdColumn[iInnerLoop]))
                    {
                        asFieldList.Add(sFilterReqdColumn[iInnerLoop]);
                    }
                }

                if (asFieldList == null || asFieldList.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.QueryBank.SQLManager_7.NoTaskDetails, null));
                    return eReturnCode;
                }
                if (bResourceDetailRequired && !asFieldList.Contains("SENT_TO"))
                {
                    asFieldList.Add("SENT_TO");
                }

                oDsWBSDetails = GetTaskList(iWBSId, asFieldList, bResourceDetailRequired, oDsWBSFilter, null,0,0, bAllowDirtyReads);

                // Only a missing result or one with no tables fails; an empty TASKS table still
                // returns Success.
                if (oDsWBSDetails == null || oDsWBSDetails.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.QueryBank.SQLManager_7.NoGetTaskListSSP, null));
                    return eReturnCode;
                }

                oDsWBSDetails.Tables[0].TableName = "TASKS";
                roDsWBSDetails.Tables.Add(oDsWBSDetails.Tables[0].Copy());

                if (oDsWBSDetails.Tables.Count > 1)
                {
                    oDsWBSDetails.Tables[1].TableName = "TASK_COUNT";
                    roDsWBSDetails.Tables.Add(oDsWBSDetails.Tables[1].Copy());
                }

                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                asErrorParams = new List<string>();
                asErrorParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage((int)CEnumerator.Modules.WorkBreakdownStructure, (int)CEnumerator.QueryBank.SQLManager_7.ApplicationException, asErrorParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);

                asFieldList = null;
                oDsWBSDetails = null;
                oDiag = null;

                asErrorParams = null;
            }
            return eReturnCode;
        }
    }
}
