/*
 * Validates a batch of rule changes for one order before they are applied. It reads the ADD_RULE,
 * ADD_RULE_DTL, ADD_CUSTOM_RULE_DTL, UPDATE_RULE, UPDATE_RULE_DTL and REMOVE_RULE tables of the
 * input DataSet. It first loads the order's number, start and end dates and the rows that the add
 * checks search. It then checks added rules row by row, updated rules as a group and removed rules
 * against the database. Each failed check adds a message to moBaton.Messages and, for most checks,
 * a row to a process-details table that is merged back into the input as PROCESS_DETAILS. The
 * result is Success only when no check fails, and an order or count lookup that returns nothing
 * ends it early with Failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using static Wrench_Shared.CEnumerator.DBManager;

namespace PelvaNix
{
    public partial class CProjects
    {
        #region ManageRules

        /// <summary>
        /// Checks keep running after a failure, so one call collects every problem the batch has.
        /// Only the early returns and the outer catch cut it short. bInvalidRuleLink is the one
        /// flag that decides the final result, and every failing check below sets it.
        /// </summary>
        private ReturnCode ValidateManageRule(DataSet oDsInput)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDbManager;
            DataSet oDsTemp = null,
                    oDsTemp1 = null;
            List<string> levelCodes = new List<string>(),
                         parmValues = new List<string>(),
                         parmValues1 = new List<string>();
            string criteria = string.Empty,
                  strOrderName = string.Empty,
                  strSQLQuery = string.Empty,
                  strRuleId = string.Empty;
            int nOrderId = -2,
                RuleRecordCnt = 0,
                RuleSetId = 0;
            // This stays Failure on every path except the final check, so each early return hands
            // back Failure without assigning anything.
            ReturnCode nReturnCode = ReturnCode.Failure;
            CTools oTools;
            DataRow[] dr = null;
            DataTable oTblProcessDetails = null;
            DateTime FromDate = new DateTime(),
                     ToDate = new DateTime(),
                     TempDate = new DateTime(),
                     CheckDate = new DateTime();
            bool bStartDate = false,
                bEndDate = false;
            // These flags gather UPDATE_RULE problems across all rows, so each kind is reported
            // once after the loop. Add-rule problems instead set bInvalidRuleLink directly and are
            // reported per row.
            bool bInvalidDate = false,
                bInvalidToDate = false,
                bInvalidCProgress = false,
                bInvalidRuleLink = false,
                bInvalidRuleSet = false,
                bInvalidLog = false,
                bInvalidCustomProgress = false;
            decimal val = 0;
            decimal _decCustomProgressVal = 0;
            string sqlInternalText = string.Empty;
            try
            {
                // The Before call is paired with the After call in finally, which runs on every
                // exit including the early returns below.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.Before);

                // Missing or empty input fails at once with the mandatory-parameters message, and
                // no process details are produced.
                if (oDsInput == null || oDsInput.Tables.Count == 0 || oDsInput.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.MANDATORY_PARMS_UNSPECIFIED));
                    return nReturnCode;
                }

                // If ValidateDataManageRule fails, validation ends here with Failure, and this
                // method adds no message of its own.
                if (ValidateDataManageRule(oDsInput) == ReturnCode.Failure)
                    return nReturnCode;

                // int.TryParse always overwrites its out argument, so an unparsable ORDER_ID
                // leaves nOrderId at 0, not at its starting value of -2. That value is then passed
                // to every query and process-details row.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out nOrderId);

                oTblProcessDetails = new DataTable();
                oTools = new CTools(ref moBaton);
                // Every failing check below adds its rows to this table, and it is attached to
                // oDsInput near the end of the try block.
                oTblProcessDetails = oTools.CreateTableProcessDetails();

                oDsTemp = new DataSet();
                oDbManager = new CDBManager(ref moBaton);

                parmValues1 = new List<string>();

                DataSet oDsOrder = new DataSet();

                levelCodes = new List<string>();
                levelCodes.Add(nOrderId.ToString());
                // Both queries go into parmValues1 and run in a single GetData call.
                // oDsOrder.Tables[0] then holds the order row, cut down by FilterFields to
                // ORDER_NO, START_DATE and END_DATE. Tables[1] holds the rows with
                // RULE_DESCRIPTION and RULE_SET_ID that the add-rule checks search.
                criteria = CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.PROJECTS, (int)PublicQueries.GetOrderInfo, levelCodes), "ORDER_NO,START_DATE,END_DATE");
                parmValues1.Add(criteria);


                levelCodes = new List<string>();
                levelCodes.Add(nOrderId.ToString());
                criteria = CSQLManager.GetSQL(Modules.PROJECTS, (int)PublicQueries.GetOrderDescription, levelCodes);
                parmValues1.Add(criteria);

                oDsOrder = oDbManager.GetData(parmValues1);

                // Only Tables[0] is checked here, and an order with no row is reported as an
                // invalid order id. Tables[1] is checked separately before the add-rule loop.
                if (oDsOrder == null || oDsOrder.Tables.Count == 0 || oDsOrder.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.VAL_INVALID_ORDER_ID));
                    return nReturnCode;
                }

                // strOrderName labels the order-level process-details rows written by the update
                // and remove checks.
                strOrderName = oDsOrder.Tables[0].Rows[0]["ORDER_NO"].ToString();

                // The lower date bound comes from the input when START_DATE is present and
                // non-empty, and from the order otherwise. The input value wins even when it fails
                // to parse. For example, START_DATE "xyz" leaves bStartDate false and the order's
                // date is never read, so no lower bound is applied at all.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("START_DATE") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_DATE"].ToString().Length > 0)
                {
                    if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["START_DATE"].ToString(), out FromDate))
                    {
                        bStartDate = true;
                    }
                }
                else if (oDsOrder.Tables[0].Rows[0]["START_DATE"].ToString().Length > 0)
                {
                    if (DateTime.TryParse(oDsOrder.Tables[0].Rows[0]["START_DATE"].ToString(), out FromDate))
                    {
                        bStartDate = true;
                    }
                }

                // The upper bound follows the same precedence. bStartDate and bEndDate are set
                // independently, so a rule may be checked against only one side.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("END_DATE") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_DATE"].ToString().Length > 0)
                {
                    if (DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["END_DATE"].ToString(), out ToDate))
                    {
                        bEndDate = true;
                    }
                }
                else if (oDsOrder.Tables[0].Rows[0]["END_DATE"].ToString().Length > 0)
                {
                    if (DateTime.TryParse(oDsOrder.Tables[0].Rows[0]["END_DATE"].ToString(), out ToDate))
                    {
                        bEndDate = true;
                    }
                }

                // Added rows are checked only when the order lookup also returned a non-empty
                // second table. When it did not, every ADD_RULE row skips all the checks in this
                // loop, including the rule-set check.
                if (oDsInput.Tables["ADD_RULE"].Rows.Count > 0 && oDsOrder != null && oDsOrder.Tables.Count > 1 && oDsOrder.Tables[1].Rows.Count > 0)
                {
                    for (int nRow = 0; nRow < oDsInput.Tables["ADD_RULE"].Rows.Count; nRow++)
                    {
                        // A fresh DataSet is built per row so that the count query gets only this
                        // row's RULE_SET_ID parameter.
                        oDsTemp = new DataSet();
                        CSQLManager.MakeParm(ref oDsTemp, "RULE_SET_ID", DataTypes.INT, oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_SET_ID"].ToString(), DBOperators.EQUALS);
                        RuleRecordCnt = oDbManager.GetRowCount("ORDER_RULE", "RULE_ID", oDsTemp);

                        // The stored count plus the number of incoming ADD_RULE rows for the same
                        // RULE_SET_ID must not exceed 560. For example, 555 stored plus 6 incoming
                        // gives 561, and each of those 6 rows fails with its own message.
                        // Convert.ToInt32 throws on a non-numeric RULE_SET_ID, which ends
                        // validation through the outer catch.
                        if (RuleRecordCnt + oDsInput.Tables["ADD_RULE"].Select("RULE_SET_ID=" + Convert.ToInt32(oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_SET_ID"].ToString()) + "").Length > 560)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.MAX_RULE_LEVEL_EXCEEDED));
                            // FillProcessDetails is handed the last entry of moBaton.Messages, so
                            // the message must be added on the line before it. That pairing
                            // repeats for every check below.
                            oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to add rule", Objects.RULE, nRow, oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                            bInvalidRuleLink = true;
                        }

                        // A description that already appears under the same rule set in the
                        // order's second table is rejected. The text passes through
                        // oTools.CompileSQL before it is placed inside the quoted filter
                        // expression.
                        if (oDsOrder.Tables[1].Select("RULE_DESCRIPTION='" + oTools.CompileSQL(oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString()) + "'" + "AND RULE_SET_ID=" + Convert.ToInt32(oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_SET_ID"].ToString()) + "").Length != 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.RULE_NAME_EXISTS));
                            oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to add rule", Objects.RULE, nRow, oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                            bInvalidRuleLink = true;
                        }

                        // The row's RULE_SET_ID must appear in the order's second table, or the
                        // row is reported with the invalid-level-code message.
                        if (oDsOrder.Tables[1].Select("RULE_SET_ID=" + Convert.ToInt32(oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_SET_ID"].ToString())).Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.VAL_INVALID_LEVEL_CODE));
                            oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to add rule", Objects.RULE, nRow, oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                            bInvalidRuleLink = true;
                        }
                        // With a lower bound, both finish dates must be on or after FromDate, and
                        // an equal date passes. DateTime.TryParse sets its out value to
                        // DateTime.MinValue on failure. An unparsable finish date therefore counts
                        // as earlier than the start and is reported here, while the upper-bound
                        // check lets it pass.
                        if (bStartDate)
                        {
                            if (oDsInput.Tables["ADD_RULE"].Rows[nRow]["FORECAST_FINISH_DATE"].ToString().Length > 0)
                            {
                                DateTime.TryParse(oDsInput.Tables["ADD_RULE"].Rows[nRow]["FORECAST_FINISH_DATE"].ToString(), out TempDate);
                                if (TempDate < FromDate)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.INVALID_FORECAST_FINISH_FROM_DATE, levelCodes));
                                    oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to add rule", Objects.RULE, nRow, oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                                    bInvalidRuleLink = true;
                                }
                            }
                            if (oDsInput.Tables["ADD_RULE"].Rows[nRow]["PLAN_FINISH_DATE"].ToString().Length > 0)
                            {
                                DateTime.TryParse(oDsInput.Tables["ADD_RULE"].Rows[nRow]["PLAN_FINISH_DATE"].ToString(), out CheckDate);
                                if (CheckDate < FromDate)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.INVALID_PLAN_FINISH_FROM_DATE, levelCodes));
                                    oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to add rule", Objects.RULE, nRow, oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                                    bInvalidRuleLink = true;
                                }
                            }
                        }
                        // With an upper bound, both finish dates must be on or before ToDate. A
                        // finish date one day after ToDate fails, while an equal date passes.
                        if (bEndDate)
                        {
                            if (oDsInput.Tables["ADD_RULE"].Rows[nRow]["FORECAST_FINISH_DATE"].ToString().Length > 0)
                            {
                                DateTime.TryParse(oDsInput.Tables["ADD_RULE"].Rows[nRow]["FORECAST_FINISH_DATE"].ToString(), out TempDate);
                                if (TempDate > ToDate)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.INVALID_FORECAST_FINISH_TO_DATE, levelCodes));
                                    oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to add rule", Objects.RULE, nRow, oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                                    bInvalidRuleLink = true;
                                }
                            }
                            if (oDsInput.Tables["ADD_RULE"].Rows[nRow]["PLAN_FINISH_DATE"].ToString().Length > 0)
                            {
                                DateTime.TryParse(oDsInput.Tables["ADD_RULE"].Rows[nRow]["PLAN_FINISH_DATE"].ToString(), out CheckDate);
                                if (CheckDate > ToDate)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.INVALID_PLAN_FINISH_TO_DATE, levelCodes));
                                    oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to add rule", Objects.RULE, nRow, oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                                    bInvalidRuleLink = true;
                                }
                            }
                        }

                        // The allowed range for COMPLETION_PERCENTAGE_RULE depends on the rule
                        // set's PROGRESS_VALUE_TYPE, read from ORDER_RULE_SET_MSTR with the row's
                        // RULE_SET_ID. Text that fails decimal.TryParse becomes 0 and so passes
                        // either range.
                        if (oDsInput.Tables["ADD_RULE"].Rows[nRow]["COMPLETION_PERCENTAGE_RULE"].ToString().Length > 0)
                        {
                            decimal.TryParse(oDsInput.Tables["ADD_RULE"].Rows[nRow]["COMPLETION_PERCENTAGE_RULE"].ToString(), out val);

                            oDsTemp = new DataSet();
                            int nProgVal = 0;
                            CSQLManager.MakeParm(ref oDsTemp, "RULE_SET_ID", DataTypes.INT, oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_SET_ID"].ToString(), DBOperators.EQUALS);
                            oDbManager.GetFieldValue("ORDER_RULE_SET_MSTR", "PROGRESS_VALUE_TYPE", ref nProgVal, oDsTemp);

                            // Non-manual rule sets accept 0 to 100 inclusive, and MANUAL sets
                            // accept 0 to 10,000,000. A value of 150 therefore fails for a
                            // non-manual set but passes for a manual one.
                            if (nProgVal != (int)CustomProgressType.MANUAL)
                            {
                                if (val < 0 || val > 100)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.VAL_INVALID_COMP_PERCENTAGE_RULE));
                                    oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to add rule", Objects.RULE, nRow, oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                                    bInvalidRuleLink = true;
                                }
                            }
                            else if (nProgVal == (int)CustomProgressType.MANUAL)
                            {
                                if (val < 0 || val > 10000000)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.VAL_INVALID_CUST_PROGRESS_MANUAL_PERCENTAGE));
                                    oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to add rule", Objects.RULE, nRow, oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                                    bInvalidRuleLink = true;
                                }
                            }
                        }
                        // COMPLETION_CUST_PERCENTAGE_RULE is held to 0 to 100 whatever the
                        // progress type, and unparsable text becomes 0 and passes.
                        if (oDsInput.Tables["ADD_RULE"].Rows[nRow]["COMPLETION_CUST_PERCENTAGE_RULE"].ToString().Length > 0)
                        {
                            decimal.TryParse(oDsInput.Tables["ADD_RULE"].Rows[nRow]["COMPLETION_CUST_PERCENTAGE_RULE"].ToString(), out _decCustomProgressVal);
                            if (_decCustomProgressVal < 0 || _decCustomProgressVal > 100)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.VAL_INVALID_CUSTOM_PROGRESS_RULE));
                                oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to add rule", Objects.RULE, nRow, oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                                bInvalidRuleLink = true;
                            }
                        }

                        // This catches duplicates within the incoming rows. The current row always
                        // matches itself, so more than one match means another ADD_RULE row has
                        // the same description and rule set. Each row of such a group is reported.
                        if (oDsInput.Tables["ADD_RULE"].Select("RULE_DESCRIPTION='" + oTools.CompileSQL(oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString()) + "'" + "AND RULE_SET_ID=" + Convert.ToInt32(oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_SET_ID"].ToString()) + "").Length > 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.RULE_LEVEL_INVALID_GRID_DATA));
                            oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to add rule", Objects.RULE, nRow, oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                            bInvalidRuleLink = true;
                        }
                        // Internal rule text is tested by running it. A lookup query is built
                        // around the control-field SQL and the supplied text, and only an
                        // exception from GetData marks the text invalid. The rows it returns are
                        // not examined.
                        if (oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_TEXT_INTERNAL"].ToString().Length > 0)
                        {
                            levelCodes = new List<string>();
                            levelCodes.Add("-1");
                            levelCodes.Add("1");
                            levelCodes.Add(CSQLManager.GetSQL(Modules.CBINFO, (int)CBInfoQueries.GetRulesSetId));
                            levelCodes.Add(CSQLManager.GetSQL(Modules.CBINFO, (int)CBInfoQueries.GetCBInfoControlField));
                            levelCodes.Add(string.Empty);
                            sqlInternalText = CSQLManager.GetSQL(Modules.CBINFO, (int)CBInfoQueries.GetControlFieldsFromRuleId, levelCodes);
                            // Single quotes in the nested SQL and in the supplied text are swapped
                            // for the token *_NCS_SINGLE_QUOTES_* before both are embedded through
                            // GetResultSetFromLookupSQL.
                            sqlInternalText = sqlInternalText.Replace("'", "*_NCS_SINGLE_QUOTES_*");

                            levelCodes = new List<string>();
                            levelCodes.Add(sqlInternalText);
                            levelCodes.Add(oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_TEXT_INTERNAL"].ToString().Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            parmValues = new List<string>();
                            parmValues.Add(CSQLManager.GetSQL(Modules.PROJECTS, (int)PublicQueries.GetResultSetFromLookupSQL, levelCodes));
                            // This inner catch keeps a failing rule text away from the outer
                            // catch, so the remaining checks and rows still run.
                            try
                            {
                                oDsTemp1 = new DataSet();
                                oDsTemp1 = oDbManager.GetData(parmValues);
                            }
                            catch
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.INVALID_CUST_RULE_INTERNAL_TEXT));
                                oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to add rule", Objects.RULE, nRow, oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString(), ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                                bInvalidRuleLink = true;
                            }

                        }

                        // Detail rows for this new rule are matched by its description and an
                        // empty RULE_ID, since a rule that is still being added has no id yet.
                        if (oDsInput.Tables["ADD_RULE_DTL"].Rows.Count > 0)
                        {
                            oDsTemp1 = new DataSet();
                            dr = oDsInput.Tables["ADD_RULE_DTL"].Select("RULE_DESCRIPTION ='" + oTools.CompileSQL(oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString())
                                + "'" + "AND(RULE_ID IS NULL OR LEN(RULE_ID)<1)");
                            if (dr != null && dr.Length > 0)
                            {
                                // Merging the selected rows into an empty DataSet creates a table
                                // with their schema, which becomes Tables[0] for
                                // ValidateAttributes. The row index and description are passed so
                                // the rows it records can be traced to this ADD_RULE row.
                                oDsTemp1.Merge(dr);
                                if (ValidateAttributes(oDsTemp1.Tables[0], nOrderId, nRow, oDsInput.Tables["ADD_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString(), "Failed to add rule", 9, ref oTblProcessDetails) == ReturnCode.Failure)
                                {
                                    bInvalidRuleLink = true;
                                }
                            }
                        }
                    }
                }
                // Detail rows with a positive RULE_ID belong to rules that already exist. They are
                // validated together with row 0 and no description, and this step runs whether or
                // not the add loop ran.
                if (oDsInput.Tables["ADD_RULE_DTL"].Rows.Count > 0)
                {
                    oDsTemp1 = new DataSet();
                    dr = oDsInput.Tables["ADD_RULE_DTL"].Select("RULE_ID > 0");
                    if (dr != null && dr.Length > 0)
                    {
                        oDsTemp1.Merge(dr);
                        if (ValidateAttributes(oDsTemp1.Tables[0], nOrderId, 0, string.Empty, "Failed to add rule", 9, ref oTblProcessDetails) == ReturnCode.Failure)
                        {
                            bInvalidRuleLink = true;
                        }
                    }
                }
                if (oDsInput.Tables["ADD_CUSTOM_RULE_DTL"].Rows.Count > 0)
                {
                    // ValidateCustomPropertyAttributes receives the whole input DataSet rather
                    // than a filtered table, using the same 9 and failure text style as the add
                    // paths.
                    if (ValidateCustomPropertyAttributes(oDsInput, nOrderId, 0, string.Empty, "Failed to add custom rule", 9, ref oTblProcessDetails) == ReturnCode.Failure)
                    {
                        bInvalidRuleLink = true;
                    }
                }

                // The update checks report after the loop, so ten rows with bad dates give one
                // message and one order-level process-details row, labelled with nOrderId and
                // strOrderName.
                if (oDsInput.Tables["UPDATE_RULE"].Rows.Count > 0)
                {
                    bInvalidDate = false;
                    bInvalidToDate = false;
                    bInvalidCProgress = false;
                    bInvalidCustomProgress = false;
                    bInvalidLog = false;
                    for (int nRow = 0; nRow < oDsInput.Tables["UPDATE_RULE"].Rows.Count; nRow++)
                    {
                        // strRuleId joins every UPDATE_RULE id into a comma list such as "4,7,9"
                        // for the count query after the loop. Field<int> throws if a RULE_ID is
                        // null, which ends validation through the outer catch.
                        strRuleId = string.Join(",", oDsInput.Tables["UPDATE_RULE"].AsEnumerable().Select(row => row.Field<int>("RULE_ID")));
                        oDsTemp1 = new DataSet();
                        CSQLManager.MakeParm(ref oDsTemp1, "RULE_ID", DataTypes.INT, oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["RULE_ID"].ToString(), DBOperators.EQUALS);
                        // The rule set is read from ORDER_RULE for the stored rule, not from the
                        // input. It drives both the name check and the progress-type lookup below.
                        oDbManager.GetFieldValue("ORDER_RULE", "RULE_SET_ID", ref RuleSetId, oDsTemp1);
                        // Name uniqueness is checked only when a description is supplied and
                        // RuleSetId is positive. The description has its single quotes doubled for
                        // the SQL literal, and the rule's own id is passed to the count query with
                        // it.
                        if (oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString().Length > 0 && RuleSetId > 0)
                        {
                            levelCodes = new List<string>();
                            parmValues = new List<string>();
                            levelCodes.Add(RuleSetId.ToString());
                            levelCodes.Add(oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["RULE_DESCRIPTION"].ToString().Replace("'", "''"));
                            levelCodes.Add(oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["RULE_ID"].ToString());
                            strSQLQuery = CSQLManager.GetSQL(Modules.PROJECTS, (int)PublicQueries.PrjGetRuleDescriptionCount, levelCodes);
                            parmValues.Add(strSQLQuery);
                            oDsTemp = new DataSet();
                            oDsTemp = oDbManager.GetData(parmValues);
                            // An empty result aborts the whole validation with the general
                            // update-error message and Failure.
                            if (oDsTemp == null || oDsTemp.Tables.Count < 1 || oDsInput.Tables[0].Rows.Count < 1)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COMMON, (int)CommonMessages.ERROR_IN_UPDATE_DATA));
                                return nReturnCode;
                            }
                            // int.Parse throws on a non-numeric COUNT, and the outer catch turns
                            // that into the manage-rule-failed message.
                            if (int.Parse(oDsTemp.Tables[0].Rows[0]["COUNT"].ToString()) > 0)
                            {
                                bInvalidRuleSet = true;
                            }
                        }

                        // These are the same bounds as for added rules. A lower-bound failure sets
                        // bInvalidDate and an upper-bound failure sets bInvalidToDate. Unparsable
                        // dates again become DateTime.MinValue and fail only the lower bound.
                        if (bStartDate)
                        {
                            if (oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["FORECAST_FINISH_DATE"].ToString().Length > 0)
                            {
                                DateTime.TryParse(oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["FORECAST_FINISH_DATE"].ToString(), out TempDate);
                                if (TempDate < FromDate)
                                {
                                    bInvalidDate = true;
                                }
                            }

                            if (oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["PLAN_FINISH_DATE"].ToString().Length > 0)
                            {
                                DateTime.TryParse(oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["PLAN_FINISH_DATE"].ToString(), out CheckDate);
                                if (CheckDate < FromDate)
                                {
                                    bInvalidDate = true;
                                }
                            }
                        }
                        if (bEndDate)
                        {
                            if (oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["FORECAST_FINISH_DATE"].ToString().Length > 0)
                            {
                                DateTime.TryParse(oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["FORECAST_FINISH_DATE"].ToString(), out TempDate);
                                if (TempDate > ToDate)
                                {
                                    bInvalidToDate = true;
                                }
                            }
                            if (oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["PLAN_FINISH_DATE"].ToString().Length > 0)
                            {
                                DateTime.TryParse(oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["PLAN_FINISH_DATE"].ToString(), out CheckDate);
                                if (CheckDate > ToDate)
                                {
                                    bInvalidToDate = true;
                                }
                            }
                        }

                        // These are the same ranges as for added rules, looked up with the
                        // RuleSetId taken from ORDER_RULE. An out-of-range non-manual value sets
                        // bInvalidCProgress, and an out-of-range manual value sets bInvalidLog.
                        if (oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["COMPLETION_PERCENTAGE_RULE"].ToString().Length > 0)
                        {
                            oDsTemp = new DataSet();
                            int nProgVal = 0;
                            CSQLManager.MakeParm(ref oDsTemp, "RULE_SET_ID", DataTypes.INT, RuleSetId.ToString(), DBOperators.EQUALS);
                            oDbManager.GetFieldValue("ORDER_RULE_SET_MSTR", "PROGRESS_VALUE_TYPE", ref nProgVal, oDsTemp);

                            decimal.TryParse(oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["COMPLETION_PERCENTAGE_RULE"].ToString(), out val);

                            if (nProgVal != (int)CustomProgressType.MANUAL)
                            {
                                if (val < 0 || val > 100)
                                {
                                    bInvalidCProgress = true;
                                }
                            }
                            else if (nProgVal == (int)CustomProgressType.MANUAL)
                            {
                                if (val < 0 || val > 10000000)
                                {
                                    bInvalidLog = true;
                                }
                            }
                        }

                        // This is the fixed 0 to 100 range for the custom percentage; a failure
                        // sets bInvalidCustomProgress.
                        if (oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["COMPLETION_CUST_PERCENTAGE_RULE"].ToString().Length > 0)
                        {
                            decimal.TryParse(oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["COMPLETION_CUST_PERCENTAGE_RULE"].ToString(), out _decCustomProgressVal);
                            if (_decCustomProgressVal < 0 || _decCustomProgressVal > 100)
                            {
                                bInvalidCustomProgress = true;
                            }
                        }
                        // This is the same execute-and-catch test of internal text as for added
                        // rules.
                        if (oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["RULE_TEXT_INTERNAL"].ToString().Length > 0)
                        {
                            levelCodes = new List<string>();
                            levelCodes.Add("-1");
                            levelCodes.Add("1");
                            levelCodes.Add(CSQLManager.GetSQL(Modules.CBINFO, (int)CBInfoQueries.GetRulesSetId));
                            levelCodes.Add(CSQLManager.GetSQL(Modules.CBINFO, (int)CBInfoQueries.GetCBInfoControlField));
                            levelCodes.Add(string.Empty);
                            sqlInternalText = CSQLManager.GetSQL(Modules.CBINFO, (int)CBInfoQueries.GetControlFieldsFromRuleId, levelCodes);
                            sqlInternalText = sqlInternalText.Replace("'", "*_NCS_SINGLE_QUOTES_*");
                            levelCodes = new List<string>();
                            levelCodes.Add(sqlInternalText);
                            levelCodes.Add(oDsInput.Tables["UPDATE_RULE"].Rows[nRow]["RULE_TEXT_INTERNAL"].ToString().Replace("'", "*_NCS_SINGLE_QUOTES_*"));
                            parmValues = new List<string>();
                            parmValues.Add(CSQLManager.GetSQL(Modules.PROJECTS, (int)PublicQueries.GetResultSetFromLookupSQL, levelCodes));
                            try
                            {
                                oDsTemp = new DataSet();
                                oDsTemp = oDbManager.GetData(parmValues);
                            }
                            catch
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.INVALID_CUST_RULE_INTERNAL_TEXT));
                                // Unlike the other update checks, this one is reported
                                // immediately, once for each failing row, and the row is labelled
                                // with the order id and name.
                                oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to update rule", Objects.RULE, nOrderId, strOrderName, ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                                bInvalidRuleLink = true;
                                continue;
                            }
                        }
                    }

                    // A name clash in any update row yields one INVALID_RULE message for the whole
                    // batch.
                    if (bInvalidRuleSet)
                    {
                        levelCodes = new List<string>();
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.INVALID_RULE, levelCodes));
                        oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to update rule", Objects.RULE, nOrderId, strOrderName, ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                        bInvalidRuleLink = true;
                    }

                    // Every UPDATE_RULE id must match this order. PrjGetRuleCount gets the order
                    // id and the comma list, and its COUNT must equal the number of update rows.
                    // With ids "4,7,9" and a COUNT of 2, the batch is flagged with
                    // INVALID_ATTRB_COL.
                    parmValues = new List<string>();
                    levelCodes = new List<string>();
                    levelCodes.Add(nOrderId.ToString());
                    levelCodes.Add(strRuleId);
                    strSQLQuery = CSQLManager.GetSQL(Modules.PROJECTS, (int)PublicQueries.PrjGetRuleCount, levelCodes);
                    parmValues.Add(strSQLQuery);
                    oDsTemp = new DataSet();
                    oDsTemp = oDbManager.GetData(parmValues);
                    // A missing count result aborts validation with the general update-error
                    // message and Failure.
                    if (oDsTemp == null || oDsTemp.Tables.Count < 1 || oDsTemp.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COMMON, (int)CommonMessages.ERROR_IN_UPDATE_DATA));
                        return nReturnCode;
                    }
                    int.TryParse(oDsTemp.Tables[0].Rows[0]["COUNT"].ToString(), out RuleRecordCnt);
                    if (oDsInput.Tables["UPDATE_RULE"].Rows.Count != RuleRecordCnt)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.INVALID_ATTRB_COL));
                        oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to update rule", Objects.RULE, nOrderId, strOrderName, ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                        bInvalidRuleLink = true;
                    }

                    // Each flag set during the loop produces one message and one order-level
                    // process-details row. The order of these blocks decides the order of the
                    // messages in moBaton.Messages.
                    if (bInvalidDate)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.INVALID_FORECAST_FINISH_DATE));
                        oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to update rule", Objects.RULE, nOrderId, strOrderName, ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                        bInvalidRuleLink = true;
                    }
                    if (bInvalidToDate)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.INVALID_PLAN_FINISH_DATE));
                        oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to update rule", Objects.RULE, nOrderId, strOrderName, ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                        bInvalidRuleLink = true;
                    }
                    if (bInvalidCProgress)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.INVALID_COMP_PERCENTAGE));
                        oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to update rule", Objects.RULE, nOrderId, strOrderName, ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                        bInvalidRuleLink = true;
                    }

                    if (bInvalidLog)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.VAL_INVALID_CUST_PROGRESS_MANUAL_PERCENTAGE));
                        oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to update rule", Objects.RULE, nOrderId, strOrderName, ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                        bInvalidRuleLink = true;
                    }
                    if (bInvalidCustomProgress)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.VAL_INVALID_CUSTOM_PROGRESS_RULE));
                        oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to update rule", Objects.RULE, nOrderId, strOrderName, ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                        bInvalidRuleLink = true;
                    }
                }
                if (oDsInput.Tables["UPDATE_RULE_DTL"].Rows.Count > 0)
                {
                    // The whole UPDATE_RULE_DTL table goes to ValidateAttributes with strOrderName
                    // as the label and 22 in place of the 9 used on the add paths.
                    if (ValidateAttributes(oDsInput.Tables["UPDATE_RULE_DTL"], nOrderId, 0, strOrderName, "Failed to update rule", 22, ref oTblProcessDetails) == ReturnCode.Failure)
                    {
                        bInvalidRuleLink = true;
                    }
                }
                if (oDsInput.Tables["REMOVE_RULE"].Rows.Count > 0)
                {
                    // Each pass rebuilds the same list, so afterwards strRuleId holds every
                    // REMOVE_RULE id joined with commas.
                    for (int nRow = 0; nRow < oDsInput.Tables["REMOVE_RULE"].Rows.Count; nRow++)
                    {
                        strRuleId = string.Join(",", oDsInput.Tables["REMOVE_RULE"].AsEnumerable().Select(row => row.Field<int>("RULE_ID")));
                    }
                    // Both queries run in one GetData call. Tables[0] holds the rule count for the
                    // order and the id list, and Tables[1] holds the link count for the listed
                    // ids. Both must have a row, or the method returns Failure.
                    parmValues = new List<string>();
                    levelCodes = new List<string>();
                    levelCodes.Add(nOrderId.ToString());
                    levelCodes.Add(strRuleId);
                    strSQLQuery = CSQLManager.GetSQL(Modules.PROJECTS, (int)PublicQueries.PrjGetRuleCount, levelCodes);
                    parmValues.Add(strSQLQuery);

                    levelCodes = new List<string>();
                    levelCodes.Add(strRuleId);
                    strSQLQuery = CSQLManager.GetSQL(Modules.CBINFO, (int)CBInfoQueries.GetOrderRuleLinkCount, levelCodes);
                    parmValues.Add(strSQLQuery);
                    oDsTemp = new DataSet();
                    oDsTemp = oDbManager.GetData(parmValues);
                    if (oDsTemp == null || oDsTemp.Tables.Count < 2 || oDsTemp.Tables[0].Rows.Count < 1 || oDsTemp.Tables[1].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.COMMON, (int)CommonMessages.ERROR_IN_UPDATE_DATA));
                        return nReturnCode;
                    }
                    int.TryParse(oDsTemp.Tables[0].Rows[0]["COUNT"].ToString(), out RuleRecordCnt);
                    // As for updates, a COUNT different from the number of REMOVE_RULE rows flags
                    // the batch with INVALID_ATTRB_COL.
                    if (oDsInput.Tables["REMOVE_RULE"].Rows.Count != RuleRecordCnt)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.INVALID_ATTRB_COL));
                        oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to remove rule", Objects.RULE, nOrderId, strOrderName, ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                        bInvalidRuleLink = true;
                    }
                    // RuleRecordCnt is reused for the link count once the rule count has been
                    // compared.
                    int.TryParse(oDsTemp.Tables[1].Rows[0]["COUNT"].ToString(), out RuleRecordCnt);
                    // Any link at all blocks the whole removal batch, not just the linked rule,
                    // and a single message is recorded for it.
                    if (RuleRecordCnt > 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.ERROR_RULE_IS_LINKED));
                        oTools.FillProcessDetails(oTblProcessDetails, nOrderId, "Failed to remove rule", Objects.RULE, nOrderId, strOrderName, ReturnCode.Failure, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), (int)UpdateActionFlag.Updated, ErrorType.MessageBanker);
                        bInvalidRuleLink = true;
                    }
                }

                // Process details reach oDsInput only when execution gets this far, so early
                // returns and exceptions leave them off. An existing PROCESS_DETAILS table takes
                // the rows by Merge, and otherwise the table itself is added under that name.
                if (oTblProcessDetails != null && oTblProcessDetails.Rows.Count > 0)
                {
                    oTblProcessDetails.TableName = "PROCESS_DETAILS";
                    if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                    {
                        oDsInput.Tables["PROCESS_DETAILS"].Merge(oTblProcessDetails);
                    }
                    else
                    {
                        oDsInput.Tables.Add(oTblProcessDetails);
                    }
                }

                // Success requires that no check set bInvalidRuleLink. Messages already added to
                // moBaton stay there either way.
                if (!bInvalidRuleLink)
                {
                    nReturnCode = ReturnCode.Success;
                }
            }
            catch (Exception exc)
            {
                // Any unhandled exception becomes a single VAL_MANAGE_RULE_FAILED message carrying
                // the exception text. Examples are a failed Convert.ToInt32 or int.Parse, or a
                // table name missing from oDsInput.Tables, whose indexer then returns null. The
                // method then returns Failure without attaching process details.
                levelCodes = new List<string>();
                levelCodes.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS, (int)ProjectsMessages.VAL_MANAGE_RULE_FAILED, levelCodes));
            }
            finally
            {
                // This runs on every exit, early returns included, so the After diagnosis always
                // follows the Before call.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.After);

                // The locals are cleared after use. Any process-details rows were already handed
                // to oDsInput before this point.
                oDsTemp = null;
                oDiagnostics = null;
                oDbManager = null;
                levelCodes = null;
                oTblProcessDetails = null;
                oTools = null;
                parmValues = null;
                oDsTemp1 = null;
                dr = null;
            }
            return nReturnCode;
        }
        #endregion
    }
}
