/*
 * Replicates stored files to other servers and queues the replication requests that drive it.
 * ProcessReplicationRequests takes a file id, reads the replication rows for it, and for each
 * target server marks the row Processing. It then asks the target's Document web service to copy
 * the file out of the vault and writes the outcome back to the same row.
 * CreateAutoReplicationRequest works out which servers a file should go to, using the parent order
 * document where the document type has one, and raises one AddNew request per server through
 * CreateReplicationRequest. Both methods add their errors to moBaton.Messages and return a
 * ReturnCode rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Security.Policy;
using System.Security.Principal;
using System.Text.RegularExpressions;
using PelvaNix.WrenchSatelliteDocumentServer;
using PelvaNix.WrenchSatelliteFileServer;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static PelvaNix.CDocument;
using Wrench_FileManager;
using Wrench_DataContract;
using Wrench_DataContract.Utilities;

namespace PelvaNix
{
    /// <summary>
    /// This class is used to define the details and functionalities of Document.
    /// </summary>
    public partial class CDocument
    {
        /// <summary>
        /// Copies one file to each server listed in its replication rows and records the outcome of
        /// each copy on that row. The input needs an INPUT_MAIN table whose first row holds FILE_ID
        /// and, optionally, SERVER_ID. Rows already in Processing or blocked by the deny table are
        /// skipped, while a database error stops the whole run. The value returned is the one set
        /// for the last row that reached the copy or the Processing check, or Failed if no row did.
        /// </summary>
        public CEnumerator.ReturnCode ProcessReplicationRequests(DataSet oDsInput)
        {
            CEnumerator.ReturnCode retValue = CEnumerator.ReturnCode.Failed;
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            CTools loTools = new CTools(ref moBaton);
            CAccessControl loAccessControl = new CAccessControl(ref moBaton);
            WebProxy loWebProxy = null;
            NetworkCredential loCredential = null;
            string lsSQL = string.Empty;
            DataSet loDs;
            DataSet loDs1 = null;
            CDBManager loDBManager;
            List<string> loParameter;
            DataSet loDsParm;
            string lsSetStatement = string.Empty;
            List<string> loSubstituteValues;
            int lnFileId = 0;
            WrenchSatelliteDocumentServer.Document lodocument;
            WrenchSatelliteFileServer.FileManager loFile;
            string lsLocServerUrl = string.Empty, lsOriginalPath = string.Empty;
            string lsErrorMsg = string.Empty;
            string[] lsMessages = null;
            bool lboption = true;
            string lsMesg = string.Empty;
            string lsTargetVaultPath = string.Empty;
            string lsToken = string.Empty;
            string lsCombinedDestinationPath = string.Empty, lsTempFilePath = string.Empty;
            // These starting values are used only until the loop parses each row; int.TryParse
            // sets its out value to 0 when it fails, so a blank column becomes 0 and does not keep
            // the value written here.
            int lnOriginalServerId = 2, lnServerId = 0, lnReplicationRequestId = -1,
                lnServerType = 2, lnVaultType = -1, lnReplicationStatus = -1;
            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DBTry);

                // The file id must parse as an integer before anything else runs; a null or empty
                // dataset, or a non-numeric FILE_ID, fails with VALIDATION_FAILED and touches no
                // data.
                if (oDsInput == null || oDsInput.Tables.Count < 1 || oDsInput.Tables[0].Rows.Count < 1 ||
                    !int.TryParse(oDsInput.Tables[CEnumerator.StoredProcedureTableNames.INPUT_MAIN]
                    .Rows[0][ParamKeys.FILE_ID].ToString(), out lnFileId))
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CrudOperations.SP,
                        (int)MessageBankConstants.VALIDATION_FAILED));
                    return retValue;
                }

                // Further checks on the input are left to ValidateDataProcessReplicationRequest,
                // which is expected to add its own messages, so only the return happens here.
                if (ValidateDataProcessReplicationRequest(oDsInput) != CEnumerator.ReturnCode.Success)
                {
                    return retValue;
                }

                // SERVER_ID narrows the run to a single target; when it is missing or not numeric
                // it parses as 0 and every target for the file is processed.
                _ = int.TryParse(oDsInput.Tables[CEnumerator.StoredProcedureTableNames.INPUT_MAIN]
                    .Rows[0][ParamKeys.SERVER_ID].ToString(), out lnReplicationRequestId);
                loParameter = new List<string>();
                // The three values become the file id, a comparison operator and a value for the
                // server query. For example, FILE_ID 15 with SERVER_ID 3 gives "15", "=", "3", and
                // FILE_ID 15 with no SERVER_ID gives "15", ">", "0", which matches every server
                // above id 0.
                if (lnReplicationRequestId > 0)
                {
                    loParameter.Add(lnFileId.ToString());
                    loParameter.Add("=");
                    loParameter.Add(lnReplicationRequestId.ToString());
                }
                else
                {
                    loParameter.Add(lnFileId.ToString());
                    loParameter.Add(">");
                    loParameter.Add("0");
                }
                lsSQL = CSQLManager.GetSQL(CrudOperations.DOC_PROCESSING, (int)DocumentQueries.GET_REPLCATION_SERVERS, loParameter);
                loDs = new DataSet();
                loDBManager = new CDBManager(ref moBaton);
                loDs = loDBManager.GetData(lsSQL);

                // A null result or one with no tables is treated as a database failure. A table
                // with no rows simply skips the loop and returns Failed.
                if (loDs == null || loDs.Tables.Count == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CrudOperations.DOC_PROCESSING, (int)MessageBankConstants.DATABASE_ERROR));
                    return retValue;
                }

                // Replicate the file to the all satellite servers
                for (int i = 0; i < loDs.Tables[0].Rows.Count; i++)
                {
                    // These parses also yield 0 on blank or non-numeric cells. An original server
                    // id of 0 is then used in the deny lookup below.
                    _ = int.TryParse(loDs.Tables[0].Rows[i][ParamKeys.ORIGINAL_SERVER_ID].ToString(), out lnOriginalServerId);
                    _ = int.TryParse(loDs.Tables[0].Rows[i][ParamKeys.VAULT_TYPE].ToString(), out lnVaultType);
                    _ = int.TryParse(loDs.Tables[0].Rows[i]["STATUS"].ToString(), out lnReplicationStatus);

                    // A row already marked Processing is left alone so two runs do not copy the
                    // same file to the same server at once. The result is set to Failed, but later
                    // rows can still overwrite it.
                    if (lnReplicationStatus == (int)ReplicationStatus.Processing)
                    {
                        moBaton.Messages.Add("The file is in replication processing status.");
                        retValue = CEnumerator.ReturnCode.Failed;
                        continue;
                    }

                    // Validate File-Server Access
                    _ = int.TryParse(loDs.Tables[0].Rows[i][ParamKeys.TARGET_SERVER_ID].ToString(), out lnServerId);
                    // The deny table is checked for this exact source and destination pair. A
                    // match skips the row without any message and without changing the current
                    // return value.
                    loDs1 = new DataSet();
                    CSQLManager.MakeParm(ref loDs1, ParamKeys.SOURCE_SERVER_ID, CEnumerator.DBManager.DataTypes.DB_INT, lnOriginalServerId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                    CSQLManager.MakeParm(ref loDs1, ParamKeys.DEST_SERVER_ID, CEnumerator.DBManager.DataTypes.DB_INT, lnServerId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                    if (loDBManager.GetRowCount(TableNames.DENY_REPLICATION_SERVER,
                        FieldNames.SOURCE_SERVER_ID, loDs1) > 0)
                    {
                        continue;
                    }

                    // The row is set to Processing before the remote call, so a concurrent run
                    // sees it and skips it at the check above. The row is found by file id and
                    // target server id.
                    loDs1 = new DataSet();
                    loParameter = new List<string>();
                    loDsParm = new DataSet();
                    lsSetStatement = string.Empty;
                    CSQLManager.MakeParm(ref loDs1, ParamKeys.STATUS, CEnumerator.DBManager.DataTypes.DB_INT, ((int)ReplicationStatus.Processing).ToString(),
                        CEnumerator.DBManager.DBOperators.EqualTo);

                    // File id and target id are read again from the current row, because the
                    // UPDATE statements and the copy use the row's own values, not the input's.
                    _ = int.TryParse(loDs.Tables[0].Rows[i][ParamKeys.FILE_ID].ToString(), out lnFileId);
                    _ = int.TryParse(loDs.Tables[0].Rows[i][ParamKeys.TARGET_SERVER_ID].ToString(), out lnServerId);

                    lsSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDs1);
                    loParameter.Add(lsSetStatement);
                    loParameter.Add(lnFileId.ToString());
                    loParameter.Add(lnServerId.ToString());
                    lsSQL = CSQLManager.GetSQL(CrudOperations.DOC_PROCESSING, (int)DocumentQueries.UPDATE_ORDR_REPL_INFO, loParameter);

                    // If the Processing update fails the method stops at once, leaving the
                    // remaining rows untouched.
                    if (loDBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CrudOperations.DOC_PROCESSING, (int)MessageBankConstants.DATABASE_ERROR));
                        return retValue;
                    }

                    loDs1 = new DataSet();
                    CSQLManager.MakeParm(ref loDs1, ParamKeys.SERVER_ID, CEnumerator.DBManager.DataTypes.DB_INT, lnServerId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);

                    // Reads the target's server type from the server master. A result of -1 from
                    // the lookup is treated as an unknown server and ends the run with message
                    // 266.
                    if ((int)loDBManager.GetFieldValue<int>(TableNames.SERVER_MST,
                        FieldNames.SERVER_TYPE, ref lnServerType, loDs1) == -1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CrudOperations.SP, 266));
                        return retValue;
                    }

                    // A satellite target is not called directly. Its parent server's URL is looked
                    // up and used instead, and both the parent URL and parent id must be
                    // non-blank, otherwise the run ends with message 266.
                    if (lnServerType == (int)CEnumerator.ServerType.SatelliteServer)
                    {
                        loParameter = new List<string>();
                        loParameter.Add(lnServerId.ToString());
                        lsSQL = CSQLManager.GetSQL(CrudOperations.SP, (int)SPQueryVariables.GET_PARENT_SERVER_INFO, loParameter);
                        loDs1 = new DataSet();
                        loDs1 = loDBManager.GetData(lsSQL);
                        if (loDs1 == null || loDs1.Tables.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CrudOperations.DOC_PROCESSING, (int)MessageBankConstants.DATABASE_ERROR));
                            return retValue;
                        }
                        if (loDs1.Tables[0].Rows.Count == 0 || loDs1.Tables[0].Rows[0]["PARENT_SERVER_URL"].ToString().Length == 0 || loDs1.Tables[0].Rows[0]["PARENT_SERVER_ID"].ToString().Length == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CrudOperations.SP, 266));
                            return retValue;
                        }
                        lsLocServerUrl = loDs1.Tables[0].Rows[0]["PARENT_SERVER_URL"].ToString();
                    }
                    else
                    {
                        // Any other server type is called at the URL stored on the replication row
                        // itself.
                        lsLocServerUrl = loDs.Tables[0].Rows[i]["TARGET_SERVER_URL"].ToString();
                    }

                    lodocument = new WrenchSatelliteDocumentServer.Document();
                    // The service URL is built from the stored URL by swapping the
                    // WrenchENTService.asmx endpoint for Document.asmx, ignoring case. If that
                    // name is absent the URL is used unchanged. As a regex pattern the dots match
                    // any character.
                    lodocument.Url = Regex.Replace(lsLocServerUrl, "WrenchENTService.asmx",
                        "Document.asmx", RegexOptions.IgnoreCase);
                    try
                    {
                        CConfigurator loConfigurator = new CConfigurator(ref moBaton);
                        string lsProxyRequire = string.Empty, lsUserName = string.Empty, lsPassword = string.Empty;
                        loConfigurator.GetProxyDetails(ref lsProxyRequire, ref lsUserName, ref lsPassword);
                        // A proxy is used only when a proxy address is configured, and it bypasses
                        // local addresses. Credentials are attached only if both user name and
                        // password are non-blank. Any exception here is discarded, and the call
                        // goes ahead with whatever proxy settings were applied before it.
                        if (lsProxyRequire.Trim().Length > 0)
                        {
                            loWebProxy = new WebProxy(lsProxyRequire, true);
                            if ((lsUserName.Trim().Length > 0) && (lsPassword.Trim().Length > 0))
                            {
                                loCredential = new NetworkCredential(lsUserName, lsPassword);
                                loWebProxy.Credentials = loCredential;

                            }
                            lodocument.Proxy = loWebProxy;
                        }
                    }
                    catch { }
                    // Cleared first so the proxy's credential object is not the one passed to
                    // GetServerCredentials. The service credentials come from the local server id,
                    // not from the target.
                    loCredential = null;
                    if (loTools.GetServerCredentials(moBaton.iServerId, ref loCredential) == CEnumerator.ReturnCode.Success)
                    {
                        lodocument.Credentials = loCredential;
                    }


                    _ = new CUtility(ref moBaton);
                    CAccessControl oAccessControl = new CAccessControl(ref moBaton);

                    // The token is generated for the target server id together with the login name
                    // and this machine's IP. It is passed by ref, so the service can replace it.
                    lsToken = oAccessControl.GenerateToken(lnServerId.ToString(), "-1", moBaton.msLoginName, loTools.GetMachineIp());


                    // The copy result decides the row outcome. On failure the first returned
                    // message, cut to 254 characters when longer than 255, is kept for the
                    // remarks, and every returned message is added to moBaton.Messages.
                    if (lodocument.CopyFromVault(ref lsToken, lnFileId, lnServerId, null,
                        ref lsErrorMsg, 4, ref lsMessages) != (int)CEnumerator.ReturnCode.Success)
                    {
                        lboption = false;
                        if (lsMessages.Length != 0)
                            lsMesg = lsMessages[0];
                        if (lsMesg.Length > 255)
                            lsMesg = lsMesg.Substring(0, 254);

                        moBaton.Messages.AddRange(lsMessages);
                        retValue = CEnumerator.ReturnCode.Failed;
                    }
                    else
                    {
                        lboption = true;
                        retValue = CEnumerator.ReturnCode.Success;
                    }

                    loDs1 = new DataSet();
                    loParameter = new List<string>();
                    loDsParm = new DataSet();
                    lsSetStatement = string.Empty;

                    // For a vault not kept in the database, the new vault path is the target vault
                    // folder plus the original file name. For example, a target folder D:\Vault
                    // and an original path E:\Store\abc.pdf give D:\Vault\abc.pdf.
                    if (lnVaultType != (int)CEnumerator.ObjectVaultType.Database)
                    {
                        lsTargetVaultPath = loDs.Tables[0].Rows[i]["TARGET_VAULT_PATH"].ToString();
                        lsTargetVaultPath = lsTargetVaultPath + "\\" + Path.GetFileName(loDs.Tables[0].Rows[i][ParamKeys.ORIGINAL_VAULT_PATH].ToString());
                    }

                    // PROCESSED_ON is written whatever the outcome, at day accuracy, in the
                    // database date format.
                    CSQLManager.MakeParm(ref loDs1, ParamKeys.PROCESSED_ON,
                        CEnumerator.DBManager.DataTypes.DB_DATE, loTools.GetDate(CEnumerator.TimeAccuracy.Day, true,
                        CEnumerator.Utilities.CustomDateFormat.DataBaseDateFormat), CEnumerator.DBManager.DBOperators.EqualTo);

                    // On success the row gets status Completed, a fixed remark and, for file
                    // vaults, the new vault path. On failure it gets status Failed and a remark
                    // built from the kept message.
                    if (lboption)
                    {

                        if (lnVaultType != (int)CEnumerator.ObjectVaultType.Database)
                        {
                            CSQLManager.MakeParm(ref loDs1, ParamKeys.VAULT_PATH, CEnumerator.DBManager.DataTypes.DB_STRING,
                          lsTargetVaultPath, CEnumerator.DBManager.DBOperators.EqualTo);

                        }
                        CSQLManager.MakeParm(ref loDs1, ParamKeys.STATUS, CEnumerator.DBManager.DataTypes.DB_INT,
                            ((int)ReplicationStatus.Completed).ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref loDs1, ParamKeys.REMARKS, CEnumerator.DBManager.DataTypes.DB_STRING, "Replicated Automatically.",
                            CEnumerator.DBManager.DBOperators.EqualTo);

                    }
                    else
                    {
                        // The failure remark is "Replication Failed." followed directly by the
                        // kept message, with no separator between them.
                        CSQLManager.MakeParm(ref loDs1, ParamKeys.STATUS, CEnumerator.DBManager.DataTypes.DB_INT, ((int)ReplicationStatus.Failed).ToString(),
                            CEnumerator.DBManager.DBOperators.EqualTo);
                        CSQLManager.MakeParm(ref loDs1, ParamKeys.REMARKS, CEnumerator.DBManager.DataTypes.DB_STRING, "Replication Failed." + lsMesg,
                            CEnumerator.DBManager.DBOperators.EqualTo);
                    }
                    lsSetStatement = CSQLManager.GetSetStatement(moBaton.clientTimeZone, loDs1);
                    loParameter.Add(lsSetStatement);
                    loParameter.Add(lnFileId.ToString());
                    loParameter.Add(lnServerId.ToString());
                    lsSQL = CSQLManager.GetSQL(CrudOperations.DOC_PROCESSING, (int)DocumentQueries.UPDATE_ORDR_REPL_INFO, loParameter);

                    // A failure to record the outcome ends the run with Failed even if the copy
                    // itself succeeded.
                    if (loDBManager.ExecuteSQL(lsSQL) != CEnumerator.ReturnCode.Success)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CrudOperations.DOC_PROCESSING, (int)MessageBankConstants.DATABASE_ERROR));
                        return CEnumerator.ReturnCode.Failed;
                    }

                    loFile = new WrenchSatelliteFileServer.FileManager();
                    // The FileManager service is reached at the same base URL with the endpoint
                    // swapped to FileManager.asmx. Proxy and credentials are set up in the same
                    // way as for the Document service.
                    loFile.Url = Regex.Replace(lsLocServerUrl, "WrenchENTService.asmx",
                        "FileManager.asmx", RegexOptions.IgnoreCase);
                    try
                    {
                        CConfigurator oConfigurator = new CConfigurator(ref moBaton);
                        string lsProxyRequire = string.Empty, lsUserName = string.Empty, lsPassword = string.Empty;
                        oConfigurator.GetProxyDetails(ref lsProxyRequire, ref lsUserName, ref lsPassword);
                        if (lsProxyRequire.Trim().Length > 0)
                        {
                            loWebProxy = new WebProxy(lsProxyRequire, true);
                            if ((lsUserName.Trim().Length > 0) && (lsPassword.Trim().Length > 0))
                            {
                                loCredential = new NetworkCredential(lsUserName, lsPassword);
                                loWebProxy.Credentials = loCredential;

                            }
                            loFile.Proxy = loWebProxy;
                        }
                    }
                    catch { }

                    loCredential = null;

                    if (loTools.GetServerCredentials(moBaton.iServerId, ref loCredential) == CEnumerator.ReturnCode.Success)
                    {
                        loFile.Credentials = loCredential;
                    }
                    // Asks the remote FileManager for its temporary folder using the session token
                    // from moBaton. An empty result means no cleanup is attempted.
                    lsTempFilePath = loFile.GetTempFilePath(ref moBaton.msToken, ref lsMessages);

                    if (lsTempFilePath.Length > 0)
                    {
                        // The file to delete is that folder plus the file name taken from the text
                        // CopyFromVault returned in lsErrorMsg. For example, a temp folder T:\Tmp
                        // and a returned value ending in abc.pdf give T:\Tmp\abc.pdf.
                        lsCombinedDestinationPath = lsTempFilePath + "\\" + Path.GetFileName(lsErrorMsg);
                        loFile.DeleteFile(ref moBaton.msToken, lsCombinedDestinationPath, ref lsMessages);
                    }
                }
            }
            catch (Exception excShared)
            {
                // Any unexpected exception is reported through message 1 with the exception text
                // as its parameter. The return value is left as it was when the exception
                // occurred.
                List<string> loGenDbParam = new List<string>() { excShared.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CrudOperations.SP, 1,
                    loGenDbParam));
            }
            finally
            {
                // The DBCatch diagnosis trigger fires on every exit from the try block, including
                // the early returns.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DBCatch);
                loDiag = null;
                loDs1 = null;
                loDBManager = null;
                loParameter = null;
                loDs = null;
                loDs1 = null;
                lodocument = null;
                loFile = null;
                lsMessages = null;
                loSubstituteValues = null;
                loTools = null;
                loWebProxy = null;
                loCredential = null;
            }
            return retValue;
        }

        /// <summary>
        /// Raises replication requests for a file, so that it reaches the servers it belongs on.
        /// Order-related documents follow their parent order's replication servers. Documents with
        /// no parent go to every child server that the GET_ALL_CHILD_SERVERS query returns. The
        /// server named by moBaton.iServerId is left out. Returns Success when the requests are
        /// raised, or when a document's parent order id is zero or less. Returns Failed when the
        /// file has no properties, when a lookup fails, or when any exception occurs.
        /// </summary>
        public CEnumerator.ReturnCode CreateAutoReplicationRequest(int iFileId)
        {
            CEnumerator.ReturnCode retValue = CEnumerator.ReturnCode.Failed;
            CDiagnostics loDiag = new CDiagnostics(ref moBaton);
            DataSet loParm;
            DataSet loDSParent = new DataSet();
            DataSet loDsChildServer;
            DataSet loReplParm;
            DataSet loDs1 = null;
            DataRow dr;
            CDBManager loDBManager = null;
            DataTable loDtTable = null;
            List<string> loParam = null;
            List<string> loParameter = null;
            int lnChildServerId = -1;
            int lnParentPId = -1;
            int lnParentFId = 0;
            int lnIDocId = -1;
            CEnumerator.Document.DocumentType locDocType;
            int lnDocType = 0;
            string lsParentFileName = string.Empty;
            string lsExtension = string.Empty;

            try
            {
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DBTry);
                loDBManager = new CDBManager(ref moBaton);
                _ = new CTools(ref moBaton);
                List<string> loGenDbParam = new List<string>();

                // Without a properties row for the file nothing can be decided, so the method
                // fails with message 19.
                loDtTable = GetFileProperties(iFileId);

                if (loDtTable == null || loDtTable.Rows.Count < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CrudOperations.SP, 19));
                    return retValue;
                }

                // DOC_TYPE is cast straight to the enum. A blank or non-numeric value gives 0,
                // which then takes whatever path that enum value takes in the switches below.
                _ = int.TryParse(loDtTable.Rows[0][ParamKeys.DOC_TYPE].ToString(), out lnDocType);
                _ = loDtTable.Rows[0][ParamKeys.VAULT_PATH].ToString();

                locDocType = (CEnumerator.Document.DocumentType)lnDocType;

                // For amendment, version, form and order-style types, the parent document id is
                // found by looking up the LINK_OBJECT_ID of the association whose DOC_ID_ASSO
                // equals this file's IDOC_ID. A failed lookup throws, and the catch below turns
                // that into message 1 and Failed.
                switch (locDocType)
                {
                    case CEnumerator.Document.DocumentType.SalesOrder:
                    case CEnumerator.Document.DocumentType.POApproval:
                    case CEnumerator.Document.DocumentType.SalesOrderAmendment:
                    case CEnumerator.Document.DocumentType.SalesCreditAmendment:
                    case CEnumerator.Document.DocumentType.PurchaseOrderAmendment:
                    case CEnumerator.Document.DocumentType.SOAFromEmail:
                    case CEnumerator.Document.DocumentType.BidForm:
                    case CEnumerator.Document.DocumentType.BidVersion:
                    case CEnumerator.Document.DocumentType.ItemMasterVersion:
                    case CEnumerator.Document.DocumentType.BidDocument:
                    case CEnumerator.Document.DocumentType.FidForm:
                    case CEnumerator.Document.DocumentType.FidVersion:
                    case CEnumerator.Document.DocumentType.FidAmendment:
                    case CEnumerator.Document.DocumentType.QuotationVersion:
                        _ = int.TryParse(loDtTable.Rows[0][ParamKeys.IDOC_ID].ToString(), out lnIDocId);
                        loParm = new DataSet();
                        CSQLManager.MakeParm(ref loParm, ParamKeys.DOC_ID_ASSO, CEnumerator.DBManager.DataTypes.DB_INT,
                            lnIDocId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        if (loDBManager.GetFieldValue<int>("DOC_INFO_ASSO", "LINK_OBJECT_ID",
                            ref lnParentPId, loParm) != CEnumerator.ReturnCode.Success)
                        {
                            throw new NucleusException(CMsgManager.GetMessage(CrudOperations.SP, 258));
                        }
                        break;
                    default:
                        break;
                }

                // Quotation documents and forms use their own IDOC_ID as the parent id, without
                // the association lookup.
                if (locDocType == CEnumerator.Document.DocumentType.QuotationDocument ||
                  locDocType == CEnumerator.Document.DocumentType.QuotationForm)
                {
                    _ = int.TryParse(loDtTable.Rows[0][ParamKeys.IDOC_ID].ToString(), out lnParentPId);
                }
                // For every type that has a parent id, the parent's ORDER_ID is read from
                // DOC_INFO. A failed read returns Failed with message 258. An ORDER_ID of zero or
                // less returns Success without raising any request, so these types never fall
                // through to the child-server path.
                switch (locDocType)
                {
                    case CEnumerator.Document.DocumentType.SalesOrder:
                    case CEnumerator.Document.DocumentType.POApproval:
                    case CEnumerator.Document.DocumentType.SalesOrderAmendment:
                    case CEnumerator.Document.DocumentType.SalesCreditAmendment:
                    case CEnumerator.Document.DocumentType.PurchaseOrderAmendment:
                    case CEnumerator.Document.DocumentType.SOAFromEmail:
                    case CEnumerator.Document.DocumentType.BidForm:
                    case CEnumerator.Document.DocumentType.BidVersion:
                    case CEnumerator.Document.DocumentType.ItemMasterVersion:
                    case CEnumerator.Document.DocumentType.BidDocument:
                    case CEnumerator.Document.DocumentType.FidForm:
                    case CEnumerator.Document.DocumentType.FidVersion:
                    case CEnumerator.Document.DocumentType.FidAmendment:
                    case CEnumerator.Document.DocumentType.QuotationVersion:
                    case CEnumerator.Document.DocumentType.QuotationForm:
                    case CEnumerator.Document.DocumentType.QuotationDocument:
                        loParm = new DataSet();
                        CSQLManager.MakeParm(ref loParm, ParamKeys.IDOC_ID, CEnumerator.DBManager.DataTypes.DB_INT,
                            lnParentPId.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);
                        if (loDBManager.GetFieldValue<int>(TableNames.DOC_INFO, "ORDER_ID",
                            ref lnParentFId, loParm) != CEnumerator.ReturnCode.Success)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CrudOperations.SP, 258));
                            return retValue;
                        }
                        if (lnParentFId <= 0)
                        {
                            retValue = CEnumerator.ReturnCode.Success;
                            return retValue;
                        }
                        break;
                    default:
                        break;
                }

                // Only types outside the switch lists reach this point with no parent. Of those,
                // just DeletedDocument tries to find a related parent order, using the first row's
                // ORDER_ID if one is found.
                if (lnParentFId <= 0)
                {
                    if (locDocType == CEnumerator.Document.DocumentType.DeletedDocument)
                    {
                        loParam = new List<string>();
                        loParam.Add(iFileId.ToString());
                        loParameter = new List<string>();
                        List<SQL> loSQL = new List<SQL>();
                        loSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CrudOperations.DOC_PROCESSING, (int)DocumentQueries.GET_RELATED_PARENT_DOCUMENT), Parameter = loParam });
                        loParameter = new List<string>();
                        loDs1 = new DataSet();
                        loDs1 = loDBManager.GetData(loSQL);
                        if (loDs1 != null && loDs1.Tables.Count > 0 && loDs1.Tables[0].Rows.Count > 0)
                        {
                            _ = int.TryParse(loDs1.Tables[0].Rows[0]["ORDER_ID"].ToString(), out lnParentFId);
                        }
                    }
                }

                // When a parent order is known, the target servers are the ones the parent is
                // replicated to. The requests still carry this file's id, so the file follows its
                // parent to the same servers.
                if (lnParentFId > 0)
                {
                    loParameter = new List<string>();
                    loParameter.Add(lnParentFId.ToString());
                    List<SQL> loSQL = new List<SQL>();
                    loSQL.Add(new SQL() { Query = CSQLManager.GetSQL(CrudOperations.DOC_PROCESSING, (int)DocumentQueries.GET_REPLICATION_SERVERS), Parameter = loParameter });
                    loDsChildServer = loDBManager.GetData(loSQL);
                }
                else
                {
                    // Without a parent, every server returned by the GET_ALL_CHILD_SERVERS query
                    // is a candidate target.
                    loDsChildServer = loDBManager.GetData(CSQLManager.GetSQL(CrudOperations.DOC_PROCESSING, (int)DocumentQueries.GET_ALL_CHILD_SERVERS));
                }

                if (loDsChildServer != null && loDsChildServer.Tables.Count > 0 && loDsChildServer.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < loDsChildServer.Tables[0].Rows.Count; i++)
                    {
                        _ = int.TryParse(loDsChildServer.Tables[0].Rows[i][ParamKeys.SERVER_ID].ToString(), out lnChildServerId);
                        // A server is skipped only when its id is positive and equals the current
                        // server's id, which prevents a request to replicate to itself. An id that
                        // fails to parse becomes 0 and still gets a request.
                        if (lnChildServerId <= 0 || lnChildServerId != moBaton.iServerId)
                        {
                            loReplParm = null;
                            loReplParm = new DataSet();
                            // A fresh schema dataset is taken for each server, so each
                            // CreateReplicationRequest call sees a single INPUT_MAIN row.
                            loReplParm = GetSchemaCreateReplicationRequest();
                            dr = loReplParm.Tables[CEnumerator.StoredProcedureTableNames.INPUT_MAIN].NewRow();

                            dr[ParamKeys.PROCESS_ID] = (int)CEnumerator.ProcessType.AddNew;
                            dr[ParamKeys.FILE_ID] = iFileId;
                            dr[ParamKeys.SERVER_ID] = lnChildServerId;

                            dr[ParamKeys.RAISED_FROM_MACHINE] = moBaton.msWorkStationID;

                            loReplParm.Tables[CEnumerator.StoredProcedureTableNames.INPUT_MAIN].Rows.Add(dr);
                            // The result of each request is not examined. One server failing does
                            // not stop requests for the rest, and it does not change the final
                            // return value.
                            CreateReplicationRequest(loReplParm);
                        }
                    }
                }

                // Success is set once every listed server has been handled, including the case
                // where the server query returned no rows.
                retValue = CEnumerator.ReturnCode.Success;


            }
            catch (Exception excShared)
            {
                // Exceptions, including the one thrown for a missing association, are reported as
                // message 1 with the exception text, and the method returns Failed.
                List<string> loGenDbParam = new List<string>() { excShared.Message };
                moBaton.Messages.Add(CMsgManager.GetMessage(CrudOperations.SP, 1,
                    loGenDbParam));
            }
            finally
            {
                // The diagnosis trigger fires on every exit path. The locals are cleared here
                // whether the method succeeded or not.
                loDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.DBCatch);
                loDiag = null;

                loDBManager = null;

                loDtTable = null;
                loDsChildServer = null;

                loParam = null;

                loDs1 = null;

            }
            return retValue;
        }
    }
}
