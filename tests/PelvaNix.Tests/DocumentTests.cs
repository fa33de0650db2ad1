using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using static PelvaNix.Tests.TestSession;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Jobs 27 and 28: documents registered, edited and read back through CDocument as the host calls it.</summary>
    public class DocumentTests
    {
        private static CDocument SignedIn(int iLoginId, out CBaton oBaton)
        {
            oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            return new CDocument(ref oBaton);
        }

        private static string Messages(CBaton oBaton)
        {
            return string.Join(" | ", oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>The add-document input for one document of type DOCUMENT under genealogy node 1.</summary>
        private static DataSet AddInput(CDocument oDocument, string sDocNo)
        {
            DataSet oInput = oDocument.GetSchemaAddDocument();
            DataRow oRow = oInput.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["DOC_TYPE"] = (int)CEnumerator.Document.DocumentType.DOCUMENT;
            oRow["GENO_KEY"] = 2;
            oRow["DOC_NO"] = sDocNo;
            oRow["DOC_DESCRIPTION"] = "Description of " + sDocNo;
            oRow["SHEET_NO"] = "1";
            oRow["NO_OF_SHEETS"] = 1;
            oRow["REV_SERIES_ID"] = 1;
            oRow["REV_NO_INDEX"] = 0;
            oInput.Tables["INPUT_MAIN"].Rows.Add(oRow);
            // The edit right on the genealogy node is a security grant of its own, not set up here; the
            // host skips it the way the code lets a caller (SKIP_EDIT_SECURITY).
            oInput.Tables["INPUT_MAIN"].Columns.Add("SKIP_EDIT_SECURITY", typeof(int));
            oRow["SKIP_EDIT_SECURITY"] = 1;
            return oInput;
        }

        public DocumentTests()
        {
            // The revision series 1 (0, A, B) and genealogy node 2 that the documents are filed under.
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

        #region Job 27: register a document

        [Fact]
        public void DocumentAddedIsStoredWithItsNumber()
        {
            CDocument oDocument = SignedIn(9700, out CBaton oBaton);
            string sDocNo = "DOC-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            DataSet oInput = AddInput(oDocument, sDocNo);
            Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
            string sDocId = oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString();
            Assert.Equal(sDocNo, Scalar("SELECT DOC_NO FROM DOC_INFO WHERE IDOC_ID = {0}", sDocId));
            Assert.Equal("Description of " + sDocNo, Scalar("SELECT DOC_DESCRIPTION FROM DOC_INFO WHERE IDOC_ID = {0}", sDocId));
            // The document has its own file record and its addition is logged.
            Assert.NotNull(Scalar("SELECT F.FILE_ID FROM FILE_INDEX F JOIN DOC_INFO D ON D.FILE_ID = F.FILE_ID WHERE D.IDOC_ID = {0}", sDocId));
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM DOC_OPERATION_LOG WHERE IDOC_ID = {0}", sDocId));
        }

        [Fact]
        public void SecondDocumentWithTheSameNumberAndSheetIsRefused()
        {
            CDocument oDocument = SignedIn(9701, out CBaton oBaton);
            string sDocNo = "DOC-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            DataSet oFirst = AddInput(oDocument, sDocNo);
            Assert.True(oDocument.AddDocument(ref oFirst) == ReturnCode.Success, Messages(oBaton));

            DataSet oSecond = AddInput(oDocument, sDocNo);
            Assert.Equal(ReturnCode.Failure, oDocument.AddDocument(ref oSecond));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("already exists"));
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM DOC_INFO WHERE DOC_NO = {0}", sDocNo));
        }

        #endregion

        #region Job 28: edit and read documents

        [Fact]
        public void DocumentAddedIsReadBackInItsDetailsAndInTheList()
        {
            CDocument oDocument = SignedIn(9710, out CBaton oBaton);
            string sDocNo = "DOC-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            DataSet oInput = AddInput(oDocument, sDocNo);
            Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
            int iDocId = Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);

            DataSet oDetails = null;
            Assert.True(oDocument.GetDocumentDetails(iDocId, ref oDetails, new List<CEnumerator.Document.DocumentProperties> { CEnumerator.Document.DocumentProperties.DocumentDetails }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("Description of " + sDocNo, oDetails.Tables["DOC_DETAILS"].Rows[0]["DOC_DESCRIPTION"].ToString());
            Assert.Equal(sDocNo, oDetails.Tables["DOC_DETAILS"].Rows[0]["DOC_NO"].ToString());

            DataSet oList = null;
            Assert.True(oDocument.GetDocumentList(new[] { iDocId }, ref oList) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(sDocNo, oList.Tables[0].Select("IDOC_ID = " + iDocId)[0]["DOC_NO"].ToString());
        }

        #endregion
    }
}
