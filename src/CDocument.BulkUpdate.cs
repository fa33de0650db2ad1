/*
 * Runs a bulk update of documents and builds the input schemas that go with it.
 * GetschemaBulkUpdate joins tables from the update, add and obsolete schemas into one DataSet.
 * BulkUpdate takes that kind of DataSet and handles each INPUT_MAIN row in turn. For each row it
 * tidies the revision and sheet-size fields, builds a per-PROCESS_ID DataSet and calls
 * UpdateDocument, then may call AddDocument and AddAssoDocument. Each row's status and message are
 * written back into the input. When a BULK_OPERATION_ID column is present, the total, the progress
 * and the final outcome go to a bulk-operation record. UpdateDocumentDirtyStatus runs one SQL
 * statement keyed by the server id, and GetSchemaRevise builds a revise input table keyed on
 * PROCESS_ID.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Wrench_Shared;
using Wrench_Utilities;
using Wrench_SQLBank;
using Wrench_MessageBank;


namespace PelvaNix
{
    public partial class CDocument
    {

        /// <summary>
        /// Builds the input DataSet that BulkUpdate expects. It takes four tables from the update
        /// schema, the add schema's INPUT_MAIN renamed to INPUT_DOC_ADD and the obsolete schema's
        /// INPUT_MAIN renamed to INPUT_OBSOLETE. There is no catch, so an exception reaches the
        /// caller after the exit trace runs.
        /// </summary>
        public DataSet GetschemaBulkUpdate()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet odsInput = new DataSet();            
            DataSet odsInputEdit = new DataSet();
            DataSet odsAddDocument = new DataSet();
            DataSet odsObsolete = new DataSet();

            try
            {
                //Start Diagnosis Trace
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                CTools oTools = new CTools(ref moBaton);

                odsInputEdit = GetSchemaUpdateDocument();
                // Copy() is needed because a DataTable that already belongs to odsInputEdit cannot
                // be added to a second DataSet; adding the original would throw.
                odsInput.Tables.Add(odsInputEdit.Tables["INPUT_MAIN"].Copy());                
                odsInput.Tables.Add(odsInputEdit.Tables["INPUT_DOC_CORRESPONDENCE"].Copy());
                odsInput.Tables.Add(odsInputEdit.Tables["CORRESPONDENCE_RECIPIENTS"].Copy());
                odsInput.Tables.Add(odsInputEdit.Tables["DOCUMENT_CUSTOM_PROPERTY"].Copy());
                
                odsAddDocument = GetSchemaAddDocument();
                // The table is renamed before it is copied so it does not clash with the
                // INPUT_MAIN already in odsInput, and the next line must look it up by the new
                // name.
                odsAddDocument.Tables["INPUT_MAIN"].TableName = "INPUT_DOC_ADD";
                odsInput.Tables.Add(odsAddDocument.Tables["INPUT_DOC_ADD"].Copy());

                odsObsolete = GetSchemaObsolete();
                // Same rename-then-copy pattern as the add schema, giving the obsolete table its
                // own name inside odsInput.
                odsObsolete.Tables["INPUT_MAIN"].TableName = "INPUT_OBSOLETE";
                odsInput.Tables.Add(odsObsolete.Tables["INPUT_OBSOLETE"].Copy());
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                odsInputEdit = null;
                odsAddDocument = null;
                odsObsolete = null;
            }
            return odsInput;
        }
        /// <summary>
        /// Outcomes are reported per row: each INPUT_MAIN row gets _PROCESS_STATUS_ and
        /// _NUCLEUS_ERROR_MESSAGE_, so callers read results from oDsInput. The method returns
        /// Success when every row has status 1; otherwise it returns the value left by the last
        /// row's final call, or Fail on an exception.
        /// </summary>
        public CEnumerator.ReturnCode BulkUpdate(DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode nRt = CEnumerator.ReturnCode.Fail;
            List<string> oParms = null;
            string sMessage = string.Empty;
            int nProccessId = -1;
            DataSet odsUpdateDocument = new DataSet();
            CTools oTools = new CTools(ref moBaton);
            CUtility oUtils = new CUtility(ref moBaton);
            DataSet odsAddDocument = new DataSet();
            DataSet odsAddAssoDocument = new DataSet();
            DataRow odrAdd = null;
            DataRow[] Target = null;
            int nDocRevNo = 0;
            int nDocId = 0;
            DataSet odsDocId = null;
            DataTable Dt = null;
            DataSet odsBulkOperation = null;
            DataRow odrBulkOperations = null;
            DataRow[] pResult;
            // Holds the overall code sent as PROCESS_STATUS: -1 when every row failed, -3 for a
            // mix, 1 when all succeeded; -5 is only the starting value.
            int nTotalDocuments = -5;
            int nBulkMasterId = -1;
            int nInputCount = -1;

            try
            {
                //Start Diagnosis Trace
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);

                // Null input, no tables or an empty INPUT_MAIN returns Fail with message 2. If
                // tables exist but none is named INPUT_MAIN, the indexer yields null, the Rows
                // access throws, and the catch below records message 1.
                if (oDsInput == null || oDsInput.Tables.Count == 0 || oDsInput.Tables["INPUT_MAIN"].Rows.Count == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix_CDocument, 2), "", -1, -1, "");
                    return nRt;
                }

                //Append columns for input if not available - TOOL - Append columns for process status, message
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                {
                    // The status and message columns are added only when missing, so a
                    // caller-built schema that already has them is reused as is.
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(int));
                }
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(string));
                }

                oTools = new CTools(ref moBaton);
                //Append PROCESS_DETAILS table if table is not available in input schema
                if (!oDsInput.Tables.Contains("PROCESS_DETAILS"))
                {
                    Dt = new DataTable();
                    // PROCESS_DETAILS must exist here because the merge at the end of each row
                    // writes into it without checking.
                    Dt = oTools.CreateTableProcessDetails();
                    oDsInput.Tables.Add(Dt);                
                }


                // Taken before the loop and sent as TOTAL_COUNT, so the bulk record knows the
                // number of rows up front.
                nInputCount = oDsInput.Tables["INPUT_MAIN"].Rows.Count;

                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BULK_OPERATION_ID"))
                {
                    //Update Bulk operation details
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BULK_OPERATION_ID"].ToString(), out nBulkMasterId);
                    odsBulkOperation = new DataSet();
                    odsBulkOperation = oUtils.GetSchemaBulkOperation();

                    odrBulkOperations = odsBulkOperation.Tables["INPUT_MAIN"].NewRow();
                    // The bulk-operation DataSet carries a single row, given PROCESS_ID 1.
                    odrBulkOperations["PROCESS_ID"] = 1;
                    odrBulkOperations["BULK_OPERATION_ID"] = nBulkMasterId;
                    odrBulkOperations["TOTAL_COUNT"] = nInputCount;
                    
                    odsBulkOperation.Tables["INPUT_MAIN"].Rows.Add(odrBulkOperations);
                    
                    oUtils.UpdateBulkOperation(odsBulkOperation);
                }

                for (int nCnt = 0; nCnt < oDsInput.Tables["INPUT_MAIN"].Rows.Count; nCnt++)
                {              
                    // A PROCESS_ID that does not parse becomes 0, and that 0 is then used to slice
                    // the input and to collect messages.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["PROCESS_ID"].ToString(), out nProccessId);


                    // Revision fields are normalized before updating. DBNull.ToString() is empty,
                    // so null fields count as blank. Example: REV_NO_VALUE "B", USER_REV_NO_VALUE
                    // "B" and an empty USER_REV_NO_INDEX clear all three user revision fields. The
                    // else branch also clears them when the values differ, no series is set and
                    // USER_REV_NO_STATUS is "0".
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["USER_REV_NO_INDEX"].ToString().Length== 0 && oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["REV_NO_VALUE"].ToString() == oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["USER_REV_NO_VALUE"].ToString())
                    {
                        oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["USER_REV_NO_VALUE"] = DBNull.Value;
                        oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["USER_REV_NO_INDEX"] = DBNull.Value;
                        oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["USER_REV_SERIES_ID"] = DBNull.Value;
                    }
                    else if (oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["REV_NO_VALUE"].ToString() != oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["USER_REV_NO_VALUE"].ToString()
                       && oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["USER_REV_SERIES_ID"].ToString().Length == 0 && oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["USER_REV_NO_STATUS"].ToString().Equals("0"))
                    {
                        oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["USER_REV_NO_VALUE"] = DBNull.Value;
                        oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["USER_REV_NO_INDEX"] = DBNull.Value;
                        oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["USER_REV_SERIES_ID"] = DBNull.Value;
                    }

                    // A SHEET_SIZE of "0" or blank is sent to the update as an empty string. The
                    // same field is set back to 0 after the update and again after the merge.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["SHEET_SIZE"].ToString().Equals("0") || oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["SHEET_SIZE"].ToString().Length == 0)
                    {
                        oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["SHEET_SIZE"] = string.Empty;
                    }

                    // Builds the DataSet passed to UpdateDocument for this row's PROCESS_ID; it is
                    // later merged back into oDsInput.
                    odsUpdateDocument = oTools.GetSingleProcessInputData<DataSet>(nProccessId, oDsInput, true);

                    // Both branches call UpdateDocument the same way. Only the bulk branch also
                    // reports PROCESS_COUNT as nCnt + 1, so after the third row the record shows
                    // 3.
                    if (nBulkMasterId > 0)
                    {
                        nRt = UpdateDocument(odsUpdateDocument, false, false);
                        //Update Bulk operation details
                        odsBulkOperation = new DataSet();
                        odsBulkOperation = oUtils.GetSchemaBulkOperation();

                        odrBulkOperations = odsBulkOperation.Tables["INPUT_MAIN"].NewRow();
                        odrBulkOperations["PROCESS_ID"] = 1;
                        odrBulkOperations["BULK_OPERATION_ID"] = nBulkMasterId;
                        odrBulkOperations["PROCESS_COUNT"] = nCnt + 1;
                        odsBulkOperation.Tables["INPUT_MAIN"].Rows.Add(odrBulkOperations);


                        oUtils.UpdateBulkOperation(odsBulkOperation);
                    }
                    else
                    {
                        nRt = UpdateDocument(odsUpdateDocument, false, false);
                    }

                    // Cleared so that text from the previous row cannot carry into this row's
                    // message.
                    sMessage = string.Empty;


                    oTools.ManageMessage(nProccessId, ref sMessage);
                    
                    oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["_PROCESS_STATUS_"] = (int)nRt;


                    // On success the collected message is replaced with a fixed confirmation text.
                    if ((int)nRt == 1)
                    {
                        sMessage = "Document Updated Successfully";
                    }
                    oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["_NUCLEUS_ERROR_MESSAGE_"] = sMessage;

                    if (oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["SHEET_SIZE"].ToString() == string.Empty)
                    {
                        oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["SHEET_SIZE"] = 0;
                    }

                    odsUpdateDocument.AcceptChanges();
                    // Clearing the shared message list after each row keeps one row's messages out
                    // of the next row's ManageMessage call.
                    moBaton.Messages.Clear();

                    // The add-and-associate step runs only when the update succeeded and the row's
                    // data carries INPUT_DOC_ADD rows.
                    if (nRt == CEnumerator.ReturnCode.Success && odsUpdateDocument.Tables["INPUT_DOC_ADD"].Rows.Count > 0)
                    {
                        odsAddDocument = GetSchemaAddDocument();
                        odsAddDocument.Tables["INPUT_MAIN"].Merge(odsUpdateDocument.Tables["INPUT_DOC_ADD"]);
                        // odsAddDocument is passed by ref and read afterward at Rows[0] for
                        // IDOC_ID, FILE_ID and DOC_DESCRIPTION.
                        nRt = AddDocument(ref odsAddDocument, false, true);
                        if (nRt != CEnumerator.ReturnCode.Success)
                        {
                            oTools.ManageMessage(nProccessId, ref sMessage);
                            
                            // A failed add overwrites the status and message already written for
                            // this row.
                            oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["_PROCESS_STATUS_"] = (int)nRt;

                            oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["_NUCLEUS_ERROR_MESSAGE_"] = sMessage;
                            odsUpdateDocument.AcceptChanges();

                        }
                        else
                        {

                            // IDOC_ID and FILE_ID columns are added to the caller's INPUT_DOC_ADD
                            // so the new ids are handed back. Only the first row matching this
                            // PROCESS_ID receives them.
                            if (!oDsInput.Tables["INPUT_DOC_ADD"].Columns.Contains("IDOC_ID"))
                            {
                                oDsInput.Tables["INPUT_DOC_ADD"].Columns.Add("IDOC_ID", typeof(System.Int32));
                            }
                            if (!oDsInput.Tables["INPUT_DOC_ADD"].Columns.Contains("FILE_ID"))
                            {
                                oDsInput.Tables["INPUT_DOC_ADD"].Columns.Add("FILE_ID", typeof(System.Int32));
                            }

                            Target = oDsInput.Tables["INPUT_DOC_ADD"].Select("PROCESS_ID=" + nProccessId);
                            if (Target != null && Target.Length != 0)
                            {
                                Target[0]["IDOC_ID"] = odsAddDocument.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"];
                                Target[0]["FILE_ID"] = odsAddDocument.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"];
                            }

                            CDBManager oDBMgr = new CDBManager(ref moBaton);
                            odsDocId = new DataSet();

                            // The document id comes from the update data and is used to read the
                            // current INT_REV_NO from DOC_INFO, which then replaces INT_REV_NO in
                            // the update row.
                            int.TryParse(odsUpdateDocument.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), out nDocId);
                            CSQLManager.MakeParm(ref odsDocId, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, nDocId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            oDBMgr.GetFieldValue<int>("DOC_INFO", "INT_REV_NO", ref nDocRevNo, odsDocId);

                            odsUpdateDocument.Tables["INPUT_MAIN"].Rows[0]["INT_REV_NO"] = nDocRevNo;


                            //the below code is called for updating correspondence add config in add association popup
                            odsAddAssoDocument = GetSchemaAddAssoDocument();

                            // The columns are renamed so the Merge below fills the association
                            // schema's MAIN_DOC_ID and MAIN_DOC_REV_NO. MissingSchemaAction.Ignore
                            // drops source columns the target lacks.
                            odsUpdateDocument.Tables["INPUT_MAIN"].Columns["IDOC_ID"].ColumnName = "MAIN_DOC_ID";
                            odsUpdateDocument.Tables["INPUT_MAIN"].Columns["INT_REV_NO"].ColumnName = "MAIN_DOC_REV_NO";

                            odsAddAssoDocument.Tables["INPUT_MAIN"].Merge(odsUpdateDocument.Tables["INPUT_MAIN"], false, MissingSchemaAction.Ignore);

                            // One attachment row links the newly added file to the main document.
                            // It takes its file id and description from the added document and its
                            // purpose from CLIENT_PURPOSE.
                            odrAdd = odsAddAssoDocument.Tables["INPUT_DOC_ATTACHMENTS"].NewRow();
                            odrAdd["PROCESS_ID"] = nProccessId;
                            odrAdd["ASSO_TYPE"] = 11;
                            odrAdd["FILE_ID"] = odsAddDocument.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"];
                            odrAdd["DESCRIPTION"] = odsAddDocument.Tables["INPUT_MAIN"].Rows[0]["DOC_DESCRIPTION"].ToString();
                            odrAdd["ASSO_PURPOSE"] = odsUpdateDocument.Tables["INPUT_MAIN"].Rows[0]["CLIENT_PURPOSE"];
                            odsAddAssoDocument.Tables["INPUT_DOC_ATTACHMENTS"].Rows.Add(odrAdd);
                            odsAddAssoDocument.AcceptChanges();
                            nRt = AddAssoDocument(odsAddAssoDocument);
                            // A failed association overwrites the row's status and message, as a
                            // failed add does above.
                            if (nRt != CEnumerator.ReturnCode.Success)
                            {
                                oTools.ManageMessage(nProccessId, ref sMessage);
                                

                                oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["_PROCESS_STATUS_"] = (int)nRt;
                                oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["_NUCLEUS_ERROR_MESSAGE_"] = sMessage;

                                odsUpdateDocument.AcceptChanges();
                            }

                            // The original names are restored because the status columns, the
                            // merge into oDsInput and any later use of this data expect IDOC_ID
                            // and INT_REV_NO.
                            odsUpdateDocument.Tables["INPUT_MAIN"].Columns["MAIN_DOC_ID"].ColumnName = "IDOC_ID";
                            odsUpdateDocument.Tables["INPUT_MAIN"].Columns["MAIN_DOC_REV_NO"].ColumnName = "INT_REV_NO";
                        }
                    }

                    // These columns make sure the Merge below carries the row's final status and
                    // message back into oDsInput.
                    if (!odsUpdateDocument.Tables["INPUT_MAIN"].Columns.Contains("_PROCESS_STATUS_"))
                    {
                        odsUpdateDocument.Tables["INPUT_MAIN"].Columns.Add("_PROCESS_STATUS_", typeof(System.String));
                    }
                    // nRt here is the result of the last step run: the update, the add or the
                    // association.
                    odsUpdateDocument.Tables["INPUT_MAIN"].Rows[0]["_PROCESS_STATUS_"] = (int)nRt;

                    if (!odsUpdateDocument.Tables["INPUT_MAIN"].Columns.Contains("_NUCLEUS_ERROR_MESSAGE_"))
                    {
                        odsUpdateDocument.Tables["INPUT_MAIN"].Columns.Add("_NUCLEUS_ERROR_MESSAGE_", typeof(System.String));
                    }
                    odsUpdateDocument.Tables["INPUT_MAIN"].Rows[0]["_NUCLEUS_ERROR_MESSAGE_"] = sMessage;

                    // DataTable.Merge matches rows by primary key when the tables define one;
                    // otherwise it appends the rows.
                    oDsInput.Tables["INPUT_MAIN"].Merge(odsUpdateDocument.Tables["INPUT_MAIN"]);
                    // SHEET_SIZE is reset to 0 again, since the merge can bring back the empty
                    // string sent to the update.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["SHEET_SIZE"].ToString() == string.Empty)
                    {
                        oDsInput.Tables["INPUT_MAIN"].Rows[nCnt]["SHEET_SIZE"] = 0;
                    }
                    if (odsUpdateDocument.Tables.Contains("PROCESS_DETAILS"))
                    {
                        // PROCESS_DETAILS from this row is collected into the input table that was
                        // ensured before the loop.
                        oDsInput.Tables["PROCESS_DETAILS"].Merge(odsUpdateDocument.Tables["PROCESS_DETAILS"]);
                    }
                }

                pResult = null;
                // Rows whose status is not 1 decide the overall code. Example: with 5 rows, 5
                // failing gives -1, 2 failing gives -3, and none failing gives 1.
                pResult = oDsInput.Tables["INPUT_MAIN"].Select("_PROCESS_STATUS_ <> " + (1).ToString());

                if (pResult.Length != 0)
                {
                    if (pResult.Length == oDsInput.Tables["INPUT_MAIN"].Rows.Count)
                    {
                        nTotalDocuments = -1; //Failure
                    }
                    else
                    {
                        nTotalDocuments = -3; //Partial Success
                    }
                }
                else
                {
                    nTotalDocuments = 1; //Successfully completed
                }

                // The final outcome goes to the bulk record only when a positive bulk id was
                // parsed.
                if (nBulkMasterId > 0)
                {
                    //Update Bulk operation details
                    odsBulkOperation = new DataSet();
                    odsBulkOperation = oUtils.GetSchemaBulkOperation();

                    odrBulkOperations = odsBulkOperation.Tables["INPUT_MAIN"].NewRow();
                    odrBulkOperations["PROCESS_ID"] = 1;
                    odrBulkOperations["BULK_OPERATION_ID"] = nBulkMasterId;
                    odrBulkOperations["PROCESS_STATUS"] = nTotalDocuments;

                    odsBulkOperation.Tables["INPUT_MAIN"].Rows.Add(odrBulkOperations);


                    oUtils.UpdateBulkOperation(odsBulkOperation);
                }
                if (oDsInput.Tables["INPUT_MAIN"].Select("_PROCESS_STATUS_ = 1").Length == oDsInput.Tables["INPUT_MAIN"].Rows.Count)
                {
                    nRt = CEnumerator.ReturnCode.Success;
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop. Rows already handled keep their statuses, and the
                // error text becomes message 1.
                nRt = CEnumerator.ReturnCode.Fail;
                //Add Error mesage
                oParms = new List<string>();
                oParms.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix_CDocument, 1, oParms), "", -1, -1, "");
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                odsAddDocument = null;
                odsAddAssoDocument = null;
                odsUpdateDocument = null;
                oTools = null;
                odsDocId = null;
                sMessage = string.Empty;
                oParms = null;
                oUtils = null;
                odrBulkOperations = null;
                odsBulkOperation = null;
                pResult = null;
            }
            return nRt;
        }

        /// <summary>
        /// Builds SQL 3012 with the server id as its only parameter and runs it. Failure adds queue
        /// message 26. Exceptions are caught and recorded in moBaton.Messages instead of being
        /// thrown, so with a void return the callers must check that list.
        /// </summary>
        public void UpdateDocumentDirtyStatus()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            List<string> Query = null;
            List<string> Err = null;
            List<string> mParam = null;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                Query = new List<string>();
                mParam = new List<string>();
                oDBMgr = new CDBManager(ref moBaton);

                mParam.Add(moBaton.iServerId.ToString());

                Query.Add(CSQLManager.GetSQL(CEnumerator.Modules.PelvaNix_CDocument, 3012, mParam));
                if (Query.Count > 0)
                {
                    if (oDBMgr.ExecuteSQL(Query) != CEnumerator.ReturnCode.Success)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WrenchQueue, 26), "", -1, -1, "");
                    }
                }

            }
            catch (Exception ex)
            {
                Err = new List<string>();
                Err.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.PelvaNix_CDocument, 1, Err), "", -1, -1, "");
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDBMgr = null;
                Query = null;
                mParam = null;
                Err = null;
            }
        }

        /// <summary>
        /// Builds the revise input: an INPUT_MAIN table with the listed columns, returned in a new
        /// DataSet. There is no catch, so errors reach the caller after the exit trace.
        /// </summary>
        public DataSet GetSchemaRevise()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet odsInputs = null;
            DataTable odtInput = null;
            try
            {
                //Start Diagnosis Trace
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                CTools oTools = new CTools(ref moBaton);

                odsInputs = new DataSet();
                odtInput = new DataTable();
                odtInput.TableName = "INPUT_MAIN";
                //Add input schema columns
                oTools.AddInputDataColumn(ref odtInput, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, true, true);
                oTools.AddInputDataColumn(ref odtInput, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int, false, false);
                oTools.AddInputDataColumn(ref odtInput, "REV_NO_INDEX", CEnumerator.DBManager.DataTypes.Int, true, false);
                oTools.AddInputDataColumn(ref odtInput, "REV_SERIES_ID", CEnumerator.DBManager.DataTypes.Int, true, false);
                oTools.AddInputDataColumn(ref odtInput, "REVISION_COMMENTS", CEnumerator.DBManager.DataTypes.String, true, false);
                oTools.AddInputDataColumn(ref odtInput, "DOC_PERCENTAGE", CEnumerator.DBManager.DataTypes.Float, true, false);
                oTools.AddInputDataColumn(ref odtInput, "TASK_REVISE_REQUIRED", CEnumerator.DBManager.DataTypes.Int, true, false);
                oTools.AddInputDataColumn(ref odtInput, "WRENCH_DRIVE_PATH", CEnumerator.DBManager.DataTypes.String, true, false);
                odsInputs.Tables.Add(odtInput);

                // With PROCESS_ID as the primary key, adding a second row with the same PROCESS_ID
                // throws a ConstraintException, and rows can be found with Rows.Find.
                odsInputs.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { odsInputs.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };

            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                odtInput = null;
            }
            return odsInputs;
        }

    }
}
