/*
 * Attaches files to a submittal and moves a submittal through its submit and complete steps. Each
 * method takes a DataSet whose INPUT_MAIN table holds SUBMITTAL_ID in row 0, checks the set's
 * shape, runs its own validator, and then writes through SQL built by CSQLManager and run by
 * CDBManager. AttachSubmittalFiles walks INPUT_SUBMITTAL_FILES_ADD. For each row it saves the file
 * through CDocument when a FILE_URL is given, inserts a SUBMITTAL_DET row, and writes the file id
 * back into the input table, while failed saves are gathered into PROCESS_DETAILS. SubmitSubmittal
 * and CompleteSubmittal set status 1 or 2 with user and time columns through statement 1002, then
 * look up SUBMITTAL_REF_NO and log the operation. Every helper shares moBaton by reference, and
 * problems are reported as messages added to it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_DataContract;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CSubmittal
    {
        /// <summary>
        /// To attach submittal files.
        /// </summary>
        /// <param name="oDsInput">Data set having input variables and tables.</param>
        /// <returns>Success - returns 1;  Invalid inputs - returns 0;  Others - returns -1</returns>
        public CEnumerator.ReturnCode AttachSubmittalFiles(DataSet oDsInput)
        {
            //declarations
            CEnumerator.ReturnCode oResult = CEnumerator.ReturnCode.UnKnownError;
            // Created before the try block so the finally block can always log method exit,
            // including after the early returns.
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CTools oTools = null;
            CDocument oDocument = null;
            DataSet oDsFileId = null;
            DataSet oDsParameters = null;
            DataTable oProcessDetails;
            DataRow oRow = null;
            List<string> oParameters = null;
            List<string> oSQL = null;

            int iSubmittalId = 0;
            // A value of -1 means no file id is known; it is what SUBMITTAL_DET receives for a row
            // with no FILE_URL or when no FILE_ID comes back.
            int iSubmittalFileId = -1;
            int iIsEncrypted = -1;
            int iOrderId = 0;
            string sFileName = string.Empty;
            string sSourceLocation = string.Empty;
            int iCounter = 0;
            // Numbers the PROCESS_DETAILS rows starting at 1, and only advances when a failed file
            // save is recorded.
            int iRowCount = 1;
            // Cleared by any failed file save, which later turns an overall Success into Warning.
            bool blFileSaved = true;

            try
            {
                //logging
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                //input validation
                if (oDsInput == null || oDsInput.Tables.Count < 2 ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 2), string.Empty,
                        -1, -1, string.Empty);
                    // oResult is still UnKnownError here, so a badly shaped input returns
                    // UnKnownError with message 2 and touches nothing.
                    return oResult;
                }

                // Only an Error result from the validator stops the method; any other return code
                // lets processing go on.
                if (ValidateAttachSubmittalFiles(oDsInput) == CEnumerator.ReturnCode.Error)
                {
                    return oResult;
                }

                //fetch inputs
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString(), out iSubmittalId);
                // ORDER_ID is optional; without the column iOrderId stays 0 and that 0 becomes the
                // OBJECT_ID of every saved file.
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("ORDER_ID"))
                {
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"].ToString(), out iOrderId);
                }

                //tools
                oTools = new CTools(ref moBaton);

                //create process details
                oProcessDetails = new DataTable();
                // Collects one row per failed file save; it is copied into the input DataSet only
                // after the loop.
                oProcessDetails = oTools.CreateTableProcessDetails();

                oDocument = new CDocument(ref moBaton);
                iRowCount = 1;

                // The shape check above does not name this table; if it is absent the indexer
                // returns null, and the resulting exception is reported by the catch block as
                // message 1.
                for (iCounter = 0; iCounter < oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"].Rows.Count; iCounter++)
                {
                    // Reset for each row so a file id from the previous row is never inserted or
                    // written back for this one.
                    iSubmittalFileId = -1;
                    // Used only as the source label on PROCESS_DETAILS rows.
                    sSourceLocation = "Attach submittal files";

                    //to save the file
                    if (oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"].Rows[iCounter]["FILE_URL"].ToString().Length > 0)
                    {
                        sFileName = oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"].Rows[iCounter]["FILE_NAME"].ToString().Trim();
                        // TryParse writes 0 when IS_ENCRYPTED does not parse, so the initial -1
                        // never reaches the file row.
                        int.TryParse(oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"].Rows[iCounter]["IS_ENCRYPTED"].ToString(), out iIsEncrypted);

                        oDsFileId = new DataSet();
                        // A fresh schema set per row keeps INPUT_MAIN to the single row added
                        // below, so ManageFile never sees files from earlier rows.
                        oDsFileId = oDocument.GetSchemaManageFile();

                        oRow = oDsFileId.Tables["INPUT_MAIN"].NewRow();
                        // PROCESS_ID, OPERATION_ID, DOC_TYPE and OBJECT_TYPE are fixed values
                        // passed as they stand; only the file name, URL, source location,
                        // encryption flag and order id vary.
                        oRow["PROCESS_ID"] = 1;
                        oRow["FILE_NAME"] = sFileName;
                        oRow["FILE_URL"] = oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"].Rows[iCounter]["FILE_URL"].ToString();
                        oRow["SOURCE_LOCATION"] = oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"].Rows[iCounter]["SOURCE_LOCATION"].ToString();
                        oRow["IS_ENCRYPTED"] = iIsEncrypted;
                        oRow["OPERATION_ID"] = -1;
                        oRow["DOC_TYPE"] = 37;
                        oRow["OBJECT_ID"] = iOrderId;
                        oRow["OBJECT_TYPE"] = 5;
                        oDsFileId.Tables["INPUT_MAIN"].Rows.Add(oRow);

                        //saving attachments
                        if (oDocument.ManageFile(ref oDsFileId) != CEnumerator.ReturnCode.Success)
                        {
                            //continue with next file save
                            oTools.FillProcessDetails(oProcessDetails, iRowCount, sSourceLocation,
                                CEnumerator.Objects.Submittal, iSubmittalId, sFileName,
                                CEnumerator.ReturnCode.Error, moBaton.Messages[moBaton.Messages.Count - 1].ToString(), -1,
                                CEnumerator.ErrorType.Error);
                            // The failure row above takes its text from the newest message in
                            // moBaton, which is read right after ManageFile returns.
                            blFileSaved = false;

                            iRowCount++;

                            // Skips the insert, the replication request and the write-back, so
                            // this input row gets no SUBMITTAL_DET row and its SUBMITTAL_FILE_ID
                            // cell is left unset.
                            continue;
                        }

                        // ManageFile receives the set by ref, and the new FILE_ID is read from the
                        // first row of its first table; if no row comes back the id stays -1.
                        if (oDsFileId != null && oDsFileId.Tables.Count > 0 && oDsFileId.Tables[0].Rows.Count > 0)
                        {
                            int.TryParse(oDsFileId.Tables[0].Rows[0]["FILE_ID"].ToString(), out iSubmittalFileId);
                        }
                    }

                    //insert submittal file
                    oSQL = new List<string>();
                    // A new parameter set for each row, so the statement built below carries only
                    // this row's values.
                    oDsParameters = new DataSet();
                    CSQLManager.MakeParm(ref oDsParameters, "SUBMITTAL_ID", CEnumerator.DBManager.DataTypes.Int,
                        iSubmittalId.ToString());
                    CSQLManager.MakeParm(ref oDsParameters, "SUBMITTAL_FILE_ID", CEnumerator.DBManager.DataTypes.Int,
                        iSubmittalFileId.ToString());
                    CSQLManager.MakeParm(ref oDsParameters, "REMARKS", CEnumerator.DBManager.DataTypes.String,
                        oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"].Rows[iCounter]["REMARKS"].ToString());
                    CSQLManager.MakeParm(ref oDsParameters, "UPLOADED_BY", CEnumerator.DBManager.DataTypes.String,
                        moBaton.msLoginName);
                    CSQLManager.MakeParm(ref oDsParameters, "UPLOADED_ON", CEnumerator.DBManager.DataTypes.Date,
                        oTools.GetDate());
                    CSQLManager.MakeParm(ref oDsParameters, "SUBMITTAL_DOC_TYPE_ID", CEnumerator.DBManager.DataTypes.Int,
                        oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"].Rows[iCounter]["SUBMITTAL_DOC_TYPE_ID"].ToString());

                    // The six parameters are turned into one statement through the "SUBMITTAL_DET"
                    // key and run on their own CDBManager instance.
                    oSQL.Add(CSQLManager.GetSQL("SUBMITTAL_DET", oDsParameters));

                    // A failed insert ends the whole loop with UnKnownError, or with Success if an
                    // earlier row got through. Rows and files handled in earlier iterations are
                    // not undone here, and collected process details are not copied into the
                    // input.
                    if (new CDBManager(ref moBaton).ExecuteSQL(oSQL) != CEnumerator.ReturnCode.Success)
                    {
                        return oResult;
                    }

                    //to create auto replication request
                    if (iSubmittalFileId > 0)
                    {
                        oDocument.CreateAutoReplicationRequest(iSubmittalFileId);
                    }

                    //to update INPUT_SUBMITTAL_FILES_ADD table
                    if (!oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"].Columns.Contains("SUBMITTAL_FILE_ID"))
                    {
                        oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"].Columns.Add("SUBMITTAL_FILE_ID", typeof(int));
                    }
                    oDsInput.Tables["INPUT_SUBMITTAL_FILES_ADD"].Rows[iCounter]["SUBMITTAL_FILE_ID"] = iSubmittalFileId;

                    // Set after each fully processed row, so the result stays UnKnownError only
                    // when no row got this far, such as with an empty table or when every file
                    // save failed.
                    oResult = CEnumerator.ReturnCode.Success;
                }

                // For example, with three rows where the second file fails, rows one and three set
                // Success, blFileSaved is false, and the result becomes Warning. If all three fail
                // the result stays UnKnownError, but the failures are still copied below.
                if (!blFileSaved && oResult == CEnumerator.ReturnCode.Success)
                {
                    oResult = CEnumerator.ReturnCode.Warning;
                }

                if (oProcessDetails != null && oProcessDetails.Rows.Count > 0)
                {
                    // Merge appends to a PROCESS_DETAILS table the caller already supplied;
                    // otherwise the collected table is renamed and added as it is.
                    if (oDsInput.Tables.Contains("PROCESS_DETAILS"))
                    {
                        oDsInput.Tables["PROCESS_DETAILS"].Merge(oProcessDetails);
                    }
                    else
                    {
                        oProcessDetails.TableName = "PROCESS_DETAILS";
                        oDsInput.Tables.Add(oProcessDetails);
                    }
                    // Commits every pending change in the input set, including the written-back
                    // SUBMITTAL_FILE_ID values, so those rows no longer show as added or modified.
                    oDsInput.AcceptChanges();
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1. oResult is not reset, so
                // an exception thrown after a successful row still returns Success.
                oParameters = new List<string>();
                oParameters.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 1, oParameters), string.Empty,
                    -1, -1, string.Empty);
            }
            finally
            {
                // Runs on every path, including the early returns inside the try block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);

                oDiagnostics = null;
                oTools = null;
                oDsFileId = null;
                oParameters = null;
                oDocument = null;
                oSQL = null;
                oDsParameters = null;
                oProcessDetails = null;
            }

            return oResult;
        }

        /// <summary>
        /// To submit submittal.
        /// </summary>
        /// <param name="oDsInput">Data set having input variables and tables.</param>
        /// <returns>Success - returns 1;  Invalid inputs - returns 0;  Others - returns -1</returns>
        public CEnumerator.ReturnCode SubmitSubmittal(DataSet oDsInput)
        {
            //declarations
            CEnumerator.ReturnCode oResult = CEnumerator.ReturnCode.UnKnownError;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CNumberGenerator oNumberGenerator = new CNumberGenerator(ref moBaton);
            CTools oTools = null;
            DataSet oDsParams = null;
            List<string> oParams = null;
            List<string> oSQLParams = null;
            List<string> oSQL = null;
            string sLogMessage = string.Empty;

            int iSubmittalId = 0;
            string sSubmittalRefNo = string.Empty;

            try
            {
                //logging
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                //input validation
                if (oDsInput == null || oDsInput.Tables.Count < 1 ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 2), string.Empty,
                        -1, -1, string.Empty);
                    return oResult;
                }

                // As in AttachSubmittalFiles, only an Error result from the validator stops the
                // method.
                if (ValidateSubmitSubmittal(oDsInput) == CEnumerator.ReturnCode.Error)
                {
                    return oResult;
                }

                //fetch inputs
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString(), out iSubmittalId);

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                //create sql parameters
                oDsParams = new DataSet();
                // Status 1 is set with the submitting user and time; both timestamps come from
                // GetDate at seconds accuracy with its flag set to true.
                CSQLManager.MakeParm(ref oDsParams, "SUBMITTAL_STATUS", CEnumerator.DBManager.DataTypes.Int,
                    1.ToString());
                CSQLManager.MakeParm(ref oDsParams, "SUBMITTED_BY", CEnumerator.DBManager.DataTypes.String,
                    moBaton.msLoginName);
                CSQLManager.MakeParm(ref oDsParams, "SUBMITTED_ON", CEnumerator.DBManager.DataTypes.Date,
                    oTools.GetDate(CEnumerator.TimeAccuracy.Seconds, true));
                CSQLManager.MakeParm(ref oDsParams, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String,
                    moBaton.msLoginName);
                CSQLManager.MakeParm(ref oDsParams, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date,
                    oTools.GetDate(CEnumerator.TimeAccuracy.Seconds, true));

                //update submittal
                oResult = CEnumerator.ReturnCode.UnKnownError;
                oSQLParams = new List<string>();
                oSQL = new List<string>();
                // The order matters for statement 1002: the SET clause built in the client time
                // zone comes first, and the submittal id comes second.
                oSQLParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams));
                oSQLParams.Add(iSubmittalId.ToString());
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Submittal, 1002,
                    oSQLParams));

                // Only an Error result aborts, returning UnKnownError; any other code from
                // ExecuteSQL is treated as success.
                if (oDBManager.ExecuteSQL(oSQL) == CEnumerator.ReturnCode.Error)
                {
                    return oResult;
                }

                // Set before logging, so a later lookup or logging problem can only downgrade the
                // result to Warning, not undo the update.
                oResult = CEnumerator.ReturnCode.Success;

                //logging
                oDsParams = new DataSet();
                // A separate CDBManager instance is used for the reference-number lookup.
                CDBManager oLookupDBManager = new CDBManager(ref moBaton);
                CSQLManager.MakeParm(ref oDsParams, "SUBMITTAL_ID", CEnumerator.DBManager.DataTypes.Int,
                    iSubmittalId.ToString());

                // Reads SUBMITTAL_REF_NO from SUBMITTAL_MST for this id into sSubmittalRefNo; if
                // the lookup fails, logging is skipped and the result stays Success.
                if (oLookupDBManager.GetFieldValue<string>("SUBMITTAL_MST", "SUBMITTAL_REF_NO",
                    ref sSubmittalRefNo, oDsParams) == CEnumerator.ReturnCode.Success)
                {
                    // For example, a reference number of S-12 gives "Submittal 'S-12' is
                    // submitted."
                    sLogMessage = "Submittal '" + sSubmittalRefNo + "' is submitted.";

                    if (LogOperation(CEnumerator.LogOperations.RecordSubmission, iSubmittalId,
                        sLogMessage) == CEnumerator.ReturnCode.Error)
                    {
                        // A failed log write leaves the status update in place and reports
                        // Warning.
                        oResult = CEnumerator.ReturnCode.Warning;
                    }
                }
            }
            catch (Exception ex)
            {
                // As in AttachSubmittalFiles, the exception text becomes message 1 and oResult is
                // not reset, so an exception after the update returns Success.
                oParams = new List<string>();
                oParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 1, oParams), string.Empty,
                    -1, -1, string.Empty);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);

                oDiagnostics = null;
                oTools = null;
                oDsParams = null;
                oParams = null;
                oSQLParams = null;
                oSQL = null;
            }

            return oResult;
        }

        /// <summary>
        /// To complete submittal.
        /// </summary>
        /// <param name="oDsInput">Data set having input variables and tables.</param>
        /// <returns>Success - returns 1;  Invalid inputs - returns 0;  Others - returns -1</returns>
        public CEnumerator.ReturnCode CompleteSubmittal(DataSet oDsInput)
        {
            //declarations
            CEnumerator.ReturnCode oResult = CEnumerator.ReturnCode.UnKnownError;
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CNumberGenerator oNumberGenerator = new CNumberGenerator(ref moBaton);
            CTools oTools = null;
            DataSet oDsParams = null;
            List<string> oParams = null;
            List<string> oSQLParams = null;
            List<string> oSQL = null;
            string sLogMessage = string.Empty;

            int iSubmittalId = 0;
            string sSubmittalRefNo = string.Empty;

            try
            {
                //logging
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                //input validation
                if (oDsInput == null || oDsInput.Tables.Count < 1 ||
                    !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 2), string.Empty,
                        -1, -1, string.Empty);
                    return oResult;
                }

                // CompleteSubmittal follows SubmitSubmittal step for step, but uses its own
                // validator, status 2, the COMPLETED_BY and COMPLETED_ON columns, and the
                // RecordUpdation log operation.
                if (ValidateCompleteSubmittal(oDsInput) == CEnumerator.ReturnCode.Error)
                {
                    return oResult;
                }

                //fetch inputs
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["SUBMITTAL_ID"].ToString(), out iSubmittalId);

                CDBManager oDBManager = new CDBManager(ref moBaton);
                oTools = new CTools(ref moBaton);

                //create sql parameters
                oDsParams = new DataSet();
                // Status 2 is set with the completing user and time, and the last-edited columns
                // are refreshed with the same kind of timestamp.
                CSQLManager.MakeParm(ref oDsParams, "SUBMITTAL_STATUS", CEnumerator.DBManager.DataTypes.Int,
                    2.ToString());
                CSQLManager.MakeParm(ref oDsParams, "COMPLETED_BY", CEnumerator.DBManager.DataTypes.String,
                            moBaton.msLoginName);
                CSQLManager.MakeParm(ref oDsParams, "COMPLETED_ON", CEnumerator.DBManager.DataTypes.Date,
                    oTools.GetDate(CEnumerator.TimeAccuracy.Seconds, true));
                CSQLManager.MakeParm(ref oDsParams, "LAST_EDITED_BY", CEnumerator.DBManager.DataTypes.String,
                    moBaton.msLoginName);
                CSQLManager.MakeParm(ref oDsParams, "LAST_EDITED_ON", CEnumerator.DBManager.DataTypes.Date,
                    oTools.GetDate(CEnumerator.TimeAccuracy.Seconds, true));

                //update submittal
                oResult = CEnumerator.ReturnCode.UnKnownError;
                oSQLParams = new List<string>();
                oSQL = new List<string>();
                // The same statement 1002 is used as in SubmitSubmittal; only the SET clause
                // differs.
                oSQLParams.Add(CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsParams));
                oSQLParams.Add(iSubmittalId.ToString());
                oSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Submittal, 1002,
                    oSQLParams));

                // Only an Error result aborts, returning UnKnownError; other codes continue to
                // Success.
                if (oDBManager.ExecuteSQL(oSQL) == CEnumerator.ReturnCode.Error)
                {
                    return oResult;
                }

                oResult = CEnumerator.ReturnCode.Success;

                //logging
                oDsParams = new DataSet();
                CDBManager oLookupDBManager = new CDBManager(ref moBaton);
                CSQLManager.MakeParm(ref oDsParams, "SUBMITTAL_ID", CEnumerator.DBManager.DataTypes.Int,
                    iSubmittalId.ToString());

                // If the reference number cannot be read, no log entry is written and Success is
                // returned.
                if (oLookupDBManager.GetFieldValue<string>("SUBMITTAL_MST", "SUBMITTAL_REF_NO",
                    ref sSubmittalRefNo, oDsParams) == CEnumerator.ReturnCode.Success)
                {
                    sLogMessage = "Submittal '" + sSubmittalRefNo + "' is completed.";

                    if (LogOperation(CEnumerator.LogOperations.RecordUpdation, iSubmittalId,
                        sLogMessage) == CEnumerator.ReturnCode.Error)
                    {
                        // A failed log write leaves the completed status in place and reports
                        // Warning.
                        oResult = CEnumerator.ReturnCode.Warning;
                    }
                }
            }
            catch (Exception ex)
            {
                oParams = new List<string>();
                oParams.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Submittal, 1, oParams), string.Empty,
                    -1, -1, string.Empty);
            }
            finally
            {
                // Runs on every path, including the early returns and the catch block.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);

                oDiagnostics = null;
                oTools = null;
                oDsParams = null;
                oParams = null;
                oSQLParams = null;
                oSQL = null;
            }

            return oResult;
        }
    }
}
