/*
 * Checks a file out of the vault, and separately checks whether an undo check out may go ahead.
 * CheckOut reads the file id from the INPUT_MAIN table and resolves the document behind it. For
 * external, flash and lezzer documents it first writes revision and lifecycle fields inside a
 * database transaction. It then validates the request, copies the external references and the file
 * to local paths, and records those paths back in the caller's datasets. Next it rereads the file
 * properties, refuses files that are already checked out, and runs the check out update, plus an
 * optional status change, in one ExecuteSQL batch. Its finally block deletes the temp copy on late
 * failures, removes helper columns, and commits or rolls back. ValidateUndoCheckOut makes no
 * database changes. On success, for vault type 1, it only flags the input row.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.Document;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Adds a check out record and copies the file and its external references from the vault.
        /// </summary>
        /// <param name="oDsInput">File Id to check out</param>
        /// <param name="oDsXref">External references, filled with the paths of their local copies</param>
        /// <returns>Success or failure of the check out</returns>
        public CEnumerator.ReturnCode CheckOut(ref DataSet oDsInput, ref DataSet oDsXref)
        {
            // Initialize default objects
            var oDiagnostics = new CDiagnostics(ref moBaton);
            // Stays null until the input has been validated; an early return before then is safe
            // because bInTransaction is still false and the finally block never calls
            // DBTransaction on it.
            CDBManager oDbManager = null;
            var oToolsManager = new CTools(ref moBaton);

            // Initalize return value
            var oRetValue = CEnumerator.ReturnCode.GSFailed;

            DataTable oFilePropTable = null;
            DataRow[] oDataRow = null;
            List<string> oParms = null, oVariants = null, oConditions = null;
            string sLocalPath = string.Empty, sSetField = string.Empty, sLocalPath1 = string.Empty, sSql = string.Empty;
            // The -1 defaults do not survive a failed int.TryParse, which writes 0 to its out
            // argument; for example, an empty IDOC_ID in the file properties leaves iDocId at 0,
            // not -1.
            int iFileId = -1, iXrefId = -1, iInternalRevNum = -1, iVersionNum = -1, iDocId = -1, iVaultype = -1, iCheckOut = -1;
            int iIsEncrypted = 0;
            // Despite its name, this flag means "delete the downloaded temp copy in finally"; it
            // is set only on the failure paths that come after the main file has been copied.
            var isFileCheckedOut = false;
            // True only when Begin succeeded in the metadata branch; the finally block then
            // commits on success and rolls back on any failure.
            var bInTransaction = false;

            DataSet oDs = null;
            DataSet oMetaDs = null;

            CEnumerator.Document.DocumentType iDocType = CEnumerator.Document.DocumentType.GSBlank;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Validate incoming Dataset for File Id
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN")
                    || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1
                    || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId))
                {
                    // Message 2 covers a missing dataset, table or row, and a FILE_ID that does
                    // not parse as an integer.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2));
                    return oRetValue;
                }

               
                // A PROCESS_ID that does not parse gives 0, which is still stamped onto every
                // external reference that copies successfully; a missing column throws and is
                // reported by the catch block.
                int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PROCESS_ID"].ToString(), out int iProcessId);

                // Initialize objects
                oDbManager = new CDBManager(ref moBaton);
                var oUtlManager = new CUtility(ref moBaton);
               
                oVariants = new List<string>();
                oVariants.Add(iFileId.ToString());
                // Query 269 takes the file id as its only variant and must return IDOC_ID and
                // DOC_TYPE in its first row.
                sSql = CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 269, oVariants);
                DataSet oDs1 = new DataSet();
                oDs1 = oDbManager.GetData(sSql);

                if (oDs1 == null || oDs1.Tables.Count < 1 || oDs1.Tables[0].Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 258));
                    return oRetValue;
                }
                int.TryParse(oDs1.Tables[0].Rows[0]["IDOC_ID"].ToString(), out iDocId);
                // This is an unboxing cast, so the stored DOC_TYPE value must match the enum's
                // underlying type exactly; a DBNull or another numeric type throws into the catch
                // block.
                iDocType = (CEnumerator.Document.DocumentType)oDs1.Tables[0].Rows[0]["DOC_TYPE"];

                if (iDocType == CEnumerator.Document.DocumentType.GSExternal || iDocType == CEnumerator.Document.DocumentType.GSFlash || iDocType == CEnumerator.Document.DocumentType.GSLezzer)
                {
                    // Revision data is written on behalf of the check out, so the user must be allowed to check out first
                    if (!CanUserDoThisOperation(iDocId, moBaton.msLoginName, CEnumerator.Document.Operations.CheckOut))
                        return oRetValue;

                    oMetaDs = new DataSet();
                    oMetaDs = GetSchemaUpdateDocument();
                    // The column is added only when the schema lacks it; the finally block removes
                    // it again whether it was added here or came from the schema.
                    if(!oMetaDs.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_METADATA_SECURITY"))
                    {
                        oMetaDs.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_METADATA_SECURITY", typeof(int));
                    }
                    var oMetaRow = oMetaDs.Tables["INPUT_MAIN"].NewRow();
                    oMetaRow["PROCESS_ID"] = 1;
                    oMetaRow["IDOC_ID"] = iDocId;
                   
                    // The revision index and value are copied only when REV_REQUIRED is exactly
                    // "1"; values such as "true" or "2" leave them unset.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQUIRED"].ToString().Length > 0 && oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_REQUIRED"].ToString().Equals("1"))
                    {
                        oMetaRow["REV_NO_INDEX"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"];
                        oMetaRow["REV_NO_VALUE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_VALUE"];
                    }

                    // All four user revision and lifecycle fields are copied together when either
                    // the user revision value or LCS_CODE is non-empty; for example, LCS_CODE "A"
                    // with an empty user revision value still copies all four.
                    if (oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"].ToString().Length > 0 || oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"].ToString().Length > 0)
                    {
                        oMetaRow["USER_REV_NO_VALUE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"];
                        oMetaRow["USER_REV_SERIES_ID"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"];
                        oMetaRow["USER_REV_NO_INDEX"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"];
                        oMetaRow["LCS_CODE"] = oDsInput.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"];
                    }

                    // Set on the row handed to UpdateDocument, so this update is not subject to
                    // the edit metadata security check that a normal update would meet.
                    oMetaRow["SKIP_EDIT_METADATA_SECURITY"] = 1;

                    oMetaDs.Tables["INPUT_MAIN"].Rows.Add(oMetaRow);
                    // The revision update is written before ValidateCheckOut and the checked-out
                    // test, in a transaction that the finally block commits only with the check out.
                    bInTransaction = oDbManager.DBTransaction(CEnumerator.DBManager.DBTransactionCode.Begin) == CEnumerator.ReturnCode.GSSuccess;
                    // Only GSFailed stops the check out here; any other return code carries on. An
                    // early return still reaches the finally block, which rolls the transaction
                    // back.
                    var oReturnValue = UpdateDocument(oMetaDs, false, false);
                    if(oReturnValue == CEnumerator.ReturnCode.GSFailed)
                    {
                        return oRetValue;
                    }

                    var oParam = new DataSet();
                    CSQLManager.MakeParm(ref oParam, "IDOC_ID", CEnumerator.DBManager.DataTypes.Int32, iDocId.ToString(), CEnumerator.DBManager.DBOperators.ItemType);

                    // Reads DOC_INFO.FILE_ID for the document, overwriting the file id from the
                    // input, because the metadata update may have changed which file the document
                    // points to.
                    if (oDbManager.GetFieldValue("DOC_INFO", "FILE_ID", ref iFileId, oParam) != CEnumerator.ReturnCode.GSSuccess)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 258));
                        return oRetValue;
                    }

                    // Written back so that ValidateCheckOut and every later step work on the
                    // reread file id rather than the one the caller sent.
                    oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"] = iFileId;
                }


                // Validate Check Out
                if (ValidateCheckOut(ref oDsInput) != CEnumerator.ReturnCode.GSSuccess)
                    return oRetValue;

                // Gets File Properties for File Id provided
               oFilePropTable = GetFileProperties(iFileId);

                // Message 258 covers every "file or document not found" case in this method.
                if (oFilePropTable == null || oFilePropTable.Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 258));
                    return oRetValue;
                }

                // Replaces the document id found by query 269 with the one in the file properties;
                // a value of 0 or less later skips the external references and the WIP change, and
                // the log entry then uses the file id instead.
                int.TryParse(oFilePropTable.Rows[0]["IDOC_ID"].ToString(), out iDocId);
                int.TryParse(oFilePropTable.Rows[0]["INT_REV_NO"].ToString(), out iInternalRevNum);
                int.TryParse(oFilePropTable.Rows[0]["VERSION_NO"].ToString(), out iVersionNum);
                int.TryParse(oFilePropTable.Rows[0]["VAULT_TYPE"].ToString(), out iVaultype);
                int.TryParse(oFilePropTable.Rows[0]["IS_ENCRYPTED"].ToString(), out iIsEncrypted);


                // For vault type 1 the input row is flagged with MANAGE_W_DRIVE_CHECKOUT_XML = 1,
                // and the column is added first when the caller's table lacks it.
                if (iVaultype == 1)
                {
                    
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PRESERVE_ORIGINAL_FILE"].ToString(), out int iPreserveOriginalFile);
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MANAGE_W_DRIVE_CHECKOUT_XML"))
                    {
                           oDsInput.Tables["INPUT_MAIN"].Columns.Add("MANAGE_W_DRIVE_CHECKOUT_XML", typeof(int));
                          oDsInput.Tables["INPUT_MAIN"].Rows[0]["MANAGE_W_DRIVE_CHECKOUT_XML"] = 1;
                    }
                    else
                    {
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["MANAGE_W_DRIVE_CHECKOUT_XML"] = 1;
                    }
                }

                if (iDocId > 0)
                {
                    // The count check looks at Tables[0] while the loop addresses XREF_DETAILS by
                    // name, so GetExternalRefDetails is expected to return that table first.
                    GetExternalRefDetails(iDocId, ref oDsXref);
                    if (oDsXref != null && oDsXref.Tables.Count > 0 && oDsXref.Tables[0].Rows.Count > 0 )
                    {
                        if (!oDsXref.Tables["XREF_DETAILS"].Columns.Contains("FILE_URL"))
                        {
                            oDsXref.Tables["XREF_DETAILS"].Columns.Add("FILE_URL", typeof(string));
                        }
                        if(!oDsXref.Tables["XREF_DETAILS"].Columns.Contains("PROCESS_ID"))
                        {
                            oDsXref.Tables["XREF_DETAILS"].Columns.Add("PROCESS_ID",typeof(int));
                        }
                        if(!oDsXref.Tables["XREF_DETAILS"].Columns.Contains("_PROCESS_STATUS_"))
                        {
                            oDsXref.Tables["XREF_DETAILS"].Columns.Add("_PROCESS_STATUS_",typeof(string));
                        }
                        // A reference whose copy fails keeps FILE_URL, PROCESS_ID and status
                        // unset, and the loop moves on; a failed reference does not fail the check
                        // out.
                        for (int t = 0; t < oDsXref.Tables["XREF_DETAILS"].Rows.Count; t++)
                        {
                            oDataRow = null;
                            int.TryParse(oDsXref.Tables["XREF_DETAILS"].Rows[t]["FILE_ID"].ToString(), out iXrefId);
                            sLocalPath = string.Empty;

                            if (CopyFromVault(iXrefId, moBaton.iServerId, ref sLocalPath) == CEnumerator.ReturnCode.GSSuccess)
                            {
                                oDsXref.Tables["XREF_DETAILS"].Rows[t]["FILE_URL"] = sLocalPath;
                                oDsXref.Tables["XREF_DETAILS"].Rows[t]["PROCESS_ID"] = iProcessId;
                                oDsXref.Tables["XREF_DETAILS"].Rows[t]["_PROCESS_STATUS_"] = 1;
                               // The filter matches every row of the same document, this row
                               // included, so each of them receives the path; for example, rows 0
                               // and 2 both with IDOC_ID 55 get row 0's path, and row 2's own copy
                               // later overwrites it.
                               oDataRow =  oDsXref.Tables["XREF_DETAILS"].Select("IDOC_ID = "+oDsXref.Tables["XREF_DETAILS"].Rows[t]["IDOC_ID"]);
                                if( oDataRow != null && oDataRow.Length>0)
                                {
                                    for(var i = 0; i < oDataRow.Length; i++)
                                    {
                                        oDataRow[i]["FILE_URL"] = sLocalPath;
                                    }
                                }
                            }
                        }
                    }
                }

                // Reset so the last external reference path is not taken for the main file's path
                // if its copy fails.
                sLocalPath = string.Empty;
                
                // A failed main copy returns with isFileCheckedOut still false, so the finally
                // block tries no cleanup.
                if (CopyFromVault(iFileId, moBaton.iServerId, ref sLocalPath) != CEnumerator.ReturnCode.GSSuccess)
                    return oRetValue;

                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FILE_URL"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("FILE_URL", typeof(string));
                }
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("VAULT_TYPE"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("VAULT_TYPE", typeof(int));
                }
                if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("IS_ENCRYPTED"))
                {
                    oDsInput.Tables["INPUT_MAIN"].Columns.Add("IS_ENCRYPTED", typeof(int));
                }

                // The caller gets back the local path of the copy and the vault and encryption
                // flags taken from the first property read.
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = sLocalPath;
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["VAULT_TYPE"] = iVaultype;
                oDsInput.Tables["INPUT_MAIN"].Rows[0]["IS_ENCRYPTED"] = iIsEncrypted;

                // Get File Properties
                oFilePropTable = null;
                // Reread after the copy so that the IS_CHECKEDOUT test reflects the current state,
                // not the state before validation and copying.
                oFilePropTable = GetFileProperties(iFileId);

                // Validate File Properties got from DB
                if (oFilePropTable == null || oFilePropTable.Rows.Count < 1)
                {
                    // From here on a failure sets isFileCheckedOut, so the finally block deletes
                    // the copy just downloaded.
                    isFileCheckedOut = true;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 258));
                    return oRetValue;
                }

                // Only the value 1 blocks the check out; an empty or unparseable value becomes 0
                // and lets it go ahead.
                int.TryParse(oFilePropTable.Rows[0]["IS_CHECKEDOUT"].ToString(), out iCheckOut);

                // Validate if file is alredy check out sent message and return
                if (iCheckOut == 1)
                {
                    isFileCheckedOut = true;
                    oParms = new List<string>();
                    oParms.Add(oFilePropTable.Rows[0]["COUT_BY"].ToString());
                    // Message 42 takes the name of the user who holds the existing check out as
                    // its parameter.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 42, oParms));
                    return oRetValue;
                }

                // Make Update DB entries for Check Out for audit trail
                oConditions = new List<string>();

                // COUT_PATH, MAC_ID and COUT_COMMENT are read from the input row, so these columns
                // must exist; a missing one throws into the catch block. COUT_ON is taken from
                // GetDate, accurate to seconds.
                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "IS_CHECKEDOUT", CEnumerator.DBManager.DataTypes.Int32, "1", CEnumerator.DBManager.DBOperators.ItemType);
                CSQLManager.MakeParm(ref oDs, "COUT_BY", CEnumerator.DBManager.DataTypes.VarChar, moBaton.msLoginName, CEnumerator.DBManager.DBOperators.ItemType);
                CSQLManager.MakeParm(ref oDs, "COUT_ON", CEnumerator.DBManager.DataTypes.DateTime, oToolsManager.GetDate(CEnumerator.TimeAccuracy.ToSeconds), CEnumerator.DBManager.DBOperators.ItemType);
                CSQLManager.MakeParm(ref oDs, "COUT_PATH", CEnumerator.DBManager.DataTypes.VarChar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["COUT_PATH"].ToString(), CEnumerator.DBManager.DBOperators.ItemType);
                    CSQLManager.MakeParm(ref oDs, "COUT_MCID", CEnumerator.DBManager.DataTypes.VarChar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAC_ID"].ToString(), CEnumerator.DBManager.DBOperators.ItemType);
                    CSQLManager.MakeParm(ref oDs, "COUT_COMMENT", CEnumerator.DBManager.DataTypes.VarChar, oDsInput.Tables["INPUT_MAIN"].Rows[0]["COUT_COMMENT"].ToString(), CEnumerator.DBManager.DBOperators.ItemType);
                
                // The SET clause is built with the client's time zone, which presumably applies to
                // the COUT_ON value.
                sSetField = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);

                // Prepare parameters
                oParms = new List<string>();
                oParms.Add(sSetField);
                oParms.Add(iFileId.ToString());

                oVariants = new List<string>();
                // Create check out record
                oVariants.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1007, oParms));

                // If WIP is checked, change the document status
                if (iDocId > 0 && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAKE_WIP") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAKE_WIP"].ToString().Equals("1")
                    && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAKE_WIP") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAKE_WIP"].ToString().Equals("1"))
                {
                    // The WIP status change (DOC_STATUS 0 through statement 1001) joins the same
                    // list, so it runs in the same ExecuteSQL call as the check out record.
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "DOC_STATUS", CEnumerator.DBManager.DataTypes.Int32, "0", CEnumerator.DBManager.DBOperators.ItemType);

                    sSetField = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDs);

                    oParms = new List<string>();
                    oParms.Add(sSetField);
                    oParms.Add(iDocId.ToString());

                    oVariants.Add(CSQLManager.GetSQL(CEnumerator.Modules.BIZLOGIC, 1001, oParms));
                }

                // The list always holds statement 1007 at this point, so the count test always
                // passes; an execution failure reports DBMANAGER message 26.
                if (oVariants.Count > 0 && oDbManager.ExecuteSQL(oVariants) != CEnumerator.ReturnCode.GSSuccess)
                {
                    isFileCheckedOut = true;
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DBMANAGER, 26));
                    return oRetValue;
                }

                // Log operation
                if (iDocId > 0)
                    LogOperation(CEnumerator.Document.Operations.CheckOut, iDocId, -1, iInternalRevNum, iVersionNum, "Document checked out.");
                else
                    LogOperation(CEnumerator.Document.Operations.CheckOut, -1, iFileId, iInternalRevNum, iVersionNum, "File checked out.");
                // If WIP is checked, log it
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MAKE_WIP") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["MAKE_WIP"].ToString().Equals("1"))
                    LogOperation(CEnumerator.Document.Operations.StatusChange, iDocId, -1, iInternalRevNum, iVersionNum, "Status changed to work in progress on check out");

                // Set last, so any earlier return or exception leaves GSFailed, and the finally
                // block then rolls back rather than commits.
                oRetValue = CEnumerator.ReturnCode.GSSuccess;
            }
            catch (System.Exception ex)
            {
                // The exception text becomes the parameter of message 1, and the return value
                // stays GSFailed.
                oParms = new List<string>();
                oParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oParms));
            }
            finally
            {
                // If there is a temp copy downloaded, delete it
                if (isFileCheckedOut && sLocalPath.Length > 0)
                {
                    try
                    {
                        // The temp folder path is joined to the copy's file name by string
                        // concatenation, so the folder path is expected to end in a directory
                        // separator for the deletion to find the file.
                        sLocalPath1 = new CFileManager(ref moBaton).GetTempFilePath();
                        sLocalPath1 = Path.Combine(sLocalPath1 + Path.GetFileName(sLocalPath));

                        if (File.Exists(sLocalPath1))
                            File.Delete(sLocalPath1);
                        // After the copy is deleted, FILE_URL is dropped from the input table so
                        // the caller is not handed a path to a removed file.
                        if(oDsInput != null && oDsInput.Tables.Count > 0 && oDsInput.Tables.Contains("INPUT_MAIN") && oDsInput.Tables["INPUT_MAIN"].Rows.Count> 0 && oDsInput.Tables["INPUT_MAIN"].Columns.Contains("FILE_URL"))
                        {
                            oDsInput.Tables["INPUT_MAIN"].Columns.Remove("FILE_URL");
                        }

                    }
                    catch (System.Exception ex)
                    {
                        // A cleanup error adds a message but leaves the return value unchanged.
                        oParms = new List<string>();
                        oParms.Add(ex.Message);
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oParms));
                    }
                }
                // Runs whether or not the check out succeeded, leaving oMetaDs without the helper
                // column.
                if(oMetaDs != null && oMetaDs.Tables.Count > 0 && oMetaDs.Tables.Contains("INPUT_MAIN") && oMetaDs.Tables["INPUT_MAIN"].Rows.Count> 0 && oMetaDs.Tables["INPUT_MAIN"].Columns.Contains("SKIP_EDIT_METADATA_SECURITY"))
                {
                    oMetaDs.Tables["INPUT_MAIN"].Columns.Remove("SKIP_EDIT_METADATA_SECURITY");
                }


                // A failed commit turns an otherwise successful check out into GSFailed, so the
                // caller never sees success for changes that were not committed.
                if (bInTransaction && oDbManager.DBTransaction(oRetValue == CEnumerator.ReturnCode.GSSuccess ? CEnumerator.DBManager.DBTransactionCode.Commit : CEnumerator.DBManager.DBTransactionCode.Rollback) != CEnumerator.ReturnCode.GSSuccess)
                {
                    oRetValue = CEnumerator.ReturnCode.GSFailed;
                }

                // Closes the diagnosis started at the top of the try block and runs on every exit
                // path.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                oDbManager = null;
                oDs = null;
                oFilePropTable = null;
                oDataRow = null;
                oVariants = null;
                oConditions = null;
                oParms = null;
                oToolsManager = null;
            }

            return oRetValue;
        }
        /// <summary>
        /// Checks, without writing to the database, whether the file in INPUT_MAIN can have its
        /// check out undone. The steps are: valid input, ValidateDataUndoCheckOut, existing file
        /// properties, an open check out, the EditOtherUsersCheckOut right when another user holds
        /// the check out, and the Undocheckout operation right. It returns GSSuccess only when
        /// every check passes. For vault type 1 it then also sets MANAGE_W_DRIVE_CHECKOUT_XML = 1
        /// on the caller's row.
        /// </summary>
        public CEnumerator.ReturnCode ValidateUndoCheckOut(ref DataSet oDsInput)
        {
            // Initialize default objects
            var oDiagnostics = new CDiagnostics(ref moBaton);
            CSecurity oSecurityManager = null;

            // Default return value
            var oRetValue = CEnumerator.ReturnCode.GSFailed;

            DataSet oOpenCheckOutsDs = null;
            DataTable oFilePropTable = null;
            List<string> oParms = null;
            int iFileId = -1, iDocId = -1, iVaultType = 0;

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);

                // Validate input dataset
                if (oDsInput == null || oDsInput.Tables.Count < 1 || !oDsInput.Tables.Contains("INPUT_MAIN") || oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1 || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2));
                    return oRetValue;
                }

                
                // Checks the request data before any file lookup, so a rejected request never
                // loads file properties.
                if (ValidateDataUndoCheckOut(oDsInput) != CEnumerator.ReturnCode.GSSuccess)
                   return  oRetValue;

                // Initalize
                oSecurityManager = new CSecurity(ref moBaton);

                // Get file properties
                oFilePropTable = GetFileProperties(iFileId);

                // Validate file properties
                if (oFilePropTable == null || oFilePropTable.Rows.Count < 1)
                {
                    // Unlike CheckOut, a missing file here reports message 19.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 19));
                    return oRetValue;
                }

                int.TryParse(oFilePropTable.Rows[0]["IDOC_ID"].ToString(), out iDocId);
                // An unparseable vault type becomes 0, so the vault flag below is not set.
                int.TryParse(oFilePropTable.Rows[0]["VAULT_TYPE"].ToString(), out iVaultType);


                // Get check outs for this file
                if (!IsFileCheckedOut(iFileId, ref oOpenCheckOutsDs))
                {
                    // IsFileCheckedOut also fills oOpenCheckOutsDs, whose first row supplies
                    // COUT_BY for the ownership test that follows.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 69));
                    return oRetValue;
                }

                // If checked out by an another user, check for privilege
                if (oOpenCheckOutsDs != null && oOpenCheckOutsDs.Tables.Count > 0 && oOpenCheckOutsDs.Tables[0].Rows.Count > 0 && !oOpenCheckOutsDs.Tables[0].Rows[0]["COUT_BY"].ToString().Equals(moBaton.msLoginName) && oSecurityManager.CheckSecurity(CEnumerator.Objects.Document, iDocId, CEnumerator.Document.Security.EditOtherUsersCheckOut, moBaton.msLoginName) != CEnumerator.SecurityAccess.Allowed)
                    return oRetValue;

                // Check privilege of current user
                if (!CanUserDoThisOperation(iDocId, moBaton.msLoginName, CEnumerator.Document.Operations.Undocheckout))
                    return oRetValue;

                // Same flagging as in CheckOut, done only after every permission check has passed.
                if (iVaultType == 1)
                {
                    if (!oDsInput.Tables["INPUT_MAIN"].Columns.Contains("MANAGE_W_DRIVE_CHECKOUT_XML"))
                    {
                        oDsInput.Tables["INPUT_MAIN"].Columns.Add("MANAGE_W_DRIVE_CHECKOUT_XML", typeof(int));
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["MANAGE_W_DRIVE_CHECKOUT_XML"] = 1;
                    }
                    else
                    {
                        oDsInput.Tables["INPUT_MAIN"].Rows[0]["MANAGE_W_DRIVE_CHECKOUT_XML"] = 1;
                    }
                }

                // Reached only when every check above has passed; every earlier return leaves
                // GSFailed.
                oRetValue = CEnumerator.ReturnCode.GSSuccess;
            }
            catch (System.Exception ex)
            {
                oParms = new List<string>();
                oParms.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, oParms));
            }
            finally
            {
                // Runs on every return path, including the early validation failures.
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.End);

                oDiagnostics = null;
                oSecurityManager = null;
                oOpenCheckOutsDs = null;
                oParms = null;
            }

            return oRetValue;
        }
    }
}
