/*
 * Bulk-imports timesheet entries. BulkImport checks the caller's INPUT_MAIN table through
 * ValidateDataBulkImport, then handles it one PROCESS_ID at a time: for each row it builds a
 * one-row DataSet from the CreateTimeSheet schema plus that process's custom properties, and
 * passes it to CreateTimeSheet. After each row it writes the result code and any messages back
 * into the caller's INPUT_MAIN, so the input DataSet also serves as the per-row result report.
 * When the first row carries a positive BULK_OPERATION_ID, progress is pushed through
 * CUtility.UpdateBulkOperation in three stages: the total count before the loop, the processed
 * count after each row, and an overall status at the end. GetSchemaBulkOperation gives callers the
 * expected input shape, and ValidateDataBulkUpdate holds the column rules for an update variant.
 * Every method reports through the shared moBaton, which carries diagnostics and the messages
 * callers read.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Wrench_Shared;
using Wrench_Utilities;
using Wrench_MessageBank;
using Wrench_SQLBank;

namespace PelvaNix
{
    public partial class CTimeSheet
    {
        #region "Private members"


        #endregion
        #region "public members"

        #region "For Bulk Operation"
      
        /// <summary>
        /// Builds an empty input DataSet for BulkImport with two tables: INPUT_MAIN, with one
        /// timesheet entry per PROCESS_ID, and TIME_SHEET_CUSTOM_PROPERTY, with any number of
        /// property rows tied to a process by PROCESS_ID. The INPUT_MAIN columns match the list
        /// that ValidateDataBulkImport requires, so a DataSet filled from this schema passes the
        /// column check. Only PROCESS_ID and TL_DATE must hold values. There is no catch block, so
        /// an exception from CTools reaches the caller after the exit diagnosis is logged.
        /// </summary>
        public DataSet GetSchemaBulkOperation()
        {
            //Create diagnosis object
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);

            CTools oTools = null;
            DataSet oDsSchema = null;
            DataTable oDtSchema = null;

            try
            {
                // The Entry trace is paired with the Exit trace in the finally block, so the exit
                // is logged even when building a column throws.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                //Create object for CTools
                oTools = new CTools(ref moBaton);


                //Create new dataset
                oDsSchema = new DataSet();

                //Prepare the input schema - Main details
                oDtSchema = new DataTable();
                oDtSchema.TableName = "INPUT_MAIN";
                // PROCESS_ID is the key used to split the input per row in BulkImport, so it is
                // added first and with the extra flags that the other main columns leave at their
                // defaults.
                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDtSchema, "TL_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "TL_DATE", CEnumerator.DBManager.DataTypes.DateTime);
                oTools.AddInputDataColumn(ref oDtSchema, "ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "DISCIPLINE_CODE", CEnumerator.DBManager.DataTypes.NVarChar);
                oTools.AddInputDataColumn(ref oDtSchema, "SUB_ACTIVITY_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "REMARKS", CEnumerator.DBManager.DataTypes.NVarChar);
                oTools.AddInputDataColumn(ref oDtSchema, "START_TIME", CEnumerator.DBManager.DataTypes.DateTime);
                oTools.AddInputDataColumn(ref oDtSchema, "END_TIME", CEnumerator.DBManager.DataTypes.DateTime);
                oTools.AddInputDataColumn(ref oDtSchema, "DURATION", CEnumerator.DBManager.DataTypes.NVarChar);
                oTools.AddInputDataColumn(ref oDtSchema, "TASK_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "IDOC_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "COMPLETION_PERCENT", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "TIME_ZONE_ID", CEnumerator.DBManager.DataTypes.NVarChar);
                oTools.AddInputDataColumn(ref oDtSchema, "BILLABLE", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "IS_OVERTIME", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "IS_BOOKING", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "TASK_GENO_KEY", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "DOC_INT_REV_NO", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "SUB_ACTIVITY", CEnumerator.DBManager.DataTypes.NVarChar);
                oTools.AddInputDataColumn(ref oDtSchema, "GROUP_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "GROUP_CODE", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "BULK_OPERATION_ID", CEnumerator.DBManager.DataTypes.Integer);
                oTools.AddInputDataColumn(ref oDtSchema, "LOGIN_NAME", CEnumerator.DBManager.DataTypes.NVarChar);
                oTools.AddInputDataColumn(ref oDtSchema, "BOOKING_CODE_ID", CEnumerator.DBManager.DataTypes.Integer);

                oDsSchema.Tables.Add(oDtSchema);
                // Making PROCESS_ID the primary key means a second row with the same process id is
                // rejected when it is added. It also lets DataTable.Merge in BulkImport match the
                // result row back onto its input row instead of appending a new one.
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[1] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

                //Prepare the input schema - Timesheet Custom Property
                oDtSchema = new DataTable();
                // Custom properties carry PROCESS_ID so that each one can be routed to the
                // timesheet row it belongs to. Several properties for one process are allowed
                // because this table has no primary key.
                oDtSchema.TableName = "TIME_SHEET_CUSTOM_PROPERTY";
                oTools.AddInputDataColumn(ref oDtSchema, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDtSchema, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDtSchema, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Integer, false, false);
                oTools.AddInputDataColumn(ref oDtSchema, "CHAR_FIELD", CEnumerator.DBManager.DataTypes.NVarChar, false, false);
                oTools.AddInputDataColumn(ref oDtSchema, "CHAR_VALUE", CEnumerator.DBManager.DataTypes.NVarChar);
                oTools.AddInputDataColumn(ref oDtSchema, "LOV_ID", CEnumerator.DBManager.DataTypes.Integer);

                oDsSchema.Tables.Add(oDtSchema);
                //End: Prepare the input schema
            }
            finally
            {
                //Diagnostics log
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oTools = null;
                oDtSchema = null;
            }

            // The tables were added to the DataSet, so clearing the local references in finally
            // does not affect what is returned.
            return oDsSchema;
        }
        /// <summary>
        /// Checks that the input has an INPUT_MAIN table with every column BulkImport copies, and
        /// that PROCESS_ID and TL_DATE have values. It returns Successful only when
        /// CTools.ValidateInputDataTable passes. A null input, an empty DataSet or a caught
        /// exception each add one error message to moBaton and yield UnSuccessful.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataBulkImport(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.UnSuccessful;
            string strTblsRequired = string.Empty;
            string strReqColumns = string.Empty;
            string strReqValueColumns = string.Empty;
            List<CMessage> oMsgRows = null;
            List<string> oArgList = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (oDsInput != null)
                {
                    oMsgRows = new List<CMessage>();
                    // A DataSet with no tables is reported with the base module's message rather
                    // than the book-time module's, and the method stops here.
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add
                            (
                                CMsgManager.GetMessage(CEnumerator.Modules.WBC_N_EAI_INP_BASE, 36, null),
                                "",
                                -1,
                                -1,
                                "",
                                1,
                                null,
                                CEnumerator.MessageType.Error,
                                null,
                                CEnumerator.ReturnCode.UnSuccessful
                            );
                        // Returning from inside try still runs the finally block, so the exit
                        // diagnosis is logged; oMsgRows is empty at this point and adds nothing.
                        return ReturnCode;
                    }

                    CTools oTools = new CTools(ref moBaton);

                    //Check required tables
                    strTblsRequired = "INPUT_MAIN";

                    //Check required columns for main table
                    strReqColumns =
                        "PROCESS_ID,TL_ID,TL_DATE,ACTIVITY_ID,ORDER_ID,DISCIPLINE_CODE,SUB_ACTIVITY_ID,REMARKS,START_TIME,END_TIME,DURATION,TASK_ID,IDOC_ID," +
                        "COMPLETION_PERCENT,TIME_ZONE_ID,BILLABLE,\r\n                                 IS_BOOKING,IS_OVERTIME,TASK_GENO_KEY,SYSTEM_ID,DOC_INT_REV_NO,SUB_ACTIVITY,GROUP_ID,GROUP_CODE," +
                        "BULK_OPERATION_ID,LOGIN_NAME,BOOKING_CODE_ID";

                    //Check columns which should have values
                    strReqValueColumns = "PROCESS_ID,TL_DATE";

                    // ValidateInputDataTable collects its problems in oMsgRows rather than
                    // directly in moBaton. The finally block copies them over, so the messages
                    // reach the caller whether the check passes, fails or throws.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.WBC_N_EAI_INP_BOOK_TIME, ref oMsgRows, ref oDsInput, strTblsRequired, strReqColumns, strReqValueColumns))
                    {
                        ReturnCode = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    // A null DataSet gets the book-time module's message 2; ReturnCode stays at
                    // its UnSuccessful default.
                    moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.WBC_N_EAI_INP_BOOK_TIME, 2, null),
                            "",
                            -1,
                            -1,
                            "",
                            1,
                            null,
                            CEnumerator.MessageType.Error,
                            null,
                            CEnumerator.ReturnCode.UnSuccessful
                        );
                }
            }
            catch (Exception Excep)
            {
                // The exception text is passed as the message argument, so the caller sees why
                // validation broke off; ReturnCode stays UnSuccessful.
                oArgList = new List<string>();
                oArgList.Add(Excep.Message.ToString());
                moBaton.Messages.Add
                    (CMsgManager.GetMessage(CEnumerator.Modules.WBC_N_EAI_INP_BOOK_TIME, 1, oArgList),
                    "",
                    -1,
                    -1,
                    "",
                    1,
                    null,
                    CEnumerator.MessageType.Error,
                    null,
                    CEnumerator.ReturnCode.UnSuccessful);
            }
            finally
            {
                //Add message into baton, mesage may be exist in list variable even if call any exception
                if (oMsgRows != null && oMsgRows.Count > 0)
                {
                    // This runs after the catch, so messages gathered before an exception are
                    // still published, and they follow any exception message already added.
                    moBaton.Messages.AddRange(oMsgRows);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oMsgRows = null;
                strReqColumns = null;
                oArgList = null;
            }

            return ReturnCode;
        }
        /// <summary>
        /// Imports every INPUT_MAIN row as a separate timesheet by calling CreateTimeSheet once per
        /// PROCESS_ID. Each call is independent, so a failing row does not stop later rows. An
        /// exception does stop the loop, however, and the remaining rows are not processed. On
        /// return, each processed input row carries _PROCESS_STATUS_ (its ReturnCode as int) and
        /// _NUCLEUS_ERROR_MESSAGE_ (its messages).
        /// </summary>
        public CEnumerator.ReturnCode BulkImport(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = new CDBManager(ref moBaton);
            CTools oTools = new CTools(ref moBaton);
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.UnSuccessful;
            // MyReturnCode starts at NoData so the switch can recognise the first row and take its
            // result unchanged.
            CEnumerator.ReturnCode MyReturnCode = CEnumerator.ReturnCode.NoData;

            CUtility oUtility = null;
            List<string> oArgList = null;
            DataSet odsBulk;
            DataSet odsFile;
            DataSet odsOutput;
            DataRow odrFile;
            string sWriteData = string.Empty;
            int inProcessID = 0;
            DataSet odsBulkOp = null;
            DataRow odrBulkOp = null;
            DataRow[] odrCountFilter;
            // iBulkStatus is only written when bulk tracking is active. iBulkOperationID stays -1
            // if the column is missing, and any value of 0 or below turns tracking off.
            int iBulkStatus = -5;
            int iBulkOperationID = -1;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                oUtility = new CUtility(ref moBaton);
                //Validation for input
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    // This guard runs before ValidateDataBulkImport and uses the CBE module's
                    // message. It also rejects an INPUT_MAIN with no rows, which the column
                    // validation does not check.
                    moBaton.Messages.Add
                                (
                                    CMsgManager.GetMessage(CEnumerator.Modules.WBC_N_EAI_INP_CBE, 2, null),
                                    "",
                                    -1,
                                    -1,
                                    "",
                                    1,
                                    null,
                                    CEnumerator.MessageType.Error,
                                    null,
                                    CEnumerator.ReturnCode.UnSuccessful
                                );
                    return ReturnCode;
                }

                // Validation has already put its own messages in moBaton, so only the UnSuccessful
                // code is returned here.
                if (ValidateDataBulkImport(oDsInput) != CEnumerator.ReturnCode.Successful)
                {
                    return ReturnCode;
                }

                // The CreateTimeSheet input schema is built once and copied for each row, so each
                // call starts from the same empty tables.
                odsOutput = GetSchemaCreateTimeSheet();
                // The row count is read before the loop, so rows that Merge appends to INPUT_MAIN
                // later are never iterated.
                int iRowCount = oDsInput.Tables["INPUT_MAIN"].Rows.Count;
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BULK_OPERATION_ID"))
                {
                    // The bulk operation id is read from the first row only and applies to the
                    // whole batch. A non-numeric value makes TryParse yield 0, which turns
                    // tracking off.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BULK_OPERATION_ID"].ToString(), out iBulkOperationID);
                    if (iBulkOperationID > 0)
                    {
                        odsBulkOp = new DataSet();
                        odsBulkOp = oUtility.GetSchemaBulkOperation();
                        odrBulkOp = odsBulkOp.Tables["INPUT_MAIN"].NewRow();
                        // Each progress update is a one-row request in the bulk-operation schema,
                        // with process id 1 and only the field being reported filled in; here that
                        // field is TOTAL_COUNT.
                        odrBulkOp["PROCESS_ID"] = 1;
                        odrBulkOp["BULK_OPERATION_ID"] = iBulkOperationID;
                        odrBulkOp["TOTAL_COUNT"] = iRowCount;
                        odsBulkOp.Tables["INPUT_MAIN"].Rows.Add(odrBulkOp);
                        oUtility.UpdateBulkOperation(odsBulkOp);
                    }
                }
                for (int iCounter = 0; iCounter < iRowCount; iCounter++)
                {
                    odsFile = new DataSet();
                    // A non-numeric PROCESS_ID parses to 0, and that 0 is then used as the process
                    // id for this row.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iCounter]["PROCESS_ID"].ToString(), out inProcessID);
                    // GetSingleProcessInputData is given the whole input DataSet and the process
                    // id. The code below reads Rows[0] of the INPUT_MAIN table it returns, so that
                    // table must hold at least one row for this process.
                    odsFile = oTools.GetSingleProcessInputData<DataSet>(inProcessID, oDsInput, true);
                    // Copying the template gives every row a fresh DataSet, so entries and custom
                    // properties from earlier rows never reach this CreateTimeSheet call.
                    odsBulk = odsOutput.Copy();

                    odrFile = odsBulk.Tables["INPUT_MAIN"].NewRow();
                    odrFile["PROCESS_ID"] = inProcessID;
                    // Fields are copied by name from the input row to the create row. TL_ID and
                    // BULK_OPERATION_ID are not copied, so CreateTimeSheet gets no existing line
                    // id or batch id.
                    odrFile["TL_DATE"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["TL_DATE"];
                    odrFile["ACTIVITY_ID"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["ACTIVITY_ID"];
                    odrFile["ORDER_ID"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"];
                    odrFile["DISCIPLINE_CODE"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["DISCIPLINE_CODE"];
                    odrFile["SUB_ACTIVITY_ID"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY_ID"];
                    odrFile["REMARKS"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["REMARKS"];
                    odrFile["START_TIME"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["START_TIME"];
                    odrFile["END_TIME"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["END_TIME"];
                    odrFile["DURATION"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["DURATION"];
                    odrFile["TASK_ID"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["TASK_ID"];
                    odrFile["IDOC_ID"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"];
                    odrFile["COMPLETION_PERCENT"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["COMPLETION_PERCENT"];
                    odrFile["TIME_ZONE_ID"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["TIME_ZONE_ID"];
                    odrFile["BILLABLE"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["BILLABLE"];
                    odrFile["IS_OVERTIME"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["IS_OVERTIME"];
                    odrFile["IS_BOOKING"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["IS_BOOKING"];
                    odrFile["TASK_GENO_KEY"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["TASK_GENO_KEY"];
                    odrFile["SYSTEM_ID"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["SYSTEM_ID"];
                    odrFile["DOC_INT_REV_NO"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["DOC_INT_REV_NO"];
                    odrFile["SUB_ACTIVITY"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["SUB_ACTIVITY"];
                    odrFile["GROUP_ID"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["GROUP_ID"];
                    odrFile["GROUP_CODE"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["GROUP_CODE"];
                    odrFile["LOGIN_NAME"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["LOGIN_NAME"];
                    odrFile["BOOKING_CODE_ID"] = odsFile.Tables["INPUT_MAIN"].Rows[0]["BOOKING_CODE_ID"];
                    odsBulk.Tables["INPUT_MAIN"].Rows.Add(odrFile);
                    // Only the custom properties that belong to this process are merged into the
                    // request, next to its single INPUT_MAIN row.
                    odsBulk.Tables["TIME_SHEET_CUSTOM_PROPERTY"].Merge(odsFile.Tables["TIME_SHEET_CUSTOM_PROPERTY"]);
                    // AcceptChanges marks the request rows as Unchanged before they are passed to
                    // CreateTimeSheet.
                    odsBulk.AcceptChanges();
                    // ReturnCode is overwritten on every pass, so after the loop it holds the last
                    // row's result.
                    ReturnCode = CreateTimeSheet(odsBulk);
                    if (iBulkOperationID > 0)
                    {
                        odsBulkOp = new DataSet();
                        odsBulkOp = oUtility.GetSchemaBulkOperation();
                        odrBulkOp = odsBulkOp.Tables["INPUT_MAIN"].NewRow();
                        odrBulkOp["PROCESS_ID"] = 1;
                        odrBulkOp["BULK_OPERATION_ID"] = iBulkOperationID;
                        // PROCESS_COUNT is one-based: after the first row it reports 1, and after
                        // the last row it equals the TOTAL_COUNT sent before the loop.
                        odrBulkOp["PROCESS_COUNT"] = iCounter + 1;
                        odsBulkOp.Tables["INPUT_MAIN"].Rows.Add(odrBulkOp);
                        oUtility.UpdateBulkOperation(odsBulkOp);
                    }
                    //Logic to get the main status
                    switch ((int)(MyReturnCode))
                    {
                        // The switch folds each row's result into MyReturnCode, which can only
                        // move from Successful to PartialSuccessful to UnSuccessful. For example,
                        // Successful, PartialSuccessful, Successful gives NoData to Successful,
                        // then PartialSuccessful, and it stays PartialSuccessful on the third row.
                        case (int)CEnumerator.ReturnCode.NoData:
                            //first record
                            MyReturnCode = ReturnCode;
                            break;
                        case (int)CEnumerator.ReturnCode.Successful:
                            // While the result so far is Successful, it takes the new row's result
                            // if that is Successful, UnSuccessful or PartialSuccessful; other
                            // codes leave it as it is.
                            if (ReturnCode == CEnumerator.ReturnCode.Successful || ReturnCode == CEnumerator.ReturnCode.UnSuccessful || ReturnCode == CEnumerator.ReturnCode.PartialSuccessful)
                            {
                                MyReturnCode = ReturnCode;
                            }
                            break;
                        // UnSuccessful is final; later rows cannot raise it.
                        case (int)CEnumerator.ReturnCode.UnSuccessful:
                            break;
                        case (int)CEnumerator.ReturnCode.PartialSuccessful:
                            // A partial result drops to UnSuccessful only when a later row fails
                            // outright; a successful row leaves it partial.
                            if (ReturnCode == CEnumerator.ReturnCode.UnSuccessful)
                            {
                                MyReturnCode = ReturnCode;
                            }
                            break;
                    }

                    // The buffer is reset so that ManageMessage does not receive the previous
                    // row's text, and the filled buffer is then stored for this row only.
                    sWriteData = string.Empty;
                    oTools.ManageMessage(inProcessID, ref sWriteData);

                    // The result columns are added to this row's table only when missing, so that
                    // the two values below can be written before the row is merged back.
                    if (!odsFile.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                    {
                        odsFile.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(int));
                    }
                    if (!odsFile.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                    {
                        odsFile.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));
                    }

                    // The status is stored as the ReturnCode's integer value; the count filter
                    // after the loop compares against these integers.
                    odsFile.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] = ((int)(ReturnCode));
                    odsFile.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = sWriteData;
                    odsFile.AcceptChanges();
                    // DataTable.Merge adds the two result columns to the caller's INPUT_MAIN if
                    // they are missing. With PROCESS_ID as primary key, as GetSchemaBulkOperation
                    // sets, it updates the matching input row; without a key, the row is appended.
                    oDsInput.Tables["INPUT_MAIN"].Merge(odsFile.Tables["INPUT_MAIN"]);
                    if (odsFile.Tables.Contains("PROCESS_DETAILS"))
                    {
                        // When the per-process data contains PROCESS_DETAILS, the caller's DataSet
                        // must already have a table of that name for this merge.
                        oDsInput.Tables["PROCESS_DETAILS"].Merge(odsFile.Tables["PROCESS_DETAILS"]);
                    }
                    oDsInput.AcceptChanges();
                }
                if (iBulkOperationID > 0)
                {
                    odrCountFilter = null;
                    // Rows whose _PROCESS_STATUS_ is anything other than Successful count as not
                    // successful. This includes PartialSuccessful, so a batch of partial rows
                    // counts as failed.
                    odrCountFilter = oDsInput.Tables["INPUT_MAIN"].Select("_PROCESS_STATUS_ <> " + (int)CEnumerator.ReturnCode.Successful);
                    if (odrCountFilter.Length > 0)
                    {
                        // If all rows are counted, the batch Failed; if only some are, it is
                        // partially successful; if none are, it is Success. For example, 2 of 5
                        // rows gives partial, 5 of 5 gives Failed, and 0 of 5 gives Success.
                        if (odrCountFilter.Length == oDsInput.Tables["INPUT_MAIN"].Rows.Count)
                        {
                            iBulkStatus = (int)CEnumerator.BulkOperationStatus.Failed;
                        }
                        else
                        {
                            //Some records are successful and some failed.
                            iBulkStatus = (int)CEnumerator.BulkOperationStatus.PartialySuccessfu;
                        }
                    }
                    else
                    {
                        //All are success
                        iBulkStatus = (int)CEnumerator.BulkOperationStatus.Success;
                    }
                    odsBulkOp = new DataSet();
                    odsBulkOp = oUtility.GetSchemaBulkOperation();
                    odrBulkOp = odsBulkOp.Tables["INPUT_MAIN"].NewRow();
                    odrBulkOp["PROCESS_ID"] = 1;
                    odrBulkOp["BULK_OPERATION_ID"] = iBulkOperationID;
                    // The final update sends only PROCESS_STATUS. The counts were sent earlier in
                    // their own requests.
                    odrBulkOp["PROCESS_STATUS"] = iBulkStatus;
                    odsBulkOp.Tables["INPUT_MAIN"].Rows.Add(odrBulkOp);
                    oUtility.UpdateBulkOperation(odsBulkOp);

                }
            }
            catch (Exception oEx)
            {
                // The exception is reported as an error message with its text. When it happens
                // inside the loop, the final bulk status is not sent.
                ReturnCode = CEnumerator.ReturnCode.UnSuccessful;
                oArgList = new List<string>();
                oArgList.Add(oEx.Message.ToString());
                moBaton.Messages.Add
                                (
                                    CMsgManager.GetMessage(CEnumerator.Modules.WBC_N_EAI_INP_CBE, 1, oArgList),
                                    "",
                                    -1,
                                    -1,
                                    "",
                                    1,
                                    null,
                                    CEnumerator.MessageType.Error,
                                    null,
                                    CEnumerator.ReturnCode.UnSuccessful
                                );
            }
            finally
            {
                // Exit is logged on every path, including the early validation returns inside try.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oTools = null;
                oArgList = null;
                odsBulk = null;
                odsFile = null;
                odsOutput = null;
                odrFile = null;
                odsBulkOp = null;
                odrBulkOp = null;
                odrCountFilter = null;
                oUtility = null;
            }
            // The caller receives the last processed row's result, or UnSuccessful when validation
            // failed or an exception was caught; each row's own result is in its _PROCESS_STATUS_
            // column.
            return ReturnCode;
        } 
        #endregion
        /// <summary>
        /// Runs the same checks as ValidateDataBulkImport, for an update request. The column list
        /// leaves out LOGIN_NAME, and the value rule requires PROCESS_ID and TL_ID instead of
        /// TL_DATE, since updates address an existing line by id.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataBulkUpdate(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode ReturnCode = CEnumerator.ReturnCode.UnSuccessful;
            string strTblsRequired = string.Empty;
            string strReqColumns = string.Empty;
            string strReqValueColumns = string.Empty;
            List<CMessage> oMsgRows = null;
            List<string> oArgList = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                if (oDsInput != null)
                {
                    oMsgRows = new List<CMessage>();
                    if (oDsInput.Tables.Count < 1)
                    {
                        moBaton.Messages.Add
                            (
                                CMsgManager.GetMessage(CEnumerator.Modules.WBC_N_EAI_INP_BASE, 36, null),
                                "",
                                -1,
                                -1,
                                "",
                                1,
                                null,
                                CEnumerator.MessageType.Error,
                                null,
                                CEnumerator.ReturnCode.UnSuccessful
                            );
                        return ReturnCode;
                    }

                    CTools oTools = new CTools(ref moBaton);

                    //Check required tables
                    strTblsRequired = "INPUT_MAIN";

                    //Check required columns for main table
                    strReqColumns =
                        "PROCESS_ID,TL_ID,TL_DATE,ACTIVITY_ID,ORDER_ID,DISCIPLINE_CODE,SUB_ACTIVITY_ID,REMARKS,START_TIME,END_TIME,DURATION,TASK_ID,IDOC_ID," +
                        "COMPLETION_PERCENT,TIME_ZONE_ID,BILLABLE,IS_BOOKING,IS_OVERTIME,TASK_GENO_KEY,SYSTEM_ID,DOC_INT_REV_NO,SUB_ACTIVITY,GROUP_ID,GROUP_CODE,BULK_OPERATION_ID,BOOKING_CODE_ID";

                    //Check columns which should have values
                    strReqValueColumns = "PROCESS_ID,TL_ID";

                    // The result follows ValidateInputDataTable. Its messages go to oMsgRows and
                    // are copied into moBaton in finally, whatever the outcome.
                    if (oTools.ValidateInputDataTable(CEnumerator.Modules.WBC_N_EAI_INP_BOOK_TIME, ref oMsgRows, ref oDsInput, strTblsRequired, strReqColumns, strReqValueColumns))
                    {
                        ReturnCode = CEnumerator.ReturnCode.Successful;
                    }
                }
                else
                {
                    moBaton.Messages.Add
                        (
                            CMsgManager.GetMessage(CEnumerator.Modules.WBC_N_EAI_INP_BOOK_TIME, 2, null),
                            "",
                            -1,
                            -1,
                            "",
                            1,
                            null,
                            CEnumerator.MessageType.Error,
                            null,
                            CEnumerator.ReturnCode.UnSuccessful
                        );
                }
            }
            catch (Exception Excep)
            {
                oArgList = new List<string>();
                oArgList.Add(Excep.Message.ToString());
                moBaton.Messages.Add
                    (CMsgManager.GetMessage(CEnumerator.Modules.WBC_N_EAI_INP_BOOK_TIME, 1, oArgList),
                    "",
                    -1,
                    -1,
                    "",
                    1,
                    null,
                    CEnumerator.MessageType.Error,
                    null,
                    CEnumerator.ReturnCode.UnSuccessful);
            }
            finally
            {
                //Add message into baton, mesage may be exist in list variable even if call any exception
                if (oMsgRows != null && oMsgRows.Count > 0)
                {
                    // As in the import check, collected messages are published even after an
                    // exception, so the caller sees every problem found before the break.
                    moBaton.Messages.AddRange(oMsgRows);
                }

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oMsgRows = null;
                strReqColumns = null;
                oArgList = null;
            }

            return ReturnCode;
        }
        #endregion
    }
}
