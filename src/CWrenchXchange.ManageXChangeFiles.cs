/*
 * Copies the chosen files of one exchange record and uploads each copy to a file share. It records
 * the result for each file, then reports the uploaded files to an external exchange service and,
 * once every expected file is uploaded, the exchange status as well. ManageXChangeFiles first runs
 * ValidateManageXChangeFiles, then reads the exchange's object id and type, gets a temp folder
 * path from a web API, and reads the system id that names the upload folder. It handles the files
 * one at a time: copy through the API, upload the copy, then write that file's database row before
 * moving to the next file. Both methods share moBaton for the session token, database access and
 * error messages, and return Error as soon as any required step fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Wrench_MessageBank;
using Wrench_Utilities;

using Wrench_Shared;
using Wrench_SQLBank;
using Wrench_DataContract.Utilities;
using Wrench_DataContract.Document;
using Wrench_DataContract.Mail;
using Wrench_DataContract.WrenchXchange;
using System.Web.Services.Description;
using System.Web.UI.WebControls;
using System.Runtime;

namespace PelvaNix
{
    /// <summary>
    /// Business logic for actions in the Wrench_XChange screen
    /// </summary>
    public partial class CWrenchXchange
    {

        /// <summary>
        /// Manages xchange documents i.e. copies the selected documents and uploads them to the file share
        /// </summary>
        public CEnumerator.ReturnCode ManageXChangeFiles(XchangeFileManage xchangeFileManage)
        {
            // Starts as Error, so every early return and the catch path report failure. Only the
            // assignment at the end of the try block turns it into Success.
            CEnumerator.ReturnCode returnInt = CEnumerator.ReturnCode.Error;
            // The diagnostics and database helpers are built on the shared moBaton, so their
            // messages and connection state land in the same context as the caller's.
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CDBManager moDB = new CDBManager(ref moBaton);
            List<string> sMsg = null;
            DataSet oDs = null;
            string sSysId = string.Empty;
            List<string> sSQL = null;
            DataSet oRequestSet = null;
            int xchangeId = -1;
            int object_id = -1;
            int objectType = -1;
            string localBlob = string.Empty;
            CWebAPIManager oWebApiManager = null;
            string localFile = string.Empty;
            bool isSuccess = false;
            CopyRequest oCopyRequest = null;
            CopyFile oCopyFile = null;
            List<CopyFile> lstCopyFile = null;
            ProcessResponse response = null;
            bool bReponse = false;
            string fileURL = string.Empty;
            string PartitionKey = string.Empty;
            List<XchangeFileInfo> xchangeFileInfo = null;
            CTools oTools = null;
            DataSet ods = null;
            ProcessResponse processResponse = null;
            XchangeFileRequest oXchangeFileRequest = null;
            List<XchangeInfo> xchangeInfo = null;
            XchangeInfo storageInfoItem = null;
            XchangeInfoRequest oXchangeInfoRequest = null;
            CWebAPIManager oXchangeApiManager = null;
            CDocument oDocument = new CDocument(ref moBaton);
            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchCodeEnter);

                oTools = new CTools(ref moBaton);

                // The validator has already added its own error message to moBaton, so this path
                // returns Error without adding another.
                if (ValidateManageXChangeFiles(xchangeFileManage) == CEnumerator.ReturnCode.Error)
                {
                    return returnInt;
                }

                xchangeId = xchangeFileManage.XCHANGE_ID;
                ods = new DataSet();
                sSQL = new List<string>();
                List<string> lstParam = new List<string>();
                lstParam.Add(xchangeId.ToString());
                // One statement keyed by the exchange id. The first row it returns supplies
                // OBJECT_ID and OBJECT_TYPE for the whole run.
                sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCHXCHANGE, (int)CEnumerator.WXChange.GetWrenchXchangeInfo, lstParam));

                ods = moDB.GetData(sSQL, false);

                if (ods == null || ods.Tables.Count == 0 || ods.Tables[0].Rows.Count == 0)
                {
                    return returnInt;
                }
                // int.TryParse sets the out value to 0 when the text is not an integer, so a bad
                // column leaves 0 here rather than the initial -1.
                int.TryParse(ods.Tables[0].Rows[0]["OBJECT_ID"].ToString(), out object_id);

                int.TryParse(ods.Tables[0].Rows[0]["OBJECT_TYPE"].ToString(), out objectType);

                // PART 1
                DataRequest request = new DataRequest();
                // The request carries only the session token. The answer is expected to hold the
                // temp folder path under the TEMP_PATH key.
                request.Token = moBaton.msToken;

                oWebApiManager = new CWebAPIManager((int)CEnumerator.CaseXchangeAppName.CMAPIAppName, ref moBaton);
                DataResponse response2 = oWebApiManager.Post<DataRequest, DataResponse>("FileManager/GetTempFilePath", request);

                // A reply counts as successful only when it is non-null and its first
                // ProcessDetails entry has Success status. The path is then the first value of the
                // first entry in TEMP_PATH.
                if (response2 != null && response2.ProcessDetails.Count > 0 && response2.ProcessDetails[0].ProcessStatus == (int)CEnumerator.ProcessStatus.Success)
                {
                    var keyList = response2.DataList["TEMP_PATH"];
                    localBlob = keyList[0][0].Value;
                }

                // An empty localBlob means the temp path call failed or returned nothing. The
                // method stops here because every copied file's local path is built under this
                // folder.
                if (localBlob.Length == 0)
                {
                    return returnInt;
                }
                oDs = new DataSet();
                // Runs the same query the validator checked. Its SYSTEM_ID becomes the upload
                // folder name and the last part of the partition key.
                oDs = moDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WRENCHXCHANGE, (int)CEnumerator.WXChange.GetWrenchIdToUploadFolder), false);
                if (oDs == null || oDs.Tables.Count == 0 || oDs.Tables[0].Rows.Count == 0)
                {
                    return returnInt;
                }
                sSysId = oDs.Tables[0].Rows[0]["SYSTEM_ID"].ToString();

                sSQL = new List<string>();
                oRequestSet = new DataSet();
                List<string> parameters = new List<string>();
                // The requested ids are joined into one comma-separated parameter; for example,
                // ids 4, 7 and 9 become "4,7,9". If no file rows come back, the method ends with
                // Error.
                parameters.Add(string.Join(",", xchangeFileManage.FILE_ID));
                sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCHXCHANGE, (int)CEnumerator.WXChange.GetFileDetailsToBeUploaded, parameters));
                oRequestSet = moDB.GetData(sSQL, false);
                if (oRequestSet == null || oRequestSet.Tables.Count == 0 || oRequestSet.Tables[0].Rows.Count == 0)
                {
                    return returnInt;
                }

                // PART 2
                sSQL = new List<string>();
                DataSet oUniqueIdSet = new DataSet();
                List<string> lstParam2 = new List<string>();
                lstParam2.Add(xchangeId.ToString());
                // This result is not checked here. Its row count is used later as the number of
                // files the exchange expects, and it is compared with the number of files actually
                // uploaded.
                sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCHXCHANGE, (int)CEnumerator.WXChange.GetXchangeId, lstParam2));
                oUniqueIdSet = moDB.GetData(sSQL, false);

                xchangeFileInfo = new List<XchangeFileInfo>();
                // A second API manager, built without an application name, handles the Xchange
                // endpoints. oWebApiManager keeps handling the copy and upload calls.
                oXchangeApiManager = new CWebAPIManager(ref moBaton);

                // For example, object type 5 and system id "ABC" give "5-5-ABC". Every file record
                // and the case item status update use this same key.
                PartitionKey = objectType + "-" + objectType + "-" + sSysId;

                DataSet dsSchemaTable = new DataSet();
                // One schema dataset is reused for every file's copy check, and it is cleared at
                // the start of each check.
                dsSchemaTable = oDocument.GetSchemaCopyDocument();

                for (int i = 0; i < oRequestSet.Tables[0].Rows.Count; i++)
                {
                    int.TryParse(oRequestSet.Tables[0].Rows[i]["FILE_ID"].ToString(), out int FileId);

                    int.TryParse(oRequestSet.Tables[0].Rows[i]["DOC_TYPE"].ToString(), out int DocType);

                    // Email documents with attachments skip the copy check and always go on to the
                    // copy request.
                    if (DocType != (int)CEnumerator.DocumentType.EmailWithAttachment)
                    {
                        // Clear empties every table in the dataset, so each check sees exactly one
                        // INPUT_MAIN row holding PROCESS_ID 1 and this file's id.
                        dsSchemaTable.Clear();
                        DataRow schemaRow = dsSchemaTable.Tables["INPUT_MAIN"].NewRow();
                        schemaRow["PROCESS_ID"] = 1;
                        schemaRow["FILE_ID"] = FileId;
                        dsSchemaTable.Tables["INPUT_MAIN"].Rows.Add(schemaRow);

                        CEnumerator.ReturnCode canCopyDocument = oDocument.ValidateCopyDocument(dsSchemaTable);

                        // A file is skipped only when the check succeeds and CAN_COPY is present
                        // with a value other than "1". If the check returns Error or the column is
                        // missing, the file is still copied. A skipped file gets no database
                        // update and no exchange record.
                        if (canCopyDocument == CEnumerator.ReturnCode.Success && dsSchemaTable.Tables["INPUT_MAIN"].Columns.Contains("CAN_COPY") && dsSchemaTable.Tables["INPUT_MAIN"].Rows[0]["CAN_COPY"].ToString() != "1")
                        {
                            continue;
                        }
                    }

                    // Reset for each file so that a previous file's local path or upload result
                    // cannot leak into this one.
                    localFile = string.Empty;
                    bReponse = false;
                    oCopyRequest = new CopyRequest();
                    oCopyFile = new CopyFile();
                    lstCopyFile = new List<CopyFile>();
                    oCopyFile.PROCESS_ID = 1;
                    oCopyFile.FILE_ID = FileId;
                    lstCopyFile.Add(oCopyFile);
                    oCopyRequest = new CopyRequest()
                    {
                        Token = moBaton.msToken,
                        copyFile = lstCopyFile,
                    };
                    response = new ProcessResponse();
                    response2 = new DataResponse();
                    request = new DataRequest();

                    // Copies one file per request. On success, the file name of ObjectInfo[0].Info
                    // is joined to the temp folder; for example, folder "C:\tmp" and Info
                    // "...\x.pdf" give "C:\tmp\x.pdf".
                    response = oWebApiManager.Post<CopyRequest, ProcessResponse>("Document/CopyDocument", oCopyRequest);
                    if (response != null && response.ProcessDetails.Count > 0 && response.ProcessDetails[0].ProcessStatus == (int)CEnumerator.ProcessStatus.Success)
                    {
                        isSuccess = true;
                        localFile = Path.Combine(localBlob, Path.GetFileName(response.ObjectInfo[0].Info));
                    }
                    else
                    {
                        isSuccess = false;
                    }

                    // A fresh SQL list for each file means each iteration executes only its own
                    // update statement.
                    sSQL = new List<string>();
                    fileURL = string.Empty;

                    // PART 3
                    if (isSuccess)
                    {
                        // The upload runs only after a successful copy. Otherwise bReponse stays
                        // false and the file is recorded as failed below.
                        UploadRequest uploadRequest = new UploadRequest();

                        UploadDetail uploadDetail = new UploadDetail();

                        List<UploadDetail> uploadDetails = new List<UploadDetail>();

                        uploadDetail.FILE_NAME = Path.GetFileName(localFile);

                        uploadDetail.FILE_PATH = localFile;

                        // The system id read earlier is used as the destination folder on the
                        // share.
                        uploadDetail.FOLDER_NAME = sSysId;

                        // PROCESS_ID takes the numeric value of the Success status member.
                        uploadDetail.PROCESS_ID = (int)CEnumerator.ProcessStatus.Success;


                        uploadDetails.Add(uploadDetail);

                        uploadRequest = new UploadRequest()
                        {
                            Token = moBaton.msToken,
                            uploadDetail = uploadDetails,
                        };
                        response = new ProcessResponse();
                        // On success, ObjectInfo[0].Info is taken as the file URL. It is stored
                        // both on the database row and in the exchange record.
                        response = oWebApiManager.Post<UploadRequest, ProcessResponse>("WrenchXchange/UploadToFileShare", uploadRequest);
                        if (response != null && response.ProcessDetails.Count > 0 && response.ProcessDetails[0].ProcessStatus == (int)CEnumerator.ProcessStatus.Success)
                        {
                            fileURL = response.ObjectInfo[0].Info;

                            XchangeFileInfo xchangeFile = new XchangeFileInfo();
                            // Each exchange record uses the file id as row key and the shared
                            // partition key. It also carries an in-progress status, the DOC_TYPE
                            // as file type and the current time from CTools. A non-numeric
                            // DOC_TYPE or an unparsable date throws here, which the catch turns
                            // into an Error message.
                            xchangeFile.fileName = oRequestSet.Tables[0].Rows[i]["ORIGINAL_F_NAME"].ToString();
                            xchangeFile.rowKey = FileId.ToString();
                            xchangeFile.status = CEnumerator.ProcessStatus.InProgress.GetHashCode();
                            xchangeFile.partitionKey = PartitionKey;
                            xchangeFile.fileType = Convert.ToInt32(oRequestSet.Tables[0].Rows[i]["DOC_TYPE"].ToString());
                            xchangeFile.timestamp = Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.Milliseconds, false, CEnumerator.Utilities.CustomDateFormat.DateTime));
                            xchangeFile.eTag = string.Empty;
                            xchangeFile.fileURL = fileURL;

                            xchangeFileInfo.Add(xchangeFile);

                            bReponse = true;
                        }
                        else
                        {
                            bReponse = false;
                        }
                    }

                    // Both branches build the same update with five parameters: URL, status,
                    // message, exchange id and file id. An upload gives the URL, InProgress and an
                    // empty message; any failure gives an empty URL, Fail and "Upload Failed".
                    if (bReponse)
                    {
                        List<string> lstParam3 = new List<string>();
                        lstParam3.Add(fileURL);
                        lstParam3.Add(CEnumerator.ProcessStatus.InProgress.GetHashCode().ToString());
                        lstParam3.Add(string.Empty);
                        lstParam3.Add(xchangeId.ToString());
                        lstParam3.Add(FileId.ToString());
                        sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCHXCHANGE, (int)CEnumerator.WXChange.UpdateFileURLInWXChange, lstParam3));
                    }
                    else
                    {
                        fileURL = string.Empty;
                        List<string> lstParam3 = new List<string>();
                        lstParam3.Add(fileURL);
                        lstParam3.Add(CEnumerator.ProcessStatus.Fail.GetHashCode().ToString());
                        lstParam3.Add("Upload Failed");
                        lstParam3.Add(xchangeId.ToString());
                        lstParam3.Add(FileId.ToString());
                        sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCHXCHANGE, (int)CEnumerator.WXChange.UpdateFileURLInWXChange, lstParam3));
                    }

                    // The update runs after each file. If it fails, the method stops with Error:
                    // earlier files keep their uploads and rows, and later files are never
                    // processed.
                    if (moDB.ExecuteSQL(sSQL) == CEnumerator.ReturnCode.Error)
                    {
                        return returnInt;
                    }
                }

                // Only records with a non-empty URL are sent. If there are none, nothing is posted
                // and the method still returns Success.
                oXchangeFileRequest = new XchangeFileRequest();
                if (xchangeFileInfo != null)
                {
                    if (xchangeFileInfo.Where(x => x.fileURL.Length > 0).ToList().Count > 0)
                    {
                        // The exchange service gets a token generated from the system id, not the
                        // session token used for the copy and upload calls.
                        oXchangeFileRequest.Token = GenerateToken(sSysId, 2, -1);
                        oXchangeFileRequest.xchangeFileInfo = xchangeFileInfo.Where(x => x.fileURL.Length > 0).ToList();

                        processResponse = oXchangeApiManager.Post<XchangeFileRequest, ProcessResponse>("Xchange/UpdateXchangeFileDetails", oXchangeFileRequest);

                        // A successful answer lets the status update continue. Any other status, or
                        // a null or empty response, ends the method with Error. The per-file rows
                        // already written to the database stay as they are.
                        if (processResponse != null && processResponse.ProcessDetails != null && processResponse.ProcessDetails.Count > 0 && processResponse.ProcessDetails[0].ProcessStatus == (int)CEnumerator.ProcessStatus.Success)
                        {
                            // Stays 0 when the GetXchangeId query returned no rows.
                            int xchgFileCount = 0;

                            if (oUniqueIdSet != null && oUniqueIdSet.Tables.Count > 0 && oUniqueIdSet.Tables[0].Rows.Count > 0)
                            {
                                xchgFileCount = oUniqueIdSet.Tables[0].Rows.Count;
                            }

                            // The status update runs only when the number of uploaded records
                            // equals the number of rows from GetXchangeId. For example, 3 uploaded
                            // against 3 rows proceeds, while 2 against 3 skips it and still
                            // returns Success.
                            if (xchangeFileInfo.Where(x => x.fileURL.Length > 0).ToList().Count == xchgFileCount)
                            {
                                // The case item's status is changed only for CaseItem objects. If
                                // this update fails, the method stops with Error.
                                if (objectType == (int)CEnumerator.XChangeStatus.CaseItem_Object)
                                {
                                    sSQL = new List<string>();
                                    List<string> parameters1 = new List<string>();

                                    parameters1.Add(object_id.ToString());
                                    parameters1.Add(PartitionKey);
                                    // The literal 3 is the status written for the case item. The
                                    // same literal is sent for each exchange request below.
                                    parameters1.Add(3.ToString());
                                    sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.CASEITEM, (int)CEnumerator.CIItem.UpdateXchangeStatus, parameters1));

                                    if (moDB.ExecuteSQL(sSQL) == CEnumerator.ReturnCode.Error)
                                    {
                                        return returnInt;
                                    }
                                }

                                ods = new DataSet();
                                sSQL = new List<string>();
                                List<string> lstParam5 = new List<string>();
                                lstParam5.Add(xchangeId.ToString());
                                // Returns one row per related system. Each row becomes a record
                                // whose partition key is "<own system id>-<row SYSTEM_ID>" (for
                                // example "ABC-XYZ") and whose row key is XCHANGE_CODE.
                                sSQL.Add(CSQLManager.GetSQL(CEnumerator.Modules.WRENCHXCHANGE, (int)CEnumerator.WXChange.GetSystemId, lstParam5));
                                ods = moDB.GetData(sSQL, false);

                                if (ods != null && ods.Tables.Count > 0 && ods.Tables[0].Rows.Count > 0)
                                {
                                    xchangeInfo = new List<XchangeInfo>();

                                    for (int iSysIdx = 0; iSysIdx < ods.Tables[0].Rows.Count; iSysIdx++)
                                    {
                                        storageInfoItem = new XchangeInfo();
                                        storageInfoItem.partitionKey = sSysId + "-" + ods.Tables[0].Rows[iSysIdx]["SYSTEM_ID"].ToString();
                                        storageInfoItem.timestamp = Convert.ToDateTime(oTools.GetDate(CEnumerator.TimeAccuracy.Milliseconds, false, CEnumerator.Utilities.CustomDateFormat.DateTime));
                                        storageInfoItem.eTag = string.Empty;
                                        storageInfoItem.rowKey = ods.Tables[0].Rows[iSysIdx]["XCHANGE_CODE"].ToString();
                                        // Uses the same literal status 3 as the case item update
                                        // above.
                                        storageInfoItem.status = 3;

                                        xchangeInfo.Add(storageInfoItem);
                                    }
                                }

                                // When GetSystemId returns no rows, xchangeInfo stays null and no
                                // request is sent.
                                if (xchangeInfo != null && xchangeInfo.Count > 0)
                                {
                                    oXchangeInfoRequest = new XchangeInfoRequest()
                                    {
                                        token = GenerateToken(sSysId, 2, -1),
                                        xchangeInfo = xchangeInfo
                                    };

                                    if (oXchangeInfoRequest != null && oXchangeInfoRequest.xchangeInfo != null && oXchangeInfoRequest.xchangeInfo.Count > 0)
                                    {
                                        // processResponse is not read after this call, so
                                        // returnInt becomes Success whatever this request returns.
                                        processResponse = oXchangeApiManager.Post<XchangeInfoRequest, ProcessResponse>("Xchange/UpdateXchangeRequest", oXchangeInfoRequest);
                                    }

                                }
                            }
                        }
                        else
                        {
                            return returnInt;
                        }
                    }
                }

                returnInt = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                sMsg = new List<string>();
                sMsg.Add(ex.Message);
                // The exception text goes into moBaton as an Error message. returnInt is still
                // Error at this point, so the method returns failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, (int)CEnumerator.Messages.Exception, sMsg, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error);
            }
            finally
            {
                // Placed in finally so that the exit trace is written on every path, including
                // each early return and the exception path.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchCodeExit);
                moDiag = null;
                moDB = null;
                sMsg = null;
                oDs = null;
                sSQL = null;
                oRequestSet = null;
                ods = null;
                oTools = null;
                response = null;
                lstCopyFile = null;
                xchangeFileInfo = null;
                processResponse = null;
                oXchangeFileRequest = null;
                xchangeInfo = null;
                oXchangeInfoRequest = null;
                oXchangeApiManager = null;
                oDocument = null;
            }

            return returnInt;
        }

        /// <summary>
        /// Checks the request in a fixed order and stops at the first failure. The checks are: a
        /// non-null request, a non-empty system id, the exchange feature flag equal to 2, an
        /// exchange id that exists in WRENCH_XCHANGE_INFO, no duplicate file ids, and every file id
        /// belonging to the exchange. Each failure except an empty system query adds a specific
        /// error message to moBaton before returning Error.
        /// </summary>
        private CEnumerator.ReturnCode ValidateManageXChangeFiles(XchangeFileManage xchangeFileManage)
        {
            CEnumerator.ReturnCode returnInt = CEnumerator.ReturnCode.Error;
            CDiagnostics moDiag = new CDiagnostics(ref moBaton);
            CDBManager moDB = new CDBManager(ref moBaton);
            DataSet dsSysId = null;
            List<string> sMsg = null;
            DataSet getxchangeId = null;
            int iFileXchgEnabled = 0;
            DataRequest storageConfigRequest = null;
            DataResponse storageConfigResponse = null;

            try
            {
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchCodeEnter);

                if (xchangeFileManage == null)
                {
                    // A null request adds a NoData message. Without this check, the later property
                    // reads would throw.
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, (int)CEnumerator.Messages.NoData, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error);
                    return returnInt;
                }

                dsSysId = new DataSet();
                dsSysId = moDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WRENCHXCHANGE, (int)CEnumerator.WXChange.GetWrenchIdToUploadFolder), false);

                // If the query returns no rows, the method returns Error without adding any
                // message of its own.
                if (dsSysId == null || dsSysId.Tables.Count == 0 || dsSysId.Tables[0].Rows.Count == 0)
                {
                    return returnInt;
                }

                if (dsSysId.Tables[0].Rows[0]["SYSTEM_ID"].ToString().Length == 0)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, (int)CEnumerator.Messages.SystemIdNotFound, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error);
                    return returnInt;
                }
                storageConfigRequest = new DataRequest();
                storageConfigResponse = new DataResponse();

                GetWrenchXchangeDetails(storageConfigRequest, ref storageConfigResponse);

                int.TryParse(dsSysId.Tables[0].Rows[0]["WRENCH_XCHANGE_ENABLED"].ToString(), out iFileXchgEnabled);
                // Only the exact value 2 enables the feature. A missing or non-numeric flag parses
                // as 0 and is rejected as well.
                if (iFileXchgEnabled != 2)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, (int)CEnumerator.Messages.XChangeNotEnabled, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error);
                    return returnInt;
                }

                DataSet dB = new DataSet();

                // Builds a numeric equality filter on XCHANGE_ID, which the row count below uses
                // against WRENCH_XCHANGE_INFO.
                CSQLManager.MakeParm(ref dB, "XCHANGE_ID", CEnumerator.DBManager.DataTypes.Numeric, xchangeFileManage.XCHANGE_ID.ToString(), CEnumerator.DBManager.DBOperators.EqualTo);


                if (moDB.GetRowCount("WRENCH_XCHANGE_INFO", "XCHANGE_ID", dB) < 1)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, (int)CEnumerator.Messages.InvalidId, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error);
                    return returnInt;
                }

                // Duplicates are rejected; for example, [4, 7, 4] has count 3 but only 2 distinct
                // ids. An empty list passes this check. A null list throws and ends in the catch.
                if (xchangeFileManage.FILE_ID.Count != xchangeFileManage.FILE_ID.Distinct().ToList().Count)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, (int)CEnumerator.Messages.InvalidFileId, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error);
                    return returnInt;
                }

                List<string> parameters = new List<string>();
                getxchangeId = new DataSet();
                parameters.Add(xchangeFileManage.XCHANGE_ID.ToString());
                parameters.Add(string.Join(",", xchangeFileManage.FILE_ID));
                getxchangeId = moDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.WRENCHXCHANGE, (int)CEnumerator.WXChange.GetMatchingIdCount, parameters), false);
                if (getxchangeId != null && getxchangeId.Tables.Count > 0 && getxchangeId.Tables[0].Rows.Count > 0)
                {
                    // The CNT value is compared to the list size as text. For example, 3 ids where
                    // only 2 belong to the exchange give "2" against "3" and are rejected. If the
                    // query returns no rows, this check is skipped and validation still passes.
                    if (getxchangeId.Tables[0].Rows[0]["CNT"].ToString() != xchangeFileManage.FILE_ID.Count.ToString())
                    {
                        moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, (int)CEnumerator.Messages.InvalidXChangeId, null, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error);
                        return returnInt;
                    }
                }

                // Success is reached only after every check above has passed without an early
                // return.
                returnInt = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                sMsg = new List<string>();
                sMsg.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.WRENCHXCHANGE, (int)CEnumerator.Messages.Exception, sMsg, 1), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Error);
            }
            finally
            {
                // Runs on every exit path, so each entry trace written at the start is matched by
                // an exit trace.
                moDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.WrenchCodeExit);
                moDiag = null;
                moDB = null;
                dsSysId = null;
                storageConfigRequest = null;
                storageConfigResponse = null;
                getxchangeId = null;
            }

            return returnInt;
        }
    }
}
