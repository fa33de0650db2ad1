/*
 * Runs resource loading in bulk, one process at a time, and handles the resource distribution
 * details of a booking. ManageResourceloadingBulk splits the request by PROCESS_ID and calls
 * ManageResourceLoading for each process. It writes a status and a message back onto every row
 * and, when a bulk operation id is supplied, reports totals, progress and a final status through
 * UpdateBulkOperation. For distribution details, GetSchemaManageResDistributionDetails describes
 * the expected input. ManageResDistributionDetails first runs
 * ValidateManageResDistributionDetails, which in turn runs the structural
 * ValidateDataManageResDistributionDetails before any database checks. It then sends one batch of
 * SQL chosen by the booking's mode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_Utilities;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using System.Web;

namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        /// <summary>
        /// Returns the ReturnCode of the last ManageResourceLoading call. Per-row outcomes are
        /// recorded in roDsInput itself, in the _PROCESS_STATUS_ and _NUCLEUS_ERROR_MESSAGE_
        /// columns of INPUT_MAIN. The combined outcome goes only to the bulk operation record.
        /// </summary>
        public CEnumerator.ReturnCode ManageResourceloadingBulk(DataSet roDsInput)
        {
            CUtility oClsUtility = new CUtility(ref moBaton);
            CDiagnostics oClsDiagnostics = new CDiagnostics(ref moBaton);
            CTools oClsTools;

            // Starts as GSBError, so a failed input check, or an exception before any row is
            // processed, returns an error.
            CEnumerator.ReturnCode oRetVal = CEnumerator.ReturnCode.GSBError;
            DataSet oDsInput;
            string sErrMessage = string.Empty;
            int nRowCount = 0;
            int nProcessID = 0;
            DataTable oDtProcessDetails = null;
            DataSet oDsBulkOperation = null;
            DataRow oNewRow = null;
            DataRow[] oDrErrorProcess;
            int nProcessStatus = -5;
            // Stays -1 unless INPUT_MAIN carries BULK_OPERATION_ID. The per-row progress updates
            // and the final status update run only when this is greater than zero.
            int nBulkOperationId = -1;


            try
            {
                // Write Diagnostic Log
                oClsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Validate Main Collection Input
                if (roDsInput == null || !roDsInput.Tables.Contains("INPUT_MAIN") || roDsInput.Tables["INPUT_MAIN"].Rows.Count <= 0 || !roDsInput.Tables["INPUT_MAIN"].Columns.Contains("PROCESS_ID"))
                {
                    // Nothing is processed when INPUT_MAIN is missing, empty or lacks PROCESS_ID;
                    // only this message is recorded.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 2));
                    oRetVal = CEnumerator.ReturnCode.GSBError;
                }
                else
                {
                    oClsTools = new CTools(ref moBaton);

                    // Validate Sub Collection

                    if (!roDsInput.Tables.Contains("PROCESS_DETAILS"))
                    {
                        // Gives the merge of per-process PROCESS_DETAILS further down a target
                        // table in roDsInput. The empty DataTable made on the line before is
                        // replaced at once by the one CreateTableProcessDetails returns.
                        oDtProcessDetails = new DataTable();
                        oDtProcessDetails = oClsTools.CreateTableProcessDetails();

                        roDsInput.Tables.Add(oDtProcessDetails);
                    }

                    // Start Process Here

                    nRowCount = roDsInput.Tables["INPUT_MAIN"].Rows.Count;

                    // The id is read from the first row only and applies to the whole batch.
                    if (roDsInput.Tables["INPUT_MAIN"].Columns.Contains("BULK_OPERATION_ID"))
                    {
                        // If the value does not parse, TryParse leaves 0. The TOTAL_COUNT update
                        // below is still sent, but all later progress and status updates are
                        // skipped.
                        int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[0]["BULK_OPERATION_ID"].ToString(), out nBulkOperationId);

                        oDsBulkOperation = new DataSet();
                        // A fresh schema is fetched for every update, so each call sends a single
                        // row holding only the column being reported plus the ids.
                        oDsBulkOperation = oClsUtility.GetSchemaBulkOperation(); // Since DataType check failed, first create schema and then proceed

                        oNewRow = oDsBulkOperation.Tables["INPUT_MAIN"].NewRow();
                        oNewRow["PROCESS_ID"] = 1; //For Debug purpose
                        oNewRow["BULK_OPERATION_ID"] = nBulkOperationId;
                        // Total is the number of INPUT_MAIN rows before processing starts, e.g. 5
                        // for a five-process request.
                        oNewRow["TOTAL_COUNT"] = nRowCount;
                        oDsBulkOperation.Tables["INPUT_MAIN"].Rows.Add(oNewRow);

                        oClsUtility.UpdateBulkOperation(oDsBulkOperation);
                    }
                    // nRowCount is fixed before the loop. The merges below may add rows to
                    // INPUT_MAIN, but only the rows present at the start are walked.
                    for (int nCount = 0; nCount < nRowCount; nCount++)
                    {
                        DataSet oTempData = new DataSet();

                        // A PROCESS_ID that does not parse becomes 0, and 0 is then used to pick
                        // the single-process data.
                        int.TryParse(roDsInput.Tables["INPUT_MAIN"].Rows[nCount]["PROCESS_ID"].ToString(), out nProcessID);

                        // Get Single Row Input Data
                        oTempData = oClsTools.GetSingleProcessInputData<DataSet>(nProcessID, roDsInput, true);

                        if (nBulkOperationId > 0)
                        {
                            // Progress is reported after each process whatever its outcome, so a
                            // failed row still advances the count.
                            oRetVal = ManageResourceLoading(oTempData);

                            oDsBulkOperation = new DataSet();
                            oDsBulkOperation = oClsUtility.GetSchemaBulkOperation(); // Since DataType check failed, first create schema and then proceed

                            oNewRow = oDsBulkOperation.Tables["INPUT_MAIN"].NewRow();
                            oNewRow["PROCESS_ID"] = 1; //For Debug purpose
                            oNewRow["BULK_OPERATION_ID"] = nBulkOperationId;
                            // One-based progress: after the third row is handled, PROCESS_COUNT is
                            // 3, so with TOTAL_COUNT 5 the record reads 3 of 5.
                            oNewRow["PROCESS_COUNT"] = nCount + 1;
                            oDsBulkOperation.Tables["INPUT_MAIN"].Rows.Add(oNewRow);

                            oClsUtility.UpdateBulkOperation(oDsBulkOperation);
                        }
                        else
                            oRetVal = ManageResourceLoading(oTempData);

                        // Cleared on every pass so the previous process's message cannot carry
                        // into this one.
                        sErrMessage = string.Empty;
                        // ManageMessage fills sErrMessage by reference with the messages for this
                        // PROCESS_ID.
                        oClsTools.ManageMessage(nProcessID, ref sErrMessage); //function to insert message in Collection to be displayed at Calling side
                        if (!oTempData.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                        {
                            // The column is created as a string, yet the status written into it is
                            // the integer value of the enum. The Select further down compares it
                            // against an integer.
                            oTempData.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(string));
                        }

                        // Only the first INPUT_MAIN row of the single-process data receives the
                        // status and message.
                        oTempData.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] = (int)oRetVal;

                        if (!oTempData.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                        {
                            oTempData.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));
                        }

                        oTempData.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = sErrMessage;

                        // Merge details with Global Table
                        roDsInput.Tables["INPUT_MAIN"].Merge(oTempData.Tables["INPUT_MAIN"]);

                        if (oTempData.Tables.Contains("PROCESS_DETAILS"))
                        {
                            roDsInput.Tables["PROCESS_DETAILS"].Merge(oTempData.Tables["PROCESS_DETAILS"]);
                        }
                    }

                    oDrErrorProcess = null;
                    // Collects every INPUT_MAIN row whose recorded status differs from GSBSuccess.
                    oDrErrorProcess = roDsInput.Tables["INPUT_MAIN"].Select("_PROCESS_STATUS_ <> " + (int)CEnumerator.ReturnCode.GSBSuccess);

                    if (oDrErrorProcess.Length > 0)
                    {
                        // Every row failing gives GSBError, some failing gives Warning, none
                        // failing gives GSBSuccess. For example, 5 rows with 2 failures yields
                        // Warning.
                        if (oDrErrorProcess.Length == roDsInput.Tables["INPUT_MAIN"].Rows.Count)
                            nProcessStatus = (int)CEnumerator.ReturnCode.GSBError;
                        else
                            nProcessStatus = (int)CEnumerator.ReturnCode.Warning;
                    }
                    else
                        nProcessStatus = (int)CEnumerator.ReturnCode.GSBSuccess;

                    if (nBulkOperationId > 0)
                    {
                        oDsBulkOperation = new DataSet();
                        oDsBulkOperation = oClsUtility.GetSchemaBulkOperation(); // Since DataType check failed, first create schema and then proceed

                        oNewRow = oDsBulkOperation.Tables["INPUT_MAIN"].NewRow();
                        oNewRow["PROCESS_ID"] = 1; //For Debug purpose
                        oNewRow["BULK_OPERATION_ID"] = nBulkOperationId;
                        // The combined status goes only to the bulk operation record; the method
                        // still returns the last row's code.
                        oNewRow["PROCESS_STATUS"] = nProcessStatus;
                        oDsBulkOperation.Tables["INPUT_MAIN"].Rows.Add(oNewRow);

                        oClsUtility.UpdateBulkOperation(oDsBulkOperation);
                    }

                }// End if Main Collection Validation
            }
            catch (Exception ex)
            {
                // Only the exception text is recorded. oRetVal keeps whatever it held when the
                // exception was thrown.
                moBaton.Messages.Add(ex.Message);
            }
            finally
            {
                // Runs on every path, so each entry log is paired with an exit log.
                oClsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oClsDiagnostics = null;
                oClsTools = null;
                oDtProcessDetails = null;
                oDsBulkOperation = null;
                oNewRow = null;
                oDrErrorProcess = null;
                oClsUtility = null;
            }
            return oRetVal;
        }

        /// <summary>
        /// Builds an empty input layout with two tables. INPUT_MAIN holds PROCESS_ID and
        /// BOOKING_ID. INPUT_DISTRIBUTION_DETAILS holds PROCESS_ID, SL_NO, DISTRIBUTION_DATE,
        /// BUDGETED_DURATION and FORECAST_DURATION, with the types passed to AddInputDataColumn.
        /// </summary>
        public DataSet GetSchemaManageResDistributionDetails()
        {
            CDiagnostics oClsDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = null;
            DataTable oDTable = null;

            try
            {
                // Write Diagnostic Log
                oClsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oClsTools = new CTools(ref moBaton);

                oDsSchema = new DataSet();

                // Input Main Start

                oDTable = new DataTable();
                oDTable.TableName = "INPUT_MAIN";

                // INPUT_MAIN columns are added with both trailing flags false, unlike most detail
                // columns, which pass true for the first flag.
                oClsTools.AddInputDataColumn(ref oDTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTNUMBER, false, false);
                oClsTools.AddInputDataColumn(ref oDTable, "BOOKING_ID", CEnumerator.DBManager.DataTypes.INTNUMBER, false, false);

                oDsSchema.Tables.Add(oDTable);
                // Input Main End

                // Input Distribution Details Start

                oDTable = new DataTable();
                oDTable.TableName = "INPUT_DISTRIBUTION_DETAILS";

                oClsTools.AddInputDataColumn(ref oDTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTNUMBER, false, false);
                oClsTools.AddInputDataColumn(ref oDTable, "SL_NO", CEnumerator.DBManager.DataTypes.INTNUMBER, true, false);
                oClsTools.AddInputDataColumn(ref oDTable, "DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.DATETIME, true, false);
                oClsTools.AddInputDataColumn(ref oDTable, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.DECIMALNUMBER, true, false);
                oClsTools.AddInputDataColumn(ref oDTable, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.DECIMALNUMBER, true, false);

                oDsSchema.Tables.Add(oDTable);
                // Input Distribution Details End
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oClsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oClsDiagnostics = null;
                oDTable = null;
            }
            return oDsSchema;
        }

        /// <summary>
        /// Structural check of the distribution input: table count, then each table checked by
        /// ValidateInputDataTable against its column lists. It returns GSBError when either table
        /// check fails.
        /// </summary>
        private CEnumerator.ReturnCode ValidateDataManageResDistributionDetails(DataSet oDsInput)
        {
            CDiagnostics oClsDiagnostics = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode oRetVal = CEnumerator.ReturnCode.Success;
            string sTableName = string.Empty, sAllowNullColumns = string.Empty, sPrimaryKeyColumns = string.Empty; ;
            List<CMessage> oMessages = null;
            List<string> messages = null;

            bool isMainTableValidationDone = false, isDetailsTableValidationDone = false;

            try
            {
                // Write Diagnostic Log
                oClsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Validate Main Collection Input

                if (oDsInput != null)
                {
                    // Two tables, INPUT_MAIN and INPUT_DISTRIBUTION_DETAILS, are expected. With
                    // fewer, only the message is recorded and the method returns without running
                    // the table checks.
                    if (oDsInput.Tables.Count < 2)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.MISCELLANEOUS, 36));
                        return oRetVal;
                    }

                    // Messages from both table checks gather here and are moved to moBaton in the
                    // finally block, so they reach the caller on every path.
                    oMessages = new List<CMessage>();

                    CTools oClsTools = new CTools(ref moBaton);

                    sTableName = "INPUT_MAIN";
                    sAllowNullColumns = "PROCESS_ID,BOOKING_ID";
                    sPrimaryKeyColumns = "PROCESS_ID,BOOKING_ID";

                    // Checks INPUT_MAIN against its null and key column lists; the result is kept
                    // and looked at only after the details table has been checked too.
                    isMainTableValidationDone = oClsTools.ValidateInputDataTable(CEnumerator.Modules.WRELAPSEDTIME, ref oMessages, ref oDsInput, sTableName, sAllowNullColumns, sPrimaryKeyColumns, null);

                    sTableName = "INPUT_DISTRIBUTION_DETAILS";
                    sAllowNullColumns = "PROCESS_ID,SL_NO,DISTRIBUTION_DATE,BUDGETED_DURATION,FORECAST_DURATION";
                    sPrimaryKeyColumns = "PROCESS_ID,SL_NO,DISTRIBUTION_DATE";
                    // The details table is checked with PROCESS_ID, SL_NO and DISTRIBUTION_DATE as
                    // its key columns, without the final argument given for INPUT_MAIN. Both
                    // tables are always checked, so messages for both are reported together.
                    isDetailsTableValidationDone = oClsTools.ValidateInputDataTable(CEnumerator.Modules.WRELAPSEDTIME, ref oMessages, ref oDsInput, sTableName, sAllowNullColumns, sPrimaryKeyColumns);

                    // Either table failing turns the result into GSBError; otherwise it stays at
                    // its initial value.
                    if (!isMainTableValidationDone || !isDetailsTableValidationDone)
                        oRetVal = CEnumerator.ReturnCode.GSBError;
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 2));
                }
                return oRetVal;
            }
            catch (Exception ex)
            {
                messages = new List<string>();
                messages.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 1, messages));
                return CEnumerator.ReturnCode.GSBError;
            }
            finally
            {
                // Adds the collected messages after any exception message, since the catch block
                // runs before finally.
                if (oMessages != null && oMessages.Count > 0)
                    moBaton.Messages.AddRange(oMessages);

                oClsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oClsDiagnostics = null;
                oMessages = null;
                sAllowNullColumns = null;
                messages = null;
            }
        }

        /// <summary>
        /// Full validation before saving distribution details. It checks input shape and then the
        /// structural rules, looks up the booking's task and durations, and then checks the booking
        /// resource flag. It compares the detail durations against the booking and finally checks
        /// security. rc stays GSBError on every early return and becomes Success only when all
        /// checks pass.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageResDistributionDetails(DataSet oDsInput)
        {
            CDiagnostics clsDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager clsDBManager = null;
            CSecurity clsSecurity = new CSecurity(ref moBaton);

            CEnumerator.ReturnCode rc = CEnumerator.ReturnCode.GSBError;

            List<string> sData = null;
            List<string> sParameters = null;
            DataSet dsResult = null;
            DataSet dsParam = null;

            int nBookingID = -1;
            int nTaskID = -1;
            int nBookResource = -1;

            decimal nBudget = 0;
            decimal nForecast = 0;
            decimal nActual = 0;
            object oMaxBuget = 0;
            object oMaxForecast = 0;

            try
            {
                // Write Diagnostic Log
                clsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                clsDBManager = new CDBManager(ref moBaton);

                // The exception thrown here is caught below and recorded wrapped in message 1.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 2));
                }

                // Only GSBError stops here; any other result from the structural check continues.
                if (ValidateDataManageResDistributionDetails(oDsInput) == CEnumerator.ReturnCode.GSBError)
                    return rc;

                // Validation for BOOKING_ID Start

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_ID"].ToString(), out nBookingID);

                if (nBookingID > 0)
                {
                    dsResult = new DataSet();
                    sParameters = new List<string>();

                    sParameters.Add(nBookingID.ToString());
                    // SQL 269 fetches TASK_ID and the actual, budgeted and forecast durations for
                    // the booking. If no row comes back, nTaskID stays -1 and the three durations
                    // stay 0.
                    dsResult = clsDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 269, sParameters));

                    if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(dsResult.Tables[0].Rows[0]["TASK_ID"].ToString(), out nTaskID);
                        decimal.TryParse(dsResult.Tables[0].Rows[0]["ACTUAL_DURATION"].ToString(), out nActual);
                        decimal.TryParse(dsResult.Tables[0].Rows[0]["BUDGETED_DURATION"].ToString(), out nBudget);
                        decimal.TryParse(dsResult.Tables[0].Rows[0]["FORECAST_DURATION"].ToString(), out nForecast);
                    }

                    dsParam = new DataSet();
                    CSQLManager.MakeParm(ref dsParam, "TASK_ID", CEnumerator.DBManager.DataTypes.INTNUMBER, nTaskID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                    // Reads BOOK_RESOURCE from WBS_DETAILS for the task. Only a value of 0
                    // rejects; if nothing is read, nBookResource stays -1 and the check passes.
                    clsDBManager.GetFieldValue("WBS_DETAILS", "BOOK_RESOURCE", ref nBookResource, dsParam);

                    if (nBookResource == 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 388));
                        return rc;
                    }

                    // MAX over every detail row; Compute returns DBNull when the table has no rows
                    // or the column holds only nulls, and the check is then skipped.
                    oMaxBuget = oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Compute("MAX(BUDGETED_DURATION)", "");

                    if (oMaxBuget != DBNull.Value)
                    {
                        // The booking budget must be at least the largest single-row budget. With
                        // a budget of 40 and a row of 45, message 167 is added and validation
                        // fails; a row of 40 passes.
                        if (nBudget < (decimal)oMaxBuget)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRELAPSEDTIME, 167));
                            return rc;
                        }
                    }

                    oMaxForecast = oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Compute("MAX(FORECAST_DURATION)", "");

                    // Forecast is checked only when some row has a positive forecast, so all-null
                    // or all-zero forecasts are not compared.
                    if (oMaxForecast != DBNull.Value && (decimal)oMaxForecast > 0)
                    {
                        // Remaining forecast is forecast minus actual. With forecast 30 and actual
                        // 12 the remaining 18 is compared, so a largest row of 20 gives message
                        // 168 and 18 passes.
                        if ((nForecast - nActual) < (decimal)oMaxForecast)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRELAPSEDTIME, 168));
                            return rc;
                        }
                    }

                }
                else
                {
                    // A BOOKING_ID of zero, negative or unparsable stops validation here with
                    // message 2.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRELAPSEDTIME, 2));
                    return rc;
                }

                // Validation for BOOKING_ID Start End

                if (clsSecurity.CheckSecurity(CEnumerator.Objects.Task, nTaskID, CEnumerator.Task.Security.ApplyBaseline, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allow)
                    return rc;

                rc = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                sData = new List<string>();
                sData.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 1, sData));
            }
            finally
            {
                clsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                clsDiagnostics = null;
                clsSecurity = null;
                dsResult = null;
                sParameters = null;
                clsDBManager = null;
                sData = null;
            }

            return rc;
        }

        /// <summary>
        /// Saves distribution rows for one booking. After validation it reads BOOKING_MODE with SQL
        /// 271 and builds a batch of statements: mode 0 targets the group booking distribution
        /// table and mode 1 the resource one. The whole batch goes to ExecuteSQL in one call.
        /// </summary>
        public CEnumerator.ReturnCode ManageResDistributionDetails(DataSet oDsInput)
        {
            CDiagnostics clsDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager clsDBManager = null;

            CEnumerator.ReturnCode oRetVal = CEnumerator.ReturnCode.GSBError;
            List<string> sData = null;
            List<string> oSqlCollection = null;
            List<string> sParameters = null;
            DataSet oDsResult = null;
            DataSet oDsParam = null;
            int nBookingID = -1;
            int nBookingMode = -1;
            int nDistributionId = -1;
            String sTableName = String.Empty;

            string sSqlResult = string.Empty;
            string sMessage = string.Empty;
            string sTempMessages = string.Empty;



            try
            {
                // Write Diagnostic Log
                clsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                clsDBManager = new CDBManager(ref moBaton);

                if (ValidateManageResDistributionDetails(oDsInput) == CEnumerator.ReturnCode.GSBError)
                    return oRetVal;

                // Validation for BOOKING_ID Start

                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BOOKING_ID"].ToString(), out nBookingID);

                if (nBookingID > 0)
                {
                    oDsResult = new DataSet();
                    sParameters = new List<string>();

                    sParameters.Add(nBookingID.ToString());
                    oDsResult = clsDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 271, sParameters));

                    if (oDsResult != null && oDsResult.Tables.Count > 0 && oDsResult.Tables[0].Rows.Count > 0)
                    {
                        // With no row returned, nBookingMode stays -1, so neither branch below
                        // adds a statement and ExecuteSQL receives an empty list.
                        int.TryParse(oDsResult.Tables[0].Rows[0]["BOOKING_MODE"].ToString(), out nBookingMode);
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 2));
                    return oRetVal;
                }

                // Validation for BOOKING_ID Start End

                oSqlCollection = new List<string>();

                if (nBookingMode == 0)
                {
                    sParameters = new List<string>();
                    sParameters.Add(nBookingID.ToString());
                    // SQL 2056 for the booking is queued first, so it runs ahead of the per-row
                    // statements in the batch.
                    oSqlCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 2056, sParameters));

                    if (oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows.Count > 0)
                    {
                        for (int i = 0; i < oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows.Count; i++)
                        {
                            // One new id is taken per detail row before the batch runs. Ids drawn
                            // here stay consumed even if ExecuteSQL later fails.
                            nDistributionId = GetNextId(CEnumerator.WorkBreakdownStructure.Identifiers.GroupDistributionID, 1);

                            oDsParam = new DataSet();
                            CSQLManager.MakeParm(ref oDsParam, "GROUP_DISTRIBUTION_ID", CEnumerator.DBManager.DataTypes.INTNUMBER, nDistributionId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsParam, "WBS_TASK_GROUP_BOOKING_ID", CEnumerator.DBManager.DataTypes.INTNUMBER, nBookingID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsParam, "SL_NO", CEnumerator.DBManager.DataTypes.INTNUMBER, oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["SL_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsParam, "DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["DISTRIBUTION_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsParam, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.DECIMALNUMBER, oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);

                            // A null forecast leaves the FORECAST_DURATION parameter out entirely,
                            // so the built statement does not set that column.
                            if (oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["FORECAST_DURATION"] != DBNull.Value)
                            {
                                CSQLManager.MakeParm(ref oDsParam, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.DECIMALNUMBER, oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["FORECAST_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            }

                            // Builds a statement for WBS_TASK_GROUP_BOOKING_DISTRIBUTION from the
                            // parameter set of this row.
                            oSqlCollection.Add(CSQLManager.GetSQL("WBS_TASK_GROUP_BOOKING_DISTRIBUTION", oDsParam));
                        }
                    }
                }
                else if (nBookingMode == 1)
                {
                    sParameters = new List<string>();
                    sParameters.Add(nBookingID.ToString());
                    // Resource-mode counterpart of the group branch: SQL 2057 is queued first,
                    // then one statement per detail row.
                    oSqlCollection.Add(CSQLManager.GetSQL(CEnumerator.Modules.WORKBREAKDOWNSTRUCTURE, 2057, sParameters));

                    if (oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows.Count > 0)
                    {
                        for (int i = 0; i < oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows.Count; i++)
                        {
                            // The resource branch draws its ids from the same GroupDistributionID
                            // identifier as the group branch.
                            nDistributionId = GetNextId(CEnumerator.WorkBreakdownStructure.Identifiers.GroupDistributionID, 1);

                            oDsParam = new DataSet();
                            CSQLManager.MakeParm(ref oDsParam, "RESOURCE_DISTRIBUTION_ID", CEnumerator.DBManager.DataTypes.INTNUMBER, nDistributionId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsParam, "WBS_TASK_RESOURCE_BOOKING_ID", CEnumerator.DBManager.DataTypes.INTNUMBER, nBookingID.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsParam, "SL_NO", CEnumerator.DBManager.DataTypes.INTNUMBER, oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["SL_NO"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsParam, "DISTRIBUTION_DATE", CEnumerator.DBManager.DataTypes.DATETIME, oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["DISTRIBUTION_DATE"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref oDsParam, "BUDGETED_DURATION", CEnumerator.DBManager.DataTypes.DECIMALNUMBER, oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["BUDGETED_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);

                            if (oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["FORECAST_DURATION"] != DBNull.Value)
                            {
                                CSQLManager.MakeParm(ref oDsParam, "FORECAST_DURATION", CEnumerator.DBManager.DataTypes.DECIMALNUMBER, oDsInput.Tables["INPUT_DISTRIBUTION_DETAILS"].Rows[i]["FORECAST_DURATION"].ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            }

                            // Builds a statement for WBS_TASK_RESOURCE_BOOKING_DISTRIBUTION from
                            // the parameter set of this row.
                            oSqlCollection.Add(CSQLManager.GetSQL("WBS_TASK_RESOURCE_BOOKING_DISTRIBUTION", oDsParam));
                        }
                    }
                }

                // Execute Queries
                if (clsDBManager.ExecuteSQL(oSqlCollection) != CEnumerator.ReturnCode.Success)
                    return oRetVal;

                oRetVal = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                sData = new List<string>();
                sData.Add(ex.Message);
                // Exceptions are recorded under the WRELAPSEDTIME module here, while the
                // validators use WORKBREAKDOWNSTRUCTURE.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRELAPSEDTIME, 1, sData));
            }
            finally
            {
                clsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                clsDiagnostics = null;
                clsDBManager = null;
                oDsResult = null;
                // Clears only this method's reference; the caller's DataSet is untouched.
                oDsInput = null;
                oDsParam = null;
                oSqlCollection = null;
                sParameters = null;
                sData = null;
            }

            return oRetVal;
        }

        /// <summary>
        /// Builds a layout with just INPUT_MAIN, holding PROCESS_ID and BOOKING_ID keyed on
        /// PROCESS_ID. It uses the AddInputDataColumn overload without the two extra flags.
        /// </summary>
        public DataSet GetSchemaBetaDistributeResDetails()
        {
            CDiagnostics clsDiagnostics = new CDiagnostics(ref moBaton);
            DataSet oDsSchema = null;
            DataTable oDTable = null;

            try
            {
                // Write Diagnostic Log
                clsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oClsTools = new CTools(ref moBaton);

                oDsSchema = new DataSet();

                //Input Main Start
                oDTable = new DataTable();
                oDTable.TableName = "INPUT_MAIN";

                oClsTools.AddInputDataColumn(ref oDTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.INTNUMBER);
                oClsTools.AddInputDataColumn(ref oDTable, "BOOKING_ID", CEnumerator.DBManager.DataTypes.INTNUMBER);

                oDsSchema.Tables.Add(oDTable);
                oDsSchema.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oDsSchema.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                clsDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                clsDiagnostics = null;
                oDTable = null;
            }
            return oDsSchema;
        }
    }
}
