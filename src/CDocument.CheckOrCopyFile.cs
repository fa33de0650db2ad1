/*
 * Moves or copies a stored file between vault locations, possibly on other servers, and records
 * the resulting paths in the database. ManageVault drives the work. It reads the file's properties
 * and checks the requested target against the owning server's vault root or shared drive root. It
 * relocates the primary copy with CheckOrCopyFile and stores the new VAULT_PATH, then walks the
 * file's per-server rows, working out each server's target and writing a success or failure status
 * for it. CheckOrCopyFile does the disk work through a local file manager, a FileManager web
 * service, or a hop-by-hop relay through a Document service, all authenticated with the token held
 * in moBaton. The route list it relays along is passed by reference and shortened in place, so
 * callers reset it to null for each new target server. ResolveAllValutPath runs ManageVault over a
 * batch of files, and IsFileExists reuses CheckOrCopyFile as an existence probe.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using PelvaNix.WrenchSatelliteDocumentServer;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_SQLBank;
using Wrench_Shared;
using Wrench_Utilities;
using CDBManager = Wrench_Utilities.CDBManager;
using CDiagnostics = Wrench_Utilities.CDiagnostics;
using CEnum = Wrench_Shared.CEnumerator;
using CMsgManager = Wrench_MessageBank.CMsgManager;
using CSQLManager = Wrench_SQLBank.CSQLManager;
using CTools = Wrench_Utilities.CTools;
using PelvaNix.WrenchSatelliteFileServer;
namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Returns Failed for an unknown file, a target outside the configured root, a missing
        /// server row or a failed database write. Returns NothingToBeTreated when the upload status
        /// is not 2, or when the target already equals the stored vault path and
        /// bResolveAllVaultPaths is false. Returns Successful once every server row has been
        /// handled, even rows whose copy failed, because those are only recorded with status 0.
        /// Exceptions are caught and reported as message 1, and the result stays Failed.
        /// </summary>
        public CEnum.ReturnCode ManageVault(int iFileId, string sTargetPath, int iTargetVaultType, bool bRemoveSourceFile, bool bManageNativeServerOnly = false, bool bResolveAllVaultPaths = false)
        {
            Wrench_Utilities.CDiagnostics loDiag = new Wrench_Utilities.CDiagnostics(ref this.moBaton);
            Wrench_Utilities.CDBManager loDBManager = null;
            Wrench_Utilities.CTools loTools = null;

            // Starts as Failed so that every early return that gives no explicit code reports
            // failure.
            CEnum.ReturnCode eReturnCode = CEnum.ReturnCode.Failed;
            System.Data.DataSet loDataSet = null;
            System.Data.DataSet loDSServer = null;
            System.Data.DataSet loDSInsert = null;
            System.Data.DataTable dtSource = new System.Data.DataTable();
            List<string> loQry = null;
            List<string> loMsgParams = null;
            List<string> loLstExecSQL = null;
            List<int> loLstServerPath = null;
            string sVaultPath = string.Empty;
            string sServerVaultPath = string.Empty;
            string sWrenchDrivePath = string.Empty;
            string sSQLExec = string.Empty;
            string sOriginalFileName = string.Empty;
            int iServerId = -1;
            int iUploadStatus = -1;

            try
            {
                loDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Enter);
                loDBManager = new Wrench_Utilities.CDBManager(ref this.moBaton);
                loTools = new Wrench_Utilities.CTools(ref this.moBaton);

                // Only row 0 of the returned properties is read below. An empty result ends the
                // call at once with Failed and no message.
                dtSource = GetFileProperties(iFileId);

                if (dtSource == null || dtSource.Rows.Count < 1)
                {
                    return eReturnCode;
                }

                // int.TryParse sets its out value to 0 when parsing fails, so a blank or
                // non-numeric SERVER_ID becomes server 0, not the initial -1.
                int.TryParse(dtSource.Rows[0]["SERVER_ID"].ToString(), out iServerId);
                int.TryParse(dtSource.Rows[0]["UPLOAD_STATUS"].ToString(), out iUploadStatus);
                sVaultPath = dtSource.Rows[0]["VAULT_PATH"].ToString();
                sOriginalFileName = dtSource.Rows[0]["ORIGINAL_F_NAME"].ToString();

                // Only files whose upload status is 2 are relocated. Any other status falls to
                // NothingToBeTreated without touching the disk or the database.
                if (iUploadStatus == 2)
                {
                    loDataSet = new DataSet();
                    loLstExecSQL = new List<string>();
                    loQry = new List<string>();
                    loQry.Add(iServerId.ToString());
                    // The server query is cut down to four columns. Only the shared drive path and
                    // the vault path are read from it afterwards.
                    loLstExecSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnum.Modules.BD_SRV_MST, 15, loQry), "SERVER_URL, SERVER_VAULT_PATH,WRENCH_DRIVE_SHARED_PATH,WRENCH_DRIVE_LETTER"));
                    loDataSet = loDBManager.GetData(loLstExecSQL, false);

                    if (loDataSet == null || loDataSet.Tables.Count == 0 || loDataSet.Tables[0].Rows.Count == 0)
                    {
                        this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.WRENCH, 282, null), string.Empty);
                        return eReturnCode;
                    }

                    sWrenchDrivePath = loDataSet.Tables[0].Rows[0]["WRENCH_DRIVE_SHARED_PATH"].ToString();
                    sServerVaultPath = loDataSet.Tables[0].Rows[0]["SERVER_VAULT_PATH"].ToString();

                    // A type 0 target must begin with the server vault path, and a type 1 target
                    // must begin with the shared drive path. Any other type skips this prefix
                    // check. StartsWith without a comparison argument is culture-sensitive and
                    // case-sensitive, so a target of "d:\vault\x" fails against the root
                    // "D:\Vault".
                    if (iTargetVaultType == 0)
                    {
                        if (!sTargetPath.StartsWith(sServerVaultPath))
                        {
                            return eReturnCode;
                        }
                    }
                    else if (iTargetVaultType == 1)
                    {
                        if (!sTargetPath.StartsWith(sWrenchDrivePath))
                        {
                            return eReturnCode;
                        }
                    }

                    // string.Equals compares ordinally. An identical path needs no copy, and when
                    // bResolveAllVaultPaths is true the call goes straight on to the per-server
                    // rows.
                    if (string.Equals(sTargetPath, sVaultPath))
                    {
                        if (!bResolveAllVaultPaths)
                        {
                            return CEnum.ReturnCode.NothingToBeTreated;
                        }
                    }
                    else
                    {
                        // The route list is still null here, so a relayed copy works out its own
                        // route. If the copy fails, VAULT_PATH keeps its old value and no message
                        // is added; execution continues to the per-server rows.
                        if (this.CheckOrCopyFile(iServerId, sVaultPath, sTargetPath, true, bRemoveSourceFile, ref loLstServerPath) == CEnum.ReturnCode.Successful)
                        {
                            loDSInsert = new System.Data.DataSet();
                            sSQLExec = string.Empty;
                            loQry = new List<string>();

                            // The set clause holds the single assignment VAULT_PATH = target. SQL
                            // 1007 receives that clause followed by the file id.
                            CSQLManager.MakeParm(ref loDSInsert, "VAULT_PATH", CEnum.DBManager.DataTypes.String, sTargetPath, CEnum.DBManager.DBOperators.EqualsTo);
                            
                            sSQLExec = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, loDSInsert);
                            loQry.Add(sSQLExec);
                            loQry.Add(iFileId.ToString());

                            if (loDBManager.ExecuteSQL(CSQLManager.GetSQL(CEnum.Modules.WRENCH, 1007, loQry)) != CEnum.ReturnCode.Successful)
                            {
                                return CEnum.ReturnCode.Failed;
                            }
                        }
                    }

                    // SQL 187 is keyed by the file id. The loop below reads VAULT_PATH and
                    // SERVER_ID from each of its rows.
                    loDSServer = new DataSet();
                    loLstExecSQL = new List<string>();
                    loQry = new List<string>();
                    loQry.Add(iFileId.ToString());
                    loLstExecSQL.Add(CSQLManager.GetSQL(CEnum.Modules.WRENCH, 187, loQry));
                    loDSServer = loDBManager.GetData(loLstExecSQL, false);

                    // With no server rows there is nothing more to sync, and the primary
                    // relocation above decides the outcome.
                    if (loDSServer == null || loDSServer.Tables.Count == 0 || loDSServer.Tables[0].Rows.Count == 0)
                    {
                        return CEnum.ReturnCode.Successful;
                    }

                    for (int oindex = 0; oindex < loDSServer.Tables[0].Rows.Count; oindex++)
                    {
                        // Each row starts from cleared values so nothing from the previous server
                        // carries over. Resetting loLstServerPath to null makes CheckOrCopyFile
                        // work out a new route for this row's server.
                        iServerId = -1;
                        loLstServerPath = null;
                        sWrenchDrivePath = string.Empty;
                        sServerVaultPath = string.Empty;
                        sVaultPath = string.Empty;
                        sVaultPath = loDSServer.Tables[0].Rows[oindex]["VAULT_PATH"].ToString();

                        int.TryParse(loDSServer.Tables[0].Rows[oindex]["SERVER_ID"].ToString(), out iServerId);

                        loDataSet = new DataSet();

                        loLstExecSQL = new List<string>();
                        loQry = new List<string>();
                        loQry.Add(iServerId.ToString());
                        loLstExecSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnum.Modules.BD_SRV_MST, 15, loQry), "SERVER_URL, SERVER_VAULT_PATH,WRENCH_DRIVE_SHARED_PATH,WRENCH_DRIVE_LETTER"));

                        loDataSet = loDBManager.GetData(loLstExecSQL, false);

                        if (loDataSet == null || loDataSet.Tables.Count == 0 || loDataSet.Tables[0].Rows.Count == 0)
                        {
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.WRENCH, 282, null), string.Empty);
                            return eReturnCode;
                        }

                        sWrenchDrivePath = loDataSet.Tables[0].Rows[0]["WRENCH_DRIVE_SHARED_PATH"].ToString();
                        sServerVaultPath = loDataSet.Tables[0].Rows[0]["SERVER_VAULT_PATH"].ToString();

                        // The target is worked out again for each server and overwrites
                        // sTargetPath. For a vault type other than 0 or 1 it is not recomputed, so
                        // the path from the previous step is reused.
                        if (iTargetVaultType == 1)
                        {
                            // GetWrenchDriveFilePath writes the target into sTargetPath by
                            // reference. If it fails, the remaining rows are abandoned with
                            // Failed.
                            if (GetWrenchDriveFilePath(iFileId, ref sTargetPath, iServerId, string.Empty) != CEnum.ReturnCode.Successful)
                            {
                                return CEnum.ReturnCode.Failed;
                            }
                        }
                        else if (iTargetVaultType == 0)
                        {
                            // For example, a server vault path of "E:\Vault", file id 42 and
                            // original name "a.pdf" give the target "E:\Vault\42_a.pdf".
                            sTargetPath = Path.Combine(sServerVaultPath, iFileId + "_" + sOriginalFileName);
                        }

                        // A row already at its target is skipped, and no status is written for it.
                        if (!string.Equals(sVaultPath, sTargetPath))
                        {

                            loDSInsert = new DataSet();
                            loLstExecSQL = new List<string>();
                            loQry = new List<string>();
                            sSQLExec = string.Empty;

                            // On success the row gets the new path, status 2, a timestamp and a
                            // remark. On failure it gets status 0 and a failure remark, and its
                            // VAULT_PATH is left as it was.
                            if (this.CheckOrCopyFile(iServerId, sVaultPath, sTargetPath, true, bRemoveSourceFile, ref loLstServerPath) == CEnum.ReturnCode.Successful)
                            {
                                CSQLManager.MakeParm(ref loDSInsert, "VAULT_PATH", CEnum.DBManager.DataTypes.String, sTargetPath, CEnum.DBManager.DBOperators.EqualsTo);
                                CSQLManager.MakeParm(ref loDSInsert, "STATUS", CEnum.DBManager.DataTypes.Number, 2.ToString(), CEnum.DBManager.DBOperators.EqualsTo);
                                // The timestamp comes from GetDate at one-second accuracy in the
                                // custom date-time format.
                                CSQLManager.MakeParm(ref loDSInsert, "PROCESSED_ON", CEnum.DBManager.DataTypes.Date, loTools.GetDate(CEnum.TimeAccuracy.Second, true, CEnum.Utilities.CustomDateFormat.DateTime), CEnum.DBManager.DBOperators.EqualsTo);
                                CSQLManager.MakeParm(ref loDSInsert, "REMARKS", CEnum.DBManager.DataTypes.String, "Replicated Automatically.", CEnum.DBManager.DBOperators.EqualsTo);
                            }
                            else
                            {
                                CSQLManager.MakeParm(ref loDSInsert, "STATUS", CEnum.DBManager.DataTypes.Number, 0.ToString(), CEnum.DBManager.DBOperators.EqualsTo);
                                CSQLManager.MakeParm(ref loDSInsert, "REMARKS", CEnum.DBManager.DataTypes.String, "Replication Failed.", CEnum.DBManager.DBOperators.EqualsTo);
                            }
                            sSQLExec = CSQLManager.GetSetStatement(this.moBaton.clientTimeZone, loDSInsert);
                            loQry.Add(sSQLExec);
                            loQry.Add(iFileId.ToString());
                            loQry.Add(iServerId.ToString());
                            // SQL 1010 receives the set clause, the file id and the server id, so
                            // only this file's row for this server is updated.
                            loLstExecSQL.Add(CSQLManager.GetSQL(CEnum.Modules.WRENCH, 1010, loQry));

                            // A failed status write stops the loop with message RADAR 26 and
                            // Failed. Rows written before it keep their updates, because each row
                            // is written on its own.
                            if (loDBManager.ExecuteSQL(loLstExecSQL) != CEnum.ReturnCode.Successful)
                            {
                                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.RADAR, 26, null), string.Empty);
                                return eReturnCode;
                            }
                        }

                    }

                    // Reached after every row has been processed, whatever the outcome of the
                    // individual copies.
                    eReturnCode = CEnum.ReturnCode.Successful;
                }
                else
                {
                    eReturnCode = CEnum.ReturnCode.NothingToBeTreated;
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the parameter of message 1. eReturnCode is only set
                // to Successful as the last step of the try block, so the method still returns
                // Failed.
                loMsgParams = new List<string>();
                loMsgParams.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.WRENCH, 1, loMsgParams), string.Empty);
            }
            finally
            {
                // The finally block also runs for the early returns inside the try block, so the
                // exit diagnosis is logged on every path.
                loDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Exit);


                loDiag = null;
                loDBManager = null;
                loTools = null;
                loQry = null;
                loLstExecSQL = null;
                loDSInsert = null;
                loDataSet = null;
                sSQLExec = string.Empty;
                sTargetPath = string.Empty;
                sVaultPath = string.Empty;
                loLstServerPath = null;
                sOriginalFileName = string.Empty;
                dtSource = null;
                loMsgParams = null;
                loDSServer = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Returns Successful only when the source exists at the chosen location and, if a copy was
        /// asked for, the target exists afterwards. The result of deleting the source is never
        /// checked. The method has no catch block, so exceptions from the database or from the web
        /// services reach the caller. iLstServerPath may be filled in and shortened here, and the
        /// caller sees both changes.
        /// </summary>
        public CEnum.ReturnCode CheckOrCopyFile(int iTargetServerId, string sSourcePath, string sTargetPath, bool bIfNotExistsCopyPaste, bool bRemoveSourceFile, ref List<int> iLstServerPath)
        {
            CDiagnostics loDiag = new CDiagnostics(ref this.moBaton);
            CDBManager loDBManager = null;
            Wrench_FileManager.CFileManager loFM = null;
            CTools loTool = new CTools(ref this.moBaton);
            CEnum.ReturnCode eReturnCode = CEnum.ReturnCode.Failed;

            WrenchSatelliteFileServer.FileManager loNetFM = null;
            WrenchSatelliteDocumentServer.Document loNetDoc = null;

            DataSet loDataSet = null;
            DataSet loDSServer = new DataSet();

            string sURL = string.Empty;
            string sNodeURL = string.Empty;
            string sServerURL = string.Empty;
            string[] oResult = null;
            List<string> loLstExecSQL = null;
            List<string> loQry = new List<string>();
            List<string> loLstResult = new List<string>();
            int[] iLstNodeServerPath = null;
            int iServerId = -1;
            int iTargetServerType = -1;
            int iParentServerId = -1;
            int iServerType = -1;
            bool bSuccess = false;

            try
            {
                loDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Enter);
                loDBManager = new CDBManager(ref this.moBaton);

                // The server running this code comes from the baton, and it is compared with the
                // target below to choose a branch.
                iServerId = this.moBaton.iServerId;
                loDataSet = new DataSet();

                // The parameter set filters SERVER_MST by the target server id, and the DISABLED
                // column is read from the matching row.
                CSQLManager.MakeParm(ref loDataSet, "SERVER_ID", CEnum.DBManager.DataTypes.Number, iTargetServerId.ToString(), CEnum.DBManager.DBOperators.EqualsTo);

                // The DISABLED value is read into iTargetServerType. A failed lookup gives message
                // 266, and the value 1 gives message 147; both return Failed.
                if (loDBManager.GetFieldValue("SERVER_MST", "DISABLED", ref iTargetServerType, loDataSet) == CEnum.ReturnCode.Failed)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.WRENCH, 266, null), string.Empty);
                    return eReturnCode;
                }

                if (iTargetServerType == 1)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.WRENCH, 147, null), string.Empty);
                    return eReturnCode;
                }

                loDSServer = new DataSet();
                loLstExecSQL = new List<string>();
                loQry = new List<string>();
                loQry.Add(iServerId.ToString());
                // Loads the current server's row, not the target's. Only SERVER_TYPE and
                // PARENT_SERVER_ID are read from it.
                loLstExecSQL.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(CEnum.Modules.BD_SRV_MST, 15, loQry), "SERVER_URL,SERVER_VAULT_PATH,DISABLED,SERVER_TYPE,PARENT_SERVER_ID"));

                loDSServer = loDBManager.GetData(loLstExecSQL, false);

                if (loDSServer == null || loDSServer.Tables.Count == 0 || loDSServer.Tables[0].Rows.Count == 0)
                {
                    this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.WRENCH, 266, null), string.Empty);
                    return eReturnCode;
                }
                // sNodeURL is used only when the current server is both the target and of type 2.
                sNodeURL = loTool.GetServerToServerURL(iServerId);
                int.TryParse(loDSServer.Tables[0].Rows[0]["SERVER_TYPE"].ToString(), out iServerType);

                // A type 2 server takes its parent from the row, and any other type counts as its
                // own parent. The parent id is used only as the starting point when a relay route
                // is built.
                if (iServerType == 2)
                {
                    int.TryParse(loDSServer.Tables[0].Rows[0]["PARENT_SERVER_ID"].ToString(), out iParentServerId);
                }
                else
                {
                    iParentServerId = iServerId;
                }

                // The target is the server running this code, so no other node is contacted.
                if (iServerId == iTargetServerId)
                {
                    if (iServerType == 2)
                    {
                        bSuccess = false;
                        try
                        {
                            loNetFM = new FileManager();
                            loNetFM.Timeout = -1;
                            // The service address is built by replacing the service file name,
                            // ignoring case. For example, ".../WrenchENTService.asmx" becomes
                            // ".../FileManager.asmx". A URL without that name is left unchanged.
                            loNetFM.Url = Regex.Replace(sNodeURL, "WrenchENTService.asmx", "FileManager.asmx", RegexOptions.IgnoreCase);
                            // Any exception from creating or initialising the service is
                            // swallowed, and the service is then treated as unreachable.
                            loNetFM.InitializeService(this.moBaton.msToken, ref oResult);
                            bSuccess = true;
                        }
                        catch
                        {
                        }

                        // If initialisation threw, bSuccess stays false and the call fails.
                        if (bSuccess)
                        {
                            // Existence is tested on the source path in every branch.
                            if (loNetFM.IsFileExists(ref this.moBaton.msToken, sSourcePath, ref oResult))
                            {
                                if (bIfNotExistsCopyPaste)
                                {
                                    // The result of the copy call is not used. Success is judged
                                    // only by checking afterwards that the target exists.
                                    loNetFM.CopyFile(ref this.moBaton.msToken, sSourcePath, sTargetPath, ref oResult);
                                    if (!loNetFM.IsFileExists(ref this.moBaton.msToken, sTargetPath, ref oResult))
                                    {
                                        return eReturnCode;
                                    }
                                }

                                if (bRemoveSourceFile)
                                {
                                    // The source is deleted only after the copy has been
                                    // confirmed, or without one when no copy was asked for. The
                                    // deletion result is ignored.
                                    loNetFM.DeleteFile(ref this.moBaton.msToken, sSourcePath, ref oResult);
                                }
                            }
                            else
                            {
                                return eReturnCode;
                            }
                        }
                        else
                        {
                            return eReturnCode;
                        }
                    }
                    else
                    {
                        // Servers that are not type 2 reach the disk through the local file
                        // manager, with the same check, copy, verify and delete sequence.
                        loFM = new Wrench_FileManager.CFileManager(ref this.moBaton);

                        if (loFM.IsFileExists(sSourcePath, ref loLstResult))
                        {
                            if (bIfNotExistsCopyPaste)
                            {
                                loFM.CopyFile(sSourcePath, sTargetPath, ref loLstResult);
                                if (!loFM.IsFileExists(sTargetPath, ref loLstResult))
                                {
                                    return eReturnCode;
                                }
                            }

                            if (bRemoveSourceFile)
                            {
                                loFM.DeleteFile(sSourcePath, ref loLstResult);
                            }
                        }
                        else
                        {
                            return eReturnCode;
                        }

                    }
                }

                else if (iServerId != iTargetServerId)
                {
                    // A direct connection to the target's own FileManager service is tried first,
                    // and relaying through other servers is only the fallback.
                    sURL = loTool.GetServerToServerURL(iTargetServerId);
                    bSuccess = false;
                    try
                    {
                        loNetFM = null;
                        loNetFM = new FileManager();
                        loNetFM.Timeout = -1;
                        loNetFM.Url = Regex.Replace(sURL, "WrenchENTService.asmx", "FileManager.asmx", RegexOptions.IgnoreCase);
                        loNetFM.InitializeService(this.moBaton.msToken, ref oResult);
                        bSuccess = true;
                    }
                    catch
                    {
                    }

                    if (bSuccess)
                    {
                        // The check, copy, verify and delete steps run on the target server, with
                        // paths as that server sees them.
                        if (loNetFM.IsFileExists(ref this.moBaton.msToken, sSourcePath, ref oResult))
                        {
                            if (bIfNotExistsCopyPaste)
                            {
                                loNetFM.CopyFile(ref this.moBaton.msToken, sSourcePath, sTargetPath, ref oResult);
                                if (!loNetFM.IsFileExists(ref this.moBaton.msToken, sTargetPath, ref oResult))
                                {
                                    return eReturnCode;
                                }
                            }

                            if (bRemoveSourceFile)
                            {
                                loNetFM.DeleteFile(ref this.moBaton.msToken, sSourcePath, ref oResult);
                            }
                        }
                        else
                        {
                            return eReturnCode;
                        }
                    }
                    else
                    {
                        // Reached only when the target's service could not be initialised. The
                        // route is built from the parent to the target unless the caller supplied
                        // one.
                        if (iLstServerPath == null)
                        {
                            iLstServerPath = loTool.GetServerPath(iParentServerId, iTargetServerId);
                        }
                        if (iLstServerPath.Count > 0)
                        {
                            // The front entry is dropped and the next hop is taken from the new
                            // front. For example, [5, 7, 9] becomes [7, 9] and server 7 is
                            // contacted next.
                            iLstServerPath.RemoveAt(0);
                        }

                        // An empty route leaves no next hop, so the call fails with no message.
                        if (iLstServerPath.Count <= 0)
                        {
                            return eReturnCode;
                        }

                        sServerURL = loTool.GetServerToServerURL(iLstServerPath[0]);

                        bSuccess = false;
                        try
                        {
                            loNetDoc = null;
                            loNetDoc = new WrenchSatelliteDocumentServer.Document();
                            loNetDoc.Timeout = -1;
                            // Relaying goes through the next hop's Document service, whose address
                            // is built with the same name swap as before.
                            loNetDoc.Url = Regex.Replace(sServerURL, "WrenchENTService.asmx", "Document.asmx", RegexOptions.IgnoreCase);
                            loNetDoc.InitializeService(this.moBaton.msToken, ref oResult);
                            bSuccess = true;
                        }
                        catch
                        {
                        }

                        if (!bSuccess)
                        {
                            // Message 132 is added when the next hop's Document service cannot be
                            // initialised.
                            this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.WRENCH, 132, null), string.Empty);
                            return eReturnCode;
                        }
                        iLstNodeServerPath = iLstServerPath.ToArray();
                        // The remaining route goes to the next hop as an array by reference. The
                        // remote method reports success as 1, and any other value gives Failed.
                        if (loNetDoc.CheckOrCopyFile(ref this.moBaton.msToken, iTargetServerId, sSourcePath, sTargetPath, bIfNotExistsCopyPaste, bRemoveSourceFile, ref iLstNodeServerPath) != 1)
                        {
                            eReturnCode = CEnum.ReturnCode.Failed;
                            return eReturnCode;
                        }


                    }
                }

                // Reached only when the source was found and any requested work was done.
                eReturnCode = CEnum.ReturnCode.Successful;

                return eReturnCode;
            }
            finally
            {
                // Logs the exit diagnosis on every path, including the early returns above and
                // exceptions passing through to the caller.
                loDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Exit);


                loDiag = null;
                loDBManager = null;
                loDataSet = null;
                loDSServer = null;
                sURL = string.Empty;
                sNodeURL = string.Empty;
                sServerURL = string.Empty;
                loTool = null;
                loQry = null;
                loLstResult = null;
                oResult = null;
                loNetFM = null;
                loNetDoc = null;
                loFM = null;
                loLstExecSQL = null;

            }
        }

        /// <summary>
        /// Loads the file list from SQL 208 and calls ManageVault for each positive FILE_ID, with
        /// bManageNativeServerOnly set to true. An exception outside the per-file loop, such as
        /// from the query, is reported as message 1 and returns Failed.
        /// </summary>
        public CEnum.ReturnCode ResolveAllValutPath()
        {
            CDiagnostics loDiag = new CDiagnostics(ref this.moBaton);
            CEnum.ReturnCode eReturnCode = CEnum.ReturnCode.Failed;
            DataSet loDataSet = null;
            int iFileid = -1;
            bool bManageNativeServerOnly = true;
            List<string> loListSQL = null;
            List<string> loMsgParams = null;
            try
            {
                loDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Enter);

                CDBManager loDBManager = new CDBManager(ref this.moBaton);

                loDataSet = new DataSet();
                loListSQL = new List<string>();
                loListSQL.Add(CSQLManager.GetSQL(CEnum.Modules.WRENCH, 208));
                loDataSet = loDBManager.GetData(loListSQL, false);

                if (loDataSet != null && loDataSet.Tables.Count > 0 && loDataSet.Tables[0].Rows.Count > 0)
                {
                    for (int oindex = 0; oindex < loDataSet.Tables[0].Rows.Count; oindex++)
                    {
                        iFileid = -1;
                        // A non-numeric FILE_ID parses to 0, so the id check below skips it.
                        int.TryParse(loDataSet.Tables[0].Rows[oindex]["FILE_ID"].ToString(), out iFileid);
                        if (iFileid > 0)
                        {
                            try
                            {
                                // The returned code is discarded and any exception is swallowed,
                                // so one failing file does not stop the batch and does not change
                                // the batch result.
                                ManageVault(iFileid, bManageNativeServerOnly);
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                else
                {
                    eReturnCode = CEnum.ReturnCode.NothingToBeTreated;
                }
                eReturnCode = CEnum.ReturnCode.Successful;
                return eReturnCode;
            }
            catch (Exception ex)
            {
                loMsgParams = new List<string>();
                loMsgParams.Add(ex.Message);
                this.moBaton.Messages.Add(CMsgManager.GetMessage(CEnum.Modules.WRENCH, 1, loMsgParams), string.Empty);
                return eReturnCode;
            }
            finally
            {
                loDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Exit);
                loDiag = null;
                loDataSet = null;
                loMsgParams = null;
                loListSQL = null;
            }
        }

        /// <summary>
        /// Uses CheckOrCopyFile with copy and remove disabled and the target as source, so only
        /// reachability and existence decide the result.
        /// </summary>
        private bool IsFileExists(int iTargetServerId, string sTargetPath)
        {
            CDiagnostics loDiag = new CDiagnostics(ref this.moBaton);
            // A fresh null route makes any relayed check work out its own route to the target.
            List<int> iLstServerPath = null;
            try
            {
                loDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Enter);

                // Any failure, such as a disabled or unknown server or an unreachable relay,
                // returns false just as a missing file does. Exceptions from CheckOrCopyFile are
                // not caught here and reach the caller.
                if (CheckOrCopyFile(iTargetServerId, sTargetPath, sTargetPath, false, false, ref iLstServerPath) == CEnum.ReturnCode.Successful)

                {

                    return true;
                }

                return false;
            }
            finally
            {
                loDiag.WrenchDiagnosis(CEnum.DiagnosisTrigger.Exit);
                loDiag = null;
                iLstServerPath = null;
            }
        }
    }
}
