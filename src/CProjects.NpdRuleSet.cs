/*
 * Defines the input tables for managing the rule sets of a process, and checks a filled-in copy
 * before it is used. GetSchemaManageRuleSet returns an empty DataSet of seven named tables. One
 * holds the main process and order, three add, update and remove rule sets, and three carry rules
 * and rule details linked to a rule set. ValidateDataManageRuleSet takes a DataSet built on that
 * schema and checks the table count. It then passes each table to the shared table validator with
 * lists of mandatory and key columns, and collects table messages in a local list that goes onto
 * the baton once, in its finally block. Both methods wrap their work in Begin and End diagnosis
 * calls on a CDiagnostics bound to moBaton.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_FileManager;
using System.ComponentModel.DataAnnotations;
using System.Web.UI;
using System.Data.SqlTypes;

namespace PelvaNix
{
    public partial class CProjects
    {

        #region Wrench.Configurator.Projects.Shared.CRuleSetActions

        /// <summary>
        /// Builds the schema with no rows; callers fill it and hand it to
        /// ValidateDataManageRuleSet, which fails at its count check unless the DataSet holds at
        /// least seven tables. There is no catch here, so an exception while creating columns goes
        /// to the caller after finally records the End diagnosis.
        /// </summary>
        public DataSet GetSchemaManageRuleSet()
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            DataSet oDsMRS = null;
            DataTable oDt = null;

            try
            {
                // Begin is recorded before any table is built; its matching End sits in finally so
                // the pair is written on both the normal and the exception path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);
                oTools = new CTools(ref moBaton);

                oDsMRS = new DataSet();
                oDt = new DataTable();

                #region <INPUT_MAIN>
                // These table names are the lookup keys used by the primary key block below and by
                // ValidateDataManageRuleSet, so they must match exactly in all three places.
                oDt.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDt, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oDsMRS.Tables.Add(oDt);
                // Resetting the variable does not remove the table from oDsMRS; the next block
                // starts from a fresh DataTable.
                oDt = null;
                #endregion

                #region <ADD_RULE_SET>
                oDt = new DataTable();
                oDt.TableName = "ADD_RULE_SET";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDt, "RULE_SET_NAME", CEnumerator.DBManager.DataTypes.String, false, false);
                oTools.AddInputDataColumn(ref oDt, "TASK_LINK_CRITERIA_DISPLAY", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "TASK_LINK_CRITERIA", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "RULE_SET_TYPE", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDt, "PROGRESS_VALUE_TYPE", CEnumerator.DBManager.DataTypes.Integer, true, false);
                // RULE_SET_SL_NO also appears in ADD_RULE_WITH_RULESET; apart from PROCESS_ID it
                // is the only column the two tables share, so renaming it means changing both.
                oTools.AddInputDataColumn(ref oDt, "RULE_SET_SL_NO", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oDsMRS.Tables.Add(oDt);
                oDt = null;
                #endregion

                #region <UPDATE_RULE_SET>
                oDt = new DataTable();
                oDt.TableName = "UPDATE_RULE_SET";
                // Unlike ADD_RULE_SET, rows here name an existing rule set by RULE_SET_ID and
                // carry no RULE_SET_SL_NO.
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDt, "RULE_SET_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDt, "RULE_SET_NAME", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "TASK_LINK_CRITERIA_DISPLAY", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "TASK_LINK_CRITERIA", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "RULE_SET_TYPE", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDt, "PROGRESS_VALUE_TYPE", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oDsMRS.Tables.Add(oDt);
                oDt = null;
                #endregion

                #region <REMOVE_RULE_SET>
                oDt = new DataTable();
                oDt.TableName = "REMOVE_RULE_SET";
                // Removal needs only the process and rule set IDs.
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDt, "RULE_SET_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oDsMRS.Tables.Add(oDt);
                #endregion

                #region <Primary Keys>
                // Primary keys are set only on the first two tables, after they have been added,
                // because they are looked up by name in oDsMRS. DataTable.PrimaryKey makes the key
                // column unique and non-null. Adding two ADD_RULE_SET rows named "A", even under
                // different PROCESS_ID values, throws a ConstraintException at Rows.Add before the
                // validator runs. INPUT_MAIN is keyed on PROCESS_ID alone, so it holds at most one
                // row per process.
                oDsMRS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsMRS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
                oDsMRS.Tables["ADD_RULE_SET"].PrimaryKey = new DataColumn[] { oDsMRS.Tables["ADD_RULE_SET"].Columns["RULE_SET_NAME"] };
                #endregion

                #region <ADD_RULE_WITH_RULESET>
                oDt = new DataTable();
                oDt.TableName = "ADD_RULE_WITH_RULESET";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                // RULE_DESCRIPTION appears in all three rule tables below and is a key column in
                // the validator's checks of ADD_RULE_WITH_RULESET and ADD_RULE_DTL_WITH_RULESET.
                oTools.AddInputDataColumn(ref oDt, "RULE_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, false, false);
                oTools.AddInputDataColumn(ref oDt, "RULE_TEXT", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "RULE_TEXT_INTERNAL", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "COMPLETION_PERCENTAGE_RULE", CEnumerator.DBManager.DataTypes.Double, true, false);
                oTools.AddInputDataColumn(ref oDt, "FORECAST_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, true, false);
                oTools.AddInputDataColumn(ref oDt, "PLAN_FINISH_DATE", CEnumerator.DBManager.DataTypes.DateTime, true, false);
                oTools.AddInputDataColumn(ref oDt, "APPLY_ONLY_WHILE_ROUTING", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDt, "COMPLETION_CUST_PERCENTAGE_RULE", CEnumerator.DBManager.DataTypes.Double, true, false);
                oTools.AddInputDataColumn(ref oDt, "RULE_SET_SL_NO", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oDsMRS.Tables.Add(oDt);
                #endregion

                #region <ADD_RULE_DTL_WITH_RULESET>
                oDt = new DataTable();
                oDt.TableName = "ADD_RULE_DTL_WITH_RULESET";
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDt, "ATTRIBUTE_ID", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDt, "ATTRIBUTE_VALUE", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "RULE_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "RULE_ID", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oDsMRS.Tables.Add(oDt);
                #endregion

                #region <ADD_CUSTOM_RULE_DTL_WITH_RULESET>
                oDt = new DataTable();
                oDt.TableName = "ADD_CUSTOM_RULE_DTL_WITH_RULESET";
                // This table gets no primary key here, and the validator checks it for mandatory
                // columns only; its result does not count toward the return code.
                oTools.AddInputDataColumn(ref oDt, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDt, "RULE_DESCRIPTION", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref oDt, "RULE_ID", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDt, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDt, "CONSIDER_ALL_LOV", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDt, "CLASS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDt, "CHAR_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDt, "LOV_ID", CEnumerator.DBManager.DataTypes.Integer, true, false);
                oTools.AddInputDataColumn(ref oDt, "VALUE", CEnumerator.DBManager.DataTypes.String, true, false);
                oDsMRS.Tables.Add(oDt);
                #endregion
            }
            finally
            {
                // Runs whether building finished or threw, so End always pairs with the Begin
                // above; setting the locals to null only drops the references.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oTools = null;
                oDt = null;
            }
            // Reached only when no exception was thrown; the caller then gets all seven tables,
            // each with no rows.
            return oDsMRS;
        }

        #region Validate Data

        /// <summary>
        /// Validates DataSet passed in
        /// </summary>
        /// <param name="oDsInput">DataSet built on the schema of GetSchemaManageRuleSet</param>
        /// <returns>CEnumerator.ReturnCode</returns>
        private CEnumerator.ReturnCode ValidateDataManageRuleSet(DataSet oDsInput)
        {
            // Begin is paired with the End in finally, which also runs after the early return for
            // too few tables.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            // Starts as Failure and becomes Success only when all six stored table checks pass;
            // the null input, the count check and the catch path all leave it as Failure.
            CEnumerator.ReturnCode iRetCode = CEnumerator.ReturnCode.Failure;

            string sTableName = string.Empty;
            string sMandatoryCols = string.Empty;
            string sPKCols = string.Empty;

            List<CMessage> oMessageList = null;
            List<string> oMessagecomponents = null;

            // One flag per validated table; ADD_CUSTOM_RULE_DTL_WITH_RULESET has none because its
            // result is not kept.
            bool bInputMainValid = false;
            bool bAddRuleSetValid = false;
            bool bUpdateRuleSetValid = false;
            bool bRemoveRuleSetValid = false;
            bool bAddRuleWithRuleSet = false;
            bool bAddRuleDtlWithRuleSet = false;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Begin);

                if (oDsInput != null)
                {
                    // Table-level messages collect here and are added to moBaton.Messages in
                    // finally, while the count and null-input messages go straight to the baton.
                    oMessageList = new List<CMessage>();

                    #region <Validate DataSet and table count>
                    // Only the number of tables is checked, not their names. A DataSet from
                    // GetSchemaManageRuleSet has exactly seven, so one with REMOVE_RULE_SET
                    // dropped has six and fails here with FILEMANAGER message 36. Seven tables
                    // under other names pass this line and are left to the per-table checks.
                    if (oDsInput.Tables.Count < 7) // INPUT_MAIN | ADD_RULE_SET | UPDATE_RULE_SET | REMOVE_RULE_SET | ADD_RULE_WITH_RULESET | ADD_RULE_DTL_WITH_RULESET | ADD_CUSTOM_RULE_DTL_WITH_RULESET
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FILEMANAGER, 36), "", -1, -1, "", 1);
                        // The early return still runs finally, but oMessageList is empty at this
                        // point, so nothing is added there beyond the End diagnosis.
                        return iRetCode;
                    }
                    #endregion Validate DataSet and table count

                    #region <Individual Table Validations>

                    CTools oTools = new CTools(ref moBaton);

                    #region <INPUT_MAIN>
                    sTableName = "INPUT_MAIN";
                    sMandatoryCols = "PROCESS_ID,ORDER_ID";
                    // INPUT_MAIN is the only table whose key columns are passed whatever its row
                    // count.
                    sPKCols = "PROCESS_ID,ORDER_ID";

                    bInputMainValid = oTools.ValidateInputDataTable(CEnumerator.Modules.WRCTRADAR_PROJECTS, ref oMessageList, ref oDsInput, sTableName, sMandatoryCols, sPKCols);
                    #endregion

                    #region <ADD_RULE_SET>
                    sTableName = "ADD_RULE_SET";
                    sMandatoryCols = "PROCESS_ID,RULE_SET_NAME,TASK_LINK_CRITERIA_DISPLAY,TASK_LINK_CRITERIA,RULE_SET_TYPE,PROGRESS_VALUE_TYPE,RULE_SET_SL_NO";
                    // Key columns are passed only when the table exists and has rows. For example,
                    // an ADD_RULE_SET with zero rows is still checked for mandatory columns, but
                    // sPKCols is string.Empty.
                    if (oDsInput.Tables.Contains("ADD_RULE_SET") && oDsInput.Tables["ADD_RULE_SET"].Rows.Count > 0)
                    {
                        sPKCols = "PROCESS_ID,RULE_SET_NAME";
                    }
                    else
                    {
                        sPKCols = string.Empty;
                    }
                    bAddRuleSetValid = oTools.ValidateInputDataTable(CEnumerator.Modules.WRCTRADAR_PROJECTS, ref oMessageList, ref oDsInput, sTableName, sMandatoryCols, sPKCols);
                    #endregion

                    #region <UPDATE_RULE_SET>
                    sTableName = "UPDATE_RULE_SET";
                    sMandatoryCols = "PROCESS_ID,RULE_SET_ID,RULE_SET_NAME,TASK_LINK_CRITERIA_DISPLAY,TASK_LINK_CRITERIA,RULE_SET_TYPE,PROGRESS_VALUE_TYPE";
                    // Same rule as for ADD_RULE_SET: key columns only for a table that is present
                    // and has rows.
                    if (oDsInput.Tables.Contains("UPDATE_RULE_SET") && oDsInput.Tables["UPDATE_RULE_SET"].Rows.Count > 0)
                    {
                        sPKCols = "PROCESS_ID,RULE_SET_ID";
                    }
                    else
                    {
                        sPKCols = string.Empty;
                    }
                    bUpdateRuleSetValid = oTools.ValidateInputDataTable(CEnumerator.Modules.WRCTRADAR_PROJECTS, ref oMessageList, ref oDsInput, sTableName, sMandatoryCols, sPKCols);
                    #endregion

                    #region <REMOVE_RULE_SET>
                    sTableName = "REMOVE_RULE_SET";
                    sMandatoryCols = "PROCESS_ID,RULE_SET_ID";
                    // Same presence and row-count rule; here the key columns match the mandatory
                    // columns exactly.
                    if (oDsInput.Tables.Contains("REMOVE_RULE_SET") && oDsInput.Tables["REMOVE_RULE_SET"].Rows.Count > 0)
                    {
                        sPKCols = "PROCESS_ID,RULE_SET_ID";
                    }
                    else
                    {
                        sPKCols = string.Empty;
                    }
                    bRemoveRuleSetValid = oTools.ValidateInputDataTable(CEnumerator.Modules.WRCTRADAR_PROJECTS, ref oMessageList, ref oDsInput, sTableName, sMandatoryCols, sPKCols);
                    #endregion

                    #region <ADD_RULE_WITH_RULESET>
                    sTableName = "ADD_RULE_WITH_RULESET";
                    sMandatoryCols = "PROCESS_ID,RULE_DESCRIPTION,RULE_TEXT,RULE_TEXT_INTERNAL,COMPLETION_PERCENTAGE_RULE,FORECAST_FINISH_DATE,PLAN_FINISH_DATE,APPLY_ONLY_WHILE_ROUTING,COMPLETION_CUST_PERCENTAGE_RULE,RULE_SET_SL_NO";
                    // DataTableCollection returns null for an unknown name, a case Contains has
                    // already ruled out, so the null test does not change which branch is taken.
                    if (oDsInput.Tables.Contains("ADD_RULE_WITH_RULESET") && oDsInput.Tables["ADD_RULE_WITH_RULESET"] != null && oDsInput.Tables["ADD_RULE_WITH_RULESET"].Rows.Count > 0)
                    {
                        sPKCols = "PROCESS_ID,RULE_DESCRIPTION";
                    }
                    else
                    {
                        sPKCols = string.Empty;
                    }
                    bAddRuleWithRuleSet = oTools.ValidateInputDataTable(CEnumerator.Modules.WRCTRADAR_PROJECTS, ref oMessageList, ref oDsInput, sTableName, sMandatoryCols, sPKCols);
                    #endregion

                    #region <ADD_RULE_DTL_WITH_RULESET>
                    sTableName = "ADD_RULE_DTL_WITH_RULESET";
                    sMandatoryCols = "PROCESS_ID,ATTRIBUTE_ID,ATTRIBUTE_VALUE,RULE_DESCRIPTION";
                    if (oDsInput.Tables.Contains("ADD_RULE_DTL_WITH_RULESET") && oDsInput.Tables["ADD_RULE_DTL_WITH_RULESET"] != null && oDsInput.Tables["ADD_RULE_DTL_WITH_RULESET"].Rows.Count > 0)
                    {
                        // Every mandatory column is also a key column here. Two rows with
                        // PROCESS_ID 5, ATTRIBUTE_ID 3, the same ATTRIBUTE_VALUE and the same
                        // RULE_DESCRIPTION therefore carry one repeated key.
                        sPKCols = "PROCESS_ID,ATTRIBUTE_ID,ATTRIBUTE_VALUE,RULE_DESCRIPTION";
                    }
                    else
                    {
                        sPKCols = string.Empty;
                    }
                    bAddRuleDtlWithRuleSet = oTools.ValidateInputDataTable(CEnumerator.Modules.WRCTRADAR_PROJECTS, ref oMessageList, ref oDsInput, sTableName, sMandatoryCols, sPKCols);
                    #endregion

                    #region <ADD_CUSTOM_RULE_DTL_WITH_RULESET>
                    sTableName = "ADD_CUSTOM_RULE_DTL_WITH_RULESET";
                    sMandatoryCols = "PROCESS_ID,RULE_DESCRIPTION,RULE_ID,OBJECT_TYPE,CONSIDER_ALL_LOV,CLASS_ID,CHAR_ID,LOV_ID,VALUE";
                    // The return value is dropped, so this table cannot change iRetCode; any
                    // messages the validator adds to oMessageList are still published in finally.
                    // Null, not an empty string, is passed for the key columns.
                    oTools.ValidateInputDataTable(CEnumerator.Modules.WRCTRADAR_PROJECTS, ref oMessageList, ref oDsInput, sTableName, sMandatoryCols, null);
                    #endregion

                    // All six checks have already run, so the non-short-circuit & only combines
                    // stored results; each table has reported its messages even when an earlier
                    // table failed.
                    if (bInputMainValid & bAddRuleSetValid & bUpdateRuleSetValid & bRemoveRuleSetValid & bAddRuleWithRuleSet & bAddRuleDtlWithRuleSet)
                    {
                        iRetCode = CEnumerator.ReturnCode.Success;
                    }

                    #endregion
                }
                else
                {
                    // Input DataSet was null
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRCTRADAR_PROJECTS, 2), "", -1, -1, "", 1);
                }

            }
            catch (Exception ex)
            {
                // An exception from any table check lands here; its text becomes a component of
                // WRCTRADAR_PROJECTS message 1, and iRetCode stays Failure.
                oMessagecomponents = new List<string>();
                oMessagecomponents.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRCTRADAR_PROJECTS, 1, oMessagecomponents), "", -1, -1, "", 1);
            }
            finally
            {
                // Runs on every path, so messages gathered before an exception are published too,
                // after the exception's own message.
                if (oMessageList != null && oMessageList.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessageList);
                }
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);
                oDiagnostics = null;
                oMessageList = null;
                sMandatoryCols = null;
                oMessagecomponents = null;
            }
            // Callers read the details from moBaton.Messages; the return code only says whether
            // the six tracked tables passed.
            return iRetCode;
        }

        #endregion Validate Data

        #endregion

    }
}
