using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Document;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using static PelvaNix.Tests.TestSession;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Documents reviewed in live comment sessions, their files served, searched and opened in workspaces.</summary>
    public class ReviewTests
    {
        private static CDocument SignedIn(int iLoginId, out CBaton oBaton)
        {
            oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.DOCUMENT, "ADMIN", (int)CEnumerator.Masters.Security.Edit);
            return new CDocument(ref oBaton);
        }

        private static string Messages(CBaton oBaton)
        {
            return string.Join(" | ", oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>A document registered under genealogy node 2 with its file (a temporary file, as the host uploads it); returns its id and file id.</summary>
        private static (int, int) AddDocument(CDocument oDocument, CBaton oBaton, string sDocNo, string sExtension = ".txt")
        {
            string sUrl = string.Empty;
            Assert.Equal(ReturnCode.Success, oDocument.CreateTempFile(new CreateTempFile { CONTENT = "content of " + sDocNo }, ref sUrl));
            DataSet oInput = DocumentTests.AddInput(oDocument, sDocNo);
            DataRow oRow = oInput.Tables["INPUT_MAIN"].Rows[0];
            oRow["FILE_URL"] = sUrl;
            oRow["FILE_NAME"] = sDocNo + sExtension;
            Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
            return (Convert.ToInt32(oRow["IDOC_ID"]), Convert.ToInt32(oRow["FILE_ID"]));
        }

        public ReviewTests()
        {
            // The revision series 1 (0, A, B) and genealogy node 2 that the documents are filed under, as DocumentTests has them.
            CBaton oBaton = new CBaton();
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL { Query =
                "INSERT INTO REV_SERIES_DTL_MSTR (REV_SERIES_ID, INTERNAL_REV_NO, EXTERNAL_REV_NO) VALUES (1, 0, '0'), (1, 1, 'A'), (1, 2, 'B') ON CONFLICT DO NOTHING",
                Parameter = new List<string>() } });
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL { Query =
                "INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (2, 0, 1, 'DOCUMENTS', 'Documents', '2') ON CONFLICT DO NOTHING",
                Parameter = new List<string>() } });
            new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL { Query =
                "INSERT INTO DP_LEVEL_DOC (GENO_KEY, ALLOW_ADD_DUMMY_DOC_NO, GENO_CORRES) VALUES (2, 0, 1) ON CONFLICT DO NOTHING",
                Parameter = new List<string>() } });
        }

        #region Live comment sessions

        private static LiveCommentSessions Session(string sName, int iDocId, int iFileId, int iUserId)
        {
            return new LiveCommentSessions
            {
                LiveCommentSession = new LiveCommentSession { SESSION_NAME = sName, EXPIRY_DATE = DateTime.Today.AddDays(30), VIEWER_TYPE_ID = 1, REMINDER_DAYS = 2 },
                LiveCommentSessionFiles = new List<LiveCommentSessionFiles> { new LiveCommentSessionFiles { FILE_ID = iFileId, RELATED_IDOC_ID = iDocId } },
                LiveCommentSessionResources = new List<LiveCommentSessionResources> { new LiveCommentSessionResources { USER_ID = iUserId, RESOURCE_TYPE = 2 } },
                LiveCommentSessionActvities = new List<LiveCommentSessionActvities>()
            };
        }

        /// <summary>
        /// A comment marker is kept on a document and read back. Two documents go into two live comment sessions that the list reads back; a third session of the same name is refused.
        /// The first is renamed, closed (a second close is refused), revised with a new expiry date and removed.
        /// </summary>
        [Fact]
        public void LiveCommentSessionsAreCreatedListedClosedRevisedAndRemoved()
        {
            CDocument oDocument = SignedIn(30000, out CBaton oBaton);
            (int iDoc1, int iFile1) = AddDocument(oDocument, oBaton, Unique("LCS").Replace(' ', '-'));
            (int iDoc2, int iFile2) = AddDocument(oDocument, oBaton, Unique("LCS").Replace(' ', '-'));
            // A comment marker kept on the first document is read back and taken away again; a marker of an unknown type is refused.
            DataSet oMarker = new DataSet();
            oMarker.Tables.Add("INPUT_MAIN").Columns.AddRange(new[] { new DataColumn("PROCESS_ID", typeof(int)), new DataColumn("IDOC_ID", typeof(int)), new DataColumn("FILE_ID", typeof(int)) });
            oMarker.Tables.Add("ADD_DOCUMENT_COMMENTING").Columns.AddRange(new[] { new DataColumn("PROCESS_ID", typeof(int)), new DataColumn("PATH"), new DataColumn("MACHINE_NAME"), new DataColumn("COMMENT_TYPE", typeof(int)) });
            oMarker.Tables["INPUT_MAIN"].Rows.Add(1, iDoc1, iFile1);
            oMarker.Tables["ADD_DOCUMENT_COMMENTING"].Rows.Add(1, "comments/" + iDoc1 + ".xml", "tests", 5);
            Assert.NotEqual(ReturnCode.Sucessful, oDocument.ManageDocumentCommenting(ref oMarker));
            oMarker.Tables["ADD_DOCUMENT_COMMENTING"].Rows[0]["COMMENT_TYPE"] = 1;
            Assert.True(oDocument.ManageDocumentCommenting(ref oMarker) == ReturnCode.Sucessful, Messages(oBaton));
            DataSet oMarkers = null;
            Assert.Equal(ReturnCode.Success, oDocument.GetDocumentCommentingDetails(iDoc1, null, ref oMarkers));
            Assert.Equal("comments/" + iDoc1 + ".xml", oMarkers.Tables[0].Rows.Cast<DataRow>().Single()["PATH"].ToString());
            oMarker.Tables["ADD_DOCUMENT_COMMENTING"].Rows.Clear();
            oMarker.Tables.Add("DELETE_DOCUMENT_COMMENTING").Columns.AddRange(new[] { new DataColumn("PROCESS_ID", typeof(int)), new DataColumn("COMMENT_TYPE", typeof(int)) });
            oMarker.Tables["DELETE_DOCUMENT_COMMENTING"].Rows.Add(1, 1);
            Assert.True(oDocument.ManageDocumentCommenting(ref oMarker) == ReturnCode.Sucessful, Messages(oBaton));
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM DOCUMENT_COMMENTING WHERE IDOC_ID = {0}", iDoc1.ToString()));

            // The participants are mailed the seeded default mail of the session's mail operation 139 (handed on in the background).
            string sName = Unique("Review");
            LiveCommentSessions oFirst = Session(sName, iDoc1, iFile1, oBaton.iUserId);
            Assert.True(oDocument.CreateLiveCommentSession(oFirst) == ReturnCode.Success, Messages(oBaton));
            object oMailId = null;
            for (int iTry = 0; iTry < 40 && oMailId == null; iTry++, System.Threading.Thread.Sleep(250))
                oMailId = Scalar("SELECT MAX(MAIL_ID) FROM MAIL_BOX WHERE OPERATION_ID = 139 AND OBJECT_ID = {0}::int HAVING COUNT(*) > 0", oFirst.LiveCommentSession.SESSION_ID.ToString());
            Assert.NotNull(oMailId);
            DataResponse oMailRead = new CMail(ref oBaton).GetMailDetails(Request("", ("MAIL_IDS", Newtonsoft.Json.Linq.JArray.FromObject(new[] { Convert.ToInt32(oMailId) }))));
            Assert.Equal("Live comment session", Field(oMailRead.DataList["MAIL_BOX"].Single(), "SUBJECT").ToString());
            Assert.True(oDocument.CreateLiveCommentSession(Session(sName + " 2", iDoc2, iFile2, oBaton.iUserId)) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(ReturnCode.Failure, oDocument.CreateLiveCommentSession(Session(sName, iDoc2, iFile2, oBaton.iUserId)));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("has this name already"));
            // A request without its session is refused with its text, as the update and removal refuse one.
            Assert.Equal(ReturnCode.Failure, oDocument.CreateLiveCommentSession(new LiveCommentSessions { LiveCommentSessionFiles = new List<LiveCommentSessionFiles>() }));
            Assert.Contains(oBaton.Messages, m => m.Message == "The live comment session is missing or not valid.");

            DataResponse oList = oDocument.GetLiveCommentSessionList(Request("", ("SESSION_PROPERTIES", Newtonsoft.Json.Linq.JArray.FromObject(new[] { 6 }))));
            List<string> asNames = oList.DataList["LIVE_SESSION_LIST"].Select(r => Field(r, "SESSION_NAME").ToString()).ToList();
            Assert.Contains(sName, asNames);
            Assert.Contains(sName + " 2", asNames);

            int iSessionId = oFirst.LiveCommentSession.SESSION_ID;
            Assert.Equal(iFile1.ToString(), Scalar("SELECT FILE_ID FROM LIVE_COMMENT_SESSION_FILES WHERE SESSION_ID = {0}", iSessionId.ToString()).ToString());
            LiveCommentSessions oChange = new LiveCommentSessions { LiveCommentSession = new LiveCommentSession { SESSION_ID = iSessionId, SESSION_NAME = sName + " renamed", VIEWER_TYPE_ID = 1, EXPIRY_DATE = DateTime.Today.AddDays(40) } };
            Assert.True(oDocument.UpdateLiveCommentSession(oChange) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oDocument.CloseLiveCommentSession(oChange) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(ReturnCode.Failure, oDocument.CloseLiveCommentSession(oChange));
            Assert.Equal((sName + " renamed", 2), ((string)Scalar("SELECT SESSION_NAME FROM LIVE_COMMENT_SESSION WHERE SESSION_ID = {0}", iSessionId.ToString()),
                Convert.ToInt32(Scalar("SELECT SESSION_STATUS FROM LIVE_COMMENT_SESSION WHERE SESSION_ID = {0}", iSessionId.ToString()))));
            oChange.LiveCommentSession.EXPIRY_DATE = DateTime.Today.AddDays(50);
            Assert.True(oDocument.ReviseLiveCommentSession(oChange) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT SESSION_STATUS FROM LIVE_COMMENT_SESSION WHERE SESSION_ID = {0}", iSessionId.ToString())));
            Assert.True(oDocument.RemoveLiveCommentSession(oChange) == ReturnCode.Success, Messages(oBaton));
            Assert.Null(Scalar("SELECT SESSION_ID FROM LIVE_COMMENT_SESSION WHERE SESSION_ID = {0}", iSessionId.ToString()));
        }

        /// <summary>A list request that names no session properties gives the user's sessions, as one that asks for them (6) does.</summary>
        [Fact]
        public void LiveCommentSessionListWithoutPropertiesGivesTheUsersSessions()
        {
            CDocument oDocument = SignedIn(30100, out CBaton oBaton);
            (int iDoc, int iFile) = AddDocument(oDocument, oBaton, Unique("LCS").Replace(' ', '-'));
            string sName = Unique("Listed");
            Assert.True(oDocument.CreateLiveCommentSession(Session(sName, iDoc, iFile, oBaton.iUserId)) == ReturnCode.Success, Messages(oBaton));
            DataResponse oList = oDocument.GetLiveCommentSessionList(Request(""));
            Assert.True(oList.DataList != null && oList.DataList.ContainsKey("LIVE_SESSION_LIST"), Messages(oBaton));
            Assert.Contains(sName, oList.DataList["LIVE_SESSION_LIST"].Select(r => Field(r, "SESSION_NAME").ToString()));
        }

        /// <summary>The configuration of the PDF viewer is created, read back in the list, changed and removed; a second one for the same viewer is refused.</summary>
        [Fact]
        public void LiveCommentConfigurationOfAViewerIsCreatedChangedAndRemoved()
        {
            CDocument oDocument = SignedIn(30001, out CBaton oBaton);
            LiveCommentSessionConfig oConfig = new LiveCommentSessionConfig { VIEWER_TYPE_ID = 1, DENY_FILE_EDIT = 1, USE_SPECTOR_BY_DEFAULT = 0, INVITE_WF_STAGE_CC_RESOURCES = 0, INVITE_TRANSMITTAL_CC_RESOURCES = 1 };
            oDocument.RemoveLiveCommentConfiguration(oConfig);
            Assert.True(oDocument.CreateLiveCommentConfiguration(oConfig) == ReturnCode.Success, Messages(oBaton));
            Assert.NotEqual(ReturnCode.Success, oDocument.CreateLiveCommentConfiguration(oConfig));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("has a live comment configuration already"));
            DataResponse oList = oDocument.GetLiveCommentSessionConfigList(new GetLiveCommentSessionConfig());
            Assert.Equal(1, Convert.ToInt32(Field(oList.DataList["CONFIG_LIST"].Single(r => Convert.ToInt32(Field(r, "VIEWER_TYPE_ID")) == 1), "DENY_FILE_EDIT")));
            oConfig.DENY_FILE_EDIT = 0;
            Assert.True(oDocument.UpdateLiveCommentConfiguration(oConfig) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT DENY_FILE_EDIT FROM CONFIG_LIVE_COMMENT_SESSION WHERE VIEWER_TYPE_ID = 1")));
            Assert.True(oDocument.RemoveLiveCommentConfiguration(oConfig) == ReturnCode.Success, Messages(oBaton));
            Assert.Null(Scalar("SELECT VIEWER_TYPE_ID FROM CONFIG_LIVE_COMMENT_SESSION WHERE VIEWER_TYPE_ID = 1"));
        }

        #endregion

        #region Legacy transmittals

        /// <summary>A legacy transmittal (no release date) on project 64300 with transmittal type TRA; returns what the call answers.</summary>
        private static ReturnCode CreateLegacy(CTransmittal oTransmittal, string sRefNo, ref DataSet oInput, int iDocId = 0)
        {
            Assert.Equal(ReturnCode.Success, oTransmittal.GetInputSchema(CEnumerator.Transmittal.Operations.Create_Legacy_Transmittal, ref oInput));
            DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["TRANS_REF_NO"] = sRefNo;
            oRow["TRANS_CATEGORY"] = (int)CEnumerator.Transmittal.Category.DISTRIBUTION;
            oRow["TRANS_TYPE_CODE"] = "TRA";
            oRow["PROJECT_ID"] = 64300;
            oRow["TRANS_CREATED_ON"] = new DateTime(2020, 1, 2);
            oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
            if (iDocId > 0)
            {
                DataRow oDoc = oInput.Tables["INPUT_TRANS_DOC_DETAILS"].NewRow();
                oDoc["PROCESS_ID"] = 1;
                oDoc["IDOC_ID"] = iDocId;
                oDoc["INT_REV_NO"] = 0;
                oInput.Tables["INPUT_TRANS_DOC_DETAILS"].Rows.Add(oDoc);
            }
            return oTransmittal.TransmittalOperations(CEnumerator.Transmittal.Operations.Create_Legacy_Transmittal, ref oInput);
        }

        /// <summary>
        /// CreateLegacyTransmittal: two legacy transmittals given no release date are created (and kept) and read
        /// back through GetTransmittalDetails; a repeated reference number is refused.
        /// </summary>
        [Fact]
        public void LegacyTransmittalsAreCreatedAndReadBack()
        {
            CDocument oDocument = SignedIn(64300, out CBaton oBaton);
            (int iDocId, int _) = AddDocument(oDocument, oBaton, Unique("LTD").Replace(' ', '-'));
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.Transmittal, "ADMIN", (int)CEnumerator.Masters.Security.Create);
            Query("INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, ORDER_DESCRIPTION, GENO_KEY) VALUES (64300, 'RV-64300', 'Legacy', 1) ON CONFLICT DO NOTHING RETURNING ORDER_ID");
            Query("INSERT INTO ORDER_TRANSMITTAL_TYPES (ORDER_ID, TRANS_TYPE_CODE, AGING_DAYS) SELECT 64300, 'TRA', 5 WHERE NOT EXISTS (SELECT 1 FROM ORDER_TRANSMITTAL_TYPES WHERE ORDER_ID = 64300 AND TRANS_TYPE_CODE = 'TRA') RETURNING ORDER_ID");
            CTransmittal oTransmittal = new CTransmittal(ref oBaton);
            string sFirst = Unique("LTR"), sSecond = Unique("LTR");
            DataSet oInput = null;
            Assert.True(CreateLegacy(oTransmittal, sFirst, ref oInput) == ReturnCode.Success, Messages(oBaton));
            Assert.True(CreateLegacy(oTransmittal, sSecond, ref oInput, iDocId) == ReturnCode.Success, Messages(oBaton));
            foreach (string sRefNo in new[] { sFirst, sSecond })
            {
                int iTransId = Convert.ToInt32(Scalar("SELECT TRANS_ID FROM TRANSMITTAL_MST WHERE TRANS_REF_NO = {0}", sRefNo));
                DataSet oDetails = null;
                Assert.True(oTransmittal.GetTransmittalDetails(iTransId, ref oDetails) == ReturnCode.Success, Messages(oBaton));
                Assert.Equal(sRefNo, oDetails.Tables["TRANSMITTAL_HEADER"].Rows[0]["TRANS_REF_NO"].ToString());
                Assert.Equal(sRefNo == sSecond ? iDocId.ToString() : null, oDetails.Tables["DOC_DETAILS"].Rows.Cast<DataRow>().Select(r => r["IDOC_ID"].ToString()).FirstOrDefault());
            }
            Assert.Equal(ReturnCode.Failure, CreateLegacy(oTransmittal, sFirst, ref oInput));
            Assert.Contains("already", Messages(oBaton));
        }

        #endregion

        #region File services

        /// <summary>
        /// The files of two documents are asked for on satellite server 2: each request is kept (FILE_REPLICA, waiting) and logged,
        /// and a second request of the same file counts one hit more. A request for a file that does not exist is refused.
        /// </summary>
        [Fact]
        public void FilesAskedForOnASatelliteAreRecordedAndLogged()
        {
            Query("INSERT INTO SERVER_MST (SERVER_ID, SERVER_NAME, SERVER_TYPE, PARENT_SERVER_ID, SERVER_URL, SERVER_VAULT_PATH) VALUES (2, 'SATELLITE-2', 1, 1, " +
                "'http://localhost:8081/2/WrenchENTService.asmx', 'vault') ON CONFLICT DO NOTHING RETURNING SERVER_ID");
            CDocument oDocument = SignedIn(30002, out CBaton oBaton);
            foreach (int iFileId in new[] { AddDocument(oDocument, oBaton, Unique("REP").Replace(' ', '-')).Item2, AddDocument(oDocument, oBaton, Unique("REP").Replace(' ', '-')).Item2 })
            {
                List<int> oHits = new List<int>();
                for (int iTimes = 1; iTimes <= 2; iTimes++)
                {
                    DataSet oRequest = oDocument.GetSchemaCreateReplicationRequest();
                    oRequest.Tables["INPUT_MAIN"].Rows.Add(1, iFileId, 2, "tests", 0);
                    Assert.True(oDocument.CreateReplicationRequest(oRequest) == ReturnCode.Success, Messages(oBaton));
                    oHits.Add(Convert.ToInt32(Scalar("SELECT HIT_COUNT FROM FILE_REPLICA WHERE FILE_ID = {0} AND SERVER_ID = 2", iFileId.ToString())));
                }
                Assert.Equal(2L, Scalar("SELECT COUNT(*) FROM FILE_REPLICATION_LOG WHERE FILE_ID = {0} AND RAISED_FROM_MACHINE = 'tests'", iFileId.ToString()));
                Assert.Equal(oHits[0] + 1, oHits[1]);
            }
            // PDF files are merged and their comments read (ExtractComment) by a renderer this installation lacks: the file manager says so.
            List<int> oPdfs = new List<int> { AddDocument(oDocument, oBaton, Unique("PDF").Replace(' ', '-'), ".pdf").Item2, AddDocument(oDocument, oBaton, Unique("PDF").Replace(' ', '-'), ".pdf").Item2 };
            string sMerged = string.Empty;
            Assert.NotEqual(ReturnCode.Success, oDocument.MergeFiles(new MergeFiles { FILE_ID = oPdfs }, ref sMerged));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("does not support merging PDF files"));
            DataSet oComments = null;
            Assert.NotEqual(ReturnCode.Success, oDocument.ExtractComment(oPdfs.ToArray(), ref oComments));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("does not support reading PDF comments"));
            // Comments consolidated onto a PDF that no document holds are refused once its server and file are read (onto a document's PDF
            // the consolidation goes on to the file server of this server, which lacks the renderer too: run from the start).
            Query("INSERT INTO FILE_INDEX (FILE_ID, FILE_TYPE, ORIGINAL_F_NAME, LOGIN_NAME) VALUES (69840001, '.pdf', 'loose.pdf', 'ADMIN') ON CONFLICT DO NOTHING RETURNING FILE_ID");
            DataSet oConsolidate = oDocument.GetSchemaCommentConsolidation();
            oConsolidate.Tables["INPUT_MAIN"].Rows.Add(1, 69840001, 0);
            oConsolidate.Tables["INPUT_COMMENTS"].Rows.Add(1, oPdfs[1]);
            Assert.NotEqual(ReturnCode.Success, oDocument.CommentConsolidation(oConsolidate));
            Assert.Contains(oBaton.Messages, m => m.Message == "The reviewed file or its document was not found.");
            // A PDF is asked for: with FORCE_CREATE its creation status is reset, and the request stops at the PDF server licence, none of which ships.
            Query("UPDATE FILE_INDEX SET PDF_CREATION_STATUS = 1 WHERE FILE_ID = {0} RETURNING FILE_ID", oPdfs[0].ToString());
            DataSet oPdfRequest = oDocument.GetSchemaCreatePDFRequest();
            oPdfRequest.Tables["INPUT_MAIN"].Rows.Add(1, oPdfs[0], "1", (int)CEnumerator.Vault.ObjectType.Document, 1, null, 0);
            Assert.NotEqual(ReturnCode.Success, oDocument.CreatePDFRequest(oPdfRequest));
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT PDF_CREATION_STATUS FROM FILE_INDEX WHERE FILE_ID = {0}", oPdfs[0].ToString())));
            // A document's PDF is asked for under one of the association types of a document only (DataContracts 350@CDocument.CreatePDFRequest).
            oPdfRequest.Tables["INPUT_MAIN"].Rows[0]["OBJECT_ASSO_TYPE"] = 7;
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.CreatePDFRequest(oPdfRequest));
            Assert.Equal("The association type given is not one of a document's.", Messages(oBaton));
            // Rendering and comparing PDF files reach the file manager, which says it lacks the renderer; a file that is no PDF is not compared.
            DataSet oCreate = oDocument.GetSchemaCreatePDF();
            oCreate.Tables["INPUT_MAIN"].Rows.Add(1, oPdfs[1]);
            Assert.NotEqual(ReturnCode.Success, oDocument.CreatePDF(ref oCreate));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("does not support creating PDF files"));
            DataSet oCompare = oDocument.GetSchemaComparePDF();
            oCompare.Tables["INPUT_MAIN"].Rows.Add(1, oPdfs[0], oPdfs[1]);
            Assert.NotEqual(ReturnCode.Success, oDocument.ComparePDF(oCompare));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("does not support comparing PDF files"));
            oCompare = oDocument.GetSchemaComparePDF();
            oCompare.Tables["INPUT_MAIN"].Rows.Add(1, oPdfs[0], AddDocument(oDocument, oBaton, Unique("TXT").Replace(' ', '-')).Item2);
            Assert.NotEqual(ReturnCode.Success, oDocument.ComparePDF(oCompare));
            Assert.Contains(oBaton.Messages, m => m.Message == "The file to compare is not a PDF file.");
            DataSet oEmpty = oDocument.GetSchemaCreateReplicationRequest();
            oBaton.Messages.Clear();
            Assert.Equal(ReturnCode.Failure, oDocument.CreateReplicationRequest(oEmpty));
            Assert.Equal("The input is inconsistent: give INPUT_MAIN with a row and a numeric FILE_ID.", Messages(oBaton));
            oEmpty.Tables["INPUT_MAIN"].Rows.Add(1, 999999999, 2, "tests", 0);
            Assert.Equal(ReturnCode.Failure, oDocument.CreateReplicationRequest(oEmpty));
        }

        /// <summary>
        /// The drive's check-out list (Checkout.xml in the TEMP folder of the server's drive share) is written again while the server is marked:
        /// a checked-out file is added, a second one gives a second row, one is removed, and each write clears the mark. A request without its action is refused.
        /// </summary>
        [Fact]
        public void TheDriveCheckOutListFollowsTheCheckedOutFiles()
        {
            // The drive runs on a server of its own (a virtual server of this one, with its own share and mark), so no other test's server row is read or changed.
            string sShare = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pelvanix-drive-" + Guid.NewGuid().ToString("N"));
            Query("INSERT INTO SERVER_MST (SERVER_ID, SERVER_NAME, SERVER_TYPE, PARENT_SERVER_ID, WRENCH_DRIVE_SHARED_PATH) VALUES (63500, 'DRIVE-63500', 4, 1, {0}) RETURNING SERVER_ID", sShare);
            Query("INSERT INTO LOGIN_DETAILS (LOGIN_ID, LOGIN_NAME, WORKSTATION_ID, WORKSTATION_NAME, SERVER_ID) VALUES (63500, 'ADMIN', '127.0.0.1', 'tests', 63500) RETURNING LOGIN_ID");
            CDocument oDocument = SignedIn(63501, out CBaton oBaton);
            CBaton oDrive = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oDrive).ManageLogin(new CAccessControl(ref oDrive).GenerateToken("63500", "63500", "ADMIN", "127.0.0.1", ""), ref bIdle));
            CUtility oUtility = new CUtility(ref oDrive);
            int[] aiFiles = { AddDocument(oDocument, oBaton, Unique("OUT").Replace(' ', '-')).Item2, AddDocument(oDocument, oBaton, Unique("OUT").Replace(' ', '-')).Item2 };
            Query("UPDATE FILE_INDEX SET IS_CHECKEDOUT = 1, COUT_BY = 'ADMIN' WHERE FILE_ID IN ({0}, {1}) RETURNING FILE_ID", aiFiles[0].ToString(), aiFiles[1].ToString());
            foreach ((int iFileId, int iAddRemove, int[] aiListed) in new[] { (aiFiles[0], 1, new[] { aiFiles[0] }), (aiFiles[1], 1, aiFiles), (aiFiles[0], 2, new[] { aiFiles[1] }) })
            {
                Query("UPDATE SERVER_MST SET DOC_DIRTY = 1 WHERE SERVER_ID = 63500 RETURNING SERVER_ID");
                DataSet oInput = oUtility.GetSchemaManageWrenchDriveCheckOutXml();
                oInput.Tables["INPUT_MAIN"].Rows.Add(1, iFileId, iAddRemove);
                Assert.True(oUtility.ManageWrenchDriveCheckOutXml(oInput) == ReturnCode.Success, Messages(oDrive));
                DataSet oList = new DataSet();
                oList.ReadXml(System.IO.Path.Combine(sShare, "TEMP", "Checkout.xml"));
                Assert.Equal(aiListed, oList.Tables[0].Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["FILE_ID"])).ToArray());
                Assert.Equal(0, Convert.ToInt32(Scalar("SELECT DOC_DIRTY FROM SERVER_MST WHERE SERVER_ID = 63500")));
            }
            // The last one removed empties the list: the file is written again and the mark cleared.
            Query("UPDATE SERVER_MST SET DOC_DIRTY = 1 WHERE SERVER_ID = 63500 RETURNING SERVER_ID");
            DataSet oLast = oUtility.GetSchemaManageWrenchDriveCheckOutXml();
            oLast.Tables["INPUT_MAIN"].Rows.Add(1, aiFiles[1], 2);
            Assert.True(oUtility.ManageWrenchDriveCheckOutXml(oLast) == ReturnCode.Success, Messages(oDrive));
            Assert.DoesNotContain("<FILE_ID>" + aiFiles[1] + "</FILE_ID>", System.IO.File.ReadAllText(System.IO.Path.Combine(sShare, "TEMP", "Checkout.xml")));
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT DOC_DIRTY FROM SERVER_MST WHERE SERVER_ID = 63500")));
            DataSet oNoAction = oUtility.GetSchemaManageWrenchDriveCheckOutXml();
            oNoAction.Tables["INPUT_MAIN"].Rows.Add(1, aiFiles[0], null);
            Assert.NotEqual(ReturnCode.Success, oUtility.ManageWrenchDriveCheckOutXml(oNoAction));
            Assert.Contains(oDrive.Messages, m => m.Message == "Column ADD_REMOVE of input table INPUT_MAIN has no value in row 1.");
            // A drive folder is not made for an order that does not exist.
            DataSet oFolder = oUtility.GetSchemaWrenchDriveCreateFolder();
            oFolder.Tables["INPUT_MAIN"].Rows.Add(1, 999999999, 2, 0);
            oFolder.Tables["FOLDER_CREATION_LOGIC"].Rows.Add(1, (int)CEnumerator.NodeType.Custom, "FOLDER", "Drawings");
            Assert.NotEqual(ReturnCode.Success, oUtility.WrenchDriveCreateFolder(oFolder));
            Assert.Contains(oDrive.Messages, m => m.Message == "The order of the drive folder does not exist.");
            // Drive folders of a project, made automatically from its folder options under the drive share (root W:\Projects on drive W): the genealogy level's code
            // (a dynamic node) and a custom name; each is logged with its nodes. A second folder gives a second log.
            Query("UPDATE SERVER_MST SET WRENCH_DRIVE_LETTER = 'W' WHERE SERVER_ID = 63500 RETURNING SERVER_ID");
            int iOrderId = ProjectTests.CreatedProject(oBaton, ProjectTests.ProjectNode(63502, oBaton), Unique("DRV"));
            Query("INSERT INTO SYSTEM_OPTION (ORDER_ID, CONFIG_TYPE, ROOT_PATH, PATH_CREATION_TYPE, GEN_DISP_STYLE) VALUES ({0}::int, 2, 'W:\\Projects', 0, 0) RETURNING ORDER_ID", iOrderId.ToString());
            foreach (string sFolder in new[] { "Drawings", "Letters" })
            {
                oFolder = oUtility.GetSchemaWrenchDriveCreateFolder();
                oFolder.Tables["INPUT_MAIN"].Rows.Add(1, iOrderId, 2, 0);
                oFolder.Tables["FOLDER_CREATION_LOGIC"].Rows.Add(1, (int)CEnumerator.NodeType.Dynamic, "LEVEL1", null);
                oFolder.Tables["FOLDER_CREATION_LOGIC"].Rows.Add(1, (int)CEnumerator.NodeType.Custom, "FOLDER", sFolder);
                Assert.True(oUtility.WrenchDriveCreateFolder(oFolder) == ReturnCode.Success, Messages(oDrive));
                Assert.True(System.IO.Directory.Exists(System.IO.Path.Combine(sShare, "Projects", "DOCUMENTS", sFolder)));
                Assert.Equal("W:\\Projects\\DOCUMENTS\\" + sFolder, oFolder.Tables["INPUT_MAIN"].Rows[0]["PATH"]);
            }
            DataTable oLogs = Query("SELECT L.FOLDER_PATH, D.PATH_NODE_FIELD_VALUE FROM WRENCH_DRIVE_PATH_LOG L JOIN WRENCH_DRIVE_PATH_LOG_DET D ON D.LOG_ID = L.LOG_ID " +
                "WHERE L.ORDER_ID = {0}::int AND D.PATH_NODE_TYPE = 1 ORDER BY L.LOG_ID", iOrderId.ToString());
            Assert.Equal(new[] { "Drawings", "Letters" }, oLogs.Rows.Cast<DataRow>().Select(r => r["PATH_NODE_FIELD_VALUE"].ToString()).ToArray());
        }

        #endregion

        /// <summary>
        /// Comments consolidated onto a file that does not exist, and a reviewed file processed for one, are refused
        /// as such by their file checks (CommentConsolidation, ProcessReviewedComments), not as a file that is no PDF.
        /// </summary>
        [Fact]
        public void AReviewOfAFileThatDoesNotExistIsRefusedAsSuch()
        {
            CDocument oDocument = SignedIn(72401, out CBaton oBaton);
            DataSet oConsolidate = oDocument.GetSchemaCommentConsolidation();
            oConsolidate.Tables["INPUT_MAIN"].Rows.Add(1, 99972401, 0);
            oConsolidate.Tables["INPUT_COMMENTS"].Rows.Add(1, 99972401);
            Assert.NotEqual(ReturnCode.Success, oDocument.CommentConsolidation(oConsolidate));
            Assert.Contains("The file does not exist.", Messages(oBaton));
            oBaton.Messages.Clear();
            DataSet oReviewed = oDocument.GetSchemaReviewedComments();
            oReviewed.Tables["INPUT_MAIN"].Rows.Add(1, 99972401, "reviewed.pdf", "reviewed", "1", -1, -1, -1, 0);
            Assert.NotEqual(ReturnCode.Success, oDocument.ProcessReviewedComments(oReviewed));
            Assert.Contains("The file does not exist.", Messages(oBaton));
        }

        /// <summary>The default viewer's configuration is changed while it stays the default: its own row is no other default viewer.</summary>
        [Fact]
        public void TheDefaultViewersConfigurationIsChangedKeepingItDefault()
        {
            CDocument oDocument = SignedIn(72402, out CBaton oBaton);
            LiveCommentSessionConfig oConfig = new LiveCommentSessionConfig { VIEWER_TYPE_ID = 1, IS_DEFAULT_VIEWER = 1, DENY_FILE_EDIT = 1, INVITE_TRANSMITTAL_CC_RESOURCES = 1 };
            oDocument.RemoveLiveCommentConfiguration(oConfig);
            Assert.True(oDocument.CreateLiveCommentConfiguration(oConfig) == ReturnCode.Success, Messages(oBaton));
            oConfig.DENY_FILE_EDIT = 0;
            Assert.True(oDocument.UpdateLiveCommentConfiguration(oConfig) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT DENY_FILE_EDIT FROM CONFIG_LIVE_COMMENT_SESSION WHERE VIEWER_TYPE_ID = 1")));
            oDocument.RemoveLiveCommentConfiguration(oConfig);
        }
    }
}
