/*
 * Validates and saves file batches for document uploads, with all results and problems reported
 * through the shared moBaton. CreateFileBatch queues a FILE_BATCH header insert and one
 * FILE_BATCH_DTL insert per INPUT_FILES row, runs them in one ExecuteSQL call, and writes the new
 * batch id back into the caller's input. GetSchemaUpdateFileBatch returns the empty two-table
 * DataSet that an update request fills. ValidateUpdateFileBatch chains a basic input check, then
 * ValidateDataUpdateFileBatch for columns and keys, then ValidateFileBatchProperties for database
 * rules, and stops at the first stage that fails. The validators and CreateFileBatch return a
 * ReturnCode and turn exceptions into message 1 instead of rethrowing.
 */
using System;
using System.Web.Services;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using Nucleus = Wrench_Shared;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_Utilities;
using PelvaNix;

/// <summary>
/// Summary description for CDocument
/// </summary>
namespace PelvaNix
{ 
    public partial class CDocument
    {
        #region "UploadFileBatch"
        /// <summary>
        /// Checks an update request's values against the database one rule at a time, and returns
        /// Failure after the message for the first rule broken. It reads only row 0 of INPUT_MAIN,
        /// so further main rows are ignored. ValidateUpdateFileBatch calls it after
        /// ValidateDataUpdateFileBatch has checked the table shape.
        /// </summary>
        private Nucleus.CEnumerator.ReturnCode ValidateFileBatchProperties(System.Data.DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oCDBAccess = null;
            CTools oTools = null;
            // Starts as Failure so every early return and the catch path report failure; it
            // becomes Success only at the end of the try.
            Nucleus.CEnumerator.ReturnCode rc = Nucleus.CEnumerator.ReturnCode.Failure;
            List<string> asParams = null;
            System.Data.DataSet odsParams = null;
           

            int liDocId = -1;
            DateTime ldtExpiry;
            DateTime ldtCurrent;
            int liFileId = -1;
            // Stays -1 when INPUT_MAIN has no BATCH_ID column, which switches off both batch
            // lookups below.
            int liBatchId = -1;
            int iLinkObjectId = 0;
            int liLinkObjectType = 0;
            int iVersionSpecific = -1;
            try
            {
                oDiag.WrenchDiagnosis(Nucleus.CEnumerator.DiagnosisTrigger.Open);
                oCDBAccess = new CDBManager(ref this.moBaton);
                oTools = new CTools(ref this.moBaton);
              ///Check for invalid expiry date///
                if ( oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPIRE_ON"] != System.DBNull.Value) {
                    // A value that does not parse leaves ldtExpiry at DateTime.MinValue, which is
                    // earlier than now, so it is rejected as an invalid expiry too. The test is
                    // strictly less-than, so an expiry equal to the current second passes.
                    DateTime.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPIRE_ON"].ToString(), out ldtExpiry);
                    DateTime.TryParse(oTools.GetDate(Nucleus.CEnumerator.TimeAccuracy.Second), out ldtCurrent);
                    if (ldtExpiry < ldtCurrent) {
                        ///Invalid Expiry Date///
                        moBaton.Messages.Add(CMsgManager.GetMessage(Nucleus.CEnumerator.Modules.Document, 197));
                        return rc;
                    }
                }
                ///Check for a valid batch id///
               // Check if BATCH_ID Column exists
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BATCH_ID")) {
                    // A blank or non-numeric BATCH_ID parses to 0, and 0 or a negative id skips
                    // the lookup, so it is treated as no batch rather than as an error.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["BATCH_ID"].ToString(), out liBatchId);
                    if (liBatchId > 0) {
                        odsParams = new System.Data.DataSet();
                        CSQLManager.MakeParm(ref odsParams, "BATCH_ID", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, liBatchId.ToString(), Nucleus.CEnumerator.DBManager.DBOperators.EqualTo);
                        if (oCDBAccess.GetRowCount("FILE_BATCH", "BATCH_ID", odsParams) == 0) {
                            ///Invalid Batch Id///
                            moBaton.Messages.Add(CMsgManager.GetMessage(Nucleus.CEnumerator.Modules.Document, 199));
                            return rc;
                        }
                    }
                }
                ///Check for valid version specific///
                if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["VERSION_SPECIFIC"] != System.DBNull.Value) {
                    // Only 0 and 1 pass, while DBNull skips the check, so an absent value is
                    // accepted. Example: a value of 2 is rejected with message 207.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["VERSION_SPECIFIC"].ToString(), out iVersionSpecific);
                    if (iVersionSpecific != 0 && iVersionSpecific != 1) {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Nucleus.CEnumerator.Modules.Document, 207));
                        return rc;
                    }
                }
                // Each file row runs through the checks below in order, and the first failure ends
                // the whole method, so later rows are not examined.
                for (int i = 0; i < oDsInput.Tables["INPUT_FILES"].Rows.Count; i++)
                {
                    ///Check for valid file Id///
                    int.TryParse(oDsInput.Tables["INPUT_FILES"].Rows[i]["FILE_ID"].ToString(), out liFileId);

                     ///Check if already exists in batch///
                    if (liBatchId > 0) {
                        odsParams = new System.Data.DataSet();
                        CSQLManager.MakeParm(ref odsParams, "BATCH_ID", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, liBatchId.ToString(), Nucleus.CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref odsParams, "FILE_ID", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, liFileId.ToString(), Nucleus.CEnumerator.DBManager.DBOperators.EqualTo);
                        if (oCDBAccess.GetRowCount("FILE_BATCH_DTL", "FILE_ID", odsParams) > 0) {
                            ///File already exists///
                            moBaton.Messages.Add(CMsgManager.GetMessage(Nucleus.CEnumerator.Modules.Document, 198));
                            return rc;
                        }
                    }
                    ///Check if Doc Exists///
                    odsParams = new System.Data.DataSet();
                    CSQLManager.MakeParm(ref odsParams, "FILE_ID", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, liFileId.ToString(), Nucleus.CEnumerator.DBManager.DBOperators.EqualTo);
                    // Reads the document id for this file from DOC_INFO; only a positive id,
                    // meaning the file is already tied to a document, triggers the
                    // update-permission check below.
                    oCDBAccess.GetFieldValue<int>("DOC_INFO", "IDOC_ID", ref liDocId, odsParams);
                    if (liDocId > 0) {
                        ///Check for SUOP///
                        CSecurity oCSecurity = new CSecurity(ref this.moBaton);
                        // Anything but Allow for the caller's login on that document ends
                        // validation as Failure, and unlike the other checks no message is added
                        // here.
                        if (oCSecurity.CheckSecurity(CEnumerator.Objects.Document, liDocId, CEnumerator.Document.Security.Update, this.moBaton.msLoginName) != Nucleus.CEnumerator.SecurityAccess.Allow) {
                            return rc;
                        }
                    }
                    //Check for valid upload status///
                    int iUploadStatus = -1;
                    odsParams = new System.Data.DataSet();
                    CSQLManager.MakeParm(ref odsParams, "FILE_ID", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, liFileId.ToString(), Nucleus.CEnumerator.DBManager.DBOperators.EqualTo);
                    // No FILE_INDEX row (GetFieldValue's Failure, never NoData, as CDocument_ComparePDF's read of FILE_INDEX compares) is
                    // reported as an invalid file id before the status value is looked at.
                    if (oCDBAccess.GetFieldValue<int>("FILE_INDEX", "UPLOAD_STATUS", ref iUploadStatus, odsParams) == Nucleus.CEnumerator.ReturnCode.Failure) {
                        ///Invalid File Id///
                        moBaton.Messages.Add(CMsgManager.GetMessage(Nucleus.CEnumerator.Modules.Document, 181));
                        return rc;
                    }
                    // Only a stored status of exactly 2 passes this check.
                    if (iUploadStatus != 2) {
                        ///File is not uploaded///
                        moBaton.Messages.Add(CMsgManager.GetMessage(Nucleus.CEnumerator.Modules.Document, 82));
                        return rc;
                    }
                    ///Validate Link Object id####
                    if (oDsInput.Tables["INPUT_FILES"].Rows[i]["LINK_OBJECT_ID"].ToString().Length > 0 && oDsInput.Tables["INPUT_FILES"].Rows[i]["LINK_OBJECT_TYPE"].ToString().Length > 0) {
                        int.TryParse(oDsInput.Tables["INPUT_FILES"].Rows[i]["LINK_OBJECT_ID"].ToString(), out iLinkObjectId);
                        int.TryParse(oDsInput.Tables["INPUT_FILES"].Rows[i]["LINK_OBJECT_TYPE"].ToString(), out liLinkObjectType);
                        if (liLinkObjectType == 0) {
                            odsParams = new System.Data.DataSet();
                            CSQLManager.MakeParm(ref odsParams, "IDOC_ID", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, iLinkObjectId.ToString(), Nucleus.CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oCDBAccess.GetRowCount("DOC_INFO", "IDOC_ID", odsParams) == 0) {
                                ///Invalid Link Object ID///
                                moBaton.Messages.Add(CMsgManager.GetMessage(Nucleus.CEnumerator.Modules.Document, 324));
                                return rc;
                            }
                        }
                        else if (liLinkObjectType == 1) {
                            odsParams = new System.Data.DataSet();
                            CSQLManager.MakeParm(ref odsParams, "TASK_ID", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, iLinkObjectId.ToString(), Nucleus.CEnumerator.DBManager.DBOperators.EqualTo);
                            if (oCDBAccess.GetRowCount("WBS_DETAILS", "TASK_ID", odsParams) == 0) {
                                ///Invalid Task ID///
                                moBaton.Messages.Add(CMsgManager.GetMessage(Nucleus.CEnumerator.Modules.Document, 324));
                                return rc;
                            }
                        }
                    }
                }
                // Reached only when every file row has passed; an empty INPUT_FILES table also
                // reaches here once the main-row checks pass.
                rc = Nucleus.CEnumerator.ReturnCode.Success;
            }
            catch (Exception err)
            {
                // Any exception, such as a missing INPUT_FILES table, a missing column or an empty
                // INPUT_MAIN hit by the indexers above, lands here; the error text becomes the
                // parameter of message 1 and rc stays Failure.
                asParams = new List<string>();
                asParams.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Nucleus.CEnumerator.Modules.Document, 1, asParams));
                ///Error while Validating###
            }
            finally
            {
                // Runs on every exit, including the early returns, so each Open of the diagnostics
                // is matched by a Close. Nulling oDsInput only clears the local reference; the
                // caller's DataSet is untouched.
                oDiag.WrenchDiagnosis(Nucleus.CEnumerator.DiagnosisTrigger.Close);
                oDiag = null;
                oCDBAccess = null;
                oDsInput = null;
                asParams = null;
                oTools = null;
                odsParams = null;
            }
            return rc;
        }

        // Save request for creating file batch/////
        public Nucleus.CEnumerator.ReturnCode CreateFileBatch(System.Data.DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            CTools oTools = null;
            CDBManager oCDBAccess = null;
            Nucleus.CEnumerator.ReturnCode rc = Nucleus.CEnumerator.ReturnCode.Failure;
            System.Data.DataSet odsParams = null;
            List<string> asParams = null;
            List<string> odtSqlList = null;
            string lsSQL = string.Empty;
            int liFileId = 0;   
            int liBatchId = -1;

            try
            {
                oDiag.WrenchDiagnosis(Nucleus.CEnumerator.DiagnosisTrigger.Open);

                // Needs at least two tables and an INPUT_MAIN row; the NucleusException thrown
                // here is caught below, so the caller gets message 1 with the exception's text
                // instead of an exception.
                if (oDsInput == null || oDsInput.Tables.Count < 2 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1)
                {
                    ///Invalid Input ///
                    throw (new Nucleus.NucleusException(CMsgManager.GetMessage(Nucleus.CEnumerator.Modules.Document, 2)));
                }
                // Validate the input
                if (ValidateCreateFileBatch(oDsInput) != CEnumerator.ReturnCode.Success) { return rc; }

                oCDBAccess = new CDBManager(ref this.moBaton);
                // The id is taken before anything is written, and the same value is used for the
                // header, every detail row and the output column.
                liBatchId = GetNextId(Nucleus.CEnumerator.Document.Identifiers.BatchId);
              
                odtSqlList = new List<string>();
                odsParams = new System.Data.DataSet();
                oTools = new CTools(ref this.moBaton);
                CSQLManager.MakeParm(ref odsParams, "BATCH_ID", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, liBatchId.ToString(), Nucleus.CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref odsParams, "CREATED_BY", Nucleus.CEnumerator.DBManager.DataTypes.NVarChar, moBaton.msLoginName, Nucleus.CEnumerator.DBManager.DBOperators.EqualTo);
                // CREATED_ON comes from oTools.GetDate, while EXPIRE_ON, REMARKS and
                // VERSION_SPECIFIC are copied as strings from INPUT_MAIN row 0, so a DBNull is
                // passed to MakeParm as an empty string.
                CSQLManager.MakeParm(ref odsParams, "CREATED_ON", Nucleus.CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(Nucleus.CEnumerator.TimeAccuracy.Second).ToString(), Nucleus.CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref odsParams, "EXPIRE_ON", Nucleus.CEnumerator.DBManager.DataTypes.DateTime, oDsInput.Tables["INPUT_MAIN"].Rows[0]["EXPIRE_ON"].ToString(), Nucleus.CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref odsParams, "REMARKS", Nucleus.CEnumerator.DBManager.DataTypes.NVarChar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["REMARKS"].ToString(), Nucleus.CEnumerator.DBManager.DBOperators.EqualTo);
                CSQLManager.MakeParm(ref odsParams, "VERSION_SPECIFIC", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, oDsInput.Tables["INPUT_MAIN"].Rows[0]["VERSION_SPECIFIC"].ToString(), Nucleus.CEnumerator.DBManager.DBOperators.EqualTo);
                // The header statement goes into the list first, so it comes before every detail
                // insert handed to ExecuteSQL.
                lsSQL = CSQLManager.GetSQL("FILE_BATCH", odsParams);
                odtSqlList.Add(lsSQL);
                // Example: three INPUT_FILES rows give a list of four statements, the header
                // followed by three detail inserts, all sharing liBatchId.
                for (int i = 0; i < oDsInput.Tables["INPUT_FILES"].Rows.Count; i++)
                {
                    int.TryParse(oDsInput.Tables["INPUT_FILES"].Rows[i]["FILE_ID"].ToString(), out liFileId);
                    odsParams = new System.Data.DataSet();
                    CSQLManager.MakeParm(ref odsParams, "BATCH_ID", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, liBatchId.ToString(), Nucleus.CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref odsParams, "FILE_ID", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, liFileId.ToString(), Nucleus.CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref odsParams, "LINK_OBJECT_ID", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, oDsInput.Tables["INPUT_FILES"].Rows[i]["LINK_OBJECT_ID"].ToString(), Nucleus.CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref odsParams, "LINK_OBJECT_TYPE", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, oDsInput.Tables["INPUT_FILES"].Rows[i]["LINK_OBJECT_TYPE"].ToString(), Nucleus.CEnumerator.DBManager.DBOperators.EqualTo);
                    lsSQL = CSQLManager.GetSQL("FILE_BATCH_DTL", odsParams);
                    odtSqlList.Add(lsSQL);
                }

                /// SAVE THE FILE BATCH
                /// 
                if (odtSqlList != null && odtSqlList.Count > 0)
                {
                    // On failure the method returns before BATCH_ID is written, so the input
                    // DataSet is left without the new id.
                    if (oCDBAccess.ExecuteSQL(odtSqlList) != CEnumerator.ReturnCode.Success)
                    {
                        return rc;
                    }
                }
                ///     ADD BATCH_ID to OUTPUT
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("BATCH_ID"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("BATCH_ID", typeof(int));
                }
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["BATCH_ID"] = liBatchId;

                rc = CEnumerator.ReturnCode.Success;
            }
            catch (Exception err)
            {
                asParams = new List<string>();
                asParams.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Nucleus.CEnumerator.Modules.Document, 1, asParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(Nucleus.CEnumerator.DiagnosisTrigger.Close);
                oDiag = null;
                oTools = null;
                oCDBAccess = null;
                odsParams = null;
                asParams = null;
                odtSqlList = null;
            }
            return rc;
        }

        //Schema For the UpdateFileBatch
        public System.Data.DataSet GetSchemaUpdateFileBatch()
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            System.Data.DataTable oDataTable = null;
            System.Data.DataSet odsDataSet = new System.Data.DataSet();

            try
            {
                oDiag.WrenchDiagnosis(Nucleus.CEnumerator.DiagnosisTrigger.Open);
                CTools oTools = new CTools(ref this.moBaton);

                oDataTable = new System.Data.DataTable();
                oDataTable.TableName = "INPUT_MAIN";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, true, true);
                oTools.AddInputDataColumn(ref oDataTable, "BATCH_ID", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "EXPIRE_ON", Nucleus.CEnumerator.DBManager.DataTypes.DateTime, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "REMARKS", Nucleus.CEnumerator.DBManager.DataTypes.NVarChar, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "VERSION_SPECIFIC", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, true, false);
                odsDataSet.Tables.Add(oDataTable);

                oDataTable = new System.Data.DataTable();
                oDataTable.TableName = "INPUT_FILES";
                oTools.AddInputDataColumn(ref oDataTable, "PROCESS_ID", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, false, false);
                oTools.AddInputDataColumn(ref oDataTable, "FILE_ID", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "LINK_OBJECT_ID", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, true, false);
                oTools.AddInputDataColumn(ref oDataTable, "LINK_OBJECT_TYPE", Nucleus.CEnumerator.DBManager.DataTypes.BigInt, true, false);

                odsDataSet.Tables.Add(oDataTable);

                // Only INPUT_MAIN gets a primary key, on PROCESS_ID, so the DataTable refuses a
                // second main row with the same PROCESS_ID; INPUT_FILES has none.
                odsDataSet.Tables["INPUT_MAIN"].PrimaryKey = new System.Data.DataColumn[] { odsDataSet.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                oDiag.WrenchDiagnosis(Nucleus.CEnumerator.DiagnosisTrigger.Close);
                oDiag = null;
                oDataTable = null;
            }
            return odsDataSet;
        }


        /// <summary>
        /// Checks the shape of an update request with CTools.ValidateInputDataTable, once per
        /// table. rc starts as Success and turns to Failure if either table fails or an exception
        /// occurs.
        /// </summary>
        private Nucleus.CEnumerator.ReturnCode ValidateDataUpdateFileBatch(System.Data.DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            string lsTableName = string.Empty, lsColumnList = string.Empty;
            string lsPrimaryKeys = string.Empty;
            List<CMessage> aoMessages = null;
            Boolean lbRet = false;
            Boolean lbStatus = true;
            List<string> asParams = null;
            Nucleus.CEnumerator.ReturnCode rc = Nucleus.CEnumerator.ReturnCode.Success;
            try
            {
                oDiag.WrenchDiagnosis(Nucleus.CEnumerator.DiagnosisTrigger.Open);

                if (oDsInput == null)
                {
                    throw (new Nucleus.NucleusException(CMsgManager.GetMessage(Nucleus.CEnumerator.Modules.Document, 2)));
                }

                // Fewer than two tables throws with a message from the OfflineDocuments module
                // rather than Document; the catch then wraps its text in Document message 1.
                if (oDsInput.Tables.Count < 2)
                {
                     throw (new Nucleus.NucleusException(CMsgManager.GetMessage(Nucleus.CEnumerator.Modules.OfflineDocuments, 36)));
                }

                aoMessages = new List<CMessage>();
                CTools oCTools = new CTools(ref this.moBaton);

                lsTableName = "INPUT_MAIN";
                lsColumnList = "PROCESS_ID, BATCH_ID,EXPIRE_ON, REMARKS,VERSION_SPECIFIC";
                lsPrimaryKeys = "PROCESS_ID,BATCH_ID";
                lbRet = oCTools.ValidateInputDataTable(Nucleus.CEnumerator.Modules.Document, ref aoMessages, ref oDsInput, lsTableName, lsColumnList, lsPrimaryKeys, null);

                lsTableName = "INPUT_FILES";
                lsColumnList = "PROCESS_ID,FILE_ID,LINK_OBJECT_ID,LINK_OBJECT_TYPE";
                // When INPUT_FILES is missing or empty, lsPrimaryKeys keeps the INPUT_MAIN value
                // PROCESS_ID,BATCH_ID for the second call.
                if (oDsInput.Tables["INPUT_FILES"] != null && oDsInput.Tables["INPUT_FILES"].Rows.Count > 0)
                {
                    lsPrimaryKeys = "PROCESS_ID,FILE_ID";
                }
                // Kept apart from lbRet so the INPUT_MAIN result is not lost and INPUT_FILES is
                // still checked after the first table fails, reporting messages for both.
                lbStatus = oCTools.ValidateInputDataTable(Nucleus.CEnumerator.Modules.Document, ref aoMessages, ref oDsInput, lsTableName, lsColumnList, lsPrimaryKeys, null);

                if (!lbRet || !lbStatus) { rc = CEnumerator.ReturnCode.Failure; }
            }
            catch (Exception err)
            {
                rc = CEnumerator.ReturnCode.Failure;
                asParams = new List<string>();
                asParams.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Nucleus.CEnumerator.Modules.Document, 1, asParams));
            }
            finally
            {
                // Messages collected for both tables are copied to moBaton in finally, so they
                // reach the caller even when an exception ended the try early.
                if (aoMessages != null && aoMessages.Count > 0)
                {
                    moBaton.Messages.AddRange(aoMessages);
                }
                oDiag.WrenchDiagnosis(Nucleus.CEnumerator.DiagnosisTrigger.Close);
                oDiag = null;
                lsTableName = null;
                lsColumnList = null;
                lsPrimaryKeys = null;
                aoMessages = null;
                asParams = null;
            }
            return rc;
        }

        /// <summary>
        /// Runs its three stages in order: a basic input check, ValidateDataUpdateFileBatch for
        /// columns and keys, then ValidateFileBatchProperties for database rules. A failing stage
        /// returns Failure before the next one runs, so database lookups happen only on well-formed
        /// input, and the messages of the failing stage explain why.
        /// </summary>
        private Nucleus.CEnumerator.ReturnCode ValidateUpdateFileBatch(System.Data.DataSet oDsInput)
        {
            CDiagnostics oDiag = new CDiagnostics(ref this.moBaton);
            Nucleus.CEnumerator.ReturnCode rc = Nucleus.CEnumerator.ReturnCode.Failure;
            List<string> asParams = null;
            try
            {
                oDiag.WrenchDiagnosis(Nucleus.CEnumerator.DiagnosisTrigger.Open);
                // Validate the input 
                
                if (oDsInput == null || oDsInput.Tables.Count < 2 || oDsInput.Tables[0].Rows.Count < 1)
                {
                    ///Invalid Input ///
                    moBaton.Messages.Add(CMsgManager.GetMessage(Nucleus.CEnumerator.Modules.Document, 2));
                    return rc;
                }
                
                // Validate the columns and rows of multiple tables
                
                if (ValidateDataUpdateFileBatch(oDsInput) != CEnumerator.ReturnCode.Success) { return rc; }
              
                //CHECK FOR FILE_BATCH AND SECURITY
                if (ValidateFileBatchProperties(oDsInput) != CEnumerator.ReturnCode.Success) { return rc; }

                rc = Nucleus.CEnumerator.ReturnCode.Success;
            }
            catch (Exception err)
            {
                asParams = new List<string>();
                asParams.Add(err.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(Nucleus.CEnumerator.Modules.Document, 1, asParams));
            }
            finally
            {
                oDiag.WrenchDiagnosis(Nucleus.CEnumerator.DiagnosisTrigger.Close);
                oDiag = null;
                oDsInput = null;
                asParams = null;
            }
            return rc;
        }
        #endregion
    }
}
