/*
 * Builds an exchange request that sends a transmittal to other systems, then records and tracks it
 * locally. CreateXchangeRequest reads the sender's system id from configuration, loads the
 * transmittal and its related tables into one DataSet, writes that DataSet as JSON to a meta file
 * in a temp folder, and registers the file as a document. Receivers other than the sender are
 * filtered by their enrollment details. One XchangeInfo is built per remaining target, all sharing
 * a single file list, and the set is posted to the exchange service. Once the service accepts, the
 * exchange, its target systems and its files are inserted locally, each file is copied and
 * uploaded to a file share with its result written back, and the uploaded file details and request
 * statuses are posted to the service again. The transmittal's xchange status is updated at several
 * points, and the method returns Success, PartialSuccess when only some files uploaded, or Failure
 * at the first step that fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Wrench_DataContract.Document;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.WrenchXchange;
using Wrench_FileManager;
using Wrench_MessageBank;
using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_Utilities;
using static Wrench_Shared.CEnumerator.DBManager;
using static Wrench_Shared.CEnumerator.General;
using static Wrench_Shared.CEnumerator.ReceiveReport;
using static Wrench_Shared.CEnumerator.Transmittal.ShareoutMaster;
using static Wrench_Shared.CEnumerator.Utilities;
using static Wrench_Shared.CEnumerator.WMail;
using static Wrench_Shared.CEnumerator.WrenchXchange;
using CCommunication = Wrench_Utilities.CCommunication;
using Transmittal = Wrench_Shared.CEnumerator.Transmittal;
using DataRequest = Wrench_DataContract.Utilities.DataRequest;
using DataResponse = Wrench_DataContract.Utilities.DataResponse;

namespace PelvaNix
{
    public partial class CWrenchXchange
    {
        #region CreateXchangeRequest

        /// <summary>
        /// Returns Failure from every early exit, PartialSuccess when some but not all exchange
        /// files reached the file share, and Success otherwise. When isFromThread is true, the
        /// finally block also writes the collected message details through the analyser file
        /// mechanism and calls the exit handler, so a threaded caller gets a log entry whether or
        /// not the run succeeded.
        /// </summary>
        public CEnumerator.ReturnCode CreateXchangeRequest(XchangeDetail xchangeDetails, bool isFromThread = false)
        {
            // Starts as Failure so that every bare return below reports failure; only the closing
            // steps of the success path change it.
            var returnCode = CEnumerator.ReturnCode.Failure;
            // This manager is used for the Xchange/... endpoints, while the instance created with
            // the extra argument 1 further down carries the file manager, document and file share
            // calls.
            CWebAPIManager oWebAPIManager = new CWebAPIManager(ref moBaton);
            CDiagnostics oDiagnostics = new CDiagnostics(ref moBaton);
            CDBManager clsDBManager = new CDBManager(ref moBaton);
            ProcessResponse oResponse = null;
            ProcessResponse oTransmittedResponse = null;
            XchangeInfo xchangeRequest;
            DataSet mdsResult = new DataSet();
            XchangeInfoRequest xchangeReqest = null;
            List<string> lstMessage = null;
            List<string> lstSQL = new List<string>();
            DataSet mDsSQL = null;
            var sTransmittalRefNo = string.Empty;
            var sTransmittalDesc = string.Empty;
            int iReceiversCount;
            var lstSQLSSM = new List<string>();
            var toBeRemoved = new List<string>();
            var sSysId = string.Empty;
            DataSet mdsTransmittal = null;
            CTransmittal objTransmittal = null;
            List<CEnumerator.Transmittal.TransmittalProperties> enumTransProperties = null;
            List<XchangeFileInfo> xchangeFileInfo = new List<XchangeFileInfo>();
            XchangeFileInfo xchangeSingleFileInfo = null;
            // Holds the object type from the request; it drives the transmittal branch, the first
            // part of the xchange code and the object type of the logged message detail.
            int iTransmittalChecker = -1;
            String sPartitionKey = string.Empty;
            string sTempFilePath = string.Empty;
            CTools oTools = null;
            int xchangeID = 0;
            CFileManager oFileManager = new CFileManager(ref moBaton);
            CDocument oDocument = new CDocument(ref moBaton);
            bool mbIsSuccess = true;
            List<int> aIdArray = new List<int>();
            string sObjectTypeName = string.Empty;
            string sCreateXchangeRequest = string.Empty;
            DataSet mdsSchemaFetchDocumentFile = null;
            DataRow mdrFetchDocumentMainRow = null;
            string sMetaFilePath = string.Empty;
            string sMetaFileName = string.Empty;
            string sUploadFileURl = string.Empty;
            string sUploadedFileName = "";
            string sXchangeCode = string.Empty;
            bool bUploadSucessOrFail = false;
            XchangeFileRequest xchangeFileReqest = null;
            List<XchangeInfo> lstXchangeInfo = null;
            DataSet mdsSchemaCopyDocument = null;
            DataRow mdrCopyDocumentRow = null;
            DataSet oDataSetEnumerator = null;
            List<XchangeMoreInfo> oListOfXchangeMoreInfo = new List<XchangeMoreInfo>();
            Int32 aXchangeID = 0;
            List<CMessageDetail> poMsgDetailList = new List<CMessageDetail>();

            try
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Entry);
                objTransmittal = new CTransmittal(ref moBaton);
                // If validation does not return Success, the method exits with Failure before
                // anything is read or written, though the finally block still runs its diagnostics
                // exit and thread logging.
                if (ValidateCreateXchangeRequest(xchangeDetails) != CEnumerator.ReturnCode.Success)
                {
                    return returnCode;
                }
                
                // Fetch System id for the sender
                oTools = new CTools(ref moBaton);
                // The first row of the configuration result supplies SYSTEM_ID, which later forms
                // the xchange code, the request partition keys, the token and the upload folder
                // name; an empty result ends the method with Failure.
                mdsResult = clsDBManager.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_XCHANGE, (int)CEnumerator.WrenchXchange.ModSql.GetXchangeConfigData), false);
                if (mdsResult == null || mdsResult.Tables.Count == 0 || mdsResult.Tables[0].Rows.Count == 0)
                {
                    return returnCode;
                }

                sSysId = mdsResult.Tables[0].Rows[0]["SYSTEM_ID"].ToString();

                var sSenderName = mdsResult.Tables[0].Rows[0]["ORGANISATION_NAME"].ToString();

                xchangeReqest = new XchangeInfoRequest();
                xchangeRequest = new XchangeInfo();
                xchangeFileInfo = new List<XchangeFileInfo>();
                lstXchangeInfo = new List<XchangeInfo>();
                xchangeSingleFileInfo = new XchangeFileInfo();
                xchangeFileReqest = new XchangeFileRequest();
                oListOfXchangeMoreInfo = new List<XchangeMoreInfo>();
                iTransmittalChecker = xchangeDetails.OBJECT_TYPE;
                xchangeID = xchangeDetails.OBJECT_ID;

                // Update the xchange status of the transmittal
                lstSQL = new List<string>();
                lstSQLSSM = new List<string>();
                // Parameters are the object id, an empty xchange code and status 1, and the
                // statement runs at once, before the temp path, transmittal data or receivers are
                // checked, so this status is stored even when a later step fails.
                lstSQLSSM.Add(xchangeID.ToString());
                lstSQLSSM.Add(string.Empty);
                lstSQLSSM.Add(1.ToString());
                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_TRANSMITTAL, (int)CEnumerator.Transmittal.ModSql.UpdateXchangeStatus, lstSQLSSM));
                // The result of this call does not affect the return code.
                clsDBManager.ExecuteSQL(lstSQL);
                lstSQL = new List<string>();

                //Gets the Message List for the transmittal and radar.
                if (xchangeDetails != null)
                {
                    sTempFilePath = string.Empty;
                    // The meta file is named after the object id, so object 120 produces
                    // "120-meta.txt" in the temp folder.
                    sMetaFileName = xchangeID + "-meta.txt";
                    
                    //get temp directory path from configuration
                    var _Paramsdtemp = new DataRequest();
                    _Paramsdtemp.Token = moBaton.msToken;
                    var oTempDirectoryPath = new CWebAPIManager(1, ref moBaton);
                    // The temp path is read from the first value of the first TEMP_PATH row, and
                    // only when the first process detail reports status 1; otherwise sTempFilePath
                    // stays empty and the next check returns Failure.
                    var responseGetTransmittalDirectoryPath = oTempDirectoryPath.Post<DataRequest, DataResponse>("FileManager/GetTempFilePath", _Paramsdtemp);

                    if (responseGetTransmittalDirectoryPath != null && responseGetTransmittalDirectoryPath.ProcessDetails.Count > 0 && responseGetTransmittalDirectoryPath.ProcessDetails[0].ProcessStatus == 1)
                    {
                        var _DirectoryPath = responseGetTransmittalDirectoryPath.DataList["TEMP_PATH"];
                        sTempFilePath = _DirectoryPath[0][0].Value;
                    }
                    if (sTempFilePath.Length == 0)
                    {
                        return returnCode;
                    }
                    // Fetch the data and prepare a JSON output
                    // xchangeDetails contains the sender's System Id
                    if (iTransmittalChecker == (int)CEnumerator.ObjectType.Transmittal)
                    {
                        // Only this branch fills the JSON text and the list of targets; for any
                        // other object type an empty meta file is still written and registered,
                        // and the method then returns Failure because no target exists.
                        sObjectTypeName = "Transmittal";
                        lstSQLSSM = new List<string>();
                        lstSQL = new List<string>();
                        mDsSQL = new DataSet();
                        lstSQLSSM.Add(xchangeID.ToString());
                        // The parameter list is extended after this call, so this first query gets
                        // only the object id while the next one gets the object id followed by the
                        // sender's system id.
                        lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_XCHANGE, (int)CEnumerator.WrenchXchange.ModSql.GetRadarTransmittalQueryDtls, lstSQLSSM));
                        lstSQLSSM.Add(sSysId);
                        lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_XCHANGE, (int)CEnumerator.WrenchXchange.ModSql.GetRadarQueryXchngDtls, lstSQLSSM));

                        lstSQLSSM = new List<string>();
                        // A fresh parameter list gives the third query the normal transmittal
                        // type, the radar object type and the object id, in that order.
                        lstSQLSSM.Add(((int)CEnumerator.TransmittalType.Normal).ToString());
                        lstSQLSSM.Add(((int)CEnumerator.ObjectType.Radar).ToString());
                        lstSQLSSM.Add(xchangeID.ToString());
                        lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_XCHANGE, (int)CEnumerator.WrenchXchange.ModSql.GetTransmittalRadarDetails, lstSQLSSM));

                        lstSQLSSM = new List<string>();
                        lstSQLSSM.Add(xchangeID.ToString());

                        lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_XCHANGE, (int)CEnumerator.WrenchXchange.ModSql.RetrieveCustomRadarDetails, lstSQLSSM));

                        // All four queries are sent in one call, and the tables are later read by
                        // position: 0 for reference number and description, 1 for receiver system
                        // ids, 2 for the custom mapping and 3 for the object link data.
                        mDsSQL = clsDBManager.GetData(lstSQL, false);

                        // Only the first table is checked for rows, so a transmittal with no
                        // header row is reported with message 91 of the transmittal module and the
                        // method fails.
                        if (mDsSQL == null || mDsSQL.Tables.Count <= 0 || mDsSQL.Tables[0].Rows.Count <= 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_TRANSMITTAL, 91, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            return returnCode;
                        }

                        //retrive transmittal details
                        enumTransProperties = new List<CEnumerator.Transmittal.TransmittalProperties>();
                        enumTransProperties.Add(CEnumerator.Transmittal.TransmittalProperties.MainData);
                        enumTransProperties.Add(CEnumerator.Transmittal.TransmittalProperties.Attachments);
                        enumTransProperties.Add(CEnumerator.Transmittal.TransmittalProperties.Receivers);
                        enumTransProperties.Add(CEnumerator.Transmittal.TransmittalProperties.ExternalLinks);
                        enumTransProperties.Add(CEnumerator.Transmittal.TransmittalProperties.Sender);
                        enumTransProperties.Add(CEnumerator.Transmittal.TransmittalProperties.CopyDocument);

                        mdsTransmittal = new DataSet();
                        // The requested properties decide which related tables
                        // GetTransmittalDetails puts into mdsTransmittal; the checks further down
                        // look up tables such as DISTRIBUTION_OPTION_FILES, REPORT_DETAILS and
                        // USER_INFO by name.
                        objTransmittal.GetTransmittalDetails(xchangeID, ref mdsTransmittal, enumTransProperties, false);

                        if (mdsTransmittal == null || mdsTransmittal.Tables.Count == 0)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_TRANSMITTAL, 91, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            return returnCode;
                        }

                        if (mDsSQL.Tables.Count > 2)
                        {
                            // Adding an empty named table and merging into it copies both the
                            // schema and the rows of the result table, because Merge adds missing
                            // columns by default.
                            mdsTransmittal.Tables.Add("CUSTOM_MAPPING");
                            mdsTransmittal.Tables["CUSTOM_MAPPING"].Merge(mDsSQL.Tables[2]);
                            mdsTransmittal.AcceptChanges();
                        }

                        toBeRemoved = new List<string>();

                        sTransmittalRefNo = mDsSQL.Tables[0].Rows[0]["TRANS_REF_NO"].ToString();
                        sTransmittalDesc = mDsSQL.Tables[0].Rows[0]["TRANS_DESC"].ToString();

                        // This collects distinct receiver systems other than the sender. The loop
                        // below then checks each of them.
                        var lstReceiverIds = (from x in mDsSQL.Tables[1].AsEnumerable()
                                           where x.Field<String>("SYSTEM_ID") != sSysId
                                           select x.Field<string>("SYSTEM_ID")).Distinct().ToList();
                        iReceiversCount = lstReceiverIds.Count;
                        // A receiver becomes a target only when its enrollment lookup returns an
                        // XchangeEnrollments list whose first row has the value 2 in its second
                        // field. For example, with receivers SYS2 and SYS3 where SYS2 reports 2
                        // and SYS3 reports 1, only SYS2 is added to toBeRemoved, and that list is
                        // the set of targets used from here on.
                        for (var j = 0; j < iReceiversCount; j++)
                        {
                            var resultDataSet = GetWrenchXchangeEnrollmentDetails(lstReceiverIds[j]);
                            if (resultDataSet != null && resultDataSet.DataList != null && resultDataSet.DataList.Count > 0)
                            {
                                if (resultDataSet.DataList.ContainsKey("XchangeEnrollments"))
                                {
                                    if (resultDataSet.DataList["XchangeEnrollments"].Count > 0)
                                    {
                                        var xchangeEnrollmentsList = resultDataSet.DataList["XchangeEnrollments"];
                                        // Convert.ToInt64 throws on a non-numeric value, and the
                                        // catch block then records that exception as the method's
                                        // error.
                                        if (Convert.ToInt64(xchangeEnrollmentsList[0][1].Value) == 2)
                                        {
                                            toBeRemoved.Add(lstReceiverIds[j]);
                                        }
                                    }
                                }
                            }
                        }

                        /* to capture data for xchange object link.*/
                        if (mDsSQL.Tables.Count > 3)
                        {
                            mDsSQL.Tables[3].TableName = "XCHANGE_OBJECT_LINK";
                            // A copy is added because a DataTable can belong to only one DataSet;
                            // adding the original table, which still belongs to mDsSQL, would
                            // throw.
                            DataTable dt = mDsSQL.Tables["XCHANGE_OBJECT_LINK"].Copy();
                            mdsTransmittal.Tables.Add(dt);
                            mdsTransmittal.AcceptChanges();
                        }

                        if (mdsTransmittal == null || mdsTransmittal.Tables.Count <= 1 || !mdsTransmittal.Tables.Contains("DISTRIBUTION_OPTION_FILES")
                            || !mdsTransmittal.Tables.Contains("REPORT_DETAILS") || mdsTransmittal.Tables["REPORT_DETAILS"].Rows.Count <= 0)
                        {
                            // do nothing
                        }
                        else
                        {
                            // Checks whether the report file named in the first REPORT_DETAILS row
                            // already appears in the distribution files. If it does not, a row is
                            // added with the issuance file document type, the report's original
                            // file name as REMARKS and IS_CHECKED set to 1, so that the
                            // copy-documents step, which selects checked rows, sends the report
                            // file too.
                            var filesCount = mdsTransmittal.Tables["DISTRIBUTION_OPTION_FILES"].Select("FILE_ID=" + mdsTransmittal.Tables["REPORT_DETAILS"].Rows[0]["FILE_ID"].ToString()).Count();
                            if (filesCount == 0)
                            {
                                DataRow dr = null;
                                dr = mdsTransmittal.Tables["DISTRIBUTION_OPTION_FILES"].NewRow();
                                dr["FILE_ID"] = mdsTransmittal.Tables["REPORT_DETAILS"].Rows[0]["FILE_ID"].ToString();
                                dr["DOC_TYPE"] = (int)CEnumerator.DocumentType.ISSUANCE_FILE;
                                dr["REMARKS"] = mdsTransmittal.Tables["REPORT_DETAILS"].Rows[0]["ORIGINAL_F_NAME"].ToString();
                                dr["IS_CHECKED"] = 1;
                                mdsTransmittal.Tables["DISTRIBUTION_OPTION_FILES"].Rows.Add(dr);
                                dr = null;
                            }
                        }

                        // Serialize the transmittal to JSON
                        sMetaFilePath = oTools.DataSetToJson(mdsTransmittal);
                    }

                    // The JSON is written to the temp folder and then registered through
                    // ManageFile with a single INPUT_MAIN row marked as an unencrypted xchange
                    // file; if registration reports Failure the method stops.
                    sUploadFileURl = Path.Combine(sTempFilePath, sMetaFileName);
                    oFileManager.WriteAllText(sUploadFileURl, sMetaFilePath);
                    mdsSchemaFetchDocumentFile = new DataSet();
                    mdsSchemaFetchDocumentFile = oDocument.GetSchemaManageFile();
                    mdrFetchDocumentMainRow = mdsSchemaFetchDocumentFile.Tables["INPUT_MAIN"].NewRow();
                    mdrFetchDocumentMainRow["PROCESS_ID"] = 1;
                    mdrFetchDocumentMainRow["FILE_NAME"] = sMetaFileName;            
                    mdrFetchDocumentMainRow["FILE_URL"] = sUploadFileURl;
                    mdrFetchDocumentMainRow["SOURCE_LOCATION"] = sUploadFileURl;
                    mdrFetchDocumentMainRow["IS_ENCRYPTED"] = 0;
                    mdrFetchDocumentMainRow["DOC_TYPE"] = (int)CEnumerator.DocumentType.XCHANGE_FILE;
                    mdsSchemaFetchDocumentFile.Tables["INPUT_MAIN"].Rows.Add(mdrFetchDocumentMainRow);

                    if (oDocument.ManageFile(ref mdsSchemaFetchDocumentFile) == CEnumerator.ReturnCode.Failure)
                    {
                        return returnCode;
                    }

                    // The xchange code joins object type, object id and sender system id with
                    // hyphens, so an object type value of 7, id 120 and system SYS1 give
                    // "7-120-SYS1". The code serves as the partition key of every file entry and
                    // as the row key of every request.
                    sXchangeCode = iTransmittalChecker + "-" + xchangeID + "-" + sSysId;

                    sPartitionKey = sXchangeCode.ToString();
                    xchangeSingleFileInfo.fileName = sMetaFileName;
                    // The row key is read from the FILE_ID column of the first INPUT_MAIN row
                    // after ManageFile has run on the DataSet passed by ref, so the meta file is
                    // identified by the document id that registration placed there.
                    xchangeSingleFileInfo.rowKey = mdsSchemaFetchDocumentFile.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString();
                    xchangeSingleFileInfo.status = (int)CEnumerator.AttachmentStatus.TEMP_UPLOADED;
                    xchangeSingleFileInfo.partitionKey = sPartitionKey;
                    xchangeSingleFileInfo.fileType = (int)CEnumerator.DocumentType.XCHANGE_FILE;
                    xchangeSingleFileInfo.timestamp = Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.Days, false));
                    xchangeSingleFileInfo.eTag = string.Empty;
                    xchangeSingleFileInfo.fileURL = string.Empty;
                    // The meta file is always the first entry of xchangeFileInfo, ahead of any
                    // attachments added below.
                    xchangeFileInfo.Add(xchangeSingleFileInfo);

                    #region Copy Documents
                    // add the documents to be sent with the xchange to the xchange file info
                    if (toBeRemoved != null && toBeRemoved.Count > 0)
                    {
                        if (mdsTransmittal != null
                            && mdsTransmittal.Tables.Count > 1
                            && mdsTransmittal.Tables["DISTRIBUTION_OPTION_FILES"].Rows.Count > 0)
                        {

                            DataRow[] dtRow = null;
                            mdrCopyDocumentRow = null;
                            mdsSchemaCopyDocument = new DataSet();
                            mdsSchemaCopyDocument = oDocument.GetSchemaCopyDocument();
                            // Only distribution files with IS_CHECKED equal to 1 are considered,
                            // which includes a report row added above.
                            aIdArray = (from x in mdsTransmittal.Tables["DISTRIBUTION_OPTION_FILES"].AsEnumerable()
                                        where x.Field<Int32>("IS_CHECKED") == 1
                                        select x.Field<Int32>("FILE_ID")).ToList();
                            for (int i = 0; i < aIdArray.Count; i++)
                            {
                                // Clear removes the rows from every table but keeps the schema, so
                                // each validation call sees exactly one INPUT_MAIN row for the
                                // current file.
                                mdsSchemaCopyDocument.Clear();
                                mdrCopyDocumentRow = mdsSchemaCopyDocument.Tables["INPUT_MAIN"].NewRow();
                                mdrCopyDocumentRow["PROCESS_ID"] = 1;
                                mdrCopyDocumentRow["FILE_ID"] = aIdArray[i];
                                mdsSchemaCopyDocument.Tables["INPUT_MAIN"].Rows.Add(mdrCopyDocumentRow);

                                // A file is left out only when validation succeeds, the result has
                                // a CAN_COPY column, and its first row's value is not "1". In
                                // every other case, including a failed validation or a missing
                                // CAN_COPY column, the file is added to the exchange list.
                                if (oDocument.ValidateCopyDocument(mdsSchemaCopyDocument) == CEnumerator.ReturnCode.Success
                                && mdsSchemaCopyDocument.Tables["INPUT_MAIN"].Columns.Contains("CAN_COPY")
                                && mdsSchemaCopyDocument.Tables["INPUT_MAIN"].Rows[0]["CAN_COPY"].ToString() != "1"
                                )
                                {
                                }
                                else
                                {
                                    xchangeSingleFileInfo = new XchangeFileInfo();
                                    // The first distribution row with this FILE_ID supplies the
                                    // file name (REMARKS) and the document type used as fileType.
                                    dtRow = mdsTransmittal.Tables["DISTRIBUTION_OPTION_FILES"].Select("FILE_ID=" + aIdArray[i].ToString());
                                    var olocalID = aIdArray[i].ToString() + "_" + dtRow[0]["REMARKS"].ToString();
                                    xchangeSingleFileInfo.fileName = dtRow[0]["REMARKS"].ToString();
                                    xchangeSingleFileInfo.rowKey = aIdArray[i].ToString();
                                    xchangeSingleFileInfo.status = (int)CEnumerator.AttachmentStatus.TEMP_UPLOADED;
                                    xchangeSingleFileInfo.partitionKey = sPartitionKey;
                                    xchangeSingleFileInfo.fileType = Convert.ToInt32(dtRow[0]["DOC_TYPE"].ToString());
                                    xchangeSingleFileInfo.timestamp = Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.Days, false));
                                    xchangeSingleFileInfo.eTag = string.Empty;
                                    xchangeSingleFileInfo.fileURL = string.Empty;
                                    xchangeFileInfo.Add(xchangeSingleFileInfo);
                                }
                            }
                        }
                        #endregion

                        lstXchangeInfo = new List<XchangeInfo>();
                        // One request is built per target. Its partition key is sender and target
                        // joined by a hyphen, for example "SYS1-SYS2", while its row key is the
                        // shared xchange code.
                        for (int i = 0; i < toBeRemoved.Count; i++)
                        {
                            xchangeRequest = new XchangeInfo();
                            sCreateXchangeRequest = sSysId + "-" + toBeRemoved[i].ToString();
                            xchangeRequest.createdBy = moBaton.msLoginName;
                            xchangeRequest.createdOn = new DateTime?(Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.Days, false)));
                            xchangeRequest.sourceSystemId = sSysId.ToString();
                            xchangeRequest.targetSystemId = toBeRemoved[i].ToString();
                            xchangeRequest.objectId = xchangeDetails.OBJECT_ID;
                            xchangeRequest.objectType = iTransmittalChecker;
                            xchangeRequest.objectTypeName = sObjectTypeName;
                            xchangeRequest.objectRefNo = sTransmittalRefNo;
                            xchangeRequest.objectDescription = sTransmittalDesc;
                            xchangeRequest.partitionKey = sCreateXchangeRequest;
                            xchangeRequest.timestamp = Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.Days, false));
                            xchangeRequest.eTag = string.Empty;
                            xchangeRequest.rowKey = sXchangeCode;
                            xchangeRequest.status = (int)CEnumerator.WrenchXchange.XchangeStatus.INITIATED;

                            if (xchangeFileInfo != null && xchangeFileInfo.Count > 0)
                            {
                                // Every request gets the same xchangeFileInfo list object, so the
                                // later changes to fileURL and status on its entries apply to all
                                // requests at once.
                                xchangeRequest.xchangeFileInfo = xchangeFileInfo;
                            }

                            xchangeRequest.xchangeMoreInfo = new List<XchangeMoreInfo>();
                            oListOfXchangeMoreInfo = new List<XchangeMoreInfo>();

                            /* To get USER Information*/
                            if (mdsTransmittal.Tables.Contains("USER_INFO") && mdsTransmittal.Tables["USER_INFO"].Rows.Count > 0)
                            {

                                // Each recipient category is filtered by its TO_CC_DL value and
                                // made distinct. Rows whose TO_CC_DL is null match no category,
                                // and a user listed under two categories yields two entries with
                                // different prefixes.
                                var toCC = (from row in mdsTransmittal.Tables["USER_INFO"].AsEnumerable()
                                            where row.Field<int?>("TO_CC_DL") == 0
                                            select row.Field<string>("USER_ID")).Distinct().ToList();
                                // The more-info list is rebuilt per target, so each request
                                // carries only the entries built for its own target.
                                XchangeMoreInfo oMoreInfo;
                                if (toCC != null && toCC.Count() > 0)
                                {
                                    for (int cntr = 0; cntr < toCC.Count(); cntr++)
                                    {
                                        oMoreInfo = new XchangeMoreInfo();
                                        // The row key combines a category prefix, the user id and
                                        // the target, so user u42 sent to SYS2 gives "1-u42-SYS2".
                                        // The prefix is not the TO_CC_DL value: TO_CC_DL 1 uses
                                        // prefix 2, 3 uses prefix 3 and 2 uses prefix 4.
                                        oMoreInfo.rowKey = 1 + "-" + toCC[cntr] + "-" + toBeRemoved[i].ToString();
                                        oMoreInfo.ObjectMoreInfo = toCC[cntr];
                                        oMoreInfo.TargetSystemId = toBeRemoved[i].ToString();
                                        oMoreInfo.partitionKey = sPartitionKey;
                                        oMoreInfo.ObjectMoreInfoType = (int)CEnumerator.WrenchXchangeMoreInfoType.USER_ID;
                                        oListOfXchangeMoreInfo.Add(oMoreInfo);
                                    }
                                }

                                var toDL = (from row in mdsTransmittal.Tables["USER_INFO"].AsEnumerable()
                                            where row.Field<int?>("TO_CC_DL") == 1
                                            select row.Field<string>("USER_ID")).Distinct().ToList();
                                if (toDL != null && toDL.Count() > 0)
                                {
                                    for (int cntr = 0; cntr < toDL.Count(); cntr++)
                                    {
                                        oMoreInfo = new XchangeMoreInfo();
                                        oMoreInfo.rowKey = 2 + "-" + toDL[cntr] + "-" + toBeRemoved[i].ToString();
                                        oMoreInfo.ObjectMoreInfo = toDL[cntr];
                                        oMoreInfo.TargetSystemId = toBeRemoved[i].ToString();
                                        oMoreInfo.partitionKey = sPartitionKey;
                                        oMoreInfo.ObjectMoreInfoType = (int)CEnumerator.WrenchXchangeMoreInfoType.DL_ID;
                                        oListOfXchangeMoreInfo.Add(oMoreInfo);
                                    }
                                }

                                var toEAddress = (from row in mdsTransmittal.Tables["USER_INFO"].AsEnumerable()
                                                  where row.Field<int?>("TO_CC_DL") == 3
                                                  select row.Field<string>("USER_ID")).Distinct().ToList();
                                if (toEAddress != null && toEAddress.Count() > 0)
                                {
                                    for (int cntr = 0; cntr < toEAddress.Count(); cntr++)
                                    {
                                        oMoreInfo = new XchangeMoreInfo();
                                        oMoreInfo.rowKey = 3 + "-" + toEAddress[cntr] + "-" + toBeRemoved[i].ToString();
                                        oMoreInfo.ObjectMoreInfo = toEAddress[cntr];
                                        oMoreInfo.TargetSystemId = toBeRemoved[i].ToString();
                                        oMoreInfo.partitionKey = sPartitionKey;
                                        oMoreInfo.ObjectMoreInfoType = (int)CEnumerator.WrenchXchangeMoreInfoType.EMAIL_ADDRESS;
                                        oListOfXchangeMoreInfo.Add(oMoreInfo);
                                    }
                                }

                                var toUserGroup = (from row in mdsTransmittal.Tables["USER_INFO"].AsEnumerable()
                                                   where row.Field<int?>("TO_CC_DL") == 2
                                                   select row.Field<string>("USER_ID")).Distinct().ToList();
                                if (toUserGroup != null && toUserGroup.Count() > 0)
                                {
                                    for (int cntr = 0; cntr < toUserGroup.Count(); cntr++)
                                    {
                                        oMoreInfo = new XchangeMoreInfo();
                                        oMoreInfo.rowKey = 4 + "-" + toUserGroup[cntr] + "-" + toBeRemoved[i].ToString();
                                        oMoreInfo.ObjectMoreInfo = toUserGroup[cntr];
                                        oMoreInfo.TargetSystemId = toBeRemoved[i].ToString();
                                        oMoreInfo.partitionKey = sPartitionKey;
                                        oMoreInfo.ObjectMoreInfoType = (int)CEnumerator.WrenchXchangeMoreInfoType.USER_GROUP;
                                        oListOfXchangeMoreInfo.Add(oMoreInfo);
                                    }
                                }
                            }

                            xchangeRequest.xchangeMoreInfo.AddRange(oListOfXchangeMoreInfo);
                            lstXchangeInfo.Add(xchangeRequest);
                        }

                        // The token is generated from the sender system id with the sender origin,
                        // and the same call is repeated before each later service post rather than
                        // reused.
                        xchangeReqest = new XchangeInfoRequest()
                        {
                            token = GenerateToken(sSysId, (int)CEnumerator.WrenchXchange.XchangeRequestOrigin.SENDER),
                            xchangeInfo = lstXchangeInfo
                        };

                        if (xchangeReqest != null && xchangeReqest.xchangeInfo != null && xchangeReqest.xchangeInfo.Count > 0)
                        {
                            oResponse = oWebAPIManager.Post<XchangeInfoRequest, ProcessResponse>("Xchange/CreateXchangeRequest", xchangeReqest);
                        }

                        // The service counts as having accepted only when the first process detail
                        // reports status 1. Any other response, including null, ends the method
                        // with Failure and nothing about the exchange is stored locally.
                        if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0 && oResponse.ProcessDetails[0].ProcessStatus == 1)
                        {
                            /* To capture Xchange Request details in database with status 0(No respone received)*/
                            lstSQL = new List<string>();
                            oDataSetEnumerator = new DataSet();
                            // A new local exchange id is drawn here and used to link the header
                            // row, one system row per target with status 0, and one file row per
                            // entry in xchangeFileInfo.
                            aXchangeID = GetNextId(CEnumerator.WrenchXchange.Identifiers.XCHANGE_ID);
                            CSQLManager.MakeParm(ref oDataSetEnumerator, "XCHANGE_ID", CEnumerator.DBManager.DataTypes.Number, aXchangeID.ToString(), CEnumerator.DBManager.DBOperators.None);
                            CSQLManager.MakeParm(ref oDataSetEnumerator, "XCHANGE_CODE", CEnumerator.DBManager.DataTypes.String, sXchangeCode, CEnumerator.DBManager.DBOperators.None);
                            CSQLManager.MakeParm(ref oDataSetEnumerator, "OBJECT_ID", CEnumerator.DBManager.DataTypes.Number, xchangeID.ToString(), CEnumerator.DBManager.DBOperators.None);
                            CSQLManager.MakeParm(ref oDataSetEnumerator, "OBJECT_TYPE", CEnumerator.DBManager.DataTypes.Number, iTransmittalChecker.ToString(), CEnumerator.DBManager.DBOperators.None);
                            CSQLManager.MakeParm(ref oDataSetEnumerator, "CREATED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Days, false), CEnumerator.DBManager.DBOperators.None);
                            CSQLManager.MakeParm(ref oDataSetEnumerator, "CREATED_BY", CEnumerator.DBManager.DataTypes.Number, moBaton.iUserId.ToString(), CEnumerator.DBManager.DBOperators.None);
                            lstSQL.Add(CSQLManager.GetSQL("WRENCH_XCHANGE_INFO", oDataSetEnumerator));
                            // For example, two targets and three files queue 1 header, 2 system
                            // and 3 file inserts plus the status update below, seven statements
                            // sent in a single ExecuteSQL call.
                            for (int j = 0; j < toBeRemoved.Count; j++)
                            {
                                oDataSetEnumerator = new DataSet();
                                CSQLManager.MakeParm(ref oDataSetEnumerator, "XCHANGE_ID", CEnumerator.DBManager.DataTypes.Number, aXchangeID.ToString(), CEnumerator.DBManager.DBOperators.None);
                                CSQLManager.MakeParm(ref oDataSetEnumerator, "SYSTEM_ID", CEnumerator.DBManager.DataTypes.String, toBeRemoved[j].ToString(), CEnumerator.DBManager.DBOperators.None);
                                CSQLManager.MakeParm(ref oDataSetEnumerator, "STATUS", CEnumerator.DBManager.DataTypes.Number, 0.ToString(), CEnumerator.DBManager.DBOperators.None);
                                CSQLManager.MakeParm(ref oDataSetEnumerator, "XCHANGED_ON", CEnumerator.DBManager.DataTypes.Date, oTools.GetDate(CEnumerator.TimeAccuracy.Days, false), CEnumerator.DBManager.DBOperators.None);
                                lstSQL.Add(CSQLManager.GetSQL("WRENCH_XCHANGE_SYSTEMS", oDataSetEnumerator));
                            }

                            for (int j = 0; j < xchangeFileInfo.Count; j++)
                            {
                                oDataSetEnumerator = new DataSet();
                                CSQLManager.MakeParm(ref oDataSetEnumerator, "XCHANGE_ID", CEnumerator.DBManager.DataTypes.Number, aXchangeID.ToString(), CEnumerator.DBManager.DBOperators.None);
                                // The file id comes from the entry's row key, which is the
                                // registered meta file id for the first entry and the distribution
                                // FILE_ID for attachments.
                                CSQLManager.MakeParm(ref oDataSetEnumerator, "FILE_ID", CEnumerator.DBManager.DataTypes.Number, xchangeFileInfo[j].rowKey.ToString(), CEnumerator.DBManager.DBOperators.None);
                                CSQLManager.MakeParm(ref oDataSetEnumerator, "FILE_TYPE", CEnumerator.DBManager.DataTypes.Number, xchangeFileInfo[j].fileType.ToString(), CEnumerator.DBManager.DBOperators.None);
                                CSQLManager.MakeParm(ref oDataSetEnumerator, "STATUS", CEnumerator.DBManager.DataTypes.Number, ((int)CEnumerator.AttachmentStatus.TEMP_UPLOADED).ToString(), CEnumerator.DBManager.DBOperators.None);
                                CSQLManager.MakeParm(ref oDataSetEnumerator, "FILE_NAME", CEnumerator.DBManager.DataTypes.String, xchangeFileInfo[j].fileName, CEnumerator.DBManager.DBOperators.None);
                                lstSQL.Add(CSQLManager.GetSQL("WRENCH_XCHANGE_FILE_INFO", oDataSetEnumerator));
                            }

                            // update transmittal xchange status
                            lstSQLSSM = new List<string>();
                            lstSQLSSM.Add(xchangeID.ToString());
                            lstSQLSSM.Add(sXchangeCode.ToString());
                            // This status update also stores the xchange code, replacing the empty
                            // code written at the start.
                            lstSQLSSM.Add(4.ToString());
                            lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_TRANSMITTAL, (int)CEnumerator.Transmittal.ModSql.UpdateXchangeStatus, lstSQLSSM));

                            if (lstSQL.Count > 0)
                            {
                                // If the batch fails the method returns Failure before any file is
                                // copied or uploaded.
                                if (clsDBManager.ExecuteSQL(lstSQL) == CEnumerator.ReturnCode.Failure)
                                {
                                    return returnCode;
                                }

                                // Copy the files to the folder created for the xchange and upload them to the file share
                                for (int i = 0; i < xchangeFileInfo.Count; i++)
                                {
                                    sUploadFileURl = string.Empty;
                                    // Both flags and the URL are reset for each file so that a
                                    // result from the previous iteration cannot carry over.
                                    bUploadSucessOrFail = false;
                                    CopyRequest copyRequest = new CopyRequest();
                                    CopyFile copyFile = new CopyFile();
                                    List<CopyFile> lstCopyFiles = new List<CopyFile>();
                                    copyFile.PROCESS_ID = 1;
                                    copyFile.FILE_ID = Convert.ToInt32(xchangeFileInfo[i].rowKey);
                                    lstCopyFiles.Add(copyFile);
                                    copyRequest = new CopyRequest()
                                    {
                                        Token = moBaton.msToken,
                                        copyFile = lstCopyFiles
                                    };
                                    oTransmittedResponse = new ProcessResponse();
                                    responseGetTransmittalDirectoryPath = new DataResponse();
                                    _Paramsdtemp = new DataRequest();
                                    // The copy response's first ObjectInfo value is reduced to its
                                    // file name and joined with the temp folder, giving the local
                                    // path that the upload step reads from.
                                    oTransmittedResponse = oTempDirectoryPath.Post<CopyRequest, ProcessResponse>("Document/CopyDocument", copyRequest);
                                    if (oTransmittedResponse != null && oTransmittedResponse.ProcessDetails.Count > 0 && oTransmittedResponse.ProcessDetails[0].ProcessStatus == 1)
                                    {
                                        mbIsSuccess = true;
                                        sUploadFileURl = Path.Combine(sTempFilePath, Path.GetFileName(oTransmittedResponse.ObjectInfo[0].Info));

                                    }
                                    else
                                    {
                                        mbIsSuccess = false;
                                    }


                                    // update xchange file info to table
                                    lstSQL = new List<string>();
                                    // A file gets an upload attempt only when its copy succeeded;
                                    // when the copy failed bUploadSucessOrFail stays false and the
                                    // file is recorded as failed.
                                    sUploadedFileName = string.Empty;
                                    if (mbIsSuccess == true)
                                    {
                                        UploadRequest oUploadRequest = new UploadRequest();
                                        UploadDetail oUploadDetail = new UploadDetail();
                                        List<UploadDetail> oLstUploadRequest = new List<UploadDetail>();
                                        oUploadDetail.FILE_NAME = Path.GetFileName(sUploadFileURl);
                                        oUploadDetail.FILE_PATH = sUploadFileURl;
                                        oUploadDetail.FOLDER_NAME = sSysId;
                                        oUploadDetail.PROCESS_ID = 1;
                                        oLstUploadRequest.Add(oUploadDetail);
                                        oUploadRequest = new UploadRequest()
                                        {
                                            Token = moBaton.msToken,
                                            uploadDetail = oLstUploadRequest
                                        };
                                        // Files go into a folder named after the sender system id.
                                        // On success the returned name becomes the entry's fileURL
                                        // and its status becomes UPLOADED on the shared list,
                                        // which drives the later filtering by fileURL.
                                        oTransmittedResponse = oTempDirectoryPath.Post<UploadRequest, ProcessResponse>("WrenchXchange/UploadToFileShare", oUploadRequest);
                                        if (oTransmittedResponse != null && oTransmittedResponse.ProcessDetails.Count > 0 && oTransmittedResponse.ProcessDetails[0].ProcessStatus == 1)
                                        {

                                            sUploadedFileName = oTransmittedResponse.ObjectInfo[0].Info;
                                            xchangeFileInfo[i].fileURL = sUploadedFileName;
                                            xchangeFileInfo[i].status = (int)CEnumerator.AttachmentStatus.UPLOADED;
                                            bUploadSucessOrFail = true;
                                        }
                                        else
                                        {
                                            bUploadSucessOrFail = false;
                                        }
                                    }
                                    if (bUploadSucessOrFail)
                                    {
                                        lstSQLSSM = new List<string>();
                                        // The update parameters are, in order, the uploaded name,
                                        // the attachment status, a remark, the exchange id and the
                                        // file id; the failure branch passes an empty name, FAILED
                                        // and the remark "Upload Failed".
                                        lstSQLSSM.Add(sUploadedFileName);
                                        lstSQLSSM.Add(((int)CEnumerator.AttachmentStatus.UPLOADED).ToString());
                                        lstSQLSSM.Add(string.Empty);
                                        lstSQLSSM.Add(aXchangeID.ToString());
                                        lstSQLSSM.Add(xchangeFileInfo[i].rowKey.ToString());
                                    }
                                    else
                                    {
                                        sUploadedFileName = string.Empty;
                                        lstSQLSSM = new List<string>();
                                        lstSQLSSM.Add(sUploadedFileName);
                                        lstSQLSSM.Add(((int)CEnumerator.AttachmentStatus.FAILED).ToString());
                                        lstSQLSSM.Add("Upload Failed");
                                        lstSQLSSM.Add(aXchangeID.ToString());
                                        lstSQLSSM.Add(xchangeFileInfo[i].rowKey.ToString());
                                    }
                                    lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_XCHANGE, (int)CEnumerator.WrenchXchange.ModSql.UpdateXchangeFileInfo, lstSQLSSM));

                                    // Each file's row is written as soon as it is processed, and a
                                    // failed write returns Failure at once, leaving any later
                                    // files neither copied nor recorded.
                                    if (clsDBManager.ExecuteSQL(lstSQL) == CEnumerator.ReturnCode.Failure)
                                    {
                                        return returnCode;
                                    }

                                }

                                // Update xchange file details on the xchange service
                                if (xchangeFileInfo != null && xchangeFileInfo.Where(x => x.fileURL.Length > 0).ToList().Count > 0)
                                {
                                    var sFullFilePath = Path.Combine(new String[] { AppDomain.CurrentDomain.BaseDirectory });
                                    xchangeFileReqest.Token = GenerateToken(sSysId, (int)CEnumerator.WrenchXchange.XchangeRequestOrigin.SENDER);
                                    xchangeFileReqest.xchangeFileInfo = xchangeFileInfo.Where(x => x.fileURL.Length > 0).ToList();
                                    oResponse = oWebAPIManager.Post<XchangeFileRequest, ProcessResponse>("Xchange/UpdateXchangeFileDetails", xchangeFileReqest);

                                    // A rejected file-details update returns Failure even though
                                    // the files are already on the share and recorded locally.
                                    if (oResponse != null && oResponse.ProcessDetails != null && oResponse.ProcessDetails.Count > 0 && oResponse.ProcessDetails[0].ProcessStatus == 1)
                                    {
                                        // Comparing the uploaded count with the total separates
                                        // the full case from the partial case. For example, a meta
                                        // file plus two attachments with two uploads gives 2
                                        // against 3, which takes the else branch.
                                        if (xchangeFileInfo.Where(x => x.fileURL.Length > 0).ToList().Count == xchangeFileInfo.Count)
                                        {
                                            if (iTransmittalChecker == (int)CEnumerator.ObjectType.Transmittal)
                                            {
                                                lstSQL = new List<string>();
                                                lstSQLSSM = new List<string>();
                                                lstSQLSSM.Add(xchangeID.ToString());
                                                lstSQLSSM.Add(sPartitionKey);
                                                // The full-upload case stores status 3 with the
                                                // partition key, which equals the xchange code; the
                                                // result of this call does not affect the return
                                                // code.
                                                lstSQLSSM.Add(3.ToString());
                                                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_TRANSMITTAL, (int)CEnumerator.Transmittal.ModSql.UpdateXchangeStatus, lstSQLSSM));
                                                clsDBManager.ExecuteSQL(lstSQL);
                                                lstSQL = new List<string>();
                                            }
                                            XchangeInfo xchangeInfo = new XchangeInfo();

                                            // Update the xchange requests with the searching files status
                                            if (lstXchangeInfo != null && lstXchangeInfo.Count > 0)
                                            {
                                                for (int i = 0; i < lstXchangeInfo.Count; i++)
                                                {
                                                    lstXchangeInfo[i].status = (int)CEnumerator.WrenchXchange.XchangeStatus.SEARCHING_FILES;
                                                    // The requests are re-sent with SEARCHING_FILES
                                                    // status and no file list, since file details were
                                                    // already posted separately; the response from this
                                                    // post does not change the return code.
                                                    lstXchangeInfo[i].xchangeFileInfo = null;
                                                }

                                                xchangeReqest = new XchangeInfoRequest()
                                                {
                                                    token = GenerateToken(sSysId, (int)CEnumerator.WrenchXchange.XchangeRequestOrigin.SENDER),
                                                    xchangeInfo = lstXchangeInfo
                                                };
                                                if (xchangeReqest != null && xchangeReqest.xchangeInfo != null && xchangeReqest.xchangeInfo.Count > 0)
                                                    oResponse = oWebAPIManager.Post<XchangeInfoRequest, ProcessResponse>("Xchange/UpdateXchangeRequest", xchangeReqest);
                                            }
                                        }
                                        else
                                        {
                                            if (iTransmittalChecker == (int)CEnumerator.ObjectType.Transmittal)
                                            {
                                                lstSQL = new List<string>();
                                                lstSQLSSM = new List<string>();
                                                lstSQLSSM.Add(xchangeID.ToString());
                                                lstSQLSSM.Add(sPartitionKey);
                                                // The partial case stores status 5 with the
                                                // partition key instead of 3, and the request
                                                // statuses on the service are not updated.
                                                lstSQLSSM.Add(5.ToString());
                                                lstSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCH_TRANSMITTAL, (int)CEnumerator.Transmittal.ModSql.UpdateXchangeStatus, lstSQLSSM));
                                                clsDBManager.ExecuteSQL(lstSQL);
                                                lstSQL = new List<string>();
                                            }
                                            returnCode = CEnumerator.ReturnCode.PartialSuccess; // not every file was uploaded, reported as a warning
                                        }
                                    }
                                    else
                                    {
                                        return returnCode;
                                    }
                                }
                                else
                                {
                                    return returnCode;
                                }
                            }
                            else
                            {
                                return returnCode;
                            }
                        }
                        else
                        {
                            return returnCode;
                        }
                    }
                    else
                    {
                        return returnCode;
                    }

                }
                // Reaching this point means no early return was taken, so the result is Success
                // unless the partial-upload branch already set PartialSuccess.
                if (returnCode != CEnumerator.ReturnCode.PartialSuccess)
                {
                    returnCode = CEnumerator.ReturnCode.Success;
                }
                // This is the only place a message detail is added, so the thread log written in
                // the finally block has an entry only for runs that reached this point.
                poMsgDetailList.Add(new CMessageDetail() { ProcessId = moBaton.Messages.ProcessId, ObjectId = xchangeID, ObjectType = (CEnumerator.Objects)iTransmittalChecker, ObjectDesc = "CreateXchangeRequest", ProcessDesc = returnCode.ToString() });
            }
            catch (Exception bException)
            {
                // The exception text becomes a parameter of message 1 of the exchange module. The
                // method then returns returnCode as it stood, which is Failure unless the
                // exception came after it was changed.
                lstMessage = new List<string>();
                lstMessage.Add(bException.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCH_XCHANGE, 1, lstMessage, 1), "",
                    -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                oDiagnostics.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.Exit);
                // Because this runs in finally, the log write and exit handler run for threaded
                // calls even after early returns and exceptions, with an empty detail list in
                // those cases.
                if (isFromThread)
                {
                    oTools = new CTools(ref moBaton);
                    oTools.FileWriteMechanism("Xchange Request Analyser", "XchangeReqAnalyser", MethodBase.GetCurrentMethod().Name, poMsgDetailList);
                    var poEmailParamList = new List<string>();
                    oTools.ExitHandler(null, ref poEmailParamList, true);
                }
                clsDBManager = null;
                lstSQLSSM = null;
                mdsResult = null;
                mdsTransmittal = null;
                oDataSetEnumerator = null;
                mDsSQL = null;
                xchangeFileInfo = null;
                lstSQL = null;
                oTools = null;
                oDocument = null;
                mdsSchemaCopyDocument = null;
                mdrCopyDocumentRow = null;

            }

            return returnCode;
        }
        #endregion
    }
}
