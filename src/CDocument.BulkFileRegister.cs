/*
 * Registers a staged, already-uploaded file as the content of an existing document revision, and
 * separately writes text content to a temporary file reachable by URL. BulkFileRegister first
 * calls ValidateBulkFileRegister, which checks the staged file and the revision's current file,
 * then the project IP rule and upload permission. Only after that does it build a list of SQL
 * statements and hand them to a single ExecuteSQL call. Each public method starts at Failure and
 * reports problems by adding messages to moBaton. CreateTempFile shares no state with the
 * registration path apart from moBaton.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Threading;
using System.IO;

using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_FileManager;
using Wrench_DataContract;
using Document = Wrench_DataContract.Document;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region "Private Members"

        private static readonly Mutex oLock = new Mutex(false);

        #endregion

        #region "Common Public Methods"

        /// <summary>
        /// Re-points a document revision (IDOC_ID plus INT_REV_NO) from its current file to
        /// NEW_FILE_ID. It returns Success only when validation passes and the whole statement list
        /// runs with a Success result.
        /// </summary>
        public CEnumerator.ReturnCode BulkFileRegister(Document.BulkFileRegister bulkFileRegister)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB;
            DataSet oDs;

            // Failure is the default, so every early return and any exception report Failure; it
            // becomes Success only after ExecuteSQL succeeds.
            CEnumerator.ReturnCode lRtn = CEnumerator.ReturnCode.Failure;
            DataSet oCheckDs = new DataSet();
            List<string> sValues = new List<string>();

            int iOldRevision = 0;
            List<string> oDMS_SQL = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDB = new CDBManager(ref moBaton);

                if (bulkFileRegister == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.GENERIC_INVALID_PARAMETER, null, 1));
                    return lRtn;
                }
                // Validation adds its own messages for most failures, but the IP and permission
                // checks fail without adding one here.
                if (this.ValidateBulkFileRegister(bulkFileRegister) == CEnumerator.ReturnCode.Failure) { return lRtn; }

                // Validation already rejects a non-positive NEW_FILE_ID, so this branch runs
                // whenever validation passed; otherwise lRtn would stay Failure.
                if (bulkFileRegister.NEW_FILE_ID > 0)
                {
                    // Stays -1 only if the revision lookup returns no row; int.TryParse sets it to
                    // 0 if a row exists but FILE_ID is not numeric.
                    int iOldFileID = -1;

                    sValues = new List<string>();
                    oDs = new DataSet();

                    sValues.Add(bulkFileRegister.IDOC_ID.ToString());
                    sValues.Add(bulkFileRegister.INT_REV_NO.ToString());
                    // Same IS_OLD_REVISION query that validation ran, read again here for the
                    // revision flag and the revision's current FILE_ID.
                    String sSQLSel = CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLs.IS_OLD_REVISION, sValues);
                    oDs = oDB.GetData(sSQLSel, false);

                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        int.TryParse(oDs.Tables[0].Rows[0]["IS_OLD_REVISION"].ToString(), out iOldRevision);
                        int.TryParse(oDs.Tables[0].Rows[0]["FILE_ID"].ToString(), out iOldFileID);
                    }

                    // perform the update against the database
                    oDMS_SQL = new List<string>();

                    // A flag of exactly 1 picks the old-revision status update; any other value,
                    // including 0 when no row came back or the value did not parse, picks
                    // UPDATE_UPLOAD_STATUS. Both take NEW_FILE_ID, IDOC_ID and INT_REV_NO in that
                    // order.
                    if (iOldRevision == 1)
                    {
                        sValues = new List<string>();
                        sValues.Add(bulkFileRegister.NEW_FILE_ID.ToString());
                        sValues.Add(bulkFileRegister.IDOC_ID.ToString());
                        sValues.Add(bulkFileRegister.INT_REV_NO.ToString());

                        oDMS_SQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLs.UPDATE_UPLOAD_STATUS_FOR_OLD_REVISION, sValues));
                    }
                    else
                    {
                        sValues = new List<string>();
                        sValues.Add(bulkFileRegister.NEW_FILE_ID.ToString());
                        sValues.Add(bulkFileRegister.IDOC_ID.ToString());
                        sValues.Add(bulkFileRegister.INT_REV_NO.ToString());

                        oDMS_SQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLs.UPDATE_UPLOAD_STATUS, sValues));
                    }

                    // The statements run in list order: status update, new file index update,
                    // old/new file index update, then deletion of the old file index. The delete
                    // is last so that the earlier statement taking the old file ID runs before it.
                    sValues = new List<string>();
                    sValues.Add(bulkFileRegister.NEW_FILE_ID.ToString());
                    oDMS_SQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLs.UPDATE_FILE_INDEX_FOR_NEW_FILE_ID, sValues));

                    sValues = new List<string>();
                    sValues.Add(bulkFileRegister.NEW_FILE_ID.ToString());
                    sValues.Add(iOldFileID.ToString());
                    oDMS_SQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLs.UPDATE_FILE_INDEX_FOR_OLD_FILE_ID, sValues));

                    sValues = new List<string>();
                    sValues.Add(iOldFileID.ToString());
                    oDMS_SQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLs.DELETE_FILE_INDEX_FOR_OLD_FILE_ID, sValues));

                    // All statements are passed together in one call; any result other than
                    // Success returns Failure.
                    if (oDB.ExecuteSQL(oDMS_SQL) != CEnumerator.ReturnCode.Success)
                    {
                        return lRtn;
                    }
                    lRtn = CEnumerator.ReturnCode.Success;
                }

            }
            catch (Exception exc)
            {
                // Unlike validation, the raw exception text is added without a formatted message.
                moBaton.Messages.Add(exc.Message);
            }
            finally
            {
                // Runs on every exit path, including the early returns inside try, because it sits
                // in finally.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDB = null;
                sValues = null;
            }
            return lRtn;
        }

        /// <summary>
        /// Checks that NEW_FILE_ID is a completed DMS file and that the revision's current file
        /// exists and is not yet completed. It also checks the file extension against restricted
        /// types, the project IP rule and Upload permission. It returns Success only if all checks
        /// pass, or at once for the ADMIN and SYSTEM logins after the file checks.
        /// </summary>
        private CEnumerator.ReturnCode ValidateBulkFileRegister(Document.BulkFileRegister bulkFileRegister)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode lRtn = CEnumerator.ReturnCode.Failure;

            CDBManager oDB = null;
            DataSet oDs = null;
            List<string> sValues = null;
            List<string> sParmValues = null;

            bool bRtn = true;
            List<string> oDMS_SQL = null;
            DataSet oDS = new DataSet();
            CTools oTools = new CTools(ref moBaton);
            int iProjectId = -1;
            string sNumber = string.Empty;
            DataTable dtFileIndex = null;
            int iUploadStatus = -1;
            CEnumerator.SecurityAccess MyFileSecurity = CEnumerator.SecurityAccess.Restricted;
            CSecurity oSecurity = null;

            int iEntityId = -1;

            int iFILE_ID = 0;
            int iGENO_KEY = -1;
            string sOriginalFilename = string.Empty;
            int iDocType = -1;
            int iObjectSubType = -1;
            DataSet oFilenameDs = new DataSet();
            string sSQL = string.Empty;
            int iIsRestricted = -1;
            string sExtension = string.Empty;
            CUtility oUtility = null;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Enter);
                oDB = new CDBManager(ref moBaton);
                oUtility = new CUtility(ref moBaton);

                // validate the parameter object
                if (bulkFileRegister == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.GENERIC_INVALID_PARAMETER, null, 1));
                    return lRtn;
                }
                // Both IDs must be positive; INT_REV_NO is not range-checked here and is only
                // passed into the revision query.
                if (bulkFileRegister.NEW_FILE_ID <= 0 || bulkFileRegister.IDOC_ID <= 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.GENERIC_INVALID_PARAMETER, null, 1));
                    return lRtn;
                }

                #region Check Staged File & Get File Indexes
                if (bulkFileRegister.NEW_FILE_ID > 0)
                {
                    // check if staged file is valid in file index 
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "FILE_ID", CEnumerator.DBManager.DataTypes.number, bulkFileRegister.NEW_FILE_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    // Counts FILE_INDEX rows with FILE_ID equal to the staged ID; zero rows means
                    // the staged file was never indexed.
                    if (oDB.GetRowCount(CEnumerator.Tables.FILE_INDEX.ToString(), CEnumerator.Columns.FILE_ID.ToString(), oDs) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.FILE_NOT_EXISTS, null, 1));
                        return lRtn;
                    }

                    dtFileIndex = new DataTable();
                    dtFileIndex = this.GetFileProperties(System.Convert.ToInt32(bulkFileRegister.NEW_FILE_ID));

                    if (dtFileIndex == null || dtFileIndex.Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.FILE_NOT_EXISTS, null, 1));
                        return lRtn;
                    }
                    // int.TryParse writes 0 when the value is not numeric, so an unreadable status
                    // becomes 0 rather than staying -1.
                    int.TryParse(dtFileIndex.Rows[0][CEnumerator.Columns.UPLOAD_STATUS.ToString()].ToString(), out iUploadStatus);
                    // The staged file's original name is kept for the extension check further
                    // down, even though dtFileIndex is later overwritten.
                    sOriginalFilename = dtFileIndex.Rows[0][CEnumerator.Columns.ORIGINAL_F_NAME.ToString()].ToString();
                    int.TryParse(dtFileIndex.Rows[0][CEnumerator.Columns.DOC_TYPE.ToString()].ToString(), out iDocType);

                    //'Check if file upload status is "Completed"
                    if (iUploadStatus != (int)CEnumerator.DMS_UPLOAD_STATUS.Completed)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.INVALID_STATUS_TO_GET_FILE_DOWNLOADED, null, 1));
                        return lRtn;
                    }

                    //' Check BulkLoad only for DMS Attachment
                    if (iDocType != (int)CEnumerator.MetaSOAmementsRelations.DMS)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.FILE_REG_MUST_BE_SEF, null, 1));
                        return lRtn;
                    }
                }
                #endregion

                #region Check CDO and Get File Indexes
                // get file Id from CDO
                if (bulkFileRegister.IDOC_ID > 0)
                {
                    sValues = new List<string>();
                    sValues.Add(bulkFileRegister.IDOC_ID.ToString());
                    sValues.Add(bulkFileRegister.INT_REV_NO.ToString());
                    sSQL = CSQLManager.GetSQL(CEnumerator.Modules.Document, (int)CEnumerator.Document.SQLs.IS_OLD_REVISION, sValues);
                    oDs = oDB.GetData(sSQL, false);

                    if (oDs != null && oDs.Tables.Count > 0 && oDs.Tables[0].Rows.Count > 0)
                    {
                        // With no row, iFILE_ID stays 0, iGENO_KEY -1 and iProjectId -1. The
                        // FILE_INDEX count for FILE_ID 0 then decides whether validation stops.
                        int.TryParse(oDs.Tables[0].Rows[0][CEnumerator.Columns.FILE_ID.ToString()].ToString(), out iFILE_ID);
                        int.TryParse(oDs.Tables[0].Rows[0][CEnumerator.Columns.GENO_KEY.ToString()].ToString(), out iGENO_KEY);
                        int.TryParse(oDs.Tables[0].Rows[0][CEnumerator.Columns.ORDER_ID.ToString()].ToString(), out iProjectId);
                    }

                    // check if upload doc is valid in file index 
                    oDs = new DataSet();
                    CSQLManager.MakeParm(ref oDs, "FILE_ID", CEnumerator.DBManager.DataTypes.number, iFILE_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    if (oDB.GetRowCount(CEnumerator.Tables.FILE_INDEX.ToString(), CEnumerator.Columns.FILE_ID.ToString(), oDs) < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.FILE_NOT_EXISTS, null, 1));
                        return lRtn;
                    }

                    dtFileIndex = new DataTable();
                    // Overwrites dtFileIndex, iUploadStatus and iDocType with the revision's
                    // current file, so from here iDocType describes that file, not the staged one.
                    dtFileIndex = this.GetFileProperties(System.Convert.ToInt32(iFILE_ID.ToString()));

                    if (dtFileIndex == null || dtFileIndex.Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.FILE_NOT_EXISTS, null, 1));
                        return lRtn;
                    }
                    int.TryParse(dtFileIndex.Rows[0][CEnumerator.Columns.UPLOAD_STATUS.ToString()].ToString(), out iUploadStatus);
                    int.TryParse(dtFileIndex.Rows[0][CEnumerator.Columns.DOC_TYPE.ToString()].ToString(), out iDocType);

                    // Check if file upload status is "Complete"
                    if (iUploadStatus == (int)CEnumerator.DMS_UPLOAD_STATUS.Completed)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.FILE_IS_ALREADY_UPLOADED, null, 1));
                        return lRtn;
                    }

                    // Doc type 2 passes 19 as the second argument; every other type passes 0.
                    if (iDocType == 2) //' SEF
                    {
                        iObjectSubType = this.GetObjectSubtypeByDocumentType(iDocType, 19);
                    }
                    else
                    {
                        iObjectSubType = this.GetObjectSubtypeByDocumentType(iDocType, 0);
                    }
                    if (iProjectId > 0)
                    {
                        // Check project IPs
                        CUtility oCUtility = new CUtility(ref moBaton);
                        // Only runs when the revision row carried a positive ORDER_ID; a Failure
                        // result returns without adding a message here.
                        if (oCUtility.IsProjectConfiguredIPAddress(iProjectId, moBaton.miLoginId, true) == CEnumerator.ReturnCode.Failure)
                        {
                            lRtn = CEnumerator.ReturnCode.Failure;
                            return lRtn;
                        }
                        else
                        {
                            iProjectId = -1;
                        }
                    }

                    // The check is skipped when the GENO_KEY, the subtype or the staged file name
                    // is missing. The extension comes from the staged file's original name, for
                    // example ".pdf" from "report.pdf".
                    if (iGENO_KEY > 0 && iObjectSubType > 0 && sOriginalFilename.Length > 0)
                    {
                        //check staged file : restricted file type
                        sExtension = Path.GetExtension(sOriginalFilename);
                        // A true result always fails validation. The out value picks the message:
                        // 0 gives RESTRICTED_FILE_TYPE, and any other value gives
                        // INVALID_FILE_TYPE_TO_UPLOAD.
                        if (this.IsRestrictedFileType(iGENO_KEY, (int)CEnumerator.ObjectTypes.CDO, iObjectSubType, sExtension, ref iIsRestricted) == true)
                        {
                            if (iIsRestricted == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.RESTRICTED_FILE_TYPE, null, 1));
                            }
                            else
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, (int)CEnumerator.Document.Messages.INVALID_FILE_TYPE_TO_UPLOAD, null, 1));
                            }
                            return lRtn;
                        }
                    }
                }
                #endregion

                // "ADMIN" must match exactly, while "SYSTEM" matches in any case because the name
                // is upper-cased. These logins skip the permission check below but not the file
                // checks above.
                if (moBaton.msLoginName == "ADMIN" || moBaton.msLoginName.ToUpper() == "SYSTEM")
                {
                    lRtn = CEnumerator.ReturnCode.Success;
                    return lRtn;
                }

                #region Validation
                MyFileSecurity = CEnumerator.SecurityAccess.Restricted;

                // iEntityId takes the IDOC_ID value and is the entity on which Upload permission
                // is checked.
                int.TryParse(bulkFileRegister.IDOC_ID.ToString(), out iEntityId);
                oSecurity = new CSecurity(ref moBaton);

                oDs = new DataSet();
                CSQLManager.MakeParm(ref oDs, "FILE_ID", CEnumerator.DBManager.DataTypes.number, iFILE_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                // DOC_INFO is checked for rows for this file, but the permission needed is the same.
                // Both the first file and an additional file need Upload permission.
                // Either way, anything short of Full returns Failure with no message.
                if (oDB.GetRowCount(CEnumerator.Tables.DOC_INFO.ToString(), CEnumerator.Columns.IDOC_ID.ToString(), oDs) < 1)
                {
                    // uploaing first file 
                    MyFileSecurity = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.CDO, iEntityId, CEnumerator.Document.Security.Upload, moBaton.msLoginName);
                }
                else
                {
                    // uploading additional file to SEF/CDO 
                    MyFileSecurity = oSecurity.CheckSecurity<CEnumerator.Document.Security>(CEnumerator.Objects.CDO, iEntityId, CEnumerator.Document.Security.Upload, moBaton.msLoginName);
                }
                if (MyFileSecurity != CEnumerator.SecurityAccess.Full) { return lRtn; }
                #endregion

                if (bRtn)
                {
                    lRtn = CEnumerator.ReturnCode.Success;
                }


            }
            catch (Exception exc)
            {
                // The exception text becomes the parameter of Document message 1 rather than being
                // added raw.
                sParmValues = new List<string>();
                sParmValues.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, sParmValues, 1));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oDB = null;
                sParmValues = null;
                oDs = null;
                sValues = null;
                oSecurity = null;
            }
            return lRtn;
        }

        /// <summary>
        /// Writes CONTENT to a new .txt file in the file manager's temp folder and returns a URL
        /// for it in sTempUrl. Empty or null content gives NoRecordsFound, and sTempUrl is left
        /// unchanged.
        /// </summary>
        public CEnumerator.ReturnCode CreateTempFile(Document.CreateTempFile createTempFile, ref String sTempUrl)
        {
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            List<string> sParmValues = new List<string>();
            CEnumerator.ReturnCode lRtn = CEnumerator.ReturnCode.Failure;
            CFileManager oFileManager = null;
            String sTempFilename = string.Empty;
            String sFilename = string.Empty;
            CTools oTools = null;

            try
            {
                oFileManager = new CFileManager(ref moBaton);
                oTools = new CTools(ref moBaton);
                // A null createTempFile throws inside try and ends as a FileManager message with
                // Failure returned.
                if (createTempFile.CONTENT != null && createTempFile.CONTENT.Length > 0)
                {
                    // The name is a fourteen-digit local timestamp, a hyphen and a random name
                    // from Path.GetRandomFileName, followed by ".txt". For example, it takes the
                    // form "<timestamp>-abcdefgh.ijk.txt", so two calls in the same second still
                    // get different names.
                    sFilename = Path.Combine(oFileManager.GetTempFilePath(), DateTime.Now.ToString("yyyyMMddHHmmss").Replace(@"\", "").Replace(@"/", "").Trim()
                        + "-" + Path.GetRandomFileName() + ".txt");
                    oFileManager.WriteAllText(sFilename, createTempFile.CONTENT);

                    string sServerURL = oTools.GetServerURL(moBaton.iServerId);

                    sTempUrl = Path.Combine(sServerURL.Substring(0, sServerURL.Length - Path.GetFileName(sServerURL).Length), "TEMP//" + System.IO.Path.GetFileName(sFilename));

                    lRtn = CEnumerator.ReturnCode.Success;
                }
                else
                {
                    lRtn = CEnumerator.ReturnCode.NoRecordsFound;
                }



            }
            catch (Exception exc)
            {
                // Exceptions from writing the file or from building the URL are reported under the
                // FileManager module, and lRtn stays Failure.
                sParmValues = new List<string>();
                sParmValues.Add(exc.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.FileManager, 1, sParmValues, 1));
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                sParmValues = null;
                oTools = null;
                oFileManager = null;
            }
            return lRtn;

        }




        #endregion


    }

}
