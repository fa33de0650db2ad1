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
    /// <summary>Documents registered, edited and read back through CDocument as the host calls it.</summary>
    public class DocumentTests
    {
        internal static CDocument SignedIn(int iLoginId, out CBaton oBaton)
        {
            oBaton = new CBaton();
            bool bIdle = false;
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            GrantDocumentRights(oBaton);
            return new CDocument(ref oBaton);
        }

        private static string Messages(CBaton oBaton)
        {
            return string.Join(" | ", oBaton.Messages.Select(m => m.Message));
        }

        /// <summary>The user revision at index 1 of revision series 1, which other classes' tests share and may have filled first.</summary>
        private static string SeriesOneAtIndexOne()
        {
            return Scalar("SELECT EXTERNAL_REV_NO FROM REV_SERIES_DTL_MSTR WHERE REV_SERIES_ID = 1 AND INTERNAL_REV_NO = 1").ToString();
        }

        /// <summary>The add-document input for one document of type DOCUMENT under genealogy node 1.</summary>
        internal static DataSet AddInput(CDocument oDocument, string sDocNo)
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
            return oInput;
        }

        /// <summary>
        /// The administrator's rights on documents, granted as ManageSecurity grants them: editing on the document object
        /// type (the master level AddDocument checks) and, on genealogy node iGenoKey (2 unless given), editing work in progress (check-out and
        /// check-in of a document in that status) and handling old revisions (rolling a version back).
        /// </summary>
        private static void GrantDocumentRights(CBaton oBaton, int iGenoKey = 2)
        {
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.DOCUMENT, "ADMIN", (int)CEnumerator.Masters.Security.Edit);
            GrantOnNode(oBaton, iGenoKey, "ADMIN", (int)CEnumerator.Document.Security.EditWorkInProgress, (int)CEnumerator.Document.Security.AdminVersionRollback, (int)CEnumerator.Document.Security.Approve, (int)CEnumerator.Document.Security.Revoke, (int)CEnumerator.Document.Security.Delete, (int)CEnumerator.Document.Security.Revise);
        }

        /// <summary>A file of the temporary folder, as CreateTempFile writes it for the host to hand on (its URL).</summary>
        internal static string TempFile(CDocument oDocument, string sContent)
        {
            string sUrl = string.Empty;
            Assert.Equal(ReturnCode.Success, oDocument.CreateTempFile(new Wrench_DataContract.Document.CreateTempFile { CONTENT = sContent }, ref sUrl));
            return sUrl;
        }

        public DocumentTests()
        {
            // The project documents are registered in.
            Query("INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, ORDER_DESCRIPTION, GENO_KEY) VALUES (22000, 'PRJ-22000', 'Documents', 1) ON CONFLICT DO NOTHING RETURNING ORDER_ID");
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

        #region Register a document

        [Fact]
        public void DocumentAddedIsStoredWithItsNumber()
        {
            CDocument oDocument = SignedIn(22000, out CBaton oBaton);
            string sDocNo = "DOC-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            DataSet oInput = AddInput(oDocument, sDocNo);
            Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
            string sDocId = oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString();
            Assert.Equal(sDocNo, Scalar("SELECT DOC_NO FROM DOC_INFO WHERE IDOC_ID = {0}", sDocId));
            Assert.Equal("Description of " + sDocNo, Scalar("SELECT DOC_DESCRIPTION FROM DOC_INFO WHERE IDOC_ID = {0}", sDocId));
            // The document has its own file record and its addition is logged.
            Assert.NotNull(Scalar("SELECT F.FILE_ID FROM FILE_INDEX F JOIN DOC_INFO D ON D.FILE_ID = F.FILE_ID WHERE D.IDOC_ID = {0}", sDocId));
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM DOC_OPERATION_LOG WHERE IDOC_ID = {0}", sDocId));
            // A folder with no DP_LEVEL_DOC settings row (made without its parent's settings), by a user with no origin (Document #431).
            Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION) VALUES (76140, 0, 1, 'BARE', 'Bare') ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            GrantDocumentRights(oBaton, 76140);
            oInput = AddInput(oDocument, sDocNo + "-BARE");
            oInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] = 76140;
            Assert.True(oDocument.AddDocument(ref oInput) != ReturnCode.Failure, Messages(oBaton));
            // An origin given with its origin type (ORIGIN.ORIGIN, as ManageOrigin writes it; Document #113@CDocument.ValidateDocumentProperties) is kept;
            // the code under another type is refused.
            Query("INSERT INTO ORIGIN (ORIGIN_ID, ORIGIN_NAME, ORIGIN, ORIGIN_TYPE, ORIGIN_CODE) VALUES (22001, 'Contractor Ltd', 3, 'Contractor', 'CTR22001') ON CONFLICT DO NOTHING RETURNING ORIGIN_ID");
            foreach (string sType in new[] { "7", "3" })
            {
                oInput = AddInput(oDocument, sDocNo + "-" + sType);
                oInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN"] = "CTR22001";
                oInput.Tables["INPUT_MAIN"].Rows[0]["DOC_ORIGIN_TYPE"] = sType;
                oBaton.Messages.Clear();
                Assert.Equal(sType == "3", oDocument.AddDocument(ref oInput) == ReturnCode.Success);
                Assert.Equal(sType == "3" ? "" : "The document origin does not exist.", Messages(oBaton));
            }
            Assert.Equal("CTR22001", Scalar("SELECT DOC_ORIGIN FROM DOC_INFO WHERE DOC_NO = {0}", sDocNo + "-3"));
            // An older revision of the document (REVISION_STATUS 1, Document #109/#47/#209@CDocument.AddDocument) is registered below its
            // revisions and shown by GetDocumentRevisions; its user revision, once used, is refused (Document #400@CDocument.ValidateDocumentProperties).
            string sIndex1 = SeriesOneAtIndexOne();
            for (int i = 0; i < 2; i++)
            {
                oInput = AddInput(oDocument, sDocNo);
                oInput.Tables["INPUT_MAIN"].Rows[0]["REVISION_STATUS"] = 1;
                oInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"] = sIndex1;
                oInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"] = 1;
                oInput.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"] = 1;
                oBaton.Messages.Clear();
                Assert.Equal(i == 0, oDocument.AddDocument(ref oInput) == ReturnCode.Success);
                Assert.Equal(i == 0 ? "" : "The user revision given is already used.", Messages(oBaton));
            }
            DataSet oRevisions = null;
            Assert.True(oDocument.GetDocumentRevisions(new[] { int.Parse(sDocId) }, ref oRevisions) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("-10/" + sIndex1, oRevisions.Tables["DOC_DETAILS"].Select("IS_CURRENT = 0")[0]["INT_REV_NO"] + "/" + Scalar("SELECT USER_REV_NO_VALUE FROM DOC_INFO_REV WHERE IDOC_ID = {0}", sDocId));
        }

        [Fact]
        public void DocumentAddedFromATemplateNeedsAKnownTemplate()
        {
            CDocument oDocument = SignedIn(67301, out CBaton oBaton);
            // The template's file: a file registered with a document, as a template's file is kept in the vault.
            DataSet oFileDoc = AddInput(oDocument, Unique("TPL"));
            oFileDoc.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = TempFile(oDocument, "template sheet");
            oFileDoc.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = Unique("sheet").Replace(' ', '-') + ".txt";
            Assert.True(oDocument.AddDocument(ref oFileDoc) == ReturnCode.Success, Messages(oBaton));
            Query("INSERT INTO TEMPLATE_HEADER (TEMPLATE_ID, TEMPLATE_NAME, TEMPLATE_CATEGORY_ID, FILE_ID, FILE_NAMING_LOGIC) VALUES (673011, 'Sheet template', 1, {0}, 3) ON CONFLICT DO NOTHING RETURNING TEMPLATE_ID",
                  oFileDoc.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString());
            DataSet oInput = AddInput(oDocument, "DOC-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            oInput.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"] = 673011;
            Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(673011, Scalar("SELECT TEMPLATE_ID FROM DOC_INFO WHERE IDOC_ID = {0}", oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString()));
            // The document gets its own copy of the template's file, named after the document's number (the template's naming logic 3).
            DataTable oCopy = Query("SELECT F.FILE_ID, F.ORIGINAL_F_NAME FROM FILE_INDEX F JOIN DOC_INFO D ON D.FILE_ID = F.FILE_ID WHERE D.IDOC_ID = {0}", oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString());
            Assert.NotEqual(oFileDoc.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), oCopy.Rows[0]["FILE_ID"].ToString());
            Assert.Equal(oInput.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"] + ".txt", oCopy.Rows[0]["ORIGINAL_F_NAME"].ToString());

            DataSet oUnknown = AddInput(oDocument, "DOC-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            oUnknown.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"] = 673019;
            Assert.Equal(ReturnCode.Failure, oDocument.AddDocument(ref oUnknown));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("template"));

            // A template whose file is not in the vault stops at the copy with its message alone.
            Query("INSERT INTO TEMPLATE_HEADER (TEMPLATE_ID, TEMPLATE_NAME, TEMPLATE_CATEGORY_ID, FILE_ID, FILE_NAMING_LOGIC) VALUES (673012, 'Lost template', 1, 67301299, 3) ON CONFLICT DO NOTHING RETURNING TEMPLATE_ID");
            DataSet oLost = AddInput(oDocument, "DOC-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            oLost.Tables["INPUT_MAIN"].Rows[0]["TEMPLATE_ID"] = 673012;
            int iBefore = oBaton.Messages.Count;
            Assert.Equal(ReturnCode.Failure, oDocument.AddDocument(ref oLost));
            Assert.Equal(new[] { "The file does not exist." }, oBaton.Messages.Skip(iBefore).Select(m => m.Message));
        }

        [Fact]
        public void SecondDocumentWithTheSameNumberAndSheetIsRefused()
        {
            CDocument oDocument = SignedIn(22002, out CBaton oBaton);
            string sDocNo = "DOC-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            DataSet oFirst = AddInput(oDocument, sDocNo);
            Assert.True(oDocument.AddDocument(ref oFirst) == ReturnCode.Success, Messages(oBaton));

            DataSet oSecond = AddInput(oDocument, sDocNo);
            Assert.Equal(ReturnCode.Failure, oDocument.AddDocument(ref oSecond));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("already exists"));
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM DOC_INFO WHERE DOC_NO = {0}", sDocNo));

            // So is one with a life-cycle status that does not exist (Document 319@CDocument.ValidateDocumentProperties).
            DataSet oNoStatus = AddInput(oDocument, sDocNo + "-LCS");
            oNoStatus.Tables["INPUT_MAIN"].Rows[0]["LCS_CODE"] = "NO-SUCH-LCS";
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.AddDocument(ref oNoStatus));
            Assert.Equal("The life-cycle status does not exist.", Messages(oBaton));

            // And a document of the attachment type, checked as a correspondence, without its correspondence details (94@CDocument.ValidateDocumentProperties).
            DataSet oAttachment = AddInput(oDocument, sDocNo + "-ATT");
            oAttachment.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"] = (int)CEnumerator.Document.DocumentTypes.Attachment;
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.AddDocument(ref oAttachment));
            Assert.Equal("Give the correspondence details of the document, with its mail direction.", Messages(oBaton));
            // With them, it is linked into one thread at a time (324@CDocument.ValidateDocumentProperties).
            DataRow oMail = oAttachment.Tables["INPUT_DOC_CORRESPONDENCE"].NewRow();
            oMail["PROCESS_ID"] = 1;
            oMail["MAIL_DIRECTION"] = 1;
            oAttachment.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Add(oMail);
            oAttachment.Tables["INPUT_DOC_CORRESPONDENCE_LINK"].Rows.Add(1, 1);
            oAttachment.Tables["INPUT_DOC_CORRESPONDENCE_LINK"].Rows.Add(1, 2);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.AddDocument(ref oAttachment));
            Assert.Contains(oBaton.Messages, m => m.Message == "Only one correspondence can be linked or de-linked at a time.");
        }

        /// <summary>A document number with an apostrophe is registered (Document #317@CDocument.ValidateDocumentProperties takes it quoted).</summary>
        [Fact]
        public void DocumentNumberWithAnApostropheIsRegistered()
        {
            CDocument oDocument = SignedIn(22003, out CBaton oBaton);
            string sDocNo = "O'NEILL-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            DataSet oInput = AddInput(oDocument, sDocNo);
            Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(sDocNo, Scalar("SELECT DOC_NO FROM DOC_INFO WHERE IDOC_ID = {0}", oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString()));
        }

        /// <summary>A document without its revision index, a required value of the add (CDocument.ValidateDataAddDocument), is refused and not written.</summary>
        [Fact]
        public void DocumentWithoutItsRevisionIndexIsRefused()
        {
            CDocument oDocument = SignedIn(22004, out CBaton oBaton);
            string sDocNo = "DOC-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            DataSet oInput = AddInput(oDocument, sDocNo);
            oInput.Tables["INPUT_MAIN"].Rows[0]["REV_NO_INDEX"] = DBNull.Value;
            Assert.Equal(ReturnCode.Failure, oDocument.AddDocument(ref oInput));
            Assert.Equal("Column REV_NO_INDEX of input table INPUT_MAIN has no value in row 1.", Messages(oBaton));
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM DOC_INFO WHERE DOC_NO = {0}", sDocNo));
        }

        /// <summary>
        /// A document registered in a project with its file (the URL of a temporary file, as the host uploads it) is
        /// checked out, checked in as a new version, rolled back to its first version and its file renamed; each step
        /// is read back through the file's properties. A second check-out of the same file is refused.
        /// </summary>
        [Fact]
        public void DocumentRegisteredWithItsFileIsCheckedOutCheckedInRolledBackAndRenamed()
        {
            CDocument oDocument = SignedIn(22001, out CBaton oBaton);
            string sName = Unique("spec").Replace(' ', '-');
            DataSet oInput = AddInput(oDocument, Unique("DOC"));
            oInput.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] = 22000;
            oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = TempFile(oDocument, "first version");
            oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = sName + ".txt";
            // Filed in a folder made through CreateGenealogy, which takes its parent's DP_LEVEL_DOC settings (a root with defaults, as the
            // seeded DOCUMENTS root, which other tests fill with documents) that the check-in reads.
            Query("INSERT INTO GENEALOGY (GENO_KEY, PARENT_GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (76850, NULL, 0, 1, 'SPECS', 'Specifications', '76850') ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            Query("INSERT INTO DP_LEVEL_DOC (GENO_KEY) VALUES (76850) ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            Wrench_DataContract.Genealogy.Genealogy oFolder = new Wrench_DataContract.Genealogy.Genealogy { PARENT_GENO_KEY = 76850, LEVEL_CODE = sName, LEVEL_DESCRIPTION = "Specifications" };
            Assert.True(new CGenealogy(ref oBaton).CreateGenealogy(oFolder) == ReturnCode.Success, Messages(oBaton));
            GrantDocumentRights(oBaton, oFolder.GENO_KEY.Value);
            oInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] = oFolder.GENO_KEY.Value;
            Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
            int iDocId = Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
            int iFileId = Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"]);
            DataTable oFile = oDocument.GetFileProperties(iFileId);
            Assert.Equal(sName + ".txt", oFile.Rows[0]["ORIGINAL_F_NAME"].ToString());
            Assert.Equal(iDocId.ToString(), oFile.Rows[0]["IDOC_ID"].ToString());

            DataSet oCheckOut = oDocument.GetSchemaCheckOut(), oXref = null;
            oCheckOut.Tables["INPUT_MAIN"].Rows.Add(1, iFileId, "tests", "/tmp/tests");
            Assert.True(oDocument.CheckOut(ref oCheckOut, ref oXref) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("1", oDocument.GetFileProperties(iFileId).Rows[0]["IS_CHECKEDOUT"].ToString());
            // While it is checked out it is not revised (Document 3@CDocument.ValidateRevise, DocumentIsInCheckedOutState).
            DataSet oRevise = ReviseInput(oDocument, iDocId);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.Revise(oRevise, false, false));
            Assert.Contains("A checked-out document cannot be revised.", Messages(oBaton));
            oCheckOut = oDocument.GetSchemaCheckOut();
            oCheckOut.Tables["INPUT_MAIN"].Rows.Add(1, iFileId, "tests", "/tmp/tests");
            Assert.NotEqual(ReturnCode.Success, oDocument.CheckOut(ref oCheckOut, ref oXref));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("already checked out"));

            // A check-out undone leaves the file as it was; undoing it twice is refused.
            DataSet oUndo = oDocument.GetSchemaUndoCheckOut();
            oUndo.Tables["INPUT_MAIN"].Rows.Add(1, iFileId);
            Assert.True(oDocument.UndoCheckOutDocument(ref oUndo) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("0", oDocument.GetFileProperties(iFileId).Rows[0]["IS_CHECKEDOUT"].ToString());
            oUndo = oDocument.GetSchemaUndoCheckOut();
            oUndo.Tables["INPUT_MAIN"].Rows.Add(1, iFileId);
            Assert.NotEqual(ReturnCode.Success, oDocument.UndoCheckOutDocument(ref oUndo));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("is not checked out"));
            oCheckOut = oDocument.GetSchemaCheckOut();
            oCheckOut.Tables["INPUT_MAIN"].Rows.Add(1, iFileId, "tests", "/tmp/tests");
            Assert.True(oDocument.CheckOut(ref oCheckOut, ref oXref) == ReturnCode.Success, Messages(oBaton));
            // A checked-out document is not deleted (BizLogic 26@CDocument.UndoCheckOut, the delete check).
            DataSet oDelete = oDocument.GetSchemaDeleteDocument();
            oDelete.Tables["INPUT_MAIN"].Rows.Add(1, iDocId, -1);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.DeleteDocument(oDelete));
            Assert.Contains("A checked-out document cannot be deleted.", Messages(oBaton));

            DataSet oCheckIn = new DataSet();
            DataTable oMain = oCheckIn.Tables.Add("INPUT_MAIN");
            foreach (string sColumn in new[] { "PROCESS_ID", "FILE_ID", "REV_NO_INDEX", "USER_REV_NO_INDEX", "USER_REV_NO_VALUE", "TEMP_FILE_URL", "COMMENTS", "SOURCE_LOCATION",
                "FILE_COMPOSITION", "ORIGINAL_F_NAME", "FILE_TYPE", "FILE_LAST_MODIFIED_ON", "IS_PUBLISHED", "IS_ENCRYPTED", "NEW_FILE_ID", "MANAGE_PRESERVED_FILE", "LCS_CODE",
                "USER_REV_SERIES_ID", "REV_NO_VALUE", "USER_REV_NO_STATUS", "GPS_LATITUDE", "GPS_LONGITUDE", "GPS_ALTITUDE", "GPS_LOCATION" })
            {
                oMain.Columns.Add(sColumn);
            }
            DataRow oRow = oMain.NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["FILE_ID"] = iFileId;
            oRow["TEMP_FILE_URL"] = TempFile(oDocument, "second version");
            oRow["COMMENTS"] = "second version";
            oRow["FILE_COMPOSITION"] = 0;
            oRow["ORIGINAL_F_NAME"] = sName + ".txt";
            oRow["FILE_TYPE"] = ".txt";
            oMain.Rows.Add(oRow);
            // A file type restricted on the document's folder is not checked in (Document 34@CDocument.ValidateCheckin).
            Query("INSERT INTO RESTRICTED_FILE_TYPES (FILE_TYPE, OBJECT_TYPE, OBJECT_ID, OBJECT_SUB_TYPE, IS_MODULE_RESTRICTION_EXIST) SELECT '.rstr', {1}::int, GENO_KEY, 0, 0 FROM DOC_INFO WHERE IDOC_ID = {0}::int RETURNING FILE_TYPE",
                iDocId.ToString(), ((int)CEnumerator.Objects.InboxDocument).ToString());
            oRow["ORIGINAL_F_NAME"] = sName + ".rstr";
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.Checkin(oCheckIn, false));
            Assert.Equal("Files of this type are restricted and cannot be uploaded.", Messages(oBaton));
            oRow["ORIGINAL_F_NAME"] = sName + ".txt";
            // So are an unknown file (the file look-up's refusal in Document 24@CDocument.ValidateCheckin) and, once checked in, a file not checked out (37@CDocument.ValidateCheckin).
            oRow["FILE_ID"] = 99929001;
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.Checkin(oCheckIn, false));
            Assert.Equal("The check-in failed: The file does not exist.", Messages(oBaton));
            oRow["FILE_ID"] = iFileId;
            Assert.True(oDocument.Checkin(oCheckIn, false) == ReturnCode.Success, Messages(oBaton));
            int iNewFileId = Convert.ToInt32(oRow["NEW_FILE_ID"]);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.Checkin(oCheckIn, false));
            Assert.Contains("The file is not checked out.", Messages(oBaton));
            oFile = oDocument.GetFileProperties(iNewFileId);
            Assert.Equal("1", oFile.Rows[0]["VERSION_NO"].ToString());
            Assert.Equal("0", oFile.Rows[0]["IS_CHECKEDOUT"].ToString());
            Assert.Equal("0", oDocument.GetFileProperties(iFileId).Rows[0]["VERSION_NO"].ToString());

            DataSet oRollBack = oDocument.GetSchemaRollBackVersion();
            oRollBack.Tables["INPUT_MAIN"].Rows.Add(1, iDocId, 0, 0);
            Assert.True(oDocument.RollBackVersion(oRollBack) == ReturnCode.Success, Messages(oBaton));
            int iRolledBackFileId = Convert.ToInt32(Scalar("SELECT FILE_ID FROM DOC_INFO WHERE IDOC_ID = {0}", iDocId.ToString()));
            oFile = oDocument.GetFileProperties(iRolledBackFileId);
            Assert.Equal("2", oFile.Rows[0]["VERSION_NO"].ToString());
            Assert.Contains("rollbacked to old version 0", oFile.Rows[0]["CIN_COMMENT"].ToString());

            Assert.True(oDocument.RenameFile(new Wrench_DataContract.Document.FileRename { FILE_ID = iRolledBackFileId, FILE_NAME = sName + "-renamed.txt" }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(sName + "-renamed.txt", oDocument.GetFileProperties(iRolledBackFileId).Rows[0]["ORIGINAL_F_NAME"].ToString());
            // The vault copy follows the new name.
            Assert.True(oDocument.ManageVault(iRolledBackFileId) == ReturnCode.Success, Messages(oBaton));
            Assert.EndsWith(iRolledBackFileId + "_" + sName + "-renamed.txt", oDocument.GetFileProperties(iRolledBackFileId).Rows[0]["VAULT_PATH"].ToString());

            // The file is replaced by another: the document takes a new file with the new content.
            DataSet oReplace = oDocument.GetSchemaReplace();
            DataRow oNew = oReplace.Tables["INPUT_MAIN"].NewRow();
            oNew["PROCESS_ID"] = 1;
            oNew["FILE_ID"] = iRolledBackFileId;
            oNew["TEMP_FILE_URL"] = TempFile(oDocument, "replaced");
            oNew["ORIGINAL_F_NAME"] = sName + "-replaced.txt";
            oNew["FILE_TYPE"] = ".txt";
            oNew["FILE_COMPOSITION"] = 0;
            oReplace.Tables["INPUT_MAIN"].Rows.Add(oNew);
            Assert.True(oDocument.Replace(oReplace) == ReturnCode.Success, Messages(oBaton));
            int iReplacedFileId = Convert.ToInt32(Scalar("SELECT FILE_ID FROM DOC_INFO WHERE IDOC_ID = {0}", iDocId.ToString()));
            Assert.Equal(sName + "-replaced.txt", oDocument.GetFileProperties(iReplacedFileId).Rows[0]["ORIGINAL_F_NAME"].ToString());
            Assert.Equal("replaced", System.IO.File.ReadAllText(VaultFile(oDocument, iReplacedFileId)));
            // A checked-out file is not replaced.
            oCheckOut = oDocument.GetSchemaCheckOut();
            oCheckOut.Tables["INPUT_MAIN"].Rows.Add(1, iReplacedFileId, "tests", "/tmp/tests");
            Assert.True(oDocument.CheckOut(ref oCheckOut, ref oXref) == ReturnCode.Success, Messages(oBaton));
            oReplace.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"] = iReplacedFileId;
            oReplace.Tables["INPUT_MAIN"].Rows[0]["TEMP_FILE_URL"] = TempFile(oDocument, "refused");
            Assert.NotEqual(ReturnCode.Success, oDocument.Replace(oReplace));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("checked out"));
        }

        /// <summary>The local path of a file kept in the vault under FileManagerRoot.</summary>
        private static string VaultFile(CDocument oDocument, int iFileId)
        {
            string sVaultPath = oDocument.GetFileProperties(iFileId).Rows[0]["VAULT_PATH"].ToString().Replace('\\', '/');
            return System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["FileManagerRoot"], sVaultPath);
        }

        /// <summary>
        /// Two documents registered in bulk (AddDocumentBulk) are read back with their details; a third row with a number
        /// already taken is refused in its own row. Two documents registered without their files get them afterwards: one by
        /// BulkFileUpload into its file record, one by BulkFileRegister of a file staged as an attachment (ManageFile); the
        /// uploaded files are registered with their paths (RegisterFiles, read back by GetRegisteredFiles) and both are
        /// replaced in bulk (BulkReplace). Each entry refuses its own mistake.
        /// </summary>
        [Fact]
        public void DocumentsRegisteredInBulkGetTheirFilesUploadedRegisteredAndReplaced()
        {
            CDocument oDocument = SignedIn(48000, out CBaton oBaton);
            string sDocNo = Unique("BULK").Replace(' ', '-');
            DataSet oBulk = AddInput(oDocument, sDocNo + "-1");
            DataRow oRow = oBulk.Tables["INPUT_MAIN"].Rows[0];
            foreach (string sSuffix in new[] { "-2", "-1" })
            {
                DataRow oCopy = oBulk.Tables["INPUT_MAIN"].NewRow();
                oCopy.ItemArray = oRow.ItemArray;
                oCopy["PROCESS_ID"] = oBulk.Tables["INPUT_MAIN"].Rows.Count + 1;
                oCopy["DOC_NO"] = sDocNo + sSuffix;
                oBulk.Tables["INPUT_MAIN"].Rows.Add(oCopy);
            }
            oDocument.AddDocumentBulk(ref oBulk, false, false);
            foreach (string sSuffix in new[] { "-1", "-2" })
            {
                int iDocId = Convert.ToInt32(Scalar("SELECT IDOC_ID FROM DOC_INFO WHERE DOC_NO = {0}", sDocNo + sSuffix));
                DataSet oDetails = null;
                Assert.True(oDocument.GetDocumentDetails(iDocId, ref oDetails, new List<CEnumerator.Document.DocumentProperties> { CEnumerator.Document.DocumentProperties.DocumentDetails }) == ReturnCode.Success, Messages(oBaton));
                Assert.Equal("Description of " + sDocNo + "-1", oDetails.Tables["DOC_DETAILS"].Rows[0]["DOC_DESCRIPTION"].ToString());
            }
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM DOC_INFO WHERE DOC_NO = {0}", sDocNo + "-1"));
            Assert.Contains("already exists", oBulk.Tables["INPUT_MAIN"].Select("PROCESS_ID = 3")[0]["ERROR_MESSAGE_"].ToString());

            List<int> liDocIds = new List<int>(), liFileIds = new List<int>();
            for (int i = 0; i < 2; i++)
            {
                DataSet oInput = AddInput(oDocument, Unique("PLACE").Replace(' ', '-'));
                oInput.Tables["INPUT_MAIN"].Rows[0]["IS_PHYSICAL_FILE_AVAILABLE"] = 0;
                Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
                liDocIds.Add(Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]));
                liFileIds.Add(Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"]));
            }
            Wrench_DataContract.Document.BulkFileUpload oUpload = new Wrench_DataContract.Document.BulkFileUpload { FILE_ID = liFileIds[0], FILE_NAME_WITH_EXTENSION = "uploaded.txt", TEMP_FILE_URL = TempFile(oDocument, "uploaded") };
            Assert.True(oDocument.BulkFileUpload(oUpload) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("uploaded.txt", oDocument.GetFileProperties(liFileIds[0]).Rows[0]["ORIGINAL_F_NAME"].ToString());
            Assert.Equal("uploaded", System.IO.File.ReadAllText(VaultFile(oDocument, liFileIds[0])));
            Assert.NotEqual(ReturnCode.Success, oDocument.BulkFileUpload(oUpload));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("already been uploaded"));

            DataSet oStaged = oDocument.GetSchemaManageFile();
            oStaged.Tables["INPUT_MAIN"].Rows.Add(1, DBNull.Value, (int)CEnumerator.MetaSOAmementsRelations.DMS, DBNull.Value, "staged.txt", TempFile(oDocument, "staged"));
            Assert.True(oDocument.ManageFile(ref oStaged) == ReturnCode.Success, Messages(oBaton));
            int iStagedFileId = Convert.ToInt32(oStaged.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"]);
            Wrench_DataContract.Document.BulkFileRegister oRegister = new Wrench_DataContract.Document.BulkFileRegister { IDOC_ID = liDocIds[1], INT_REV_NO = 0, NEW_FILE_ID = liFileIds[0] };
            Assert.NotEqual(ReturnCode.Success, oDocument.BulkFileRegister(oRegister));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("Only a file uploaded as a document attachment"));
            oRegister.NEW_FILE_ID = iStagedFileId;
            Assert.True(oDocument.BulkFileRegister(oRegister) == ReturnCode.Success, Messages(oBaton));
            DataSet oDocDetails = null;
            Assert.True(oDocument.GetDocumentDetails(liDocIds[1], ref oDocDetails, new List<CEnumerator.Document.DocumentProperties> { CEnumerator.Document.DocumentProperties.DocumentDetails }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(iStagedFileId.ToString(), oDocDetails.Tables["DOC_DETAILS"].Rows[0]["FILE_ID"].ToString());
            liFileIds[1] = iStagedFileId;

            for (int i = 0; i < 2; i++)
            {
                DataSet oFiles = oDocument.GetSchemaRegisterFiles();
                oFiles.Tables["INPUT_MAIN"].Rows.Add(1, liDocIds[i], liFileIds[i], 22000, "/projects/22000/file-" + i + ".txt", DBNull.Value);
                Assert.True(oDocument.RegisterFiles(oFiles) == ReturnCode.Success, Messages(oBaton));
            }
            DataSet oRegistered = null;
            Assert.True(oDocument.GetRegisteredFiles(ref oRegistered, null) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("/projects/22000/file-1.txt", oRegistered.Tables[0].Select("IDOC_ID = " + liDocIds[1])[0]["FILE_PATH"].ToString());
            Assert.Equal("staged.txt", oRegistered.Tables[0].Select("IDOC_ID = " + liDocIds[1])[0]["ORIGINAL_F_NAME"].ToString());
            // A request without the document column is refused.
            DataSet oNoDocument = oDocument.GetSchemaRegisterFiles();
            oNoDocument.Tables["INPUT_MAIN"].Columns.Remove("IDOC_ID");
            oNoDocument.Tables["INPUT_MAIN"].Rows.Add(1, liFileIds[0], 22000, "/projects/none.txt", DBNull.Value);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.RegisterFiles(oNoDocument));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("IDOC_ID"));

            DataSet oReplace = oDocument.GetSchemaReplace();
            for (int i = 0; i < 3; i++)
            {
                DataRow oNew = oReplace.Tables["INPUT_MAIN"].NewRow();
                oNew["PROCESS_ID"] = i + 1;
                oNew["FILE_ID"] = i < 2 ? liFileIds[i] : 99948000;
                oNew["TEMP_FILE_URL"] = TempFile(oDocument, "bulk replaced " + i);
                oNew["ORIGINAL_F_NAME"] = "bulk-replaced-" + i + ".txt";
                oNew["FILE_TYPE"] = ".txt";
                oNew["FILE_COMPOSITION"] = 0;
                oReplace.Tables["INPUT_MAIN"].Rows.Add(oNew);
            }
            oDocument.BulkReplace(oReplace);
            for (int i = 0; i < 2; i++)
            {
                int iFileId = Convert.ToInt32(Scalar("SELECT FILE_ID FROM DOC_INFO WHERE IDOC_ID = {0}", liDocIds[i].ToString()));
                Assert.Equal("bulk-replaced-" + i + ".txt", oDocument.GetFileProperties(iFileId).Rows[0]["ORIGINAL_F_NAME"].ToString());
            }
            Assert.NotEqual((int)ReturnCode.Success, Convert.ToInt32(oReplace.Tables["INPUT_MAIN"].Select("PROCESS_ID = 3")[0]["_PROCESS_STATUS_"]));
            Assert.Contains("does not exist", oReplace.Tables["INPUT_MAIN"].Select("PROCESS_ID = 3")[0]["_NUCLEUS_ERROR_MESSAGE_"].ToString());
        }

        /// <summary>
        /// A batch of two documents' files is created (CreateFileBatch), edited with a third file (UpdateFileBatch) and
        /// removed (RemoveFileBatch), each read back from the batch tables; a file linked to a document that does not exist,
        /// an edit of a batch that does not exist and the removal of a removed batch are refused.
        /// </summary>
        [Fact]
        public void FileBatchIsCreatedEditedAndRemoved()
        {
            CDocument oDocument = SignedIn(48001, out CBaton oBaton);
            List<int> liDocIds = new List<int>(), liFileIds = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                DataSet oInput = AddInput(oDocument, Unique("BATCH").Replace(' ', '-'));
                oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = TempFile(oDocument, "batch " + i);
                oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = "batch-" + i + ".txt";
                Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
                liDocIds.Add(Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]));
                liFileIds.Add(Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"]));
            }
            DataSet oBatch = oDocument.GetSchemaCreateFileBatch();
            oBatch.Tables["INPUT_MAIN"].Rows.Add(1, DateTime.Now.AddDays(7), "for review", 0);
            oBatch.Tables["INPUT_FILES"].Rows.Add(1, liFileIds[0], liDocIds[0], 0);
            oBatch.Tables["INPUT_FILES"].Rows.Add(1, liFileIds[1], liDocIds[1], 0);
            Assert.True(oDocument.CreateFileBatch(oBatch) == ReturnCode.Success, Messages(oBaton));
            string sBatchId = oBatch.Tables["INPUT_MAIN"].Rows[0]["BATCH_ID"].ToString();
            Assert.Equal("for review", Scalar("SELECT REMARKS FROM FILE_BATCH WHERE BATCH_ID = {0}", sBatchId));
            Assert.Equal(2L, Scalar("SELECT COUNT(*) FROM FILE_BATCH_DTL WHERE BATCH_ID = {0}", sBatchId));
            DataSet oUnknownLink = oDocument.GetSchemaCreateFileBatch();
            oUnknownLink.Tables["INPUT_MAIN"].Rows.Add(1, DateTime.Now.AddDays(7), "unknown", 0);
            oUnknownLink.Tables["INPUT_FILES"].Rows.Add(1, liFileIds[2], 99948001, 0);
            Assert.NotEqual(ReturnCode.Success, oDocument.CreateFileBatch(oUnknownLink));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("does not exist"));
            // A file that does not exist is refused as such, not as a file not yet uploaded.
            oBaton.Messages.Clear();
            oUnknownLink.Tables["INPUT_FILES"].Rows[0]["FILE_ID"] = 99948003;
            Assert.NotEqual(ReturnCode.Success, oDocument.CreateFileBatch(oUnknownLink));
            Assert.Contains(oBaton.Messages, m => m.Message == "The file does not exist.");

            DataSet oUpdate = oDocument.GetSchemaUpdateFileBatch();
            oUpdate.Tables["INPUT_MAIN"].Rows.Add(1, sBatchId, DBNull.Value, "reviewed", DBNull.Value);
            oUpdate.Tables["INPUT_FILES"].Rows.Add(1, liFileIds[2], liDocIds[2], 0);
            Assert.True(oDocument.UpdateFileBatch(oUpdate) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("reviewed", Scalar("SELECT REMARKS FROM FILE_BATCH WHERE BATCH_ID = {0}", sBatchId));
            Assert.Equal(3L, Scalar("SELECT COUNT(*) FROM FILE_BATCH_DTL WHERE BATCH_ID = {0}", sBatchId));
            oUpdate.Tables["INPUT_MAIN"].Rows[0]["BATCH_ID"] = 99948002;
            Assert.NotEqual(ReturnCode.Success, oDocument.UpdateFileBatch(oUpdate));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("The batch does not exist"));

            DataSet oRemove = oDocument.GetSchemaRemoveFileBatch();
            oRemove.Tables["INPUT_MAIN"].Rows.Add(1, sBatchId);
            Assert.True(oDocument.RemoveFileBatch(oRemove) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM FILE_BATCH_DTL WHERE BATCH_ID = {0}", sBatchId));
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM FILE_BATCH WHERE BATCH_ID = {0}", sBatchId));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.RemoveFileBatch(oRemove));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("The batch does not exist"));
        }

        /// <summary>
        /// Through the gateways: the thumbnail of a document's image file is kept for the file and given back (ManageThumbnail),
        /// while a text file is refused; a guest signed in with a registration code is given the folder of
        /// temporary files (GetTempFilePath), which a session token that is not a guest's is refused.
        /// </summary>
        [Fact]
        public void GatewaysGiveTheThumbnailOfAnImageAndTheTempFolderToAGuest()
        {
            string sToken = TestSession.Open(48002);
            CDocument oDocument = SignedIn(48003, out CBaton oBaton);
            List<int> liFileIds = new List<int>();
            foreach (string sExtension in new[] { ".png", ".txt" })
            {
                DataSet oInput = AddInput(oDocument, Unique("IMG").Replace(' ', '-'));
                oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = TempFile(oDocument, "image bytes");
                oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = "picture" + sExtension;
                Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
                liFileIds.Add(Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"]));
            }
            // The thumbnail made by the client is kept for the file and given back.
            string sBase64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("thumbnail bytes"));
            Wrench_DataContract.Utilities.ProcessResponse oResponse = new GateWay.CDocument().ManageThumbnail(new Wrench_DataContract.Document.ThumbnailRequest { Token = sToken,
                thumbnailHeaders = new List<Wrench_DataContract.Document.ThumbnailHeader> { new Wrench_DataContract.Document.ThumbnailHeader { PROCESS_ID = 1, FILE_ID = liFileIds[0], BASE_64_STRING = sBase64, SIZE = 64 } } });
            Assert.True(sBase64 == oResponse.ObjectInfo.Single().Info, string.Join(" | ", oResponse.ProcessDetails.SelectMany(p => p.Errors)));
            Assert.Equal(sBase64, Scalar("SELECT BASE64_STRING FROM FILE_THUMBNAIL_INDEX WHERE FILE_ID = {0}", liFileIds[0].ToString()));
            oResponse = new GateWay.CDocument().ManageThumbnail(new Wrench_DataContract.Document.ThumbnailRequest { Token = sToken,
                thumbnailHeaders = new List<Wrench_DataContract.Document.ThumbnailHeader> { new Wrench_DataContract.Document.ThumbnailHeader { PROCESS_ID = 1, FILE_ID = liFileIds[1], BASE_64_STRING = sBase64 } } });
            Assert.Contains(oResponse.ProcessDetails.SelectMany(p => p.Errors), m => m.Contains("only of an image file"));

            string sCode = Unique("REG").Replace(' ', '-'), sOTP = null;
            Assert.Equal(ReturnCode.Success, new CUtility(ref oBaton).GenerateOTP(new WrenchOTP { AUTHENTICATION_ID = sCode, AUTHENTICATION_TYPE = 1, OBJECT_TYPE = 7, OBJECT_ID = 48003, OTP_TYPE = 1, OTP_LENGTH = 6 }, ref sOTP));
            CBaton oGuest = new CBaton();
            string sGuestToken = (string)new CAccessControl(ref oGuest).GuestLogin(new GuestLoginRequest { AUTHENTICATION_ID = sCode, AUTHENTICATION_KEY = sOTP, AUTHENTICATION_TYPE = 1 }).DataList["LOGIN"][0].Single().Value;
            DataResponse oTemp = new GateWay.CFileManager().GetTempFilePath(Request(sGuestToken));
            Assert.Equal(new Wrench_FileManager.CFileManager(ref oBaton).GetTempFilePath(), Field(oTemp.DataList["TEMP_PATH"].Single(), "TEMP_PATH"));
            oTemp = new GateWay.CFileManager().GetTempFilePath(Request(sToken));
            Assert.False(oTemp.DataList.ContainsKey("TEMP_PATH"));
            Assert.Contains(oTemp.ProcessDetails.SelectMany(p => p.Errors), m => m.Contains("token"));
        }

        /// <summary>
        /// A thumbnail made again for a file that has one replaces it (ManageThumbnail): the file keeps one thumbnail row.
        /// </summary>
        [Fact]
        public void ThumbnailMadeAgainReplacesTheFilesThumbnail()
        {
            CDocument oDocument = SignedIn(48004, out CBaton oBaton);
            DataSet oInput = AddInput(oDocument, Unique("IMG").Replace(' ', '-'));
            oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = TempFile(oDocument, "image bytes");
            oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = "picture.png";
            Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
            int iFileId = Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"]);
            foreach (string sBase64 in new[] { "Zmlyc3Q=", "c2Vjb25k" })
            {
                string sThumbnail = sBase64;
                Assert.True(oDocument.ManageThumbnail(new Wrench_DataContract.Document.ThumbnailHeader { PROCESS_ID = 1, FILE_ID = iFileId, BASE_64_STRING = sBase64, SIZE = 64 }, ref sThumbnail) == ReturnCode.Success, Messages(oBaton));
            }
            Assert.Equal("c2Vjb25k", Scalar("SELECT string_agg(BASE64_STRING, ',') FROM FILE_THUMBNAIL_INDEX WHERE FILE_ID = {0}", iFileId.ToString()));
        }

        /// <summary>
        /// Two correspondences (DOC_TYPE 28) registered with their mail row are read back through
        /// GetDocumentDetails, each subject following its document's description (query 1033); one without its
        /// correspondence row is refused.
        /// </summary>
        [Fact]
        public void CorrespondenceRegisteredIsReadBackWithItsSubject()
        {
            CDocument oDocument = SignedIn(59600, out CBaton oBaton);
            List<int> liDocIds = new List<int>();
            int Register(string sDocNo, object oParentCorr, int iSource) => RegisterCorrespondence(oDocument, oBaton, sDocNo, oParentCorr, iSource);
            object CorrOf(int iDocId) => Scalar("SELECT CORR_ID FROM DOC_CORRESPONDENCE WHERE IDOC_ID = {0}", iDocId.ToString());
            foreach (string sDocNo in new[] { Unique("COR").Replace(' ', '-'), Unique("COR").Replace(' ', '-') })
            {
                // Both go to ADMIN; the second replies to the first.
                int iDocId = Register(sDocNo, liDocIds.Count > 0 ? CorrOf(liDocIds[0]) : null, 0);
                liDocIds.Add(iDocId);
                DataSet oDetails = null;
                Assert.True(oDocument.GetDocumentDetails(iDocId, ref oDetails, new List<CEnumerator.Document.DocumentProperties> { CEnumerator.Document.DocumentProperties.DocumentDetails }) == ReturnCode.Success, Messages(oBaton));
                Assert.Equal(sDocNo, oDetails.Tables["DOC_DETAILS"].Rows[0]["DOC_NO"].ToString());
                Assert.Equal((int)CEnumerator.Document.DocumentType.CORRESPONDENCE, Convert.ToInt32(oDetails.Tables["DOC_DETAILS"].Rows[0]["DOC_TYPE"]));
                Assert.Equal("Description of " + sDocNo, Scalar("SELECT MAIL_SUBJECT FROM DOC_CORRESPONDENCE WHERE IDOC_ID = {0}", iDocId.ToString()));
                Assert.True(oDocument.GetDocumentDetails(iDocId, ref oDetails, new List<CEnumerator.Document.DocumentProperties> { CEnumerator.Document.DocumentProperties.CorrespondenceRecients }) == ReturnCode.Success, Messages(oBaton));
                Assert.Equal("ADMIN", Assert.Single(oDetails.Tables["CORRESPONDENCE_RECIENTS"].AsEnumerable())["RECIPIENTS"].ToString());
            }

            // The reply is linked under the first (LinkCorrespondence): the thread of either holds both, the reply under the
            // first, and so does ADMIN's conversation.
            foreach (int iDocId in liDocIds)
            {
                DataSet oThread = null;
                Assert.True(oDocument.GetCorrespondenceHierarchy(iDocId, ref oThread, new List<CEnumerator.Document.CorrespondenceHierarchy> { CEnumerator.Document.CorrespondenceHierarchy.CorrespondenceNormal, CEnumerator.Document.CorrespondenceHierarchy.CorrespondenceConversation }) == ReturnCode.Success, Messages(oBaton));
                Assert.Equal(liDocIds.Select(i => i.ToString()), oThread.Tables["CORR_NORMAL"].AsEnumerable().Select(r => r["IDOC_ID"].ToString()));
                Assert.Equal(oThread.Tables["CORR_NORMAL"].Rows[0]["CORR_ID"].ToString(), oThread.Tables["CORR_NORMAL"].Rows[1]["PARENT_CORR_ID"].ToString());
                Assert.Equal(liDocIds.Select(i => i.ToString()), oThread.Tables["CORR_CONVERSATION"].AsEnumerable().Select(r => r["IDOC_ID"].ToString()));
            }
            // ADMIN reads the first and hides the pending reply of the second: both read back as ADMIN's recipient row.
            DataSet oRead = oDocument.GetSchemaManageCorrespondenceReadStatus();
            oRead.Tables["INPUT_MAIN"].Rows.Add(1, liDocIds[0], 1, "ADMIN", 1, DateTime.Now);
            Assert.True(oDocument.ManageCorrespondenceReadStatus(ref oRead) == ReturnCode.Success, Messages(oBaton));
            // A recipient type that is none of the correspondence's is refused (Correspondence 2@CDocument.ManageCorrespondenceReadStatus).
            DataSet oBadRead = oDocument.GetSchemaManageCorrespondenceReadStatus();
            oBadRead.Tables["INPUT_MAIN"].Rows.Add(1, liDocIds[0], 9, "ADMIN", 1, DateTime.Now);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.ManageCorrespondenceReadStatus(ref oBadRead));
            Assert.Contains("The correspondence, read status or recipient type given is not valid.", Messages(oBaton));
            DataSet oHide = oDocument.GetSchemaHideReplyPending();
            DataRow oHideRow = oHide.Tables["INPUT_MAIN"].NewRow();
            oHideRow["PROCESS_ID"] = 1;
            oHideRow["CORR_ID"] = Scalar("SELECT CORR_ID FROM DOC_CORRESPONDENCE WHERE IDOC_ID = {0}", liDocIds[1].ToString());
            oHideRow["RECIPIENTS"] = "ADMIN";
            oHideRow["HIDE_REPLY_PENDING"] = 1;
            oHide.Tables["INPUT_MAIN"].Rows.Add(oHideRow);
            Assert.True(oDocument.HideReplyPending(oHide) == ReturnCode.Success, Messages(oBaton));
            // A login that is no recipient of the correspondence is refused (Mod_Document_Management 2).
            oHide.Tables["INPUT_MAIN"].Rows[0]["RECIPIENTS"] = "NO-SUCH-LOGIN";
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.HideReplyPending(oHide));
            Assert.Equal("The input is missing or not valid.", Messages(oBaton));
            DataSet oRecipients = null;
            Assert.True(oDocument.GetDocumentDetails(liDocIds[0], ref oRecipients, new List<CEnumerator.Document.DocumentProperties> { CEnumerator.Document.DocumentProperties.CorrespondenceRecients }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(("1", "0"), (oRecipients.Tables["CORRESPONDENCE_RECIENTS"].Rows[0]["READ_STATUS"].ToString(), oRecipients.Tables["CORRESPONDENCE_RECIENTS"].Rows[0]["HIDE_REPLY_PENDING"].ToString()));
            Assert.True(oDocument.GetDocumentDetails(liDocIds[1], ref oRecipients, new List<CEnumerator.Document.DocumentProperties> { CEnumerator.Document.DocumentProperties.CorrespondenceRecients }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(("0", "1"), (oRecipients.Tables["CORRESPONDENCE_RECIENTS"].Rows[0]["READ_STATUS"].ToString(), oRecipients.Tables["CORRESPONDENCE_RECIENTS"].Rows[0]["HIDE_REPLY_PENDING"].ToString()));

            // A correspondence keeps the file of a document as a distribution option file (CORRESPONDENCE_DISTRIBUTION_OPTION_FILES,
            // CONFIG_DOC.NEXT_CORR_DISTRIBUTION_FILES_ID); a document of the attachment type, checked as a correspondence, is refused
            // a file that is not the document's current one (Document #331-#333@CDocument.ValidateDocumentProperties).
            object oFileId = Scalar("SELECT FILE_ID FROM DOC_INFO WHERE IDOC_ID = {0}", liDocIds[0].ToString());
            foreach (object oOptionFile in new[] { 99929001, oFileId })
            {
                DataSet oWithFile = CorrespondenceInput(oDocument, Unique("COR").Replace(' ', '-'), null, 0);
                oWithFile.Tables["INPUT_CORR_DISTRIBUTION_OPTION_FILES_ADD"].Rows.Add(1, (int)CEnumerator.Document.DocumentTypes.Normal, liDocIds[0], oOptionFile, 1, "for review");
                oBaton.Messages.Clear();
                if (oOptionFile != oFileId)
                {
                    oWithFile.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"] = (int)CEnumerator.Document.DocumentTypes.Attachment;
                    Assert.NotEqual(ReturnCode.Success, oDocument.AddDocument(ref oWithFile));
                    Assert.Contains("A distribution option file does not exist or is not the current file of its document.", Messages(oBaton));
                    continue;
                }
                Assert.True(oDocument.AddDocument(ref oWithFile) == ReturnCode.Success, Messages(oBaton));
                Assert.Equal(oFileId.ToString(), Scalar("SELECT F.FILE_ID FROM CORRESPONDENCE_DISTRIBUTION_OPTION_FILES F JOIN DOC_CORRESPONDENCE C ON C.CORR_ID = F.CORR_ID WHERE C.IDOC_ID = {0}", oWithFile.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString()).ToString());
            }
            // A web correspondence (CORR_SOURCE 1) of the attachment type to an outside address (RECIPIENTS_MODE 2, which CDocument.ValidateDocumentProperties
            // checks as a Cc address; it took it for a To login and stopped at PROJECT #292) is registered.
            DataSet oWeb = CorrespondenceInput(oDocument, Unique("COR").Replace(' ', '-'), null, 1);
            oWeb.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"] = (int)CEnumerator.Document.DocumentTypes.Attachment;
            (oWeb.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[0]["RECIPIENTS"], oWeb.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[0]["RECIPIENTS_MODE"]) = ("party@example.org", 2);
            Assert.True(oDocument.AddDocument(ref oWeb) == ReturnCode.Success, Messages(oBaton));
            // It is kept as the correspondence it was checked as (DocumentTypes.Attachment is DocumentType.CORRESPONDENCE).
            Assert.Equal("1", Scalar("SELECT CORR_SOURCE FROM DOC_CORRESPONDENCE WHERE IDOC_ID = {0}", oWeb.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString()).ToString());
            // So is one to an internal user (To, PROJECT #292/#8@CDocument.ValidateDocumentProperties); one to a disabled user is refused with the user's name.
            Query("INSERT INTO USER_MSTR (USER_ID, LOGIN_NAME, USER_NAME, USERDISABLED) SELECT 80962, 'COR.DISABLED', 'Disabled reader', 1 WHERE NOT EXISTS (SELECT 1 FROM USER_MSTR WHERE LOGIN_NAME = 'COR.DISABLED') RETURNING USER_ID");
            foreach (string sLogin in new[] { "ADMIN", "COR.DISABLED" })
            {
                DataSet oWebTo = CorrespondenceInput(oDocument, Unique("COR").Replace(' ', '-'), null, 1);
                oWebTo.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"] = (int)CEnumerator.Document.DocumentTypes.Attachment;
                oWebTo.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[0]["RECIPIENTS"] = sLogin;
                oBaton.Messages.Clear();
                if (sLogin != "ADMIN")
                {
                    Assert.NotEqual(ReturnCode.Success, oDocument.AddDocument(ref oWebTo));
                    Assert.Contains("These recipients are disabled users: Disabled reader.", Messages(oBaton));
                    continue;
                }
                Assert.True(oDocument.AddDocument(ref oWebTo) == ReturnCode.Success, Messages(oBaton));
                Assert.Equal("ADMIN", Scalar("SELECT R.RECIPIENTS FROM CORRESPONDENCE_RECIPIENTS R JOIN DOC_CORRESPONDENCE C ON C.CORR_ID = R.CORR_ID WHERE C.IDOC_ID = {0}", oWebTo.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString()));
            }
            // One sent to ADMIN through a user group (GROUP_TYPE 2, CORRESPONDENCE #323) shows the group in its To list.
            DataSet oToGroup = CorrespondenceInput(oDocument, Unique("COR").Replace(' ', '-'), null, 0);
            (oToGroup.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[0]["RECIPIENTS_TYPE"], oToGroup.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[0]["GROUP_TYPE"], oToGroup.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[0]["GROUP_ID"]) = (0, 2, Scalar("INSERT INTO USER_GROUP_MSTR (GROUP_NAME) VALUES ('Letters') RETURNING GROUP_CODE"));
            Assert.True(oDocument.AddDocument(ref oToGroup) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("+Letters", Scalar("SELECT RECIPIENTS_TO FROM DOC_CORRESPONDENCE WHERE IDOC_ID = {0}", oToGroup.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString()));
            // A web one sent through a group its recipient is not a member of (USERS_IN_GROUP) is refused.
            oToGroup.Tables["INPUT_DOC_CORRESPONDENCE"].Rows[0]["CORR_SOURCE"] = 1;
            (oToGroup.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"], oToGroup.Tables["INPUT_MAIN"].Rows[0]["DOC_NO"]) = ((int)CEnumerator.Document.DocumentTypes.Attachment, Unique("COR").Replace(' ', '-'));
            Assert.NotEqual(ReturnCode.Success, oDocument.AddDocument(ref oToGroup));
            Assert.Contains("A recipient of the correspondence is not a member of the user group it is sent through.", Messages(oBaton));

            // A correspondence linked as a reply to itself is refused.
            DataSet oLink = oDocument.GetSchemaLinkCorrespondence();
            DataRow oSelf = oLink.Tables["INPUT_MAIN"].NewRow();
            oSelf["PROCESS_ID"] = 1;
            oSelf["PARENT_CORR_ID"] = oSelf["REPLY_CORR_ID"] = Scalar("SELECT CORR_ID FROM DOC_CORRESPONDENCE WHERE IDOC_ID = {0}", liDocIds[1].ToString());
            oLink.Tables["INPUT_MAIN"].Rows.Add(oSelf);
            Assert.NotEqual(ReturnCode.Success, oDocument.LinkCorrespondence(oLink));
            Assert.Contains(oBaton.Messages, m => m.Message == "A correspondence cannot be linked as a reply to itself.");
            // The first is followed up (due date and comments), the second stops being followed (BIZLOGIC #1038@CDocument.ManageCorrespondenceFollowUp):
            // both read back through GetDocumentDetails; a document with no correspondence is refused.
            DateTime dDue = DateTime.Today.AddDays(10);
            foreach ((int iDocId, CEnumerator.Document.CorrespondenceFollowUp eStatus) in new[] { (liDocIds[0], CEnumerator.Document.CorrespondenceFollowUp.FOLLOW_UP_ACTIVE), (liDocIds[1], CEnumerator.Document.CorrespondenceFollowUp.STOP_FOLLOWING) })
            {
                DataSet oFollow = oDocument.GetSchemaManageCorrespondenceFollowUp();
                oFollow.Tables["INPUT_MAIN"].Rows.Add(1, iDocId, (int)eStatus, dDue, "Chase " + iDocId, DBNull.Value);
                Assert.True(oDocument.ManageCorrespondenceFollowUp(ref oFollow) == ReturnCode.Success, Messages(oBaton));
                DataSet oCorr = null;
                Assert.True(oDocument.GetDocumentDetails(iDocId, ref oCorr, new List<CEnumerator.Document.DocumentProperties> { CEnumerator.Document.DocumentProperties.RelatedCorrespondenceDetails }) == ReturnCode.Success, Messages(oBaton));
                DataRow oCorrRow = Assert.Single(oCorr.Tables["RELEATED_CORRESPONDENCE_DETAILS"].AsEnumerable());
                Assert.Equal(("Chase " + iDocId, dDue), (oCorrRow["COMMENTS"].ToString(), Convert.ToDateTime(oCorrRow["FOLLOWUP_DUE_DATE"])));
                Assert.Equal(eStatus == CEnumerator.Document.CorrespondenceFollowUp.STOP_FOLLOWING ? ((int)eStatus).ToString() : "", oCorrRow["FOLLOWUP_STATUS"].ToString());
            }
            DataSet oNoCorr = oDocument.GetSchemaManageCorrespondenceFollowUp();
            oNoCorr.Tables["INPUT_MAIN"].Rows.Add(1, 999999999, (int)CEnumerator.Document.CorrespondenceFollowUp.STOP_FOLLOWING, dDue, "Chase", DBNull.Value);
            Assert.NotEqual(ReturnCode.Success, oDocument.ManageCorrespondenceFollowUp(ref oNoCorr));
            Assert.Contains(oBaton.Messages, m => m.Message == "The document has no correspondence.");

            // A fetched mail (CORR_SOURCE 1) replying to the second is linked into a second thread as well (LinkCorrespondence,
            // under a reply there: a fetched mail goes only under one in a thread), then de-linked from it (DeLinkCorrespondence):
            // that thread no longer shows it, the first's still does.
            List<string> Thread(int iDocId)
            {
                DataSet oHierarchy = null;
                Assert.True(oDocument.GetCorrespondenceHierarchy(iDocId, ref oHierarchy, new List<CEnumerator.Document.CorrespondenceHierarchy> { CEnumerator.Document.CorrespondenceHierarchy.CorrespondenceNormal }) == ReturnCode.Success, Messages(oBaton));
                return oHierarchy.Tables["CORR_NORMAL"].AsEnumerable().Select(r => r["IDOC_ID"].ToString()).ToList();
            }
            int iThreadHead = Register(Unique("COR").Replace(' ', '-'), null, 0);
            int iThread = Register(Unique("COR").Replace(' ', '-'), CorrOf(iThreadHead), 0);
            DataSet oFetched = CorrespondenceInput(oDocument, Unique("COR").Replace(' ', '-'), CorrOf(liDocIds[1]), 1);
            (oFetched.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[0]["RECIPIENTS"], oFetched.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[0]["RECIPIENTS_MODE"]) = ("party@example.org", 2);
            Assert.True(oDocument.AddDocument(ref oFetched) == ReturnCode.Success, Messages(oBaton));
            int iFetched = Convert.ToInt32(oFetched.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
            DataSet oLinkFetched = oDocument.GetSchemaLinkCorrespondence();
            DataRow oLinkRow = oLinkFetched.Tables["INPUT_MAIN"].NewRow();
            oLinkRow["PROCESS_ID"] = 1;
            oLinkRow["PARENT_CORR_ID"] = CorrOf(iThread);
            oLinkRow["REPLY_CORR_ID"] = CorrOf(iFetched);
            oLinkFetched.Tables["INPUT_MAIN"].Rows.Add(oLinkRow);
            Assert.True(oDocument.LinkCorrespondence(oLinkFetched) == ReturnCode.Success, Messages(oBaton));
            Assert.Contains(iFetched.ToString(), Thread(iThreadHead));
            DataSet oDelink = oDocument.GetSchemaDelinkCorrespondence();
            oDelink.Tables["INPUT_MAIN"].Rows.Add(1, CorrOf(iThread), CorrOf(iFetched), DBNull.Value);
            Assert.True(oDocument.DeLinkCorrespondence(oDelink) == ReturnCode.Success, Messages(oBaton));
            Assert.DoesNotContain(iFetched.ToString(), Thread(iThreadHead));
            Assert.Contains(iFetched.ToString(), Thread(liDocIds[0]));
            // An ordinary reply de-linked from its thread (the head's correspondence) leaves it, with its recipients; the head stays.
            DataSet oDelinkReply = oDocument.GetSchemaDelinkCorrespondence();
            oDelinkReply.Tables["INPUT_MAIN"].Rows.Add(1, CorrOf(iThreadHead), CorrOf(iThread), CorrOf(iThreadHead));
            Assert.True(oDocument.DeLinkCorrespondence(oDelinkReply) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new List<string> { iThreadHead.ToString() }, Thread(iThreadHead));
            Assert.Equal("0", Scalar("SELECT count(*) FROM CORRESPONDENCE_RECIPIENTS WHERE CORR_ID = {0}::int", CorrOf(iThread).ToString()).ToString());

            DataSet oNoThread = null;
            Assert.NotEqual(ReturnCode.Success, oDocument.GetCorrespondenceHierarchy(-1, ref oNoThread));
            Assert.Contains(oBaton.Messages, m => m.Message == "The document does not exist.");

            DataSet oBare = AddInput(oDocument, Unique("COR").Replace(' ', '-'));
            oBare.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"] = (int)CEnumerator.Document.DocumentType.CORRESPONDENCE;
            Assert.Equal(ReturnCode.Failure, oDocument.AddDocument(ref oBare));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("Give the correspondence details"));

            // With CONFIG_DOC.CLEAR_FOLLOW_UP_ON_REPLY, releasing a sent reply (CORR_MODE 2) with a follow-up due date closes the
            // follow-up of the correspondence it replies to (Document #275/#1040@CDocument.Release).
            int iAsked = Register(Unique("COR").Replace(' ', '-'), null, 0);
            int iReply = Register(Unique("COR").Replace(' ', '-'), CorrOf(iAsked), 0);
            Query("UPDATE DOC_CORRESPONDENCE SET CORR_MODE = 2, FOLLOWUP_DUE_DATE = now() WHERE IDOC_ID = {0}::int RETURNING CORR_ID", iReply.ToString());
            Query("UPDATE DOC_CORRESPONDENCE SET FOLLOWUP_STATUS = {1}::int WHERE IDOC_ID = {0}::int RETURNING CORR_ID", iAsked.ToString(), ((int)CEnumerator.Document.CorrespondenceFollowUp.FOLLOW_UP_ACTIVE).ToString());
            Query("UPDATE CONFIG_DOC SET CLEAR_FOLLOW_UP_ON_REPLY = 1 RETURNING 1");
            DataSet oRelease = oDocument.GetSchemaRelease();
            oRelease.Tables["INPUT_MAIN"].Rows.Add(1, iReply, "released", 0, DBNull.Value, DBNull.Value);
            DataTable oErrors = null;
            ReturnCode eReleased = oDocument.Release(oRelease, ref oErrors);
            Query("UPDATE CONFIG_DOC SET CLEAR_FOLLOW_UP_ON_REPLY = 0 RETURNING 1");
            Assert.True(eReleased == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(((int)CEnumerator.FollowUpStatus.Closed).ToString(), Scalar("SELECT FOLLOWUP_STATUS FROM DOC_CORRESPONDENCE WHERE IDOC_ID = {0}", iAsked.ToString()).ToString());
            // The reply's own follow-up stays active (its release takes #1042@CDocument.ManageCorrespondenceFollowUp, not the due-date stop).
            Assert.Equal(((int)CEnumerator.Document.CorrespondenceFollowUp.FOLLOW_UP_ACTIVE).ToString(), Scalar("SELECT FOLLOWUP_STATUS FROM DOC_CORRESPONDENCE WHERE IDOC_ID = {0}", iReply.ToString()).ToString());
        }

        /// <summary>
        /// DeLinkCorrespondence of replies under two correspondences in one request logs the removal on each of the two.
        /// </summary>
        [Fact]
        public void RepliesDeLinkedFromTwoCorrespondencesAreLoggedOnEach()
        {
            CDocument oDocument = SignedIn(59601, out CBaton oBaton);
            object CorrOf(int iDocId) => Scalar("SELECT CORR_ID FROM DOC_CORRESPONDENCE WHERE IDOC_ID = {0}", iDocId.ToString());
            DataSet oDelink = oDocument.GetSchemaDelinkCorrespondence();
            List<int> liHeads = new List<int>();
            for (int i = 1; i <= 2; i++)
            {
                int iHead = RegisterCorrespondence(oDocument, oBaton, Unique("COR").Replace(' ', '-'), null, 0);
                int iReply = RegisterCorrespondence(oDocument, oBaton, Unique("COR").Replace(' ', '-'), CorrOf(iHead), 0);
                oDelink.Tables["INPUT_MAIN"].Rows.Add(i, CorrOf(iHead), CorrOf(iReply), CorrOf(iHead));
                liHeads.Add(iHead);
            }
            Assert.True(oDocument.DeLinkCorrespondence(oDelink) == ReturnCode.Success, Messages(oBaton));
            foreach (int iHead in liHeads)
            {
                Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT count(*) FROM DOC_OPERATION_LOG WHERE IDOC_ID = {0}::int AND DESCRIPTION LIKE '%has been removed.'", iHead.ToString())));
            }
        }
        #endregion

        #region Edit and read documents

        /// <summary>
        /// Two documents added are edited (UpdateDocument, on the rights GrantDocumentRights grants) and read back with their
        /// new descriptions through GetDocumentDetails and GetDocumentList; editing a document that does not exist is refused.
        /// </summary>
        [Fact]
        public void DocumentsEditedAreReadBackInTheirDetailsAndInTheList()
        {
            CDocument oDocument = SignedIn(22010, out CBaton oBaton);
            List<int> liDocIds = new List<int>();
            foreach (string sDocNo in new[] { Unique("DOC").Replace(' ', '-'), Unique("DOC").Replace(' ', '-') })
            {
                DataSet oInput = AddInput(oDocument, sDocNo);
                Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
                int iDocId = Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
                DataSet oUpdate = oDocument.GetSchemaUpdateDocument();
                DataRow oEdit = oUpdate.Tables["INPUT_MAIN"].NewRow();
                oEdit["PROCESS_ID"] = "1";
                oEdit["IDOC_ID"] = iDocId.ToString();
                oEdit["DOC_DESCRIPTION"] = "Edited " + sDocNo;
                oUpdate.Tables["INPUT_MAIN"].Rows.Add(oEdit);
                Assert.True(oDocument.UpdateDocument(oUpdate) == ReturnCode.Success, Messages(oBaton));
                liDocIds.Add(iDocId);

                DataSet oDetails = null;
                Assert.True(oDocument.GetDocumentDetails(iDocId, ref oDetails, new List<CEnumerator.Document.DocumentProperties> { CEnumerator.Document.DocumentProperties.DocumentDetails }) == ReturnCode.Success, Messages(oBaton));
                Assert.Equal("Edited " + sDocNo, oDetails.Tables["DOC_DETAILS"].Rows[0]["DOC_DESCRIPTION"].ToString());
                Assert.Equal(sDocNo, oDetails.Tables["DOC_DETAILS"].Rows[0]["DOC_NO"].ToString());
                // Its operation log (ValidateDocumentIfExists #253) holds its own addition.
                Assert.True(oDocument.GetDocumentDetails(iDocId, ref oDetails, new List<CEnumerator.Document.DocumentProperties> { CEnumerator.Document.DocumentProperties.OperationLog }) == ReturnCode.Success, Messages(oBaton));
                Assert.Contains("Document '" + sDocNo + "' has been added.", oDetails.Tables["OPERATION_LOG"].Rows.Cast<DataRow>().Select(r => r["DESCRIPTION"].ToString()));
            }

            DataSet oList = null;
            Assert.True(oDocument.GetDocumentList(liDocIds.ToArray(), ref oList) == ReturnCode.Success, Messages(oBaton));
            Assert.StartsWith("Edited ", oList.Tables[0].Select("IDOC_ID = " + liDocIds[1])[0]["DOC_DESCRIPTION"].ToString());
            // An edit of the user revision keeps the one it replaces in the document's life-cycle history, and the document's user
            // revision counter moves on (PelvaNix #47/#209@CDocument.UpdateDocument).
            Query("UPDATE DOC_INFO SET USER_REV_NO_VALUE = '0', USER_REV_SERIES_ID = 1, USER_REV_NO_INDEX = 0, INT_USER_REV_NO = 0 WHERE IDOC_ID = {0}::int RETURNING IDOC_ID", liDocIds[0].ToString());
            DataSet oRevEdit = oDocument.GetSchemaUpdateDocument();
            DataRow oRevRow = oRevEdit.Tables["INPUT_MAIN"].NewRow();
            oRevRow["PROCESS_ID"] = "1";
            oRevRow["IDOC_ID"] = liDocIds[0].ToString();
            oRevRow["USER_REV_NO_VALUE"] = SeriesOneAtIndexOne();
            oRevRow["USER_REV_SERIES_ID"] = "1";
            oRevRow["USER_REV_NO_INDEX"] = "1";
            oRevEdit.Tables["INPUT_MAIN"].Rows.Add(oRevRow);
            Assert.True(oDocument.UpdateDocument(oRevEdit) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("0/1", Query("SELECT USER_REV_NO_VALUE || '/' || INT_USER_REV_NO FROM DOC_LCS_HISTORY WHERE IDOC_ID = {0}", liDocIds[0].ToString()).Rows.Cast<DataRow>().Single()[0].ToString());
            Assert.Equal(oRevRow["USER_REV_NO_VALUE"] + "/2", Scalar("SELECT USER_REV_NO_VALUE || '/' || INT_USER_REV_NO FROM DOC_INFO WHERE IDOC_ID = {0}", liDocIds[0].ToString()).ToString());

            // A task linked to the second document (WBS_OBJECTS, as ManageTask links it) comes back in its details'
            // linked tasks (ValidateDocumentIfExists #66); the first document has none.
            Query("INSERT INTO WBS_DETAILS (TASK_ID, WBS_ID, TASK_NAME) VALUES (67940, 67940, 'linked task') RETURNING TASK_ID");
            Query("INSERT INTO WBS_OBJECTS (TASK_ID, TASK_REV_NO, LINK_TYPE, OBJECT_ID, OBJECT_TYPE) VALUES (67940, 0, 0, {0}::int, 0) RETURNING TASK_ID", liDocIds[1].ToString());
            for (int i = 0; i < 2; i++)
            {
                DataSet oTasks = null;
                Assert.True(oDocument.GetDocumentDetails(liDocIds[i], ref oTasks, new List<CEnumerator.Document.DocumentProperties> { CEnumerator.Document.DocumentProperties.LinkedTask }) == ReturnCode.Success, Messages(oBaton));
                Assert.Equal(i == 1 ? new[] { "67940/linked task/" + liDocIds[1] } : new string[0],
                    oTasks.Tables["TASK_INFO"].Rows.Cast<DataRow>().Select(r => r["TASK_ID"] + "/" + r["TASK_NAME"] + "/" + r["MAIN_IDOC_ID"]));
            }

            // Both edited again in one bulk update, each row reporting its own outcome.
            DataSet oBulk = oDocument.GetschemaBulkUpdate();
            for (int i = 0; i < liDocIds.Count; i++)
            {
                DataRow oRow = oBulk.Tables["INPUT_MAIN"].NewRow();
                oRow["PROCESS_ID"] = (i + 1).ToString();
                oRow["IDOC_ID"] = liDocIds[i].ToString();
                oRow["DOC_DESCRIPTION"] = "Bulk " + i;
                oBulk.Tables["INPUT_MAIN"].Rows.Add(oRow);
            }
            Assert.True(oDocument.BulkUpdate(oBulk) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oDocument.GetDocumentList(liDocIds.ToArray(), ref oList) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("Bulk 1", oList.Tables[0].Select("IDOC_ID = " + liDocIds[1])[0]["DOC_DESCRIPTION"].ToString());
            // A bulk update without rows is refused (PelvaNix_CDocument 2@CDocument.BulkUpdate).
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.BulkUpdate(oDocument.GetschemaBulkUpdate()));
            Assert.Equal("Give the documents to update.", Messages(oBaton));

            // A correspondence's recipients edited: ADMIN moves to To, also through a user group, and a party is added.
            int iCorr = RegisterCorrespondence(oDocument, oBaton, Unique("COR").Replace(' ', '-'), null, 0);
            DataSet oRecipientEdit = oDocument.GetSchemaUpdateDocument();
            DataRow oCorrRow = oRecipientEdit.Tables["INPUT_MAIN"].NewRow();
            (oCorrRow["PROCESS_ID"], oCorrRow["IDOC_ID"]) = ("1", iCorr.ToString());
            oRecipientEdit.Tables["INPUT_MAIN"].Rows.Add(oCorrRow);
            string sGroup = Scalar("INSERT INTO USER_GROUP_MSTR (GROUP_NAME) VALUES ('Correspondents') RETURNING GROUP_CODE").ToString();
            foreach ((string sWho, int iMode, int iGroupType, string sGroupId) in new[] { ("ADMIN", 1, 1, "0"), ("ADMIN", 1, 2, sGroup), ("party@example.org", 2, 1, "0") })
            {
                DataRow oTo = oRecipientEdit.Tables["CORRESPONDENCE_RECIPIENTS"].NewRow();
                (oTo["PROCESS_ID"], oTo["IDOC_ID"], oTo["RECIPIENTS_TYPE"], oTo["RECIPIENTS"], oTo["RECIPIENTS_MODE"], oTo["GROUP_TYPE"], oTo["GROUP_ID"]) = ("1", iCorr.ToString(), "0", sWho, iMode, iGroupType, sGroupId);
                oRecipientEdit.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Add(oTo);
            }
            oBaton.Messages.Clear();
            Assert.True(oDocument.UpdateDocument(oRecipientEdit) == ReturnCode.Success, Messages(oBaton));
            DataSet oRecipientsRead = null;
            Assert.True(oDocument.GetDocumentDetails(iCorr, ref oRecipientsRead, new List<CEnumerator.Document.DocumentProperties> { CEnumerator.Document.DocumentProperties.CorrespondenceRecients }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { "ADMIN/0/0", "ADMIN/0/" + sGroup }, oRecipientsRead.Tables["CORRESPONDENCE_RECIENTS"].AsEnumerable().Select(r => r["RECIPIENTS"] + "/" + r["RECIPIENTS_TYPE"] + "/" + r["GROUP_ID"]));
            Assert.Equal("Administrator,+Correspondents,party@example.org", Scalar("SELECT RECIPIENTS_TO FROM DOC_CORRESPONDENCE WHERE IDOC_ID = {0}", iCorr.ToString()).ToString());
            // A correspondence with its file and an outside party saved as a new number takes its recipients with it.
            DataSet oCorrWithFile = CorrespondenceInput(oDocument, Unique("CORF").Replace(' ', '-'), null, 0);
            (oCorrWithFile.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"], oCorrWithFile.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"]) = (TempFile(oDocument, "mail"), Unique("mail").Replace(' ', '-') + ".txt");
            oCorrWithFile.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Add(1, 0, "party@example.org", DBNull.Value, 2, 1);
            Assert.True(oDocument.AddDocument(ref oCorrWithFile) == ReturnCode.Success, Messages(oBaton));
            DataSet oCorrSaveAs = oDocument.GetSchemaSaveAsDocument();
            DataRow oCorrCopy = oCorrSaveAs.Tables["INPUT_MAIN"].NewRow();
            (oCorrCopy["PROCESS_ID"], oCorrCopy["IDOC_ID"], oCorrCopy["DOC_NO"], oCorrCopy["SHEET_NO"]) = ("1", oCorrWithFile.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), Unique("CORC").Replace(' ', '-'), "1");
            oCorrSaveAs.Tables["INPUT_MAIN"].Rows.Add(oCorrCopy);
            DataRow oCorrMail = oCorrSaveAs.Tables["INPUT_DOC_CORRESPONDENCE"].NewRow();
            (oCorrMail["PROCESS_ID"], oCorrMail["IDOC_ID"]) = ("1", oCorrCopy["IDOC_ID"]);
            oCorrSaveAs.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Add(oCorrMail);
            oBaton.Messages.Clear();
            Assert.True(oDocument.SaveAsDocument(oCorrSaveAs) == ReturnCode.Success, Messages(oBaton));
            string sCorrRead = "SELECT MAIL_FROM || '/' || MAIL_SUBJECT || '/' || coalesce(RECIPIENTS_TO, '') || '/' || (SELECT string_agg(R.RECIPIENTS, ',') FROM CORRESPONDENCE_EXT_RECIPIENTS R WHERE R.CORR_ID = C.CORR_ID) FROM DOC_CORRESPONDENCE C WHERE IDOC_ID = {0}::int";
            string sCorrCopied = Scalar(sCorrRead, oCorrSaveAs.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID_NEW"].ToString()).ToString();
            Assert.Equal(Scalar(sCorrRead, oCorrWithFile.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString()).ToString(), sCorrCopied);
            Assert.EndsWith("/party@example.org", sCorrCopied);

            // A document of a project, with its file, saved as a new document under another number: the copy keeps the type
            // and the project (the edit's project check reads the original's revisions, BIZ_8_DOCUMENT #18).
            DataSet oWithFile = AddInput(oDocument, Unique("DOC").Replace(' ', '-'));
            oWithFile.Tables["INPUT_MAIN"].Rows[0]["ORDER_ID"] = 22000;
            oWithFile.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = TempFile(oDocument, "saved as");
            oWithFile.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = Unique("file").Replace(' ', '-') + ".txt";
            Assert.True(oDocument.AddDocument(ref oWithFile) == ReturnCode.Success, Messages(oBaton));
            string sCopyNo = Unique("COPY").Replace(' ', '-');
            DataSet oSaveAs = oDocument.GetSchemaSaveAsDocument();
            DataRow oCopy = oSaveAs.Tables["INPUT_MAIN"].NewRow();
            oCopy["PROCESS_ID"] = "1";
            oCopy["IDOC_ID"] = oWithFile.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString();
            oCopy["DOC_NO"] = sCopyNo;
            oCopy["SHEET_NO"] = "1";
            oCopy["DOC_DESCRIPTION"] = "Saved as " + sCopyNo;
            oSaveAs.Tables["INPUT_MAIN"].Rows.Add(oCopy);
            Assert.True(oDocument.SaveAsDocument(oSaveAs) == ReturnCode.Success, Messages(oBaton));
            DataSet oCopyDetails = null;
            Assert.True(oDocument.GetDocumentDetails(Convert.ToInt32(oSaveAs.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID_NEW"]), ref oCopyDetails, new List<CEnumerator.Document.DocumentProperties> { CEnumerator.Document.DocumentProperties.DocumentDetails }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(sCopyNo, oCopyDetails.Tables["DOC_DETAILS"].Rows[0]["DOC_NO"].ToString());
            Assert.Equal("Saved as " + sCopyNo, oCopyDetails.Tables["DOC_DETAILS"].Rows[0]["DOC_DESCRIPTION"].ToString());
            Assert.Equal((int)CEnumerator.Document.DocumentType.DOCUMENT, Convert.ToInt32(oCopyDetails.Tables["DOC_DETAILS"].Rows[0]["DOC_TYPE"]));
            Assert.Equal(22000, Convert.ToInt32(Scalar("SELECT ORDER_ID FROM DOC_INFO WHERE IDOC_ID = {0}::int", oSaveAs.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID_NEW"].ToString())));

            // One old revision deleted: the document with its file is given an old revision 0 (Revise stops before it writes a
            // revision, at BIZLOGIC #3001, so the row is put in here) and is current at revision 1; deleting revision 0 takes it out of the
            // revisions, the current one stays, and the file the current revision still uses is kept.
            string sWithFile = oWithFile.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString();
            Query("INSERT INTO DOC_INFO_REV (IDOC_ID, DOC_NO, DOC_DESCRIPTION, INT_REV_NO, VERSION_NO, FILE_ID, DOC_STATUS, GENO_KEY, ORDER_ID, REV_SERIES_ID, REV_NO_INDEX, REVISED_ON) " +
                "SELECT IDOC_ID, DOC_NO, DOC_DESCRIPTION, 0, VERSION_NO, FILE_ID, DOC_STATUS, GENO_KEY, ORDER_ID, REV_SERIES_ID, REV_NO_INDEX, getdate() FROM DOC_INFO WHERE IDOC_ID = {0}::int RETURNING IDOC_ID", sWithFile);
            Query("UPDATE DOC_INFO SET INT_REV_NO = 1, REV_NO_INDEX = 1 WHERE IDOC_ID = {0}::int RETURNING IDOC_ID", sWithFile);
            DataSet oDeleteRevision = oDocument.GetSchemaDeleteDocument();
            oDeleteRevision.Tables["INPUT_MAIN"].Rows.Add(1, Convert.ToInt32(sWithFile), 0);
            Assert.True(oDocument.DeleteDocument(oDeleteRevision) == ReturnCode.Success, Messages(oBaton));
            DataSet oRevisions = null;
            Assert.True(oDocument.GetDocumentRevisions(new[] { Convert.ToInt32(sWithFile) }, ref oRevisions) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { "1" }, oRevisions.Tables["DOC_DETAILS"].Rows.Cast<DataRow>().Select(r => r["INT_REV_NO"].ToString()));
            Assert.Equal("0", Scalar("SELECT F.IS_DELETED FROM FILE_INDEX F JOIN DOC_INFO D ON D.FILE_ID = F.FILE_ID WHERE D.IDOC_ID = {0}::int", sWithFile).ToString());

            DataSet oUnknown = oDocument.GetSchemaUpdateDocument();
            DataRow oNone = oUnknown.Tables["INPUT_MAIN"].NewRow();
            oNone["PROCESS_ID"] = "1";
            oNone["IDOC_ID"] = "99922010";
            oNone["DOC_DESCRIPTION"] = "nothing";
            oUnknown.Tables["INPUT_MAIN"].Rows.Add(oNone);
            Assert.NotEqual(ReturnCode.Success, oDocument.UpdateDocument(oUnknown));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("does not exist"));
            // Its details are refused with their text (ValidateDocumentIfExists 258, which had none).
            DataSet oNoDetails = null;
            Assert.NotEqual(ReturnCode.Success, oDocument.GetDocumentDetails(99922010, ref oNoDetails));
            Assert.Contains(oBaton.Messages, m => m.Message == "The document does not exist, or its details could not be read.");
            // An edit naming a template that does not exist is refused (BIZ_8_DOCUMENT 315).
            oNone["IDOC_ID"] = liDocIds[1].ToString();
            oNone["TEMPLATE_ID"] = "99922010";
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.UpdateDocument(oUnknown));
            Assert.Equal("The template does not exist.", Messages(oBaton));

            // While a part holds the first document, it is not deleted (BizLogic 124@CDocument.UndoCheckOut).
            Query("INSERT INTO PART_DOCUMENTS (PART_ID, IDOC_ID, INT_REV_NO_DOC) VALUES (99922010, {0}::int, 0) RETURNING IDOC_ID", liDocIds[0].ToString());
            DataSet oAttached = oDocument.GetSchemaDeleteDocument();
            oAttached.Tables["INPUT_MAIN"].Rows.Add(1, liDocIds[0], -1);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.DeleteDocument(oAttached));
            Assert.Equal("A document attached to an object cannot be deleted.", Messages(oBaton));
            Query("DELETE FROM PART_DOCUMENTS WHERE IDOC_ID = {0}::int RETURNING IDOC_ID", liDocIds[0].ToString());

            // The first document deleted is gone from its details and from the list; the second stays.
            DataSet oDeleteFirst = oDocument.GetSchemaDeleteDocument();
            oDeleteFirst.Tables["INPUT_MAIN"].Rows.Add(1, liDocIds[0], -1);
            Assert.True(oDocument.DeleteDocument(oDeleteFirst) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oDocument.GetDocumentList(liDocIds.ToArray(), ref oList) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { liDocIds[1].ToString() }, oList.Tables[0].Rows.Cast<DataRow>().Select(r => r["IDOC_ID"].ToString()));
            DataSet oGone = null;
            Assert.True(oDocument.GetDocumentDetails(liDocIds[0], ref oGone, new List<CEnumerator.Document.DocumentProperties> { CEnumerator.Document.DocumentProperties.DocumentDetails }) == ReturnCode.Success, Messages(oBaton));
            Assert.Empty(oGone.Tables["DOC_DETAILS"].Rows);

            // Deleting a document that does not exist, or one already deleted, is refused with its own text (not the exception text of the same number).
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.DeleteDocument(oDeleteFirst));
            Assert.Equal("The document does not exist.", Messages(oBaton));
            oBaton.Messages.Clear();
            DataSet oDelete = oDocument.GetSchemaDeleteDocument();
            oDelete.Tables["INPUT_MAIN"].Rows.Add(1, 99922010, -1);
            Assert.NotEqual(ReturnCode.Success, oDocument.DeleteDocument(oDelete));
            Assert.Equal("The document does not exist.", Messages(oBaton));
        }

        /// <summary>
        /// A correspondence edited with an input that leaves out its recipients table (UpdateDocument treats it as optional)
        /// is saved and keeps its recipient.
        /// </summary>
        [Fact]
        public void CorrespondenceEditedWithoutItsRecipientsTableKeepsThem()
        {
            CDocument oDocument = SignedIn(22011, out CBaton oBaton);
            int iCorr = RegisterCorrespondence(oDocument, oBaton, Unique("COR").Replace(' ', '-'), null, 0);
            DataSet oUpdate = oDocument.GetSchemaUpdateDocument();
            oUpdate.Tables.Remove("CORRESPONDENCE_RECIPIENTS");
            DataRow oEdit = oUpdate.Tables["INPUT_MAIN"].NewRow();
            (oEdit["PROCESS_ID"], oEdit["IDOC_ID"], oEdit["DOC_DESCRIPTION"]) = ("1", iCorr.ToString(), "Edited letter");
            oUpdate.Tables["INPUT_MAIN"].Rows.Add(oEdit);
            Assert.True(oDocument.UpdateDocument(oUpdate) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("Edited letter", Scalar("SELECT DOC_DESCRIPTION FROM DOC_INFO WHERE IDOC_ID = {0}", iCorr.ToString()).ToString());
            Assert.Equal("ADMIN", Scalar("SELECT R.RECIPIENTS FROM CORRESPONDENCE_RECIPIENTS R JOIN DOC_CORRESPONDENCE C ON C.CORR_ID = R.CORR_ID WHERE C.IDOC_ID = {0}", iCorr.ToString()).ToString());
        }

        #endregion

        #region Associate files

        /// <summary>
        /// A document's file is associated with another registered file as its related file (AddAssoFile), read back by
        /// GetAssoFileDetails with that file's name; an edit of its remarks alone keeps the related file.
        /// </summary>
        [Fact]
        public void AFileIsAssociatedWithARelatedFile()
        {
            CDocument oDocument = SignedIn(29003, out CBaton oBaton);
            DataSet oFirst = AddInput(oDocument, Unique("DOC").Replace(' ', '-')), oSecond = AddInput(oDocument, Unique("DOC").Replace(' ', '-'));
            Assert.True(oDocument.AddDocument(ref oFirst) == ReturnCode.Success && oDocument.AddDocument(ref oSecond) == ReturnCode.Success, Messages(oBaton));
            string sFileId = oFirst.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString(), sRelated = oSecond.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString();
            DataSet oAsso = oDocument.GetSchemaAddAssoFile();
            oAsso.Tables["INPUT_MAIN"].Rows.Add(1, DBNull.Value, sFileId, sRelated, (int)CEnumerator.Document.FileAssociationType.RelatedFile, DBNull.Value, "related");
            Assert.True(oDocument.AddAssoFile(oAsso) == ReturnCode.Success, Messages(oBaton));
            DataSet oUpdate = oDocument.GetSchemaUpdateAssoFile();
            oUpdate.Tables["INPUT_MAIN"].Rows.Add(1, oAsso.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_ID"], DBNull.Value, (int)CEnumerator.Document.FileAssociationType.RelatedFile, DBNull.Value, "edited");
            Assert.True(oDocument.UpdateAssoFile(oUpdate) == ReturnCode.Success, Messages(oBaton));
            DataSet oDetails = null;
            Assert.True(oDocument.GetAssoFileDetails(Convert.ToInt32(sFileId), ref oDetails) == ReturnCode.Success, Messages(oBaton));
            DataRow oRow = oDetails.Tables["FILE_INFO_ASSO"].Rows.Cast<DataRow>().Single();
            Assert.Equal(sRelated + "/" + oDocument.GetFileProperties(Convert.ToInt32(sRelated)).Rows[0]["ORIGINAL_F_NAME"] + "/edited", oRow["ASSO_FILE_ID"] + "/" + oRow["ASSO_FILE_NAME"] + "/" + oRow["REMARKS"]);
        }

        /// <summary>
        /// Two external links are associated with a document's file (AddAssoFile), one is edited (UpdateAssoFile) and the
        /// other removed (DeleteAssoFile), each read back through GetAssoFileDetails; a link on a file that does not
        /// exist is refused.
        /// </summary>
        [Fact]
        public void LinksAssociatedWithAFileAreEditedAndRemoved()
        {
            CDocument oDocument = SignedIn(29000, out CBaton oBaton);
            DataSet oInput = AddInput(oDocument, Unique("DOC").Replace(' ', '-'));
            Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
            string sFileId = oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"].ToString();
            List<int> liAssoIds = new List<int>();
            foreach (string sUrl in new[] { "https://example.org/first", "https://example.org/second" })
            {
                DataSet oAsso = oDocument.GetSchemaAddAssoFile();
                oAsso.Tables["INPUT_MAIN"].Rows.Add(1, DBNull.Value, sFileId, DBNull.Value, (int)CEnumerator.Document.FileAssociationType.ExternalLink, sUrl, "link " + sUrl);
                Assert.True(oDocument.AddAssoFile(oAsso) == ReturnCode.Success, Messages(oBaton));
                liAssoIds.Add(Convert.ToInt32(oAsso.Tables["INPUT_MAIN"].Rows[0]["FILE_ASSO_ID"]));
            }
            DataSet oDetails = null;
            Assert.True(oDocument.GetAssoFileDetails(Convert.ToInt32(sFileId), ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("https://example.org/second", oDetails.Tables["FILE_INFO_ASSO"].Rows[1]["FILE_ASSO_INFO"].ToString());

            DataSet oUpdate = oDocument.GetSchemaUpdateAssoFile();
            oUpdate.Tables["INPUT_MAIN"].Rows.Add(1, liAssoIds[0], DBNull.Value, (int)CEnumerator.Document.FileAssociationType.ExternalLink, "https://example.org/edited", "edited");
            Assert.True(oDocument.UpdateAssoFile(oUpdate) == ReturnCode.Success, Messages(oBaton));

            DataSet oDelete = oDocument.GetSchemaDeleteAssoFile();
            oDelete.Tables["INPUT_MAIN"].Rows.Add(1, liAssoIds[1]);
            Assert.True(oDocument.DeleteAssoFile(oDelete) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oDocument.GetAssoFileDetails(Convert.ToInt32(sFileId), ref oDetails) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("https://example.org/edited", oDetails.Tables["FILE_INFO_ASSO"].Rows.Cast<DataRow>().Single()["FILE_ASSO_INFO"].ToString());
            // The removed link is not removed again (Document 9@CDocument.ValidateUpdateAssoFile).
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.DeleteAssoFile(oDelete));
            Assert.Equal("The file association does not exist.", Messages(oBaton));

            DataSet oUnknown = oDocument.GetSchemaAddAssoFile();
            oUnknown.Tables["INPUT_MAIN"].Rows.Add(1, DBNull.Value, 99929000, DBNull.Value, (int)CEnumerator.Document.FileAssociationType.ExternalLink, "https://example.org/none", "none");
            Assert.NotEqual(ReturnCode.Success, oDocument.AddAssoFile(oUnknown));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("does not exist"));

            // An associated document that does not exist is not removed.
            oBaton.Messages.Clear();
            DataSet oDeleteAsso = oDocument.GetSchemaDeleteAssoDocument();
            oDeleteAsso.Tables["INPUT_MAIN"].Rows.Add(1, 99968640);
            Assert.NotEqual(ReturnCode.Success, oDocument.DeleteAssoDocument(oDeleteAsso));
            Assert.Contains(oBaton.Messages, m => m.Message == "The association does not exist.");
        }


        /// <summary>
        /// Two drawings are referenced by a third as its CAD xrefs (AddXrefFiles, each by its file) and one reference is
        /// removed again (DeleteXrefFiles); an xref to a file that does not exist is refused.
        /// </summary>
        [Fact]
        public void XrefsOfADrawingAreAddedAndRemoved()
        {
            CDocument oDocument = SignedIn(29001, out CBaton oBaton);
            List<int> liDocIds = new List<int>(), liFileIds = new List<int>();
            Query("INSERT INTO DOC_LINK_TYPES (EXTENSION, ALLOW_LINKING) SELECT '.DWG', 1 WHERE NOT EXISTS (SELECT 1 FROM DOC_LINK_TYPES WHERE EXTENSION = '.DWG' AND ORDER_ID IS NULL) RETURNING EXTENSION");
            for (int i = 0; i < 3; i++)
            {
                DataSet oInput = AddInput(oDocument, Unique("DWG").Replace(' ', '-'));
                oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = TempFile(oDocument, "drawing " + i);
                oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = Unique("dwg").Replace(' ', '-') + ".dwg";
                Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
                liDocIds.Add(Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]));
                liFileIds.Add(Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"]));
            }
            foreach (int iFileId in liFileIds.Skip(1))
            {
                DataSet oXref = oDocument.GetSchemaAddXrefFiles();
                oXref.Tables["INPUT_MAIN"].Rows.Add(1, iFileId, DBNull.Value, "xrefs", DBNull.Value, liFileIds[0], DBNull.Value, 1, "steel", 0);
                Assert.True(oDocument.AddXrefFiles(oXref) == ReturnCode.Success, Messages(oBaton));
            }
            Assert.Equal(2L, Scalar("SELECT COUNT(*) FROM DOC_INFO_LINKS WHERE IDOC_ID = {0}", liDocIds[0].ToString()));

            DataSet oDelete = oDocument.GetSchemaDeleteXrefFiles();
            oDelete.Tables["INPUT_MAIN"].Rows.Add(1, liFileIds[2], DBNull.Value, liFileIds[0]);
            Assert.True(oDocument.DeleteXrefFiles(oDelete) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(liDocIds[1].ToString(), Scalar("SELECT X_IDOC_ID FROM DOC_INFO_LINKS WHERE IDOC_ID = {0}", liDocIds[0].ToString()).ToString());

            DataSet oUnknown = oDocument.GetSchemaAddXrefFiles();
            oUnknown.Tables["INPUT_MAIN"].Rows.Add(1, 99929001, DBNull.Value, "xrefs", DBNull.Value, liFileIds[0], DBNull.Value, 1, "steel", 0);
            Assert.NotEqual(ReturnCode.Success, oDocument.AddXrefFiles(oUnknown));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("does not exist"));
            // Removing an xref whose file does not exist is refused too (DOCUMENT 312@CDocument.ValidateDeleteXrefFiles).
            oDelete.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"] = 99929001;
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.DeleteXrefFiles(oDelete));
            Assert.Contains("The xref file does not exist.", Messages(oBaton));
        }

        /// <summary>
        /// GetUsageInformation shows where a document is used: the two drawings that take it as a CAD xref (AddXrefFiles)
        /// each give a row of LINKEDDOC_INFO, a drawing that takes none has none; a document that does not exist is refused.
        /// </summary>
        [Fact]
        public void UsageOfADocumentShowsTheDrawingsThatUseIt()
        {
            CDocument oDocument = SignedIn(62000, out CBaton oBaton);
            List<int> liDocIds = new List<int>(), liFileIds = new List<int>();
            Query("INSERT INTO DOC_LINK_TYPES (EXTENSION, ALLOW_LINKING) SELECT '.DWG', 1 WHERE NOT EXISTS (SELECT 1 FROM DOC_LINK_TYPES WHERE EXTENSION = '.DWG' AND ORDER_ID IS NULL) RETURNING EXTENSION");
            for (int i = 0; i < 3; i++)
            {
                DataSet oInput = AddInput(oDocument, Unique("USE").Replace(' ', '-'));
                oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = TempFile(oDocument, "used " + i);
                oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = Unique("use").Replace(' ', '-') + ".dwg";
                Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
                liDocIds.Add(Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]));
                liFileIds.Add(Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"]));
            }
            foreach (int iFileId in liFileIds.Skip(1))
            {
                DataSet oXref = oDocument.GetSchemaAddXrefFiles();
                oXref.Tables["INPUT_MAIN"].Rows.Add(1, liFileIds[0], DBNull.Value, "xrefs", DBNull.Value, iFileId, DBNull.Value, 1, "steel", 0);
                Assert.True(oDocument.AddXrefFiles(oXref) == ReturnCode.Success, Messages(oBaton));
            }

            int iRevNo = Convert.ToInt32(Scalar("SELECT INT_REV_NO FROM DOC_INFO WHERE IDOC_ID = {0}", liDocIds[0].ToString()));
            DataSet oUsage = oDocument.GetUsageInformation(liDocIds[0], iRevNo);
            Assert.Equal(12, oUsage.Tables.Count);
            Assert.Equal(liDocIds.Skip(1).Select(i => i.ToString()), oUsage.Tables["LINKEDDOC_INFO"].Rows.Cast<DataRow>().Select(r => r["IDOC_ID"].ToString()).OrderBy(s => Convert.ToInt64(s)));
            Assert.Empty(oDocument.GetUsageInformation(liDocIds[1], iRevNo).Tables["LINKEDDOC_INFO"].Rows);

            Assert.Equal("The document was not found, or its usage information could not be read.", Assert.Throws<NucleusException>(() => oDocument.GetUsageInformation(99962000, 0)).Message);
        }

        /// <summary>
        /// AutoLinkDocument, as ManageTask calls it for a task whose category links documents automatically (AUTO_LINK_DOC),
        /// gives back the document that already has the task's document number and sheet, for each of two tasks; a task
        /// without a document number links nothing and is refused with its message.
        /// </summary>
        [Fact]
        public void TaskIsAutoLinkedToTheDocumentOfItsNumber()
        {
            CDocument oDocument = SignedIn(62001, out CBaton oBaton);
            Query("INSERT INTO DP_LEVEL_TASK (GENO_KEY, AUTO_LINK_DOC) VALUES (62001, 1) ON CONFLICT (GENO_KEY) DO UPDATE SET AUTO_LINK_DOC = 1 RETURNING GENO_KEY");
            foreach (string sDocNo in new[] { Unique("AUTO").Replace(' ', '-'), Unique("AUTO").Replace(' ', '-') })
            {
                DataSet oInput = AddInput(oDocument, sDocNo);
                Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
                DataSet oTask = TaskInput(sDocNo);
                DataSet oLinked = null;
                Assert.True(oDocument.AutoLinkDocument(oTask, ref oLinked) == ReturnCode.Success, Messages(oBaton));
                Assert.Equal(oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), oLinked.Tables[0].Rows.Cast<DataRow>().Single()["IDOC_ID"].ToString());
            }

            DataSet oNoNumber = TaskInput("");
            DataSet oNone = null;
            oDocument.AutoLinkDocument(oNoNumber, ref oNone);
            Assert.Null(oNone);
            Assert.Equal("The document number to link is missing.", Messages(oBaton));

            // A task of a project whose sheet of the number is not registered yet gets it registered (CORE_BIZLOGIC #117,
            // #6, #114, NetBLtask #4: the task's client number), and the next call links the task to that document (#118).
            Query("INSERT INTO ORDER_MASTER (ORDER_ID, ORDER_NO, ORDER_DESCRIPTION, GENO_KEY, DOC_REV_SERIES_ID, INHERIT_CUSTOM_PROPERTY_TO_LINK_OBJECT) VALUES (64310, 'AL-64310', 'Auto link', 1, 1, 0) ON CONFLICT DO NOTHING RETURNING ORDER_ID");
            Query("INSERT INTO WBS_HEADER (WBS_ID, ORDER_ID) VALUES (64310, 64310) ON CONFLICT DO NOTHING RETURNING WBS_ID");
            string[] asDocNos = { Unique("AUTO").Replace(' ', '-'), Unique("AUTO").Replace(' ', '-') };
            for (int i = 0; i < 2; i++)
            {
                DataSet oSheetOne = AddInput(oDocument, asDocNos[i]);
                Assert.True(oDocument.AddDocument(ref oSheetOne) == ReturnCode.Success, Messages(oBaton));
                string sTaskId = (64310 + i).ToString();
                Query("INSERT INTO WBS_DETAILS (TASK_ID, WBS_ID, TASK_NAME, DOC_NO, SHEET_NO, CLIENT_DOC_NO) VALUES ({0}, 64310, 'auto link', {1}, '2', {2}) RETURNING TASK_ID", sTaskId, asDocNos[i], "C-" + asDocNos[i]);
                DataSet oRegistered = null;
                Assert.True(oDocument.AutoLinkDocument(TaskInput(asDocNos[i], sTaskId, "64310", "2"), ref oRegistered) == ReturnCode.Success, Messages(oBaton));
                string sDocId = oRegistered.Tables[0].Rows[0]["IDOC_ID"].ToString();
                Assert.NotEqual(oSheetOne.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), sDocId);
                DataSet oLinked = null;
                Assert.True(oDocument.AutoLinkDocument(TaskInput(asDocNos[i], sTaskId, "64310", "2"), ref oLinked) == ReturnCode.Success, Messages(oBaton));
                DataRow oDoc = oLinked.Tables[0].Rows.Cast<DataRow>().Single();
                Assert.Equal(sDocId, oDoc["IDOC_ID"].ToString());
                Assert.Equal("64310", oDoc["ORDER_ID"].ToString());
                Assert.Equal("C-" + asDocNos[i], Scalar("SELECT CLIENT_DOC_NO FROM DOC_INFO WHERE IDOC_ID = {0}", sDocId).ToString());
            }

            // A number that no document carries is not registered (with its message; the code answers success, as for 149).
            DataSet oUnknown = null;
            oBaton.Messages.Clear();
            oDocument.AutoLinkDocument(TaskInput(Unique("NONE").Replace(' ', '-'), "64310", "64310", "2"), ref oUnknown);
            Assert.Empty(oUnknown.Tables[0].Rows);
            Assert.Equal("No document with the task's document number is registered.", Messages(oBaton));

            // The file of a registered document is replicated to another server unless its project blocks manual replication.
            string sFileId = Scalar("SELECT FILE_ID FROM DOC_INFO WHERE ORDER_ID = 64310 AND DOC_NO = {0} AND SHEET_NO = '2'", asDocNos[0]).ToString();
            Query("UPDATE ORDER_MASTER SET BLOCK_MANUAL_REPLICATION = 1 WHERE ORDER_ID = 64310 RETURNING ORDER_ID");
            DataSet oReplicate = oDocument.GetSchemaCreateReplicationRequest();
            DataRow oReplicateRow = oReplicate.Tables["INPUT_MAIN"].NewRow();
            oReplicateRow["PROCESS_ID"] = (int)CEnumerator.ProcessType.AddNew;
            oReplicateRow["FILE_ID"] = sFileId;
            oReplicateRow["SERVER_ID"] = 99929001;
            oReplicateRow["RAISED_FROM_MACHINE"] = "tests";
            oReplicate.Tables["INPUT_MAIN"].Rows.Add(oReplicateRow);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.CreateReplicationRequest(oReplicate));
            Query("UPDATE ORDER_MASTER SET BLOCK_MANUAL_REPLICATION = NULL WHERE ORDER_ID = 64310 RETURNING ORDER_ID");
            Assert.Equal("The project of the document blocks manual replication of its files.", Messages(oBaton));
            oBaton.Messages.Clear();
            oDocument.CreateReplicationRequest(oReplicate);
            Assert.DoesNotContain("IDocuments", Messages(oBaton));
        }

        private static DataSet ReviseInput(CDocument oDocument, int iDocId)
        {
            DataSet oRevise = oDocument.GetSchemaRevise();
            DataRow oRow = oRevise.Tables["INPUT_MAIN"].NewRow();
            oRow["PROCESS_ID"] = 1;
            oRow["IDOC_ID"] = iDocId;
            oRevise.Tables["INPUT_MAIN"].Rows.Add(oRow);
            return oRevise;
        }

        private static DataSet TaskInput(string sDocNo, string sTaskId = "-1", string sWbsId = "-1", string sSheetNo = "1")
        {
            DataSet oTask = new DataSet();
            DataTable oMain = oTask.Tables.Add("INPUT_MAIN");
            foreach (string sColumn in new[] { "TASK_ID", "GENO_KEY", "WBS_ID", "TASK_NAME", "DOC_NO", "SHEET_NO", "DOC_GENO_KEY" })
            {
                oMain.Columns.Add(sColumn);
            }
            oMain.Rows.Add(sTaskId, "62001", sWbsId, "auto link", sDocNo, sSheetNo, "2");
            return oTask;
        }

        #endregion

        #region Release and revise a document

        /// <summary>
        /// A registered document is released, then revised: its revisions are read back through GetDocumentRevisions.
        /// Releasing a document id that does not exist is refused.
        /// </summary>
        [Fact]
        public void DocumentReleasedAndRevisedShowsBothRevisions()
        {
            CDocument oDocument = SignedIn(40000, out CBaton oBaton);
            DataSet oAdd = AddInput(oDocument, Unique("REL").Replace(' ', '-'));
            oAdd.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = TempFile(oDocument, "released sheet");
            oAdd.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = Unique("released").Replace(' ', '-') + ".txt";
            Assert.True(oDocument.AddDocument(ref oAdd) == ReturnCode.Success, Messages(oBaton));
            int iDocId = Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);

            DataSet oRelease = oDocument.GetSchemaRelease();
            oRelease.Tables["INPUT_MAIN"].Rows.Add(1, iDocId, "released", 0, DBNull.Value, DBNull.Value);
            DataTable oErrors = null;
            // While it carries a placeholder number (IS_DUMMY_DOC_NO, as AddDocument keeps it) it is not released (BizDocument 178).
            Query("UPDATE DOC_INFO SET IS_DUMMY_DOC_NO = 1 WHERE IDOC_ID = {0}::int RETURNING IDOC_ID", iDocId.ToString());
            Assert.NotEqual(ReturnCode.Success, oDocument.Release(oRelease, ref oErrors));
            Assert.Contains("A document with a placeholder number cannot be released.", Messages(oBaton));
            Query("UPDATE DOC_INFO SET IS_DUMMY_DOC_NO = 0 WHERE IDOC_ID = {0}::int RETURNING IDOC_ID", iDocId.ToString());
            Assert.True(oDocument.Release(oRelease, ref oErrors) == ReturnCode.Success, Messages(oBaton));
            DataSet oRevisions = null;
            Assert.True(oDocument.GetDocumentRevisions(new[] { iDocId }, ref oRevisions) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal((int)CEnumerator.DocumentStatus.Released, Convert.ToInt32(oRevisions.Tables["DOC_DETAILS"].Select("IS_CURRENT = 1")[0]["DOC_STATUS"]));
            Assert.Equal("ADMIN", Scalar("SELECT APPROVED_BY FROM DOC_INFO WHERE IDOC_ID = {0}", iDocId.ToString()));
            // Released, it is edited on the right to edit a completed workflow's documents (Document.Status.WorkflowCompleted is
            // the status Release writes; it had a number nothing writes, so the edit was refused with an empty right name).
            DataSet oEdit = oDocument.GetSchemaUpdateDocument();
            DataRow oEditRow = oEdit.Tables["INPUT_MAIN"].NewRow();
            oEditRow["PROCESS_ID"] = "1";
            oEditRow["IDOC_ID"] = iDocId.ToString();
            oEditRow["DOC_DESCRIPTION"] = "Edited when released";
            oEdit.Tables["INPUT_MAIN"].Rows.Add(oEditRow);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.UpdateDocument(oEdit));
            Assert.StartsWith("You have not been given the right to edit a document in its present status", Messages(oBaton));
            GrantOnNode(oBaton, 2, "ADMIN", (int)CEnumerator.Document.Security.EditWorkInProgress, (int)CEnumerator.Document.Security.AdminVersionRollback, (int)CEnumerator.Document.Security.Approve, (int)CEnumerator.Document.Security.Revoke, (int)CEnumerator.Document.Security.Delete, (int)CEnumerator.Document.Security.Revise, (int)CEnumerator.Document.Security.EditWorkFlowCompleted);
            oBaton.Messages.Clear();
            Assert.True(oDocument.UpdateDocument(oEdit) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("Edited when released", Scalar("SELECT DOC_DESCRIPTION FROM DOC_INFO WHERE IDOC_ID = {0}", iDocId.ToString()));
            // Revised to a revision its series does not hold, or with no next revision in its series, it is refused (Document 29/28@CDocument.ValidateRevise).
            DataSet oReviseSeries = ReviseInput(oDocument, iDocId);
            DataRow oSeriesRow = oReviseSeries.Tables["INPUT_MAIN"].Rows[0];
            oSeriesRow["REV_NO_INDEX"] = 0;
            oSeriesRow["REV_SERIES_ID"] = 99929001;
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.Revise(oReviseSeries, false, false));
            Assert.Contains("The revision given is not a revision of the revision series given.", Messages(oBaton));
            string sSeries = Scalar("SELECT REV_SERIES_ID FROM DOC_INFO WHERE IDOC_ID = {0}", iDocId.ToString()).ToString();
            Query("UPDATE DOC_INFO SET REV_SERIES_ID = 99929001 WHERE IDOC_ID = {0}::int RETURNING IDOC_ID", iDocId.ToString());
            oSeriesRow["REV_NO_INDEX"] = DBNull.Value;
            oSeriesRow["REV_SERIES_ID"] = DBNull.Value;
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.Revise(oReviseSeries, false, false));
            Query("UPDATE DOC_INFO SET REV_SERIES_ID = NULLIF({1}, '')::int WHERE IDOC_ID = {0}::int RETURNING IDOC_ID", iDocId.ToString(), sSeries);
            Assert.Contains("The revision series of the document has no next revision.", Messages(oBaton));
            // Revised: the released revision is kept with the revise comment (BIZLOGIC #3001@CDocument.Revise) and the document is
            // work in progress at its next revision; GetDocumentRevisions shows both, and the revise is logged on the one it left.
            oBaton.Messages.Clear();
            DataSet oRevise = ReviseInput(oDocument, iDocId);
            oRevise.Tables["INPUT_MAIN"].Rows[0]["REVISION_COMMENTS"] = "For the next issue";
            Assert.True(oDocument.Revise(oRevise, false, false) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oDocument.GetDocumentRevisions(new[] { iDocId }, ref oRevisions) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { "0/12/0/For the next issue", "1/0/1/" }, oRevisions.Tables["DOC_DETAILS"].Rows.Cast<DataRow>().Select(r => r["INT_REV_NO"] + "/" + r["DOC_STATUS"] + "/" + r["IS_CURRENT"] + "/" + r["REVISION_REMARKS"]));
            Assert.Equal("Document revised.", Scalar("SELECT DESCRIPTION FROM DOC_OPERATION_LOG WHERE IDOC_ID = {0} AND INT_REV_NO = 0 AND OPERATION_TYPE = {1}", iDocId.ToString(), ((int)CEnumerator.Document.Operations.REVISE).ToString()));
            Assert.True(oDocument.Release(oRelease, ref oErrors) == ReturnCode.Success, Messages(oBaton));

            DataSet oRevoke = oDocument.GetSchemaRevoke();
            oRevoke.Tables["INPUT_MAIN"].Rows.Add(1, iDocId, "revoked");
            // Only an obsolete document is revoked: the released one is refused.
            Assert.NotEqual(ReturnCode.Success, oDocument.Revoke(oRevoke));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("Only an obsolete document"));

            // Obsoleting the current revision wants an earlier one in the revision history, no active workflow stage and no
            // revision obsoleted before; with the Revise right the document takes back the user revision of the history's
            // latest entry, which is marked obsoleted, and a second one is refused.
            DataSet oObsoleteRevision = oDocument.GetSchemaObsoleteRevision();
            oObsoleteRevision.Tables["INPUT_MAIN"].Rows.Add(1, iDocId, "obsoleted");
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Passed, oDocument.ObsoleteRevision(oObsoleteRevision));
            Assert.Equal("The document has no earlier revision to take the place of the current one.", Messages(oBaton));
            Query("INSERT INTO DOC_LCS_HISTORY (IDOC_ID, INT_REV_NO, INT_USER_REV_NO, USER_REV_NO_VALUE, LCS_CODE, USER_REV_NO_INDEX, USER_REV_SERIES_ID) VALUES ({0}, 0, 1, 'P1', '', 0, 1) RETURNING IDOC_ID", iDocId.ToString());
            Query("INSERT INTO WF_RUN_STAGES (RUN_ID, OBJECT_ID, OBJECT_TYPE, IS_ACTIVE) VALUES (99929001, {0}, {1}, 1) RETURNING RUN_ID", iDocId.ToString(), Wrench_SQLBank.CSQLManager.GetObjectTypeCode(CEnumerator.Objects.Document, CEnumerator.Modules.Document));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Passed, oDocument.ObsoleteRevision(oObsoleteRevision));
            Assert.Equal("The revision cannot be obsoleted while the document is in a workflow.", Messages(oBaton));
            Query("DELETE FROM WF_RUN_STAGES WHERE OBJECT_ID = {0} RETURNING RUN_ID", iDocId.ToString());
            Assert.True(oDocument.ObsoleteRevision(oObsoleteRevision) == ReturnCode.Passed, Messages(oBaton));
            Assert.Equal("P1", Scalar("SELECT USER_REV_NO_VALUE FROM DOC_INFO WHERE IDOC_ID = {0}", iDocId.ToString()));
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT REVISION_STATUS FROM DOC_LCS_HISTORY WHERE IDOC_ID = {0} AND OBSOLETED_ON IS NOT NULL", iDocId.ToString())));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Passed, oDocument.ObsoleteRevision(oObsoleteRevision));
            Assert.Equal("A revision of this document has already been obsoleted.", Messages(oBaton));

            // Issued (as a transmittal issues it): its status and who issued it; an unknown document is refused. Leaving an
            // external stage checks the document's approval setting, and refuses an unknown document.
            Assert.True(oDocument.IssueDocument(iDocId, DateTime.Now) == ReturnCode.Success, Messages(oBaton));
            Assert.True(oDocument.GetDocumentRevisions(new[] { iDocId }, ref oRevisions) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal((int)CEnumerator.Document.DocumentStatus.ISSUED, Convert.ToInt32(oRevisions.Tables["DOC_DETAILS"].Select("IS_CURRENT = 1")[0]["DOC_STATUS"]));
            Assert.Equal("ADMIN", Scalar("SELECT RELEASED_BY FROM DOC_INFO WHERE IDOC_ID = {0}", iDocId.ToString()));
            // Issued, it is transmittal released (Document.Status.TransmittalReleased is ISSUED): edited only on that status's right.
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.UpdateDocument(oEdit));
            Assert.StartsWith("You have not been given the right to edit a document in its present status", Messages(oBaton));
            Assert.Equal(ReturnCode.Success, oDocument.LeaveExternalStage(iDocId, CEnumerator.Objects.Document));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.IssueDocument(99929001, DateTime.Now));
            Assert.Contains("The file or document does not exist.", Messages(oBaton));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.LeaveExternalStage(99929001, CEnumerator.Objects.Document));
            Assert.Equal("The document does not exist.", Messages(oBaton));

            // The revision the released document would be revised to under its life-cycle status.
            Wrench_DataContract.Utilities.DataResponse oInfo = oDocument.GetRevisionInfo(new Wrench_DataContract.Document.RevisionInfoRequest { OBJECT_ID = iDocId, OBJECT_TYPE_ID = (int)CEnumerator.DataObjectTypes.DOCUMENT, DOC_PROPERTY_TYPE = (int)CEnumerator.DocPropertyTypes.LIFE_CYCLE_STATUS, CONSIDER_CURRENT_DOC_PROPERTY = true, CONSIDER_CURRENT_DOC_ORDER = true });
            Assert.True(oInfo.DataList != null && oInfo.DataList.ContainsKey("REVISION_DTL"), Messages(oBaton));
            List<BaseDataType> oNext = Assert.Single(oInfo.DataList["REVISION_DTL"]);
            // Which series applies depends on the life-cycle and revision-series settings other tests leave; the next one differs.
            Assert.NotEqual("", Field(oNext, "CURRENT_EXTERNAL_REV_NO").ToString());
            Assert.NotEqual(Field(oNext, "CURRENT_EXTERNAL_REV_NO").ToString(), Field(oNext, "NEXT_EXTERNAL_REV_NO").ToString());
            oBaton.Messages.Clear();
            Assert.Empty(oDocument.GetRevisionInfo(new Wrench_DataContract.Document.RevisionInfoRequest { OBJECT_ID = 99929001, OBJECT_TYPE_ID = (int)CEnumerator.DataObjectTypes.DOCUMENT, DOC_PROPERTY_TYPE = (int)CEnumerator.DocPropertyTypes.LIFE_CYCLE_STATUS }).DataList);
            Assert.Equal((int)ReturnCode.ERROR_INVALID_PARAMETER, oBaton.Messages.ProcessStatus);
            Assert.Equal("The document does not exist.", Messages(oBaton));

            DataSet oUnknown = oDocument.GetSchemaRelease();
            oUnknown.Tables["INPUT_MAIN"].Rows.Add(1, 99929001, "released", 0, DBNull.Value, DBNull.Value);
            Assert.NotEqual(ReturnCode.Success, oDocument.Release(oUnknown, ref oErrors));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("The document does not exist"));
            // And so is its revision (Document 4@CDocument.ValidateRevise, Document.Messages.DocumentNotFound).
            DataSet oReviseUnknown = ReviseInput(oDocument, 99929001);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.Revise(oReviseUnknown, false, false));
            Assert.Equal("The document does not exist.", Messages(oBaton));
        }

        /// <summary>
        /// A document issued (as a transmittal issues it) and linked to no task is revised: it is work in progress at its next
        /// revision and GetDocumentRevisions shows both, the issued one with the sentence the revise adds to it.
        /// </summary>
        [Fact]
        public void IssuedDocumentWithoutTasksIsRevised()
        {
            CDocument oDocument = SignedIn(40100, out CBaton oBaton);
            // Its own node, on which the issued status's edit right is granted (node 2 keeps it refused).
            Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (40100, 0, 1, 'DOCS40100', 'Documents', '40100') ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            Query("INSERT INTO DP_LEVEL_DOC (GENO_KEY, ALLOW_ADD_DUMMY_DOC_NO, GENO_CORRES) VALUES (40100, 0, 1) ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            GrantDocumentRights(oBaton, 40100);
            GrantOnNode(oBaton, 40100, "ADMIN", (int)CEnumerator.Document.Security.EditTransmittalReleased);
            DataSet oAdd = AddInput(oDocument, Unique("ISS").Replace(' ', '-'));
            oAdd.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] = 40100;
            oAdd.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = TempFile(oDocument, "issued sheet");
            oAdd.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = Unique("issued").Replace(' ', '-') + ".txt";
            Assert.True(oDocument.AddDocument(ref oAdd) == ReturnCode.Success, Messages(oBaton));
            int iDocId = Convert.ToInt32(oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
            Assert.True(oDocument.IssueDocument(iDocId, DateTime.Now) == ReturnCode.Success, Messages(oBaton));
            oBaton.Messages.Clear();
            Assert.True(oDocument.Revise(ReviseInput(oDocument, iDocId), false, false) == ReturnCode.Success, Messages(oBaton));
            DataSet oRevisions = null;
            Assert.True(oDocument.GetDocumentRevisions(new[] { iDocId }, ref oRevisions) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { "0/0", "1/1" }, oRevisions.Tables["DOC_DETAILS"].Rows.Cast<DataRow>().Select(r => r["INT_REV_NO"] + "/" + r["IS_CURRENT"]));
        }

        /// <summary>A document search's criteria and display columns come from their configuration; branch-only criteria stay out of an object search.</summary>
        [Fact]
        public void SearchCriteriaAndDisplayDetailsOfDocuments()
        {
            SignedIn(59000, out CBaton oBaton);
            CSearch oSearch = new CSearch(ref oBaton);
            Scalar("INSERT INTO SEARCH_CRITERIA (SEARCH_CRITERIA_ID, SEARCHABLE_OBJECT, OBJECT_TYPE, BRANCH_SEARCH, SL_NO, CRITERIA_FIELD_NAME, CRITERIA_NAME) VALUES (59000, 0, 0, 1, 3, 'BRANCH_ID', 'Branch') ON CONFLICT DO NOTHING RETURNING SEARCH_CRITERIA_ID");
            DataSet oCriteria = null;
            Assert.True(oSearch.GetSearchCriteria(CEnumerator.Search.SearchableObject.DOCUMENT, CEnumerator.Search.SearchType.Advanced, ref oCriteria) == ReturnCode.OK, Messages(oBaton));
            Assert.Equal(new[] { "DOC_NO", "DOC_DESCRIPTION", "GENEALOGY_STRING", "GROUP_CODE", "GROUP_DESC" }, oCriteria.Tables[0].Rows.Cast<DataRow>().Select(r => r["CRITERIA_FIELD_NAME"].ToString()));
            Assert.Equal("Document No", oCriteria.Tables[0].Rows[0]["CRITERIA_NAME"]);

            DataSet oDisplay = null;
            Assert.True(oSearch.GetSearchDisplayDetails(CEnumerator.Search.SearchableObject.DOCUMENT, CEnumerator.Search.SearchType.Advanced, ref oDisplay) == ReturnCode.OK, Messages(oBaton));
            Assert.Equal(new[] { "DOC_NO", "DOC_DESCRIPTION" }, oDisplay.Tables[0].Rows.Cast<DataRow>().Select(r => r["FIELD_NAME"].ToString()));

            // Another searchable object is cast straight to its object type, so a transmittal's criteria stand under its Objects number twice.
            Scalar("INSERT INTO SEARCH_CRITERIA (SEARCH_CRITERIA_ID, SEARCHABLE_OBJECT, OBJECT_TYPE, BRANCH_SEARCH, SL_NO, CRITERIA_FIELD_NAME, CRITERIA_NAME) VALUES (66300, {0}, {0}, 0, 1, 'TRANS_REF_NO', 'Transmittal No') ON CONFLICT DO NOTHING RETURNING SEARCH_CRITERIA_ID", ((int)CEnumerator.Objects.TRANSMITTAL).ToString());
            Assert.True(oSearch.GetSearchCriteria(CEnumerator.Search.SearchableObject.TRANSMITTAL, CEnumerator.Search.SearchType.Advanced, ref oCriteria) == ReturnCode.OK, Messages(oBaton));
            Assert.Equal(new[] { "TRANS_REF_NO" }, oCriteria.Tables[0].Rows.Cast<DataRow>().Select(r => r["CRITERIA_FIELD_NAME"].ToString()));
        }

        /// <summary>CDocument.SearchDocument: a criterion on a plain column (DOC_NO) finds the document with that number and not the one beside it; so does a CONTAINS_MARKUP one (the markup check builds the same filter).</summary>
        [Fact]
        public void SearchDocumentByNumberFindsThatDocumentOnly()
        {
            CDocument oDocument = SignedIn(65700, out CBaton oBaton);
            string sDocNo = "S-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            List<string> oIds = new List<string>();
            foreach (string sSuffix in new[] { "-A", "-B" })
            {
                DataSet oAdd = AddInput(oDocument, sDocNo + sSuffix);
                Assert.True(oDocument.AddDocument(ref oAdd) == ReturnCode.Success, Messages(oBaton));
                oIds.Add(oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString());
            }
            DataSet oInput = oDocument.GetSchemaDocumentSearch();
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, 100, 1, (int)CEnumerator.Document.SearchType.Project, DBNull.Value);
            oInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Rows.Add(1, "DOC_NO", sDocNo + "-A", DBNull.Value, DBNull.Value);
            DataSet oResults = null;
            Assert.True(oDocument.SearchDocument(oInput, ref oResults) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { oIds[0] }, oResults.Tables[0].Rows.Cast<DataRow>().Select(r => r["ITEM_ID"].ToString()));
            Assert.Equal("1", oResults.Tables[1].Rows[0]["OBJECT_COUNT"].ToString());
            // documents holding markups (AssoicationStatus.Markup, a flag of DOC_INFO.ASSOCIATION_STATUS): the first one, given markups and a specter
            Query("UPDATE DOC_INFO SET ASSOCIATION_STATUS = {0} WHERE IDOC_ID = {1}::int", ((int)(CEnumerator.Document.AssoicationStatus.Markup | CEnumerator.Document.AssoicationStatus.Specter)).ToString(), oIds[0]);
            // (the criterion stands only for this search: the documents' criteria list is read by SearchCriteriaAndDisplayDetailsOfDocuments)
            Query("INSERT INTO SEARCH_CRITERIA (SEARCH_CRITERIA_ID, SEARCHABLE_OBJECT, OBJECT_TYPE, BRANCH_SEARCH, SL_NO, CRITERIA_FIELD_NAME, CRITERIA_NAME, CRITERIA_DATA_TYPE, CRITERIA_FIELD_SIZE) VALUES (79940, 0, 0, 0, 9, 'CONTAINS_MARKUP', 'Markups', 1, 1)");
            oInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Rows[0]["FIELD_NAME"] = "CONTAINS_MARKUP";
            oInput.Tables["INPUT_DOC_CRITERIA_DETAILS"].Rows[0]["FIELD_VALUE"] = "1";
            ReturnCode eMarkups = oDocument.SearchDocument(oInput, ref oResults);
            Query("DELETE FROM SEARCH_CRITERIA WHERE SEARCH_CRITERIA_ID = 79940");
            Assert.True(eMarkups == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { oIds[0] }, oResults.Tables[0].Rows.Cast<DataRow>().Select(r => r["ITEM_ID"].ToString()).Intersect(oIds));
        }

        /// <summary>CSearch.Search with a custom-field criterion: the document holding the property value is found, its neighbour is not.</summary>
        [Fact]
        public void SearchByCustomPropertyFindsTheDocumentHoldingTheValue()
        {
            CDocument oDocument = SignedIn(66100, out CBaton oBaton);
            // A property linked to documents (its class under the documents' custom-field object type), a field of their value table.
            int iCustomType = new CCustomProperties(ref oBaton).GetCustomFieldObjectType((int)CEnumerator.Search.SearchableObject.DOCUMENT);
            // the value columns stand before the link makes the property visible to other tests reading documents' properties
            Query("ALTER TABLE CUSTOM_DOC_CHAR_DETAILS ADD COLUMN IF NOT EXISTS CHAR_66100 varchar(20)");
            Query("ALTER TABLE CUSTOM_DOC_CHAR_DETAILS_REV ADD COLUMN IF NOT EXISTS CHAR_66100 varchar(20)");
            Query("INSERT INTO CUSTOM_CHAR_MSTR (CHAR_ID, CHAR_NAME, FIELD_NAME, DATA_TYPE, FIELD_SIZE, LOV_TYPE) VALUES (66100, 'Paper size', 'CHAR_66100', 1, 20, 0) ON CONFLICT DO NOTHING RETURNING CHAR_ID");
            Query("INSERT INTO CUSTOM_CLASS_CHAR_MSTR (CLASS_ID, CHAR_ID, IS_OBSOLETE) VALUES (66100, 66100, 0) RETURNING CLASS_ID");
            Query("INSERT INTO CUSTOM_OBJ_TYPE_CLASS_LINK (OBJ_TYPE_ID, OBJ_TYPE, CLASS_ID) VALUES (66100, {0}, 66100) RETURNING CLASS_ID", iCustomType.ToString());
            string sValue = "A" + Guid.NewGuid().ToString("N").Substring(0, 8);
            List<string> oIds = new List<string>();
            foreach (string sHeld in new[] { sValue, "B4" })
            {
                DataSet oAdd = AddInput(oDocument, "CF-" + Guid.NewGuid().ToString("N").Substring(0, 8));
                Assert.True(oDocument.AddDocument(ref oAdd) == ReturnCode.Success, Messages(oBaton));
                oIds.Add(oAdd.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString());
                Query("INSERT INTO CUSTOM_DOC_CHAR_DETAILS (OBJECT_TYPE, OBJECT_ID, OBJECT_REV_NO, CHAR_66100) VALUES (0, {0}::int, 0, {1})", oIds[oIds.Count - 1], sHeld);
            }

            CSearch oSearch = new CSearch(ref oBaton);
            DataSet oInput = DocControlTests.DocumentSearchInput(oSearch, "INPUT_CUST_CRITERIA_DETAILS", "CHAR_66100", sValue);
            DataSet oResults = null;
            Assert.True(oSearch.Search(oInput, CEnumerator.Search.SearchableObject.DOCUMENT, ref oResults, "", CEnumerator.Search.SearchResultMode.Results,
                CEnumerator.Search.SearchType.Direct) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(new[] { oIds[0] }, oResults.Tables["SEARCH_RESULT"].Rows.Cast<DataRow>().Select(r => r["ITEM_ID"].ToString()));
        }

        /// <summary>
        /// A correspondence with no mail template is mailed to its internal recipient with the default
        /// correspondence mail (operation 25, sub-operation 1).
        /// </summary>
        [Fact]
        public void CorrespondenceMailGoesToItsInternalRecipient()
        {
            CDocument oDocument = SignedIn(67380, out CBaton oBaton);
            int iDocId = RegisterCorrespondence(oDocument, oBaton, Unique("CORM").Replace(' ', '-'), null, 0);
            // The mail of the internal recipient is saved in its mailbox with the default text (EXT_MAIL_TYPE left at the
            // internal-mail schema's 0, INTERNAL: not sent on by the save) and queued for the external send (EXT_MAIL_TYPE 1,
            // EXTERNAL).
            DataSet oExternal = null;
            Assert.True(oDocument.SendCorrespondenceInternalMail(iDocId, "", 0, ref oExternal) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("1", Scalar("SELECT COUNT(*) FROM MAIL_BOX WHERE OPERATION_ID = 25 AND OBJECT_ID = {0} AND SUBJECT = 'Correspondence'", iDocId.ToString()).ToString());
            Assert.Equal("ADMIN", Scalar("SELECT R.MAIL_TO FROM MAIL_RECIPIENTS R JOIN MAIL_BOX M ON M.MAIL_ID = R.MAIL_ID WHERE M.OPERATION_ID = 25 AND M.OBJECT_ID = {0}", iDocId.ToString()));
            Assert.Equal(Scalar("SELECT MAIL_ID FROM MAIL_BOX WHERE OPERATION_ID = 25 AND OBJECT_ID = {0}", iDocId.ToString()).ToString() + "/1", oExternal.Tables["INPUT_MAIN"].Rows[0]["MAIL_ID"] + "/" + oExternal.Tables["INPUT_MAIN"].Rows[0]["EXT_MAIL_TYPE"]);
        }

        /// <summary>
        /// A document added under a node whose notification resources ask to be told on add mails them (the
        /// document-added mail, operation 27) into their mailbox; a document under a node with none mails nobody.
        /// </summary>
        [Fact]
        public void DocumentAddedMailGoesToTheNodesSubscribers()
        {
            CDocument oDocument = SignedIn(67381, out CBaton oBaton);
            Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (67381, 0, 1, 'DOCS67381', 'Documents', '67381') ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            Query("INSERT INTO DP_LEVEL_DOC (GENO_KEY, ALLOW_ADD_DUMMY_DOC_NO, GENO_CORRES) VALUES (67381, 0, 1) ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            Query("INSERT INTO DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL (GENO_KEY, USER_ID, OPERATION_TYPE, NOTIFY_ON_ADD) SELECT 67381, USER_ID, 1, 1 FROM USER_MSTR WHERE LOGIN_NAME = 'ADMIN' AND NOT EXISTS (SELECT 1 FROM DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL WHERE GENO_KEY = 67381) RETURNING GENO_KEY");
            string sDocNo = Unique("ADDM").Replace(' ', '-');
            DataSet oInput = AddInput(oDocument, sDocNo);
            oInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] = 67381;
            Assert.True(oDocument.AddDocument(ref oInput) != ReturnCode.Failure, Messages(oBaton));
            string sDocId = oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString();
            Assert.Equal("Document '" + sDocNo + "' has been added.", Scalar("SELECT SUBJECT FROM MAIL_BOX WHERE OPERATION_ID = 27 AND OBJECT_ID = {0}::int", sDocId));
            Assert.Equal("ADMIN", Scalar("SELECT R.MAIL_TO FROM MAIL_RECIPIENTS R JOIN MAIL_BOX M ON M.MAIL_ID = R.MAIL_ID WHERE M.OPERATION_ID = 27 AND M.OBJECT_ID = {0}::int", sDocId));
            DataSet oOther = AddInput(oDocument, Unique("ADDM").Replace(' ', '-'));
            Assert.NotEqual(ReturnCode.Failure, oDocument.AddDocument(ref oOther));
            Assert.Equal("0", Scalar("SELECT COUNT(*) FROM MAIL_BOX WHERE OPERATION_ID = 27 AND OBJECT_ID = {0}::int", oOther.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString()).ToString());
        }

        /// <summary>
        /// Two documents edited in bulk under a node whose notification resources ask to be told on edit mail them
        /// (SendMailForDocumentModificationBulk on the bulk input): one mail for both, in their mailbox; a document id below
        /// zero stops the whole run.
        /// </summary>
        [Fact]
        public void DocumentsEditedInBulkMailTheNodesSubscribers()
        {
            CDocument oDocument = SignedIn(67540, out CBaton oBaton);
            Query("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, LEVEL_CODE, LEVEL_DESCRIPTION, GENEALOGY_STRING) VALUES (67540, 0, 1, 'DOCS67540', 'Documents', '67540') ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            Query("INSERT INTO DP_LEVEL_DOC (GENO_KEY, ALLOW_ADD_DUMMY_DOC_NO, GENO_CORRES) VALUES (67540, 0, 1) ON CONFLICT DO NOTHING RETURNING GENO_KEY");
            GrantDocumentRights(oBaton, 67540);
            Query("INSERT INTO USER_MSTR (LOGIN_NAME, USER_NAME, LANGUAGE) SELECT 'DOCM.67541', 'DOCM.67541', 'en-US' WHERE NOT EXISTS (SELECT 1 FROM USER_MSTR WHERE LOGIN_NAME = 'DOCM.67541') RETURNING LOGIN_NAME");
            Query("INSERT INTO DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL (GENO_KEY, USER_ID, OPERATION_TYPE, NOTIFY_ON_EDIT) SELECT 67540, USER_ID, 1, 1 FROM USER_MSTR WHERE LOGIN_NAME = 'DOCM.67541' AND NOT EXISTS (SELECT 1 FROM DP_LEVEL_DOC_NOTIFICATION_RESOURCE_POOL WHERE GENO_KEY = 67540) RETURNING GENO_KEY");
            DataSet oBulk = oDocument.GetschemaBulkUpdate();
            for (int i = 1; i <= 2; i++)
            {
                DataSet oInput = AddInput(oDocument, Unique("EDM").Replace(' ', '-'));
                oInput.Tables["INPUT_MAIN"].Rows[0]["GENO_KEY"] = 67540;
                Assert.True(oDocument.AddDocument(ref oInput) != ReturnCode.Failure, Messages(oBaton));
                DataRow oRow = oBulk.Tables["INPUT_MAIN"].NewRow();
                oRow["PROCESS_ID"] = i.ToString();
                oRow["IDOC_ID"] = oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString();
                oRow["DOC_DESCRIPTION"] = "Bulk " + i;
                oBulk.Tables["INPUT_MAIN"].Rows.Add(oRow);
            }
            Assert.True(oDocument.BulkUpdate(oBulk) == ReturnCode.Success, Messages(oBaton));
            string sErr = string.Empty;
            Assert.True(oDocument.SendMailForDocumentModificationBulk(ref oBulk, ref sErr) == ReturnCode.Success, Messages(oBaton) + sErr);
            // Both documents have the same recipients, so they share one mail (its OBJECT_ID -1: more than one object).
            Assert.Equal("-1", Scalar("SELECT string_agg(M.OBJECT_ID::text, ',') FROM MAIL_BOX M JOIN MAIL_RECIPIENTS R ON R.MAIL_ID = M.MAIL_ID WHERE M.OPERATION_ID = 44 AND R.MAIL_TO = 'DOCM.67541'").ToString());

            DataSet oWrong = oDocument.GetschemaBulkUpdate();
            DataRow oNone = oWrong.Tables["INPUT_MAIN"].NewRow();
            oNone["PROCESS_ID"] = "1";
            oNone["IDOC_ID"] = "-1";
            oWrong.Tables["INPUT_MAIN"].Rows.Add(oNone);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.SendMailForDocumentModificationBulk(ref oWrong, ref sErr));
            Assert.Equal("A document id given for the modification mail is not valid.", Messages(oBaton));
        }

        /// <summary>Registers a correspondence to ADMIN (CORR_SOURCE iSource), a reply to correspondence oParentCorr when given.</summary>
        private static int RegisterCorrespondence(CDocument oDocument, CBaton oBaton, string sDocNo, object oParentCorr, int iSource)
        {
            DataSet oInput = CorrespondenceInput(oDocument, sDocNo, oParentCorr, iSource);
            Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
            return Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
        }

        /// <summary>The add-document input of a correspondence to ADMIN (CORR_SOURCE iSource), a reply to oParentCorr when given.</summary>
        private static DataSet CorrespondenceInput(CDocument oDocument, string sDocNo, object oParentCorr, int iSource)
        {
            DataSet oInput = AddInput(oDocument, sDocNo);
            oInput.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"] = (int)CEnumerator.Document.DocumentType.CORRESPONDENCE;
            DataRow oMail = oInput.Tables["INPUT_DOC_CORRESPONDENCE"].NewRow();
            oMail["PROCESS_ID"] = 1;
            oMail["MAIL_FROM"] = "sender@example.org";
            oMail["MAIL_SUBJECT"] = "Subject of " + sDocNo;
            oMail["MAIL_DIRECTION"] = 1;
            oMail["CORR_MODE"] = 1;
            oMail["TRACK_MAIL"] = 0;
            oMail["IS_CONFIDENTIAL"] = 0;
            oMail["AGEING_DAYS_PRIORITY"] = 0;
            oMail["CORR_SOURCE"] = iSource;
            oInput.Tables["INPUT_DOC_CORRESPONDENCE"].Rows.Add(oMail);
            if (oParentCorr != null)
            {
                oMail["PARENT_CORR_ID"] = oParentCorr;
            }
            DataRow oRecipient = oInput.Tables["CORRESPONDENCE_RECIPIENTS"].NewRow();
            oRecipient["PROCESS_ID"] = 1;
            oRecipient["RECIPIENTS_TYPE"] = 1;
            oRecipient["RECIPIENTS"] = "ADMIN";
            oRecipient["RECIPIENTS_MODE"] = 1;
            oRecipient["GROUP_TYPE"] = 1;
            oInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Add(oRecipient);
            return oInput;
        }

        #endregion

        /// <summary>
        /// A document in a workflow is released only by a login that holds a stage of its current workflow
        /// (ValidateRelease, WORKFLOW_ENGINE #54); another login's stage is refused with its text. The holder's release
        /// completes its step of the open run (STATUS 0), which the run refuses before its end stage.
        /// </summary>
        [Fact]
        public void DocumentInAWorkflowIsReleasedOnlyAtTheEndOfItsRun()
        {
            (CDocument oDocument, CWorkflow oWorkflow, CBaton oBaton, int iDocId, string sRunId) = WorkflowTests.Started(70722);
            DataSet oRelease = oDocument.GetSchemaRelease();
            oRelease.Tables["INPUT_MAIN"].Rows.Add(1, iDocId, "released", 0, DBNull.Value, DBNull.Value);
            DataTable oErrors = null;
            Query("UPDATE WF_RUN_STAGES SET LOGIN_NAME = 'S41C-OTHER' WHERE RUN_ID = {0}::int RETURNING RUN_ID", sRunId);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.Release(oRelease, ref oErrors));
            Assert.Contains("holds no stage of the document's current workflow", Messages(oBaton));
            Query("UPDATE WF_RUN_STAGES SET LOGIN_NAME = 'ADMIN' WHERE RUN_ID = {0}::int RETURNING RUN_ID", sRunId);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.Release(oRelease, ref oErrors));
            Assert.Equal("The workflow can be completed only at its end stage.", Messages(oBaton));
            Assert.Equal("0", Scalar("SELECT STATUS FROM WF_RUN WHERE RUN_ID = {0}::int", sRunId).ToString());
            Assert.NotEqual((int)CEnumerator.DocumentStatus.Released, Convert.ToInt32(Scalar("SELECT DOC_STATUS FROM DOC_INFO WHERE IDOC_ID = {0}", iDocId.ToString())));

            // Routed on to the end stage, the holder's release takes his resource (TO) entry there (WORKFLOW #54@CDocument.Release), passes
            // the completion's stage checks and stops at its NEED_RELEASED_OBJECT check, which refuses the document that Release has just
            // released in its transaction (WORKFLOW 65): the release is rolled back and the run stays open.
            WorkflowTests.SetStatus(oBaton, iDocId.ToString(), (int)CEnumerator.Document.Status.Confirmed);
            DataSet oRouting = null;
            Assert.Equal(ReturnCode.Success, oWorkflow.GetRoutingDetails(int.Parse(sRunId), ref oRouting));
            DataSet oRoute = WorkflowTests.RouteToApprove(oWorkflow, sRunId, oRouting.Tables[0].Rows[0]);
            Assert.True(oWorkflow.WFOperations(CEnumerator.Workflow.Operations.RUN_ROUTE, ref oRoute) != ReturnCode.Failure, Messages(oBaton));
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.Release(oRelease, ref oErrors));
            Assert.Contains("The Document is already released, so its workflow step cannot be completed.", Messages(oBaton));
            Assert.Equal("0", Scalar("SELECT STATUS FROM WF_RUN WHERE RUN_ID = {0}::int", sRunId).ToString());
            Assert.Equal((int)CEnumerator.Document.Status.Confirmed, Convert.ToInt32(Scalar("SELECT DOC_STATUS FROM DOC_INFO WHERE IDOC_ID = {0}", iDocId.ToString())));
        }

        /// <summary>
        /// A document's file is associated with another document as derived from (a squad check, checked as the
        /// AddSquadCheckComments right, here editing work in progress): the association is written to DOC_INFO_ASSO. A second
        /// one on the same revision is refused while multiple squad checks are not allowed, and a reference to a specter is
        /// refused for a document whose folder holds no specters and written in a folder of specters.
        /// </summary>
        [Fact]
        public void DerivedFromAssociationIsWrittenOncePerRevision()
        {
            CDocument oDocument = SignedIn(71141, out CBaton oBaton);
            int[] aiDocIds = new int[3], aiFileIds = new int[3];
            for (int i = 0; i < 3; i++)
            {
                DataSet oInput = AddInput(oDocument, Unique("ASSO").Replace(' ', '-'));
                oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = TempFile(oDocument, "associated " + i);
                oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = Unique("asso").Replace(' ', '-') + ".pdf";
                Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
                aiDocIds[i] = Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
                aiFileIds[i] = Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"]);
            }
            string Associate(CEnumerator.Document.Association eType, int iFile = 1, int iMainDocId = 0)
            {
                DataSet oAsso = oDocument.GetSchemaAddAssoDocument();
                oAsso.Tables["INPUT_MAIN"].Rows.Add(1, iMainDocId > 0 ? iMainDocId : aiDocIds[0], 0, DBNull.Value);
                DataRow oRow = oAsso.Tables["INPUT_DOC_ATTACHMENTS"].NewRow();
                oRow["PROCESS_ID"] = 1;
                oRow["ASSO_TYPE"] = (int)eType;
                oRow["FILE_ID"] = aiFileIds[iFile];
                oAsso.Tables["INPUT_DOC_ATTACHMENTS"].Rows.Add(oRow);
                oBaton.Messages.Clear();
                return oDocument.AddAssoDocument(oAsso) == ReturnCode.Success ? "" : Messages(oBaton);
            }
            Assert.Equal("", Associate(CEnumerator.Document.Association.derived_from));
            Assert.Equal(aiDocIds[1].ToString(), Scalar("SELECT DOC_ID_ASSO FROM DOC_INFO_ASSO WHERE LINK_OBJECT_ID = {0}::int AND ASSOCIATION_TYPE = 1", aiDocIds[0].ToString()).ToString());
            Assert.Contains("A revision may take only one derived from association, as multiple squad checks are not allowed.", Associate(CEnumerator.Document.Association.derived_from));
            Assert.Contains("The main document is not a specter, so it cannot take a reference to a specter.", Associate(CEnumerator.Document.Association.ref_to_sp));
            // An unknown main document is refused as such (its DOC_INFO look-up compared NoRows, which GetFieldValue never answers).
            Assert.Contains("The document does not exist.", Associate(CEnumerator.Document.Association.derived_from, 1, 99971143));
            // In a folder of specters it is checked as adding a specter (here editing work in progress) and written.
            Query("UPDATE DP_LEVEL_DOC SET SPECTER_DISPOSITION = 1 WHERE GENO_KEY = 2 RETURNING GENO_KEY");
            string sSpecter;
            try
            {
                sSpecter = Associate(CEnumerator.Document.Association.ref_to_sp, 2);
            }
            finally
            {
                Query("UPDATE DP_LEVEL_DOC SET SPECTER_DISPOSITION = 0 WHERE GENO_KEY = 2 RETURNING GENO_KEY");
            }
            Assert.True(aiFileIds[2].ToString() == Scalar("SELECT FILE_ID FROM DOC_INFO_ASSO WHERE LINK_OBJECT_ID = {0}::int AND ASSOCIATION_TYPE = 4", aiDocIds[0].ToString())?.ToString(), sSpecter);

            // UpdateAssoDocument edits an attachment's description and purpose (on the document's Edit right); the
            // derived-from row is none of the kinds it edits, and an unknown association is refused.
            int iAttachment = Convert.ToInt32(Scalar("INSERT INTO DOC_INFO_ASSO (ASSO_ID, DOC_ID_ASSO, ASSOCIATION_TYPE, LINK_OBJECT_ID, LINK_OBJECT_INT_REV_NO, LINK_OBJECT_VER_NO, FILE_ID, DESCRIPTION) VALUES (99971141, {0}::int, {1}::int, {2}::int, 0, 0, {3}::int, 'attached') RETURNING ASSO_ID",
                aiDocIds[1].ToString(), ((int)CEnumerator.Document.AssociationType.Attachment).ToString(), aiDocIds[0].ToString(), aiFileIds[1].ToString()));
            string Edit(int iAssoId)
            {
                DataSet oEdit = oDocument.GetSchemaUpdateAssoDocument();
                oEdit.Tables["INPUT_MAIN"].Rows.Add(1, iAssoId, "edited", "Review");
                oBaton.Messages.Clear();
                return oDocument.UpdateAssoDocument(oEdit) + " " + Messages(oBaton);
            }
            Assert.Equal(ReturnCode.Success + " ", Edit(iAttachment));
            Assert.Equal("edited Review", Query("SELECT DESCRIPTION || ' ' || ASSOC_PURPOSE FROM DOC_INFO_ASSO WHERE ASSO_ID = {0}::int", iAttachment.ToString()).Rows[0][0]);
            int iDerived = Convert.ToInt32(Scalar("SELECT ASSO_ID FROM DOC_INFO_ASSO WHERE LINK_OBJECT_ID = {0}::int AND ASSOCIATION_TYPE = 1", aiDocIds[0].ToString()));
            Assert.Contains("its kind of association cannot be edited", Edit(iDerived));
            Assert.Contains("The association does not exist", Edit(99971142));

            // DeleteAssoDocument removes the derived-from association (DELETE_ASSO_DOC_LINK, the Delete right, here of the document
            // object type): refused without it; with it its row is gone and the specter reference stays.
            DataSet oRemove = oDocument.GetSchemaDeleteAssoDocument();
            oRemove.Tables["INPUT_MAIN"].Rows.Add(1, iDerived);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.DeleteAssoDocument(oRemove));
            Assert.Contains("the right to delete", Messages(oBaton));
            GrantOnMasterItem(oBaton, (int)CEnumerator.Objects.DOCUMENT, "ADMIN", (int)CEnumerator.Masters.Security.Edit, (int)CEnumerator.Masters.Security.Delete);
            oBaton.Messages.Clear();
            Assert.True(oDocument.DeleteAssoDocument(oRemove) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT count(*) FROM DOC_INFO_ASSO WHERE ASSO_ID = {0}::int", iDerived.ToString())));
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT count(*) FROM DOC_INFO_ASSO WHERE LINK_OBJECT_ID = {0}::int AND ASSOCIATION_TYPE = 4", aiDocIds[0].ToString())));
        }

        /// <summary>
        /// A document linked to another by LinkDocument (DOC_REF_DOC; a self-link and a second link refused) is brought up to the
        /// referred document's current file, revision and version by UpdateAssoDocumentWithLatest, and the link back is added;
        /// replacing its file as a duplicate (ReplaceAssoDocument) does the same; DeLinkDocument takes both links away. An unknown referred document is refused by each.
        /// </summary>
        [Fact]
        public void ReferenceIsUpdatedWithTheLatestOfTheReferredDocument()
        {
            CDocument oDocument = SignedIn(71143, out CBaton oBaton);
            int[] aiDocIds = new int[2];
            for (int i = 0; i < 2; i++)
            {
                DataSet oInput = AddInput(oDocument, Unique("REF").Replace(' ', '-'));
                Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
                aiDocIds[i] = Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
            }
            // LinkDocument (on the document's Edit right, its OPERATIONS check) refuses a link of a document to itself, and links it
            // to the other: DOC_REF_DOC and the link back; a second link is refused as one already there.
            DataSet oLinkInput = oDocument.GetSchemaLinkDocument();
            oLinkInput.Tables["INPUT_MAIN"].Rows.Add(1, aiDocIds[0]);
            oLinkInput.Tables["INPUT_LINK_DOC_DETAILS"].Rows.Add(1, aiDocIds[0]);
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.LinkDocument(oLinkInput));
            Assert.Equal("A document cannot be linked to itself.", Messages(oBaton));
            oLinkInput.Tables["INPUT_LINK_DOC_DETAILS"].Rows[0]["IDOC_ID"] = aiDocIds[1];
            oBaton.Messages.Clear();
            Assert.True(oDocument.LinkDocument(oLinkInput) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(aiDocIds[1].ToString(), Scalar("SELECT REF_IDOC_ID FROM DOC_REF_DOC WHERE IDOC_ID = {0}::int", aiDocIds[0].ToString()).ToString());
            oBaton.Messages.Clear();
            Assert.NotEqual(ReturnCode.Success, oDocument.LinkDocument(oLinkInput));
            DataSet oLatest = oDocument.GetSchemaUpdateAssoDocumentWithLatest();
            oLatest.Tables["INPUT_MAIN"].Rows.Add(1, aiDocIds[0], aiDocIds[1], (int)CEnumerator.Document.AssociationTypes.Reference);
            Assert.True(oDocument.UpdateAssoDocumentWithLatest(oLatest) == ReturnCode.Success, Messages(oBaton));
            DataRow oLink = Query("SELECT R.REF_INT_REV_NO, R.REF_VERSION_NO, R.REF_FILE_ID, D.VERSION_NO, D.FILE_ID FROM DOC_REF_DOC R JOIN DOC_INFO D ON D.IDOC_ID = R.REF_IDOC_ID WHERE R.IDOC_ID = {0}::int", aiDocIds[0].ToString()).Rows[0];
            Assert.Equal("0", oLink["REF_INT_REV_NO"].ToString());
            Assert.Equal(oLink["VERSION_NO"].ToString(), oLink["REF_VERSION_NO"].ToString());
            Assert.Equal(oLink["FILE_ID"].ToString(), oLink["REF_FILE_ID"].ToString());
            Assert.Equal(aiDocIds[0].ToString(), Scalar("SELECT REF_IDOC_ID FROM DOC_REF_DOC WHERE IDOC_ID = {0}::int", aiDocIds[1].ToString()).ToString());

            oLatest = oDocument.GetSchemaUpdateAssoDocumentWithLatest();
            oLatest.Tables["INPUT_MAIN"].Rows.Add(1, aiDocIds[1], aiDocIds[0] + 1000000, (int)CEnumerator.Document.AssociationTypes.Reference);
            oBaton.Messages.Clear();
            Assert.False(oDocument.UpdateAssoDocumentWithLatest(oLatest) == ReturnCode.Success);
            Assert.Equal("The document or the referred document does not exist.", Messages(oBaton));

            // Replacing the referred document's file as a duplicate (ReplaceAssoDocument) brings the link up to its new version.
            DataSet oReplace = oDocument.GetSchemaReplaceAssoDocument();
            DataRow oNew = oReplace.Tables["INPUT_MAIN"].NewRow();
            oNew["PROCESS_ID"] = 1;
            oNew["FILE_ID"] = oLink["FILE_ID"];
            oNew["TEMP_FILE_URL"] = TempFile(oDocument, "replaced");
            oNew["ORIGINAL_F_NAME"] = "replaced.txt";
            oNew["FILE_TYPE"] = ".txt";
            oNew["PARENT_IDOC_ID"] = aiDocIds[0];
            oNew["ASSO_IDOC_ID"] = aiDocIds[1];
            oNew["ASSO_TYPE"] = (int)CEnumerator.AssociatedDocType.DUPLICATE;
            foreach (string sFlag in new[] { "FILE_COMPOSITION", "IS_PUBLISHED", "IS_ENCRYPTED", "MANAGE_PRESERVED_FILE", "REV_REQUIRED" })
            {
                oNew[sFlag] = 0;
            }
            oReplace.Tables["INPUT_MAIN"].Rows.Add(oNew);
            Assert.True(oDocument.ReplaceAssoDocument(oReplace) == ReturnCode.Success, Messages(oBaton));
            oLink = Query("SELECT R.REF_VERSION_NO, R.REF_FILE_ID, D.VERSION_NO, D.FILE_ID FROM DOC_REF_DOC R JOIN DOC_INFO D ON D.IDOC_ID = R.REF_IDOC_ID WHERE R.IDOC_ID = {0}::int", aiDocIds[0].ToString()).Rows[0];
            Assert.Equal("1", oLink["VERSION_NO"].ToString());
            Assert.Equal(oLink["VERSION_NO"].ToString(), oLink["REF_VERSION_NO"].ToString());
            Assert.Equal(oLink["FILE_ID"].ToString(), oLink["REF_FILE_ID"].ToString());

            // DeLinkDocument takes the link and the link back away; a referred document that does not exist is refused.
            DataSet oDeLink = oDocument.GetSchemaDelinkDocument();
            oDeLink.Tables["INPUT_MAIN"].Rows.Add(1, aiDocIds[1], DBNull.Value, aiDocIds[0]);
            Assert.True(oDocument.DeLinkDocument(oDeLink) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT count(*) FROM DOC_REF_DOC WHERE {0}::int IN (IDOC_ID, REF_IDOC_ID)", aiDocIds[0].ToString())));
            oDeLink.Tables["INPUT_MAIN"].Rows[0]["REF_IDOC_ID"] = aiDocIds[0] + 1000000;
            oBaton.Messages.Clear();
            Assert.False(oDocument.DeLinkDocument(oDeLink) == ReturnCode.Success);
            Assert.Equal("The file or document does not exist.", Messages(oBaton));
        }

        /// <summary>
        /// LinkDocument to a fetched correspondence (CORR_SOURCE 1, which takes no link back) and to a document adds the link back
        /// from the document.
        /// </summary>
        [Fact]
        public void LinkBackIsAddedAfterAFetchedCorrespondence()
        {
            CDocument oDocument = SignedIn(71144, out CBaton oBaton);
            DataSet oFetched = CorrespondenceInput(oDocument, Unique("COR").Replace(' ', '-'), null, 1);
            (oFetched.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[0]["RECIPIENTS"], oFetched.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[0]["RECIPIENTS_MODE"]) = ("party@example.org", 2);
            Assert.True(oDocument.AddDocument(ref oFetched) == ReturnCode.Success, Messages(oBaton));
            int[] aiDocIds = new int[2];
            for (int i = 0; i < 2; i++)
            {
                DataSet oInput = AddInput(oDocument, Unique("REF").Replace(' ', '-'));
                Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
                aiDocIds[i] = Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
            }
            DataSet oLinkInput = oDocument.GetSchemaLinkDocument();
            oLinkInput.Tables["INPUT_MAIN"].Rows.Add(1, aiDocIds[0]);
            oLinkInput.Tables["INPUT_LINK_DOC_DETAILS"].Rows.Add(1, oFetched.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]);
            oLinkInput.Tables["INPUT_LINK_DOC_DETAILS"].Rows.Add(1, aiDocIds[1]);
            Assert.True(oDocument.LinkDocument(oLinkInput) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal(aiDocIds[0].ToString(), Convert.ToString(Scalar("SELECT REF_IDOC_ID FROM DOC_REF_DOC WHERE IDOC_ID = {0}::int", aiDocIds[1].ToString())));
        }

        /// <summary>
        /// An edit that sets the revision requirement (REV_REQ 1, the 0/1 flag) on a new document checks that the next revision is
        /// in the revision series given, and refuses it when it is not (BIZ_8_DOCUMENT 59), else writes it; an edit of the series is logged.
        /// </summary>
        [Fact]
        public void RequiringARevisionOutsideTheSeriesIsRefused()
        {
            CDocument oDocument = SignedIn(71580, out CBaton oBaton);
            // A revision series with its first revision only, and another.
            Query("INSERT INTO REV_SERIES_HDR_MST (REV_SERIES_ID, REV_SERIES_NAME) VALUES (71580, 'First only'), (71581, 'Other') ON CONFLICT DO NOTHING RETURNING REV_SERIES_ID");
            Query("INSERT INTO REV_SERIES_DTL_MSTR (REV_SERIES_ID, INTERNAL_REV_NO, EXTERNAL_REV_NO) VALUES (71580, 0, '0'), (71581, 0, '0') ON CONFLICT DO NOTHING RETURNING REV_SERIES_ID");
            DataSet oInput = AddInput(oDocument, Unique("DOC").Replace(' ', '-'));
            oInput.Tables["INPUT_MAIN"].Rows[0]["REV_SERIES_ID"] = 71580;
            Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
            DataSet oUpdate = oDocument.GetSchemaUpdateDocument();
            // As CChangeManagement.ApproveCR edits REV_REQ: with the approval-status-code check skipped.
            oUpdate.Tables["INPUT_MAIN"].Columns.Add("SKIP_UPDATE_ASC_SECURITY", typeof(int));
            DataRow oEdit = oUpdate.Tables["INPUT_MAIN"].NewRow();
            oEdit["PROCESS_ID"] = "1";
            oEdit["IDOC_ID"] = oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString();
            oEdit["SKIP_UPDATE_ASC_SECURITY"] = 1;
            oEdit["REV_REQ"] = 1;
            oEdit["DOC_STATUS"] = (int)CEnumerator.Document.Status.NEW;
            oEdit["REV_SERIES_ID"] = 71580;
            oEdit["REV_NO_INDEX"] = 0;
            oUpdate.Tables["INPUT_MAIN"].Rows.Add(oEdit);
            Assert.NotEqual(ReturnCode.Success, oDocument.UpdateDocument(oUpdate));
            Assert.Equal("The revision given is not in the document's revision series.", Messages(oBaton));

            // An edit of the series alone is logged with the names of both series (REV_SERIES_HDR_MST.DESCR, CDocument.ManageLog).
            DataSet oSeries = oDocument.GetSchemaUpdateDocument();
            DataRow oSeriesEdit = oSeries.Tables["INPUT_MAIN"].NewRow();
            oSeriesEdit["PROCESS_ID"] = "1";
            oSeriesEdit["IDOC_ID"] = oEdit["IDOC_ID"];
            oSeriesEdit["REV_SERIES_ID"] = 71581;
            oSeries.Tables["INPUT_MAIN"].Rows.Add(oSeriesEdit);
            oBaton.Messages.Clear();
            Assert.True(oDocument.UpdateDocument(oSeries) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("REV_SERIES_ID:First only to Other;", Scalar("SELECT DESCRIPTION FROM DOC_OPERATION_LOG WHERE IDOC_ID = {0}::int AND DESCRIPTION LIKE 'REV_SERIES_ID%'", oEdit["IDOC_ID"].ToString()));

            // On a series that holds the next revision, sent as CChangeManagement.ApproveCR sends it (CAN_REVISE_FROM_CR 0), the flag is written.
            Query("INSERT INTO REV_SERIES_DTL_MSTR (REV_SERIES_ID, INTERNAL_REV_NO, EXTERNAL_REV_NO) VALUES (71581, 1, 'A') ON CONFLICT DO NOTHING RETURNING REV_SERIES_ID");
            oUpdate.Tables["INPUT_MAIN"].Columns.Add("CAN_REVISE_FROM_CR", typeof(int));
            oEdit["CAN_REVISE_FROM_CR"] = 0;
            oEdit["REV_SERIES_ID"] = 71581;
            oBaton.Messages.Clear();
            Assert.True(oDocument.UpdateDocument(oUpdate) == ReturnCode.Success, Messages(oBaton));
            DataSet oDetails = null;
            Assert.True(oDocument.GetDocumentDetails(Convert.ToInt32(oEdit["IDOC_ID"]), ref oDetails, new List<CEnumerator.Document.DocumentProperties> { CEnumerator.Document.DocumentProperties.DocumentDetails }) == ReturnCode.Success, Messages(oBaton));
            Assert.Equal("1", oDetails.Tables["DOC_DETAILS"].Rows[0]["REV_REQ"].ToString());
        }

        /// <summary>
        /// An external document's check-out that is refused (the same login's second, from the same machine) leaves the
        /// user revision sent with it unwritten: the revision data of a check-out is written only with the check-out.
        /// </summary>
        [Fact]
        public void ExternalDocumentCheckOutRefusedLeavesItsRevisionAsItWas()
        {
            CDocument oDocument = SignedIn(22092, out CBaton oBaton);
            DataSet oInput = AddInput(oDocument, Unique("EXT").Replace(' ', '-'));
            oInput.Tables["INPUT_MAIN"].Rows[0]["DOC_TYPE"] = (int)CEnumerator.Document.DocumentType.GSExternal;
            oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_URL"] = TempFile(oDocument, "external");
            oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_NAME"] = Unique("ext").Replace(' ', '-') + ".txt";
            Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
            string sDocId = oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"].ToString(), sRevision = "SELECT USER_REV_NO_INDEX || '/' || USER_REV_NO_VALUE FROM DOC_INFO WHERE IDOC_ID = {0}::int";
            string sAdded = Scalar(sRevision, sDocId).ToString();
            DataSet oCheckOut = oDocument.GetSchemaCheckOut(), oXref = null;
            oCheckOut.Tables["INPUT_MAIN"].Rows.Add(1, oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"], "tests", "/tmp/tests");
            Assert.True(oDocument.CheckOut(ref oCheckOut, ref oXref) == ReturnCode.Success, Messages(oBaton));
            oCheckOut = oDocument.GetSchemaCheckOut();
            oCheckOut.Tables["INPUT_MAIN"].Rows.Add(1, oInput.Tables["INPUT_MAIN"].Rows[0]["FILE_ID"], "tests", "/tmp/tests");
            (oCheckOut.Tables["INPUT_MAIN"].Rows[0]["USER_REV_SERIES_ID"], oCheckOut.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_INDEX"]) = (1, 1);
            oCheckOut.Tables["INPUT_MAIN"].Rows[0]["USER_REV_NO_VALUE"] = SeriesOneAtIndexOne();
            Assert.NotEqual(ReturnCode.Success, oDocument.CheckOut(ref oCheckOut, ref oXref));
            Assert.Contains("already checked out", Messages(oBaton));
            Assert.Equal(sAdded, Scalar(sRevision, sDocId).ToString());
        }

        /// <summary>
        /// A correspondence with an internal and an external recipient, mailed where the server has no web address to link
        /// it by (no view link), is still saved and queued for both.
        /// </summary>
        [Fact]
        public void CorrespondenceMailWithoutAViewLinkGoesToItsExternalRecipientToo()
        {
            CDocument oDocument = SignedIn(67382, out CBaton oBaton);
            DataSet oInput = CorrespondenceInput(oDocument, Unique("CORX").Replace(' ', '-'), null, 0);
            oInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows.Add(oInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[0].ItemArray);
            (oInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[1]["RECIPIENTS"], oInput.Tables["CORRESPONDENCE_RECIPIENTS"].Rows[1]["RECIPIENTS_MODE"]) = ("partner@example.org", 2);
            Assert.True(oDocument.AddDocument(ref oInput) == ReturnCode.Success, Messages(oBaton));
            DataSet oExternal = null;
            DataRow oServer = Query("SELECT INTERNAL_ATOM_URL, EXTERNAL_ATOM_URL FROM SERVER_MST WHERE SERVER_ID = 1").Rows[0];
            Query("UPDATE SERVER_MST SET INTERNAL_ATOM_URL = '', EXTERNAL_ATOM_URL = '' WHERE SERVER_ID = 1 RETURNING SERVER_ID");
            try
            {
                Assert.True(oDocument.SendCorrespondenceInternalMail(Convert.ToInt32(oInput.Tables["INPUT_MAIN"].Rows[0]["IDOC_ID"]), "", 0, ref oExternal) == ReturnCode.Success, Messages(oBaton));
            }
            finally
            {
                Query("UPDATE SERVER_MST SET INTERNAL_ATOM_URL = {0}, EXTERNAL_ATOM_URL = {1} WHERE SERVER_ID = 1 RETURNING SERVER_ID", oServer[0].ToString(), oServer[1].ToString());
            }
            Assert.Equal(2, oExternal.Tables["INPUT_MAIN"].Rows.Count);
        }
    }
}
