/*
 * Validates revision-info requests, generates an EML file for a document, and fetches the default
 * mail subject and body for document changes. All three methods share one pattern. Each creates a
 * CDiagnostics on the shared moBaton and logs Entry, starts with an Error return code, reports
 * every failure by adding a BIZLOGIC message to moBaton.Messages and returning early, turns
 * exceptions into message 1, and logs Exit in finally. Validation works through row-count lookups.
 * EML generation loads document details, copies attachments out of the vault and hands the DataSet
 * either to a satellite file-server web service or to the local CFileManager. The mail method
 * fills a MailHeader and asks CMail for the default text.
 */
#region references
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_Utilities;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_MessageBank;
using WrenchSatelliteFileServer = PelvaNix.WrenchSatelliteFileServer;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Net;
using Wrench_DataContract;
using Wrench_DataContract.Mail;
using System.Text.RegularExpressions;
using System.Web.Services.Protocols;
using System.Security.AccessControl;
using System.Security.Cryptography;
using Wrench_FileManager;
using System.Net.Security;
#endregion

namespace PelvaNix
{
    public partial class CDocument
    {
        /// <summary>
        /// Returns Success only when every check for the given object type passes. Each failed
        /// check adds its own BIZLOGIC message (2, 405 to 412) and returns Error at once, so only
        /// the first problem found is reported.
        /// </summary>
        public CEnumerator.ReturnCode ValidateGetRevisionInfo(int ObjectType, int iObjectId, int eDocumentPropertyType, int iDocumentPropertyId, int iOrderId)
        {
            #region Local Variables
            CDiagnostics cdDiag = new CDiagnostics(ref moBaton);
            CDBManager cdoDBManager = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Error;
            List<string> soErrorList = null;
            string sSQL = string.Empty;
            DataSet doDataSet = new DataSet();
            DataSet doDataSetParam = null;
            #endregion

            try
            {
                cdDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                cdoDBManager = new CDBManager(ref moBaton);
                //Validation No. 77001
                if (iObjectId < 1)
                {
                    // Ids start at 1, so zero or a negative id is rejected with the generic
                    // message 2 before any database lookup.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null, 1));
                    return eReturnCode;
                }
                //Validation No. 77004, 77005, 77007
                switch (ObjectType)
                {
                    // File and DPFile share one case; the branches below choose the table that
                    // fits each type. Any other ObjectType falls to default.
                    case (int)CEnumerator.Document.VersionInfo.RevisionType.File:
                    case (int)CEnumerator.Document.VersionInfo.RevisionType.DPFile:
                        if (ObjectType == (int)CEnumerator.Document.VersionInfo.RevisionType.DPFile)
                        {
                            // A new parameter set is built for every lookup, so each GetRowCount
                            // sees only the parameters added just before it.
                            doDataSetParam = new DataSet();
                            // For DPFile the object id is a GENO_KEY in DP_LEVEL_DOC; no matching
                            // row gives message 405.
                            CSQLManager.MakeParm(ref doDataSetParam, "GENO_KEY", CEnumerator.DBManager.DataTypes.Number, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            if (cdoDBManager.GetRowCount(DataDictionary.DocumentDictionary.Tables.DP_LEVEL_DOC, "GENO_KEY", doDataSetParam) == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 405, null, 1));
                                return eReturnCode;
                            }
                        }
                        if (ObjectType == (int)CEnumerator.Document.VersionInfo.RevisionType.File)
                        {
                            doDataSetParam = new DataSet();
                            // For File the object id is an IDOC_ID in DOC_INFO; no matching row
                            // gives message 406.
                            CSQLManager.MakeParm(ref doDataSetParam, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            if (cdoDBManager.GetRowCount(DataDictionary.DocumentDictionary.Tables.DOC_INFO, "IDOC_ID", doDataSetParam) == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 406, null, 1));
                                return eReturnCode;
                            }
                        }
                        // A value passes if it is Format, Status or any other value defined in
                        // PropertyType. A value outside the enum, say an undefined 99, fails with
                        // message 407.
                        if ((eDocumentPropertyType != (int)CEnumerator.Document.PropertyType.Format) && (eDocumentPropertyType != (int)CEnumerator.Document.PropertyType.Status)
                            && !(Enum.IsDefined(typeof(CEnumerator.Document.PropertyType), eDocumentPropertyType)))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 407, null, 1));
                            return eReturnCode;
                        }
                        // The Format property is not accepted for DPFile objects and fails with
                        // message 408.
                        if ((eDocumentPropertyType == (int)CEnumerator.Document.PropertyType.Format) && (ObjectType == (int)CEnumerator.Document.VersionInfo.RevisionType.DPFile))
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 408, null, 1));
                            return eReturnCode;
                        }
                        // A property id of zero or less skips the lookup and passes, so the
                        // property id is optional.
                        if (eDocumentPropertyType == (int)CEnumerator.Document.PropertyType.Status)
                        {
                            if (iDocumentPropertyId > 0)
                            {
                                doDataSetParam = new DataSet();
                                CSQLManager.MakeParm(ref doDataSetParam, "STATUS_ID", CEnumerator.DBManager.DataTypes.Number, iDocumentPropertyId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                // A positive Status id must exist as STATUS_ID in
                                // LIFECYCLE_STATUS_MASTER, otherwise message 409.
                                if (cdoDBManager.GetRowCount(DataDictionary.DocumentDictionary.Tables.LIFECYCLE_STATUS_MASTER, "STATUS_ID", doDataSetParam) == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 409, null, 1));
                                    return eReturnCode;
                                }
                            }
                        }
                        else if (eDocumentPropertyType == (int)CEnumerator.Document.PropertyType.Format)
                        {

                            // A positive Format id is looked up as a GENO_KEY in DP_LEVEL_DOC,
                            // otherwise message 410. Other defined property types get no
                            // property-id check at all.
                            if (iDocumentPropertyId > 0)
                            {
                                doDataSetParam = new DataSet();
                                CSQLManager.MakeParm(ref doDataSetParam, "GENO_KEY", CEnumerator.DBManager.DataTypes.Number, iDocumentPropertyId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                                if (cdoDBManager.GetRowCount(DataDictionary.DocumentDictionary.Tables.DP_LEVEL_DOC, "GENO_KEY", doDataSetParam) == 0)
                                {
                                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 410, null, 1));
                                    return eReturnCode;
                                }
                            }
                        }
                        // The order is optional; only a positive id must exist in ORDER_MASTER,
                        // otherwise message 411.
                        if (iOrderId > 0)
                        {
                            doDataSetParam = new DataSet();
                            CSQLManager.MakeParm(ref doDataSetParam, "ORDER_ID", CEnumerator.DBManager.DataTypes.Number, iOrderId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            if (cdoDBManager.GetRowCount(DataDictionary.WEMODictionary.Tables.ORDER_MASTER, "ORDER_ID", doDataSetParam) == 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 411, null, 1));
                                return eReturnCode;
                            }
                        }
                        // This check is reversed: a DOC_INFO row for this document with
                        // USER_REV_NO_STATUS equal to 1 makes validation fail with message 412. It
                        // runs last, after the existence check for the same IDOC_ID has already
                        // passed.
                        if (ObjectType == (int)CEnumerator.Document.VersionInfo.RevisionType.File)
                        {
                            doDataSetParam = new DataSet();
                            CSQLManager.MakeParm(ref doDataSetParam, "IDOC_ID", CEnumerator.DBManager.DataTypes.Number, iObjectId.ToString(), CEnumerator.DBManager.DBOperators.Equal);
                            CSQLManager.MakeParm(ref doDataSetParam, "USER_REV_NO_STATUS", CEnumerator.DBManager.DataTypes.Number, "1", CEnumerator.DBManager.DBOperators.Equal);
                            if (cdoDBManager.GetRowCount(DataDictionary.DocumentDictionary.Tables.DOC_INFO, "IDOC_ID", doDataSetParam) > 0)
                            {
                                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 412, null, 1));
                                return eReturnCode;
                            }
                        }
                        break;
                    // Object types other than File and DPFile get the same generic message 2 as an
                    // invalid id.
                    default:
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null, 1));
                        return eReturnCode;
                }
                // Return Success Status
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                // Any exception during the lookups is reported as message 1 with the exception
                // text, and the Error return code stays unchanged.
                soErrorList = new List<string>();
                soErrorList.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, soErrorList, 1));
            }
            finally
            {
                // Finally also runs on the early returns, so Exit is logged on every path.
                cdDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                cdDiag = null;
                cdoDBManager = null;
                soErrorList = null;
                sSQL = string.Empty;
                doDataSet = null;
            }
            return eReturnCode;
        }

        /// <summary>
        /// Builds an EML file for one document and returns its location through sEMLFileUrl. If
        /// GetDocumentDetails yields no rows, nothing is generated, sEMLFileUrl is left as passed
        /// in, and the method still returns Success.
        /// </summary>
        private CEnumerator.ReturnCode GenerateEMLFile(int iDocId, int iIntRevNo, int iVersionNo, string sFileUrl, ref string sEMLFileUrl)
        {
            #region Local Variables
            CDiagnostics cdDiag = new CDiagnostics(ref moBaton);
            CDBManager cdoDBManager = null;
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Error;
            List<string> soErrorList = null;
            WrenchSatelliteFileServer.FileManager cFileManager_WS = null;
            string sSQL = string.Empty;
            List<string> soParamList;
            DataSet doDataSet;
            string sServerUrl = string.Empty;
            string sServerToServerUrl = string.Empty;
            int iServerType = -1;

            CTools cToolsInstance = new CTools(ref moBaton);
            System.Net.WebProxy cWebProxy = null;
            System.Net.NetworkCredential oWrenchWiSecureCredential = null;
            string[] ssaUrl = null;
            List<string> soSQLList_Browse;
            DataSet doResultData = null;
            List<CEnumerator.Document.DocumentProperties> doDocumentProperties = new List<CEnumerator.Document.DocumentProperties>();
            int iAttachmentId = -1;
            #endregion

            try
            {
                cdDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Validate Input
                if (iDocId < 1 || sFileUrl.Length == 0)
                {
                    // A document id below 1 or an empty sFileUrl fails with message 2. A null
                    // sFileUrl throws here and is reported by the outer catch as message 1.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 2, null, 1));
                    return eReturnCode;
                }
                // Create the Source Database access
                cdoDBManager = new CDBManager(ref moBaton);
                // These four properties are requested from GetDocumentDetails. Later steps read
                // the DOC_DETAILS, ASSO_ATTACHMENT and CORRESPONDENCE_DISTRIBUTION_OPTION_FILES
                // tables by name. If any of them is missing, the column access throws and the
                // method ends in the outer catch.
                doDocumentProperties.Add(CEnumerator.Document.DocumentProperties.SUBJECT);
                doDocumentProperties.Add(CEnumerator.Document.DocumentProperties.MESSAGE);
                doDocumentProperties.Add(CEnumerator.Document.DocumentProperties.FILE_NAME);
                doDocumentProperties.Add(CEnumerator.Document.DocumentProperties.ASSO_ATTACHMENT);
                // A non-negative revision number is passed through unchanged; any negative value
                // is normalised to -1, so -5 is sent as -1.
                if (iIntRevNo >= 0)
                {
                    GetDocumentDetails(iDocId, ref doResultData, doDocumentProperties, iIntRevNo, false, false);
                }
                else
                {
                    GetDocumentDetails(iDocId, ref doResultData, doDocumentProperties, -1, false, false);
                }
                // Only the first table's row count is checked; the named tables are then assumed
                // to be present.
                if (doResultData != null && doResultData.Tables.Count > 0 && doResultData.Tables[0].Rows.Count > 0)
                {
                    //replace file path in docassomaster with updated file path
                    if (!doResultData.Tables["DOC_DETAILS"].Columns.Contains("FILE_URL"))
                    {
                        // The main file URL is written into the first DOC_DETAILS row before the
                        // loops below, because those loops reuse sFileUrl as a buffer and
                        // overwrite the caller's value.
                        doResultData.Tables["DOC_DETAILS"].Columns.Add("FILE_URL", typeof(string));
                    }
                    doResultData.Tables["DOC_DETAILS"].Rows[0]["FILE_URL"] = sFileUrl;
                    if (!doResultData.Tables["ASSO_ATTACHMENT"].Columns.Contains("FILE_URL"))
                    {
                        doResultData.Tables["ASSO_ATTACHMENT"].Columns.Add("FILE_URL", typeof(string));
                    }
                    for (int iLoopIndex = 0; iLoopIndex < doResultData.Tables["ASSO_ATTACHMENT"].Rows.Count; iLoopIndex++)
                    {
                        // sFileUrl and iAttachmentId are reset per row. If FILE_ID is not numeric,
                        // TryParse overwrites the -1 with 0, and 0 is what CopyFromVault receives.
                        sFileUrl = string.Empty;
                        iAttachmentId = -1;
                        int.TryParse(doResultData.Tables["ASSO_ATTACHMENT"].Rows[iLoopIndex]["FILE_ID"].ToString(), out iAttachmentId);
                        // The attachment is copied out of the vault for the current server, and
                        // the returned path goes into the row's FILE_URL. A single failed copy
                        // returns Error and abandons generation.
                        if (CopyFromVault(iAttachmentId, moBaton.iServerId, ref sFileUrl) != CEnumerator.ReturnCode.Success)
                        {
                            return eReturnCode;
                        }
                        doResultData.Tables["ASSO_ATTACHMENT"].Rows[iLoopIndex]["FILE_URL"] = sFileUrl;
                    }
                    //replace attachment path in docassomaster with updated file path
                    if (!doResultData.Tables["CORRESPONDENCE_DISTRIBUTION_OPTION_FILES"].Columns.Contains("FILE_URL"))
                    {
                        doResultData.Tables["CORRESPONDENCE_DISTRIBUTION_OPTION_FILES"].Columns.Add("FILE_URL", typeof(string));
                    }
                    // Distribution-option files go through the same copy-and-record step as the
                    // associated attachments.
                    for (int iLoopIndex = 0; iLoopIndex < doResultData.Tables["CORRESPONDENCE_DISTRIBUTION_OPTION_FILES"].Rows.Count; iLoopIndex++)
                    {
                        sFileUrl = string.Empty;
                        iAttachmentId = -1;
                        int.TryParse(doResultData.Tables["CORRESPONDENCE_DISTRIBUTION_OPTION_FILES"].Rows[iLoopIndex]["FILE_ID"].ToString(), out iAttachmentId);
                        if (CopyFromVault(iAttachmentId, moBaton.iServerId, ref sFileUrl) != CEnumerator.ReturnCode.Success)
                        {
                            return eReturnCode;
                        }
                        doResultData.Tables["CORRESPONDENCE_DISTRIBUTION_OPTION_FILES"].Rows[iLoopIndex]["FILE_URL"] = sFileUrl;
                    }
                    //Send Request to File Server to read url and get or set properties
                    soSQLList_Browse = new List<string>();
                    soParamList = new List<string>();
                    // The current server id is the only parameter of the GetServerDetails SQL,
                    // which is trimmed to the SERVER_TYPE and SERVER_URL columns.
                    soParamList.Add(moBaton.iServerId.ToString());
                    soSQLList_Browse.Add(CSQLManager.FilterFields(CSQLManager.GetSQL(
                                               CEnumerator.Modules.CODE, (int)CEnumerator.Code.DatabaseSQLId.GetServerDetails, soParamList),
                                               "SERVER_TYPE, SERVER_URL"));
                    doDataSet = new DataSet();
                    doDataSet = cdoDBManager.GetData(soSQLList_Browse, false);
                    // No server row means the target cannot be chosen, so message 266 is reported.
                    if (doDataSet == null || doDataSet.Tables.Count < 1 || doDataSet.Tables[0].Rows.Count < 1)
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 266, null, 1));
                        return eReturnCode;
                    }
                    sServerUrl = doDataSet.Tables[0].Rows[0]["SERVER_URL"].ToString();
                    // A SERVER_TYPE that does not parse leaves iServerType at 0, which routes to
                    // the local branch below.
                    int.TryParse(doDataSet.Tables[0].Rows[0]["SERVER_TYPE"].ToString(), out iServerType);
                    // The server-to-server URL is the base from which the satellite web service
                    // endpoint is derived.
                    sServerToServerUrl = cToolsInstance.GetServerToServerURL(moBaton.iServerId);
                    //redirect to po/file server based upon server_type MASTER PO/FILE SERVER
                    if (iServerType == (int)CEnumerator.Code.ServerType.FilePOServer) // 2 - FILE/PO SATELLITE SERVER
                    {
                        // This inner try keeps satellite failures separate from the outer catch,
                        // so they are reported differently.
                        try
                        {
                            // Timeout -1 means the SOAP call never times out. The endpoint swaps
                            // WrenchENTService.asmx for FileManager.asmx case-insensitively, so a
                            // URL ending in wrenchentservice.asmx becomes one ending in
                            // FileManager.asmx.
                            cFileManager_WS = new WrenchSatelliteFileServer.FileManager();
                            cFileManager_WS.Timeout = -1;
                            cFileManager_WS.Url = Regex.Replace(sServerToServerUrl, "WrenchENTService.asmx", "FileManager.asmx", RegexOptions.IgnoreCase);
                            //Code Start To Enable Proxy Connection
                            try
                            {
                                // Proxy setup is best effort. Any exception here is swallowed, and
                                // the call goes out without a proxy. A non-blank address becomes a
                                // WebProxy that bypasses local addresses.
                                CConfigurator CConfigurator = new CConfigurator(ref moBaton);
                                string sProxyEnabled = string.Empty;
                                string sProxyUserName = string.Empty;
                                string sProxyPassword = string.Empty;
                                CConfigurator.GetProxyDetails(ref sProxyEnabled, ref sProxyUserName, ref sProxyPassword);
                                if (sProxyEnabled.Trim().Length > 0)
                                {
                                    cWebProxy = new WebProxy(sProxyEnabled, true);
                                    if (sProxyUserName.Trim().Length > 0 && sProxyPassword.Trim().Length > 0)
                                    {
                                        // Proxy credentials are attached only when both the user
                                        // name and the password are non-blank.
                                        oWrenchWiSecureCredential = new System.Net.NetworkCredential(sProxyUserName, sProxyPassword);
                                        cWebProxy.Credentials = oWrenchWiSecureCredential;
                                    }
                                    cFileManager_WS.Proxy = cWebProxy;
                                }
                            }
                            catch { }
                            //Code End To Enable Proxy Connection
                            oWrenchWiSecureCredential = null;
                            // The variable is cleared first so the proxy credential is never
                            // reused as the service credential. Server credentials are set only
                            // when GetServerCredentials succeeds.
                            if (cToolsInstance.GetServerCredentials(moBaton.iServerId, ref oWrenchWiSecureCredential) == CEnumerator.ReturnCode.Success)
                            {
                                cFileManager_WS.Credentials = oWrenchWiSecureCredential;
                            }
                            // InitializeService must run before GenerateEMLFile. Both calls share
                            // the session token and the ssaUrl array by reference.
                            cFileManager_WS.InitializeService(moBaton.msToken, ref ssaUrl);
                            #region send file to file server
                            // The remote call signals success only with 1. On any other value,
                            // whatever strings came back in ssaUrl are joined with commas into one
                            // message.
                            if (cFileManager_WS.GenerateEMLFile(ref moBaton.msToken, sServerUrl, doResultData, ref sEMLFileUrl, ref ssaUrl) != 1)
                            {
                                if (ssaUrl != null && ssaUrl.Length > 0)
                                {
                                    moBaton.Messages.Add(String.Join(",", ssaUrl));
                                }

                                return eReturnCode;
                            }
                            #endregion
                        }
                        catch (Exception e)
                        {
                            // Inner failures add the raw exception text, not the wrapped BIZLOGIC
                            // message 1 that the outer catch uses.
                            moBaton.Messages.Add(e.Message);
                            return eReturnCode;
                        }
                    }
                    else // 1 - Local (ex: 2,4,6,8,10) Or 3 (DOC_MAIN_SERVER)
                    {
                        // Other server types generate the file locally with the same baton. On
                        // failure the strings returned in passwordDocuments are added as messages.
                        CFileManager objCFileManager = new CFileManager(ref moBaton);
                        List<string> passwordDocuments = null;
                        if (objCFileManager.GenerateEMLFile(sServerUrl, doResultData, ref sEMLFileUrl, ref passwordDocuments) != 1)
                        {
                            moBaton.Messages.AddRange(passwordDocuments);
                            return eReturnCode;
                        }
                    }
                }
                // Return Success Status
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                // Exception Thrown!
                soErrorList = new List<string>();
                // Unexpected exceptions are reported as message 1 carrying the exception text.
                soErrorList.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC, 1, soErrorList, 1));
            }
            finally
            {
                // Logs Exit on every path, including the early returns from the attachment loops
                // and the server branches.
                cdDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                cdDiag = null;
                cdoDBManager = null;
                soErrorList = null;
            }
            return eReturnCode;
        }


        /// <summary>
        /// Maps a modification type to a sub-operation. One id asks for a Normal mail and several
        /// ids for a Grouped one. For an empty list or any other modification type, sSubject and
        /// sMessage are left untouched and the result is still Success.
        /// </summary>
        public CEnumerator.ReturnCode GetDocumentModificationMailDetails(List<string> sDocIds, CEnumerator.Document.ModificationType eDocModificationType, ref string sSubject, ref string sMessage)
        {

            #region Local Variables

            CDiagnostics cdDiag = new CDiagnostics(ref moBaton);
            CMail cMail = new CMail(ref moBaton);
            CEnumerator.ReturnCode eReturnCode = CEnumerator.ReturnCode.Error;
            List<string> soErrorList = null;
            MailHeader oMailHeader = null;
            List<int> docIds = new List<int>();

            #endregion
            try
            {

                cdDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                // Every id must be numeric; a value such as "12a" makes Convert.ToInt32 throw, and
                // the catch reports message 1. A null list also ends in the catch.
                docIds.AddRange(sDocIds.Select(x => Convert.ToInt32(x)).ToList());

                // docIds is always constructed above, so only its count decides the branch.
                if (docIds != null && docIds.Count == 1)
                {
                    if (eDocModificationType == CEnumerator.Document.ModificationType.Created)
                    {
                        oMailHeader = new MailHeader();
                        // The single id is wrapped in a new one-element list, because OBJECT_ID
                        // takes a list in both branches.
                        oMailHeader.OBJECT_ID = new List<int> { Convert.ToInt32(docIds[0]) };
                        oMailHeader.OPERATION_ID = (int)CEnumerator.ModuleOperations.DOCUMENT;
                        oMailHeader.SUB_OPERATION_ID = (int)CEnumerator.ModuleSubOperations.DOCUMENT_CREATED;
                        // A single document uses the Normal content type.
                        oMailHeader.CONTENT_TYPE = (int)CEnumerator.MessageType.Normal;
                        cMail.GetDefaultMail(oMailHeader, ref sSubject, ref sMessage);

                    }
                    else if (eDocModificationType == CEnumerator.Document.ModificationType.Deprecated)
                    {
                        // Same header as Created, differing only in the DOCUMENT_DEPRECATED
                        // sub-operation.
                        oMailHeader = new MailHeader();
                        oMailHeader.OBJECT_ID = new List<int> { Convert.ToInt32(docIds[0]) };
                        oMailHeader.OPERATION_ID = (int)CEnumerator.ModuleOperations.DOCUMENT;
                        oMailHeader.SUB_OPERATION_ID = (int)CEnumerator.ModuleSubOperations.DOCUMENT_DEPRECATED;
                        oMailHeader.CONTENT_TYPE = (int)CEnumerator.MessageType.Normal;
                        cMail.GetDefaultMail(oMailHeader, ref sSubject, ref sMessage);

                    }
                    else if (eDocModificationType == CEnumerator.Document.ModificationType.Published)
                    {
                        // Same header as Created, differing only in the DOCUMENT_PUBLISHED
                        // sub-operation.
                        oMailHeader = new MailHeader();
                        oMailHeader.OBJECT_ID = new List<int> { Convert.ToInt32(docIds[0]) };
                        oMailHeader.OPERATION_ID = (int)CEnumerator.ModuleOperations.DOCUMENT;
                        oMailHeader.SUB_OPERATION_ID = (int)CEnumerator.ModuleSubOperations.DOCUMENT_PUBLISHED;
                        oMailHeader.CONTENT_TYPE = (int)CEnumerator.MessageType.Normal;
                        cMail.GetDefaultMail(oMailHeader, ref sSubject, ref sMessage);
                    }
                    else if (eDocModificationType == CEnumerator.Document.ModificationType.Revised)
                    {
                        // Same header as Created, differing only in the DOCUMENT_REVISED
                        // sub-operation.
                        oMailHeader = new MailHeader();
                        oMailHeader.OBJECT_ID = new List<int> { Convert.ToInt32(docIds[0]) };
                        oMailHeader.OPERATION_ID = (int)CEnumerator.ModuleOperations.DOCUMENT;
                        oMailHeader.SUB_OPERATION_ID = (int)CEnumerator.ModuleSubOperations.DOCUMENT_REVISED;
                        oMailHeader.CONTENT_TYPE = (int)CEnumerator.MessageType.Normal;
                        cMail.GetDefaultMail(oMailHeader, ref sSubject, ref sMessage);

                    }
                    else if (eDocModificationType == CEnumerator.Document.ModificationType.Updated)
                    {
                        // Same header as Created, differing only in the DOCUMENT_UPDATED
                        // sub-operation.
                        oMailHeader = new MailHeader();
                        oMailHeader.OBJECT_ID = new List<int> { Convert.ToInt32(docIds[0]) };
                        oMailHeader.OPERATION_ID = (int)CEnumerator.ModuleOperations.DOCUMENT;
                        oMailHeader.SUB_OPERATION_ID = (int)CEnumerator.ModuleSubOperations.DOCUMENT_UPDATED;
                        oMailHeader.CONTENT_TYPE = (int)CEnumerator.MessageType.Normal;
                        cMail.GetDefaultMail(oMailHeader, ref sSubject, ref sMessage);

                    }

                }

                else if (docIds != null && docIds.Count > 1)
                {
                    if (eDocModificationType == CEnumerator.Document.ModificationType.Created)
                    {
                        oMailHeader = new MailHeader();
                        // Several ids pass the converted list itself as OBJECT_ID, not a copy.
                        oMailHeader.OBJECT_ID = docIds;
                        oMailHeader.OPERATION_ID = (int)CEnumerator.ModuleOperations.DOCUMENT;
                        oMailHeader.SUB_OPERATION_ID = (int)CEnumerator.ModuleSubOperations.DOCUMENT_CREATED;
                        // Two or more documents use the Grouped content type, so one mail covers
                        // them all.
                        oMailHeader.CONTENT_TYPE = (int)CEnumerator.MessageType.Grouped;
                        cMail.GetDefaultMail(oMailHeader, ref sSubject, ref sMessage);

                    }
                    else if (eDocModificationType == CEnumerator.Document.ModificationType.Deprecated)
                    {
                        // Grouped counterpart of the Deprecated case.
                        oMailHeader = new MailHeader();
                        oMailHeader.OBJECT_ID = docIds;
                        oMailHeader.OPERATION_ID = (int)CEnumerator.ModuleOperations.DOCUMENT;
                        oMailHeader.SUB_OPERATION_ID = (int)CEnumerator.ModuleSubOperations.DOCUMENT_DEPRECATED;
                        oMailHeader.CONTENT_TYPE = (int)CEnumerator.MessageType.Grouped;
                        cMail.GetDefaultMail(oMailHeader, ref sSubject, ref sMessage);

                    }
                    else if (eDocModificationType == CEnumerator.Document.ModificationType.Published)
                    {
                        // Grouped counterpart of the Published case.
                        oMailHeader = new MailHeader();
                        oMailHeader.OBJECT_ID = docIds;
                        oMailHeader.OPERATION_ID = (int)CEnumerator.ModuleOperations.DOCUMENT;
                        oMailHeader.SUB_OPERATION_ID = (int)CEnumerator.ModuleSubOperations.DOCUMENT_PUBLISHED;
                        oMailHeader.CONTENT_TYPE = (int)CEnumerator.MessageType.Grouped;
                        cMail.GetDefaultMail(oMailHeader, ref sSubject, ref sMessage);
                    }
                    else if (eDocModificationType == CEnumerator.Document.ModificationType.Revised)
                    {
                        // Grouped counterpart of the Revised case.
                        oMailHeader = new MailHeader();
                        oMailHeader.OBJECT_ID = docIds;
                        oMailHeader.OPERATION_ID = (int)CEnumerator.ModuleOperations.DOCUMENT;
                        oMailHeader.SUB_OPERATION_ID = (int)CEnumerator.ModuleSubOperations.DOCUMENT_REVISED;
                        oMailHeader.CONTENT_TYPE = (int)CEnumerator.MessageType.Grouped;
                        cMail.GetDefaultMail(oMailHeader, ref sSubject, ref sMessage);

                    }
                    else if (eDocModificationType == CEnumerator.Document.ModificationType.Updated)
                    {
                        // Grouped counterpart of the Updated case.
                        oMailHeader = new MailHeader();
                        oMailHeader.OBJECT_ID = docIds;
                        oMailHeader.OPERATION_ID = (int)CEnumerator.ModuleOperations.DOCUMENT;
                        oMailHeader.SUB_OPERATION_ID = (int)CEnumerator.ModuleSubOperations.DOCUMENT_UPDATED;
                        oMailHeader.CONTENT_TYPE = (int)CEnumerator.MessageType.Grouped;
                        cMail.GetDefaultMail(oMailHeader, ref sSubject, ref sMessage);

                    }

                }

                // Success is set even when no branch ran, so callers cannot tell an unmatched type
                // from a filled mail by the return code.
                eReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception e)
            {
                // Conversion and mail lookup errors are reported as message 1 with the exception
                // text.
                soErrorList = new List<string>();
                soErrorList.Add(e.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.BIZLOGIC,
                                                            1, soErrorList, 1));
            }
            finally
            {
                // Logs Exit whether the method succeeded or failed.
                cdDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                cdDiag = null;
                soErrorList = null;
            }
            return eReturnCode;
        }
    }
}
