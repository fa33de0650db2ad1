/*
 * Turns work breakdown filter input into SQL condition fragments, adjusts a task's manual rule
 * input before it is saved, and reads notification, contact and audit data through CSQLManager and
 * CDBManager. GetFilterCondition returns its text through ref strings and relies on ToDataTable to
 * turn a comma-separated task selection into a TASK_ID table that backs the #TASK_LIST temporary
 * table named in the condition. GetManualRuleInput changes the caller's input DataSet in place,
 * adding an update or create row. The readers share the moBaton context: GetNotification records
 * failures there and returns a code, while GetWBSNotificationContents and GetOperationLog throw
 * NucleusException to their callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_Radar;
using Wrench_SQLBank;
using Wrench_DataContract;
using Wrench_MessageBank;
using System.Data.SqlClient;
using Wrench_FileManager;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns SUCCESS with sResultantCondition (a string of " AND ..." clauses),
        /// sAdditionalCondition (prefixed with " WHERE ") and, when tasks are selected,
        /// oDtTaskList. On any exception it records a message on moBaton and returns FAILURE.
        /// sAdditionalCondition must not be null on entry when INPUT_MAIN has rows, because its
        /// Length is read even if no ADDITIONAL_CONDITION row set it. sResultantCondition is
        /// assigned or appended to and never cleared first, so the caller's starting value stays in
        /// front of the appended parts.
        /// </summary>
        private CEnumerator.ReturnCode GetFilterCondition(DataSet oDsWbsFilter, DataSet oDsCriteria, ref string sResultantCondition, ref string sAdditionalCondition, ref DataTable oDtTaskList)
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            // Each flag below starts at -1, meaning not supplied. Only the value 1 switches a
            // filter on, so a VALUE that fails to parse (TryParse yields 0) also leaves it off.
            int iCondition = -1;
            int iCompOverdue = -1;
            int iBehindSchedule = -1;
            int iAhead = -1;
            int iOnSchedule = -1;
            int iPlannedSummary = -1;
            int iActiveNonSummary = -1;
            string sTaskIDS = string.Empty;
            List<string> sMessages = null;
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.FAILURE;
            CUtility moUtil = new CUtility(ref moBaton);
            string sRuleText = string.Empty;
            string sRuleDetDesc = string.Empty;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHODSTART);

                // The INPUT_MAIN part only runs when the table exists and has rows. Criteria from
                // oDsCriteria are handled separately below, so either input can be used without
                // the other.
                if (oDsWbsFilter != null && oDsWbsFilter.Tables.Count > 0 && oDsWbsFilter.Tables.Contains("INPUT_MAIN") && oDsWbsFilter.Tables["INPUT_MAIN"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsWbsFilter.Tables["INPUT_MAIN"].Rows.Count; i++)
                    {
                        // A row whose CONDITION is not an integer is skipped, and a condition code
                        // with no matching case is ignored. If the same condition appears twice,
                        // the later row's VALUE wins.
                        if (Int32.TryParse(oDsWbsFilter.Tables["INPUT_MAIN"].Rows[i]["CONDITION"].ToString(), out iCondition))
                        {
                            switch (iCondition)
                            {
                                case (int)CEnumerator.FilterCondition.FORECAST_BEHIND_SCHEDULE:
                                    int.TryParse(oDsWbsFilter.Tables["INPUT_MAIN"].Rows[i]["VALUE"].ToString(), out iBehindSchedule);
                                    break;
                                case (int)CEnumerator.FilterCondition.OVERDUE:
                                    int.TryParse(oDsWbsFilter.Tables["INPUT_MAIN"].Rows[i]["VALUE"].ToString(), out iCompOverdue);
                                    break;
                                case (int)CEnumerator.FilterCondition.ON_SCHEDULE:
                                    int.TryParse(oDsWbsFilter.Tables["INPUT_MAIN"].Rows[i]["VALUE"].ToString(), out iOnSchedule);
                                    break;
                                case (int)CEnumerator.FilterCondition.TASK_SELECTION:
                                    sTaskIDS = oDsWbsFilter.Tables["INPUT_MAIN"].Rows[i]["VALUE"].ToString();
                                    break;
                                case (int)CEnumerator.FilterCondition.ADDITIONAL_CONDITION:
                                    sAdditionalCondition = oDsWbsFilter.Tables["INPUT_MAIN"].Rows[i]["VALUE"].ToString();
                                    break;
                                case (int)CEnumerator.FilterCondition.PLANNED_SUMMARY:
                                    int.TryParse(oDsWbsFilter.Tables["INPUT_MAIN"].Rows[i]["VALUE"].ToString(), out iPlannedSummary);
                                    break;
                                case (int)CEnumerator.FilterCondition.ACTIVE_NON_SUMMARY:
                                    int.TryParse(oDsWbsFilter.Tables["INPUT_MAIN"].Rows[i]["VALUE"].ToString(), out iActiveNonSummary);
                                    break;
                                case (int)CEnumerator.FilterCondition.AHEAD_BEHIND_SCHEDULE:
                                    int.TryParse(oDsWbsFilter.Tables["INPUT_MAIN"].Rows[i]["VALUE"].ToString(), out iAhead);
                                    break;
                            }
                        }
                    }
                    // Only one schedule clause is chosen, in this order: behind schedule, then on
                    // schedule, then overdue. For example, VALUE 1 for both
                    // FORECAST_BEHIND_SCHEDULE and ON_SCHEDULE yields only the behind clause.
                    // AHEAD_BEHIND_SCHEDULE = 1 picks the percentage and rule-date form of each
                    // clause instead of the status and forecast-date form.
                    if (iBehindSchedule == 1)
                    {
                        if (iAhead == 1)
                        {
                            // Percentage form: the planned percentage exceeds the completed
                            // percentage; or both are 0 (or planned is 100 with 0 done) and the
                            // forecast finish date has passed; or, in WBS_TASK_RULES, the plan
                            // finish date of the rule with the latest actual finish date is
                            // earlier than that latest actual finish date.
                            sResultantCondition = @" AND ((WD.PLANNED_PERCENT>WD.PERCENT_COMPLETED)OR( WD.PLANNED_PERCENT= 0 AND WD.PERCENT_COMPLETED=0 AND WD.FORECAST_FINISH_DATE < GETDATE())
			                                  OR( WD.PLANNED_PERCENT= 100 AND WD.PERCENT_COMPLETED= 0 AND WD.FORECAST_FINISH_DATE < GETDATE()) OR
			                                  ((select max(PLAN_FINISH_DATE)AS PLAN_COMP_DATE from  WBS_TASK_RULES  WF where WF.TASK_ID=WD.TASK_ID and WF.TASK_REV_NO=WD.TASK_REVNO
			                                  and ACT_FINISH_DATE in (select max( ACT_FINISH_DATE)  from  WBS_TASK_RULES WF_1 where WF_1.TASK_ID=WD.TASK_ID and WF_1.TASK_REV_NO=WD.TASK_REVNO) ) 
			                                  < (select max( ACT_FINISH_DATE) AS COMP_DATE  from  WBS_TASK_RULES WF_1 where WF_1.TASK_ID=WD.TASK_ID and WF_1.TASK_REV_NO=WD.TASK_REVNO )))";
                        }
                        else
                        {
                            // Status form, where status 4 is treated as the finished state:
                            // unfinished and past the forecast finish date, finished later than
                            // forecast, or status 0 with the forecast start date already passed.
                            sResultantCondition = @"AND ((WD.FORECAST_FINISH_DATE < GETDATE()  AND  WD.STATUS<>4) OR  (WD.ACT_FINISH_DATE>WD.FORECAST_FINISH_DATE  AND  WD.STATUS=4) 
                                                OR (WD.FORECAST_START_DATE < GETDATE()  AND  WD.STATUS = 0))";

                        }
                    }
                    else if (iOnSchedule == 1)
                    {
                        if (iAhead == 1)
                        {
                            // On-schedule percentage form: planned equals completed and the latest
                            // rule's plan finish date equals its actual finish date, or nothing is
                            // planned or done and the forecast finish date is still ahead or
                            // absent.
                            sResultantCondition = @" AND ((WD.PLANNED_PERCENT=WD.PERCENT_COMPLETED) AND ((select max(PLAN_FINISH_DATE)AS PLAN_COMP_DATE from  WBS_TASK_RULES  WF where WF.TASK_ID=WD.TASK_ID and WF.TASK_REV_NO=WD.TASK_REVNO
			                                  and ACT_FINISH_DATE in (select max( ACT_FINISH_DATE)  from  WBS_TASK_RULES WF_1 where WF_1.TASK_ID=WD.TASK_ID and WF_1.TASK_REV_NO=WD.TASK_REVNO) ) =
			                                  (select max( ACT_FINISH_DATE) AS COMP_DATE from  WBS_TASK_RULES WF_1 where WF_1.TASK_ID=WD.TASK_ID and WF_1.TASK_REV_NO=WD.TASK_REVNO ))
			                                  OR( WD.PLANNED_PERCENT= 0 AND WD.PERCENT_COMPLETED=0 AND WD.FORECAST_FINISH_DATE >= GETDATE())
			                                  OR( WD.PLANNED_PERCENT= 0 AND WD.PERCENT_COMPLETED=0 AND WD.FORECAST_FINISH_DATE is null))";
                        }
                        else
                        {
                            // Excludes tasks matching the behind-schedule status form as well as
                            // tasks finished before their forecast. Because the inner WHERE refers
                            // to the outer WD row, the subquery returns either every WBS_DETAILS
                            // task or none for that row.
                            sResultantCondition = @"AND WD.TASK_ID NOT IN(SELECT TASK_ID FROM WBS_DETAILS WHERE ((WD.FORECAST_FINISH_DATE < GETDATE()  AND  WD.STATUS<>4) OR  (WD.ACT_FINISH_DATE>WD.FORECAST_FINISH_DATE  AND  WD.STATUS=4) 
                                                OR (WD.FORECAST_START_DATE < GETDATE()  AND  WD.STATUS = 0))  
			                                  UNION SELECT TASK_ID FROM WBS_DETAILS WHERE ACT_FINISH_DATE < FORECAST_FINISH_DATE AND STATUS =4)";
                        }
                    }
                    else if (iCompOverdue == 1)
                    {
                        if (iAhead == 1)
                        {
                            // Overdue with the ahead flag means completed ahead: more done than
                            // planned, or the latest rule's plan finish date is later than its
                            // actual finish date.
                            sResultantCondition = @"AND((WD.PLANNED_PERCENT<WD.PERCENT_COMPLETED) OR ( (select max(PLAN_FINISH_DATE) AS PLAN_COMP_DATE from  WBS_TASK_RULES  WF where WF.TASK_ID=WD.TASK_ID and WF.TASK_REV_NO=WD.TASK_REVNO
			                                     and ACT_FINISH_DATE in (select max( ACT_FINISH_DATE)  from  WBS_TASK_RULES WF_1 where WF_1.TASK_ID=WD.TASK_ID and WF_1.TASK_REV_NO=WD.TASK_REVNO)) >
			                                    (select max( ACT_FINISH_DATE) AS COMP_DATE  from  WBS_TASK_RULES WF_1 where WF_1.TASK_ID=WD.TASK_ID and WF_1.TASK_REV_NO=WD.TASK_REVNO )))";
                        }
                        else
                        {
                            sResultantCondition = "AND ACT_FINISH_DATE< FORECAST_FINISH_DATE AND WD.STATUS=4";
                        }
                    }
                    // The summary filters are added on top of any schedule clause. If both are 1,
                    // the text asks for IS_SUMMARY = 1 and IS_SUMMARY = 0 together.
                    if (iPlannedSummary == 1)
                    {
                        sResultantCondition += " AND WD.IS_SUMMARY = 1";
                    }
                    if (iActiveNonSummary == 1)
                    {
                        sResultantCondition += " AND WD.IS_SUMMARY = 0";
                    }
                    // A task selection such as "39,40" becomes a two-row TASK_ID table, and the
                    // condition refers to #TASK_LIST. The caller must load oDtTaskList into that
                    // temporary table in the same session before running the condition.
                    if (sTaskIDS.Length > 0)
                    {
                        List<string> taskList = sTaskIDS.Split(',').ToList<string>();
                        // ToDataTable uses int.Parse, so an empty or non-numeric entry (for
                        // example "39,,40") throws. The catch below then turns this into a FAILURE
                        // return with an exception message.
                        oDtTaskList = ToDataTable(taskList);                        
                        if (sResultantCondition.Length > 0)
                        {
                            sResultantCondition += "AND WD.TASK_ID IN (SELECT TASK_ID FROM #TASK_LIST)";
                        }
                        else
                        {
                            sResultantCondition += " AND WD.TASK_ID IN (SELECT TASK_ID FROM #TASK_LIST)";
                        }
                    }

                    // The additional condition is kept apart from sResultantCondition and is given
                    // its own WHERE keyword, so the caller appends it as a separate clause.
                    if (sAdditionalCondition.Length > 0)
                    {
                        sAdditionalCondition = " WHERE " + sAdditionalCondition;
                    }
                }

                // Criteria rows are turned into rule text by CUtility.GenerateRuleText, using the
                // WBS object and the SIMPLE rule type. The rule text is ANDed onto the schedule,
                // summary and task-selection clauses built above.
                if (oDsCriteria != null && oDsCriteria.Tables.Count>0 && oDsCriteria.Tables[0].Rows.Count>0)
                {
                    DataSet odsInput = new DataSet();
                    // The criteria are copied so that the columns added below do not change the
                    // caller's DataSet.
                    odsInput = oDsCriteria.Copy();

                    if (!odsInput.Tables[0].Columns.Contains("OBJECT_ID"))
                    {
                        // The third argument to Columns.Add is a DataColumn expression, so each
                        // missing column becomes a computed constant: OBJECT_ID -1, OBJECT_TYPE
                        // the WBS code and OPERATION_ID the SELECT_YOUR_OWN code. Columns the
                        // caller already supplied are left unchanged.
                        odsInput.Tables[0].Columns.Add("OBJECT_ID", typeof(int), "-1");
                    }
                    if (!odsInput.Tables[0].Columns.Contains("OBJECT_TYPE"))
                    {
                        odsInput.Tables[0].Columns.Add("OBJECT_TYPE", typeof(int), Convert.ToInt32(CEnumerator.Objects.WBS).ToString());
                    }
                    if (!odsInput.Tables[0].Columns.Contains("OPERATION_ID"))
                    {
                        odsInput.Tables[0].Columns.Add("OPERATION_ID", typeof(int), Convert.ToInt32(CEnumerator.CustomOperations.SELECT_YOUR_OWN).ToString());
                    }
                    // If rule generation fails, the method returns FAILURE right away.
                    // sResultantCondition may already hold the schedule clauses built above.
                    if(moUtil.GenerateRuleText(CEnumerator.Objects.WBS, odsInput, ref sRuleText, ref sRuleDetDesc, CEnumerator.Utilities.RuleType.SIMPLE) != CEnumerator.ReturnCode.SUCCESS)
                    {
                        return rc;
                    }
                    if (sRuleText.Length > 0)
                    {
                        // Every single quote in the rule text is replaced by the marker
                        // *_NCS_SINGLE_QUOTES_*, so the returned condition carries that marker
                        // wherever the rule text had a quote. An empty rule text adds nothing.
                        sResultantCondition = sResultantCondition + " AND ( " + sRuleText.Replace("'","*_NCS_SINGLE_QUOTES_*") + " )";
                    }
                }
                
                rc = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception e)
            {
                sMessages = new List<string>();

                sMessages.Add(e.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CMessages.EXCEPTION.GetHashCode(), sMessages, CMsgManager.Languages.ENGLISH));
            }

            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHODEND);

                moDiag = null;
                sMessages = null;
            }

            return rc;
        }

        

        /// <summary>
        /// Builds a one-column int TASK_ID table with one row per list entry, in list order.
        /// Duplicates are kept. int.Parse throws FormatException for a blank or non-numeric entry,
        /// and OverflowException when the value is outside the int range.
        /// </summary>
        public DataTable ToDataTable(List<string> items)
        {
            DataTable oDt = new DataTable();            
            oDt.Columns.Add("TASK_ID", typeof(int));
            foreach (string item in items)
            {
                oDt.Rows.Add(new object[] { int.Parse(item) });
            }
            return oDt;
        }

        /// <summary>
        /// Works only on a task's current rule when its RULE_TYPE is 0. If the task has no rule
        /// row, or its rule has any other type, the method returns SUCCESS and leaves oDsInput
        /// unchanged. oDsInput needs an INPUT_MAIN row with TASK_ID and PROCESS_ID. When a row is
        /// added, INPUT_RULE_UPDATE or INPUT_RULE_CREATE must also exist with the columns filled
        /// below; otherwise the exception is caught and FAILURE is returned.
        /// </summary>
        private CEnumerator.ReturnCode GetManualRuleInput(DataSet oDsInput)
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);

            List<string> asMessages = null;
            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.FAILURE;
            DataSet oDsDetails = null;
            DataRow oDr = null;
            List<string> asInput=null;
            List<string> asSQLs =null;
            DateTime dtEndDateReq;
            decimal dCompletionPercentage = 0;
            decimal dPassedPercentage = 0;
            bool bModified = false;
            bool bExist = false;
            int iTaskId=-1;
            int iRuleType = -1;
            int iRuleId = -1;
            int iRuleSetId = -1;
            int iRuleIdReq = -1;
            int iProcessId = -1;
            int iSLNo = 0;
            string sRuleDescription = string.Empty;

            try
            {

                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHODSTART);

                //Initializing The Variables
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId);
                // If a value does not parse, TryParse leaves 0 and the method carries on with that
                // id.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out iProcessId);

                asSQLs = new List<string>();
                asInput = new List<string>();

                //Geting The Rule Id,Rule Type, Rule Id Completion Percentage & Rule Id Completion Date From The DB
                asInput.Add(iTaskId.ToString());
                asSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CMethodSQL.BZ_GET_AT_EXIST_RULE_FR_TASK.GetHashCode(), asInput));

                oDsDetails = new DataSet();
                // The second argument to GetData is false here. GetNotification passes its
                // bAllowDirtyReads parameter in this position.
                oDsDetails = new CDBManager(ref moBaton).GetData(asSQLs, false);

                if (oDsDetails != null && oDsDetails.Tables.Count>0 && oDsDetails.Tables[0].Rows.Count > 0)
                {
                    //Initializing The Variables
                    int.TryParse(oDsDetails.Tables[0].Rows[0]["RULE_TYPE"].ToString(), out iRuleType);
                    if(iRuleType!=0)
                    {
                        return CEnumerator.ReturnCode.SUCCESS;
                    }
                    int.TryParse(oDsDetails.Tables[0].Rows[0]["RULE_ID"].ToString(), out iRuleId);
                    int.TryParse(oDsDetails.Tables[0].Rows[0]["RULE_SET_ID"].ToString(), out iRuleSetId);
                    decimal.TryParse(oDsDetails.Tables[0].Rows[0]["COMPLETION_PERCENTAGE"].ToString(), out dCompletionPercentage);
                    // A missing or unparsable ACT_FINISH_DATE leaves dtEndDateReq at
                    // DateTime.MinValue, and that value is passed on below.
                    DateTime.TryParse(oDsDetails.Tables[0].Rows[0]["ACT_FINISH_DATE"].ToString(), out dtEndDateReq);

                    // The three checks below set bModified when the incoming change touches the
                    // task's current rule: its rule set is removed, the rule itself is removed, or
                    // the rule is updated to a lower completion percentage. Convert.ToInt32 throws
                    // on a blank or non-numeric id, which ends in FAILURE.
                    if (oDsInput.Tables.Contains("INPUT_RULE_SET_REMOVE") && oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Rows.Count > 0)
                    {
                        for (int iRow = 0; iRow < oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Rows.Count; iRow++)
                        {
                            if (Convert.ToInt32(oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Rows[iRow]["RULE_SET_ID"].ToString()) == iRuleSetId)
                            {
                                bModified = true;
                            }
                        }
                    }
                    if (oDsInput.Tables.Contains("INPUT_RULE_REMOVE") && oDsInput.Tables["INPUT_RULE_REMOVE"].Rows.Count > 0)
                    {
                        for (int iRow = 0; iRow < oDsInput.Tables["INPUT_RULE_REMOVE"].Rows.Count; iRow++)
                        {
                            if (Convert.ToInt32(oDsInput.Tables["INPUT_RULE_REMOVE"].Rows[iRow]["RULE_ID"].ToString()) == iRuleId)
                            {
                                bModified = true;
                            }
                        }
                    }
                    if (oDsInput.Tables.Contains("INPUT_RULE_UPDATE") && oDsInput.Tables["INPUT_RULE_UPDATE"].Rows.Count > 0)
                    {
                        for (int iRow = 0; iRow < oDsInput.Tables["INPUT_RULE_UPDATE"].Rows.Count; iRow++)
                        {
                            if (Convert.ToInt32(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["RULE_ID"].ToString()) == iRuleId)
                            {
                                if (decimal.TryParse(oDsInput.Tables["INPUT_RULE_UPDATE"].Rows[iRow]["COMPLETION_PERCENTAGE"].ToString(), out dPassedPercentage))
                                {
                                    // Only a decrease counts. For example, with 60 stored and 40
                                    // passed, the rule is marked modified; with 80 passed it is
                                    // not. A percentage that does not parse is ignored.
                                    if (dPassedPercentage < dCompletionPercentage)
                                    {
                                        bModified = true;
                                    }
                                }
                            }
                        }
                    }
                    
                    if (bModified == true)
                    {
                        asInput = new List<string>();
                        asSQLs = new List<string>();
                        asInput.Add(iTaskId.ToString());
                        // The percentage and date are formatted with the invariant culture, for
                        // example 60.5 and "2024/01/31 17:00:00" in that layout, so the SQL text
                        // does not depend on the server's locale. The second query looks up the
                        // serial number used for a new rule.
                        asInput.Add(dCompletionPercentage.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        asInput.Add(dtEndDateReq.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                        asSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CMethodSQL.BZ_GET_AT_EXIST_RULEID_FR_TASK.GetHashCode(), asInput));
                        asInput = new List<string>();
                        asInput.Add(iTaskId.ToString());
                        asSQLs.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CMethodSQL.BZ_GET_NEW_RULEID_SENO_FR_TASK.GetHashCode(), asInput));
                        oDsDetails = new DataSet();
                        oDsDetails = new CDBManager(ref moBaton).GetData(asSQLs, false);

                        // Both result tables are needed. If fewer come back, bExist stays false
                        // and iSLNo stays 0, so the create branch below adds a rule described as
                        // "Rule0".
                        if (oDsDetails != null && oDsDetails.Tables.Count > 1)
                        {
                            //Initializing The Variables
                            if ((oDsDetails.Tables[0].Rows.Count > 0) && (int.TryParse(oDsDetails.Tables[0].Rows[0]["RULE_ID"].ToString(), out iRuleIdReq)) && (iRuleIdReq > 0))
                            {
                                sRuleDescription = oDsDetails.Tables[0].Rows[0]["RULE_DESCRIPTION"].ToString();

                                // An existing rule found for the same percentage and date is
                                // reused only if it is not itself in the remove list, or if some
                                // rule set is being removed. In every other case a new rule row is
                                // created.
                                if (oDsInput.Tables.Contains("INPUT_RULE_REMOVE") && oDsInput.Tables["INPUT_RULE_REMOVE"].Rows.Count > 0 && oDsInput.Tables["INPUT_RULE_REMOVE"].Select("RULE_ID = "+iRuleIdReq).Length == 0)
                                {
                                    bExist = true;
                                }
                                else if (oDsInput.Tables.Contains("INPUT_RULE_SET_REMOVE") && oDsInput.Tables["INPUT_RULE_SET_REMOVE"].Rows.Count > 0)
                                {
                                    bExist = true;
                                }                                
                            }
                            if (oDsDetails.Tables[1].Rows.Count > 0)
                            {
                                int.TryParse(oDsDetails.Tables[1].Rows[0]["SL_NO"].ToString(), out iSLNo);
                                // The next serial number is one more than the value read, so a
                                // stored SL_NO of 3 gives a new rule numbered 4, described as
                                // "Rule4".
                                iSLNo++;
                            }
                        }

                        if (bExist)
                        {
                            // Points the update at the reused rule with the original finish date.
                            // Here the date is stored as a string in the current culture's format,
                            // while the create branch stores the DateTime value itself.
                            oDr = oDsInput.Tables["INPUT_RULE_UPDATE"].NewRow();
                            oDr["PROCESS_ID"] = iProcessId;
                            oDr["RULE_ID"] = iRuleIdReq;
                            oDr["RULE_DESCRIPTION"] = sRuleDescription;
                            oDr["ACT_FINISH_DATE"] = dtEndDateReq.ToString();

                            oDsInput.Tables["INPUT_RULE_UPDATE"].Rows.Add(oDr);
                        }
                        else
                        {
                            // RULE_ID 0 marks a new rule, and RULE_TYPE 1 gives it a type other
                            // than the manual type 0 checked above. It carries the completion
                            // percentage and finish date of the rule being changed.
                            oDr = oDsInput.Tables["INPUT_RULE_CREATE"].NewRow();
                            oDr["PROCESS_ID"] = iProcessId;
                            oDr["RULE_ID"] = 0;
                            oDr["SL_NO"] = iSLNo;
                            oDr["RULE_TYPE"] = 1;
                            oDr["RULE_DESCRIPTION"] = "Rule" + iSLNo;
                            oDr["COMPLETION_PERCENTAGE"] = dCompletionPercentage;
                            oDr["ACT_FINISH_DATE"] = dtEndDateReq;

                            oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Add(oDr);
                        }
                    }
                }
                
                rc = CEnumerator.ReturnCode.SUCCESS;
            }

            catch (Exception e)
            {
                asMessages = new List<string>();

                asMessages.Add(e.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CMessages.EXCEPTION.GetHashCode(), asMessages, CMsgManager.Languages.ENGLISH));
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHODEND);

                moDiag = null;
                asMessages = null;
                asSQLs = null;
                asInput = null;
                oDsDetails = null;
            }

            return rc;
        }

        /// <summary>
        /// Has no catch, so both NucleusException cases and any database error reach the caller. An
        /// id below 1 is rejected before any query runs.
        /// </summary>
        private DataSet GetWBSNotificationContents(int iWBSId)
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            DataSet oDataSet = null;
            List<string> asSQL = null;
            List<string> asInput = null;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHODSTART);

                if (iWBSId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CMessages.INPUT_MISSING.GetHashCode()));
                }

                CDBManager oDBM = new CDBManager(ref moBaton);

                asSQL = new List<string>();
                asInput = new List<string>();

                // Two statements go in one GetData call: employee contact details, which need no
                // input, and the notification contents for this WBS id. This passes true as the
                // second argument, the flag GetNotification takes from its bAllowDirtyReads
                // parameter.
                asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CMethodSQL.BZ_GET_EMPLOYEE_CONTACT_DETAILS.GetHashCode()));
                asInput.Add(iWBSId.ToString());
                asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CMethodSQL.BZ_GET_NOTIFICATION_CONTENTS.GetHashCode(), asInput));

                oDataSet = oDBM.GetData(asSQL, true);

                // Only a null or table-less result is treated as no data. Empty tables are
                // returned as they are.
                if (oDataSet == null || oDataSet.Tables.Count == 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, CMessages.NO_DATA_AVAIL.GetHashCode()));
                }
            }

            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHODEND);

                moDiag = null;
                asSQL = null;
                asInput = null;
            }

            return oDataSet;
        }

        /// <summary>
        /// Runs up to three queries for the same task list and returns their tables renamed
        /// TASK_NOTIFICATION_DETAILS, TASK_RULE_NOTIFICATION_DETAILS and RULE_DETAILS, as chosen by
        /// the flags. Failures go to moBaton.Messages and FAILURE is returned. A null iTaskId array
        /// ends in the catch block.
        /// </summary>
        public CEnumerator.ReturnCode GetNotification(int[] iTaskId, ref DataSet oDsTaskNotificationDet, bool bTakNotification = true, bool bTaskRuleNotification = true, bool bRuleDetails = false, bool bAllowDirtyReads = false)
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CDBManager moDBM;
            CEnumerator.ReturnCode rc = Wrench_Shared.CEnumerator.ReturnCode.FAILURE;
            string strTaskId = string.Empty; //'39,40,41'
            List<string> asSQL = null;
            List<string> asInput = null;
            List<string> asMessages = null;
            List<string> asDataSetTables = null;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHODSTART);

                string[] sSrtArray;

                // An empty array is reported as missing input under the WORK_PROCESS_STRUCTURE
                // module, and the method returns FAILURE without querying.
                if (iTaskId.Length < 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_PROCESS_STRUCTURE, CMessages.INPUT_MISSING.GetHashCode()));
                    return rc;
                }

                sSrtArray = iTaskId.Select(row => row.ToString()).ToArray();

                sSrtArray = sSrtArray.Where(removeValue => removeValue != null).ToArray();

                // For example, {39, 40, 41} becomes "39,40,41", and that single string is the
                // input to each query.
                strTaskId = string.Join(",", sSrtArray);

                moDBM = new CDBManager(ref moBaton);

                asSQL = new List<string>();

                // asDataSetTables records the name for each query in the order the SQL is added.
                // The result tables are renamed by position below, so the two lists must stay in
                // step.
                asDataSetTables = new List<string>();

                if (bTakNotification)
                {
                    asInput = new List<string>();
                    asInput.Add(strTaskId);

                    asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CMethodSQL.BZ_GET_TASK_NOTIFICATION_DETAILS.GetHashCode(), asInput));

                    asDataSetTables.Add("TASK_NOTIFICATION_DETAILS");
                }

                if (bTaskRuleNotification)
                {
                    asInput = new List<string>();
                    asInput.Add(strTaskId);

                    asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CMethodSQL.BZ_GET_TASK_RULE_NOTIFICATION_DETAILS.GetHashCode(), asInput));

                    asDataSetTables.Add("TASK_RULE_NOTIFICATION_DETAILS");
                }

                if (bRuleDetails)
                {
                    asInput = new List<string>();
                    asInput.Add(strTaskId);

                    asSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CMethodSQL.BZ_GET_RULE_DETAILS.GetHashCode(), asInput));

                    asDataSetTables.Add("RULE_DETAILS");
                }

                // The ref DataSet is replaced here, so on the shortfall path below the caller
                // receives whatever GetData returned, not its original DataSet.
                oDsTaskNotificationDet = moDBM.GetData(asSQL, bAllowDirtyReads);

                // Fewer result tables than queries requested is treated as no notification
                // details. Extra tables are kept, but they are not renamed.
                if (oDsTaskNotificationDet == null || oDsTaskNotificationDet.Tables.Count < asDataSetTables.Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CMessages.NO_TASK_NOTIFICATION_DETAILS.GetHashCode()));
                    return rc;
                }

                for (int iTableCount = 0; iTableCount < asDataSetTables.Count; iTableCount++)
                {
                    // Renaming is by position. For example, with bTakNotification false and
                    // bRuleDetails true, table 0 becomes TASK_RULE_NOTIFICATION_DETAILS and table
                    // 1 becomes RULE_DETAILS.
                    oDsTaskNotificationDet.Tables[iTableCount].TableName = asDataSetTables[iTableCount];
                }

                rc = CEnumerator.ReturnCode.SUCCESS;
            }
            catch (Exception e)
            {
                asMessages = new List<string>();
                asMessages.Add(e.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.TASK, CMessages.EXCEPTION.GetHashCode(), asMessages, CMsgManager.Languages.ENGLISH));
            }
            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHODEND);

                moDiag = null;
                moDBM = null;
                asInput = null;
                asDataSetTables = null;
            }
            return rc;
        }


        /// <summary>
        /// Reads the audit rows for one task revision, using the TASK object type code as the third
        /// query input. Like GetWBSNotificationContents, it has no catch: an id below 1, a null or
        /// table-less result, and any database error all reach the caller as exceptions.
        /// </summary>
        private DataSet GetOperationLog(int iTaskId, int iTaskRevNo, bool bAllowDirtyReads = false)
        {
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            DataSet oDataSet = null;
            string sSQL = string.Empty;
            List<string> asInput = null;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHODSTART);

                if (iTaskId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CMessages.INPUT_MISSING.GetHashCode()));
                }

                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHODSTART);

                CDBManager oDBM = new CDBManager(ref moBaton);
                asInput = new List<string>();
                asInput.Add(iTaskId.ToString());
                asInput.Add(iTaskRevNo.ToString());
                asInput.Add(CEnumerator.Objects.TASK.GetHashCode().ToString());
                sSQL = CSQLManager.GetSQL(CEnumerator.Modules.WORK_BREAKDOWN_STRUCTURE, CMethodSQL.BZ_GET_TASK_AUDIT.GetHashCode(), asInput);

                // bAllowDirtyReads is passed straight through to CDBManager.GetData as its second
                // argument.
                oDataSet = oDBM.GetData(sSQL, bAllowDirtyReads);

                // An empty audit table still counts as data and is returned. Only a null DataSet
                // or one with no tables throws NO_DATA_AVAIL.
                if (oDataSet == null || oDataSet.Tables.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.COMMON, CMessages.NO_DATA_AVAIL.GetHashCode()));
                }

            }

            finally
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.METHODEND);
                moDiag = null;
                sSQL = null;
                asInput = null;
            }

            return oDataSet;
        }
    }
}
