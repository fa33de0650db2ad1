/*
 * Resolves where a stored document can be read on a given destination server, copying it from the
 * server that holds it when the destination has no usable copy. The method first reads the file's
 * vault record, any existing replica on the current server and the current server's type. It then
 * takes one of three routes: serve the file where it already is, pull it directly from the owning
 * server's FileManager service, or, if that service cannot be initialized, forward the request one
 * hop along a server path through the next server's Document service. A pulled file lands in a
 * temp folder. If the current server is a satellite, the file is then pushed on to it, and when
 * the current server is the destination it is also copied into the vault and recorded in
 * FILE_REPLICA. Results go back through the ref sFileURL argument and the returned ReturnCode, and
 * user-facing errors are appended to moBaton.Messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Text.RegularExpressions;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator;
using PelvaNix.WrenchSatelliteFileServer;
using FileManager = PelvaNix.WrenchSatelliteFileServer.FileManager;

namespace PelvaNix
{
   public partial class CDocument
   {
      /// <summary>
      /// Returns Successfull only on the explicit success paths below and Failed everywhere else,
      /// including when an exception is caught. iServerId is the server the file is wanted on,
      /// while moBaton.iServerId is the server running this call; they differ when this call is an
      /// intermediate hop. ilstServerPath carries the remaining hop list between servers, and
      /// eFileOperation decides whether the project IP check runs.
      /// </summary>
      public ReturnCode CopyFromVault(int iFile_Id, int iServerId, ref string sFileURL,
         List<int> ilstServerPath = null, CEnumerator.Document.FileOperation eFileOperation = CEnumerator.Document.FileOperation.None)
      {
         // Paired with the Exit call in finally, so every return path logs both entry and exit.
         CDiagnostics oDiag = new CDiagnostics(ref moBaton);
         CDBManager oDB = null;
         CTools oTools = null;
         CFileManager oFM = null;
         FileManager WSfileManager = null;
         WrenchSatelliteDocumentServer.Document WSfileManagerServer = null;
         WebProxy oWebProxy = null;
         NetworkCredential oCredentials = null;
         // Starts as Failed so that every early return reports failure without setting it again.
         ReturnCode retVal = ReturnCode.Failed;
         // Replaced by Enum.TryParse on the configured FILE_TRANSPORT value before the pull. On a
         // parse failure TryParse sets the enum's zero value, not this Client default.
         CFileManager.CEnumerator.TransportModeFiles TransportType = CFileManager.CEnumerator.TransportModeFiles.Client;
         List<string> ar_str_error = null;
         List<string> lstData = null;
         List<string> lstParam = null;
         List<string> lstServerOptions = null;
         List<string> lstFields = null;
         List<string> lstCopyOptions = null;
         string sVaultPath = string.Empty;
         string sTempFilePath = string.Empty;
         string sDestPath = string.Empty;
         string sVaultURL = string.Empty;
         string sSQL = string.Empty;
         string sClientWsURL = string.Empty;
         string sSourceURL = string.Empty;
         string sHostWsURL = string.Empty;
         string sTargetURL = string.Empty;
         string sServerWsURL = string.Empty;
         string sSourceWsURL = string.Empty;
         string sSourceFilePath = string.Empty;
         string sFileName = string.Empty;
         string[] arrMessages = null;
         string sDestinationPath = string.Empty;
         string sDriveFileName = string.Empty;
         string sSourcePath = string.Empty;
         string sVaultPassword = string.Empty;
         DataSet dsFile = null;
         DataSet dsParam = null;
         DataSet dsCopyProjectIPConfigured = null;
         DataSet dsCopyPath = null;
         DataSet dsData = null;
         DataSet dsOrder = null;
         // Host, owner and copy-source ids start at -1. int.TryParse overwrites them with 0 when a
         // column is blank or not numeric.
         int iHostServerId = -1;
         int iFiletoServerId = -1;
         int iCopySourceServerId = -1;
         int iTransport = -1;
         int iChunkSize = -1;
         int iUploadStatus = -1;
         int iVersionParent = -1;
         int iSharePoint = -1;
         // Zero means not blocked, so a missing BLOCK_MANUAL_REPLICATION row lets replication
         // proceed.
         int iBlockReplication = 0;
         int iDiffDomain = -1;
         int[] iServerPath = null;
         bool WSreturnVal = false;
         bool blnFileVaulted = false;
         // Overwritten by the SERVER_TYPE lookup below, which returns early when it fails.
         int iServerType = 1;
         int iDisabled = -1;
         // Stays 0 unless SYS_CONFIG sets DISTRIBUTED_APP_SERVER, so by default files are
         // replicated rather than served in place.
         int iDistributedServer = 0;
         int iDPSFileServerId = -1;
         int iOrderId = -1;
         string sReturnURL = string.Empty;

         try
         {
            //START - function entry point diagnostic log
            oDiag.WrenchDiagnosis(DiagnosisTrigger.Entry);
            //END - function entry point diagnostic log

            // check if params are valid
            if ((iFile_Id <= 0) || (iServerId <= 0))
            {
               // Both ids must be positive. The throw is caught by the outer catch, which turns it
               // into a message and leaves the result Failed.
               throw new NucleusException(CMsgManager.GetMessage(Modules.Document, (int)Documents.ValidParam, null, 1));
            }

            //check if doc replication allowed
            if (!(CheckReplicationAllowed(iFile_Id, iServerId)))
            {
               // A refusal from CheckReplicationAllowed ends the call as Failed without adding a
               // message here.
               return retVal;
            }

            // store the source server id
            int iSourceServerId = moBaton.iServerId;

            // instance object
            oDB = new CDBManager(ref moBaton);

            // prepare sql
            lstData = new List<string>();
            // lstData collects several SELECTs that GetData runs together, so the order of Add
            // calls fixes the table index of each result.
            lstParam = new List<string>();

            lstParam.Add(iFile_Id.ToString());
            // Table 0 holds the file's owning server, vault path, upload status, document and
            // vault types, plus the cross-domain vault credentials.
            lstData.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Document, (int)(Documents.DocumentServerData), lstParam), "SERVER_ID,VAULT_PATH,UPLOAD_STATUS,SERVER_URL,ORIGINAL_F_NAME,DOC_TYPE,VAULT_TYPE,IS_VAULT_IN_DIFF_DOMAIN,VAULT_USER_NAME,VAULT_PASSWORD,WRENCH_DRIVE_SHARED_PATH,WRENCH_DRIVE_LETTER"));

            lstParam = new List<string>();
            lstParam.Add(iFile_Id.ToString());
            // Table 1 probes FILE_REPLICA for this file on the current server, using
            // moBaton.iServerId rather than the destination.
            lstParam.Add(iSourceServerId.ToString());
            //The below query will get the VAULT_PATH from FILE_REPLICA FOR CURRENT FILE_ID AND REPLICATION SERVER ID TO CHECK 
            //IF already the current server has the file 
            lstData.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Document, (int)(Documents.DocumentExists), lstParam), "VAULT_PATH,STATUS"));

            // get the required datas
            dsFile = oDB.GetData(lstData, false);

            // check if the datas are retrived properly
            if ((dsFile == null) || (dsFile.Tables.Count < 2))
            {
               // Fewer than two tables means one of the two queries returned nothing usable, so
               // the call is treated as a database access failure.
               throw new NucleusException(CMsgManager.GetMessage(Modules.DataBase, (int)DataBase.Database_access, null, 1));
            }

            // check if data exists
            if (dsFile.Tables[0].Rows.Count <= 0)
            {
               // No row for the file means the document record is gone, so the caller gets the
               // deleted-document message.
               moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)(Documents.DocDeleted), null, 1));
               return retVal;
            }

            // read the wrench drive columns
            dsFile.Tables[0].Rows[0][CSQLManager.DocumentTable.WRENCH_DRIVE_SHARED_PATH.ToString()].ToString();
            dsFile.Tables[0].Rows[0][CSQLManager.DocumentTable.WRENCH_DRIVE_LETTER.ToString()].ToString();

            // initialize
            sVaultPath = dsFile.Tables[0].Rows[0]["VAULT_PATH"].ToString();
            sFileName = dsFile.Tables[0].Rows[0]["ORIGINAL_F_NAME"].ToString();
            // int.TryParse sets 0 when the column is empty, so an unreadable SERVER_ID can never
            // match a real server id in the comparisons below.
            int.TryParse(dsFile.Tables[0].Rows[0]["SERVER_ID"].ToString(), out iFiletoServerId);
            int.TryParse(dsFile.Tables[0].Rows[0]["UPLOAD_STATUS"].ToString(), out iUploadStatus);
            // DOC_TYPE is held in iSharePoint. Later it chooses which BLOCK_MANUAL_REPLICATION
            // query applies: 1 or 2 use the document query, and the ExchangeServer value uses the
            // project-document query.
            int.TryParse(dsFile.Tables[0].Rows[0]["DOC_TYPE"].ToString(), out iSharePoint);
            oTools = new CTools(ref moBaton);
            // Server-to-server URL of the server that owns the file. It is the address used to
            // fetch the file directly, unless it is replaced below when the host itself owns the
            // file.
            sClientWsURL = oTools.GetServerToServerURL(iFiletoServerId);
            int.TryParse(dsFile.Tables[0].Rows[0]["IS_VAULT_IN_DIFF_DOMAIN"].ToString(), out iDiffDomain);
            // For a vault in another domain, VAULT_USER_NAME is kept in sSourcePath and later
            // passed with the decrypted password to a CFileManager bound to the vault folder.
            if (iDiffDomain == 1)
            {
               sSourcePath = dsFile.Tables[0].Rows[0]["VAULT_USER_NAME"].ToString();
               sVaultPassword = dsFile.Tables[0].Rows[0]["VAULT_PASSWORD"].ToString();
               if (sVaultPassword.Length > 0)
               {
                  // Decryption is skipped for an empty password, so an empty value reaches
                  // CFileManager unchanged.
                  sVaultPassword = (new CCryptography(ref moBaton)).DecryptString(sVaultPassword);
               }
            }

            if (dsFile.Tables[1].Rows.Count > 0)
            {
               // iVersionParent stays -1 when this server has no replica row. Only status 2 counts
               // as an existing replica further down.
               int.TryParse(dsFile.Tables[1].Rows[0]["STATUS"].ToString(), out iVersionParent);
            }

            // check if the document upload is complete
            if (iUploadStatus != 2)
            {
               // Only UPLOAD_STATUS 2 lets the call continue. Every other value returns here with
               // the not-uploaded message.
               moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)(Documents.DocNotUploaded), null, 1));
               return retVal;
            }

            // check if the doc is already vaulted/processing
            if ((iUploadStatus == 1) || (iUploadStatus == 3))
            {
               moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)Documents.DocAlreadyVaulted, null, 1));
               return retVal;
            }

            lstData = new List<string>();
            // Runs the DocumentServerData query again, this time without field filtering, to read
            // VAULT_TYPE. lstParam at this point holds the file id followed by the current server
            // id.
            lstData.Add(CSQLManager.GetSQL(Modules.Document, (int)(Documents.DocumentServerData), lstParam));

            // get the required datas
            dsData = oDB.GetData(lstData, false);

            if ((dsData != null) && (dsData.Tables.Count > 0) && (dsData.Tables[0].Rows.Count > 0))
            {
               // VAULT_TYPE 1 marks a drive/file-system vault. It makes the method hand back plain
               // paths and creates the drive destination folder. It stays -1 when no row is
               // returned.
               int.TryParse(dsData.Tables[0].Rows[0]["VAULT_TYPE"].ToString(), out iDPSFileServerId);
            }

            // get the type of the current server
            dsParam = new DataSet();
            CSQLManager.MakeParm(ref dsParam, CSQLManager.ServerMstTable.SERVER_ID.ToString(), DBManager.DataTypes.Number, moBaton.iServerId.ToString(), DBManager.DBOperators.Equals);
            // SERVER_TYPE of the current server decides between satellite web-service calls and
            // local CFileManager calls. A -1 from the lookup aborts with the document-path
            // message.
            if ((int)(oDB.GetFieldValue(nameof(CSQLManager.ServerMstTable.SERVER_MST), nameof(CSQLManager.ServerMstTable.SERVER_TYPE), ref iServerType, dsParam)) == -1)
            {
               moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)(Documents.DocumentPath), null, 1));
               return retVal;
            }

            //check whether this is a service call. co-oridnated services wont allow internet.
            if ((eFileOperation != CEnumerator.Document.FileOperation.ViewRead)
               && (eFileOperation != CEnumerator.Document.FileOperation.SaveAndReplace)
               && (eFileOperation != CEnumerator.Document.FileOperation.CreateNewDocVersion)
               && (eFileOperation != CEnumerator.Document.FileOperation.ReplaceAndRead))
            {
               // Runs only for operations other than view-read, save-and-replace, new-version and
               // replace-and-read. It finds the document's order so the caller's IP can be checked
               // against that project.
               lstFields = new List<string>();
               lstCopyOptions = new List<string>();
               dsOrder = new DataSet();
               lstCopyOptions.Add(iFile_Id.ToString());
               lstFields.Add(CSQLManager.GetSQL(Modules.Document, (int)(Documents.DocumentOrder), lstCopyOptions));
               dsOrder = oDB.GetData(lstFields, false);

               if ((dsOrder != null) && (dsOrder.Tables.Count > 0) && (dsOrder.Tables[0].Rows.Count > 0))
               {
                  int.TryParse(dsOrder.Tables[0].Rows[0][nameof(CSQLManager.DocumentTable.ORDER_ID)].ToString(), out iOrderId);
                  // check the ip address configured for the project of the document
                  if (iOrderId > 0)
                  {
                     // The IP check applies only when an order id above zero is found. A -1 result
                     // ends the call as Failed with no message added here.
                     if ((int)((new CUtility(ref moBaton)).IsProjectConfiguredIPAddress(iOrderId, moBaton.miLoginId, true)) == -1)
                     {
                        return retVal;
                     }
                  }
               }
            }

            //get wrench drive if drive letter exists
            if (iDPSFileServerId == 1)
            {
               // Fills sDestinationPath with the document's drive folder. An empty result leaves
               // the normal vault naming in effect later.
               if (GetWrenchDrivePath(iFile_Id, ref sDestinationPath, -1) == ReturnCode.Failed)
               {
                  return retVal;
               }
               // The folder is created here only on a non-satellite server. For a satellite it is
               // created through its FileManager service before copying.
               if ((sDestinationPath.Length > 0) && (iServerType != (int)(CUtility.ServerTypes.Satellite)))
               {
                  if (!(System.IO.Directory.Exists(sDestinationPath)))
                  {
                     System.IO.Directory.CreateDirectory(sDestinationPath);
                  }

                  // get the filename
                  sDriveFileName = System.IO.Path.GetFileName(sVaultPath);
               }
            }
            // Fresh helper instances for the URL lookups and local file copies that follow.
            oTools = new CTools(ref moBaton);
            oFM = new CFileManager(ref moBaton);

            // initialize
            lstServerOptions = new List<string>();
            // sTargetURL is the current server's URL for the connected service and is the copy
            // target for served files. sServerWsURL is the same server's server-to-server service
            // URL.
            sTargetURL = oTools.GetServerURL(moBaton.iServerId, ((AccessControl.ConnectedService)moBaton.iConnectedService));
            sServerWsURL = oTools.GetServerToServerURL(moBaton.iServerId);

            // incase this is a node source
            if (iServerType == (int)(CUtility.ServerTypes.Satellite))
            {
               // A satellite has no vault access of its own, so its parent server becomes the host
               // that will hold the temp copy. lstData is cleared and reused for the parent
               // lookup.
               lstData.Clear();

               lstParam = new List<string>();
               lstParam.Add(iSourceServerId.ToString());
               lstData.Add(CSQLManager.GetSQL(Modules.Document, (int)(Documents.GetParentDeatails), lstParam));

               dsCopyPath = new DataSet();

               dsCopyPath = oDB.GetData(lstData, false);
               // A missing result table is treated as a database access failure.
               if ((dsCopyPath == null) || (dsCopyPath.Tables.Count == 0))
               {
                  moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DataBase, (int)DataBase.Database_access, null, 1));
                  return retVal;
               }
               else if ((dsCopyPath.Tables[0].Rows.Count == 0) || (dsCopyPath.Tables[0].Rows[0]["PARENT_SERVER_URL"].ToString().Length == 0) || (dsCopyPath.Tables[0].Rows[0]["PARENT_SERVER_ID"].ToString().Length == 0))
               {
                  moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)(Documents.DocumentPath), null, 1));
                  return retVal;
               }

               sSourceURL = dsCopyPath.Tables[0].Rows[0]["PARENT_SERVER_URL"].ToString();
               int.TryParse(dsCopyPath.Tables[0].Rows[0]["PARENT_SERVER_ID"].ToString(), out iHostServerId);
               // From here on, sHostWsURL and iHostServerId describe the parent, which receives
               // the temp copy before it is pushed to the satellite.
               sHostWsURL = oTools.GetServerToServerURL(iHostServerId);
            }
            else
            {
               // On a non-satellite server the current server is its own host.
               sSourceURL = sTargetURL;
               sHostWsURL = sServerWsURL;
               iHostServerId = iSourceServerId;
            }

            // If the host server is the file server, use its server url
            if (iHostServerId == iFiletoServerId)
            {
               // When the host is the owning server, the owner is addressed by its server URL with
               // connected service -1 instead of its server-to-server URL.
               sClientWsURL = oTools.GetServerURL(iFiletoServerId, (AccessControl.ConnectedService)(-1));
            }

            // check if this is Distributed Server
            oDB.GetFieldValue(nameof(CSQLManager.SysConfigTable.SYS_CONFIG), nameof(CSQLManager.SysConfigTable.DISTRIBUTED_APP_SERVER), ref iDistributedServer, null);

            // if this is Distributed server, no need to replication
            // check if source is same server
            if ((iSourceServerId == iFiletoServerId) || (iDistributedServer == 1))
            {
               // if this is file system, return the file path itself
               if (iDPSFileServerId == 1)
               {
                  // The file is served in place when the owner is this server or the application
                  // is distributed. For a drive vault, the stored vault path is itself the answer.
                  sFileURL = sVaultPath;
                  retVal = ReturnCode.Successfull;
                  return retVal;
               }
               else if (iServerType == (int)(CUtility.ServerTypes.Satellite))
               {
                  // A satellite is asked through its own FileManager service to copy the vault
                  // file to its target URL, which fills sFileURL.
                  WSreturnVal = false;
                  try
                  {

                     WSfileManager = new FileManager();
                     // -1 is the infinite timeout for these SOAP client proxies, so large copies
                     // are not cut off by the client.
                     WSfileManager.Timeout = -1;
                     // The service page name is swapped case-insensitively, so
                     // …/WrenchENTService.asmx becomes …/FileManager.asmx on the same host.
                     WSfileManager.Url = Regex.Replace(sServerWsURL, "WrenchENTService.asmx", "FileManager.asmx", RegexOptions.IgnoreCase);

                     try
                     {
                        // Proxy setup is best-effort: any exception in this block is swallowed and
                        // the call goes out without a proxy.
                        CConfigurator oConfig = new CConfigurator(ref moBaton);
                        string sIsProxy = string.Empty;
                        string sProxyUser = string.Empty;
                        string sProxyPassword = string.Empty;
                        oConfig.GetProxyDetails(ref sIsProxy, ref sProxyUser, ref sProxyPassword);
                        if (sIsProxy.Trim().Length > 0)
                        {
                           // The true argument makes the proxy bypass local addresses. Proxy
                           // credentials are attached only when both user and password are
                           // non-blank.
                           oWebProxy = new WebProxy(sIsProxy, true);
                           if ((sProxyUser.Trim().Length > 0) && (sProxyPassword.Trim().Length > 0))
                           {
                              oCredentials = new NetworkCredential(sProxyUser, sProxyPassword);
                              oWebProxy.Credentials = oCredentials;
                           }
                           WSfileManager.Proxy = oWebProxy;
                        }
                     }
                     catch
                     { }

                     // apply the server credentials (needed where the server requires NTLM authentication)
                     oCredentials = null;
                     // oCredentials is reset first so a failed lookup does not reuse the proxy
                     // credential object as server credentials.
                     if (oTools.GetServerCredentials(moBaton.iServerId, ref oCredentials) == ReturnCode.Successfull)
                     {
                        WSfileManager.Credentials = oCredentials;
                     }

                     // Any exception while creating or initializing the service lands in the catch
                     // below, which records the URL and ends the call.
                     WSfileManager.InitializeService(moBaton.msToken, ref arrMessages);
                     WSreturnVal = true;
                  }
                  catch
                  {
                     moBaton.Messages.Add("Failed to access : " + sServerWsURL.Replace("WrenchENTService.asmx", "FileManager.asmx"));
                     return retVal;
                  }

                  if (WSreturnVal)
                  {
                     // Ensures the drive folder exists on the satellite before copying.
                     // sDestinationPath is empty unless the drive lookup above found one.
                     WSfileManager.CreateDirectory(ref moBaton.msToken, sDestinationPath, ref arrMessages);

                     // The satellite copies the vault file to sTargetURL and writes the resulting
                     // location into sFileURL.
                     if (WSfileManager.CopyFile(ref moBaton.msToken, sVaultPath, sTargetURL, ref sFileURL, ref arrMessages) != (int)ReturnCode.Successfull)
                     {
                        if ((arrMessages != null) && (arrMessages.Length > 0))
                        {
                           // All service messages are joined with commas into a single entry.
                           string sErrors = String.Join(",", arrMessages);
                           moBaton.Messages.Add(@sErrors);
                        }
                        return retVal;
                     }
                  }
               }
               else
               {
                  if ((iDiffDomain == 1) && (sSourcePath.Length > 0))
                  {
                     // For a cross-domain vault, a CFileManager bound to the vault's folder with
                     // that domain's user and password replaces the default instance.
                     oFM = new CFileManager(ref moBaton, System.IO.Path.GetDirectoryName(sVaultPath), sSourcePath, sVaultPassword);
                  }

                  // A local copy to the target URL fills sFileURL. On failure the copier's
                  // messages are passed on to the caller.
                  if (oFM.CopyFile(sVaultPath, sTargetURL, ref sFileURL, ref lstServerOptions) != (int)ReturnCode.Successfull)
                  {
                     moBaton.Messages.AddRange(lstServerOptions);
                     return retVal;
                  }
               }

               // Reached after either the satellite copy or the local copy succeeds.
               retVal = ReturnCode.Successfull;
               return retVal;
            }
            else if (iSourceServerId != iFiletoServerId)
            {
               // the file is already replicated to this server
               if ((dsFile != null) && (dsFile.Tables[1] != null) && (dsFile.Tables[1].Rows.Count > 0) && (iVersionParent == 2))
               {
                  //get file path
                  sVaultPath = dsFile.Tables[1].Rows[0]["VAULT_PATH"].ToString();
                  //if this is file system, return the filepath itself
                  if (iDPSFileServerId == 1)
                  {
                     // An existing replica (status 2) on a drive vault is served by its replica
                     // path without copying.
                     sFileURL = sVaultPath;
                     retVal = ReturnCode.Successfull;
                     return retVal;
                  }
                  else if (iServerType == (int)(CUtility.ServerTypes.Satellite))
                  {
                     // Same satellite call as the owner-local case, but using the replica's vault
                     // path. If the service cannot be initialized there is no return, so control
                     // falls through to fetching from the owning server.
                     WSreturnVal = false;
                     try
                     {

                        WSfileManager = new FileManager();
                        WSfileManager.Timeout = -1;
                        WSfileManager.Url = Regex.Replace(sServerWsURL, "WrenchENTService.asmx", "FileManager.asmx", RegexOptions.IgnoreCase);

                        try
                        {
                           CConfigurator oConfig = new CConfigurator(ref moBaton);
                           string sIsProxy = string.Empty;
                           string sProxyUser = string.Empty;
                           string sProxyPassword = string.Empty;
                           oConfig.GetProxyDetails(ref sIsProxy, ref sProxyUser, ref sProxyPassword);
                           if (sIsProxy.Trim().Length > 0)
                           {
                              oWebProxy = new WebProxy(sIsProxy, true);
                              if ((sProxyUser.Trim().Length > 0) && (sProxyPassword.Trim().Length > 0))
                              {
                                 oCredentials = new NetworkCredential(sProxyUser, sProxyPassword);
                                 oWebProxy.Credentials = oCredentials;
                              }
                              WSfileManager.Proxy = oWebProxy;
                           }
                        }
                        catch
                        { }

                        // apply the server credentials (needed where the server requires NTLM authentication)
                        oCredentials = null;
                        if (oTools.GetServerCredentials(moBaton.iServerId, ref oCredentials) == ReturnCode.Successfull)
                        {
                           WSfileManager.Credentials = oCredentials;
                        }

                        // Initialization failure is only logged here. WSreturnVal stays false,
                        // which skips the copy and continues with the owner fetch below.
                        WSfileManager.InitializeService(moBaton.msToken, ref arrMessages);
                        WSreturnVal = true;
                     }
                     catch
                     {
                        moBaton.Messages.Add("Failed to access : " + sServerWsURL.Replace("WrenchENTService.asmx", "FileManager.asmx"));
                     }

                     if (WSreturnVal)
                     {

                        WSfileManager.CreateDirectory(ref moBaton.msToken, sDestinationPath, ref arrMessages);
                        // Copies the replica file to the satellite's target URL and fills
                        // sFileURL.
                        if (WSfileManager.CopyFile(ref moBaton.msToken, sVaultPath, sTargetURL, ref sFileURL, ref arrMessages) != (int)ReturnCode.Successfull)
                        {
                           if ((arrMessages != null) && (arrMessages.Length > 0))
                           {
                              string sErrors = String.Join(",", arrMessages);
                              moBaton.Messages.Add(@sErrors);
                           }
                           return retVal;
                        }
                        // A successful replica copy ends the call without contacting the owning
                        // server.
                        retVal = ReturnCode.Successfull;
                        return retVal;
                     }
                  }
                  else
                  {
                     // Cross-domain credentials also apply when copying from the replica path.
                     if ((iDiffDomain == 1) && (sSourcePath.Length > 0))
                     {
                        oFM = new CFileManager(ref moBaton, System.IO.Path.GetDirectoryName(sVaultPath), sSourcePath, sVaultPassword);
                     }

                     // Unlike the satellite branch, a failed local copy of the replica returns
                     // Failed instead of falling back to the owner.
                     if (oFM.CopyFile(sVaultPath, sTargetURL, ref sFileURL, ref lstServerOptions) != (int)ReturnCode.Successfull)
                     {
                        moBaton.Messages.AddRange(lstServerOptions);
                        return retVal;
                     }

                     retVal = ReturnCode.Successfull;
                     return retVal;
                  }
               }

               // check if the src server is disabled
               dsParam = new DataSet();
               // The owning server must exist in SERVER_MST and must not be disabled before a
               // fetch is attempted.
               CSQLManager.MakeParm(ref dsParam, CSQLManager.ServerMstTable.SERVER_ID.ToString(), DBManager.DataTypes.Number, iFiletoServerId.ToString(), DBManager.DBOperators.Equals);
               if ((int)(oDB.GetFieldValue(nameof(CSQLManager.ServerMstTable.SERVER_MST), nameof(CSQLManager.ServerMstTable.DISABLED), ref iDisabled, dsParam)) == -1)
               {
                  moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)(Documents.DocumentPath), null, 1));
                  return retVal;
               }
               else if (iDisabled == 1)
               {
                  // A disabled owner ends the call with the server-inactive message.
                  moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)Documents.ServerInactive, null, 1));
                  return retVal;
               }

               // Deny and block rules are checked only when this call runs on the destination
               // server. An intermediate hop, where the destination differs, skips them.
               if (iSourceServerId == iServerId)
               {
                  // check if file request if allowed from this server
                  dsParam = new DataSet();
                  // Any DENY_REPLICATION_SERVER row pairing the owner as source with the
                  // destination refuses the fetch.
                  CSQLManager.MakeParm(ref dsParam, CSQLManager.DenyReplicationTable.SOURCE_SERVER_ID.ToString(), DBManager.DataTypes.Number, iFiletoServerId.ToString(), DBManager.DBOperators.Equals);
                  CSQLManager.MakeParm(ref dsParam, CSQLManager.DenyReplicationTable.DEST_SERVER_ID.ToString(), DBManager.DataTypes.Number, iServerId.ToString(), DBManager.DBOperators.Equals);
                  if (oDB.GetRowCount(nameof(CSQLManager.DenyReplicationTable.DENY_REPLICATION_SERVER), nameof(CSQLManager.DenyReplicationTable.SOURCE_SERVER_ID), dsParam) > 0)
                  {
                     moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Replication, (int)Documents.ServerKey, null, 1));
                     return retVal;
                  }

                  // check if replication is blocked
                  if ((iSharePoint == 1) || (iSharePoint == 2))
                  {
                     // Document types 1 and 2 read BLOCK_MANUAL_REPLICATION from the document
                     // query. If no row is returned the flag stays 0.
                     lstData = new List<string>();
                     lstParam = new List<string>();
                     lstParam.Add(iFile_Id.ToString());
                     lstData.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Document, (int)(Documents.BlockReplication), lstParam), nameof(CSQLManager.DocumentTable.BLOCK_MANUAL_REPLICATION)));
                     dsData = oDB.GetData(lstData, false);
                     if ((dsData != null) && (dsData.Tables.Count > 0) && (dsData.Tables[0].Rows.Count > 0))
                     {
                        int.TryParse(dsData.Tables[0].Rows[0][CSQLManager.DocumentTable.BLOCK_MANUAL_REPLICATION.ToString()].ToString(), out iBlockReplication);
                     }
                  }
                  else if (iSharePoint == (int)CUtility.DocMgmtStructure.ExchangeServer)
                  {
                     // Exchange-server documents read the same flag from the project-document
                     // query.
                     lstData = new List<string>();
                     lstParam = new List<string>();
                     lstParam.Add(iFile_Id.ToString());
                     lstData.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.ProjectDocument, (int)(ProjectDocuments.BlockReplication), lstParam), nameof(CSQLManager.ProjectDocumentTable.BLOCK_MANUAL_REPLICATION)));
                     dsData = oDB.GetData(lstData, false);
                     if ((dsData != null) && (dsData.Tables.Count > 0) && (dsData.Tables[0].Rows.Count > 0))
                     {
                        int.TryParse(dsData.Tables[0].Rows[0][CSQLManager.DocumentTable.BLOCK_MANUAL_REPLICATION.ToString()].ToString(), out iBlockReplication);
                     }
                  }

                  // A value of 1 blocks on-demand replication of this file.
                  if (iBlockReplication == 1)
                  {
                     moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)Documents.ManualReplicationBlocked, null, 1));
                     return retVal;
                  }
               }

               //access the source server wrench service to fetch the file
               WSreturnVal = false;
               // Opens the owning server's FileManager service so the file can be pulled directly.
               // If initialization fails, the hop-by-hop fallback below is used instead.
               try
               {

                  WSfileManager = new FileManager();
                  WSfileManager.Timeout = -1;
                  // The service address is derived from the owner's client URL by the same
                  // page-name swap.
                  WSfileManager.Url = Regex.Replace(sClientWsURL, "WrenchENTService.asmx", "FileManager.asmx", RegexOptions.IgnoreCase);

                  try
                  {
                     CConfigurator oConfig = new CConfigurator(ref moBaton);
                     string sIsProxy = string.Empty;
                     string sProxyUser = string.Empty;
                     string sProxyPassword = string.Empty;
                     oConfig.GetProxyDetails(ref sIsProxy, ref sProxyUser, ref sProxyPassword);
                     if (sIsProxy.Trim().Length > 0)
                     {
                        oWebProxy = new WebProxy(sIsProxy, true);
                        if ((sProxyUser.Trim().Length > 0) && (sProxyPassword.Trim().Length > 0))
                        {
                           oCredentials = new NetworkCredential(sProxyUser, sProxyPassword);
                           oWebProxy.Credentials = oCredentials;
                        }
                        WSfileManager.Proxy = oWebProxy;
                     }
                  }
                  catch
                  { }

                  // apply the server credentials (needed where the server requires NTLM authentication)
                  oCredentials = null;
                  if (oTools.GetServerCredentials(moBaton.iServerId, ref oCredentials) == ReturnCode.Successfull)
                  {
                     WSfileManager.Credentials = oCredentials;
                  }

                  WSfileManager.InitializeService(moBaton.msToken, ref arrMessages);
                  WSreturnVal = true;
               }
               catch
               {
                  moBaton.Messages.Add("Failed to access : " + sClientWsURL.Replace("WrenchENTService.asmx", "FileManager.asmx"));
               }

               // The owner cannot be reached directly, so the request is passed to the next server
               // on the route toward the owner.
               if (!(WSreturnVal))
               {
                  // if the source server is not reachable
                  // fetch the file from nearby server
                  // initialize the server path
                  if (ilstServerPath == null)
                  {
                     // The route from host to owner is computed only on the first call. Forwarded
                     // calls receive the remaining route from the previous hop.
                     ilstServerPath = oTools.GetServerPath(iHostServerId, iFiletoServerId);
                  }

                  // pop out the first element
                  if (ilstServerPath.Count > 0)
                  {
                     // Drops the leading entry. For example, a three-id route becomes two ids, and
                     // the new first id is the server contacted next.
                     ilstServerPath.RemoveAt(0);
                  }

                  // the above pop out creates empty serverpath if the actual destination was source
                  if (ilstServerPath.Count <= 0)
                  {
                     // An empty route after the removal leaves no server to forward to, so the
                     // call fails without a further message.
                     return retVal;
                  }

                  // get the Web Service URL for the next server
                  sSourceWsURL = oTools.GetServerToServerURL(ilstServerPath[0]);

                  // initiate the document service
                  WSreturnVal = false;
                  try
                  {

                     // Forwarding uses the next server's Document service, whose URL is formed by
                     // swapping in Document.asmx.
                     WSfileManagerServer = new WrenchSatelliteDocumentServer.Document();
                     WSfileManagerServer.Timeout = -1;
                     WSfileManagerServer.Url = Regex.Replace(sSourceWsURL, "WrenchENTService.asmx", "Document.asmx", RegexOptions.IgnoreCase);

                     try
                     {
                        CConfigurator oConfig = new CConfigurator(ref moBaton);
                        string sIsProxy = string.Empty;
                        string sProxyUser = string.Empty;
                        string sProxyPassword = string.Empty;
                        oConfig.GetProxyDetails(ref sIsProxy, ref sProxyUser, ref sProxyPassword);
                        if (sIsProxy.Trim().Length > 0)
                        {
                           oWebProxy = new WebProxy(sIsProxy, true);
                           if ((sProxyUser.Trim().Length > 0) && (sProxyPassword.Trim().Length > 0))
                           {
                              oCredentials = new NetworkCredential(sProxyUser, sProxyPassword);
                              oWebProxy.Credentials = oCredentials;
                           }
                           WSfileManagerServer.Proxy = oWebProxy;
                        }
                     }
                     catch
                     { }

                     oCredentials = null;
                     if (oTools.GetServerCredentials(moBaton.iServerId, ref oCredentials) == ReturnCode.Successfull)
                     {
                        WSfileManagerServer.Credentials = oCredentials;
                     }

                     // Initialization failure falls to the catch below, and the unavailable-server
                     // check then stops the call.
                     WSfileManagerServer.InitializeService(moBaton.msToken, ref arrMessages);
                     WSreturnVal = true;
                  }
                  catch
                  {
                     moBaton.Messages.Add("Failed to access : " + sSourceWsURL.Replace("WrenchENTService.asmx", "FileManager.asmx"));
                  }

                  if (!(WSreturnVal))
                  {
                     // Forwarding was impossible, so the caller gets the server-unavailable
                     // message.
                     moBaton.Messages.Add(CMsgManager.GetMessage(Modules.Document, (int)Documents.ServerUnavailable, null, 1));
                     return retVal;
                  }

                  // The shortened route travels with the request. The next server runs this same
                  // method, removes its own entry and either pulls from the owner or forwards
                  // again.
                  iServerPath = ilstServerPath.ToArray();
                  // start the replication process
                  if (WSfileManagerServer.CopyFromVault(ref moBaton.msToken, iFile_Id, iServerId,
                                                      iServerPath, ref sSourceFilePath, (int)eFileOperation, ref arrMessages) == (int)ReturnCode.Failed)
                  {
                     // Only an explicit Failed stops here. The remote call has already written the
                     // file's location on that server into sSourceFilePath.
                     return retVal;
                  }

                  // store the source
                  iCopySourceServerId = ilstServerPath[0]; //First element if the serverpath is the Server Id
               }
               else
               {
                  // The owner copies its vault file into a location reachable through its client
                  // URL and returns that location in sSourceFilePath.
                  if (WSfileManager.CopyFile(ref moBaton.msToken, sVaultPath, sClientWsURL, ref sSourceFilePath, ref arrMessages) != (int)ReturnCode.Successfull)
                  {
                     if ((arrMessages != null) && (arrMessages.Length > 0))
                     {
                        string sErrors = String.Join(",", arrMessages);
                        moBaton.Messages.Add(@sErrors);
                     }
                     return retVal;
                  }
                  // Records which server and service URL the local pull below must read from.
                  iCopySourceServerId = iFiletoServerId;
                  sSourceWsURL = sClientWsURL;
               }

               // copy deposited file to replication server local place
               sTempFilePath = oFM.GetTempFilePath();
               // Path.Combine with one argument just returns that string, so the temp folder and
               // file name are joined directly. For example, a temp folder ending in TEMP\ plus
               // 12_a.doc gives TEMP\12_a.doc.
               sTempFilePath = System.IO.Path.Combine(sTempFilePath + System.IO.Path.GetFileName(sSourceFilePath));

               // get the transport type and chunk size
               lstData = new List<string>();
               // Reads the configured transport mode and chunk size. The indexing below assumes
               // each query returns a row.
               lstData.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Replication, (int)(Replication.GetSystemConfiguration)), "FILE_TRANSPORT"));
               lstData.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Replication, (int)(Replication.GetChunkSizeConfiguration)), "FILE_CHUNK_SIZE"));
               DataSet dsConfig = oDB.GetData(lstData, false);
               int.TryParse(dsConfig.Tables[0].Rows[0]["FILE_TRANSPORT"].ToString(), out iTransport);
               int.TryParse(dsConfig.Tables[1].Rows[0]["FILE_CHUNK_SIZE"].ToString(), out iChunkSize);
               // The numeric string is parsed as the enum's underlying value, so a FILE_TRANSPORT
               // of 2 selects the member whose value is 2.
               Enum.TryParse(iTransport.ToString(), out TransportType);

               // copy the file to local server
               if ((iHostServerId != iFiletoServerId) && (oFM.CopyFile(sSourceFilePath, sTempFilePath, TransportType, iCopySourceServerId, sSourceWsURL, iChunkSize, ref lstServerOptions, true) != (int)ReturnCode.Successfull))
               {
                  // The pull into the temp file is skipped when the host owns the file, because
                  // the && short-circuits. A failed pull returns without adding a message here.
                  return retVal;
               }

               // check if we need local copy only
               if (iSourceServerId == iServerId)
               {
                  // the url returns the temp path
                  sFileURL = System.IO.Path.Combine(sHostWsURL.Substring(0, sHostWsURL.Length - System.IO.Path.GetFileName(sHostWsURL).Length),
                                                                              "TEMP//" + System.IO.Path.GetFileName(sTempFilePath));
                  // copy the file from temporary place to the satellite
                  if (iServerType == (int)(CUtility.ServerTypes.Satellite))
                  {
                     // A satellite destination takes a second hop: the satellite pulls the host's
                     // temp file, whose URL is already in sFileURL, into its own temp folder.
                     WSfileManager = new FileManager();
                     WSfileManager.Timeout = -1;
                     WSfileManager.Url = Regex.Replace(sServerWsURL, "WrenchENTService.asmx", "FileManager.asmx", RegexOptions.IgnoreCase);

                     try
                     {
                        CConfigurator oConfig = new CConfigurator(ref moBaton);
                        string sIsProxy = string.Empty;
                        string sProxyUser = string.Empty;
                        string sProxyPassword = string.Empty;
                        oConfig.GetProxyDetails(ref sIsProxy, ref sProxyUser, ref sProxyPassword);
                        if (sIsProxy.Trim().Length > 0)
                        {
                           oWebProxy = new WebProxy(sIsProxy, true);
                           if ((sProxyUser.Trim().Length > 0) && (sProxyPassword.Trim().Length > 0))
                           {
                              oCredentials = new NetworkCredential(sProxyUser, sProxyPassword);
                              oWebProxy.Credentials = oCredentials;
                           }
                           WSfileManager.Proxy = oWebProxy;
                        }
                     }
                     catch
                     { }

                     oCredentials = null;
                     if (oTools.GetServerCredentials(moBaton.iServerId, ref oCredentials) == ReturnCode.Successfull)
                     {
                        WSfileManager.Credentials = oCredentials;
                     }

                     // The satellite reports its own temp folder, and the host temp file name is
                     // appended to it in the same direct-join way.
                     sTempFilePath = WSfileManager.GetTempFilePath(ref moBaton.msToken, ref arrMessages);
                     sTempFilePath = System.IO.Path.Combine(sTempFilePath + System.IO.Path.GetFileName(sFileURL));

                     // The satellite pulls from the host URL using the configured transport and
                     // chunk size, naming the current server as the source.
                     if (WSfileManager.ReplicateFile(ref moBaton.msToken, sFileURL, sTempFilePath, iTransport, iSourceServerId, sHostWsURL, iChunkSize, ref arrMessages, true) != (int)ReturnCode.Successfull)
                     {
                        if ((arrMessages != null) && (arrMessages.Length > 0))
                        {
                           string sErrors = String.Join(",", arrMessages);
                           moBaton.Messages.Add(@sErrors);
                        }
                        return retVal;
                     }

                     // For a site-server connection the target URL is used whole. Otherwise its
                     // last segment is removed, so …/app/page.aspx becomes …/app/ before
                     // TEMP//name is appended.
                     if (moBaton.iConnectedService == (int)AccessControl.ConnectedService.SiteServer)
                     {
                        sReturnURL = sTargetURL;
                     }
                     else
                     {
                        sReturnURL = sTargetURL.Substring(0, sTargetURL.Length - System.IO.Path.GetFileName(sTargetURL).Length);
                     }
                     // return url starts with web folder.../TEMP/filename.ext
                     sFileURL = System.IO.Path.Combine(sReturnURL, "TEMP//" + System.IO.Path.GetFileName(sTempFilePath));
                  }

                  // check if replication to this server is denied
                  dsParam = new DataSet();
                  // Vaulting and the replica record happen only when no deny row exists for the
                  // owner and destination. Otherwise the temp URL alone is returned as success.
                  CSQLManager.MakeParm(ref dsParam, CSQLManager.DenyReplicationTable.SOURCE_SERVER_ID.ToString(), DBManager.DataTypes.Number, iFiletoServerId.ToString(), DBManager.DBOperators.Equals);
                  CSQLManager.MakeParm(ref dsParam, CSQLManager.DenyReplicationTable.DEST_SERVER_ID.ToString(), DBManager.DataTypes.Number, iServerId.ToString(), DBManager.DBOperators.Equals);
                  if (oDB.GetRowCount(nameof(CSQLManager.DenyReplicationTable.DENY_REPLICATION_SERVER), nameof(CSQLManager.DenyReplicationTable.SOURCE_SERVER_ID), dsParam) == 0)
                  {
                     // get the vault path of the server
                     dsParam = new DataSet();
                     CSQLManager.MakeParm(ref dsParam, CSQLManager.ServerMstTable.SERVER_ID.ToString(), DBManager.DataTypes.Number, iServerId.ToString(), DBManager.DBOperators.Equals);
                     // sSourceURL is reused to hold the destination server's SERVER_VAULT_PATH.
                     if ((int)(oDB.GetFieldValue(nameof(CSQLManager.ServerMstTable.SERVER_MST), nameof(CSQLManager.ServerMstTable.SERVER_VAULT_PATH), ref sSourceURL, dsParam)) == -1)
                     {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DataBase, (int)(DataBase.Data_not_found), null, 1));
                        return retVal;
                     }

                     if ((iDPSFileServerId == 1) && (sDestinationPath.Length > 0) && (sDriveFileName.Length > 0))
                     {
                        // For a drive vault with a known folder and name, the file goes into the
                        // drive folder under its vault file name, and a second copy goes into the
                        // server vault.
                        sDestPath = sDestinationPath + @"\" + sDriveFileName;
                        // The vault copy is named by file id and original name; for example, file
                        // 12 named a.doc becomes 12_a.doc under the vault path.
                        sVaultURL = sSourceURL + @"\" + iFile_Id.ToString() + "_" + sFileName;
                     }
                     else
                     {
                        // Without a drive destination, only the id-prefixed vault copy is made,
                        // and it becomes the replica path.
                        sDestPath = sSourceURL + @"\" + iFile_Id.ToString() + "_" + sFileName;
                     }

                     // copy to target machine
                     if (iServerType == (int)(CUtility.ServerTypes.Satellite))
                     {
                        // A failed copy is only recorded as a message. blnFileVaulted then stays
                        // false and the replica row is written with STATUS 0.
                        if (WSfileManager.CopyFile(ref moBaton.msToken, sTempFilePath, sDestPath, ref arrMessages) != (int)ReturnCode.Successfull)
                        {
                           moBaton.Messages.AddRange(arrMessages ?? new string[0]);
                        }
                        else
                        {
                           blnFileVaulted = true;
                        }

                        // The extra vault copy is made only for drive vaults. Its failure adds
                        // messages but does not change blnFileVaulted.
                        if ((sVaultURL.Length > 0) && WSfileManager.CopyFile(ref moBaton.msToken, sTempFilePath, sVaultURL, ref arrMessages) != (int)ReturnCode.Successfull)
                        {
                           moBaton.Messages.AddRange(arrMessages ?? new string[0]);
                        }
                     }
                     else
                     {
                        // The same two-copy logic as the satellite branch, done locally through
                        // CFileManager.
                        if (oFM.CopyFile(sTempFilePath, sDestPath, ref lstServerOptions) != (int)ReturnCode.Successfull)
                        {
                           moBaton.Messages.AddRange(lstServerOptions);
                        }
                        else
                        {
                           blnFileVaulted = true;
                        }

                        if ((sVaultURL.Length > 0) && oFM.CopyFile(sTempFilePath, sVaultURL, ref lstServerOptions) != (int)ReturnCode.Successfull)
                        {
                           moBaton.Messages.AddRange(lstServerOptions);
                        }
                     }

                     // Checks if the document is already replicated to this server
                     lstData = new List<string>();
                     lstParam = new List<string>();
                     lstParam.Add(iFile_Id.ToString());
                     lstParam.Add(iServerId.ToString());
                     // Probes FILE_REPLICA again, this time for the destination server, to decide
                     // between updating and inserting.
                     lstData.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(Modules.Document, (int)(Documents.DocumentExists), lstParam), "VAULT_PATH,STATUS"));
                     dsFile = oDB.GetData(lstData, false);
                     if ((dsFile != null) && (dsFile.Tables.Count > 0) && (dsFile.Tables[0].Rows.Count > 0))
                     {
                        if (!string.IsNullOrEmpty(sDestPath))
                        {
                           dsCopyProjectIPConfigured = new DataSet();
                           lstData = new List<string>();
                           lstParam = new List<string>();
                           sSQL = string.Empty;
                           // The update sets the new vault path, the processing date, STATUS 2 or
                           // 0 depending on the copy, and a remark naming the login.
                           CSQLManager.MakeParm(ref dsCopyProjectIPConfigured, CSQLManager.FileReplicaTable.VAULT_PATH.ToString(), DBManager.DataTypes.String, sDestPath, DBManager.DBOperators.Equals);
                           CSQLManager.MakeParm(ref dsCopyProjectIPConfigured, CSQLManager.FileReplicaTable.PROCESSED_ON.ToString(), DBManager.DataTypes.Date, oTools.GetDate(TimeAccuracy.Day, true), DBManager.DBOperators.Equals);
                           if (blnFileVaulted)
                           {
                              CSQLManager.MakeParm(ref dsCopyProjectIPConfigured, CSQLManager.FileReplicaTable.STATUS.ToString(), DBManager.DataTypes.Number, "2", DBManager.DBOperators.Equals);
                              CSQLManager.MakeParm(ref dsCopyProjectIPConfigured, CSQLManager.FileReplicaTable.REMARKS.ToString(), DBManager.DataTypes.String, "Replicated On demand by " + moBaton.msLoginName, DBManager.DBOperators.Equals);
                           }
                           else
                           {
                              CSQLManager.MakeParm(ref dsCopyProjectIPConfigured, CSQLManager.FileReplicaTable.STATUS.ToString(), DBManager.DataTypes.Number, "0", DBManager.DBOperators.Equals);
                              CSQLManager.MakeParm(ref dsCopyProjectIPConfigured, CSQLManager.FileReplicaTable.REMARKS.ToString(), DBManager.DataTypes.String, "Replication On demand by " + moBaton.msLoginName + "failed", DBManager.DBOperators.Equals);
                           }
                           // GetSetStatement turns the parameter set into the SET clause that the
                           // ReplicaUpdate query fills in, followed by the file and server ids.
                           sSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, dsCopyProjectIPConfigured);
                           lstParam.Add(sSQL);
                           lstParam.Add(iFile_Id.ToString());
                           lstParam.Add(iServerId.ToString());
                           lstData.Add(CSQLManager.GetSQL(Modules.Document, (int)Documents.ReplicaUpdate, lstParam));
                        }
                     }
                     else if (!string.IsNullOrEmpty(sDestPath))
                     {
                        // No replica row exists, so a new FILE_REPLICA row is built with a hit
                        // count of 1 and the current server as FROM_SERVER_ID.
                        dsCopyProjectIPConfigured = new DataSet();
                        lstData = new List<string>();
                        // record the replica of the file
                        CSQLManager.MakeParm(ref dsCopyProjectIPConfigured, CSQLManager.FileReplicaTable.FILE_ID.ToString(), DBManager.DataTypes.Number, iFile_Id.ToString(), DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsCopyProjectIPConfigured, CSQLManager.FileReplicaTable.SERVER_ID.ToString(), DBManager.DataTypes.Number, iServerId.ToString(), DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsCopyProjectIPConfigured, CSQLManager.FileReplicaTable.VAULT_PATH.ToString(), DBManager.DataTypes.String, sDestPath, DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsCopyProjectIPConfigured, CSQLManager.FileReplicaTable.HIT_COUNT.ToString(), DBManager.DataTypes.Number, "1", DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsCopyProjectIPConfigured, CSQLManager.FileReplicaTable.LAST_ACCESSED.ToString(), DBManager.DataTypes.Date, oTools.GetDate(TimeAccuracy.Day, false), DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsCopyProjectIPConfigured, CSQLManager.FileReplicaTable.PROCESSED_ON.ToString(), DBManager.DataTypes.Date, oTools.GetDate(TimeAccuracy.Day, false), DBManager.DBOperators.Equals);
                        // STATUS 2 marks a vaulted replica and 0 a failed one, matching the
                        // status-2 check used to serve existing replicas.
                        CSQLManager.MakeParm(ref dsCopyProjectIPConfigured, CSQLManager.FileReplicaTable.STATUS.ToString(), DBManager.DataTypes.Number, blnFileVaulted ? "2" : "0", DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsCopyProjectIPConfigured, CSQLManager.FileReplicaTable.REMARKS.ToString(), DBManager.DataTypes.String, blnFileVaulted ? "Replicated On demand by " + moBaton.msLoginName : "Replication On demand by " + moBaton.msLoginName + "failed", DBManager.DBOperators.Equals);
                        CSQLManager.MakeParm(ref dsCopyProjectIPConfigured, CSQLManager.FileReplicaTable.FROM_SERVER_ID.ToString(), DBManager.DataTypes.Number, moBaton.iServerId.ToString(), DBManager.DBOperators.Equals);
                        lstData.Add(CSQLManager.GetSQL(nameof(CSQLManager.FileReplicaTable.FILE_REPLICA), dsCopyProjectIPConfigured));
                     }

                     // The statement is executed only when one was built. A database failure here
                     // fails the whole call even though the file was copied.
                     if ((lstData.Count > 0) && (oDB.ExecuteSQL(lstData) != ReturnCode.Successfull))
                     {
                        moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DataBase, (int)(DataBase.Database_access), null, 1));
                        return retVal;
                     }

                     if (iDPSFileServerId == 1)
                     {
                        // Drive-vault callers get the vaulted path rather than the temp URL.
                        sFileURL = sDestPath;
                     }
                  }
                  // Success is reported once the temp copy exists. A failed vault copy shows only
                  // as STATUS 0 and as added messages.
                  retVal = ReturnCode.Successfull;
               }
               else
               {
                  // a hop for another server returns the temp path
                  sFileURL = System.IO.Path.Combine(sHostWsURL.Substring(0, sHostWsURL.Length - System.IO.Path.GetFileName(sHostWsURL).Length),
                                                                              "TEMP//" + System.IO.Path.GetFileName(sTempFilePath));
                  // For an intermediate hop, success returns the host's TEMP URL so the previous
                  // server can pull the file from there.
                  retVal = ReturnCode.Successfull;
               }
            }
         }
         catch (Exception e)
         {
            //START - Send any Unhandled exception to Diagnostic file
            ar_str_error = new List<string>();
            // The exception text is wrapped in the database exception message. retVal is still
            // Failed at this point.
            ar_str_error.Add(e.Message);
            moBaton.Messages.Add(CMsgManager.GetMessage(Modules.DataBase, (int)DataBase.Exception, ar_str_error, 1));
            //END - Send any Unhandled exception to Diagnostic file
         }
         finally
         {
            // Runs on every exit, including early returns and caught exceptions, so the exit
            // diagnostic is always written.
            oDiag.WrenchDiagnosis(DiagnosisTrigger.Exit);
            oDiag = null;
            oDB = null;
            oFM = null;
            WSfileManager = null;
            WSfileManagerServer = null;
            lstServerOptions = null;
            arrMessages = null;
            iServerPath = null;
            oTools = null;
            ar_str_error = null;
            lstParam = null;
            lstData = null;
            sVaultPath = null;
            sTempFilePath = null;
            sDestPath = null;
            sClientWsURL = null;
            sSourceURL = null;
            sSourceWsURL = null;
            sSourceFilePath = null;
            sFileName = null;
            sDestinationPath = null;
            sDriveFileName = null;
            dsCopyProjectIPConfigured = null;
            dsFile = null;
            dsParam = null;
            dsCopyPath = null;
            sSourcePath = string.Empty;
            sVaultPassword = string.Empty;
            oWebProxy = null;
            oCredentials = null;
            dsData = null;
            dsOrder = null;
            lstFields = null;
            lstCopyOptions = null;
         }
         // Reached only after the catch block, since every path inside try returns or falls out
         // with retVal already set.
         return retVal;
      }
   }
}
