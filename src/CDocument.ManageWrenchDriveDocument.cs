/*
 * Works out where a document file belongs in the Wrench drive and moves it there.
 * GetWrenchDriveFilePath reads the file's properties and takes the folder from GetWrenchDrivePath
 * for File and Logos document types. It then adds the file name, prefixed with the document and
 * sheet numbers when duplicate file names are allowed. ManageWrenchDriveDocument finds the file's
 * current vault path, asks GetWrenchDriveFilePath for the target, and copies then deletes the
 * file, either through the FileManager web service for an external server or through CFileManager.
 * It then rewrites VAULT_PATH and VAULT_TYPE in the database. Both methods report problems through
 * moBaton.Messages and a ReturnCode, and wrap their work in Start and Finish diagnosis calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using DataContract = Wrench_DataContract.Document;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using PelvaNix.WrenchSatelliteFileServer;

namespace PelvaNix
{
    public partial class CDocument
    {
        #region Get Document File Path

        /// <summary>
        /// Builds the full target path into sWrenchDriveFilePath. An iServerId below 1 means the
        /// current server, and an empty sFileName means the stored ORIGINAL_F_NAME. For document
        /// types other than File and Logos it returns Successful without touching the path. Missing
        /// properties, an empty folder or a file name with no extension return Error. Exceptions
        /// are caught and turned into a message, so callers only see the return code.
        /// </summary>
        public CEnumerator.ReturnCode GetWrenchDriveFilePath(int iFileId, ref string sWrenchDriveFilePath, Int32 iServerId = -1, string sFileName = "")
        {
            CDiagnostics loDiagnostic = new CDiagnostics(ref moBaton);
            CDBManager loDBManager = null;
            // Starts as Error so that every early return below reports failure unless the success
            // line is reached.
            CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.Error;
            DataSet loDataSetParm = null;
            DataTable loDataTable = new DataTable();
            DataSet loDataSet = new DataSet();
            List<String> loParams = null;
            List<String> loMessageParams = null;
            string lsPath = string.Empty;
            string lsGetDocNo = string.Empty;
            string lsLocation = string.Empty;
            string lsSheetNo = string.Empty;
            Int32 liDocType = -1;
            Int32 liDocStoreInDb = -1;
            Int32 liSettingLC = -1;
            Int32 liDocID = -1;
            Int32 liAllowDup = -1;
            var loSQLs = new List<SQL>();

            try
            {
                loDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                loDBManager = new CDBManager(ref moBaton);

                // The exception thrown here is caught by the catch block below, which wraps its
                // text in a message and returns Error.
                if (iFileId < 1)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2)); //File ID not found.
                }

                loDataTable = GetFileProperties(iFileId);
                // Returns Error without adding a message of its own when the file has no
                // properties row.
                if (loDataTable == null || loDataTable.Rows.Count < 1) return loReturnCode;

                // A non-numeric DOC_TYPE parses to 0, so the result rests on whether 0 matches
                // File or Logos.
                Int32.TryParse(loDataTable.Rows[0]["DOC_TYPE"].ToString(), out liDocType);

                // Get the file path.
                if (liDocType == (Int32)CEnumerator.DocTypes.File || liDocType == (Int32)CEnumerator.DocTypes.Logos)
                {
                    //Assign the current server id, if its already not there
                    if (iServerId < 1) iServerId = moBaton.iServerId;
                    //End
                    if (GetWrenchDrivePath(iFileId, ref lsPath, iServerId) == CEnumerator.ReturnCode.Error) return loReturnCode;
                    // An empty folder counts as failure, since no usable path could be built from
                    // it.
                    if (lsPath.Length <= 0) return loReturnCode;
                }
                else return CEnumerator.ReturnCode.Successful;

                // A file name passed by the caller takes priority over the stored original name.
                if (sFileName.Length < 1)
                    sFileName = loDataTable.Rows[0]["ORIGINAL_F_NAME"].ToString();

                // Only the extension is taken here. For example, "plan.dwg" gives ".dwg", while
                // "plan" gives an empty string and ends in the Error branch below.
                if (sFileName.Length > 0)
                    lsGetDocNo = System.IO.Path.GetExtension(sFileName);

                if (lsGetDocNo.Length > 0)
                {
                    // With file linking enabled, the path is the folder plus the plain name and no
                    // database lookup is made.
                    if (IsFileLinkingEnabled(liDocID, lsGetDocNo)) //If File Linking is enabled, then the path will be same
                        liSettingLC = 1;
                    if (liSettingLC != 1)
                    {
                        loDataSetParm = new DataSet();
                        CSQLManager.MakeParm(ref loDataSetParm, "FILE_ID", CEnumerator.DBManager.DataTypes.Number, iFileId.ToString());
                        // liDocID is reused here to hold the ORDER_ID read from DOC_INFO for this
                        // file.
                        if (loDBManager.GetFieldValue("DOC_INFO", "ORDER_ID", ref liDocID, loDataSetParm) == CEnumerator.ReturnCode.Error)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2));
                            return loReturnCode;
                        }
                        // A positive order id reads the duplicate-name flag from that order.
                        // Otherwise the flag comes from the global CONFIG_DOC setting.
                        if (liDocID > 0)
                        {
                            loDataSetParm = new DataSet();
                            CSQLManager.MakeParm(ref loDataSetParm, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, liDocID.ToString());
                            if (loDBManager.GetFieldValue("ORDER_MASTER", "ALLOW_DUPLICATE_FILE_NAME", ref liAllowDup, loDataSetParm) == CEnumerator.ReturnCode.Error)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2));
                                return loReturnCode;
                            }
                        }
                        else
                        {
                            if (loDBManager.GetFieldValue("CONFIG_DOC", "ALLOW_DUPLICATE_FILE_NAME", ref liAllowDup) == CEnumerator.ReturnCode.Error)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 2));
                                return loReturnCode;
                            }
                        }

                        //If duplicate file name is allowed, then we need to prefix the doc number to avoid overwriting the other file
                        if (liAllowDup == 1)
                        {
                            if (sFileName == "")
                            {
                                sFileName = loDataTable.Rows[0]["ORIGINAL_F_NAME"].ToString();
                            }
                            loDataSet = new DataSet();
                            loParams = new List<string>();
                            loParams.Add(iFileId.ToString());
                            loSQLs = new List<SQL>();
                            // Query 28 is filtered to DOC_NO and SHEET_NO for this file id. The
                            // two values become the name prefix.
                            loSQLs.Add(new SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Document, 28), "DOC_NO,SHEET_NO"), Parameter = loParams });
                            loDataSet = loDBManager.GetData(loSQLs, false);
                            if (loDataSet != null && loDataSet.Tables.Count > 0 && loDataSet.Tables[0].Rows.Count > 0)
                            {
                                lsGetDocNo = loDataSet.Tables[0].Rows[0]["DOC_NO"].ToString();
                                lsSheetNo = loDataSet.Tables[0].Rows[0]["SHEET_NO"].ToString();
                            }

                            // Example: folder "D:\Vault\12", document "D-100", sheet "2" and name
                            // "plan.dwg" give "D:\Vault\12\D-100_2_plan.dwg".
                            sWrenchDriveFilePath = lsPath + "\\" + lsGetDocNo + "_" + lsSheetNo + "_" + sFileName;
                        }
                        else
                            sWrenchDriveFilePath = lsPath + "\\" + sFileName;


                    }
                    else
                    {
                        // File linking is on, so the plain folder-plus-name form is used.
                        sWrenchDriveFilePath = lsPath + "\\" + sFileName;
                    }
                }
                else
                {
                    return CEnumerator.ReturnCode.Error;
                }



                loReturnCode = CEnumerator.ReturnCode.Successful;
            }
            catch (Exception e)
            {
                // The exception text is passed as the parameter of module message 1. The return
                // code stays Error.
                loMessageParams = new List<string>();
                loMessageParams.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 1, loMessageParams), "", -1, -1, "", 1);
            }
            finally
            {
                // This runs on every exit path, including the early returns inside the try, so
                // Finish always pairs with Start.
                loDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                loDiagnostic = null;
                loDBManager = null;
                loParams = null;
                loDataSetParm = null;
                loDataSet = null;
                lsGetDocNo = string.Empty;
                lsPath = string.Empty;
                lsSheetNo = string.Empty;
                lsGetDocNo = string.Empty;
                loDataTable = null;
                loMessageParams = null;
            }

            return loReturnCode;

        }
        #endregion

        #region Manage Wrench Drive Document

        /// <summary>
        /// Moves the file for iFileId from its current vault path to the path
        /// GetWrenchDriveFilePath computes, then records the new path in the database. It has no
        /// catch block: exceptions from queries, file I/O or web service calls other than service
        /// setup reach the caller after the finally block runs. Returns Successful only when the
        /// move and update succeed, or when the file already sits at its target.
        /// </summary>
        public CEnumerator.ReturnCode ManageWrenchDriveDocument(Int32 iFileId)
        {
            CDiagnostics loDiagnostic = new CDiagnostics(ref moBaton);
            CEnumerator.ReturnCode loReturnCode = CEnumerator.ReturnCode.Error;
            FileManager loWebService = null;
            CDBManager loDBManager = null;
            CFileManager loFileManager = null;
            DataTable loDtFile = null;
            DataSet loDataSet = null, loDataSetParam = null, loDataSetParm = new DataSet();
            string lsWrenchDriveFilePath = string.Empty;
            string lsPath = string.Empty;
            string lsSourForlder = string.Empty;
            string lsServerURL = string.Empty;
            String[] lsaSessionID = null;
            string lsXPath = string.Empty;
            string lsSQL = string.Empty;
            List<string> loMessages = null;
            List<string> loParams = null, loSqlStatements = null;
            Int32 liServerId = -1, liServerStatus = -1, liVaultType = -1, liTargetServerType = -1;
            bool lbOldWrenchDrivePath = false, lbTargetServerAccessible = false;
            var loSQLs = new List<SQL>();

            try
            {
                loDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Start);
                loDBManager = new CDBManager(ref moBaton);
                loDtFile = GetFileProperties(iFileId);
                if (loDtFile == null || loDtFile.Rows.Count <= 0)
                {
                    // Stops before any server lookup when the file id has no properties row.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentReview, 215));// No file exits for the file id.
                    loReturnCode = CEnumerator.ReturnCode.Error;
                    return loReturnCode;
                }

                //Comparing with the target server id for file movement
                Int32.TryParse(loDtFile.Rows[0]["SERVER_ID"].ToString(), out liServerId);
                Int32.TryParse(loDtFile.Rows[0]["VAULT_TYPE"].ToString(), out liVaultType);

                if (liServerId == moBaton.iServerId) //source server and target are same. So VAULT_PATH is with source
                {
                    lsPath = loDtFile.Rows[0]["VAULT_PATH"].ToString();
                    lbOldWrenchDrivePath = false;
                }
                else
                {
                    // Query 46 takes the file id and the current server id to fetch this server's
                    // copy of the file. Only a Released copy is accepted.
                    loParams = new List<string>();
                    loParams.Add(iFileId.ToString());
                    loParams.Add(moBaton.iServerId.ToString());
                    loSQLs = new List<SQL>();
                    loSQLs.Add(new SQL { Query = CSQLManager.GetSQL(CEnumerator.Modules.Document, 46), Parameter = loParams });
                    loDataSet = loDBManager.GetData(loSQLs, false);
                    // If query 46 returns no row, lsPath stays empty. The code then falls through
                    // to the server lookup and ends with message 159 further down.
                    if (loDataSet != null && loDataSet.Tables.Count > 0 && loDataSet.Tables[0].Rows.Count > 0)
                    {
                        Int32.TryParse(loDataSet.Tables[0].Rows[0]["STATUS"].ToString(), out liServerStatus);
                        if (liServerStatus == (Int32)CEnumerator.RecordStatus.Released)
                        {
                            lsPath = loDataSet.Tables[0].Rows[0]["VAULT_PATH"].ToString();
                            // From here on the current server is the one being moved on.
                            // lbOldWrenchDrivePath marks that the per-server record, not only
                            // DOC_INFO, needs its VAULT_PATH updated.
                            liServerId = moBaton.iServerId;
                            lbOldWrenchDrivePath = true;
                        }
                        else
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 159));//The file is not promoted to server for network.
                            loReturnCode = CEnumerator.ReturnCode.Error;
                            return loReturnCode;
                        }
                    }

                }

                //Fetching the Details of target (Server_URL,DISABLED,SERVER_TYPE, PARENT_SERVER)
                loDataSet = new DataSet();
                loSQLs = new List<SQL>();
                loParams = new List<string>();
                loParams.Add(liServerId.ToString());
                // Server query 15 is narrowed to the listed columns for liServerId. SERVER_TYPE
                // from this row later decides whether the move is remote or local.
                loSQLs.Add(new SQL { Query = CSQLManager.FilterFields(CSQLManager.GetSQL(CEnumerator.Modules.Server, 15), "SERVER_URL,SERVER_VAULT_PATH,DISABLED,SERVER_TYPE,PARENT_SERVER_ID"), Parameter = loParams });
                loDataSet = loDBManager.GetData(loSQLs, false);
                if (loDataSet == null || loDataSet.Tables.Count == 0 || loDataSet.Tables[0].Rows.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 266));// The external server id is not valid.
                    loReturnCode = CEnumerator.ReturnCode.Error;
                    return loReturnCode;
                }

                // An empty source path means no usable vault copy was found, and this is reported
                // as not promoted.
                if (lsPath.Length > 0)
                {
                    // The target is computed for the same server id, so GetWrenchDriveFilePath
                    // resolves the folder of that server.
                    if (GetWrenchDriveFilePath(iFileId, ref lsWrenchDriveFilePath, liServerId) == CEnumerator.ReturnCode.Successful)
                    {
                        // The folder is created with System.IO on the machine running this code,
                        // before deciding between the remote and local routes.
                        if (GetWrenchDrivePath(iFileId, ref lsSourForlder, liServerId) == CEnumerator.ReturnCode.Successful)
                        {
                            if (!System.IO.Directory.Exists(lsSourForlder))
                                System.IO.Directory.CreateDirectory(lsSourForlder);
                        }

                        Int32.TryParse(loDataSet.Tables[0].Rows[0]["SERVER_TYPE"].ToString(), out liTargetServerType);
                        // External servers are reached through their own FileManager service, and
                        // every other type uses CFileManager directly.
                        if (liTargetServerType == (Int32)CEnumerator.ServerTypes.External) //Target is Satellite Server
                        {
                            lsServerURL = new CTools(ref moBaton).GetServerToServerURL(liServerId);
                            lbTargetServerAccessible = false;
                            try
                            {
                                loWebService = new FileManager();
                                // A Timeout of -1 on the web service proxy means the calls never
                                // time out, which lets long copies finish.
                                loWebService.Timeout = -1;
                                // Only the service page name changes, case-insensitively. For
                                // example, ".../WrenchENTService.asmx" becomes
                                // ".../FileManager.asmx".
                                loWebService.Url = System.Text.RegularExpressions.Regex.Replace(lsServerURL, "WrenchENTService.asmx", "FileManager.asmx", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                // InitializeService fills lsaSessionID, which is passed by
                                // reference to every later call on this service.
                                loWebService.InitializeService(moBaton.msToken, ref lsaSessionID);
                                lbTargetServerAccessible = true; //If the target server is accessible
                            }
                            catch
                            {
                                //Target server is not accessible.
                            }
                            if (lbTargetServerAccessible)//If the target external server is accessible, then call the movement method on the external server itself
                            {
                                // An existing target is only accepted when it is the same path as
                                // the source. Any other existing file gives message 184, so a file
                                // is never overwritten.
                                if (loWebService.IsFileExists(ref moBaton.msToken, lsWrenchDriveFilePath, ref lsaSessionID)) //The exists already in the new path
                                {
                                    if (lsWrenchDriveFilePath == lsPath)
                                    {
                                        loReturnCode = CEnumerator.ReturnCode.Successful;
                                        return loReturnCode;
                                    }
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 184));
                                    loReturnCode = CEnumerator.ReturnCode.Error;
                                    return loReturnCode;
                                }
                                // Copy runs before delete, so a failed copy leaves the source in
                                // place. On -1 the strings returned in lsaSessionID are added as
                                // messages.
                                if (loWebService.CopyFile(ref moBaton.msToken, lsPath, lsWrenchDriveFilePath, ref lsaSessionID) == -1)
                                {
                                    moBaton.Messages.AddRange(lsaSessionID);
                                    return loReturnCode;
                                }
                                // A failed delete after a good copy returns Error before the
                                // database update, which leaves both files and the old VAULT_PATH
                                // in place.
                                if (loWebService.DeleteFile(ref moBaton.msToken, lsPath, ref lsaSessionID) == -1)
                                {
                                    moBaton.Messages.AddRange(lsaSessionID);
                                    return loReturnCode;
                                }
                            }
                            else return loReturnCode;
                        }
                        else
                        {
                            // Same existence rule as the remote route: the same path counts as
                            // done, and any other existing file is refused.
                            if (System.IO.File.Exists(lsWrenchDriveFilePath)) //The exists already in the new path
                            {
                                if (lsWrenchDriveFilePath == lsPath)
                                {
                                    loReturnCode = CEnumerator.ReturnCode.Successful;
                                    return loReturnCode;
                                }
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 184));
                                loReturnCode = CEnumerator.ReturnCode.Error;
                                return loReturnCode;
                            }

                            loFileManager = new CFileManager(ref moBaton);
                            // CFileManager reports its errors through loMessages, which are passed
                            // on to moBaton.Messages when it returns -1.
                            if (loFileManager.CopyFile(lsPath, lsWrenchDriveFilePath, ref loMessages) == -1)
                            {
                                moBaton.Messages.AddRange(loMessages);
                                return loReturnCode;
                            }
                            if (loFileManager.DeleteFile(lsPath, ref loMessages) == -1)
                            {
                                moBaton.Messages.AddRange(loMessages);
                                return loReturnCode;
                            }
                        }

                        //Now as we did copying, we need to update the DOC_INFO.VAULT_PATH.
                        loSqlStatements = new List<string>();
                        loDataSetParam = new DataSet();
                        lsSQL = string.Empty;
                        loParams = new List<string>();
                        // When the copy came from another server's record, two statements run.
                        // Statement 1010 sets VAULT_PATH for this file and server, and statement
                        // 1007 sets VAULT_TYPE to "1" for the file.
                        if (lbOldWrenchDrivePath) //It means that the Target and Source servers are not same and the VAULT_PATH is in Source server. 
                        {
                            CSQLManager.MakeParm(ref loDataSetParam, "VAULT_PATH", CEnumerator.DBManager.DataTypes.String, lsWrenchDriveFilePath);
                            lsSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDataSetParam);
                            loParams.Add(lsSQL);
                            loParams.Add(iFileId.ToString());
                            loParams.Add(liServerId.ToString());
                            loSqlStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1010, loParams));

                            loDataSetParam = new DataSet();
                            lsSQL = string.Empty;
                            loParams = new List<string>();
                            CSQLManager.MakeParm(ref loDataSetParam, "VAULT_TYPE", CEnumerator.DBManager.DataTypes.String, "1");
                            lsSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDataSetParam);
                            loParams.Add(lsSQL);
                            loParams.Add(iFileId.ToString());
                            loSqlStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1007, loParams));
                        }
                        else//If the Target and Source servers are same and the VAULT_PATH is in Source server. 
                        {
                            // When the source is the file's own server, one statement 1007 sets
                            // VAULT_PATH and VAULT_TYPE together.
                            CSQLManager.MakeParm(ref loDataSetParam, "VAULT_PATH", CEnumerator.DBManager.DataTypes.String, lsWrenchDriveFilePath);
                            CSQLManager.MakeParm(ref loDataSetParam, "VAULT_TYPE", CEnumerator.DBManager.DataTypes.String, "1");
                            lsSQL = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDataSetParam);
                            loParams.Add(lsSQL);
                            loParams.Add(iFileId.ToString());
                            loSqlStatements.Add(CSQLManager.GetSQL(CEnumerator.Modules.Document, 1007, loParams));
                        }

                        // Both branches above add at least one statement, so ExecuteSQL always
                        // runs here. A failure after the file has already moved is reported as
                        // message 26.
                        if (loSqlStatements.Count > 0 && loDBManager.ExecuteSQL(loSqlStatements) != CEnumerator.ReturnCode.Successful)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.DocumentReview, 26));//The file is not stored in the wrench drive path.
                            loReturnCode = CEnumerator.ReturnCode.Error;
                            return loReturnCode;
                        }
                    }
                    else return loReturnCode;
                }
                else
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Document, 159));//The file is not promoted to server for network.
                    loReturnCode = CEnumerator.ReturnCode.Error;
                    return loReturnCode;
                }

                // Reached only after the file has been moved and its database record updated.
                loReturnCode = CEnumerator.ReturnCode.Successful;
            }
            finally
            {
                // Runs on every exit, including exceptions that propagate, so the Finish diagnosis
                // always pairs with Start.
                loDiagnostic.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Finish);
                loDiagnostic = null;
                loDBManager = null;
                loFileManager = null;
                loDtFile = null;
                loDataSet = null;
                loDataSetParam = null;
                loDataSetParm = null;
                lsSQL = string.Empty;
                lsWrenchDriveFilePath = string.Empty;
                lsPath = string.Empty;
                lsSourForlder = string.Empty;
                lsServerURL = string.Empty;
                lsaSessionID = null;
                lsXPath = string.Empty;
                loParams = null;
                loMessages = null;
                loSqlStatements = null;
                loWebService = null;
                loSQLs = null;
            }

            return loReturnCode;
        }

        #endregion
    }

}
