/*
 * Evaluates the work-breakdown rules attached to one task and writes the results of the rules that
 * pass. It first loads the task's settings and stops with NoAction unless every settings row is of
 * the GATE rule set type. It then builds a column list of the custom fields the rules use, and
 * loads the rule ids, rule details, optional workflow details and the task's custom-field values
 * in one batch. Each rule is checked by BasicCriteriaProcessing and, where it has custom fields,
 * by CustomCriteriaProcessing; passing rules add statements that run after the loop. It may then
 * reforecast the rule with the highest completion percentage and refresh related task durations.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.ComponentModel.DataAnnotations;
using System.Security.Cryptography;

using PelvaNix;
using Wrench_Shared;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Radar;
using System.Resources;
using Utilities = Wrench_DataContract.Utilities;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        // Start TASK#-20160329205515090                

        public CEnumerator.ReturnCode ProcessTaskRule(int iTaskId, bool bCallFromWF = false, bool bNeedtoUpdateReleatedTask = true, bool bConsiderOldRevision = false)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oCDBManager;
            CTools oCtools;
            // Starts as Failed, so every early return that does not set it, and the catch path,
            // report failure to the caller.
            CEnumerator.ReturnCode iRet = CEnumerator.ReturnCode.Failed;
            List<string> oSqlList;
            List<string> oParm;
            List<string> oListParams;

            List<string> oListPortfolioStatement;
            DataSet oDataSetCustom;
            DataSet oDataSetInfo;
            DataSet oDataSetSettings;
            DataSet oDataSetDynamic;
            List<string> oUpdateSql;
            string _sQuery;
            string sWhereClause;
            string sSelectClause;
            string sMyCharIds = string.Empty;
            string sMessage;
            string sIds;
            string sTextVals;
            int iRuleId;
            int iRuleMatch;
            int iFactValue;
            int iThemeValue;
            int iStageValue;
            int iProjectValue;
            bool booReturnResultInt;
            bool booReturnResultCust;
            bool bStatusUpdate;
            bool bNeedtoUpdateTasktable;
            string[] sTextCol;
            string Id;
            int DataType;
            int iRuleSetType;
            int iRuleRefMst;
            DataRow[] RuleProcessCust;
            int iObjectTypeCust = 0;
            int iProcessingOrder = -1;
            DataSet oDataSetDupSave;
            DataTable oDataTableCust;
            DataTable oDataTableSettings;
            List<string> oListCust;
            List<string> oListFin;
            List<CEnumerator.Wrench_ModelData> oModelDataList;
            string sSQL = string.Empty;
            string tempStatString = string.Empty;
            string sRuleExpressionValue = string.Empty;
            string sCustomCondition = string.Empty;
            string whereclause2 = string.Empty;
            string whereclause3 = string.Empty;
            string tumpExpression = string.Empty;
            string QueueFilterClause = string.Empty;
            int iWbsId = 0;
            int iProgressValueTypeValue = 0;
            bool isJsonColumn = false;
            bool bTransactionStarted = false;
            bool bIsUpdateProgressValue = false;
            string[] sJsonColumnnName = new string[10];
            string key = string.Empty;
            int iColIndex = 0;
            int iRowIndex = 0;
            DataRow[] _oDataRow = null;
            int position = -1;
            List<Utilities.SQL> oSQLList = null;
            string sSQL1 = string.Empty;
            string sNeedToApproveAssessmentGate = string.Empty;
            decimal decMaxValue = 0;
            int iRuleId_perMaxValue = 0;
            decimal dValue1 = 0;
            decimal dValue2 = 0;
            decimal dValue3 = 0;
            bool bWorkBreakdownDomino = false;

            try
            {
                // Paired with the Completed call in the finally block, which runs on every return
                // path, including the early ones.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begining);

                oCDBManager = new CDBManager(ref moBaton);
                oCtools = new CTools(ref moBaton);

                // Ids below 1 are rejected with a message before any database call is made.
                if (iTaskId < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACTIVITY, 2, null));
                    return iRet;
                }

                oListParams = new List<string>();
                oParm = new List<string>();
                oDataSetSettings = new DataSet();
                oParm.Add(iTaskId.ToString());


                // Two statements go in one batch and share the same task-id parameter list:
                // statement 159, cut down to three fields, yields table 0, and statement 252
                // yields table 1.
                oSQLList = new List<Utilities.SQL>();

                string strQuery = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 159), "RULE_SET_ID,RULE_SET_TYPE,PROGRESS_VALUE_TYPE");
                oSQLList.Add(new Utilities.SQL() { Query = strQuery, Parameter = oParm });

                strQuery = CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 252);
                oSQLList.Add(new Utilities.SQL() { Query = strQuery, Parameter = oParm });

                oDataSetSettings = oCDBManager.GetData(oSQLList);

                // A task with no settings row is not an error; the caller gets NoAction and
                // nothing is written.
                if (oDataSetSettings == null || oDataSetSettings.Tables.Count < 1 || oDataSetSettings.Tables[0].Rows.Count < 1)
                {
                    iRet = CEnumerator.ReturnCode.NoAction;
                    return iRet;
                }

                // The task qualifies only if every row has a non-null RULE_SET_TYPE equal to GATE.
                // For example, rows typed GATE and null make the first Select return one row, so
                // the method returns NoAction.
                if (oDataSetSettings.Tables[0].Select("RULE_SET_TYPE IS NULL").Length != 0 || oDataSetSettings.Tables[0].Select("RULE_SET_TYPE <> " + ((int)CEnumerator.WBSType.GATE).ToString()).Length != 0)
                {
                    iRet = CEnumerator.ReturnCode.NoAction;
                    return iRet;
                }

                // Read from the first settings row only; a missing or non-numeric value leaves 0,
                // which matches neither progress type tested later unless an enum member is 0.
                Int32.TryParse(oDataSetSettings.Tables[0].Rows[0]["PROGRESS_VALUE_TYPE"].ToString(), out iProgressValueTypeValue);

                // Any row in the second result set turns the flag on, and the flag chooses
                // fragment 250 over 251 when the rule queries are built below.
                if (oDataSetSettings.Tables.Count > 1 && oDataSetSettings.Tables[1].Rows.Count > 0)
                {
                    bWorkBreakdownDomino = true;
                }

                oListParams = new List<string>();
                oParm = new List<string>();
                oSQLList = new List<Utilities.SQL>();
                // load all the custom fields 
                oParm.Add(iTaskId.ToString());
                // Statement 218 returns the custom-field references of the rules, with at least
                // the CHAR_ID, DATA_TYPE, OBJECT_TYPE and RULE_ID columns that are read below.
                _sQuery = CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 218);
                oSQLList.Add(new Utilities.SQL() { Query = _sQuery, Parameter = oParm });


                oDataSetCustom = new DataSet();
                oDataSetCustom = oCDBManager.GetData(oSQLList);

                if (oDataSetCustom != null && oDataSetCustom.Tables.Count > 0 && oDataSetCustom.Tables[0].Rows.Count > 0)
                {
                    // The name is needed later, when this table is looked up to filter by RULE_ID
                    // and when the DataSet is passed to CustomCriteriaProcessing.
                    oDataSetCustom.Tables[0].TableName = "RULE_CUSTOM_INFO";
                    DataView oDataview = new DataView(oDataSetCustom.Tables[0]);
                    // Distinct CHAR_IDs, so each column appears once in the select list even when
                    // several rules reference the same field.
                    oDataTableCust = oDataview.ToTable(true, new string[] { "CHAR_ID" });
                    if (oDataTableCust != null && oDataTableCust.Rows.Count > 0)
                    {
                        for (int t = 0; t < oDataTableCust.Rows.Count; t++)
                        {
                            DataType = 0;
                            _oDataRow = null;

                            // DATA_TYPE and OBJECT_TYPE come from the first row with this CHAR_ID;
                            // if rules disagree on them, that first row decides.
                            _oDataRow = oDataSetCustom.Tables["RULE_CUSTOM_INFO"].Select("CHAR_ID =" + oDataTableCust.Rows[t]["CHAR_ID"].ToString());
                            if (_oDataRow != null && _oDataRow.Length > 0)
                            {
                                Int32.TryParse(_oDataRow[0]["DATA_TYPE"].ToString(), out DataType);
                            }

                            if (_oDataRow != null && _oDataRow.Length > 0)
                            {
                                Int32.TryParse(_oDataRow[0]["OBJECT_TYPE"].ToString(), out iObjectTypeCust);
                            }

                            #region Get the Value of each custom field
                            // Object type 1 reads the column with suffix _001 and type 0 the
                            // column with suffix _000; any other type adds no column. Date fields
                            // are wrapped in CONVERT with style 105 and aliased back to the bare
                            // column name, so CHAR_ID 7 as a type-0 date gives "CONVERT(NVARCHAR,
                            // CHAR_7_000, 105)CHAR_7_000".
                            if (iObjectTypeCust == 1)
                            {
                                // The first column has no leading comma and later ones do, so a
                                // non-date field 7 of type 0 followed by a non-date field 9 of
                                // type 1 gives "CHAR_7_000,CHAR_9_001".
                                if (sMyCharIds.Length == 0)
                                {
                                    if (DataType == (int)CEnumerator.CustomFieldType.DATE)
                                        sMyCharIds = "CONVERT(NVARCHAR, CHAR_" + oDataTableCust.Rows[t]["CHAR_ID"].ToString() + "_001, 105)" + "CHAR_" + oDataTableCust.Rows[t]["CHAR_ID"].ToString() + "_001";
                                    else
                                        sMyCharIds = "CHAR_" + oDataTableCust.Rows[t]["CHAR_ID"].ToString() + "_001";
                                }
                                else
                                {
                                    if (DataType == (int)CEnumerator.CustomFieldType.DATE)
                                        sMyCharIds = sMyCharIds + "," + "CONVERT(NVARCHAR, CHAR_" + oDataTableCust.Rows[t]["CHAR_ID"].ToString() + "_001 , 105)" + "CHAR_" + oDataTableCust.Rows[t]["CHAR_ID"].ToString() + "_001";
                                    else
                                        sMyCharIds = sMyCharIds + "," + "CHAR_" + oDataTableCust.Rows[t]["CHAR_ID"].ToString() + "_001";
                                }
                            }
                            else if (iObjectTypeCust == 0)
                            {
                                if (sMyCharIds.Length == 0)
                                {
                                    if (DataType == (int)CEnumerator.CustomFieldType.DATE)
                                        sMyCharIds = "CONVERT(NVARCHAR, CHAR_" + oDataTableCust.Rows[t]["CHAR_ID"].ToString() + "_000, 105)" + "CHAR_" + oDataTableCust.Rows[t]["CHAR_ID"].ToString() + "_000";
                                    else
                                        sMyCharIds = "CHAR_" + oDataTableCust.Rows[t]["CHAR_ID"].ToString() + "_000";
                                }
                                else
                                {
                                    if (DataType == (int)CEnumerator.CustomFieldType.DATE)
                                        sMyCharIds = sMyCharIds + "," + "CONVERT(NVARCHAR, CHAR_" + oDataTableCust.Rows[t]["CHAR_ID"].ToString() + "_000, 105)" + "CHAR_" + oDataTableCust.Rows[t]["CHAR_ID"].ToString() + "_000";
                                    else
                                        sMyCharIds = sMyCharIds + "," + "CHAR_" + oDataTableCust.Rows[t]["CHAR_ID"].ToString() + "_000";
                                }
                            }
                            #endregion
                        }
                    }
                }

                oListParams = new List<string>();

                oParm = new List<string>();
                oSQLList = new List<Utilities.SQL>();

                oParm.Add(iTaskId.ToString());
                // Statement 48 takes the task id as a parameter, and its result becomes table 0,
                // RULE_IDS.
                _sQuery = CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 48);
                oSQLList.Add(new Utilities.SQL() { Query = _sQuery, Parameter = oParm });

                // Statement 49 is filled by text substitution in this order: task id, "1",
                // fragment 250 or 251, and then either fragments 303 and 304 or fragment 302 and
                // an empty string. It is queued without a Parameter list because the values are
                // already in the text.
                oParm = new List<string>();
                oParm.Add(iTaskId.ToString());
                oParm.Add("1");


                if (bWorkBreakdownDomino)
                {
                    oParm.Add(CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 250));
                }
                else
                {
                    oParm.Add(CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 251));
                }

                if (bConsiderOldRevision)
                {
                    oParm.Add(CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 303));
                    oParm.Add(CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 304));
                }
                else
                {
                    oParm.Add(CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 302));
                    oParm.Add(string.Empty);
                }
                _sQuery = CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 49, oParm);
                oSQLList.Add(new Utilities.SQL() { Query = _sQuery });


                // Workflow calls add statement 121 with the same fragment choices but without the
                // "1". Its result becomes a third table, which moves the custom-value table one
                // position later.
                if (bCallFromWF)
                {
                    oParm = new List<string>();
                    oParm.Add(iTaskId.ToString());
                    if (bWorkBreakdownDomino)
                    {
                        oParm.Add(CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 250));
                    }
                    else
                    {
                        oParm.Add(CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 251));
                    }

                    if (bConsiderOldRevision)
                    {
                        oParm.Add(CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 303));
                        oParm.Add(CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 304));
                    }
                    else
                    {
                        oParm.Add(CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 302));
                        oParm.Add(string.Empty);
                    }
                    _sQuery = CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 121, oParm);
                    oSQLList.Add(new Utilities.SQL() { Query = _sQuery });
                }



                // Runs only when at least one custom column was collected; statement 219 receives
                // the column list and then the task id.
                if (sMyCharIds.Length > 0)
                {
                    oParm = new List<string>();
                    oParm.Add(sMyCharIds);
                    oParm.Add(iTaskId.ToString());
                    _sQuery = CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 219, oParm);
                    oSQLList.Add(new Utilities.SQL() { Query = _sQuery });
                }
                // Tables come back in queue order: 0 rule ids, 1 rule info, 2 workflow info when
                // bCallFromWF is set, and then the custom values. Fewer than two tables is treated
                // as a failure.
                oDataSetInfo = oCDBManager.GetData(oSQLList);
                if (oDataSetInfo == null || oDataSetInfo.Tables.Count < 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 26, null));
                    return iRet;
                }
                oDataSetInfo.Tables[0].TableName = "RULE_IDS";

                oDataSetInfo.Tables[1].TableName = "RULES_INFO";
                // Index of the custom-value table: 2 normally, 3 when the workflow table sits at
                // index 2.
                position = 2;

                if (bCallFromWF)
                {
                    oDataSetInfo.Tables[2].TableName = "RULES_INFO_WF";
                    position = 3;
                }

                if (sMyCharIds.Length > 0)
                {
                    // sMyCharIds is only non-empty when oDataSetCustom was loaded with rows, so
                    // the copy always has a DataSet to go into. Adding it lets
                    // CustomCriteriaProcessing see the field definitions and the task's values
                    // together. The rows are then cleared in oDataSetInfo, but the table itself
                    // stays.
                    oDataSetInfo.Tables[position].TableName = "OBJECT_INFO";
                    oDataTableSettings = new DataTable();
                    oDataTableSettings = oDataSetInfo.Tables["OBJECT_INFO"].Copy(); ;
                    oDataSetCustom.Tables.Add(oDataTableSettings);
                    oDataSetInfo.Tables["OBJECT_INFO"].Rows.Clear();
                }

                // A task with no rules counts as success; nothing is executed and related tasks
                // are not updated.
                if (oDataSetInfo.Tables["RULE_IDS"].Rows.Count == 0)
                {
                    iRet = CEnumerator.ReturnCode.Successful;
                    return iRet;
                }

                oListParams = new List<string>();
                oSQLList = new List<Utilities.SQL>();
                // Tracks the passing rule with the highest COMPLETION_PERCENTAGE. The test is
                // strictly greater, so ties keep the first rule: passing rules at 40, 75 and 75
                // leave 75 and the id of the first 75 rule.
                Decimal decCompletion = 0;
                int iRuleIdforMaxvalue = 0;

                // Foreach record - Start
                for (int oRow = 0; oRow < oDataSetInfo.Tables["RULE_IDS"].Rows.Count; oRow++)
                {
                    Int32.TryParse(oDataSetInfo.Tables["RULE_IDS"].Rows[oRow]["RULE_ID"].ToString(), out iRuleId);
                    // A missing or non-numeric APPLY_ONLY_WHILE_ROUTING parses to 0, so such a
                    // rule is evaluated on every call.
                    Int32.TryParse(oDataSetInfo.Tables["RULE_IDS"].Rows[oRow]["APPLY_ONLY_WHILE_ROUTING"].ToString(), out iRuleMatch);

                    // Rules flagged 1 are evaluated only when the call comes from workflow; all
                    // other rules are evaluated on every call.
                    if (bCallFromWF || iRuleMatch != 1)
                    {
                        // Per-rule results are reset so that nothing carries over from the
                        // previous rule. Both flags default to true, so a rule with no internal
                        // text and no custom fields passes but yields empty lists and therefore
                        // writes nothing.
                        booReturnResultInt = true;
                        booReturnResultCust = true;
                        sIds = string.Empty;
                        oListFin = null;
                        oListCust = null;
                        bIsUpdateProgressValue = false;
                        sTextVals = string.Empty;
                        // sIds, oListFin and sTextVals are passed by ref and read afterwards: sIds
                        // feeds the custom check, oListFin the statement batch, and sTextVals the
                        // finish date.
                        if (oDataSetInfo.Tables["RULE_IDS"].Rows[oRow]["RULE_TEXT_INTERNAL"].ToString().Length > 0)
                        {
                            // Basic Rule Processing
                            booReturnResultInt = BasicCriteriaProcessing(iTaskId, iRuleId, oDataSetInfo.Tables["RULE_IDS"].Rows[oRow]["RULE_TEXT_INTERNAL"].ToString(), iRuleMatch, oDataSetInfo, ref sIds, ref oListFin, ref sTextVals, bCallFromWF);

                        }

                        // The custom check runs only after the basic check has passed, only if
                        // custom columns exist, and only for rules that have rows in
                        // RULE_CUSTOM_INFO with their RULE_ID.
                        if (booReturnResultInt && sMyCharIds.Length > 0)
                        {
                            if (oDataSetCustom != null)
                            {
                                if (oDataSetCustom.Tables.Contains("RULE_CUSTOM_INFO"))
                                {
                                    if (oDataSetCustom != null && oDataSetCustom.Tables["RULE_CUSTOM_INFO"].Rows.Count > 0 &&
                                    oDataSetCustom.Tables["RULE_CUSTOM_INFO"].Select("RULE_ID=" + iRuleId).Length > 0)
                                        booReturnResultCust = CustomCriteriaProcessing(iTaskId, iRuleId, sIds, oDataSetCustom, ref oListCust);
                                }
                            }
                        }

                        if (booReturnResultInt)
                        {
                            if (booReturnResultCust)
                            {
                                // A rule leads to updates only when at least one of its lists has
                                // entries. Those entries go into oListParams, which is executed as
                                // one batch after the loop.
                                if (oListFin != null)
                                {
                                    if (oListFin.Count > 0)
                                    {
                                        oListParams.AddRange(oListFin);
                                        bIsUpdateProgressValue = true;
                                    }
                                }
                                if (oListCust != null)
                                {
                                    if (oListCust.Count > 0)
                                    {
                                        oListParams.AddRange(oListCust);
                                        bIsUpdateProgressValue = true;
                                    }
                                }

                                if (bIsUpdateProgressValue)
                                {
                                    // With no date from the basic check, the current date, without
                                    // time, in SQL datetime format is used as the finish date or
                                    // sub-rule date.
                                    if (sTextVals == string.Empty)
                                    {
                                        sTextVals = oCtools.GetDate(CEnumerator.TimeAccuracy.DateOnly, true, CEnumerator.Utilities.CustomDateFormat.SQLDateTime);
                                    }

                                    // For this progress type the sub-rule is created at once with
                                    // the parsed date instead of being queued. An unparsable
                                    // sTextVals throws and ends in the catch block with Failed.
                                    if ((int)CEnumerator.WorkBreakdownDataPoint.VALUE_DRAVIDIAN == iProgressValueTypeValue)
                                    {
                                        CreateTaskSubRule(iTaskId, iRuleId, Convert.ToDateTime(sTextVals), false);
                                    }
                                    else
                                    {
                                        // Reset so that MakeParm builds a fresh parameter set for
                                        // this rule; COMPLETION_PERCENTAGE is included only when
                                        // the rule has one.
                                        oDataSetDynamic = null;
                                        if (oDataSetInfo.Tables["RULE_IDS"].Rows[oRow]["COMPLETION_PERCENTAGE"].ToString().Length > 0)
                                        {
                                            CSQLManager.MakeParm(ref oDataSetDynamic, "COMPLETION_PERCENTAGE", CEnumerator.DBManager.DataTypes.DECIMAL, oDataSetInfo.Tables["RULE_IDS"].Rows[oRow]["COMPLETION_PERCENTAGE"].ToString(), CEnumerator.DBManager.DBOperators.EQ);
                                        }
                                        CSQLManager.MakeParm(ref oDataSetDynamic, "ACT_FINISH_DATE", CEnumerator.DBManager.DataTypes.DATETIME, sTextVals, CEnumerator.DBManager.DBOperators.EQ);

                                        oUpdateSql = new List<string>();
                                        // The SET clause is built from those parameters with the
                                        // client time zone, then the task id and rule id are
                                        // substituted into statement 1023.
                                        oUpdateSql.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDataSetDynamic));
                                        oUpdateSql.Add(iTaskId.ToString());
                                        oUpdateSql.Add(oDataSetInfo.Tables["RULE_IDS"].Rows[oRow]["RULE_ID"].ToString());
                                        _sQuery = CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 1023, oUpdateSql);
                                        oSQLList.Add(new Utilities.SQL() { Query = _sQuery });

                                        // decimal.Parse throws on a non-numeric percentage, and
                                        // the outer catch turns that into Failed.
                                        if (oDataSetInfo.Tables["RULE_IDS"].Rows[oRow]["COMPLETION_PERCENTAGE"].ToString().Length > 0
                                            && decimal.Parse(oDataSetInfo.Tables["RULE_IDS"].Rows[oRow]["COMPLETION_PERCENTAGE"].ToString()) > decCompletion)
                                        {
                                            decCompletion = decimal.Parse(oDataSetInfo.Tables["RULE_IDS"].Rows[oRow]["COMPLETION_PERCENTAGE"].ToString());
                                            Int32.TryParse(oDataSetInfo.Tables["RULE_IDS"].Rows[oRow]["RULE_ID"].ToString(), out iRuleIdforMaxvalue);

                                        }

                                        // Statements 1026 and 2029 both get the percentage and the
                                        // task id, but in opposite parameter order.
                                        if (oDataSetInfo.Tables["RULE_IDS"].Rows[oRow]["COMPLETION_PERCENTAGE"].ToString().Length > 0)
                                        {
                                            #region Update TASK_WORK_BREAKDOWN_HDR Table   

                                            oParm = new List<string>();
                                            oParm.Add(oDataSetInfo.Tables["RULE_IDS"].Rows[oRow]["COMPLETION_PERCENTAGE"].ToString());
                                            oParm.Add(iTaskId.ToString());
                                            _sQuery = CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 1026);
                                            oSQLList.Add(new Utilities.SQL() { Query = _sQuery, Parameter = oParm });

                                            #endregion

                                            #region
                                            oUpdateSql = new List<string>();
                                            oUpdateSql.Add(iTaskId.ToString());
                                            oUpdateSql.Add(oDataSetInfo.Tables["RULE_IDS"].Rows[oRow]["COMPLETION_PERCENTAGE"].ToString());
                                            _sQuery = CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 2029);
                                            oSQLList.Add(new Utilities.SQL() { Query = _sQuery, Parameter = oUpdateSql });
                                            #endregion
                                        }
                                    }

                                    #region
                                    // Statements 1197 and 1213 are queued for every passing rule
                                    // that produced entries, whatever the progress type, and they
                                    // share this task-id list.
                                    oUpdateSql = new List<string>();
                                    oUpdateSql.Add(iTaskId.ToString());
                                    _sQuery = CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 1197);
                                    oSQLList.Add(new Utilities.SQL() { Query = _sQuery, Parameter = oUpdateSql });
                                    #endregion

                                    #region
                                    _sQuery = CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 1213);
                                    oSQLList.Add(new Utilities.SQL() { Query = _sQuery, Parameter = oUpdateSql });

                                    #endregion
                                }
                            }
                        }
                    }
                }
                // Foreach record - End

                if (oListParams.Count > 0 && (oCDBManager.ExecuteSQL(oListParams) != CEnumerator.ReturnCode.Successful))
                {
                    // If the criteria batch fails, the queued update statements are not run.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 26, null));
                    return iRet;
                }
                else
                {
                    // Reached when the criteria batch succeeded or was empty; the collected
                    // statements then run as a second, separate batch.
                    if (oSQLList.Count > 0)
                    {
                        if (oCDBManager.ExecuteSQL(oSQLList) != CEnumerator.ReturnCode.Successful)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 26, null));
                            return iRet;
                        }
                    }
                }

                // Runs only for the PERCENTAGE type, and only if some passing rule had a
                // percentage above 0, because decCompletion starts at 0 and the test is strictly
                // greater. Only a Failed result stops the method.
                if ((int)CEnumerator.WorkBreakdownDataPoint.PERCENTAGE == iProgressValueTypeValue)
                {
                    if (iRuleIdforMaxvalue > 0)
                    {
                        if ((ReforecastTaskRule(iTaskId, iRuleIdforMaxvalue, "") == CEnumerator.ReturnCode.Failed))
                        {
                            return iRet;
                        }
                    }
                }

                // The WBS id is looked up from the task. Statement 1066 then runs with fragment
                // 243 for this task, and its result is checked before the related task
                // durations are updated.
                if (bNeedtoUpdateReleatedTask)
                {
                    // Skipped entirely when the caller passes false; the WBS id comes from
                    // WBS_DETAILS for this task and is filled by ref.
                    oDataSetSettings = new DataSet();
                    CSQLManager.MakeParm(ref oDataSetSettings, "TASK_ID", CEnumerator.DBManager.DataTypes.INT, iTaskId.ToString(), CEnumerator.DBManager.DBOperators.EQ);
                    if (oCDBManager.GetFieldValue("WBS_DETAILS", "WBS_ID", ref iWbsId, oDataSetSettings) != CEnumerator.ReturnCode.Successful)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 26, null));
                        return iRet;
                    }

                    oParm = new List<string>();
                    oUpdateSql = new List<string>();
                    oUpdateSql.Add(iTaskId.ToString());
                    oParm.Add(iWbsId.ToString());
                    // Fragment 243 is built with the task id and embedded as the second parameter
                    // of statement 1066, after the WBS id.
                    oParm.Add(CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 243, oUpdateSql));
                    if (oCDBManager.ExecuteSQL(CSQLManager.GetSQL(CEnumerator.Modules.ACTIVITY, 1066, oParm)) != CEnumerator.ReturnCode.Successful)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WBS, 26, null));
                        return iRet;
                    }

                    // Its return value is not inspected, so iRet becomes Successful whatever it
                    // returns.
                    UpdateRelatedTaskDetails(iTaskId, CEnumerator.Objects.DURATIONS, false, false, true);
                }

                iRet = CEnumerator.ReturnCode.Successful;

            }
            catch (Exception Ex)
            {
                // The exception text goes into ACTIVITY message 1. iRet is still Failed here,
                // because it is set to Successful only after every step has finished.
                oListParams = new List<string>();
                oListParams.Add(Ex.Message.ToString());
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.ACTIVITY, 1, oListParams));
            }
            finally
            {
                // Runs after every return inside the try block as well as after the catch, closing
                // the diagnosis opened at the start.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Completed);
                oDiag = null;
                oCDBManager = null;
                oParm = null;
                oDataSetSettings = null;
                oCtools = null;
                oUpdateSql = null;
                oListParams = null;
                oListParams = null;
                oDataSetCustom = null;
                oDataSetInfo = null;
                oDataSetDynamic = null;
                oSQLList = null;
                _sQuery = null;
            }

            // Reached after full success or after an exception was caught.
            return iRet;
        }
    }
}
