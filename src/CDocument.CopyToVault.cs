/*
 * Copies an uploaded file into the vault of the server that owns a file record, working either
 * locally or across a chain of servers. CopyToVault reads the file's properties and settings from
 * the database, resolves the destination server and this server's type, and builds a target path
 * from either the drive path or the vault path. When the destination is this server, the file is
 * copied directly or through this server's FileManager web service. Otherwise it is replicated
 * into a remote temp folder, then either copied into the destination vault or handed to
 * CopyToVault on the next hop's Document service. Results come back as a return code, and most
 * failures also add error text to moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using PelvaNix.WrenchSatelliteDocumentServer;
using PelvaNix.WrenchSatelliteFileServer;
using Wrench_DataContract.Utilities;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using Document = PelvaNix.WrenchSatelliteDocumentServer.Document;

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Returns Success once the file is at its vault path, and Failure otherwise; lFileSizeByte
        /// is filled by the file-info calls along the way and is passed by reference to the remote
        /// call. When ilstServerPath is given, its last entry is taken as the destination.
        /// iDocOperation selects special cases: 4 makes vault type 1 fetch the stored original
        /// name, 13 forces the DOC_NO_SHEET_NO name when duplicate names are allowed, and 27
        /// targets a MAILS subfolder and skips RestrictFileUpload.
        /// </summary>
        public CEnumerator.ReturnCode CopyToVault(string sFileURL, int iFile_Id, string sOriginalFileName, ref long lFileSizeByte, List<int>? ilstServerPath = null, int iDocOperation = -1)
        {
            // The diagnostics object records entry here and exit in the finally block, so both are
            // logged whichever return path is taken.
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager? oDBMgr = null;
            CTools? oTool = null;
            Wrench_FileManager.CFileManager? oCFileMgr = null;
            FileManager oSaveFileMgr = null;
            Document oSaveDocFileMgr = null;
            WebProxy proxy = null;
            NetworkCredential netCredentials = null;
            string[] sErrRes = null;
            List<string>? slstErrRes = null;
            string? sBizErr = null;
            string sLocalFilePath = string.Empty;
            string sTempPathNW = string.Empty;
            string sServerURL = string.Empty;
            string? sServerURLNW = null;
            string sAbsPath = string.Empty;
            string sExtn = string.Empty;
            string sFileHash = string.Empty;
            string sServerFilePath = string.Empty;
            string sVaultUserName = string.Empty;
            string sVaultPassword = string.Empty;
            string sRenFileAftUpload = string.Empty;
            string? sWrenchDrivePath = string.Empty;
            DataSet? oDS = null;
            DataSet? oServerPathInfoDS = null;
            DataTable? oFilPropsDT = null;
            DataSet? oDSDocInfo = null;
            // Starts as HTTP and is replaced by the configured FILE_TRANSPORT value once the
            // transport settings are read.
            Wrench_FileManager.CFileManager.CEnumerator.TransportModeFiles eTransportMode = Wrench_FileManager.CFileManager.CEnumerator.TransportModeFiles.HTTP;
            DataSet? oTransportInfo = null;
            int iVaultType = -1;
            int iServerId = -1;
            int iNextServerId = -1;
            int iServerType = -1;
            // iFileTransport starts at 1 and iFileChunkSize at 0. Because the chunk size starts at
            // zero, the transport settings are loaded before replication unless the relay branch
            // below has already read a positive chunk size and transport.
            int iFileTransport = 1;
            int iFileChunkSize = 0;
            int iDocOrderId = -1;
            int iAllowDuplFileName = -1;
            int iIsVaultInDiffDomain = 0;
            int iBizFileLinkEnabled = 0;
            List<string>? slstParams = null;
            bool bWSInitFlag = false;
            bool bRenFileAftUpload = false;
            List<SQL>? ldSQLStmtCol = null;
            string sHomePath = string.Empty;
            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // An empty URL, a non-positive file id or an empty name is rejected with the same
                // message as a bad name below; a null argument throws instead and lands in the
                // outer catch.
                if (sFileURL.Length <= 0 || iFile_Id <= 0 || sOriginalFileName.Length <= 0)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Documents, 2));
                }
                // Only the last path segment of the supplied name is kept, so "dir/a.pdf" becomes
                // "a.pdf". A name that ends in a separator, is blank, or is "." or ".." is then
                // rejected, so the target always names a file rather than a folder.
                sOriginalFileName = Path.GetFileName(sOriginalFileName);
                if (string.IsNullOrWhiteSpace(sOriginalFileName) || sOriginalFileName.Trim() == "." || sOriginalFileName.Trim() == "..")
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Documents, 2));
                }
                oDBMgr = new CDBManager(ref moBaton);
                oTool = new CTools(ref moBaton);

                // The property row supplies SERVER_ID, VAULT_TYPE, the domain credentials and
                // ORIGINAL_F_NAME used below; with no row, Failure is returned and no message is
                // added.
                oFilPropsDT = GetFileProperties(iFile_Id);
                if (oFilPropsDT == null || oFilPropsDT.Rows.Count < 1)
                {
                    return CEnumerator.ReturnCode.Failure;
                }

                // With no hop list, the destination is the file's own SERVER_ID, which is 0 if it
                // does not parse. With a list, the last entry is the destination, and an empty
                // list throws into the outer catch.
                if (ilstServerPath == null)
                {
                    int.TryParse(oFilPropsDT.Rows[0]["SERVER_ID"].ToString(), out iServerId);
                }
                else
                {
                    iServerId = ilstServerPath[ilstServerPath.Count - 1];
                }
                oDS = new DataSet();
                // The SERVER_TYPE read here belongs to the server running this code
                // (moBaton.iServerId), not to the destination; type 2 selects the web-service
                // routes below.
                CSQLManager.MakeParm(ref oDS, "SERVER_ID", CEnumerator.DBManager.DataTypes.Integer, moBaton.iServerId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                if (oDBMgr.GetFieldValue("SERVER_MST", "SERVER_TYPE", ref iServerType, oDS) == CEnumerator.ReturnCode.Failure)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Documents, 266));
                    return CEnumerator.ReturnCode.Failure;
                }
                // VAULT_TYPE 1 means sFileURL is used as the local source path exactly as given,
                // with no existence check and no temp-folder fallback.
                int.TryParse(oFilPropsDT.Rows[0]["VAULT_TYPE"].ToString(), out iVaultType);

                if (iVaultType == 1)
                {
                    // For operation 4 on vault type 1, the file's stored original name is fetched
                    // so a later step can compare it with the target file name.
                    if (iDocOperation == 4)
                    {
                        ldSQLStmtCol = new List<SQL>();
                        slstParams = new List<string>();
                        slstParams.Add(iFile_Id.ToString());
                        oDBMgr = new CDBManager(ref moBaton);
                        ldSQLStmtCol.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Biz_Documents, 239), Parameter = slstParams });
                        oDSDocInfo = new DataSet();
                        oDSDocInfo = oDBMgr.GetData(ldSQLStmtCol);
                        if (oDSDocInfo != null && oDSDocInfo.Tables.Count > 0 && oDSDocInfo.Tables[0].Rows.Count > 0)
                        {
                            sRenFileAftUpload = oDSDocInfo.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();
                        }
                    }
                }
                // Only a vault flagged as being in another domain gets a user name and password.
                // The stored password is decrypted only when it is non-empty, and both values are
                // later given to the local file manager when the user name is set.
                sVaultUserName = string.Empty; sVaultPassword = string.Empty;
                int.TryParse(oFilPropsDT.Rows[0]["IS_VAULT_IN_DIFF_DOMAIN"].ToString(), out iIsVaultInDiffDomain);
                if (iIsVaultInDiffDomain == 1)
                {
                    sVaultUserName = oFilPropsDT.Rows[0]["VAULT_USER_NAME"].ToString();
                    sVaultPassword = oFilPropsDT.Rows[0]["VAULT_PASSWORD"].ToString();
                    if(sVaultPassword.Length > 0)
                        sVaultPassword = new CCryptography(ref moBaton).DecryptString(sVaultPassword);
                }

                // The drive path decides the naming scheme below: a non-empty path places the file
                // under that folder by name, while an empty one places it in SERVER_VAULT_PATH
                // prefixed with the file id.
                if (GetWrenchDrivePath(iFile_Id, ref sWrenchDrivePath) == CEnumerator.ReturnCode.Failure)
                {
                    return CEnumerator.ReturnCode.Failure;
                }
                sHomePath = sWrenchDrivePath;
                // The destination is this server, so no replication is needed. The vault path,
                // drive shared path and drive letter are read first because both branches below
                // build targets from SERVER_VAULT_PATH.
                if (iServerId == moBaton.iServerId)
                {
                    slstParams = new List<string>();
                    ldSQLStmtCol = new List<SQL>();
                    slstParams = new List<string>();
                    slstParams.Add(iServerId.ToString());
                    oDBMgr = new CDBManager(ref moBaton);
                    ldSQLStmtCol.Add(new SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Biz_System, 15), "SERVER_VAULT_PATH,WRENCH_DRIVE_SHARED_PATH,WRENCH_DRIVE_LETTER"), Parameter = slstParams });

                    oServerPathInfoDS = oDBMgr.GetData(ldSQLStmtCol);

                    // On a type 2 server, file work goes through this server's own FileManager web
                    // service rather than direct disk calls. This branch always returns and never
                    // falls through to the replication code.
                    if (iServerType == 2)
                    {
                        sServerURLNW = oTool.GetServerToServerURL(moBaton.iServerId);
                        bool bSuccess = false;
                        try
                        {
                            oSaveFileMgr = new FileManager();
                            // A timeout of -1 removes the request time limit, so long copies of
                            // large files are not cut off by the web-service client.
                            oSaveFileMgr.Timeout = -1;
                            // The server-to-server URL points at the main service page; swapping
                            // the page name, ignoring case, gives the FileManager endpoint on the
                            // same host and path.
                            oSaveFileMgr.Url = Regex.Replace(sServerURLNW, "WrenchENTService.asmx", "FileManager.asmx", RegexOptions.IgnoreCase);

                            #region "Set Proxy"
                            // Proxy setup is best effort: any error here is ignored and the client
                            // runs without a proxy. Local addresses bypass the proxy, and proxy
                            // credentials are attached only when both the user id and the password
                            // are non-blank.
                            try
                            {
                                CConfigurator oConfg = new CConfigurator(ref moBaton);
                                string sIsProxy = string.Empty;
                                String sProxyUID = string.Empty;
                                String sProxyPwd = string.Empty;
                                oConfg.GetProxyDetails(ref sIsProxy, ref sProxyUID, ref sProxyPwd);
                                if (sIsProxy.Trim().Length > 0)
                                {
                                    proxy = new WebProxy(sIsProxy, true);
                                    if (sProxyUID.Trim().Length > 0 && sProxyPwd.Trim().Length > 0)
                                    {
                                        netCredentials = new NetworkCredential(sProxyUID, sProxyPwd);
                                        proxy.Credentials = netCredentials;
                                    }
                                    oSaveFileMgr.Proxy = proxy;
                                }
                            }
                            catch { }
                            #endregion
                            // Reset before the lookup so the ref argument starts from null rather
                            // than the proxy's credentials; the client gets server credentials
                            // only when GetServerCredentials succeeds.
                            netCredentials = null;
                            if (oTool.GetServerCredentials(moBaton.iServerId, ref netCredentials) == CEnumerator.ReturnCode.Success)
                            {
                                oSaveFileMgr.Credentials = netCredentials;
                            }

                            // bSuccess becomes true only if InitializeService returns without
                            // throwing. Any exception while creating or initialising the client
                            // makes the method return Failure with no message.
                            oSaveFileMgr.InitializeService(moBaton.msToken, ref sErrRes);
                            bSuccess = true;
                        }
                        catch { }
                        if (!bSuccess)
                        {
                            return CEnumerator.ReturnCode.Failure;
                        }
                        // Choosing the source: for vault types other than 1, an existing file at
                        // sFileURL is used directly; otherwise the file name from sFileURL is
                        // looked for in the service's temp folder.
                        if (iVaultType != 1)
                        {
                            if (File.Exists(sFileURL))
                            {
                                sLocalFilePath = sFileURL;
                            }
                            else
                            {
                                sLocalFilePath = oSaveFileMgr.GetTempFilePath(ref moBaton.msToken, ref sErrRes);
                                // Path.Combine with a single argument returns it unchanged, so the
                                // temp path must already end with a separator; for example,
                                // "C:\Temp\" plus "a.pdf" gives "C:\Temp\a.pdf".
                                sLocalFilePath = Path.Combine((sLocalFilePath + Path.GetFileName(sFileURL)));
                            }
                        }
                        else if (iVaultType == 1)
                        {
                            sLocalFilePath = sFileURL;
                        }

                        // With a drive path, the file is placed in that folder, and a second copy
                        // may go to the vault path under the name <fileid>_<name>
                        // (sServerFilePath).
                        if (sWrenchDrivePath != string.Empty)
                        {
                            sExtn = string.Empty;
                            sExtn = Path.GetExtension(sOriginalFileName);
                            oDS = new DataSet();
                            CSQLManager.MakeParm(ref oDS, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, iFile_Id.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            // File linking is checked by order and extension, and a name without
                            // an extension never enables it. When linking is enabled, the
                            // duplicate-name rules are skipped and the plain original name is
                            // used.
                            oDBMgr.GetFieldValue("DOC_INFO", "ORDER_ID", ref iDocOrderId, oDS);
                            if (sExtn.Length > 0 && IsFileLinkingEnabled(iDocOrderId, sExtn))
                            {
                                iBizFileLinkEnabled = 1;
                            }
                            if (iBizFileLinkEnabled != 1)
                            {
                                oDS = new DataSet();
                                CSQLManager.MakeParm(ref oDS, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, iFile_Id.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                if (oDBMgr.GetFieldValue("DOC_INFO", "ORDER_ID", ref iDocOrderId, oDS) == CEnumerator.ReturnCode.Failure)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Documents, 2));
                                    return CEnumerator.ReturnCode.Failure;
                                }
                                // A positive order id reads that order's ALLOW_DUPLICATE_FILE_NAME
                                // setting; an order id of 0 or below falls back to the global
                                // CONFIG_DOC value, which is read with no filter.
                                if (iDocOrderId > 0)
                                {
                                    oDS = new DataSet();
                                    CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, iDocOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    if (oDBMgr.GetFieldValue("ORDER_MASTER", "ALLOW_DUPLICATE_FILE_NAME", ref iAllowDuplFileName, oDS) == CEnumerator.ReturnCode.Failure)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Documents, 2));
                                        return CEnumerator.ReturnCode.Failure;
                                    }
                                }
                                else
                                {
                                    if (oDBMgr.GetFieldValue("CONFIG_DOC", "ALLOW_DUPLICATE_FILE_NAME", ref iAllowDuplFileName, null) == CEnumerator.ReturnCode.Failure)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Documents, 2));
                                        return CEnumerator.ReturnCode.Failure;
                                    }
                                }
                                if (iAllowDuplFileName == 1)     //rename the file to prevent duplication of names
                                {
                                    // When the stored original name differs from the new name, or
                                    // operation 13 asks for it, the target becomes
                                    // DOC_NO_SHEET_NO_name; for example, document "D1", sheet "2"
                                    // and "a.pdf" give "<drive>\D1_2_a.pdf".
                                    if (oFilPropsDT.Rows[0]["ORIGINAL_F_NAME"].ToString() != sOriginalFileName || iDocOperation == 13)
                                    {
                                        oDSDocInfo = new DataSet();
                                        ldSQLStmtCol = new List<SQL>();
                                        slstParams = new List<string>();
                                        slstParams.Add(iFile_Id.ToString());
                                        ldSQLStmtCol.Add(new SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Biz_Documents, 28), "DOC_NO,SHEET_NO"), Parameter = slstParams });
                                        oDSDocInfo = oDBMgr.GetData(ldSQLStmtCol);
                                        if (oDSDocInfo != null && oDSDocInfo.Tables.Count > 0 && oDSDocInfo.Tables[0].Rows.Count > 0)
                                        {
                                            sAbsPath = sWrenchDrivePath + "\\" + oDSDocInfo.Tables[0].Rows[0]["DOC_NO"].ToString() + "_" + oDSDocInfo.Tables[0].Rows[0]["SHEET_NO"].ToString() + "_" + sOriginalFileName;
                                        }
                                    }
                                    else
                                    {
                                        // When the names match, the drive copy keeps the file name
                                        // already in sFileURL, and the vault copy is named
                                        // <fileid>_<name>; for file 42 and "a.pdf" that is
                                        // "<vault>\42_a.pdf".
                                        sAbsPath = sWrenchDrivePath + "\\" + Path.GetFileName(sFileURL);
                                        sServerFilePath = (oServerPathInfoDS.Tables[0].Rows[0]["SERVER_VAULT_PATH"]) + "\\" + (iFile_Id.ToString() + "_" + sOriginalFileName);
                                    }
                                }
                                else
                                {
                                    sAbsPath = sWrenchDrivePath + "\\" + sOriginalFileName;
                                    sServerFilePath = (oServerPathInfoDS.Tables[0].Rows[0]["SERVER_VAULT_PATH"]) + "\\" + (iFile_Id.ToString() + "_" + sOriginalFileName);
                                }
                            }
                            else
                            {
                                sAbsPath = sWrenchDrivePath + "\\" + sOriginalFileName;
                                sServerFilePath = (oServerPathInfoDS.Tables[0].Rows[0]["SERVER_VAULT_PATH"]) + "\\" + (iFile_Id.ToString() + "_" + sOriginalFileName);
                            }
                            // The drive folder is created on the service side before anything is
                            // copied into it; the result code of this call is not checked.
                            oSaveFileMgr.CreateDirectory(ref moBaton.msToken, sWrenchDrivePath, ref sErrRes);
                            // When a stored original name was fetched for operation 4 and differs
                            // from the target file name, it is made into a full path beside the
                            // target and bRenFileAftUpload is set; an equal or empty name leaves
                            // the flag false.
                            if (sRenFileAftUpload.Trim().Length > 0 && Path.GetFileName(sAbsPath).Trim().Length > 0 && sRenFileAftUpload.Trim() != Path.GetFileName(sAbsPath))
                            {
                                sRenFileAftUpload = Path.Combine(Path.GetDirectoryName(sAbsPath), sRenFileAftUpload);
                                bRenFileAftUpload = true;
                            }
                        }
                        else
                        {
                            // Without a drive path, the target is the vault path with a <fileid>_
                            // prefix, and operation 27 puts it in a MAILS subfolder instead.
                            if (iDocOperation == 27)
                            {
                                sAbsPath = (oServerPathInfoDS.Tables[0].Rows[0]["SERVER_VAULT_PATH"]) + "\\MAILS\\" + (iFile_Id.ToString() + "_" + sOriginalFileName);
                            }
                            else
                            {
                                sAbsPath = (oServerPathInfoDS.Tables[0].Rows[0]["SERVER_VAULT_PATH"]) + "\\" + (iFile_Id.ToString() + "_" + sOriginalFileName);
                            }                            
                        }
                        // Copying is skipped when the source and target strings are equal, and the
                        // method then returns Success without any size check.
                        if (!Object.Equals(sLocalFilePath, sAbsPath))
                        {
                            try
                            {
                                // Errors from GetFileInfo are swallowed, and lFileSizeByte then
                                // keeps whatever value it had, so the size test below decides the
                                // outcome.
                                oSaveFileMgr.GetFileInfo(ref moBaton.msToken, sLocalFilePath, ref sExtn, ref sFileHash, ref lFileSizeByte, ref sErrRes);
                            }
                            catch { }
                            // A zero or negative size fails with message 509 before any copy is
                            // made.
                            if (lFileSizeByte <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Documents, 509));
                                return CEnumerator.ReturnCode.Failure;
                            }
                            else if (iDocOperation != 27)
                            {
                                // Operation 27 skips RestrictFileUpload; every other operation
                                // must pass it for this size or fail with message 227.
                                if (RestrictFileUpload(lFileSizeByte) == CEnumerator.ReturnCode.Failure)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Documents, 227));
                                    return CEnumerator.ReturnCode.Failure;
                                }
                            }
                            // The service returns 1 on success. Any other value fails the method,
                            // and the service's error strings, if any, are joined with commas into
                            // one message.
                            if (oSaveFileMgr.CopyFile(ref moBaton.msToken, sLocalFilePath, sAbsPath, ref sErrRes) != 1)
                            {
                                if (sErrRes != null && sErrRes.Length != 0)
                                {
                                    sBizErr = String.Join(",", sErrRes);
                                    moBaton.Messages.Add(sBizErr);
                                }
                                return CEnumerator.ReturnCode.Failure;
                            }

                            // The second copy is made only when sServerFilePath was set above. It
                            // reads from the same source, which is why the source is deleted only
                            // after both copies succeed.
                            if (sServerFilePath.Length > 0 && oSaveFileMgr.CopyFile(ref moBaton.msToken, sLocalFilePath, sServerFilePath, ref sErrRes) != 1)
                            {
                                if (sErrRes != null && sErrRes.Length != 0)
                                {
                                    sBizErr = String.Join(",", sErrRes);
                                    moBaton.Messages.Add(sBizErr);
                                }
                                return CEnumerator.ReturnCode.Failure;
                            }
                            // The source is removed once it has been copied; a failed delete still
                            // returns Failure even though the copies are already in place.
                            if (oSaveFileMgr.DeleteFile(ref moBaton.msToken, sLocalFilePath, ref sErrRes) != 1)
                            {
                                if (sErrRes != null && sErrRes.Length != 0)
                                {
                                    sBizErr = String.Join(",", sErrRes);
                                    moBaton.Messages.Add(sBizErr);
                                }
                                return CEnumerator.ReturnCode.Failure;
                            }
                        }
                        return CEnumerator.ReturnCode.Success;
                    }
                    else
                    {
                        // The same steps as the service branch, carried out with the in-process
                        // file manager and direct disk calls.
                        if (iVaultType != 1)
                        {
                            oCFileMgr = new Wrench_FileManager.CFileManager(ref moBaton);
                            if (File.Exists(sFileURL))
                            {
                                sLocalFilePath = sFileURL;
                            }
                            else
                            {
                                // As above, the temp folder path must end with a separator,
                                // because the single-argument Path.Combine only returns the
                                // concatenated string.
                                sLocalFilePath = oCFileMgr.GetTempFilePath();
                                sLocalFilePath = Path.Combine((sLocalFilePath + Path.GetFileName(sFileURL)));
                            }
                        }
                        else if (iVaultType == 1)
                        {
                            sLocalFilePath = sFileURL;
                        }

                        if (sWrenchDrivePath != string.Empty)
                        {
                            sExtn = string.Empty;
                            sExtn = Path.GetExtension(sOriginalFileName);
                            oDS = new DataSet();
                            CSQLManager.MakeParm(ref oDS, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, iFile_Id.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                            oDBMgr.GetFieldValue("DOC_INFO", "ORDER_ID", ref iDocOrderId, oDS);
                            if (sExtn.Length > 0 && IsFileLinkingEnabled(iDocOrderId, sExtn))
                            {
                                iBizFileLinkEnabled = 1;
                            }
                            if (iBizFileLinkEnabled != 1)
                            {
                                oDS = new DataSet();
                                CSQLManager.MakeParm(ref oDS, "FILE_ID", CEnumerator.DBManager.DataTypes.Integer, iFile_Id.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                if (oDBMgr.GetFieldValue("DOC_INFO", "ORDER_ID", ref iDocOrderId, oDS) == CEnumerator.ReturnCode.Failure)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Documents, 2));
                                    return CEnumerator.ReturnCode.Failure;
                                }
                                if (iDocOrderId > 0)
                                {
                                    oDS = new DataSet();
                                    CSQLManager.MakeParm(ref oDS, "ORDER_ID", CEnumerator.DBManager.DataTypes.Integer, iDocOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equals);
                                    if (oDBMgr.GetFieldValue("ORDER_MASTER", "ALLOW_DUPLICATE_FILE_NAME", ref iAllowDuplFileName, oDS) == CEnumerator.ReturnCode.Failure)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Documents, 2));
                                        return CEnumerator.ReturnCode.Failure;
                                    }
                                }
                                else
                                {
                                    if (oDBMgr.GetFieldValue("CONFIG_DOC", "ALLOW_DUPLICATE_FILE_NAME", ref iAllowDuplFileName, null) == CEnumerator.ReturnCode.Failure)
                                    {
                                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Documents, 2));
                                        return CEnumerator.ReturnCode.Failure;
                                    }
                                }
                                if (iAllowDuplFileName == 1)     //rename the file to prevent duplication of names
                                {
                                    if (oFilPropsDT.Rows[0]["ORIGINAL_F_NAME"].ToString() != sOriginalFileName || iDocOperation == 13)
                                    {
                                        oDSDocInfo = new DataSet();
                                        slstParams = new List<string>();
                                        slstParams.Add(iFile_Id.ToString());
                                        // This query passes its parameters through the GetSQL
                                        // overload and sends the resulting SQL text, rather than
                                        // the SQL-object form used in the service branch.
                                        oDSDocInfo = oDBMgr.GetData(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Biz_Documents, 28, slstParams), "DOC_NO,SHEET_NO"));
                                        if (oDSDocInfo != null && oDSDocInfo.Tables.Count > 0 && oDSDocInfo.Tables[0].Rows.Count > 0)
                                        {
                                            sAbsPath = sWrenchDrivePath + "\\" + oDSDocInfo.Tables[0].Rows[0]["DOC_NO"].ToString() + "_" + oDSDocInfo.Tables[0].Rows[0]["SHEET_NO"].ToString() + "_" + sOriginalFileName;
                                        }
                                        // In this branch the vault-path copy is also set for the
                                        // renamed case, so both the DOC_NO_SHEET_NO name and the
                                        // <fileid>_ copy are written.
                                        sServerFilePath = (oServerPathInfoDS.Tables[0].Rows[0]["SERVER_VAULT_PATH"]) + "\\" + (iFile_Id.ToString() + "_" + sOriginalFileName);
                                    }
                                    else
                                    {
                                        sAbsPath = sWrenchDrivePath + "\\" + Path.GetFileName(sFileURL);
                                        sServerFilePath = (oServerPathInfoDS.Tables[0].Rows[0]["SERVER_VAULT_PATH"]) + "\\" + (iFile_Id.ToString() + "_" + sOriginalFileName);
                                    }
                                }
                                else
                                {
                                    sAbsPath = sWrenchDrivePath + "\\" + sOriginalFileName;
                                    sServerFilePath = (oServerPathInfoDS.Tables[0].Rows[0]["SERVER_VAULT_PATH"]) + "\\" + (iFile_Id.ToString() + "_" + sOriginalFileName);
                                }
                            }
                            else
                            {
                                sAbsPath = sWrenchDrivePath + "\\" + sOriginalFileName;
                                sServerFilePath = (oServerPathInfoDS.Tables[0].Rows[0]["SERVER_VAULT_PATH"]) + "\\" + (iFile_Id.ToString() + "_" + sOriginalFileName);
                            }
                           
                                
                            // The drive folder is created locally when it is missing;
                            // Directory.CreateDirectory also builds any missing parent folders.
                            if (!Directory.Exists(sWrenchDrivePath))
                            {
                                Directory.CreateDirectory(sWrenchDrivePath);
                            }
                            
                            if (sRenFileAftUpload.Trim().Length > 0 && Path.GetFileName(sAbsPath).Trim().Length > 0 && sRenFileAftUpload.Trim() != Path.GetFileName(sAbsPath))
                            {
                                sRenFileAftUpload = Path.Combine(Path.GetDirectoryName(sAbsPath), sRenFileAftUpload);
                                bRenFileAftUpload = true;
                            }
                        }
                        else
                        {
                            if (iDocOperation == 27)
                            {
                                sAbsPath = (oServerPathInfoDS.Tables[0].Rows[0]["SERVER_VAULT_PATH"]) + "\\MAILS\\" + (iFile_Id.ToString() + "_" + sOriginalFileName);
                            }
                            else
                            {
                                sAbsPath = (oServerPathInfoDS.Tables[0].Rows[0]["SERVER_VAULT_PATH"]) + "\\" + (iFile_Id.ToString() + "_" + sOriginalFileName);
                            }
                        }

                        if (!Object.Equals(sLocalFilePath, sAbsPath))
                        {
                            // For a vault in another domain with a user name, the file manager is
                            // given the target folder and the vault credentials; otherwise it is
                            // built from moBaton alone.
                            if (iIsVaultInDiffDomain == 1 && sVaultUserName.Length > 0)
                            {
                                oCFileMgr = new Wrench_FileManager.CFileManager(ref moBaton, Path.GetDirectoryName(sAbsPath), sVaultUserName, sVaultPassword);
                            }
                            else
                            {
                                oCFileMgr = new Wrench_FileManager.CFileManager(ref moBaton);
                            }
                            try
                            {
                                // As in the service branch, errors here are ignored, and the size
                                // check below decides the outcome.
                                oCFileMgr.GetFileInfo(sLocalFilePath, ref sExtn, ref sFileHash, ref lFileSizeByte, ref slstErrRes);
                            }
                            catch { }
                            if (lFileSizeByte <= 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Documents, 509));
                                return CEnumerator.ReturnCode.Failure;
                            }
                            else if (iDocOperation != 27)
                            {
                                if (RestrictFileUpload(lFileSizeByte) == CEnumerator.ReturnCode.Failure)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Documents, 227));
                                    return CEnumerator.ReturnCode.Failure;
                                }
                            }
                            // The in-process file manager signals failure with -1, and its error
                            // list is appended to the messages as separate entries.
                            if (oCFileMgr.CopyFile(sLocalFilePath, sAbsPath, ref slstErrRes) == -1)
                            {
                                moBaton.Messages.AddRange(slstErrRes);
                                return CEnumerator.ReturnCode.Failure;
                            }

                            if (sServerFilePath.Length > 0 && oCFileMgr.CopyFile(sLocalFilePath, sServerFilePath, ref slstErrRes) == -1)
                            {
                                moBaton.Messages.AddRange(slstErrRes);
                                return CEnumerator.ReturnCode.Failure;
                            }

                            // Deleting the source is the last step; a result of -1 here fails the
                            // call.
                            if (oCFileMgr.DeleteFile(sLocalFilePath, ref slstErrRes) == -1)
                            {
                                moBaton.Messages.AddRange(slstErrRes);
                                return CEnumerator.ReturnCode.Failure;
                            }
                        }
                        return CEnumerator.ReturnCode.Success;
                    }
                }

                else if (iServerType == 2)
                {
                    // This server is type 2 and the destination is elsewhere. The file is first
                    // brought into this server's temp folder using the configured transport, and
                    // sFileURL is then pointed at the TEMP folder under the next hop's URL for the
                    // replication below.
                    if(ilstServerPath == null)
                    {
                        ilstServerPath = oTool.GetServerPath(moBaton.iServerId, iServerId);
                    }
                    // The server path is computed from this server to the destination when it is
                    // not supplied, and its first entry is removed so that index 0 names the next
                    // hop. An empty remainder means there is no route, and the method returns
                    // Failure.
                    if (ilstServerPath.Count >0)
                    {
                        ilstServerPath.RemoveAt(0);
                    }
                    if (ilstServerPath.Count > 0)
                    {
                        iNextServerId = ilstServerPath[0];

                        oCFileMgr = new Wrench_FileManager.CFileManager(ref moBaton);
                        sTempPathNW = oCFileMgr.GetTempFilePath();
                        sTempPathNW = Path.Combine((sTempPathNW + Path.GetFileName(sFileURL)));

                        slstParams = new List<string>();
                        // Both queries run in one call: table 0 gives FILE_TRANSPORT and table 1
                        // gives FILE_CHUNK_SIZE. A missing row throws into the outer catch.
                        slstParams.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Biz_System, 14),"FILE_TRANSPORT"));
                        slstParams.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Biz_System, 10), "FILE_CHUNK_SIZE"));
                        oTransportInfo = new DataSet();
                        DataSet oTransportInfoDS = oDBMgr.GetData(slstParams);
                        int.TryParse(oTransportInfoDS.Tables[0].Rows[0]["FILE_TRANSPORT"].ToString(), out iFileTransport);
                        int.TryParse(oTransportInfoDS.Tables[1].Rows[0]["FILE_CHUNK_SIZE"].ToString(), out iFileChunkSize);

                        sServerURLNW = oTool.GetServerToServerURL(moBaton.iServerId);
                        // The numeric transport setting is mapped onto the enum; if it does not
                        // parse, eTransportMode is set to the enum's default value.
                        Enum.TryParse(iFileTransport.ToString(), out eTransportMode);
                        try
                        {
                            // The size is read from sTempPathNW, with errors ignored as elsewhere,
                            // and a size of zero or below fails with message 509.
                            oCFileMgr.GetFileInfo(sTempPathNW, ref sExtn, ref sFileHash, ref lFileSizeByte, ref slstErrRes);
                        }
                        catch { }
                        if (lFileSizeByte <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Documents, 509));
                            return CEnumerator.ReturnCode.Failure;
                        }
                        if(iDocOperation != 27)
                        {
                            if (RestrictFileUpload(lFileSizeByte) == CEnumerator.ReturnCode.Failure)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Documents, 227));
                                return CEnumerator.ReturnCode.Failure;
                            }
                        }
                        // The copy uses the configured transport mode and chunk size and reaches
                        // this server through its server-to-server URL; only a return of 1 counts
                        // as success.
                        if (oCFileMgr.CopyFile(sFileURL, sTempPathNW, eTransportMode, moBaton.iServerId, sServerURLNW, iFileChunkSize, ref slstErrRes, true) != 1)
                        {
                            moBaton.Messages.AddRange(slstErrRes);
                            return CEnumerator.ReturnCode.Failure;
                        }
                        // sServerURL now holds the next hop's URL, so the empty check below leaves
                        // it alone.
                        sServerURL = oTool.GetServerURL(ilstServerPath[0]);
                        // The new source is the folder part of that URL plus "TEMP//" and the temp
                        // file name; for "x/y/Svc.asmx" and "a.pdf" it becomes "x/y/TEMP//a.pdf".
                        sFileURL = Path.Combine((sServerURL.Substring(0, (sServerURL.Length) - Path.GetFileName(sServerURL).Length)), ("TEMP//" + Path.GetFileName(sTempPathNW)));
                    }
                    else
                    {
                        return CEnumerator.ReturnCode.Failure;
                    }
                }
                else
                {
                    // A server that is not type 2 hands the file straight to the destination, so
                    // the next server is this server itself.
                    iNextServerId = moBaton.iServerId;
                }
                // Filled here only when the relay branch did not already set it.
                if (sServerURL.Length <= 0)
                {
                    sServerURL = oTool.GetServerURL(iNextServerId);
                }
                // The first connection attempt goes to the destination server's own FileManager
                // service.
                sServerURLNW = oTool.GetServerToServerURL(iServerId);
                bool bNSuccess = false;
                try
                {
                    oSaveFileMgr = new FileManager();
                    oSaveFileMgr.Timeout = -1;
                    oSaveFileMgr.Url = Regex.Replace(sServerURLNW, "WrenchENTService.asmx", "FileManager.asmx", RegexOptions.IgnoreCase);

                    #region "Set Proxy"
                    try
                    {
                        CConfigurator oConfg = new CConfigurator(ref moBaton);
                        string sIsProxy = string.Empty;
                        String sProxyUID = string.Empty;
                        String sProxyPwd = string.Empty;
                        oConfg.GetProxyDetails(ref sIsProxy, ref sProxyUID, ref sProxyPwd);
                        if (sIsProxy.Trim().Length > 0)
                        {
                            proxy = new WebProxy(sIsProxy, true);
                            if (sProxyUID.Trim().Length > 0 && sProxyPwd.Trim().Length > 0)
                            {
                                netCredentials = new NetworkCredential(sProxyUID, sProxyPwd);
                                proxy.Credentials = netCredentials;
                            }
                            oSaveFileMgr.Proxy = proxy;
                        }
                    }
                    catch { }
                    #endregion
                    netCredentials = null;
                    if (oTool.GetServerCredentials(moBaton.iServerId, ref netCredentials) == CEnumerator.ReturnCode.Success)
                    {
                        oSaveFileMgr.Credentials = netCredentials;
                    }

                    oSaveFileMgr.InitializeService(moBaton.msToken, ref sErrRes);
                    bNSuccess = true;
                }
                catch { }
                // If creating or initialising the destination's client throws, the first hop of
                // the server path is tried instead. The path is built when missing, and its first
                // entry is dropped before index 0 is used. With no hop left, Failure is returned
                // with no message.
                if (!bNSuccess)
                {
                    if (ilstServerPath == null)
                    {
                        ilstServerPath = oTool.GetServerPath(moBaton.iServerId, iServerId);
                    }
                    if (ilstServerPath.Count > 0)
                    {
                        ilstServerPath.RemoveAt(0);
                    }
                    if (ilstServerPath.Count > 0)
                    {
                        sServerURLNW = oTool.GetServerToServerURL(ilstServerPath[0]);
                        bool bSNSuccess = false;
                        try
                        {
                            oSaveFileMgr = new FileManager();
                            oSaveFileMgr.Timeout = -1;
                            oSaveFileMgr.Url = Regex.Replace(sServerURLNW, "WrenchENTService.asmx", "FileManager.asmx", RegexOptions.IgnoreCase);

                            #region "Set Proxy"
                            try
                            {
                                CConfigurator oConfg = new CConfigurator(ref moBaton);
                                string sIsProxy = string.Empty;
                                String sProxyUID = string.Empty;
                                String sProxyPwd = string.Empty;
                                oConfg.GetProxyDetails(ref sIsProxy, ref sProxyUID, ref sProxyPwd);
                                if (sIsProxy.Trim().Length > 0)
                                {
                                    proxy = new WebProxy(sIsProxy, true);
                                    if (sProxyUID.Trim().Length > 0 && sProxyPwd.Trim().Length > 0)
                                    {
                                        netCredentials = new NetworkCredential(sProxyUID, sProxyPwd);
                                        proxy.Credentials = netCredentials;
                                    }
                                    oSaveFileMgr.Proxy = proxy;
                                }
                            }
                            catch { }
                            #endregion
                            netCredentials = null;
                            // In every client setup in this method, the credentials for the remote
                            // call belong to the current server (moBaton.iServerId), not to the
                            // server being called.
                            if (oTool.GetServerCredentials(moBaton.iServerId, ref netCredentials) == CEnumerator.ReturnCode.Success)
                            {
                                oSaveFileMgr.Credentials = netCredentials;
                            }

                            oSaveFileMgr.InitializeService(moBaton.msToken, ref sErrRes);
                            bSNSuccess = true;
                        }
                        catch { }
                        if (!bSNSuccess)
                        {
                            return CEnumerator.ReturnCode.Failure;
                        }
                    }
                    else
                    {
                        return CEnumerator.ReturnCode.Failure;
                    }
                }
                else
                {
                    // bWSInitFlag records that the destination itself answered, so the file can be
                    // copied straight into its vault; otherwise, the connected hop must forward
                    // it.
                    bWSInitFlag = true;
                }
                // The temp file name comes from sFileURL as it stands here, before sFileURL is
                // rewritten below, and the file keeps that name in the remote temp folder.
                sTempPathNW = oSaveFileMgr.GetTempFilePath(ref moBaton.msToken, ref sErrRes);
                sTempPathNW = Path.Combine((sTempPathNW + Path.GetFileName(sFileURL)));
                // The transport settings are read only when they are still unset or non-positive,
                // which covers every route except a relay that already loaded positive values.
                if (iFileTransport <= 0 || iFileChunkSize <= 0)
                {
                    slstParams = new List<string>();
                    slstParams.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Biz_System, 14), "FILE_TRANSPORT"));
                    slstParams.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Biz_System, 10), "FILE_CHUNK_SIZE"));
                    oTransportInfo = new DataSet();
                    DataSet oTransportInfoDS = oDBMgr.GetData(slstParams);
                    int.TryParse(oTransportInfoDS.Tables[0].Rows[0]["FILE_TRANSPORT"].ToString(), out iFileTransport);
                    int.TryParse(oTransportInfoDS.Tables[1].Rows[0]["FILE_CHUNK_SIZE"].ToString(), out iFileChunkSize);
                }
                Enum.TryParse(iFileTransport.ToString(), out eTransportMode);
                // The source becomes a TEMP URL under sServerURL: for "x/y/Svc.asmx" and file
                // "a.pdf" the result is "x/y/TEMP//a.pdf". After the relay branch, sFileURL
                // already names the temp file, so that name carries over.
                sFileURL = Path.Combine((sServerURL.Substring(0, (sServerURL.Length) - Path.GetFileName(sServerURL).Length)), ("TEMP//" + Path.GetFileName(sFileURL)));
                // The connected service pulls the file from that URL into its temp path, using the
                // numeric transport and the chunk size. iServerId is the destination whichever
                // server is connected, and only a return of 1 counts as success.
                if (oSaveFileMgr.ReplicateFile(ref moBaton.msToken, sFileURL, sTempPathNW, iFileTransport, iServerId, sServerURL, iFileChunkSize, ref sErrRes, true) != 1)
                {
                    if (sErrRes != null && sErrRes.Length != 0)
                    {
                        sBizErr = String.Join(",", sErrRes);
                        moBaton.Messages.Add(sBizErr);
                    }
                    return CEnumerator.ReturnCode.Failure;
                }
                
                // Direct case: the destination's vault path is read for iServerId, and the
                // replicated temp file is then copied into place.
                if (bWSInitFlag)
                {
                    ldSQLStmtCol = new List<SQL>();
                    slstParams = new List<string>();
                    oServerPathInfoDS = new DataSet();
                    slstParams.Add(iServerId.ToString());
                    ldSQLStmtCol.Add(new SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Biz_System, 15), "SERVER_VAULT_PATH"), Parameter = slstParams });
                    oServerPathInfoDS = oDBMgr.GetData(ldSQLStmtCol);
                    if (sWrenchDrivePath != string.Empty)
                    {
                        // With a drive path, the file takes its original name with no
                        // duplicate-name handling; otherwise it is named <fileid>_<name> in the
                        // vault path.
                        sAbsPath = sWrenchDrivePath + "\\" + sOriginalFileName;
                        if (sRenFileAftUpload.Trim().Length > 0 && Path.GetFileName(sAbsPath).Trim().Length > 0 && sRenFileAftUpload.Trim() != Path.GetFileName(sAbsPath))
                        {
                            sRenFileAftUpload = Path.Combine(Path.GetDirectoryName(sAbsPath), sRenFileAftUpload);
                            bRenFileAftUpload = true;
                        }
                    }
                    else
                    {
                        sAbsPath = (oServerPathInfoDS.Tables[0].Rows[0]["SERVER_VAULT_PATH"]) + "\\" + (iFile_Id.ToString() + "_" + sOriginalFileName);
                    }

                    try
                    {
                        // The size checked and reported back through lFileSizeByte is that of the
                        // replicated temp copy.
                        oSaveFileMgr.GetFileInfo(ref moBaton.msToken, sTempPathNW, ref sExtn, ref sFileHash, ref lFileSizeByte, ref sErrRes);
                    }
                    catch { }
                    if (lFileSizeByte <= 0)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Documents, 509));
                        return CEnumerator.ReturnCode.Failure;
                    }
                    else if (iDocOperation != 27)
                    {
                        if (RestrictFileUpload(lFileSizeByte) == CEnumerator.ReturnCode.Failure)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Biz_Documents, 227));
                            return CEnumerator.ReturnCode.Failure;
                        }
                    }
                    // A copy result of -1 fails the call, and the remote error strings are added
                    // one message each.
                    if (oSaveFileMgr.CopyFile(ref moBaton.msToken, sTempPathNW, sAbsPath, ref sErrRes) == -1)
                    {
                        moBaton.Messages.AddRange(sErrRes);
                        return CEnumerator.ReturnCode.Failure;
                    }
                    
                    // A failed temp-file delete only adds its messages; the copy has already
                    // succeeded, so Success is still returned.
                    if (oSaveFileMgr.DeleteFile(ref moBaton.msToken, sTempPathNW, ref sErrRes) == -1)
                    {
                        moBaton.Messages.AddRange(sErrRes);
                    }
                    return CEnumerator.ReturnCode.Success;
                }
                else
                {
                    // Relay case: sServerURLNW holds the hop's URL from the fallback above, so
                    // sFileURL now points at the replicated file in that hop's TEMP folder.
                    sFileURL = Path.Combine((sServerURLNW.Substring(0, (sServerURLNW.Length) - Path.GetFileName(sServerURLNW).Length)), ("TEMP//" + Path.GetFileName(sTempPathNW)));
                    bool bSSuccess = false;
                    try
                    {
                        // The Document endpoint on the hop is set up the same way as the
                        // FileManager clients, with a proxy, credentials and no time limit.
                        oSaveDocFileMgr = new Document();
                        oSaveDocFileMgr.Timeout = -1;
                        oSaveDocFileMgr.Url = Regex.Replace(sServerURLNW, "WrenchENTService.asmx", "Document.asmx", RegexOptions.IgnoreCase);

                        #region "Set Proxy"
                        try
                        {
                            CConfigurator oConfg = new CConfigurator(ref moBaton);
                            string sIsProxy = string.Empty;
                            String sProxyUID = string.Empty;
                            String sProxyPwd = string.Empty;
                            oConfg.GetProxyDetails(ref sIsProxy, ref sProxyUID, ref sProxyPwd);
                            if (sIsProxy.Trim().Length > 0)
                            {
                                proxy = new WebProxy(sIsProxy, true);
                                if (sProxyUID.Trim().Length > 0 && sProxyPwd.Trim().Length > 0)
                                {
                                    netCredentials = new NetworkCredential(sProxyUID, sProxyPwd);
                                    proxy.Credentials = netCredentials;
                                }
                                oSaveDocFileMgr.Proxy = proxy;
                            }
                        }
                        catch { }
                        #endregion
                        netCredentials = null;
                        if (oTool.GetServerCredentials(moBaton.iServerId, ref netCredentials) == CEnumerator.ReturnCode.Success)
                        {
                            oSaveDocFileMgr.Credentials = netCredentials;
                        }

                        oSaveDocFileMgr.InitializeService(moBaton.msToken, ref sErrRes);
                        bSSuccess = true;
                    }
                    catch { }
                    if (!bSSuccess)
                    {
                        return CEnumerator.ReturnCode.Failure;
                    }
                    // ilstServerPath is non-null here because the fallback above fills it. Its
                    // remaining entries are passed on as an int array together with the file id
                    // and name.
                    int[] aServerPath = ilstServerPath.Cast<int>().ToArray();
                    // Reset so that, on failure, only errors from this remote call are reported.
                    sErrRes = null;
                    // Only a return of 1 counts as success; lFileSizeByte is passed by reference
                    // to the remote call.
                    if (oSaveDocFileMgr.CopyToVault(ref moBaton.msToken, sFileURL, iFile_Id, sOriginalFileName, ref lFileSizeByte, ref sErrRes, aServerPath) != 1)
                    {
                        if (sErrRes != null && sErrRes.Length != 0)
                        {
                            sBizErr = String.Join(",", sErrRes);
                            moBaton.Messages.Add(sBizErr);
                        }
                        return CEnumerator.ReturnCode.Failure;
                    }
                    return CEnumerator.ReturnCode.Success;
                }
                
            }
            catch (Exception oEx)
            {
                // Any exception, including those from missing rows or an empty hop list, becomes
                // the common error message carrying its text. The method then falls through to the
                // Failure return at the end.
                slstParams = new List<string>();
                slstParams.Add(oEx.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Common, 1, slstParams));
            }
            finally
            {
                // Exit is logged however the method leaves, and the assignments that follow only
                // clear local references.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                oDiag = null;
                oCFileMgr = null;
                oSaveDocFileMgr = null;
                oDBMgr = null;
                oTool = null;
                oDS = null;
                oServerPathInfoDS = null;
                sErrRes = null;
                slstErrRes = null;
                sTempPathNW = null;
                sLocalFilePath = null;
                sServerURL = null;
                sVaultUserName = string.Empty;
                sVaultPassword = string.Empty; ;
                sFileURL = null;

                sServerURLNW = null;
                sBizErr = null;
                sAbsPath = null;
                sExtn = null;
                sFileHash = null;
                sServerFilePath = null;
                slstParams = null;
                ilstServerPath = null;
                oFilPropsDT = null;
                proxy = null;
                netCredentials = null;
                oSaveFileMgr = null;
                oDSDocInfo = null;
                oTransportInfo = null;

                ldSQLStmtCol = null;
            }
            // Reached only after the catch block, because every path inside the try returns.
            return CEnumerator.ReturnCode.Failure;
        }
    }
}
