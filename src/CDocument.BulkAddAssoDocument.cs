/*
 * Holds three request handlers on the document class and two schema helpers. GetTemplateFile
 * checks that a requested file is a template, copies it through CopyDocument and returns the copy
 * as a list. LinkParentCorresponceReferenceNumber collects the distinct document numbers linked to
 * a correspondence workorder and writes them back as one comma-separated string.
 * BulkAddAssoDocument runs AddAssoDocument once per INPUT_MAIN row, gathers each run's status,
 * messages and attachment identifiers into the input DataSet, and reports progress to a bulk
 * operation record when one is given. The two schema helpers extend single-item schemas with a
 * BULK_OPERATION_ID column so callers can build input for the bulk path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region GetTemplateFile

        /// <summary>
        /// Returns an empty DataResponse on every failure path, so callers must read
        /// moBaton.Messages to tell failure from success. DataList is only filled when the file is
        /// a template and CopyDocument succeeds.
        /// </summary>
        public Wrench_DataContract.Utilities.DataResponse GetTemplateFile(Wrench_DataContract.Utilities.DataRequest dataRequest)

        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);

            Wrench_Utilities.CDBManager oDBManager = null;
            // Stays -1 when the request carries no usable FILE_ID property, and that -1 is then
            // passed into the query filter unchanged.
            long lFileId = -1;
            DataSet oDsFileInfo = null;
            DataRow oDrFileInfo = null;
            Wrench_DataContract.Utilities.DataResponse oResponse = new Wrench_DataContract.Utilities.DataResponse();
            int iDocType = -1;
            DataSet oDsTemplateFile = null;
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            List<string> sErrorParameters = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
                oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
                // A null request ends the call here with a message and a Failure process status,
                // before any database work is done.
                if (dataRequest == null)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Utilities, (int)Wrench_Shared.CEnumerator.ERROR_CODES.DataRequestObjectNullError));
                    moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.Failure;
                    return oResponse;
                }
                else
                {
                    // Scans every property without stopping at the first match, so if FILE_ID
                    // appears more than once the last one with a long value wins. The name check
                    // ignores case.
                    for (int i = 0; i < dataRequest.objectProperties.Count; i++)
                    {
                        if (dataRequest.objectProperties[i].PROPERTY is string &&
                            dataRequest.objectProperties[i].PROPERTY.ToUpper() == "FILE_ID" &&
                             dataRequest.objectProperties[i].PROPERTY_VALUE is long)
                        {
                            lFileId = dataRequest.objectProperties[i].PROPERTY_VALUE;
                        }
                    }

                    // Builds a one-parameter filter on FILE_ID that GetFieldValue below turns into
                    // the selection for the FILE_INDEX lookup.
                    oDsTemplateFile = new DataSet();
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oDsTemplateFile, "FILE_ID",
                            Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer,
                            lFileId.ToString(), Wrench_Shared.CEnumerator.DBManager.DBOperators.AND);

                    // Get the doc type for the selected file
                    if ((int)oDBManager.GetFieldValue<int>("FILE_INDEX", "DOC_TYPE", ref iDocType, oDsTemplateFile) == (int)Wrench_Shared.CEnumerator.ReturnCode.Failure)
                    {
                        // Adds a no-rows message when the DOC_TYPE lookup fails but leaves
                        // ProcessStatus unchanged, unlike the other error branches.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.DBInterface, (int)Wrench_Shared.CEnumerator.ERROR_CODES.SQLSelectNoRows));
                        return oResponse;
                    }
                    // Only template documents may be copied here; any other type, including the -1
                    // left when the lookup found nothing, goes to the error branch.
                    if (iDocType == (Int32)Wrench_Shared.CEnumerator.DocType.TEMPLATE)
                    {
                        oDsFileInfo = new DataSet();
                        // GetSchemaCopyDocument supplies the expected table layout, so the row
                        // below only has to fill the two key columns.
                        oDsFileInfo = GetSchemaCopyDocument();

                        oDrFileInfo = oDsFileInfo.Tables["INPUT_MAIN"].NewRow();
                        // PROCESS_ID 1 ties this single row to one copy run; FILE_ID names the
                        // template to copy.
                        oDrFileInfo["PROCESS_ID"] = 1;
                        oDrFileInfo["FILE_ID"] = lFileId;
                        oDsFileInfo.Tables["INPUT_MAIN"].Rows.Add(oDrFileInfo);

                        // CopyDocument takes the DataSet by reference and may fill or replace it.
                        // The list sent back is built from whatever the DataSet holds after the
                        // copy.
                        if (CopyDocument(ref oDsFileInfo) == Wrench_Shared.CEnumerator.ReturnCode.Success)
                        {
                            oResponse.DataList = oTools.DataSetToList(oDsFileInfo);
                        }
                    }
                    else
                    {
                        // Reached when the file exists but is not a template; the caller gets an
                        // empty response with a Failure status.
                        moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Utilities, (int)Wrench_Shared.CEnumerator.ERROR_CODES.ErrorRetrieveData));
                        moBaton.Messages.ProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.Failure;
                        return oResponse;
                    }
                }
            }

            catch (Exception oException)
            {
                // Any exception is turned into an Unknown-error message carrying the exception
                // text, and the response built so far is returned.
                sErrorParameters = new List<string>();
                sErrorParameters.Add(oException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Utilities,
                                    (int)Wrench_Shared.CEnumerator.ERROR_CODES.Unknown, sErrorParameters));
            }
            finally
            {
                // The exit diagnosis runs on every path, including the early returns inside the
                // try block.
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);
                oDiagnostics = null;
                oDBManager = null;
                sErrorParameters = null;
                oDsFileInfo = null;
                oDrFileInfo = null;
                oDsFileInfo = null;
                sFilePath = null;
            }
            return oResponse;
        }
        #endregion

        #region LinkParentCorresponceReferenceNumber

        /// <param name="iCorrId">Correspondence workorder id</param>
        public Wrench_Shared.CEnumerator.ReturnCode LinkParentCorresponceReferenceNumber(Int32 iCorrId)
        {
            // Returns Success when the update runs or when there is nothing to write, and Failure
            // on a bad id, a failed update or an exception.
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode oRetVal = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            List<string> sErrorParameters = null;
            List<string> sParameters = null;
            DataSet oDSResult = null;
            Wrench_Utilities.CDBManager oDBManager = new Wrench_Utilities.CDBManager(ref moBaton);
            string sRefNumbers = string.Empty;
            List<string> sUniqueDocNoList = null;
            string sRefNumbersSqlString = string.Empty;
            DataSet oStmtDs = null;

            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);

                // If passed correspondence workorder id is invalid, return.
                if (iCorrId <= 0)
                {
                    // A zero or negative id returns Failure without adding any message.
                    return oRetVal;
                }

                // Get the documents against correspondence workorder
                sParameters = new List<string>();
                sParameters.Add(iCorrId.ToString());
                oDSResult = new DataSet();
                // The workorder id is the only parameter of the query that lists the documents
                // attached to the correspondence.
                oDSResult = oDBManager.GetData(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Utilities, (int)Wrench_Shared.CEnumerator.QUERIES.GetCorrespondenceDocWorkorderList, sParameters), false);
                // With no rows sRefNumbers stays empty, the update below is skipped, and the
                // method still ends with Success.
                if (oDSResult != null && oDSResult.Tables.Count > 0 && oDSResult.Tables[0].Rows.Count > 0)
                {
                    // Construct the ref number list from distinct list of doc no
                    sUniqueDocNoList = new List<string>();
                    // Distinct removes repeated DOC_NO values. A null DOC_NO is kept once and
                    // becomes an empty entry in the joined string.
                    sUniqueDocNoList = (from x in oDSResult.Tables[0].AsEnumerable()
                                        select x.Field<string>("DOC_NO")).Distinct().ToList();
                    if (sUniqueDocNoList != null && sUniqueDocNoList.Count > 0)
                    {
                        // For example, documents A1, B2, A1 give "A1,B2".
                        sRefNumbers = String.Join(",", sUniqueDocNoList);

                        // If the string is too long it does not fit into the sql string. Therefore cut it at 1024 char and add "..." at the end!
                        if (sRefNumbers.Length >= 1024)
                        {
                            // Keeps the first 1020 characters and appends "...", so the stored
                            // value is at most 1023 characters. A 1500-character list becomes 1020
                            // characters plus "...". A list of exactly 1024 characters is also
                            // cut.
                            sRefNumbers = sRefNumbers.Substring(0, 1020);
                            sRefNumbers += "...";
                        }
                    }
                }

                if (!string.IsNullOrEmpty(sRefNumbers))
                {
                    // Create the SetStatement for the string
                    oStmtDs = new DataSet();
                    // The value is passed as a ClobString so the SQL manager formats it as a large
                    // text value in the SET clause.
                    Wrench_SQLBank.CSQLManager.MakeParm(ref oStmtDs, "PARENT_CORRESPONDENCE_REF_NUMBERS",
                                                        Wrench_Shared.CEnumerator.DBManager.DataTypes.ClobString, sRefNumbers, Wrench_Shared.CEnumerator.DBManager.DBOperators.AND);
                    // The client time zone is passed because GetSetStatement takes it for
                    // formatting values; the result is a ready SET fragment.
                    sRefNumbersSqlString = Wrench_SQLBank.CSQLManager.GetSetStatement(moBaton.clientTimeZone, oStmtDs);

                    // Now update the correspondence table with this string
                    sParameters = new List<string>();
                    // Parameter order matters for the query template: the SET fragment comes
                    // first, then the correspondence id.
                    sParameters.Add(sRefNumbersSqlString);
                    sParameters.Add(iCorrId.ToString());
                    if (oDBManager.ExecuteSQL(Wrench_SQLBank.CSQLManager.GetSQL(Wrench_Shared.CEnumerator.Modules.Utilities, (int)Wrench_Shared.CEnumerator.QUERIES.UpdateCorrespondenceParentReferenceNumber, sParameters))
                        != Wrench_Shared.CEnumerator.ReturnCode.Success)
                    {
                        oRetVal = Wrench_Shared.CEnumerator.ReturnCode.Failure;
                        return oRetVal;
                    }
                }

                // Also reached when no document numbers were found, so Success does not mean a row
                // was updated.
                oRetVal = Wrench_Shared.CEnumerator.ReturnCode.Success;

            }
            catch (Exception oException)
            {
                // An exception leaves oRetVal at its initial Failure value and records the
                // exception text as an Unknown-error message.
                sErrorParameters = new List<string>();
                sErrorParameters.Add(oException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Utilities,
                                    (int)Wrench_Shared.CEnumerator.ERROR_CODES.Unknown, sErrorParameters));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);
                oDiagnostics = null;
                sErrorParameters = null;
            }

            return oRetVal;
        }

        #endregion



        #region BulkAddAssoDocument

        /// <summary>
        /// Each INPUT_MAIN row is one independent AddAssoDocument call keyed by its PROCESS_ID.
        /// Results are written back onto the input rows, so the caller reads per-row outcomes from
        /// oDsInput after the call. Success is returned only when every row's status equals 1.
        /// </summary>
        public Wrench_Shared.CEnumerator.ReturnCode BulkAddAssoDocument(DataSet oDsInput)
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            Wrench_Shared.CEnumerator.ReturnCode oRetVal = Wrench_Shared.CEnumerator.ReturnCode.Failure;
            List<string> sErrorParameters = null;
            string sNucleusErrorMessage = string.Empty;
            int iProcessId = -1;
            DataSet oIterationDS = new DataSet();
            Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);
            // Used only to read and update the bulk operation record that tracks total, progress
            // and final status.
            CUtility oUtility = new CUtility(ref moBaton);
            DataSet oBulkOperationDS = new DataSet();
            DataTable oTableProcessDetails = null;
            DataRow oDataRow = null;
            DataRow[] oDataRowArry;
            // Holds the overall outcome written to the bulk record once the loop ends; -5 is only
            // its starting value before the loop sets it.
            int iGlobalProcessStatus = -5;
            // Stays -1 when no BULK_OPERATION_ID column exists or its value does not parse, and
            // every bulk record update is then skipped.
            int iBulkOperationID = -1;
            int iTotalProcess = -1;
            DataRow[] oAssoDocIdDataRows = null;
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
                // A null DataSet, one with no tables, or an empty INPUT_MAIN returns Failure with
                // a DataSet-null message.
                if (oDsInput == null || oDsInput.Tables.Count == 0 || oDsInput.Tables["INPUT_MAIN"].Rows.Count == 0)
                {
                    moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Utilities, (int)Wrench_Shared.CEnumerator.ERROR_CODES.DataSetNullError));
                    return oRetVal;
                }
                else
                {
                    // The status and message columns are added up front so every row can carry its
                    // own result after the loop.
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                    {
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", Type.GetType("System.Int32"));
                    }
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                    {
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", Type.GetType("System.String"));
                    }

                    oTools = new Wrench_Utilities.CTools(ref moBaton);

                    // Initialize the Global process detail Table
                    if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                    {
                        // PROCESS_DETAILS gathers the detail rows merged in from each iteration;
                        // it is created only when the caller did not supply it.
                        oTableProcessDetails = new DataTable();
                        oTableProcessDetails = oTools.CreateTableProcessDetails();

                        oDsInput.Tables.Add(oTableProcessDetails);
                    }
                    // Captured before the loop and sent as the bulk record's TOTAL_COUNT.
                    iTotalProcess = oDsInput.Tables["INPUT_MAIN"].Rows.Count;

                    if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BULK_OPERATION_ID"))
                    {
                        // Only the first row's BULK_OPERATION_ID is read; the whole batch is
                        // reported under that one id.
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BULK_OPERATION_ID"].ToString(), out iBulkOperationID);

                        // Records the total count first so the progress counts sent during the
                        // loop can be read against it.
                        if (iBulkOperationID > 0)
                        {
                            oBulkOperationDS = new DataSet();
                            oBulkOperationDS = oUtility.GetSchemaBulkOperation();
                            oDataRow = oBulkOperationDS.Tables["INPUT_MAIN"].NewRow();
                            oDataRow["PROCESS_ID"] = 1;
                            oDataRow["BULK_OPERATION_ID"] = iBulkOperationID;
                            oDataRow["TOTAL_COUNT"] = iTotalProcess;

                            oBulkOperationDS.Tables["INPUT_MAIN"].Rows.Add(oDataRow);
                            oUtility.UpdateBulkOperation(oBulkOperationDS);
                        }
                    }

                    // ### LOOP STARTS [FOR EACH ROW IN "INPUT_MAIN" TABLE] ###
                    for (int iProcessIndex = 0; iProcessIndex < oDsInput.Tables["INPUT_MAIN"].Rows.Count; iProcessIndex++)
                    {
                        // A PROCESS_ID that does not parse leaves iProcessId at 0, and that 0 is
                        // used for the extraction below.
                        int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[iProcessIndex]["PROCESS_ID"].ToString(), out iProcessId);

                        // Extracts only the rows belonging to this PROCESS_ID into a separate
                        // DataSet, so AddAssoDocument works on one item at a time.
                        oIterationDS = oTools.GetSingleProcessInputData<DataSet>(iProcessId, oDsInput, true);
                        // oRetVal is overwritten on every pass; after the loop it still holds the
                        // last row's result unless the all-success check changes it.
                        oRetVal = AddAssoDocument(oIterationDS);

                        if (iBulkOperationID > 0)
                        {
                            oBulkOperationDS = new DataSet();
                            oBulkOperationDS = oUtility.GetSchemaBulkOperation();
                            oDataRow = oBulkOperationDS.Tables["INPUT_MAIN"].NewRow();
                            oDataRow["PROCESS_ID"] = 1;
                            oDataRow["BULK_OPERATION_ID"] = iBulkOperationID;
                            // Reports how many rows have been handled so far; after the third row
                            // the count sent is 3.
                            oDataRow["PROCESS_COUNT"] = (iProcessIndex + 1);

                            oBulkOperationDS.Tables["INPUT_MAIN"].Rows.Add(oDataRow);
                            oUtility.UpdateBulkOperation(oBulkOperationDS);
                        }
                        sNucleusErrorMessage = string.Empty;
                        // Gathers the messages raised for this process id into one string, which
                        // is stored with the row below.
                        oTools.ManageMessage(iProcessId, ref sNucleusErrorMessage);

                        // Add error data to global iterations DS for logging

                        oDsInput.Tables["INPUT_MAIN"].Rows[iProcessIndex]["_PROCESS_STATUS_"] = ((int)oRetVal);
                        // Status and message are written onto the caller's row at the same index
                        // the loop is reading.
                        oDsInput.Tables["INPUT_MAIN"].Rows[iProcessIndex]["_NUCLEUS_ERROR_MESSAGE_"] = sNucleusErrorMessage;

                        oIterationDS.AcceptChanges();

                        // Clearing the messages keeps one row's errors from being attached to the
                        // next row by ManageMessage.
                        moBaton.Messages.Clear();
                        // Copies identifiers produced by AddAssoDocument back onto the caller's
                        // attachment rows so the caller can see which file and association each
                        // attachment received.
                        if (oDsInput.Tables.Contains("INPUT_DOC_ATTACHMENTS"))
                        {
                            if (!oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Columns.Contains("DOC_ID_ASSO"))
                            {
                                oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Columns.Add("DOC_ID_ASSO", typeof(int));
                            }
                            if (!oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Columns.Contains("ASSO_ID"))
                            {
                                oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Columns.Add("ASSO_ID", typeof(int));
                            }
                            // The caller's rows for this process are matched to the iteration's
                            // rows by position. This relies on both tables holding the same rows
                            // in the same order; fewer iteration rows would throw and end the
                            // whole batch in the catch block.
                            oAssoDocIdDataRows = oDsInput.Tables["INPUT_DOC_ATTACHMENTS"].Select("PROCESS_ID = " + iProcessId);
                            if (oAssoDocIdDataRows != null && oAssoDocIdDataRows.Length > 0)
                            {
                                for (int iCtr = 0; iCtr < oAssoDocIdDataRows.Length; iCtr++)
                                {
                                    // FILE_ID is copied unconditionally, while DOC_ID_ASSO and
                                    // ASSO_ID are copied only when the iteration table has those
                                    // columns.
                                    oAssoDocIdDataRows[iCtr]["FILE_ID"] = oIterationDS.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iCtr]["FILE_ID"];
                                    if (oIterationDS.Tables["INPUT_DOC_ATTACHMENTS"].Columns.Contains("DOC_ID_ASSO"))
                                    {
                                        oAssoDocIdDataRows[iCtr]["DOC_ID_ASSO"] = oIterationDS.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iCtr]["DOC_ID_ASSO"];

                                    }
                                    if (oIterationDS.Tables["INPUT_DOC_ATTACHMENTS"].Columns.Contains("ASSO_ID"))
                                    {
                                        oAssoDocIdDataRows[iCtr]["ASSO_ID"] = oIterationDS.Tables["INPUT_DOC_ATTACHMENTS"].Rows[iCtr]["ASSO_ID"];
                                    }
                                }
                            }
                        }
                        // The iteration's own INPUT_MAIN also gets the status and message, so the
                        // merge below carries them along with any values AddAssoDocument changed.
                        if (!oIterationDS.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                        {
                            oIterationDS.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", Type.GetType("System.String"));
                        }
                        oIterationDS.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] = ((int)oRetVal);
                        if (!oIterationDS.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                        {
                            oIterationDS.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", Type.GetType("System.String"));
                        }
                        oIterationDS.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = sNucleusErrorMessage;
                        //Merge data from each iteration to global process flat
                        oDsInput.Tables["INPUT_MAIN"].Merge(oIterationDS.Tables["INPUT_MAIN"]);
                        // Detail rows from each run are added to the shared PROCESS_DETAILS table
                        // created or supplied before the loop.
                        if (oIterationDS.Tables.Contains("PROCESS_DETAILS"))
                        {
                            oDsInput.Tables["PROCESS_DETAILS"].Merge(oIterationDS.Tables["PROCESS_DETAILS"]);
                        }

                    } // ### LOOP ENDS
                    oDataRowArry = null;
                    // Selects the rows whose status is not Success to pick the overall outcome.
                    oDataRowArry = oDsInput.Tables["INPUT_MAIN"].Select("_PROCESS_STATUS_ <> " + ((int)Wrench_Shared.CEnumerator.ReturnCode.Success).ToString());

                    if (oDataRowArry.Length > 0)
                    {
                        // All rows failing gives bulkOperationfailed; some failing gives partial
                        // success. For example, 2 failures out of 5 rows is partial, and 5 out of
                        // 5 is failed.
                        if (oDataRowArry.Length == oDsInput.Tables["INPUT_MAIN"].Rows.Count)
                        {
                            iGlobalProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.bulkOperationfailed;
                        }
                        else
                        {
                            iGlobalProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.BulkOperationPartialSuccess;
                        }
                    }
                    else
                    {
                        iGlobalProcessStatus = (int)Wrench_Shared.CEnumerator.ReturnCode.Success;
                    }

                    // Writes the overall status as the bulk record's final state, only when a bulk
                    // id was found.
                    if (iBulkOperationID > 0)
                    {
                        oBulkOperationDS = new DataSet();
                        oBulkOperationDS = oUtility.GetSchemaBulkOperation();
                        oDataRow = oBulkOperationDS.Tables["INPUT_MAIN"].NewRow();
                        oDataRow["PROCESS_ID"] = 1;
                        oDataRow["BULK_OPERATION_ID"] = iBulkOperationID;
                        oDataRow["PROCESS_STATUS"] = iGlobalProcessStatus;//Global Process Loop end status
                        oBulkOperationDS.Tables["INPUT_MAIN"].Rows.Add(oDataRow);
                        oUtility.UpdateBulkOperation(oBulkOperationDS);
                    }

                    // Compares every row's status with 1; when all match, the method returns
                    // Success, and otherwise it keeps the last row's result.
                    if (oDsInput.Tables["INPUT_MAIN"].Select("_PROCESS_STATUS_ = 1").Length == oDsInput.Tables["INPUT_MAIN"].Rows.Count)
                    {
                        oRetVal = Wrench_Shared.CEnumerator.ReturnCode.Success;
                    }
                }
            }
            catch (Exception oException)
            {
                // An exception at any point, including one thrown inside the loop, ends the batch
                // with Failure, and the rows not yet handled are left without a status.
                oRetVal = Wrench_Shared.CEnumerator.ReturnCode.Failure;

                sErrorParameters = new List<string>();
                sErrorParameters.Add(oException.Message);
                moBaton.Messages.Add(Wrench_MessageBank.CMsgManager.GetMessage(Wrench_Shared.CEnumerator.Modules.Utilities,
                                    (int)Wrench_Shared.CEnumerator.ERROR_CODES.Unknown, sErrorParameters));
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);
                oDiagnostics = null;
                oIterationDS = null;
                oTools = null;
                sNucleusErrorMessage = string.Empty;
                sErrorParameters = null;
                oUtility = null;
                oDataRow = null;
                oBulkOperationDS = null;
                oDataRowArry = null;
                oAssoDocIdDataRows = null;
            }

            return oRetVal;

        }

        /// <summary>
        /// Takes the single add schema and adds an Int32 BULK_OPERATION_ID column to INPUT_MAIN
        /// when it is missing; this is the column BulkAddAssoDocument reads. There is no catch
        /// block, so exceptions reach the caller after the exit diagnosis runs.
        /// </summary>
        public DataSet GetschemaBulkAddAssoDocument()
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            DataSet oDsSchemaGetObjectFile = new DataSet();
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                // When the base schema comes back null or with no tables, it is returned as is,
                // without the extra column.
                oDsSchemaGetObjectFile = GetSchemaAddAssoDocument();
                if (oDsSchemaGetObjectFile != null && oDsSchemaGetObjectFile.Tables.Count > 0)
                {
                    if (!oDsSchemaGetObjectFile.Tables["INPUT_MAIN"].Columns.Contains("BULK_OPERATION_ID"))
                    {
                        oDsSchemaGetObjectFile.Tables["INPUT_MAIN"].Columns.Add("BULK_OPERATION_ID", typeof(Int32));
                        // AcceptChanges commits the schema change so the returned DataSet starts
                        // with no pending changes.
                        oDsSchemaGetObjectFile.AcceptChanges();
                    }
                }

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);
                oDiagnostics = null;
            }
            return oDsSchemaGetObjectFile;
        }

        /// <summary>
        /// Same extension as the add schema, applied to the replace schema so bulk replace input
        /// can carry a BULK_OPERATION_ID.
        /// </summary>
        public DataSet GetschemaBulkReplace()
        {
            Wrench_Utilities.CDiagnostics oDiagnostics = new Wrench_Utilities.CDiagnostics(ref moBaton);
            DataSet oDsSchemaGetObjectFile = new DataSet();
            try
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodEntry);
                Wrench_Utilities.CTools oTools = new Wrench_Utilities.CTools(ref moBaton);

                // Column is added only when INPUT_MAIN lacks it, so calling this again on an
                // extended schema adds nothing.
                oDsSchemaGetObjectFile = GetSchemaReplace();
                if (oDsSchemaGetObjectFile != null && oDsSchemaGetObjectFile.Tables.Count > 0)
                {
                    if (!oDsSchemaGetObjectFile.Tables["INPUT_MAIN"].Columns.Contains("BULK_OPERATION_ID"))
                    {
                        oDsSchemaGetObjectFile.Tables["INPUT_MAIN"].Columns.Add("BULK_OPERATION_ID", typeof(Int32));
                        oDsSchemaGetObjectFile.AcceptChanges();
                    }
                }

            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(Wrench_Shared.CEnumerator.DiagnosisTrigger.MethodExit);
                oDiagnostics = null;
            }
            return oDsSchemaGetObjectFile;
        }
        #endregion
    }
}
