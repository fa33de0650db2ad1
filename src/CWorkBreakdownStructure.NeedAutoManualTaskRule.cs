/*
 * Decides whether a task's current progress calls for a manual action rule. When it does, it
 * either appends or fills in a manual rule row in the caller's INPUT_RULE_CREATE table, or writes
 * the actual finish date onto an existing complete-type rule in the database. A second, private
 * routine checks the resource lists of an add-task request against stored data before they are
 * saved. Both methods take the task from the first INPUT_MAIN row, run SQL built from templates
 * through CDBManager, and report problems as critical messages on the shared moBaton, so callers
 * must read those messages along with the return code. FormatLoginNameLiteral turns each login
 * name into the literal text that the resource checks join into lists.
 */
namespace PelvaNix
{
    #region Namespaces

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Web;
    using System.Linq;

    using Wrench_DataContract;
    using Wrench_Shared;
    using Wrench_MessageBank;
    using Wrench_SQLBank;
    using Wrench_Utilities;
    using static Wrench_Shared.CEnumerator;
    #endregion

    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Adds or updates the manual action rule for the task's current progress when required.
        /// </summary>
        ///  
        ///<param name="oDsInput"> inputdataset</param>
        /// <returns>CEnumerator.ReturnCode</returns>
        public CEnumerator.ReturnCode NeedAutoManualTaskRule(DataSet oDsInput)
        {
            //Local declarations
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr;
            CTools oTools;
            // Every error exit below returns this value unchanged, so failures report TryAgain;
            // only the no-action paths, the summary-task path and the final success assignment
            // overwrite it.
            CEnumerator.ReturnCode nRet = CEnumerator.ReturnCode.TryAgain;
            DataSet nodeDs = null;
            DataSet nodeDs2 = null;
            DataSet nodeDs6 = null;
            DataRow dr = null;
            DataRow[] nodeRows = null;
            DataRow[] nodeRows2 = null;
            string strSQL = string.Empty;
            string strTodaysDate = string.Empty;
            string strActFinishDate = string.Empty;
            List<string> strParams = null;
            List<string> oSQLs = null;
            List<string> oParams = null;
            List<string> oParams2 = null;
            int iTaskId = -1;
            int iRuleId = -1;
            
            // Set to 1 only when a rule returned for the task already has an actual finish date;
            // that ends the method as Valid with nothing changed.
            int iRowPresent = 0;
            // Stays -1 unless a complete-type rule is found for the task; a positive value later
            // sends control to the database update instead of the in-memory rule row.
            int iMaxRuleId = -1;
            int iRuleType = 0;
            int iIsSummary = -1;
            int iEditActual = -1;
            int iCurProgTypeSlNo = -1;
            int iAutoSchedEnabled = 0;

            // -1 only until the task row is read; a PERCENT_COMPLETED that Double.TryParse cannot
            // read becomes 0.
            double dblCurPercentComplete = -1;

            try
            {
                //Log debug information
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Call);

                // The || chain short-circuits, so Rows[0] is read only once INPUT_MAIN is known to
                // have a row. A null set, fewer than two tables, an empty INPUT_MAIN or a
                // non-integer TASK_ID all return TryAgain with ParametersMissing. If INPUT_MAIN is
                // absent but two other tables exist, the indexer yields null and the dereference
                // ends in the catch.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || oDsInput.Tables["INPUT_MAIN"].Rows.Count == 0
                    || Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId) == false)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Planning, (int)CPlanning.MessageBank.ParametersMissing), "", -1, -1,
                    "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null,
                    CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.TryAgain);

                    return nRet;
                }
              

                oDBMgr = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                strParams = new List<string>();
                //Check if project is in task percent method
                nodeDs6 = new DataSet();
                strParams.Clear();
                strParams.Add(iTaskId.ToString());
                // First gate: the task's rule set information, of which only RULE_SET_TYPE is
                // read.
                nodeDs6 = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Planning, (int)CPlanning.SQLValue.FetchCPubInfo, strParams),
                    "RULE_SET_ID,RULE_SET_TYPE"), false);
                // An empty result does not stop the method; it goes on to the progress-type gate.
                // A RULE_SET_TYPE that TryParse cannot read leaves iRuleType at 0 and also falls
                // through.
                if (nodeDs6 != null && nodeDs6.Tables.Count > 0 && nodeDs6.Tables[0].Rows.Count > 0)
                {
                    Int32.TryParse(nodeDs6.Tables[0].Rows[0]["RULE_SET_TYPE"].ToString(), out iRuleType);

                    if (iRuleType != 0)
                    {
                        //If rule set type is not Not applicable action rule add will not be happening.
                        nRet = (CEnumerator.ReturnCode)CEnumerator.Validity.Valid;
                        return nRet;
                    }
                }

                //Check if project is in 100 -0,50-50 or 0-100 progress type method
                nodeDs6 = new DataSet();
                strParams.Clear();
                strParams.Add(iTaskId.ToString());
                // Second gate: the task's progress value type and whether auto scheduling is on.
                nodeDs6 = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workbreakdownstructure, (int)CWorkBreakdownStructure.SQLValue.FetchProgInfo, strParams),
                    "PROGRESS_VALUE_TYPE,AUTO_SCHEDULE_ENABLED"), false);
                if (nodeDs6 != null && nodeDs6.Tables.Count > 0 && nodeDs6.Tables[0].Rows.Count > 0)
                {
                    // Unlike the first gate, an unreadable PROGRESS_VALUE_TYPE ends the method as
                    // Valid, while an unreadable AUTO_SCHEDULE_ENABLED becomes 0 and counts as
                    // off. Example: type 0 with auto 1 returns Valid; type 0 with auto 0
                    // continues. An empty result also continues.
                    if (Int32.TryParse(nodeDs6.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iCurProgTypeSlNo) == true)
                    {
                        Int32.TryParse(nodeDs6.Tables[0].Rows[0]["AUTO_SCHEDULE_ENABLED"].ToString(), out iAutoSchedEnabled);
                        if (iCurProgTypeSlNo != 0 || iAutoSchedEnabled == 1)
                        {
                            //If progress type is not Not applicable or auto scheduling is enabled, action rule add will not be happening.
                            nRet = (CEnumerator.ReturnCode)CEnumerator.Validity.Valid;
                            return nRet;
                        }
                    }
                    else
                    {
                        nRet = (CEnumerator.ReturnCode)CEnumerator.Validity.Valid;
                        return nRet;
                    }
                }

                // The Select filters and the Compute call below name RULE_TYPE, and a DataTable
                // expression that refers to an unknown column throws. Adding it as int keeps those
                // lookups working, but rows already present get DBNull in it. If INPUT_RULE_CREATE
                // itself is absent, nothing is added, and a later read of that table ends in the
                // catch.
                if (oDsInput.Tables.Contains("INPUT_RULE_CREATE") && oDsInput.Tables["INPUT_RULE_CREATE"].Columns.Contains("RULE_TYPE") == false)
                    oDsInput.Tables["INPUT_RULE_CREATE"].Columns.Add("RULE_TYPE", typeof(int));


                //Get Percentage complete
                oParams = new List<string>();
                strParams = new List<string>();
                strParams.Add(iTaskId.ToString());
                // Reads the task's percent complete, actual finish date, summary flag and
                // edit-actual flag. The SQL goes in a one-item list, which is the list form of
                // GetData.
                oParams.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Planning, (int)CPlanning.SQLValue.FetchTaskDetails, strParams),
                    "PERCENT_COMPLETED,ACT_FINISH_DATE,IS_SUMMARY,EDIT_ACTUAL"));
                nodeDs = oDBMgr.GetData(oParams, false);
                // A null result or a result with no tables is reported as a failed fetch. A table
                // with no rows is reported separately below as NoDataFound. Both return TryAgain.
                if (nodeDs == null || nodeDs.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure, (int)CWorkBreakdownStructure.MessageBank.GetCWBTasksFalied), "", -1, -1,
                    "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null,
                    CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.TryAgain);

                    return nRet;
                }
                if (nodeDs.Tables[0].Rows.Count != 0)
                {
                    Double.TryParse(nodeDs.Tables[0].Rows[0]["PERCENT_COMPLETED"].ToString(), out dblCurPercentComplete);
                    strActFinishDate = nodeDs.Tables[0].Rows[0]["ACT_FINISH_DATE"].ToString();
                    // TryParse turns a missing or unreadable flag into 0, so a blank IS_SUMMARY
                    // counts as not a summary and a blank EDIT_ACTUAL as not editable.
                    Int32.TryParse(nodeDs.Tables[0].Rows[0]["IS_SUMMARY"].ToString(), out iIsSummary);
                    Int32.TryParse(nodeDs.Tables[0].Rows[0]["EDIT_ACTUAL"].ToString(), out iEditActual);

                    // A summary task gets rule handling only when its actuals are editable.
                    // Example: IS_SUMMARY 1 with EDIT_ACTUAL 0 returns AreadyExists, the only path
                    // that produces that code; IS_SUMMARY 1 with EDIT_ACTUAL 1 continues.
                    if (iIsSummary == 1 && iEditActual != 1)
                    {
                        nRet = CEnumerator.ReturnCode.AreadyExists; // No action rule is required
                        return nRet;
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure, (int)CWorkBreakdownStructure.MessageBank.NoDataFound), "", -1, -1,
                    "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null,
                    CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.TryAgain);
                    return nRet;
                }

                // The stored finish date is kept only for a task at or past the Completed value
                // that also has a non-blank date. Any other task gets today's date from
                // oTools.GetDate in the default custom format. The finish-date writes further down
                // use that value.
                if (dblCurPercentComplete < (int)CEnumerator.ComplBaseDateAndDegree.Completed || strActFinishDate.Trim().Length == 0)
                {
                    strActFinishDate = oTools.GetDate(CEnumerator.TimeAccuracy.Date, true, CEnumerator.Utilities.CustomDateFormat.Default);
                }

                // Tasks at or below the NotStarted value skip all rule work and fall through to
                // the Valid result at the end.
                if (dblCurPercentComplete > (int)CEnumerator.ComplBaseDateAndDegree.NotStarted)
                {
                    //Get Action Rule Rule/Ruleset 
                    strParams.Clear();
                    strParams.Add(iTaskId.ToString());
                    strParams.Add(dblCurPercentComplete.ToString());
                    // ViewActionRuleForTask receives the task id and the current percentage, in
                    // that order.
                    nodeDs = oDBMgr.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Workbreakdownstructure, (int)CWorkBreakdownStructure.SQLValue.ViewActionRuleForTask, strParams), false);
                    //Result Set 0: All the Action Rules in the ruleset. If no rule set returns the actrule_id for the task  
                    if (nodeDs == null || nodeDs.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure, (int)CWorkBreakdownStructure.MessageBank.NoDataFound), "", -1, -1,
                                        "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null,
                                        CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.TryAgain);

                        return nRet;
                    }
                    if (nodeDs.Tables[0].Rows.Count > 0)
                    {
                        //Check if 100 % action rule is already existing

                        if (nodeDs.Tables[0].Select("LEN(CONVERT(ACT_FINISH_DATE,'System.String')) > 0").Length > 0)
                        {
                            iRowPresent = 1;
                        }
                        else
                        {
                            // Only consulted when no dated rule exists. The first complete-type
                            // row, in the order the query returned rows, supplies the rule id.
                            nodeRows = nodeDs.Tables[0].Select("RULE_TYPE =" + ((int)CEnumerator.ActionRuleTypes.Complete).ToString());
                            if (nodeRows != null && nodeRows.Length > 0)
                            {
                                // A RULE_ID that cannot be parsed sets iMaxRuleId to 0, which the
                                // check below treats the same as no complete-type rule.
                                Int32.TryParse(nodeRows[0]["RULE_ID"].ToString(), out iMaxRuleId);
                            }
                        }
                    }

                    if (iRowPresent > 0)
                    {
                        nRet = (CEnumerator.ReturnCode)CEnumerator.Validity.Valid;
                        return nRet;
                    }

                    if (iRowPresent <= 0)
                    {
                        // With no complete-type rule, the change happens only in memory, in the
                        // caller's INPUT_RULE_CREATE table. With one, the database row for that
                        // rule is updated directly in the else branch.
                        if (iMaxRuleId <= 0)
                        {
                            // Looks for a manual rule at exactly the current percentage that
                            // already carries a finish date. Example: at 40 percent, a manual row
                            // with COMPLETION_PERCENTAGE 40 and a date means nothing more is done.
                            nodeRows2 = oDsInput.Tables["INPUT_RULE_CREATE"].Select("RULE_TYPE = " + ((int)CEnumerator.ActionRuleTypes.Manual).ToString() + " AND COMPLETION_PERCENTAGE =" + dblCurPercentComplete.ToString() + "AND LEN(CONVERT(ACT_FINISH_DATE, 'System.String')) <> 0");
                            if (nodeRows2 == null || nodeRows2.Length == 0)
                            {
                                // Next preference: reuse an auto or manual row at the same
                                // percentage, filling in its finish date instead of adding a
                                // second row at that percentage.
                                nodeRows = oDsInput.Tables["INPUT_RULE_CREATE"].Select("(RULE_TYPE = " + ((int)CEnumerator.ActionRuleTypes.Auto).ToString() + " OR RULE_TYPE = " + ((int)CEnumerator.ActionRuleTypes.Manual).ToString() + ") AND COMPLETION_PERCENTAGE =" + dblCurPercentComplete.ToString());

                                // DataTable.Select returns an empty array, not null, when nothing
                                // matches, so Length is safe to read here.
                                if (nodeRows.Length > 0)
                                {
                                    if (strActFinishDate.Length > 0)
                                    {
                                        // An existing date on the reused row is kept; only a
                                        // missing or empty one is replaced.
                                        if (nodeRows[0]["ACT_FINISH_DATE"] == null || nodeRows[0]["ACT_FINISH_DATE"].ToString().Length==0)
                                        {
                                        // DateTime.Parse reads the text with the current culture.
                                        // Text it cannot parse throws and ends in the catch with
                                        // TryAgain.
                                        nodeRows[0]["ACT_FINISH_DATE"] = DateTime.Parse(strActFinishDate.ToString());
                                      }
                                    }
                                    // AcceptChanges on the whole set marks every row in every
                                    // table Unchanged, so RowState no longer shows this edit, or
                                    // the row added below, as modified or added.
                                    oDsInput.AcceptChanges();
                                }
                                else
                                {
                                    oParams = new List<string>();
                                    oParams2 = new List<string>();
                                    oParams2.Add(iTaskId.ToString());
                                    // No reusable row was found. The task's stored rules supply
                                    // the description and sequence number for a new row.
                                    oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workbreakdownstructure, (int)CWorkBreakdownStructure.SQLValue.FetchRulesForTask, oParams2));

                                    nodeDs2 = oDBMgr.GetData(oParams, false);
                                    if (nodeDs2 == null || nodeDs2.Tables.Count == 0)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure, (int)CWorkBreakdownStructure.MessageBank.GetCWBTasksFalied), "", -1, -1,
                                        "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null,
                                        CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.TryAgain);

                                        return nRet;
                                    }
                                    if (nodeDs2.Tables[0].Rows.Count > 0)
                                    {
                                        // The first returned row's RULE_NAME becomes the new row's
                                        // RULE_DESCRIPTION; with no rows it stays empty.
                                        strTodaysDate = nodeDs2.Tables[0].Rows[0]["RULE_NAME"].ToString();
                                        // SL_NO is read only when the column exists and the value
                                        // is non-empty. Otherwise iRuleId stays -1 and is derived
                                        // below.
                                        if (nodeDs2.Tables[0].Columns.Contains("SL_NO") && nodeDs2.Tables[0].Rows[0]["SL_NO"].ToString().Length > 0)
                                        {
                                            Int32.TryParse(nodeDs2.Tables[0].Rows[0]["SL_NO"].ToString(), out iRuleId);
                                        }
                                    }
                                    // A positive SL_NO from the database is used as is, without
                                    // being incremented.
                                    if (iRuleId <= 0)
                                    {
                                        if (oDsInput != null && oDsInput.Tables.Contains("INPUT_RULE_CREATE") && oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Count > 0)
                                        {
                                            // Takes the highest SL_NO among caller rows whose
                                            // RULE_TYPE is not the complete type. Example: SL_NO
                                            // 1, 2 and 3 give 3, and the increment makes 4. Rows
                                            // whose RULE_TYPE is DBNull fail the <> test and are
                                            // left out. If no row qualifies, Compute returns
                                            // DBNull, TryParse yields 0 and the new row gets 1. If
                                            // the caller's table has no rows at all, this is
                                            // skipped and -1 becomes 0.
                                            Int32.TryParse(oDsInput.Tables["INPUT_RULE_CREATE"].Compute("MAX(SL_NO)", "RULE_TYPE" + " <> " + ((int)CEnumerator.ActionRuleTypes.Complete).ToString() + " ").ToString(), out iRuleId);
                                        }
                                        iRuleId++;
                                    }
                                    dr = null;
                                    dr = oDsInput.Tables["INPUT_RULE_CREATE"].NewRow();
                                    // Int32.Parse throws on a PROCESS_ID that is not an integer,
                                    // which ends in the catch with TryAgain and no row added.
                                    dr["PROCESS_ID"] = Int32.Parse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString());
                                    dr["RULE_ID"] = -1;
                                    dr["SL_NO"] = iRuleId;
                                    // The new row is always manual and sits at the task's current
                                    // percentage; forecast and plan finish dates are set to
                                    // DBNull.
                                    dr["RULE_TYPE"] = (int)CEnumerator.ActionRuleTypes.Manual;
                                    dr["RULE_DESCRIPTION"] = strTodaysDate;
                                    dr["COMPLETION_PERCENTAGE"] = dblCurPercentComplete;
                                    dr["FORECAST_FINISH_DATE"] = DBNull.Value;
                                    dr["PLAN_FINISH_DATE"] = DBNull.Value;
                                    // When strActFinishDate is empty, ACT_FINISH_DATE keeps the
                                    // column's default.
                                    if (strActFinishDate.Length > 0)
                                    {

                                        dr["ACT_FINISH_DATE"] = DateTime.Parse(strActFinishDate.ToString());
                                    }
                                    // The row goes into the caller's own table, so the caller sees
                                    // it after this method returns.
                                    oDsInput.Tables["INPUT_RULE_CREATE"].Rows.Add(dr);
                                    oDsInput.AcceptChanges();
                                }
                            }
                        }
                        else
                        {
                            //Update the task
                            DataSet nodeDs7 = new DataSet();
                            oParams = new List<string>();
                            if (strActFinishDate.Length > 0)
                            {
                                // The parameter set holds a single ACT_FINISH_DATE equality entry,
                                // built from the date worked out earlier.
                                CSQLManager.MakeParm(ref nodeDs7, "ACT_FINISH_DATE", DBManager.DataTypes.Date, strActFinishDate, DBManager.DBOperators.EqualTo);
                            }
                            else
                            {
                                // Fallback for an empty date: today's date from GetDate, called
                                // without the custom format argument used above.
                                CSQLManager.MakeParm(ref nodeDs7, "ACT_FINISH_DATE", DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Date, true).ToString(), DBManager.DBOperators.EqualTo);
                            }
                            // The SET text is built with the client time zone held on moBaton.
                            strSQL = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, nodeDs7);

                            // The update template receives the SET text, the task id and the
                            // complete-type rule id, in that order.
                            oSQLs = new List<string>();
                            oSQLs.Add(strSQL);
                            oSQLs.Add(iTaskId.ToString());
                            oSQLs.Add(iMaxRuleId.ToString());
                            oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.Workbreakdownstructure, (int)CWorkBreakdownStructure.SQLValue.UpdateTaskWithAction, oSQLs));
                            // Any result other than Successful is reported as GetCWBTasksFalied
                            // and returns TryAgain.
                            if (oDBMgr.ExecuteSQL(oParams)!=CEnumerator.ReturnCode.Successful)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure, (int)CWorkBreakdownStructure.MessageBank.GetCWBTasksFalied), "", -1, -1,
                                        "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null,
                                    CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.TryAgain);
                                return nRet;
                            }
                        }
                    }
                }

                // Reached when no rule work was needed, or after a row was added or updated in
                // memory or the database update succeeded.
                nRet = (CEnumerator.ReturnCode)CEnumerator.Validity.Valid;
            }
            catch (Exception ex)
            {
                // The exception text is the only parameter of the Exception message. nRet stays
                // TryAgain.
                oSQLs = new List<string>();
                oSQLs.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure,
                    (int)CWorkBreakdownStructure.MessageBank.Exception, oSQLs), "", -1, -1, "",
                     (int)CDiagnostics.MessageDimension.ApplicationMessage, null, CEnumerator.MessageType.Critical, null,
                    CEnumerator.ReturnCode.TryAgain);
            }
            finally
            {
                //Log debug information
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Return);
                oDiag = null;
                oDBMgr = null;
                dr = null;
                nodeRows = null;
                nodeDs2 = null;
                nodeDs = null;
                oTools = null;
                strParams = null;
                oParams = null;
                oParams2 = null;
                oSQLs = null;
            }
            return nRet;
        }
        /// <summary>
        /// Validate task resources before adding
        /// </summary>
        /// <param name="oDsInput"> inputdataset</param>
        /// <returns>CEnumerator.ReturnCode</returns>
        private CEnumerator.ReturnCode ValidateAddTaskResource(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr;
            CEnumerator.ReturnCode nRet = CEnumerator.ReturnCode.TryAgain;
            DataSet nodeDs = null;
            DataSet nodeDs2 = null;
            DataSet nodeDs3 = null;
            DataSet nodeDs5 = null;
            DataSet nodeDs4 = null;
            DataTable dt = null;
            string strSQL = string.Empty;
            string strLoginName = string.Empty;
            List<string> strParams = null;
            List<string> oParams = null;
            // Collects failures that should not stop the other checks, so one call can add several
            // messages. Failed fetches return at once instead. Either way nRet stays TryAgain
            // unless every check passes.
            bool bRetVal = true;
            int iVal = -1;
            int iTaskId = -1;
            int iWBSID = -1;
            int iRevNo = -1;
            int iWBSOrderId = -1;
            int iTaskStatus = -1;
            try
            {
                //Log debug information
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Call);

                // This guard checks neither the INPUT_MAIN rows nor the TASK_ID format. An empty
                // INPUT_MAIN throws on the next read and is reported through the catch, and an
                // unreadable TASK_ID becomes 0.
                if (oDsInput == null || oDsInput.Tables.Count < 2)
                {

                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Planning, (int)CPlanning.MessageBank.ParametersMissing), "", -1, -1,
                    "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null,
                    CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.TryAgain);
                    return nRet;
                }

                Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"].ToString(), out iTaskId);
                oDBMgr = new CDBManager(ref moBaton);

                strParams = new List<string>();
                //Check if task && revno exists and get the WBS Id associated                
                strParams.Add(iTaskId.ToString());
                // Of the three fields fetched, WBS_ID and TASK_REVNO feed the checks below.
                strSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Planning,
                    (int)CPlanning.SQLValue.FetchTaskDetails, strParams), "WBS_ID,STATUS,TASK_REVNO");
                nodeDs = oDBMgr.GetData(strSQL, false);
                if (nodeDs == null || nodeDs.Tables.Count == 0)
                {
                    bRetVal = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure,
                        (int)CWorkBreakdownStructure.MessageBank.GetCWBTasksFalied), "", -1, -1,
                        "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null, CEnumerator.MessageType.Critical,
                        null, CEnumerator.ReturnCode.TryAgain);

                    return nRet;
                }
                // A task id with no matching row returns NoDataFound.
                if (nodeDs.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure,
                        (int)CWorkBreakdownStructure.MessageBank.NoDataFound), "", -1, -1,
                        "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null, CEnumerator.MessageType.Critical,
                        null, CEnumerator.ReturnCode.TryAgain);

                    return nRet;
                }
                Int32.TryParse(nodeDs.Tables[0].Rows[0]["WBS_ID"].ToString(), out iWBSID);
                Int32.TryParse(nodeDs.Tables[0].Rows[0]["TASK_REVNO"].ToString(), out iRevNo);
                Int32.TryParse(nodeDs.Tables[0].Rows[0]["STATUS"].ToString(), out iTaskStatus);

                // Without a positive WBS id there is no header to check against, so the request is
                // rejected as InvalidOperation.
                if (iWBSID < 1)
                {
                    bRetVal = false;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure,
                        (int)CWorkBreakdownStructure.MessageBank.InvalidOperation), "", -1, -1,
                        "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null, CEnumerator.MessageType.Critical,
                        null, CEnumerator.ReturnCode.TryAgain);

                    return nRet;
                }

                // The access-resource check runs only when that table exists and has rows.
                if (oDsInput.Tables.Contains("INPUT_TASK_ACCESS_RESOURCES_CREATE")
                    && oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Rows.Count > 0)
                {
                    //Check if task && wbs order id exits in wbs header
                    nodeDs5 = new DataSet();
                    CSQLManager.MakeParm(ref nodeDs5, "WBS_ID", DBManager.DataTypes.Integer, iWBSID.ToString(),
                        DBManager.DBOperators.EqualTo);
                    // GetFieldValue fills iWBSOrderId by reference with ORDER_ID from WBS_HEADER.
                    // A failed lookup only flags bRetVal. If it leaves iWBSOrderId below 1, the
                    // else branch below adds WBSNamesFetchFailed again.
                    if (oDBMgr.GetFieldValue("WBS_HEADER", "ORDER_ID", ref iWBSOrderId, nodeDs5) != CEnumerator.ReturnCode.Successful)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure,
                            (int)CWorkBreakdownStructure.MessageBank.WBSNamesFetchFailed), "", -1, -1,
                            "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null,
                            CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.TryAgain);
                        bRetVal = false;
                    }
                    if (iWBSOrderId > 0)
                    {
                        //Check if these lugins are valid trhough auto assign 
                        //***WARNING-hack. Using sequence number  but actually mean the count
                        strLoginName = string.Empty;
                        // Joins every login as a literal, separated by commas. Example: names a
                        // and b give the literal for a, a comma, then the literal for b.
                        for (int iCount = 0; iCount < oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Rows.Count; iCount++)
                        {
                            if (strLoginName.Length == 0)
                            {
                                strLoginName = FormatLoginNameLiteral(oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Rows[iCount]["LOGIN_NAME"].ToString());
                            }
                            else
                            {
                                strLoginName += "," + FormatLoginNameLiteral(oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Rows[iCount]["LOGIN_NAME"].ToString());
                            }
                        }
                        strParams = new List<string>();
                        strParams.Add(iWBSOrderId.ToString());
                        strParams.Add(strLoginName);

                        // FetchAccessPrivForAutoAssign receives the WBS order id and the joined
                        // login list, in that order.
                        strSQL = CSQLManager.GetSQL(CEnumerator.Modules.AccessPrivilege, (int)CAccessPrivilege.SQLValue.FetchAccessPrivForAutoAssign, strParams);
                        nodeDs2 = oDBMgr.GetData(strSQL, false);
                        if (nodeDs2 == null || nodeDs2.Tables.Count == 0)
                        {
                            bRetVal = false;
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure,
                                (int)CWorkBreakdownStructure.MessageBank.GetCWBTasksFalied), "", -1, -1,
                                "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null,
                                CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.TryAgain);

                            return nRet;
                        }
                        if (nodeDs2.Tables[0].Rows.Count > 0)
                        {
                            // The first cell is read as a count that must equal the number of
                            // submitted rows. Example: three logins sent but two counted gives
                            // AddTaskResourceMismatch. Int32.Parse throws on a non-integer cell,
                            // ending in the catch. With no row returned, the comparison is
                            // skipped.
                            if (Int32.Parse(nodeDs2.Tables[0].Rows[0][0].ToString()) !=
                                oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].Rows.Count)
                            {
                                bRetVal = false;
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure,
                                    (int)CWorkBreakdownStructure.MessageBank.AddTaskResourceMismatch), "", -1, -1,
                                    "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null,
                                    CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.TryAgain);
                            }
                        }
                        //Compare the previous details of resource with the new resource

                        strParams = new List<string>();
                        strParams.Add(iTaskId.ToString());
                        strParams.Add(iRevNo.ToString());
                        // Names already assigned to this task at its current revision.
                        strSQL = CSQLManager.GetSQL(CEnumerator.Modules.Workbreakdownstructure, (int)CWorkBreakdownStructure.SQLValue.ResourceNames, strParams);
                        nodeDs3 = oDBMgr.GetData(strSQL, false);
                        if (nodeDs3 == null || nodeDs3.Tables.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure,
                                (int)CWorkBreakdownStructure.MessageBank.GetCWBTasksFalied), "", -1, -1,
                                "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null,
                                CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.TryAgain);
                            bRetVal = false;
                            return nRet;
                        }
                        // ToTable with distinct set to false keeps only LOGIN_NAME and keeps
                        // repeated names.
                        dt = oDsInput.Tables["INPUT_TASK_ACCESS_RESOURCES_CREATE"].DefaultView.ToTable(false, "LOGIN_NAME");
                        // Merge appends the submitted names to the fetched ones when the fetched
                        // table has no primary key.
                        nodeDs3.Tables[0].Merge(dt);
                        // Any name that occurs twice, whether already assigned or repeated in the
                        // request, makes the distinct count smaller. Example: existing {a} plus
                        // submitted {a, b} gives 3 rows but 2 distinct names, which is a Mismatch.
                        if (nodeDs3.Tables[0].DefaultView.ToTable(true, "LOGIN_NAME").Rows.Count != nodeDs3.Tables[0].Rows.Count)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure,
                                (int)CWorkBreakdownStructure.MessageBank.Mismatch), "", -1, -1,
                                "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null, CEnumerator.MessageType.Critical,
                                null, CEnumerator.ReturnCode.TryAgain);
                            bRetVal = false;
                        }
                    }
                    else
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure,
                            (int)CWorkBreakdownStructure.MessageBank.WBSNamesFetchFailed), "", -1, -1,
                            "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null, CEnumerator.MessageType.Critical,
                            null, CEnumerator.ReturnCode.TryAgain);
                        bRetVal = false;
                    }
                }

                // Direct resources are checked independently of the access list above, so both
                // checks can run and add messages.
                if (oDsInput.Tables.Contains("INPUT_TASK_RESOURCES_CREATE")
                    && oDsInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows.Count > 0)
                {
                    strLoginName = string.Empty;
                    for (int iCount = 0; iCount < oDsInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows.Count; iCount++)
                    {
                        if (strLoginName.Length == 0)
                        {
                            strLoginName = FormatLoginNameLiteral(oDsInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows[iCount]["LOGIN_NAME"].ToString());
                        }
                        else
                        {
                            // Same joining as above: a comma-separated list of literals.
                            strLoginName += "," + FormatLoginNameLiteral(oDsInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows[iCount]["LOGIN_NAME"].ToString());
                        }
                    }
                    //Check if login names are valid
                    nodeDs = null;
                    strParams = new List<string>();
                    strParams.Add(strLoginName);
                    strSQL = CSQLManager.GetSQL(CEnumerator.Modules.ResourceDictionary, (int)CResourceDictionary.SQLValue.CheckIfValidLoginExists, strParams);
                    nodeDs = oDBMgr.GetData(strSQL, false);
                    if (nodeDs == null || nodeDs.Tables.Count == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure,
                            (int)CWorkBreakdownStructure.MessageBank.GetCWBTasksFalied), "", -1, -1,
                            "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null,
                            CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.TryAgain);

                        return nRet;
                    }

                    // Indexing Rows[0] throws if the result table is empty, which ends in the
                    // catch. Example: two names sent and one valid login found gives
                    // AddTaskResourceMismatchMergeResource.
                    Int32.TryParse(nodeDs.Tables[0].Rows[0][0].ToString(), out iVal);
                    if (iVal != oDsInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure,
                            (int)CWorkBreakdownStructure.MessageBank.AddTaskResourceMismatchMergeResource), "", -1, -1,
                            "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null,
                            CEnumerator.MessageType.Critical, null, CEnumerator.ReturnCode.TryAgain);
                        bRetVal = false;
                    }
                    //Compare the previous details of resource with the new resource

                    strParams = new List<string>();
                    strParams.Add(iTaskId.ToString());
                    strParams.Add(iRevNo.ToString());
                    // Existing TASK_ID and LOGIN_NAME pairs for this task and revision.
                    strSQL = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Workbreakdownstructure, (int)CWorkBreakdownStructure.SQLValue.Resources, strParams), "TASK_ID,LOGIN_NAME");
                    nodeDs4 = oDBMgr.GetData(strSQL, false);
                    if (nodeDs4 == null || nodeDs4.Tables.Count == 0)
                    {
                        bRetVal = false;
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure,
                            (int)CWorkBreakdownStructure.MessageBank.GetCWBTasksFalied), "", -1, -1,
                            "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null, CEnumerator.MessageType.Critical,
                            null, CEnumerator.ReturnCode.TryAgain);

                        return nRet;
                    }
                    dt = null;
                    // Works on a copy so the caller's table is left unchanged. Columns.Remove
                    // throws if PROCESS_ID is absent, which ends in the catch.
                    dt = oDsInput.Tables["INPUT_TASK_RESOURCES_CREATE"].Copy();
                    dt.Columns.Remove("PROCESS_ID");
                    dt.Merge(nodeDs4.Tables[0]);
                    // Same duplicate test as for access resources. Example: submitted {c} against
                    // existing {a, c} gives 3 rows but 2 distinct names, which is a Mismatch.
                    if (dt.DefaultView.ToTable(true, "LOGIN_NAME").Rows.Count != dt.Rows.Count)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure,
                            (int)CWorkBreakdownStructure.MessageBank.Mismatch), "", -1, -1,
                            "", (int)CDiagnostics.MessageDimension.ApplicationMessage, null, CEnumerator.MessageType.Critical,
                            null, CEnumerator.ReturnCode.TryAgain);
                        bRetVal = false;
                    }
                }

                // Successful only when no check flagged a problem; otherwise nRet keeps TryAgain.
                if (bRetVal)
                {
                    nRet = CEnumerator.ReturnCode.Successful;
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the message parameter; nRet is left as TryAgain.
                oParams = new List<string>();
                oParams.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Workbreakdownstructure,
                    (int)CWorkBreakdownStructure.MessageBank.Exception, oParams), "", -1, -1, "",
                     (int)CDiagnostics.MessageDimension.ApplicationMessage, null, CEnumerator.MessageType.Critical, null,
                    CEnumerator.ReturnCode.TryAgain);
            }
            finally
            {
                //Log debug information
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Return);
                oDiag = null;
                oDBMgr = null;
                nodeDs2 = null;
                nodeDs = null;
                nodeDs4 = null;
                nodeDs3 = null;
                dt = null;
                strParams = null;
                oParams = null;
                nodeDs5 = null;
            }

            return nRet;
        }

        /// <summary>
        /// Builds a unicode string literal for a login name, doubling embedded quotes.
        /// </summary>
        /// <param name="strLogin">login name</param>
        /// <returns>literal text for an IN list</returns>
        private static string FormatLoginNameLiteral(string strLogin)
        {
            // The token is used as given. Both quoting around the name and escaping inside it are
            // written with it, not with an apostrophe.
            const string strQuote = "*_NCS_SINGLE_QUOTES_*";
            // Existing occurrences of the token are doubled first, so the token pairs inserted for
            // apostrophes are not doubled a second time. Example: o'b becomes o, two tokens, then
            // b. A null strLogin throws here. Callers pass ToString results, so a DBNull cell
            // arrives as an empty string.
            string strEscaped = strLogin.Replace(strQuote, strQuote + strQuote).Replace("'", strQuote + strQuote);
            // Result is N, the token, the escaped name, then the token. An empty name gives N
            // followed by two tokens.
            return "N" + strQuote + strEscaped + strQuote;
        }
    }
}
