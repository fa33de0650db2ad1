// Stands in for the product's Web API: the routes CWebAPIManager.Post reaches under the setting
// WebApiBaseUrl, which CWrenchXchange calls (JSON in, JSON out, in the shapes of Wrench_DataContract).
//  - The exchange service (Enrollment/*, Xchange/*) keeps what is posted, in memory, and answers each route from it
//    (CXchangeStore): a request one enrolled system creates for another shows in the other's inbox. The exchange
//    operator's approval, which the real service gets by the mail enrolment sends, is given at once.
//  - The routes of this product's own service layer (FileManager/GetTempFilePath, Document/CopyDocument,
//    WrenchXchange/UploadToFileShare, WrenchXchange/DownloadfromfileShare) run the library here on the caller's session
//    (the token), as that service layer does: the file manager's temporary folder, CDocument.CopyDocument, and the file share of the
//    library's file manager (the storage account that Enrollment/GetXchangeServerConfiguration gives is empty).
// Our own code, written from the callers (CWrenchXchange.FetchXChangeInbox, .FetchXChangeInboxItemDetails, .UpdateXChangeReceiptDetails, .CreateXchangeRequest, .EnrollWrenchXchange, .ManageWrenchXchangePropertyMapping, .GetWrenchXchange, .ManageXChangeFiles).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;

namespace PelvaNix.StandIns
{
    /// <summary>
    /// Routes the requests of the Web API's port.
    /// </summary>
    internal sealed class CWebApi
    {
        #region Members
        private readonly CXchangeStore moStore = new CXchangeStore();
        #endregion

        #region Public
        /// <summary>
        /// Answers a POST of a route with the JSON of its response.
        /// </summary>
        public void Handle(HttpListenerContext oContext)
        {
            string sRoute = oContext.Request.Url.AbsolutePath.Trim('/');
            string sBody = CHttp.ReadBody(oContext);
            JObject oRequest = sBody.Trim().Length == 0 ? new JObject() : JObject.Parse(sBody);
            object oAnswer;
            switch (sRoute.ToLowerInvariant())
            {
                case "enrollment/enrollwrenchxchange":
                case "enrollment/managewrenchxchangeenrollment":
                    oAnswer = moStore.Enrol(oRequest);
                    break;
                case "enrollment/getwrenchxchangeenrollmentdetails":
                    oAnswer = moStore.Enrolments(oRequest);
                    break;
                case "enrollment/getxchangeserverconfiguration":
                    oAnswer = moStore.ServerConfiguration(oRequest);
                    break;
                case "xchange/createxchangerequest":
                    oAnswer = moStore.SaveRequests(oRequest, true);
                    break;
                case "xchange/updatexchangerequest":
                    oAnswer = moStore.SaveRequests(oRequest, false);
                    break;
                case "xchange/updatexchangefiledetails":
                    oAnswer = moStore.SaveFiles(oRequest);
                    break;
                case "xchange/getxchangeinbox":
                    oAnswer = moStore.Inbox(oRequest);
                    break;
                case "filemanager/gettempfilepath":
                    oAnswer = TempFilePath(oRequest);
                    break;
                case "document/copydocument":
                    oAnswer = CopyDocument(oRequest);
                    break;
                case "wrenchxchange/uploadtofileshare":
                    oAnswer = ForEach(oRequest, "uploadDetail", (oBaton, oItem) =>
                    {
                        string sUrl = string.Empty;
                        CEnumerator.ReturnCode eCode = new Wrench_FileManager.CFileManager(ref oBaton).UploadToFileShare(string.Empty, string.Empty,
                            (string)oItem["FOLDER_NAME"], (string)oItem["FILE_NAME"], (string)oItem["FILE_PATH"], ref sUrl);
                        return (eCode == CEnumerator.ReturnCode.Success, sUrl);
                    });
                    break;
                case "wrenchxchange/downloadfromfileshare":
                    oAnswer = ForEach(oRequest, "downloadDetail", (oBaton, oItem) =>
                    {
                        CEnumerator.ReturnCode eCode = new Wrench_FileManager.CFileManager(ref oBaton).DownloadFromFileShare(string.Empty, string.Empty,
                            (string)oItem["FILE_URL"], (string)oItem["TARGET_PATH"]);
                        return (eCode == CEnumerator.ReturnCode.Success, (string)oItem["TARGET_PATH"]);
                    });
                    break;
                default:
                    CHttp.Write(oContext, 404, "text/plain", "The Web API stand-in has no route " + sRoute);
                    return;
            }
            CHttp.Write(oContext, 200, "application/json", JsonConvert.SerializeObject(oAnswer));
        }
        #endregion

        #region Private
        /// <summary>
        /// Copies the document of each copyFile item (FILE_ID) out of the vault, as CDocument.CopyDocument does; the
        /// path of the copy comes back in ObjectInfo.Info.
        /// </summary>
        private static ProcessResponse CopyDocument(JObject oRequest)
        {
            return ForEach(oRequest, "copyFile", (oBaton, oItem) =>
            {
                CDocument oDocument = new CDocument(ref oBaton);
                DataSet oInput = oDocument.GetSchemaCopyDocument();
                DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
                oRow["PROCESS_ID"] = (int?)oItem["PROCESS_ID"] ?? 1;
                oRow["FILE_ID"] = (int?)oItem["FILE_ID"] ?? -1;
                oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
                bool bDone = oDocument.CopyDocument(ref oInput) == CEnumerator.ReturnCode.Success;
                DataRow oOut = oInput.Tables["INPUT_MAIN"].Rows[0];
                return (bDone, oOut.Table.Columns.Contains("FILE_URL") ? oOut["FILE_URL"].ToString() : string.Empty);
            });
        }

        /// <summary>
        /// The temporary folder of the file manager (TEMP_PATH, one row with one STRING field), on the caller's session
        /// (the file gateway's GetTempFilePath takes only a guest's token; CWrenchXchange posts its user's token).
        /// </summary>
        private static DataResponse TempFilePath(JObject oRequest)
        {
            DataResponse oResponse = new DataResponse { Token = (string)oRequest["Token"] };
            CBaton oBaton = Session(oResponse.Token, oResponse.ProcessDetails);
            if (oBaton == null)
            {
                return oResponse;
            }
            string sPath = new Wrench_FileManager.CFileManager(ref oBaton).GetTempFilePath();
            oResponse.DataList.Add("TEMP_PATH", new List<List<BaseDataType>> { new List<BaseDataType> { new BaseDataType { FieldName = "TEMP_PATH", ValueType = (int)BaseDataType.DataType.STRING, Value = sPath } } });
            oResponse.ProcessDetails.Add(new ProcessDetail { ProcessStatus = (int)CEnumerator.ReturnCode.Success, Errors = new List<string>() });
            return oResponse;
        }

        /// <summary>
        /// The caller's session opened from its token, as a gateway does; null, with the refusal added to oDetails, when the
        /// token is refused.
        /// </summary>
        private static CBaton Session(string sToken, List<ProcessDetail> oDetails)
        {
            CBaton oBaton = new CBaton();
            bool bIdle = false;
            if (new CAccessControl(ref oBaton).ManageLogin(sToken, ref bIdle) != CEnumerator.ReturnCode.Success)
            {
                oDetails.Add(new ProcessDetail { ProcessStatus = (int)CEnumerator.ReturnCode.Failure, Errors = oBaton.Messages.Select(m => m.ToString()).ToList() });
                return null;
            }
            return oBaton;
        }

        /// <summary>
        /// Opens the caller's session from the request's token, as a gateway does, and runs the work on each item of
        /// the list; each item's outcome is a ProcessDetail and an ObjectInfo (its text in Info).
        /// </summary>
        private static ProcessResponse ForEach(JObject oRequest, string sList, Func<CBaton, JObject, (bool, string)> oWork)
        {
            ProcessResponse oResponse = new ProcessResponse { Token = (string)oRequest["Token"] };
            CBaton oBaton = Session(oResponse.Token, oResponse.ProcessDetails);
            if (oBaton == null)
            {
                return oResponse;
            }
            foreach (JObject oItem in (oRequest[sList] as JArray ?? new JArray()).OfType<JObject>())
            {
                int iProcessId = (int?)oItem["PROCESS_ID"] ?? 1;
                int iMessages = oBaton.Messages.Count();
                (bool bDone, string sInfo) = oWork(oBaton, oItem);
                oResponse.ProcessDetails.Add(new ProcessDetail
                {
                    ProcessStatus = (int)(bDone ? CEnumerator.ReturnCode.Success : CEnumerator.ReturnCode.Failure),
                    Errors = oBaton.Messages.Skip(iMessages).Select(m => m.ToString()).ToList()
                });
                oResponse.ObjectInfo.Add(new ObjectInfo { ProcessId = iProcessId, Info = sInfo });
            }
            return oResponse;
        }
        #endregion
    }
}
