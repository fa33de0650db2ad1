/*
 * Fetches an exchange inbox item from a remote service and keeps only its XchangeInfo rows aimed
 * at this system. When the item has a type-70 file, it downloads that file into a temp folder,
 * parses it as a JSON DataSet, registers it as a document and links the new document id to the
 * exchange code. FetchXChangeInboxItemDetails drives the flow, and IsPathInsideFolder guards the
 * temp file path it builds. The inbox tables and the parsed file tables are merged into one
 * response. ValidateManageXchangeObjectLink separately checks that each new object link points at
 * an existing destination object revision, and both public methods log exceptions to
 * moBaton.Messages instead of throwing.
 */
#region NameSpaces 
using System;
using System.IO;
using System.Collections.Generic;
using Wrench_Utilities;
using Wrench_Shared;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_FileManager;
using Wrench_SQLBank;
using Wrench_MessageBank;
using Wrench_DataContract.WrenchXchange;
using Newtonsoft.Json;
using File = System.IO.File;
#endregion

namespace PelvaNix
{
    public partial class CWrenchXchange
    {

        /// <summary>
        /// The returned DataList joins the inbox tables and, when a file was downloaded, the tables
        /// parsed from it; exceptions are caught, so the caller gets whatever oResponse held at
        /// that moment.
        /// </summary>
        public DataResponse FetchXChangeInboxItemDetails(DataRequest dataRequest)
        
        {
            DataResponse oResponse = new DataResponse();
            CWebAPIManager oCWebAPIManager = new CWebAPIManager(ref moBaton);
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDBManager = new CDBManager(ref moBaton);
            List<string> xMsgTokens = null;
            CUtility oUtlity = new CUtility(ref moBaton);
            DataSet loUserProcessData = null;
            CDBManager oDB = null;
            List<string> oParams = new List<string>();
            
            CTools oCTools = new CTools(ref moBaton);
            string systemid=string.Empty;
            
            DataRequest oLoginDataRequest=null;
            DataResponse oLoginDataResponse = new DataResponse();
            DataRow[] drTemp = null;
            string downloadLink = "";
            DataResponse SMSConfigobj = new DataResponse();
            string code = string.Empty;
            DataSet loFileData = new DataSet();
            ProcessResponse loDownloadResponse = null;
            DataSet objManageFileDS = null;
            CDocument ocdoc = new CDocument(ref moBaton);
            DataRow filerow = null;
            int lnFileID = -1;
            List<string> Params = null;
           

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExecuteFunction);
                oDB = new CDBManager(ref moBaton);

                // A null request throws here, and the catch below turns it into message 1 carrying
                // this message's text.
                if (dataRequest == null)
                {
                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_XCHANGE, 2, null));
                }

                if (dataRequest.objectProperties != null)
                {
                   

                    for (int i = 0; i < dataRequest.objectProperties.Count; i++)
                    {
                        
                        // Names are compared after ToUpper, so lower-case xchange_code also
                        // matches; if the code appears twice the last value wins, and if it is
                        // missing code stays empty and is still sent to the service.
                        if (dataRequest.objectProperties[i].PROPERTY is string && ((String)dataRequest.objectProperties[i].PROPERTY).ToUpper().Equals("XCHANGE_CODE"))
                        {
                            code = ((string)dataRequest.objectProperties[i].PROPERTY_VALUE);
                        }

                       

                    }


                   
                }

             

                // The local system id is needed both for the service token and for filtering rows
                // by TargetSystemId below; failing to read it throws.
                if (oDB.GetFieldValue("SYS_CONFIG", "SYSTEM_ID",ref systemid, null) == CEnumerator.ReturnCode.Failure)
                {

                    throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_SYSADMIN, 41, null));
                }

                oLoginDataRequest = new DataRequest();
                oLoginDataRequest.objectProperties = new List<ObjectProperty>();
                oLoginDataRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "XCHANGE_CODE", PROPERTY_VALUE = code });
                // Asks the service for the exchange and transaction property sections of the item
                // named by code, and the caller's filter criteria pass through unchanged.
                oLoginDataRequest.objectProperties.Add(new ObjectProperty { PROPERTY = "XCHANGE_PROPERTIES", PROPERTY_VALUE = new List<int> { (int)CEnumerator.XChangeRequestXrefPropertyType.XCHANGE, (int)CEnumerator.XChangeRequestXrefPropertyType.TRANSACTION } });
                oLoginDataRequest.filterCriteria = dataRequest.filterCriteria;
                oLoginDataRequest.Token = GenerateToken(systemid.ToString(), 2, -1);
                oLoginDataRequest.sortByProperties = new List<string>();

                oLoginDataResponse = oCWebAPIManager.Post<DataRequest, DataResponse>("Xchange/GetXchangeInbox", oLoginDataRequest);

                // Only a response with a non-blank token and at least one table is filtered;
                // otherwise the file step is skipped, but any DataList the response carries is
                // still merged at the end.
                if (oLoginDataResponse != null && !string.IsNullOrWhiteSpace(oLoginDataResponse.Token) && oLoginDataResponse.DataList != null && oLoginDataResponse.DataList.Count > 0)
                {
                    loUserProcessData = CUtility.ConvertDataListToDataSet(oLoginDataResponse.DataList);

                    if (loUserProcessData != null && loUserProcessData.Tables.Count > 0)
                    {
                        // Both XchangeFileInfo and XchangeInfo must be present, because a missing
                        // table raises an exception that the catch logs.
                        if (loUserProcessData.Tables["XchangeFileInfo"].Rows.Count > 0)
                        {
                            // Only the first row with FileType 70 supplies the download link, and
                            // other file rows are ignored.
                            drTemp = loUserProcessData.Tables["XchangeFileInfo"].Select("FileType = '" + 70 + "'");
                            if (drTemp != null && drTemp.Length != 0)
                            {
                                downloadLink = drTemp[0]["FileURL"].ToString();
                                string fileName = drTemp[0]["FileName"].ToString();
                            }
                        }

                        if (loUserProcessData.Tables["XchangeInfo"].Rows.Count > 0)
                        {
                            // Rows addressed to another system are deleted so only this system's
                            // rows stay. For example, with systemid 5 and rows targeting 5 and 7,
                            // the row for 7 is removed.
                            drTemp = loUserProcessData.Tables["XchangeInfo"].Select("TargetSystemId <> '" + systemid + "'");
                            if (drTemp != null && drTemp.Length != 0)
                            {
                                for (int j = 0; j < drTemp.Length; j++)
                                {
                                    drTemp[j].Delete();
                                }
                                // AcceptChanges drops the deleted rows, and the filtered table
                                // then replaces XchangeInfo in the inbox response; when no row was
                                // deleted the list stays as the service sent it.
                                loUserProcessData.Tables["XchangeInfo"].AcceptChanges();
                                oLoginDataResponse.DataList["XchangeInfo"] = oCTools.DataSetToList(loUserProcessData)["XchangeInfo"];
                            }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(downloadLink))
                {
                    string lsTempPath = string.Empty;
                    DataRequest oTempPathRequest = new DataRequest();
                    oTempPathRequest.Token = moBaton.msToken;
                    // The temp folder path comes from the file manager service, and its response
                    // becomes oResponse, so every early return below hands back this response
                    // without the inbox data.
                    oResponse = new CWebAPIManager(1, ref moBaton).Post<DataRequest, DataResponse>("FileManager/GetTempFilePath", oTempPathRequest);

                    if (oResponse != null && oResponse.ProcessDetails.Count > 0 && oResponse.ProcessDetails[0].ProcessStatus == 1)
                    {
                        List<List<BaseDataType>> tempPathList = oResponse.DataList["TEMP_PATH"];
                        lsTempPath = tempPathList[0][0].Value;
                    }

                    // Without a temp path nothing can be downloaded, so the method stops here.
                    if (lsTempPath.Length == 0)
                    {
                        return oResponse;
                    }

                    CFileManager oFileManager = new CFileManager(ref moBaton);
                    // code comes from the request, so the built path is checked to stay inside the
                    // temp folder, and a code with .. segments that leads outside it throws.
                    string lsFilePath = Path.Combine(lsTempPath, "FileType70_" + code + ".txt");
                    if (!IsPathInsideFolder(lsTempPath, lsFilePath))
                    {
                        throw new NucleusException(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_XCHANGE, 2, null));
                    }
                    // File.Create makes an empty file, truncating an earlier one with the same
                    // name, and the using block closes the handle at once so the download can
                    // write to it.
                    using (File.Create(lsFilePath))
                    {
                    }

                    CWebAPIManager oFileAPIManager = new CWebAPIManager(1, ref moBaton);
                    DownloadRequest oDownloadRequest = new DownloadRequest();
                    List<DownloadDetail> oDownloadDetails = new List<DownloadDetail>();
                    DownloadDetail oDownloadDetail = new DownloadDetail { FILE_URL = downloadLink, TARGET_PATH = lsFilePath };
                    oDownloadDetail.PROCESS_ID = 1;
                    oDownloadDetail.XCHANGE_CODE = code;
                    oDownloadDetails.Add(oDownloadDetail);
                    oDownloadRequest.Token = moBaton.msToken;
                    oDownloadRequest.downloadDetail = oDownloadDetails;

                    // The download service writes the file at FILE_URL to TARGET_PATH; only a
                    // first process detail with status 1 counts as success.
                    loDownloadResponse = oFileAPIManager.Post<DownloadRequest, ProcessResponse>("WrenchXchange/DownloadfromfileShare", oDownloadRequest);

                    if (loDownloadResponse != null && loDownloadResponse.ProcessDetails.Count > 0 && loDownloadResponse.ProcessDetails[0].ProcessStatus == 1)
                    {
                        // The downloaded text must be a JSON-serialised DataSet, and its tables
                        // become the extra entries merged into the response at the end.
                        loFileData = JsonConvert.DeserializeObject<DataSet>(File.ReadAllText(lsFilePath));
                        SMSConfigobj.DataList = oCTools.DataSetToList(loFileData);
                    }
                    else
                    {
                        return oResponse;
                    }

                    if (File.Exists(lsFilePath))
                    {
                        // The file is registered as a document of type 70 through a one-row
                        // INPUT_MAIN table built from the document schema.
                        objManageFileDS = ocdoc.GetSchemaManageFile();
                        filerow = objManageFileDS.Tables["INPUT_MAIN"].NewRow();
                        filerow["PROCESS_ID"] = 1;
                        filerow["FILE_NAME"] = Path.GetFileName(lsFilePath);
                        filerow["FILE_URL"] = lsFilePath;
                        filerow["SOURCE_LOCATION"] = lsFilePath;
                        filerow["IS_ENCRYPTED"] = 0;
                        filerow["DOC_TYPE"] = 70;
                        objManageFileDS.Tables["INPUT_MAIN"].Rows.Add(filerow);

                        // ManageFile takes the set by ref, and FILE_ID is then read back from the
                        // same input row.
                        if (ocdoc.ManageFile(ref objManageFileDS) == CEnumerator.ReturnCode.Failure)
                        {
                            return oResponse;
                        }

                        // int.TryParse sets lnFileID to 0 when the value is empty or not a number,
                        // so no link statement runs in that case.
                        int.TryParse(objManageFileDS.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), out lnFileID);

                        if (lnFileID > 0)
                        {
                            Params = new List<string>();
                            Params.Add(lnFileID.ToString());
                            Params.Add(code);
                            // The statement takes the new file id and the exchange code, in that
                            // order.
                            oParams.Add(CSQLManager.GetSQL(CEnumerator.Modules.Wrench_XCHANGE, 1004, Params));

                            if (oDB.ExecuteSQL(oParams) == CEnumerator.ReturnCode.Failure)
                            {
                                return oResponse;
                            }
                        }

                        // The temp file is removed after the document is registered and any link
                        // update has succeeded.
                        File.Delete(lsFilePath);
                    }
                }

                // The inbox tables are copied into oResponse first and the parsed file tables
                // after them.
                if (oLoginDataResponse != null && oLoginDataResponse.DataList != null && oLoginDataResponse.DataList.Count > 0)
                {
                    foreach (KeyValuePair<string, List<List<BaseDataType>>> item in oLoginDataResponse.DataList)
                    {
                        oResponse.DataList.Add(item.Key, item.Value);
                    }
                }

                if (SMSConfigobj != null && SMSConfigobj.DataList != null && SMSConfigobj.DataList.Count > 0)
                {
                    foreach (KeyValuePair<string, List<List<BaseDataType>>> item in SMSConfigobj.DataList)
                    {
                        oResponse.DataList.Add(item.Key, item.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged as message 1 with its text, and the method still returns
                // oResponse as it stood.
                xMsgTokens = new List<string>();
                xMsgTokens.Add(ex.Message);
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_XCHANGE, 1, xMsgTokens), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                // The exit diagnosis runs on every path, including the early returns, pairing with
                // the entry call.
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFunction);
                oCTools = null;
                xMsgTokens = null;
                drTemp = null;
                loFileData = null;
                loUserProcessData = null;
                oLoginDataResponse = null;
                SMSConfigobj = null;
            }

            return oResponse;
        }

        /// <summary>
        /// Both paths are made absolute first, and a separator is appended to the base so a sibling
        /// folder sharing its prefix fails; for example, base C:\tmp accepts C:\tmp\a.txt but
        /// rejects C:\tmp2\a.txt, and case is ignored.
        /// </summary>
        private static bool IsPathInsideFolder(string basePath, string candidatePath)
        {
            string lsBase = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string lsCandidate = Path.GetFullPath(candidatePath);
            return lsCandidate.StartsWith(lsBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns Success only when every link with OPERATION_ID 0 points at a destination object
        /// revision that exists; links with other operation ids are not checked, and an empty list
        /// succeeds.
        /// </summary>
        public CEnumerator.ReturnCode ValidateManageXchangeObjectLink(List<XchangeObjectLink> oXchangeObjectLink)
        {
            CEnumerator.ReturnCode lnReturnCode = CEnumerator.ReturnCode.Failure;
            CDiagnostics oDiag = new CDiagnostics(ref moBaton);
            CDBManager oDB = null;
            List<string> xMsgTokens = null;
            CUtility oUtlity = new CUtility(ref moBaton);
            List<XchangeObjectLink> loNewLinks = null;
            List<string> oSQLParams = null;
            int lnCount = -1;

            try
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExecuteFunction);
                oDB = new CDBManager(ref moBaton);
                CTools oCTools = new CTools(ref moBaton);

                // A null list records message 2 and returns Failure without throwing.
                if (oXchangeObjectLink == null)
                {
                    moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_XCHANGE, 2, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                    return lnReturnCode;
                }

                loNewLinks = oXchangeObjectLink.Where(x => x.OPERATION_ID == 0).ToList();

                for (int i = 0; i < loNewLinks.Count; i++)
                {
                    oSQLParams = new List<string>();
                    oSQLParams.Add(loNewLinks[i].DESTINATION_OBJECT_ID.ToString());
                    oSQLParams.Add(loNewLinks[i].DESTINATION_OBJECT_INT_REV_NO.ToString());

                    // The query counts stored rows for the destination object id and its internal
                    // revision number.
                    DataSet loData = oDB.GetData(CSQLManager.GetSQL(CEnumerator.Modules.Wrench_OBJECT, 401, oSQLParams), false);

                    // If the query returns no rows the link passes; only a returned count below 1
                    // rejects it, with message 19.
                    if (loData != null && loData.Tables.Count > 0 && loData.Tables[0].Rows.Count > 0)
                    {
                        // A CNT that does not parse becomes 0 and so also rejects the link.
                        int.TryParse(loData.Tables[0].Rows[0]["CNT"].ToString(), out lnCount);

                        if (lnCount < 1)
                        {
                            moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_OBJECT, 19, null), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
                            return lnReturnCode;
                        }
                    }
                }

                lnReturnCode = CEnumerator.ReturnCode.Success;
            }
            catch (Exception ex)
            {
                xMsgTokens = new List<string>();
                xMsgTokens.Add(ex.Message);
                // Exceptions are logged under the object-link module as message 1, and the result
                // stays Failure.
                moBaton.Messages.Add(CMsgManager.GetMessage(CEnumerator.Modules.Wrench_XCHANGE_OBJECT_LINK, 1, xMsgTokens), "", -1, -1, "", 1, null, CEnumerator.MessageType.Error, null, CEnumerator.ReturnCode.Failure, null);
            }
            finally
            {
                oDiag.WrenchDiagnosis(CEnumerator.DiagnosisTrigger.ExitFunction);
                oDiag = null;
                oDB = null;
                xMsgTokens = null;
            }

            return lnReturnCode;
        }
    }
}
