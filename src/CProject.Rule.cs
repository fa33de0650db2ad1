/*
 * Applies an order's rule-set changes from one input DataSet. It checks the input, then turns
 * REMOVE_RULE_SET, ADD_RULE_SET and UPDATE_RULE_SET rows into a list of SQL statements and runs
 * the whole list in one ExecuteSQL call. New rule sets get their IDs from GetNextId before
 * anything runs, and those IDs are written back into the input so that rule rows linked by
 * RULE_SET_SL_NO carry them. Only after the batch succeeds are the rule, rule-detail and
 * custom-rule-detail rows repacked into the GetSchemaManageRule layout and passed to ManageRule,
 * whose result becomes the method's result. Exceptions raised in the main block are reported
 * through moBaton.Messages instead of reaching the caller.
 */
using System.Data;
using System.Linq;
using MsgBank = Wrench_MessageBank.CMsgManager;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// This method will manage the rule which will used to understand, which task is planned or unplanned
        /// </summary>
        /// <param name="oDsInput">number of input data set which the Manage Rule set process need</param>
        /// <returns>enRetValue means success or failure of the process</returns>
        public Wrench_Shared.CEnumerator.ReturnCode ManageRuleSet(System.Data.DataSet oDsInput)
        {
            // Diagnostics are tied to the shared moBaton. The Entry call below is paired with the
            // Exit call in finally, which also runs on the early return after validation.
            Wrench_Utilities.CDiagnostics moDiag = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager moDBMgr = null;

            // Starts as Failure, so any path that does not explicitly succeed reports Failure.
            // This includes the early return and the catch block.
            Wrench_Shared.CEnumerator.ReturnCode enRetValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            System.Data.DataSet moDsInput = null;
            System.Data.DataSet moDsRule = null;
            System.Data.DataRow[] moDrRule = null;
            System.Data.DataRow moDr = null;
            System.Collections.Generic.List<string> moPlaceHolders = null;
            System.Collections.Generic.List<string> moPlaceHolders1 = null;
            System.Collections.Generic.List<string> moSQLList = null;
            string strSetStatement = string.Empty;
            // -1 means "not yet parsed". nRuleSetID is reused as the parse target for both remove
            // rows and update rows.
            int nOrderID = -1, nNewRuleSetID = -1, nRuleSetID = -1;

            try
            {
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                // Structural gate: the input needs at least seven tables, an INPUT_MAIN table with
                // a row, and an ORDER_ID that parses as int. Any miss throws, and the catch below
                // handles it, so the caller sees a PR_EXCEPTION message and Failure rather than an
                // exception. Only the first INPUT_MAIN row is read.
                if (oDsInput == null || oDsInput.Tables.Count < 7 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out nOrderID))
                {
                    throw new Wrench_Shared.NucleusException(MsgBank.GetMessage(Wrench_Shared.CEnumerator.Modules.ApexBL, Bl_Project_Messages.PR_INVALID_INPUT));
                }

                // Further validation is delegated. On Failure the method returns at once, before
                // any SQL is built, and finally still runs.
                if (ValidateManageRuleSet(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.Failure)
                {
                    return enRetValue;
                }

                // Statements from the remove, add and update sections collect here in that order.
                // They are executed together further down, so the database is touched only after
                // every input row has been processed.
                moSQLList = new System.Collections.Generic.List<string>();
                moDBMgr = new Wrench_Utilities.CDBManager(ref moBaton);

                #region Remove Rule Set
                if (oDsInput.Tables.Contains("REMOVE_RULE_SET") && oDsInput.Tables["REMOVE_RULE_SET"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["REMOVE_RULE_SET"].Rows.Count; i++)
                    {
                        // Rows whose RULE_SET_ID is empty or non-numeric are skipped with no
                        // message.
                        if (!int.TryParse(oDsInput.Tables["REMOVE_RULE_SET"].Rows[i]["RULE_SET_ID"].ToString(), out nRuleSetID))
                        {
                            continue;
                        }
                        // The six statements below take only the rule set ID as their placeholder.
                        // The rule set statement is added last with a second list of order ID,
                        // then rule set ID. For example, rule set 12 on order 500 gets "500","12"
                        // in that order.
                        moPlaceHolders1 = new System.Collections.Generic.List<string>();
                        moPlaceHolders1.Add(nRuleSetID.ToString());
                        moSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ApexBL, Bl_Project_SQL.Remove_RuleAssnt_RuleSet, moPlaceHolders1));
                        moSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ApexBL, Bl_Project_SQL.Remove_Rule_RuleSet, moPlaceHolders1));
                        moSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ApexBL, Bl_Project_SQL.Remove_RuleDetail_RuleSet, moPlaceHolders1));
                        moSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ApexBL, Bl_Project_SQL.Remove_Rule, moPlaceHolders1));
                        moSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ApexBL, Bl_Project_SQL.RemoveCustomRule, moPlaceHolders1));
                        moSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ApexBL, Bl_Project_SQL.RemoveCustomRuleDetail, moPlaceHolders1));
                        moPlaceHolders1 = new System.Collections.Generic.List<string>();
                        moPlaceHolders1.Add(nOrderID.ToString());
                        moPlaceHolders1.Add(nRuleSetID.ToString());
                        moSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ApexBL, Bl_Project_SQL.Remove_RuleSet, moPlaceHolders1));
                    }
                }
                #endregion

                #region Add Rule Set
                if (oDsInput.Tables.Contains("ADD_RULE_SET") && oDsInput.Tables["ADD_RULE_SET"].Rows.Count > 0)
                {
                    // When the ID column is missing it is added to the caller's own tables, so
                    // this method modifies the DataSet passed in. ADD_RULE_WITH_RULESET is used
                    // here without a Contains check, so it must be present whenever ADD_RULE_SET
                    // has rows.
                    if (!oDsInput.Tables["ADD_RULE_SET"].Columns.Contains("RULE_SET_ID"))
                    {
                        oDsInput.Tables["ADD_RULE_SET"].Columns.Add("RULE_SET_ID", typeof(int));
                    }
                    if (!oDsInput.Tables["ADD_RULE_WITH_RULESET"].Columns.Contains("RULE_SET_ID"))
                    {
                        oDsInput.Tables["ADD_RULE_WITH_RULESET"].Columns.Add("RULE_SET_ID", typeof(int));
                    }

                    for (int i = 0; i < oDsInput.Tables["ADD_RULE_SET"].Rows.Count; i++)
                    {
                        // One ID is taken per added row, before any SQL runs. The same value is
                        // needed both in the statement's parameters and in the linked rule rows.
                        nNewRuleSetID = GetNextId(Wrench_Shared.CEnumerator.Project.Identifiers.RuleSetID);

                        // A fresh parameter set per row keeps one rule set's values out of the
                        // next row's statement.
                        moDsInput = null;
                        moDsInput = new System.Data.DataSet();
                        Wrench_SQLBank.CSQLManager.MakeParm(ref moDsInput, "RULE_SET_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, nNewRuleSetID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref moDsInput, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, nOrderID.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref moDsInput, "RULE_SET_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_RULE_SET"].Rows[i]["RULE_SET_NAME"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref moDsInput, "TASK_LINK_CRITERIA_DISPLAY", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_RULE_SET"].Rows[i]["TASK_LINK_CRITERIA_DISPLAY"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref moDsInput, "TASK_LINK_CRITERIA", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["ADD_RULE_SET"].Rows[i]["TASK_LINK_CRITERIA"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        Wrench_SQLBank.CSQLManager.MakeParm(ref moDsInput, "RULE_SET_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["ADD_RULE_SET"].Rows[i]["RULE_SET_TYPE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        // DBNull also becomes an empty string through ToString. An empty
                        // PROGRESS_VALUE_TYPE falls back to ProgressCalculatedOn.CurrentAvlType,
                        // so each added rule set gets a progress type.
                        if (oDsInput.Tables["ADD_RULE_SET"].Rows[i]["PROGRESS_VALUE_TYPE"].ToString().Length > 0)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref moDsInput, "PROGRESS_VALUE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["ADD_RULE_SET"].Rows[i]["PROGRESS_VALUE_TYPE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        }
                        else
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref moDsInput, "PROGRESS_VALUE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, ((int)Wrench_Shared.CEnumerator.Project.ProgressCalculatedOn.CurrentAvlType).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        }

                        // This statement is built from a table name and the parameter set. The
                        // remove and update statements, by contrast, come from named
                        // Bl_Project_SQL templates.
                        moSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL("ORDER_RULE_SET_MSTR", moDsInput));
                        // Writing the new ID back into the input row lets the rule rows, and the
                        // later ManageRule call, refer to a rule set that is only inserted when
                        // the batch runs.
                        oDsInput.Tables["ADD_RULE_SET"].Rows[i]["RULE_SET_ID"] = nNewRuleSetID;
                        if (oDsInput.Tables["ADD_RULE_SET"].Rows[i]["RULE_SET_SL_NO"].ToString().Length > 0 && oDsInput.Tables.Contains("ADD_RULE_WITH_RULESET") && oDsInput.Tables["ADD_RULE_WITH_RULESET"].Rows.Count > 0)
                        {
                            // RULE_SET_SL_NO is the caller's link between a new rule set and its
                            // rules, and its value is inserted unquoted into the filter
                            // expression. For example, an add row with serial 2 and new ID 57 sets
                            // RULE_SET_ID to 57 on every ADD_RULE_WITH_RULESET row whose serial is
                            // 2. Rule rows matching no add row keep the RULE_SET_ID they already
                            // had.
                            moDrRule = oDsInput.Tables["ADD_RULE_WITH_RULESET"].Select("RULE_SET_SL_NO = " + oDsInput.Tables["ADD_RULE_SET"].Rows[i]["RULE_SET_SL_NO"]?.ToString());
                            if (moDrRule != null && moDrRule.Length > 0)
                            {
                                moDrRule.ToList().ForEach(r => r.SetField("RULE_SET_ID", oDsInput.Tables["ADD_RULE_SET"].Rows[i]["RULE_SET_ID"]));
                            }
                        }
                    }
                }
                #endregion
                #region Update Rule Set
                if (oDsInput.Tables.Contains("UPDATE_RULE_SET") && oDsInput.Tables["UPDATE_RULE_SET"].Rows.Count > 0)
                {
                    for (int i = 0; i < oDsInput.Tables["UPDATE_RULE_SET"].Rows.Count; i++)
                    {
                        // Each update row gets its own parameter set. It holds only the columns
                        // that are not DBNull, so DBNull fields add nothing to the SET clause.
                        moDsInput = new System.Data.DataSet();
                        if (oDsInput.Tables["UPDATE_RULE_SET"].Rows[i]["RULE_SET_NAME"] != System.DBNull.Value)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref moDsInput, "RULE_SET_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["UPDATE_RULE_SET"].Rows[i]["RULE_SET_NAME"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (oDsInput.Tables["UPDATE_RULE_SET"].Rows[i]["TASK_LINK_CRITERIA_DISPLAY"] != System.DBNull.Value)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref moDsInput, "TASK_LINK_CRITERIA_DISPLAY", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["UPDATE_RULE_SET"].Rows[i]["TASK_LINK_CRITERIA_DISPLAY"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (oDsInput.Tables["UPDATE_RULE_SET"].Rows[i]["TASK_LINK_CRITERIA"] != System.DBNull.Value)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref moDsInput, "TASK_LINK_CRITERIA", Wrench_Shared.CEnumerator.DBManager.DataTypes.Text, oDsInput.Tables["UPDATE_RULE_SET"].Rows[i]["TASK_LINK_CRITERIA"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (oDsInput.Tables["UPDATE_RULE_SET"].Rows[i]["RULE_SET_TYPE"] != System.DBNull.Value)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref moDsInput, "RULE_SET_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["UPDATE_RULE_SET"].Rows[i]["RULE_SET_TYPE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        }
                        if (oDsInput.Tables["UPDATE_RULE_SET"].Rows[i]["PROGRESS_VALUE_TYPE"] != System.DBNull.Value)
                        {
                            Wrench_SQLBank.CSQLManager.MakeParm(ref moDsInput, "PROGRESS_VALUE_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Number, oDsInput.Tables["UPDATE_RULE_SET"].Rows[i]["PROGRESS_VALUE_TYPE"].ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equals);
                        }
                        // A statement is produced only when at least one column was supplied and
                        // RULE_SET_ID parses. A row with every field DBNull, or with a bad ID,
                        // adds nothing.
                        if (moDsInput != null && moDsInput.Tables.Count > 0 && moDsInput.Tables[0].Rows.Count > 0 && int.TryParse(oDsInput.Tables["UPDATE_RULE_SET"].Rows[i]["RULE_SET_ID"].ToString(), out nRuleSetID))
                        {
                            // GetSetStatement turns the collected parameters into the SET text,
                            // using the client time zone from moBaton. The template placeholders
                            // are the SET text, the rule set ID and the order ID, in that order.
                            strSetStatement = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, moDsInput);
                            moPlaceHolders1 = new System.Collections.Generic.List<string>();
                            moPlaceHolders1.Add(strSetStatement);
                            moPlaceHolders1.Add(nRuleSetID.ToString());
                            moPlaceHolders1.Add(nOrderID.ToString());
                            moSQLList.Add(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.ApexBL, Bl_Project_SQL.UpdateRuleSet, moPlaceHolders1));
                        }
                    }
                }
                #endregion

                // An empty statement list yields Nothing rather than Success or Failure. In that
                // case the rule-adding step below is skipped even if ADD_RULE_WITH_RULESET has
                // rows, because that step requires Success.
                if (moSQLList.Count > 0)
                {
                    // Any result from the batch other than Success leaves enRetValue at Failure.
                    if (moDBMgr.ExecuteSQL(moSQLList) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                    {
                        enRetValue = Wrench_Shared.CEnumerator.ReturnCode.Success;
                    }
                }
                else
                {
                    enRetValue = Wrench_Shared.CEnumerator.ReturnCode.Nothing;
                }
                // Rules are added only after the rule-set batch has executed, so their RULE_SET_ID
                // values point at rows already written. If this step fails, this method issues
                // nothing to undo that batch.
                if (enRetValue == Wrench_Shared.CEnumerator.ReturnCode.Success && oDsInput.Tables.Contains("ADD_RULE_WITH_RULESET") && oDsInput.Tables["ADD_RULE_WITH_RULESET"].Rows.Count > 0)
                {
                    // The input is rebuilt in the schema ManageRule expects. It has one INPUT_MAIN
                    // row with PROCESS_ID 1 and the order ID, and every copied row below also uses
                    // PROCESS_ID 1.
                    moDsRule = GetSchemaManageRule();
                    moDr = moDsRule.Tables["INPUT_MAIN"].NewRow();
                    moDr["PROCESS_ID"] = 1;
                    moDr["ORDER_ID"] = nOrderID;
                    moDsRule.Tables["INPUT_MAIN"].Rows.Add(moDr);

                    // Prepare input for adding Rules
                    for (int i = 0; i < oDsInput.Tables["ADD_RULE_WITH_RULESET"].Rows.Count; i++)
                    {
                        moDr = moDsRule.Tables["ADD_RULE"].NewRow();
                        moDr["PROCESS_ID"] = 1;
                        moDr["RULE_SET_ID"] = oDsInput.Tables["ADD_RULE_WITH_RULESET"].Rows[i]["RULE_SET_ID"];
                        moDr["RULE_DESCRIPTION"] = oDsInput.Tables["ADD_RULE_WITH_RULESET"].Rows[i]["RULE_DESCRIPTION"];
                        moDr["RULE_TEXT"] = oDsInput.Tables["ADD_RULE_WITH_RULESET"].Rows[i]["RULE_TEXT"];
                        moDr["RULE_TEXT_INTERNAL"] = oDsInput.Tables["ADD_RULE_WITH_RULESET"].Rows[i]["RULE_TEXT_INTERNAL"];
                        moDr["COMPLETION_PERCENTAGE_RULE"] = oDsInput.Tables["ADD_RULE_WITH_RULESET"].Rows[i]["COMPLETION_PERCENTAGE_RULE"];
                        moDr["FORECAST_FINISH_DATE"] = oDsInput.Tables["ADD_RULE_WITH_RULESET"].Rows[i]["FORECAST_FINISH_DATE"];
                        moDr["PLAN_FINISH_DATE"] = oDsInput.Tables["ADD_RULE_WITH_RULESET"].Rows[i]["PLAN_FINISH_DATE"];
                        moDr["APPLY_ONLY_WHILE_ROUTING"] = oDsInput.Tables["ADD_RULE_WITH_RULESET"].Rows[i]["APPLY_ONLY_WHILE_ROUTING"];
                        moDr["COMPLETION_CUST_PERCENTAGE_RULE"] = oDsInput.Tables["ADD_RULE_WITH_RULESET"].Rows[i]["COMPLETION_CUST_PERCENTAGE_RULE"];
                        moDsRule.Tables["ADD_RULE"].Rows.Add(moDr);
                    }

                    // ADD_RULE_DTL_WITH_RULESET, and ADD_CUSTOM_RULE_DTL_WITH_RULESET below, are
                    // read without Contains checks, so both must exist whenever rules are added.
                    // Their rows carry no RULE_SET_ID; only RULE_DESCRIPTION and their own fields
                    // are copied.
                    for (int i = 0; i < oDsInput.Tables["ADD_RULE_DTL_WITH_RULESET"].Rows.Count; i++)
                    {
                        moDr = moDsRule.Tables["ADD_RULE_DTL"].NewRow();
                        moDr["PROCESS_ID"] = 1;
                        moDr["ATTRIBUTE_ID"] = oDsInput.Tables["ADD_RULE_DTL_WITH_RULESET"].Rows[i]["ATTRIBUTE_ID"];
                        moDr["ATTRIBUTE_VALUE"] = oDsInput.Tables["ADD_RULE_DTL_WITH_RULESET"].Rows[i]["ATTRIBUTE_VALUE"];
                        moDr["RULE_DESCRIPTION"] = oDsInput.Tables["ADD_RULE_DTL_WITH_RULESET"].Rows[i]["RULE_DESCRIPTION"];
                        moDsRule.Tables["ADD_RULE_DTL"].Rows.Add(moDr);
                    }

                    for (int i = 0; i < oDsInput.Tables["ADD_CUSTOM_RULE_DTL_WITH_RULESET"].Rows.Count; i++)
                    {
                        moDr = moDsRule.Tables["ADD_CUSTOM_RULE_DTL"].NewRow();
                        moDr["PROCESS_ID"] = 1;
                        moDr["RULE_DESCRIPTION"] = oDsInput.Tables["ADD_CUSTOM_RULE_DTL_WITH_RULESET"].Rows[i]["RULE_DESCRIPTION"];
                        moDr["OBJECT_TYPE"] = oDsInput.Tables["ADD_CUSTOM_RULE_DTL_WITH_RULESET"].Rows[i]["OBJECT_TYPE"];
                        moDr["CONSIDER_ALL_LOV"] = oDsInput.Tables["ADD_CUSTOM_RULE_DTL_WITH_RULESET"].Rows[i]["CONSIDER_ALL_LOV"];
                        moDr["CLASS_ID"] = oDsInput.Tables["ADD_CUSTOM_RULE_DTL_WITH_RULESET"].Rows[i]["CLASS_ID"];
                        moDr["CHAR_ID"] = oDsInput.Tables["ADD_CUSTOM_RULE_DTL_WITH_RULESET"].Rows[i]["CHAR_ID"];
                        moDr["LOV_ID"] = oDsInput.Tables["ADD_CUSTOM_RULE_DTL_WITH_RULESET"].Rows[i]["LOV_ID"];
                        moDr["VALUE"] = oDsInput.Tables["ADD_CUSTOM_RULE_DTL_WITH_RULESET"].Rows[i]["VALUE"];
                        moDsRule.Tables["ADD_CUSTOM_RULE_DTL"].Rows.Add(moDr);
                    }

                    // Commits the built rows so they are marked Unchanged before the DataSet goes
                    // to ManageRule.
                    moDsRule.AcceptChanges();

                        // Call Manage Rule
                        if (ManageRule(moDsRule) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                    {
                        enRetValue = Wrench_Shared.CEnumerator.ReturnCode.Success;
                    }
                    else
                    {
                        // ManageRule's result replaces the Success from the batch, so a rule
                        // failure makes the whole call report Failure.
                        enRetValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                    }
                }
            }

            catch (System.Exception objException)
            {
                // Any exception is turned into a PR_EXCEPTION message on moBaton, and the method
                // returns Failure.
                enRetValue = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                moPlaceHolders = new System.Collections.Generic.List<string>();
                moPlaceHolders.Add(objException.Message);
                moBaton.Messages.Add(MsgBank.GetMessage(Wrench_Shared.CEnumerator.Modules.ApexBL, Bl_Project_Messages.PR_EXCEPTION, moPlaceHolders, 1));
            }
            finally
            {
                // Logs the exit on every path, including the early return after validation and the
                // catch.
                moDiag.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                moDiag = null;
                moDBMgr = null;
                moDsInput = null;
                moPlaceHolders = null;
                moPlaceHolders1 = null;
                moSQLList = null;
            }
            return enRetValue;
        }
    }
}
