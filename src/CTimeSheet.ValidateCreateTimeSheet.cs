/*
 * Validates and prepares input for creating time sheet entries, and supplies helpers for new
 * identifiers and durations. GetSchemaCreateTimeSheet builds the empty input DataSet that callers
 * fill. ValidateCreateTimeSheet first checks that DataSet's structure through
 * ValidateaDataCreateTimesheet. It then runs ValidateTimeSheet, CheckGroupOperationPossible and a
 * custom property check. Every method shares the moBaton instance: errors are added to
 * moBaton.Messages rather than returned, and each method logs diagnostics on entry and on exit.
 * GetNextID builds an integer ID by joining the native server ID, a zero and a counter read from
 * the database.
 */
namespace PelvaNix {
    public partial class CTimeSheet {
        /// <summary>
        /// Builds the ID from three parts: the native server ID, a literal 0, and the first cell of
        /// the counter query minus iIdentifierCount. For example, server ID 3, a returned value of
        /// 125 and a count of 1 give counter 124, the text "30124" and the result 30124. Every
        /// failure throws a NucleusException, which this method does not catch. The finally block
        /// still logs the exit diagnosis.
        /// </summary>
        public int GetNextID(Wrench_Shared.CEnumerator.TimeSheet.Identifiers eIdentifiers, int iIdentifierCount = 1) {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CDBManager oDBManager = null;
            System.Data.DataTable oDtResult = null;
            System.Collections.Generic.List<string> lstParams = null;
            string sSQL = string.Empty;
            string sFieldName = string.Empty;
            string sTableName = string.Empty;
            int iCounter = -1;
            int iNextID = -1;
            int iServerID = -1;
            try {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // A zero or negative count is treated as 1, so the SQL parameters and the
                // subtraction always use a positive amount.
                if (iIdentifierCount <= 0) {
                    iIdentifierCount = 1;
                }
                // Most identifiers read from TIMESHEET_COUNTERS. The OperationLog case overrides
                // the table with CONFIG_TIMESHEET.
                sTableName = "TIMESHEET_COUNTERS";
                switch (eIdentifiers) {
                case Wrench_Shared.CEnumerator.TimeSheet.Identifiers.TimeSheet:
                    sFieldName = "NEXT_TIMESHEET_ID";
                    break;
                case Wrench_Shared.CEnumerator.TimeSheet.Identifiers.Group:
                    sFieldName = "NEXT_GROUP_ID";
                    break;
                case Wrench_Shared.CEnumerator.TimeSheet.Identifiers.OperationLog:
                    sFieldName = "NEXT_OPERATION_LOG_ID";
                    sTableName = "CONFIG_TIMESHEET";
                    break;
                case Wrench_Shared.CEnumerator.TimeSheet.Identifiers.TimeRequest:
                    sFieldName = "NEXT_TIME_REQUEST_ID";
                    break;
                }
                // The parameters fill template 1035 in a fixed order: table name, field name,
                // count. Changing this order changes the generated SQL.
                lstParams = new System.Collections.Generic.List<string>();
                lstParams.Add(sTableName);
                lstParams.Add(sFieldName);
                lstParams.Add(iIdentifierCount.ToString());
                sSQL = Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Common, 1035, lstParams);
                oDtResult = new System.Data.DataTable();
                // The query runs outside any transaction, and a non-Success return code throws
                // Common message 26.
                if (oDBManager.SQLOutOfTrans(sSQL, ref oDtResult) != Wrench_Shared.CEnumerator.ReturnCode.Success) {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Common, 26, null, 1));
                }
                // An empty result throws Common message 32 before any cell is read.
                if (oDtResult == null || oDtResult.Rows.Count <= 0) {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Common, 32, null, 1));
                }
                // If the cell does not parse as an int, iCounter stays 0, and the subtraction then
                // gives a negative counter.
                int.TryParse(oDtResult.Rows[0][0].ToString(), out iCounter);
                iCounter -= iIdentifierCount;
                // The server ID must be read successfully and be greater than zero. Otherwise
                // Common message 41 is thrown.
                if (oDBManager.GetFieldValue<int>("SYS_CONFIG", "NATIVE_SERVER_ID", ref iServerID, null) == Wrench_Shared.CEnumerator.ReturnCode.Failure || iServerID <= 0) {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Common, 41, null, 1));
                }
                // A negative counter puts a minus sign inside the text, for example "30-1", so
                // TryParse fails and leaves iNextID at 0. Text longer than int can hold also fails
                // to parse and leaves 0.
                int.TryParse(string.Concat(iServerID, 0, iCounter), out iNextID);
                // The check catches both parse failures, since they leave 0, and throws Common
                // message 200.
                if (iNextID < 1) {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Common, 200, null, 1));
                }
            } finally {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oDBManager = null;
                oDtResult = null;
                lstParams = null;
            }
            return iNextID;
        }
        /// <summary>
        /// Returns the hours between two date-time strings parsed by Convert.ToDateTime. For
        /// example, "09:00" to "17:30" on the same day gives 8.5. Errors are reported through
        /// moBaton.Messages, not the return value, so callers must inspect the messages. A null
        /// argument throws at the Length check, and an unparsable string throws from
        /// Convert.ToDateTime. Neither exception is caught here.
        /// </summary>
        public decimal CalculateTotalDurationInaDay(string sStartDateTime, string sEndDateTime) {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            decimal dTotalDuration = default(decimal);
            System.TimeSpan tsDuration = default(System.TimeSpan);
            try {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                // If either string is empty, TimeSheet message 2 is added and 0 is returned. A
                // caller cannot tell this 0 from a real zero-length span without reading the
                // messages.
                if (sStartDateTime.Length == 0 || sEndDateTime.Length == 0) {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TimeSheet, 2, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                    return dTotalDuration;
                }
                tsDuration = System.Convert.ToDateTime(sEndDateTime).Subtract(System.Convert.ToDateTime(sStartDateTime));
                // The duration is the span expressed in hours. A reversed span yields a negative
                // value and raises the message below.
                dTotalDuration = (decimal)tsDuration.TotalHours;
                // The negative value is still returned after the message is added; only the
                // message signals the error.
                if (dTotalDuration < decimal.Zero) {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TimeSheet, 1, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                }
            } finally {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
            }
            return dTotalDuration;
        }
        /// <summary>
        /// Returns an empty DataSet with two tables for a create request. INPUT_MAIN holds one row
        /// per entry, keyed by PROCESS_ID. TIME_SHEET_CUSTOM_PROPERTY holds property rows for those
        /// entries. The INPUT_MAIN column names must stay in step with the column list in
        /// ValidateaDataCreateTimesheet. The custom property columns must stay in step with the
        /// fields ValidateCreateTimeSheet copies: CHAR_FIELD, CHAR_VALUE and LOV_ID.
        /// </summary>
        public System.Data.DataSet GetSchemaCreateTimeSheet() {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Utilities.CTools oTools = null;
            System.Data.DataSet oDsSchema = null;
            System.Data.DataTable oDtTable = null;
            try {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                oTools = new Wrench_Utilities.CTools(ref moBaton);
                oDsSchema = new System.Data.DataSet();
                oDtTable = new System.Data.DataTable();
                oDtTable.TableName = "INPUT_MAIN";
                // The fourth argument is false for PROCESS_ID here and for the first four custom
                // property columns, and true for every other column.
                oTools.AddInputDataColumn(ref oDtTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "TL_DATE", Wrench_Shared.CEnumerator.DBManager.DataTypes.DateTime, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "ACTIVITY_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "ORDER_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "DISCIPLINE_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "SUB_ACTIVITY_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "REMARKS", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "START_TIME", Wrench_Shared.CEnumerator.DBManager.DataTypes.DateTime, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "END_TIME", Wrench_Shared.CEnumerator.DBManager.DataTypes.DateTime, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "DURATION", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "TASK_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "IDOC_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "COMPLETION_PERCENT", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "TIME_ZONE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "BILLABLE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "IS_OVERTIME", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "IS_BOOKING", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "TASK_GENO_KEY", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "SYSTEM_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "DOC_INT_REV_NO", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "SUB_ACTIVITY", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "GROUP_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "GROUP_CODE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "LOGIN_NAME", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "BOOKING_CODE_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
                oDsSchema.Tables.Add(oDtTable);
                // Setting PROCESS_ID as the primary key makes ADO.NET reject null or duplicate
                // PROCESS_ID values when rows are added to INPUT_MAIN.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[]{oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"]};
                // The variable is reused for a new table, while the first table stays in
                // oDsSchema's Tables collection.
                oDtTable = new System.Data.DataTable();
                oDtTable.TableName = "TIME_SHEET_CUSTOM_PROPERTY";
                oTools.AddInputDataColumn(ref oDtTable, "PROCESS_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "OBJECT_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "OBJECT_TYPE", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "CHAR_FIELD", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, false, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "CHAR_VALUE", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, true, false, null, null, null, false, false, 0);
                oTools.AddInputDataColumn(ref oDtTable, "LOV_ID", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, true, false, null, null, null, false, false, 0);
                // This table gets no primary key, so several property rows may share one
                // PROCESS_ID.
                oDsSchema.Tables.Add(oDtTable);
            } finally {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                oTools = null;
                oDtTable = null;
            }
            return oDsSchema;
        }
        /// <summary>
        /// Checks only the structure of the input, not its values. A null DataSet adds TimeSheet
        /// message 2, and a DataSet with no tables adds Common message 36. Otherwise INPUT_MAIN is
        /// checked against the expected and mandatory columns. Messages from that check are
        /// collected in a local list, and the finally block appends them to moBaton. An exception
        /// becomes TimeSheet message 1 with its text. The result is Success only when
        /// ValidateInputDataTable returns true.
        /// </summary>
        private Wrench_Shared.CEnumerator.ReturnCode ValidateaDataCreateTimesheet(System.Data.DataSet oDsInput) {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturn = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            string sTableName = string.Empty;
            string sColumns = string.Empty;
            string sMandatoryColumns = string.Empty;
            System.Collections.Generic.List<Wrench_Shared.CMessage> lstMessages = null;
            System.Collections.Generic.List<string> lstParams = null;
            try {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                if (oDsInput != null) {
                    lstMessages = new System.Collections.Generic.List<Wrench_Shared.CMessage>();
                    if (oDsInput.Tables.Count < 1) {
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Common, 36, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                        return eReturn;
                    }
                    Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
                    sTableName = "INPUT_MAIN";
                    // This column list mirrors the INPUT_MAIN columns from
                    // GetSchemaCreateTimeSheet. A column added to the schema must also be added
                    // here.
                    sColumns = "PROCESS_ID,TL_DATE,ACTIVITY_ID,ORDER_ID,DISCIPLINE_CODE,SUB_ACTIVITY_ID,REMARKS,START_TIME,END_TIME,DURATION,TASK_ID,IDOC_ID,COMPLETION_PERCENT,\r\n                        TIME_ZONE_ID,BILLABLE,IS_OVERTIME,IS_BOOKING,TASK_GENO_KEY,SYSTEM_ID,DOC_INT_REV_NO,SUB_ACTIVITY,GROUP_ID,GROUP_CODE,LOGIN_NAME,BOOKING_CODE_ID";
                    // Of the listed columns, only these three are passed as mandatory.
                    sMandatoryColumns = "PROCESS_ID,TL_DATE,TIME_ZONE_ID";
                    if (oTools.ValidateInputDataTable(Wrench_Shared.CEnumerator.Modules.TimeSheet, ref lstMessages, ref oDsInput, sTableName, sColumns, sMandatoryColumns, null)) {
                        eReturn = Wrench_Shared.CEnumerator.ReturnCode.Success;
                    }
                } else {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TimeSheet, 2, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                }
            } catch (System.Exception ex) {
                lstParams = new System.Collections.Generic.List<string>();
                lstParams.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TimeSheet, 1, lstParams, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
            } finally {
                // The append sits in the finally block, so it also runs after the early return and
                // after an exception.
                if (lstMessages != null && lstMessages.Count > 0) {
                    moBaton.Messages.AddRange(lstMessages);
                }
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                lstMessages = null;
                sColumns = null;
                lstParams = null;
            }
            return eReturn;
        }
        /// <summary>
        /// Runs the full pre-create validation and returns Success only when every check passes. A
        /// missing or empty INPUT_MAIN, or a structural failure, stops validation at once.
        /// ValidateTimeSheet and CheckGroupOperationPossible then both run even if the first fails,
        /// so the caller receives messages from both. After that, supplied custom properties are
        /// validated through CCustomProperties. If none were supplied, any mandatory time sheet
        /// properties are checked instead.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode ValidateCreateTimeSheet(System.Data.DataSet oDsInput) {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode eReturn = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            System.Collections.Generic.List<string> lstParams = null;
            bool bValid = true;
            CCustomProperties oCustomProperties = null;
            System.Data.DataSet oDsFields = null;
            System.Data.DataSet oDsCustomProperties = null;
            System.Data.DataSet oDsInputProperties = null;
            System.Data.DataRow oRow = null;
            int iGenoKey = 0;
            Wrench_Utilities.CDBManager oDBManager = null;
            System.Data.DataSet oDsParams = null;
            System.Collections.Generic.List<string> lstSQLParams = null;
            try {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Entry);
                // Each of the four conditions raises the same NucleusException. The method's own
                // catch turns it into TimeSheet message 1 carrying the exception text, and the
                // method returns Failure.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1) {
                    throw new Wrench_Shared.NucleusException(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TimeSheet, 2, null, 1));
                }
                // A structural failure returns at once, because the later checks read columns that
                // may be missing.
                if (ValidateaDataCreateTimesheet(oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.Failure) {
                    return eReturn;
                }
                if (ValidateTimeSheet(oDsInput, false, 0) == Wrench_Shared.CEnumerator.ReturnCode.Failure) {
                    bValid = false;
                }
                // The DataSet is passed by reference, so CheckGroupOperationPossible may replace
                // oDsInput before the custom property table is read below.
                if (CheckGroupOperationPossible(ref oDsInput) == Wrench_Shared.CEnumerator.ReturnCode.Failure) {
                    bValid = false;
                }
                if (oDsInput.Tables.Contains("TIME_SHEET_CUSTOM_PROPERTY") && oDsInput.Tables["TIME_SHEET_CUSTOM_PROPERTY"].Rows.Count > 0) {
                    if (oCustomProperties == null) {
                        oCustomProperties = new CCustomProperties(ref moBaton);
                    }
                    // The request is rebuilt in the schema CCustomProperties expects: one
                    // INPUT_MAIN row for the time sheet object, plus INPUT_PROPERTIES rows linked
                    // to it through PROCESS_ID 1.
                    oDsCustomProperties = oCustomProperties.GetSchemaSaveCustomProperties();
                    oDsInputProperties = new System.Data.DataSet();
                    // Merge copies the property table into a new DataSet that holds only that
                    // table, so the loop below can address it as Tables[0].
                    oDsInputProperties.Merge(oDsInput.Tables["TIME_SHEET_CUSTOM_PROPERTY"]);
                    oRow = null;
                    oRow = oDsCustomProperties.Tables["INPUT_MAIN"].NewRow();
                    oRow["PROCESS_ID"] = 1;
                    oRow["OBJECT_ID"] = iGenoKey;
                    oRow["OBJECT_TYPE"] = (int)Wrench_Shared.CEnumerator.Objects.TimeSheet;
                    oRow["OBJECT_REV_NO"] = 0;
                    oDsCustomProperties.Tables["INPUT_MAIN"].Rows.Add(oRow);
                    // Each supplied property row becomes one INPUT_PROPERTIES row. Only
                    // CHAR_FIELD, CHAR_VALUE and LOV_ID are copied; the input's PROCESS_ID,
                    // OBJECT_ID and OBJECT_TYPE values are not.
                    for (int iIndex = 0; iIndex < oDsInputProperties.Tables[0].Rows.Count; iIndex++) {
                        oRow = null;
                        oRow = oDsCustomProperties.Tables["INPUT_PROPERTIES"].NewRow();
                        oRow["PROCESS_ID"] = 1;
                        oRow["CHAR_FIELD"] = oDsInputProperties.Tables[0].Rows[iIndex]["CHAR_FIELD"];
                        oRow["CHAR_VALUE"] = oDsInputProperties.Tables[0].Rows[iIndex]["CHAR_VALUE"];
                        oRow["LOV_ID"] = oDsInputProperties.Tables[0].Rows[iIndex]["LOV_ID"];
                        oDsCustomProperties.Tables["INPUT_PROPERTIES"].Rows.Add(oRow);
                    }
                    // AcceptChanges marks every built row as Unchanged before the DataSet is
                    // passed by reference for validation.
                    oDsCustomProperties.AcceptChanges();
                    // A property failure returns Failure at once, without checking bValid.
                    // Messages from the earlier checks are already on moBaton.
                    if (oCustomProperties.ValidateSaveCustomProperties(ref oDsCustomProperties) != Wrench_Shared.CEnumerator.ReturnCode.Success) {
                        eReturn = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                        return eReturn;
                    }
                } else {
                    // No properties were supplied, so the code checks whether the time sheet
                    // object has any fields that would require them.
                    if (oDBManager == null) {
                        oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                    }
                    oDsParams = new System.Data.DataSet();
                    // The two parameters select the GENEALOGY row whose OBJECT equals the time
                    // sheet object number and whose LEVEL_NUMBER is -1. Its GENO_KEY is read into
                    // iGenoKey.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "OBJECT", Wrench_Shared.CEnumerator.DBManager.DataTypes.String, ((int)Wrench_Shared.CEnumerator.Objects.TimeSheet).ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsParams, "LEVEL_NUMBER", Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer, "-1", Wrench_Shared.CEnumerator.DBManager.DBOperators.Equal);
                    oDBManager.GetFieldValue<int>("GENEALOGY", "GENO_KEY", ref iGenoKey, oDsParams);
                    lstSQLParams = new System.Collections.Generic.List<string>();
                    lstSQLParams.Add(((int)Wrench_Shared.CEnumerator.Objects.TimeSheet).ToString());
                    lstSQLParams.Add(iGenoKey.ToString());
                    // SQL 14 is filled with the object number and iGenoKey, and FilterFields keeps
                    // the FIELD_NAME and CHAR_NAME columns. The mandatory check below runs only if
                    // this query returns at least one row.
                    oDsFields = oDBManager.GetData(Wrench_SQLBank.CSQLManager.FilterFields(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.CustomProperties, 14, lstSQLParams), "FIELD_NAME,CHAR_NAME"), false);
                    if (oDsFields != null && oDsFields.Tables.Count > 0 && oDsFields.Tables[0].Rows.Count > 0) {
                        if (oCustomProperties == null) {
                            oCustomProperties = new CCustomProperties(ref moBaton);
                        }
                        // If the mandatory check does not succeed, CustomProperties message 80 is
                        // added and validation continues with bValid set to false.
                        if (oCustomProperties.CheckMandatoryCustomProperties(iGenoKey, 0, Wrench_Shared.CEnumerator.Objects.TimeSheet, iGenoKey) != Wrench_Shared.CEnumerator.ReturnCode.Success) {
                            moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.CustomProperties, 80, null, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
                            bValid = false;
                        }
                    }
                }
                // eReturn starts as Failure, so Success is set only when no earlier check cleared
                // bValid.
                if (bValid) {
                    eReturn = Wrench_Shared.CEnumerator.ReturnCode.Success;
                }
            } catch (System.Exception ex) {
                // Any exception, including the guard's NucleusException, is reported as TimeSheet
                // message 1 with its text. eReturn then stays Failure.
                lstParams = new System.Collections.Generic.List<string>();
                lstParams.Add(ex.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.TimeSheet, 1, lstParams, 1), "", -1, -1, "", 1, null, Wrench_Shared.CEnumerator.MessageType.Error, null, Wrench_Shared.CEnumerator.ReturnCode.Failure, null);
            } finally {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.Exit);
                oDiagnostics = null;
                lstParams = null;
                oDBManager = null;
                oCustomProperties = null;
                oDsFields = null;
                oRow = null;
                oDsInputProperties = null;
                oDsParams = null;
                lstSQLParams = null;
            }
            return eReturn;
        }
    }
}
