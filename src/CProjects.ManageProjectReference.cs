/*
 * Validates and applies changes to the set of orders referenced by one order, and builds and
 * checks the input schema for approval status code maintenance. ManageProjectReference reads
 * ORDER_ID from INPUT_MAIN and calls ValidateManageProjectReference. That method first calls
 * ValidateDataManageProjectReference for column checks, then runs count queries for the
 * ADD_ORDER_REF and REMOVE_ORDER_REF rows. Only if both pass are delete and insert statements
 * built and sent in a single ExecuteSQL call. All methods report problems by adding messages to
 * the shared moBaton.Messages and start from FailureGeneral, so any path that never reaches a
 * success assignment reports failure. GetSchemaManageApprovalStatusCode returns the empty tables
 * that ValidateDataManageApprovalStatusCode later checks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;
using static Wrench_Shared.CEnumerator;
using Exceptions = Wrench_Shared.CEnumerator.Project.Exceptions;

namespace PelvaNix {
    public partial class CProjects {
        /// <summary>
        /// Checks the three reference tables with CTools.ValidateInputDataTable and returns Success
        /// only when all three pass. Messages from those checks go into a local list that the
        /// finally block copies to moBaton, so they are kept even when an exception is caught.
        /// </summary>
        private ReturnCode ValidateDataManageProjectReference(DataSet oDsInput) {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            ReturnCode oReturnValue = ReturnCode.FailureGeneral;
            string spTableName = string.Empty;
            string spMustSupplyKeys = string.Empty;
            string spDependentKeys = string.Empty;
            List<CMessage> oMessages = null;
            List<string> Parms = null;
            bool MainOK = false;
            bool AddOK = false;
            bool RemoveOK = false;

            try {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);

                if (oDsInput != null) {
                    oMessages = new List<CMessage>();

                    // Only the table count is checked here. With fewer than three tables, one
                    // alert is added and the method returns at once; the finally block still runs,
                    // but the new message list is empty.
                    if ( oDsInput.Tables.Count < 3 ) {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS_SERVICE_LAYER_LAYER, Alerts.VALIDATION_INPUT_DATASET_NO_TABLES, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Alert, null, ReturnCode.FailureGeneral, null);
                        return oReturnValue;
                    }

                    CTools oTools = new CTools(ref moBaton);

                    // INPUT_MAIN is checked with PROCESS_ID and ORDER_ID in both the must-supply
                    // list and the dependent list.
                    spTableName = "INPUT_MAIN";
                    spMustSupplyKeys = "PROCESS_ID,ORDER_ID";
                    spDependentKeys = "PROCESS_ID,ORDER_ID";

                    MainOK = oTools.ValidateInputDataTable(Modules.CLIENT_MAINTANENCE, ref oMessages, ref oDsInput, spTableName, spMustSupplyKeys, spDependentKeys);

                    spTableName = "ADD_ORDER_REF";
                    spMustSupplyKeys = "PROCESS_ID,REF_ORDER_ID";
                    // The dependent list is filled only when the table has rows. An empty or
                    // absent ADD_ORDER_REF table is passed with an empty dependent list, so only
                    // the must-supply keys are given.
                    if (oDsInput.Tables.Contains("ADD_ORDER_REF") && oDsInput.Tables["ADD_ORDER_REF"].Rows.Count > 0) {
                        spDependentKeys = "PROCESS_ID,REF_ORDER_ID";
                    }
                    else {
                        spDependentKeys = string.Empty;
                    }

                    // Each table's check runs even if an earlier one failed, so a single call
                    // collects the messages for all three tables.
                    AddOK = oTools.ValidateInputDataTable(Modules.CLIENT_MAINTANENCE, ref oMessages, ref oDsInput, spTableName, spMustSupplyKeys, spDependentKeys);

                    spTableName = "REMOVE_ORDER_REF";
                    spMustSupplyKeys = "PROCESS_ID,REF_ORDER_ID";
                    if (oDsInput.Tables.Contains("REMOVE_ORDER_REF") && oDsInput.Tables["REMOVE_ORDER_REF"].Rows.Count > 0) {
                        spDependentKeys = "PROCESS_ID,REF_ORDER_ID";
                    }
                    else {
                        spDependentKeys = string.Empty;
                    }

                    RemoveOK = oTools.ValidateInputDataTable(Modules.CLIENT_MAINTANENCE, ref oMessages, ref oDsInput, spTableName, spMustSupplyKeys, spDependentKeys);

                    // One failing table makes the whole result FailureGeneral.
                    if (MainOK && AddOK && RemoveOK) {
                        oReturnValue = ReturnCode.Success;
                    }
                }
                else {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CLIENT_MAINTANENCE, Alerts.VALIDATION_INPUT_DATASET_NULL, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Alert, null, ReturnCode.FailureGeneral, null);
                }
            }
            catch (Exception ex) {
                // The exception text becomes the message parameter, and the return value stays
                // FailureGeneral.
                Parms = new List<string>();
                Parms.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CLIENT_MAINTANENCE, Exceptions.BLOGIC_LAYER_VALIDATION_ERROR, Parms, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Alert, null, ReturnCode.FailureGeneral, null);
            }
            finally {
                // This runs on every exit path, including the early return for too few tables, so
                // collected messages are never lost.
                if (oMessages != null && oMessages.Count > 0) {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                oMessages = null;
                spMustSupplyKeys = null;
                Parms = null;
            }

            return oReturnValue;
        }
        /// <summary>
        /// Does the database-side checks for a reference change. Returns FailureGeneral at once on
        /// bad input, a failed structural check, a self-reference or missing query results. Other
        /// problems add a message and clear AllValid, so several alerts can be reported together.
        /// </summary>
        private ReturnCode ValidateManageProjectReference(DataSet oDsInput) {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            ReturnCode oReturnValue = ReturnCode.FailureGeneral;
            DataSet oDataSet = null;
            List<string> Parms = null;
            List<string> SQLs = null;
            List<string> SQLkeys = null;
            string Keys = string.Empty;
            string Keys2 = string.Empty;

            int OrderId = -1;
            int TotalCount = -1;
            bool AllValid = true;

            try {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // Only the first INPUT_MAIN row's ORDER_ID is used. A null dataset, fewer than
                // three tables, a missing or empty INPUT_MAIN, or a non-integer ORDER_ID throws,
                // and the catch below turns that into a validation error message.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out OrderId)) {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.CLIENT_MAINTANENCE, Alerts.VALIDATION_INPUT_DATASET_NULL, null, 1));
                }

                // The structural check returns only Success or FailureGeneral, so this single
                // comparison covers every structural failure.
                if (ValidateDataManageProjectReference(oDsInput) == ReturnCode.FailureGeneral) {
                    return oReturnValue;
                }

                SQLs = new List<string>();
                SQLkeys = new List<string>();
                oDB = new CDBManager(ref moBaton);

                // Keys2 holds the row count as a string, for comparison with the distinct count
                // below.
                if (oDsInput.Tables.Contains("ADD_ORDER_REF") && oDsInput.Tables["ADD_ORDER_REF"].Rows.Count > 0) {
                    Keys2 = oDsInput.Tables["ADD_ORDER_REF"].Rows.Count.ToString();

                    // Duplicates are detected by comparing the distinct REF_ORDER_ID count with
                    // the row count, both as strings. For rows 5, 7, 7 the distinct count "2"
                    // differs from "3", so control goes to the else branch below.
                    if (oDsInput.Tables["ADD_ORDER_REF"].AsEnumerable().Select(row => row.Field<Int32>("REF_ORDER_ID")).Distinct().Count().ToString().Equals(Keys2)) {
                        int[] array = oDsInput.Tables["ADD_ORDER_REF"].AsEnumerable().Select(row => row.Field<Int32>("REF_ORDER_ID")).Distinct().ToArray();
                        // Keys becomes a comma-separated list such as "5,7,9", used both for the
                        // self-reference test and as a query argument.
                        Keys = string.Join(",", array);

                        // Commas are added at both ends so that only whole ids match. With OrderId
                        // 5 and Keys "15,25", ",15,25," does not contain ",5,", but with Keys
                        // "15,5" it does, and the method returns before any query runs.
                        if (("," + Keys + ",").Contains("," + OrderId + ",")) {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CLIENT_MAINTANENCE, Alerts.VALIDATION_CYCLICAL_REFERENCE, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Alert, null, ReturnCode.FailureGeneral, null);
                            return oReturnValue;
                        }

                        SQLkeys = new List<string>();
                        SQLkeys.Add(Keys);

                        SQLs = new List<string>();
                        // The first query takes only the key list.
                        SQLs.Add(CSQLManager.GetSQL(Modules.ORDERS, SQLNames.ORDER_SELECTCOUNTBYIDS, SQLkeys));

                        SQLkeys = new List<string>();
                        SQLkeys.Add(Keys);
                        // The second query takes the key list and then the order id, in that
                        // position order.
                        SQLkeys.Add(OrderId.ToString());

                        SQLs.Add(CSQLManager.GetSQL(Modules.CLIENT_MAINTANENCE, SQLNames.ORDER_SELECTVALIDITYREF, SQLkeys));

                        oDataSet = new DataSet();
                        // Both queries go in one GetData call, and their results are read by
                        // position: Tables[0] for the first query and Tables[1] for the second.
                        oDataSet = oDB.GetData(SQLs, false);

                        // At least two result tables and a row in the first are needed before the
                        // counts below are read. Otherwise NO_RECORDSFOUND is reported and the
                        // method returns.
                        if (oDataSet == null || oDataSet.Tables.Count < 2 || oDataSet.Tables[0].Rows.Count < 1) {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS_SERVICE_LAYER_LAYER, Alerts.NO_RECORDSFOUND, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Alert, null, ReturnCode.FailureGeneral, null);
                            return oReturnValue;
                        }

                        // The number of distinct requested ids must equal the COUNT from the first
                        // query. For example, requesting 5, 7 and 9 when COUNT is 2 adds a
                        // unique-key alert, but checking continues so the stage check can also
                        // report.
                        if (!oDsInput.Tables["ADD_ORDER_REF"].AsEnumerable().Select(row => row.Field<Int32>("REF_ORDER_ID")).Distinct().ToArray().Length.ToString().Equals(oDataSet.Tables[0].Rows[0]["COUNT"].ToString())) {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CLIENT_MAINTANENCE, Alerts.VALIDATION_UNIQUE_KEY_VIOLATION, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Alert, null, ReturnCode.FailureGeneral, null);
                            AllValid = false;
                        }
                        // If COUNT does not parse, TryParse sets TotalCount to 0, which passes the
                        // check below.
                        Int32.TryParse(oDataSet.Tables[1].Rows[0]["COUNT"].ToString(), out TotalCount);
                        // Any positive COUNT from the second query marks the references as being
                        // in an invalid stage.
                        if ( TotalCount > 0) {
                            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CLIENT_MAINTANENCE, Alerts.VALIDATION_REFERENCED_ORDERS_INVALID_STAGE, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Alert, null, ReturnCode.FailureGeneral, null);
                            AllValid = false;
                        }
                    }
                    else {
                        // This branch is reached when ADD_ORDER_REF holds repeated REF_ORDER_ID
                        // values, and it reports the same invalid-stage alert.
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CLIENT_MAINTANENCE, Alerts.VALIDATION_REFERENCED_ORDERS_INVALID_STAGE, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Alert, null, ReturnCode.FailureGeneral, null);
                        AllValid = false;
                    }

                }
                
                // The remove path has no duplicate or self-reference test. Keys is built from all
                // rows, so removing 5, 5, 7 gives "5,7,5".
                if (oDsInput.Tables.Contains("REMOVE_ORDER_REF") && oDsInput.Tables["REMOVE_ORDER_REF"].Rows.Count > 0) {
                    int[] array2 = oDsInput.Tables["REMOVE_ORDER_REF"].AsEnumerable().Select(row => row.Field<Int32>("REF_ORDER_ID")).ToArray();
                    Keys = string.Join(",", array2);

                    SQLkeys = new List<string>();
                    SQLkeys.Add(Keys);
                    SQLkeys.Add(OrderId.ToString());

                    // SQLs is replaced so that the add-path queries are not sent again.
                    SQLs = new List<string>();
                    SQLs.Add(CSQLManager.GetSQL(Modules.CLIENT_MAINTANENCE, SQLNames.ORDER_SELECTVALIDITYREF, SQLkeys));

                    oDataSet = new DataSet();
                    oDataSet = oDB.GetData(SQLs, false);

                    // Only one result table is needed here, because just one query is sent.
                    if (oDataSet == null || oDataSet.Tables.Count < 1 || oDataSet.Tables[0].Rows.Count < 1) {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS_SERVICE_LAYER_LAYER, Alerts.NO_RECORDSFOUND, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Alert, null, ReturnCode.FailureGeneral, null);
                        return oReturnValue;
                    }

                    // The distinct count is compared with COUNT. In the 5, 5, 7 example the
                    // distinct count is 2, not the row count of 3.
                    if (!oDsInput.Tables["REMOVE_ORDER_REF"].AsEnumerable().Select(row => row.Field<Int32>("REF_ORDER_ID")).Distinct().ToArray().Length.ToString().Equals(oDataSet.Tables[0].Rows[0]["COUNT"].ToString())) {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CLIENT_MAINTANENCE, Alerts.VALIDATION_UNIQUE_KEY_VIOLATION, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Alert, null, ReturnCode.FailureGeneral, null);
                        AllValid = false;
                    }
                }

                // If neither the add table nor the remove table has rows, no check clears AllValid
                // and the result is Success.
                if (AllValid) {
                    oReturnValue = ReturnCode.Success;
                }
            }
            catch (Exception ex) {
                Parms = new List<string>();
                Parms.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CLIENT_MAINTANENCE, Exceptions.BLOGIC_LAYER_VALIDATION_ERROR, Parms, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Alert, null, ReturnCode.FailureGeneral, null);
            }
            finally {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                oDB = null;
                oDataSet = null;
                Parms = null;
                SQLs = null;
                SQLkeys = null;
            }

            return oReturnValue;
        }

        /// <summary>
        /// Public entry point that validates the whole request, then builds every delete and insert
        /// statement and runs them together. It returns Success only if ExecuteSQL succeeds,
        /// NoDataFound when there is nothing to change, and FailureGeneral otherwise.
        /// </summary>
        public ReturnCode ManageProjectReference(DataSet oDsInput) {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            ReturnCode oReturnValue = ReturnCode.FailureGeneral;
            DataSet oDataSet = null;
            List<string> Parms = null;
            List<string> SQLs = null;
            List<string> SQLkeys = null;

            int OrderId = -1;

            try {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);

                // The same guard as in validation is repeated here because OrderId is needed to
                // build the statements.
                if (oDsInput == null || oDsInput.Tables.Count < 3 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !Int32.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out OrderId)) {
                    throw new NucleusException(CMsgManager.GetMessage(Modules.CLIENT_MAINTANENCE, Alerts.VALIDATION_INPUT_DATASET_NULL, null, 1));
                }

                // No statement is built unless the full validation, structural checks included,
                // succeeds.
                if (ValidateManageProjectReference(oDsInput) == ReturnCode.FailureGeneral) {
                    return oReturnValue;
                }

                SQLs = new List<string>();

                // Delete statements are added to the list before any insert statements.
                if (oDsInput.Tables.Contains("REMOVE_ORDER_REF") && oDsInput.Tables["REMOVE_ORDER_REF"].Rows.Count > 0) {
                    for (int i = 0; i < oDsInput.Tables["REMOVE_ORDER_REF"].Rows.Count; i++) {
                        // Each row gets a new key list: the order id first, then the referenced
                        // id.
                        SQLkeys = new List<string>();
                        SQLkeys.Add(OrderId.ToString());
                        SQLkeys.Add(oDsInput.Tables["REMOVE_ORDER_REF"].Rows[i]["REF_ORDER_ID"].ToString());
                        SQLs.Add(CSQLManager.GetSQL(Modules.CLIENT_MAINTANENCE, SQLNames.ORDERREFERENCE_DELETE, SQLkeys));
                    }
                }

                if (oDsInput.Tables.Contains("ADD_ORDER_REF") && oDsInput.Tables["ADD_ORDER_REF"].Rows.Count > 0) {
                    for (int i = 0; i < oDsInput.Tables["ADD_ORDER_REF"].Rows.Count; i++) {
                        // Each insert uses a new parameter DataSet that holds only this row's
                        // ORDER_ID and REF_ORDER_ID values. The statement is built for the
                        // ORDER_REFERENCE table name.
                        oDataSet = new DataSet();

                        CSQLManager.MakeParm(ref oDataSet, "ORDER_ID", DBManager.DataTypes.Number, OrderId.ToString(), DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref oDataSet, "REF_ORDER_ID", DBManager.DataTypes.Number, oDsInput.Tables["ADD_ORDER_REF"].Rows[i]["REF_ORDER_ID"].ToString(), DBManager.DBOperators.EqualTo);

                        SQLs.Add(CSQLManager.GetSQL("ORDER_REFERENCE", oDataSet));
                    }
                }

                oDB = new CDBManager(ref moBaton);

                // An empty statement list returns NoDataFound without touching the database. A
                // non-Success result from ExecuteSQL leaves the return value at FailureGeneral.
                if (SQLs.Count > 0) {
                    if (oDB.ExecuteSQL(SQLs) == ReturnCode.Success) {
                        oReturnValue = ReturnCode.Success;
                    }
                }
                else {
                    oReturnValue = ReturnCode.NoDataFound;
                }
            }
            catch (Exception ex) {
                Parms = new List<string>();
                Parms.Add(ex.Message);

                // Exceptions from building or running statements are reported with the same
                // validation error message that the validators use.
                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CLIENT_MAINTANENCE, Exceptions.BLOGIC_LAYER_VALIDATION_ERROR, Parms, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Alert, null, ReturnCode.FailureGeneral, null);
            }
            finally {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                oDB = null;
                oDataSet = null;
                Parms = null;
                SQLs = null;
                SQLkeys = null;
            }

            return oReturnValue;
        }

        /// <summary>
        /// Builds the four empty input tables for approval status code maintenance. For each table,
        /// the first boolean passed to AddInputDataColumn is false only for the PROCESS_ID,
        /// ORDER_ID and APP_STAT_CODE columns. This method has no catch, so an exception reaches
        /// the caller after the finally block has logged the exit.
        /// </summary>
        public DataSet GetSchemaManageApprovalStatusCode() {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oDataSet = null;
            DataTable oDataTable = null;

            try {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);

                CTools oTools = new CTools(ref moBaton);

                oDataSet = new DataSet();

                oDataTable = new DataTable();
                oDataTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", DBManager.DataTypes.Number, false, false, null);
                oTools.AddInputDataColumn(ref oDataTable, "ORDER_ID", DBManager.DataTypes.Number, false, false, null);
                oDataSet.Tables.Add(oDataTable);
                oDataTable = null;

                oDataTable = new DataTable();
                oDataTable.TableName = "ADD_APP_STATUS_CODE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", DBManager.DataTypes.Number, false, false, null);
                oTools.AddInputDataColumn(ref oDataTable, "APP_STAT_CODE", DBManager.DataTypes.Text, false, false, null);
                oTools.AddInputDataColumn(ref oDataTable, "DESCRIPTION", DBManager.DataTypes.Text, true, false, null);
                oTools.AddInputDataColumn(ref oDataTable, "CLIENT_CODE", DBManager.DataTypes.Text, true, false, null);
                oTools.AddInputDataColumn(ref oDataTable, "PERCENTAGE_APPROVAL", DBManager.DataTypes.Decimal, true, false, null);
                oTools.AddInputDataColumn(ref oDataTable, "FIRST_ANTICIPATED", DBManager.DataTypes.Number, true, false, null);
                oTools.AddInputDataColumn(ref oDataTable, "REVISION_REQUIRED", DBManager.DataTypes.Number, true, false, null);
                oDataSet.Tables.Add(oDataTable);
                oDataTable = null;

                oDataTable = new DataTable();
                oDataTable.TableName = "UPDATE_APP_STATUS_CODE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", DBManager.DataTypes.Number, false, false, null);
                oTools.AddInputDataColumn(ref oDataTable, "APP_STAT_CODE", DBManager.DataTypes.Text, false, false, null);
                oTools.AddInputDataColumn(ref oDataTable, "DESCRIPTION", DBManager.DataTypes.Text, true, false, null);
                oTools.AddInputDataColumn(ref oDataTable, "CLIENT_CODE", DBManager.DataTypes.Text, true, false, null);
                // The update table declares PERCENTAGE_APPROVAL, FIRST_ANTICIPATED and
                // REVISION_REQUIRED as Text, while the add table uses Decimal and Number for them.
                oTools.AddInputDataColumn(ref oDataTable, "PERCENTAGE_APPROVAL", DBManager.DataTypes.Text, true, false, null);
                oTools.AddInputDataColumn(ref oDataTable, "FIRST_ANTICIPATED", DBManager.DataTypes.Text, true, false, null);
                oTools.AddInputDataColumn(ref oDataTable, "REVISION_REQUIRED", DBManager.DataTypes.Text, true, false, null);
                oDataSet.Tables.Add(oDataTable);
                oDataTable = null;

                oDataTable = new DataTable();
                oDataTable.TableName = "REMOVE_APP_STATUS_CODE";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", DBManager.DataTypes.Number, false, false, null);
                oTools.AddInputDataColumn(ref oDataTable, "APP_STAT_CODE", DBManager.DataTypes.Text, false, false, null);
                oDataSet.Tables.Add(oDataTable);

                // With PROCESS_ID as the primary key, the DataTable throws a ConstraintException
                // if two INPUT_MAIN rows share a PROCESS_ID.
                oDataSet.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                oDataTable = null;
            }

            return oDataSet;
        }

        /// <summary>
        /// Checks the approval status code input. Unlike the reference validator, it needs only one
        /// table. INPUT_MAIN is always checked, and each of the add, update and remove tables is
        /// checked only if present, with an absent table counting as passed.
        /// </summary>
        private ReturnCode ValidateDataManageApprovalStatusCode(DataSet oDsInput) {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            ReturnCode oReturnValue = ReturnCode.FailureGeneral;
            string spTableName = string.Empty;
            string spMustSupplyKeys = string.Empty;
            string spDependentKeys = string.Empty;
            List<CMessage> oMessages = null;
            List<string> Parms = null;
            bool MainOK = false;
            bool AddOK = false;
            bool UpdateOK = false;
            bool RemoveOK = false;

            try {
                oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);

                if (oDsInput != null) {
                    oMessages = new List<CMessage>();

                    // One table is enough to continue; if INPUT_MAIN is missing, that is left to
                    // the INPUT_MAIN check below.
                    if (oDsInput.Tables.Count < 1) {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.PROJECTS_SERVICE_LAYER_LAYER, Alerts.VALIDATION_INPUT_DATASET_NO_TABLES, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Alert, null, ReturnCode.FailureGeneral, null);
                        return oReturnValue;
                    }

                    oTools = new CTools(ref moBaton);

                    spTableName = "INPUT_MAIN";
                    spMustSupplyKeys = "PROCESS_ID,ORDER_ID";
                    spDependentKeys = "PROCESS_ID,ORDER_ID";

                    MainOK = oTools.ValidateInputDataTable(Modules.CLIENT_MAINTANENCE, ref oMessages, ref oDsInput, spTableName, spMustSupplyKeys, spDependentKeys);

                    // A present but empty add table is still validated, with an empty dependent
                    // list; an absent one sets AddOK to true.
                    if (oDsInput.Tables.Contains("ADD_APP_STATUS_CODE")) {
                        spTableName = "ADD_APP_STATUS_CODE";
                        // All seven add columns are passed as must-supply keys, while only
                        // PROCESS_ID and APP_STAT_CODE are dependent keys.
                        spMustSupplyKeys = "PROCESS_ID,APP_STAT_CODE,DESCRIPTION,CLIENT_CODE,PERCENTAGE_APPROVAL,FIRST_ANTICIPATED,REVISION_REQUIRED";
                        if (oDsInput.Tables["ADD_APP_STATUS_CODE"].Rows.Count > 0) {
                            spDependentKeys = "PROCESS_ID,APP_STAT_CODE";
                        }
                        else {
                            spDependentKeys = string.Empty;
                        }

                        AddOK = oTools.ValidateInputDataTable(Modules.CLIENT_MAINTANENCE, ref oMessages, ref oDsInput, spTableName, spMustSupplyKeys, spDependentKeys);
                    }
                    else {
                        AddOK = true;
                    }

                    if (oDsInput.Tables.Contains("UPDATE_APP_STATUS_CODE")) {
                        spTableName = "UPDATE_APP_STATUS_CODE";
                        // The update table has the same key lists as the add table.
                        spMustSupplyKeys = "PROCESS_ID,APP_STAT_CODE,DESCRIPTION,CLIENT_CODE,PERCENTAGE_APPROVAL,FIRST_ANTICIPATED,REVISION_REQUIRED";
                        if (oDsInput.Tables["UPDATE_APP_STATUS_CODE"].Rows.Count > 0) {
                            spDependentKeys = "PROCESS_ID,APP_STAT_CODE";
                        }
                        else {
                            spDependentKeys = string.Empty;
                        }

                        UpdateOK = oTools.ValidateInputDataTable(Modules.CLIENT_MAINTANENCE, ref oMessages, ref oDsInput, spTableName, spMustSupplyKeys, spDependentKeys);
                    }
                    else {
                        UpdateOK = true;
                    }

                    if (oDsInput.Tables.Contains("REMOVE_APP_STATUS_CODE")) {
                        spTableName = "REMOVE_APP_STATUS_CODE";
                        // The remove table needs only PROCESS_ID and APP_STAT_CODE.
                        spMustSupplyKeys = "PROCESS_ID,APP_STAT_CODE";
                        if (oDsInput.Tables["REMOVE_APP_STATUS_CODE"].Rows.Count > 0) {
                            spDependentKeys = "PROCESS_ID,APP_STAT_CODE";
                        }
                        else {
                            spDependentKeys = string.Empty;
                        }

                        RemoveOK = oTools.ValidateInputDataTable(Modules.CLIENT_MAINTANENCE, ref oMessages, ref oDsInput, spTableName, spMustSupplyKeys, spDependentKeys);
                    }
                    else {
                        RemoveOK = true;
                    }

                    // All four flags must be true; a table skipped because it is absent already
                    // counts as true.
                    if (MainOK && AddOK && UpdateOK && RemoveOK) {
                        oReturnValue = ReturnCode.Success;
                    }
                }
                else {
                    moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CLIENT_MAINTANENCE, Alerts.VALIDATION_INPUT_DATASET_NULL, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Alert, null, ReturnCode.FailureGeneral, null);
                }
            }
            catch (Exception ex) {
                Parms = new List<string>();
                Parms.Add(ex.Message);

                moBaton.Messages.Add(CMsgManager.GetMessage(Modules.CLIENT_MAINTANENCE, Exceptions.BLOGIC_LAYER_VALIDATION_ERROR, Parms, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Alert, null, ReturnCode.FailureGeneral, null);
            }
            finally {
                // Messages collected by the table checks are copied to moBaton on every exit path,
                // including after a caught exception.
                if (oMessages != null && oMessages.Count > 0) {
                    moBaton.Messages.AddRange(oMessages);
                }

                oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
                oDiag = null;
                oTools = null;
                oMessages = null;
                spMustSupplyKeys = null;
                Parms = null;
            }

            return oReturnValue;
        }
    }
}
