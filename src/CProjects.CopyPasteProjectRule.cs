/*
 * Copies a rule set, together with its rules, rule details and custom rule details, into a new
 * rule set inside one database transaction. It also runs one stored SQL statement for a login
 * name, builds the input DataSet schema for file-matching options, and checks such an input
 * DataSet table by table. CopyPasteProjectRule reads the source rows through four stored queries.
 * It then fills the schemas from GetSchemaManageRuleSet and GetSchemaManageRule, calls
 * ManageRuleSet before ManageRule, and commits or rolls back in its finally block depending on the
 * final return code. Each method brackets its work with diagnostic start and end triggers. The
 * methods with a catch block report exceptions as a critical message on moBaton.Messages and do
 * not rethrow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using DC = Wrench_DataContract;
using FM = Wrench_FileManager;

namespace PelvaNix
{
    public partial class CProjects
    {
        /// <summary>
        /// Returns Success only when the new rule set, and any copied rules, have been written and
        /// the transaction has committed. Any early return or exception leaves nReturnValue at
        /// Failed, so the finally block rolls back once the transaction has begun.
        /// </summary>
        public ReturnCode CopyPasteProjectRule(DataSet oDsInput)
        {
            #region VARIABLE DECLARATION

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            CTools oTools = null;
            // Starts as Failed and becomes Success only at the end of the try block; the finally
            // block uses this one value to choose between commit and rollback.
            ReturnCode nReturnValue = ReturnCode.Failed;
            // Starts as Failure and becomes Success only when Begin succeeds. The finally block
            // commits or rolls back only while this is Success, so an exit before Begin touches no
            // transaction.
            ReturnCode nTransactionFlag = ReturnCode.Failure;
            List<string> sParam = null;
            List<string> sbParam = null;
            List<string> sbQueries = new List<string>();
            List<string> sListColumn = new List<string>();

            DataSet oDsSchema;
            DataSet oDsNewData;
            DataSet oDsOldData;
            DataSet oDsLogData;
            DataRow odrRow = null;

            string sDesc = string.Empty;
            string sNotifyFrequencyType = string.Empty;
            string sDurationType = string.Empty;
            string sOldRuleFile = string.Empty;
            int nRuleSetId = -1;
            int nOrderId = -1;
            int nProcessId = -1;

            #endregion

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodStartDisableSQLQueryExecption);
                oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // Input validation runs before any database object is used, so a rejected input
                // returns Failed with no query and no transaction.
                if (ValidateCopyPasteProjectRule(oDsInput) == ReturnCode.Failed) { return nReturnValue; }

                // Only the first row of the first input table is read. int.TryParse writes 0 when
                // parsing fails, replacing the -1 start value, so a RULE_SET_ID of "abc" becomes 0
                // and "12" becomes 12.
                int.TryParse(oDsInput.Tables[0].Rows[0]["RULE_SET_ID"].ToString(), out nRuleSetId);
                int.TryParse(oDsInput.Tables[0].Rows[0]["ORDER_ID"].ToString(), out nOrderId);
                int.TryParse(oDsInput.Tables[0].Rows[0]["PROCESS_ID"].ToString(), out nProcessId);
                // An empty RULE_SET_NAME here is not an error; it makes the copy keep the source
                // rule set's name further down.
                sDesc = oDsInput.Tables[0].Rows[0]["RULE_SET_NAME"].ToString();
                sParam = new List<string>();
                // The same one-element parameter list, holding the source rule set id, is passed
                // to all four queries.
                sParam.Add(nRuleSetId.ToString());
                sbQueries.Add(CSQLManager.GetSQL(Modules.ManageProjects, 149, sParam));
                sbQueries.Add(CSQLManager.GetSQL(Modules.ManageProjects, 150, sParam));
                sbQueries.Add(CSQLManager.GetSQL(Modules.ManageProjects, 151, sParam));
                sbQueries.Add(CSQLManager.GetSQL(Modules.ManageProjects, 190, sParam));
                oDsOldData = new DataSet();
                // The four query results come back as tables in the same order as the queries were
                // added to sbQueries; the renaming below depends on that order.
                oDsOldData = oDBManager.GetData(sbQueries);
                // With no source rule set row there is nothing to copy. The method returns Failed
                // without a message, before any transaction starts.
                if (oDsOldData == null || oDsOldData.Tables.Count == 0 || oDsOldData.Tables[0].Rows.Count == 0) { return nReturnValue; }
                oDsOldData.Tables[0].TableName = "RULE_SET_MSTR";
                // Each later table is named only if it exists, so the copy steps below test for
                // the table with Tables.Contains instead of indexing by position.
                if (oDsOldData.Tables.Count > 1) { oDsOldData.Tables[1].TableName = "RULE"; }
                if (oDsOldData.Tables.Count > 2) { oDsOldData.Tables[2].TableName = "RULE_DTL"; }
                if (oDsOldData.Tables.Count > 3) { oDsOldData.Tables[3].TableName = "CUSTOM_RULE_DTL"; }

                #region ADD RULE_SET & RULE_SET_DTL

                oDsNewData = new DataSet();
                // The schema from GetSchemaManageRuleSet supplies the INPUT_MAIN and ADD_RULE_SET
                // tables filled here.
                oDsNewData = GetSchemaManageRuleSet();
                odrRow = oDsNewData.Tables["INPUT_MAIN"].NewRow();
                odrRow["PROCESS_ID"] = nProcessId;
                odrRow["ORDER_ID"] = nOrderId;
                oDsNewData.Tables["INPUT_MAIN"].Rows.Add(odrRow);
                odrRow = oDsNewData.Tables["ADD_RULE_SET"].NewRow();
                odrRow["PROCESS_ID"] = nProcessId;
                // Example: with RULE_SET_NAME "Copy A" in the input, the new set is named "Copy
                // A". With an empty name, it takes RULE_SET_NAME from the source RULE_SET_MSTR
                // row.
                if (sDesc.Length > 0) { odrRow["RULE_SET_NAME"] = sDesc; }
                else { odrRow["RULE_SET_NAME"] = oDsOldData.Tables["RULE_SET_MSTR"].Rows[0]["RULE_SET_NAME"]; }
                // The remaining rule set fields are copied unchanged from the single source row.
                odrRow["TASK_LINK_CRITERIA_DISPLAY"] = oDsOldData.Tables["RULE_SET_MSTR"].Rows[0]["TASK_LINK_CRITERIA_DISPLAY"];
                odrRow["TASK_LINK_CRITERIA"] = oDsOldData.Tables["RULE_SET_MSTR"].Rows[0]["TASK_LINK_CRITERIA"];
                odrRow["RULE_SET_TYPE"] = oDsOldData.Tables["RULE_SET_MSTR"].Rows[0]["RULE_SET_TYPE"];
                odrRow["PROGRESS_VALUE_TYPE"] = oDsOldData.Tables["RULE_SET_MSTR"].Rows[0]["PROGRESS_VALUE_TYPE"];
                oDsNewData.Tables["ADD_RULE_SET"].Rows.Add(odrRow);

                // The transaction begins only after all source data has been read and the new rule
                // set row built, so the reads above are outside it.
                nTransactionFlag = oDBManager.DBTransaction(DBManager.DBTransactionCode.Begin);
                if (nTransactionFlag == ReturnCode.Failed) { return ReturnCode.Failed; }
                // A Failed result here happens after Begin, so the finally block rolls back.
                if (ManageRuleSet(oDsNewData) == ReturnCode.Failed) { return nReturnValue; }
                oDsLogData = new DataSet();
                sListColumn = new List<string>();
                // The same two-column list is passed to both ManageLog calls in this method.
                sListColumn.Add("sOrderHeaderSuccess");
                sListColumn.Add("sOrderRuleSuccess");
                // The data to log is gathered after ManageRuleSet has run, and both the input and
                // that gathered data go to ManageLog.
                GetProjectOldData(oDsNewData, ref oDsLogData);
                ManageLog(oDsNewData, oDsLogData, sListColumn);
                // This reads RULE_SET_ID back from the ADD_RULE_SET row that ManageRuleSet was
                // given, so the id of the new set replaces the source id parsed earlier. If the
                // value is missing or not a number, TryParse yields 0 and the rule copy below is
                // skipped.
                int.TryParse(oDsNewData.Tables["ADD_RULE_SET"].Rows[0]["RULE_SET_ID"].ToString(), out nRuleSetId);

                #endregion

                //Add Rule and RULE_DTL if rule set added
                if (nRuleSetId > 0 && oDsOldData.Tables.Contains("RULE") && oDsOldData.Tables["RULE"].Rows.Count > 0)
                {
                    // A fresh DataSet from GetSchemaManageRule replaces the rule set schema, which
                    // is no longer needed after its log call.
                    oDsNewData = new DataSet();

                    oDsNewData = GetSchemaManageRule();
                    odrRow = oDsNewData.Tables["INPUT_MAIN"].NewRow();
                    odrRow["PROCESS_ID"] = nProcessId;
                    odrRow["ORDER_ID"] = nOrderId;
                    oDsNewData.Tables["INPUT_MAIN"].Rows.Add(odrRow);
                    // Each source rule becomes one ADD_RULE row pointing at the new rule set id.
                    // All other rule fields, including the finish dates, are copied as they are.
                    for (int nIndex = 0; nIndex < oDsOldData.Tables["RULE"].Rows.Count; nIndex++)
                    {
                        odrRow = oDsNewData.Tables["ADD_RULE"].NewRow();
                        odrRow["PROCESS_ID"] = nProcessId;
                        odrRow["RULE_SET_ID"] = nRuleSetId;
                        odrRow["RULE_DESCRIPTION"] = oDsOldData.Tables["RULE"].Rows[nIndex]["RULE_DESCRIPTION"];
                        odrRow["RULE_TEXT"] = oDsOldData.Tables["RULE"].Rows[nIndex]["RULE_TEXT"];
                        odrRow["RULE_TEXT_INTERNAL"] = oDsOldData.Tables["RULE"].Rows[nIndex]["RULE_TEXT_INTERNAL"];
                        odrRow["COMPLETION_PERCENTAGE_RULE"] = oDsOldData.Tables["RULE"].Rows[nIndex]["COMPLETION_PERCENTAGE_RULE"];
                        odrRow["FORECAST_FINISH_DATE"] = oDsOldData.Tables["RULE"].Rows[nIndex]["FORECAST_FINISH_DATE"];
                        odrRow["PLAN_FINISH_DATE"] = oDsOldData.Tables["RULE"].Rows[nIndex]["PLAN_FINISH_DATE"];
                        odrRow["APPLY_ONLY_WHILE_ROUTING"] = oDsOldData.Tables["RULE"].Rows[nIndex]["APPLY_ONLY_WHILE_ROUTING"];
                        odrRow["COMPLETION_CUST_PERCENTAGE_RULE"] = oDsOldData.Tables["RULE"].Rows[nIndex]["COMPLETION_CUST_PERCENTAGE_RULE"];
                        oDsNewData.Tables["ADD_RULE"].Rows.Add(odrRow);
                    }
                    // Detail rows are copied only inside the block that copies rules, so a source
                    // set with no rules produces no detail rows either.
                    if (oDsOldData.Tables.Contains("RULE_DTL") && oDsOldData.Tables["RULE_DTL"].Rows.Count > 0)
                    {
                        // The ADD_RULE_DTL rows carry no rule id. Of the rule fields, only
                        // RULE_DESCRIPTION is present on both these rows and the ADD_RULE rows.
                        for (int nIndex = 0; nIndex < oDsOldData.Tables["RULE_DTL"].Rows.Count; nIndex++)
                        {
                            odrRow = oDsNewData.Tables["ADD_RULE_DTL"].NewRow();
                            odrRow["PROCESS_ID"] = nProcessId;
                            odrRow["ATTRIBUTE_ID"] = oDsOldData.Tables["RULE_DTL"].Rows[nIndex]["ATTRIBUTE_ID"];
                            odrRow["ATTRIBUTE_VALUE"] = oDsOldData.Tables["RULE_DTL"].Rows[nIndex]["ATTRIBUTE_VALUE"];
                            odrRow["RULE_DESCRIPTION"] = oDsOldData.Tables["RULE_DTL"].Rows[nIndex]["RULE_DESCRIPTION"];
                            oDsNewData.Tables["ADD_RULE_DTL"].Rows.Add(odrRow);
                        }
                    }
                    if (oDsOldData.Tables.Contains("CUSTOM_RULE_DTL") && oDsOldData.Tables["CUSTOM_RULE_DTL"].Rows.Count > 0)
                    {
                        // Custom detail rows follow the same pattern as the rule details: process
                        // id from the input, every other field copied from the source row.
                        for (int nIndex = 0; nIndex < oDsOldData.Tables["CUSTOM_RULE_DTL"].Rows.Count; nIndex++)
                        {
                            odrRow = oDsNewData.Tables["ADD_CUSTOM_RULE_DTL"].NewRow();
                            odrRow["PROCESS_ID"] = nProcessId;
                            odrRow["RULE_DESCRIPTION"] = oDsOldData.Tables["CUSTOM_RULE_DTL"].Rows[nIndex]["RULE_DESCRIPTION"];
                            odrRow["OBJECT_TYPE"] = oDsOldData.Tables["CUSTOM_RULE_DTL"].Rows[nIndex]["OBJECT_TYPE"];
                            odrRow["CONSIDER_ALL_LOV"] = oDsOldData.Tables["CUSTOM_RULE_DTL"].Rows[nIndex]["CONSIDER_ALL_LOV"];
                            odrRow["CLASS_ID"] = oDsOldData.Tables["CUSTOM_RULE_DTL"].Rows[nIndex]["CLASS_ID"];
                            odrRow["CHAR_ID"] = oDsOldData.Tables["CUSTOM_RULE_DTL"].Rows[nIndex]["CHAR_ID"];
                            odrRow["LOV_ID"] = oDsOldData.Tables["CUSTOM_RULE_DTL"].Rows[nIndex]["LOV_ID"];
                            odrRow["VALUE"] = oDsOldData.Tables["CUSTOM_RULE_DTL"].Rows[nIndex]["VALUE"];
                            oDsNewData.Tables["ADD_CUSTOM_RULE_DTL"].Rows.Add(odrRow);
                        }
                    }
                    // Rules, details and custom details go to ManageRule in a single call, within
                    // the same transaction as the new rule set.
                    if (ManageRule(oDsNewData) == ReturnCode.Failed) { return nReturnValue; }

                    // A new log DataSet is built for the rule insert, so the rule set log data
                    // from the earlier call is not reused.
                    oDsLogData = new DataSet();
                    GetProjectOldData(oDsNewData, ref oDsLogData);
                    ManageLog(oDsNewData, oDsLogData, sListColumn);
                }
                // Success is set only after every step above has returned without Failed.
                nReturnValue = ReturnCode.Success;

            }
            catch (Exception Ex)
            {
                // The exception text becomes the single parameter of message 1. nReturnValue stays
                // Failed, so the finally block rolls back if the transaction had begun.
                sParam = new List<string>();
                sParam.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageProjects, 1, sParam), string.Empty, -1, -1,
                                                string.Empty, (int)MsgIconType.Error, null, MessageType.Critical, null,
                                                ReturnCode.Failed, null);
            }
            finally
            {
                // The finally block runs on every exit path, including early returns, so this is
                // the single place where the transaction ends.
                if (nReturnValue == ReturnCode.Success)
                {
                    if (nTransactionFlag == ReturnCode.Success)
                    {
                        // The flag is reset before Commit, which marks the transaction as ended
                        // whatever Commit returns.
                        nTransactionFlag = ReturnCode.Failure;
                        if (oDBManager.DBTransaction(DBManager.DBTransactionCode.Commit) != ReturnCode.Success)
                        {
                            // A failed Commit is logged and turns an otherwise successful copy
                            // into Failed.
                            oTools.TransactionErrorLogger("Method Name : CopyPasteProjectRule" + CConstants.TAB_STR
                                                                + " Transaction Commit Failed", null);
                            nReturnValue = ReturnCode.Failed;
                        }
                    }
                }
                else
                {
                    // This branch covers every non-Success exit, whether an early return or a
                    // caught exception.
                    if (nTransactionFlag == ReturnCode.Success)
                    {
                        nTransactionFlag = ReturnCode.Failure;
                        if (oDBManager.DBTransaction(DBManager.DBTransactionCode.Rollback) != ReturnCode.Success)
                        {
                            oTools.TransactionErrorLogger("Method Name : CopyPasteProjectRule" + CConstants.TAB_STR
                                                               + " Transaction Rollback Failed", null);
                            // A failed Rollback is logged and leaves the result Failed.
                            nReturnValue = ReturnCode.Failed;
                        }
                    }
                }
                // The end trigger matches the start trigger called at the top of the try block.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEndEnableSQLQueryExecption);
                oDBManager = null;
                oTools = null;
                oDiagnostics = null;
                sbQueries = null;
                sListColumn = null;
                sParam = null;
                sbParam = null;
                oDsSchema = null;
                oDsNewData = null;
                oDsOldData = null;
                sListColumn = null;
            }
            return nReturnValue;
        }

        /// <summary>
        /// Runs stored query 2073 once, with the login name as its only parameter. It uses no
        /// explicit transaction and returns Success only when the statement did not return Failed.
        /// </summary>
        public ReturnCode ManageProjectUserGroup(string sLoginName)
        {
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = null;
            ReturnCode nReturnValue = ReturnCode.Failed;
            List<string> sQuerList = null;
            List<string> sParam = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodStartDisableSQLQueryExecption);

                // An empty login name returns Failure, a code separate from the Failed default,
                // and runs no SQL. A null login name throws on Length and is reported through the
                // catch block, returning Failed.
                if (sLoginName.Length <= 0)
                {
                    nReturnValue = ReturnCode.Failure;
                    return nReturnValue;
                }

                if (sLoginName.Length > 0)
                {
                    sParam = new List<string>();
                    sParam.Add(sLoginName.ToString());
                    sQuerList = new List<string>();
                    // Query 2073 receives the login name as its only parameter.
                    sQuerList.Add(CSQLManager.GetSQL(Modules.ManageProjects, 2073, sParam));
                    oDBManager = new CDBManager(ref moBaton);
                    // Only an ExecuteSQL result of exactly Failed stops the method; any other
                    // result is treated as success.
                    if (sQuerList.Count > 0 && oDBManager.ExecuteSQL(sQuerList) == ReturnCode.Failed)
                    {
                        return nReturnValue;
                    }
                }

                nReturnValue = ReturnCode.Success;
            }
            catch (Exception Ex)
            {
                // The exception message becomes the parameter of message 1. The return value stays
                // Failed.
                sParam = new List<string>();
                sParam.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageProjects, 1, sParam), string.Empty, -1, -1,
                                                string.Empty, (int)MsgIconType.Error, null, MessageType.Critical, null,
                                                ReturnCode.Failed, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEndEnableSQLQueryExecption);
                oDiagnostics = null;
                oDBManager = null;
                sParam = null;
                sQuerList = null;
            }
            return nReturnValue;
        }

        /// <summary>
        /// Builds an empty seven-table DataSet that callers fill with file-matching option changes.
        /// INPUT_MAIN holds process and order ids; the other six tables hold add, update and remove
        /// rows for options and their details.
        /// </summary>
        public DataSet GetSchemaManageFileMatchingOption()
        {
            #region VARIABLE DECLARATION

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsInputs = null;
            DataTable odtInputData = null;

            #endregion

            try
            {
                // There is no catch block here. An exception from a column add propagates to the
                // caller after the finally block runs, and no DataSet is returned.
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodStartDisableSQLQueryExecption);

                CTools oTools = new CTools(ref moBaton);
                oDsInputs = new DataSet();
                #region INPUT_MAIN
                odtInputData = new DataTable();
                odtInputData.TableName = "INPUT_MAIN";
                // Each AddInputDataColumn call passes the table by ref and adds one typed column.
                // Some calls also pass true, and those columns differ between the add, update and
                // remove tables.
                oTools.AddInputDataColumn(ref odtInputData, "PROCESS_ID", DBManager.DataTypes.Long);
                oTools.AddInputDataColumn(ref odtInputData, "ORDER_ID", DBManager.DataTypes.Long);
                oDsInputs.Tables.Add(odtInputData);
                #endregion

                #region ADD_FILE_OPTIONS
                // ADD_FILE_OPTIONS has no FILE_MATCHING_ID column, unlike the update and remove
                // option tables.
                odtInputData = new DataTable();
                odtInputData.TableName = "ADD_FILE_OPTIONS";
                oTools.AddInputDataColumn(ref odtInputData, "PROCESS_ID", DBManager.DataTypes.Long);
                oTools.AddInputDataColumn(ref odtInputData, "FILE_MATCHING_DESC", DBManager.DataTypes.VarChar, true);
                oDsInputs.Tables.Add(odtInputData);
                #endregion

                #region ADD_FILE_OPTIONS_DTL
                odtInputData = new DataTable();
                odtInputData.TableName = "ADD_FILE_OPTIONS_DTL";
                oTools.AddInputDataColumn(ref odtInputData, "PROCESS_ID", DBManager.DataTypes.Long);
                // In the detail table, FILE_MATCHING_ID is added with the extra true argument.
                oTools.AddInputDataColumn(ref odtInputData, "FILE_MATCHING_ID", DBManager.DataTypes.Long, true);
                oTools.AddInputDataColumn(ref odtInputData, "PROPERTY_NAME", DBManager.DataTypes.VarChar);
                oTools.AddInputDataColumn(ref odtInputData, "PROPERTY_CAPTION", DBManager.DataTypes.VarChar, true);
                oTools.AddInputDataColumn(ref odtInputData, "IS_BASIC", DBManager.DataTypes.Long);
                oTools.AddInputDataColumn(ref odtInputData, "IS_CUST_PROPERTY", DBManager.DataTypes.Long);
                oTools.AddInputDataColumn(ref odtInputData, "FROM_POSITION", DBManager.DataTypes.Long, true);
                oTools.AddInputDataColumn(ref odtInputData, "FROM_CHARACTER", DBManager.DataTypes.VarChar, true);
                oTools.AddInputDataColumn(ref odtInputData, "TO_POSITION", DBManager.DataTypes.Long, true);
                oTools.AddInputDataColumn(ref odtInputData, "TO_CHARACTER", DBManager.DataTypes.VarChar, true);
                oTools.AddInputDataColumn(ref odtInputData, "NO_OF_CHARACTER", DBManager.DataTypes.Long, true);
                oDsInputs.Tables.Add(odtInputData);
                #endregion

                #region UPDATE_FILE_OPTIONS
                odtInputData = new DataTable();
                odtInputData.TableName = "UPDATE_FILE_OPTIONS";
                oTools.AddInputDataColumn(ref odtInputData, "PROCESS_ID", DBManager.DataTypes.Long);
                oTools.AddInputDataColumn(ref odtInputData, "FILE_MATCHING_ID", DBManager.DataTypes.Long);
                oTools.AddInputDataColumn(ref odtInputData, "FILE_MATCHING_DESC", DBManager.DataTypes.VarChar, true);
                oDsInputs.Tables.Add(odtInputData);
                #endregion

                #region UPDATE_FILE_OPTIONS_DTL
                odtInputData = new DataTable();
                odtInputData.TableName = "UPDATE_FILE_OPTIONS_DTL";
                oTools.AddInputDataColumn(ref odtInputData, "PROCESS_ID", DBManager.DataTypes.Long);
                oTools.AddInputDataColumn(ref odtInputData, "PROPERTY_NAME", DBManager.DataTypes.VarChar, true);
                oTools.AddInputDataColumn(ref odtInputData, "PROPERTY_CAPTION", DBManager.DataTypes.VarChar, true);
                oTools.AddInputDataColumn(ref odtInputData, "FILE_MATCHING_ID", DBManager.DataTypes.Long);
                // SL_NO appears only in the update and remove detail tables, not in
                // ADD_FILE_OPTIONS_DTL.
                oTools.AddInputDataColumn(ref odtInputData, "SL_NO", DBManager.DataTypes.Long);
                oTools.AddInputDataColumn(ref odtInputData, "IS_BASIC", DBManager.DataTypes.Long, true);
                oTools.AddInputDataColumn(ref odtInputData, "IS_CUST_PROPERTY", DBManager.DataTypes.Long, true);
                oTools.AddInputDataColumn(ref odtInputData, "FROM_POSITION", DBManager.DataTypes.Long, true);
                oTools.AddInputDataColumn(ref odtInputData, "FROM_CHARACTER", DBManager.DataTypes.VarChar, true);
                oTools.AddInputDataColumn(ref odtInputData, "TO_POSITION", DBManager.DataTypes.Long, true);
                oTools.AddInputDataColumn(ref odtInputData, "TO_CHARACTER", DBManager.DataTypes.VarChar, true);
                oTools.AddInputDataColumn(ref odtInputData, "NO_OF_CHARACTER", DBManager.DataTypes.Long, true);
                oDsInputs.Tables.Add(odtInputData);
                #endregion

                #region REMOVE_FILE_OPTIONS
                odtInputData = new DataTable();
                odtInputData.TableName = "REMOVE_FILE_OPTIONS";
                oTools.AddInputDataColumn(ref odtInputData, "PROCESS_ID", DBManager.DataTypes.Long);
                oTools.AddInputDataColumn(ref odtInputData, "FILE_MATCHING_ID", DBManager.DataTypes.Long);
                oDsInputs.Tables.Add(odtInputData);
                #endregion

                #region REMOVE_FILE_OPTIONS_DTL
                odtInputData = new DataTable();
                odtInputData.TableName = "REMOVE_FILE_OPTIONS_DTL";
                oTools.AddInputDataColumn(ref odtInputData, "PROCESS_ID", DBManager.DataTypes.Long);
                oTools.AddInputDataColumn(ref odtInputData, "FILE_MATCHING_ID", DBManager.DataTypes.Long);
                oTools.AddInputDataColumn(ref odtInputData, "SL_NO", DBManager.DataTypes.Long);
                oDsInputs.Tables.Add(odtInputData);
                #endregion
                // PROCESS_ID is the primary key of INPUT_MAIN, so adding a second row with the
                // same process id raises a ConstraintException.
                oDsInputs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsInputs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEndEnableSQLQueryExecption);
                oDiagnostics = null;
                odtInputData = null;
            }
            return oDsInputs;
        }

        /// <summary>
        /// Checks a DataSet built from GetSchemaManageFileMatchingOption. It returns Success only
        /// when the DataSet is not null, has at least seven tables, and all seven table checks
        /// pass.
        /// </summary>
        private ReturnCode ValidateDataManageFileMatchingOption(DataSet oDsInput)
        {
            #region DECLARATION

            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            ReturnCode nReturnValue = ReturnCode.Failed;
            string sTableToValidate = string.Empty;
            string sMandatoryColumns = string.Empty;
            string sType = string.Empty;
            List<CMessage> oMessages = null;
            List<string> sParam = null;

            // One flag per checked table. All seven checks run even after one fails, so oMessages
            // gathers every problem found before the results are combined.
            bool nInputMainVal = false;
            bool nAddFileOptionsVal = false;
            bool nUpdateFileOptionsVal = false;
            bool nRemoveFileOptionsVal = false;
            bool nAddFileOptionDtlVal = false;
            bool nRemoveFileOptionsDtlVal = false;
            bool nUpdateFileOptionsDtlVal = false;
            #endregion

            try
            {
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodStartDisableSQLQueryExecption);

                if (oDsInput != null)
                {
                    oMessages = new List<CMessage>();
                    // Seven matches the number of tables the schema method builds. With fewer, a
                    // ManageFileSystem message is added and Failed returned; the finally block
                    // still runs, with oMessages empty.
                    if (oDsInput.Tables.Count < 7)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageFileSystem, 36), string.Empty, -1, -1,
                                                       string.Empty, (int)MsgIconType.Error, null, MessageType.Critical, null,
                                                       ReturnCode.Failed, null);
                        return nReturnValue;
                    }
                    CTools oTools = new CTools(ref moBaton);

                    #region VALIDATE DATASET VALUES
                    // INPUT_MAIN always gets a non-empty type list, whereas the other tables get
                    // one only when they have rows.
                    sTableToValidate = "INPUT_MAIN";
                    sMandatoryColumns = "PROCESS_ID,ORDER_ID";
                    sType = "PROCESS_ID,ORDER_ID";
                    nInputMainVal = oTools.ValidateInputDataTable(Modules.ManageProjects, ref oMessages, ref oDsInput, sTableToValidate, sMandatoryColumns, sType);

                    sTableToValidate = "ADD_FILE_OPTIONS";
                    sMandatoryColumns = "PROCESS_ID,FILE_MATCHING_DESC";
                    // When a table is missing or has no rows, sType is set to an empty string, so
                    // ValidateInputDataTable receives no type columns for it. For example, a
                    // request that only removes options passes an empty type list for
                    // ADD_FILE_OPTIONS.
                    if (oDsInput.Tables.Contains("ADD_FILE_OPTIONS") && oDsInput.Tables["ADD_FILE_OPTIONS"].Rows.Count > 0)
                        sType = "PROCESS_ID";
                    else
                        sType = string.Empty;
                    nAddFileOptionsVal = oTools.ValidateInputDataTable(Modules.ManageProjects, ref oMessages, ref oDsInput, sTableToValidate, sMandatoryColumns, sType);
                    sTableToValidate = "ADD_FILE_OPTIONS_DTL";
                    // The same mandatory column list is used for add and update detail rows; only
                    // the type lists differ.
                    sMandatoryColumns = "PROCESS_ID,FILE_MATCHING_ID,PROPERTY_NAME,PROPERTY_CAPTION,IS_BASIC,IS_CUST_PROPERTY,FROM_POSITION,FROM_CHARACTER,TO_POSITION,TO_CHARACTER,NO_OF_CHARACTER";
                    if (oDsInput.Tables.Contains("ADD_FILE_OPTIONS_DTL") && oDsInput.Tables["ADD_FILE_OPTIONS_DTL"].Rows.Count > 0)
                        sType = "PROCESS_ID,PROPERTY_NAME,IS_BASIC,IS_CUST_PROPERTY";
                    else
                        sType = string.Empty;
                    nAddFileOptionDtlVal = oTools.ValidateInputDataTable(Modules.ManageProjects, ref oMessages, ref oDsInput, sTableToValidate, sMandatoryColumns, sType);

                    sTableToValidate = "UPDATE_FILE_OPTIONS";
                    sMandatoryColumns = "PROCESS_ID,FILE_MATCHING_ID,FILE_MATCHING_DESC";
                    if (oDsInput.Tables.Contains("UPDATE_FILE_OPTIONS") && oDsInput.Tables["UPDATE_FILE_OPTIONS"].Rows.Count > 0)
                        sType = "PROCESS_ID,FILE_MATCHING_ID";
                    else
                        sType = string.Empty;
                    nUpdateFileOptionsVal = oTools.ValidateInputDataTable(Modules.ManageProjects, ref oMessages, ref oDsInput, sTableToValidate, sMandatoryColumns, sType);
                    sTableToValidate = "UPDATE_FILE_OPTIONS_DTL";
                    sMandatoryColumns = "PROCESS_ID,FILE_MATCHING_ID,PROPERTY_NAME,PROPERTY_CAPTION,IS_BASIC,IS_CUST_PROPERTY,FROM_POSITION,FROM_CHARACTER,TO_POSITION,TO_CHARACTER,NO_OF_CHARACTER";
                    // The type list for update detail rows is PROCESS_ID and FILE_MATCHING_ID,
                    // shorter than the one used for add detail rows.
                    if (oDsInput.Tables.Contains("UPDATE_FILE_OPTIONS_DTL") && oDsInput.Tables["UPDATE_FILE_OPTIONS_DTL"].Rows.Count > 0)
                        sType = "PROCESS_ID,FILE_MATCHING_ID";
                    else
                        sType = string.Empty;
                    nUpdateFileOptionsDtlVal = oTools.ValidateInputDataTable(Modules.ManageProjects, ref oMessages, ref oDsInput, sTableToValidate, sMandatoryColumns, sType);

                    sTableToValidate = "REMOVE_FILE_OPTIONS";
                    sMandatoryColumns = "PROCESS_ID,FILE_MATCHING_ID";
                    if (oDsInput.Tables.Contains("REMOVE_FILE_OPTIONS") && oDsInput.Tables["REMOVE_FILE_OPTIONS"].Rows.Count > 0)
                        sType = "PROCESS_ID,FILE_MATCHING_ID";
                    else
                        sType = string.Empty;
                    nRemoveFileOptionsVal = oTools.ValidateInputDataTable(Modules.ManageProjects, ref oMessages, ref oDsInput, sTableToValidate, sMandatoryColumns, sType);
                    sTableToValidate = "REMOVE_FILE_OPTIONS_DTL";
                    // Removing a detail row requires PROCESS_ID, FILE_MATCHING_ID and SL_NO; all
                    // three are also checked for type when the table has rows.
                    sMandatoryColumns = "PROCESS_ID,FILE_MATCHING_ID,SL_NO";
                    if (oDsInput.Tables.Contains("REMOVE_FILE_OPTIONS_DTL") && oDsInput.Tables["REMOVE_FILE_OPTIONS_DTL"].Rows.Count > 0)
                        sType = "PROCESS_ID,FILE_MATCHING_ID,SL_NO";
                    else
                        sType = string.Empty;
                    nRemoveFileOptionsDtlVal = oTools.ValidateInputDataTable(Modules.ManageProjects, ref oMessages, ref oDsInput, sTableToValidate, sMandatoryColumns, sType);

                    // Every one of the seven flags must be true; a single failed table leaves the
                    // result at Failed.
                    if (nInputMainVal && nAddFileOptionsVal && nUpdateFileOptionsVal && nRemoveFileOptionsVal &&
                        nAddFileOptionDtlVal && nRemoveFileOptionsDtlVal && nUpdateFileOptionsDtlVal)
                    {
                        nReturnValue = ReturnCode.Success;
                    }
                    #endregion
                }
                else
                {
                    // A null DataSet adds message 2 and returns Failed without running any table
                    // check.
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageProjects, 2), string.Empty, -1, -1,
                                                string.Empty, (int)MsgIconType.Error, null, MessageType.Critical, null,
                                                ReturnCode.Failed, null);
                }
            }
            catch (Exception Ex)
            {
                sParam = new List<string>();
                sParam.Add(Ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.ManageProjects, 1, sParam), string.Empty, -1, -1,
                                                string.Empty, (int)MsgIconType.Error, null, MessageType.Critical, null,
                                                ReturnCode.Failed, null);
            }
            finally
            {
                // Messages gathered by the table checks are copied to moBaton.Messages in the
                // finally block, so they reach the caller on success, on failure and after an
                // exception.
                if (oMessages != null && oMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(oMessages);
                }
                oDiagnostics.WrenchDiagnosis(DiagnosisTrigger.MethodEndEnableSQLQueryExecption);
                oDiagnostics = null;
                oMessages = null;
                sMandatoryColumns = null;
                sParam = null;
                sType = null;
            }
            return nReturnValue;
        }
    }
}
