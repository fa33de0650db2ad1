/*
 * Runs the link features of CUtility against the test database the way the host calls them. Each
 * test signs a login in through CAccessControl and builds CUtility over the same baton, so any
 * refusal message CUtility posts can be read back from that baton. The input DataSets come from
 * GetInputSchemaManageLink and are filled by position, so column order matters. ManageLink is
 * given the input by ref, and after a successful creation the new LINK_ID is read back from the
 * input's main row. Some results are checked through CUtility's own readers, others straight in
 * LINK_HDR and LINK_ACCESS_DTLS.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Wrench_DataContract.Utilities;
using Wrench_Shared;
using Wrench_Utilities;
using Xunit;
using Link = Wrench_Shared.CEnumerator.Link;
using Objects = Wrench_Shared.CEnumerator.Objects;
using ReturnCode = Wrench_Shared.CEnumerator.ReturnCode;

namespace PelvaNix.Tests
{
    /// <summary>Links that share documents, made and read back through CUtility as the host calls it.</summary>
    public class LinkTests
    {
        /// <summary>
        /// Signs the login in and returns a CUtility bound to that session. The baton is handed out
        /// through the out parameter so callers can read the messages CUtility posts to it. The
        /// idle flag is required by ManageLogin but is not checked here.
        /// </summary>
        internal static CUtility SignedIn(int iLoginId, out CBaton oBaton)
        {
            oBaton = new CBaton();
            bool bIdle = false;
            // Asserting the login here stops the test at the sign-in when it fails, rather than at
            // a later link call whose failure would have no clear cause.
            Assert.Equal(ReturnCode.Success, new CAccessControl(ref oBaton).ManageLogin(TestSession.Open(iLoginId), ref bIdle));
            return new CUtility(ref oBaton);
        }

        /// <summary>A document with its main file, and the create-link input for it.</summary>
        internal static DataSet DocumentLinkInput(CUtility oUtility, int[] aiDocuments, int iEnableOtp, int iExternal)
        {
            // The seed inserts use their own baton, so their messages never mix with the signed-in
            // session's messages that the tests assert on.
            CBaton oBaton = new CBaton();
            // Distinct inserts a document given twice only once. ON CONFLICT DO NOTHING lets a
            // rerun, or a document already seeded by another test, pass without an error.
            foreach (int iDocument in aiDocuments.Distinct())
            {
                new CDBManager(ref oBaton).ExecuteSQL(new List<SQL> { new SQL
                {
                    // Each document's FILE_ID is its id plus 100, so document 924001 gets file
                    // 924101. The tests read that number back as the link's attachment or file id.
                    Query = "INSERT INTO DOC_INFO (IDOC_ID, FILE_ID, DOC_TYPE) VALUES ({0}, {1}, 1) ON CONFLICT DO NOTHING",
                    Parameter = new List<string> { iDocument.ToString(), (iDocument + 100).ToString() }
                } });
            }
            DataSet oInput = null;
            // The schema comes from CUtility, so the positional Rows.Add calls below must follow
            // its column order exactly.
            Assert.Equal(ReturnCode.Success, oUtility.GetInputSchemaManageLink(Link.Operations.CREATE_LINK, ref oInput));
            // Values by position: 1, the DOCUMENT object type, the expiry day as text, 1, the
            // external-access flag, the one-time-password flag, and 0.
            oInput.Tables["INPUT_MAIN"].Rows.Add(1, (int)Objects.DOCUMENT, "2099-12-31", 1, iExternal, iEnableOtp, 0);
            DataTable oObjects = oInput.Tables["INPUT_LINK_OBJECT_ADD"];
            // Columns.Add would throw on a name already present, so these revision and version
            // columns are not part of the schema the call returns and must be added before the
            // rows below.
            oObjects.Columns.Add("OBJECT_INT_REV_NO", typeof(int));
            oObjects.Columns.Add("OBJECT_VER_NO", typeof(int));
            // This loop runs over the array as given, not the distinct set, so a document listed
            // twice gets two object rows. The duplicate-refusal test depends on this.
            foreach (int iDocument in aiDocuments)
            {
                // Each object row is 1, the document id, internal revision 0 and version 1, in the
                // order of the schema columns followed by the two columns added above.
                oObjects.Rows.Add(1, iDocument, 0, 1);
            }
            return oInput;
        }

        /// <summary>
        /// Counts LINK_HDR rows with a fresh baton. The refusal test compares this count before and
        /// after to show that no header was written.
        /// </summary>
        private static int LinkCount()
        {
            CBaton oBaton = new CBaton();
            return new CDBManager(ref oBaton).GetRowCount("LINK_HDR", "LINK_ID");
        }

        /// <summary>
        /// Creates one document link, then reads it back three ways: its header, its object and its
        /// distribution option through GetLinkDetails, and its presence through a GetLinkList
        /// filter on its id.
        /// </summary>
        [Fact]
        public void CreatedDocumentLinkIsReadBackWithItsFileAndInTheList()
        {
            CUtility oUtility = SignedIn(9240, out CBaton oBaton);
            DataSet oInput = DocumentLinkInput(oUtility, new[] { 924001 }, 0, 1);
            ReturnCode eCreated = oUtility.ManageLink(Link.Operations.CREATE_LINK, ref oInput);
            // If creation fails, the assertion text joins every baton message, so the reason shows
            // up in the test output.
            Assert.True(eCreated == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // ManageLink writes the new link's id into the main row of the input it was given by
            // ref. This is the only place the test gets the id from.
            int iLinkId = (int)oInput.Tables["INPUT_MAIN"].Rows[0]["LINK_ID"];

            DataSet oDetails = null;
            ReturnCode eRead = oUtility.GetLinkDetails(iLinkId, ref oDetails);
            Assert.True(eRead == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // Single also asserts that exactly one header row is answered for the id.
            DataRow oHeader = oDetails.Tables["LINK_DETAILS"].Rows.Cast<DataRow>().Single();
            Assert.Equal((int)Objects.DOCUMENT, System.Convert.ToInt32(oHeader["OBJECT_TYPE"]));
            // The session opened for login 9240 signs in as ADMIN, so ADMIN is recorded as the
            // link's creator.
            Assert.Equal("ADMIN", oHeader["CREATED_BY"]);
            // The expiry was given as a bare day and is stored as that day at 23:59:59, the last
            // second of the day.
            Assert.Equal(new System.DateTime(2099, 12, 31, 23, 59, 59), oHeader["EXPIRY_DATE"]);
            DataRow oObject = oDetails.Tables["LINK_OBJECTS"].Rows.Cast<DataRow>().Single();
            Assert.Equal(924001, System.Convert.ToInt32(oObject["OBJECT_ID"]));
            // 924101 is 924001 plus the 100 that DocumentLinkInput adds, so the link carries the
            // document's main file.
            Assert.Equal(924101, System.Convert.ToInt32(oObject["ATTACHMENT_OBJECT_ID"]));
            Assert.Equal((int)CEnumerator.Document.AssociationType.UNKNOWN, System.Convert.ToInt32(oDetails.Tables["LINK_DIST_OPTIONS"].Rows.Cast<DataRow>().Single()["DIST_OPTION"]));

            // A list filter is a DataSet whose INPUT_MAIN holds CONDITION and VALUE text pairs.
            // The condition is the numeric code of the link-id condition, written as a string.
            DataSet oFilter = new DataSet();
            DataTable oMain = oFilter.Tables.Add("INPUT_MAIN");
            oMain.Columns.Add("CONDITION");
            oMain.Columns.Add("VALUE");
            oMain.Rows.Add(((int)CEnumerator.F_LINK.CONDITION_LINK_ID).ToString(), iLinkId.ToString());
            DataSet oList = null;
            Assert.Equal(ReturnCode.Success, oUtility.GetLinkList(null, oFilter, false, ref oList));
            // Single shows that the filter narrowed the list to exactly this link.
            Assert.Equal(iLinkId, System.Convert.ToInt32(oList.Tables[0].Rows.Cast<DataRow>().Single()["LINK_ID"]));
        }

        /// <summary>
        /// Two creations that must be refused: one asks for a one-time password while external
        /// access is off, and one lists the same document twice. Each is refused with its own
        /// message and leaves no LINK_HDR row.
        /// </summary>
        [Fact]
        public void LinkWithOneTimePasswordButNoExternalAccessOrTwiceTheSameDocumentIsRefused()
        {
            CUtility oUtility = SignedIn(9241, out CBaton oBaton);
            // The count is taken before both attempts, so the final equality covers both refusals.
            int iBefore = LinkCount();

            DataSet oOtpWithoutExternal = DocumentLinkInput(oUtility, new[] { 924002 }, 1, 0);
            Assert.Equal(ReturnCode.Failure, oUtility.ManageLink(Link.Operations.CREATE_LINK, ref oOtpWithoutExternal));
            // Messages pile up on the session's baton, so Contains searches every message posted
            // so far and not just the latest one.
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("external access"));

            // DocumentLinkInput seeds 924003 once but adds two object rows for it. That duplicate
            // is what draws the "more than once" refusal.
            DataSet oTwice = DocumentLinkInput(oUtility, new[] { 924003, 924003 }, 0, 1);
            Assert.Equal(ReturnCode.Failure, oUtility.ManageLink(Link.Operations.CREATE_LINK, ref oTwice));
            Assert.Contains(oBaton.Messages, m => m.Message.Contains("more than once"));

            Assert.Equal(iBefore, LinkCount());
        }

        /// <summary>
        /// Follows two links through listing, URL creation, removal and update. Removing a link
        /// twice and updating a removed link are refused, each with its own message.
        /// </summary>
        [Fact]
        public void LinksAreListedTogetherGivenURLsAndRemoved()
        {
            CUtility oUtility = SignedIn(15700, out CBaton oBaton);
            // ToArray runs the Select at once, so both links are created here. Their ids are kept
            // in creation order.
            int[] aiLinks = new[] { 1570001, 1570002 }.Select(iDocument =>
            {
                DataSet oInput = DocumentLinkInput(oUtility, new[] { iDocument }, 0, 1);
                Assert.Equal(ReturnCode.Success, oUtility.ManageLink(Link.Operations.CREATE_LINK, ref oInput));
                return (int)oInput.Tables["INPUT_MAIN"].Rows[0]["LINK_ID"];
            }).ToArray();
            DataSet oFilter = new DataSet();
            DataTable oMain = oFilter.Tables.Add("INPUT_MAIN");
            oMain.Columns.Add("CONDITION");
            oMain.Columns.Add("VALUE");
            // Both rows use the link-id condition. The list answers both links, so two rows of the
            // same condition widen the match instead of narrowing it.
            foreach (int iLink in aiLinks)
            {
                oMain.Rows.Add(((int)CEnumerator.F_LINK.CONDITION_LINK_ID).ToString(), iLink.ToString());
            }
            DataSet oList = null;
            Assert.Equal(ReturnCode.Success, oUtility.GetLinkList(null, oFilter, false, ref oList));
            // The listed ids are sorted before the comparison. Comparing them with aiLinks as
            // created therefore relies on the second link getting the larger id.
            Assert.Equal(aiLinks, oList.Tables[0].Rows.Cast<DataRow>().Select(r => System.Convert.ToInt32(r["LINK_ID"])).OrderBy(i => i));

            DataSet oURLs = null;
            Assert.Equal(ReturnCode.Success, oUtility.CreateLinkURL(aiLinks, ref oURLs));
            // CreateLinkURL answers one ATOM_LINK_URL row per link. Each EXT_URL must begin with
            // the guest download address followed by a token query parameter.
            Assert.All(oURLs.Tables["ATOM_LINK_URL"].Rows.Cast<DataRow>(), r => Assert.StartsWith("http://localhost:8080/Guest/DownloadDocs?token=", r["EXT_URL"].ToString()));

            DataSet oRemove = null;
            Assert.Equal(ReturnCode.Success, oUtility.GetInputSchemaManageLink(Link.Operations.REMOVE_LINK, ref oRemove));
            // A removal row is 1 and the link id. Only the first link is removed.
            oRemove.Tables["INPUT_MAIN"].Rows.Add(1, aiLinks[0]);
            Assert.Equal(ReturnCode.Success, oUtility.ManageLink(Link.Operations.REMOVE_LINK, ref oRemove));
            // Of the two ids, exactly one header row remains: the second link's.
            Assert.Equal(1, TestSession.Query("SELECT LINK_ID FROM LINK_HDR WHERE LINK_ID IN ({0}, {1})", aiLinks[0].ToString(), aiLinks[1].ToString()).Rows.Count);
            // The same removal input is sent again. The link is now gone, so the call is refused.
            Assert.NotEqual(ReturnCode.Success, oUtility.ManageLink(Link.Operations.REMOVE_LINK, ref oRemove));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "The link does not exist.");

            // Builds an UPDATE_LINK input for a link. The three nulls are passed as they stand,
            // and the last value is 1. The query below reads DIRECT_DOWNLOAD as 1 and the expiry
            // moved earlier.
            System.Func<int, DataSet> fnUpdate = iLink =>
            {
                DataSet oUpdate = null;
                Assert.Equal(ReturnCode.Success, oUtility.GetInputSchemaManageLink(Link.Operations.UPDATE_LINK, ref oUpdate));
                oUpdate.Tables["INPUT_MAIN"].Rows.Add(1, iLink, new System.DateTime(2098, 6, 30), null, null, null, 1);
                return oUpdate;
            };
            DataSet oChange = fnUpdate(aiLinks[1]);
            Assert.True(oUtility.ManageLink(Link.Operations.UPDATE_LINK, ref oChange) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // Both conditions are checked in one query: DIRECT_DOWNLOAD is 1, and EXPIRES_ON now
            // falls before the year the link was created with.
            Assert.Equal(1, System.Convert.ToInt32(TestSession.Scalar("SELECT DIRECT_DOWNLOAD FROM LINK_HDR WHERE LINK_ID = {0} AND EXPIRES_ON < '2099-01-01'", aiLinks[1].ToString())));
            oChange = fnUpdate(aiLinks[0]);
            // The first link was removed above, so updating it fails. The update's message text
            // differs from the removal's "does not exist".
            Assert.NotEqual(ReturnCode.Success, oUtility.ManageLink(Link.Operations.UPDATE_LINK, ref oChange));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "The link no longer exists.");
        }

        /// <summary>
        /// Opening a plain link answers its file and records who opened it. Opening a link
        /// protected by a one-time password without naming a recipient is refused with a request
        /// for the e-mail address.
        /// </summary>
        [Fact]
        public void LinkIsOpenedWithItsFilesAndALinkWithAPasswordAsksForTheRecipient()
        {
            CUtility oUtility = SignedIn(15702, out CBaton oBaton);
            // The OTP flag is passed as both the OTP and the external flag, because a one-time
            // password without external access is refused.
            System.Func<int, int, int> fnLink = (iDocument, iOtp) =>
            {
                DataSet oInput = DocumentLinkInput(oUtility, new[] { iDocument }, iOtp, iOtp);
                Assert.Equal(ReturnCode.Success, oUtility.ManageLink(Link.Operations.CREATE_LINK, ref oInput));
                return (int)oInput.Tables["INPUT_MAIN"].Rows[0]["LINK_ID"];
            };
            // The ACCESS_LINK row is 1 and the link id, both as text, followed by two nulls, so no
            // recipient is given.
            System.Func<int, DataSet> fnOpen = iLink =>
            {
                DataSet oOpen = null;
                Assert.Equal(ReturnCode.Success, oUtility.GetInputSchemaManageLink(Link.Operations.ACCESS_LINK, ref oOpen));
                oOpen.Tables["INPUT_MAIN"].Rows.Add("1", iLink.ToString(), null, null);
                return oOpen;
            };
            int iLink = fnLink(1570201, 0);
            DataSet oAccess = fnOpen(iLink);
            Assert.True(oUtility.ManageLink(Link.Operations.ACCESS_LINK, ref oAccess) == ReturnCode.Success, string.Join(" | ", oBaton.Messages.Select(m => m.Message)));
            // The answered FILE_ID 1570301 is the document id 1570201 plus 100, as
            // DocumentLinkInput seeds it.
            Assert.Equal(1570301, System.Convert.ToInt32(oAccess.Tables["LINK_ATTACHMENT_DETAILS"].Rows.Cast<DataRow>().Single()["FILE_ID"]));
            // Opening the link writes an access row under the session's login name.
            Assert.Equal("ADMIN", TestSession.Scalar("SELECT LOGIN_NAME FROM LINK_ACCESS_DTLS WHERE LINK_ID = {0}", iLink.ToString()));

            oAccess = fnOpen(fnLink(1570202, 1));
            Assert.NotEqual(ReturnCode.Success, oUtility.ManageLink(Link.Operations.ACCESS_LINK, ref oAccess));
            Assert.Contains(oBaton.Messages, m => m.ToString().StartsWith("Give the e-mail address the one-time password"));
        }

        /// <summary>
        /// Gives a seeded document a web link and a QR code, and reads the code back to the
        /// document number. A code whose SYSTEM_ID is changed, and a code for a document that does
        /// not exist, are refused with their messages.
        /// </summary>
        [Fact]
        public void DocumentGetsAWebLinkAndAQRCodeThatIsReadBack()
        {
            CUtility oUtility = SignedIn(15701, out CBaton oBaton);
            // The row is seeded with its revision 0, version 1 and document number so that the QR
            // code below can name it exactly and the read-back has a DOC_NO to answer.
            TestSession.Query("INSERT INTO DOC_INFO (IDOC_ID, FILE_ID, DOC_TYPE, INT_REV_NO, VERSION_NO, DOC_NO) VALUES (1570101, 1570201, 1, 0, 1, 'DOC-L-1') RETURNING IDOC_ID");
            DataTable oLinks = null;
            // One row is answered for the one document. Its INTERNAL_ATOM_URL points at the
            // document details page with the document id.
            Assert.Equal(ReturnCode.Success, oUtility.GenerateWebLink(new[] { 1570101 }, Objects.Documents, ref oLinks));
            Assert.Contains("DocumentDetails/DisplayDocumentDetails?DocumentID=", oLinks.Rows.Cast<DataRow>().Single()["INTERNAL_ATOM_URL"].ToString());

            string sCode = null;
            Wrench_DataContract.Master.QRCode oCode = new Wrench_DataContract.Master.QRCode { OBJECT_TYPE = (int)Objects.DOCUMENT, OBJECT_ID = 1570101, INT_REV_NO = 0, INT_VER_NO = 1 };
            Assert.Equal(ReturnCode.Success, oUtility.GenerateQRCode(oCode, ref sCode));
            DataResponse oRead = oUtility.ReadQRCode(TestSession.Request(null, ("QR_CODE", sCode)));
            Assert.Equal("DOC-L-1", TestSession.Field(oRead.DataList["OBJECT_INFO"].Single(), "DOC_NO"));
            // The code text carries a SYSTEM_ID:1 part. Reading a code whose part is changed to 9
            // answers no data and posts the message checked below.
            Assert.Empty(oUtility.ReadQRCode(TestSession.Request(null, ("QR_CODE", sCode.Replace("SYSTEM_ID:1", "SYSTEM_ID:9")))).DataList);
            Assert.Contains(oBaton.Messages, m => m.ToString() == "The QR code was made by another installation.");
            // A QR code of a document that does not exist is refused with its message (Utilities 5@CUtility.GenerateQRCode, which had no text).
            oCode.OBJECT_ID = 1570199;
            // 1570199 was never seeded, so generating its code fails.
            Assert.NotEqual(ReturnCode.Success, oUtility.GenerateQRCode(oCode, ref sCode));
            Assert.Contains(oBaton.Messages, m => m.ToString() == "The object of the QR code does not exist.");
        }
    }
}
