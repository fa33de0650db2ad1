/*
 * Handles file-related document operations: checking an upload against a per-user size limit,
 * deleting a file, fetching a file's delete details by document type, building an
 * association-status filter from a bitmask, and building the empty input schema for document
 * search. Every instance method shares moBaton, which supplies the login name, user id, server id
 * and client time zone, and collects messages for the caller in Messages. Most methods start at
 * INVALID_USER and switch to PROCESS_COMPLETED only at the end of the try block, so any early
 * return or caught exception reports failure. CDiagnostics logs method entry inside the try and
 * exit in finally, so exit is logged on every return path. GetDeleteFileInfo names its result
 * table INPUT_FILE_INFO, which is the table DeleteFile reads per-object detail records from.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Wrench_DataContract.Document;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Radar;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Returns PROCESS_COMPLETED when the CHECK_FOR_UPLOAD_LIMIT_EXCEEDED query for this size
        /// and the current login returns no rows, and INVALID_USER otherwise.
        /// </summary>
        public CEnumerator.ReturnCode RestrictFileUpload(long lFileSizeByte)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            // INVALID_USER is the default, so a thrown exception also ends in INVALID_USER once
            // the message is recorded.
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.INVALID_USER;
            DataSet oDs = null;
            List<string> oSQLParms = null;
            List<SQL> oSQLQueries = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                oSQLParms = new List<string>();
                // The parameter order matters to the mapped SQL: file size in bytes first, then
                // login name.
                oSQLParms.Add(lFileSizeByte.ToString());    
                // Each single quote is doubled so the login name can sit inside a quoted SQL
                // string literal; for example O'Neil becomes O''Neil.
                oSQLParms.Add(moBaton.msLoginName.ToString().Replace("'", "''"));

                oSQLQueries = new List<SQL>();
                SQL sqlQuery = new SQL();
                sqlQuery.Query = CSQLManager.GetSQL(CEnumerator.Modules.FILE, (int)CSQLMappings.FILE.CHECK_FOR_UPLOAD_LIMIT_EXCEEDED, oSQLParms);
                oSQLQueries.Add(sqlQuery);

                // Exactly one query was just added, so this block always runs.
                if (oSQLQueries.Count > 0)
                {
                    oDs = new CDBManager(ref moBaton).GetData(oSQLQueries, false);

                    // A null DataSet and a result with at least one row are both treated as limit
                    // exceeded; only a non-null result with no tables or an empty first table
                    // passes.
                    if (oDs == null || (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0))
                    {
                        eReturnCode = CEnumerator.ReturnCode.INVALID_USER;
                        return eReturnCode;
                    }
                }

                eReturnCode = CEnumerator.ReturnCode.PROCESS_COMPLETED;
            }
            catch (Exception oException)
            {
                // The raw exception text is added without going through CMsgManager, unlike the
                // other methods here.
                moBaton.Messages.Add(oException.Message);
            }
            finally
            {
                // This runs on the early return above as well, so exit is always logged.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiag = null;
                oSQLParms = null;
                oDs = null;
                oSQLQueries = null;
            }

            return eReturnCode;
        }
        /// <summary>
        /// Deletes the file named by INPUT_MAIN.FILE_ID: it queues a recycle-bin record and either
        /// soft-delete or hard-delete statements, runs them in one batch, and then removes the
        /// physical file from the vault only for a permanent delete of an uploaded file.
        /// </summary>
        public CEnumerator.ReturnCode DeleteFile(DataSet oDsInput, Boolean blDeleteFile = false)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.INVALID_USER;

            // The value stays -1 only until TryParse runs; int.TryParse writes 0 to its out
            // argument on failure, and the same holds for the other -1 values below that are
            // filled by TryParse.
            int iFileId = -1;
            List<string> _WhereClauseCollection = null;
            List<string> oSQLStmts = null;
            List<string> oStrArray = null;
            CDBManager oDBManager;
            DataSet oDsFileData = null;
            DataSet oDsFileInfo = null;
            string sFullFilePath = string.Empty;
            CFileManager oFileManager = null;
            List<string> oErrorsList = new List<string>();
            int iUploadStatus = -1;
            int iIsVaultInDiffDomain = -1;
            string sVaultUserName = string.Empty;
            string sVaultPassword = string.Empty;
            int iPermentDeleteFile = -1;
            // oTools supplies the DELETED_ON timestamp at millisecond accuracy.
            CTools oTools = new CTools(ref moBaton);
            string sSetStatement = string.Empty;

            try
            {

                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                oDBManager = new CDBManager(ref moBaton);

                //Checking for FILE_ID 
                //<INPUT_MAIN>
                //  <FILE_ID>?</FILE_ID>
                //</INPUT_MAIN>
                if (oDsInput == null || oDsInput.Tables.Count < 1 || (oDsInput != null && !oDsInput.Tables.Contains("INPUT_MAIN")) || (oDsInput != null && oDsInput.Tables["INPUT_MAIN"].Rows.Count < 1) || !int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out iFileId))
                {
                    // The conditions short-circuit left to right, so a null DataSet, no tables, no
                    // INPUT_MAIN table, an empty INPUT_MAIN or a non-integer FILE_ID in the first
                    // row all land here. If the FILE_ID column is missing, the indexer throws
                    // instead and the catch block reports it.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FILE, (int)CDBMessage.FILE.INVALID_FILE_ID, null, (int)CEnumerator.MessageState.Client, "", new string[] { }));
                    return eReturnCode;
                }

                //Validating Filevisibility and isLocked 
                if (ValidateDeleteFile(oDsInput) == CEnumerator.ReturnCode.INVALID_USER)
                {
                    // Any result other than INVALID_USER from ValidateDeleteFile lets the deletion
                    // go ahead.
                    return eReturnCode;
                }

                oDsFileData = new DataSet();
                oDsFileInfo = new DataSet();
                //Get File Path , IsDeleted Flag and Vault server details
                _WhereClauseCollection = new List<string>();
                _WhereClauseCollection.Add(iFileId.ToString());
                _WhereClauseCollection.Add(moBaton.iServerId.ToString());
                // GET_FILE_INFO takes the file id, then the server id. Its first row supplies the
                // upload status, vault path, domain flag and vault credentials used later.
                oDsFileData = oDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.FILE, (int)CSQLMappings.FILE.GET_FILE_INFO, _WhereClauseCollection), false);

                if (oDsFileData == null || oDsFileData.Tables.Count == 0 || oDsFileData.Tables[0].Rows.Count == 0)
                {
                    // This message comes from the RADAR module, not FILE.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.RADAR, (int)CDBMessage.RADAR.DELETE_FILE_STATUS_ERROR, null, (int)CEnumerator.MessageState.Client, "", new string[] { }));
                    return eReturnCode;
                }

                // An unparsable status becomes 0, which later skips physical deletion because that
                // requires status 2.
                int.TryParse(oDsFileData.Tables[0].Rows[0]["UPLOAD_STATUS"].ToString(), out iUploadStatus);
                // Trimming makes a whitespace-only path count as empty in the later length check.
                sFullFilePath = oDsFileData.Tables[0].Rows[0]["VAULT_PATH"].ToString().Trim();

                //Vault server Details
                int.TryParse(oDsFileData.Tables[0].Rows[0]["IS_VAULT_IN_DIFF_DOMAIN"].ToString(), out iIsVaultInDiffDomain);
                // Credentials are read only for a vault in another domain. Otherwise they stay
                // empty, which later selects the default CFileManager.
                if (iIsVaultInDiffDomain == (int)CEnumerator.NodeIsVaultInDiffDomains.YES)
                {
                    sVaultUserName = oDsFileData.Tables[0].Rows[0]["VAULT_USER_NAME"].ToString();
                    sVaultPassword = oDsFileData.Tables[0].Rows[0]["VAULT_PASSWORD"].ToString();
                    if (sVaultPassword.Length > 0)
                    {
                        // The stored password is decrypted only when it is non-empty; an empty
                        // value is passed on as is.
                        sVaultPassword = new CCryptography(ref moBaton).DecryptString(sVaultPassword);
                    }
                }

                //<INPUT_MAIN>
                //  <PERMENANT_DELETE_FILE>?</PERMENANT_DELETE_FILE>
                //</INPUT_MAIN>
                if (oDsInput.Tables["INPUT_MAIN"].Columns.Contains("PERMENANT_DELETE_FILE") && oDsInput.Tables["INPUT_MAIN"].Rows[0]["PERMENANT_DELETE_FILE"] != DBNull.Value)
                {
                    // A non-null PERMENANT_DELETE_FILE in the first input row overrides the system
                    // setting. An unparsable value becomes 0 and is then compared against
                    // FileStatus.YES.
                    int.TryParse(oDsInput.Tables["INPUT_MAIN"].Rows[0]["PERMENANT_DELETE_FILE"].ToString(), out iPermentDeleteFile);
                    
                }
                else
                {
                    // With no override column, or a DBNull value, the flag comes from
                    // SYS_CONFIG.PERMENANT_DELETE_DOCUMENT.
                    oDBManager.GetFieldValue("SYS_CONFIG", "PERMENANT_DELETE_DOCUMENT", ref iPermentDeleteFile);
                }

                // Delete Doc in all tables 
                oSQLStmts = new List<string>();

                _WhereClauseCollection = new List<string>();
                _WhereClauseCollection.Add(iFileId.ToString());
                _WhereClauseCollection.Add(moBaton.iServerId.ToString());
                // The recycle-bin insert is queued first in both modes, so it is the first
                // statement in the batch whether the delete is soft or permanent.
                oSQLStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, (int)CSQLMappings.DOCUMENT.INSERT_FILE_MOVED_TO_RECYCLE_BIN, _WhereClauseCollection));

                // Any flag value other than FileStatus.YES leads to a soft delete: the FILE_INDEX
                // row is marked deleted and detail records are written, and the file stays on
                // disk.
                if (iPermentDeleteFile != (int)CEnumerator.FileStatus.YES)
                {
                    //FILE_INDEX_DEL, INTERNAL_REV_NO_DETAILS_DEL, VERSION_INFO_DEL
                    oDsFileInfo = null;
                    // IS_DELETED, DELETED_BY and DELETED_ON become the SET clause. IS_DELETED is
                    // passed as a String-typed value of FileStatus.YES.
                    CSQLManager.MakeParm(ref oDsFileInfo, CFields.ID.IS_DELETED, (int)CEnumerator.DBManager.DataTypes.String, ((int)CEnumerator.FileStatus.YES).ToString(), (int)CEnumerator.DBManager.DBOperators.EQUALTO);
                    CSQLManager.MakeParm(ref oDsFileInfo, CFields.ID.DELETED_BY, (int)CEnumerator.DBManager.DataTypes.Int, moBaton.iUserId.ToString(), (int)CEnumerator.DBManager.DBOperators.EQUALTO);
                    CSQLManager.MakeParm(ref oDsFileInfo, CFields.ID.DELETED_ON, (int)CEnumerator.DBManager.DataTypes.DateTime, oTools.GetDate(CEnumerator.TimeAccuracy.Milliseconds, false), (int)CEnumerator.DBManager.DBOperators.EQUALTO);
                    // GetSetStatement receives the client time zone together with the three
                    // parameters.
                    sSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, oDsFileInfo);


                    _WhereClauseCollection = new List<string>();
                    _WhereClauseCollection.Add(sSetStatement);
                    _WhereClauseCollection.Add(iFileId.ToString());
                    // UPDATE_FILE_INDEX takes the built SET clause first and the file id second.
                    oSQLStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.FILE, (int)CSQLMappings.FILE.UPDATE_FILE_INDEX, _WhereClauseCollection));
                    // Each INPUT_FILE_INFO row produces one FILE_INDEX_DEL_DTL record. The table
                    // may come from the caller's input, and GetDeleteFileInfo produces a table
                    // with this name.
                    if(oDsInput.Tables.Contains("INPUT_FILE_INFO") && oDsInput.Tables["INPUT_FILE_INFO"].Rows.Count>0)
                    {
                        for (int iFileInfoCount = 0; iFileInfoCount < oDsInput.Tables["INPUT_FILE_INFO"].Rows.Count; iFileInfoCount++)
                        {
                            // A fresh DataSet for each row keeps the previous row's parameters out
                            // of this record.
                            oDsFileInfo = new DataSet();
                            CSQLManager.MakeParm(ref oDsFileInfo, CFields.ID.FILE_ID, (int)CEnumerator.DBManager.DataTypes.Int, iFileId.ToString(), (int)CEnumerator.DBManager.DBOperators.EQUALTO);
                            // OBJECT_ID, OBJECT_TYPE, REMARKS, INT_REV_NO and VERSION_NO must
                            // exist as columns; a missing one throws, and the catch block reports
                            // it.
                            CSQLManager.MakeParm(ref oDsFileInfo, CFields.ID.OBJECT_ID, (int)CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_FILE_INFO"].Rows[iFileInfoCount]["OBJECT_ID"].ToString(), (int)CEnumerator.DBManager.DBOperators.EQUALTO);
                            CSQLManager.MakeParm(ref oDsFileInfo, CFields.ID.OBJECT_TYPE, (int)CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_FILE_INFO"].Rows[iFileInfoCount]["OBJECT_TYPE"].ToString(), (int)CEnumerator.DBManager.DBOperators.EQUALTO);
                            CSQLManager.MakeParm(ref oDsFileInfo, CFields.ID.REMARKS, (int)CEnumerator.DBManager.DataTypes.String, oDsInput.Tables["INPUT_FILE_INFO"].Rows[iFileInfoCount]["REMARKS"].ToString(), (int)CEnumerator.DBManager.DBOperators.EQUALTO);
                            CSQLManager.MakeParm(ref oDsFileInfo, CFields.ID.INT_REV_NO, (int)CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_FILE_INFO"].Rows[iFileInfoCount]["INT_REV_NO"].ToString(), (int)CEnumerator.DBManager.DBOperators.EQUALTO);
                            CSQLManager.MakeParm(ref oDsFileInfo, CFields.ID.VERSION_NO, (int)CEnumerator.DBManager.DataTypes.Int, oDsInput.Tables["INPUT_FILE_INFO"].Rows[iFileInfoCount]["VERSION_NO"].ToString(), (int)CEnumerator.DBManager.DBOperators.EQUALTO);
                            oSQLStmts.Add(CSQLManager.GetSQL("FILE_INDEX_DEL_DTL", oDsFileInfo));
                        }
                    }
                    else
                    {
                        // With no detail rows, a single record is written with OBJECT_ID 0, -1 for
                        // type, revision and version, and no REMARKS parameter.
                        oDsFileInfo = new DataSet();
                        CSQLManager.MakeParm(ref oDsFileInfo, CFields.ID.FILE_ID, (int)CEnumerator.DBManager.DataTypes.Int, iFileId.ToString(), (int)CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsFileInfo, CFields.ID.OBJECT_ID, (int)CEnumerator.DBManager.DataTypes.Int, "0", (int)CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsFileInfo, CFields.ID.OBJECT_TYPE, (int)CEnumerator.DBManager.DataTypes.Int, "-1", (int)CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsFileInfo, CFields.ID.INT_REV_NO, (int)CEnumerator.DBManager.DataTypes.Int, "-1", (int)CEnumerator.DBManager.DBOperators.EQUALTO);
                        CSQLManager.MakeParm(ref oDsFileInfo, CFields.ID.VERSION_NO, (int)CEnumerator.DBManager.DataTypes.Int, "-1", (int)CEnumerator.DBManager.DBOperators.EQUALTO);
                        oSQLStmts.Add(CSQLManager.GetSQL("FILE_INDEX_DEL_DTL", oDsFileInfo));
                    }
                }
                else
                {
                    //Delete file Index table
                    _WhereClauseCollection = new List<string>();
                    _WhereClauseCollection.Add(iFileId.ToString());
                    // A permanent delete reuses the same one-item list (file id) to remove the
                    // index, internal revision and version rows, in that order.
                    oSQLStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, (int)CSQLMappings.DOCUMENT.DELETE_DOCUMENT_INDEX, _WhereClauseCollection));

                    //Delete file Revision Table
                    oSQLStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, (int)CSQLMappings.DOCUMENT.DELETE_DOCUMENT_INTERNAL_REVISION, _WhereClauseCollection));

                    //Delete file Version Table
                    oSQLStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, (int)CSQLMappings.DOCUMENT.DELETE_DOCUMENT_VERSION, _WhereClauseCollection));
                }

                // All queued statements go to the database in one ExecuteSQL call, in list order.
                // Any result other than PROCESS_COMPLETED ends the method before the file on disk
                // is touched.
                if (oDBManager.ExecuteSQL(oSQLStmts) != CEnumerator.ReturnCode.PROCESS_COMPLETED)
                {
                    return eReturnCode;
                }

                //  Delete physical file  
                if (iUploadStatus == 2)
                {
                    // The physical file is removed only when UPLOAD_STATUS is 2, the vault path is
                    // non-empty and the delete is permanent. The database statements have already
                    // run by this point, so a failure below returns INVALID_USER after the rows
                    // were changed.
                    if (sFullFilePath.Length > 0)
                    {
                        if (iPermentDeleteFile == (int)CEnumerator.FileStatus.YES)
                        {
                            //if file is inside a vault in another domain, will use domain credentials to read the file
                            if (iIsVaultInDiffDomain == (int)CEnumerator.NodeIsVaultInDiffDomains.YES & sVaultUserName.Length > 0)
                            {
                                // The credentialed manager is given the directory part of the
                                // vault path, from Path.GetDirectoryName, along with the decrypted
                                // password. The single & evaluates both operands, and both are
                                // plain comparisons.
                                oFileManager = new CFileManager(ref moBaton, Path.GetDirectoryName(sFullFilePath), sVaultUserName, sVaultPassword);
                            }
                            else
                            {
                                // The default manager is used for a same-domain vault, or for a
                                // different-domain vault with no user name stored.
                                oFileManager = new CFileManager(ref moBaton);
                            }

                            // A result of -1 means the delete failed. Any errors collected in
                            // oErrorsList are passed on to moBaton.Messages.
                            if (oFileManager.DeleteFile(sFullFilePath, ref oErrorsList) == -1)
                            {
                                if ((oErrorsList != null && oErrorsList.Count > 0))
                                {
                                    moBaton.Messages.AddRange(oErrorsList);
                                }
                                return eReturnCode;
                            }
                        }
                    }
                }

                eReturnCode = CEnumerator.ReturnCode.PROCESS_COMPLETED;
            }
            catch (Exception oException)
            {
                oStrArray = new List<string>();
                oStrArray.Add(oException.Message);

                // Message 1 of the FILE module is filled with the exception text as its only
                // argument.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FILE, 1, oStrArray, (int)CEnumerator.MessageState.Client, "", new string[] { }));
            }
            finally
            {
                // This runs after every return above, so exit is logged even on validation
                // failures.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiag = null;
                _WhereClauseCollection = null;
                oStrArray = null;
                oSQLStmts = null;
                oDBManager = null;
                oDsFileData = null;
                sFullFilePath = null;
                oFileManager = null;
                oErrorsList = null;
                oDsFileInfo = null;


            }
            return eReturnCode;
        }
        /// <summary>
        /// Looks up the file's DOC_TYPE, chooses the delete-details query with or without
        /// revisions, and returns the result through oDsFileInfo with its first table renamed
        /// INPUT_FILE_INFO. The caller's DataSet is replaced, not filled.
        /// </summary>
        private CEnumerator.ReturnCode GetDeleteFileInfo(int iFileID, ref System.Data.DataSet oDsFileInfo)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBMgr = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.INVALID_USER;
            List<string> oStrArray = null;
            List<string> _WhereClauseCollection = null;
            DataSet oDsInput = null;
            int iFileType = -1;

            List<string> oSQLStmts = new List<string>();


            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                oDBMgr = new CDBManager(ref moBaton);

                // Ids of 0 or below are rejected with INVALID_FILE_ID, and no database call is
                // made.
                if (iFileID > 0)
                {
                    oDsInput = new DataSet();
                    CSQLManager.MakeParm(ref oDsInput, CFields.ID.FILE_ID, (int)CEnumerator.DBManager.DataTypes.Int, iFileID.ToString(), (int)CEnumerator.DBManager.DBOperators.EQUALTO);
                    // DOC_TYPE is read from FILE_INDEX with FILE_ID as the only filter.
                    oDBMgr.GetFieldValue("FILE_INDEX", "DOC_TYPE", ref iFileType, oDsInput);

                    // && binds tighter than ||, so the inclusive range from DXF to LIVE_EDIT is
                    // one alternative and each listed type is another. Any matching type gets the
                    // query that includes revisions.
                    if (iFileType >= (int)CEnumerator.DocType.DXF && iFileType <= (int)CEnumerator.DocType.LIVE_EDIT || iFileType == (int)CEnumerator.DocType.AUTO_CAD || iFileType == (int)CEnumerator.DocType.OFFICE_XL || iFileType == (int)CEnumerator.DocType.OFFICE_PPT || iFileType == (int)CEnumerator.DocType.OFFICE_DOC || iFileType == (int)CEnumerator.DocType.OFFICE_RTF || iFileType == (int)CEnumerator.DocType.MPP || iFileType == (int)CEnumerator.DocType.VISIO || iFileType == (int)CEnumerator.DocType.PHOTOSHOP || iFileType == (int)CEnumerator.DocType.MS_PROJECT_SCHEDULE || iFileType == (int)CEnumerator.DocType.IGES || iFileType == (int)CEnumerator.DocType.UNKNOWN || iFileType == (int)CEnumerator.DocType.ATTACHMENTS || iFileType == (int)CEnumerator.DocType.OFFICE_XML_DOC || iFileType == (int)CEnumerator.DocType.OFFICE_XML_ATTACHMENTS || iFileType == (int)CEnumerator.DocType.OFFICE_XML_PPT || iFileType == (int)CEnumerator.DocType.OFFICE_XML_XL || iFileType == (int)CEnumerator.DocType.OFFICE_XML_XL_MACRO)
                    {
                        _WhereClauseCollection = new List<string>();
                        _WhereClauseCollection.Add(iFileID.ToString());
                        oSQLStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, (int)CSQLMappings.DOCUMENT.GET_DOCUMENT_DELETE_WITH_REVISIONS, _WhereClauseCollection));


                    }
                    else
                    {
                        _WhereClauseCollection = new List<string>();
                        _WhereClauseCollection.Add(iFileID.ToString());
                        // Every other document type, including an unparsed -1, gets the plain
                        // delete-details query.
                        oSQLStmts.Add(CSQLManager.GetSQL(CEnumerator.Modules.DOCUMENT, (int)CSQLMappings.DOCUMENT.GET_DOCUMENT_DELETE, _WhereClauseCollection));

                    }

                    // The new DataSet is immediately replaced by GetData's result, so the caller
                    // can receive null.
                    oDsFileInfo = new DataSet();
                    oDsFileInfo = oDBMgr.GetData(oSQLStmts, false);

                    if (oDsFileInfo != null && oDsFileInfo.Tables.Count > 0)
                    {
                        // Only the first table is renamed. INPUT_FILE_INFO is the name DeleteFile
                        // looks for when writing per-object detail records.
                        oDsFileInfo.Tables[0].TableName = "INPUT_FILE_INFO";
                    }
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FILE, (int)CDBMessage.FILE.INVALID_FILE_ID, null, (int)CEnumerator.MessageState.Client, "", new string[] { }));
                    return eReturnCode;
                }

                // PROCESS_COMPLETED is returned even when GetData gave null or no tables, so
                // callers must check oDsFileInfo themselves.
                eReturnCode = CEnumerator.ReturnCode.PROCESS_COMPLETED;
            }
            catch (Exception oException)
            {
                oStrArray = new List<string>();
                oStrArray.Add(oException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FILE, 1, oStrArray, (int)CEnumerator.MessageState.Client, "", new string[] { }));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiag = null;
                oDBMgr = null;
                oStrArray = null;
                oDsInput = null;
                _WhereClauseCollection = null;
            }
            return eReturnCode;
        }
        /// <summary>
        /// Returns, in ascending order, every value from iData up to iLimit inclusive that has all
        /// of iData's bits set. Example: iData 2, iLimit 7 checks 2 through 7 and keeps 2, 3, 6 and
        /// 7, because 4 and 5 lack bit 2. iData above iLimit gives an empty array, and iData 0
        /// gives every value from 0 to iLimit.
        /// </summary>
        public static int[] GetPossibilities(int iData, int iLimit)
        {
            // iTemp keeps the original mask because iData itself is advanced as the loop counter.
            int iTemp = iData;
            System.Collections.ArrayList oAList = new System.Collections.ArrayList();

            try
            {
                // iLimit must be below int.MaxValue. Incrementing past it wraps in unchecked
                // arithmetic, so the loop condition would never turn false.
                for (; iData <= iLimit; iData++)
                {
                    // The AND equals the mask only when every mask bit is present in the
                    // candidate.
                    if ((iData & iTemp) == iTemp)
                        oAList.Add(iData);
                }
                int[] oArray = new int[oAList.Count];
                for (int i = 0; i < oAList.Count; i++)
                {
                    // The ArrayList holds boxed ints, so each is converted back to int.
                    oArray[i] = Convert.ToInt32(oAList[i]);
                }

                return oArray;
            }
            finally
            {
                oAList = null;
            }
        }
        /// <summary>
        /// Builds an SQL fragment that ORs together every ASSOCIATION_STATUS value containing all
        /// bits of the given status. For example, values 2 and 3 give "(ASSOCIATION_STATUS = 2 OR
        /// ASSOCIATION_STATUS = 3) ".
        /// </summary>
        private String CreateCriteaForAsciationStatus(CEnumerator.Document.AssoicationStatus eAssociationStatus)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            string sTemp = string.Empty;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);

                // AlreadySelected serves as the upper bound for the candidate values.
                int[] iArray = GetPossibilities((int)eAssociationStatus, (int)CEnumerator.Document.AssoicationStatus.AlreadySelected);
                sTemp += "(";
                for (int i = 0; i < iArray.Length; i++)
                {
                    sTemp = sTemp + "ASSOCIATION_STATUS = " + iArray[i] + " OR ";
                }
                // Cutting 4 characters removes the trailing " OR ". If no values matched, the
                // string is just "(", Substring gets a negative length and throws, and the
                // exception leaves after finally logs exit.
                sTemp = sTemp.Substring(0, sTemp.Length - 4) + ") ";
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiag = null;
            }
            return sTemp;
        }
        /// <summary>
        /// Returns an empty DataSet describing the document-search input: INPUT_MAIN plus seven
        /// child tables, each carrying PROCESS_ID to tie its rows to a main row.
        /// </summary>
        public DataSet GetSchemaDocumentSearch()
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            DataSet oInputDS = new DataSet();
            DataTable oInputTable = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodEntry);
                //// Prepare Input Structure
                //// <PROCESS_ID> <ROW_COUNT> <PAGE_NUMBER> <SEARCH_TYPE>          
                //// <SEARCH_PURPOSE> <DOC_CRITERIA_DETAILS> </DOC_CRITERIA_DETAILS>
                //// </SEARCH_PURPOSE> <KEYWORD_SERACH_CRITERIA_DETAILS> </KEYWORD_SERACH_CRITERIA_DETAILS>
                //// <CONTENT_SEARCH_CRITERIA_DETAILS> </CONTENT_SEARCH_CRITERIA_DETAILS> <PERSONAL_FOLDER_CRITERIA_DETAILS> 
                //// </PERSONAL_FOLDER_CRITERIA_DETAILS> <SORT_ORDER> </SORT_ORDER> <FILTER_FIELDS> </FILTER_FIELDS>
                //// </PROCESS_ID>
                CTools oTools = new CTools(ref moBaton);

                // <INPUT_MAIN> 
                // <PROCESS_ID>?</PROCESS_ID> <ROW_COUNT>?</ROW_COUNT> <PAGE_NUMBER>?</PAGE_NUMBER>
                //<SEARCH_TYPE>?</SEARCH_TYPE> <SEARCH_PURPOSE>?</SEARCH_PURPOSE>
                // </INPUT_MAIN>

                oInputTable = new DataTable();
                oInputTable.TableName = "INPUT_MAIN";
                // PROCESS_ID becomes the primary key of INPUT_MAIN at the end of this method, so
                // rows added to INPUT_MAIN later must have unique, non-null PROCESS_ID values or
                // ADO.NET rejects them with a constraint error.
                oTools.AddInputDataColumn(ref oInputTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int, true, true);
                oTools.AddInputDataColumn(ref oInputTable, "ROW_COUNT", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oInputTable, "PAGE_NUMBER", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oInputTable, "SEARCH_TYPE", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oInputTable, "SEARCH_PURPOSE", CEnumerator.DBManager.DataTypes.Int, true);
                oInputDS.Tables.Add(oInputTable);
                // <INPUT_DOC_CRITERIA_DETAILS>
                //<INPUT_DOC_CRITERIA_DETAILS>
                //  <PROCESS_ID>?</PROCESS_ID> <FIELD_NAME>?</FIELD_NAME>
                // <FIELD_VALUE>?</FIELD_VALUE> <OPERATOR>?</OPERATOR> <RANGE_ID>?</RANGE_ID>
                //  </DOC_CRITERIA_DETAILS>   
                //</INPUT_DOC_CRITERIA_DETAILS>   
                oInputTable = new DataTable();
                // Built-in document field criteria. OPERATOR and RANGE_ID use the same extra
                // AddInputDataColumn flag as SEARCH_PURPOSE.
                oInputTable.TableName = "INPUT_DOC_CRITERIA_DETAILS";
                oTools.AddInputDataColumn(ref oInputTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oInputTable, "FIELD_NAME", CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oInputTable, "FIELD_VALUE", CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oInputTable, "OPERATOR", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oInputTable, "RANGE_ID", CEnumerator.DBManager.DataTypes.Int, true);
                oInputDS.Tables.Add(oInputTable);

                // <INPUT_DOC_CUST_CRITERIA_DETAILS> <PROCESS_ID>?</PROCESS_ID> <FIELD_NAME>?</FIELD_NAME>
                // <FIELD_VALUE>?</FIELD_VALUE> <OPERATOR>?</OPERATOR> <RANGE_ID>?</RANGE_ID> </INPUT_DOC_CUST_CRITERIA_DETAILS>
                oInputTable = new DataTable();
                // Same layout as INPUT_DOC_CRITERIA_DETAILS, kept in a separate table for
                // custom-field criteria.
                oInputTable.TableName = "INPUT_DOC_CUST_CRITERIA_DETAILS";
                oTools.AddInputDataColumn(ref oInputTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oInputTable, "FIELD_NAME", CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oInputTable, "FIELD_VALUE", CEnumerator.DBManager.DataTypes.String);
                oTools.AddInputDataColumn(ref oInputTable, "OPERATOR", CEnumerator.DBManager.DataTypes.Int, true);
                oTools.AddInputDataColumn(ref oInputTable, "RANGE_ID", CEnumerator.DBManager.DataTypes.Int, true);
                oInputDS.Tables.Add(oInputTable);

                // <INPUT_KEYWORD_SERACH_CRITERIA_DETAILS>
                //         <INPUT_KEYWORD_SERACH_CRITERIA_DETAILS> 
                //          <PROCESS_ID>?</PROCESS_ID> <VALUE>?</VALUE> 
                //          </KEYWORD_SERACH_CRITERIA_DETAILS> 
                //     </INPUT_KEYWORD_SERACH_CRITERIA_DETAILS>
                oInputTable = new DataTable();
                // The table name keeps the SERACH spelling, and callers must use it exactly as
                // written.
                oInputTable.TableName = "INPUT_KEYWORD_SERACH_CRITERIA_DETAILS";
                oTools.AddInputDataColumn(ref oInputTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oInputTable, "VALUE", CEnumerator.DBManager.DataTypes.String);
                oInputDS.Tables.Add(oInputTable);

                // <INPUT_CONTENT_SEARCH_CRITERIA_DETAILS>  
                //          	<INPUT_CONTENT_SEARCH_CRITERIA_DETAILS>                 
                //                <PROCESS_ID>?</PROCESS_ID>  <VALUE>?</VALUE>                 
                //              </CONTENT_SEARCH_CRITERIA_DETAILS> 
                //      </INPUT_CONTENT_SEARCH_CRITERIA_DETAILS> 
                oInputTable = new DataTable();
                // Content-search values share the PROCESS_ID and VALUE layout of the keyword
                // table.
                oInputTable.TableName = "INPUT_CONTENT_SEARCH_CRITERIA_DETAILS";
                oTools.AddInputDataColumn(ref oInputTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oInputTable, "VALUE", CEnumerator.DBManager.DataTypes.String);
                oInputDS.Tables.Add(oInputTable);

                // <INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS>   
                //          <INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS>               
                //               <PROCESS_ID>?</PROCESS_ID> <FOLDER_ID>?</FOLDER_ID>
                //   </INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS>  
                //   </INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS>  

                oInputTable = new DataTable();
                // FOLDER_ID rows restrict the search to personal folders, one row per folder.
                oInputTable.TableName = "INPUT_PERSONAL_FOLDER_CRITERIA_DETAILS";
                oTools.AddInputDataColumn(ref oInputTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oInputTable, "FOLDER_ID", CEnumerator.DBManager.DataTypes.Int);
                oInputDS.Tables.Add(oInputTable);


                // <INPUT_SORT_ORDER> <PROCESS_ID>?</PROCESS_ID> <FIELD_NAME>?</FIELD_NAME> </INPUT_SORT_ORDER>
                oInputTable = new DataTable();
                // FIELD_NAME rows give the sort fields. No order column exists, so their sequence
                // depends on the order in which rows are added.
                oInputTable.TableName = "INPUT_SORT_ORDER";
                oTools.AddInputDataColumn(ref oInputTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oInputTable, "FIELD_NAME", CEnumerator.DBManager.DataTypes.String);
                oInputDS.Tables.Add(oInputTable);

                //// <FILTER_FIELDS> <PROCESS_ID>?</PROCESS_ID>  <FIELD_NAME>
                oInputTable = new DataTable();
                // Filter field names use the same two-column layout as INPUT_SORT_ORDER.
                oInputTable.TableName = "INPUT_FILTER_FIELDS";
                oTools.AddInputDataColumn(ref oInputTable, "PROCESS_ID", CEnumerator.DBManager.DataTypes.Int);
                oTools.AddInputDataColumn(ref oInputTable, "FIELD_NAME", CEnumerator.DBManager.DataTypes.String);
                oInputDS.Tables.Add(oInputTable);


                // Set Primary Key
                oInputDS.Tables["INPUT_MAIN"].PrimaryKey = new DataColumn[] { oInputDS.Tables["INPUT_MAIN"].Columns["PROCESS_ID"] };
            }
            finally
            {
                // The finally block only logs exit and clears locals. The primary key is set
                // before this point, so it is already on the returned schema.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.MethodExit);
                oDiag = null;
                oInputTable = null;
            }
            // The tables have columns but no rows, and callers fill them before passing the
            // DataSet on.
            return oInputDS;
        }

    }
}
